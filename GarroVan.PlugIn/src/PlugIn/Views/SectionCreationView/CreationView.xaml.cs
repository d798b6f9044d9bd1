/*
 * Window code for editing a boundary surface through a CreationBaseViewModel, with a 3D preview of
 * the result. The constructor subscribes to six view model events (refresh, error, show and hide
 * progress, close, preview visibility), and the Closing handler removes the same six. On each
 * refresh the previous preview visuals are removed, BoundryCreator builds breps from the surface
 * and its current contours, and the breps are meshed into WPF models coloured by surface kind. The
 * project envelope is then added back as a translucent grey mesh. Static helpers convert Rhino
 * meshes and bounding boxes into WPF 3D types.
 */
using GarroVan.Core.Data;
using GarroVan.Core.Data.Surfaces;
using GarroVan.PlugIn.CustomControls;
using GarroVan.PlugIn.RhinoHelpers;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using Rhino.Geometry;
using System.ComponentModel;
using Color = System.Windows.Media.Color;
using BoundingBox = Rhino.Geometry.BoundingBox;


namespace GarroVan.PlugIn.Views.SectionCreationView;
/// <summary>
/// Interaction logic for CreationView.xaml
/// </summary>
public partial class CreationView : MetroWindow
{
    GarroVan.PlugIn.Views.BoundryCreationView.Base.CreationBaseViewModel vm;
    /// <summary>
    /// Set when a progress dialog has finished opening. Vm_HideProgress closes the dialog through
    /// this field.
    /// </summary>
    ProgressDialogController progressDialogController;
    /// <summary>
    /// Meshed once by CreateEnvelopModel. Later rebuilds remove this stored visual and add it again
    /// instead of meshing the envelope again.
    /// </summary>
    private System.Windows.Media.Media3D.ModelVisual3D envelope;
    /// <summary>
    /// The surface visuals added by the last rebuild, kept so that the next rebuild removes exactly
    /// these from View3D.
    /// </summary>
    private List<System.Windows.Media.Media3D.ModelVisual3D> visuals;
    private List<HelixToolkit.Wpf.LinesVisual3D> edges;
    /// <summary>
    /// Set after the first zoom so that later rebuilds keep the user's camera. A refresh with
    /// zoomExtends set to true clears it, which makes the next rebuild zoom once more.
    /// </summary>
    private bool zoomedToExtends = false;

    public CreationView(GarroVan.PlugIn.Views.BoundryCreationView.Base.CreationBaseViewModel viewModel)
    {
        InitializeComponent();
        // The same object becomes the DataContext below, and RebuildPreview reads it from there.
        vm = viewModel;

        vm.Refresh3dView += Vm_Refresh3dView;
        vm.ShowErrorMessage += Vm_ShowErrorMessage;
        vm.ShowProgress += Vm_ShowProgress;
        vm.HideProgress += Vm_HideProgress;
        vm.OnClose += Vm_OnClose;
        vm.Set3dViewVisibility += Vm_Set3dViewVisibility;

        DataContext = vm;
    }

    private void Vm_Set3dViewVisibility(object? sender, bool e)
    {
        Set3dViewVisibility(e);
    }

    private void Vm_Refresh3dView(object? sender, bool zoomExtends)
    {

        if (zoomExtends)
        {
            zoomedToExtends = false;
        }
        RebuildPreview();
    }

    private void Vm_ShowErrorMessage(object? sender, string e)
    {
        // The call is not awaited, so the handler returns while the message dialog is still open.
        DialogManager.ShowMessageAsync(this, "Error", e);
    }

    private void Vm_OnClose(object? sender, EventArgs e)
    {
        this.Close();
    }

    private async void Vm_ShowProgress(object? sender, ShowProgressEventArgs e)
    {
        // The field is assigned only after the dialog has opened. A HideProgress that arrives
        // before then finds no controller for this dialog.
        progressDialogController = await DialogManager.ShowProgressAsync(this, "Please wait", e.Message);
        progressDialogController.SetIndeterminate();
    }

    private async void Vm_HideProgress(object? sender, bool e)
    {
        // If no progress dialog has been shown, the request is ignored, and so is its request to
        // close the window.
        if (progressDialogController != null)
        {
            await progressDialogController.CloseAsync();
            // The bool also asks for the window to close, which happens only after the progress
            // dialog has closed.
            if (e)
            {
                this.Close();
            }
        }
    }

