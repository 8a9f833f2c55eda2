using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2.Controllers;

namespace PelreLia.Revit.BID.ExtentionsLC.Utilities
{
    /// <summary>
    /// The element browser's menu controller for interference-check results: the common commands,
    /// and the refresh of which space each checked element stands in.
    /// </summary>
    public class Modify2CommonCommandsForInterference : Modify2CommonCommandsCntroller
    {
        /// <summary>
        /// Looks up again the space of every element of the dictionary (element id -> space id),
        /// since edits may have moved elements into other spaces. An element that stands in no
        /// space, or no longer exists, keeps its former entry.
        /// </summary>
        public static void UpdateSpaceDependenceOfElemenets(ref Dictionary<int, int> elementSpaceDictionary, ExternalCommandData commandData)
        {
            if (elementSpaceDictionary == null)
            {
                return;
            }
            Document document = commandData.Application.ActiveUIDocument.Document;
            foreach (int elementId in elementSpaceDictionary.Keys.ToList())
            {
                Element element = document.GetElement(new ElementId(elementId));
                if (element == null)
                {
                    continue;
                }
                XYZ point = MyGeometry.GetLocationPointPoint(element);
                if (point == null)
                {
                    continue;
                }
                Space space = document.GetSpaceAtPoint(point);
                if (space != null)
                {
                    elementSpaceDictionary[elementId] = space.Id.IntegerValue;
                }
            }
        }
    }
}
