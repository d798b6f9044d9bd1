/*
 * Exposes the ship's Specification for binding. Every property reads and writes the wrapped object
 * directly, with no change notification and no check, so UI edits land on the specification at
 * once and changes made to it elsewhere show only when the binding re-reads.
 */
using GarroVan.Core.Data;
using Rhino.UI;

namespace GarroVan.PlugIn.Views.ProjectSettingsView.Views
{
    public class SpecsViewModel : ViewModel
    {
        private Specification specification;

        public SpecsViewModel(Specification specification)
        {
            this.specification = specification;
        }

        public string Name { get => specification.Name; set => specification.Name = value; }
        /// <summary>
        /// Stored as a long; any value the binding converts is written through, with no check on
        /// its digits.
        /// </summary>
        public long ImoNumber { get => specification.ImoNumber; set => specification.ImoNumber = value; }
        public string ClassNumber { get => specification.ClassNumber; set => specification.ClassNumber = value; }
        public string ShipType { get => specification.ShipType; set => specification.ShipType = value; }

        public string CallLetters { get => specification.CallLetters; set => specification.CallLetters = value; }

        public string Flag { get => specification.Flag; set => specification.Flag = value; }
        public string PortOfRegistery { get => specification.PortOfRegistery; set => specification.PortOfRegistery = value; }

        public string Builder { get => specification.Builder; set => specification.Builder = value; }

        /// <summary>
        /// No range check: zero or a negative year is stored as given.
        /// </summary>
        public int Year { get => specification.Year; set => specification.Year = value; }

        public string YardNo { get => specification.YardNo; set => specification.YardNo = value; }

        /// <summary>
        /// The tonnages are whole numbers, while the displacement, lightship and draught values
        /// below are doubles.
        /// </summary>
        public int GrossTonnage { get => specification.GrossTonnage; set => specification.GrossTonnage = value; }

        public int NetTonnage { get => specification.NetTonnage; set => specification.NetTonnage = value; }

        public double Displacement { get => specification.Displacement; set => specification.Displacement = value; }
        public double Lightship { get => specification.Lightship; set => specification.Lightship = value; }
        /// <summary>
        /// Unlike the dimensions panel, no unit name or format helper is used for these values.
        /// </summary>
        public double LoadedDraught { get => specification.LoadedDraught; set => specification.LoadedDraught = value; }

        public string Company { get => specification.Company; set => specification.Company = value; }

        public string Person { get => specification.Person; set => specification.Person = value; }

        /// <summary>
        /// Free text passed straight through, as are Company and Person above.
        /// </summary>
        public string Comments { get => specification.Comments; set => specification.Comments = value; }
    }
}
