/*
 * Backs the boundary picker for one piece of bounded geometry. For each of six sides it offers a
 * list of candidate surfaces from the loaded project and a selected item that reads and writes the
 * geometry's boundary id for that side. Each candidate list is a deferred LINQ query whose filter
 * reads the opposite side's current selection, so aft candidates must lie below the chosen fore
 * position, and likewise for each pair. Setting a side writes the surface id into the geometry,
 * resets the opposite list through SetBoundryItemAvailability so bound controls re-read it, and
 * raises Refresh3dView. PickSingleBoundry takes a surface picked through the project manager and
 * routes it to the side named by its tag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eto.Forms;
using System.Windows;
using GarroVan.Core.Data;
using GarroVan.Core.Data.Base;
using GarroVan.Core.Data.Surfaces;
using Rhino.UI;

namespace GarroVan.PlugIn.CustomControls
{
    public class BoundrySelectionViewModel : ViewModel
    {
        /// <summary>
        /// Visibility flags for the six side pickers. All start true, and the constructor clears
        /// the pair that matches the geometry's own kind; for example, a Section hides Aft and
        /// Fore.
        /// </summary>
        public bool ShowAft { get; set; } = true;
        public bool ShowFore { get; set; } = true;
        public bool ShowPort { get; set; } = true;
        public bool ShowStarboard { get; set; } = true;
        public bool ShowTop { get; set; } = true;
        public bool ShowBottom { get; set; } = true;

        /// <summary>
        /// Raised after any side selection or candidate list is set, so the host can redraw the 3D
        /// view; with no subscribers the null-conditional invoke does nothing.
        /// </summary>
        public event EventHandler Refresh3dView;
        private void OnRefresh3dView()
        {
            Refresh3dView?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The side getters read this geometry's Aft, Fore, Port, Starboard, Top and Bottom ids
        /// lazily, and the side setters overwrite them.
        /// </summary>
        private RhinoBoundedGeometry boundedGeometry;
        private ProjectManager projectManager;
        /// <summary>
        /// Resolves stored boundary ids into Section, Deck or Longitudinal objects; it is taken
        /// from the project manager once, in the constructor.
        /// </summary>
        private GarroVan.Core.Data.IObjectRepo objectRepo;
        
        public BoundrySelectionViewModel(
            RhinoBoundedGeometry boundedGeometry,
            ProjectManager projectManager)
        {
            this.boundedGeometry = boundedGeometry;
            this.projectManager = projectManager;
            this.objectRepo = projectManager.GetObjectRepo();

             
            // Only the first matching type applies; a geometry of none of these three kinds keeps
            // all six pickers visible.
            if(boundedGeometry is Section) 
            {
                this.ShowAft = false;
                this.ShowFore = false;
            }
            else if(boundedGeometry is Deck) 
            {
                this.ShowTop = false;
                this.ShowBottom = false;
            }
            else if(boundedGeometry is Longitudinal)
            {
                this.ShowPort = false;
                this.ShowStarboard = false;
            }

             // Touching each getter builds and caches its query. Because Select and Where are
             // deferred, no project data is enumerated and no item is created until a binding or
             // FindViewModel iterates the list.
             _ = SectionsAft;
             _ = SectionsFore;
             _ = LongitudinalsPort;
             _ = LongitudinalsStarboard;
             _ = DecksTop;
             _ = DecksBottom;
        }

        
        /// <summary>
        /// Cached query; null means not built yet, and SetBoundryItemAvailability assigns null
        /// through the setter to force a rebuild.
        /// </summary>
        private IEnumerable<BoundryItemViewModel> sectionsAft;
        public IEnumerable<BoundryItemViewModel> SectionsAft
        {
            get
            {
                if(sectionsAft == null)
                {
                    // Each enumeration creates fresh item objects, so matching them to a selection
                    // relies on BoundryItemViewModel.Equals comparing surfaces.
                    sectionsAft =  LoadStationRhinoPlugIn.Instance.Project.Sections
                        .Select(ps => new BoundryItemViewModel(ps));

                    // The filter runs on every enumeration and reads Fore at that moment. Example:
                    // with Fore at Position 10, sections at 4 and 9 stay, one at 12 is dropped,
                    // and the Fore section itself is excluded; with no Fore, every section is
                    // offered.
                    sectionsAft = sectionsAft.Where(sec =>
                    {
                        if(this.Fore != null && this.Fore.Surface != null)
                        {
                            return !sec.Surface.Equals(this.Fore.Surface)
                            && sec.Surface.Position < this.Fore.Surface.Position;
                        }
                        return true;
                    });
                }
                return sectionsAft;
            }
            // Setting, usually to null, replaces the cache, notifies bound controls to re-read the
            // list and asks for a 3D refresh.
            set
            {
                sectionsAft = value;
                RaisePropertyChanged("SectionsAft");
                OnRefresh3dView();
            }
        }

        private IEnumerable<BoundryItemViewModel> sectionsFore;
        public IEnumerable<BoundryItemViewModel> SectionsFore
        {
            get
            {
                if(sectionsFore == null)
                {
                   sectionsFore =  LoadStationRhinoPlugIn.Instance.Project.Sections
                        .Select(ps => new BoundryItemViewModel(ps));

                    // Mirror of SectionsAft: keeps only sections strictly above the current Aft
                    // position, excluding Aft itself.
                    sectionsFore = sectionsFore.Where(sec =>
                    {
                        if(this.Aft != null && this.Aft.Surface != null)
                        {
                            return !sec.Surface.Equals(this.Aft.Surface)
                            && sec.Surface.Position > this.Aft.Surface.Position;
                        }
                        return true;
                    });
                }
                return sectionsFore;
            }
            set
            {
                sectionsFore = value;
                RaisePropertyChanged("SectionsFore");
                OnRefresh3dView();
            }
        }

        private IEnumerable<BoundryItemViewModel> decksBottom;
        public IEnumerable<BoundryItemViewModel> DecksBottom
        {
            get
            {
                if(decksBottom == null)
                {
                    decksBottom = LoadStationRhinoPlugIn.Instance.Project.Decks
                        .Select(ps => new BoundryItemViewModel(ps));

                    // Decks offered as bottom must lie strictly below the current Top deck's
                    // Position.
                    decksBottom= decksBottom.Where(sec =>
                    {
                        if(this.Top != null && this.Top.Surface != null)
                        {
                            return !sec.Surface.Equals(this.Top.Surface)
                            && sec.Surface.Position < this.Top.Surface.Position;
                        }
                        return true;
                    });
                }
                return decksBottom;
            }
            set
            {
                decksBottom = value;
                RaisePropertyChanged("DecksBottom");
                OnRefresh3dView();
            }
        }

        private IEnumerable<BoundryItemViewModel> decksTop;
        public IEnumerable<BoundryItemViewModel> DecksTop
        {
            get
            {
                if(decksTop == null)
                {
                    decksTop = LoadStationRhinoPlugIn.Instance.Project.Decks
                        .Select(ps => new BoundryItemViewModel(ps));

                    // Decks offered as top must lie strictly above the current Bottom deck's
                    // Position.
                    decksTop = decksTop.Where(sec =>
                    {
                        if(this.Bottom != null && this.Bottom.Surface != null)
                        {
                            return !sec.Surface.Equals(this.Bottom.Surface)
                            && sec.Surface.Position > this.Bottom.Surface.Position;
                        }
                        return true;
                    });
                }
                return decksTop;
            }
            set
            {
                decksTop = value;
                RaisePropertyChanged("DecksTop");
                OnRefresh3dView();
            }
        }

        private IEnumerable<BoundryItemViewModel> longitudinalsPort;
        public IEnumerable<BoundryItemViewModel> LongitudinalsPort
        {
            get
            {
                if(longitudinalsPort == null)
                {
                    longitudinalsPort = LoadStationRhinoPlugIn.Instance.Project.Longitudinals
                        .Select(ps => new BoundryItemViewModel(ps));
                    
                    // Port candidates must have a Position greater than the current Starboard
                    // longitudinal, so port is the higher-position side.
                    longitudinalsPort = longitudinalsPort.Where(sec =>
                    {
                        if(this.Starboard != null && this.Starboard.Surface != null)
                        {
                            return !sec.Surface.Equals(this.Starboard.Surface)
                            && sec.Surface.Position > this.Starboard.Surface.Position;
                        }
                        return true;
                    });
                }
                return longitudinalsPort;
            }
            set
            {
                longitudinalsPort = value;
                RaisePropertyChanged("LongitudinalsPort");
                OnRefresh3dView();
            }
        }

        private IEnumerable<BoundryItemViewModel> longitudinalsStarboard;
        public IEnumerable<BoundryItemViewModel> LongitudinalsStarboard
        {
            get
            {
                if(longitudinalsStarboard == null)
                {
                   longitudinalsStarboard = LoadStationRhinoPlugIn.Instance.Project.Longitudinals
                        .Select(ps => new BoundryItemViewModel(ps));

                     // Starboard candidates must have a Position less than the current Port
                     // longitudinal.
                     longitudinalsStarboard = longitudinalsStarboard.Where(sec =>
                    {
                        if(this.Port != null && this.Port.Surface != null)
                        {
                            return !sec.Surface.Equals(this.Port.Surface)
                            && sec.Surface.Position < this.Port.Surface.Position;
                        }
                        return true;
                    });
                }
                return longitudinalsStarboard;
            }
            set
            {
                longitudinalsStarboard = value;
                RaisePropertyChanged("LongitudinalsStarboard");
                OnRefresh3dView();
            }
        }

        /// <summary>
        /// Selected aft section; null until first read, when it is loaded from the geometry's
        /// stored Aft id.
        /// </summary>
        private BoundryItemViewModel? aft;
        public BoundryItemViewModel Aft
        {
            get
            {
                if(aft == null)
                {
                   // If the geometry has no Aft id, the getter returns null and retries the lookup
                   // on each later read.
                   if(this.boundedGeometry.Aft.HasValue)
                   {
                        aft = new BoundryItemViewModel(
                            this.objectRepo.GetObject<Section>(
                                this.boundedGeometry.Aft));
                   }
                }
                return aft;
            }
            set
            {
                aft = value;
                // Writes the id straight back into the geometry; assigning null clears the stored
                // boundary.
                boundedGeometry.Aft = value?.Surface.Id;
                
                RaisePropertyChanged("Aft");
                // In this setter CallerMemberName supplies "Aft", so SetBoundryItemAvailability
                // resets SectionsFore and its filter is re-applied against the new aft position.
                SetBoundryItemAvailability();
                OnRefresh3dView();
            }
        }

        private BoundryItemViewModel? fore;
        public BoundryItemViewModel Fore
        {
            get
            {
                if(fore == null)
                {
                    if(this.boundedGeometry.Fore.HasValue)
                    {
                        fore = new BoundryItemViewModel(
                            this.objectRepo.GetObject<Section>(
                                this.boundedGeometry.Fore));
                    }
                }
                return fore;
            }
            set
            {
                fore = value;
                boundedGeometry.Fore = value?.Surface.Id;

                RaisePropertyChanged("Fore");
                // Supplies "Fore", so aft candidates are re-filtered below the new fore position.
                SetBoundryItemAvailability();
                OnRefresh3dView();
            }
        }

        private BoundryItemViewModel? top;
        public BoundryItemViewModel Top
        {
            get
            {
                if(top == null)
                {
                    if(this.boundedGeometry.Top.HasValue)
                    {
                        // Top and Bottom resolve their ids as Deck objects; Port and Starboard
                        // below use Longitudinal.
                        top = new BoundryItemViewModel(
                            this.objectRepo.GetObject<Deck>(
                                this.boundedGeometry.Top));
                    }
                }
                return top;
            }
            set
            {
                this.top = value;
                boundedGeometry.Top = value?.Surface.Id;

                RaisePropertyChanged("Top");
                SetBoundryItemAvailability();
                OnRefresh3dView();
            }
        }

        private BoundryItemViewModel? bottom;
        public BoundryItemViewModel Bottom
        {
            get
            {
                if(bottom == null)
                {
                    if(this.boundedGeometry.Bottom.HasValue)
                    {
                        bottom = new BoundryItemViewModel(
                            this.objectRepo.GetObject<Deck>(
                                this.boundedGeometry.Bottom));
                    }
                }
                return bottom;
            }
            set
            {
                this.bottom = value;
                boundedGeometry.Bottom = value?.Surface.Id;
                
                RaisePropertyChanged("Bottom");
                SetBoundryItemAvailability();
                OnRefresh3dView();
            }
        }

        private BoundryItemViewModel? port;

        public BoundryItemViewModel Port
        {
            get
            {
                if(port == null)
                {
                    if(this.boundedGeometry.Port.HasValue)
                    {
                        port = new BoundryItemViewModel(
                            this.objectRepo.GetObject<Longitudinal>(
                                this.boundedGeometry.Port));
                    }
                }
                return port;
            }
            set
            {
                this.port = value;
                boundedGeometry.Port = value?.Surface.Id;

                
                RaisePropertyChanged("Port");
                SetBoundryItemAvailability();
                OnRefresh3dView();
            }
        }

        private BoundryItemViewModel? starboard;
        public BoundryItemViewModel Starboard
        {
            get
            {
                if(starboard == null)
                {
                    if(this.boundedGeometry.Starboard.HasValue)
                    {
                        starboard = new BoundryItemViewModel(
                            this.objectRepo.GetObject<Longitudinal>(
                                this.boundedGeometry.Starboard));
                    }
                }
                return starboard;
            }
            set
            {
                this.starboard = value;
                boundedGeometry.Starboard = value?.Surface.Id;
                
                RaisePropertyChanged("Starboard");
                SetBoundryItemAvailability();
                OnRefresh3dView();
            }
        }

        private RelayCommand<string> pickSingleBoundry;
        public RelayCommand<string> PickSingleBoundry {
            get {
                // Created on first read and reused afterwards.
                if(pickSingleBoundry == null)
                {
                    pickSingleBoundry = new RelayCommand<string>(tag => {

                        // The command parameter must be the exact name of both a
                        // GeometryBoundrySide member and one of the six side properties, because
                        // it is parsed as the enum and then used for reflection; an unknown name
                        // makes Enum.Parse throw.
                        GeometryBoundrySide side = (GeometryBoundrySide)Enum.Parse(
                            typeof(GeometryBoundrySide),
                            tag);

                        var selectedBoundry = projectManager.GetSingleBoundrySelection(side);
                        // A null result from the project manager leaves every selection unchanged.
                        if(selectedBoundry != null) {
                            // Looks the picked surface up in the already-filtered list for that
                            // side, so a surface outside the allowed range (for example, a section
                            // forward of Fore when picking Aft) yields null and is ignored.
                            var bvm = FindViewModel(tag, selectedBoundry);
                            if(bvm != null)
                            {
                                // Reflection calls the side's setter, which updates the geometry,
                                // resets the opposite list and refreshes the view; the next line
                                // repeats the setter's own change notification.
                                GetType().GetProperty(tag).SetValue(
                                    this,
                                    bvm);
                                RaisePropertyChanged(tag);
                            }
                        }
                    });
                }
                return pickSingleBoundry;
            }
        }

        /// <summary>
        /// Maps a side name to its candidate list and returns the item wrapping the given surface.
        /// Enumerating the list applies the current opposite-side filter, and names other than the
        /// six sides return null.
        /// </summary>
        private BoundryItemViewModel? FindViewModel(
            string tag,
            OpenSurface surface)
        {
            if(tag == "Aft")
            {
                return SectionsAft.FirstOrDefault(s => s.EqualsSurface(surface));
            }
            else if (tag == "Fore")
            {
                return SectionsFore.FirstOrDefault(s => s.EqualsSurface(surface));
            }
            else if (tag == "Port")
            {
                return LongitudinalsPort.FirstOrDefault(s => s.EqualsSurface(surface));
            }
            else if (tag == "Starboard")
            {
                return LongitudinalsStarboard.FirstOrDefault(s => s.EqualsSurface(surface));
            }
            else if (tag == "Top")
            {
                return DecksTop.FirstOrDefault(s => s.EqualsSurface(surface));
            }
            else if (tag == "Bottom")
            {
                return DecksBottom.FirstOrDefault(s => s.EqualsSurface(surface));
            }
            return null;
        }


        /// <summary>
        /// Removes selected items from available items for symmetrical boundry selection.
        /// E.g, if Fore is selected, Aft is not allowed to have geometry that is further forward. 
        /// </summary>
        /// <param name="callerName"></param>
        private void SetBoundryItemAvailability(
            [System.Runtime.CompilerServices.CallerMemberName] string? callerName = null)
        {
            // Resets the list opposite the caller: selecting Aft drops the SectionsFore cache, and
            // so on for each pair. Assigning null through the setter also raises that list's
            // change and refresh events, and any other caller name does nothing.
            switch(callerName) {
                case "Aft": SectionsFore = null; break;
                case "Fore": SectionsAft = null; break;
                case "Port": LongitudinalsStarboard = null; break;
                case "Starboard": LongitudinalsPort = null; break;
                case "Top": DecksBottom = null; break;
                case "Bottom": DecksTop = null; break;
            }
        }

    }

    /// <summary>
    /// One selectable surface entry. Two items are equal when their surfaces are equal, which lets
    /// selection lookups match items created by separate enumerations.
    /// </summary>
    public class BoundryItemViewModel : ViewModel {
            public OpenSurface Surface { get; private set; }
            /// <summary>
            /// Display text forwarded from the wrapped surface.
            /// </summary>
            public string Title => Surface.Title;
            private bool isSelectable;
            /// <summary>
            /// Starts true in the constructor; setting it raises a change notification for bound
            /// item templates.
            /// </summary>
            public bool IsSelectable {
                get {
                    return isSelectable;
                }
                set {
                    isSelectable = value;
                    RaisePropertyChanged("IsSelectable");
                }
            }

            public BoundryItemViewModel(OpenSurface surface)
            {
                this.Surface = surface;
                this.IsSelectable = true;
            }
            
            public bool EqualsSurface(OpenSurface other)
            {
                return this.Surface.Equals(other);
            }

            public override bool Equals(object? obj)
            {
                return obj is BoundryItemViewModel other ? this.Surface.Equals(other.Surface) : false;
            }

            /// <summary>
            /// Derived only from the surface's hash, keeping it consistent with Equals.
            /// </summary>
            public override int GetHashCode()
            {
                return -273849604 + EqualityComparer<OpenSurface>.Default.GetHashCode(this.Surface);
            }
        }
}
