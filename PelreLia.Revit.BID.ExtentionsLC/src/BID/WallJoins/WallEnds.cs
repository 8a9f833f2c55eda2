/*
 * Records, for one wall, what was done at each of its ends (start, end, middle) and can undo, flip
 * or resize those end changes. Reverse and LengthenOrShorthenAlreadyDisjoined first call
 * ResoreToOriginalState to put this wall and the walls recorded in JoinsTo back to their original
 * joined state. They then open a new transaction and call
 * WallJoinsManager.DisallowWallJoinsToOneEnd with the opposite operation.
 * ChangeGapDistanceBothEnds resizes shortened ends so that the measured gap to a joined wall
 * matches a new value. The middle entry is passed on to each joined wall's own persisted WallEnds,
 * which is then saved back. Methods that change the model read the active document from the
 * ExternalCommandData they are given.
 */
using System;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Common.FormSettings;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.BID.WallJoins.Enums;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2MenuCommands;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;
using PelreLia.Revit.BID.ExtentionsLC.BID.WallSplits;

namespace PelreLia.Revit.BID.ExtentionsLC.BID.WallJoins
{
    /// <summary>
    /// Persisted per-wall record of end states; the parameterless constructor leaves Id, Lc and
    /// wallEnds unset, and wallEnds stays null until the first AddWallEndInformation, which is why
    /// the public entry points check it before use.
    /// </summary>
    public class WallEnds
    {
        /// <summary>
        /// Location curve taken from the wall when constructed, or supplied later through
        /// SetLocationCurve; gap calculations read the live wall geometry instead of this field.
        /// </summary>
        public Curve Lc;
        public ElementId Id;

        /// <summary>
        /// One entry per end type at most, because a later AddWallEndInformation for the same end
        /// replaces the earlier one.
        /// </summary>
        public SerializableDictionary<WallEndType, WallEndInformation> wallEnds; 
        public double Ver = 1.0;
        public WallEnds() { }     

        /// <summary>
        /// Copies only the wall's id and location curve; no end information exists yet.
        /// </summary>
        public WallEnds(Wall wall)
        {
            Id = wall.Id;
            Lc = MyGeometry.GetLocationCurveCurve(wall);
        }
        public void SetLocationCurve(Curve locationCurve) 
        {
            Lc = locationCurve;
        }

        /// <summary>
        /// Creates the dictionary on first use, then stores by the entry's own EndType, overwriting
        /// any previous entry for that end.
        /// </summary>
        internal void AddWallEndInformation(WallEndInformation wei)
        {
            if (wallEnds == null)
            {
                wallEnds = new SerializableDictionary<WallEndType, WallEndInformation>();
            }
            wallEnds[wei.EndType] = wei;
        }

