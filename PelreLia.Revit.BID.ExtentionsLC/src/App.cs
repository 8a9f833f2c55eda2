using System.Globalization;
using System.IO;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC
{
    /// <summary>
    /// The add-in's start, named in PelreLia.Revit.BID.ExtentionsLC.addin: stores the settings every tool
    /// reads from the AppDomain (language, product folders, display name) and adds the tools' library to
    /// the host's library paths. The tools are the commands of the manifest; there is no ribbon to build.
    /// </summary>
    public class App : IExternalApplication
    {
        /// <summary>
        /// The folder the add-in is installed in: it holds the tools' library (families, default
        /// settings and data files), per unit system in "Metric Library" and "Imperial Library".
        /// </summary>
        public static string LibraryLocation
        {
            get { return Path.GetDirectoryName(typeof(App).Assembly.Location); }
        }

        public Result OnStartup(UIControlledApplication application)
        {
            // No help address is named, so ConfigAppDomain.ShowHelp opens nothing.
            ConfigAppDomain.InitAppDomain(CultureInfo.CurrentUICulture.Name,
                Properties.Resources.ApplicationData_Product, Properties.Resources.ApplicationData_SubProduct,
                null, Properties.Resources.ApplicationData_Product);
            ApplicationData.SetLibraryPaths(application, Properties.Resources.ApplicationData_Product, LibraryLocation);
            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            return Result.Succeeded;
        }
    }
}
