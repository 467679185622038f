using System;
using Autodesk.Revit.DB;
using FMEExporterUI;

/// <summary>
/// Does the caller's part, as Revit would: exports a stand-in document with the default options.
/// Usage: Example.exe FOLDER NAME
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length != 2)
        {
            Console.Error.WriteLine("Usage: Example.exe FOLDER NAME");
            return 2;
        }
        Document document = new Document("", args[1]);
        IFCExportOptions options = new IFCExportOptions();
        ExporterUI.configureDump(ref options);
        try
        {
            ExporterUI.writeIFC(args[0], args[1], options, ref document);
        }
        catch (Exception e)
        {
            Console.Error.WriteLine(e.Message);
            return 1;
        }
        Console.WriteLine("Wrote the IFC export of " + args[1] + " into " + args[0]);
        return 0;
    }
}
