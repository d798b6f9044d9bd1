/*
 * Holds a serializable category record with an id, a name, default content values and three byte
 * fields.
 */
using GarroVan.Core.Data.Base;
using System;

namespace GarroVan.Core.Data
{
    [Serializable]
    public class Category : LsObject
    {
        public string CategoryId { get; set; }

        public string Name { get; set; }

        public string DefaultContentName { get; set; }

        public double DefaultDensity { get; set; }

        public double DamagePerm { get; set; }        

        public double MaxFillingPerc { get; set; }

        public byte R { get; set; }

        public byte G { get; set; }

        public byte B { get; set; }

        /// <summary>
        /// Joins id and name with a spaced dash, e.g. "C1" and "Fuel" give "C1 - Fuel"; a null part
        /// concatenates as empty.
        /// </summary>
        public override string ToString()
        {
            return CategoryId + " - " + Name;
        }
    }
}
