using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;
using PelreLia.Revit.BID.ExtentionsLC.BID.WallJoins.Enums;
using PelreLia.Revit.BID.ExtentionsLC.Common;

namespace PelreLia.Revit.BID.ExtentionsLC.InsertElements.VirtualGrid
{
    /// <summary>
    /// The geometry of one virtual grid: a rectangle laid in a room or space along a base wall
    /// (X along the wall, Y into the room), or on the room face of a wall (X along the wall, Y
    /// up), and the grid points inside it. Lengths are in Revit internal feet.
    /// </summary>
    public class VirtualGrid
    {
        public SpatialElement _spatialElement;

        /// <summary>
        /// The base wall: the grid's X direction follows it.
        /// </summary>
        public Wall Wall;

        public FamilySymbol GridFs;

        public VirtualGridInfo GridInfo;

        public WallEndType wallEnd = WallEndType.Invalid;

        /// <summary>
        /// True when the grid lies on the face of the wall instead of in the room.
        /// </summary>
        public bool WallBased;

        // The grid rectangle: corner, directions and sizes.
        public XYZ origin;
        public XYZ xVec = XYZ.BasisX;
        public XYZ yVec = XYZ.BasisY;
        public double Length;
        public double Width;

        // The settings, copied from the grid info by SetInfo.
        public double Diffuser_Elevation;
        public double Calculation_Elevation;
        public double Distances_Round_To;
        public double Min_Distance_From_Wall;
        public double Default_X;
        public double Default_Y;
        public double Distance_X;
        public double Distance_Y;
        public double Spacing;
        public double Throw;
        public double Air_Speed_in_Space;
        public bool Reverse_X;
        public bool Reverse_Y;
        public bool Use_Predefined_Number;
        public bool Calculate_Array_Distance;
        public int Number_X;
        public int Number_Y;

        // The grid as last calculated: real counts.
        public int X_Number_True;
        public int Y_Number_True;

        private Document _document;

        public VirtualGrid(Document doc, SpatialElement spatialElement, Wall wall, FamilySymbol gridFs)
        {
            _document = doc;
            _spatialElement = spatialElement;
            Wall = wall;
            GridFs = gridFs;
        }

        /// <summary>
        /// Lays the grid rectangle over the room or space: X along the base wall, Y across it
        /// into the room, just covering the room's boundary. The origin is at the room's level
        /// plus the element elevation. The rectangle is written to the grid info.
        /// </summary>
        public void CalculateBoundingRectangle(Document doc, VirtualGridInfo info)
        {
            xVec = GetWallDirection();
            yVec = GetVectorFromWallToSpatialElement();

            List<XYZ> points = GetBoundaryPoints();
            double minX = double.MaxValue, minY = double.MaxValue, maxX = double.MinValue, maxY = double.MinValue;
            foreach (XYZ point in points)
            {
                minX = Math.Min(minX, point.DotProduct(xVec));
                maxX = Math.Max(maxX, point.DotProduct(xVec));
                minY = Math.Min(minY, point.DotProduct(yVec));
                maxY = Math.Max(maxY, point.DotProduct(yVec));
            }
            if (points.Count == 0)
            {
                minX = minY = maxX = maxY = 0;
            }

            double elevation = GetLevelElevation() + info.Diffuser_Elevation;
            XYZ corner = xVec * minX + yVec * minY;
            origin = new XYZ(corner.X, corner.Y, elevation);
            Length = maxX - minX;
            Width = maxY - minY;

            WallBased = false;
            WriteRectangle(info);
        }

        /// <summary>
        /// Lays the grid rectangle on the room face of the base wall: X along the wall from the
        /// chosen end, Y up, from the room's level to the room's top.
        /// </summary>
        public void CalculateBoundingRectangleWall(Document doc, VirtualGridInfo info)
        {
            LocationCurve locationCurve = Wall != null ? Wall.Location as LocationCurve : null;
            XYZ start = locationCurve != null ? locationCurve.Curve.GetEndPoint(0) : XYZ.Zero;
            XYZ end = locationCurve != null ? locationCurve.Curve.GetEndPoint(1) : XYZ.BasisX;
            if (wallEnd == WallEndType.End)
            {
                XYZ temp = start;
                start = end;
                end = temp;
            }

            xVec = new XYZ(end.X - start.X, end.Y - start.Y, 0).Normalize();
            yVec = XYZ.BasisZ;
            XYZ toSpace = GetVectorFromWallToSpatialElement();
            double halfWidth = Wall != null ? Wall.Width / 2 : 0;

            double levelElevation = GetLevelElevation();
            origin = new XYZ(start.X, start.Y, levelElevation) + toSpace * halfWidth;
            Length = new XYZ(end.X - start.X, end.Y - start.Y, 0).GetLength();

            BoundingBoxXYZ boundingBox = _spatialElement != null ? _spatialElement.get_BoundingBox(null) : null;
            Width = boundingBox != null ? boundingBox.Max.Z - levelElevation : 0;

            WallBased = true;
            WriteRectangle(info);
        }

