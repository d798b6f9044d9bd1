/*
 * Panel content that shows the splash screen, the welcome view or the outline tree in
 * transitioningControl, depending on whether the plug-in has loaded, the user is logged in and the
 * project has an envelope. The plug-in's EnvelopeSelected and UserLoggedOut events drive the later
 * switches.
 */
namespace GarroVan.Views
{
    using System;
    using System.Windows.Controls;
    using GarroVan.Core.Data.Base;
    using GarroVan.PlugIn;
    using GarroVan.PlugIn.Views;
    using GarroVan.PlugIn.Views.BoundryCreationView.Base;
    using GarroVan.Views.OutlineTreeView.ViewModels;
    using MahApps.Metro.Controls;
    using Rhino.DocObjects;
    using Rhino.Geometry;

    public partial class MainPanel : UserControl
    {
        public static Func<CreationBaseViewModel, MetroWindow> CreateCreationView;

        /// <summary>
        /// Guards ShowOutlineView against rebuilding a tree that is already shown; the envelope and
        /// logout handlers clear it to force a rebuild.
        /// </summary>
        private bool outlineViewIsVisible = false;
        public MainPanel(uint docSerial)
        {
            // An exception thrown while loading the XAML is passed on, since without the markup
            // there is no transitioningControl to show content in.
            try
            {
                this.InitializeComponent();
            }
            catch (Exception)
            {
                throw;
            }

            // If the plug-in finished its idle setup before this panel was built, content is
            // chosen at once; otherwise the splash screen runs first and calls the same method
            // after a successful license check.
            if (LoadStationRhinoPlugIn.Instance.IsLoaded)
                Instance_PluginInitialized(null, null);
            else
                this.transitioningControl.Content = new SplashScreen(() => { Instance_PluginInitialized(this, EventArgs.Empty); });

            LoadStationRhinoPlugIn.Instance.EnvelopeSelected += Instance_EnvelopeSelected;
            LoadStationRhinoPlugIn.Instance.UserLoggedOut += Instance_UserLoggedOut;
        }

        private void Instance_UserLoggedOut(object sender, EventArgs e)
        {
            this.Logout();
        }

        private void Instance_PluginInitialized(object sender, EventArgs e)
        {
            // A project with an envelope goes straight to the outline tree; a missing project, or
            // one without an envelope, gets the welcome view.
            if (LoadStationRhinoPlugIn.Instance.Project?.HasEnvelope ?? false)
                this.ShowOutlineView();
            else
            {
                this.transitioningControl.Content = new WelcomeView();
            }
        }

        private void ShowOutlineView()
        {
            if (!this.outlineViewIsVisible)
            {
                this.outlineViewIsVisible = true;
                // The view model takes the plug-in's current project and services, so a new
                // envelope needs a new view model.
                var vm = new OutlineTreeViewModel(LoadStationRhinoPlugIn.Instance.Project,
                    LoadStationRhinoPlugIn.Instance.ProjectManager, LoadStationRhinoPlugIn.Instance.RhinoService);
                this.transitioningControl.Content = new GarroVan.PlugIn.Views.OutlineTreeView.OutlineTreeView(vm);
            }
        }

        private void Instance_EnvelopeSelected(object sender, EventArgs e)
        {
            // A changed envelope builds the outline again, so its envelope row is the new one.
            this.outlineViewIsVisible = false;
            this.ShowOutlineView();
        }

        private void Logout()
        {
            this.outlineViewIsVisible = false;
            this.transitioningControl.Content = new SplashScreen(() => { Instance_PluginInitialized(this, EventArgs.Empty); });
        }
    }
}
