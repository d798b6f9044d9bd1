/*
 * Pairs an enum value with its name for display lists. Instances come only from Create, and two
 * wrappers are equal when their values are equal, whatever their names.
 */
using System;

namespace GarroVan.PlugIn.XamlConverters
{
    public class EnumWrapper<T> where T : struct, IConvertible
    {
        public string Name { get; set; }
        public T Value { get; set; }

        public override bool Equals(object obj)
        {
            if (obj is EnumWrapper<T> wrapper)
            {
                return wrapper.Value.Equals(this.Value);
            }

            return false;
        }

        public override int GetHashCode()
        {
            var hashCode = 1706920598;
            // The hash depends on Value alone, matching Equals, so equal wrappers hash alike.
            hashCode = hashCode + Value.GetHashCode();
            return hashCode;
        }

        private EnumWrapper() { }

        public static EnumWrapper<T> Create(T value)
        {
            return new EnumWrapper<T>() { Name = value.ToString(), Value = value };
        }
    }
}
