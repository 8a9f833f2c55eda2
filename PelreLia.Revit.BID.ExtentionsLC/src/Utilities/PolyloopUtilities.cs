/*
 * Splits a Revit analysis Polyloop into straight segments between its consecutive points,
 * including a closing segment from the last point back to the first. It can also measure the
 * loop's perimeter or draw it as model lines. GetPolyloopData groups the segments into runs, finds
 * the segment holding the highest endpoint, and returns that segment's whole run as the upper
 * curves and the remaining segments as the others. The segment numbering from GetLines is used
 * throughout: the CurveData entries, PolyloopLine records and group lookups all refer to segments
 * by that position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using Autodesk.Revit.DB.Analysis;

namespace PelreLia.Revit.BID.ExtentionsLC.Utilities
{
    public class PolyloopUtilities
    {
        /// <summary>
        /// Result of GetPolyloopData: UpperCurves holds the run containing the topmost endpoint,
        /// and OtherCurves holds the segments the comparer did not match to that run.
        /// </summary>
        public class PolyloopData
        {
            public List<CurveData> UpperCurves;
            public List<CurveData> OtherCurves;
        }

        public static PolyloopData GetPolyloopData(Autodesk.Revit.ApplicationServices.Application app, Polyloop polyloop)
        {
            PolyloopData polyloopData = new PolyloopData();
            polyloopData.UpperCurves = new List<CurveData>();
            polyloopData.OtherCurves = new List<CurveData>();

            var polyloopLines = GetLines(app, polyloop);

            PolyloopCombinedLinesArray combinedLinesArray = new PolyloopCombinedLinesArray();

            combinedLinesArray.CombinedLines = new List<PolyloopCombinedLine>();
            bool usedOneModel = false;
            PolyloopCombinedLine combinedLine = null;
            for(int i=0; i< polyloopLines.Count;i++)
            {
                Line modelLine = polyloopLines[i];
                // Despite the variable name, this is true for segments longer than 1. Each long
                // segment forms a group of its own, while consecutive segments of length 1 or less
                // share one group until the next long segment. For example, lengths 5, 0.3, 0.4,
                // 6, 0.2 give the groups {0}, {1,2}, {3}, {4}. The closing segment never joins the
                // first group.
                bool modelLine0Length = modelLine.Length > 1;
                if (modelLine0Length)
                {
                    combinedLine = new PolyloopCombinedLine();
                    combinedLinesArray.CombinedLines.Add(combinedLine);
                    combinedLine.PolyloopLines = new List<PolyloopLine>();
                    PolyloopLine polyloopLine = new PolyloopLine(i, modelLine);
                    combinedLine.PolyloopLines.Add(polyloopLine);
                    usedOneModel = false;
                }
                else if (usedOneModel)
                {
                    PolyloopLine polyloopLine = new PolyloopLine(i, modelLine);
                    combinedLine.PolyloopLines.Add(polyloopLine);
                }
                else
                {
                    combinedLine = new PolyloopCombinedLine();
                    combinedLinesArray.CombinedLines.Add(combinedLine);
                    combinedLine.PolyloopLines = new List<PolyloopLine>();
                    PolyloopLine polyloopLine = new PolyloopLine(i, modelLine);
                    combinedLine.PolyloopLines.Add(polyloopLine);
                    usedOneModel = true;
                }
            }

            // Adds two entries per segment, one for each endpoint, so every vertex appears twice,
            // once for each adjacent segment.
            List<CurveData> points = new List<CurveData>();
            for (int i = 0; i < polyloopLines.Count; i++)
            {
                CurveData p0 = new CurveData(i, MyGeometry.GetEndPoint(polyloopLines[i], 0), polyloopLines[i]);
                points.Add(p0);

                CurveData p1 = new CurveData(i, MyGeometry.GetEndPoint(polyloopLines[i], 1), polyloopLines[i]);
                points.Add(p1);
            }

            // Sorts endpoints by Z rounded to 5 decimals, highest first. Ties go to the segment
            // with the smaller vertical extent, then to the lower index. For example, if a flat
            // edge and a sloped edge both reach Z=10, the flat edge wins because its extent is 0.
            var ordered = from item in points
                          let point = item.Point
                          let curve = item.Curve
                          let p0 = MyGeometry.GetEndPoint(curve, 0)
                          let p1 = MyGeometry.GetEndPoint(curve, 1)
                          let distance = p0.DistanceTo(p1)
                          let distanceZ = Math.Abs(p0.Z - p1.Z)
                          let z = Convert.ToDecimal(Math.Round(point.Z, 5))
                          orderby z descending, distanceZ, item.Index
                          select new { Index = item.Index, Z = z, DistanceZ = distanceZ, Distance = distance, Point = point, Item = item };

            var list = ordered.ToList();

            // list[0] is the topmost endpoint, and its segment is always found because every
            // segment was placed in a group above. A polyloop with no points already throws inside
            // GetLines.
            var combinedLineUp = combinedLinesArray.GetCombinedLine(list[0].Index);
            for (int i = 0; i < combinedLineUp.PolyloopLines.Count; i++)
            {
                var line = combinedLineUp.PolyloopLines[i];
                polyloopData.UpperCurves.Add(new CurveData(line.Index, null, polyloopLines[line.Index]));
            }

            for (int i = 0; i < polyloopLines.Count; i++)
            {
                CurveData otherCurveData = new CurveData(i, null, polyloopLines[i]);
                // Each CurveData here is a new instance, so membership is decided by
                // CurveDataIndexComparer rather than by reference.
                if (!polyloopData.UpperCurves.Contains(otherCurveData, new CurveDataIndexComparer()))
                {
                    polyloopData.OtherCurves.Add(otherCurveData);
                }
            }

            return polyloopData;
        }

        public static List<Line> GetLines(Autodesk.Revit.ApplicationServices.Application app, Polyloop polyloop)
        {
            List<Line> polyloopLines = new List<Line>();
            // Used for Polyloop-LineLoops reconstruction.
            List<XYZ> polyloopPoints = polyloop.GetPoints().ToList();
            // N points give N-1 segments here, and the closing segment below brings the total to
            // N. Segment i runs from point i to point i+1, which is the numbering the grouping
            // relies on.
            for (int i = 0; i < polyloopPoints.Count - 1; i++)
            {
                Line line = app.Create.NewLineBound(polyloopPoints[i], polyloopPoints[i + 1]);
                polyloopLines.Add(line);
            }
            // Close the loop.
            Line line2 = app.Create.NewLineBound(polyloopPoints[polyloopPoints.Count - 1], polyloopPoints[0]);
            polyloopLines.Add(line2);
            return polyloopLines;
        }

        /// <summary>
        /// Creates one model line per segment through MyGeometry.DrawLine, in the same order as
        /// GetLines, so element i corresponds to segment i.
        /// </summary>
        public static List<ModelLine> DrawPolyline(Autodesk.Revit.DB.Document document, Autodesk.Revit.DB.Analysis.Polyloop pl)
        {
            List<ModelLine> lines = new List<ModelLine>();
            var list = pl.GetPoints().ToList();
            for (int i = 0; i < list.Count - 1; i++)
            {
                var p1 = list[i];
                var p2 = list[i + 1];
                var line = MyGeometry.DrawLine(document, p1, p2);
                lines.Add(line);
            }
            var lastline = MyGeometry.DrawLine(document, list[list.Count - 1], list[0]);
            lines.Add(lastline);

            return lines;
        }

        /// <summary>
        /// Sums the distances between consecutive points plus the closing distance. For example, a
        /// square of side 2 given as four corners yields 2+2+2 from the loop and 2 from the closing
        /// step, for a total of 8.
        /// </summary>
        public static double GetPerimeter(Autodesk.Revit.DB.Analysis.Polyloop polyloop)
        {
            double length = 0;
            var list = polyloop.GetPoints().ToList();
            for(int i=0; i< list.Count - 1;i++)
            {
                length += list[i].DistanceTo(list[i + 1]);
            }
            length += list[list.Count-1].DistanceTo(list[0]);            
            return length;
        }
        
        public class PolyloopCombinedLinesArray
        {
            public List<PolyloopCombinedLine> CombinedLines;
           
            /// <summary>
            /// Does a linear search that returns the first group containing a segment with this
            /// index, or null if no group contains it.
            /// </summary>
            public PolyloopCombinedLine GetCombinedLine(int index)
            {
                foreach (var combinedLine in CombinedLines)
                {
                    foreach (var line in combinedLine.PolyloopLines)
                    {
                        if (line.Index == index)
                        {
                            return combinedLine;
                        }
                    }
                }
                return null;
            }
        }

        public class PolyloopCombinedLine
        {
            public List<PolyloopLine> PolyloopLines;
        }

        /// <summary>
        /// Pairs a segment with its position in the list returned by GetLines.
        /// </summary>
        public class PolyloopLine
        {
            public int Index;
            public Line Line;
            public PolyloopLine(int Index, Line Line)
            {
                this.Index = Index;
                this.Line = Line;
            }
        }
    }
}