        /// <summary>
        /// Takes the grid settings and rectangle from the grid info.
        /// </summary>
        public void SetInfo(VirtualGridInfo info)
        {
            GridInfo = info;
            if (info == null)
                return;

            WallBased = info.WallBased;
            wallEnd = info.WallEnd;
            if (info.origin != null) origin = info.Origin;
            if (info.xVec != null) xVec = info.XVec;
            if (info.yVec != null) yVec = info.YVec;
            Length = info.Length;
            Width = info.Width;
            Diffuser_Elevation = info.Diffuser_Elevation;
            Calculation_Elevation = info.Calculation_Elevation;
            Distances_Round_To = info.Distances_Round_To;
            Min_Distance_From_Wall = info.Min_Distance_From_Wall;
            Default_X = info.Default_X;
            Default_Y = info.Default_Y;
            Distance_X = info.Distance_X;
            Distance_Y = info.Distance_Y;
            Spacing = info.Spacing;
            Throw = info.Throw;
            Air_Speed_in_Space = info.Air_Speed_in_Space;
            Reverse_X = info.Reverse_X;
            Reverse_Y = info.Reverse_Y;
            Use_Predefined_Number = info.Use_Predefined_Number;
            Calculate_Array_Distance = info.Calculate_Array_Distance;
            Number_X = info.Number_X;
            Number_Y = info.Number_Y;
        }

        /// <summary>
        /// The element elevation becomes the height of the point above the room's level.
        /// </summary>
        public void RecalculateDiffuserElevation(XYZ point)
        {
            if (point != null)
                Diffuser_Elevation = point.Z - GetLevelElevation();
        }

        /// <summary>
        /// The grid points, [X index, Y index]. With the distances calculated, the counts follow
        /// from the distances (Spacing, from the throw when one is given); otherwise the given
        /// counts share the rectangle evenly. Points are kept Min_Distance_From_Wall away from
        /// the rectangle's sides, shifted by Default_X/Y, and counted from the far side when
        /// reversed. With onlyInSpatialElement, points outside the room or space are null. The
        /// real counts, distances and end distances are written back to the grid and its info.
        /// </summary>
        public XYZ[,] CalculateCoordinates(bool onlyInSpatialElement)
        {
            Use_Predefined_Number = !Calculate_Array_Distance;
            if (Calculate_Array_Distance && Throw > 0)
            {
                // A square of side throw * sqrt(2) is covered by a circle of radius throw.
                Spacing = RoundDown(Throw * Math.Sqrt(2));
                Distance_X = Spacing;
                Distance_Y = Spacing;
            }

            double dx, dy, startX, startY;
            X_Number_True = GetCount(Length, Default_X, Distance_X, Number_X, out dx, out startX);
            Y_Number_True = GetCount(Width, Default_Y, Distance_Y, Number_Y, out dy, out startY);
            // The grid as laid: its counts and distances, whichever of them were given.
            Number_X = X_Number_True;
            Number_Y = Y_Number_True;
            Distance_X = dx;
            Distance_Y = dy;

            XYZ[,] coords = new XYZ[X_Number_True, Y_Number_True];
            XYZ start = origin ?? XYZ.Zero;
            for (int i = 0; i < X_Number_True; i++)
            {
                double x = startX + i * dx;
                if (Reverse_X) x = Length - x;
                for (int j = 0; j < Y_Number_True; j++)
                {
                    double y = startY + j * dy;
                    if (Reverse_Y) y = Width - y;
                    XYZ point = start + xVec * x + yVec * y;
                    if (!onlyInSpatialElement || IsInSpatialElement(point))
                        coords[i, j] = point;
                }
            }

            if (GridInfo != null)
            {
                GridInfo.Number_X = X_Number_True;
                GridInfo.Number_Y = Y_Number_True;
                GridInfo.Distance_X = dx;
                GridInfo.Distance_Y = dy;
                GridInfo.X_Number_True = X_Number_True;
                GridInfo.Y_Number_True = Y_Number_True;
                GridInfo.Dx_True = dx;
                GridInfo.Sy_True = dy;
                GridInfo.X_Start = startX;
                GridInfo.Y_Start = startY;
                GridInfo.X_End = Length - (startX + (X_Number_True - 1) * dx);
                GridInfo.Y_End = Width - (startY + (Y_Number_True - 1) * dy);
            }
            return coords;
        }

