/*
 * Backs the project settings window by editing a deep copy of the project, and Save raises OnSave
 * with that copy. Each page's view model is built on first access over one part of the copy's
 * Ship. Page views fetch these view models through the static Instance, so this object must exist
 * before those views are constructed. Progress, error and logout signals from the export and
 * account pages are re-raised through this object's own events, which the window handles.
 */
using Eto.Forms;
using GarroVan.Core;
using GarroVan.Core.Data;
using GarroVan.PlugIn.Views.ProjectSettingsView.Views;
using MahApps.Metro.Controls.Dialogs;
using Rhino.Collections;
using Rhino.UI;
using System;
using System.Threading;

namespace GarroVan.PlugIn.Views.ProjectSettingsView
{
    public class ProjectSettingsViewModel : LoadStationWindowBaseViewModel
    {
        private LoadStationProject project;

        private CategoryDefinitionViewModel categoryDefinitionViewModel;
        private ExportViewModel exportViewModel;
        private AccountViewModel accountViewModel;
        private FrameTableViewModel frameTableViewModel;
        private SpecsViewModel specsViewModel;
        private DimensionsViewModel dimensionsViewModel;

        private RelayCommand save;

        private readonly ProjectManager projectManager;
        private readonly RhinoService rhinoService;

        public event EventHandler<LoadStationProject> OnSave;
        private void TriggerOnSave()
        {
            OnSave?.Invoke(this, project);
        }


        public event EventHandler OnLogout;
        private void TriggerOnLogout()
        {
            OnLogout?.Invoke(this, EventArgs.Empty);
        }


        public static ProjectSettingsViewModel Instance { get; private set; }

        public ProjectSettingsViewModel(LoadStationProject project, ProjectManager projectManager, RhinoService rhinoService)
        {
            // The page view models below are built over this copy, so their edits do not touch the
            // project passed in.
            this.project = project.DeepClone();

            // Each new instance replaces the previous one here, so views built later bind to the
            // most recent settings view model.
            Instance = this;

            this.projectManager = projectManager;
            this.rhinoService = rhinoService;
        }

        public CategoryDefinitionViewModel CategoryDefinitionViewModel
        {
            get
            {
                if (categoryDefinitionViewModel == null)
                {
                    // The page edits the copy's Categories list in place, so its additions and
                    // removals are part of the project that Save hands out.
                    categoryDefinitionViewModel = new CategoryDefinitionViewModel(this.project.Ship.Categories);
                }

                return categoryDefinitionViewModel;
            }
        }

        public ExportViewModel ExportViewModel
        {
            get
            {
                if (exportViewModel == null)
                {
                    // Handlers are attached only here, when the export view model is created, so
                    // each of its signals is forwarded once to this object's events and on to the
                    // window.
                    exportViewModel = new ExportViewModel(projectManager, rhinoService);
                    exportViewModel.ShowProgress += this.ExportViewModel_ShowProgress;
                    exportViewModel.HideProgress += this.ExportViewModel_HideProgress;
                    exportViewModel.ShowErrorMessage += this.ExportViewModel_ShowErrorMessage;
                }

                return exportViewModel;
            }
        }

        private void ExportViewModel_ShowErrorMessage(object? sender, string e)
        {
            this.RaiseShowErrorMessage(e);
        }

        public AccountViewModel AccountViewModel
        {
            get
            {
                if (accountViewModel == null)
                {
                    accountViewModel = new AccountViewModel();
                    // A logout or a project deletion on the account page arrives here and is
                    // re-raised as OnLogout, which the window answers by closing.
                    accountViewModel.OnLogut += this.AccountViewModel_OnLogut;
                }

                return accountViewModel;
            }
        }
        private void AccountViewModel_OnLogut(object? sender, EventArgs e)
        {
            this.TriggerOnLogout();
        }
        private void ExportViewModel_HideProgress(object? sender, bool e)

        {
            // The andClose flag passes through unchanged, so the export page can ask the window to
            // close once its progress is hidden.
            this.RaiseHideProgress(e);
        }

        private void ExportViewModel_ShowProgress(object? sender, ShowProgressEventArgs e)
        {
            this.RaiseShowProgress(e.Message, e.CancellationTokenSource);
        }

        public FrameTableViewModel FrameTableViewModel
        {
            get
            {
                if (frameTableViewModel == null)
                {
                    frameTableViewModel = new FrameTableViewModel(this.project.Ship.FrameTableDefinition);

                }

                return frameTableViewModel;
            }
        }

        public SpecsViewModel SpecsViewModel => specsViewModel ??= new SpecsViewModel(this.project.Ship.Specification);


        public DimensionsViewModel DimensionsViewModel => dimensionsViewModel ??= new DimensionsViewModel(this.project.Ship.Dimensions);

        public RelayCommand Save
        {
            get
            {
                if (save == null)
                {
                    // Frame positions are cleared before OnSave, so handlers receive the frame
                    // table without stored positions. The window closes inside its OnSave handler,
                    // so the conduit's SetFramePositions call and the disable/enable of the
                    // conduit run after the window has closed.
                    save = new RelayCommand(() => {
                        project.Ship.FrameTableDefinition.ClearFramePositions();
                        TriggerOnSave();
                        LoadStationRhinoPlugIn.Instance.FrameScaleConduit.SetFramePositions();
                        LoadStationRhinoPlugIn.Instance.FrameScaleConduit.Enabled = false;
                        LoadStationRhinoPlugIn.Instance.FrameScaleConduit.Enabled = true;
                    });
                }

                return save;
            }
        }
    }
}
