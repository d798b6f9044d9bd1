/*
 * XAML value converters that turn a bool, or a BooleanOperations value, into another value such as
 * a Visibility or a MahApps NumericInput mode. BooleanConverter<T> holds one value for true and
 * one for false. The sealed subclasses fix those two values so they can be declared in XAML
 * without arguments.
 */
using MahApps.Metro.Controls;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace GarroVan.PlugIn.XamlConverters
{
    public class BooleanConverter<T> : IValueConverter
    {
        public BooleanConverter(T trueValue, T falseValue)
        {
            True = trueValue;
            False = falseValue;
        }

        public T True { get; set; }
        public T False { get; set; }

        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a boxed true gives True; false, null and any other type give False.
            return value is bool && (bool)value ? True : False;
        }

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns true only when value is a T equal to True, so False or a value of another
            // type gives false.
            return value is T && EqualityComparer<T>.Default.Equals((T)value, this.True);
        }
    }

    public sealed class BooleanToVisibilityConverter : BooleanConverter<System.Windows.Visibility>
    {
        /// <summary>
        /// True shows the element; false collapses it so it takes no layout space.
        /// </summary>
        public BooleanToVisibilityConverter() : base(System.Windows.Visibility.Visible, System.Windows.Visibility.Collapsed)
        { }
    }

    public sealed class BooleanOperationToVisibilityConverter : IValueConverter
    {
        public BooleanOperationToVisibilityConverter()
        {

        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Core.Data.BooleanOperations v)
            {
                // The parameter is compared by its string form with the enum value's name, so the
                // binding must supply a non-null parameter.
                return v.ToString() == parameter.ToString() ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            }

            // Any value that is not a BooleanOperations gives Collapsed.
            return System.Windows.Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way binding only.
            throw new NotSupportedException();
        }
    }
    public sealed class BooleanToNumericInputConverter : BooleanConverter<NumericInput>
    {
        /// <summary>
        /// True allows decimal input; false allows whole numbers only.
        /// </summary>
        public BooleanToNumericInputConverter() :
            base(NumericInput.Decimal, NumericInput.Numbers)
        { }
    }
}
