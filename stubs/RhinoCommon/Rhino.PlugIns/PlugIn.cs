// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry): Rhino.PlugIns.PlugIn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Rhino.Commands;
using Rhino.FileIO;

namespace Rhino.PlugIns
{
    public abstract class PlugIn
    {
        static readonly Dictionary<Assembly, Guid> loaded = new Dictionary<Assembly, Guid>();

        protected PlugIn()
        {
        }

        /// <summary>The plug-in's settings (kept in memory here).</summary>
        public PersistentSettings Settings { get; } = new PersistentSettings();

        public virtual PlugInLoadTime LoadTime => PlugInLoadTime.WhenNeeded;

        protected virtual LoadReturnCode OnLoad(ref string errorMessage) => LoadReturnCode.Success;

        protected virtual bool ShouldCallWriteDocument(FileWriteOptions options) => false;

        protected virtual void WriteDocument(RhinoDoc doc, BinaryArchiveWriter archive, FileWriteOptions options)
        {
        }

        protected virtual void ReadDocument(RhinoDoc doc, BinaryArchiveReader archive, FileReadOptions options)
        {
        }

        /// <summary>
        /// Loads the plug-in assembly at path as Rhino does: creates its PlugIn subclass, then an
        /// object of each of its Command subclasses, then calls OnLoad. plugInId is the assembly's
        /// Guid attribute (else the plug-in type's GUID). Failures are written to the command line.
        /// </summary>
        public static LoadPlugInResult LoadPlugIn(string path, out Guid plugInId)
        {
            plugInId = Guid.Empty;
            try
            {
                var assembly = Assembly.LoadFrom(path);
                lock (loaded)
                {
                    if (loaded.TryGetValue(assembly, out plugInId))
                        return LoadPlugInResult.SuccessAlreadyLoaded;
                }

                var types = assembly.GetExportedTypes();
                var plugInType = types.FirstOrDefault(t => typeof(PlugIn).IsAssignableFrom(t) && !t.IsAbstract);
                if (plugInType == null)
                {
                    RhinoApp.WriteLine($"{path}: no plug-in class found.");
                    return LoadPlugInResult.ErrorUnknown;
                }
                var guidAttribute = assembly.GetCustomAttribute<GuidAttribute>();
                plugInId = guidAttribute != null ? new Guid(guidAttribute.Value) : plugInType.GUID;

                var plugIn = (PlugIn)Activator.CreateInstance(plugInType);
                foreach (var commandType in types.Where(t => typeof(Command).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null))
                    Activator.CreateInstance(commandType);

                string errorMessage = null;
                if (plugIn.OnLoad(ref errorMessage) != LoadReturnCode.Success)
                {
                    RhinoApp.WriteLine($"{path}: {errorMessage}");
                    return LoadPlugInResult.ErrorUnknown;
                }
                lock (loaded)
                    loaded[assembly] = plugInId;
                return LoadPlugInResult.Success;
            }
            catch (Exception ex)
            {
                RhinoApp.WriteLine($"{path}: {(ex as TargetInvocationException)?.InnerException ?? ex}");
                return LoadPlugInResult.ErrorUnknown;
            }
        }
    }

    public enum PlugInLoadTime
    {
        AtStartup = 1,
        WhenNeeded = 2,
    }

    /// <summary>
    /// This stub defines only Success. RhinoCommon's LoadReturnCode also has ErrorShowDialog and
    /// ErrorNoDialog.
    /// </summary>
    public enum LoadReturnCode
    {
        Success = 0,
    }

    public enum LoadPlugInResult
    {
        Success = 0,
        SuccessAlreadyLoaded = 1,
        ErrorUnknown = 2,
    }
}
