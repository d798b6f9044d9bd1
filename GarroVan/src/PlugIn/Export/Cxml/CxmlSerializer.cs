/*
 * Writes a ship project to an XML file of hull particulars, categories and faceted compartments.
 * The three-argument Serialize builds one mesh entry per compartment plus one titled "Envelop" for
 * the envelope. The four-argument overload matches those entries back to compartments by object Id
 * and to the envelope by that title. MapCompartmentTpCxmlCompartment turns each match into an XML
 * compartment, calling CalculateCentroid, SignedAreaOfATriangle and SignedVolumeOfATetrahedron
 * once per triangle. The remaining classes give the XML its shape; every value they hold is a
 * string already formatted in the invariant culture, so XmlSerializer writes it unchanged.
 */
using GarroVan.Core.Data.Base;
using MgLoadCore.Geometry;
using Rhino;
using System.Globalization;
using System.IO;
using System.Xml.Serialization;

namespace GarroVan.PlugIn.Export.Cxml
{

    /// <summary>
    /// Holds no state; each Serialize call reads the project and writes one file.
    /// </summary>
    public class CxmlSerializer
    {
        /// <summary>
        /// Gathers the geometry of every compartment and of the envelope, then hands the list to
        /// the overload that writes the file.
        /// </summary>
        public string Serialize(ProjectManager project, string outputPath, UnitSystem unitSystem)
        {
            var sourceMeshes = project.GetCompartments().Select(c => new MeshExtractionResult
            {
                CompartmentTitle = c.Title,
                Mesh = c.Geometry,
                CompartmentObjectId = c.Id,
            }).ToList();
            // The envelope goes last and is keyed by the title "Envelop", because the overload
            // looks compartments up by Id but the envelope by this exact title.
            sourceMeshes.Add(new MeshExtractionResult
            {
                CompartmentTitle = "Envelop",
                Mesh = project.GetEnvelope().Geometry,
                CompartmentObjectId = project.GetEnvelope().Id
            });

            return Serialize(project, sourceMeshes, outputPath, unitSystem);
        }

