using System;
using System.IO;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.IFC;
using Autodesk.Revit.UI;
using BIM.IFC.Export.UI;
using Microsoft.Win32;

namespace FMEExporterUI
{
    /// <summary>
    /// The Exporter of files for FME.
    /// </summary>
    public class ExporterUI : IFCCommandOverrideApplication
    {
        private static string defaultDirectory_ = null; // Remember the FileDialog's last directory (or use the current document's directory).
        private static String m_mruConfiguration = null; // The configuration that the user last used.

        /// <summary>
        /// Determine the output file path for the .rvz file. Might be null.
        /// </summary>
        /// <param name="document">The Document.</param>
        /// <param name="outputRVZPath">The path to the .rvz file.</param>
        /// <returns></returns>
        private static bool promptForFileName(Document document,
                                             ref string outputRVZPath)
        {
            bool returnStatus = false;
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.AddExtension = true;

            if (defaultDirectory_ == null)
            {
                // Prompt to write the file in the same directory as the project.
                string projectLocation = document.PathName;
                if (!String.IsNullOrEmpty(projectLocation))
                {
                    defaultDirectory_ = Path.GetDirectoryName(projectLocation);
                }
            }

            // If that fails, write to the My Documents directory.
            if (defaultDirectory_ == null)
            {
                // Used when the document has never been saved and PathName is empty, so the dialog
                // always opens in an existing folder.
                defaultDirectory_ = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }

            // Prompt to write the file as the project title + ".rvz".
            string suggestedFileName = document.Title;
            if (String.IsNullOrEmpty(suggestedFileName))
            {
                suggestedFileName = "Project";
            }
            else
            {
                // The title can include the project extension, so "Tower.rvt" becomes "Tower"; the
                // dialog then adds ".rvz".
                suggestedFileName = Path.GetFileNameWithoutExtension(suggestedFileName);
            }

            saveFileDialog.FileName = suggestedFileName;
            saveFileDialog.DefaultExt = ".rvz";
            saveFileDialog.Filter = "RVZ files (.rvz)|*.rvz";
            saveFileDialog.InitialDirectory = defaultDirectory_;
            saveFileDialog.Title = "FME .rvz Export";

            bool? result = saveFileDialog.ShowDialog();

            // ShowDialog returns a nullable bool; cancelling or closing returns false, which
            // leaves outputRVZPath unchanged.
            if (result == true)
            {
                outputRVZPath = saveFileDialog.FileName;
                // Remember the chosen folder for the next export in this session, because the
                // field is static and is checked before the project folder.
                defaultDirectory_ = Path.GetDirectoryName(outputRVZPath);
                returnStatus = true;
            }

            return returnStatus;
        }

        private static void setDefaultOptions(ref IFCExportOptions exportOptions)
        {
            // Put default options here
            // BIM.IFC.Export.UI.IFCUISettings reference the dll 
            //http://help.autodesk.com/view/RVT/2017/ENU/?guid=Revit_API_Revit_API_Developers_Guide_IFC_Export_IFC_Export_Overview_html 

            exportOptions.FileVersion = IFCVersion.IFCCOBIE;
            // Level 2 asks for second-level space boundaries; the other settings below are passed
            // as named string options.
            exportOptions.SpaceBoundaryLevel = 2;
            exportOptions.ExportBaseQuantities = true;
            exportOptions.WallAndColumnSplitting = true;
            exportOptions.FilterViewId = ElementId.InvalidElementId;


            exportOptions.AddOption("ExportInternalRevitPropertySets", "true");
            exportOptions.AddOption("ExportIFCCommonPropertySets", "true");
            exportOptions.AddOption("ExportAnnotations", "true");
            exportOptions.AddOption("Use2DRoomBoundaryForVolume", "false");
            exportOptions.AddOption("UseFamilyAndTypeNameForReference", "false");
            exportOptions.AddOption("ExportPartsAsBuildingElements", "false");

            exportOptions.AddOption("ExportBoundingBox", "true");
            exportOptions.AddOption("IncludeSiteElevation", "false");
            exportOptions.AddOption("ExportSurfaceStyles", "true");
            exportOptions.AddOption("ExportAdvancedSweptSolids", "false");

            exportOptions.AddOption("FileType", IFCFileFormat.Ifc.ToString());
            exportOptions.AddOption("AlternateUIVersion", IFCUISettings.GetAssemblyVersion());
            exportOptions.AddOption("ConfigName", "IFC2x3 GSA Concept Design BIM 2010");

        }

        /// <summary>
        /// Configures ifc Options only; not the .ifc filename.
        /// </summary>
        public static bool configureDump(ref IFCExportOptions exportOptions)
        {
            ExporterUI.setDefaultOptions(ref exportOptions); 
            return true;
        }

