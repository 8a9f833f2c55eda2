/*
 * Decides whether the explode walls menu entry applies to a selection. It returns true only for a
 * non-empty list in which every element belongs to the active UI document and is a wall whose type
 * is neither curtain nor stacked.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsLC.Properties;
using Autodesk.Revit.UI;

using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using PelreLia.Revit.BID.ExtentionsLC.Common.StorageClasses;


namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2MenuCommands
{
    public class ExplodeWalls
    {
        public static bool SetExplodeWallsMenu(List<Element> elements, ExternalCommandData commandData)
        {
            // Stays false for an empty list, so an empty selection gives false.
            bool containWall = false;
            foreach (Element elem in elements)
            {
                // One element from another document rejects the whole selection.
                if (!DocumentManager.IsActiveUIDocument(commandData.Application, elem.Document))
                {
                    return false;
                }
                else
                {
                    if (elem is Wall)
                    {
                        Wall wall2 = elem as Wall;
                        if (wall2 != null)
                        {
                            if (wall2.WallType.Kind == WallKind.Curtain || wall2.WallType.Kind == WallKind.Stacked)
                            {
                                return false    ;
                            }
                            containWall = true;
                            continue;
                        }
                        return true;
                    }
                    else
                        return false;
                }
            }
            if (containWall)
                return true;
            else
                return false;
        }
    }
}