        /// <summary>
        /// Hull particulars and frame spacings are converted to metres here. Compartments are
        /// mapped with scale 1, so their coordinates and volumes pass through unscaled, with only Y
        /// negated in the written vertices and extents.
        /// </summary>
        public string Serialize(ProjectManager project, List<MeshExtractionResult> meshes, string outputPath, UnitSystem unitSystem)
        {
            // Factor from the model unit to metres: for millimetres it is 0.001, so a length of
            // 120000 is written as "120.000000" by F6.
            double scaleCoeff = RhinoMath.UnitScale(unitSystem, UnitSystem.Meters);
            // One UTC timestamp is shared by the frame table and the categories; each compartment
            // takes its own timestamp when mapped, which can fall in a later second.
            var creationTime = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
            var projectedShip = project.GetShip();

            // Every compartment needs an entry in meshes carrying its Id; otherwise FirstOrDefault
            // yields null and the mapping throws when it reads the mesh. A missing category is
            // allowed and falls back to defaults.
            var compartmentDtos = project.GetCompartments().Select(c =>
            {
                var mesh = meshes.FirstOrDefault(m => m.CompartmentObjectId == c.Id);
                var category = project.GetCategories().FirstOrDefault(cat => cat.Id == c.CategoryId);
                return MapCompartmentTpCxmlCompartment(c, mesh, 1, category);
            }).ToList();

            // The envelope is optional: without an "Envelop" entry it is left out. It is mapped
            // without a category, so its damage permeability falls back to "100.000000".
            var envelopeMesh = meshes.FirstOrDefault(m => m.CompartmentTitle == "Envelop");
            if (envelopeMesh != null)
            {
                compartmentDtos.Add(MapCompartmentTpCxmlCompartment(project.GetEnvelope(), envelopeMesh, 1));
            }

            // Lengths go through scaleCoeff and F6; IMO number, tonnages and year use F0, which
            // rounds to a whole number with no decimals. HalfSiding, RiseOfFloor, BilgeRadius and
            // RakeOfKeel are always zero. The category list comes from the ship's own Categories,
            // not from the project categories used to label compartments. ReferencePoints stays
            // null, and XmlSerializer omits null elements, so no reference_points element is
            // written.
            var hull = new TidGeometry
            {
                Description = new Description
                {
                    Value = "From Load Station"
                },
                GeneralParticulars = new GeneralParticulars
                {
                    Units = "metres",
                    MainDimensions = new MainDimensions
                    {
                        ShipId = projectedShip.Specification.Name,
                        Loa = projectedShip.Dimensions.LengthOverAll.Scale(scaleCoeff).ToString("F6", CultureInfo.InvariantCulture),
                        Lpp = projectedShip.Dimensions.LengthBetweenPerpendiculars.Scale(scaleCoeff).ToString("F6", CultureInfo.InvariantCulture),
                        Beam = projectedShip.Dimensions.Beam.Scale(scaleCoeff).ToString("F6", CultureInfo.InvariantCulture),
                        Draft = projectedShip.Dimensions.Draught.Scale(scaleCoeff).ToString("F6", CultureInfo.InvariantCulture),
                        MaxDepth = projectedShip.Dimensions.Depth.Scale(scaleCoeff).ToString("F6", CultureInfo.InvariantCulture),
                        HalfSiding = "0.000000",
                        RiseOfFloor = "0.000000",
                        BilgeRadius = "0.000000",
                        RakeOfKeel = "0.000000",
                        SternOh = projectedShip.Dimensions.SternOverhang.Scale(scaleCoeff).ToString("F6", CultureInfo.InvariantCulture),
                        StemOh = projectedShip.Dimensions.StemOverhang.Scale(scaleCoeff).ToString("F6", CultureInfo.InvariantCulture),
                        MaximumZ = projectedShip.Dimensions.MaximumZ.Scale(scaleCoeff).ToString("F6", CultureInfo.InvariantCulture),
                        MinimumZ = projectedShip.Dimensions.MinimumZ.Scale(scaleCoeff).ToString("F6", CultureInfo.InvariantCulture),
                        ShellThickness = projectedShip.Dimensions.ShellThickness.Scale(scaleCoeff).ToString("F6", CultureInfo.InvariantCulture),
                        KeelThickness = projectedShip.Dimensions.KeelThickness.Scale(scaleCoeff).ToString("F6", CultureInfo.InvariantCulture),
                    },
                    ShipClassification = new ShipClassification
                    {
                        YardNo = projectedShip.Specification.YardNo,
                        ImoNumber = projectedShip.Specification.ImoNumber.ToString("F0", CultureInfo.InvariantCulture),
                        GrossTonnage = projectedShip.Specification.GrossTonnage.ToString("F0", CultureInfo.InvariantCulture),
                        NetTonnage = projectedShip.Specification.NetTonnage.ToString("F0", CultureInfo.InvariantCulture),
                        Displacement = projectedShip.Specification.Displacement.ToString("F6", CultureInfo.InvariantCulture),
                        Lightship = projectedShip.Specification.Lightship.ToString("F6", CultureInfo.InvariantCulture),
                        LoadDraft = projectedShip.Specification.LoadedDraught.ToString("F6", CultureInfo.InvariantCulture),
                        Company = projectedShip.Specification.Company,
                        Person = projectedShip.Specification.Person,
                        Comments = projectedShip.Specification.Comments,
                        ShipName = projectedShip.Specification.Name,
                        ClassNumber = projectedShip.Specification.ClassNumber,
                        ShipType = projectedShip.Specification.ShipType,
                        CallLetters = projectedShip.Specification.CallLetters,
                        Flag = projectedShip.Specification.Flag,
                        PortOfRegistry = projectedShip.Specification.PortOfRegistery,
                        Builder = projectedShip.Specification.Builder,
                        YearOfBuild = projectedShip.Specification.Year.ToString("F0", CultureInfo.InvariantCulture),
                    },
                    FrameTable = new FrameTable
                    {
                        OriginToFrame0 = projectedShip.FrameTableDefinition.OriginToZero.Scale(scaleCoeff).ToString("F6", CultureInfo.InvariantCulture),
                        Direction = projectedShip.FrameTableDefinition.Direction.ToString(),
                        Modified = creationTime,
                        FrameSpacings = projectedShip.FrameTableDefinition.FrameSpacing.Select(fs =>
                       new FrameSpacing
                       {
                           From = fs.FrameNo.ToString(CultureInfo.InvariantCulture),
                           Spacing = fs.Spacing.Scale(scaleCoeff).ToString("F6", CultureInfo.InvariantCulture),
                       }).ToList(),
                    }
                },
                Compartments = new Compartments
                {
                    Units = "metres",
                    Categories = new Categories
                    {
                        Modified = creationTime,
                        CategoryList = projectedShip.Categories.Select(c =>
                        new Category
                        {
                            Id = c.CategoryId,
                            Name = c.Name,
                            DefaultContents = c.DefaultContentName,
                            DefaultDamperm = c.DamagePerm.ToString("F6", CultureInfo.InvariantCulture),
                            MaxFillingPct = c.MaxFillingPerc.ToString("F6", CultureInfo.InvariantCulture),
                        }).ToList(),
                    },
                    CompartmentsList = compartmentDtos
                },

            };

            // The StreamWriter creates or overwrites the file at outputPath and is disposed, which
            // flushes it, before returning; a bad path or a missing directory throws here.
            XmlSerializer serializer = new XmlSerializer(typeof(TidGeometry));
            using (StreamWriter writer = new StreamWriter(outputPath))
            {
                serializer.Serialize(writer, hull);
            }

            return string.Empty;
        }

