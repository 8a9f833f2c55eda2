using System;
using System.Collections.Generic;
using System.Linq;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.InsertElements.Grouping;
using PelreLia.Revit.BID.ExtentionsLC.InsertElements.HiddenGroup;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using Autodesk.Revit.DB;
using Level = Autodesk.Revit.DB.Level;

namespace PelreLia.Revit.BID.ExtentionsLC.InsertElements.VirtualGrid.Binding
{
  public class InversedBindingController : IVirtualGridBindingController
  {
    public List<InsertedElement> CheckBinding(IVirtualGridManager vgManger)
    {
      try
      {
        // Get all coordinates
        XYZ[,] allCoordinates = vgManger.GetCoords();

        // Here we have Group element list. (May have removed deleted elements if add deleted them manualy
        List<FamilyInstance> groupElements = RvtGroup.GetGroupElementsVG(vgManger.Space, vgManger.Binding.BindsToGroup);

        // Here we have actual group ids (with all synchornizations)
        GroupProjectInfoPersistence path = GroupProjectInfoPersistence.Init(vgManger.Doc, true);
        List<int> groupIds = path.GetGroupIds(vgManger.Binding.BindsToGroup);

        // synchronize elements
        groupElements = SynchronizeBindedGroupElementsFromProjectInfo(groupElements, groupIds);

        List<InsertedElement> ies = vgManger.GetGroupElementsXY(groupElements);

        if (ies.Count > 0)
        {
          // these are new inserted elements

          FamilyInstance inputFi = ies[0].Fi;
          Level newLevel = ElementInfoCS.GetLevel(inputFi);

          ies = RvtGroup.UpdateGroupElementsXYAuto(
                  vgManger.InsertManager,
                  ref inputFi,
                  ies,
                  vgManger.RealSubComponentCount,
                  allCoordinates,
                  vgManger.Doc,
                  vgManger.VGridID,
                  newLevel,
                  false,
                  false,
                  false,
                  vgManger, true);

          PlacementGridUtilities.MoveXYElementsToPoints(ies, allCoordinates);

          try
          {
            InsertMehods.UpdateRefreshBeforModifying(vgManger.Doc, ies[0].Fi, false);
          }
          catch { }

          return ies;
        }
      }

      catch (Exception ex)
      {
        DebugUtilities.WriteLine("public void CheckBinding(GroupToGroupBinding groupToGroupBinding)", ex);
      }

      return null;
    }

    private List<FamilyInstance> SynchronizeBindedGroupElementsFromProjectInfo(List<FamilyInstance> vgGroupElements, List<int> groupIds)
    {
      if (groupIds != null)
      {
        List<FamilyInstance> synchronizedVgGroupElements = new List<FamilyInstance>();
        Document doc = vgGroupElements.FirstOrDefault(x => x != null)?.Document;

        foreach (FamilyInstance fi in vgGroupElements)
        {
          if (fi != null)
          {
            if (groupIds.Any(x => x == fi.Id.IntegerValue))
            {
              synchronizedVgGroupElements.Add(fi);
            }
            else
            {
              //  Something has changed. Group element (rectangle or polygon) is deleted.
              ElementInfoCS.DeleteElement(fi.Document, fi);
            }
          }
        }

        // Group in Virtual Grid Info has more group ids than actual group elements
        // this means that some elements are deleted
        if (vgGroupElements.Count > 0)
        {
          for (int i = groupIds.Count - 1; i >= 0; i--)
          {
            if (!synchronizedVgGroupElements.Any(x => x != null && x.Id.IntegerValue == groupIds[i]))
            {
              // this is a sign that now is a mark, not a real ElementId
              ElementId elementId = new ElementId(groupIds[i]);
              if (elementId.IntegerValue != -1)
              {
                ElementInfoCS.DeleteElement(doc, elementId);
                groupIds.RemoveAt(i);
              }
            }
          }
        }

        return synchronizedVgGroupElements;
      }

      return vgGroupElements;
    }
  }
}
