using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Commands
{
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class CommandWallBasedToFaceBased : IExternalCommand
    {
        /// <summary>
        /// Makes the family of each selected wall-hosted instance face-hosted, where Revit allows
        /// it.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Document document = commandData.Application.ActiveUIDocument.Document;
            List<Family> families = new List<Family>();
            foreach (Element element in commandData.Application.ActiveUIDocument.Selection.Elements)
            {
                FamilyInstance familyInstance = element as FamilyInstance;
                if (familyInstance != null && !families.Exists(f => f.Id.IntegerValue == familyInstance.Symbol.Family.Id.IntegerValue))
                    families.Add(familyInstance.Symbol.Family);
            }
            if (families.Count == 0)
            {
                message = Ac.Mui.Localization.GetString("messageSelectOnlyFamilyInstances");
                return Result.Failed;
            }
            Transaction transaction = TransactionUtilities.Start(document, Ac.Mui.Localization.GetString("CommandWallBasedToFaceBased"));
            foreach (Family family in families)
                WallBasedToFaceBased.WallBasedToFaceBased.ConvertToFaceBased(document, family);
            TransactionUtilities.Commit(transaction);
            return Result.Succeeded;
        }
    }
}
