// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry): Rhino.DocObjects.RhinoObject.
using System;
using Rhino.Geometry;

namespace Rhino.DocObjects
{
    /// <summary>
    /// An object of a document's object table. As in Rhino, an object is normal, hidden or locked
    /// (one at a time), and hidden or locked objects cannot be selected.
    /// </summary>
    public class RhinoObject
    {
        internal enum ObjectMode
        {
            Normal,
            Hidden,
            Locked,
        }

        bool selected;

        internal RhinoObject(RhinoDoc document, GeometryBase geometry)
        {
            Document = document;
            Geometry = geometry;
            Id = Guid.NewGuid();
        }

        internal RhinoDoc Document { get; }

        internal ObjectMode Mode { get; set; }

        internal bool IsDeleted { get; set; }

        public Guid Id { get; }

        public GeometryBase Geometry { get; }

        /// <summary>The object's own attributes (the same instance on each call).</summary>
        public ObjectAttributes Attributes { get; internal set; } = new ObjectAttributes();

        public bool IsHidden => Mode == ObjectMode.Hidden;

        public bool IsLocked => Mode == ObjectMode.Locked;

        /// <summary>
        /// Selects or deselects the object, raising RhinoDoc.SelectObjects or DeselectObjects when
        /// that changes its state. Returns 1 when the object is now selected, otherwise 0.
        /// </summary>
        public int Select(bool on)
        {
            if (on)
            {
                if (!selected && Mode == ObjectMode.Normal && !IsDeleted)
                {
                    selected = true;
                    Document.OnSelectObjects(this);
                }
            }
            else if (selected)
            {
                selected = false;
                Document.OnDeselectObjects(this);
            }
            return selected ? 1 : 0;
        }

        /// <summary>1 when the object is selected, otherwise 0.</summary>
        public int IsSelected(bool checkSubObjects) => selected ? 1 : 0;

        internal void ClearSelection() => selected = false;

        /// <summary>A deep copy of the geometry.</summary>
        public GeometryBase DuplicateGeometry() => Geometry.Duplicate();
    }
}
