/*
 * Resolves paths under a Libraries folder beside an add-in assembly and opens files found there.
 * One set of overloads picks a metric or imperial subfolder from a Revit document's display unit
 * system. The other set uses this class's own assembly and no subfolder. The OpenFile overloads
 * build the full path, open the file only if it exists, and log any exception instead of throwing.
 */
using System;
using System.Reflection;
using System.IO;
using System.Diagnostics;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.Utilities
{
    public class ProgramData
    {
        public static string GetPath(Assembly assembly, Document document)
        {
            string output = "";

            string directory = Path.GetDirectoryName(assembly.Location);
            string folder = "";
            DisplayUnit dis = document.DisplayUnitSystem;
            // With the assembly in folder X, a metric document gives X\Libraries\Metric Library
            // and an imperial one gives X\Libraries\Imperial Library.
            switch (dis)
            {
                case DisplayUnit.METRIC:
                    folder = @"Libraries\Metric Library";
                    break;
                case DisplayUnit.IMPERIAL:
                    folder = @"Libraries\Imperial Library";
                    break;
                // For any other unit system the folder stays empty, and Path.Combine then returns
                // the assembly's own directory.
                default:
                    break;
            }
            output = Path.Combine(directory, folder);
            return output;
        }

        public static string GetPath()
        {
            string output = "";
            // Uses the assembly that holds ProgramData itself, so this overload ignores unit
            // systems and returns X\Libraries.
            Assembly assembly = typeof(ProgramData).Assembly;
            string directory = Path.GetDirectoryName(assembly.Location);
            string folder = "Libraries";
            output = Path.Combine(directory, folder);
            return output;
        }

        public static string GetFullPath(Assembly assembly, Document document, string FileName)
        {
            string path = GetPath(assembly, document);
            return Path.Combine(path, FileName);
        }

        public static string GetFullPath(string FileName)
        {
            string path = GetPath();
            return Path.Combine(path, FileName);
        }

        public static void OpenFile(Assembly assembly, Document document, string FileName)
        {
            try
            {
                string path = GetFullPath(assembly, document, FileName);
                // A missing file is skipped silently. An existing one is handed to Process.Start,
                // which opens it with the program associated with its type.
                if (File.Exists(path))
                {
                    Process.Start(path);
                }
            }
            catch(Exception e)
            {
                DebugUtilities.WriteLine(" OpenFile(Assembly assembly, Document document, string FileName)  ", e);
            }
        }

        public static void OpenFile(string FileName)
        {
            try
            {
                string path = GetFullPath(FileName);
                if (File.Exists(path))
                {
                    Process.Start(path);
                }
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" OpenFile(string FileName)  ", e);
            }
        }


      
    }
}
