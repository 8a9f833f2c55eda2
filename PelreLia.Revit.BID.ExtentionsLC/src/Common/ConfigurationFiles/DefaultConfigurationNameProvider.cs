/*
 * Stores a configuration name in an XML file inside a given folder and reads it back.
 * GetDefaultConfigInfo joins the folder with the shared file name and deserializes that file. If
 * reading fails, it returns a new instance aimed at the same path, so a later Persist writes where
 * the read looked.
 */
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using System.IO;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.ConfigurationFiles
{
    public class DefaultConfigurationNameProvider
    {
        private string _ConfigurationName = "";
        private string _fullPath;
        /// <summary>
        /// Static, so every instance shares it and XmlSerializer does not write it; changing it
        /// redirects later constructors and GetDefaultConfigInfo calls.
        /// </summary>
        private static string _fileName = "_Default_Configuration.xml";

        public static string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }

        public string ConfigurationName
        {
            get { return _ConfigurationName; }
            set { _ConfigurationName = value; }
        }

        // XmlSerializer must have a parameterless constructor
        public DefaultConfigurationNameProvider()
        {
        }

        public DefaultConfigurationNameProvider(string path)
        {
            _fullPath = Path.Combine(path, _fileName);
        }

        public void Persist()
        {
            try
            {
                ApplicationData.SerializeXmlWithPath(this, _fullPath);
            }
            catch { }
        }

        public static DefaultConfigurationNameProvider GetDefaultConfigInfo(string path)
        {
            try
            {
                string filePath = Path.Combine(path, _fileName);

                var obj = ApplicationData.DeserializeXmlFromPath(typeof(DefaultConfigurationNameProvider), filePath) as DefaultConfigurationNameProvider;
                if (obj != null)
                {
                    // _fullPath is private, so deserialization does not restore it; setting it
                    // here makes Persist on the loaded object write back to the file it came from.
                    obj._fullPath = filePath;
                    return obj;
                }
            }
            catch { }

            return new DefaultConfigurationNameProvider(path);
        }
    }
}
