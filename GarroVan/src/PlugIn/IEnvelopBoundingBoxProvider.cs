/*
 * Declares a single method that returns a Rhino bounding box.
 */
using Rhino.Commands;
using Rhino.UI;
using System.Windows.Forms;
using Eto.Forms;


namespace GarroVan.PlugIn
{
    public interface IEnvelopBoundingBoxProvider
    {
       Rhino.Geometry.BoundingBox GetEnvelopeBoundingBox();
    }
}
