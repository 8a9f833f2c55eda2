/*
 * Collects the selected elements that have a category, lets the user pick a structural-framing
 * type in the category browser, then passes the elements and that type to the beam inserter inside
 * one transaction. An empty selection fails with a localized message. Cancelling the dialog, or
 * picking something that is not a family type, returns Cancelled before the document is touched.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Commands
{
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class CommandInsertLintelPair : IExternalCommand
    {
        /// <summary>
        /// Places two lintels side by side over each selected window, door or generic-model opening,
        /// of the types of the beam family the user picks (by one of its types) whose widths
        /// together best fill the wall's structural layer. Curtain walls get a beam along them.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Document document = commandData.Application.ActiveUIDocument.Document;
            // The set holds each selected element once.
            HashSet<Element> relatedElements = new HashSet<Element>();
            foreach (Element element in commandData.Application.ActiveUIDocument.Selection.Elements)
            {
                if (element.Category != null)
                    relatedElements.Add(element);
            }
            // With no usable element the command returns Failed with the localized message.
            if (relatedElements.Count == 0)
            {
                message = Ac.Mui.Localization.GetString("messagePleaseSelectElements");
                return Result.Failed;
            }

            string caption = Ac.Mui.Localization.GetString("CommandInsertLintelPair");
            // The browser is limited to structural framing and given an empty element list. Its
            // keep-old-dimensions box and family-set button are hidden; OK and Close are shown.
            CategoryBrowserForm categoryBrowserForm = new CategoryBrowserForm(null);
            categoryBrowserForm.ShowKeepOldDimensionsCheckBox(false);
            categoryBrowserForm.buttonEditFamilySetVisible(false);
            categoryBrowserForm.buttonCloseVisible(true);
            categoryBrowserForm.buttonOkVisible(true);
            categoryBrowserForm.InitializeForTypeChange(commandData, new ElementId(BuiltInCategory.OST_StructuralFraming), new List<Element>());
            categoryBrowserForm.Text = caption;
            if (categoryBrowserForm.ShowDialog() != DialogResult.OK || categoryBrowserForm.SelectedElementId == null)
                return Result.Cancelled;
            // An id that does not resolve to a family type ends the command as cancelled.
            FamilySymbol beamType = document.GetElement(categoryBrowserForm.SelectedElementId) as FamilySymbol;
            if (beamType == null)
                return Result.Cancelled;

            // The transaction starts only after the choice, so a cancelled dialog leaves nothing
            // to roll back.
            Transaction transaction = TransactionUtilities.Start(document, caption);
            // This is the same call the single-lintel command makes, except that it passes "2"
            // where that command passes "1".
            new InsertBeam.InsertBeam().Insert(commandData, relatedElements, new HashSet<FamilySymbol>() { beamType }, "2", "L", false);
            TransactionUtilities.Commit(transaction);
            return Result.Succeeded;
        }
    }
}
