// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry): Rhino.Input.Custom.GetObject.
using Rhino.Commands;
using Rhino.DocObjects;

namespace Rhino.Input.Custom
{
    /// <summary>
    /// Asks the user to pick objects. There is no user here, so every pick is cancelled: Get and
    /// GetMultiple answer Cancel, CommandResult is Cancel and no object is picked. The settings are
    /// kept.
    /// </summary>
    public class GetObject
    {
        public ObjectType GeometryFilter { get; set; }
        public bool GroupSelect { get; set; }
        public bool SubObjectSelect { get; set; }
        public bool DeselectAllBeforePostSelect { get; set; } = true;

        internal string Prompt { get; private set; }
        internal GetObjectGeometryFilter CustomFilter { get; private set; }

        public void SetCommandPrompt(string prompt) => Prompt = prompt;

        public void EnablePreSelect(bool enable, bool ignoreUnacceptablePreselectedObjects)
        {
        }

        public void EnableClearObjectsOnEntry(bool enable)
        {
        }

        public void EnableUnselectObjectsOnExit(bool enable)
        {
        }

        public void SetCustomGeometryFilter(GetObjectGeometryFilter filter) => CustomFilter = filter;

        public GetResult GetMultiple(int minimumNumber, int maximumNumber) => GetResult.Cancel;

        public GetResult Get() => GetResult.Cancel;

        public int ObjectCount => 0;

        /// <summary>The picked object at index: null, since nothing is picked.</summary>
        public ObjRef Object(int index) => null;

        public Result CommandResult() => Result.Cancel;
    }
}
