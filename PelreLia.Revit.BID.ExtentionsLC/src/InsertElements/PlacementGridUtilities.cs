using System.Collections.Generic;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.InsertElements.VirtualGrid;

namespace PelreLia.Revit.BID.ExtentionsLC.InsertElements
{
    /// <summary>
    /// Keeps grid members on the points of their grid.
    /// </summary>
    public static class PlacementGridUtilities
    {
        /// <summary>
        /// Moves each member onto the grid point of its 1-based X/Y index. Members without an
        /// index, outside the grid or on an empty point stay where they are. Members hosted by
        /// anything but a wall keep their height, which their host gives them.
        /// </summary>
        public static void MoveXYElementsToPoints(List<InsertedElement> insertedElements, XYZ[,] coords)
        {
            if (insertedElements == null || coords == null)
                return;

            foreach (InsertedElement insertedElement in insertedElements)
            {
                if (insertedElement == null || insertedElement.Fi == null)
                    continue;
                int x = insertedElement.XIndex - 1;
                int y = insertedElement.YIndex - 1;
                if (x < 0 || y < 0 || x >= coords.GetLength(0) || y >= coords.GetLength(1) || coords[x, y] == null)
                    continue;

                XYZ current = MyGeometry.GetLocationPointPoint(insertedElement.Fi);
                if (current == null)
                    continue;

                XYZ target = coords[x, y];
                bool keepHeight = insertedElement.Fi.Host != null && !(insertedElement.Fi.Host is Wall);
                XYZ translation = new XYZ(target.X - current.X, target.Y - current.Y, keepHeight ? 0 : target.Z - current.Z);
                if (!translation.IsZeroLength())
                    ElementTransformUtils.MoveElement(insertedElement.Fi.Document, insertedElement.Fi.Id, translation);
                insertedElement.Point = current + translation;
            }
        }
    }
}
