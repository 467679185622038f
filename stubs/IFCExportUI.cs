// Stand-in for Revit's IFC exporter UI (BIM.IFC.Export.UI), which needs the Revit host: only
// what ExporterUI uses. The IFCExport dialog has no window; it talks on the console.
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.IFC;

namespace BIM.IFC.Export.UI
{
    public class IFCCommandOverrideApplication
    {
    }

    public static class IFCUISettings
    {
        /// <summary>
        /// The version of this stand-in assembly.
        /// </summary>
        public static string GetAssemblyVersion()
        {
            return typeof(IFCUISettings).Assembly.GetName().Version.ToString();
        }
    }

    public enum IFCExportResult
    {
        Cancel,
        ExportAndSaveSettings,
        SaveSettings
    }

    public class IFCExportConfiguration
    {
        private static readonly IFCExportConfiguration inSession =
            new IFCExportConfiguration("<In-Session Setup>", IFCVersion.IFC2x3, false);

        /// <summary>
        /// Made by the dialog (a new setup, saved in the document) or built in (never saved).
        /// </summary>
        internal IFCExportConfiguration(string name, IFCVersion version, bool saved)
        {
            Name = name;
            IFCVersion = version;
            Saved = saved;
        }

        public string Name { get; }
        public IFCVersion IFCVersion { get; }
        internal bool Saved { get; }

        /// <summary>
        /// The setup that lasts for this session and is never saved in a document.
        /// </summary>
        public static IFCExportConfiguration GetInSession()
        {
            return inSession;
        }

        /// <summary>
        /// Copies the IFC version, and the name as option ConfigName, into the options.
        /// </summary>
        public void UpdateOptions(IFCExportOptions options, ElementId activeViewId)
        {
            options.FileVersion = IFCVersion;
            options.AddOption("ConfigName", Name);
        }
    }

    /// <summary>
    /// The setups by name, in the order they were added.
    /// </summary>
    public class IFCExportConfigurationsMap
    {
        internal readonly List<IFCExportConfiguration> configurations = new List<IFCExportConfiguration>();

        /// <summary>
        /// Adds a setup, replacing one of the same name.
        /// </summary>
        public void Add(IFCExportConfiguration configuration)
        {
            configurations.RemoveAll(c => c.Name == configuration.Name);
            configurations.Add(configuration);
        }

        public void AddBuiltInConfigurations()
        {
            Add(new IFCExportConfiguration("IFC2x3 Coordination View", IFCVersion.IFC2x3, false));
            Add(new IFCExportConfiguration("IFC2x3 GSA Concept Design BIM 2010", IFCVersion.IFCCOBIE, false));
            Add(new IFCExportConfiguration("IFC4 Reference View", IFCVersion.IFC4, false));
        }

        public void AddSavedConfigurations(Document document)
        {
            document.savedIFCConfigurations.ForEach(Add);
        }

        public bool HasName(string name)
        {
            return Find(name) != null;
        }

        internal IFCExportConfiguration Find(string name)
        {
            return configurations.Find(c => c.Name == name);
        }

        /// <summary>
        /// Keeps in the document the setups that are neither built-in nor in-session.
        /// </summary>
        public void UpdateSavedConfigurations(Document document)
        {
            document.savedIFCConfigurations = configurations.FindAll(c => c.Saved);
        }
    }

    /// <summary>
    /// The IFC export dialog, on the console: it lists the setups and the selected one, then
    /// reads one line, "export", "save" or "cancel", which may name a setup to select.
    /// </summary>
    public class IFCExport
    {
        private readonly IFCExportConfigurationsMap configMap;
        private IFCExportConfiguration selected;

        /// <summary>
        /// Selects the setup named selectedName, else the first.
        /// </summary>
        public IFCExport(Document document, IFCExportConfigurationsMap configMap, string selectedName)
        {
            this.configMap = configMap;
            selected = configMap.Find(selectedName) ?? configMap.configurations[0];
        }

        public IFCExportResult Result { get; private set; } = IFCExportResult.Cancel;

        /// <summary>
        /// Shows the setups and reads the answer; a name not in the map makes a new setup, and
        /// no answer cancels.
        /// </summary>
        public void ShowDialog()
        {
            foreach (IFCExportConfiguration configuration in configMap.configurations)
            {
                Console.WriteLine("  " + configuration.Name);
            }
            Console.WriteLine("Selected: " + selected.Name);
            Console.Write("export, save or cancel [setup name]: ");
            string[] answer = (Console.ReadLine() ?? "cancel").Trim().Split(new[] { ' ' }, 2);
            if (answer.Length == 2)
            {
                selected = configMap.Find(answer[1]);
                if (selected == null)
                {
                    selected = new IFCExportConfiguration(answer[1], IFCVersion.IFC2x3, true);
                    configMap.Add(selected);
                }
            }
            Result = answer[0] == "export" ? IFCExportResult.ExportAndSaveSettings
                   : answer[0] == "save" ? IFCExportResult.SaveSettings
                   : IFCExportResult.Cancel;
        }

        public IFCExportConfiguration GetSelectedConfiguration()
        {
            return selected;
        }

        /// <summary>
        /// The extension of the IFC file format: "ifc".
        /// </summary>
        public string GetFileExtension()
        {
            return IFCFileFormat.Ifc.ToString().ToLowerInvariant();
        }

        /// <summary>
        /// The map, with the setups made in the dialog.
        /// </summary>
        public IFCExportConfigurationsMap GetModifiedConfigurations()
        {
            return configMap;
        }
    }
}
