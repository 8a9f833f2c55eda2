using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Ac.Mui;

namespace PelreLia.Revit.BID.ExtentionsLC.InsertElements.VirtualGrid
{
    /// <summary>
    /// Picks a wall by a point clicked in the view, for walls that cannot be picked as elements
    /// (for example walls of a linked model).
    /// </summary>
    public static class VGSelectionUtilities
    {
        public static Wall PickWallByPoint(UIDocument uiDocument, double elevation)
        {
            XYZ selectionPoint;
            return PickWallByPoint(uiDocument, elevation, out selectionPoint);
        }

        public static Wall PickWallByPoint(UIDocument uiDocument, double elevation, string statusPrompt)
        {
            XYZ selectionPoint;
            return PickWallByPoint(uiDocument, elevation, out selectionPoint, statusPrompt);
        }

        /// <summary>
        /// Asks for a point and returns the wall of the document whose location line passes
        /// nearest to it (within its half width plus a foot), taking the point at the given
        /// elevation. Null when the pick is cancelled or no wall is near.
        /// </summary>
        public static Wall PickWallByPoint(UIDocument uiDocument, double elevation, out XYZ selectionPoint, string statusPrompt = null)
        {
            selectionPoint = null;
            try
            {
                if (string.IsNullOrEmpty(statusPrompt))
                    statusPrompt = Localization.GetString("messageSelectWall");

                XYZ picked = uiDocument.Selection.PickPoint(statusPrompt);
                selectionPoint = new XYZ(picked.X, picked.Y, elevation);

                Wall nearestWall = null;
                double nearestDistance = double.MaxValue;
                foreach (Element element in new FilteredElementCollector(uiDocument.Document).OfClass(typeof(Wall)))
                {
                    Wall wall = element as Wall;
                    LocationCurve locationCurve = wall != null ? wall.Location as LocationCurve : null;
                    if (locationCurve == null)
                        continue;

                    XYZ start = locationCurve.Curve.GetEndPoint(0);
                    XYZ end = locationCurve.Curve.GetEndPoint(1);
                    Line line = Line.CreateBound(new XYZ(start.X, start.Y, elevation), new XYZ(end.X, end.Y, elevation));
                    double distance = line.Project(selectionPoint).XYZPoint.DistanceTo(selectionPoint);
                    if (distance <= wall.Width / 2 + 1 && distance < nearestDistance)
                    {
                        nearestDistance = distance;
                        nearestWall = wall;
                    }
                }
                return nearestWall;
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                PelreLia.Revit.BID.ExtentionsLC.Utilities.DebugUtilities.WriteLine(" PickWallByPoint  ", ex);
            }
            return null;
        }
    }
}