        /// <summary>
        /// Flips a shortened end to lengthened or a lengthened end to shortened, with a gap of 0;
        /// it does nothing when the end has no entry or when IsShorthenedAndConnectingShorthenedToo
        /// reports true.
        /// </summary>
        public void Reverse(WallEndType endType, ExternalCommandData commandData, bool useTypeConfig = false) 
        {
            if (wallEnds != null && wallEnds.ContainsKey(endType) && wallEnds[endType] != null)
            {
                if(wallEnds[endType].IsShorthenedAndConnectingShorthenedToo(commandData.Application.ActiveUIDocument.Document))
                {
                    return;
                }
                // ResoreToOriginalState opens and commits its own transactions, so it has to
                // finish before this method starts its own transaction, because Revit allows only
                // one open transaction per document.
                Wall wall1 = WallUtilities.GetWall(Id, commandData);             
                this.ResoreToOriginalState(endType, commandData, wall1);
                Document doc = commandData.Application.ActiveUIDocument.Document;
                Transaction transaction = new Transaction(doc, "aa");
                transaction.Start();
                WallJoinsManager wallJoinMan = new WallJoinsManager(commandData);
                // The flags are read after the restore; if neither Shortened nor Lengthened is
                // set, the transaction commits with no change.
                if (wallEnds[endType].Shortened)
                {

                    wallJoinMan.DisallowWallJoinsToOneEnd(
                                                                      wall1,
                                                                      0,
                                                                      WallShorteningType.LenthenOneEnd,
                                                                      endType,
                                                                      false,
                                                                      true);
                }
                else if (wallEnds[endType].Lengthened)
                {

                    wallJoinMan.DisallowWallJoinsToOneEnd(
                                                                      wall1,
                                                                      0,
                                                                      WallShorteningType.ShorthenOneEnd,
                                                                      endType,
                                                                      false,
                                                                      true);
                }
                transaction.Commit();
            }
        }
        /// <summary>
        /// Runs six transactions in sequence on one Transaction object, committing between steps so
        /// each change is in the model before the next one starts: it restores recorded geometry,
        /// allows joins at this end, then at the neighbours' ends, regenerates and disallows,
        /// allows again, and finally moves the wall slightly.
        /// </summary>
        public void ResoreToOriginalState(WallEndType endType, ExternalCommandData commandData, Wall wall)
        {
            Document doc = commandData.Application.ActiveUIDocument.Document;
            Transaction transaction = new Transaction(doc, "aa");
            transaction.Start();
            RestoreOriginalJoinedStateNoAllow(endType, commandData);
            transaction.Commit();
            transaction.Start();
            WallUtilities.AllowWallJoinAtEnd(wall, endType);            
            transaction.Commit();
            transaction.Start();
            AllowJoining(endType, commandData);
            transaction.Commit();
            transaction.Start();
            // Regenerate makes the model reflect the earlier committed changes before the join at
            // this end is disallowed again.
            commandData.Application.ActiveUIDocument.Document.Regenerate();
            WallUtilities.DisallowWallJoinAtEnd(wall, endType);
            transaction.Commit();
            transaction.Start();
            WallUtilities.AllowWallJoinAtEnd(wall, endType);
            transaction.Commit();
            transaction.Start();
            // Moves the wall by 0.0001 along its own direction, in Revit's internal units of feet;
            // for a non-line location the cast gives null, and the resulting exception is
            // swallowed so the last transaction still commits.
            try
            {
                XYZ wallVector = (MyGeometry.GetLocationCurveCurve(wall) as Line).Direction;
                wall.Location.Move(wallVector * 0.0001);
            }
            catch { }
            transaction.Commit();
        }
        /// <summary>
        /// Restores this end and every joined wall's recorded end, and first allows joining at each
        /// neighbour's end; it expects an entry for endType and throws if there is none.
        /// </summary>
        private void RestoreOriginalJoinedState(WallEndType endType, ExternalCommandData commandData) 
        {
            wallEnds[endType].RestoreOriginal(Id, commandData, endType);
            foreach (var item in wallEnds[endType].JoinsTo)
            {
                Wall wl = item.GetWall(commandData.Application.ActiveUIDocument.Document);
                if (wl != null)
                {
                    WallUtilities.AllowWallJoinAtEnd(wl, item.EndType);                                
                    WallEnds we1 = WallJoinsPersistance.GetWallJoinInformation(wl);
                    if (we1 != null)
                    {
                        // The neighbour's persisted record must hold an entry for the end named in
                        // JoinsTo, otherwise the indexer throws.
                        we1.wallEnds[item.EndType].RestoreOriginal(we1.Id, commandData, item.EndType);
                    }                    
                }
            }
        } 
        /// <summary>
        /// Same restore as RestoreOriginalJoinedState without allowing joins; any exception, such
        /// as a missing key or a null dictionary, is swallowed, so the loop can stop partway with
        /// no report.
        /// </summary>
        private void RestoreOriginalJoinedStateNoAllow(WallEndType endType, ExternalCommandData commandData)
        {
            try
            {
                wallEnds[endType].RestoreOriginal(Id, commandData, endType);
                foreach (var item in wallEnds[endType].JoinsTo)
                {
                    Wall wl = item.GetWall(commandData.Application.ActiveUIDocument.Document);
                    if (wl != null)
                    {
                        WallEnds we1 = WallJoinsPersistance.GetWallJoinInformation(wl);
                        if (we1 != null)
                        {
                            we1.wallEnds[item.EndType].RestoreOriginal(we1.Id, commandData, item.EndType);
                        }
                    }
                }
            }
            catch { }
        }
        /// <summary>
        /// Re-enables joining at the recorded end of each joined wall that still resolves in the
        /// document; walls that can no longer be found are skipped.
        /// </summary>
        private void AllowJoining(WallEndType endType, ExternalCommandData commandData)
        {
            foreach (var item in wallEnds[endType].JoinsTo)
            {
                Wall wl = item.GetWall(commandData.Application.ActiveUIDocument.Document);
                if (wl != null)
                {
                    WallUtilities.AllowWallJoinAtEnd(wl, item.EndType);
                }
            }
        }
        /// <summary>
        /// Switches an already disjoined end to the requested mode and reuses its stored
        /// GapDistance; it returns early when the end is already in that mode, or when shortening
        /// is requested and IsShorthenedAndConnectingShorthenedToo is true.
        /// </summary>
        internal void LengthenOrShorthenAlreadyDisjoined(double gapDistanceInFeet, PelreLia.Revit.BID.ExtentionsLC.BID.WallJoins.Enums.WallShorteningType shorteningType, PelreLia.Revit.BID.ExtentionsLC.BID.WallJoins.Enums.WallEndType endType, Autodesk.Revit.UI.ExternalCommandData commandData)
        {
            if (wallEnds != null && wallEnds.ContainsKey(endType) && wallEnds[endType] != null)
            {
                if(wallEnds[endType].IsShorthenedAndConnectingShorthenedToo(commandData.Application.ActiveUIDocument.Document) && shorteningType == WallShorteningType.ShorthenOneEnd)
                {
                    return;
                }
                if (wallEnds[endType].Shortened && shorteningType == WallShorteningType.ShorthenOneEnd ||
                   wallEnds[endType].Lengthened && shorteningType == WallShorteningType.LenthenOneEnd)
                {
                    return;
                }
                Wall wall1 = WallUtilities.GetWall(Id, commandData);
                this.ResoreToOriginalState(endType, commandData, wall1);

                Document doc = commandData.Application.ActiveUIDocument.Document;
                Transaction transaction = new Transaction(doc, "aa");
                transaction.Start();
                WallJoinsManager wallJoinMan = new WallJoinsManager(commandData);
                // Only two cases act: a shortened end asked to lengthen, or a lengthened end asked
                // to shorten; any other combination commits an empty transaction.
                if (wallEnds[endType].Shortened && shorteningType == WallShorteningType.LenthenOneEnd)
                {
                    
                    wallJoinMan.DisallowWallJoinsToOneEnd(
                                                                      wall1,
                                                                      wallEnds[endType].GapDistance,
                                                                      WallShorteningType.LenthenOneEnd,
                                                                      endType,
                                                                      false,
                                                                      true);
                }
                else if (wallEnds[endType].Lengthened && shorteningType == WallShorteningType.ShorthenOneEnd)
                {

                    wallJoinMan.DisallowWallJoinsToOneEnd(
                                                                      wall1,
                                                                      wallEnds[endType].GapDistance,
                                                                      WallShorteningType.ShorthenOneEnd,
                                                                      endType,
                                                                      false,
                                                                      true);
                }
                transaction.Commit();
            }
        }
       
