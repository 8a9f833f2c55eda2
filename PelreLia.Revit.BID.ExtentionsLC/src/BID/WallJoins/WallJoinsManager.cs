/*
 * Cuts the joins between Revit walls and moves wall ends so that one wall stops a gap short of the
 * wall it met, while the partner wall is stretched to close the corner. The public entry points
 * take a selection or a single clicked end. Each connection that WallConnections finds is sent, by
 * its kind, to an end-to-end handler or a T-join handler. The handlers read per-type rules from an
 * XML file loaded once in the constructor. They rebuild each affected location line from its
 * intersections with the other wall's side-face planes, and save a WallEnds record on each wall
 * through WallJoinsPersistance. Those records later drive restoring, reversing and changing the
 * gap of walls that were already treated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2MenuCommands;
using PelreLia.Revit.BID.ExtentionsLC.BID.WallJoins.Configuration;
using PelreLia.Revit.BID.ExtentionsLC.BID.WallJoins.Enums;
using PelreLia.Revit.BID.ExtentionsLC.BID.WallJoins.AutoClick;
using PelreLia.Revit.BID.ExtentionsLC.Common;

namespace PelreLia.Revit.BID.ExtentionsLC.BID.WallJoins
{
    /// <summary>
    /// Holds the command data, the last selection given to the list-based disallow path, and the
    /// per-type rules. Only ClickOnWallShorthen, ClickOnWallLengthen, ChangeGapDistanceFromConfig
    /// and ChangeGapDistanceFromTYPEConfig start a transaction here; the other methods open none of
    /// their own.
    /// </summary>
    public class WallJoinsManager
    {
        const short _defaultGapDistanceToUndefinedInFeets = 0;
        /// <summary>
        /// Set by the constructor and overwritten by each DisallowWallJoinsToSelected call. The
        /// Make* calls, both T-join handlers and TryToDo read it, so it must belong to the document
        /// being edited.
        /// </summary>
        Autodesk.Revit.UI.ExternalCommandData _commandData;
        /// <summary>
        /// Only DisallowWallJoinsToSelected sets this. It is read to count how often a wall appears
        /// in the selection.
        /// </summary>
        List<Wall> _selectedWalls;
        /// <summary>
        /// The file name handed to ApplicationData.DeserializeXml in InitalizeTypeConfig. Because
        /// it is static, a change affects managers constructed afterwards, not ones that already
        /// exist.
        /// </summary>
        public static string wallTypesXmlFileName = "WallTypesJoinsConfiguration.xml";
        /// <summary>
        /// Per-type rules that say whether a wall's joins may be cut and what gap its type uses. It
        /// is never null once the constructor has run, because a failed load falls back to a new
        /// instance.
        /// </summary>
        WallTypesXmlInformation _wallTypesConfig;
        Wall _userClickedWall;

        /// <summary>
        /// Loads the type rules once, so later edits to the XML file are not seen by this instance.
        /// </summary>
        public WallJoinsManager(ExternalCommandData commandData)
        {
            _commandData = commandData;
            InitalizeTypeConfig();
        }
        /// <summary>
        /// Any exception from reading the file is swallowed. A null result, or one of another type
        /// (the as cast then yields null), also ends in a default configuration, so a missing or
        /// broken file does not stop construction.
        /// </summary>
        void InitalizeTypeConfig()
        {
            try
            {
                _wallTypesConfig = ApplicationData.DeserializeXml(typeof(WallTypesXmlInformation), wallTypesXmlFileName) as WallTypesXmlInformation;
            }
            catch
            {
            }
            if (_wallTypesConfig == null)
            {
                _wallTypesConfig = new WallTypesXmlInformation();
            }
        }
        /// <summary>
        /// Restores walls that carry a stored WallEnds record, handling each end separately; walls
        /// without a record are left untouched. The commandData argument is passed to the restore
        /// calls instead of the field.
        /// </summary>
        public void AllowWallJoinsToSelectedFormConfig(List<Wall> selectedWalls, Autodesk.Revit.UI.ExternalCommandData commandData)
        {
            foreach (var item in selectedWalls)
            {
                WallEnds newWallEnds = WallJoinsPersistance.GetWallJoinInformation(item);
                if (newWallEnds != null)
                {
                    try
                    {
                        // The start entry is read before restoring, and each end has its own try.
                        // A failure at the start, including reading its entry, therefore does not
                        // keep the End entry from being restored.
                        var s = newWallEnds.wallEnds[WallEndType.Start];
                        newWallEnds.ResoreToOriginalState(WallEndType.Start, commandData, item);
                    }
                    catch (Exception e)
                    {
                    }
                    try
                    {
                        var j = newWallEnds.wallEnds[WallEndType.End];
                        newWallEnds.ResoreToOriginalState(WallEndType.End, commandData, item);
                    }
                    catch (Exception e)
                    {
                    }
                }
            }
        }
        public void DisallowWallJoinsToSelectedFormConfig(List<Wall> selectedWalls, Autodesk.Revit.UI.ExternalCommandData commandData)
        {
            // Uses the global gap and shortening mode from the saved WallJoinsConfiguration; in
            // the end-to-end handler the per-type gaps are ignored.
            WallJoinsConfiguration wjconfig = WallJoinsConfiguration.GetConfiguration();
            DisallowWallJoinsToSelected(selectedWalls, commandData, wjconfig.GapDistanceInFeet, wjconfig.ShorteringType);
        }
        public void DisallowWallJoinsToSelectedFormTypesConfig(List<Wall> selectedWalls, Autodesk.Revit.UI.ExternalCommandData commandData)
        {
            WallJoinsConfiguration wjconfig = WallJoinsConfiguration.GetConfiguration();
            // Same global settings, but useTypeConfig makes the end-to-end handler take the gap
            // from the shortened wall's type. The T-join handler applies type gaps in both cases.
            DisallowWallJoinsToSelected(selectedWalls, commandData, wjconfig.GapDistanceInFeet, wjconfig.ShorteringType, true);

        }
        /// <summary>
        /// Works in two passes. First, connections for every selected wall are gathered into one
        /// list. Then each connection is handled by its kind. Both handlers check the per-type
        /// unjoin rule, so a wall whose type forbids unjoining keeps its join.
        /// </summary>
        void DisallowWallJoinsToSelected(List<Wall> selectedWalls, Autodesk.Revit.UI.ExternalCommandData commandData, double gapDistanceInFeet, WallShorteningType shorteningType, bool useTypeConfig = false)
        {
            // Stored for the handlers, which read the fields rather than parameters.
            _commandData = commandData;
            _selectedWalls = selectedWalls;

            // Filled by reference across all selected walls, so it holds the connections of the
            // whole selection before any wall is moved.
            List<WallsToConnectJoin> wallsConnectionsJoinTypes = new List<WallsToConnectJoin>();
            foreach (var item in selectedWalls)
            {
                // Any other mode, such as the one-end click modes, adds nothing here, so the walls
                // fall to the no-connection case below.
                switch (shorteningType)
                {
                    case WallShorteningType.AtStartPoint: WallConnections.InvestigateWallsConnectionsOneEnd(ref wallsConnectionsJoinTypes, item, WallEndType.Start); break;
                    case WallShorteningType.AtEndPoint: WallConnections.InvestigateWallsConnectionsOneEnd(ref wallsConnectionsJoinTypes, item, WallEndType.End); break;
                    // Only the AtBothEnds mode passes the whole selection to the search.
                    case WallShorteningType.AtBothEnds: WallConnections.InvestigateWallsConnections22(ref wallsConnectionsJoinTypes, item, selectedWalls); break;
                    default: break;
                }

            }

            foreach (var item in wallsConnectionsJoinTypes)
            {
                // Each connection has its own try, so one failing pair leaves the others to be
                // processed. Changes made before the failure are not undone here.
                try
                {
                    switch (item.connectionType)
                    {
                        case WallConnectionType.EndToEnd: ProceedEndToEndJT(item, gapDistanceInFeet, shorteningType, useTypeConfig); break;
                        // T-type connections ignore shorteningType: the joiner's end is always cut
                        // back toward the through wall.
                        case WallConnectionType.TType: ProceedTJT(item, gapDistanceInFeet); break;

                        default: break;
                    }
                }
                catch
                {
                }
            }
            // With no connection found, the joins of all selected walls are disallowed through
            // WallUtilities, without the geometry and record steps above.
            if (wallsConnectionsJoinTypes.Count == 0)
            {
                WallUtilities.DisallowWallJoinsToWalls(selectedWalls);
            }
        }

        /// <summary>
        /// Handles an end-to-end corner. One wall is pulled back from the other by the gap, the
        /// other is stretched to the far face of the first, and both ends are recorded. The type
        /// rule is checked per wall, so when only one wall may be unjoined, only that wall is moved
        /// and recorded.
        /// </summary>
        void ProceedEndToEndJT(WallsToConnectJoin wtc, double gapDistanceInFeet, WallShorteningType shorteningType, bool useTypeConfig = false)
        {
            bool isUnjoinAllowed = IsUnjoinAllowedFromTypesConfig(wtc.Wall0);
            bool isUnjoinAllowed2 = IsUnjoinAllowedFromTypesConfig(wtc.Wall1);
            // Neither wall may be unjoined, so the corner keeps its join and nothing is stored.
            if (isUnjoinAllowed == false && isUnjoinAllowed2 == false)
            {
                return;
            }
            // Joins are cut before the ends move, so Revit does not rejoin the walls at their new
            // positions.
            if (isUnjoinAllowed == true)
            {
                WallUtilities.DisallowWallJoinAtEnd(wtc.Wall0, wtc.Wall0EndType);
            }
            if (isUnjoinAllowed2 == true)
            {
                WallUtilities.DisallowWallJoinAtEnd(wtc.Wall1, wtc.Wall1EndType);
            }


            // Existing records are reused, so ends stored earlier on the same wall are kept and
            // this end is added to them. A new WallEnds is made only for a wall that has never
            // been treated.
            WallEnds wall0WallEnds = WallJoinsPersistance.GetWallJoinInformation(wtc.Wall0);
            WallEnds wall1WallEnds = WallJoinsPersistance.GetWallJoinInformation(wtc.Wall1);
            if (wall0WallEnds == null)
            {
                wall0WallEnds = new WallEnds(wtc.Wall0);
            }
            if (wall1WallEnds == null)
            {
                wall1WallEnds = new WallEnds(wtc.Wall1);
            }
            // These stay null for a wall whose type forbids unjoining, which skips its record
            // below.
            WallEndInformation wallEnd0 = null;
            WallEndInformation wallEnd1 = null;
            // The shortening mode and the end types are compared as integers, and the wall whose
            // end matches the mode is the one shortened. For example, with AtStartPoint, if
            // Wall0's end has the same integer, Wall0 is pulled back and Wall1 is lengthened. If
            // neither end matches, the last branch decides by the selection.
            if ((int)wtc.Wall0EndType == (int)shorteningType)
            {
                // The type gap replaces the global one for the rest of this call, including the
                // end record.
                if (useTypeConfig)
                {
                    gapDistanceInFeet = GetGapDistanceFromTypesConfig(wtc.Wall0, gapDistanceInFeet);
                }
                if (isUnjoinAllowed == true)
                {
                    // Built from the end point before MakeWallShorter replaces the curve, so the
                    // record holds where the end was before this change. The flags are true,false
                    // for a shortened end.
                    wallEnd0 = new WallEndInformation(MyGeometry.GetEndPoint(MyGeometry.GetLocationCurveCurve(wtc.Wall0), (int)wtc.Wall0EndType), wtc.Wall0EndType, true, false, gapDistanceInFeet);
                    MakeWallShorter(_commandData, wtc.Wall0, wtc.Wall1, (int)wtc.Wall0EndType, gapDistanceInFeet);
                }
                // The lengthened wall's record carries the same gap value, which comes from the
                // shortened wall's type when type config is used.
                if (isUnjoinAllowed2 == true)
                {
                    wallEnd1 = new WallEndInformation(MyGeometry.GetEndPoint(MyGeometry.GetLocationCurveCurve(wtc.Wall1), (int)wtc.Wall1EndType), wtc.Wall1EndType, false, true, gapDistanceInFeet);
                    // Wall1 is extended to the far side face of Wall0, closing the corner with no
                    // gap on its own end.
                    MakeWallLonger(_commandData, wtc.Wall1, wtc.Wall0, (int)wtc.Wall1EndType);
                }
            }
            else if ((int)wtc.Wall1EndType == (int)shorteningType)
            {
                if (useTypeConfig)
                {
                    gapDistanceInFeet = GetGapDistanceFromTypesConfig(wtc.Wall1, gapDistanceInFeet);
                }
                if (isUnjoinAllowed2 == true)
                {
                    wallEnd1 = new WallEndInformation(MyGeometry.GetEndPoint(MyGeometry.GetLocationCurveCurve(wtc.Wall1), (int)wtc.Wall1EndType), wtc.Wall1EndType, true, false, gapDistanceInFeet);
                    MakeWallShorter(_commandData, wtc.Wall1, wtc.Wall0, (int)wtc.Wall1EndType, gapDistanceInFeet);
                }
                if(isUnjoinAllowed==true)
                {
                    wallEnd0 = new WallEndInformation(MyGeometry.GetEndPoint(MyGeometry.GetLocationCurveCurve(wtc.Wall0), (int)wtc.Wall0EndType), wtc.Wall0EndType, false, true, gapDistanceInFeet);
                    MakeWallLonger(_commandData, wtc.Wall0, wtc.Wall1, (int)wtc.Wall0EndType);
                }
            }
            else//both ends are the saame
            {
                // A selected wall is shortened; as in the branches above, the other wall of the
                // pair is then lengthened to meet it, so the corner stays closed. It relies on
                // _selectedWalls having been set by DisallowWallJoinsToSelected before this runs.
                bool IsWall0ConnectedOnlyOnce = _selectedWalls.FindAll(x => x.Id == wtc.Wall0.Id).Count == 1;
                // Counts entries in the selection list, and a wall listed exactly once is the one
                // shortened. Wall1 can qualify only when Wall0 did not, so at most one wall of the
                // pair is shortened here. If neither is listed exactly once, both are lengthened.
                bool IsWall1ConnectedOnlyOnce = !IsWall0ConnectedOnlyOnce && _selectedWalls.FindAll(x => x.Id == wtc.Wall1.Id).Count == 1;
                if (IsWall0ConnectedOnlyOnce)
                {
                    if (useTypeConfig)
                    {
                        gapDistanceInFeet = GetGapDistanceFromTypesConfig(wtc.Wall0, gapDistanceInFeet);
                    }
                    if (isUnjoinAllowed == true)
                    {
                        wallEnd0 = new WallEndInformation(MyGeometry.GetEndPoint(MyGeometry.GetLocationCurveCurve(wtc.Wall0), (int)wtc.Wall0EndType), wtc.Wall0EndType, true, false, gapDistanceInFeet);
                        MakeWallShorter(_commandData, wtc.Wall0, wtc.Wall1, (int)wtc.Wall0EndType, gapDistanceInFeet);

                    }
                }
                else
                {
                    // Lengthened ends in this branch record a gap of 0, whereas the two branches
                    // above store the gap on both ends.
                    if (isUnjoinAllowed == true)
                    {
                        wallEnd0 = new WallEndInformation(MyGeometry.GetEndPoint(MyGeometry.GetLocationCurveCurve(wtc.Wall0), (int)wtc.Wall0EndType), wtc.Wall0EndType, false, true, 0);
                        MakeWallLonger(_commandData, wtc.Wall0, wtc.Wall1, (int)wtc.Wall0EndType);
                    }
                }
                if (IsWall1ConnectedOnlyOnce)
                {
                    if (useTypeConfig)
                    {
                        // This lookup runs only when Wall0 was not shortened, so it starts from
                        // the global value and not from Wall0's type gap.
                        gapDistanceInFeet = GetGapDistanceFromTypesConfig(wtc.Wall1, gapDistanceInFeet);
                    }
                    if (isUnjoinAllowed2 == true)
                    {
                        wallEnd1 = new WallEndInformation(MyGeometry.GetEndPoint(MyGeometry.GetLocationCurveCurve(wtc.Wall1), (int)wtc.Wall1EndType), wtc.Wall1EndType, true, false, gapDistanceInFeet);
                        MakeWallShorter(_commandData, wtc.Wall1, wtc.Wall0, (int)wtc.Wall1EndType, gapDistanceInFeet);
                    }
                }
                else
                {
                    if (isUnjoinAllowed2 == true)
                    {
                        wallEnd1 = new WallEndInformation(MyGeometry.GetEndPoint(MyGeometry.GetLocationCurveCurve(wtc.Wall1), (int)wtc.Wall1EndType), wtc.Wall1EndType, false, true, 0);
                        MakeWallLonger(_commandData, wtc.Wall1, wtc.Wall0, (int)wtc.Wall1EndType);
                    }
                }
            }
            // Each saved record lists the partner wall's id and end, which links the two records
            // to each other.
            if (wallEnd0 != null)
            {
                wallEnd0.AddJoiningWall(new IdWallEndType(wtc.Wall1.Id, wtc.Wall1EndType));
                wall0WallEnds.AddWallEndInformation(wallEnd0);
                // Writes the whole WallEnds back, so ends stored earlier on this wall are
                // rewritten together with the new one.
                WallJoinsPersistance.SetWallJoinInformation(wtc.Wall0, wall0WallEnds);
            }
            if (wallEnd1 != null)
            {
                wallEnd1.AddJoiningWall(new IdWallEndType(wtc.Wall0.Id, wtc.Wall0EndType));
                wall1WallEnds.AddWallEndInformation(wallEnd1);
                WallJoinsPersistance.SetWallJoinInformation(wtc.Wall1, wall1WallEnds);
            }
        }
        /// <summary>
        /// Returns the given default when the type rules throw for this wall. Otherwise it returns
        /// what GetGapDistanceForType yields, which also receives that default.
        /// </summary>
        double GetGapDistanceFromTypesConfig(Wall wall, double defaultGapDistanceInFeet)
        {
            try
            {
                defaultGapDistanceInFeet = _wallTypesConfig.GetGapDistanceForType(wall, defaultGapDistanceInFeet);
            }
            catch
            {


            }
            return defaultGapDistanceInFeet;
        }
        /// <summary>
        /// Unlike the gap lookup, exceptions from this check are not caught and reach the caller.
        /// </summary>
        bool IsUnjoinAllowedFromTypesConfig(Wall wall)
        {
            return _wallTypesConfig.GetIfUnjoinIsAllowed(wall);
        }
        /// <summary>
        /// Handles a T join. The joiner's end is moved back from the near side face of the through
        /// wall by the gap. The through wall keeps its geometry and only gets a linked record. The
        /// gap always comes from the joiner's type, with the passed value as fallback.
        /// </summary>
        void ProceedTJT(WallsToConnectJoin wtc, double gapDistanceInFeet)
        {
            gapDistanceInFeet = GetGapDistanceFromTypesConfig(wtc.TTypeJoiner, gapDistanceInFeet);
            bool isUnjoinAllowed = IsUnjoinAllowedFromTypesConfig(wtc.TTypeJoiner);
            if (isUnjoinAllowed == false)
            {
                return;

            }
            // Joins at both ends are cut before the curve changes.
            DissableWallJoinsAtEnds(wtc);

            // The joiner's location curve must be a straight Line, because its Direction is used
            // for both the intersection and the offset.
            LocationCurve crv = MyGeometry.GetLocationCurve(wtc.TTypeJoiner);
            Plane wallSideFace1Plane, wallSideFace2Plane;
            // Both side faces of the through wall become planes; the joiner's centre line is cut
            // with each one, giving one point per face.
            WallUtilities.GetWallSideFacesPlanes(wtc.TTypeJoinsTo, out wallSideFace1Plane, out wallSideFace2Plane);
            XYZ intersectionTo, intersectionTo2;
            // The line is given by the joiner end that Wall0EndType selects and a second point a
            // hundred units along the curve direction.
            intersectionTo = MyGeometry.LinePlaneIntersection(wallSideFace1Plane.Normal, wallSideFace1Plane.Origin,
                MyGeometry.GetEndPoint(crv.Curve, (int)wtc.Wall0EndType), MyGeometry.GetEndPoint(crv.Curve, (int)wtc.Wall0EndType) + (crv.Curve as Line).Direction * 100);
            intersectionTo2 = MyGeometry.LinePlaneIntersection(wallSideFace2Plane.Normal, wallSideFace2Plane.Origin,
                MyGeometry.GetEndPoint(crv.Curve, (int)wtc.Wall0EndType), MyGeometry.GetEndPoint(crv.Curve, (int)wtc.Wall0EndType) + (crv.Curve as Line).Direction * 100);

            // The records are loaded for Wall0 and Wall1 but saved on TTypeJoiner and
            // TTypeJoinsTo, so each pair must name the same wall.
            WallEnds wall0WallEnds = WallJoinsPersistance.GetWallJoinInformation(wtc.Wall0);
            WallEnds wall1WallEnds = WallJoinsPersistance.GetWallJoinInformation(wtc.Wall1);
            if (wall0WallEnds == null)
            {
                wall0WallEnds = new WallEnds(wtc.Wall0);
            }
            if (wall1WallEnds == null)
            {
                wall1WallEnds = new WallEnds(wtc.Wall1);
            }
            WallEndInformation wallEnd0;
            WallEndInformation wallEnd1;
            XYZ pointTo;
            // When the start moves, endpoint 1 stays, and the face point nearer to it is chosen so
            // the joiner stops on its own side. Example: joiner from (0,0) to (10,0), faces at x =
            // -0.25 and x = 0.25. The distances are 10.25 and 9.75, so x = 0.25 is picked, and a
            // 0.1 gap puts the new start at x = 0.35.
            if (wtc.Wall0EndType == WallEndType.Start)
            {
                double realdist = intersectionTo.DistanceTo(MyGeometry.GetEndPoint(crv.Curve, 1));
                double realdist2 = intersectionTo2.DistanceTo(MyGeometry.GetEndPoint(crv.Curve, 1));
                if (realdist2 > realdist)
                {
                    pointTo = intersectionTo;

                    // The final point is the chosen face point moved along the curve direction,
                    // which runs from start to end, so a positive gap shortens the joiner further.
                    pointTo = intersectionTo + (crv.Curve as Line).Direction * gapDistanceInFeet;
                }
                else
                {
                    pointTo = intersectionTo2;

                    pointTo = intersectionTo2 + (crv.Curve as Line).Direction * gapDistanceInFeet;
                }
                // Recorded from the start point before the curve below replaces it.
                wallEnd0 = new WallEndInformation(MyGeometry.GetEndPoint(crv.Curve, (int)wtc.Wall0EndType), wtc.Wall0EndType, true, false, gapDistanceInFeet);
                // The through wall's record has no point, both flags false and a gap of -1. It
                // stores only the link to the joiner, since its geometry is not touched.
                wallEnd1 = new WallEndInformation(null, wtc.Wall1EndType, false, false, -1);
                // Assigning a new bound line to LocationCurve.Curve is what moves the wall. The
                // line runs from the new start to the unchanged endpoint 1.
                crv.Curve = _commandData.Application.Application.Create.NewLineBound(pointTo, MyGeometry.GetEndPoint(crv.Curve, 1));

            }
            else
            {
                // When the end moves, distances are measured from endpoint 0, which stays. The
                // offset uses the negated direction, so the end is pulled back toward the start.
                double realdist = intersectionTo.DistanceTo(MyGeometry.GetEndPoint(crv.Curve, 0));
                double realdist2 = intersectionTo2.DistanceTo(MyGeometry.GetEndPoint(crv.Curve, 0));
                if (realdist2 > realdist)
                {
                    pointTo = intersectionTo;
                    pointTo = intersectionTo + (crv.Curve as Line).Direction.Negate() * gapDistanceInFeet;
                }
                else
                {
                    pointTo = intersectionTo2;
                    pointTo = intersectionTo2 + (crv.Curve as Line).Direction.Negate() * gapDistanceInFeet;
                }
                wallEnd0 = new WallEndInformation(MyGeometry.GetEndPoint(crv.Curve, (int)wtc.Wall0EndType), wtc.Wall0EndType, true, false, gapDistanceInFeet);
                wallEnd1 = new WallEndInformation(null, wtc.Wall1EndType, false, false, -1);
                crv.Curve = _commandData.Application.Application.Create.NewLineBound(MyGeometry.GetEndPoint(crv.Curve, 0), pointTo);

            }
            // Links the two records to each other before both are saved.
            wallEnd0.AddJoiningWall(new IdWallEndType(wtc.Wall1.Id, wtc.Wall1EndType));
            wallEnd1.AddJoiningWall(new IdWallEndType(wtc.Wall0.Id, wtc.Wall0EndType));
            wall0WallEnds.AddWallEndInformation(wallEnd0);
            wall1WallEnds.AddWallEndInformation(wallEnd1);
            WallJoinsPersistance.SetWallJoinInformation(wtc.TTypeJoiner, wall0WallEnds);
            WallJoinsPersistance.SetWallJoinInformation(wtc.TTypeJoinsTo, wall1WallEnds);

        }

        /// <summary>
        /// Calls Revit's WallUtils with the end as an integer index, and only for ends that
        /// WallUtilities.IsWallEndValid accepts; an end that fails the check is skipped rather than
        /// passed on.
        /// </summary>
        private static void DissableWallJoinsAtEnds(WallsToConnectJoin wtc)
        {
            if (WallUtilities.IsWallEndValid(wtc.Wall0EndType))
            {
                WallUtils.DisallowWallJoinAtEnd(wtc.Wall0, (int)wtc.Wall0EndType);
            }
            if (WallUtilities.IsWallEndValid(wtc.Wall1EndType))
            {
                WallUtils.DisallowWallJoinAtEnd(wtc.Wall1, (int)wtc.Wall1EndType);
            }
        }

        /// <summary>
        /// Counterpart of DissableWallJoinsAtEnds that allows joins again at the ends that pass the
        /// same check.
        /// </summary>
        private static void EnableWallJoinsAtEnds(WallsToConnectJoin wtc)
        {
            if (WallUtilities.IsWallEndValid(wtc.Wall0EndType))
            {
                WallUtils.AllowWallJoinAtEnd(wtc.Wall0, (int)wtc.Wall0EndType);
            }
            if (WallUtilities.IsWallEndValid(wtc.Wall1EndType))
            {
                WallUtils.AllowWallJoinAtEnd(wtc.Wall1, (int)wtc.Wall1EndType);
            }
        }


        /// <summary>
        /// Pulls one end of a straight wall back from another wall. The centre line is intersected
        /// with both side-face planes of the other wall, the face point nearer the kept end is
        /// chosen, and the moved end is set a further gap inward.
        /// </summary>
        void MakeWallShorter(ExternalCommandData commandData, Wall wallToMakeShorter, Wall wallToMakeShoerterFrom,
            int wallToMakeShorterEnd, double gabDistanceInFeet = 0, WallShorteningType shorteningType = WallShorteningType.AtStartPoint)
        {
            LocationCurve crv = MyGeometry.GetLocationCurve(wallToMakeShorter);
            Plane wallSideFace1Plane, wallSideFace2Plane;
            WallUtilities.GetWallSideFacesPlanes(wallToMakeShoerterFrom, out wallSideFace1Plane, out wallSideFace2Plane);

            XYZ intersectionTo, intersectionTo2;
            intersectionTo = MyGeometry.LinePlaneIntersection(wallSideFace1Plane.Normal, wallSideFace1Plane.Origin,
                MyGeometry.GetEndPoint(crv.Curve, wallToMakeShorterEnd), MyGeometry.GetEndPoint(crv.Curve, wallToMakeShorterEnd) + (crv.Curve as Line).Direction * 100);
            intersectionTo2 = MyGeometry.LinePlaneIntersection(wallSideFace2Plane.Normal, wallSideFace2Plane.Origin,
                MyGeometry.GetEndPoint(crv.Curve, wallToMakeShorterEnd), MyGeometry.GetEndPoint(crv.Curve, wallToMakeShorterEnd) + (crv.Curve as Line).Direction * 100);

            // An end index equal to (int)shorteningType is treated as the start: the new line runs
            // from pointTo to endpoint 1. Any other index moves endpoint 1 instead. Callers here
            // leave shorteningType at its default.
            if (wallToMakeShorterEnd == (int)shorteningType)
            {
                double realdist = intersectionTo.DistanceTo(MyGeometry.GetEndPoint(crv.Curve, 1));
                double realdist2 = intersectionTo2.DistanceTo(MyGeometry.GetEndPoint(crv.Curve, 1));
                XYZ pointTo;
                // The point nearer the kept end wins. If both distances are equal, the second face
                // point is used.
                if (realdist2 > realdist)
                {
                    pointTo = intersectionTo + (crv.Curve as Line).Direction * gabDistanceInFeet;
                }
                else
                {
                    pointTo = intersectionTo2 + (crv.Curve as Line).Direction * gabDistanceInFeet;

                }
                // The kept endpoint 1 is read from the old curve before the assignment replaces
                // it.
                crv.Curve = commandData.Application.Application.Create.NewLineBound(pointTo, MyGeometry.GetEndPoint(crv.Curve, 1));
            }
            else
            {
                // Mirror case for the end: distances are taken from endpoint 0, and the negated
                // direction moves the new end back toward the start by the gap.
                double realdist = intersectionTo.DistanceTo(MyGeometry.GetEndPoint(crv.Curve, 0));
                double realdist2 = intersectionTo2.DistanceTo(MyGeometry.GetEndPoint(crv.Curve, 0));
                XYZ pointTo;
                if (realdist2 > realdist)
                {
                    pointTo = intersectionTo + (crv.Curve as Line).Direction.Negate() * gabDistanceInFeet;
                }
                else
                {
                    pointTo = intersectionTo2 + (crv.Curve as Line).Direction.Negate() * gabDistanceInFeet;

                }
                crv.Curve = commandData.Application.Application.Create.NewLineBound(MyGeometry.GetEndPoint(crv.Curve, 0), pointTo);

            }
        }

        /// <summary>
        /// Stretches one end of a straight wall to the face of the other wall that lies farther
        /// from the kept end, so the end reaches across the other wall's thickness. No gap is
        /// applied to the result.
        /// </summary>
        void MakeWallLonger(ExternalCommandData commandData, Wall wallToMakeLonger, Wall wallToMakeLongerFrom, int wallToMakeLongerEnd, double gabDistanceInFeet = 0)
        {
            LocationCurve crv = MyGeometry.GetLocationCurve(wallToMakeLonger);
            Plane wallSideFace1Plane, wallSideFace2Plane;
            WallUtilities.GetWallSideFacesPlanes(wallToMakeLongerFrom, out wallSideFace1Plane, out wallSideFace2Plane);

            XYZ intersectionTo, intersectionTo2;
            intersectionTo = MyGeometry.LinePlaneIntersection(wallSideFace1Plane.Normal, wallSideFace1Plane.Origin,
                MyGeometry.GetEndPoint(crv.Curve, wallToMakeLongerEnd), MyGeometry.GetEndPoint(crv.Curve, wallToMakeLongerEnd) + (crv.Curve as Line).Direction * 100);
            intersectionTo2 = MyGeometry.LinePlaneIntersection(wallSideFace2Plane.Normal, wallSideFace2Plane.Origin,
                MyGeometry.GetEndPoint(crv.Curve, wallToMakeLongerEnd), MyGeometry.GetEndPoint(crv.Curve, wallToMakeLongerEnd) + (crv.Curve as Line).Direction * 100);

            // Here the end index is compared with WallEndType.Start directly, not with a
            // shortening mode.
            if (wallToMakeLongerEnd == (int)WallEndType.Start)
            {
                double realdist = intersectionTo.DistanceTo(MyGeometry.GetEndPoint(crv.Curve, 1));
                double realdist2 = intersectionTo2.DistanceTo(MyGeometry.GetEndPoint(crv.Curve, 1));
                XYZ pointTo;
                // Picks the farther point. With the kept end at (10,0) and faces at x = -0.25 and
                // x = 0.25, the distances are 10.25 and 9.75, so x = -0.25 is used and the wall
                // ends flush with the outer face. On a tie, the second face point is used.
                if (realdist2 < realdist)
                {
                    pointTo = intersectionTo;
                }
                else
                {
                    pointTo = intersectionTo2;

                }
                crv.Curve = commandData.Application.Application.Create.NewLineBound(pointTo, MyGeometry.GetEndPoint(crv.Curve, 1));
            }
            else
            {
                double realdist = intersectionTo.DistanceTo(MyGeometry.GetEndPoint(crv.Curve, 0));
                double realdist2 = intersectionTo2.DistanceTo(MyGeometry.GetEndPoint(crv.Curve, 0));
                XYZ pointTo;
                if (realdist2 < realdist)
                {
                    pointTo = intersectionTo;
                }
                else
                {
                    pointTo = intersectionTo2;

                }
                crv.Curve = commandData.Application.Application.Create.NewLineBound(MyGeometry.GetEndPoint(crv.Curve, 0), pointTo);

            }
        }

        /// <summary>
        /// Turns joins back on at both ends (indices 0 and 1) of each wall through Revit's
        /// WallUtils, without moving walls or touching stored records. A wall that throws is
        /// skipped and the loop goes on.
        /// </summary>
        public void AllowWallJoinsOnlyIntersections(List<Wall> walls)
        {
            foreach (var wall in walls)
            {
                try
                {
                    WallUtils.AllowWallJoinAtEnd(wall, 0);
                    WallUtils.AllowWallJoinAtEnd(wall, 1);
                }
                catch
                {
                }
            }
        }


        /// <summary>
        /// Each click mode builds a fresh AutoJoinUnjoinManager for the given walls and starts it;
        /// nothing of this manager's state is handed over.
        /// </summary>
        public void ClickJoinsLenthen(List<Wall> selectedWalls, ExternalCommandData commandData)
        {
            AutoJoinUnjoinManager autoManager = new AutoJoinUnjoinManager(commandData, selectedWalls);
            autoManager.StartLengthen();
        }
        public void ClickJoinsShorten(List<Wall> selectedWalls, ExternalCommandData commandData)
        {
            AutoJoinUnjoinManager autoManager = new AutoJoinUnjoinManager(commandData, selectedWalls);
            autoManager.StartShorten();
        }
        public void ClickJoinsReverse(List<Wall> selectedWalls, ExternalCommandData commandData)
        {
            AutoJoinUnjoinManager autoManager = new AutoJoinUnjoinManager(commandData, selectedWalls);
            autoManager.StartReverse();
        }
        /// <summary>
        /// Runs the one-end unjoin for a clicked end inside its own transaction, then falls back to
        /// the stored record when nothing was connected.
        /// </summary>
        internal void ClickOnWallShorthen(Wall wall, WallEndType endType, double gapDistance)
        {
            bool trytodo = true;
            Transaction tr = new Transaction(wall.Document, "aa");
            tr.Start();
            try
            {
                // An exception here is swallowed and leaves trytodo true, so the fallback is not
                // attempted. The transaction is still committed with any changes made before the
                // exception.
                trytodo = DisallowWallJoinsToOneEnd(wall, gapDistance, WallShorteningType.ShorthenOneEnd, endType);
            }
            catch
            {
            }
            tr.Commit();
            // False means no connection was found at that end. A wall that was unjoined earlier is
            // then shortened from its stored record, with a gap argument of 0, after the
            // transaction has been committed.
            if (trytodo == false && IsUnjoinAllowedFromTypesConfig(wall))
            {
                TryToDo(wall, 0, WallShorteningType.ShorthenOneEnd, endType);
            }
        }
        /// <summary>
        /// Same flow as ClickOnWallShorthen but in lengthen mode, in which the partner wall is the
        /// one shortened.
        /// </summary>
        internal void ClickOnWallLengthen(Wall wall, WallEndType endType, double gapDistance)
        {
            bool trytodo = true;
            Transaction tr = new Transaction(wall.Document, "aa");
            tr.Start();
            try
            {
                trytodo = DisallowWallJoinsToOneEnd(wall, gapDistance, WallShorteningType.LenthenOneEnd, endType);
            }
            catch
            {
            }
            tr.Commit();
            if (trytodo == false && IsUnjoinAllowedFromTypesConfig(wall))
            {
                TryToDo(wall, 0, WallShorteningType.LenthenOneEnd, endType);
            }
        }
        /// <summary>
        /// Reverses only through the wall's stored record, and only when its type allows unjoining;
        /// a wall with no record is left as it is.
        /// </summary>
        internal void ClickOnWallReverse(Wall wall, WallEndType endType)
        {
            WallJoinsConfiguration wjconfig = WallJoinsConfiguration.GetConfiguration();
            if (IsUnjoinAllowedFromTypesConfig(wall))
            {
                DisallowWallJoinsToOneEndReverse(wall, wjconfig.GapDistanceInFeet, WallShorteningType.ShorthenOneEnd, endType);
            }
        }
        /// <summary>
        /// Handles the connections found at one end of one wall and reports whether any were found.
        /// It returns false only when none were found and fromUser is true. Failures inside the
        /// handlers are swallowed and still count as success.
        /// </summary>
        public bool DisallowWallJoinsToOneEnd(Wall wall, double gapDistanceInFeet, WallShorteningType shorteningType, WallEndType endType, bool fromUser = true, bool useTypeConfig = true)
        {
            List<WallsToConnectJoin> wallsConnectionsJoinTypes = new List<WallsToConnectJoin>();

            // Only the given end is searched, so the list holds the connections of that one end.
            WallConnections.InvestigateWallsConnectionsOneEnd(ref wallsConnectionsJoinTypes, wall, endType);
            // The clicked end is disallowed before its connections are handled, when the type
            // allows it.
            if (IsUnjoinAllowedFromTypesConfig(wall))
            {
                WallUtilities.DisallowWallJoinAtEnd(wall, endType);

            }
            foreach (var item in wallsConnectionsJoinTypes)
            {
                try
                {
                    switch (item.connectionType)
                    {
                        case WallConnectionType.EndToEnd: ProceedEndToEndJT_OneEnd(item, gapDistanceInFeet, shorteningType, useTypeConfig); break;
                        case WallConnectionType.TType: ProceedTJT2(item, gapDistanceInFeet); break;

                        default: break;
                    }
                }
                catch
                {
                }
            }

            // With fromUser false, an empty result also returns true.
            if (wallsConnectionsJoinTypes.Count == 0 && fromUser == true)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// For a wall with no live connection at the end, lets the stored record shorten or
        /// lengthen it again; without a record nothing happens.
        /// </summary>
        private void TryToDo(Wall wall, double gapDistanceInFeet, WallShorteningType shorteningType, WallEndType endType)
        {
            WallEnds wallEnds = WallJoinsPersistance.GetWallJoinInformation(wall);
            if (wallEnds == null)
            {
                return;
            }
            wallEnds.LengthenOrShorthenAlreadyDisjoined(gapDistanceInFeet, shorteningType, endType, _commandData);
        }
        void DisallowWallJoinsToOneEndReverse(Wall wall, double gapDistanceInFeet, WallShorteningType shorteningType, WallEndType endType)
        {


            ProceedEndToEndJT_OneEndReverse(wall, gapDistanceInFeet, shorteningType, endType);


        }
        /// <summary>
        /// One-end form of the end-to-end handler, where the click mode, not the end types, decides
        /// which wall is shortened. ShorthenOneEnd shortens Wall0 and lengthens Wall1;
        /// LenthenOneEnd does the reverse. When useTypeConfig is set, the gap comes from the type
        /// of the wall being shortened.
        /// </summary>
        void ProceedEndToEndJT_OneEnd(WallsToConnectJoin wtc, double gapDistanceInFeet, WallShorteningType shorteningType, bool useTypeConfig)
        {
            bool isUnjoinAllowed = IsUnjoinAllowedFromTypesConfig(wtc.Wall0);
            bool isUnjoinAllowed2 = IsUnjoinAllowedFromTypesConfig(wtc.Wall1);
            if (isUnjoinAllowed == false && isUnjoinAllowed2 == false)
            {
                return;
            }

            WallEnds wall0WallEnds = WallJoinsPersistance.GetWallJoinInformation(wtc.Wall0);
            WallEnds wall1WallEnds = WallJoinsPersistance.GetWallJoinInformation(wtc.Wall1);
            if (wall0WallEnds == null)
            {
                wall0WallEnds = new WallEnds(wtc.Wall0);
            }
            if (wall1WallEnds == null)
            {
                wall1WallEnds = new WallEnds(wtc.Wall1);
            }

            WallEndInformation wallEnd0 = null;
            WallEndInformation wallEnd1 = null;

            switch (shorteningType)
            {
                case WallShorteningType.ShorthenOneEnd:
                    if (useTypeConfig)
                    {
                        gapDistanceInFeet = GetGapDistanceFromTypesConfig(wtc.Wall0, gapDistanceInFeet);
                    }
                    if (isUnjoinAllowed == true)
                    {
                        wallEnd0 = new WallEndInformation(MyGeometry.GetEndPoint(MyGeometry.GetLocationCurveCurve(wtc.Wall0), (int)wtc.Wall0EndType), wtc.Wall0EndType, true, false, gapDistanceInFeet);
                        MakeWallShorter(_commandData, wtc.Wall0, wtc.Wall1, (int)wtc.Wall0EndType, gapDistanceInFeet);
                    }
                    if (isUnjoinAllowed2 == true)
                    {
                        wallEnd1 = new WallEndInformation(MyGeometry.GetEndPoint(MyGeometry.GetLocationCurveCurve(wtc.Wall1), (int)wtc.Wall1EndType), wtc.Wall1EndType, false, true, gapDistanceInFeet);
                        MakeWallLonger(_commandData, wtc.Wall1, wtc.Wall0, (int)wtc.Wall1EndType);
                    }
                    break;
                case WallShorteningType.LenthenOneEnd:
                    if (useTypeConfig)
                    {
                        gapDistanceInFeet = GetGapDistanceFromTypesConfig(wtc.Wall1, gapDistanceInFeet);
                    }
                    if (isUnjoinAllowed2 == true)
                    {
                        wallEnd1 = new WallEndInformation(MyGeometry.GetEndPoint(MyGeometry.GetLocationCurveCurve(wtc.Wall1), (int)wtc.Wall1EndType), wtc.Wall1EndType, true, false, gapDistanceInFeet);
                        MakeWallShorter(_commandData, wtc.Wall1, wtc.Wall0, (int)wtc.Wall1EndType, gapDistanceInFeet);
                    }
                    if (isUnjoinAllowed == true)
                    {
                        wallEnd0 = new WallEndInformation(MyGeometry.GetEndPoint(MyGeometry.GetLocationCurveCurve(wtc.Wall0), (int)wtc.Wall0EndType), wtc.Wall0EndType, false, true, gapDistanceInFeet);
                        MakeWallLonger(_commandData, wtc.Wall0, wtc.Wall1, (int)wtc.Wall0EndType);
                    }
                    break;

                // Other modes move and record nothing, but the joins below are still disallowed
                // for walls whose type allows it.
                default: break;
            }
            // Here joins are cut after the geometry change, whereas ProceedEndToEndJT cuts them
            // before.
            if (isUnjoinAllowed == true)
            {
                WallUtilities.DisallowWallJoinAtEnd(wtc.Wall0, wtc.Wall0EndType);
            }
            if (isUnjoinAllowed2 == true)
            {
                WallUtilities.DisallowWallJoinAtEnd(wtc.Wall1, wtc.Wall1EndType);
            }

            if (wallEnd0 != null)
            {
                wallEnd0.AddJoiningWall(new IdWallEndType(wtc.Wall1.Id, wtc.Wall1EndType));
                wall0WallEnds.AddWallEndInformation(wallEnd0);
                WallJoinsPersistance.SetWallJoinInformation(wtc.Wall0, wall0WallEnds);
            }
            if (wallEnd1 != null)
            {
                wallEnd1.AddJoiningWall(new IdWallEndType(wtc.Wall0.Id, wtc.Wall0EndType));
                wall1WallEnds.AddWallEndInformation(wallEnd1);
                WallJoinsPersistance.SetWallJoinInformation(wtc.Wall1, wall1WallEnds);
            }


        }
        /// <summary>
        /// Reverses the stored state of one end through WallEnds.Reverse; a wall never treated
        /// before has no record and is skipped.
        /// </summary>
        void ProceedEndToEndJT_OneEndReverse(Wall wall, double gapDistanceInFeet, WallShorteningType shorteningType, WallEndType endType)
        {
            WallEnds wallEnds = WallJoinsPersistance.GetWallJoinInformation(wall);
            if (wallEnds == null)
            {
                return;
            }
            wallEnds.Reverse(endType, _commandData, false);

        }
        /// <summary>
        /// T-join handler for a single clicked end. The geometry matches ProceedTJT, but this
        /// handler does not check the type's unjoin rule or cut joins. That is left to
        /// DisallowWallJoinsToOneEnd, which cut only the clicked wall's end.
        /// </summary>
        void ProceedTJT2(WallsToConnectJoin wtc, double gapDistanceInFeet)
        {
            gapDistanceInFeet = GetGapDistanceFromTypesConfig(wtc.TTypeJoiner, gapDistanceInFeet);

            LocationCurve crv = MyGeometry.GetLocationCurve(wtc.TTypeJoiner);
            Plane wallSideFace1Plane, wallSideFace2Plane;
            WallUtilities.GetWallSideFacesPlanes(wtc.TTypeJoinsTo, out wallSideFace1Plane, out wallSideFace2Plane);

            XYZ intersectionTo, intersectionTo2;
            intersectionTo = MyGeometry.LinePlaneIntersection(wallSideFace1Plane.Normal, wallSideFace1Plane.Origin,
                MyGeometry.GetEndPoint(crv.Curve, (int)wtc.Wall0EndType), MyGeometry.GetEndPoint(crv.Curve, (int)wtc.Wall0EndType) + (crv.Curve as Line).Direction * 100);
            intersectionTo2 = MyGeometry.LinePlaneIntersection(wallSideFace2Plane.Normal, wallSideFace2Plane.Origin,
                MyGeometry.GetEndPoint(crv.Curve, (int)wtc.Wall0EndType), MyGeometry.GetEndPoint(crv.Curve, (int)wtc.Wall0EndType) + (crv.Curve as Line).Direction * 100);

            WallEnds wall0WallEnds = WallJoinsPersistance.GetWallJoinInformation(wtc.Wall0);
            WallEnds wall1WallEnds = WallJoinsPersistance.GetWallJoinInformation(wtc.Wall1);
            if (wall0WallEnds == null)
            {
                wall0WallEnds = new WallEnds(wtc.Wall0);
            }
            if (wall1WallEnds == null)
            {
                wall1WallEnds = new WallEnds(wtc.Wall1);
            }
            WallEndInformation wallEnd0;
            WallEndInformation wallEnd1;
            XYZ pointTo;
            // When the start moves, the face point nearer endpoint 1 is chosen and offset along
            // the direction by the gap. The end case below measures from endpoint 0 and offsets
            // with the negated direction.
            if (wtc.Wall0EndType == WallEndType.Start)
            {
                double realdist = intersectionTo.DistanceTo(MyGeometry.GetEndPoint(crv.Curve, 1));
                double realdist2 = intersectionTo2.DistanceTo(MyGeometry.GetEndPoint(crv.Curve, 1));
                if (realdist2 > realdist)
                {
                    pointTo = intersectionTo;

                    pointTo = intersectionTo + (crv.Curve as Line).Direction * gapDistanceInFeet;
                }
                else
                {
                    pointTo = intersectionTo2;

                    pointTo = intersectionTo2 + (crv.Curve as Line).Direction * gapDistanceInFeet;
                }
                wallEnd0 = new WallEndInformation(MyGeometry.GetEndPoint(crv.Curve, (int)wtc.Wall0EndType), wtc.Wall0EndType, true, false, gapDistanceInFeet);
                wallEnd1 = new WallEndInformation(null, wtc.Wall1EndType, false, false, -1);
                crv.Curve = _commandData.Application.Application.Create.NewLineBound(pointTo, MyGeometry.GetEndPoint(crv.Curve, 1));

            }
            else
            {
                double realdist = intersectionTo.DistanceTo(MyGeometry.GetEndPoint(crv.Curve, 0));
                double realdist2 = intersectionTo2.DistanceTo(MyGeometry.GetEndPoint(crv.Curve, 0));
                if (realdist2 > realdist)
                {
                    pointTo = intersectionTo;
                    pointTo = intersectionTo + (crv.Curve as Line).Direction.Negate() * gapDistanceInFeet;
                }
                else
                {
                    pointTo = intersectionTo2;
                    pointTo = intersectionTo2 + (crv.Curve as Line).Direction.Negate() * gapDistanceInFeet;
                }
                wallEnd0 = new WallEndInformation(MyGeometry.GetEndPoint(crv.Curve, (int)wtc.Wall0EndType), wtc.Wall0EndType, true, false, gapDistanceInFeet);
                wallEnd1 = new WallEndInformation(null, wtc.Wall1EndType, false, false, -1);
                crv.Curve = _commandData.Application.Application.Create.NewLineBound(MyGeometry.GetEndPoint(crv.Curve, 0), pointTo);

            }
            // The first save stores only the joiner's record, with its link to the through wall.
            wallEnd0.AddJoiningWall(new IdWallEndType(wtc.Wall1.Id, wtc.Wall1EndType));
            wall0WallEnds.AddWallEndInformation(wallEnd0);
            WallJoinsPersistance.SetWallJoinInformation(wtc.TTypeJoiner, wall0WallEnds);
            //new - to prevent reverse dos not work
            wallEnd0.AddJoiningWall(new IdWallEndType(wtc.Wall1.Id, wtc.Wall1EndType));
            // This pass links the through wall back to the joiner and saves both records.
            wallEnd1.AddJoiningWall(new IdWallEndType(wtc.Wall0.Id, wtc.Wall0EndType));
            wall0WallEnds.AddWallEndInformation(wallEnd0);
            wall1WallEnds.AddWallEndInformation(wallEnd1);
            WallJoinsPersistance.SetWallJoinInformation(wtc.TTypeJoiner, wall0WallEnds);
            WallJoinsPersistance.SetWallJoinInformation(wtc.TTypeJoinsTo, wall1WallEnds);


        }

        /// <summary>
        /// Reapplies the global gap to both ends of each selected wall that has a stored record,
        /// then saves the changed record; walls never treated are skipped.
        /// </summary>
        public void ChangeGapDistanceFromConfig(List<Wall> selectedWalls)
        {
            WallJoinsConfiguration wjconfig = WallJoinsConfiguration.GetConfiguration();
            Transaction tr = new Transaction(_commandData.Application.ActiveUIDocument.Document, "aa");
            // One Transaction object is started and committed again for each wall that has a
            // record.
            foreach (var wall in selectedWalls)
            {
                WallEnds wallendsinfo = WallJoinsPersistance.GetWallJoinInformation(wall);
                if (wallendsinfo != null)
                {
                    tr.Start();
                    try
                    {
                        wallendsinfo.ChangeGapDistanceBothEnds(wjconfig.GapDistanceInFeet, _commandData);
                        WallJoinsPersistance.SetWallJoinInformation(wall, wallendsinfo);
                    }
                    finally
                    {
                        // The commit runs even when the change throws; the exception then leaves
                        // the method and the remaining walls are not processed.
                        tr.Commit();
                    }
                }


            }

        }
        /// <summary>
        /// Same as ChangeGapDistanceFromConfig, but each wall's gap comes from its type rules with
        /// the global gap as default. Here an exception from the type lookup is not caught.
        /// </summary>
        public void ChangeGapDistanceFromTYPEConfig(List<Wall> selectedWalls)
        {
            WallJoinsConfiguration wjconfig = WallJoinsConfiguration.GetConfiguration();
            Transaction tr = new Transaction(_commandData.Application.ActiveUIDocument.Document, "aa");
            foreach (var wall in selectedWalls)
            {
                WallEnds wallendsinfo = WallJoinsPersistance.GetWallJoinInformation(wall);
                if (wallendsinfo != null)
                {
                    tr.Start();
                    try
                    {
                        double gapDistanceInFeet = _wallTypesConfig.GetGapDistanceForType(wall, wjconfig.GapDistanceInFeet);
                        wallendsinfo.ChangeGapDistanceBothEnds(gapDistanceInFeet, _commandData);
                        WallJoinsPersistance.SetWallJoinInformation(wall, wallendsinfo);
                    }
                    finally
                    {
                        tr.Commit();
                    }
                }


            }

        }

        /// <summary>
        /// Applies the given gap to both ends of one wall's record without starting a transaction,
        /// unlike the list versions above.
        /// </summary>
        public void ChangeGapDistanceFromConfigClick(Wall wall, double gap)
        {
            WallEnds wallendsinfo = WallJoinsPersistance.GetWallJoinInformation(wall);
            if (wallendsinfo != null)
            {
                wallendsinfo.ChangeGapDistanceBothEnds(gap, _commandData);
                WallJoinsPersistance.SetWallJoinInformation(wall, wallendsinfo);
            }

        }
    }
}
