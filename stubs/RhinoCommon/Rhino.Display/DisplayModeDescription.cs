// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry): Rhino.Display.DisplayModeDescription.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Rhino.Display
{
    /// <summary>
    /// A named display mode. The modes known here are the ones imported from ini files; only a
    /// mode's id and name are read from the file.
    /// </summary>
    public class DisplayModeDescription
    {
        static readonly Dictionary<Guid, DisplayModeDescription> modes = new Dictionary<Guid, DisplayModeDescription>();

        DisplayModeDescription(Guid id, string englishName)
        {
            Id = id;
            EnglishName = englishName;
        }

        internal Guid Id { get; }
        internal string EnglishName { get; }

        /// <summary>The mode with this name (case is ignored), or null.</summary>
        public static DisplayModeDescription FindByName(string englishName)
        {
            lock (modes)
                return modes.Values.FirstOrDefault(m => string.Equals(m.EnglishName, englishName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The mode with this id, or null.</summary>
        public static DisplayModeDescription GetDisplayMode(Guid id)
        {
            lock (modes)
                return modes.TryGetValue(id, out var mode) ? mode : null;
        }

        /// <summary>
        /// Reads a display-mode ini file: the first section named [DisplayMode\{id}] gives the id, its
        /// Name= line the name. Registers the mode (replacing one with the same id) and returns its
        /// id; Guid.Empty when the file is missing, unreadable or has no such section.
        /// </summary>
        public static Guid ImportFromFile(string path)
        {
            string[] lines;
            try
            {
                lines = File.ReadAllLines(path);
            }
            catch (Exception)
            {
                return Guid.Empty;
            }

            Guid id = Guid.Empty;
            string name = null;
            foreach (var raw in lines)
            {
                var line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    if (id != Guid.Empty)
                        break;
                    var section = line.Substring(1, line.Length - 2).Trim();
                    const string prefix = "DisplayMode\\";
                    if (section.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) &&
                        Guid.TryParse(section.Substring(prefix.Length), out var parsed))
                        id = parsed;
                    continue;
                }
                int equals = line.IndexOf('=');
                if (id != Guid.Empty && name == null && equals > 0 &&
                    string.Equals(line.Substring(0, equals).Trim(), "Name", StringComparison.OrdinalIgnoreCase))
                    name = line.Substring(equals + 1).Trim();
            }
            if (id == Guid.Empty)
                return Guid.Empty;

            lock (modes)
                modes[id] = new DisplayModeDescription(id, name ?? "");
            return id;
        }
    }
}
