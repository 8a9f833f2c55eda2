using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using PelreLia.Revit.BID.ExtentionsLC.InsertElements.VirtualGrid;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.InsertElements.HiddenGroup
{
    /// <summary>
    /// Gets the virtual grid (hidden group) members to work on from the selection, or by asking
    /// the user to pick them.
    /// </summary>
    public static class HiddenGroupUtilities
    {
        /// <summary>
        /// The first selected element the filter allows; with none, the user picks one. Null when
        /// nothing is picked or the pick is not a family instance.
        /// </summary>
        public static FamilyInstance GetHiddenGroupElementFromSelectionOrPrompt(Document doc, ISelectionFilter filter)
        {
            return VirtualGridSubcomponent.GetVirtualGridFromSelectionOrPrompt(doc, filter);
        }

        /// <summary>
        /// The selected family instances the filter allows; with none, the user picks several.
        /// </summary>
        public static List<FamilyInstance> GetHiddenGroupElementFromSelectionOrPromptMulti(Document doc, ISelectionFilter filter)
        {
            UIDocument uiDocument = new UIDocument(doc);
            List<FamilyInstance> familyInstances = SelectionUtils.GetFamilyInstancesFromSelection(uiDocument, filter);
            if (familyInstances.Count == 0)
            {
                List<Element> picked = SelectionUtils.PromptUserToSelectInModelMulti(uiDocument, ObjectType.Element, filter,
                    Ac.Mui.Localization.GetString("globalCaptionSelectVirtuallGrid"));
                if (picked != null)
                    familyInstances = picked.OfType<FamilyInstance>().ToList();
            }
            return familyInstances;
        }
    }
}
