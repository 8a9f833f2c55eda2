/*
 * Reads the library's parameter definitions file against the project's shared-parameter file, then
 * creates the building-energy parameters from them inside one transaction named after the command.
 * An unreadable definitions file ends the command before any transaction starts.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataReader;
using PelreLia.Revit.BID.ExtentionsLC.Common.Serializations.ParameterDefinitions;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Commands
{
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class CommandCreateBuildingEnergyParameters : IExternalCommand
    {
        /// <summary>
        /// The library's parameter definitions (ParameterDefinitions.xml), then its "SP_A_" data
        /// sheets, become the project's shared parameters for the building-energy calculation, and
        /// spaces get their internal temperature parameter.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            ParameterDefinitions parameterDefinitions = ParameterDefinitions.DeserializeXml(commandData, App.LibraryLocation,
                "ParameterDefinitions.xml", RoomSpaceGlobalParameters.ProjectSharedParametersFile);
            // A null result is reported as a missing file, and the command returns Failed with
            // that localized message.
            if (parameterDefinitions == null)
            {
                message = Ac.Mui.Localization.GetString("messageFileNotFound");
                return Result.Failed;
            }
            // Parameter creation changes the document, so it runs between this Start and the
            // Commit, which follows unconditionally.
            Transaction transaction = TransactionUtilities.Start(commandData.Application.ActiveUIDocument.Document, Ac.Mui.Localization.GetString("CommandCreateBuildingEnergyParameters"));
            parameterDefinitions.CreateParameters4BuildingEnergy(commandData);
            TransactionUtilities.Commit(transaction);
            return Result.Succeeded;
        }
    }
}
