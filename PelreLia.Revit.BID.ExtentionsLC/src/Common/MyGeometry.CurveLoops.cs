/*
 * Geometry helpers for Revit models: they pull solids and faces out of elements, break curves and
 * face edges into straight bound lines, regroup those lines into CurveLoops by chaining endpoints
 * that lie within 0.001 of each other, sum areas, intersect curves and draw model lines to show
 * geometry. Most face and curve helpers share one pattern: tessellate, create a Line for each pair
 * of consecutive points through the creation application, then chain or collect the lines.
 * GetLinesTessellated feeds the reverse-aware loop builder and the ProceedLinesData grouping. Many
 * methods catch exceptions, log them through DebugUtilities and return null or false instead of
 * throwing.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.Linq;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.IFC;
using Autodesk.Revit.UI;
using CreationApplication = Autodesk.Revit.Creation.Application;
using Document = Autodesk.Revit.DB.Document;

#endregion // Namespaces

namespace PelreLia.Revit.BID.ExtentionsLC.Common
{
    public partial class MyGeometry
    {
        /// <summary>
        /// Returns true when the point returned by GetPointProjected for this curve lies within
        /// 0.001 of the given point. Any exception is logged and the result is false.
        /// </summary>
        public static bool IsPointOnCurve(Curve curve, XYZ point)
        {
            try
            {
                XYZ oPointProjected = GetPointProjected(curve, point);
                // Tolerance check in model units: a projection 0.0005 away counts as on the curve,
                // one 0.002 away does not.
                if (oPointProjected.DistanceTo(point)<0.001)
                {
                    return true;
                }
            }
            catch (Exception exception)
            {
                DebugUtilities.WriteLine(" aaaa  ", exception);
            }
            return false;
        }
        /// <summary>
        /// Collects Solid objects from the element's fine-detail geometry, both at the top level
        /// and one level inside each GeometryInstance. Instances nested deeper than that are not
        /// searched. A missing geometry element gives an empty list.
        /// </summary>
        public static List<Solid> GetSolids(Element oElement)
        {
            List<Solid> oList = new List<Solid>();
            Options oOptions = oElement.Document.Application.Create.NewGeometryOptions();
            // Fine detail level with references is requested so the faces of the returned solids
            // carry references.
            oOptions.ComputeReferences = true; // set the options to calculate the references of the solids 
            oOptions.DetailLevel = DetailLevels.Fine;
            GeometryElement oGeometryElement = oElement.get_Geometry(oOptions);
            if (oGeometryElement != null && oGeometryElement.Objects != null)
            {
                foreach (GeometryObject oGeometryObject in oGeometryElement.Objects)
                {
                    if (oGeometryObject is Solid)
                    {
                        oList.Add(oGeometryObject as Solid);
                    }
                    // An object is either a Solid or a GeometryInstance, so each top-level object
                    // passes at most one of the two checks.
                    if (oGeometryObject is GeometryInstance)
                    {
                        GeometryInstance oGeometryInstance = (GeometryInstance) oGeometryObject;
                        // GetInstanceGeometry gives the instance's symbol geometry already placed
                        // by the instance transform, so the child solids come back in model
                        // coordinates.
                        GeometryElement oGeometryElementInstance = oGeometryInstance.GetInstanceGeometry();
                        if (oGeometryElementInstance != null)
                        {
                            GeometryObjectArray oArray = oGeometryElementInstance.Objects;
                            foreach (GeometryObject oGeometryObjectChild in oArray)
                            {
                                if (oGeometryObjectChild is Solid )
                                {
                                    Solid oSolidChild = (Solid)oGeometryObjectChild;
                                    oList.Add(oSolidChild);
                                }
                            }
                        }
                    }                
                }
            }
            return oList;
        }
        /// <summary>
        /// Draws each face of the solid through DrawFaceEadges and joins all resulting model lines
        /// into one list. An exception on any face drops the lines gathered so far from the return
        /// value and yields null, although lines already created stay in the document.
        /// </summary>
        public static List<ModelLine> DrawSolid(Document oDocument, Solid solid)
        {
            try
            {
                List<ModelLine> oList = new List<ModelLine>();
                foreach (Face oFace in solid.Faces)
                {
                    List<ModelLine> oListLines=  MyGeometry.DrawFaceEadges(oDocument, oFace, false, 1.0);
                    foreach (ModelLine oModelLine in oListLines)
                    {
                        oList.Add(oModelLine);
                    }
                }
                return oList;
            }
            catch (Exception exception)
            {
                DebugUtilities.WriteLine(" DrawSolid(Document oDocument, Solid solid)  ", exception);
            }
            return null;
        }
        /// <summary>
        /// Wraps the single list as the only entry of a list of lists, runs the batch overload and
        /// unwraps entry 0. That entry always exists because the batch overload adds one output
        /// list per input list.
        /// </summary>
        public static  List<Curve> MoveCurvesTessellated(Autodesk.Revit.ApplicationServices.Application app,  List<Curve> curveList, XYZ vector, double distance)
        {
            List<List<Curve>> o = new List<List<Curve>>();
            o.Add(curveList);
            List<List<Curve>> o1 = MoveCurvesTessellated(app, o, vector, distance);
            return o1[0];
        }
        /// <summary>
        /// Replaces every curve with its tessellated polyline, offset by vector times distance.
        /// Each pair of consecutive tessellation points becomes one bound line, so arcs and splines
        /// turn into straight segments. The vector is not normalized, so the offset length is its
        /// length times distance. For example, vector (0,0,1), distance 2 and points
        /// (0,0,0),(1,0,0) give the line (0,0,2)-(1,0,2).
        /// </summary>
        public static List<List<Curve>> MoveCurvesTessellated(Autodesk.Revit.ApplicationServices.Application app , List<List<Curve>> curveList, XYZ vector, double distance)
        {
            List<List<Curve>> oReturnListAll = new List<List<Curve>>();
            foreach (List<Curve> oListCurves in curveList)
            {
                List<Curve> oReturnList = new List<Curve>();

                foreach (Curve oCurve in oListCurves)
                {
                    IList<XYZ> oListPts = oCurve.Tessellate();
                    for (int i = 0; i < oListPts.Count - 1; i++)
                    {
                        XYZ p0 = oListPts[i];
                        XYZ p1 = oListPts[i + 1];

                        XYZ point0 = p0 + vector * distance;
                        XYZ pointZ = p1 + vector * distance;
                        Line oLine = app.Create.NewLineBound(point0, pointZ);

                        oReturnList.Add(oLine);
                    }
                }

                oReturnListAll.Add(oReturnList);

            }
            return oReturnListAll;
        }

        /// <summary>
        /// Builds one CurveLoop from each inner list, measures it with
        /// ExporterIFCUtils.ComputeAreaOfCurveLoops and returns a one-element list holding the
        /// largest. An empty input returns null. On equal areas the first loop wins, because the
        /// comparison is strict. Exceptions from Append or from the area computation are not caught
        /// here.
        /// </summary>
        public static List<CurveLoop> GetCurveLoopListMax(List<List<Curve>> curveList)
        {
            double dMax = double.MinValue;
            List<CurveLoop> oReturn = null;
            foreach (List<Curve> oListCurves in curveList)
            {
                CurveLoop oCurveLoop = new CurveLoop();
                foreach (Curve oCurve in oListCurves)
                {
                    oCurveLoop.Append(oCurve);
                }
                List<CurveLoop> oCurveLoopList = new List<CurveLoop>();
                oCurveLoopList.Add(oCurveLoop);
                double doubleArea = ExporterIFCUtils.ComputeAreaOfCurveLoops(oCurveLoopList);
                if (doubleArea>dMax)
                {
                    oReturn = oCurveLoopList;
                    dMax = doubleArea;
                }
            }
            return oReturn;
        }

        /// <summary>
        /// Copies the solid's faces into a list, giving an empty list when Faces is null.
        /// </summary>
        public static List<Face> GetFacesAll(Solid solid)
        {
            List<Face> oList = new List<Face>();
            if (solid.Faces!=null)
            {
                foreach (Face oFace in   solid.Faces)
                {
                    oList.Add(oFace);
                }
            }
            return oList;
        }

        /// <summary>
        /// Turns every tessellated edge segment of the face into chained bound lines. oPointLast
        /// holds the end of the current chain, and each segment is oriented so its start matches
        /// that end. A segment that touches neither end closes the current chain into a CurveLoop
        /// and starts a new one. Segments from all edge loops go through one stream, so chains can
        /// run across loop boundaries when their endpoints meet.
        /// </summary>
        public static List<CurveLoop> GetCurveLoopList(Document doc, Face face)
        {
            List<CurveLoop> olistCurveLoop = new List<CurveLoop>();
            List<Curve> oListCurve= new List<Curve>();
            CreationApplication oApp = doc.Application.Create;
            XYZ oPointLast = null;
            foreach (EdgeArray oEdgeArray in face.EdgeLoops)
            {
                foreach (Edge oEdge in oEdgeArray)
                {
                    List<XYZ> oListPoints = oEdge.Tessellate().ToList();

                    for (int i = 0; i < oListPoints.Count-1; i++)
                    {

                        XYZ oPoint0 = null;
                        XYZ oPointZ = null;
                        // The first segment of a chain is taken in its own direction, and its end
                        // becomes the chain end.
                        if (oPointLast==null)
                        {
                            oPoint0 = GetXyzClone(oListPoints[i]);
                            oPointZ = GetXyzClone(oListPoints[i+1]);
                            oPointLast = GetXyzClone(oListPoints[i + 1]);
                        }
                        else  if (oPointLast.DistanceTo(oListPoints[i])<0.001)
                        {
                            oPoint0 =GetXyzClone( oListPoints[i]);
                            oPointZ = GetXyzClone(oListPoints[i+1]);
                            oPointLast = GetXyzClone(oListPoints[i+1]);
                        }
                        else if (oPointLast.DistanceTo(oListPoints[i+1]) < 0.001)
                        {
                            oPoint0 =GetXyzClone( oListPoints[i + 1]);
                            oPointZ = GetXyzClone(oListPoints[i]);
                            oPointLast = GetXyzClone(oListPoints[i]);
                        }
                        else
                        {
                            CurveLoop oCurveLoop = Autodesk.Revit.DB.CurveLoop.Create(oListCurve);
                            olistCurveLoop.Add(oCurveLoop);

                            oPointLast = null;
                            oListCurve = new List<Curve>();
                            // Stepping i back, with oPointLast cleared, reprocesses the same
                            // segment as the first segment of the next chain. This cannot repeat
                            // endlessly, because the null branch always accepts the segment.
                            i = i - 1;// try again
                            continue;
                        }
                        
                        Line oLine = oApp.NewLineBound(oPoint0, oPointZ);

                        oListCurve.Add(oLine);
                    }


                }
            }
            // The chain still open when the edges run out is added last, so the result has one
            // more loop than the number of breaks found.
            CurveLoop oCurveLoopAdd = Autodesk.Revit.DB.CurveLoop.Create(oListCurve);
            olistCurveLoop.Add(oCurveLoopAdd);

            return olistCurveLoop;
        }

        /// <summary>
        /// Convenience overload that discards the tessellated lines produced along the way.
        /// </summary>
        public static List<CurveLoop> GetCurveLoopListWithReverse(Document doc, Face face)
        {
            List<Autodesk.Revit.DB.Line> lines = new List<Autodesk.Revit.DB.Line>();
            return GetCurveLoopListWithReverse(doc, face, ref lines);
        }
        /// <summary>
        /// Tessellates the face edges into lines, passes them back through the ref parameter, and
        /// chains them with the reverse-aware builder.
        /// </summary>
        public static List<CurveLoop> GetCurveLoopListWithReverse(Document doc, Face face,ref List<Autodesk.Revit.DB.Line> lines)
        {
            List<Autodesk.Revit.DB.Line> linesTesselated = GetLinesTessellated(doc.Application, face);
            lines= linesTesselated;
            return GetCurveLoopListWithReverse(doc, linesTesselated, ref lines);
        }
        /// <summary>
        /// Chains pre-tessellated lines into CurveLoops like GetCurveLoopList, with one extra rule.
        /// When the second line of a chain fails to connect, the walk does not close the chain at
        /// once. Instead it restarts at the last line and moves backward, so a chain whose
        /// neighbour sits at the end of the list can still be joined. Each Line tessellates to its
        /// two endpoints, so the inner loop normally runs once per line.
        /// </summary>
        public static List<CurveLoop> GetCurveLoopListWithReverse(Document doc, List<Autodesk.Revit.DB.Line> linesTesselated, ref List<Autodesk.Revit.DB.Line> lines)
        {
            List<CurveLoop> olistCurveLoop = new List<CurveLoop>();
            List<Curve> oListCurve = new List<Curve>();
            CreationApplication oApp = doc.Application.Create;
            XYZ oPointLast = null;

            // build curloop- add reverse ptx 
            int iNext = 0;
            int iNextStep = 1;
            int iLinesCount = linesTesselated.Count;
            bool isError = false;
            // Counts lines visited since the current chain began. Starting at -1 makes the first
            // line count as 0, so a mismatch on the second line sees 1.
            int iMaxRepeat = -1;

            for (int iNextNow= iNext;iNextNow<iLinesCount;)
            {
                // Ends the backward walk on reaching index 0, because that line already began the
                // chain and is not visited again.
                if (isError && iNextNow == 0)
                {
                    break;
                }
                else
                {
                        iMaxRepeat = iMaxRepeat + 1;
                        Autodesk.Revit.DB.Line oLinePt = linesTesselated[iNextNow];
                        {
                            List<XYZ> oListPoints = oLinePt.Tessellate().ToList();

                            for (int i = 0; i < oListPoints.Count - 1; i++)
                            {

                                XYZ oPoint0 = null;
                                XYZ oPointZ = null;
                                if (oPointLast == null)
                                {
                                    oPoint0 = GetXyzClone(oListPoints[i]);
                                    oPointZ = GetXyzClone(oListPoints[i + 1]);
                                    oPointLast = GetXyzClone(oListPoints[i + 1]);
                                }
                                else if (oPointLast.DistanceTo(oListPoints[i]) < 0.001)
                                {
                                    oPoint0 = GetXyzClone(oListPoints[i]);
                                    oPointZ = GetXyzClone(oListPoints[i + 1]);
                                    oPointLast = GetXyzClone(oListPoints[i + 1]);
                                }
                                else if (oPointLast.DistanceTo(oListPoints[i + 1]) < 0.001)
                                {
                                    oPoint0 = GetXyzClone(oListPoints[i + 1]);
                                    oPointZ = GetXyzClone(oListPoints[i]);
                                    oPointLast = GetXyzClone(oListPoints[i]);
                                }
                                else
                                {
                                    if (!isError && iMaxRepeat == 1)
                                    {
                                        isError = true;
                                        iMaxRepeat = iMaxRepeat - 1;
                                        iNextStep = -1;
                                        // Setting the index to the count and then adding the step
                                        // of -1 below lands on the last index. The break skips the
                                        // mismatching line, so it is not added twice when the
                                        // backward walk reaches it again.
                                        iNextNow = iLinesCount;
                                        break;

                                    }
                                    // Any other mismatch closes the chain, goes back to forward
                                    // stepping from the current position, and retries the same
                                    // line as the start of a new chain.
                                    CurveLoop oCurveLoop = Autodesk.Revit.DB.CurveLoop.Create(oListCurve);
                                    olistCurveLoop.Add(oCurveLoop);
                                    isError = false;
                                    iMaxRepeat = 0;
                                    iNextStep = 1;
                                    oPointLast = null;
                                    oListCurve = new List<Curve>();
                                    i = i - 1;// try again
                                    continue;
                                }

                                Autodesk.Revit.DB.Line oLine = oApp.NewLineBound(oPoint0, oPointZ);

                                oListCurve.Add(oLine);
                            }


                        }
                        iNextNow = iNextNow + iNextStep;
                    
                }
            }
            // Whatever chain is open at the end of the walk becomes the final loop.
            CurveLoop oCurveLoopAdd = Autodesk.Revit.DB.CurveLoop.Create(oListCurve);
            olistCurveLoop.Add(oCurveLoopAdd);

            return olistCurveLoop;
        }

        /// <summary>
        /// New XYZ with the same coordinates, so stored points are separate objects from the
        /// tessellation output.
        /// </summary>
        private static Autodesk.Revit.DB.XYZ GetXyzClone(Autodesk.Revit.DB.XYZ xYZ)
        {
            return new Autodesk.Revit.DB.XYZ(xYZ.X,xYZ.Y,xYZ.Z);
        }

        /// <summary>
        /// Draws one model line from the plane origin along its normal, or from the origin and
        /// normal given in their place. The line length equals the normal's length, which is 1 for
        /// the plane's own unit normal. The result always holds exactly one model line.
        /// </summary>
        public static List<Autodesk.Revit.DB.ModelLine> DrawPlane(Document oDocument, Plane plane, XYZ origin = null, XYZ normal = null)
        {
            List<Autodesk.Revit.DB.ModelLine> oList = new List<Autodesk.Revit.DB.ModelLine>();
            XYZ ptStart = plane.Origin;
            XYZ ptNormal = plane.Normal;
            if (origin != null)
            {
                ptStart = origin;
            }
            if (normal != null)
            {
                ptNormal = normal;
            }
            XYZ ptE = ptStart + ptNormal * 1.0;
            Autodesk.Revit.DB.ModelLine oModelLineLine = MyGeometry.DrawLine(oDocument, ptStart, ptE);
            oList.Add(oModelLineLine);
            return oList;
        }

        /// <summary>
        /// Collects every tessellated edge segment of every edge loop into one CurveArray, in edge
        /// order and original direction, with no chaining or flipping.
        /// </summary>
        public static CurveArray GetCurveArray(Document doc, Face face)
        {
            CreationApplication oApp = doc.Application.Create;
            CurveArray oReturn = oApp.NewCurveArray();
            foreach (EdgeArray oEdgeArray in face.EdgeLoops)
            {
                foreach (Edge oEdge in oEdgeArray)
                {
                    List<XYZ> oList = oEdge.Tessellate().ToList();
                    for (int i = 0; i < oList.Count - 1; i++)
                    {
                        XYZ oPoint0 = null;
                        XYZ oPointZ = null;


                        oPoint0 = GetXyzClone(oList[i]);
                        oPointZ = GetXyzClone(oList[i + 1]);



                        XYZ oPoint= GetXyzClone(oList[i+1]);

                        Autodesk.Revit.DB.Line oLine = oApp.NewLineBound(oPoint0, oPointZ);

                        oReturn.Append(oLine);
                    }
                }
            }
            return oReturn;
        }

        /// <summary>
        /// get list of points of lines
        /// </summary>
        /// <param name="curveArray"></param>
        /// <returns></returns>
        public static List<XYZ> GetPointsAll(CurveArray curveArray)
        {
            // Adds two points per curve, from GetEndPoint with index 0 and then 1, so endpoints
            // shared by connected curves appear twice: three connected lines give six points.
            List<XYZ> oReturn = new List<XYZ>();
            foreach (Curve curve in curveArray)
            {
                oReturn.Add(MyGeometry.GetEndPoint(curve, 0));
                oReturn.Add(MyGeometry.GetEndPoint(curve, 1));
            }
            return oReturn;
        }

        /// <summary>
        /// CurveLoop.GetPlane throws when the loop is not planar. That error is logged here, and
        /// null is returned.
        /// </summary>
        public static Plane GetPlane(CurveLoop curveLoop)
        {
            try
            {
               return curveLoop.GetPlane();
            }
            catch (Exception exexception)
            {
                DebugUtilities.WriteLine(" GetPlane(CurveLoop curveLoop)  ", exexception);
            }
            return null;
        }

        /// <summary>
        /// Splits every edge of the face into bound lines between consecutive tessellation points,
        /// kept in edge order and original direction without cloning the points. This is the input
        /// that GetCurveLoopListWithReverse chains.
        /// </summary>
        public static List<Autodesk.Revit.DB.Line> GetLinesTessellated(Autodesk.Revit.ApplicationServices.Application application, Face face)
        {
            List<Autodesk.Revit.DB.Line> oReturn = new List<Autodesk.Revit.DB.Line>();

            CreationApplication oApp = application.Create;
        
                
            foreach (EdgeArray oEdgeArray in face.EdgeLoops)
            {
                foreach (Edge oEdge in oEdgeArray)
                {
                    List<XYZ> oList = oEdge.Tessellate().ToList();
                    for (int i = 0; i < oList.Count - 1; i++)
                    {
                        Autodesk.Revit.DB.Line oLine = oApp.NewLineBound(oList[i], oList[i + 1]);
                        oReturn.Add(oLine);
                    }
                }
            }
            return oReturn;
        }

        /// <summary>
        /// Returns each face edge as its own curve without tessellating it, so arcs stay arcs and
        /// the number of items equals the number of edges.
        /// </summary>
        public static List<Curve> GetLinesCurvesFromFace(Autodesk.Revit.ApplicationServices.Application application, Face face)
        {
            List<Curve> oReturn = new List<Curve>();

            CreationApplication oApp = application.Create;


            foreach (EdgeArray oEdgeArray in face.EdgeLoops)
            {
                foreach (Edge oEdge in oEdgeArray)
                {
                    Curve oCurve =oEdge.AsCurve();

                    oReturn.Add(oCurve);
                }
            }
            return oReturn;
        }


        /// <summary>
        /// Sums the areas of the faces. A face whose Area read throws is skipped silently and adds
        /// nothing, so the total can be lower than the true sum without any error.
        /// </summary>
        public static double GetFacesArea(List<Face> faces)
        {
            double dArea = 0;
            foreach (var face in faces)
            {
                try
                {
                    dArea = dArea + face.Area;
                }
                catch
                {
                }
                
            }

            return dArea;
        }
        /// <summary>
        /// Tessellates the curves into lines, lets ProceedLinesData group them, and creates one
        /// CurveLoop from each group it returns. CurveLoop.Create errors are not caught.
        /// </summary>
        public static List<CurveLoop> GetCurveLoopList(Autodesk.Revit.ApplicationServices.Application application, List<Curve> curveList)
        {
            List<List<Curve>> o = MyGeometry.GetContinuosLines(application, curveList);
            List<CurveLoop> oReturn = new List<CurveLoop>();
            foreach (List<Curve> oListCurves in o)
            {
                Autodesk.Revit.DB.CurveLoop oCurveLoop = Autodesk.Revit.DB.CurveLoop.Create(oListCurves);
                oReturn.Add(oCurveLoop);
            }
            return oReturn;
        }
        private static List<List<Curve>> GetContinuosLines(Autodesk.Revit.ApplicationServices.Application application, List<Curve> curveList)
        {
            List<Autodesk.Revit.DB.Line> o= MyGeometry.GetLinesTessellated(application, curveList);
            ProceedLinesData oProceedLinesData = new ProceedLinesData(application,o);
            return oProceedLinesData.GetLinesContinuos();
        }
        /// <summary>
        /// Same segment splitting as the face overload, applied to arbitrary curves in list order.
        /// </summary>
        public static List<Autodesk.Revit.DB.Line> GetLinesTessellated(Autodesk.Revit.ApplicationServices.Application application, List<Curve> curveList)
        {
          
                List<Autodesk.Revit.DB.Line> oReturn = new List<Autodesk.Revit.DB.Line>();
                CreationApplication oApp = application.Create;
                foreach (Curve oCurve in curveList)
                {
                    List<XYZ> oList =  oCurve.Tessellate().ToList();
                    for (int i = 0; i < oList.Count - 1; i++)
                    {
                        Autodesk.Revit.DB.Line oLine = oApp.NewLineBound(oList[i], oList[i + 1]);
                        oReturn.Add(oLine);
                    }
                }
                return oReturn;
            
        }

        /// <summary>
        /// Rotates the family instance about an axis through its location point so that its
        /// HandOrientation angle, measured from the direction of a horizontal version of the curve
        /// around the instance's cross-product vector, is adjusted by the difference to the
        /// requested angle. With a requested angle of 1.2 and a current hand angle of 0.5, the
        /// rotation amount is 0.7.
        /// </summary>
        public static void RotateFamilyInstanceAlongLocationLineAndHandOrientation(ExternalCommandData commandData, Curve curve, FamilyInstance familyInstance, double angle)
        {
            try
            {
                Autodesk.Revit.DB.Line oLocationCurve = commandData.Application.Application.Create.NewLineBound(MyGeometry.GetEndPoint(curve, 0), MyGeometry.GetEndPoint(curve, 1));
                if (oLocationCurve != null)
                {
                    XYZ pt0 = MyGeometry.GetLocationPointPoint(familyInstance);
                    Autodesk.Revit.DB.Line oLocationCurveZero = MyGeometry.GetHorizontalLineFromStartPoint(commandData, oLocationCurve);
                    XYZ vPar = MyGeometry.GetVectorOfCurve(oLocationCurveZero);
                    XYZ vPerp = MyGeometry.GetFamilyInstanceCrossProduct(familyInstance);

                    double familyInstanceHandAngle = vPar.AngleOnPlaneTo(familyInstance.HandOrientation, vPerp);

                    double eleRotAngle = angle - familyInstanceHandAngle; ;
                    try
                    {
                        // Differences under 0.001 radians are treated as already aligned, and no
                        // rotation is made. A failure in the rotation itself is swallowed without
                        // logging.
                        if (System.Math.Abs(eleRotAngle) > 0.001)
                        {
                            Autodesk.Revit.DB.Line oLine = commandData.Application.Application.Create.NewLineUnbound(pt0, vPerp * -1.0);
                            ElementTransformUtilities.RotateElement(commandData.Application.ActiveUIDocument.Document, familyInstance.Id, oLine, eleRotAngle, true);
                        }
                    }
                    catch
                    {
                    }

                }
            }
            catch (Exception exexception)
            {
                DebugUtilities.WriteLine(" RotateFamilyInstanceAlongLocationLineAndHandOrientation  ", exexception);
            }

        }

        /// <summary>
        /// Returns the first intersection point, or null when there is none or the lookup failed.
        /// </summary>
        public static XYZ GetIntersectPointFirst(Curve curve, Curve curve1)
        {
            try
            {
                List<XYZ> oPoints= GetIntersectPoints(curve, curve1);
                if (oPoints!=null)
                {
                    return oPoints.FirstOrDefault();
                }
            }
            catch (Exception exception)
            {
                DebugUtilities.WriteLine(" GetIntersectPointFirst(Curve curve, Curve curve1)  ", exception);
            }
            return null;
        }
        /// <summary>
        /// Collects the XYZ point of every intersection result, leaving out results without a
        /// point. When the curves do not meet, the list is empty. Null is returned only after an
        /// exception.
        /// </summary>
        public static List<XYZ>  GetIntersectPoints(Curve curve, Curve curve1)
        {
            try
            {
                List<XYZ> oReturn= new List<XYZ>();
                IntersectionResultArray result;
                curve.Intersect(curve1, out result);
                if (result!=null)
                {
                    foreach (IntersectionResult oIntersectionResult in result)
                    {
                        if (oIntersectionResult.XYZPoint!=null)
                        {
                            oReturn.Add(oIntersectionResult.XYZPoint);
                        }
                    }
                }

                return oReturn;
            }
            catch (Exception exception)
            {
                DebugUtilities.WriteLine(" GetIntersectPoints(Curve curve, Curve curve1)  ", exception);
            }
            return null;
        }


        /// <summary>
        /// Unit direction from p0 toward p1: (0,0,0) to (3,4,0) gives (0.6,0.8,0). Any exception is
        /// logged, and null is returned.
        /// </summary>
        public static XYZ GetVector(XYZ p0, XYZ p1)
        {

            try
            {
                return (p1 - p0).Normalize();
            }
            catch (Exception exception)
            {
                DebugUtilities.WriteLine(" aaaa  ", exception);
            }
            return null;
        }
    }
}
