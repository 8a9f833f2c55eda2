/*
 * Finds the elements that clash with a given element, searching only among the elements registered
 * for the same space. Two caller-supplied dictionaries map an element id to its space id, and a
 * space id to the element ids inside that space. For a sprinkler, a cylinder around its location
 * point is built and tested; for a general element, each of its own solids is tested. Hits are
 * appended to the caller's ref list, which is created on demand. The element itself and its host
 * are excluded. Any exception is swallowed, so the list keeps whatever was added before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.InterferenceCheck.WithTable
{
    public class SprinklerSystemInterferenceRun : I_InterferenceRun
    {
        /// <summary>
        /// Default clearance radius of 500 millimetres, converted into API units with
        /// MyUnit.CovertToAPI; callers can pass it in as defaultRadius.
        /// </summary>
        public double DefaultRadius = MyUnit.CovertToAPI(500, DisplayUnitType.DUT_MILLIMETERS);

        public SprinklerSystemInterferenceRun()
        {
        }

        public void RunInterferenceCheckForSelectedSprinkler(Element element, ref List<Element> intersectingElements, double defaultRadius, Dictionary<int, int> elementSpaceDictionary, Dictionary<int, List<ElementId>> spaceElementsDictionary)
        {
            // Filters out duplicate ids only within this call; ids already placed in
            // intersectingElements by earlier calls are not checked.
            HashSet<int> intersectingElementsHashSet = new HashSet<int>();
            try
            {
                // Only family instances placed by a point and having a bounding box are tested;
                // anything else returns with the list unchanged.
                if (element != null && element is FamilyInstance && element.Location != null && element.Location is LocationPoint)
                {
                    BoundingBoxXYZ bb = element.get_BoundingBox(null);
                    if (bb != null)
                    {
                        FamilyInstance fi = element as FamilyInstance;
                        if (fi != null)
                        {
                            // fitting transform
                            Transform fiTransform = fi.GetTransform();
                            if (fiTransform != null && fiTransform.BasisZ != null)
                            {
                                // Both lookups use the indexer, so an element or space missing
                                // from the dictionaries throws, and the outer catch ends the check
                                // with nothing added.
                                int spaceElementId = elementSpaceDictionary[element.Id.IntegerValue];
                                List<ElementId> elementIdsInSpace = spaceElementsDictionary[spaceElementId];

                                if (elementIdsInSpace != null && elementIdsInSpace.Count > 0)
                                {
                                    XYZ sprinklerPoint = (fi.Location as LocationPoint).Point;
                                    XYZ minB = bb.Min;
                                    XYZ maxB = bb.Max;

                                    // Radius
                                    XYZ maxR = new XYZ(maxB.X, maxB.Y, minB.Z);
                                    // The radius is half the horizontal diagonal of the bounding
                                    // box, raised to defaultRadius when it is smaller. Example: a
                                    // box 0.6 by 0.8 feet in plan has a diagonal of 1.0 and gives
                                    // a radius of 0.5, so a defaultRadius of about 1.64 (500 mm in
                                    // Revit's internal feet) wins.
                                    double radius = maxR.DistanceTo(minB);
                                    radius = radius / 2;
                                    if (radius < defaultRadius)
                                        radius = defaultRadius;
                                    // Height
                                    XYZ maxH = new XYZ(minB.X, minB.Y, maxB.Z);
                                    // The height is the full vertical extent of the bounding box.
                                    double height = maxH.DistanceTo(minB);

                                    CurveLoop circleLoop = new CurveLoop();

                                    XYZ start_point = sprinklerPoint;

                                    // The circle is built from two half arcs in the XY plane,
                                    // centred on the sprinkler's location point, which together
                                    // form a closed loop of two curves.
                                    Arc arc1 = fi.Document.Application.Create.NewArc(start_point, radius, 0, Math.PI, XYZ.BasisX, XYZ.BasisY);
                                    Arc arc2 = fi.Document.Application.Create.NewArc(start_point, radius, Math.PI, 2 * Math.PI, XYZ.BasisX, XYZ.BasisY);
                                    circleLoop.Append(arc1);
                                    circleLoop.Append(arc2);

                                    var loopList = new List<CurveLoop>();
                                    loopList.Add(circleLoop);

                                    // The loop is extruded from the sprinkler's point along the
                                    // instance's Z axis by the box height, so the test cylinder
                                    // starts at the location point rather than at the bottom of
                                    // the box.
                                    Solid sprinklerSolid = GeometryCreationUtilities.CreateExtrusionGeometry(loopList, fiTransform.BasisZ, height);
                                    var collector = new FilteredElementCollector(fi.Document, elementIdsInSpace);
                                    List<ElementId> exclude = new List<ElementId>();
                                    try
                                    {
                                        // A failure to read the host data is ignored; the host is
                                        // then simply not excluded.
                                        ElementInfoCS ei = ElementInfoCS.GetHostData(fi);
                                        if (ei != null && ei.HostElement != null && ei.HostElement.Id != null)
                                            exclude.Add(ei.HostElement.Id);
                                    }
                                    catch
                                    {}
                                    exclude.Add(fi.Id);
                                    collector.Excluding(exclude);
                                    // The solid filter runs only over the ids of the sprinkler's
                                    // space, after the host and the sprinkler are removed.
                                    var elements = collector.WherePasses(new ElementIntersectsSolidFilter(sprinklerSolid)).ToElements();
                                    if (elements != null && elements.Count > 0)
                                    {
                                        if (intersectingElements == null)
                                            intersectingElements = new List<Element>();
                                        foreach (Element e in elements)
                                        {
                                            try
                                            {
                                                if (e != null && e.Id != null && e.Id.IntegerValue != element.Id.IntegerValue && !intersectingElementsHashSet.Contains(e.Id.IntegerValue))
                                                {
                                                    intersectingElements.Add(e);
                                                    intersectingElementsHashSet.Add(e.Id.IntegerValue);
                                                }
                                            }
                                            catch { }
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
            catch { }

        }

    
        public void RunInterferenceCheckForElement(Element element, ref List<Element> intersectingElements, Dictionary<int, int> elementSpaceDictionary, Dictionary<int, List<ElementId>> spaceElementsDictionary)
        {
            try
            {
                // The element must be registered in a space, and that space id must resolve to a
                // SpatialElement, before any geometry is read.
                if (elementSpaceDictionary != null && elementSpaceDictionary.Count > 0 && elementSpaceDictionary.ContainsKey(element.Id.IntegerValue))
                {
                    HashSet<int> intersectingElementsHashSet = new HashSet<int>();
                    SpatialElement sprinklerSpace = ElementInfoCS.GetElement(element.Document, elementSpaceDictionary[element.Id.IntegerValue]) as SpatialElement;
                    if (sprinklerSpace != null)
                    {
                        int spaceElementId = elementSpaceDictionary[element.Id.IntegerValue];
                        // Indexer lookup: a space id absent from spaceElementsDictionary throws,
                        // and the outer catch ends the check.
                        List<ElementId> elementIdsInSpace = spaceElementsDictionary[spaceElementId];

                        if (elementIdsInSpace != null && elementIdsInSpace.Count > 0)
                        {
                            // Uses the element's own solids from MyGeometry.GetSolids rather than
                            // a cylinder, so no radius applies here.
                            List<Solid> solids = MyGeometry.GetSolids(element);
                            if (solids != null && solids.Count > 0)
                            {
                                ElementInfoCS ei = null;
                                try
                                {
                                    // If the host data cannot be read, ei stays null and only the
                                    // element itself is excluded.
                                    ei = ElementInfoCS.GetHostData(element);
                                }
                                catch
                                { }

                                var collector = new FilteredElementCollector(element.Document, elementIdsInSpace);
                                List<ElementId> exclude = new List<ElementId>();
                                if (ei != null && ei.HostElement != null && ei.HostElement.Id != null)
                                    exclude.Add(ei.HostElement.Id);
                                exclude.Add(element.Id);
                                collector.Excluding(exclude);
                                // A fresh collector, with the same exclusions, is built for every
                                // solid.
                                foreach (Solid solid in solids)
                                {
                                    if (solid != null)
                                    {
                                        ElementIntersectsSolidFilter filter = new ElementIntersectsSolidFilter(solid);
                                        var solidCollector = new FilteredElementCollector(element.Document, elementIdsInSpace);
                                        solidCollector.Excluding(exclude);
                                        IList<Element> elements = solidCollector.WherePasses(filter).ToElements();
                                        if (elements != null && elements.Count > 0)
                                        {
                                            if (intersectingElements == null)
                                                intersectingElements = new List<Element>();
                                            foreach (Element e in elements)
                                            {
                                                try
                                                {
                                                    // The hash set drops duplicates across solids, so an
                                                    // element touching several of this element's solids
                                                    // is added only once.
                                                    if (e != null && e.Id != null && !intersectingElementsHashSet.Contains(e.Id.IntegerValue))
                                                    {
                                                        intersectingElements.Add(e);
                                                        intersectingElementsHashSet.Add(e.Id.IntegerValue);
                                                    }
                                                }
                                                catch { }
                                            }
                                        }
                                        filter.Dispose();
                                        solidCollector.Dispose();
                                        if (elements != null)
                                            elements.Clear();
                                    }
                                }
                                collector.Dispose();
                            }
                        }
                    }
                }
            }
            catch
            {}
        }

        
    }
}
