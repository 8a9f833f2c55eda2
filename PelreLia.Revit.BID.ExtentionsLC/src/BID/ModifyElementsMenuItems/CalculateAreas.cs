/*
 * Sums the area of each given element's openings and writes that total into a named parameter of
 * the element. Calculate builds one energy analysis detail model of the whole document and pairs
 * each analytical opening with its host element and polyloop area. It keeps the openings whose
 * host shares the element's UniqueId and adds their areas. After all elements are written it
 * regenerates the document, and it disposes the model whether the work succeeds or fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.BID.ModifyElementsMenuItems
{
    public class CalculateAreas 
    {
        Autodesk.Revit.UI.ExternalCommandData _commandData;
        Document _document;
   
        public CalculateAreas()
        {
        }
        public CalculateAreas(Autodesk.Revit.UI.ExternalCommandData commandData)
        {
            _commandData = commandData;
            // Calculate reads this document, so it relies on this constructor having set it.
            _document = commandData.Application.ActiveUIDocument.Document;
        }
        public void Calculate(List<Element> elements,string parameterName)
        {
            // Declared outside the try so the finally block can dispose the model even when
            // creation or a later step throws.
            EnergyAnalysisDetailModel energyAnalysisDetailModel = null;
            try
            {
                EnergyAnalysisDetailModelOptions energyAnalysisDetailModelOptions = new EnergyAnalysisDetailModelOptions();
                energyAnalysisDetailModelOptions.SimplifyCurtainSystems = true;//monolit for multi in row in element
                energyAnalysisDetailModelOptions.IncludeShadingSurfaces = false;//here to turn off sun shade rows
                // The model is created once, before the loop, and every element is matched against
                // the same list of analytical openings.
                energyAnalysisDetailModel = EnergyAnalysisDetailModel.Create(_document, energyAnalysisDetailModelOptions);
                var analyticalElements = energyAnalysisDetailModel.GetAnalyticalOpenings().ToList();
                foreach (Element element in elements)
                {
                                        // Each opening is paired with the element found from
                                        // OriginatingElementId.HostElementId and with the area of
                                        // its polyloop.
                                        var areasQuery = from openings in
                                                             (from ao in analyticalElements
                                                             select new
                                                             {
                                                                 item = ao,
                                                                 elem = ElementInfoCS.GetElement(_document, ao.OriginatingElementId.HostElementId)
                                                             })
                                                         select new
                                                         {
                                                             item = openings,
                                                             area = openings.item.GetPolyloop().ComputeArea()

                                                         };
                    // Matching compares UniqueId values, so an element that hosts no analytical
                    // opening keeps a total of 0.
                    var filteredAreas = from filterAreas in areasQuery
                                        where element.UniqueId == filterAreas.item.elem.UniqueId
                                        select new
                                        {
                                            analyticalOpening = filterAreas.item.item,
                                            area = filterAreas.area
                                        };
                    // For example, two matching openings with areas 1.5 and 2.0 give a total of
                    // 3.5.
                    double totalArea = 0;
                    foreach (var area in filteredAreas)
                    {
                        totalArea += area.area;
                    }

                    // The total is written even when it is 0, which replaces any value the
                    // parameter held before.
                    ElementInfoCS.SetParameterValue(element, parameterName, totalArea);
                }
                // Regeneration runs once, after every parameter write in the loop.
                Utilities.Utilities.RegenerateDocument(_document);

            }
            catch (Exception ex) { DebugUtilities.WriteLine(" Calculate(List<Element> elements, string parameterName)  ", ex); }
            finally
            {
                try
                {
                    // The inner try catches and drops any error raised during cleanup, so it
                    // cannot leave the finally block.
                    if (energyAnalysisDetailModel != null) energyAnalysisDetailModel.Dispose();
                    GC.Collect();
                }
                catch { }
            }
        }
    }
}
