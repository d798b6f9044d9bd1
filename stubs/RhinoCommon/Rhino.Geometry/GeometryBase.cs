// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry): Rhino.Geometry.GeometryBase.
using System.Collections.Generic;
using Rhino.DocObjects;

namespace Rhino.Geometry
{
    public abstract class GeometryBase
    {
        readonly Dictionary<string, string> userStrings = new Dictionary<string, string>();

        internal GeometryBase(ObjectType objectType)
        {
            ObjectType = objectType;
        }

        /// <summary>Surface for surfaces, Brep for breps, and so on, as in Rhino.</summary>
        public ObjectType ObjectType { get; }

        /// <summary>The tight axis-aligned box of the geometry (every box here is exact).</summary>
        public BoundingBox GetBoundingBox(bool accurate) => ComputeBoundingBox();

        /// <summary>The string stored under key, or null.</summary>
        public string GetUserString(string key) => key != null && userStrings.TryGetValue(key, out var value) ? value : null;

        /// <summary>Stores value under key; a null value removes the key.</summary>
        public bool SetUserString(string key, string value)
        {
            if (string.IsNullOrEmpty(key))
                return false;
            if (value == null)
                userStrings.Remove(key);
            else
                userStrings[key] = value;
            return true;
        }

        internal abstract BoundingBox ComputeBoundingBox();

        /// <summary>A deep copy, user strings included.</summary>
        internal abstract GeometryBase Duplicate();

        /// <summary>Scales the geometry about the world origin.</summary>
        internal abstract void Scale(double factor);

        internal T CopyUserStringsTo<T>(T target) where T : GeometryBase
        {
            foreach (var pair in userStrings)
                target.userStrings[pair.Key] = pair.Value;
            return target;
        }

        internal static Point3d Scaled(Point3d p, double factor) => new Point3d(p.X * factor, p.Y * factor, p.Z * factor);
    }
}
