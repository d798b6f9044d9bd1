// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry): Rhino.RhinoDoc.
using System;
using System.Collections.Generic;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;

namespace Rhino
{
    /// <summary>
    /// A model: its object table, groups, views, units and tolerances. The static events are raised
    /// by the tables and by unit changes, with the document as sender.
    /// </summary>
    public sealed class RhinoDoc
    {
        static uint lastSerialNumber;

        UnitSystem modelUnitSystem = UnitSystem.Millimeters;

        RhinoDoc()
        {
            RuntimeSerialNumber = ++lastSerialNumber;
            Objects = new ObjectTable(this);
            Views = new ViewTable();
            Groups = new GroupTable();
        }

        /// <summary>
        /// A new, unsaved document with Rhino's no-template settings: millimetres, absolute
        /// tolerance 0.001, angle tolerance 1 degree. A template file is not read here.
        /// </summary>
        public static RhinoDoc Create(string modelTemplateFileName) => new RhinoDoc();

        /// <summary>The document the user works in; set by the host (and by tests).</summary>
        public static RhinoDoc ActiveDoc { get; set; }

        /// <summary>The number that identifies the document while the process runs.</summary>
        internal uint RuntimeSerialNumber { get; }

        public ObjectTable Objects { get; }
        public ViewTable Views { get; }
        public GroupTable Groups { get; }

        /// <summary>Setting it changes the units without scaling the model (see AdjustModelUnitSystem).</summary>
        public UnitSystem ModelUnitSystem
        {
            get => modelUnitSystem;
            set => AdjustModelUnitSystem(value, false);
        }

        public double ModelAbsoluteTolerance { get; set; } = 0.001;

        public double ModelAngleToleranceRadians { get; set; } = Math.PI / 180.0;

        /// <summary>The file the document was saved to: null, since documents here are never saved.</summary>
        public string Path => null;

        /// <summary>
        /// The name of the model unit system (there are no page units here), e.g. "mm" abbreviated,
        /// otherwise "millimeters", "Millimeter" and so on.
        /// </summary>
        public string GetUnitSystemName(bool modelUnits, bool capitalize, bool singular, bool abbreviate)
        {
            if (!unitNames.TryGetValue(modelUnitSystem, out var names))
                return "";
            if (abbreviate)
                return names.Abbreviation;
            var name = singular ? names.Singular : names.Plural;
            return capitalize && name.Length > 0 ? char.ToUpperInvariant(name[0]) + name.Substring(1) : name;
        }

        /// <summary>
        /// Changes the model units. With scale, every object is scaled by the unit ratio and
        /// UnitsChangedWithScaling is raised; DocumentPropertiesChanged is raised either way. False
        /// when the units are already newUnitSystem.
        /// </summary>
        public bool AdjustModelUnitSystem(UnitSystem newUnitSystem, bool scale)
        {
            if (newUnitSystem == modelUnitSystem)
                return false;
            double factor = RhinoMath.UnitScale(modelUnitSystem, newUnitSystem);
            modelUnitSystem = newUnitSystem;
            if (scale)
            {
                foreach (var rhinoObject in Objects)
                    rhinoObject.Geometry.Scale(factor);
                UnitsChangedWithScaling?.Invoke(this, new UnitsChangedWithScalingEventArgs(this, factor));
            }
            DocumentPropertiesChanged?.Invoke(this, new DocumentEventArgs(this));
            return true;
        }

        public static event EventHandler<DocumentEventArgs> DocumentPropertiesChanged;
        public static event EventHandler<UnitsChangedWithScalingEventArgs> UnitsChangedWithScaling;

        /// <summary>
        /// Raised when Rhino has opened a file. No file is opened here, so it is never raised and
        /// handlers are not kept.
        /// </summary>
        public static event EventHandler<DocumentEventArgs> EndOpenDocument
        {
            add { }
            remove { }
        }

        public static event EventHandler<RhinoObjectEventArgs> DeleteRhinoObject;
        public static event EventHandler<RhinoObjectSelectionEventArgs> SelectObjects;
        public static event EventHandler<RhinoObjectSelectionEventArgs> DeselectObjects;

        /// <summary>
        /// Raised when all objects are deselected at once. Nothing here deselects all, so it is never
        /// raised and handlers are not kept.
        /// </summary>
        public static event EventHandler<RhinoDeselectAllObjectsEventArgs> DeselectAllObjects
        {
            add { }
            remove { }
        }

        internal void OnDeleteRhinoObject(RhinoObject rhinoObject) => DeleteRhinoObject?.Invoke(this, new RhinoObjectEventArgs(rhinoObject));

        internal void OnSelectObjects(RhinoObject rhinoObject) => SelectObjects?.Invoke(this, new RhinoObjectSelectionEventArgs(new[] { rhinoObject }));

        internal void OnDeselectObjects(RhinoObject rhinoObject) => DeselectObjects?.Invoke(this, new RhinoObjectSelectionEventArgs(new[] { rhinoObject }));

        static readonly Dictionary<UnitSystem, (string Plural, string Singular, string Abbreviation)> unitNames =
            new Dictionary<UnitSystem, (string, string, string)>
            {
                [UnitSystem.None] = ("none", "none", ""),
                [UnitSystem.Microns] = ("microns", "micron", "um"),
                [UnitSystem.Millimeters] = ("millimeters", "millimeter", "mm"),
                [UnitSystem.Centimeters] = ("centimeters", "centimeter", "cm"),
                [UnitSystem.Meters] = ("meters", "meter", "m"),
                [UnitSystem.Kilometers] = ("kilometers", "kilometer", "km"),
                [UnitSystem.Microinches] = ("microinches", "microinch", "uin"),
                [UnitSystem.Mils] = ("mils", "mil", "mil"),
                [UnitSystem.Inches] = ("inches", "inch", "in"),
                [UnitSystem.Feet] = ("feet", "foot", "ft"),
                [UnitSystem.Miles] = ("miles", "mile", "mi"),
                [UnitSystem.CustomUnits] = ("custom units", "custom unit", "cu"),
                [UnitSystem.Angstroms] = ("angstroms", "angstrom", "A"),
                [UnitSystem.Nanometers] = ("nanometers", "nanometer", "nm"),
                [UnitSystem.Decimeters] = ("decimeters", "decimeter", "dm"),
                [UnitSystem.Dekameters] = ("dekameters", "dekameter", "dam"),
                [UnitSystem.Hectometers] = ("hectometers", "hectometer", "hm"),
                [UnitSystem.Megameters] = ("megameters", "megameter", "Mm"),
                [UnitSystem.Gigameters] = ("gigameters", "gigameter", "Gm"),
                [UnitSystem.Yards] = ("yards", "yard", "yd"),
                [UnitSystem.PrinterPoints] = ("points", "point", "pt"),
                [UnitSystem.PrinterPicas] = ("picas", "pica", "pc"),
                [UnitSystem.NauticalMiles] = ("nautical miles", "nautical mile", "nmi"),
                [UnitSystem.AstronomicalUnits] = ("astronomical units", "astronomical unit", "au"),
                [UnitSystem.LightYears] = ("light years", "light year", "ly"),
                [UnitSystem.Parsecs] = ("parsecs", "parsec", "pc"),
            };
    }
}
