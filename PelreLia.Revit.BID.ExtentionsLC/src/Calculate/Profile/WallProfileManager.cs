/*
 * Extracts the outline of a Revit wall's exterior side face as a CurveArray, then sorts that
 * outline into top, bottom and side curves relative to the wall's location curve. Each profile
 * calculation works inside a SubTransaction, so callers must already have a Transaction open.
 * Inside it, the calculation deletes inserts and/or strips sweeps and reveals from the wall type,
 * regenerates, copies the face edges as curves and rolls the changes back. When every collected
 * edge is a straight line, IsCurveArrayRectangleAndJoinSegments merges collinear consecutive
 * pieces, and its non-empty result replaces the raw edges. The splitters classify the curves by
 * height against the Z of the location curve's start point and by position along the wall
 * direction, while smaller helpers find the highest and lowest tessellated points, averages and
 * endpoint equality. Nearly every method swallows exceptions and returns an empty or partly filled
 * result instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsLC.Common;

namespace PelreLia.Revit.BID.ExtentionsLC.Calculate.Profile
{
    /// <summary>
    /// Stateless set of static helpers; each method works only on its arguments and the Revit
    /// document reached through them.
    /// </summary>
    public static class WallProfileManager
    {
        #region Main Public Methods

        /// <summary>
        /// Retrieves the profile of the wall without openings.
        /// </summary>
        public static CurveArray GetProfile(Wall wall)
        {
            // Both public wrappers forward to calculations that start a SubTransaction on the
            // wall's document, so they can only be called while a Transaction is active there.
            return CalculateProfile(wall);
        }

        /// <summary>
        /// Retrieves the profile of the wall with openings.
        /// </summary>
        public static CurveArray GetProfileWithOpenings(Wall wall)
        {
            // Unlike GetProfile, the underlying calculation does not delete the wall's inserts
            // before reading the face.
            return CalculateProfileWithOpenings(wall);
        }

        #endregion Main Public Methods

        #region Profile Calculation Methods
/// <summary>
		/// Calculates the profile of the wall without openings.
		/// </summary>
		private static CurveArray CalculateProfile(Wall wall)
        {
            // Returned empty when any step fails or when the exterior face is neither planar nor
            // cylindrical.
            CurveArray profile = new CurveArray();
            try
            {
                // All four flags are true, so openings, shadows, embedded walls and shared
                // embedded inserts are all collected for deletion.
                IList<ElementId> inserts = wall.FindInserts(true, true, true, true);
                // A second set of the same edges, used only as input to the merge step below, so
                // that profile still holds the raw curves if the merged result is not taken.
                CurveArray edgeCurves = new CurveArray();
                // Every model change made below is temporary: the sub-transaction is rolled back
                // once the edges have been read. Starting it requires an enclosing Transaction on
                // the same document.
                SubTransaction subTransaction = new SubTransaction(wall.Document);
                subTransaction.Start();
                try
                {
                    // Deleting the inserts removes their cuts from the wall, so the exterior face
                    // is read as if the wall had none.
                    foreach (ElementId current in inserts)
                    {
                        Element elementById = ElementInfoCS.GetElement(wall.Document, current);
                        ElementInfoCS.DeleteElement(elementById);
                    }
                    // Clearing sweeps and reveals keeps their geometry out of the face outline.
                    // The change is made on the wall type, which all walls of that type share, and
                    // the rollback undoes it. Any failure here, such as a type whose compound
                    // structure is null, is ignored, and the face is then read with the sweeps
                    // still present.
                    try
                    {
                        CompoundStructure compoundStructure = wall.WallType.GetCompoundStructure();
                        compoundStructure.ClearWallSweeps(WallSweepType.Sweep);
                        compoundStructure.ClearWallSweeps(WallSweepType.Reveal);
                        wall.WallType.SetCompoundStructure(compoundStructure);
                    }
                    catch
                    {
                    }
                    // Without this regeneration, the face geometry read below would not yet
                    // reflect the deleted inserts and the changed wall type.
                    wall.Document.Regenerate();
                    // The wall is fetched again after regeneration before its exterior side faces
                    // are taken. An empty face list makes the index below throw, which sends
                    // control to the rollback in the catch.
                    Element element = ElementInfoCS.GetElement(wall.Document, wall.Id);
                    IList<Reference> sideFaces = HostObjectUtils.GetSideFaces(element as Wall, ShellLayerType.Exterior);
                    GeometryObject geometryObjectExterior = wall.GetGeometryObjectFromReference(sideFaces[0]);
                    // Only planar and cylindrical exterior faces are handled; any other face type
                    // leaves both arrays empty.
                    if (geometryObjectExterior is PlanarFace)
                    {
                        PlanarFace planarFace = geometryObjectExterior as PlanarFace;
                        if (planarFace.EdgeLoops != null && !planarFace.EdgeLoops.IsEmpty)
                        {
                            // Only the edges returned by MyGeometry.GetLongestEdgeLoop for the
                            // face's loops are used, not every loop of the face.
                            var edgeArr = MyGeometry.GetLongestEdgeLoop(planarFace.EdgeLoops);
                            foreach (Edge edge in edgeArr)
                            {
                                // Each edge is converted twice, so the two arrays hold separate
                                // curve objects. Both are filled before the rollback below removes
                                // the temporary state.
                                profile.Append(edge.AsCurve());
                                edgeCurves.Append(edge.AsCurve());
                            }
                        }
                    }
                    else if (geometryObjectExterior is CylindricalFace)
                    {
                        CylindricalFace cylindricalFace = geometryObjectExterior as CylindricalFace;
                        if (cylindricalFace.EdgeLoops != null && !cylindricalFace.EdgeLoops.IsEmpty)
                        {
                            var edgeArr = MyGeometry.GetLongestEdgeLoop(cylindricalFace.EdgeLoops);
                            foreach (Edge edge in edgeArr)
                            {
                                profile.Append(edge.AsCurve());
                                edgeCurves.Append(edge.AsCurve());
                            }
                        }
                    }
                    // Rolling back restores the deleted inserts and the original wall type. The
                    // status check skips the rollback if the sub-transaction is no longer in the
                    // Started state.
                    if (subTransaction.GetStatus() == TransactionStatus.Started)
                    {
                        subTransaction.RollBack();
                    }
                    // Regenerating again brings the model geometry back in line with the restored
                    // elements.
                    wall.Document.Regenerate();
                }
                catch (Exception)
                {
                    // On a failure after Start, the temporary changes are still undone. edgeCurves
                    // then holds whatever edges were collected before the failure, and the merge
                    // step still runs on them.
                    subTransaction.RollBack();
                    wall.Document.Regenerate();
                }

                // edgeCurves is passed by ref, but the merge only reads it, so the Line checks
                // that follow still see the raw edges.
                CurveArray joinedProfile = new CurveArray();
                // The merged outline replaces the raw edges whenever it has any curves and every
                // raw edge is a straight line, not only when it forms a rectangle (see the next
                // check). The raw edge curves are kept when merging produced nothing, for example
                // when fewer than four straight lines were found, or when an edge is not a line.
                if (IsCurveArrayRectangleAndJoinSegments(wall.Document.Application, ref edgeCurves, out joinedProfile) && edgeCurves.Cast<Curve>().All(c => c is Line))
                {
                    profile = joinedProfile;
                }
                if (joinedProfile.Size > 0 && edgeCurves.Cast<Curve>().All(c => c is Line))
                {
                    profile = joinedProfile;
                }
            }
            catch
            {
            }

            return profile;
        }

        /// <summary>
        /// Calculates the profile of the wall with openings.
        /// </summary>
        private static CurveArray CalculateProfileWithOpenings(Wall wall)
        {
            // Same steps as CalculateProfile, except that the inserts are not deleted, so the face
            // is read while the inserts are still in the model.
            CurveArray profile = new CurveArray();
            try
            {
                CurveArray edgeCurves = new CurveArray();
                SubTransaction subTransaction = new SubTransaction(wall.Document);
                subTransaction.Start();
                try
                {
                    try
                    {
                        // Only sweeps and reveals are removed. As in CalculateProfile, the type
                        // change is rolled back below and a failure here is ignored.
                        CompoundStructure compoundStructure = wall.WallType.GetCompoundStructure();
                        compoundStructure.ClearWallSweeps(WallSweepType.Sweep);
                        compoundStructure.ClearWallSweeps(WallSweepType.Reveal);
                        wall.WallType.SetCompoundStructure(compoundStructure);
                    }
                    catch
                    {
                    }
                    // Regeneration is needed so that the face reflects the stripped wall type
                    // before it is read.
                    wall.Document.Regenerate();
                    Element element = ElementInfoCS.GetElement(wall.Document, wall.Id);
                    IList<Reference> sideFaces = HostObjectUtils.GetSideFaces(element as Wall, ShellLayerType.Exterior);
                    // An empty side-face list makes this index throw and routes control to the
                    // rollback in the catch.
                    GeometryObject geometryObjectExterior = wall.GetGeometryObjectFromReference(sideFaces[0]);
                    if (geometryObjectExterior is PlanarFace)
                    {
                        PlanarFace planarFace = geometryObjectExterior as PlanarFace;
                        if (planarFace.EdgeLoops != null && !planarFace.EdgeLoops.IsEmpty)
                        {
                            // As in CalculateProfile, only the edges returned by
                            // GetLongestEdgeLoop are taken.
                            var edgeArr = MyGeometry.GetLongestEdgeLoop(planarFace.EdgeLoops);
                            foreach (Edge edge in edgeArr)
                            {
                                profile.Append(edge.AsCurve());
                                edgeCurves.Append(edge.AsCurve());
                            }
                        }
                    }
                    else if (geometryObjectExterior is CylindricalFace)
                    {
                        CylindricalFace cylindricalFace = geometryObjectExterior as CylindricalFace;
                        if (cylindricalFace.EdgeLoops != null && !cylindricalFace.EdgeLoops.IsEmpty)
                        {
                            var edgeArr = MyGeometry.GetLongestEdgeLoop(cylindricalFace.EdgeLoops);
                            foreach (Edge edge in edgeArr)
                            {
                                profile.Append(edge.AsCurve());
                                edgeCurves.Append(edge.AsCurve());
                            }
                        }
                    }
                    // Undoes the wall type change; the following Regenerate restores the model
                    // geometry.
                    if (subTransaction.GetStatus() == TransactionStatus.Started)
                    {
                        subTransaction.RollBack();
                    }
                    wall.Document.Regenerate();
                }
                catch (Exception)
                {
                    subTransaction.RollBack();
                    wall.Document.Regenerate();
                }

                CurveArray joinedProfile = new CurveArray();
                // The same replacement rule as in CalculateProfile applies: a non-empty merged
                // result wins over the raw edges when every raw edge is a line.
                if (IsCurveArrayRectangleAndJoinSegments(wall.Document.Application, ref edgeCurves, out joinedProfile) && edgeCurves.Cast<Curve>().All(c => c is Line))
                {
                    profile = joinedProfile;
                }
                if (joinedProfile.Size > 0 && edgeCurves.Cast<Curve>().All(c => c is Line))
                {
                    profile = joinedProfile;
                }
            }
            catch
            {
            }

            return profile;
        }

        /// <summary>
        /// Calculates the profile of the wall with openings for wall split.
        /// </summary>
        public static CurveArray CalculateProfileWithOpeningsWallSplit(Wall wall)
        {
            // Differs from CalculateProfile only in reading every edge loop of the exterior face
            // instead of the single loop chosen by GetLongestEdgeLoop. The inserts are deleted
            // first here as well.
            CurveArray profile = new CurveArray();
            try
            {
                IList<ElementId> inserts = wall.FindInserts(true, true, true, true);
                CurveArray edgeCurves = new CurveArray();
                SubTransaction subTransaction = new SubTransaction(wall.Document);
                subTransaction.Start();
                try
                {
                    foreach (ElementId current in inserts)
                    {
                        Element elementById = ElementInfoCS.GetElement(wall.Document, current);
                        ElementInfoCS.DeleteElement(elementById);
                    }
                    try
                    {
                        CompoundStructure compoundStructure = wall.WallType.GetCompoundStructure();
                        compoundStructure.ClearWallSweeps(WallSweepType.Sweep);
                        compoundStructure.ClearWallSweeps(WallSweepType.Reveal);
                        wall.WallType.SetCompoundStructure(compoundStructure);
                    }
                    catch
                    {
                    }
                    wall.Document.Regenerate();
                    Element element = ElementInfoCS.GetElement(wall.Document, wall.Id);
                    IList<Reference> sideFaces = HostObjectUtils.GetSideFaces(element as Wall, ShellLayerType.Exterior);
                    GeometryObject geometryObjectExterior = wall.GetGeometryObjectFromReference(sideFaces[0]);
                    if (geometryObjectExterior is PlanarFace)
                    {
                        PlanarFace planarFace = geometryObjectExterior as PlanarFace;
                        if (planarFace.EdgeLoops != null && !planarFace.EdgeLoops.IsEmpty)
                        {
                            // The edges of all loops are appended into one array, one loop after
                            // another, with no marker where a loop ends.
                            foreach (EdgeArray edgeLoop in planarFace.EdgeLoops)
                            {
                                foreach (Edge edge in edgeLoop)
                                {
                                    profile.Append(edge.AsCurve());
                                    edgeCurves.Append(edge.AsCurve());
                                }
                            }
                        }
                    }
                    else if (geometryObjectExterior is CylindricalFace)
                    {
                        CylindricalFace cylindricalFace = geometryObjectExterior as CylindricalFace;
                        if (cylindricalFace.EdgeLoops != null && !cylindricalFace.EdgeLoops.IsEmpty)
                        {
                            foreach (EdgeArray edgeLoop in cylindricalFace.EdgeLoops)
                            {
                                foreach (Edge edge in edgeLoop)
                                {
                                    profile.Append(edge.AsCurve());
                                    edgeCurves.Append(edge.AsCurve());
                                }
                            }
                        }
                    }
                    // Rolls back the insert deletion and the wall type change before the merge
                    // step runs on the collected curves.
                    if (subTransaction.GetStatus() == TransactionStatus.Started)
                    {
                        subTransaction.RollBack();
                    }
                    wall.Document.Regenerate();
                }
                catch (Exception)
                {
                    subTransaction.RollBack();
                    wall.Document.Regenerate();
                }

                CurveArray joinedProfile = new CurveArray();
                // Merging works per connected set of lines, so separate loops stay separate sets
                // in the joined result. As in CalculateProfile, it is used only when every raw edge is a line.
                if (IsCurveArrayRectangleAndJoinSegments(wall.Document.Application, ref edgeCurves, out joinedProfile) && edgeCurves.Cast<Curve>().All(c => c is Line))
                {
                    profile = joinedProfile;
                }
                if (joinedProfile.Size > 0 && edgeCurves.Cast<Curve>().All(c => c is Line))
                {
                    profile = joinedProfile;
                }
            }
            catch
            {
            }

            return profile;
        }

        #endregion Profile Calculation Methods

        #region Top Curve Methods

        /// <summary>
        /// Returns the profile curves taken as the top: a curve qualifies when its start point is
        /// at or above the Z of the wall location curve's start, and the intersection helper
        /// reports no contact with a reference line. That line is unbound, passes through the
        /// location curve's start projected onto lcFacePlane, and runs along the location curve's
        /// direction, so curves touching it are excluded. On an exception, the curves found so far
        /// are returned.
        /// </summary>
        public static List<Curve> GetTopCurves(Document doc, CurveArray profile, Wall wall, Plane lcFacePlane)
        {
            List<Curve> topCurves = new List<Curve>();
            try
            {
                Line intWallLocationLine = doc.Application.Create.NewLineUnbound(MyGeometry.PointProjectionOnPlane(lcFacePlane.Normal, lcFacePlane.Origin, MyGeometry.GetEndPoint(MyGeometry.GetLocationCurveCurve(wall), 0)), MyGeometry.GetVectorOfCurve(MyGeometry.GetLocationCurveCurve(wall)));

                // The threshold is the Z of the location curve's start point, not the highest
                // point of the profile. Example: with that start at Z 0, a horizontal edge at Z 3
                // passes (3 >= 0) and is kept if it does not touch the reference line.
                double profileMaxZ = MyGeometry.GetEndPoint(MyGeometry.GetLocationCurveCurve(wall), 0).Z;
                foreach (Curve pCurve in profile)
                {
                    // Only the start point is compared, so a curve that begins below the threshold
                    // and rises above it is rejected.
                    if (MyGeometry.GetEndPoint(pCurve, 0).Z >= profileMaxZ)
                    {
                        if (!MyGeometry.IsCurvesIntersectingInAnyWay(pCurve, intWallLocationLine))
                        {
                            topCurves.Add(pCurve);
                        }
                    }
                }
            }
            catch
            {
            }
            return topCurves;
        }

        /// <summary>
        /// Same selection as GetTopCurves, but every curve not chosen as a top curve is appended to
        /// profileWithoutTopCurves. Each profile curve therefore lands in exactly one of the two
        /// outputs, unless an exception stops the loop.
        /// </summary>
        public static List<Curve> GetTopCurvesReturnWhatsLeftOfProfile(Document doc, CurveArray profile, Wall wall, Plane lcFacePlane, out CurveArray profileWithoutTopCurves)
        {
            List<Curve> topCurves = new List<Curve>();
            profileWithoutTopCurves = new CurveArray();
            try
            {
                Line intWallLocationLine = doc.Application.Create.NewLineUnbound(MyGeometry.PointProjectionOnPlane(lcFacePlane.Normal, lcFacePlane.Origin, MyGeometry.GetEndPoint(MyGeometry.GetLocationCurveCurve(wall), 0)), MyGeometry.GetVectorOfCurve(MyGeometry.GetLocationCurveCurve(wall)));

                double profileMaxZ = MyGeometry.GetEndPoint(MyGeometry.GetLocationCurveCurve(wall), 0).Z;
                foreach (Curve pCurve in profile)
                {
                    if (MyGeometry.GetEndPoint(pCurve, 0).Z >= profileMaxZ)
                    {
                        if (!MyGeometry.IsCurvesIntersectingInAnyWay(pCurve, intWallLocationLine))
                        {
                            topCurves.Add(pCurve);
                        }
                        else
                        {
                            // Curves at or above the threshold that touch the reference line count
                            // as part of the remaining profile.
                            profileWithoutTopCurves.Append(pCurve);
                        }
                    }
                    else
                    {
                        profileWithoutTopCurves.Append(pCurve);
                    }
                }
            }
            catch
            {
            }
            return topCurves;
        }

        /// <summary>
        /// Splits profile into two side curves and the two chains between them. It returns the
        /// chain with the larger summed mid-height and passes the other chain out through
        /// profileBottomCurves. The side curves are the ones whose midpoints, projected onto the
        /// wall line, lie farthest from the location curve's midpoint, one in each direction. The
        /// chain split assumes the curves are stored in loop order. On an exception, an empty list
        /// is returned, and the out values keep whatever was added before the failure.
        /// </summary>
        public static List<Curve> GetProfileSides(Document doc, CurveArray profile, Wall wall, Plane lcFacePlane, out List<Curve> profileBottomCurves, out CurveArray profileSideCurves, XYZ leftDir)
        {
            List<Curve> topCurves = new List<Curve>();
            profileBottomCurves = new List<Curve>();
            profileSideCurves = new CurveArray();

            List<Curve> curvz = new List<Curve>();
            try
            {
                // This reference line passes through the location curve's start point itself,
                // without the plane projection used by the top-curve methods.
                XYZ wallVectorNormal = MyGeometry.GetVectorOfCurve(MyGeometry.GetLocationCurveCurve(wall));
                Line intWallLocationLine = doc.Application.Create.NewLineUnbound(MyGeometry.GetEndPoint(MyGeometry.GetLocationCurveCurve(wall), 0), wallVectorNormal);
                XYZ wallLocationMiddlePoint = MyGeometry.GetMiddlePointOfCurve(MyGeometry.GetLocationCurveCurve(wall));

                // Starting at double.MinValue means the first curve found on each side is always
                // taken. Because the test is >=, a later curve at the same distance replaces an
                // earlier one.
                double currentLeftDistanceCloser = double.MinValue;
                double currentRightDistanceCloser = double.MinValue;
                Curve currentLeftSideCurve = null;
                Curve currentRightSideCurve = null;
                foreach (Curve pCurve in profile)
                {
                    curvz.Add(pCurve);
                    // A null projection leaves the curve out of the side search, but the curve is
                    // still recorded in curvz and takes part in the chain split.
                    XYZ proj = MyGeometry.GetPointProjected(intWallLocationLine, MyGeometry.GetMiddlePointOfCurve(pCurve));
                    if (proj != null)
                    {
                        XYZ orient = MyGeometry.GetVector(wallLocationMiddlePoint, proj);
                        // A projection counts as the left side when the vector from the wall
                        // midpoint to it matches the line direction; every other projection goes
                        // to the right group.
                        if (orient.IsAlmostEqualTo(intWallLocationLine.Direction))
                        {
                            if (wallLocationMiddlePoint.DistanceTo(proj) >= currentLeftDistanceCloser)
                            {
                                currentLeftDistanceCloser = wallLocationMiddlePoint.DistanceTo(proj);
                                currentLeftSideCurve = pCurve;
                            }
                        }
                        else
                        {
                            if (wallLocationMiddlePoint.DistanceTo(proj) >= currentRightDistanceCloser)
                            {
                                currentRightDistanceCloser = wallLocationMiddlePoint.DistanceTo(proj);
                                currentRightSideCurve = pCurve;
                            }
                        }
                    }
                }

                int idxOfLeft;
                int idxOFRight;
                // Indices are found by endpoint equality, so the first curve in curvz with the
                // same start and end points is the one used.
                idxOfLeft = curvz.FindIndex(x => WallProfileManager.IsCurvesEqual(x, currentLeftSideCurve));
                idxOFRight = curvz.FindIndex(x => WallProfileManager.IsCurvesEqual(x, currentRightSideCurve));

                List<Curve> tempSide = new List<Curve>();
                // The chain split is skipped only when both indices are 0.
                if (idxOfLeft != 0 || idxOFRight != 0)
                {
                    // The curves outside the two side indices form one chain, and those between
                    // them form the other. Example with six curves, left at 1 and right at 4:
                    // indices 0 and 5 go to tempSide, and 2 and 3 go to profileBottomCurves. With
                    // left at 4 and right at 1, the assignment is reversed.
                    for (int i = 0; i < curvz.Count; i++)
                    {
                        if (i != idxOfLeft && i != idxOFRight)
                        {
                            if (idxOFRight > idxOfLeft)
                            {
                                if (i > idxOFRight || i < idxOfLeft)
                                {
                                    tempSide.Add(curvz[i]);
                                }
                                else if (i > idxOfLeft || i < idxOFRight)
                                {
                                    profileBottomCurves.Add(curvz[i]);
                                }
                            }
                            else
                            {
                                if (i > idxOfLeft || i < idxOFRight)
                                {
                                    profileBottomCurves.Add(curvz[i]);
                                }
                                else if (i > idxOFRight || i < idxOfLeft)
                                {
                                    tempSide.Add(curvz[i]);
                                }
                            }
                        }
                    }
                }

                // The chain with the larger sum of curve mid-heights becomes tempSide, which is
                // returned as the upper chain. Sums rather than means are compared, so the number
                // of curves in a chain also affects the outcome. Example: one curve at average Z 3
                // against two curves at 0 and 0.5 gives 3 > 0.5, so the single curve stays in
                // tempSide.
                var tempSideZSum = tempSide.Sum(x => WallProfileManager.AverageZOfCurve(x));
                var botttomSideZSum = profileBottomCurves.Sum(x => WallProfileManager.AverageZOfCurve(x));
                if (tempSideZSum < botttomSideZSum)
                {
                    var temp = tempSide;
                    tempSide = profileBottomCurves;
                    profileBottomCurves = temp;
                }
                // The left side curve is appended first, then the right one.
                profileSideCurves.Append(curvz[idxOfLeft]);
                profileSideCurves.Append(curvz[idxOFRight]);

                return tempSide;
            }
            catch
            {
            }
            return topCurves;
        }

        /// <summary>
        /// Variant of GetProfileSides that takes the profile from wallsProfile and the wall
        /// direction from MyGeometry.GetVectorOfElementLocationLine. It handles three-curve
        /// profiles separately. It then maps the resulting chains onto
        /// wallsProfile.ProfileWithOpenings through RecalculateProfileBottomCurves.
        /// </summary>
        public static List<Curve> GetProfileSidesREF(Document doc, Wall wall, WallProfile wallsProfile, out List<Curve> profileBottomCurves, out CurveArray profileSideCurves, XYZ leftDir)
        {
            CurveArray profile = wallsProfile.Profile;

            List<Curve> topCurves = new List<Curve>();
            profileBottomCurves = new List<Curve>();
            profileSideCurves = new CurveArray();

            List<Curve> curvz = new List<Curve>();
            try
            {
                XYZ wallVectorNormal = MyGeometry.GetVectorOfElementLocationLine(wall);
                Line intWallLocationLine = doc.Application.Create.NewLineUnbound(MyGeometry.GetEndPoint(MyGeometry.GetLocationCurveCurve(wall), 0), wallVectorNormal);
                XYZ wallLocationMiddlePoint = MyGeometry.GetMiddlePointOfCurve(MyGeometry.GetLocationCurveCurve(wall));

                double currentLeftDistanceCloser = double.MinValue;
                double currentRightDistanceCloser = double.MinValue;
                Curve currentLeftSideCurve = null;
                Curve currentRightSideCurve = null;
                foreach (Curve pCurve in profile)
                {
                    curvz.Add(pCurve);
                    XYZ proj = MyGeometry.GetPointProjected(intWallLocationLine, MyGeometry.GetMiddlePointOfCurve(pCurve));
                    if (proj != null)
                    {
                        XYZ orient = MyGeometry.GetVector(wallLocationMiddlePoint, proj);
                        if (orient.IsAlmostEqualTo(intWallLocationLine.Direction))
                        {
                            if (wallLocationMiddlePoint.DistanceTo(proj) >= currentLeftDistanceCloser)
                            {
                                currentLeftDistanceCloser = wallLocationMiddlePoint.DistanceTo(proj);
                                currentLeftSideCurve = pCurve;
                            }
                        }
                        else
                        {
                            if (wallLocationMiddlePoint.DistanceTo(proj) >= currentRightDistanceCloser)
                            {
                                currentRightDistanceCloser = wallLocationMiddlePoint.DistanceTo(proj);
                                currentRightSideCurve = pCurve;
                            }
                        }
                    }
                }

                List<Curve> tempSide = new List<Curve>();
                // A three-curve profile gets a single side curve: the left one, unless the left
                // one was not found or the right one is a vertical line.
                if (profile.Size == 3)
                {
                    int idxOfLeft = -1;
                    int idxOFRight = -1;
                    if (currentLeftSideCurve != null)
                    {
                        // The lookups are guarded, so a failed comparison leaves the index at -1
                        // instead of abandoning the method.
                        try
                        { idxOfLeft = curvz.FindIndex(x => WallProfileManager.IsCurvesEqual(x, currentLeftSideCurve)); }
                        catch
                        {
                        }
                    }
                    if (currentRightSideCurve != null)
                    {
                        try
                        { idxOFRight = curvz.FindIndex(x => WallProfileManager.IsCurvesEqual(x, currentRightSideCurve)); }
                        catch
                        {
                        }
                    }

                    bool trueBack = true;
                    if (idxOfLeft == -1)
                    {
                        trueBack = false;
                    }
                    // A right index of -1 makes the indexer throw; the catch then leaves the flag
                    // as it was.
                    try
                    {
                        Line checker = profile[idxOFRight] as Line;
                        if (checker != null)
                        {
                            // A right curve running straight along Z, up or down, is used as the
                            // side curve instead of the left one.
                            if (checker.Direction.IsAlmostEqualTo(XYZ.BasisZ) || checker.Direction.IsAlmostEqualTo(XYZ.BasisZ.Negate()))
                            {
                                trueBack = false;
                            }
                        }
                    }
                    catch
                    {
                    }

                    int idxOFLCSide = idxOfLeft;
                    if (trueBack == false)
                    {
                        idxOFLCSide = idxOFRight;
                    }

                    // The two remaining curves are assigned in index order, lower index to
                    // tempSide, before the height swap decides their final roles. Example: a side
                    // curve at index 2 puts curve 0 in tempSide and curve 1 in
                    // profileBottomCurves; if curve 0 has the lower average Z, they swap.
                    if (idxOFLCSide == 0)
                    {
                        tempSide.Add(curvz[1]);
                        profileBottomCurves.Add(curvz[2]);
                    }
                    else if (idxOFLCSide == 1)
                    {
                        tempSide.Add(curvz[0]);
                        profileBottomCurves.Add(curvz[2]);
                    }
                    else if (idxOFLCSide == 2)
                    {
                        tempSide.Add(curvz[0]);
                        profileBottomCurves.Add(curvz[1]);
                    }

                    var tempSideZSum = tempSide.Sum(x => WallProfileManager.AverageZOfCurve(x));
                    var botttomSideZSum = profileBottomCurves.Sum(x => WallProfileManager.AverageZOfCurve(x));
                    if (tempSideZSum < botttomSideZSum)
                    {
                        var temp = tempSide;
                        tempSide = profileBottomCurves;
                        profileBottomCurves = temp;
                    }

                    // In the three-curve case only the bottom chain is remapped; in the general
                    // case below, both chains are.
                    profileBottomCurves = RecalculateProfileBottomCurves(wallsProfile, profileBottomCurves, doc);
                    // Only one side curve is reported for a three-curve profile.
                    profileSideCurves.Append(curvz[idxOFLCSide]);
                    return tempSide;
                }

                // General case, with the same index and chain logic as GetProfileSides.
                int idxOfLeft2;
                int idxOFRight2;
                idxOfLeft2 = curvz.FindIndex(x => WallProfileManager.IsCurvesEqual(x, currentLeftSideCurve));
                idxOFRight2 = curvz.FindIndex(x => WallProfileManager.IsCurvesEqual(x, currentRightSideCurve));

                if (idxOfLeft2 != 0 || idxOFRight2 != 0)
                {
                    for (int i = 0; i < curvz.Count; i++)
                    {
                        if (i != idxOfLeft2 && i != idxOFRight2)
                        {
                            if (idxOFRight2 > idxOfLeft2)
                            {
                                if (i > idxOFRight2 || i < idxOfLeft2)
                                {
                                    tempSide.Add(curvz[i]);
                                }
                                else if (i > idxOfLeft2 || i < idxOFRight2)
                                {
                                    profileBottomCurves.Add(curvz[i]);
                                }
                            }
                            else
                            {
                                if (i > idxOfLeft2 || i < idxOFRight2)
                                {
                                    profileBottomCurves.Add(curvz[i]);
                                }
                                else if (i > idxOFRight2 || i < idxOfLeft2)
                                {
                                    tempSide.Add(curvz[i]);
                                }
                            }
                        }
                    }
                }

                var tempSideZSum2 = tempSide.Sum(x => WallProfileManager.AverageZOfCurve(x));
                var botttomSideZSum2 = profileBottomCurves.Sum(x => WallProfileManager.AverageZOfCurve(x));
                if (tempSideZSum2 < botttomSideZSum2)
                {
                    var temp = tempSide;
                    tempSide = profileBottomCurves;
                    profileBottomCurves = temp;
                }

                // Both chains are remapped onto ProfileWithOpenings, so their curve counts can
                // differ from the ones selected above.
                profileBottomCurves = RecalculateProfileBottomCurves(wallsProfile, profileBottomCurves, doc);
                tempSide = RecalculateProfileBottomCurves(wallsProfile, tempSide, doc);
                profileSideCurves.Append(curvz[idxOfLeft2]);
                profileSideCurves.Append(curvz[idxOFRight2]);

                return tempSide;
            }
            catch
            {
            }
            return topCurves;
        }

        /// <summary>
        /// When the plain and with-openings profiles differ in size, each selected curve is
        /// replaced by every curve of ProfileWithOpenings that Revit's Curve.Intersect reports as
        /// Equal to it. Otherwise the input list itself is returned unchanged. A with-openings
        /// curve equal to two input curves is added twice, and one that matches none is left out.
        /// If an exception occurs during matching, the partly built list is returned.
        /// </summary>
        private static List<Curve> RecalculateProfileBottomCurves(WallProfile wallsProfile, List<Curve> profileBottomCurves, Document doc)
        {
            List<Curve> newBottomProfile = profileBottomCurves;
            try
            {
                if (wallsProfile.Profile.Size != wallsProfile.ProfileWithOpenings.Size)
                {
                    newBottomProfile = new List<Curve>();
                    foreach (Curve allCurve in wallsProfile.ProfileWithOpenings)
                    {
                        foreach (var botCurve in profileBottomCurves)
                        {
                            var interRes = allCurve.Intersect(botCurve);
                            if (interRes == SetComparisonResult.Equal)
                            {
                                newBottomProfile.Add(allCurve);
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            return newBottomProfile;
        }

        /// <summary>
        /// Mean of the two endpoint Z values; for example, endpoints at Z 0 and 3 give 1.5. A null
        /// curve or a failing endpoint lookup gives 0, which callers then sum like any real height.
        /// </summary>
        public static double AverageZOfCurve(Curve c)
        {
            try
            {
                if (c != null)
                {
                    return (MyGeometry.GetEndPoint(c, 0).Z + MyGeometry.GetEndPoint(c, 1).Z) / 2;
                }
            }
            catch
            {
            }
            return 0;
        }

        /// <summary>
        /// Three-way split against the same projected reference line and threshold as GetTopCurves.
        /// Here a curve enters the top test when either of its endpoints reaches the threshold.
        /// Curves that touch the line go to profileBottomCurves if the helper reports them as a
        /// subset of or equal to it, or if both ends are at or below the threshold; otherwise they
        /// go to profileSideCurves. Curves entirely below the threshold also go to the bottom.
        /// </summary>
        public static List<Curve> GetTopCurvesReturnWhatsLeftOfProfile(Document doc, CurveArray profile, Wall wall, Plane lcFacePlane, out CurveArray profileBottomCurves, out CurveArray profileSideCurves)
        {
            List<Curve> topCurves = new List<Curve>();
            profileBottomCurves = new CurveArray();
            profileSideCurves = new CurveArray();
            try
            {
                Line intWallLocationLine = doc.Application.Create.NewLineUnbound(MyGeometry.PointProjectionOnPlane(lcFacePlane.Normal, lcFacePlane.Origin, MyGeometry.GetEndPoint(MyGeometry.GetLocationCurveCurve(wall), 0)), MyGeometry.GetVectorOfCurve(MyGeometry.GetLocationCurveCurve(wall)));

                double profileMaxZ = MyGeometry.GetEndPoint(MyGeometry.GetLocationCurveCurve(wall), 0).Z;
                foreach (Curve pCurve in profile)
                {
                    if (MyGeometry.GetEndPoint(pCurve, 0).Z >= profileMaxZ || MyGeometry.GetEndPoint(pCurve, 1).Z >= profileMaxZ)
                    {
                        if (!MyGeometry.IsCurvesIntersectingInAnyWay(pCurve, intWallLocationLine))
                        {
                            topCurves.Add(pCurve);
                        }
                        else
                        {
                            // Example with the threshold at Z 0: an edge from Z 0 to Z 3 that
                            // touches the line without lying along it has an end above 0, so it
                            // becomes a side curve. An edge lying along the line becomes a bottom
                            // curve.
                            if (MyGeometry.IsCurvesIntersectingInSubsetOrEqual(pCurve, intWallLocationLine))
                            {
                                profileBottomCurves.Append(pCurve);
                            }
                            else if (MyGeometry.GetEndPoint(pCurve, 0).Z <= profileMaxZ && MyGeometry.GetEndPoint(pCurve, 1).Z <= profileMaxZ)
                            {
                                profileBottomCurves.Append(pCurve);
                            }
                            else
                            {
                                profileSideCurves.Append(pCurve);
                            }
                        }
                    }
                    else
                    {
                        profileBottomCurves.Append(pCurve);
                    }
                }
            }
            catch
            {
            }
            return topCurves;
        }

        /// <summary>
        /// Finds the highest tessellated points of profile. A new dictionary entry is added each
        /// time a higher Z appears, so keys arrive in increasing order, and the point list of the
        /// last enumerated entry is returned. A corner shared by two curves is tessellated from
        /// both, so it can appear twice. A null or empty profile gives an empty list.
        /// </summary>
        public static List<XYZ> GetMaxZProfilePoints(CurveArray profile)
        {
            List<XYZ> maxPointsZOrientedList = new List<XYZ>();
            try
            {
                double maxZCoord = double.MinValue;
                Dictionary<double, List<XYZ>> maxPointsZOriented = new Dictionary<double, List<XYZ>>();
                if (profile != null)
                {
                    foreach (Curve c in profile)
                    {
                        if (c != null)
                        {
                            try
                            {
                                foreach (XYZ p in c.Tessellate())
                                {
                                    if (p != null)
                                    {
                                        if (p.Z > maxZCoord)
                                        {
                                            maxZCoord = p.Z;
                                            // Add cannot collide here, because each new key is
                                            // strictly greater than every earlier one.
                                            maxPointsZOriented.Add(p.Z, new List<XYZ>() { p });
                                        }
                                        //ako je ista  dodaj na max
                                        else if (p.Z == maxZCoord)
                                        {
                                            // The equality test is exact, so a point only a
                                            // rounding error below the current maximum is dropped
                                            // rather than grouped with it.
                                            maxPointsZOriented[p.Z].Add(p);
                                        }
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }
                    }

                    if (maxPointsZOriented.Count > 0)
                    {
                        var maxxx = maxPointsZOriented.Last();
                        return maxxx.Value;
                    }
                }
            }
            catch
            {
            }
            return maxPointsZOrientedList;
        }

        /// <summary>
        /// Returns the lowest tessellated point of profile, keyed by its Z, together with the curve
        /// it came from. Only the last point found at the minimum height is kept, and the last
        /// enumerated entry is returned. When the profile is null, empty or yields no points, the
        /// result is a default pair with key 0 and a null value.
        /// </summary>
        public static KeyValuePair<double, Tuple<Curve, List<XYZ>>> GetMinZProfilePoints(CurveArray profile)
        {
            try
            {
                double minZCoord = double.MaxValue;
                Dictionary<double, Tuple<Curve, List<XYZ>>> minPointsZOriented = new Dictionary<double, Tuple<Curve, List<XYZ>>>();
                if (profile != null)
                {
                    foreach (Curve c in profile)
                    {
                        if (c != null)
                        {
                            try
                            {
                                foreach (XYZ p in c.Tessellate())
                                {
                                    if (p != null)
                                    {
                                        if (p.Z < minZCoord)//najmanja koord
                                        {
                                            minZCoord = p.Z;
                                            minPointsZOriented.Add(p.Z, new Tuple<Curve, List<XYZ>>(c, new List<XYZ>() { p }));
                                        }
                                        else if (p.Z == minZCoord)
                                        {
                                            // A repeat of the current minimum overwrites the entry
                                            // with this curve and a one-point list instead of
                                            // appending to it.
                                            minPointsZOriented[p.Z] = new Tuple<Curve, List<XYZ>>(c, new List<XYZ>() { p });
                                        }
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }
                    }

                    if (minPointsZOriented.Count > 0)
                    {
                        return minPointsZOriented.Last();
                    }
                }
            }
            catch
            {
            }

            return new KeyValuePair<double, Tuple<Curve, List<XYZ>>>();
        }

        /// <summary>
        /// Arithmetic mean of the non-null points; for example, (0,0,0) and (2,4,6) give (1,2,3).
        /// Returns null when there is no non-null point, or when points is null, because the
        /// resulting exception is caught.
        /// </summary>
        public static XYZ GetMiddlePoint(List<XYZ> points)
        {
            XYZ tempMiddle = null;
            try
            {
                XYZ temp = null;

                int count = 0;
                foreach (XYZ z in points)
                {
                    if (z != null)
                    {
                        count++;
                        if (temp == null)
                        {
                            temp = z;
                        }
                        else
                        {
                            temp = temp + z;
                        }
                    }
                }

                if (temp != null)
                {
                    tempMiddle = temp / count;

                    return tempMiddle;
                }
            }
            catch
            {
            }
            return tempMiddle;
        }

        /// <summary>
        /// Collects the straight lines of posssibleCurveArray and needs at least four of them. It
        /// groups them into connected sets with MyGeometry.ProceedLinesData, and within each set
        /// merges consecutive lines that meet end to start with matching direction vectors. It
        /// returns true only when exactly four segments result. Example: a rectangle whose bottom
        /// is split into two collinear pieces gives five lines; the two pieces merge, four remain,
        /// and the result is true.
        /// </summary>
        public static bool IsCurveArrayRectangleAndJoinSegments(Application application, ref CurveArray posssibleCurveArray, out CurveArray rectangularCurveArr)
        {
            rectangularCurveArr = new CurveArray();
            // Arrays of two or fewer curves skip all merging, leaving the output empty and the
            // result false.
            if (posssibleCurveArray != null && posssibleCurveArray.Size > 2)
            {
                List<Line> lineArray = new List<Line>();
                foreach (Curve cur in posssibleCurveArray)
                {
                    if (cur != null)
                    {
                        Line lineBuffer = null;
                        // The cast throws for curves that are not lines, such as arcs; those are
                        // skipped rather than stopping the method.
                        try { lineBuffer = (Line)cur; }
                        catch { }
                        if (lineBuffer != null)
                        {
                            lineArray.Add(lineBuffer);
                        }
                    }
                }
                // With fewer than four lines nothing is merged, and the output stays empty.
                if (lineArray.Count >= 4)
                {
                    MyGeometry.ProceedLinesData proceedLinesData1 = new MyGeometry.ProceedLinesData(application, lineArray);

                    var conectedLines = proceedLinesData1.GetLinesContinuos();

                    foreach (var lineSet in conectedLines)
                    {
                        Curve oldCurve = null;
                        foreach (Curve cur in lineSet)
                        {
                            if (oldCurve == null)
                            {
                                oldCurve = cur;
                            }
                            else
                            {
                                // Merging requires the previous line's end to meet this line's
                                // start. A collinear line that touches only at its own end point
                                // is not merged.
                                if (MyGeometry.GetEndPoint(oldCurve, 1).IsAlmostEqualTo(MyGeometry.GetEndPoint(cur, 0)))
                                {
                                    XYZ vectClose = MyGeometry.GetVectorOfCurve(cur);
                                    XYZ vectBef = MyGeometry.GetVectorOfCurve(oldCurve);
                                    if (vectClose != null && vectBef != null && vectClose.IsAlmostEqualTo(vectBef))
                                    {
                                        // The merged bound line runs from the first piece's start
                                        // to this piece's end and becomes the new running segment,
                                        // so three collinear pieces in a row collapse into one.
                                        oldCurve = application.Create.NewLine(MyGeometry.GetEndPoint(oldCurve, 0), MyGeometry.GetEndPoint(cur, 1), true);
                                    }
                                    else
                                    {
                                        // A change of direction closes the running segment and
                                        // starts a new one at this line.
                                        rectangularCurveArr.Append(oldCurve);
                                        oldCurve = cur;
                                    }
                                }
                                else
                                {
                                    rectangularCurveArr.Append(oldCurve);
                                    oldCurve = cur;
                                }
                            }
                        }
                        // Flushes the last running segment of each set.
                        if (oldCurve != null)
                        {
                            rectangularCurveArr.Append(oldCurve);
                        }
                    }
                }
            }
            // The count covers all connected sets together, not each set separately.
            if (rectangularCurveArr.Size == 4)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Endpoints must match in the same order, so the same line stored in reverse is not
        /// considered equal.
        /// </summary>
        public static bool IsCurvesEqual(Curve curve, Curve curve_2)
        {
            if (MyGeometry.GetEndPoint(curve, 0).IsAlmostEqualTo(MyGeometry.GetEndPoint(curve_2, 0)) && MyGeometry.GetEndPoint(curve, 1).IsAlmostEqualTo(MyGeometry.GetEndPoint(curve_2, 1)))
            {
                return true;
            }

            return false;
        }

        #endregion Top Curve Methods
    }
}
