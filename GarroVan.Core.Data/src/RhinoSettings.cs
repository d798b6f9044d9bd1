/*
 * Holds an optional docking panel id, null until assigned.
 */
using System;

namespace GarroVan.Core.Data
{
    [Serializable]
    public class RhinoSettings
    {
        public Guid? DockingPanelId { get; set; }
    }
}
