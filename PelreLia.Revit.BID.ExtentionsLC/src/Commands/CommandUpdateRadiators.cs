using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Calculate.Heating;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Commands
{
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class CommandUpdateRadiators : IExternalCommand
    {
        /// <summary>
        /// Recalculates the radiators placed under windows (power, flow, pressure drop, type and
        /// width) after their rooms or windows changed: in the selected rooms, or in every room.
        /// The radiators' records are read as they were stored when they were inserted.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Document document = commandData.Application.ActiveUIDocument.Document;
            List<Element> rooms = new List<Element>();
            foreach (Element element in commandData.Application.ActiveUIDocument.Selection.Elements)
            {
                if (element is Room)
                    rooms.Add(element);
            }

            Transaction transaction = TransactionUtilities.Start(document, Ac.Mui.Localization.GetString("CommandUpdateRadiators"));
            RadiatorParameters radiatorParameters = new RadiatorParameters(document);
            List<LinkedDocumentInformation> linkedDocumentInformation = DocumentManager.GetLinkedDocumentsInformation(document);
            radiatorParameters.LinkedDocumentInformationData = linkedDocumentInformation;
            radiatorParameters.InsertedRadiatorDataPersistenceData = InsertedRadiatorDataPersistence.Init(document, linkedDocumentInformation, true);
            ElementSet changedElements = new ElementSet();
            radiatorParameters.UpdateRadiators(ref changedElements, rooms.Count > 0 ? rooms : null);
            // The update leaves its progress window up when it ends.
            Ac.Gui.Forms.Progress.Hide();
            TransactionUtilities.Commit(transaction);
            return Result.Succeeded;
        }
    }
}
