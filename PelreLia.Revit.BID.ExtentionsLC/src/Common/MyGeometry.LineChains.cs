/*
 * Joins a set of Revit lines into chains of touching segments. ProceedLinesData wraps each line in
 * a ProceedLinesDataItem whose Proceeded flag marks it as placed. GetLinesContinuos then grows a
 * chain from the first line, each step taking the nearest unplaced line and either appending it,
 * rebuilt through the application's NewLineBound, or starting a new chain when the gap is wider
 * than 0.0001.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using Autodesk.Revit.ApplicationServices;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using System.Linq;

namespace PelreLia.Revit.BID.ExtentionsLC.Common
{
    public partial class MyGeometry
    {
        public enum ElementGeometryType
        {
            Undefined = 0,
            Solid = 1,
            Instance = 2            
        }
        public enum VectorDirection
        {
            Undefined = 0,
            Right = 1,
            Left = 2            
        }
        public class ProceedLinesData
        {
            /// <summary>
            /// Набор отрезков для обработки
            /// </summary>
            public List<ProceedLinesDataItem> Data;
            /// <summary>
            /// Экземпляр приложения
            /// Нужен для использования функционала новых методов сегментов, который не предоставляет лоадер
            /// </summary>
            private Autodesk.Revit.ApplicationServices.Application _application = null;
            private List<Line> _lines = null;
            public ProceedLinesData(Autodesk.Revit.ApplicationServices.Application application, List<Line> lines)
            {
                _application = application;
                _lines = lines;
                Data = new List<ProceedLinesDataItem>();
                foreach (Line l in lines)
                {
                    Data.Add(new ProceedLinesDataItem(l));
                }
            }

            /// <summary>
            /// Data[0] seeds the first chain whatever its flag, and an empty Data makes it throw.
            /// </summary>
            public List<List<Curve>> GetLinesContinuos()
            {
                List<List<Curve>> LinesContinuos = new List<List<Curve>>();
                List<Curve> currentLinesContinuos = new List<Curve>();
                Line currentLine = (Line)Data[0].Line.Clone();
                XYZ endPoint = GetEndPoint(currentLine, 1);                
                currentLinesContinuos.Add(currentLine);           
                Data[0].Proceeded = true;
                // Each pass places one line or breaks, so the seed plus at most 9999 more lines
                // end up in the result.
                for (int i = 0; i < 9999; i++)
                {
                    // For each item, the nearer end gives its distance to the chain end, and the
                    // other end becomes nextPoint, the new chain end if it is joined.
                    var distanceList0 = Data.Select(item => new {item = item,  dist0 = endPoint.DistanceTo(GetEndPoint(item.Line, 0))});
                    var distanceList1 = distanceList0.Select(item => new {item = item, dist1 = endPoint.DistanceTo(GetEndPoint(item.item.Line, 1))});
                    var distanceListMin = distanceList1.Select(item => new {item = item, dist = item.item.dist0 < item.dist1 ? item.item.dist0 : item.dist1});
                    var distanceList = distanceListMin.Select(item => new {
                        item = item,
                        nextPoint = item.item.item.dist0 < item.item.dist1 ? GetEndPoint(item.item.item.item.Line, 1) :  GetEndPoint(item.item.item.item.Line, 0)
                    });
                    // Sorting comes before the Proceeded filter, so First() is the nearest
                    // unplaced line; ties keep list order.
                    var proceedDistList = distanceList.OrderBy(item => item.item.dist).Where(item => !item.item.item.item.item.Proceeded);
                    var filteredList = proceedDistList.Select(item => new { dist = item.item.dist, nextPoint = item.nextPoint, distPoint0 = item.item.item.item.dist0, distPoint1 = item.item.item.dist1, item = item.item.item.item.item });

                    if (filteredList.Count() == 0) 
                    {
                        break;                   
                    }
                    var elements = filteredList.First();                    
                    // Example: chain (0,0)-(1,0) ends at (1,0); line (2,0)-(1,0) is 0 away, so
                    // (1,0)-(2,0) is appended; line (5,0)-(6,0) is then 3 away, so it starts a new
                    // chain ending at (6,0).
                    if(elements.dist > 0.0001)
                    { 
                        LinesContinuos.Add(currentLinesContinuos); 
                        currentLinesContinuos = new List<Curve>();
                        // A new chain keeps the line's own direction and continues from its end 1,
                        // whichever end was nearer.
                        currentLine = (Line)elements.item.Line.Clone();                        
                        currentLinesContinuos.Add(currentLine);
                        endPoint = GetEndPoint(currentLine, 1);
                        elements.item.Proceeded = true;
                    }
                    else
                    {                        
                        // Starting at endPoint keeps the chain contiguous even when the source
                        // line ran the other way.
                        currentLine = _application.Create.NewLineBound(endPoint, elements.nextPoint);                         
                        currentLinesContinuos.Add(currentLine);
                        endPoint = GetEndPoint(currentLine, 1);
                        elements.item.Proceeded = true;

                    }
                                        
                }                
                // The last chain is only added here, after the loop.
                LinesContinuos.Add(currentLinesContinuos);
                return LinesContinuos;
            }
        }  
        public class ProceedLinesDataItem
        {
            public Line Line;
            /// <summary>
            /// GetLinesContinuos sets this once the line is placed and skips flagged items when
            /// searching.
            /// </summary>
            public bool Proceeded;
            public ProceedLinesDataItem(Line Line)
            {
                this.Line = Line;
                this.Proceeded = false ;
            }
        }
    }
}
