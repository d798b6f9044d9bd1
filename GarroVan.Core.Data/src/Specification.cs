/*
 * Holds identification, build, tonnage and note fields, mostly text and whole numbers, and takes
 * part in unit rescaling through IScalable.
 */
using GarroVan.Core.Data.Base;
using System;

namespace GarroVan.Core.Data
{
    [Serializable]
    public class Specification : IScalable
    {
        /// <summary>
        /// Only LoadedDraught changes; Displacement, Lightship and the tonnages are kept, so factor
        /// 1000 turns a draught of 8.2 into 8200 and leaves Displacement as it was.
        /// </summary>
        public void Scale(double scaleFactor)
        {
            LoadedDraught *= scaleFactor;
        }

        #region Public Properties

        public string Name { get; set; }

        public long ImoNumber { get; set; }

        public string ClassNumber { get; set; }

        public string ShipType { get; set; }

        public string CallLetters { get; set; }

        public string Flag { get; set; }

        public string PortOfRegistery { get; set; }

        public string Builder { get; set; }

        public int Year { get; set; }

        public string YardNo { get; set; }

        public int GrossTonnage { get; set; }

        public int NetTonnage { get; set; }

        public double Displacement { get; set; }

        public double Lightship { get; set; }

        public double LoadedDraught { get; set; }

        public string Company { get; set; }

        public string Person { get; set; }

        public string Comments { get; set; }

        #endregion Public Properties
    }
}