        /// <summary>
        /// Start and End are changed on this wall itself; the middle entry is applied to the walls
        /// joined at the middle.
        /// </summary>
        internal void ChangeGapDistanceBothEnds(double newGapDistance, ExternalCommandData commandData)
        {
            ChangeGapDistanceOneEnd(newGapDistance, WallEndType.Start, commandData, true);
            ChangeGapDistanceOneEnd(newGapDistance, WallEndType.End, commandData, true);
            ChangeGapDistanceOneEndMidlle(newGapDistance, WallEndType.Midlle, commandData);
        } 

        /// <summary>
        /// Acts only on ends flagged Shortened and measures the actual gap first. For example, with
        /// a measured gap of 0.5 and a new value of 0.8, grow is 0.3 and the wall is shortened by
        /// 0.3; with a new value of 0.2, grow is -0.3 and the wall is lengthened by 0.3.
        /// </summary>
        private void ChangeGapDistanceOneEnd(double newGapDistance, WallEndType endType, ExternalCommandData commandData, bool firstTime = true)
        {
            if (wallEnds != null && wallEnds.ContainsKey(endType) && wallEnds[endType] != null)
            {
                double gapDistance = 0;
                double grow = newGapDistance - wallEnds[endType].GapDistance;

                if (wallEnds[endType].Shortened)
                {
                    Wall wall = WallUtilities.GetWall(Id, commandData.Application.ActiveUIDocument.Document);
                    gapDistance = RecalculateGapDistance(wall, endType, commandData);
                    // A result of -1 means the gap could not be measured, and nothing is changed.
                    if (gapDistance != -1)
                    {                        
                        grow = newGapDistance - gapDistance;
                        if (wall != null)
                        {
                            XYZ modifiedEndPoint = null;
                            if (grow > 0)
                            {
                                modifiedEndPoint = WallUtilities.MakeWallShorter(wall, (int)endType, grow, commandData.Application.ActiveUIDocument.Document);
                            }
                            else
                            {
                                grow = System.Math.Abs(grow);
                                modifiedEndPoint = WallUtilities.MakeWallLonger(wall, (int)endType, grow, commandData.Application.ActiveUIDocument.Document);
                            }
                            // The stored GapDistance is updated only when the shorten or lengthen
                            // call returns an end point.
                            if (modifiedEndPoint != null)
                            {
                                wallEnds[endType].GapDistance = newGapDistance;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// For each wall joined at the middle, loads that wall's persisted WallEnds, changes the
        /// gap at the end recorded in JoinsTo, and writes the record back so the new GapDistance
        /// persists; this wall's own middle entry is left as it is.
        /// </summary>
        private void ChangeGapDistanceOneEndMidlle(double newGapDistance, WallEndType endType, ExternalCommandData commandData)
        {
            if (wallEnds != null && wallEnds.ContainsKey(endType) && wallEnds[endType] != null && endType == PelreLia.Revit.BID.ExtentionsLC.BID.WallJoins.Enums.WallEndType.Midlle)
            {
                foreach (var item in wallEnds[endType].JoinsTo)
                {
                    Wall wl = item.GetWall(commandData.Application.ActiveUIDocument.Document);
                    if (wl != null)
                    {
                        WallEnds wallEnds1 = WallJoinsPersistance.GetWallJoinInformation(wl);
                        if (wallEnds1 != null)
                        {
                            wallEnds1.ChangeGapDistanceOneEnd(newGapDistance, item.EndType, commandData, false);
                            WallJoinsPersistance.SetWallJoinInformation(wl, wallEnds1);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Measures the gap at one end against the walls joined there, returning -1 when it cannot.
        /// The first joined wall that resolves and has a projection decides the result, because
        /// both branches return from inside the loop.
        /// </summary>
        private double RecalculateGapDistance(Wall wall, WallEndType endType, ExternalCommandData commandData)
        {
            XYZ wallEndPoint = WallUtilities.GetWallEndPoint(wall, (int)endType);
            LocationCurve lc = MyGeometry.GetLocationCurve(wall);
            if (wallEndPoint != null)
            {
                foreach (var item in wallEnds[endType].JoinsTo)
                {
                    Wall wl = item.GetWall(commandData.Application.ActiveUIDocument.Document);
                    if (wl == null)
                    {
                        continue;
                    }
                    LocationCurve lcTarget = MyGeometry.GetLocationCurve(wl);
                    // The target's location curve is lengthened before projecting, so an end lying
                    // beyond the target's own segment still gets a projection point.
                    Curve lcLengthened = WallUtilities.LengthenCurve(lcTarget.Curve, commandData.Application.ActiveUIDocument.Document);

                    XYZ proj = MyGeometry.GetPointProjected(lcLengthened, wallEndPoint);
                    if (proj != null)
                    {
                        XYZ vProj = MyGeometry.GetVector(wallEndPoint, proj);
                        Line lcLine = lc.Curve as Line;
                        if (lcLine == null)
                        {
                            return -1;
                        }
                        XYZ dir = lcLine.Direction;

                        // If the direction from the end point to its projection runs along the
                        // wall's own line, in either sense, the target lies straight ahead of or
                        // behind this end and the gap is measured against it.
                        if (vProj.IsAlmostEqualTo(dir) || vProj.IsAlmostEqualTo(dir.Negate()))
                        {
                            return GetGapDistanceBetweenWalls(wall, wl, endType, item.EndType, commandData);
                        }
                        else //if target is not connected to original,then it is may be connected 2 lcTarget which contain original
                        {
                            try
                            {
                                Line tragetLine = lcTarget.Curve as Line;
                                if (tragetLine != null)
                                {
                                    Line originalInfinete = commandData.Application.Application.Create.NewLineUnbound(
                                        MyGeometry.GetEndPoint(lc.Curve, 0),
                                        MyGeometry.GetVector(
                                        MyGeometry.GetEndPoint(lc.Curve, 0),
                                        MyGeometry.GetEndPoint(lc.Curve, 1)));
                                    if (lcTarget.Curve is Line)
                                    { 
                                        XYZ intersectionPoint = MyGeometry.GetLinesIntersectionPoint(originalInfinete, lcTarget.Curve as Line);
                                        if (intersectionPoint != null)
                                        {
                                            XYZ vIntersect = MyGeometry.GetVector(wallEndPoint, intersectionPoint);
                                            XYZ dir1 = (lc.Curve as Line).Direction;

                                            if (vIntersect.IsAlmostEqualTo(dir1) || vIntersect.IsAlmostEqualTo(dir1.Negate()))
                                            {
                                                return GetGapDistanceBetweenWalls(wall, wl, endType, item.EndType, commandData);
                                            }
                                        }
                                    }
                                }
                            }
                            catch { }
                            return -1;
                        }
                    }
                }
            }
            // Also reached when the end point is null or no joined wall resolves.
            return -1;
        }
        /// <summary>
        /// Intersects wall0's unbound location line with both side-face planes of wall1 and returns
        /// the distance from wall0's end point to the nearer face; for example, faces at 0.4 and
        /// 0.9 along the line give 0.4.
        /// </summary>
        double GetGapDistanceBetweenWalls(Wall wall0, Wall wall1, WallEndType wall0EndType, WallEndType wall1EndType, ExternalCommandData commandData)
        {
            LocationCurve lcWAll1 = MyGeometry.GetLocationCurve(wall0);
            Plane op0, op1;
            WallUtilities.GetWallSideFacesPlanes(wall1, out op0, out op1);
             Curve lcLineOrInfititeWalLC = WallUtilities.MakeCurveUnbound(lcWAll1.Curve, commandData.Application.ActiveUIDocument.Document);
            // Evaluate with non-normalized parameters 0 and 1 gives two distinct points that
            // define the unbound line for the plane intersections.
            XYZ p0 = lcLineOrInfititeWalLC.Evaluate(0, false);
            XYZ p1 = lcLineOrInfititeWalLC.Evaluate(1, false);
            XYZ pt0 = PelreLia.Revit.BID.ExtentionsLC.Common.MyGeometry.LinePlaneIntersection(op0.Normal, op0.Origin, p0, p1);
            XYZ pt1 = PelreLia.Revit.BID.ExtentionsLC.Common.MyGeometry.LinePlaneIntersection(op1.Normal, op1.Origin, p0, p1);

            // The end type's integer value is used directly as the curve end index.
            XYZ wall0EndPoint = MyGeometry.GetEndPoint(lcWAll1.Curve, (int)wall0EndType);
            double len0 = wall0EndPoint.DistanceTo(pt0);
            double len1 = wall0EndPoint.DistanceTo(pt1);
            if(len0<len1)
            {
                return len0;
            }
            else
            {
                return len1;
            }
        }

    }
}
