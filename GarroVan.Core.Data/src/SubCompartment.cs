/*
 * Pairs a compartment, held as an object, an unserialized reference or an id, with a boolean
 * operation.
 */
using GarroVan.Core.Data.Base;
using GarroVan.Core.Data.Surfaces;
using System;

namespace GarroVan.Core.Data
{
    [Serializable]
    public class SubCompartment
    {
        public Compartment Item { get; set; }

        /// <summary>
        /// Prefers CompartmentId, then Item's id; with neither set it looks up a newly generated
        /// Guid, and the Compartment property is not consulted.
        /// </summary>
        public Compartment GetCompartment(IObjectRepo objectRepo) => objectRepo.GetObject<Compartment>(CompartmentId ?? Item?.Id ?? Guid.NewGuid());

        [Newtonsoft.Json.JsonIgnore]
        public Compartment Compartment { get; set; }

        public Guid? CompartmentId { get; set; }
        public BooleanOperations BooleanOperation { get; set; }
    }
}
