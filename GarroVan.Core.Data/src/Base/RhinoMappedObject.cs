/*
 * Base for objects tied to one or more external geometry ids in RhinoIds, carrying a title,
 * visibility, an optional group index and an Invalid flag. Equality and hashing depend on RhinoIds
 * alone, so Id, Title and runtime type play no part. Invalidate raises the flag and SetRhinoId
 * clears it. Subclasses supply scaling and dependency lookup through an IObjectRepo.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GarroVan.Core.Data.Base
{
    [System.Serializable]
    public abstract class RhinoMappedObject : LsObject, IScalable
    {
        public string Title { get; set; }
        public bool IsVisible { get; set; }
        public List<Guid> RhinoIds { get; set; } = new List<Guid>();

        public int? GroupIndex { get; set; }

        public abstract void Scale(double scaleFactor);

        public abstract IEnumerable<Guid> GetDependencyIds();

        public abstract RhinoMappedObject FindDependency(Guid id, IObjectRepo objectRepo);

        public RhinoMappedObject(string title, List<Guid> rhinoIds)
        {
            // The given list is stored as is, replacing the empty default, so a null argument
            // leaves RhinoIds null.
            RhinoIds = rhinoIds;
            Title = title;
            IsVisible = true;
        }

        /// <summary>
        /// Equality holds when both objects hold the same ids, in any order.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as RhinoMappedObject;
            if (other != null)
            {
                if (other.RhinoIds == null)
                {
                    return false;
                }
                // Intersect drops duplicates, so this test assumes each list holds distinct ids.
                // {a,b} against {b,a} gives 2 = 2 with equal sizes, so true; {a,b} against {a,b,c}
                // fails on size.
                return RhinoIds.Intersect(other.RhinoIds).Count() == RhinoIds.Count && RhinoIds.Count == other.RhinoIds.Count;
            }

            return false;
        }

        /// <summary>
        /// The ids are sorted first, as Equals does not depend on their order.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = string.Join("-", RhinoIds.OrderBy(r => r).Select(r => r.ToString()));

            return -418789627 + EqualityComparer<string>.Default.GetHashCode(hashCode);
        }

        /// <summary>
        /// Clears Invalid, so a remapped object counts as valid again.
        /// </summary>
        public void SetRhinoId(List<Guid> ids)
        {
            RhinoIds = ids;
            this.Invalid = false;
        }

        public bool HasRhinoObjectMapped
        {
            get
            {
                if (RhinoIds != null && RhinoIds.Any())
                {
                    return RhinoIds.TrueForAll(id => id != Guid.Empty);
                }
                return false;
            }
        }

        public bool Invalid
        {
            get;
            set;
        }

        public void Invalidate()
        {
            this.Invalid = true;
        }
    }
}
