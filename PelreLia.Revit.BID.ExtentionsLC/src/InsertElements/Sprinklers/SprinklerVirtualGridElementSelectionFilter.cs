/*
 * Lets an interactive Revit pick accept only virtual-grid sprinklers: generic-model family
 * instances or types whose sub-component parameter holds the sprinkler value.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using PelreLia.Revit.BID.ExtentionsLC.InsertElements.VirtualGrid;

namespace PelreLia.Revit.BID.ExtentionsLC.InsertElements.Sprinklers
{
    /// <summary>
    /// Selection filter for ability to select Sprinkler V/G elements only
    /// </summary>
    public class SprinklerVirtualGridElementSelectionFilter:ISelectionFilter
    {
      #region Implementation of ISelectionFilter

      public bool AllowElement(Element element)
      {
        if (element == null) return false;
        if (element.Category == null) return false;
        if (element.Category.Id.IntegerValue != (int) BuiltInCategory.OST_GenericModel) return false;
        if (element is FamilyInstance)
        {
          var familyInstanceSprinkler = element as FamilyInstance;
          // Nested families are refused both ways: an instance that owns sub-components or sits
          // inside a parent family.
          if (familyInstanceSprinkler != null && (Utilities.SubComponentsUtilities.HasSubComponents(familyInstanceSprinkler) || familyInstanceSprinkler.SuperComponent != null))
          {
            return false;
          }

          try
          {
            // The parameter is read from the instance's type; if it is absent the null result
            // throws and the catch turns that into a refusal.
            if (familyInstanceSprinkler.Symbol.get_Parameter(GlobalParametersVG.VirtualGridSubComponentParameter).AsString()
                        == GlobalParametersVG.VirtualGridSubComponentParameterValueSprinkler)
              return true;
          }
          catch { }

          return false;
        }
        // A family type gets the same parameter test but no nesting check.
        if (element is FamilySymbol)
        {
          var familySymbolSprinkler = element as FamilySymbol;
          try
          {
            if (familySymbolSprinkler.get_Parameter(GlobalParametersVG.VirtualGridSubComponentParameter).AsString()
                  == GlobalParametersVG.VirtualGridSubComponentParameterValueSprinkler)
              return true;
          }
          catch { }
        }
        return false;
      }

      /// <summary>
      /// Returning false means no face, edge or point can be picked, only whole elements.
      /// </summary>
      public bool AllowReference(Reference refer, XYZ point)
      {
        return false;
      }

      #endregion
    }
}
