using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark;
using PelreLia.Revit.BID.ExtentionsLC.KeyNotes;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Commands
{
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class CommandApplyKeynotes : IExternalCommand
    {
        /// <summary>
        /// Matches the selected elements against the library's keynote settings, lets the user
        /// choose the keynote, and writes its key into the text parameter the user picks.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Document document = commandData.Application.ActiveUIDocument.Document;
            List<Element> selectedElements = new List<Element>();
            List<Category> categories = new List<Category>();
            foreach (Element element in commandData.Application.ActiveUIDocument.Selection.Elements)
            {
                if (element.Category == null)
                    continue;
                selectedElements.Add(element);
                if (!categories.Exists(c => c.Id.IntegerValue == element.Category.Id.IntegerValue))
                    categories.Add(element.Category);
            }
            if (selectedElements.Count == 0)
            {
                message = Ac.Mui.Localization.GetString("messagePleaseSelectElements");
                return Result.Failed;
            }
            string caption = Ac.Mui.Localization.GetString("CommandApplyKeynotes");
            // The picker can create a new shared parameter, so the transaction is open before it.
            Transaction transaction = TransactionUtilities.Start(document, caption);
            string parameterName = InstaceTextParametersGetter.GetParameter(document, categories, "", ParameterType.Text, caption);
            if (string.IsNullOrWhiteSpace(parameterName))
            {
                TransactionUtilities.RollBack(transaction);
                return Result.Cancelled;
            }
            new KeyNoteMain().ApplyKeyNote(selectedElements, parameterName, App.LibraryLocation);
            TransactionUtilities.Commit(transaction);
            return Result.Succeeded;
        }
    }
}