        /// <summary>
        /// Configures ifc Options and the .ifc filename.
        /// </summary>
        public static bool configureDump(Document document,
                                           ref IFCExportOptions exportOptions,
                                           ref string outputRVZPath,
                                           ref string outputIFCFileName)
        {
            // Options are set only after a path is chosen, so a cancelled dialog leaves
            // exportOptions and outputIFCFileName unchanged.
            bool ok = ExporterUI.promptForFileName(document, ref outputRVZPath);
            if (ok)
            {
                ExporterUI.setDefaultOptions(ref exportOptions);
                String ifcExtension = "ifc";

                // Only the file name is kept, so "C:\Out\Tower.rvz" gives "Tower.ifc"; the caller
                // supplies the directory separately.
                outputIFCFileName = Path.GetFileName(Path.ChangeExtension(outputRVZPath, ifcExtension));
            }
            return ok;
        }

        /// <summary>
        /// Configures exportOptions (for the .ifc file) and outputIFCFileName (the file prefix for the .ifc file).
        /// User is prompted to choose a .rvz file path. This is used by RvtExporterUI.dll.
        /// </summary>
        public static bool configureDumpUI(UIDocument uiDocument,
                                           Document document,
                                           ref IFCExportOptions exportOptions,
                                           ref string outputRVZPath,
                                           ref string outputIFCFileName)
        {
            bool returnStatus = false;

            // Bring up the UI Boiler-plate for all exporters
            IFCExportConfigurationsMap configMap = new IFCExportConfigurationsMap();
            // The in-session configuration is added first, then the built-in ones, then the ones
            // saved in the document.
            configMap.Add(IFCExportConfiguration.GetInSession());
            configMap.AddBuiltInConfigurations();
            configMap.AddSavedConfigurations(document);

            String mruName = null;
            // A remembered name is passed on only if it still exists in this document's map,
            // because a configuration saved in another document may be absent here.
            if ((m_mruConfiguration != null) && (configMap.HasName(m_mruConfiguration)))
            {
                mruName = m_mruConfiguration;
            }

            IFCExport ifcExport = new IFCExport(document, configMap, mruName);
            ifcExport.ShowDialog();

            // Update configurations regardless of user choice.
            IFCExportResult result = ifcExport.Result;
            // Options are copied from the chosen configuration before the file prompt, so they are
            // already changed when the method returns false because the save dialog was cancelled.
            if (result == IFCExportResult.ExportAndSaveSettings)
            {
                ifcExport.GetSelectedConfiguration().UpdateOptions(exportOptions, uiDocument.ActiveView.Id);
                if (ExporterUI.promptForFileName(document, ref outputRVZPath))
                {
                    String fileExtension = ifcExport.GetFileExtension();
                    // The .ifc name follows the .rvz name with the dialog's extension; for example
                    // "C:\Out\Tower.rvz" with "ifc" gives "Tower.ifc", without a directory.
                    outputIFCFileName = Path.GetFileName(Path.ChangeExtension(outputRVZPath, fileExtension));
                    returnStatus = true;
                }
            }

            // Saved configurations and the remembered selection are updated on both
            // ExportAndSaveSettings and SaveSettings, even if the user then cancels the file
            // dialog.
            if ((result == IFCExportResult.ExportAndSaveSettings) || (result == IFCExportResult.SaveSettings))
            {
                configMap = ifcExport.GetModifiedConfigurations();
                configMap.UpdateSavedConfigurations(document);

                m_mruConfiguration = ifcExport.GetSelectedConfiguration().Name;
            }

            return returnStatus;
        }

        /// <summary>
        /// Master IFC writer method.
        /// </summary>
        /// <param name="outputDir">The directory where the .ifc should be written.</param>
        /// <param name="ifcFileName">The name of the .ifc file (no extension here).</param>
        /// <param name="exportOptions"></param>
        /// <param name="document"></param>
        public static void writeIFC(String outputDir, String ifcFileName, IFCExportOptions exportOptions, ref Document document)
        {
            // Start the export transaction
            Transaction transaction = new Transaction(document, "Export IFC");
            transaction.Start();
            FailureHandlingOptions failureHandlingOptions = transaction.GetFailureHandlingOptions();
            // Keep failure messages after the rollback instead of clearing them, so problems
            // reported during the export are not discarded when the changes are undone.
            failureHandlingOptions.SetClearAfterRollback(false);
            transaction.SetFailureHandlingOptions(failureHandlingOptions);

            bool exportSuccessful;
            try
            {
                exportSuccessful = document.Export(outputDir, ifcFileName, exportOptions);
            }
            finally
            {
                // Roll back the transaction - changes to the document are not required.
                // This is important for UI implementations to avoid prompting the user to save the document.
                transaction.RollBack();
                transaction.Dispose();
            }
            // The rollback runs before this check, so a failed export still leaves the document
            // unchanged; the exception is raised only after the transaction is closed.
            if (!exportSuccessful)
                throw new System.Exception("The IFC export process failed.");
        }
    }
}