        /// <summary>
        /// Maps one compartment and its mesh to the XML compartment: a facet list, total volume
        /// with centre of buoyancy, bounding extents and the vertex list. Positions are multiplied
        /// by scale, and Y is negated in the written vertices and extents, so the minimum extent
        /// takes the negated largest Y. Numbers are written in the invariant culture.
        /// </summary>
        private Compartment MapCompartmentTpCxmlCompartment(GarroVan.Core.Data.Compartment lsComp, MeshExtractionResult extractionResult, double scale, GarroVan.Core.Data.Category category = null)
        {
            // One facet per triangle, in the mesh's triangle order.
            List<Facet> facetsDto = new List<Facet>();
            // Reference point for every facet's signed volume and the source of the centre of
            // buoyancy; a mesh without a centre of volume falls back to the default point, with
            // all coordinates zero.
            Point3D meshCov = extractionResult.Mesh.CenterOfVolume.GetValueOrDefault().Scale(scale, true);

            // TriangleIndices is a flat list with three entries per triangle: 6 entries give
            // facets from entries 0–2 and 3–5. A count that is not a multiple of three makes i + 1
            // or i + 2 run past the end and throw.
            for (int i = 0; i < extractionResult.Mesh.TriangleIndices.Count; i += 3)
            {
                int i0 = extractionResult.Mesh.TriangleIndices[i];
                int i1 = extractionResult.Mesh.TriangleIndices[i + 1];
                int i2 = extractionResult.Mesh.TriangleIndices[i + 2];

                // Centroid, area and volume use these unmirrored positions; only the written
                // vertices and extents have Y negated.
                var p0 = extractionResult.Mesh.Positions[i0].Scale(scale, true);
                var p1 = extractionResult.Mesh.Positions[i1].Scale(scale, true);
                var p2 = extractionResult.Mesh.Positions[i2].Scale(scale, true);

                var facetCentroid = CalculateCentroid(p0, p1, p2);

                // Swapping I1 and I2 reverses the triangle's winding. Negating Y in the written
                // vertices is a mirror, which also reverses winding, so together the written
                // triangle keeps the source mesh's orientation.
                facetsDto.Add(new Facet
                {
                    I0 = i0.ToString(),
                    I1 = i2.ToString(),
                    I2 = i1.ToString(),
                    Cgx = facetCentroid.X.ToString("F6", CultureInfo.InvariantCulture),
                    Cgy = facetCentroid.Y.ToString("F6", CultureInfo.InvariantCulture),
                    Cgz = facetCentroid.Z.ToString("F6", CultureInfo.InvariantCulture),
                    DA = SignedAreaOfATriangle(p0, p1, p2).ToString("F6", CultureInfo.InvariantCulture),
                    DV = SignedVolumeOfATetrahedron(p0, p1, p2, meshCov).ToString("F6", CultureInfo.InvariantCulture),
                });
            }

            // Perm is fixed at 100 and payload at false. Buoyant is "true" only for the envelope,
            // since bool.ToString gives "True" or "False" and is lowercased. Volume is cubic and
            // scales by scale cubed: scale 0.001 turns 2e9 into 2.000000. With Y negated, the
            // minimum Y extent comes from Bounds.MaxY: MinY -2 and MaxY 5 give min -5 and max 2.
            // The Z extents are Location.Z and Location.Z plus SizeZ. Vertices keep the Positions
            // order, so facet indices point straight into the vertex list.
            return new Compartment
            {
                Id = "COMPARTMENT_" + lsComp.CompartmentId,
                Name = lsComp.Title,
                Payload = "false",
                Type = "facet",
                Perm = "100.000000",
                Damperm = category?.DamagePerm.ToString("F6", CultureInfo.InvariantCulture) ?? "100.000000",
                Buoyant = (lsComp is GarroVan.Core.Data.Envelope).ToString().ToLowerInvariant(),
                Category = category?.Name ?? string.Empty,
                Modified = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture),
                TotalVolume = new TotalVolume()
                {
                    Mp = new Mp()
                    {
                        Volume = extractionResult.Mesh.Volume.GetValueOrDefault().Scale(scale * scale * scale).ToString("F6", CultureInfo.InvariantCulture),
                        Lcb = meshCov.X.ToString("F6", CultureInfo.InvariantCulture),
                        Tcb = meshCov.Y.ToString("F6", CultureInfo.InvariantCulture),
                        Vcb = meshCov.Z.ToString("F6", CultureInfo.InvariantCulture),
                    }
                },
                MinExtent = new Extent
                {
                    Vertex = new Vertex
                    {
                        X = ((double)extractionResult.Mesh.Bounds.MinX).Scale(scale).ToString("F6", CultureInfo.InvariantCulture),
                        Y = ((double)extractionResult.Mesh.Bounds.MaxY).Scale(-1 * scale).ToString("F6", CultureInfo.InvariantCulture),
                        Z = ((double)extractionResult.Mesh.Bounds.Location.Z).Scale(scale).ToString("F6", CultureInfo.InvariantCulture),
                    }
                },
                MaxExtent = new Extent
                {
                    Vertex = new Vertex
                    {
                        X = ((double)extractionResult.Mesh.Bounds.MaxX).Scale(scale).ToString("F6", CultureInfo.InvariantCulture),
                        Y = ((double)extractionResult.Mesh.Bounds.MinY).Scale(-1 * scale).ToString("F6", CultureInfo.InvariantCulture),
                        Z = (((double)extractionResult.Mesh.Bounds.Location.Z).Scale(scale) + ((double)extractionResult.Mesh.Bounds.SizeZ).Scale(scale)).ToString("F6", CultureInfo.InvariantCulture),
                    }
                },
                Faces = new Faces
                {
                    Face = new Face()
                    {
                        Vertices = new Vertices()
                        {
                            VertexList = extractionResult.Mesh.Positions.Select(p => new Vertex
                            {
                                X = p.X.Scale(scale).ToString("F6", CultureInfo.InvariantCulture),
                                Y = p.Y.Scale(-1.0 * scale).ToString("F6", CultureInfo.InvariantCulture),
                                Z = p.Z.Scale(scale).ToString("F6", CultureInfo.InvariantCulture),
                            }).ToList(),
                        },
                        Facets = new Facets()
                        {
                            FacetList = facetsDto
                        }
                    }
                },

            };
        }

