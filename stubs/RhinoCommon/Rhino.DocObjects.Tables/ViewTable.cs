// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry):
// Rhino.DocObjects.Tables.ViewTable, the views of a document (RhinoDoc.Views).
namespace Rhino.DocObjects.Tables
{
    /// <summary>There are no views here: redrawing draws nothing.</summary>
    public class ViewTable
    {
        internal ViewTable()
        {
        }

        public void Redraw()
        {
        }
    }
}
