using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using PelreLia.Revit.BID.ExtentionsLC.InsertElements.VirtualGrid;

namespace PelreLia.Revit.BID.ExtentionsLC.InsertElements.Diffusers
{
    /// <summary>
    /// Selection filter for ability to select Diffuser V/G elements only
    /// </summary>
    public class DiffuserVirtualGridElementSelectionFilter : ISelectionFilter
    {
        /// <summary>
        /// Accepts only standalone Generic Model family instances, or family symbols, whose V/G
        /// sub-component parameter equals the diffuser value.
        /// </summary>
        public bool AllowElement(Element element)
        {
            if (element == null || element.Category == null) return false;
            if (element.Category.Id.IntegerValue != (int)BuiltInCategory.OST_GenericModel) return false;

            FamilySymbol symbol = element as FamilySymbol;
            FamilyInstance instance = element as FamilyInstance;
            if (instance != null)
            {
                if (Utilities.SubComponentsUtilities.HasSubComponents(instance) || instance.SuperComponent != null)
                    return false;
                symbol = instance.Symbol;
            }

            try
            {
                return symbol != null && symbol.get_Parameter(GlobalParametersVG.VirtualGridSubComponentParameter).AsString()
                       == GlobalParametersVG.VirtualGridSubComponentParameterValue;
            }
            catch { }
            return false;
        }

        public bool AllowReference(Reference refer, XYZ point)
        {
            return false;
        }
    }
}
