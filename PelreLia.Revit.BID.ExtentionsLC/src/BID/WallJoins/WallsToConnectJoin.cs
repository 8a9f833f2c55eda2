/*
 * Represents a pair of Revit walls that meet at a point, together with the kind of join between
 * them. At construction it takes a snapshot of data for each wall: element id, whether the two
 * wall types differ, flip state, orientation, whether the location curve is a straight line, and a
 * unit direction toward the meeting point. Both constructors fill the same snapshot. The one
 * taking end types also records which end of each wall meets, and for T-type joins it turns an
 * Invalid end into Midlle. Later edits to the walls do not change the stored values; only Wall0
 * and Wall1 keep the wall objects themselves.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Common;

namespace PelreLia.Revit.BID.ExtentionsLC.BID.WallJoins
{
    public class WallsToConnectJoin
    {
        public Enums.WallConnectionType connectionType;
        public Autodesk.Revit.DB.Wall TTypeJoinsTo;
        public Autodesk.Revit.DB.Wall TTypeJoiner;
        bool isLine0;
        bool isLine1;
        XYZ wallVector0;
        XYZ wallVector1;
        XYZ originalPoint;
        int wall0Id;
        int wall1Id;
        bool different;
        bool flipped0;
        bool flipped1;
        XYZ orientation0;
        XYZ orientation1;

        /// <summary>
        /// Compares by integer element id in either order, so the pair (A, B) matches a connection
        /// stored as (B, A).
        /// </summary>
        public bool IsConnectionEqualTo(Wall w0, Wall w1)
        {
            if ((Wall0Id == w0.Id.IntegerValue && Wall1Id == w1.Id.IntegerValue) ||
                Wall1Id == w0.Id.IntegerValue && Wall0Id == w1.Id.IntegerValue)
            { return true; }
            return false;
        }

        /// <summary>
        /// Both end types stay Invalid when the integer-end constructor is used, because that
        /// constructor never assigns them.
        /// </summary>
        public Enums.WallEndType Wall0EndType = Enums.WallEndType.Invalid;
        public Enums.WallEndType Wall1EndType = Enums.WallEndType.Invalid;

        #region Constructor
        public WallsToConnectJoin(Wall wall0, Wall wall1, int wall0End, int wall1End, XYZ originalPoint, Enums.WallConnectionType connectionType, Wall TTypeJoinsTo = null, Wall TTypeJoiner = null)
        {
            this.connectionType = connectionType;
            this.TTypeJoinsTo = TTypeJoinsTo;
            this.TTypeJoiner = TTypeJoiner;
            Wall0 = wall0;
            Wall1 = wall1;
            this.wall0Id = wall0.Id.IntegerValue;
            this.wall1Id = wall1.Id.IntegerValue;
            // originalPoint must be assigned before GetWallVector runs below, because that method
            // measures distances from this.originalPoint.
            this.originalPoint = originalPoint;
            // True when the two walls use different wall types, compared by type element id.
            this.different = !(wall0.WallType.Id == wall1.WallType.Id);
            this.flipped0 = wall0.Flipped;
            this.flipped1 = wall1.Flipped;
            this.orientation0 = wall0.Orientation;
            this.orientation1 = wall1.Orientation;
            this.wallVector0 = GetWallVector(wall0);
            this.wallVector1 = GetWallVector(wall1);
            this.isLine0 = IsLine(wall0);
            this.isLine1 = IsLine(wall1);
        }
        public WallsToConnectJoin(Wall wall0, Wall wall1, Enums.WallEndType wall0EndType, Enums.WallEndType wall1EndType, XYZ originalPoint, Enums.WallConnectionType connectionType, Wall TTypeJoinsTo = null, Wall TTypeJoiner = null)
        {
            this.connectionType = connectionType;
            this.TTypeJoinsTo = TTypeJoinsTo;
            this.TTypeJoiner = TTypeJoiner;
            Wall0 = wall0;
            Wall1 = wall1;
            Wall0EndType = wall0EndType;
            Wall1EndType = wall1EndType;
            // In a T-type join, a wall whose end is unknown is treated as joined at its middle;
            // other connection types keep Invalid as given.
            if (connectionType == Enums.WallConnectionType.TType)
            {
                if (wall0EndType == Enums.WallEndType.Invalid)
                { Wall0EndType = Enums.WallEndType.Midlle; }
                if (wall1EndType == Enums.WallEndType.Invalid)
                { Wall1EndType = Enums.WallEndType.Midlle; }
            }
            this.wall0Id = wall0.Id.IntegerValue;
            this.wall1Id = wall1.Id.IntegerValue;
            // The same ordering applies here: the point is set before the wall vectors are
            // computed.
            this.originalPoint = originalPoint;
            this.different = !(wall0.WallType.Id == wall1.WallType.Id);
            this.flipped0 = wall0.Flipped;
            this.flipped1 = wall1.Flipped;
            this.orientation0 = wall0.Orientation;
            this.orientation1 = wall1.Orientation;
            this.wallVector0 = GetWallVector(wall0);
            this.wallVector1 = GetWallVector(wall1);
            this.isLine0 = IsLine(wall0);
            this.isLine1 = IsLine(wall1);
        }
        #endregion

        public Wall Wall0 { get; set; }
        public Wall Wall1 { get; set; }

        public bool IsLine0
        { get { return this.isLine0; } }
        public bool IsLine1
        { get { return this.isLine1; } }

        public XYZ WallVector0
        { get { return this.wallVector0; } }

        /// <summary>
        /// Unlike WallVector0, this direction can be replaced after construction.
        /// </summary>
        public XYZ WallVector1
        {
            get { return this.wallVector1; }
            set { this.wallVector1 = value; }
        }

        /// <summary>
        /// Only a Line location curve counts, so arcs and any other curves give false.
        /// </summary>
        bool IsLine(Wall wall)
        {
            LocationCurve lc = wall.Location as LocationCurve;
            Autodesk.Revit.DB.Curve curve = lc.Curve;
            if (curve is Line)
            { return true; }
            return false;
        }

        /// <summary>
        /// Returns a unit vector that runs along the wall and points toward originalPoint, or null
        /// when the location curve is neither a Line nor an Arc.
        /// </summary>
        XYZ GetWallVector(Wall wall)
        {
            LocationCurve lc = wall.Location as LocationCurve;
            Autodesk.Revit.DB.Curve curve = lc.Curve;
            if (curve is Line)
            {
                // For a line, the vector starts from the endpoint farther from originalPoint. For
                // example, a line from (0,0,0) to (10,0,0) with originalPoint at (10,0,0) gives
                // distances 10 and 0, so endpoint 0 is used and the result is (1,0,0).
                if ((this.originalPoint - MyGeometry.GetEndPoint(curve, 0)).GetLength() > (this.originalPoint - MyGeometry.GetEndPoint(curve, 1)).GetLength())
                {
                    return (this.originalPoint - MyGeometry.GetEndPoint(curve, 0)).Normalize();
                }
                return (this.originalPoint - MyGeometry.GetEndPoint(curve, 1)).Normalize();
            }
            else if (curve is Arc)
            {
                Arc arc = (Arc)curve;
                // For an arc, the code samples at normalized parameters 0.1 and 0.9 and uses the
                // one nearer originalPoint, so the chord to the meeting point follows the arc's
                // direction close to that point.
                if ((this.originalPoint - arc.Evaluate(0.1, true)).GetLength() < (this.originalPoint - arc.Evaluate(0.9, true)).GetLength())
                {
                    return (this.originalPoint - arc.Evaluate(0.1, true)).Normalize();
                }
                return (this.originalPoint - arc.Evaluate(0.9, true)).Normalize();
            }
            return null;
        }

        public XYZ OriginalPoint
        { get { return this.originalPoint; } }

        public int Wall0Id
        { get { return this.wall0Id; } }
        public int Wall1Id
        { get { return this.wall1Id; } }

        public bool Different
        { get { return this.different; } }
        public bool Flipped0
        { get { return this.flipped0; } }
        public bool Flipped1
        { get { return this.flipped1; } }
        public XYZ Orientation0
        { get { return this.orientation0; } }
        public XYZ Orientation1
        { get { return this.orientation1; } }
    }
}
