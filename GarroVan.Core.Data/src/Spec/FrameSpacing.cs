/*
 * Pairs a frame number with a spacing and reports rule breaks as messages.
 */
using GarroVan.Core.Data.Base;
using System;
using System.Collections.Generic;

namespace GarroVan.Core.Data.Spec
{
    [Serializable()]
    public class FrameSpacing : IHasValidation
    {
        public int FrameNo { get; set; }

        public double Spacing { get; set; }

        /// <summary>
        /// An empty list means valid; only a negative spacing is flagged, so zero passes.
        /// </summary>
        public List<string> Validate()
        {
            var errors = new List<string>();
            if (this.Spacing < 0)
                errors.Add("Spacing can't be smaller than zero.");
            return errors;
        }
    }
}
