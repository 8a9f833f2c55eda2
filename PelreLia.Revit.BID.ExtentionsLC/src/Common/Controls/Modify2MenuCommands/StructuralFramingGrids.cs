/*
 * Fills a location mark parameter on each framing element with the name of a grid it meets.
 * SetLocationMarks collects the document's grids once and, for each element, blanks the parameter
 * and takes its location line. It then tests that line against every straight grid, redrawn at the
 * height of the beam end being marked. Start and end modes need the intersection within 0.001 of
 * that end, and the plain mode needs an Overlap result. Each match overwrites the value, so the
 * last matching grid wins. Failures on one element are swallowed and the loop moves to the next.
 * Setting the parameters needs an open transaction, which this code does not start.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Security;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

using PelreLia.Revit.BID.ExtentionsLC.BID.AnalyzeQuantities;
using PelreLia.Revit.BID.ExtentionsLC.BID.WallJoins;
using PelreLia.Revit.BID.ExtentionsLC.BID.FamilyBrowser;
using PelreLia.Revit.BID.ExtentionsLC.Properties;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataSerializations;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataReader;
using PelreLia.Revit.BID.ExtentionsLC.Common.CategoryConfiguration.ConfigurationControllers;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using PelreLia.Revit.BID.ExtentionsLC.Forms;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2MenuCommands
{
    /// <summary>
    /// Writes grid names into a beam's location mark parameters. A beam gets the name of a grid
    /// whose line, projected to the beam's start height (end height for the end mark), meets it at its start, at its end, or
    /// overlaps it along its length.
    /// </summary>
    public class StructuralFramingGrids
    {
        //------- CONSTANTS ------------------------------------------------------
        #region CONSTANTS

        //------- VARIABLES -------
        #region VARIABLES

        [Flags]
        public enum LocationMarkType
        {
            StartLocationMark = 0,
            EndLocationMark = 1,
            LocationMark = EndLocationMark + 1
        }

        private Autodesk.Revit.UI.ExternalCommandData _commandData;

        private string _framingLocationMarkParameterName = "Location Mark";

        private string _framingLocationMarkStartParameterName = "Start Location Mark";

        private string _framingLocationMarkEndParameterName = "End Location Mark";

        #endregion
        #endregion


        //------- ATTRIBUTES -------
        #region ATTRIBUTES

        //------- CONSTRUCTOR -------
        #region CONSTRUCTOR

        public StructuralFramingGrids(Autodesk.Revit.UI.ExternalCommandData commandData)
        {
            _commandData = commandData;
        }


        #endregion
        #endregion

        //------- METHODS -------
        #region METHODS
        public void SetLocationMarks(List<Element> relatedElements, string parameterName, LocationMarkType locationMarkType)
        {
            // The grids are fetched once per call and reused for every element.
            HashSet<Element> _existingGridsList = ElementInfoCS.GetElementsByTypeAndCategory(_commandData.Application.ActiveUIDocument.Document, typeof(Grid), BuiltInCategory.OST_Grids);

            foreach (Element mRelatedElement in relatedElements)
            {
                try
                {
                    Element actualElement = mRelatedElement;

                    Parameter LocationMarkParameter = actualElement.get_Parameter(parameterName);
                    // The value is cleared to a single space before the null and line checks. An
                    // element with no match, or with no location line found, keeps this blank.
                    ElementInfoCS.SetParameterValue(mRelatedElement, parameterName, " ");
                    if (LocationMarkParameter == null) continue;

                    Line beamline = MyGeometry.GetLocationCurveLine(_commandData.Application.Application, actualElement);
                    if (beamline == null) continue;

                    foreach (Element gridElement in _existingGridsList)
                    {
                        Curve gridCurve = ElementInfoCS.GetGridCurve(gridElement);
                        // Curved grids are skipped; only straight grids are tested.
                        if (!(gridCurve is Line)) continue;
                        var actualLine = gridCurve as Line;
                        var point = MyGeometry.GetEndPoint(actualLine, 0);
                        var point2 = MyGeometry.GetEndPoint(actualLine, 1);
                        // The grid is rebuilt at the Z of the beam end being marked (the start for the
                        // other marks) so the intersection test works in plan. For a sloped beam, only
                        // that end lies on that plane.
                        var markZ = MyGeometry.GetEndPoint(beamline, locationMarkType == LocationMarkType.EndLocationMark ? 1 : 0).Z;
                        // For example, a grid from (0,0,0) to (0,10,0) with a mark height of 3.2
                        // becomes the line (0,0,3.2) to (0,10,3.2).
                        var gridLine = mRelatedElement.Document.Application.Create.NewLineBound(new XYZ(point.X, point.Y, markZ), new XYZ(point2.X, point2.Y, markZ));
                        // GetLinesIntersectionPoint updates this by reference, and only the
                        // LocationMark case reads it.
                        var setResult = SetComparisonResult.Disjoint;
                        XYZ intersectionPoint = MyGeometry.GetLinesIntersectionPoint(beamline, gridLine, ref setResult);
                        switch (locationMarkType)
                        {
                            case LocationMarkType.StartLocationMark:
                                // The tolerance is 0.001 in Revit internal length units. An
                                // intersection 0.0004 from the start counts, while one at 0.002
                                // does not.
                                if (intersectionPoint != null && Math.Abs(intersectionPoint.DistanceTo(MyGeometry.GetEndPoint(beamline, 0))) < 0.001)
                                {
                                    LocationMarkParameter.Set(gridElement.Name);
                                }
                                break;
                            case LocationMarkType.EndLocationMark:
                                if (intersectionPoint != null && Math.Abs(intersectionPoint.DistanceTo(MyGeometry.GetEndPoint(beamline, 1))) < 0.001)
                                {
                                    LocationMarkParameter.Set(gridElement.Name);
                                }
                                break;

                            case LocationMarkType.LocationMark:
                                // Any result other than Overlap skips this grid. Here, where the
                                // grid crosses the beam does not matter.
                                if (setResult != SetComparisonResult.Overlap) continue;
                                LocationMarkParameter.Set(gridElement.Name);
                                break;
                        }
                    }

                }
                catch (Exception) { }
            }
        }
        #endregion

    }
}
