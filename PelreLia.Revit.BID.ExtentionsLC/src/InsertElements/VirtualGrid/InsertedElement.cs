using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.InsertElements.VirtualGrid
{
    /// <summary>
    /// One family instance placed on a grid point, with the point and its 1-based X/Y index in
    /// the grid (-1 when it has none).
    /// </summary>
    public class InsertedElement
    {
        public FamilyInstance Fi;

        public XYZ Point;

        public int XIndex = -1;

        public int YIndex = -1;

        public InsertedElement(FamilyInstance fi, XYZ point, int xIndex, int yIndex)
        {
            Fi = fi;
            Point = point;
            XIndex = xIndex;
            YIndex = yIndex;
        }

        /// <summary>
        /// The integer ids of the instances, in list order; entries without an instance are left
        /// out.
        /// </summary>
        public static List<int> ToElementIds(List<InsertedElement> insertedElements)
        {
            return insertedElements.Where(x => x != null && x.Fi != null).Select(x => x.Fi.Id.IntegerValue).ToList();
        }

        public static List<FamilyInstance> ToFamilyInstances(List<InsertedElement> insertedElements)
        {
            return insertedElements.Where(x => x != null && x.Fi != null).Select(x => x.Fi).ToList();
        }
    }
}
