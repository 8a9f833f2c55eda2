using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Common;

namespace PelreLia.Revit.BID.ExtentionsLC.Commands
{
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class CommandManageSchemas : IExternalCommand
    {
        /// <summary>
        /// Lists the extensible-storage schemas loaded in the session and erases the ones chosen,
        /// with all their data (an administrator's tool). Erasing runs with no transaction open.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            new MySchemaManager().ManageSchemas();
            return Result.Succeeded;
        }
    }
}
