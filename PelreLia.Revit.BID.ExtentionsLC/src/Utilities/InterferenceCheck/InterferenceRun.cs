/*
 * Finds the Revit elements that intersect a proximity solid placed around a given element,
 * searching only among the candidates grouped with that element's space. Callers pass two maps:
 * element id to space id, and space id to the candidate ElementIds. Each check looks up the
 * element's space and runs a FilteredElementCollector over that space's candidates, excluding the
 * element and its host, with an ElementIntersectsSolidFilter. The solid is a cylinder sized from
 * the bounding box, a cylinder or sphere shaped by rule parameters, a cylinder around a straight
 * curve, or the element's own solids as a fallback. Matches are appended to the ref list, which is
 * created on demand, and each public method swallows its exceptions.
 */
using System;
using System.Collections.Generic;

using PelreLia.Revit.BID.ExtentionsLC.Common.Serializations.RuleParameters;
using PelreLia.Revit.BID.ExtentionsLC.MEP.Utilities;
using PelreLia.Revit.BID.ExtentionsLC.Utilities.InterferenceCheckInterferenceRun;
using PelreLia.Revit.BID.ExtentionsLC.Utilities.InterferenceCheck.Controllers;
using PelreLia.Revit.BID.ExtentionsLC.Utilities.InterferenceCheck.Enums;
using PelreLia.Revit.BID.ExtentionsLC.Common.InterferenceCheck.WithTable;
[assembly: CLSCompliant(false)]
namespace PelreLia.Revit.BID.ExtentionsLC.Utilities.InterferenceCheck
{
    using System.Linq;

    using PelreLia.Revit.BID.ExtentionsLC.Common;

    using Autodesk.Revit.DB;

    using ElementId = Autodesk.Revit.DB.ElementId;

    public class InterferenceRun : I_InterferenceRun
    {

        #region [Propertied]
        /// <summary>
        /// A public field holding 500 with the millimetre display unit, passed through
        /// MyUnit.CovertToAPI. The first sprinkler method takes its radius as a parameter, so a
        /// caller may pass this value there.
        /// </summary>
        public double DefaultRadius = MyUnit.CovertToAPI(500, DisplayUnitType.DUT_MILLIMETERS);
        #endregion //[Propertied]

        #region [c-tors]
        public InterferenceRun()
        {

        }
        #endregion //[c-tors]

        #region [SecondaryMethods]

