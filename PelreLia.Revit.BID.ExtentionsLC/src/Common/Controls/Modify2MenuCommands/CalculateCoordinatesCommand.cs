/*
 * Checks that the selected elements belong to the active UI document, then writes a computed point
 * string into a named text parameter on each element. SetCalculateCoordinatesMenu returns false as
 * soon as one element comes from another document, and returns true for an empty list.
 * CalculateCoordinates then fills the parameter for each element that has it.
 */
using System.Collections.Generic;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2MenuCommands;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2MenuCommands
{
    public class CalculateCoordinatesCommand
    {
        public static bool SetCalculateCoordinatesMenu(List<Element> elements, ExternalCommandData commandData)
        {
            foreach (Element elem in elements)
            {
                if (!DocumentManager.IsActiveUIDocument(commandData.Application, elem.Document))
                    return false;
            }

            return true;
        }

        public static void CalculateCoordinates(CalculateCoordinates.CurveCalculationtype pointType, string parameterName, List<Element> elements, ExternalCommandData commandData)
        {
            // One calculator instance is built up front and reused for every element in the loop.
            CalculateCoordinates calculateCoords = new CalculateCoordinates(commandData, true);

            foreach (Element elem in elements)
            {
                Parameter paramCurveLength = elem.get_Parameter(parameterName);
                // Elements that lack the named parameter, or whose parameter is not of text type,
                // are skipped silently, so the string from CalculateCoordinatess is only ever
                // written into text parameters.
                if (paramCurveLength == null || paramCurveLength.Definition.ParameterType != ParameterType.Text)
                    continue;

                string placementPoint = calculateCoords.CalculateCoordinatess(elem, pointType);

                paramCurveLength.Set(placementPoint);
            }
        }
    }
}
