/*
 * Tells whether two Revit walls are joined at a wall end and, if so, whether each wall's end meets
 * the other (end-to-end) or only one wall's end meets the other (T-type). It then collects such
 * pairs as WallsToConnectJoin entries. Every test reads LocationCurve.get_ElementsAtJoin for ends
 * 0 and 1 of each wall and compares element ids. The Investigate methods walk the joins at a
 * wall's ends, skip the wall itself and pairs already listed, and append an entry built by
 * ConnectingByEnds or ConnectingByEnds2. The caller's list is mutated in place across calls, and
 * the already-listed check keeps a pair from being added twice.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsLC.BID.WallJoins.Enums;
using PelreLia.Revit.BID.ExtentionsLC.Common;

namespace PelreLia.Revit.BID.ExtentionsLC.BID.WallJoins
{
    public class WallConnections
    {
        /// <summary>
        /// This indicates if walls are ending walls to each other.
        /// <returns>
        /// true if walls are ending to ending or ending to other wall middle.
        /// </returns>
        /// </summary>
        public static bool IsConnecting(Wall wall0, Wall wall1)
        {
            // The connection kind is worked out but dropped here; only the bool result reaches the
            // caller.
            WallConnectionType wtc = WallConnectionType.EndToEnd;

            return IsConnecting(wall0, wall1, out wtc);
        }

        /// <summary>
        /// This indicates if walls are ending walls to each other. It also
        /// tells how the walls are connected based on the passed enum type.
        /// wall0 - in question wall
        /// wall1 - connecting wall
        /// </summary>
        public static bool IsConnecting(Wall wall0, Wall wall1, out WallConnectionType wtc)
        {
            wtc = WallConnectionType.EndToEnd;

            // Both casts expect curve-based walls; a wall whose Location is not a LocationCurve
            // throws InvalidCastException here.
            LocationCurve LCW0 = (LocationCurve)wall0.Location;
            LocationCurve LCW1 = (LocationCurve)wall1.Location;

            // isEqual means wall1 appears at a join of one of wall0's ends; isnotEqual means wall0
            // appears at a join of one of wall1's ends.
            bool isEqual = false;
            bool isnotEqual = false;

            //get joined elements at each end of "wall0"
            // i == 0 start point
            // i == 1 end point
            for (int i = 0; i < 2; i++)
            {
                ElementArray ea = LCW0.get_ElementsAtJoin(i);
                foreach (Element item in ea)
                {
                    if (item.Id == wall1.Id)
                    {
                        isEqual = true;
                        // break leaves only the inner foreach, so the outer loop still goes on to
                        // check the other end.
                        break;
                    }
                }
            }

            // i == 0 start point
            // i == 1 end point
            for (int i = 0; i < 2; i++)
            {
                ElementArray ea = LCW1.get_ElementsAtJoin(i);
                foreach (Element item in ea)
                {
                    if (item.Id == wall0.Id)
                    {
                        isnotEqual = true;
                        break;
                    }
                }
            }

            // If both walls see each other at an end, it is end-to-end; if only one does, that
            // wall's end meets the other away from its ends, a T. For example, if wall0's end
            // touches the middle of wall1, then isEqual is true and isnotEqual is false, giving
            // TType.
            if (isEqual && isnotEqual)
            {
                wtc = WallConnectionType.EndToEnd;
                return true;
            }
            else if (isEqual || isnotEqual)
            {
                wtc = WallConnectionType.TType;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// For each end of wallInQuestion, adds one entry per joined wall that is also in
        /// explodeWalls (matched by integer id) and is not wallInQuestion itself. The pair must not
        /// already be listed, and ConnectingByEnds must confirm an end join. The recorded join
        /// point is wallInQuestion's end point at that end index.
        /// </summary>
        public static void InvestigateWallsConnections(List<WallsToConnectJoin> listWallsToConnect, Wall wallInQuestion, List<Wall> explodeWalls)
        {
            LocationCurve LCW0 = (LocationCurve)wallInQuestion.Location;

            for (int i = 0; i < 2; i++)
            {
                ElementArray ea = LCW0.get_ElementsAtJoin(i);

                foreach (Element item in ea)
                {
                    Wall wall = item as Wall;
                    if (wall != null)
                    {
                        foreach (Wall explodeW in explodeWalls)
                        {
                            if (explodeW.Id.IntegerValue == wall.Id.IntegerValue
                                && wallInQuestion.Id.IntegerValue != explodeW.Id.IntegerValue)
                            {
                                // The pair lookup ignores order, so (A,B) and (B,A) count as the
                                // same connection. A wall joined at both ends of wallInQuestion is
                                // therefore added only once, with the end point for i = 0.
                                bool found = false;
                                foreach (WallsToConnectJoin wallToConnect0 in listWallsToConnect)
                                {
                                    if ((wallToConnect0.Wall0Id == wallInQuestion.Id.IntegerValue && wallToConnect0.Wall1Id == explodeW.Id.IntegerValue) ||
                                        (wallToConnect0.Wall1Id == wallInQuestion.Id.IntegerValue && wallToConnect0.Wall0Id == explodeW.Id.IntegerValue))
                                    {
                                        found = true;
                                    }
                                }

                                int wallID;
                                int explodeID;
                                WallConnectionType wtc1;
                                Wall connects0;
                                Wall connectsTo0;
                                if (!found
                                    && ConnectingByEnds(wallInQuestion, explodeW,
                                    out wallID, out explodeID, out wtc1, out connects0, out connectsTo0))
                                {
                                    // connectsTo is passed before connector, the same argument
                                    // order ConnectingByEnds2 uses.
                                    listWallsToConnect.Add(new WallsToConnectJoin(
                                        wallInQuestion,
                                        explodeW,
                                        wallID,
                                        explodeID,
                                        MyGeometry.GetEndPoint(LCW0.Curve, i),
                                        wtc1, connectsTo0, connects0));
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Used in sweep walls, when sketch is ended on top of another wall.
        /// And we can get exception that not all walls are listed in the transaction.
        /// This method checks connected middle walls to exploded walls (matching Ids) and adds them to listWallsToConnect collection
        /// if it doesn't exists.
        /// </summary>
        public static void InvestigateWallsConnections2(
            List<WallsToConnectJoin> listWallsToConnect,
            Wall wallInQuestion,
            List<Wall> explodeWalls)
        {
            LocationCurve LCW0 = (LocationCurve)wallInQuestion.Location;

            for (int i = 0; i < 2; i++)
            {
                ElementArray ea = LCW0.get_ElementsAtJoin(i);

                foreach (Element item in ea)
                {
                    Wall wall = item as Wall;
                    // Every wall joined at either end is a candidate except wallInQuestion itself;
                    // no explodeWalls id match is applied here.
                    if (wall != null
                                && wallInQuestion.Id.IntegerValue != wall.Id.IntegerValue)
                    {
                        bool found = false;
                        foreach (WallsToConnectJoin wallToConnect0 in listWallsToConnect)
                        {
                            if ((wallToConnect0.Wall0Id == wallInQuestion.Id.IntegerValue && wallToConnect0.Wall1Id == wall.Id.IntegerValue) ||
                                (wallToConnect0.Wall1Id == wallInQuestion.Id.IntegerValue && wallToConnect0.Wall0Id == wall.Id.IntegerValue))
                            {
                                found = true;
                            }
                        }

                        int wallID;
                        int wallVarID;
                        WallConnectionType wtc1;
                        Wall connects0;
                        Wall connectsTo0;
                        if (!found
                           && ConnectingByEnds(wallInQuestion, wall, out wallID,
                           out wallVarID, out wtc1, out connects0, out connectsTo0))
                        {
                            listWallsToConnect.Add(new WallsToConnectJoin(
                                wallInQuestion,
                                wall,
                                wallID,
                                wallVarID,
                                MyGeometry.GetEndPoint(LCW0.Curve, i),
                                wtc1, connectsTo0, connects0));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Used in sweep walls, when sketch is ended on top of another wall.
        /// And we can get exception that not all walls are listed in the transaction.
        /// This method checks connected middle walls to existing walls in connectingWalls and adds them to
        /// connectingWalls collection if it doesn't exists in there.
        /// </summary>
        public static void InvestigateWallsConnections22(
            ref List<WallsToConnectJoin> connectingWalls,
            Wall wallInQuestion,
            List<Wall> allWalls)
        {
            // Duplicates are detected through IsConnectionEqualTo. Entries come from
            // ConnectingByEnds2, so their join point is XYZ.Zero, not a wall end point.
            LocationCurve LCW0 = MyGeometry.GetLocationCurve(wallInQuestion);

            for (int i = 0; i < 2; i++)
            {
                ElementArray ea = LCW0.get_ElementsAtJoin(i);

                foreach (Element item in ea)
                {
                    Wall wallVar = item as Wall;
                    if (wallVar != null
                                && wallVar.Id.IntegerValue != wallInQuestion.Id.IntegerValue)
                    {
                        if (wallVar != null && !connectingWalls.Any(x =>
                                               x.IsConnectionEqualTo(wallInQuestion, wallVar)))
                        {
                            WallsToConnectJoin wtcj = null;
                            if (ConnectingByEnds2(
                               wallInQuestion,
                               wallVar,
                               out wtcj))
                            {
                                connectingWalls.Add(wtcj);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Like InvestigateWallsConnections22 but inspects the join at one end only. The enum is
        /// cast to int and used directly as the join index, where 0 is the start and 1 is the end.
        /// </summary>
        public static void InvestigateWallsConnectionsOneEnd(
            ref List<WallsToConnectJoin> connectingWalls,
            Wall wallInQuestion,
            WallEndType endType)
        {
            LocationCurve LCW0 = MyGeometry.GetLocationCurve(wallInQuestion);

            ElementArray ea = LCW0.get_ElementsAtJoin((int)endType);

            foreach (Element item in ea)
            {
                Wall connectingWall = item as Wall;

                if (connectingWall != null && connectingWall.Id.IntegerValue != wallInQuestion.Id.IntegerValue)
                {
                    if (connectingWall != null && !connectingWalls.Any(x =>
                                           x.IsConnectionEqualTo(wallInQuestion, connectingWall)))
                    {
                        WallsToConnectJoin wtcj = null;

                        if (ConnectingByEnds2(
                           wallInQuestion,
                           connectingWall,
                           out wtcj))
                        {
                            connectingWalls.Add(wtcj);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs the same end-join test as IsConnecting, also reporting the end index at which each
        /// wall meets the other (-1 if none). For a T, it reports the wall that supplies the end
        /// (connector) and the wall met along its length (connectsTo); both stay null for EndToEnd.
        /// Because the loops keep going after a match, an index is the last end found: a wall
        /// joined to the other at both ends reports 1.
        /// </summary>
        public static bool ConnectingByEnds(Wall wall0, Wall wall1,
            out int wall0End, out int wall1End, out WallConnectionType wtc,
            out Wall connector, out Wall connectsTo)
        {
            connector = null;
            connectsTo = null;
            wtc = WallConnectionType.EndToEnd;

            wall0End = -1;
            wall1End = -1;

            LocationCurve LCW0 = (LocationCurve)wall0.Location;
            LocationCurve LCW1 = (LocationCurve)wall1.Location;

            bool wall0isConnectedOnEnd = false;
            bool wall1isConnectedOnEnd = false;

            //get joined elements at each end of "wall0"
            // i == 0 start point
            // i == 1 end point
            for (int i = 0; i < 2; i++)
            {
                ElementArray ea = LCW0.get_ElementsAtJoin(i);
                foreach (Element item in ea)
                {
                    if (item.Id == wall1.Id)
                    {
                        wall0End = i;
                        wall0isConnectedOnEnd = true;
                        break;
                    }
                }
            }

            // i == 0 start point
            // i == 1 end point
            for (int i = 0; i < 2; i++)
            {
                ElementArray ea = LCW1.get_ElementsAtJoin(i);
                foreach (Element item in ea)
                {
                    if (item.Id == wall0.Id)
                    {
                        wall1End = i;
                        wall1isConnectedOnEnd = true;
                        break;
                    }
                }
            }

            if (wall0isConnectedOnEnd && wall1isConnectedOnEnd)
            {
                wtc = WallConnectionType.EndToEnd;
                return true;
            }
            else if (wall0isConnectedOnEnd || wall1isConnectedOnEnd)
            {
                wtc = WallConnectionType.TType;

                //wall0 is connected to some wall mid point, wall0 is index 0
                if (wall0isConnectedOnEnd)
                {
                    connector = wall0;
                    connectsTo = wall1;
                }
                else
                {
                    connector = wall1;
                    connectsTo = wall0;
                }

                return true;
            }
            else
            {
                return false;
            }
        }

        //Used
        public static bool ConnectingByEnds2(Wall wall0, Wall wall1,
            out WallsToConnectJoin wtcj)
        {
            // Each end stays WallEndType.Invalid until the other wall is found in that end's join
            // list. A match at end 1 overwrites an earlier match at end 0.
            wtcj = null;

            WallEndType wallEnd0 = WallEndType.Invalid;

            WallEndType wallEnd1 = WallEndType.Invalid;

            for (int i = 0; i < 2; i++)
            {
                ElementArray ea_0 = ((LocationCurve)wall0.Location).get_ElementsAtJoin(i);

                if (ea_0.Cast<Element>().Any(e0 => e0.Id == wall1.Id))
                {
                    wallEnd0 = (WallEndType)i;
                }
            }

            for (int i = 0; i < 2; i++)
            {
                ElementArray ea_1 = ((LocationCurve)wall1.Location).get_ElementsAtJoin(i);

                if (ea_1.Cast<Element>().Any(e1 => e1.Id == wall0.Id))
                {
                    wallEnd1 = (WallEndType)i;
                }
            }

            // Classifies like ConnectingByEnds, with EndToEnd when both ends are set and TType
            // when only one is. The join point is left as XYZ.Zero.
            if (!wallEnd0.HasFlag(WallEndType.Invalid) &&
                !wallEnd1.HasFlag(WallEndType.Invalid))
            {
                wtcj = new WallsToConnectJoin(wall0, wall1,
                    wallEnd0, wallEnd1, XYZ.Zero, WallConnectionType.EndToEnd, null, null);

                return true;
            }
            else if (!wallEnd0.HasFlag(WallEndType.Invalid) ||
                !wallEnd1.HasFlag(WallEndType.Invalid))
            {
                if (!wallEnd0.HasFlag(WallEndType.Invalid))
                {
                    // wall0 supplies the end here, so it goes last as connector, after wall1 as
                    // connectsTo.
                    wtcj = new WallsToConnectJoin(wall0, wall1,
                        wallEnd0, wallEnd1, XYZ.Zero, WallConnectionType.TType, wall1, wall0);
                }
                else
                {
                    wtcj = new WallsToConnectJoin(wall0, wall1,
                        wallEnd0, wallEnd1, XYZ.Zero, WallConnectionType.TType, wall0, wall1);
                }

                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
