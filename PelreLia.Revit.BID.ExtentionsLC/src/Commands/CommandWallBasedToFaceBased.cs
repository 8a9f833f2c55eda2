/*
 * Gathers the distinct families behind the current selection and hands each one to the face-based
 * conversion inside a single transaction. The selection may hold instances, types or the families
 * themselves. If nothing in the selection leads to a family, the command stops with a message
 * before any transaction starts.
 */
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
        /// Makes each selected wall-hosted family face-hosted, where Revit allows it (only a family
        /// with no instances placed: select it or its types in the project browser).
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Document document = commandData.Application.ActiveUIDocument.Document;
            List<Family> families = new List<Family>();
            foreach (Element element in commandData.Application.ActiveUIDocument.Selection.Elements)
            {
                // A selected Family is taken as it is, and an instance or a type is walked up to
                // its family below. Any other element leaves family null and is skipped.
                Family family = element as Family;
                if (element is FamilyInstance)
                    family = ((FamilyInstance)element).Symbol.Family;
                else if (element is FamilySymbol)
                    family = ((FamilySymbol)element).Family;
                // Families are compared by id, so two instances of the same family give only one
                // conversion.
                if (family != null && !families.Exists(f => f.Id.IntegerValue == family.Id.IntegerValue))
                    families.Add(family);
            }
            // Returning Failed with message set lets Revit show that text to the user, and no
            // transaction has been opened to undo.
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
