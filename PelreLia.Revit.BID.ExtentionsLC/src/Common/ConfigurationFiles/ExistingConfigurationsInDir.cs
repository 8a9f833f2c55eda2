/*
 * Keeps a list of configuration GUID strings in an XML file named by FileName inside a directory.
 * GetFromDirectory reads that file through ApplicationData and falls back to an empty instance.
 * Pesist writes the instance back to the same path. Both swallow every exception, so callers get
 * no error signal.
 */
using System.Collections.Generic;
using System.IO;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.ConfigurationFiles
{
    /// <summary>
    /// this class keeps track of the GUIDs that were copied to another directory
    /// </summary>
    public class ExistingConfigurationsInDir
    {
        /// <summary>
        /// Static and mutable, so changing it redirects both reading and writing for every
        /// instance.
        /// </summary>
        public static string FileName = "_CopiedConfigs.txt";

        public List<string> ConfigurationsGUIDS
        {
            get { return _configurationsGUIDS; }
            set { _configurationsGUIDS = value; }
        }
        private List<string>  _configurationsGUIDS = new List<string>();

        public ExistingConfigurationsInDir() { }

        /// <summary>
        /// fetch object from directory
        /// </summary>
        /// <param name="fullPathToDirectory"></param>
        public static ExistingConfigurationsInDir GetFromDirectory(string fullPathToDirectory)
        {
            try
            {
                string path = Path.Combine(fullPathToDirectory, FileName);
                if (File.Exists(path))
                {
                    // The as cast yields null when the file deserializes to another type, which
                    // falls through to the empty default.
                    ExistingConfigurationsInDir existing = ApplicationData.DeserializeXmlFromPath(typeof(ExistingConfigurationsInDir), path) as ExistingConfigurationsInDir;
                    if (null != existing)
                    {
                        return existing;
                    }
                }
            }
            catch
            { }
            return new ExistingConfigurationsInDir();
        }

        /// <summary>
        /// save object in directory
        /// </summary>
        /// <param name="fullPathToDirectory"></param>
        public void Pesist(string fullPathToDirectory)
        {
            try
            {
                string path = Path.Combine(fullPathToDirectory, FileName);
                // The empty catch below ignores a failed write, so the file may be missing or
                // stale afterwards.
                ApplicationData.SerializeXmlWithPath(this, path);
            }
            catch
            { }
        }
    }
}
