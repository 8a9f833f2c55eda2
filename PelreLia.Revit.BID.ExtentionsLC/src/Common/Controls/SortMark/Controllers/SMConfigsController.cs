/*
 * Keeps a list of SMConfig objects read from files, each wrapped in DeserializedObjectFromFile,
 * and exposes it through the Configs property, which reads and writes the backing field directly.
 */
using System.Collections.Generic;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using PelreLia.Revit.BID.ExtentionsLC.Common.ConfigurationFiles;


namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.Controllers
{
    public class SMConfigsController
    {
        private string _path;

        List<DeserializedObjectFromFile<Config.SMConfig>> _configs;
        public List<DeserializedObjectFromFile<Config.SMConfig>> Configs
        {
            get { return _configs; }
            set { _configs = value; }
        }

        public SMConfigsController(string path)
        {


        }

    }
}
