// Stand-in for the host's API (Revit), written from the add-in's calls: external commands and applications, their data and result.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public enum Result
    {
        Failed = -1,
        Succeeded = 0,
        Cancelled = 1
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public interface IExternalCommandAvailability
    {
        bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories);
    }

    /// <summary>
    /// What the host hands a command: the session and the view that was active when it started.
    /// </summary>
    public class ExternalCommandData
    {
        internal ExternalCommandData(UIApplication application)
        {
            Application = application;
            if (application.ActiveUIDocument != null)
                View = application.ActiveUIDocument.ActiveView;
        }

        public UIApplication Application { get; set; }

        public View View { get; set; }
    }
}