        /// <summary>
        /// The horizontal unit vector across the base wall that points to the middle of the room
        /// or space.
        /// </summary>
        public XYZ GetVectorFromWallToSpatialElement()
        {
            XYZ direction = GetWallDirection();
            XYZ normal = XYZ.BasisZ.CrossProduct(direction).Normalize();

            LocationCurve locationCurve = Wall != null ? Wall.Location as LocationCurve : null;
            BoundingBoxXYZ boundingBox = _spatialElement != null ? _spatialElement.get_BoundingBox(null) : null;
            if (locationCurve != null && boundingBox != null)
            {
                XYZ middle = MyGeometry.GetBoundingBoxMidPoint(boundingBox);
                XYZ wallPoint = locationCurve.Curve.GetEndPoint(0);
                if (new XYZ(middle.X - wallPoint.X, middle.Y - wallPoint.Y, 0).DotProduct(normal) < 0)
                    normal = normal.Negate();
            }
            return normal;
        }

        /// <summary>
        /// The level of the room or space; without one, the level nearest the point's height.
        /// </summary>
        public Level GetLevelFromSpace(XYZ point)
        {
            Level level = _spatialElement != null ? ElementInfoCS.GetLevel(_spatialElement) : null;
            if (level == null && point != null)
                level = LevelUtil.GetLevelByElevation(point.Z, true, _document);
            return level;
        }

        private XYZ GetWallDirection()
        {
            LocationCurve locationCurve = Wall != null ? Wall.Location as LocationCurve : null;
            if (locationCurve == null)
                return XYZ.BasisX;
            XYZ start = locationCurve.Curve.GetEndPoint(0);
            XYZ end = locationCurve.Curve.GetEndPoint(1);
            return new XYZ(end.X - start.X, end.Y - start.Y, 0).Normalize();
        }

        private List<XYZ> GetBoundaryPoints()
        {
            List<XYZ> points = new List<XYZ>();
            if (_spatialElement == null)
                return points;

            IList<IList<Autodesk.Revit.DB.BoundarySegment>> loops = _spatialElement.GetBoundarySegments(new SpatialElementBoundaryOptions());
            if (loops != null)
                foreach (IList<Autodesk.Revit.DB.BoundarySegment> loop in loops)
                    foreach (Autodesk.Revit.DB.BoundarySegment segment in loop)
                        if (segment.Curve != null)
                            points.AddRange(segment.Curve.Tessellate());

            if (points.Count == 0)
            {
                BoundingBoxXYZ boundingBox = _spatialElement.get_BoundingBox(null);
                if (boundingBox != null)
                {
                    points.Add(boundingBox.Min);
                    points.Add(new XYZ(boundingBox.Max.X, boundingBox.Min.Y, boundingBox.Min.Z));
                    points.Add(new XYZ(boundingBox.Min.X, boundingBox.Max.Y, boundingBox.Min.Z));
                    points.Add(boundingBox.Max);
                }
            }
            return points;
        }

        private double GetLevelElevation()
        {
            Level level = GetLevelFromSpace(null);
            return level != null ? level.Elevation : 0;
        }

        /// <summary>
        /// The count, distance and first position along one side of the rectangle.
        /// </summary>
        private int GetCount(double side, double offset, double distance, int number, out double step, out double first)
        {
            double usable = Math.Max(0, side - 2 * Min_Distance_From_Wall - offset);
            int count;
            if (Use_Predefined_Number)
            {
                count = Math.Max(1, number);
                step = RoundDown(usable / Math.Min(count, GlobalParametersVG.VirtualGridMaxXYCount));
            }
            else
            {
                step = distance > 0 ? distance : usable;
                count = step > 0 ? Math.Max(1, (int)Math.Floor(usable / step + 1e-9)) : 1;
            }
            count = Math.Min(count, GlobalParametersVG.VirtualGridMaxXYCount);
            first = Min_Distance_From_Wall + offset + (usable - (count - 1) * step) / 2;
            return count;
        }

        private double RoundDown(double value)
        {
            if (Distances_Round_To <= 0)
                return value;
            double rounded = Math.Floor(value / Distances_Round_To + 1e-9) * Distances_Round_To;
            return rounded > 0 ? rounded : value;
        }

        private bool IsInSpatialElement(XYZ point)
        {
            BoundingBoxXYZ boundingBox = _spatialElement != null ? _spatialElement.get_BoundingBox(null) : null;
            if (boundingBox == null)
                return true;

            XYZ testPoint = WallBased ? point + GetVectorFromWallToSpatialElement() : point;
            testPoint = new XYZ(testPoint.X, testPoint.Y, boundingBox.Min.Z + 0.5);
            if (_spatialElement is Room)
                return ((Room)_spatialElement).IsPointInRoom(testPoint);
            if (_spatialElement is Space)
                return ((Space)_spatialElement).IsPointInSpace(testPoint);
            return true;
        }

        private void WriteRectangle(VirtualGridInfo info)
        {
            if (info == null)
                return;
            info.WallBased = WallBased;
            info.Origin = origin;
            info.XVec = xVec;
            info.YVec = yVec;
            info.Length = Length;
            info.Width = Width;
            if (Wall != null)
                info.WallId = Wall.Id.IntegerValue;
        }
    }
}
