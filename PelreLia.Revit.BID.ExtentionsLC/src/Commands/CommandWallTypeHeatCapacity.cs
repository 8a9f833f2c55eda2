/*
 * Collects the distinct layered types of the selected elements and runs the heat capacity
 * calculation on each one. The calculation runs inside one transaction so that it can change the
 * types. A line is shown for each type the calculation succeeded on. With no such type, the
 * command fails with a message before any transaction opens.
 */
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Calculate.KValue;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Commands
{
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class CommandWallTypeHeatCapacity : IExternalCommand
    {
        /// <summary>
        /// Works out the internal and external heat capacity of the type of each selected wall
        /// (or other layered element), appends the working to the type's Type Comments and shows
        /// the results.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Document document = commandData.Application.ActiveUIDocument.Document;
            List<ElementType> types = new List<ElementType>();
            foreach (Element element in commandData.Application.ActiveUIDocument.Selection.Elements)
            {
                // Instances and types alike resolve to a type here. Only types that are
                // HostObjAttributes, such as wall types, are kept, and each id is kept once.
                ElementType type = ElementUtil.GetObjectType(element);
                if (type is HostObjAttributes && !types.Exists(t => t.Id.IntegerValue == type.Id.IntegerValue))
                    types.Add(type);
            }
            if (types.Count == 0)
            {
                message = Ac.Mui.Localization.GetString("messageSelectWall");
                return Result.Failed;
            }

            Transaction transaction = TransactionUtilities.Start(document, Ac.Mui.Localization.GetString("CommandWallTypeHeatCapacity"));
            StringBuilder results = new StringBuilder();
            foreach (ElementType type in types)
            {
                double cExternal;
                double cInternal;
                // A type for which CalculateType returns false adds no line, so the message lists
                // only the types it could work out.
                if (Calculator.CalculateType(type, out cExternal, out cInternal, document))
                    results.AppendLine(Ac.Mui.Localization.GetString("messageHeatCapacity", type.Name, cExternal, cInternal));
            }
            TransactionUtilities.Commit(transaction);
            // Shown after the commit; if no type succeeded, the message text is empty.
            MessageBoxUtilities.ShowMessage1(results.ToString(), MessageBoxIcon.Information);
            return Result.Succeeded;
        }
    }
}
