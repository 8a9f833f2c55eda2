/*
 * Keeps, for each end of a wall, a record of a split made with a gap: the wall, the piece beyond
 * the gap, and the gap size. It can change that gap. ChangeGapDistanceBothEnds handles Start and
 * then End. For each end it measures the gap between this wall's end and the facing end of the
 * split piece, then shortens or lengthens the wall by half the difference. It stores the new gap
 * only when the move succeeds.
 */
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsLC.BID.WallJoins;
using PelreLia.Revit.BID.ExtentionsLC.BID.WallJoins.Enums;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.Common.FormSettings;

namespace PelreLia.Revit.BID.ExtentionsLC.BID.WallSplits
{
    /// <summary>
    /// Container of split records keyed by wall end type.
    /// </summary>
    public class WallSplitPersitInformation
    { 
        /// <summary>
        /// Created in the constructor; because it is a public field it can still be replaced, so
        /// ChangeGapDistanceOneEnd checks it for null.
        /// </summary>
        public SerializableDictionary<WallEndType, WallSplitPersitInfo> WallEndsSplits;
        public double SchemaVersion = 1;
        public WallSplitPersitInformation()
        {
            WallEndsSplits = new SerializableDictionary<WallEndType, WallSplitPersitInfo>();
        }
        /// <summary>
        /// Replaces any existing record for the same end, otherwise adds one; the result is the
        /// same as assigning through the indexer.
        /// </summary>
        public void AddSplit(WallEndType wallEnd, WallSplitPersitInfo splitInfo)
        {
            if (WallEndsSplits.ContainsKey(wallEnd))
            {
                WallEndsSplits[wallEnd] = splitInfo;
            }
            else
            {
                WallEndsSplits.Add(wallEnd, splitInfo);
            }
        }
        public void ChangeGapDistanceBothEnds(double newGapDistance, Document doc)
        {
            ChangeGapDistanceOneEnd(newGapDistance, WallEndType.Start, doc, true);
            ChangeGapDistanceOneEnd(newGapDistance, WallEndType.End, doc, true);
        } 
        /// <summary>
        /// Skips ends whose record has no SplittedWallAfterGapUID, since there is no piece to
        /// measure against.
        /// </summary>
        private void ChangeGapDistanceOneEnd(double newGapDistance, WallEndType endType, Document doc, bool firstTime = true)
        {
            if (WallEndsSplits != null && WallEndsSplits.ContainsKey(endType) && WallEndsSplits[endType] != null)
            {
                double gapDistance = 0;
                double grow = newGapDistance - WallEndsSplits[endType].GapDistance;
                if (!string.IsNullOrWhiteSpace(WallEndsSplits[endType].SplittedWallAfterGapUID))
                {
                    Wall wall = PelreLia.Revit.BID.ExtentionsLC.BID.WallJoins.WallUtilities.GetWall(WallEndsSplits[endType].WallUID, doc);
                    gapDistance = RecalculateGapDistance(wall, endType, doc);
                    
                    if (gapDistance != -1)
                    {
                        // Only half the difference is applied to this wall. A measured gap of 1.0
                        // with a target of 0.6 gives grow = -0.2, so the wall is lengthened by
                        // 0.2; a measured 0.6 with a target of 1.0 gives 0.2, so it is shortened
                        // by 0.2.
                        grow = -(gapDistance - newGapDistance)/2;
                        if (wall != null)
                        {
                            XYZ modifiedEndPoint = null;
                            if(grow >0)
                            {
                                modifiedEndPoint = PelreLia.Revit.BID.ExtentionsLC.BID.WallJoins.WallUtilities
                                .MakeWallShorter(wall, (int)endType, grow, doc);
                            }
                            else
                            {
                                grow = System.Math.Abs(grow);
                                modifiedEndPoint = PelreLia.Revit.BID.ExtentionsLC.BID.WallJoins.WallUtilities
                                   .MakeWallLonger(wall, (int)endType, grow, doc);
                            }
                            if (modifiedEndPoint != null)
                            {
                                WallEndsSplits[endType].GapDistance = newGapDistance;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Measures only when this wall's end point lies on the split piece's extended location
        /// line, meaning its projection coincides with the point; otherwise, or when the end point
        /// is null, it returns -1.
        /// </summary>
        private double RecalculateGapDistance(Wall wall, WallEndType endType, Document doc)
        {
            XYZ wallEndPoint = WallUtilities.GetWallEndPoint(wall, (int)endType);
            LocationCurve lc = MyGeometry.GetLocationCurve(wall);
            if (wallEndPoint != null)
            {
                Wall splittedWallAfterGap = WallUtilities.GetWall(WallEndsSplits[endType].SplittedWallAfterGapUID, doc);
                LocationCurve splitWallLC = MyGeometry.GetLocationCurve(splittedWallAfterGap);
                Curve lcLengthened = WallUtilities.LengthenCurve(splitWallLC.Curve, doc);

                XYZ proj = MyGeometry.GetPointProjected(lcLengthened, wallEndPoint);
                if (proj != null && proj.IsAlmostEqualTo(wallEndPoint))
                {
                    XYZ vProj = MyGeometry.GetVector(wallEndPoint, proj);
                    XYZ dir = lc.Curve is Line ? ((Line)lc.Curve).Direction : null;

                    // The piece's facing end is the opposite one: this wall's Start is measured
                    // against the piece's End, and any other end type against the piece's Start.
                    WallEndType otherEnd = WallEndType.Start;
                    if (endType == WallEndType.Start)
                    {
                        otherEnd = WallEndType.End;
                    }
                    return GetGapDistanceBetweenWalls(wall, splittedWallAfterGap, endType, otherEnd, doc);
                }
            }
            return -1;
        }
        /// <summary>
        /// Measures the distance between the two end points along wall0's location-line vector,
        /// negated when wall0's Start faces wall1's End so that the measurement points from the
        /// wall toward the gap.
        /// </summary>
        double GetGapDistanceBetweenWalls(Wall wall0, Wall wall1, WallEndType wall0EndType, WallEndType wall1EndType, Document doc)
        {
            XYZ wall0EndPointTarget = WallUtilities.GetWallEndPoint(wall0, (int)wall0EndType);
            XYZ wall1EndPointTarget = WallUtilities.GetWallEndPoint(wall1, (int)wall1EndType);
            double gapDistance = -1;
            if (wall0EndType == WallEndType.Start && wall1EndType == WallEndType.End)
            {
                gapDistance = MyGeometry.GetDistanceByVector(wall0EndPointTarget, wall1EndPointTarget, MyGeometry.GetVectorOfElementLocationLine(wall0).Negate(), 
                    -1);
            }
            else
            {
                gapDistance = MyGeometry.GetDistanceByVector(wall0EndPointTarget, wall1EndPointTarget, MyGeometry.GetVectorOfElementLocationLine(wall0), 
                    -1);
            }
            return gapDistance;
        }
    }
    /// <summary>
    /// Plain serializable holder for one split: the walls are identified by strings that
    /// WallUtilities.GetWall resolves in a document, plus the gap distance.
    /// </summary>
    public class WallSplitPersitInfo
    {
        private string _originalWallUID;
        private string _wallUID;
        private double _gapDistance;
        private string _splittedWallAfterGapUID;

        public WallSplitPersitInfo() { }
        public string OriginalWallUID
        {
            get
            {
                return _originalWallUID;
            }
            set
            {
                _originalWallUID = value;
            }
        }
        public string WallUID
        {
            get
            {
                return _wallUID;
            }
            set
            {
                _wallUID = value;
            }
        }
        public double GapDistance
        {
            get
            {
                return _gapDistance;
            }
            set
            {
                _gapDistance = value;
            }
        }
        public string SplittedWallAfterGapUID
        {
            get
            {
                return _splittedWallAfterGapUID;
            }
            set
            {
                _splittedWallAfterGapUID = value;
            }
        }
    }
}
