// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry): Rhino.UI.Panels.
using System;
using System.Collections.Generic;
using System.Drawing;
using Rhino.PlugIns;

namespace Rhino.UI
{
    /// <summary>
    /// The registered dockable panels. A panel's id is its type's GUID. Opening a panel makes it
    /// visible in a dock bar and, the first time for the active document, creates it with its
    /// (uint documentSerialNumber) constructor, as Rhino does.
    /// </summary>
    public static class Panels
    {
        static readonly Dictionary<Guid, Panel> panels = new Dictionary<Guid, Panel>();

        /// <summary>Registers panelType; a type already registered keeps its first registration.</summary>
        public static void RegisterPanel(PlugIn plugin, Type panelType, string caption, Icon icon)
        {
            if (panelType == null)
                throw new ArgumentNullException(nameof(panelType));
            lock (panels)
            {
                if (!panels.ContainsKey(panelType.GUID))
                    panels[panelType.GUID] = new Panel(panelType, caption);
            }
        }

        public static bool IsPanelVisible(Guid panelId)
        {
            lock (panels)
                return panels.TryGetValue(panelId, out var panel) && panel.Visible;
        }

        /// <summary>Opens the panel in the dock bar it was last in, or in a new dock bar.</summary>
        public static void OpenPanel(Guid panelId) => Open(panelId, null);

        /// <summary>Opens the panel in the given dock bar.</summary>
        public static void OpenPanel(Guid dockBarId, Guid panelId) => Open(panelId, dockBarId);

        /// <summary>The dock bar the panel was opened in; Guid.Empty when it has not been opened.</summary>
        public static Guid PanelDockBar(Guid panelId)
        {
            lock (panels)
                return panels.TryGetValue(panelId, out var panel) ? panel.DockBarId : Guid.Empty;
        }

        /// <summary>The panel object created for the document, or null when it has not been opened for it.</summary>
        public static object GetPanel(Guid panelId, RhinoDoc rhinoDoc)
        {
            lock (panels)
            {
                if (rhinoDoc == null || !panels.TryGetValue(panelId, out var panel))
                    return null;
                return panel.Instances.TryGetValue(rhinoDoc.RuntimeSerialNumber, out var instance) ? instance : null;
            }
        }

        static void Open(Guid panelId, Guid? dockBarId)
        {
            Panel panel;
            lock (panels)
            {
                if (!panels.TryGetValue(panelId, out panel))
                    return;
            }
            if (dockBarId.HasValue)
                panel.DockBarId = dockBarId.Value;
            else if (panel.DockBarId == Guid.Empty)
                panel.DockBarId = Guid.NewGuid();
            panel.Visible = true;

            uint serialNumber = RhinoDoc.ActiveDoc?.RuntimeSerialNumber ?? 0;
            if (!panel.Instances.ContainsKey(serialNumber))
                panel.Instances[serialNumber] = Activator.CreateInstance(panel.Type, serialNumber);
        }

        sealed class Panel
        {
            internal Panel(Type type, string caption)
            {
                Type = type;
                Caption = caption;
            }

            internal Type Type { get; }
            internal string Caption { get; }
            internal bool Visible { get; set; }
            internal Guid DockBarId { get; set; }
            internal Dictionary<uint, object> Instances { get; } = new Dictionary<uint, object>();
        }
    }
}
