/*
 * Records one wall end: its original endpoint as three plain coordinates, the end type, shortened
 * and lengthened flags, a gap distance, and the walls joined there together with the end of each
 * that touches. The stored point can be written back onto the wall's location line. The joined
 * walls' persisted end records, read through WallJoinsPersistance, tell whether those ends were
 * shortened and by what gap.
 */
namespace PelreLia.Revit.BID.ExtentionsLC.BID.WallJoins
{
    using Autodesk.Revit.UI;
    using System.Collections.Generic;
    using Autodesk.Revit.DB;
    using PelreLia.Revit.BID.ExtentionsLC.Common;
    using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;
    using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2MenuCommands;

    public class WallEndInformation
    {
        /// <summary>
        /// Set to 1 on every instance; nothing here reads it.
        /// </summary>
        public double Ver = 1d;

        public double GapDistance;
        public double OrgPointX;
        public double OrgPointY;
        public double OrgPointZ;
        public Enums.WallEndType EndType;
        /// <summary>
        /// Null until the first AddJoiningWall call unless assigned; the query methods iterate it
        /// without a null check, so it must be set before they run.
        /// </summary>
        public List<IdWallEndType> JoinsTo;
        public bool Shortened;
        public bool Lengthened;
        public WallEndInformation()
        {

        }
        /// <summary>
        /// A null point leaves the stored original point at (0,0,0).
        /// </summary>
        public WallEndInformation(Autodesk.Revit.DB.XYZ point, Enums.WallEndType endType, bool shortened,  bool lengthened, double gapDistance = 0)
        {
            this.GapDistance = gapDistance;
            if(point != null)
            {
                this.OrgPointX = point.X;
                this.OrgPointY = point.Y;
                this.OrgPointZ = point.Z;
            }
            this.EndType = endType;
            this.Shortened = shortened;
            this.Lengthened = lengthened;
        }
        public void AddJoiningWall(IdWallEndType joiningWall)
        {
            if(this.JoinsTo == null)
                this.JoinsTo = new List<IdWallEndType>() { joiningWall };
            else
                this.JoinsTo.Add( joiningWall);
        }
        /// <summary>
        /// Returns null only if constructing the XYZ throws.
        /// </summary>
        public XYZ GetOrgPoint()
        {
            XYZ point = null;

            try
            {
                point = new XYZ(this.OrgPointX, this.OrgPointY, this.OrgPointZ);
            }
            catch
            {
            }

            return point;
        }
        /// <summary>
        /// Ids that no longer resolve to a wall are skipped, so the list can be shorter than
        /// JoinsTo.
        /// </summary>
        public List<Wall> GetJoiningWalls( Document doc)
        {
            List<Wall> joiningWalls = new List<Wall>();

            foreach(var idWallEndType in this.JoinsTo)
            {
                var wall = WallUtilities.GetWall(new ElementId(idWallEndType.IdInt), doc);
                if(wall != null)
                    joiningWalls.Add(wall);
            }
            return joiningWalls;
        }
        public List<Wall> GetMiddleJoiningWalls(Document doc)
        {
            List<Wall> joiningWalls = new List<Wall>();

            foreach (var idWallEndType in this.JoinsTo)
            {
                if (idWallEndType.EndType == Enums.WallEndType.Midlle)
                {
                    var wall = WallUtilities.GetWall(new ElementId(idWallEndType.IdInt), doc);
                    if (wall != null)
                        joiningWalls.Add(wall);
                }
            }
            return joiningWalls;
        }
        /// <summary>
        /// Replaces one end of a straight wall with the stored point and keeps the other end.
        /// Curved walls and end types other than Start or End are left alone. Example: a line from
        /// (1,0,0) to (10,0,0) with stored point (0,0,0) and endType Start becomes (0,0,0) to
        /// (10,0,0). As a model change it needs an open transaction.
        /// </summary>
        public void RestoreOriginal(ElementId id, ExternalCommandData commandData, Enums.WallEndType endType)
        {
            var wall = WallUtilities.GetWall(id, commandData.Application.ActiveUIDocument.Document);
            if(wall != null)
            {
                var locationCurve = MyGeometry.GetLocationCurve(wall);
                if(locationCurve.Curve is Line)
                {
                    var orgPoint = this.GetOrgPoint();
                    if (endType == Enums.WallEndType.Start)
                    {
                        locationCurve.Curve = commandData.Application.Application.Create.NewLineBound(orgPoint,
                                                        MyGeometry.GetEndPoint(locationCurve.Curve, MyGeometry.CurveSide.End));
                    }
                    else if (endType == Enums.WallEndType.End)
                    {
                        locationCurve.Curve = commandData.Application.Application.Create.NewLineBound(
                                                        MyGeometry.GetEndPoint(locationCurve.Curve, MyGeometry.CurveSide.Begin), orgPoint);
                    }
                }
            }
        }
        internal bool IsShorthenedAndConnectingShorthenedToo(Document doc)
        {
            if (Shortened)
                return this.IsConnectingWallsShorthened(doc);
            return false;
        }
        /// <summary>
        /// For each joined wall, checks the persisted record of the end named in the join. Walls
        /// without records are skipped, and a failing end lookup is caught and skipped too.
        /// </summary>
        internal bool IsConnectingWallsShorthened(Document doc)
        {
            foreach(var id in this.JoinsTo)
            {
                Wall wall = id.GetWall(doc);
                if (wall != null)
                {
                    WallEnds info = WallJoinsPersistance.GetWallJoinInformation(wall);
                    if(info != null)
                    {
                        try
                        {
                            if (info.wallEnds[id.EndType].Shortened)
                                return true;
                        }
                        catch
                        {
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// point must be non-null; unlike the constructor, there is no check.
        /// </summary>
        internal void SetOrgPoint(XYZ point)
        {
            OrgPointX = point.X;
            OrgPointY = point.Y;
            OrgPointZ = point.Z;
        }

        /// <summary>
        /// Returns the gap of the first joined end marked shortened, in JoinsTo order, or 0. Here a
        /// failing end lookup reaches the caller.
        /// </summary>
        internal double GetFirstConnectingShorthenedWallGap(Document doc)
        {
            foreach (var id in this.JoinsTo)
            {
                Wall wall = id.GetWall(doc);
                if (wall != null)
                {
                    WallEnds info = WallJoinsPersistance.GetWallJoinInformation(wall);
                    if (info != null)
                    {
                        if (info.wallEnds[id.EndType].Shortened)
                            return info.wallEnds[id.EndType].GapDistance;
                    }
                }
            }
            return 0;
        }
    }
}
