/*
 * Finds the openings in a wall's exterior side face and returns their axis-aligned bounding
 * outlines, optionally with the curves of each opening's edge loop. The public methods first edit
 * the model inside a sub-transaction: two of them delete the wall's inserts, and all three clear
 * sweeps and reveals from the wall type. They then regenerate, read the exterior face, and treat
 * every edge loop after the first as an opening. Finally they roll everything back and regenerate
 * again. A SubTransaction can only start inside an open Transaction, so the caller must already
 * hold one. Failures are swallowed, and the methods return whatever outlines were collected,
 * possibly none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsLC.Common;

namespace PelreLia.Revit.BID.ExtentionsLC.Utilities
{
    public static class OpeningProfilesUtilities
    {
        /// <summary>
        /// Builds a bounding box over an edge loop by adding each edge's endpoints, plus extra
        /// points on arcs and ellipses whose bulge lies between the endpoints.
        /// </summary>
        private static Outline GetOutline(EdgeArray ea)
        {
            Outline ret = new Outline(XYZ.Zero, XYZ.Zero);
            try
            {
                foreach (Edge edge in ea)
                {
                    Curve curve = edge.AsCurve();
                    // A box whose two corners both sit at the origin counts as not yet started, so
                    // the first edge seeds it from its own endpoints after FixBBoxMinMax has
                    // processed them.
                    if (ret.MaximumPoint.IsAlmostEqualTo(XYZ.Zero) && ret.MinimumPoint.IsAlmostEqualTo(XYZ.Zero))
                    {
                        var start = MyGeometry.GetEndPoint(curve, 0);
                        var end = MyGeometry.GetEndPoint(curve, 1);

                       BoundingBoxUtilities.FixBBoxMinMax(ref start,ref end);
                        ret = new Outline(start, end);
                    }               
                    else
                    {
                        // AddPoint grows the existing box so that it contains the point, which
                        // widens the extent edge by edge.
                        ret.AddPoint(MyGeometry.GetEndPoint(curve, 0));
                        ret.AddPoint(MyGeometry.GetEndPoint(curve, 1));
                    }

                    // Endpoints alone miss a curve's bulge. For a half-circle arc from (-1,0,0) to
                    // (1,0,0) centred at the origin, the endpoints give a box of zero height, and
                    // the point at normalized parameter 0.5, (0,1,0), raises the maximum Y to 1.
                    if (curve.IsCyclic)
                    {
                        if (curve is Arc)
                        {
                            var arc = curve as Arc;
                            if (arc != null) ret.AddPoint(arc.Evaluate(0.5, true));
                        }
                       else if (curve is Ellipse)
                        {
                            var pp = curve.Tessellate();
                            foreach (var p in pp)
                            {
                                ret.AddPoint(p);
                            }
                        }
                    }
                }
            }
            catch
            {
                // ignored
            }
            // An exception partway through leaves the box as far as it got, and an empty edge
            // array returns the zero box, which callers drop through the IsEmpty check.
            return ret;
        }

      
        /// <summary>
        /// Returns one outline per opening loop on the exterior face, measured with the wall's
        /// inserts deleted and its type's sweeps and reveals cleared.
        /// </summary>
        public static List<Outline> GetWallOpeningsOutlines(Wall wall)
        
        {
            var edgesArrays = new List<EdgeArray>();
            var ret = new List<Outline>();
            try
            {
                // The four true flags ask for rectangular openings, shadows, embedded walls and
                // shared embedded inserts, so every kind of insert is included in the deletion
                // below.
                var insertIds = wall.FindInserts(true, true, true, true);
                var curveArray = new CurveArray();

                // Every model change from here on belongs to this sub-transaction and is undone by
                // the rollback at the end, so the document is left as it was found.
                var subTransaction = new SubTransaction(wall.Document);
                subTransaction.Start();

                try
                {
                    foreach (ElementId elementId in insertIds)
                    {
                        var element =
                        ElementInfoCS.GetElement(wall.Document, elementId);
                        // Deleting the inserts takes their cuts out of the wall, so the face read
                        // below no longer carries them.
                        ElementInfoCS.DeleteElement(element);
                    }                    
                    
                    try
                    {
                        // This edits the wall type, so it touches every wall of that type until
                        // the rollback. If the type has no compound structure or the set fails,
                        // the exception is ignored and extraction goes on with the sweeps still in
                        // place.
                        var structure = wall.WallType.GetCompoundStructure();
                        structure.ClearWallSweeps(WallSweepType.Sweep);
                        structure.ClearWallSweeps(WallSweepType.Reveal);
                        wall.WallType.SetCompoundStructure(structure);
                    }
                    catch
                    {
                        // ignored
                    }
                    
          
                    // Regeneration is needed before reading geometry; without it the face would
                    // still reflect the wall before the deletions.
                    wall.Document.Regenerate();
                    var mWall = ElementInfoCS.GetElement(wall.Document, wall.Id);

                    // An empty reference list makes refs[0] throw, which is handled by the catch
                    // below, so the method rolls back and returns an empty list.
                    var refs = HostObjectUtils.GetSideFaces(mWall as Wall, ShellLayerType.Exterior);

                    var geometryObject = wall.GetGeometryObjectFromReference(refs[0]);

                    // Only planar faces and cylindrical faces (as on curved walls) are handled;
                    // any other face type yields no outlines.
                    if (geometryObject is PlanarFace)
                    {
                        var planarFace = geometryObject as PlanarFace;
                        if (planarFace != null && planarFace.EdgeLoops != null && planarFace.EdgeLoops.IsEmpty == false)
                        {
                            // The first loop is taken as the face's outer boundary and skipped;
                            // the remaining loops are treated as openings.
                            edgesArrays = GetOpeningsEdgeArrays(planarFace.EdgeLoops);
                            foreach (var ea in edgesArrays)
                            {
                                var outline = GetOutline(ea);
                                // Outlines flagged as empty, such as the zero box from an empty
                                // loop, are left out.
                                if (outline != null && !outline.IsEmpty)
                                {
                                    ret.Add(outline);
                                }
                            }
                        }
                    }
                    else if (geometryObject is CylindricalFace)
                    {
                        var cf = geometryObject as CylindricalFace;
                        if (cf != null && cf.EdgeLoops != null && !cf.EdgeLoops.IsEmpty)
                        {
                            edgesArrays = GetOpeningsEdgeArrays(cf.EdgeLoops);
                            foreach (var ea in edgesArrays)
                            {
                                var outline = GetOutline(ea);
                                if (outline != null && !outline.IsEmpty)
                                {
                                    ret.Add(outline);
                                }
                            }
                        }
                    }

                    // The status check keeps the rollback from running on a sub-transaction that
                    // is no longer started; the regeneration after it rebuilds geometry for the
                    // restored model.
                    if (subTransaction.GetStatus() == TransactionStatus.Started)
                    {
                        subTransaction.RollBack();
                    }
                    wall.Document.Regenerate();
                }
                catch (Exception e)
                {
                    // On failure the edits are still rolled back and the exception is discarded;
                    // outlines collected before the failure stay in the result.
                    subTransaction.RollBack();
                    wall.Document.Regenerate();
                }
            }
            catch
            {
                // ignored
            }
            // The list may be empty but is never null.
            return ret;
        }

        /// <summary>
        /// Works like GetWallOpeningsOutlines but pairs each opening's outline with a CurveArray of
        /// its loop's edges.
        /// </summary>
        public static List<Tuple<Outline,CurveArray>> GetWallOpeningsOutlinesAndEdges(Wall wall)

        {
            var edgesArrays = new List<EdgeArray>();
            var ret = new List<Tuple<Outline, CurveArray>>();
            try
            {
                var insertIds = wall.FindInserts(true, true, true, true);
                new CurveArray();

                var subTransaction = new SubTransaction(wall.Document);
                subTransaction.Start();

                try
                {
                    foreach (ElementId elementId in insertIds)
                    {
                        var element =
                        ElementInfoCS.GetElement(wall.Document, elementId);
                        ElementInfoCS.DeleteElement(element);
                    }

                    try
                    {
                        var structure = wall.WallType.GetCompoundStructure();
                        structure.ClearWallSweeps(WallSweepType.Sweep);
                        structure.ClearWallSweeps(WallSweepType.Reveal);
                        wall.WallType.SetCompoundStructure(structure);
                    }
                    catch
                    {
                        // ignored
                    }


                    wall.Document.Regenerate();
                    var mWall = ElementInfoCS.GetElement(wall.Document, wall.Id);

                    var refs = HostObjectUtils.GetSideFaces(mWall as Wall, ShellLayerType.Exterior);

                    var geometryObject = wall.GetGeometryObjectFromReference(refs[0]);

                    if (geometryObject is PlanarFace)
                    {
                        var planarFace = geometryObject as PlanarFace;
                        if (planarFace != null && planarFace.EdgeLoops != null && planarFace.EdgeLoops.IsEmpty == false)
                        {
                            edgesArrays = GetOpeningsEdgeArrays(planarFace.EdgeLoops);
                            foreach (var ea in edgesArrays)
                            {
                                var outline = GetOutline(ea);
                                if (outline != null && !outline.IsEmpty)
                                {
                                    // A fresh CurveArray for each loop keeps every opening's
                                    // curves separate. The curves are taken before the rollback,
                                    // so they describe the wall with inserts and sweeps removed.
                                    var curveArray=new CurveArray();
                                    foreach (Edge edge in ea)
                                    {
                                        curveArray.Append(edge.AsCurve());
                                    }
                                    
                                    ret.Add(new Tuple<Outline, CurveArray>(outline, curveArray));
                                }
                            }
                        }
                    }
                    else if (geometryObject is CylindricalFace)
                    {
                        var cf = geometryObject as CylindricalFace;
                        if (cf != null && cf.EdgeLoops != null && !cf.EdgeLoops.IsEmpty)
                        {
                            edgesArrays = GetOpeningsEdgeArrays(cf.EdgeLoops);
                            foreach (var ea in edgesArrays)
                            {
                                var outline = GetOutline(ea);
                                if (outline != null && !outline.IsEmpty)
                                {
                                    var curveArray = new CurveArray();
                                    foreach (Edge edge in ea)
                                    {
                                        curveArray.Append(edge.AsCurve());
                                    }
                                    ret.Add(new Tuple<Outline, CurveArray>(outline, curveArray));
                                }
                            }
                        }
                    }

                    if (subTransaction.GetStatus() == TransactionStatus.Started)
                    {
                        subTransaction.RollBack();
                    }
                    wall.Document.Regenerate();
                }
                catch (Exception e)
                {
                    subTransaction.RollBack();
                    wall.Document.Regenerate();
                }
            }
            catch
            {
                // ignored
            }
            return ret;
        }
        
        /// <summary>
        /// Works like GetWallOpeningsOutlinesAndEdges, except that no inserts are deleted, so loops
        /// cut by inserts stay on the face and are returned along with the others.
        /// </summary>
        public static List<Tuple<Outline, CurveArray>> GetAllWallOpeningsOutlinesAndEdges(Wall wall)

        {
            var edgesArrays = new List<EdgeArray>();
            var ret = new List<Tuple<Outline, CurveArray>>();
            try
            {
                var insertIds = wall.FindInserts(true, true, true, true);
                new CurveArray();

                var subTransaction = new SubTransaction(wall.Document);
                subTransaction.Start();

                try
                {
                    // Only sweeps and reveals are cleared here; the type change is undone by the
                    // same rollback as in the other two methods.
                    try
                    {
                        var structure = wall.WallType.GetCompoundStructure();
                        structure.ClearWallSweeps(WallSweepType.Sweep);
                        structure.ClearWallSweeps(WallSweepType.Reveal);
                        wall.WallType.SetCompoundStructure(structure);
                    }
                    catch
                    {
                        // ignored
                    }


                    wall.Document.Regenerate();
                    var mWall = ElementInfoCS.GetElement(wall.Document, wall.Id);

                    var refs = HostObjectUtils.GetSideFaces(mWall as Wall, ShellLayerType.Exterior);

                    // The reference comes from the re-fetched wall, but it is resolved through the
                    // original wall object, as in the other two methods.
                    var geometryObject = wall.GetGeometryObjectFromReference(refs[0]);

                    if (geometryObject is PlanarFace)
                    {
                        var planarFace = geometryObject as PlanarFace;
                        if (planarFace != null && planarFace.EdgeLoops != null && planarFace.EdgeLoops.IsEmpty == false)
                        {
                            edgesArrays = GetOpeningsEdgeArrays(planarFace.EdgeLoops);
                            foreach (var ea in edgesArrays)
                            {
                                var outline = GetOutline(ea);
                                if (outline != null && !outline.IsEmpty)
                                {
                                    var curveArray = new CurveArray();
                                    foreach (Edge edge in ea)
                                    {
                                        curveArray.Append(edge.AsCurve());
                                    }

                                    ret.Add(new Tuple<Outline, CurveArray>(outline, curveArray));
                                }
                            }
                        }
                    }
                    else if (geometryObject is CylindricalFace)
                    {
                        var cf = geometryObject as CylindricalFace;
                        if (cf != null && cf.EdgeLoops != null && !cf.EdgeLoops.IsEmpty)
                        {
                            edgesArrays = GetOpeningsEdgeArrays(cf.EdgeLoops);
                            foreach (var ea in edgesArrays)
                            {
                                var outline = GetOutline(ea);
                                if (outline != null && !outline.IsEmpty)
                                {
                                    var curveArray = new CurveArray();
                                    foreach (Edge edge in ea)
                                    {
                                        curveArray.Append(edge.AsCurve());
                                    }
                                    ret.Add(new Tuple<Outline, CurveArray>(outline, curveArray));
                                }
                            }
                        }
                    }

                    // The rollback restores the wall type's sweeps and reveals before control
                    // returns to the caller.
                    if (subTransaction.GetStatus() == TransactionStatus.Started)
                    {
                        subTransaction.RollBack();
                    }
                    wall.Document.Regenerate();
                }
                catch (Exception e)
                {
                    subTransaction.RollBack();
                    wall.Document.Regenerate();
                }
            }
            catch
            {
                // ignored
            }
            return ret;
        }

        /// <summary>
        /// Returns every loop from index 1 on, treating index 0 as the outer boundary. For example,
        /// a face with three loops yields loops 1 and 2, and a face with zero or one loop yields an
        /// empty list.
        /// </summary>
        private static List<EdgeArray> GetOpeningsEdgeArrays(EdgeArrayArray eaa)
        {
            var ret = new List<EdgeArray>();
            try
            {
                // A null array or a single loop means no openings, so the result stays empty
                // instead of indexing past the end.
                if (eaa != null && eaa.Size > 1)
                {
                    for (int index = 1; index < eaa.Size; index++)
                    {
                        ret.Add(eaa[index]);
                    }
                    
                }
            }
            catch
            {
                // ignored
            }
            // Exceptions while copying are ignored, and loops already added are returned.
            return ret;

        }
    }
}
