/*
 * Copies and lists default configuration files kept in a subfolder of the library location that
 * the multiconfiguration controller reports. SetDefault overwrites the user's saved configuration,
 * named by the controller's serialization name, with the folder's Default.xml and then raises the
 * event. AddDefaultConfigurations adds every file in the same folder to a caller's table. Both
 * rebuild the folder path on each call.
 */
using System;
using System.Linq;
using System.Data;
using PelreLia.Revit.BID.ExtentionsLC.Common.Interfaces;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using System.IO;
using System.Threading;

namespace PelreLia.Revit.BID.ExtentionsLC.Common
{
    public class DefaultConfigurationControler : IDefaultConfigurationControler
    {
        private readonly IMulticonfigurationController _multiconfigurationController;
        private readonly string _folder;

        /// <summary>
        /// Backing delegate for the explicitly implemented event, so callers can subscribe only
        /// through the IDefaultConfigurationControler interface.
        /// </summary>
        private event EventHandler _externalEventHandler;

        event EventHandler IDefaultConfigurationControler.ExternalEventHandler
        {
            add { _externalEventHandler += value; }
            remove { _externalEventHandler -= value; }
        }

        public DefaultConfigurationControler(IMulticonfigurationController elementInfoControler, string folder)
        {
            _multiconfigurationController = elementInfoControler;
            _folder = folder;
        }
        public void SetDefault()
        {
            string configurationPath = Path.Combine(_multiconfigurationController.GetLibraryLocation(), _folder);
            string defaultConfiguration = Path.Combine(configurationPath, "Default.xml");

            string file = ApplicationData.GetFilePath(_multiconfigurationController.GetSerializationName() +".xml");
            InputOutputUtilities.CopyFile(defaultConfiguration, file);
            Thread.Sleep(400);
            // Handlers run only after the copy call returns and the pause ends; they get null
            // event arguments, and nothing is raised when no handler is subscribed.
            if (_externalEventHandler != null)
            {
                _externalEventHandler(this, null);
            }
        }

        public void AddDefaultConfigurations(ref DataTable dt)
        {
            try
            {
                string path = Path.Combine(_multiconfigurationController.GetLibraryLocation(), _folder);
                string[] files = Directory.GetFiles(path);

                var namedFiles = from item in files select new { item, fn=Path.GetFileNameWithoutExtension(item)};
                var splitNames = from a in namedFiles select new {file = a, Result= a.fn.Split('_')};
                var firstSegments = from a in splitNames select new {split = a, Result = a.Result.Length > 0 ? a.Result[0] : "" };
                var configurations = from a in firstSegments select new { Name = a.split.file.fn, FullPath = a.split.file.item };
                foreach (var con in configurations)
                {
                    // Each file gives the row (name without extension, full path, null, true), so
                    // the table needs four compatible columns; X\Default.xml gives a row named
                    // Default.
                    dt.Rows.Add(con.Name, con.FullPath, null, true);
                }
            }
            catch (Exception e)
            {
                // A missing folder or an unsuitable table is only logged; any rows added before
                // the failure stay in the table.
                DebugUtilities.WriteLine(" AddDefaultConfigurations(ref DataTable dt)  ", e);
               
            }
        }
    }
}
