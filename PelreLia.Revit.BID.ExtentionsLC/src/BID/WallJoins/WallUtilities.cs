/*
 * Helpers for Revit walls: looking a wall up by id, unique id or command data, and telling which
 * end a picked point is nearer. They also move one end of a straight wall along its own line to
 * shorten or lengthen it, read its side faces and planes, and turn join permission on or off at
 * its ends. The face helpers build on each other: GetWallFaces collects exterior then interior
 * side faces through GetFaces, and GetWallSideFacesPlanes turns those into planes. The methods
 * that replace a location curve or change join permission edit the model, so Revit requires an
 * open transaction around them. No state is shared between calls.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.BID.WallJoins.Enums;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using System.Collections.Generic;
using System;

namespace PelreLia.Revit.BID.ExtentionsLC.BID.WallJoins
{
    public static class WallUtilities
    {
        /// <summary>
        /// Returns null both when the lookup yields nothing and when the element found is not a
        /// Wall.
        /// </summary>
        public static Autodesk.Revit.DB.Wall GetWall(ElementId wallId, Autodesk.Revit.DB.Document doc)
        {
            Autodesk.Revit.DB.Element elem = ElementInfoCS.GetElement(doc, wallId);
            if (elem != null && elem is Autodesk.Revit.DB.Wall)
            {
                return elem as Autodesk.Revit.DB.Wall;
            }
            return null;
        }
        /// <summary>
        /// Same as the id overload but resolves the element by its unique id string.
        /// </summary>
        public static Autodesk.Revit.DB.Wall GetWall(string  wallUID, Autodesk.Revit.DB.Document doc)
        {
            Autodesk.Revit.DB.Element elem = ElementInfoCS.GetElement(doc, wallUID);
            if (elem != null && elem is Autodesk.Revit.DB.Wall)
            {
                return elem as Autodesk.Revit.DB.Wall;
            }
            return null;
        }

        /// <summary>
        /// Looks the wall up in the document of the active UI document; with no command data it
        /// returns null without a lookup.
        /// </summary>
        public static Autodesk.Revit.DB.Wall GetWall(ElementId wallId, ExternalCommandData commandData)
        {
            if (commandData!=null)
            {
                return GetWall(wallId, commandData.Application.ActiveUIDocument.Document);
            }
            return null;
        }
        

        /// <summary>
        /// Ties go to Start. For a wall from (0,0,0) to (10,0,0) and a click at (7,0,0), the
        /// distances are 7 to endpoint 0 and 3 to endpoint 1, so End is returned.
        /// </summary>
        public static WallEndType GetWallEndFromClickedPoint(this Wall wall, XYZ point)
        {
          Curve wallcurve=  PelreLia.Revit.BID.ExtentionsLC.Common.MyGeometry.GetLocationCurveCurve(wall);
          double vertex1To1Side = MyGeometry.GetEndPoint(wallcurve, 0).DistanceTo(point);
         
            double vertex1To2Side = MyGeometry.GetEndPoint(wallcurve, 1).DistanceTo(point);
          
          if (vertex1To2Side < vertex1To1Side)
          {
              return WallEndType.End;
          }
          return WallEndType.Start;
        }

        public static XYZ MakeWallShorter(Wall wall, int wallEnd, double distanceToShorthenInFeet, Autodesk.Revit.DB.Document doc)
        {
            {
                LocationCurve wallLocationCurve =
               MyGeometry.GetLocationCurve(wall);

                if (wallLocationCurve != null)
                {
                    // Index of the other endpoint: 0 becomes 1 and 1 becomes 0.
                    int opEnd = Math.Abs(wallEnd - 1);
                    XYZ direstion = null;
                    XYZ newEnd = null;

                    if (wallLocationCurve.Curve is Line)
                    {
                        Line curve = wallLocationCurve.Curve as Line;

                        // Unit vector from the end being moved toward the opposite end, so
                        // stepping along it moves the end inward.
                        direstion = MyGeometry.GetEndPoint(curve, 
                            opEnd).Subtract(MyGeometry.GetEndPoint(curve, 
                            wallEnd)).Normalize();
                        // For a line (0,0,0)-(10,0,0) with wallEnd 1 and distance 2: the direction
                        // is (-1,0,0), so newEnd is (8,0,0) and the curve becomes (0,0,0)-(8,0,0).
                        newEnd = MyGeometry.GetEndPoint(curve, wallEnd) + 
                            direstion * distanceToShorthenInFeet;
                        // Only the chosen endpoint is replaced; the other is copied from the old
                        // curve so it stays where it was.
                        if (wallEnd == 0)
                        {
                            wallLocationCurve.Curve =

                                doc.Application.Create.NewLineBound

                                (newEnd, MyGeometry.GetEndPoint(curve, 1));
                        }
                        else if (wallEnd == 1)
                        {
                            wallLocationCurve.Curve =

                                doc.Application.Create.NewLineBound

                                (MyGeometry.GetEndPoint(curve, 0), newEnd);
                        }
                    }
                    // Null when the location curve is not a Line, in which case the wall is left
                    // unchanged.
                    return newEnd;
                }
            }

            return null;
        }

        public static XYZ MakeWallLonger(Wall wall, int wallEnd, 
            double distanceToLenthenInFeet, Autodesk.Revit.DB.Document doc)
        {
            {
                LocationCurve wallLocationCurve =
                MyGeometry.GetLocationCurve(wall);

                if (wallLocationCurve != null)
                {
                    int opEnd = Math.Abs(wallEnd - 1);
                    XYZ direstion = null;
                    XYZ newEnd = null;

                    if (wallLocationCurve.Curve is Line)
                    {
                        Line curve = wallLocationCurve.Curve as Line;

                        direstion = MyGeometry.GetEndPoint(curve, opEnd).
                            Subtract(MyGeometry.GetEndPoint
                            (curve, wallEnd)).Normalize();
                        // The direction points inward, so it is negated to push the end outward.
                        // For (0,0,0)-(10,0,0) with wallEnd 0 and distance 3, the direction is
                        // (1,0,0) and newEnd is (-3,0,0).
                        newEnd =
                            MyGeometry.GetEndPoint(curve, wallEnd) + 
                            direstion.Negate() * distanceToLenthenInFeet;
                        if (wallEnd == 0)
                        {
                            wallLocationCurve.Curve =

                                doc.Application.Create.NewLineBound

                                (newEnd, MyGeometry.GetEndPoint(curve, 1));
                        }
                        else if (wallEnd == 1)
                        {
                            wallLocationCurve.Curve =

                                doc.Application.Create.NewLineBound

                                (MyGeometry.GetEndPoint(curve, 0), newEnd);
                        }
                    }
                    // Null when the location curve is not a Line; the wall is then left untouched.
                    return newEnd;
                }
            }

            return null;
        }
        
        /// <summary>
        /// Returns null when the wall has no location curve; endPoint is passed straight through as
        /// the curve end index.
        /// </summary>
        public static XYZ GetWallEndPoint(Wall w, int endPoint)
        {
            LocationCurve wallLocationCurve =
                      MyGeometry.GetLocationCurve(w);
            if (wallLocationCurve != null)
            {
                return MyGeometry.GetEndPoint(wallLocationCurve.Curve, endPoint);
            }
            return null;
        }


        /// <summary>
        /// Faces arrive exterior first, then interior. The first planar face sets sidePlane0, and
        /// each later planar face overwrites sidePlane1, so sidePlane1 holds the last one.
        /// Non-planar faces are skipped, and both outputs stay null if no planar face is found.
        /// </summary>
        public static void GetWallSideFacesPlanes(Wall wall, out Plane sidePlane0, out Plane sidePlane1)
        {
            sidePlane0 = null;
            sidePlane1 = null;

            List<Face> sideFacesRefs = GetWallFaces(wall);
            foreach (Face face in sideFacesRefs)
            {
                if (face is PlanarFace)
                {
                    var planarFace = face as PlanarFace;

                    Plane plane = new Plane(planarFace.Normal, planarFace.Origin);
                    if(sidePlane0==null)
                    {
                        sidePlane0 = plane;
                    }
                    else
                    {
                        sidePlane1 = plane;
                    }
                }
            }
        }

        /// <summary>
        /// Exterior side faces come before interior ones in the result, which
        /// GetWallSideFacesPlanes depends on for its plane order.
        /// </summary>
        public static List<Face> GetWallFaces(Wall wall)
        {
            List<Face> faces = new List<Face>();

            IList<Reference> sideFacesRefs = 
                HostObjectUtils.GetSideFaces
                (wall, ShellLayerType.Exterior);
            GetFaces(wall, ref faces, sideFacesRefs);

            sideFacesRefs = HostObjectUtils.GetSideFaces
                (wall, ShellLayerType.Interior);

            GetFaces(wall, ref faces, sideFacesRefs);

            return faces;
        }

        /// <summary>
        /// Appends to the caller's list rather than replacing it. Null lists, null references and
        /// references that do not resolve to a Face are skipped.
        /// </summary>
        private static void GetFaces(Wall wall, ref List<Face> faces, IList<Reference> facesRefs)
        {
            if (facesRefs != null)
            {
                foreach (Reference faceRef in facesRefs)
                {
                    if (faceRef != null)
                    {
                        Autodesk.Revit.DB.GeometryObject geometryObject =
                        wall.GetGeometryObjectFromReference(faceRef);

                        if (geometryObject is Face)
                        {
                            faces.Add(geometryObject as Face);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only Lines are converted, through MyGeometry.MakeLineUnbound; any other curve is
        /// returned as the same instance.
        /// </summary>
        public static Curve MakeCurveUnbound(Curve curve, Autodesk.Revit.DB.Document doc)
        {
            if (curve is Line)
            {
                Line ln0 = curve as Line;
                Autodesk.Revit.ApplicationServices.Application app0 = doc.Application;
                return MyGeometry.MakeLineUnbound(ref app0, ln0);

            }
            return curve;
        }

        /// <summary>
        /// Extends a line by 1000 feet (Revit's internal length unit) beyond each end along its
        /// direction. For (0,0,0)-(10,0,0) the result is (-1000,0,0)-(1010,0,0). Non-line curves
        /// are returned unchanged.
        /// </summary>
        public static Curve LengthenCurve(Curve curve, Autodesk.Revit.DB.Document doc)
        {
            double addition_0 = 1000;
            double addition_1 = 1000;

            if (curve is Line)
            {
                Line ln0 = curve as Line;

                XYZ point0 = MyGeometry.GetEndPoint(ln0, 0) + ln0.Direction.Negate() * addition_0;
                XYZ point1 = MyGeometry.GetEndPoint(ln0, 1) + ln0.Direction * addition_1;
                return doc.Application.Create.NewLineBound(point0, point1);
            }
            return curve;
        }


        /// <summary>
        /// Only Start and End count as valid; any other enum value makes the join methods below do
        /// nothing.
        /// </summary>
        internal static bool IsWallEndValid(WallEndType wallEndType)
        {
            if (wallEndType == WallEndType.Start || wallEndType == WallEndType.End)
            {
                return true;
            }
            return false;
        }

        public static void DisallowWallJoinAtEnd(Wall wall, WallEndType endType)
        {
            if (IsWallEndValid(endType))
            {
                // The enum's integer value is passed as the end index that WallUtils expects.
                WallUtils.DisallowWallJoinAtEnd(wall, (int)endType);
            }
        }
        public static void AllowWallJoinAtEnd(Wall wall, WallEndType endType)
        {
            if (IsWallEndValid(endType))
            {
                WallUtils.AllowWallJoinAtEnd(wall, (int)endType);
            }
        }

        /// <summary>
        /// Any exception is swallowed; if end 0 throws, end 1 is not attempted.
        /// </summary>
        public static void AllowWallJoins(Wall wall)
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

        public static void DisAllowWallJoins(Wall wall)
        {
            try
            {
                WallUtils.DisallowWallJoinAtEnd(wall, 0);
                WallUtils.DisallowWallJoinAtEnd(wall, 1);
            }
            catch
            {
                
            }
        }
        /// <summary>
        /// Unlike DisAllowWallJoins there is no catch here, so an exception stops the loop and
        /// reaches the caller.
        /// </summary>
        internal static void DisallowWallJoinsToWalls(List<Wall> selectedWalls)
        {
            foreach (Wall wall in selectedWalls)
            {
                WallUtils.DisallowWallJoinAtEnd(wall, 0);
                WallUtils.DisallowWallJoinAtEnd(wall, 1);
            }
        }

        /// <summary>
        /// Returns null when the side-face references are null or when any exception occurs. It
        /// returns an empty list when no referenced face is planar.
        /// </summary>
        public static List<PlanarFace> GetWallSidePlanarFaces(HostObject ho, ShellLayerType shellLayerType)
        {
            List<PlanarFace> planarFaces = null;
            try
            {
                IList<Reference> faceRefs = HostObjectUtils.GetSideFaces(ho, shellLayerType);
                if (faceRefs != null)
                {
                    planarFaces = new List<PlanarFace>();
                    foreach(Reference faceRef in faceRefs)
                    {
                        GeometryObject o = ho.GetGeometryObjectFromReference(faceRef);
                        if (o is PlanarFace)
                        {
                            planarFaces.Add(o as PlanarFace);
                        }
                    }
                }
            }
            catch
            {
                planarFaces = null;
            }

            return planarFaces;
        }
    }
}
