/*
 * Builds the insertion rule chosen for a family symbol and places that symbol under windows,
 * turned to face the room or space beside the host wall. The constructor reads the selected
 * configuration item from the element's additional properties, GetRuleObject maps its rule type to
 * a rule object, and InsertElements runs it. The static helpers find the host wall of a window or
 * of a generic model nested in a panel, probe one wall width to each side for spatial elements,
 * create the instance on that wall and decide whether to flip it. Most failures are swallowed and
 * leave false or no instance.
 */
using System;
using System.Collections.Generic;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.Common.Serializations.RuleParameters;
using PelreLia.Revit.BID.ExtentionsLC.InsertElements.ByCategory.RulesConfiguration;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace PelreLia.Revit.BID.ExtentionsLC.InsertElements.ByCategory.Rules
{
  public class RulesMain
  {
    private List<ElementInfoCS> _relatedElements;
    private RulesConfigurationItem _rulesConfigurationItem;
    private ElementInfoCS _elementInfo4Symbol;
    private FamilySymbol _familySymbol;

    public RulesMain(ElementInfoCS elementInfo, List<ElementInfoCS> relatedElements)
    {
      _elementInfo4Symbol = elementInfo;
      // If the stored value is not a RulesConfigurationItem the field is null, and GetRuleObject
      // later throws; InsertElements turns that into false.
      object o = elementInfo.AdditionalProperties.GetValue(FamilySymbolController.SelectedConfigurationRule_ParameterName);
      _rulesConfigurationItem = o as RulesConfigurationItem;
      _familySymbol = elementInfo.Element as FamilySymbol;
      _relatedElements = relatedElements;
    }

    public Interfaces.IRule GetRuleObject()
    {
      ElementInserRulesType type = _rulesConfigurationItem.Rule;

      // Only UnderWindowsPower is mapped; any other rule type yields null, so InsertElements
      // throws on Execute, catches it and returns false.
      if (type == ElementInserRulesType.UnderWindowsPower)
      {
        UnderWindowsPower uw = new UnderWindowsPower();
        return uw.Init(_elementInfo4Symbol, _relatedElements);
      }
      return null;
    }

    public bool InsertElements()
    {
      try
      {
        var rule = GetRuleObject();
        return rule.Execute();
      }
      catch (Exception ex)
      {
        DebugUtilities.WriteLine(" aaaa  ", ex);
      }
      return false;
    }

    public static void InsetUnderWindow2SpatialElement(FamilySymbol symbol, FamilyInstance oWindows, RuleParameterSet oRuleParameterSet, ref FamilyInstance familyInstance)
    {
      try
      {
        Document doc = symbol.Document;
        Wall hostWall = null;

        // For a generic model the wall comes from the host of its super component, for a window
        // directly from its host; any other category leaves hostWall null and nothing is created.
        if (oWindows.Category.Id.IntegerValue == (int)BuiltInCategory.OST_GenericModel)
        {
          // Generic model
          if (oWindows.SuperComponent != null)
          {
            FamilyInstance panel = oWindows.SuperComponent as FamilyInstance;
            if (panel != null)
            {
              hostWall = panel.Host as Wall;
            }
          }
        }

        if (oWindows.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
        {
          hostWall = oWindows.Host as Wall;
        }

        if (hostWall != null)
        {
          bool dataSwitch = false;
          List<SpatialElement> foundSpatialElements = null;
          // A spatial element on exactly one side gives true and the facing check below; one on
          // both sides gives false with a count of 2, which forces a flip; none gives false with
          // an empty list, and the method returns before creating anything.
          if (HaveSingleSpatialElementOnLocationPoint(oWindows, hostWall.Orientation.Normalize(), hostWall.Width, ref foundSpatialElements) == false)
          {
            if (foundSpatialElements.Count == 2)
            {
              dataSwitch = true;
            }
            else return;
          }
          XYZ locationPoint2 = MyGeometry.GetLocationPointPoint(oWindows);

          // familyInstance is assigned here, so the caller keeps the created instance even if a
          // later step throws into the silent catch.
          familyInstance = doc.Create.NewFamilyInstance(
            locationPoint2,
            symbol,
            hostWall,
            oWindows.Level,
            StructuralType.NonStructural);

          // Regenerates so the new instance's parameters and orientation are current before they
          // are set and read.
          DocumentManager.RegenerateDocument(doc);

          try
          {
            // Copies the window's creation phase onto the new instance; any failure is ignored.
            familyInstance.get_Parameter(BuiltInParameter.PHASE_CREATED).Set(oWindows.PhaseCreated.Id);
          }
          catch (Exception ex)
          {
          }
          DocumentManager.RegenerateDocument(doc);
          Parameter elevation = familyInstance.get_Parameter(BuiltInParameter.INSTANCE_ELEVATION_PARAM);
          if (elevation != null && elevation.StorageType == StorageType.Double)
          {
            double elevationValue = oRuleParameterSet.GetValueDouble("Elevation", 0);
            elevation.Set(elevationValue);
          }
          // With spaces on both sides the instance is flipped outright; otherwise it is flipped
          // only when the single space lies behind its facing direction.
          if (dataSwitch == true)
          {
            familyInstance.flipFacing();
            familyInstance.flipHand();
          }
          else if (NeedFlip4SpatialElement(familyInstance, familyInstance.FacingOrientation.Normalize(), hostWall.Width))
          {
            familyInstance.flipFacing();
            familyInstance.flipHand();
          }
        }
      }
      catch (Exception ex)
      {
      }
    }

    /// <summary>
    /// Probes the point delta along vector from the instance's location, then the point delta
    /// against it. A spatial element in front returns false, none in front but one behind returns
    /// true, and none at all or any exception returns false. For example, with the room only behind
    /// the wall, the first probe misses, the second finds it, and the caller flips the instance.
    /// </summary>
    public static bool NeedFlip4SpatialElement(FamilyInstance familyInstance, XYZ vector, double delta)
    {
      try
      {
        XYZ locationPoint = MyGeometry.GetLocationPointPoint(familyInstance);
        Document doc = familyInstance.Document;
        XYZ newPoint = locationPoint + vector * delta;
        SpatialElement se = ElementInfoCS.GetSpatialElementAtPoint(doc, familyInstance.PhaseCreated, newPoint, true);
        if (se != null) return false;
        newPoint = locationPoint + vector * delta * -1;
        se = ElementInfoCS.GetSpatialElementAtPoint(doc, familyInstance.PhaseCreated, newPoint, true);
        if (se != null) return true;
      }
      catch (Exception ex)
      {
      }
      return false;
    }

    /// <summary>
    /// Fills foundSE with what two probes at plus and minus delta along vector find, and returns
    /// true only when exactly one side has a spatial element. Front only reaches the count check
    /// with 1, back only returns early, both leave a count of 2 and false, and neither leaves 0 and
    /// false. foundSE is replaced by a new list before anything can throw, so the caller can read
    /// its Count even after an exception.
    /// </summary>
    public static bool HaveSingleSpatialElementOnLocationPoint(Element element, XYZ vector, double delta, ref List<SpatialElement> foundSE)
    {
      try
      {
        SpatialElement se = null;
        foundSE = new List<SpatialElement>();
        bool dataSwitch = false;
        XYZ locationPoint = MyGeometry.GetLocationPointPoint(element);
        Document doc = element.Document;
        XYZ newPoint = locationPoint + vector * delta;
        se = ElementInfoCS.GetSpatialElementAtPoint(doc, element.PhaseCreated, newPoint, true);
        if (se != null)
        {
          dataSwitch = true;
          SpatialElement se2 = ElementInfoCS.GetSpatialElementAtPoint(doc, element.PhaseCreated, newPoint, true);
          foundSE.Add(se2);
        }
        newPoint = locationPoint + vector * delta * -1;
        se = ElementInfoCS.GetSpatialElementAtPoint(doc, element.PhaseCreated, newPoint, true);
        if (se != null)
        {
          SpatialElement se3 = ElementInfoCS.GetSpatialElementAtPoint(doc, element.PhaseCreated, newPoint, true);
          foundSE.Add(se3);
          if (dataSwitch == false) return true;
        }
        if (foundSE.Count == 1) return true;
      }
      catch (Exception ex)
      {
      }
      return false;
    }
  }
}
