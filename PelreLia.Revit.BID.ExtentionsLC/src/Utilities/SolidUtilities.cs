using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using PelreLia.Revit.BID.ExtentionsLC.Utilities; 
namespace PelreLia.Revit.BID.ExtentionsLC.Utilities
{
    /// <summary>
    /// Helpers that build solids and list faces and edges; failures are logged and give null or
    /// empty results.
    /// </summary>
    public static class SolidUtilities
    {

        /// <summary>
        /// Create cylinder 
        /// </summary>
        /// <param name="useElevation">
        /// When useElevation ==true  - the base of the cylinder is placed at elevation
        /// Otherwise - the base of the cylinder is placed at centerPoint.Z
        /// </param>
        /// <returns></returns>
        public static Solid CreateCylinder(
            Document doc, 
            XYZ centerPoint,
            double height, 
            double elevation, 
            double radius, 
            XYZ directionVector = null, 
            bool useElevation = true, 
            double offset = 0.0)
        {

            try
            {
                CurveLoop curveLoop = new CurveLoop();


                // The base Z comes from elevation or centerPoint.Z, then offset is added, so
                // elevation 10 with offset 0.5 gives a base at 10.5.
                XYZ point = new XYZ(centerPoint.X, centerPoint.Y, (useElevation ? elevation : centerPoint.Z) + offset);
                // Two half-arcs make the full circle, as one closed arc cannot be appended to a
                // curve loop.
                Arc arc1 = doc.Application.Create.NewArc(point, radius, 0.0, Math.PI, XYZ.BasisX, XYZ.BasisY);
                Arc arc2 = doc.Application.Create.NewArc(point, radius, Math.PI, 2.0 * Math.PI, XYZ.BasisX, XYZ.BasisY);

                curveLoop.Append(arc1);
                curveLoop.Append(arc2);
                List<CurveLoop> profileLoops = new List<CurveLoop>();
                profileLoops.Add(curveLoop);

                // Extrudes along Z unless a direction is given; the profile stays in the XY plane
                // in either case.
                return GeometryCreationUtilities.CreateExtrusionGeometry(
                    profileLoops, directionVector == null ? XYZ.BasisZ : directionVector, height);


            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine("public static void aa(Document doc, XYZ centerPoint, double height, double elevation)", ex);
            }
            return null;
        }

        ///<summary>
        ///This method will return list of all Face of Solid passed as a argument
        ///</summary>
        public static List<Face> GetSolidFaces(Solid solid)
        {
            // An empty list is returned for a null solid or on error.
            List<Face> faceList = new List<Face>();
            try
            {
                if (null != solid)
                {
                    foreach (Face objface in solid.Faces)
                    {
                        if (null != objface)
                        {
                            faceList.Add(objface);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine("  GetSolidFaces(Solid solid)  ", ex);
            }
            return faceList;
        }

        ///<summary>
        ///This method will return list of all Edges of Solid passed as a argument
        ///</summary>
        public static List<Edge> GetSolidEdges(Solid solid)
        {
            List<Edge> edgeList = new List<Edge>();
            try
            {
                if (null != solid)
                {
                    EdgeArray eArray = solid.Edges;
                    // The edge array is copied into a list so callers can use List operations.
                    edgeList.AddRange(GetEgdesFromEdgeArray(eArray));

                    return edgeList;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine("  GetSolidFaces(Solid solid)  ", ex);
            }
            return edgeList;
        }

        ///<summary>
        ///This method will return list of all Edges from EdgeArray 
        ///</summary>
        public static List<Edge> GetEgdesFromEdgeArray(EdgeArray ea)
        {
            List<Edge> edgeList = new List<Edge>();
            try
            {

                foreach (Edge objEdge in ea)
                {
                    edgeList.Add(objEdge);
                }

            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetEgdesFromEdgeArray(EdgeArray ea)  ", ex);
            }
            return edgeList;
        }


      

    }
}
