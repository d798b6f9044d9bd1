/*
 * Turns a Rhino object into a triangle model. The object's Brep is meshed with fixed settings, the
 * pieces are joined and triangulated, and Rhino reduces the mesh when it has more than 75000
 * faces. The result is then copied into a Geometry3D and passed to MeshSimplifier.
 */
using GarroVan.PlugIn.RhinoHelpers;

using MgLoadCore;
using MgLoadCore.Geometry;
using MgLoadCore.MeshOp;

using Rhino.DocObjects;
using Rhino.Geometry;

using System.Linq;

using static GarroVan.PlugIn.RhinoHelpers.RhinoExtensions;

using Mesh = Rhino.Geometry.Mesh;

namespace GarroVan.PlugIn;

public class MeshExtractionService
{
    public MgLoadCore.Geometry.Geometry3D ExtractGeometry(RhinoObject rhinoObj)
    {
        var mesh = CreateOptimalMesh(rhinoObj.AsBrep());
        // The ratio passed to Reduce is 75000 divided by the face count: 150000 faces give 0.5,
        // and 75000 gives 1.0. An empty mesh makes this a float division by zero.
        return MeshSimplifier.Reduce(Map(mesh), 75000f / mesh.Faces.Count);
    }

    private Mesh CreateOptimalMesh(Brep brep)
    {
        // 1. Create mesh via Rhino native functions.
        var param = MeshingParameters.Default;
        // Edge lengths range from 0.1 to 1 in model units, so large objects produce many faces,
        // and the 75000-face check below then trims them.
        param.MaximumEdgeLength = 1;
        param.MinimumEdgeLength = 0.1;
        param.GridAspectRatio = 1;
        param.Tolerance = 0.01;
        param.JaggedSeams = false;
        param.RefineGrid = true;
        param.SimplePlanes = true;
        Mesh[]? subMeshes = Mesh.CreateFromBrep(brep, param);

        // 2. Recollect
        var finalMesh = new Mesh();
        // CreateFromBrep can return null; that gives an empty mesh.
        foreach (var subMesh in subMeshes ?? Array.Empty<Mesh>())
            finalMesh.Append(subMesh);

        // Quads are split so every face is a triangle, since Map reads only corners A, B and C and
        // would drop the fourth corner of a quad.
        finalMesh.Faces.ConvertQuadsToTriangles();

        // Rhino's Reduce runs only above the cap, aiming at 75000 faces without distortion, with
        // accuracy 10 and size normalization.
        if (finalMesh.Faces.Count > 75000)
        {
            int faceCount = 75000;
            bool allowDistortion = false;
            int accuracy = 10;
            bool normalizeSize = true;
            finalMesh.Reduce(faceCount, allowDistortion, accuracy, normalizeSize);
        }

        return finalMesh;
    }

    private Geometry3D Map(Mesh mesh)
    {
        var model = new Geometry3D();

        //Mapping
        foreach (var v in mesh.Vertices)
        {
            model.Positions.Add(new Point3D(v.X, v.Y, v.Z));
        }

        // Face indices are used as they stand, so the positions must have been added in the same
        // order as mesh.Vertices.
        foreach (var f in mesh.Faces)
        {
            var p1 = model.Positions[f.A];
            var p2 = model.Positions[f.B];
            var p3 = model.Positions[f.C];
            model.TriangleIndices.Add(f.A);
            model.TriangleIndices.Add(f.B);
            model.TriangleIndices.Add(f.C);
            model.Triangles.Add(new TriangleClass(p1, p2, p3));
        }
        return model;
    }
}
