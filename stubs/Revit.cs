// Stand-in for Revit's API (Autodesk.Revit.DB, .DB.IFC and .UI), which needs the Revit host:
// only what ExporterUI and its callers use. Export writes a plain text file, not IFC.
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using BIM.IFC.Export.UI;

namespace Autodesk.Revit.DB
{
    public class ElementId
    {
        public static readonly ElementId InvalidElementId = new ElementId(-1);

        public ElementId(int value)
        {
            IntegerValue = value;
        }

        public int IntegerValue { get; }

        public override string ToString()
        {
            return IntegerValue.ToString();
        }
    }

    public class View
    {
        public ElementId Id { get; } = new ElementId(1);
    }

    public enum IFCVersion
    {
        IFC2x3,
        IFCCOBIE,
        IFC4
    }

    /// <summary>
    /// The options of an IFC export: the named properties and the AddOption pairs.
    /// </summary>
    public class IFCExportOptions
    {
        private readonly Dictionary<string, string> options = new Dictionary<string, string>();

        public IFCVersion FileVersion { get; set; }
        public int SpaceBoundaryLevel { get; set; }
        public bool ExportBaseQuantities { get; set; }
        public bool WallAndColumnSplitting { get; set; }
        public ElementId FilterViewId { get; set; } = ElementId.InvalidElementId;

        /// <summary>
        /// Sets a named option; a later value replaces an earlier one.
        /// </summary>
        public void AddOption(string name, string value)
        {
            options[name] = value;
        }

        /// <summary>
        /// Each option as "name=value", the properties first.
        /// </summary>
        internal IEnumerable<string> Lines()
        {
            foreach (PropertyInfo property in GetType().GetProperties())
            {
                yield return property.Name + "=" + property.GetValue(this);
            }
            foreach (KeyValuePair<string, string> option in options)
            {
                yield return option.Key + "=" + option.Value;
            }
        }
    }

    /// <summary>
    /// A Revit project, known by its path name and title.
    /// </summary>
    public class Document
    {
        internal bool transactionOpen;
        internal List<IFCExportConfiguration> savedIFCConfigurations = new List<IFCExportConfiguration>();

        public Document(string pathName, string title)
        {
            PathName = pathName;
            Title = title;
        }

        public string PathName { get; }
        public string Title { get; }

        /// <summary>
        /// True only while a transaction is open.
        /// </summary>
        public bool IsModifiable
        {
            get { return transactionOpen; }
        }

        /// <summary>
        /// Writes folder/name (name + ".ifc" when it has no extension) with the title and the
        /// options, one a line. Returns false, writing nothing, outside a transaction or when
        /// the folder does not exist.
        /// </summary>
        public bool Export(string folder, string name, IFCExportOptions options)
        {
            if (!transactionOpen || !Directory.Exists(folder))
            {
                return false;
            }
            List<string> lines = new List<string> { "Title=" + Title };
            lines.AddRange(options.Lines());
            File.WriteAllLines(Path.Combine(folder, Path.HasExtension(name) ? name : name + ".ifc"), lines);
            return true;
        }
    }

    /// <summary>
    /// A transaction on a document; the document is modifiable from Start to RollBack or Dispose.
    /// </summary>
    public class Transaction : System.IDisposable
    {
        private readonly Document document;
        private FailureHandlingOptions failureHandlingOptions = new FailureHandlingOptions();

        public Transaction(Document document, string name)
        {
            this.document = document;
        }

        public void Start()
        {
            document.transactionOpen = true;
        }

        public void RollBack()
        {
            document.transactionOpen = false;
        }

        public void Dispose()
        {
            RollBack();
        }

        public FailureHandlingOptions GetFailureHandlingOptions()
        {
            return failureHandlingOptions;
        }

        public void SetFailureHandlingOptions(FailureHandlingOptions options)
        {
            failureHandlingOptions = options;
        }
    }

    /// <summary>
    /// How a transaction handles failures; this stand-in posts none, so there is none to keep.
    /// </summary>
    public class FailureHandlingOptions
    {
        public FailureHandlingOptions SetClearAfterRollback(bool clear)
        {
            return this;
        }
    }
}

namespace Autodesk.Revit.DB.IFC
{
    public enum IFCFileFormat
    {
        Ifc
    }
}

namespace Autodesk.Revit.UI
{
    using Autodesk.Revit.DB;

    /// <summary>
    /// A document open in the user interface.
    /// </summary>
    public class UIDocument
    {
        public UIDocument(Document document)
        {
        }

        public View ActiveView { get; } = new View();
    }
}
