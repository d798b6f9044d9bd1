/*
 * Converts GarroVan points and data objects to Rhino geometry. Rhino ids stored on surfaces and
 * compartments are looked up through the plug-in's Rhino service and turned into Breps, with
 * surfaces converted by ToBrep. It also unions Brep bounding boxes, rebuilds invalid Breps from
 * their valid faces, and converts degrees to radians.
 */
using System.Linq;
using System.Collections.Generic;

using Rhino.DocObjects;
using Rhino.Geometry;

using GarroVan.Core;
using GarroVan.Core.Data;
using GarroVan.Core.Data.Base;
using GarroVan.Core.Data.Surfaces;



namespace GarroVan.PlugIn.RhinoHelpers
{
    public static class RhinoExtensions
    {
        public static Point3d ToRhinoPoint3d(this Point3D p, double zOffset = 0) => new Point3d(p.X, p.Y, p.Z + zOffset);

        /// <summary>
        /// The sequence is lazy, so each enumeration repeats the lookups. An id with no Rhino
        /// object yields null, and a Surface is converted from the object's own geometry. Anything
        /// else goes through the RhinoObject overload, which honours getCopy.
        /// </summary>
        public static IEnumerable<Brep> AsBrep(this OpenSurface surface, bool getCopy = false) => surface.RhinoIds
                .Select(rId =>
                    {
                        var rObj = LoadStationRhinoPlugIn.Instance.RhinoService.GetObject(rId);

                        if (rObj is null)
                        {
                            return null;
                        }

                        return
                            rObj.Geometry.ObjectType == ObjectType.Surface
                                ? ((Surface)rObj.Geometry).ToBrep()
                                : AsBrep(rObj, getCopy);
                    }
                );

        public static Brep AsBrep(this GeometryBase geometry, bool getCopy = false)
        {
            if (geometry is null)
            {
                return null;
            }

            if (geometry.ObjectType == ObjectType.Surface || geometry is NurbsSurface)
            {
                return ((Surface)geometry).ToBrep();
            }
            // Geometry that is neither a surface nor a Brep gives null.
            return geometry as Brep;
        }

        public static IEnumerable<Brep> AsBrep(this Compartment compartment, bool getCopy = false)
        {
            return compartment.RhinoIds.Select(rId =>
                            {
                                var rObj = LoadStationRhinoPlugIn.Instance.RhinoService.GetObject(rId);

                                return rObj.AsBrep(getCopy);
                            }
                        );
        }

        /// <summary>
        /// Unions the accurate bounding box of each Brep. An empty sequence gives
        /// default(BoundingBox), not a box built from any Brep.
        /// </summary>
        public static BoundingBox GetBoundingBox(this IEnumerable<Brep> breps)
        {
            var boundingBox = default(BoundingBox?);

            foreach (var brep in breps)
            {
                if (!boundingBox.HasValue)
                {
                    boundingBox = brep.GetBoundingBox(true);
                }
                else
                {
                    boundingBox = BoundingBox.Union(boundingBox.Value, brep.GetBoundingBox(true));
                }
            }

            return boundingBox.GetValueOrDefault();
        }

        public static Brep AsBrep(this RhinoObject rObj, bool getCopy = false)
        {
            if (rObj?.Geometry is null)
            {
                return null;
            }

            // With getCopy, the Brep comes from a duplicate of the object's geometry rather than
            // the document object's own geometry.
            var geometry = getCopy ? rObj.DuplicateGeometry() : rObj.Geometry;
            return geometry.ObjectType == ObjectType.Surface ? ((Surface)geometry).ToBrep() : geometry as Brep;
        }

        /// <summary>
        /// A valid Brep is returned as is. Otherwise its valid faces are duplicated and joined
        /// within tolerance, and the first valid joined Brep is returned. The result is null when
        /// no face is valid, the join fails, or no joined Brep is valid.
        /// </summary>
        public static Brep TrySanitizeBrep(Brep brep, double tolerance)
        {
            if (brep.IsValid)
            {
                return brep;
            }

            var faces = brep.Faces.Where(f => f.IsValid).Select(f => f.DuplicateFace(true)).ToList();

            if (faces.Count == 0)
            {
                return null;
            }

            var result = Brep.JoinBreps(faces, tolerance);

            if (result is null)
            {
                return null;
            }

            return result.FirstOrDefault(b => b.IsValid);
        }

        /// <summary>
        /// Degrees to radians; 90 gives PI/2.
        /// </summary>
        public static double ToRadians(this double angle) => angle * System.Math.PI / 180.0;
    }
}
