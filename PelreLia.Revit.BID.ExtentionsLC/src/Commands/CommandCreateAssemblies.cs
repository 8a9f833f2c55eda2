using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Assemblies;

namespace PelreLia.Revit.BID.ExtentionsLC.Commands
{
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class CommandCreateAssemblies : IExternalCommand
    {
        /// <summary>
        /// Makes an assembly of the lowest-level parts of each selected family instance, named after
        /// the instance's mark (Revit's own name when it has none), with its assembly views and
        /// sheet. Each instance runs in its own transactions.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Document document = commandData.Application.ActiveUIDocument.Document;
            List<FamilyInstance> familyInstances = new List<FamilyInstance>();
            foreach (Element element in commandData.Application.ActiveUIDocument.Selection.Elements)
            {
                if (element is FamilyInstance)
                    familyInstances.Add((FamilyInstance)element);
            }
            if (familyInstances.Count == 0)
            {
                message = Ac.Mui.Localization.GetString("messageSelectOnlyFamilyInstances");
                return Result.Failed;
            }
            foreach (FamilyInstance familyInstance in familyInstances)
            {
                Parameter mark = familyInstance.get_Parameter(BuiltInParameter.ALL_MODEL_MARK);
                AssemblyCreator.CreateAssemblyFromElement(familyInstance, document, mark != null ? mark.AsString() : null);
            }
            return Result.Succeeded;
        }
    }
}