    /// <summary>
    /// Removes every handler added in the constructor, so later view model events no longer reach
    /// this closed window.
    /// </summary>
    private void MetroWindow_Closing(object sender, CancelEventArgs e)
    {
        vm.ShowProgress -= Vm_ShowProgress;
        vm.HideProgress -= Vm_HideProgress;
        vm.ShowErrorMessage -= Vm_ShowErrorMessage;
        vm.OnClose -= Vm_OnClose;
        vm.Refresh3dView -= Vm_Refresh3dView;
        vm.Set3dViewVisibility -= Vm_Set3dViewVisibility;

    }


    private void RebuildPreview()
    {
        // Removes the previous rebuild's visuals before new lists replace the tracking fields.
        // Without this step, each refresh would add another copy to View3D.
        if (visuals != null && visuals.Any())
            foreach (var item in visuals)
            {
                View3D.Children.Remove(item);

            }
        if (edges != null && edges.Any())
            foreach (var item in edges)
            {
                View3D.Children.Remove(item);

            }
        // The envelope is removed here as well and added again at the end, so it always follows
        // the surface models in Children.
        if (envelope is not null)
        {
            View3D.Children.Remove(envelope);
        }

        visuals = new List<System.Windows.Media.Media3D.ModelVisual3D>();
        edges = new List<HelixToolkit.Wpf.LinesVisual3D>();

        try
        {
            var vm = (GarroVan.PlugIn.Views.BoundryCreationView.Base.CreationBaseViewModel)this.DataContext;
            var surface = vm.BoundrySurface;
            // Copies the contour view model's current contours into the surface, so the build uses
            // the latest edits.
            surface.Contours = vm.ContourViewModel.Contours.ToList();

            var rh = new BoundryCreator(LoadStationRhinoPlugIn.Instance.RhinoService, LoadStationRhinoPlugIn.Instance.Project);
            var breps = rh.Create(surface);

            // On a failed build the old visuals are already gone; the catch below lets the
            // envelope be added again, so the preview shows only the envelope.
            if (!breps.Status) throw new InvalidOperationException(breps.ErrorText);

            // Each brep is meshed with the default parameters. A brep that gives no mesh
            // contributes an empty array instead of a null.
            var meshes = breps.Payload.SelectMany(b =>
            {
                MeshingParameters mp = MeshingParameters.Default;
                var m = Mesh.CreateFromBrep(b, mp);
                return m is null ? new Mesh[] { } : m;
            });

            BoundingBox? bbox = default;
            // Section surfaces are red, Longitudinal surfaces green, and any other surface blue.
            var clr = surface is Section ? ColorPallette.Red : surface is Longitudinal ? ColorPallette.Green : ColorPallette.Blue;

            // One material is shared by every mesh in this rebuild.
            System.Windows.Media.Media3D.DiffuseMaterial material = new System.Windows.Media.Media3D.DiffuseMaterial(new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(clr.R, clr.G, clr.B)));

            foreach (var item in meshes)
            {
                if (bbox is null)
                {
                    bbox = item.GetBoundingBox(true);
                }
                else
                {
                    // BoundingBox is a struct, and Union changes it in place. The box is therefore
                    // copied out, unioned with this mesh's box, and stored back into the nullable.
                    var box = bbox.Value;
                    box.Union(item.GetBoundingBox(true));
                    bbox = box;
                }
                System.Windows.Media.Media3D.GeometryModel3D mdl = new System.Windows.Media.Media3D.GeometryModel3D(ToMeshGeometry3D(item), material);
                // Setting the same material on the back faces makes the surface visible from
                // either side.
                mdl.BackMaterial = material;
                System.Windows.Media.Media3D.ModelVisual3D mv = new System.Windows.Media.Media3D.ModelVisual3D()
                {
                    Content = mdl,
                };
                visuals.Add(mv);
                View3D.Children.Add(mv);
            }

            if (!zoomedToExtends)
            {
                // The zoom animation runs over 500 ms and happens only while the flag is unset.
                View3D.ZoomExtents(ToRect3D(bbox.GetValueOrDefault()), 500);
                zoomedToExtends = true;
            }

        }
        catch (Exception)
        {

        }

