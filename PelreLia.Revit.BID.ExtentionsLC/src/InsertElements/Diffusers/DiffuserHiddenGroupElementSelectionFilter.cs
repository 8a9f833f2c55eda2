/*
 * Selection filter that admits only duct terminal family instances that the group lookups accept,
 * and rejects every picked reference. Elements with no category, with another category, or that
 * are not family instances are refused.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.UI.Selection;

namespace PelreLia.Revit.BID.ExtentionsLC.InsertElements.Diffusers
{
    public class DiffuserHiddenGroupElementSelectionFilter : ISelectionFilter
    {
        public bool AllowElement(Element element)
        {
            

            if (element != null)
            {
                if (element.Category == null)
                    return false;

                if (element.Category.Id.IntegerValue != (int) BuiltInCategory.OST_DuctTerminal)
                    return false;
                // проверить группа ли это?
                if (element is FamilyInstance)
                {
                    var instance = element as FamilyInstance;
                    if (instance != null)
                    {
                        try
                        {
                            // The instance is accepted if either lookup returns something other
                            // than its invalid marker; the ID lookup is tried first, then the
                            // group name.
                            var groupName = Grouping.RvtGroup.GetGroupID(instance);
                            if (groupName != "--INVALID--")
                            return true;
                            groupName = Grouping.RvtGroup.GetGroup(instance);
                            if (groupName != "-INVALID_GROUP-")
                            return true;
                        }
                        catch
                        {
                            
                        }
                        
                        return false;
                    }
                }

                
                    return false;
            }

            return false;
        }

        public bool AllowReference(Reference refer, XYZ point)
        {
            // Returning false makes every sub-element reference unselectable.
            return false;
        }
    }
}
