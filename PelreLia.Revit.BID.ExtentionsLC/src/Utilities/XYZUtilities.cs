/*
 * Helpers for lists and coordinates of Revit XYZ points.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.Utilities
{
  public static  class XYZUtilities
    {
        public static void RemoveFromList(ref List<XYZ> points, List<XYZ> pointsToRemove)
        {
            foreach (var pToRemove in pointsToRemove)
            {
                // Removes every point within IsAlmostEqualTo's default tolerance of each given
                // point, so near duplicates are removed too.
                points.RemoveAll(x => x.IsAlmostEqualTo(pToRemove));
            }
        }

      public static  XYZ GetPointWithZ(XYZ p, double z = 0)
      {
          if (p != null)
              return new XYZ(p.X, p.Y, z);
          else
              return p;
      }
    }
}
