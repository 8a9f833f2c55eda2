/*
 * Records, for a pair of walls meeting at a point, what later joining code needs about each wall:
 * element ids, whether their types differ, flip state, orientation, whether the location curve is
 * straight, and a unit direction leading into the meeting point. The constructor takes every value
 * from the live walls at once, so later edits to the walls are not reflected. Afterwards only the
 * connection type and WallVector1 can change, through their setters. Both walls must be located by
 * a curve, since the helpers cast Location to LocationCurve.
 */
using PelreLia.Revit.BID.ExtentionsLC.Common;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsLC.BID.WallJoins.Enums;

namespace PelreLia.Revit.BID.ExtentionsLC.ExplodeWall
{
    public class WallsToConnect
    {
        WallConnectionType _wcc;

        /// <summary>
        /// Both start at -1, and nothing in this class changes them, so any other value comes from
        /// outside through these public fields.
        /// </summary>
        public int connectorId = -1;
        public int connectsToId = -1;
		
        bool isLine0;
        bool isLine1;

        XYZ wallVector0;
        XYZ wallVector1;

        XYZ originalPoint;
        int wall0Id;
        int wall1Id;
        /// <summary>
        /// True when the two walls use different wall types, compared by WallType id.
        /// </summary>
        bool different;
        bool flipped0;
        bool flipped1;
        XYZ orientation0;
        XYZ orientation1;
		
        public WallsToConnect(Autodesk.Revit.DB.Wall wall0,Autodesk.Revit.DB.Wall wall1,
                              XYZ originalPoint, WallConnectionType wcc)
        {
            this._wcc = wcc;

            this.wall0Id = wall0.Id.IntegerValue;
            this.wall1Id = wall1.Id.IntegerValue;
            // This must be assigned before the GetWallVector calls below, because that method
            // measures distances from this field; in the other order it would work on a null
            // point.
            this.originalPoint = originalPoint;
            this.different = wall0.WallType.Id != wall1.WallType.Id;
            this.flipped0 = wall0.Flipped;
            this.flipped1 = wall1.Flipped;

            this.orientation0 = wall0.Orientation;
            this.orientation1 = wall1.Orientation;
				
            this.wallVector0 = GetWallVector(wall0);
            this.wallVector1 = GetWallVector(wall1);

            this.isLine0 = IsLine(wall0);
            this.isLine1 = IsLine(wall1);
        }
        public WallConnectionType WallConenctionType {
            get {return _wcc; }
            set {_wcc = value;}
        }
        public bool IsLine0
        {
            get { return isLine0; }
        }

        public bool IsLine1
        {
            get { return isLine1; }
        }

        public XYZ WallVector0
        {
            get { return wallVector0; }
        }

        public XYZ WallVector1
        {
            get { return wallVector1; }
            set { wallVector1 = value; }
        }

        bool IsLine(Autodesk.Revit.DB.Wall wall)
        {
            LocationCurve lc = (LocationCurve) wall.Location;
            Curve c = lc.Curve;
            if (c is Line)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns a unit vector along the wall that points into originalPoint. For a line it
        /// starts at the endpoint farther from the point: a line from (0,0,0) to (10,0,0) with the
        /// point at (10,0,0) gives (1,0,0). For an arc it starts at whichever sample, 10% or 90% of
        /// the normalized parameter, is nearer the point, giving the direction near that end. Any
        /// other curve type yields null.
        /// </summary>
        XYZ GetWallVector(Autodesk.Revit.DB.Wall wall)
        {
            LocationCurve lc = (LocationCurve) wall.Location;
            Curve c = lc.Curve;
            if (c is Line)
            {
                if ((originalPoint - MyGeometry.GetEndPoint(c, 0)).GetLength() >
                    (originalPoint - MyGeometry.GetEndPoint(c, 1)).GetLength())
                {
                    return (originalPoint - MyGeometry.GetEndPoint(c, 0)).Normalize();
                }

                return (originalPoint - MyGeometry.GetEndPoint(c, 1)).Normalize();
            }
            if (c is Arc)
            {
                Arc arc = (Arc) c;
                if ((originalPoint - arc.Evaluate(0.1, true)).GetLength() <
                    (originalPoint - arc.Evaluate(0.9, true)).GetLength())
                {
                    return  (this.originalPoint  - arc.Evaluate(0.1, true)).Normalize();
                }

                return (this.originalPoint - arc.Evaluate(0.9, true)).Normalize();
            }
            return null;
        }

        public XYZ OriginalPoint
        {
            get { return originalPoint; }
        }

        public int Wall0Id
        {
            get { return wall0Id; }
        }

        public int Wall1Id
        {
            get { return wall1Id; }
        }

        public bool Different
        {
            get { return different; }
        }

        public bool Flipped0
        {
            get { return flipped0; }
        }

        public bool Flipped1
        {
            get { return flipped1; }
        }

        public XYZ Orientation0
        {
            get { return orientation0; }
        }

        public XYZ Orientation1
        {
            get { return orientation1; }
        }
    }
}
