// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry): Rhino.Commands.Command.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Commands
{
    /// <summary>
    /// A command. Each command object registers itself when created (PlugIn.LoadPlugIn creates the
    /// commands of a plug-in assembly, as Rhino does); RhinoApp.RunScript runs one by its English
    /// name.
    /// </summary>
    public abstract class Command
    {
        static readonly List<Command> commands = new List<Command>();

        protected Command()
        {
            lock (commands)
                commands.Add(this);
        }

        public abstract string EnglishName { get; }

        protected abstract Result RunCommand(RhinoDoc doc, RunMode mode);

        internal Result Run(RhinoDoc doc, RunMode mode) => RunCommand(doc, mode);

        internal static Command Find(string englishName)
        {
            lock (commands)
                return commands.FirstOrDefault(c => string.Equals(c.EnglishName, englishName, StringComparison.OrdinalIgnoreCase));
        }
    }
}
