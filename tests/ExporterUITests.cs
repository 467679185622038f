using System;
using System.IO;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BIM.IFC.Export.UI;
using Xunit;

namespace FMEExporterUI.Tests
{
    public class ExporterUITests
    {
        [Fact]
        public void DefaultOptionsAreWrittenToTheIfcFile()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // Export writes nothing unless the folder exists, so it is created first.
            Directory.CreateDirectory(folder);
            Document document = new Document("/projects/Tower.rvt", "Tower.rvt");
            IFCExportOptions options = new IFCExportOptions();

            Assert.True(ExporterUI.configureDump(ref options));
            // "Tower" has no extension, so Export appends ".ifc", giving the Tower.ifc read below.
            ExporterUI.writeIFC(folder, "Tower", options, ref document);

            string[] lines = File.ReadAllLines(Path.Combine(folder, "Tower.ifc"));
            Assert.Contains("Title=Tower.rvt", lines);
            Assert.Contains("FileVersion=IFCCOBIE", lines);
            Assert.Contains("SpaceBoundaryLevel=2", lines);
            Assert.Contains("ConfigName=IFC2x3 GSA Concept Design BIM 2010", lines);
            Assert.Contains("FileType=Ifc", lines);
            Assert.Contains("AlternateUIVersion=" + IFCUISettings.GetAssemblyVersion(), lines);
            // IsModifiable is true only while a transaction is open, so this checks the export
            // closed its transaction.
            Assert.False(document.IsModifiable);
            Directory.Delete(folder, true);
        }

        [Fact]
        public void FailedExportThrowsAfterRollingBack()
        {
            Document document = new Document("", "Tower");
            IFCExportOptions options = new IFCExportOptions();
            // This folder is never created, so Document.Export returns false.
            string missing = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

            Exception e = Assert.Throws<Exception>(() => ExporterUI.writeIFC(missing, "Tower", options, ref document));
            Assert.Equal("The IFC export process failed.", e.Message);
            Assert.False(document.IsModifiable);
        }

        /// <summary>
        /// Answers the IFC export dialog, returning what configureDumpUI returned and what the dialog said.
        /// </summary>
        private static bool answerDialog(Document document, string answer, out string shown)
        {
            IFCExportOptions options = new IFCExportOptions();
            string rvzPath = null;
            string ifcFileName = null;
            StringWriter output = new StringWriter();
            // The trailing newline ends the single ReadLine the dialog makes; with no line, it
            // would cancel.
            Console.SetIn(new StringReader(answer + "\n"));
            Console.SetOut(output);
            bool ok = ExporterUI.configureDumpUI(new UIDocument(document), document, ref options, ref rvzPath, ref ifcFileName);
            shown = output.ToString();
            return ok;
        }

        private static bool savedIn(Document document, string name)
        {
            // A fresh map holds only the document's saved setups, so built-in names never count
            // here.
            IFCExportConfigurationsMap map = new IFCExportConfigurationsMap();
            map.AddSavedConfigurations(document);
            return map.HasName(name);
        }

        [Fact]
        public void DialogSavesSetupsInTheDocumentAndRemembersTheChoice()
        {
            Document document = new Document("", "Tower");
            Document other = new Document("", "Bridge");
            string shown;

            Assert.False(answerDialog(document, "cancel", out shown));
            Assert.False(savedIn(document, "Mine"));

            // "save Mine" adds a new saved setup named Mine, yet the call still returns false.
            Assert.False(answerDialog(document, "save Mine", out shown));
            Assert.True(savedIn(document, "Mine"));
            Assert.False(savedIn(other, "Mine"));

            answerDialog(document, "cancel", out shown);
            Assert.Contains("Selected: Mine", shown);
            // The other document shows the in-session setup, so the remembered choice belongs to
            // each document.
            answerDialog(other, "cancel", out shown);
            Assert.Contains("Selected: <In-Session Setup>", shown);
        }
    }
}