        /// <summary>
        /// Builds a cylinder around the instance's location point and collects the candidates it
        /// touches. The radius is half the horizontal diagonal of the bounding box, but never less
        /// than defaultRadius. The height is the box's Z extent. Example: with Min (0,0,0) and Max
        /// (2,2,1), point2 is (2,2,0), so the diagonal is 2.83 and half of it is 1.41. A
        /// defaultRadius of 1.64 then raises the radius to 1.64, and point3 (0,0,1) gives a height
        /// of 1.
        /// </summary>
        public void RunInterferenceCheckForSelectedSprinkler(Element element, ref List<Element> intersectingElements, double defaultRadius,
             Dictionary<int, int> elementSpaceDictionary, Dictionary<int, List<ElementId>> spaceElementsDictionary)
        {
            // The set is local to this call, so it prevents duplicates only within one call.
            // Matches from earlier calls that share the same list are not checked.
            HashSet<int> insertedElements = new HashSet<int>();
            try
            {
                // Only point-based family instances are handled. Any other element leaves
                // intersectingElements untouched.
                if (element != null && element is FamilyInstance && element.Location != null && element.Location is LocationPoint)
                {
                    BoundingBoxXYZ boundingBoxXYZ = element.get_BoundingBox(null);
                    if (boundingBoxXYZ != null)
                    {
                        FamilyInstance familyInstance = element as FamilyInstance;
                        if (familyInstance != null)
                        {
                            Transform transform = familyInstance.GetTransform();
                            if (transform != null && transform.BasisZ != null)
                            {
                                // The dictionary indexers throw if the element or its space is not
                                // mapped. The outer catch absorbs that, and nothing is added.
                                int spaceId = elementSpaceDictionary[element.Id.IntegerValue];
                                var elementIds = spaceElementsDictionary[spaceId];
                                if (elementIds != null && elementIds.Count > 0)
                                {
                                    XYZ location = (element.Location as LocationPoint).Point;

                                    // TopRight holds the box's Min corner and BottomLeft holds its
                                    // Max corner. The names are used as they stand in the
                                    // arithmetic below.
                                    XYZ TopRight = boundingBoxXYZ.Min;
                                    XYZ BottomLeft = boundingBoxXYZ.Max;

                                    XYZ point2 = new XYZ(BottomLeft.X, BottomLeft.Y, TopRight.Z);

                                    // point2 shares Max's X and Y but Min's Z, so this distance is
                                    // the horizontal diagonal of the box at its bottom.
                                    double radius = point2.DistanceTo(TopRight);
                                    radius = radius / 2;

                                    if (radius < defaultRadius)
                                        radius = defaultRadius;

                                    XYZ point3 = new XYZ(TopRight.X, TopRight.Y, BottomLeft.Z);
                                    // point3 differs from Min only in Z, so this distance is the
                                    // box's vertical extent.
                                    double height = point3.DistanceTo(TopRight);

                                    CurveLoop profile = new Autodesk.Revit.DB.CurveLoop();

                                    XYZ loc3 = location;

                                    Autodesk.Revit.ApplicationServices.Application app = familyInstance.Document.Application;
                                    // Two semicircles, from 0 to π and from π to 2π, join end to
                                    // end into a closed circle. It lies in the global XY plane
                                    // through the location point and becomes the extrusion
                                    // profile.
                                    Arc circleArc1 = app.Create.NewArc(loc3, radius, 0, Math.PI, XYZ.BasisX, XYZ.BasisY);
                                    Arc circleArc2 = app.Create.NewArc(loc3, radius, Math.PI, Math.PI * 2, XYZ.BasisX, XYZ.BasisY);

                                    profile.Append(circleArc1);
                                    profile.Append(circleArc2);

                                    List<CurveLoop> allLoops = new List<CurveLoop>();
                                    allLoops.Add(profile);

                                    // The profile is extruded along the instance's own Z direction
                                    // by the box height.
                                    Solid proximityCylinder = GeometryCreationUtilities.CreateExtrusionGeometry(allLoops, transform.BasisZ, height);

                                    // The collector is limited to the candidate ids of the
                                    // element's space, so elements in other spaces are never
                                    // tested.
                                    FilteredElementCollector collector = new FilteredElementCollector(familyInstance.Document, elementIds);

                                    List<ElementId> excludeElementIds = new List<ElementId>();
                                    try
                                    {
                                        // The host lookup has its own try. If it fails, the check
                                        // still runs, and only the element itself is excluded.
                                        ElementInfoCS hostInfo = ElementInfoCS.GetHostData(familyInstance);
                                        if (hostInfo != null)
                                        {
                                            if (hostInfo.HostElement != null && hostInfo.HostElement.Id != null)
                                            {
                                                excludeElementIds.Add(hostInfo.HostElement.Id);
                                            }
                                        }
                                    }
                                    catch
                                    {
                                    }
                                    excludeElementIds.Add(familyInstance.Id);

                                    collector.Excluding(excludeElementIds);

                                    IList<Element> elements = collector.WherePasses(new ElementIntersectsSolidFilter(proximityCylinder)).ToElements();

                                    if (elements != null && elements.Count > 0)
                                    {
                                        if (intersectingElements == null)
                                        {
                                            intersectingElements = new List<Element>();
                                        }

                                        foreach (var elem in elements)
                                        {
                                            try
                                            {
                                                // Skips null entries, the source element, and ids
                                                // already added during this call.
                                                if (elem != null && elem.Id != null && elem.Id.IntegerValue != element.Id.IntegerValue && !insertedElements.Contains(elem.Id.IntegerValue))
                                                {
                                                    intersectingElements.Add(elem);
                                                    insertedElements.Add(elem.Id.IntegerValue);
                                                }
                                            }
                                            catch
                                            {
                                            }
                                        }

                                        // Only element references were copied into
                                        // intersectingElements, so clearing the collector's result
                                        // does not affect the caller's list.
                                        elements.Clear();
                                    }

                                    collector.Dispose();
                                }
                            }
                        }
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Tests the element's own solids rather than a clearance zone. Unlike the sprinkler
        /// methods, it first checks ContainsKey, so an unmapped element returns quietly. The mapped
        /// space id must also resolve to a SpatialElement. One set is shared across all solids, so
        /// an element hit by several solids is added once. This is the fallback used by the
        /// controller-driven overload whenever it cannot build a proximity solid.
        /// </summary>
        public void RunInterferenceCheckForElement(Element element, ref List<Element> intersectingElements, Dictionary<int, int> elementSpaceDictionary, Dictionary<int, List<ElementId>> spaceElementsDictionary)
        {
            try
            {
                // A null element throws here when its Id is read, and the outer catch ends the
                // call.
                if (elementSpaceDictionary != null && elementSpaceDictionary.Count > 0 && elementSpaceDictionary.ContainsKey(element.Id.IntegerValue))
                {
                    HashSet<int> insertedElements = new HashSet<int>();

                    SpatialElement spatialElement = ElementInfoCS.GetElement(element.Document, elementSpaceDictionary[element.Id.IntegerValue]) as SpatialElement;
                    if (spatialElement != null)
                    {
                        int spaceId = elementSpaceDictionary[element.Id.IntegerValue];
                        var elementIds = spaceElementsDictionary[spaceId];
                        if (elementIds != null && elementIds.Count > 0)
                        {
                            var solids = MyGeometry.GetSolids(element);
                            if (solids != null && solids.Count > 0)
                            {
                                // A failed host lookup leaves hostInfo null, and only the element
                                // itself is then excluded.
                                ElementInfoCS hostInfo = null;
                                try
                                {
                                    hostInfo = ElementInfoCS.GetHostData(element);
                                }
                                catch
                                {
                                }

                                List<ElementId> excludeElementIds = new List<ElementId>();
                                if (hostInfo != null && hostInfo.HostElement != null && hostInfo.HostElement.Id != null)
                                {
                                    excludeElementIds.Add(hostInfo.HostElement.Id);
                                }

                                excludeElementIds.Add(element.Id);

                                // WherePasses adds its filter to the collector itself. A fresh
                                // collector per solid therefore tests each solid on its own,
                                // instead of requiring a candidate to intersect every solid.
                                foreach (var elemSolid in solids)
                                {
                                    if (elemSolid != null)
                                    {
                                        FilteredElementCollector collector = new FilteredElementCollector(element.Document, elementIds);
                                        collector.Excluding(excludeElementIds);
                                        ElementIntersectsSolidFilter filter = new ElementIntersectsSolidFilter(elemSolid);

                                        IList<Element> elements = collector.WherePasses(filter).ToElements();

                                        if (elements != null && elements.Count > 0)
                                        {
                                            if (intersectingElements == null)
                                            {
                                                intersectingElements = new List<Element>();
                                            }

                                            foreach (var elem in elements)
                                            {
                                                try
                                                {
                                                    // The source element is already excluded in the
                                                    // collector, so only null entries and repeats are
                                                    // filtered here.
                                                    if (elem != null && elem.Id != null && !insertedElements.Contains(elem.Id.IntegerValue))
                                                    {
                                                        intersectingElements.Add(elem);

                                                        insertedElements.Add(elem.Id.IntegerValue);
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                            }
                                        }

                                        filter.Dispose();

                                        if (elements != null)
                                            elements.Clear();

                                        collector.Dispose();
                                    }
                                }
                            }


                        }
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// A variant driven by an explicit shape and rule parameters. Only the Cilinder shape
        /// builds a solid here, using the larger of the bounding-box value and the rule value for
        /// both radius and height. Example: a box-derived radius of 0.8 with a rule radius of 1.2
        /// gives 1.2. The circle is laid out with the instance's BasisX and BasisY, so it follows
        /// the instance's orientation rather than the global XY plane.
        /// </summary>
        public void RunInterferenceCheckForSelectedSprinkler1(Element element, ref List<Element> intersectingElements, SolidProfileShape shape, RuleParameterSet ruleParameterSet,
            Dictionary<int, int> elementSpaceDictionary, Dictionary<int, List<ElementId>> spaceElementsDictionary)
        {
            HashSet<int> insertedElements = new HashSet<int>();

            try
            {
                if (element != null && element is FamilyInstance && element.Location != null && element.Location is LocationPoint)
                {
                    BoundingBoxXYZ boundingBoxXYZ = element.get_BoundingBox(null);
                    if (boundingBoxXYZ != null)
                    {
                        FamilyInstance familyInstance = element as FamilyInstance;
                        if (familyInstance != null)
                        {
                            Transform transform = familyInstance.GetTransform();
                            if (transform != null && transform.BasisZ != null)
                            {
                                Solid proximitySolid = null;

                                int spaceId = elementSpaceDictionary[element.Id.IntegerValue];
                                var elementIds = spaceElementsDictionary[spaceId];
                                if (elementIds != null && elementIds.Count > 0)
                                {
                                    if (shape == SolidProfileShape.Cilinder)
                                    {
                                        // Both values are read from the rule set by the constant
                                        // parameter names and act as lower bounds below.
                                        double radius = ruleParameterSet.GetValueDouble1(InterferenceCheckConstants.Radius_ParameterName, 0);
                                        double height = ruleParameterSet.GetValueDouble1(InterferenceCheckConstants.Height_ParameterName, 0);

                                        XYZ location = (element.Location as LocationPoint).Point;

                                        XYZ TopRight = boundingBoxXYZ.Min;
                                        XYZ BottomLeft = boundingBoxXYZ.Max;

                                        XYZ point2 = new XYZ(BottomLeft.X, BottomLeft.Y, TopRight.Z);

                                        double radius1 = point2.DistanceTo(TopRight);
                                        radius1 = radius1 / 2;

                                        if (radius1 < radius)
                                            radius1 = radius;

                                        XYZ point3 = new XYZ(TopRight.X, TopRight.Y, BottomLeft.Z);
                                        double height1 = point3.DistanceTo(TopRight);
                                        if (height1 < height)
                                            height1 = height;

                                        // MyGeometry.GetCircle returns the closed profile loops,
                                        // centred on the location point.
                                        List<CurveLoop> allLoops = MyGeometry.GetCircle(familyInstance.Document.Application, location, radius1, transform.BasisX, transform.BasisY);

                                        proximitySolid = GeometryCreationUtilities.CreateExtrusionGeometry(allLoops, transform.BasisZ, height1);
                                    }

                                    FilteredElementCollector collector = new FilteredElementCollector(familyInstance.Document, elementIds);

                                    List<ElementId> excludeElementIds = new List<ElementId>();
                                    try
                                    {
                                        ElementInfoCS hostInfo = ElementInfoCS.GetHostData(familyInstance);
                                        if (hostInfo != null)
                                        {
                                            if (hostInfo.HostElement != null && hostInfo.HostElement.Id != null)
                                            {
                                                excludeElementIds.Add(hostInfo.HostElement.Id);
                                            }
                                        }
                                    }
                                    catch
                                    {

                                    }
                                    excludeElementIds.Add(familyInstance.Id);

                                    collector.Excluding(excludeElementIds);


                                    // For shapes other than Cilinder, proximitySolid is still null
                                    // when it reaches the filter. Whatever that raises ends in the
                                    // outer catch.
                                    IList<Element> elements = collector.WherePasses(new ElementIntersectsSolidFilter(proximitySolid)).ToElements();

                                    if (elements != null && elements.Count > 0)
                                    {
                                        if (intersectingElements == null)
                                        {
                                            intersectingElements = new List<Element>();
                                        }

                                        foreach (var elem in elements)
                                        {
                                            try
                                            {
                                                if (elem != null && elem.Id != null && elem.Id.IntegerValue != element.Id.IntegerValue && !insertedElements.Contains(elem.Id.IntegerValue))
                                                {
                                                    intersectingElements.Add(elem);
                                                    insertedElements.Add(elem.Id.IntegerValue);
                                                }
                                            }
                                            catch
                                            {
                                            }
                                        }

                                        elements.Clear();
                                    }

                                    collector.Dispose();
                                }
                            }
                        }
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Chooses the proximity shape from the controller using the element's category. If there
        /// is no key for the category, CheckLocation fails, or no solid can be built, it falls back
        /// to testing the element's own geometry. Point-based instances get a cylinder, a full
        /// sphere or a half sphere. Elements with a location curve get a round cylinder, but only
        /// when the shape is Cilinder. A null element throws when its Category is read, and the
        /// catch ends the call.
        /// </summary>
        public void RunInterferenceCheckForSelectedSprinkler1(Element element, ref List<Element> intersectingElements, InterferenceCheckController interferenceController,
            Dictionary<int, int> elementSpaceDictionary, Dictionary<int, List<ElementId>> spaceElementsDictionary)
        {
            HashSet<int> insertedElements = new HashSet<int>();

            try
            {
                string key = interferenceController.GetKeyByRelatedCategory4AllCategories(element.Category.Id.IntegerValue);
                if (key == null)
                {
                    RunInterferenceCheckForElement(element, ref intersectingElements, elementSpaceDictionary, spaceElementsDictionary);
                    return;
                }
                if (!interferenceController.CheckLocation(key, element))
                {
                    RunInterferenceCheckForElement(element, ref intersectingElements, elementSpaceDictionary, spaceElementsDictionary);
                    return;
                }

                SolidProfileShape shape = interferenceController.GetShape(key);
                RuleParameterSet ruleParameterSet = interferenceController.GetRuleParameterSet(key);

                Solid proximitySolid = null;

                // These lookups run before the type checks. A missing mapping throws into the
                // catch, without reaching the fallback.
                int spaceId = elementSpaceDictionary[element.Id.IntegerValue];
                var elementIds = spaceElementsDictionary[spaceId];

                // If a point-based instance has an empty candidate list, no solid is built. The
                // fallback then reads the same empty list and adds nothing.
                if (element != null && element is FamilyInstance && element.Location != null && element.Location is LocationPoint)
                {
                    FamilyInstance familyInstance = element as FamilyInstance;
                    if (familyInstance != null && elementIds != null && elementIds.Count > 0)
                    {
                        switch (shape)
                        {
                            case SolidProfileShape.Cilinder:
                                proximitySolid = GetProximilitySolidCilinder(ruleParameterSet, familyInstance);
                                break;
                            case SolidProfileShape.Sphere:
                                proximitySolid = GetProximilitySolidSphere(ruleParameterSet, familyInstance, false);
                                break;
                            case SolidProfileShape.SphereType2:
                                proximitySolid = GetProximilitySolidSphere(ruleParameterSet, familyInstance, true);
                                break;
                            // Any other shape value leaves proximitySolid null, which leads to the
                            // fallback below.
                            default:
                                break;
                        }
                    }
                }
                else
                    if (element != null && element.Location != null && element.Location is LocationCurve && shape == SolidProfileShape.Cilinder)
                    {
                        proximitySolid = GetProximilitySolidRound(ruleParameterSet, element);
                    }

                if (proximitySolid == null)
                {
                    RunInterferenceCheckForElement(element, ref intersectingElements, elementSpaceDictionary, spaceElementsDictionary);
                    return;
                }
                // The set created at the top of this method is passed in, so deduplication covers
                // only this call's results.
                GetIntersectElements(element, ref intersectingElements, insertedElements, proximitySolid, elementIds);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Builds a cylinder along a straight location curve, starting at its first endpoint and
        /// running its full length. The radius is the rule radius plus half of the element's curve
        /// diameter parameter, so the clearance is measured from the outer surface rather than the
        /// axis. Example: a rule radius of 0.5 and a diameter of 0.25 give 0.5 + 0.125 = 0.625. A
        /// non-line curve returns null.
        /// </summary>
        private Solid GetProximilitySolidRound(RuleParameterSet ruleParameterSet, Element element)
        {
            try
            {
                double radius = ruleParameterSet.GetValueDouble1(InterferenceCheckConstants.Radius_ParameterName, 0);

                Line line = MyGeometry.GetLocationCurveCurve(element) as Line;
                if (line == null)
                {
                    return null;
                }

                XYZ origin = MyGeometry.GetEndPoint(line, 0);
                XYZ tDir = MyGeometry.GetVectorOfCurve(line);

                // The two perpendicular axes set the plane of the circle profile. A curve parallel
                // to global Z gives a zero cross product here, so global X is used instead.
                XYZ tDir1 = tDir.CrossProduct(XYZ.BasisZ);
                if (tDir1.IsZeroLength())
                    tDir1 = tDir.CrossProduct(XYZ.BasisX);
                // tDir2 is perpendicular to both the curve direction and tDir1. Together they fix
                // the circle's plane at right angles to the curve.
                XYZ tDir2 = tDir.CrossProduct(tDir1);

                double dia = ElementInfoCS.GetParameterValueAsDoubleNotNullable(element, BuiltInParameter.RBS_CURVE_DIAMETER_PARAM);

                radius = radius + dia / 2;

                List<CurveLoop> allLoops = MyGeometry.GetCircle(element.Document.Application, origin, radius, tDir1, tDir2);

                return GeometryCreationUtilities.CreateExtrusionGeometry(allLoops, tDir, line.Length);
            }
            catch (Exception ex)
            {
                // Exceptions are logged and null is returned, which makes the caller fall back to
                // the element's own solids.
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }

            return null;
        }

        /// <summary>
        /// Builds a cylinder whose base circle is centred on the instance's single connector. The
        /// circle lies in the plane spanned by FacingOrientation and HandOrientation. It is
        /// extruded opposite to the connector's Z direction by the rule height. The value read by
        /// the radius parameter name is used directly as the circle radius. Example: a value of 1.0
        /// with a height of 2.0 gives a cylinder of radius 1.0 reaching 2.0 units back from the
        /// connector.
        /// </summary>
        private static Solid GetProximilitySolidCilinder(RuleParameterSet ruleParameterSet, FamilyInstance familyInstance)
        {
            try
            {
                if (familyInstance == null || familyInstance.FacingOrientation == null || familyInstance.HandOrientation == null)
                {
                    return null;
                }

                Document doc = familyInstance.Document;
                XYZ location = MyGeometry.GetLocationPointPoint(familyInstance);
                if (location == null)
                {
                    return null;
                }
                BoundingBoxXYZ boundingBoxXYZ = familyInstance.get_BoundingBox(null);
                if (boundingBoxXYZ == null)
                {
                    return null;
                }

                List<Connector> connectors = MEPSystemUtilities.GetConnectors(familyInstance);
                // The connector list is rejected unless it holds exactly one connector.
                if (connectors == null || connectors.Count != 1)
                {
                    return null;
                }

                // The connector's origin and Z axis, not the location point, anchor and orient the
                // solid.
                XYZ origin = connectors[0].Origin;
                XYZ basisZ = connectors[0].CoordinateSystem.BasisZ;

                Line unboundLine = doc.Application.Create.NewLineUnbound(location, basisZ);

                List<XYZ> resultItems = new List<XYZ>();
                resultItems.Add(MyGeometry.GetPointProjected(unboundLine, boundingBoxXYZ.Min));
                resultItems.Add(MyGeometry.GetPointProjected(unboundLine, boundingBoxXYZ.Max));

                var orderedItems = resultItems.Select(item => new { item, dist = origin.DistanceTo(item) }).OrderByDescending(a => a.dist).Select(a => a.item);
                var topItem = orderedItems.FirstOrDefault();

                double diameter = ruleParameterSet.GetValueDouble1(InterferenceCheckConstants.Radius_ParameterName, 0);
                double height = ruleParameterSet.GetValueDouble1(InterferenceCheckConstants.Height_ParameterName, 0);

                double radius = diameter;
                double height1 = height;

                List<CurveLoop> allLoops = MyGeometry.GetCircle(familyInstance.Document.Application, origin, radius, familyInstance.FacingOrientation, familyInstance.HandOrientation);

                // The extrusion direction is the connector's Z multiplied by -1.0.
                return GeometryCreationUtilities.CreateExtrusionGeometry(allLoops, basisZ * -1.0, height1);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }

            return null;
        }

        /// <summary>
        /// Builds a sphere of the rule radius centred on the single connector's origin, or a half
        /// sphere when half is true. A semicircle in the Facing/Hand plane is closed by its
        /// diameter line. The resulting half disc is then revolved about that diameter by 2π for a
        /// full sphere or π for a half sphere. Example: a radius of 1.5 with half set gives a
        /// hemisphere of radius 1.5 on one side of the plane that holds the axis.
        /// </summary>
        private static Solid GetProximilitySolidSphere(RuleParameterSet ruleParameterSet, FamilyInstance familyInstance, bool half)
        {
            try
            {
                if (familyInstance == null || familyInstance.FacingOrientation == null || familyInstance.HandOrientation == null)
                {
                    return null;
                }

                Document doc = familyInstance.Document;
                XYZ location = MyGeometry.GetLocationPointPoint(familyInstance);
                if (location == null)
                {
                    return null;
                }
                BoundingBoxXYZ boundingBoxXYZ = familyInstance.get_BoundingBox(null);
                if (boundingBoxXYZ == null)
                {
                    return null;
                }

                List<Connector> connectors = MEPSystemUtilities.GetConnectors(familyInstance);
                // As in the cylinder method, the list must hold exactly one connector.
                if (connectors == null || connectors.Count != 1)
                {
                    return null;
                }

                XYZ origin = connectors[0].Origin;
                XYZ basisZ = connectors[0].CoordinateSystem.BasisZ;

                Line unboundLine = doc.Application.Create.NewLineUnbound(location, basisZ);

                List<XYZ> resultItems = new List<XYZ>();
                resultItems.Add(MyGeometry.GetPointProjected(unboundLine, boundingBoxXYZ.Min));
                resultItems.Add(MyGeometry.GetPointProjected(unboundLine, boundingBoxXYZ.Max));

                var orderedItems = resultItems.Select(item => new { item, dist = origin.DistanceTo(item) }).OrderByDescending(a => a.dist).Select(a => a.item);
                var topItem = orderedItems.FirstOrDefault();

                double diameter = ruleParameterSet.GetValueDouble1(InterferenceCheckConstants.Radius_ParameterName, 0);

                double radius = diameter;

                CurveLoop loop = new CurveLoop();

                // The semicircle runs from angle 0 to π, so its two endpoints lie on opposite
                // sides of the origin.
                Arc semicircle = familyInstance.Document.Application.Create.NewArc(origin, radius, 0, Math.PI, familyInstance.FacingOrientation, familyInstance.HandOrientation);
                loop.Append(semicircle);

                // The line runs from the arc's end back to its start, which closes the loop needed
                // for a revolution profile.
                Line diameterLine = familyInstance.Document.Application.Create.NewLineBound(MyGeometry.GetEndPoint(semicircle, 1), MyGeometry.GetEndPoint(semicircle, 0));
                loop.Append(diameterLine);

                // The revolution axis lies along the diameter, so revolving the half disc about it
                // sweeps out a sphere.
                XYZ zdir = MyGeometry.GetVectorOfCurve(diameterLine).Negate();
                // A normalized parameter of 0.5 is the arc's midpoint. The vector from the centre
                // to it is perpendicular to the axis and gives the frame's X direction.
                XYZ midPoint = semicircle.Evaluate(0.5, true);
                XYZ xdir = MyGeometry.GetVector(semicircle.Center, midPoint);

                // The Y direction completes a right-handed frame, and it sets the side toward
                // which a π revolution sweeps the half sphere.
                XYZ ydir = zdir.CrossProduct(xdir);

                List<CurveLoop> allLoops = new List<CurveLoop>();
                allLoops.Add(loop);

                Frame frame = new Frame(origin, xdir, ydir, zdir);
                double angle = 2 * Math.PI;
                if (half)
                {
                    angle = Math.PI;
                }
                // CreateRevolvedGeometry revolves the profile about the frame's Z axis, between
                // the start and end angles given.
                return GeometryCreationUtilities.CreateRevolvedGeometry(frame, allLoops, 0, angle);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }

            return null;
        }

        /// <summary>
        /// Runs the collector step shared by the controller-driven overload. It excludes the
        /// element and its host, filters the candidates by the given solid, and appends new
        /// matches. The caller owns insertedElements, so deduplication covers whatever that set
        /// already holds. The method has no catch of its own, so a failure here propagates to the
        /// caller's catch.
        /// </summary>
        private void GetIntersectElements(Element element, ref List<Element> intersectingElements, HashSet<int> insertedElements, Solid proximitySolid, List<ElementId> elementIds)
        {
            FilteredElementCollector collector = new FilteredElementCollector(element.Document, elementIds);

            List<ElementId> excludeElementIds = new List<ElementId>();
            try
            {
                // A failing host lookup is ignored, and only the element's own id is then
                // excluded.
                ElementInfoCS hostInfo = ElementInfoCS.GetHostData(element);
                if (hostInfo != null)
                {
                    if (hostInfo.HostElement != null && hostInfo.HostElement.Id != null)
                    {
                        excludeElementIds.Add(hostInfo.HostElement.Id);
                    }
                }
            }
            catch
            {

            }
            excludeElementIds.Add(element.Id);

            collector.Excluding(excludeElementIds);

            IList<Element> elements = collector.WherePasses(new ElementIntersectsSolidFilter(proximitySolid)).ToElements();

            if (elements != null && elements.Count > 0)
            {
                if (intersectingElements == null)
                {
                    intersectingElements = new List<Element>();
                }

                foreach (var elem in elements)
                {
                    try
                    {
                        // Skips null entries, the source element, and ids already present in the
                        // caller's set.
                        if (elem != null && elem.Id != null && elem.Id.IntegerValue != element.Id.IntegerValue && !insertedElements.Contains(elem.Id.IntegerValue))
                        {
                            intersectingElements.Add(elem);
                            insertedElements.Add(elem.Id.IntegerValue);
                        }
                    }
                    catch
                    {
                    }
                }

                elements.Clear();
            }

            collector.Dispose();
        }
        #endregion //[SecondaryMethods]
    }
}
