// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry): Rhino.RhinoApp.
using System;
using Rhino.Commands;

namespace Rhino
{
    public static class RhinoApp
    {
        /// <summary>Raised when the application is idle; here, when the host calls RaiseIdle.</summary>
        public static event EventHandler Idle;

        /// <summary>
        /// Host-side member (Rhino has no such member: it raises Idle from its own message loop).
        /// The host calls it where Rhino would be idle, e.g. once after loading the plug-in.
        /// </summary>
        public static void RaiseIdle() => Idle?.Invoke(null, EventArgs.Empty);

        /// <summary>The Rhino version this stand-in answers for: 8.</summary>
        public static Version Version { get; } = new Version(8, 0);

        /// <summary>Writes to the command line, here the console.</summary>
        public static void WriteLine(string message) => Console.WriteLine(message);

        /// <summary>There is no Rhino main window here: IntPtr.Zero.</summary>
        public static IntPtr MainWindowHandle() => IntPtr.Zero;

        /// <summary>
        /// Runs the command named by the script (its English name; leading "_", "-" and "!" are
        /// ignored) on the active document. True when a command with that name exists and was run,
        /// whatever it returned.
        /// </summary>
        public static bool RunScript(string script, bool echo)
        {
            var name = (script ?? "").Trim().TrimStart('_', '-', '!');
            var command = Command.Find(name);
            if (command == null)
                return false;
            if (echo)
                WriteLine(command.EnglishName);
            command.Run(RhinoDoc.ActiveDoc, RunMode.Interactive);
            return true;
        }
    }
}
