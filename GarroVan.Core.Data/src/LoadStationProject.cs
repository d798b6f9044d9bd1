/*
 * Keeps a project's mapped objects in five id-keyed dictionaries, split by runtime type and, for
 * compartments, by IsSub, alongside a lazily built combined cache for lookups across types. Add,
 * Replace and Remove route each object to its dictionary and update the cache in the same call,
 * keeping the two in step. Dependencies are found by scanning every object's GetDependencyIds, and
 * invalidation follows them recursively. ChangeUnitSystem rescales the envelope, ship data and
 * every cached object by one factor.
 */
using GarroVan.Core.Data.Base;
using Newtonsoft.Json;
using Rhino;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GarroVan.Core.Data
{
    [Serializable]
    public class LoadStationProject : IObjectRepo
    {
        /// <summary>
        /// These private dictionaries are the serialized state; the public list properties only
        /// copy their values.
        /// </summary>
        [JsonProperty]
        Dictionary<System.Guid, Surfaces.Section> sections { get; set; } = new Dictionary<Guid, Surfaces.Section>();

        [JsonProperty]
        Dictionary<System.Guid, Surfaces.Longitudinal> longitudinals { get; set; } = new Dictionary<Guid, Surfaces.Longitudinal>();

        [JsonProperty]
        Dictionary<System.Guid, Surfaces.Deck> decks { get; set; } = new Dictionary<Guid, Surfaces.Deck>();

        [JsonProperty]
        Dictionary<System.Guid, Compartment> subCompartments { get; set; } = new Dictionary<Guid, Compartment>();

        [JsonProperty]
        Dictionary<System.Guid, Compartment> compartments { get; set; } = new Dictionary<Guid, Compartment>();

        public RhinoSettings RhinoSettings { get; set; } = new RhinoSettings();
        public UnitSystem Unit { get; set; }

        public GarroVan.Core.Data.Spec.Ship Ship { get; set; } = new GarroVan.Core.Data.Spec.Ship();

        public LoadStationProject(UnitSystem unit)
        {
            this.Unit = unit;
        }

        public Envelope Envelope { get; set; }

        /// <summary>
        /// Filled from the five dictionaries on first read, then kept current by Add, Replace and
        /// Remove instead of being rebuilt.
        /// </summary>
        private Dictionary<Guid, Base.RhinoMappedObject> _allObjects;
        private Dictionary<Guid, Base.RhinoMappedObject> allObjects
        {
            get
            {
                if (_allObjects == null)
                {
                    // AddRange uses Dictionary.Add, so an id held in two dictionaries throws.
                    _allObjects = new Dictionary<Guid, RhinoMappedObject>();
                    _allObjects.AddRange(sections);
                    _allObjects.AddRange(decks);
                    _allObjects.AddRange(longitudinals);
                    _allObjects.AddRange(subCompartments);
                    _allObjects.AddRange(compartments);
                }
                return _allObjects;
            }
        }

        /// <summary>
        /// Each read builds a new list, so changing the returned list leaves the project unchanged.
        /// </summary>
        [JsonIgnore]
        public List<Surfaces.Section> Sections { get => sections.Values.ToList(); }

        [JsonIgnore]
        public List<Surfaces.Deck> Decks { get => decks.Values.ToList(); }

        [JsonIgnore]
        public List<Surfaces.Longitudinal> Longitudinals { get => longitudinals.Values.ToList(); }

        [JsonIgnore]
        public List<Compartment> SubCompartments { get => subCompartments.Values.ToList(); }

        [JsonIgnore]
        public List<Compartment> Compartments { get => compartments.Values.ToList(); }

        public Surfaces.Section GetSection(Guid id) => sections.Get(id);
        public Surfaces.Longitudinal GetLongitudinal(Guid id) => longitudinals.Get(id);
        public Surfaces.Deck GetDeck(Guid id) => decks.Get(id);
        public Compartment GetCompartment(Guid id) => compartments.Get(id);
        /// <summary>
        /// Null id gives default(T), which is null for these reference types; an id that is found
        /// but of another type fails in the cast rather than returning null.
        /// </summary>
        public T GetObject<T>(Guid? id) where T : RhinoMappedObject
        {
            if (id != null)
                return (T)GetObject(id);
            else
                return default(T);
        }
        public RhinoMappedObject GetObject(Guid? id)
        {
            if (id != null)
                return allObjects.Get(id.Value);
            else
                return null;
        }

        /// <summary>
        /// Routes by runtime type, Section tested first; Dictionary.Add throws if the id is already
        /// in the chosen dictionary. An object of none of the four types goes only into the cache,
        /// so GetObject and ChangeUnitSystem reach it but no typed list or FindDependents does.
        /// </summary>
        public void Add(RhinoMappedObject obj)
        {
            if (typeof(Surfaces.Section).IsAssignableFrom(obj.GetType()))
                sections.Add(obj.Id, (Surfaces.Section)obj);
            else if (typeof(Surfaces.Longitudinal).IsAssignableFrom(obj.GetType()))
                longitudinals.Add(obj.Id, (Surfaces.Longitudinal)obj);
            else if (typeof(Surfaces.Deck).IsAssignableFrom(obj.GetType()))
                decks.Add(obj.Id, (Surfaces.Deck)obj);
            else if (typeof(Compartment).IsAssignableFrom(obj.GetType()))
            {
                var comp = (Compartment)obj;
                if (comp.IsSub)
                    subCompartments.Add(obj.Id, comp);
                else
                    compartments.Add(obj.Id, comp);
            }
            // Needed because a first cache access here builds it from dictionaries that already
            // hold this object, and adding it again would throw.
            if (!allObjects.ContainsKey(obj.Id))
                allObjects.Add(obj.Id, obj);
        }

        /// <summary>
        /// Inserts or overwrites by id in the dictionary picked by current type and IsSub; an entry
        /// with the same id in another dictionary is left as it is.
        /// </summary>
        public void Replace(RhinoMappedObject obj)
        {
            if (typeof(Surfaces.Section).IsAssignableFrom(obj.GetType()))
                sections[obj.Id] = (Surfaces.Section)obj;
            else if (typeof(Surfaces.Longitudinal).IsAssignableFrom(obj.GetType()))
                longitudinals[obj.Id] = (Surfaces.Longitudinal)obj;
            else if (typeof(Surfaces.Deck).IsAssignableFrom(obj.GetType()))
                decks[obj.Id] = (Surfaces.Deck)obj;
            else if (typeof(Compartment).IsAssignableFrom(obj.GetType()))
            {
                var comp = (Compartment)obj;
                if (comp.IsSub)
                    subCompartments[obj.Id] = comp;
                else
                    compartments[obj.Id] = comp;
            }
            allObjects[obj.Id] = obj;
        }

        /// <summary>
        /// IsSub must match its value at Add time, as it picks the dictionary to remove from; the
        /// cache entry is removed either way.
        /// </summary>
        public void Remove(RhinoMappedObject obj)
        {
            if (typeof(Surfaces.Section).IsAssignableFrom(obj.GetType()))
                sections.Remove(obj.Id);
            else if (typeof(Surfaces.Longitudinal).IsAssignableFrom(obj.GetType()))
                longitudinals.Remove(obj.Id);
            else if (typeof(Surfaces.Deck).IsAssignableFrom(obj.GetType()))
                decks.Remove(obj.Id);
            else if (typeof(Compartment).IsAssignableFrom(obj.GetType()))
            {
                var comp = (Compartment)obj;
                if (comp.IsSub)
                    subCompartments.Remove(obj.Id);
                else
                    compartments.Remove(obj.Id);
            }
            allObjects.Remove(obj.Id);
        }

        [JsonIgnore]
        public bool HasEnvelope { get => Envelope?.RhinoIds.Any() ?? false; }

        /// <summary>
        /// Tries sections, then decks, then longitudinals, returning the first hit, or null if none
        /// of them holds the id.
        /// </summary>
        public Surfaces.OpenSurface FindBoundryById(Guid id)
        {
            Surfaces.OpenSurface obj = sections.Get(id);
            if (obj == null)
                obj = decks.Get(id);
            if (obj == null)
                obj = longitudinals.Get(id);
            return obj;
        }

        /// <summary>
        /// Maps a Rhino geometry id to the project id of the cached object holding it, or null when
        /// no object is found.
        /// </summary>
        public System.Guid? ConvertToId(System.Guid rhinoId) => allObjects.GetByRhinoId(rhinoId)?.Id;

        public Compartment FindCompartmentById(Guid id)
        {
            return compartments.Get(id);
        }

        public Compartment FindSubCompartmentById(Guid id)
        {
            return subCompartments.Get(id);
        }

        /// <summary>
        /// Walks dependents depth first and returns the ids invalidated; an id not in the typed
        /// dictionaries yields an empty result. With invalidateSourceObject false the start object
        /// is neither invalidated nor listed, though its dependents are.
        /// </summary>
        public IEnumerable<Guid> InvalidateObjectAndDependents(Guid id, bool invalidateSourceObject = true)
        {
            List<Guid> invalidatedIds = new List<Guid>();
            RhinoMappedObject startObject = FindObjectById(id);
            if (startObject != null)
            {
                if (invalidateSourceObject)
                {
                    startObject.Invalidate();
                    invalidatedIds.Add(id);
                }

                // The Invalid filter is applied as the loop reaches each dependent, not up front,
                // so one invalidated by an earlier branch's recursion is skipped.
                var dependents = FindDependents(id).Where(d => !d.Invalid);

                foreach (var dependent in dependents)
                {
                    invalidatedIds.Add(dependent.Id);
                    invalidatedIds.AddRange(InvalidateObjectAndDependents(dependent.Id, true));
                }
            }
            // Each dependent's id is added here and again by its own recursive call; for A with
            // dependent B the list is A, B, B, which Distinct reduces to A, B.
            return invalidatedIds.Distinct();
        }

        private RhinoMappedObject FindObjectById(Guid id)
        {
            RhinoMappedObject obj = FindBoundryById(id);
            if (obj == null)
                obj = FindCompartmentById(id);
            if (obj == null)
                obj = FindSubCompartmentById(id);
            return obj;
        }

        /// <summary>
        /// Scans every object in the five dictionaries on each call, so cost grows with project
        /// size; results come in section, longitudinal, deck, subcompartment, compartment order.
        /// </summary>
        public List<RhinoMappedObject> FindDependents(Guid id)
        {
            var dependents = new List<RhinoMappedObject>();

            dependents.AddRange(sections.Values.Where(s => s.GetDependencyIds().Contains(id)).ToList());
            dependents.AddRange(longitudinals.Values.Where(s => s.GetDependencyIds().Contains(id)).ToList());
            dependents.AddRange(decks.Values.Where(s => s.GetDependencyIds().Contains(id)).ToList());
            dependents.AddRange(subCompartments.Values.Where(s => s.GetDependencyIds().Contains(id)).ToList());
            dependents.AddRange(compartments.Values.Where(s => s.GetDependencyIds().Contains(id)).ToList());
            return dependents;
        }

        /// <summary>
        /// Returns false and scales nothing when the unit is already newUnit; a supplied scale
        /// replaces the Rhino conversion factor.
        /// </summary>
        public bool ChangeUnitSystem(UnitSystem newUnit, double? scale = null)
        {
            if (Unit == newUnit)
                return false;
            // UnitScale gives the old-to-new multiplier, e.g. 1000 for meters to millimeters, so a
            // position of 2.5 becomes 2500.
            double scaleFactor = scale ?? RhinoMath.UnitScale(Unit, newUnit);
            Envelope?.Scale(scaleFactor);

            Ship.Specification.Scale(scaleFactor);
            Ship.Dimensions.Scale(scaleFactor);

            // The foreach casts each cached value to IScalable, so a value not implementing it
            // throws InvalidCastException, while null values are skipped.
            foreach (IScalable obj in allObjects.Values)
            {
                if (obj != null)
                    obj.Scale(scaleFactor);
            }
            Unit = newUnit;
            Ship.FrameTableDefinition.Scale(scaleFactor);

            return true;
        }
    }
}
