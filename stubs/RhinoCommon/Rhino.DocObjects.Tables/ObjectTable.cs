// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry):
// Rhino.DocObjects.Tables.ObjectTable, the objects of a document (RhinoDoc.Objects).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace Rhino.DocObjects.Tables
{
    /// <summary>
    /// The document's objects in the order they were added. Add stores a copy of the geometry under
    /// a new id. As in Rhino, an object is normal, hidden or locked: Lock and Hide work on normal
    /// objects, Unlock and Show bring them back to normal, and locked or hidden objects are not
    /// deleted (Delete answers false).
    /// </summary>
    public class ObjectTable : IEnumerable<RhinoObject>
    {
        readonly RhinoDoc document;
        readonly List<RhinoObject> objects = new List<RhinoObject>();
        readonly Dictionary<Guid, RhinoObject> byId = new Dictionary<Guid, RhinoObject>();

        internal ObjectTable(RhinoDoc document)
        {
            this.document = document;
        }

        /// <summary>The object with this id, or null.</summary>
        public RhinoObject FindId(Guid id) => byId.TryGetValue(id, out var rhinoObject) ? rhinoObject : null;

        /// <summary>The object with this id, or null (the older name of FindId).</summary>
        public RhinoObject Find(Guid id) => FindId(id);

        public Guid Add(GeometryBase geometry)
        {
            if (geometry == null)
                return Guid.Empty;
            var rhinoObject = new RhinoObject(document, geometry.Duplicate());
            objects.Add(rhinoObject);
            byId[rhinoObject.Id] = rhinoObject;
            return rhinoObject.Id;
        }

        public Guid AddPolyline(IEnumerable<Point3d> points) => Add(new PolylineCurve(points));

        public Guid AddPoint(Point3d point) => Add(new PointGeometry(point));

        /// <summary>Locks a normal object (deselecting it); a hidden object cannot be locked.</summary>
        public bool Lock(Guid objectId, bool ignoreLayerMode)
        {
            var rhinoObject = FindId(objectId);
            if (rhinoObject == null || rhinoObject.IsHidden)
                return false;
            rhinoObject.Select(false);
            rhinoObject.Mode = RhinoObject.ObjectMode.Locked;
            return true;
        }

        public bool Unlock(Guid objectId, bool ignoreLayerMode)
        {
            var rhinoObject = FindId(objectId);
            if (rhinoObject == null || rhinoObject.IsHidden)
                return false;
            rhinoObject.Mode = RhinoObject.ObjectMode.Normal;
            return true;
        }

        public bool Show(Guid objectId, bool ignoreLayerMode)
        {
            var rhinoObject = FindId(objectId);
            if (rhinoObject == null || rhinoObject.IsLocked)
                return false;
            rhinoObject.Mode = RhinoObject.ObjectMode.Normal;
            return true;
        }

        /// <summary>Hides a normal object (deselecting it); a locked object cannot be hidden.</summary>
        public bool Hide(Guid objectId, bool ignoreLayerMode)
        {
            var rhinoObject = FindId(objectId);
            if (rhinoObject == null || rhinoObject.IsLocked)
                return false;
            rhinoObject.Select(false);
            rhinoObject.Mode = RhinoObject.ObjectMode.Hidden;
            return true;
        }

        public bool Delete(RhinoObject obj) => obj != null && Delete(obj.Id, true);

        /// <summary>
        /// Removes a normal object and raises RhinoDoc.DeleteRhinoObject. False when there is no such
        /// object or it is locked or hidden.
        /// </summary>
        public bool Delete(Guid objectId, bool quiet)
        {
            var rhinoObject = FindId(objectId);
            if (rhinoObject == null || rhinoObject.Mode != RhinoObject.ObjectMode.Normal)
                return false;
            objects.Remove(rhinoObject);
            byId.Remove(objectId);
            rhinoObject.IsDeleted = true;
            rhinoObject.ClearSelection();
            document.OnDeleteRhinoObject(rhinoObject);
            return true;
        }

        /// <summary>Deletes each object as Delete(Guid, bool) does; returns how many were deleted.</summary>
        public int Delete(IEnumerable<Guid> objectIds, bool quiet) => objectIds.ToList().Count(id => Delete(id, quiet));

        /// <summary>Gives the object these attributes (they stay live: later changes show through).</summary>
        public bool ModifyAttributes(RhinoObject obj, ObjectAttributes newAttributes, bool quiet)
        {
            if (obj == null || newAttributes == null || FindId(obj.Id) != obj)
                return false;
            obj.Attributes = newAttributes;
            return true;
        }

        public IEnumerator<RhinoObject> GetEnumerator() => objects.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