        try
        {
            // The envelope is meshed only the first time. This block runs even when the surface
            // build failed, so the envelope is still shown.
            if (envelope is null)
            {
                CreateEnvelopModel();
            }
            else
            {
                View3D.Children.Add(envelope);
            }
        }
        catch (Exception)
        { }
    }

    public static System.Windows.Media.Media3D.Rect3D ToRect3D(Rhino.Geometry.BoundingBox bbox)
    {
        // An invalid box gives Rect3D.Empty.
        if (!bbox.IsValid)
        {
            return System.Windows.Media.Media3D.Rect3D.Empty;
        }

        // Width is at least three meters in model units, so a thin section still zooms to a usable
        // view. For example, with one meter equal to 1000 units, a box 200 wide becomes 3000 wide,
        // starting at the same Min.X. Height and depth are kept as they are.
        var width = Math.Max(bbox.Max.X - bbox.Min.X, LoadStationRhinoPlugIn.GetOneMeterInUnit() * 3);
        var height = bbox.Max.Y - bbox.Min.Y;
        var depth = bbox.Max.Z - bbox.Min.Z;

        return new System.Windows.Media.Media3D.Rect3D(
            bbox.Min.X, bbox.Min.Y, bbox.Min.Z,
            width,
            height,
            depth
        );
    }
    public static List<Line> GetMeshEdges(Mesh rhinoMesh)
    {
        var edges = new HashSet<(int, int)>();

        foreach (var face in rhinoMesh.Faces)
        {
            // Lists consecutive vertex index pairs: a quad A,B,C,D gives edges AB, BC, CD and DA,
            // and a triangle gives AB, BC and CA.
            int[] faceIndices = face.IsQuad ? new int[] { face.A, face.B, face.B, face.C, face.C, face.D, face.D, face.A }
                                            : new int[] { face.A, face.B, face.B, face.C, face.C, face.A };

            // Process each edge in the face
            for (int i = 0; i < faceIndices.Length; i += 2)
            {
                int index1 = faceIndices[i];
                int index2 = faceIndices[i + 1];

                (int, int) edge = index1 < index2 ? (index1, index2) : (index2, index1);
                // Each pair is stored with the smaller index first, so an edge shared by two faces
                // is kept only once. For example, (5,2) from one face and (2,5) from its neighbour
                // both become (2,5).
                edges.Add(edge);
            }
        }

        // Convert edges to Rhino Line array
        return edges.Select(e => new Line(rhinoMesh.Vertices[e.Item1], rhinoMesh.Vertices[e.Item2])).ToList();
    }


    public static HelixToolkit.Wpf.LinesVisual3D ConvertMeshEdgesToLines(Mesh rhinoMesh, double thickness = 1.0)
    {
        var edges = GetMeshEdges(rhinoMesh);
        var linesVisual = new HelixToolkit.Wpf.LinesVisual3D { Thickness = thickness };

        foreach (var edge in edges)
        {
            // Each edge adds two consecutive points, because LinesVisual3D draws one segment per
            // pair of points.
            linesVisual.Points.Add(new System.Windows.Media.Media3D.Point3D(edge.FromX, edge.FromY, edge.FromZ));
            linesVisual.Points.Add(new System.Windows.Media.Media3D.Point3D(edge.ToX, edge.ToY, edge.ToZ));
        }

        return linesVisual;
    }

    void CreateEnvelopModel()
    {
        // Only the first brep returned by the envelope's AsBrep(false) is meshed.
        var breps = LoadStationRhinoPlugIn.Instance.Project.Envelope.AsBrep(false);
        MeshingParameters mp = MeshingParameters.FastRenderMesh;
        var b = Mesh.CreateFromBrep(breps.FirstOrDefault(), mp);
        // CreateFromBrep can return several meshes, and JoinMeshes merges them into one model.
        var mesh = JoinMeshes(b);

        System.Windows.Media.SolidColorBrush mySolidColorBrush = new System.Windows.Media.SolidColorBrush();

        // An alpha of 100 out of 255 makes the grey envelope translucent, so the surface meshes
        // show through it.
        mySolidColorBrush.Color = Color.FromArgb(100, 192, 192, 192);

        mySolidColorBrush.Freeze();

        System.Windows.Media.Media3D.DiffuseMaterial material = new System.Windows.Media.Media3D.DiffuseMaterial(mySolidColorBrush);
        // No BackMaterial is set here, so only the envelope's front faces are drawn.
        System.Windows.Media.Media3D.GeometryModel3D mdl = new System.Windows.Media.Media3D.GeometryModel3D(ToMeshGeometry3D(mesh), material);
        envelope = new System.Windows.Media.Media3D.ModelVisual3D()
        {
            Content = mdl,
        };

        View3D.Children.Add(envelope);
    }

    public static Mesh JoinMeshes(IEnumerable<Mesh> meshes)
    {
        var joinedMesh = new Mesh();

        foreach (var mesh in meshes)
        {
            // Null meshes and meshes without vertices are skipped. With no usable input, the
            // result is an empty mesh.
            if (mesh != null && mesh.Vertices.Count > 0)
            {
                joinedMesh.Append(mesh);
            }
        }
        joinedMesh.Normals.ComputeNormals();  // Recompute normals for lighting effects
        joinedMesh.Compact();  // Optimize the joined mesh


        return joinedMesh;
    }
    public static HelixToolkit.Wpf.LinesVisual3D CreateEdgeLines(System.Windows.Media.Media3D.MeshGeometry3D mesh, System.Windows.Media.Color edgeColor, double thickness = 1.0)
    {
        var edgeLines = new HelixToolkit.Wpf.LinesVisual3D
        {
            Color = edgeColor,
            Thickness = thickness
        };

        var positions = mesh.Positions;
        var triangles = mesh.TriangleIndices;

        // Each triangle adds three segments as point pairs, so an edge shared by two triangles is
        // drawn twice. GetMeshEdges, by contrast, keeps shared edges only once.
        for (int i = 0; i < triangles.Count; i += 3)
        {
            System.Windows.Media.Media3D.Point3D p0 = positions[triangles[i]];
            System.Windows.Media.Media3D.Point3D p1 = positions[triangles[i + 1]];
            System.Windows.Media.Media3D.Point3D p2 = positions[triangles[i + 2]];

            edgeLines.Points.Add(p0);
            edgeLines.Points.Add(p1);

            edgeLines.Points.Add(p1);
            edgeLines.Points.Add(p2);

            edgeLines.Points.Add(p2);
            edgeLines.Points.Add(p0);
        }

        return edgeLines;
    }

    public static System.Windows.Media.Media3D.MeshGeometry3D ToMeshGeometry3D(Mesh rhinoMesh)
    {
        var geometryMesh = new System.Windows.Media.Media3D.MeshGeometry3D();

        // Convert vertices
        foreach (var vertex in rhinoMesh.Vertices)
        {
            // Vertices keep their order, so the face indices below can be copied unchanged into
            // TriangleIndices.
            geometryMesh.Positions.Add(new System.Windows.Media.Media3D.Point3D(vertex.X, vertex.Y, vertex.Z));
        }

        // Convert faces (triangles and quads)
        foreach (var face in rhinoMesh.Faces)
        {
            // A Rhino triangle face stores equal C and D indices, so only three indices are copied
            // for it. A quad is split along its A–C diagonal, which keeps both halves in the
            // quad's winding order so they face the same way.
            if (face.IsTriangle)
            {
                // Add a single triangle
                geometryMesh.TriangleIndices.Add(face.A);
                geometryMesh.TriangleIndices.Add(face.B);
                geometryMesh.TriangleIndices.Add(face.C);
            }
            else if (face.IsQuad)
            {
                // Add two triangles for a quad face
                // First triangle: A, B, C
                geometryMesh.TriangleIndices.Add(face.A);
                geometryMesh.TriangleIndices.Add(face.B);
                geometryMesh.TriangleIndices.Add(face.C);

                // Second triangle: A, C, D
                geometryMesh.TriangleIndices.Add(face.A);
                geometryMesh.TriangleIndices.Add(face.C);
                geometryMesh.TriangleIndices.Add(face.D);
            }
        }


        return geometryMesh;
    }

    private void Set3dViewVisibility(bool visible)
    {
        if (visible)
        {
            // When the preview is shown, the tab control spans one grid row. When it is hidden,
            // the tab control spans three rows and takes the space left by the title and the 3D
            // view.
            System.Windows.Controls.Grid.SetRowSpan(tabControl, 1);
            titlePreview.Visibility = System.Windows.Visibility.Visible;
            View3D.Visibility = System.Windows.Visibility.Visible;
        }
        else
        {
            System.Windows.Controls.Grid.SetRowSpan(tabControl, 3);
            titlePreview.Visibility = System.Windows.Visibility.Collapsed;
            View3D.Visibility = System.Windows.Visibility.Collapsed;
        }

    }

    private void tabControl_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
        if (tabControl.SelectedItem is System.Windows.Controls.TabItem tab)
        {
            // Only the Corrugation tab can hide the preview, following
            // CorrugationViewModel.Show3dPreview. Every other tab shows it.
            if ((string?)tab.Header != "Corrugation")
            {
                Set3dViewVisibility(true);
            }
            else
            {
                Set3dViewVisibility(vm.CorrugationViewModel.Show3dPreview);
            }
        }
    }
}
