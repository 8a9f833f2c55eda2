using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Openings.Serialization
{
    /// <summary>
    /// Static helpers that build an offset outline from four connected lines; every failure path
    /// returns false rather than throwing.
    /// </summary>
    public class CORvtUtilities
    {
        /// <summary>
        /// Returnerer en Offset firkant hvis vi har de 4 rette fat i Offset
        /// </summary>
        public static bool CheckRectangleLines(ExternalCommandData commandData, List<Line> lines, double offset, ref CurveArray curveArray)
        {
            try
            {
                // Passed through to GetOffsetLine but never read there; the offset direction comes
                // only from the neighbouring line's direction.
                XYZ normal = new XYZ(0, 0, -1.0);
                if (lines.Count == 4) // Check for firkant
                {
                    // Unbounded guide line through the start of line 0, running along the
                    // direction from the end of line 1 to that start. Each offset line is trimmed
                    // at the bisectors of its own two corners instead.
                    Line l0 = commandData.Application.Application.Create.NewLineUnbound(MyGeometry.GetEndPoint(lines[0], 0), (MyGeometry.GetEndPoint(lines[0], 0) - MyGeometry.GetEndPoint(lines[1], 1)).Normalize());
                    // Second guide line through the end of line 0, running toward the end of line
                    // 2.
                    Line l1 = commandData.Application.Application.Create.NewLineUnbound(MyGeometry.GetEndPoint(lines[0], 1), (MyGeometry.GetEndPoint(lines[0], 1) - MyGeometry.GetEndPoint(lines[2], 1)).Normalize());

                    Line offsetLine = null;
                    // The closing corner (last line into first) is handled first, so the segment
                    // parallel to line 3 is the first curve appended.
                    if (GetOffsetLine(commandData, normal, lines[lines.Count - 1], lines[0], offset, l0, l1, out offsetLine))
                    {
                        curveArray.Append(offsetLine);
                        // Runs over pairs (0,1), (1,2) and (2,3). With the closing pair above,
                        // that gives one offset segment per side.
                        for (int i = 0; i < (lines.Count) - 1; i++)
                        {
                            offsetLine = null;
                            if (GetOffsetLine(commandData, normal, lines[i], lines[i + 1], offset, l0, l1, out offsetLine))
                            {
                                curveArray.Append(offsetLine);
                            }
                            else
                            {
                                return false;
                            }
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                    return false;
            }
            catch
            {
                // Any API exception, such as a zero-length line whose Normalize fails, is reported
                // as "not a rectangle" instead of being propagated.
                return false;
            }
            return true;
        }
        /// <summary>
        /// Offsets line0 against the direction of line1 by the given distance, then trims it to the
        /// bisectors of its two corners. Requires line1 to start within 0.001 of line0's end on every axis and
        /// to sit at pi/2 from line0 within 0.001 rad.
        /// </summary>
        private static bool GetOffsetLine(ExternalCommandData commandData, XYZ normal, Line line0, Line line1, double offset, Line line10, Line line11, out Line offsetLine)
        {
            try
            {
                offsetLine = null;
                XYZ line0start = MyGeometry.GetEndPoint(line0, 0);
                XYZ line0end = MyGeometry.GetEndPoint(line0, 1);
                XYZ line1start = MyGeometry.GetEndPoint(line1, 0);
                XYZ line1end = MyGeometry.GetEndPoint(line1, 1);
                XYZ line0dir = (line0end - line0start).Normalize();
                XYZ line1dir = (line1end - line1start).Normalize();
                // Sjekke om endene er ved siden av hverandre.
                if ((Math.Abs(line1start.X - line0end.X) <= 0.001) && (Math.Abs(line1start.Y - line0end.Y) <= 0.001) && (Math.Abs(line1start.Z - line0end.Z) <= 0.001))
                {
                    // Sjekke at linjene har 90 grader imellom hverandre.
                    if (Math.Abs(line0dir.AngleTo(line1dir) - Math.PI / 2) <= 0.001)
                    {
                        // Moving the start against line1's direction shifts line0 sideways by
                        // offset. For example, with line0 along +X, line1 along +Y and offset 0.5,
                        // the copy moves to y - 0.5.
                        Line offLine = commandData.Application.Application.Create.NewLineUnbound(line0start + (line1dir * -1.0) * offset, line0dir);
                        XYZ interSection0 = null;
                        XYZ interSection1 = null;

                        // Corner bisectors at the start and end of line0 bound the offset side.
                        line10 = commandData.Application.Application.Create.NewLineUnbound(line0start, (line0dir + line1dir).Normalize());
                        line11 = commandData.Application.Application.Create.NewLineUnbound(line0end, (line0dir - line1dir).Normalize());
                        IntersectionResultArray result;
                        offLine.Intersect(line10, out result);
                        // Exactly one crossing is required. A guide parallel to or coincident with
                        // the offset line gives none or an overlap, and the side is rejected.
                        if (result.Size == 1)
                        {
                            foreach (IntersectionResult ir in result)
                            {
                                interSection0 = ir.XYZPoint;
                            }
                        }
                        else
                        {
                            return false;
                        }
                        result = null;
                        offLine.Intersect(line11, out result);
                        if (result.Size == 1)
                        {
                            foreach (IntersectionResult ir in result)
                            {
                                interSection1 = ir.XYZPoint;
                            }
                        }
                        else
                        {
                            return false;
                        }

                        // The two crossing points may come out in either order, so the segment is
                        // ordered to run the same way as line0. That keeps the loop's direction
                        // consistent.
                        XYZ interSectionDir = (interSection1 - interSection0).Normalize();
                        if (line0dir.IsAlmostEqualTo(interSectionDir))
                        {
                            offsetLine = commandData.Application.Application.Create.NewLineBound(interSection0, interSection1);
                        }
                        else
                        {
                            if (line0dir.IsAlmostEqualTo(interSectionDir * -1.0))
                            {
                                offsetLine = commandData.Application.Application.Create.NewLineBound(interSection1, interSection0);
                            }
                            else
                            {
                                // Reached when the crossings are not collinear with line0, for
                                // example when both guides cross at the same point and the
                                // direction is undefined.
                                offsetLine = null;
                                return false;
                            }
                        }
                    }
                    else
                        return false;
                }
                else
                    return false;
            }
            catch
            {
                offsetLine = null;
                return false;
            }
            return true;
        }
    }
}