        /// <summary>
        /// Averages the three corners: (0,0,0), (3,0,0) and (0,3,0) give (1,1,0).
        /// </summary>
        public Point3D CalculateCentroid(Point3D a, Point3D b, Point3D c)
        {
            double centroidX = (a.X + b.X + c.X) / 3.0;
            double centroidY = (a.Y + b.Y + c.Y) / 3.0;
            double centroidZ = (a.Z + b.Z + c.Z) / 3.0;
            return new Point3D(centroidX, centroidY, centroidZ);
        }

        /// <summary>
        /// Half the cross product's length is the area, and the sign is the sign of the Z component
        /// of (p2 − top) × (p1 − top). For top (0,0,0), p1 (1,0,0) and p2 (0,1,0) the cross product
        /// is (0,0,−1), giving −0.5. A triangle whose normal has zero Z, such as a vertical one,
        /// yields 0 whatever its size.
        /// </summary>
        public static double SignedAreaOfATriangle(Point3D top, Point3D p1, Point3D p2)
        {
            Vector3D res = Vector3D.CrossProduct(p2 - top, p1 - top);
            return res.Length * Math.Sign(res.Z) / 2;
        }
        /// <summary>
        /// Computes (p0 − r) · ((p1 − r) × (p2 − r)) / 6, the signed volume of the tetrahedron from
        /// refPoint r to the triangle. Over a closed, consistently wound mesh these terms sum to
        /// the enclosed volume, with a sign set by the winding. For r at the origin and corners
        /// (1,0,0), (0,1,0), (0,0,1) the result is 1/6, written 0.166667.
        /// </summary>
        public static double SignedVolumeOfATetrahedron(Point3D trianglep0, Point3D trianglep1, Point3D trianglep2, Point3D refPoint)
        {
            Vector3D v1 = trianglep0 - refPoint;
            Vector3D v2 = trianglep1 - refPoint;
            Vector3D v3 = trianglep2 - refPoint;

            // The rows are filled in reverse order (v3, v2, v1), and the expression below is the
            // negated determinant; each step flips the sign, so the two cancel.
            double m11 = v3.X;
            double m12 = v3.Y;
            double m13 = v3.Z;
            double m21 = v2.X;
            double m22 = v2.Y;
            double m23 = v2.Z;
            double m31 = v1.X;
            double m32 = v1.Y;
            double m33 = v1.Z;

            return 1.0 / 6.0 * (m13 * m22 * m31 - m12 * m23 * m31 - m13 * m21 * m32 + m11 * m23 * m32 + m12 * m21 * m33 - m11 * m22 * m33);
        }
    }

    /// <summary>
    /// Root of the written document, named tid_geometry.
    /// </summary>
    [XmlRoot("tid_geometry")]
    public class TidGeometry
    {
        [XmlElement("description")]
        public Description Description { get; set; }
        [XmlElement("general_particulars")]
        public GeneralParticulars GeneralParticulars { get; set; }
        [XmlElement("compartments")]
        public Compartments Compartments { get; set; }
        [XmlElement("reference_points")]
        public ReferencePoints ReferencePoints { get; set; }
    }

    /// <summary>
    /// Written as the element's text content rather than as an attribute; the serializer sets a
    /// fixed label.
    /// </summary>
    public class Description
    {
        [XmlText]
        public string Value { get; set; }

        /// <summary>
        /// XmlIgnore keeps this computed flag out of the XML; it is true for any non-empty text.
        /// </summary>
        [XmlIgnore]
        public bool ValueSpecified => !string.IsNullOrEmpty(Value);
    }

    /// <summary>
    /// The serializer always sets units to "metres", the unit its header lengths are converted to.
    /// </summary>
    public class GeneralParticulars
    {
        [XmlAttribute("units")]
        public string Units { get; set; }
        [XmlElement("main_dimensions")]
        public MainDimensions MainDimensions { get; set; }
        [XmlElement("ship_classification")]
        public ShipClassification ShipClassification { get; set; }
        [XmlElement("frame_table")]
        public FrameTable FrameTable { get; set; }
    }

    /// <summary>
    /// Every value is a preformatted string, so no culture-dependent number formatting reaches the
    /// file; a null string produces no attribute.
    /// </summary>
    public class MainDimensions
    {
        [XmlAttribute("ship_id")]
        public string ShipId { get; set; }
        [XmlAttribute("loa")]
        public string Loa { get; set; }
        [XmlAttribute("lpp")]
        public string Lpp { get; set; }
        [XmlAttribute("beam")]
        public string Beam { get; set; }
        [XmlAttribute("draft")]
        public string Draft { get; set; }
        [XmlAttribute("max_depth")]
        public string MaxDepth { get; set; }
        [XmlAttribute("half_siding")]
        public string HalfSiding { get; set; }
        [XmlAttribute("rise_of_floor")]
        public string RiseOfFloor { get; set; }
        [XmlAttribute("bilge_radius")]
        public string BilgeRadius { get; set; }
        [XmlAttribute("rake_of_keel")]
        public string RakeOfKeel { get; set; }
        [XmlAttribute("stern_oh")]
        public string SternOh { get; set; }
        [XmlAttribute("stem_oh")]
        public string StemOh { get; set; }
        [XmlAttribute("maximum_z")]
        public string MaximumZ { get; set; }
        [XmlAttribute("minimum_z")]
        public string MinimumZ { get; set; }
        [XmlAttribute("shell_thickness")]
        public string ShellThickness { get; set; }
        [XmlAttribute("keel_thickness")]
        public string KeelThickness { get; set; }
    }

    /// <summary>
    /// Text fields such as company, person or comments are copied unformatted from the ship
    /// specification, and a null one is left out.
    /// </summary>
    public class ShipClassification
    {
        [XmlAttribute("yard_no")]
        public string YardNo { get; set; }
        [XmlAttribute("imo_number")]
        public string ImoNumber { get; set; }
        [XmlAttribute("gross_tonnage")]
        public string GrossTonnage { get; set; }
        [XmlAttribute("net_tonnage")]
        public string NetTonnage { get; set; }
        [XmlAttribute("displacement")]
        public string Displacement { get; set; }
        [XmlAttribute("lightship")]
        public string Lightship { get; set; }
        [XmlAttribute("load_draft")]
        public string LoadDraft { get; set; }
        [XmlAttribute("company")]
        public string Company { get; set; }
        [XmlAttribute("person")]
        public string Person { get; set; }
        [XmlAttribute("comments")]
        public string Comments { get; set; }
        [XmlAttribute("ship_name")]
        public string ShipName { get; set; }
        [XmlAttribute("class_number")]
        public string ClassNumber { get; set; }
        [XmlAttribute("ship_type")]
        public string ShipType { get; set; }
        [XmlAttribute("call_letters")]
        public string CallLetters { get; set; }
        [XmlAttribute("flag")]
        public string Flag { get; set; }
        [XmlAttribute("port_of_registry")]
        public string PortOfRegistry { get; set; }
        [XmlAttribute("builder")]
        public string Builder { get; set; }
        [XmlAttribute("year_of_build")]
        public string YearOfBuild { get; set; }
    }

    /// <summary>
    /// With XmlElement on the list, the frame_spacing elements repeat directly inside frame_table,
    /// with no wrapping element.
    /// </summary>
    public class FrameTable
    {
        [XmlAttribute("origin_to_frame0")]
        public string OriginToFrame0 { get; set; }
        [XmlAttribute("direction")]
        public string Direction { get; set; }
        [XmlAttribute("modified")]
        public string Modified { get; set; }
        [XmlElement("frame_spacing")]
        public List<FrameSpacing> FrameSpacings { get; set; }
    }

    /// <summary>
    /// from holds the frame number in invariant formatting; spacing is converted to metres with F6.
    /// </summary>
    public class FrameSpacing
    {
        [XmlAttribute("from")]
        public string From { get; set; }
        [XmlAttribute("spacing")]
        public string Spacing { get; set; }
    }

    /// <summary>
    /// One compartment element per list entry, in list order, with the envelope last when present.
    /// </summary>
    public class Compartments
    {
        [XmlAttribute("units")]
        public string Units { get; set; }
        [XmlElement("categories")]
        public Categories Categories { get; set; }
        [XmlElement("compartment")]
        public List<Compartment> CompartmentsList { get; set; }
    }

    public class Categories
    {
        [XmlAttribute("modified")]
        public string Modified { get; set; }
        [XmlElement("category")]
        public List<Category> CategoryList { get; set; }
    }

    /// <summary>
    /// Damage permeability and maximum filling are written with F6 from the ship's category
    /// records.
    /// </summary>
    public class Category
    {
        [XmlAttribute("id")]
        public string Id { get; set; }
        [XmlAttribute("name")]
        public string Name { get; set; }
        [XmlAttribute("default_contents")]
        public string DefaultContents { get; set; }
        [XmlAttribute("default_damperm")]
        public string DefaultDamperm { get; set; }
        [XmlAttribute("max_filling_pct")]
        public string MaxFillingPct { get; set; }
    }

    /// <summary>
    /// id is "COMPARTMENT_" plus the compartment's CompartmentId; category is the matched
    /// category's name, or empty when none matched.
    /// </summary>
    public class Compartment
    {
        [XmlAttribute("id")]
        public string Id { get; set; }
        [XmlAttribute("name")]
        public string Name { get; set; }
        [XmlAttribute("payload")]
        public string Payload { get; set; }
        [XmlAttribute("type")]
        public string Type { get; set; }
        [XmlAttribute("perm")]
        public string Perm { get; set; }
        [XmlAttribute("damperm")]
        public string Damperm { get; set; }
        [XmlAttribute("buoyant")]
        public string Buoyant { get; set; }
        [XmlAttribute("category")]
        public string Category { get; set; }
        [XmlAttribute("modified")]
        public string Modified { get; set; }
        [XmlElement("total_volume")]
        public TotalVolume TotalVolume { get; set; }
        [XmlElement("min_extent")]
        public Extent MinExtent { get; set; }
        [XmlElement("max_extent")]
        public Extent MaxExtent { get; set; }
        [XmlElement("faces")]
        public Faces Faces { get; set; }
    }

    public class TotalVolume
    {
        [XmlElement("mp")]
        public Mp Mp { get; set; }
    }

    /// <summary>
    /// volume, lcb, tcb and vcb come from the mesh's volume and centre of volume X, Y and Z; Y is
    /// not negated here.
    /// </summary>
    public class Mp
    {
        [XmlAttribute("volume")]
        public string Volume { get; set; }
        [XmlAttribute("lcb")]
        public string Lcb { get; set; }
        [XmlAttribute("tcb")]
        public string Tcb { get; set; }
        [XmlAttribute("vcb")]
        public string Vcb { get; set; }
    }

    /// <summary>
    /// Holds one corner of the mesh bounds; because Y is negated, min and max take Y from the
    /// opposite bound.
    /// </summary>
    public class Extent
    {
        [XmlElement("vertex")]
        public Vertex Vertex { get; set; }
    }
    /// <summary>
    /// Used by extents, face vertex lists and deck edges.
    /// </summary>
    public class Vertex
    {
        [XmlAttribute("x")]
        public string X { get; set; }
        [XmlAttribute("y")]
        public string Y { get; set; }
        [XmlAttribute("z")]
        public string Z { get; set; }
    }

    public class Faces
    {
        [XmlElement("face")]
        public Face Face { get; set; }
    }
    /// <summary>
    /// The serializer writes one face per compartment, holding all of its vertices and all of its
    /// facets.
    /// </summary>
    public class Face
    {
        [XmlElement("vertices")]
        public Vertices Vertices { get; set; }
        [XmlElement("facets")]
        public Facets Facets { get; set; }
    }
    public class Vertices
    {
        [XmlElement("vertex")]
        public List<Vertex> VertexList { get; set; }
    }

    public class Facets
    {
        [XmlElement("facet")]
        public List<Facet> FacetList { get; set; }
    }
    /// <summary>
    /// i0, i1 and i2 are zero-based indices into the face's vertex list; dV, dA and the cg values
    /// come from unmirrored positions.
    /// </summary>
    public class Facet
    {
        [XmlAttribute("i0")]
        public string I0 { get; set; }
        [XmlAttribute("i1")]
        public string I1 { get; set; }
        [XmlAttribute("i2")]
        public string I2 { get; set; }
        [XmlAttribute("dV")]
        public string DV { get; set; }
        [XmlAttribute("dA")]
        public string DA { get; set; }
        [XmlAttribute("cgx")]
        public string Cgx { get; set; }
        [XmlAttribute("cgy")]
        public string Cgy { get; set; }
        [XmlAttribute("cgz")]
        public string Cgz { get; set; }
    }

    /// <summary>
    /// CxmlSerializer never fills this, so none of these elements comes from its output.
    /// </summary>
    public class ReferencePoints
    {
        [XmlElement("unprotected_opneings")]
        public UnprotectedOpenings UnprotectedOpenings { get; set; }
        [XmlElement("protected_openings")]
        public ProtectedOpenings ProtectedOpenings { get; set; }
        [XmlElement("deck_edge")]
        public DeckEdge DeckEdge { get; set; }
        [XmlElement("profile")]
        public Profile Profile { get; set; }

    }

    public class UnprotectedOpenings
    {
        [XmlElement("opening")]
        public List<Opening> Openings { get; set; }
    }

    public class ProtectedOpenings
    {
        [XmlElement("opening")]
        public List<Opening> Openings { get; set; }
    }

    public class Opening
    {
        [XmlAttribute("x")]
        public string X { get; set; }
        [XmlAttribute("y")]
        public string Y { get; set; }
        [XmlAttribute("z")]
        public string Z { get; set; }
        [XmlAttribute("compid")]
        public string CompId { get; set; }
        [XmlAttribute("compid2")]
        public string CompId2 { get; set; }
        [XmlAttribute("state")]
        public string State { get; set; }
    }

    public class DeckEdge
    {
        [XmlElement("vertex")]
        public List<Vertex> Vertices { get; set; }
    }

    /// <summary>
    /// Points are written as point2d elements with u and v attributes, one element per list entry.
    /// </summary>
    public class Profile
    {
        [XmlElement("point2d")]
        public List<Point2D> Points { get; set; }
    }

    public class Point2D
    {
        [XmlAttribute("u")]
        public string U { get; set; }
        [XmlAttribute("v")]
        public string V { get; set; }
    }

}
