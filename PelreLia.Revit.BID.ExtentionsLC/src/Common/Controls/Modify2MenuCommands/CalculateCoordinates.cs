/*
 * Computes where Revit elements sit, as elevations and plan points, in project coordinates and in
 * shared survey coordinates. Every shared value starts from the project position of the active
 * project location, read at the project origin. Its elevation is added to project Z, and its
 * east-west, north-south and angle values feed the point conversion. Family instances in either
 * column category take their elevations from their level and offset parameters, and other elements
 * from their bounding box or location point. When the constructor is asked to, it sets up a length
 * parameter on Project Information, which CalculateCoordinatess later needs to turn coordinates
 * into display strings.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;

using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2MenuCommands
{
    /// <summary>
    /// Methods that take an Element read the position from that element's document. The XYZ
    /// overloads and CalculateCoordinatess read it from the active UI document held in
    /// _application.
    /// </summary>
    public class CalculateCoordinates
    {
        #region Properties

        /// <summary>
        /// Set once in the constructor. It gives access to the active UI document, to the category
        /// set factory and to the shared parameter helper.
        /// </summary>
        UIApplication _application;

        /// <summary>
        /// True only when the constructor asked for the length parameter and SetTmpLengthParameter
        /// reported success. While it is false, CalculateCoordinatess returns an empty string.
        /// </summary>
        bool _isSetTmpLengthParameter;


        #endregion

        #region Constructors

        /// <summary>
        /// Passes the command data's UIApplication to the main constructor, so both constructors
        /// set up the same state.
        /// </summary>
        public CalculateCoordinates(ExternalCommandData commandData, bool setLengthParameter)
            : this(commandData.Application, setLengthParameter)
        {
        }


        /// <summary>
        /// This Project Information parameter is used as a scratch field. SetTmpLengthParameter
        /// looks it up or creates it, and CalculateCoordinatess writes lengths into it to read them
        /// back as formatted text.
        /// </summary>
        private string _tmpLengthParameterName = "BID_Tmp_Length";

        public CalculateCoordinates(UIApplication revitApplication, bool setLengthParameter)
        {
            _application = revitApplication;
            if (setLengthParameter)
            {
                // The parameter setup runs here, during construction, against the active UI
                // document. If setLengthParameter is false, the flag keeps its default of false.
                _isSetTmpLengthParameter = SetTmpLengthParameter();
            }
        }
        #endregion

        #region Public and Internal Members

        public double CalculateSharedElevationBottomBoundingBox(Element element)
        {
            // Passing null for the view gives the element's model extents, not extents tied to any
            // view.
            BoundingBoxXYZ bBox = element.get_BoundingBox(null);
            if (bBox != null)
            {
                XYZ originPoint = new XYZ(0, 0, 0);
                // The project position at the project origin gives the survey elevation of that
                // origin. Adding a project Z to it gives a shared elevation.
                ProjectPosition actPosition = element.Document.ActiveProjectLocation.get_ProjectPosition(originPoint);
                // Example: survey elevation 10 and box Min.Z 2.5 give 12.5.
                return actPosition.Elevation + bBox.Min.Z;
            }
            
            // A missing bounding box returns 0, which callers cannot tell apart from a real
            // elevation of 0.
            return 0; 
        }

        /// <summary>
        /// Works like the bottom version but adds Max.Z, so it gives the shared elevation of the
        /// top of the box.
        /// </summary>
        public double CalculateSharedElevationTopBoundingBox(Element element)
        {
            BoundingBoxXYZ bBox = element.get_BoundingBox(null);
            if (bBox != null)
            {
                XYZ originPoint = new XYZ(0, 0, 0);
                ProjectPosition actPosition = element.Document.ActiveProjectLocation.get_ProjectPosition(originPoint);
                return actPosition.Elevation + bBox.Max.Z;
            }

            return 0;
        }


        public double CalculateSharedElevationTop(Element element)
        {
            // Column family instances use their top level plus its offset. Every other element,
            // including a column without a category, falls back to the top of its bounding box.
            if ((element is FamilyInstance) && element.Category != null)
            {
                if (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Columns || element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralColumns)
                {
                    return CalculateSharedElevationTopColumns(element);
                }

            }
            return CalculateSharedElevationTopBoundingBox(element);
        }

        public double CalculateSharedElevationBottomColumns(Element element)
        {
            XYZ originPoint = new XYZ(0, 0, 0);
            ProjectPosition actPosition =
                element.Document.ActiveProjectLocation.get_ProjectPosition(originPoint);

            // If the column lookup fails, it returns 0, so the result is just the survey
            // elevation. Example: base level 3.0, offset 0.5 and survey elevation 10 give 13.5.
            return (CalculateProjectElevationBottomColumns(element)) + actPosition.Elevation;

        }

        public double CalculateSharedElevationTopColumns(Element element)
        {
            XYZ originPoint = new XYZ(0, 0, 0);
            ProjectPosition actPosition =
                element.Document.ActiveProjectLocation.get_ProjectPosition(originPoint);

            // Same as the bottom version, but it reads the top level and the top offset.
            return (CalculateProjectElevationTopColumns(element)) + actPosition.Elevation;

        }

        /// <summary>
        /// Takes Z from the location point when there is one. Otherwise it takes the bounding box
        /// minimum. Column parameters are never consulted here.
        /// </summary>
        public double CalculateSharedElevationBottomByLocationPoint(Element element)
        {
            XYZ originPoint = new XYZ(0, 0, 0);
            ProjectPosition actPosition =
                element.Document.ActiveProjectLocation.get_ProjectPosition(originPoint);

            // Starting from the survey elevation makes the Z added below a shared value. Example:
            // elevation 10 and point Z 3 give 13.
            double resultHeight = actPosition.Elevation;

            XYZ lPoint = null;
            LocationPoint location = element.Location as LocationPoint;
            if (location == null)
            {
                BoundingBoxXYZ bBox = element.get_BoundingBox(null);
                lPoint = bBox.Min;
            }
            else
            {
                lPoint = location.Point;
            }

            resultHeight = resultHeight + lPoint.Z;

            return resultHeight;

        }

        public double CalculateSharedElevationBottom(Element element)
        {
            // In C#, | binds tighter than &&, so this reads as: instance, and category present,
            // and in either column category. The | evaluates both category tests.
            if ((element is FamilyInstance) && element.Category != null 
                && (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Columns) | ((element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralColumns)))
            {
                return CalculateSharedElevationBottomColumns(element);
            }
            return CalculateSharedElevationBottomBoundingBox(element);
        }


        /// <summary>
        /// Builds a project top from CalculateProjectElevationBottom plus a height filled in by
        /// GetWidthAndHeight. Anything that is not a family instance keeps a height of 0, so its
        /// result equals its bottom.
        /// </summary>
        public double CalculateProjectElevationTopByLocationPoint(Element element)
        {
            double resultHeight = CalculateProjectElevationBottom(element);
            double length = 0;
            double height = 0;
            if (element is FamilyInstance)
            {
                FamilyInstance fr = element as FamilyInstance;
                InsertBeam.Util.GetWidthAndHeight(fr, ref length, ref height);
                // A height under 0.001 counts as not found. Bounding box Max.Z is then returned
                // directly instead of bottom plus height. If there is no box, the result falls
                // through to bottom plus that near-zero height.
                if (Math.Abs(height) < 0.001)
                {
                    BoundingBoxXYZ bBox = element.get_BoundingBox(null);
                    if (bBox != null)
                        return bBox.Max.Z;
                }
            }

            resultHeight = resultHeight + height;

            return resultHeight;
        }

        public double CalculateProjectElevationTop(Element element)
        {
            // Uses the same column test as CalculateProjectElevationBottom, with the top level for
            // columns and bounding box Max.Z for everything else.
            if ((element is FamilyInstance) && element.Category != null 
                && (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Columns) | ((element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralColumns)))
            {
                return CalculateProjectElevationTopColumns(element);
            }
            return CalculateProjectElevationTopBoundingBox(element);
        }

        /// <summary>
        /// Returns the base level's elevation plus the base offset, both in project coordinates.
        /// Example: level at 12.0 and offset -0.5 give 11.5.
        /// </summary>
        public double CalculateProjectElevationBottomColumns(Element element)
        {
            try
            {
                ElementId parLevel = ElementInfoCS.GetParameterValueAsElementId(element, BuiltInParameter.FAMILY_BASE_LEVEL_PARAM);
                // If the id does not resolve to a Level, the as-cast yields null and reading
                // Elevation throws. The catch below turns that into 0.
                Level baseLevel = ElementInfoCS.GetElement(element.Document, parLevel) as Level;
                double parOffset = ElementInfoCS.GetParameterValueAsDoubleNotNullable (element, BuiltInParameter.FAMILY_BASE_LEVEL_OFFSET_PARAM);


                return baseLevel.Elevation + parOffset;
            }
            catch (Exception)
            {
            }

            return 0;
        }

        /// <summary>
        /// Static form of CalculateProjectElevationBottomColumns with the same lookups and the same
        /// 0 on failure, for callers without an instance.
        /// </summary>
        public static double CalculateProjectElevationBottomColumnsS(Element element)
        {
            try
            {
                ElementId parLevel = ElementInfoCS.GetParameterValueAsElementId(element, BuiltInParameter.FAMILY_BASE_LEVEL_PARAM);
                Level baseLevel = ElementInfoCS.GetElement(element.Document, parLevel) as Level;
                double parOffset = ElementInfoCS.GetParameterValueAsDoubleNotNullable(element, BuiltInParameter.FAMILY_BASE_LEVEL_OFFSET_PARAM);


                return baseLevel.Elevation + parOffset;
            }
            catch (Exception)
            {
            }

            return 0;
        }


        /// <summary>
        /// Keeps the plan X and Y of the location point and replaces Z with base level elevation
        /// plus base offset. Returns null for elements without a location point, or if any lookup
        /// throws.
        /// </summary>
        public XYZ CalculateProjectCoordinatesColumns(Element element)
        {
            try
            {
                if (element.Location != null && element.Location is LocationPoint)
                {
                    LocationPoint location = element.Location as LocationPoint;
                    XYZ point = location.Point;

                    ElementId parLevel = ElementInfoCS.GetParameterValueAsElementId(element, BuiltInParameter.FAMILY_BASE_LEVEL_PARAM);
                    Level baseLevel = ElementInfoCS.GetElement(element.Document, parLevel) as Level;
                    double parOffset = ElementInfoCS.GetParameterValueAsDoubleNotNullable(element, BuiltInParameter.FAMILY_BASE_LEVEL_OFFSET_PARAM);


                    double elevation = baseLevel.Elevation + parOffset;

                    

                    return new XYZ(point.X, point.Y, elevation);
                }
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Mirror of the base-level method using the top level and top offset parameters. Any
        /// failure returns 0.
        /// </summary>
        public double CalculateProjectElevationTopColumns(Element element)
        {
            try
            {
                ElementId parLevel = ElementInfoCS.GetParameterValueAsElementId(element, BuiltInParameter.FAMILY_TOP_LEVEL_PARAM);
                Level topLevel = ElementInfoCS.GetElement(element.Document, parLevel) as Level;
                double parOffset = ElementInfoCS.GetParameterValueAsDoubleNotNullable(element, BuiltInParameter.FAMILY_TOP_LEVEL_OFFSET_PARAM);


                return topLevel.Elevation + parOffset;
            }
            catch (Exception)
            {
            }

            return 0;
        }


        /// <summary>
        /// Static form of CalculateProjectElevationTopColumns, with the same 0 on failure.
        /// </summary>
        public static double CalculateProjectElevationTopColumnsS(Element element)
        {
            try
            {
                ElementId parLevel = ElementInfoCS.GetParameterValueAsElementId(element, BuiltInParameter.FAMILY_TOP_LEVEL_PARAM);
                Level topLevel = ElementInfoCS.GetElement(element.Document, parLevel) as Level;
                double parOffset = ElementInfoCS.GetParameterValueAsDoubleNotNullable(element, BuiltInParameter.FAMILY_TOP_LEVEL_OFFSET_PARAM);


                return topLevel.Elevation + parOffset;
            }
            catch (Exception)
            {
            }

            return 0;
        }

        /// <summary>
        /// Project-coordinate counterpart of CalculateSharedElevationBottomByLocationPoint. It uses
        /// the same point choice but adds no survey elevation.
        /// </summary>
        public double CalculateProjectElevationBottomByLocationPoint(Element element)
        {
            XYZ originPoint = new XYZ(0, 0, 0);
            double resultHeight = 0;

            XYZ lPoint = null;
            LocationPoint location = element.Location as LocationPoint;
            if (location == null)
            {
                BoundingBoxXYZ bBox = element.get_BoundingBox(null);
                lPoint = bBox.Min;
            }
            else
            {
                lPoint = location.Point;
            }
            resultHeight = resultHeight + lPoint.Z;

            return resultHeight;
        }

        public double CalculateProjectElevationBottom(Element element)
        {
            // The column test groups the same way as in CalculateSharedElevationBottom. Columns
            // use the base level and offset, and other elements use bounding box Min.Z.
            if ((element is FamilyInstance) && element.Category != null 
                && (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Columns) | ((element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralColumns)))
            {
                   return CalculateProjectElevationBottomColumns(element);
            }
            return CalculateProjectElevationBottomBoundingBox(element);
            
        }

        /// <summary>
        /// Bounding box minimum Z in project coordinates, or 0 when the element has no box.
        /// </summary>
        public double CalculateProjectElevationBottomBoundingBox(Element element)
        {
            BoundingBoxXYZ bBox = element.get_BoundingBox (null);
            if (bBox != null) return bBox.Min.Z;


            return 0;
        }

        /// <summary>
        /// Bounding box maximum Z in project coordinates, or 0 when the element has no box.
        /// </summary>
        public double CalculateProjectElevationTopBoundingBox(Element element)
        {
            BoundingBoxXYZ bBox = element.get_BoundingBox(null);
            if (bBox != null) return bBox.Max.Z;

            return 0;
        }

        /// <summary>
        /// Chooses the project point that the coordinate methods convert. A location point is
        /// returned whatever pointType says. A location curve is sampled by pointType. Any other
        /// location, or none, gives null.
        /// </summary>
        private XYZ GetPointAtProject(Element element, CurveCalculationtype pointType)
        {
            XYZ point1 = null;
            if (element.Location != null)
            {
                Location lo = element.Location;
                if (lo != null)
                {
                    if (lo is LocationPoint)
                    {
                        LocationPoint location = element.Location as LocationPoint;
                        // Location-point elements return here, so even Undefined yields a point
                        // for them.
                        return location.Point;
                    }
                    if (lo is LocationCurve)
                    {
                        LocationCurve locationLine = lo as LocationCurve;

                        Curve curveLine = locationLine.Curve;

                        XYZ point = null;

                        // Shared and Project members of each pair choose the same point. Only the
                        // callers treat them differently.
                        switch (pointType)
                        {
                            case CurveCalculationtype.SharedStartPoint:
                            case CurveCalculationtype.ProjectStartPoint:

                                // With normalized set to true, 0, 0.5 and 1 span the curve's
                                // parameter range from start to end. For a line, 0.5 is the
                                // geometric midpoint.
                                point = curveLine.Evaluate(0, true);

                                break;

                            case CurveCalculationtype.SharedMiddlePoint:
                            case CurveCalculationtype.ProjectMiddlePoint:

                                point = curveLine.Evaluate(0.5, true);

                                break;

                            case CurveCalculationtype.SharedEndPoint:
                            case CurveCalculationtype.ProjectEndPoint:

                                point = curveLine.Evaluate(1, true);

                                break;

                            // Undefined leaves point null, so curve elements return null for it.
                            default:
                                break;
                        }
                        return point;
                    }
                }

            }
            return point1;
        }


        /// <summary>
        /// Reads the survey offsets and angle from the element's own document and converts the
        /// point chosen by pointType. A null point makes the converter throw, and the catch returns
        /// null.
        /// </summary>
        public XYZ CalculateSharedCoordinates(Element element, CurveCalculationtype pointType)
        {
            try
            {
                XYZ originPoint = new XYZ(0, 0, 0);
                ProjectPosition actPosition =
                    element.Document.ActiveProjectLocation.get_ProjectPosition(originPoint);

                double actAngle = actPosition.Angle;
                double actEW = actPosition.EastWest;
                double actNS = actPosition.NorthSouth;
                double actElevation = actPosition.Elevation;
                XYZ hostPoint = GetPointAtProject(element, pointType);

                return CalculateSharedCoordinates(hostPoint, actEW, actNS, actElevation, actAngle);
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Gives a result only for location-point elements; other elements return null. An element
        /// with no category throws on the category read, which is caught and returns null.
        /// </summary>
        public XYZ CalculateSharedCoordinates(Element element, double eastWest, double northSouth, double elevation,
            double angle)
        {
            try
            {
                if (Equals(element.Category.Id.IntegerValue, (int)BuiltInCategory.OST_StructuralColumns))
                {
                    Level hostF = element.Level;
                    hostF.get_Parameter(BuiltInParameter.LEVEL_ELEV);
                }
            }
            catch (Exception)
            {
                return null;
            }
            LocationPoint curveLocation = null;
            if (element.Location != null)
            {
                Location celemlocation = element.Location;
                if (celemlocation != null)
                {
                    if (celemlocation is LocationPoint)
                        curveLocation = element.Location as LocationPoint;
                }
            }


            if (curveLocation != null)
            {

                // Only the X and Y of this offset are used below. Z is formed from the elevation
                // argument directly.
                XYZ actProjPoint = new XYZ(eastWest, northSouth, elevation);
                //расстояние от центра координат до точки вставки
                double initXYZ = Math.Sqrt(Math.Pow(curveLocation.Point.X, 2) + Math.Pow(curveLocation.Point.Y, 2));
                //угол между базовой точкой и точкой вставки
                double hostPointAngle = 0;
                // When X is within 0.01 of zero, the angle is fixed at PI/2 and the rotation
                // argument is not applied.
                if (Math.Abs(curveLocation.Point.X) < 0.01) hostPointAngle = Math.PI / 2;
                else
                {
                    // Measures the angle from the Y axis as atan(|X|/|Y|), then subtracts the
                    // rotation, signed by quadrant: + in the first and third, - in the second and
                    // fourth. Example: (3, 4) with angle 0 gives about 0.6435 rad.
                    hostPointAngle =
                        Math.Atan(Math.Abs(curveLocation.Point.X) / Math.Abs(curveLocation.Point.Y)) -
                        (curveLocation.Point.X / Math.Abs(curveLocation.Point.X) *
                        (curveLocation.Point.Y / Math.Abs(curveLocation.Point.Y)) * angle);
                }
                double resultX = 0;
                double resultY = 0;
                // Z only gets the survey elevation added; the rotation does not affect it.
                double resultZ = elevation + curveLocation.Point.Z;

                // Example: radius 5 and angle 0.6435 give sin 0.6, so 5 × 0.6 × sign(+) = 3, plus
                // the east-west offset. Y follows the same way with cos 0.8, giving 4 plus
                // north-south.
                resultX = initXYZ * Math.Sin(hostPointAngle) * curveLocation.Point.X / Math.Abs(curveLocation.Point.X) +
                    actProjPoint.X;
                resultY = initXYZ * Math.Cos(hostPointAngle) * curveLocation.Point.Y / Math.Abs(curveLocation.Point.Y) +
                    actProjPoint.Y;
                return new XYZ(resultX, resultY, resultZ);
            }
            return null;
        }

        /// <summary>
        /// Shared-coordinate conversion that every other CalculateSharedCoordinates overload and
        /// CalculateCoordinatess rely on, working from raw survey values passed in.
        /// </summary>
        public XYZ CalculateSharedCoordinates(XYZ point, double eastWest, double northSouth, double elevation,
            double angle)
        {
            XYZ actProjPoint = new XYZ(eastWest, northSouth, elevation);
            //расстояние от центра координат до точки вставки
            double initXYZ = Math.Sqrt(Math.Pow(point.X, 2) + Math.Pow(point.Y, 2));
            //угол между базовой точкой и точкой вставки
            double hostPointAngle = 0;
            // X within 0.01 of zero is treated as lying on the Y axis (angle 0 from it).
            if (Math.Abs(point.X) < 0.01) hostPointAngle = 0;
            else
            {
                // With Y equal to 0 and X not, |X|/0 is positive infinity and Atan returns PI/2,
                // so (5, 0) with angle 0 maps to (5 + east-west, north-south). Example with
                // rotation: (3, 4) and angle 0.1 give 0.6435 - 0.1 = 0.5435, while (-3, 4) gives
                // 0.7435.
                hostPointAngle =
                    Math.Atan(Math.Abs(point.X) / Math.Abs(point.Y)) -
                    (Math.Sign(point.X) * Math.Sign(point.Y) * angle);
            }
            double resultX = 0;
            double resultY = 0;
            // Example: survey elevation 10 and point Z 2 give 12.
            double resultZ = elevation + point.Z;

            // Rebuilds X and Y from radius and angle, restores the signs, then adds the survey
            // offset. Example: (3, 4), angle 0, east-west 100, north-south 200 gives (103, 204).
            // A point on an axis has the sign 0 there, so that axis takes the offset alone.
            resultX = initXYZ * Math.Sin(hostPointAngle) * Math.Sign(point.X) +
                actProjPoint.X;
            resultY = initXYZ * Math.Cos(hostPointAngle) * Math.Sign(point.Y) +
                actProjPoint.Y;

            // Each coordinate that comes out as NaN falls back to the unconverted project value,
            // with no offset added.
            if (double.IsNaN(resultX)) resultX = point.X;
            if (double.IsNaN(resultY)) resultY = point.Y;
            if (double.IsNaN(resultZ)) resultZ = point.Z;

            return new XYZ(resultX, resultY, resultZ);
        }

        /// <summary>
        /// Makes sure Project Information carries the scratch length parameter. An existing one
        /// returns true at once. Otherwise a length definition bound only to Project Information is
        /// handed to CreateSharedParameters. It returns false only when an exception is thrown.
        /// </summary>
        private bool SetTmpLengthParameter()
        {
            try
            {

                Parameter currentParameter = _application.ActiveUIDocument.Document.ProjectInformation.get_Parameter(_tmpLengthParameterName);
                if (currentParameter != null) return true;
                #region Creating shareParameters file

                Dictionary<string, PelreLia.Revit.BID.ExtentionsLC.Utilities.MySharedParameters_vz.Definition>
                    mySharedParameters =
                        new Dictionary<string, PelreLia.Revit.BID.ExtentionsLC.Utilities.MySharedParameters_vz.Definition>();

                // строим кат. набор для тех, в которых ставим совместный параметр
                Category cat = _application.ActiveUIDocument.Document.Settings.Categories[BuiltInCategory.OST_ProjectInformation];
                CategorySet catSet = _application.Application.Create.NewCategorySet();
                catSet.Insert(cat);



                if (_application.ActiveUIDocument.Document.ProjectInformation.get_Parameter(_tmpLengthParameterName) == null)
                {
                    // The dictionary is keyed by parameter name, so it holds at most this one
                    // entry.
                    mySharedParameters[_tmpLengthParameterName] =
                        new PelreLia.Revit.BID.ExtentionsLC.Utilities.MySharedParameters_vz.Definition(_tmpLengthParameterName, ParameterType.Length,
                            catSet, false);
                }


                if (mySharedParameters.Count > 0)
                {
                    // The file name and group name are passed through to the helper unchanged.
                    PelreLia.Revit.BID.ExtentionsLC.Utilities.MySharedParameters_vz.CreateSharedParameters(_application, "BID_Coordinates.txt",
                        "BID_Coordinates",
                        mySharedParameters);
                    Parameter par = _application.ActiveUIDocument.Document.ProjectInformation.get_Parameter(_tmpLengthParameterName);
                    if (par != null) return true;
                    return true;
                }

                #endregion

                
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Returns the X and Y of the chosen point as "X;Y", formatted in the document's display
        /// units. Parameter.Set writes a value in internal units and AsValueString reads it back
        /// formatted. Z is dropped.
        /// </summary>
        public string CalculateCoordinatess(Element element, CurveCalculationtype pointType)
        {
            try
            {
                XYZ hostPoint = GetPointAtProject(element, pointType);

                // Without a point or without the scratch parameter, nothing is written and the
                // result is an empty string.
                if (hostPoint != null && _isSetTmpLengthParameter)
                {
                    switch (pointType)
                    {
                        case CurveCalculationtype.SharedStartPoint:
                        case CurveCalculationtype.SharedMiddlePoint:
                        case CurveCalculationtype.SharedEndPoint:
                            // Shared types convert with the active UI document's position and an
                            // unreversed angle.
                            XYZ resultXYZ = CalculateSharedCoordinates(hostPoint, false);

                            if (resultXYZ != null)
                            {
                                Parameter par = _application.ActiveUIDocument.Document.ProjectInformation.get_Parameter(_tmpLengthParameterName);

                                // Guards against a same-named parameter that is not a length; such
                                // a parameter falls through to an empty string.
                                if (par.Definition.ParameterType == ParameterType.Length)
                                {
                                    // Parameter.Set changes the document, so this must run inside
                                    // an open transaction. Otherwise the exception is swallowed
                                    // and an empty string returned. The parameter keeps the Y
                                    // value afterwards.
                                    par.Set(resultXYZ.X);
                                    var stX = par.AsValueString();
                                    par.Set(resultXYZ.Y);
                                    var stY = par.AsValueString();

                                    return stX + ";" + stY;
                                }
                            }
                            break;
                        case CurveCalculationtype.ProjectStartPoint:
                        case CurveCalculationtype.ProjectMiddlePoint:
                        case CurveCalculationtype.ProjectEndPoint:
                            {
                                // Project types format the raw project point with no survey offset
                                // or rotation.
                                Parameter par = _application.ActiveUIDocument.Document.ProjectInformation.get_Parameter(_tmpLengthParameterName);

                                if (par.Definition.ParameterType == ParameterType.Length)
                                {
                                    par.Set(hostPoint.X);
                                    var stX = par.AsValueString();
                                    par.Set(hostPoint.Y);
                                    var stY = par.AsValueString();

                                    return stX + ";" + stY;
                                }
                            }
                            break;



                        // Undefined ends up here, including for location-point elements that still
                        // produced a point.
                        default:
                            break;
                    }
                }
            }
            catch (Exception)
            {
            }
            return "";
        }

        /// <summary>
        /// Converts a project point with the active UI document's survey position. reverseAngle
        /// negates the rotation before conversion. Any exception, for example from a null point,
        /// returns null.
        /// </summary>
        public XYZ CalculateSharedCoordinates(XYZ coordinatesPoint, bool reverseAngle = false)
        {
            try
            {
                XYZ originPoint = new XYZ(0, 0, 0);
                ProjectPosition actPosition = _application.ActiveUIDocument.Document
                    .ActiveProjectLocation.get_ProjectPosition(originPoint);

                double actAngle = actPosition.Angle;

                #region reverse Angel

                if (reverseAngle)
                {
                    actAngle = -actAngle;
                }

                #endregion

                double actEW = actPosition.EastWest;
                double actNS = actPosition.NorthSouth;
                double actElevation = actPosition.Elevation;


                return CalculateSharedCoordinates(
                    coordinatesPoint,
                    actEW, actNS, actElevation,
                    actAngle);
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Same conversion as the bool overload, without reversal. It also hands the survey angle
        /// it used back to the caller through angle. If reading the position throws, angle keeps
        /// its incoming value.
        /// </summary>
        public XYZ CalculateSharedCoordinates(XYZ coordinatesPoint, ref double angle)
        {
            try
            {
                XYZ originPoint = new XYZ(0, 0, 0);
                ProjectPosition actPosition = _application.ActiveUIDocument.Document
                    .ActiveProjectLocation.get_ProjectPosition(originPoint);

                angle = actPosition.Angle;

                double actEW = actPosition.EastWest;
                double actNS = actPosition.NorthSouth;
                double actElevation = actPosition.Elevation;


                return CalculateSharedCoordinates(
                    coordinatesPoint,
                    actEW, actNS, actElevation,
                    angle);
            }
            catch (Exception)
            {
            }

            return null;
        }


        /// <summary>
        /// Uses the given document instead of the active one, subtracts angleToMinus and then
        /// optionally negates. Example: angle 0.5, angleToMinus 0.2 and reversed give -0.3.
        /// </summary>
        public XYZ CalculateSharedCoordinates(XYZ coordinatesPoint, Document document,
            double angleToMinus, bool reversedAngle = false)
        {
            try
            {
                XYZ originPoint = new XYZ(0, 0, 0);
                ProjectPosition actPosition = document.ActiveProjectLocation.get_ProjectPosition(originPoint);

                double actAngle = actPosition.Angle;

                #region minus angle to minis
                actAngle = actAngle - angleToMinus;
                #endregion

                #region reverse Angel

                if (reversedAngle)
                {
                    actAngle = -actAngle;
                }

                #endregion

                double actEW = actPosition.EastWest;
                double actNS = actPosition.NorthSouth;
                double actElevation = actPosition.Elevation;


                return CalculateSharedCoordinates(
                    coordinatesPoint,
                    actEW, actNS, actElevation,
                    actAngle);
            }
            catch (Exception)
            {
            }

            return null;
        }

        #endregion

        #region Nested Types

        /// <summary>
        /// Shared values make CalculateCoordinatess convert into survey coordinates, and Project
        /// values keep project coordinates. Both members of a pair select the same curve point.
        /// Undefined (0) selects no curve point and yields an empty string in
        /// CalculateCoordinatess.
        /// </summary>
        public enum CurveCalculationtype
        {
            Undefined,
            SharedStartPoint = 11,
            SharedMiddlePoint = 12,
            SharedEndPoint = 13,
            ProjectStartPoint = 21,
            ProjectMiddlePoint = 22,
            ProjectEndPoint = 23
        }
        #endregion
    }
}
