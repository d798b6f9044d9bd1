// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry): Rhino.Input.Custom.GetObject.
using System.Collections.Generic;
using System.Linq;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Rhino.Input.Custom
{
    /// <summary>
    /// Asks the user to pick objects. There is no user here to pick interactively, so, as Rhino does
    /// with preselection on (the default), Get and GetMultiple take the objects selected in the
    /// active document beforehand that pass GeometryFilter and the custom filter, when there are at
    /// least the minimum number and, with a maximum set, no more than it. Otherwise they answer
    /// Cancel and nothing is picked.
    /// </summary>
    public class GetObject
    {
        List<RhinoObject> picked = new List<RhinoObject>();
        bool preSelect = true;

        public ObjectType GeometryFilter { get; set; }
        public bool GroupSelect { get; set; }
        public bool SubObjectSelect { get; set; }
        public bool DeselectAllBeforePostSelect { get; set; } = true;

        internal string Prompt { get; private set; }
        internal GetObjectGeometryFilter CustomFilter { get; private set; }

        public void SetCommandPrompt(string prompt) => Prompt = prompt;

        public void EnablePreSelect(bool enable, bool ignoreUnacceptablePreselectedObjects) => preSelect = enable;

        public void EnableClearObjectsOnEntry(bool enable)
        {
        }

        public void EnableUnselectObjectsOnExit(bool enable)
        {
        }

        public void SetCustomGeometryFilter(GetObjectGeometryFilter filter) => CustomFilter = filter;

        /// <summary>A maximum of 0 means any number.</summary>
        public GetResult GetMultiple(int minimumNumber, int maximumNumber)
        {
            var selected = preSelect && RhinoDoc.ActiveDoc != null
                ? RhinoDoc.ActiveDoc.Objects.Where(o => o.IsSelected(false) == 1 && Accepts(o)).ToList()
                : new List<RhinoObject>();
            var fits = selected.Count > 0 && selected.Count >= minimumNumber && (maximumNumber <= 0 || selected.Count <= maximumNumber);
            picked = fits ? selected : new List<RhinoObject>();
            return fits ? GetResult.Object : GetResult.Cancel;
        }

        public GetResult Get() => GetMultiple(1, 1);

        public int ObjectCount => picked.Count;

        /// <summary>The picked object at index.</summary>
        public ObjRef Object(int index) => new ObjRef(picked[index]);

        public Result CommandResult() => picked.Count > 0 ? Result.Success : Result.Cancel;

        /// <summary>
        /// As Rhino's filter reads a brep: one face is a surface, more are a polysurface.
        /// No filter accepts every object.
        /// </summary>
        bool Accepts(RhinoObject rhinoObject)
        {
            var geometry = rhinoObject.Geometry;
            var type = geometry is Brep brep ? ObjectType.Brep | (brep.FaceLoops.Count > 1 ? ObjectType.PolysrfFilter : ObjectType.Surface) : geometry.ObjectType;
            return (GeometryFilter == ObjectType.None || (GeometryFilter & type) != 0)
                && (CustomFilter == null || CustomFilter(rhinoObject, geometry, default(ComponentIndex)));
        }
    }
}
