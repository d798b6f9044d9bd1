/*
 * Runs the export of the project to a .cxml file. The Export command clears the log, checks the
 * ship dimensions and asks for a folder. It then extracts compartment meshes on a worker thread
 * behind a progress dialog with a 600-second token, serializes them with the project into a file
 * named after the Rhino document, and opens Explorer on it. Errors, progress and hide requests
 * reach the view through base-class events; TextOutput gathers a status log and
 * MeshExtractionResults the extraction output.
 */
using Eto.Forms;
using GarroVan.Core.Data;
using GarroVan.PlugIn.Export;
using MgLoadCore;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace GarroVan.PlugIn.Views.ProjectSettingsView.Views
{
    public class ExportViewModel : LoadStationWindowBaseViewModel
    {
        /// <summary>
        /// Handed to the mesh exporter and the serializer on each export.
        /// </summary>
        private readonly ProjectManager projectManager;
        private readonly RhinoService rhinoService;
        public ExportViewModel(ProjectManager projectManager, RhinoService rhinoService)
        {
            this.projectManager = projectManager;
            this.rhinoService = rhinoService;   
        }

        /// <summary>
        /// Reset to an empty list at the start of each run; it stays empty when extraction fails or
        /// is cancelled.
        /// </summary>
        public List<MeshExtractionResult> MeshExtractionResults { get; set; }
        public string TextOutput { get; set; }

        /// <summary>
        /// Built once on first read of Export and reused.
        /// </summary>
        RelayCommand? export;

        public RelayCommand Export
        {
            get
            {
                if (export == null)
                {
                    // The async body catches its own exceptions, so a failed run ends in the error
                    // message and the hide request rather than escaping the command.
                    export = new RelayCommand(async () =>
                    {
                        TextOutput = string.Empty;

                        // Validation reads the project from the plugin instance rather than from
                        // projectManager.
                        string errorMsg = ValidateForExport();
                        if (!string.IsNullOrEmpty(errorMsg))
                        {
                            RaiseShowErrorMessage(errorMsg);
                            return;
                        }

                        System.Windows.Forms.FolderBrowserDialog folderDialog = new System.Windows.Forms.FolderBrowserDialog();
                        var folderDialogResult = folderDialog.ShowDialog();
                        string outputFolder = string.Empty;
                        // Cancelling the folder dialog returns before any progress dialog is
                        // shown, so no hide is needed.
                        if (folderDialogResult == System.Windows.Forms.DialogResult.OK)
                        {
                            outputFolder = folderDialog.SelectedPath;
                        }
                        else
                        {
                            return;
                        }

                        MeshExtractionResults = new List<MeshExtractionResult>();
                        // Times out after 600 seconds; the mesh extraction stops at the token.
                        CancellationTokenSource cancellationTokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(600));

                        // Announces the emptied list so bound views clear before extraction
                        // starts.
                        RaisePropertyChanged(nameof(MeshExtractionResults));

                        RaiseShowProgress("Extracting compartment meshes...", cancellationTokenSource);
                        // Progress<string> posts to the context it was created on, here the
                        // command's calling thread, and each message re-raises ShowProgress with
                        // the same token.
                        var progressReporter = new Progress<string>((msg) =>
                        {
                            RaiseShowProgress(msg, cancellationTokenSource);
                        });

                        try
                        {
                            // The extraction runs off the UI thread; a cancel or the timeout
                            // ends it here with OperationCanceledException.
                            MeshExtractionResults = await Task.Run(() => new MeshExporter(projectManager, rhinoService).Export(progressReporter, cancellationTokenSource.Token));
                            // Serialization runs in its own task and catches its own exceptions,
                            // so its failures print FAILED there and never reach the outer
                            // catches.
                            await Task.Run(() =>
                           {
                               try
                               {

                                   var serializer = new GarroVan.PlugIn.Export.Cxml.CxmlSerializer();
                                   // The file takes the document name with a .cxml extension:
                                   // document "Hull.3dm" and folder "C:\Out" give
                                   // "C:\Out\Hull.cxml".
                                   string outputFilePath = Path.Combine(outputFolder, Path.GetFileNameWithoutExtension(LoadStationRhinoPlugIn.Instance.GetDocumentFileName()) + ".cxml");
                                   serializer.Serialize(projectManager, MeshExtractionResults, outputFilePath ,Rhino.RhinoDoc.ActiveDoc.ModelUnitSystem);
                                   Print("Saved cxml file to " + outputFilePath);
                                   Print("SUCCESS.");

                                   try
                                   {
                                       // "/select," makes Explorer open the folder with the file
                                       // highlighted.
                                       string argument = "/select, \"" + outputFilePath + "\"";
                                       Process.Start("explorer.exe", argument);
                                   }
                                   catch (Exception)
                                   {
                                       // If this fallback also throws, the outer catch of this
                                       // task prints FAILED after SUCCESS has already been logged.
                                       Process.Start("explorer.exe", outputFolder);
                                   }
                               }
                               catch(Exception ex)
                               {
                                   Print("FAILED.");
                                   RaiseShowErrorMessage(ex.Message);
                               }

                           });
                        }
                        catch (OperationCanceledException)
                        {
                            await Task.Delay(1000);
                            RaiseShowErrorMessage("Operation cancelled");
                            Print("CANCELLED.");
                        }
                        catch (Exception ex)
                        {
                            Print("FAILED.");
                            RaiseShowErrorMessage(ex.Message);
                        }

                        await Task.Delay(1000);
                        // Runs after success, failure and cancel alike; false keeps the window
                        // open.
                        RaiseHideProgress(false);

                        // Announces the final list, which is the extracted results on success or
                        // the empty list otherwise.
                        RaisePropertyChanged(nameof(MeshExtractionResults));
                    });
                }
                    

                return export;
            }
        }

        /// <summary>
        /// Returns an empty string when export may go ahead, else a message: Loa 120, Lbp 0 fails
        /// because Lbp is not positive. Draught is not checked.
        /// </summary>
        private string ValidateForExport()
        {
            var project = LoadStationRhinoPlugIn.Instance.Project;
            Dimensions d = project.Ship.Dimensions;
            if (d.LengthOverAll <= 0 || d.LengthBetweenPerpendiculars <= 0 || d.Beam <= 0 || d.Depth <= 0)
            {
                return $"Please define ship dimensions (Loa, Lbp, B, D)";
            }

            return string.Empty;
        }

        private void Print(string line)
        {
            // Each line is prefixed by a newline, so the log always starts with a blank line.
            TextOutput += Environment.NewLine + line;
            RaisePropertyChanged(nameof(TextOutput));
        }
    }
}
