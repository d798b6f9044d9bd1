// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry): Rhino.PersistentSettings.
using System.Collections.Generic;

namespace Rhino
{
    /// <summary>
    /// A plug-in's settings, kept in memory for the life of the process (Rhino also writes them to
    /// its settings file). Items and child nodes share one store here, so DeleteItem and DeleteChild
    /// both remove a key.
    /// </summary>
    public class PersistentSettings
    {
        readonly Dictionary<string, string> values = new Dictionary<string, string>();

        internal PersistentSettings()
        {
        }

        public void SetString(string key, string value) => values[key] = value;

        /// <summary>False, with value null, when nothing is stored under key.</summary>
        public bool TryGetString(string key, out string value) => values.TryGetValue(key, out value);

        public bool DeleteChild(string key) => values.Remove(key);

        public void DeleteItem(string key) => values.Remove(key);
    }
}
