/*
 * Works out which compass direction an element faces and turns it into one of eight sectors.
 * CalculateAngleToNorth takes a facing vector from a wall, from a family instance hosted on a roof
 * or face wall, or from the wall that hosts a door or window. It measures that vector from project
 * north and adds the project location angle. The read and write methods use that angle, or NaN for
 * unsupported elements, and write only to a string parameter. SetWriteOrientationMenu decides
 * whether a selection is eligible for this command.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2MenuCommands
{
  public class OrientationServices
  {
    private const string OrientationParameterName = "Orientation";

    /// <summary>
    /// Returns the signed angle in radians from north to the element's facing direction,
    /// counter-clockwise positive, or NaN when no direction can be found; orientationVector
    /// receives the vector used and is left untouched on NaN.
    /// </summary>
    public static double CalculateAngleToNorth(Element element, ref XYZ orientationVector)
    {
      FamilyInstance familyInstance = element as FamilyInstance;
      XYZ nortVector = new XYZ(0, 1, 0);
      XYZ upVector = new XYZ(0, 0, 1);
      double angle = double.NaN;
      XYZ orientationVectorLocal = null;
      if (familyInstance != null)
      {
        if (familyInstance.Host != null && familyInstance.Host.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Roofs ||
            familyInstance.Host is FaceWall)
        {
          LocationPoint locPoint = (LocationPoint)familyInstance.Location;
          XYZ Orientation = null;
          if (familyInstance.HandFlipped)
          {
            // The facing vector is built as hand × facing, with the hand vector negated when
            // hand-flipped, so a mirrored instance still yields a consistent outward direction.
            Orientation = (familyInstance.HandOrientation * -1).CrossProduct(familyInstance.FacingOrientation);
          }
          else
          {
            Orientation = familyInstance.HandOrientation.CrossProduct(familyInstance.FacingOrientation);
          }
          if (familyInstance.FacingFlipped)
          {
            // A facing flip reverses the result again, so an instance flipped both ways gets hand
            // × facing negated once.
            Orientation = Orientation * -1;
          }
          orientationVectorLocal = Orientation;
        }
        else if ((familyInstance.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors ||
                  familyInstance.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows) &&
                 familyInstance.Host != null && familyInstance.Host.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Walls)
        {
          //окно или дверь в стене: берем ориентацию стены
          return CalculateAngleToNorth(familyInstance.Host, ref orientationVector);
        }
      }
      else
      {
        if (element is Wall)
        {
          Wall wall = (Wall)element;
          orientationVectorLocal = wall.Orientation;
        }
      }
      if (orientationVectorLocal != null)
      {
        orientationVector = orientationVectorLocal;
        XYZ vecotr2DProj = new XYZ(orientationVectorLocal.X, orientationVectorLocal.Y, 0);
        // AngleOnPlaneTo measures counter-clockwise about +Z from +Y, giving 0 to 2π; for example,
        // a vector pointing along −X gives π/2.
        angle = nortVector.AngleOnPlaneTo(orientationVectorLocal, upVector);
        // Adding the angle of the active project location at the origin makes the angle relative
        // to that location's north rather than to the model's Y axis.
        ProjectPosition projectPosition = element.Document.ActiveProjectLocation.get_ProjectPosition(new XYZ(0, 0, 0));
        double trueorthAngle = projectPosition.Angle;
        angle = angle + trueorthAngle;
        // Values above π are shifted down by 2π, so 3π/2 becomes −π/2, which
        // GetOrientationFromAngle reads as east.
        if (angle > Math.PI)
        {
          angle = angle - 2 * Math.PI;
        }
      }
      return angle;
    }

    /// <summary>
    /// Leaves the parameter untouched when the angle is NaN or the parameter is missing or not a
    /// string, and clears it when the angle falls outside every sector.
    /// </summary>
    public static void SaveElementOrientation(Element element, string parameterName)
    {
      XYZ orientationVector = null;
      double angleToNortRdouble = CalculateAngleToNorth(element, ref orientationVector);
      if (!double.IsNaN(angleToNortRdouble))
      {
        var parameter = ElementInfoCS.GetParameter(element, parameterName);
        if (parameter != null && parameter.StorageType == StorageType.String)
        {
          var result = GetOrientationFromAngle(angleToNortRdouble).ToString();
          if (result != Orientation.INVALID.ToString())
          {
            parameter.Set(result);
          }
          else
          {
            parameter.Set(string.Empty);
          }
        }
      }
    }

    /// <summary>
    /// Returns null unless the element has a string parameter named "Orientation", even though the
    /// value is computed and not read from that parameter.
    /// </summary>
    public static string GetElementOrientation(Element element)
    {
      XYZ orientationVector = null;
      double angleToNortRdouble = CalculateAngleToNorth(element, ref orientationVector);
      if (!double.IsNaN(angleToNortRdouble))
      {
        var parameter = ElementInfoCS.GetParameter(element, OrientationParameterName);
        if (parameter != null && parameter.StorageType == StorageType.String)
        {
          return GetOrientationFromAngle(angleToNortRdouble).ToString();
        }
      }
      return null;
    }

    public static Orientation GetOrientationFromAngle(double angleToNorth)
    {
      // Expresses the angle in units of π/8 (22.5°), so each sector spans two units; for example,
      // 0.5 rad gives about 1.27, which falls in NW.
      double partRange = angleToNorth / (Math.PI / 8);
      //N
      if (((-1 <= partRange) && (partRange < 1)))
      {
        return Orientation.N;
      }
      //NW
      if ((1 <= partRange) && (partRange < 3))
      {
        return Orientation.NW;
      }
      //W
      if ((3 <= partRange) && (partRange < 5))
      {
        return Orientation.W;
      }
      //SW
      if ((5 <= partRange) && (partRange < 7))
      {
        return Orientation.SW;
      }
      //S

      if (((7 <= partRange) && (partRange < 9))
          || ((-9 < partRange) && (partRange <= -7)))
      {
        return Orientation.S;
      }
      //SE
      if ((-7 < partRange) && (partRange <= -5))
      {
        return Orientation.SE;
      }

      //E
      if ((-5 < partRange) && (partRange <= -3))
      {
        return Orientation.E;
      }

      //NE
      if ((-3 < partRange) && (partRange <= -1))
      {
        return Orientation.NE;
      }
      // Reached for NaN, since every comparison with NaN is false, and for angles of 9 units
      // (π·9/8) or more in either direction.
      return Orientation.INVALID;
    }

    /// <summary>
    /// Returns true only for a non-empty list in which every element is in the active UI document
    /// and is a window, door or wall; stops at the first foreign-document or uncategorized element.
    /// </summary>
    public static bool SetWriteOrientationMenu(List<Element> elements, ExternalCommandData commandData)
    {
      int counter = 0;
      foreach (Element elm in elements)
      {
        if (!DocumentManager.IsActiveUIDocument(commandData.Application, elm.Document))
        {
          return false;
        }

        if (elm.Category == null)
        {
          return false;
        }
        if (elm.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows ||
            elm.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors ||
            elm.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Walls)
        {
          counter++;
        }
      }
      if (counter == elements.Count && counter != 0)
      {
        return true;
      }

      return false;
    }
  }
}
