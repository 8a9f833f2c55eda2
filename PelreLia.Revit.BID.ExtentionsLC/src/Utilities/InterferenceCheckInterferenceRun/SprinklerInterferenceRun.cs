/*
 * Finds the elements that clash with a given family instance, looking only at the element ids
 * listed for the space that instance belongs to. Both methods look up the instance's space id in
 * elementSpaceDictionary, then that space's element ids in spaceElementsDictionary. Each runs an
 * ElementIntersectsSolidFilter over those ids while excluding the instance and its host. The
 * sprinkler method tests a cylinder built around the location point, while the general method
 * tests each solid of the element's own geometry. Hits are appended to the caller's
 * intersectingElements, which is created if null; any exception ends the call quietly and keeps
 * whatever was already added.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;

using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.Common.InterferenceCheck.WithTable;

namespace PelreLia.Revit.BID.ExtentionsLC.Utilities.InterferenceCheckInterferenceRun
{
    public class SprinklerInterferenceRun : I_InterferenceRun
    {

        /// <summary>
        /// Default size of radius in system units (Revit API uses USA Imperial system 
        /// of measurement, i.e. lengths in f internally, conversions are needed for 
        /// dealing with millimeters, meters, etc.
        /// </summary>
        public double DefaultRadius = MyUnit.CovertToAPI(
            500,
            DisplayUnitType.DUT_MILLIMETERS
        );

        public SprinklerInterferenceRun()
        {    }

        /// <summary>
        /// Tests a cylinder centred on the sprinkler's location point. Its radius is half the
        /// horizontal diagonal of the bounding box, raised to defaultRadius when smaller, and its
        /// height is the box height. Duplicates are filtered only within this call, so an element
        /// already put into intersectingElements by an earlier call can be added again.
        /// </summary>
        public void RunInterferenceCheckForSelectedSprinkler(Element element,
                                                ref List<Element> intersectingElements,
                                                double defaultRadius,
                                                Dictionary<int, int> elementSpaceDictionary,
                                                Dictionary<int, List<ElementId>> spaceElementsDictionary)
        {
            HashSet<int> pipesUsedInOtherTestsIds = new HashSet<int>();

            try
            {

                // Anything that is not a point-placed family instance leaves the list unchanged.
                if (element != null && element is FamilyInstance && element.Location != null && element.Location is LocationPoint)
                {
                    // Find bounding box of sprinkler (FamilyInstance)
                    // Extrude a circle around the sprinkler over the height of the bounding box
                    // Ignore interference with the respective Host element

                    BoundingBoxXYZ bbox = element.get_BoundingBox(null);
                    // Without a bounding box there is nothing to size the cylinder from, so
                    // nothing is added.
                    if (bbox != null)
                    {
                        FamilyInstance sprinkler = element as FamilyInstance;

                        Transform tf = null;
                        if (sprinkler != null)
                        {
                            tf = sprinkler.GetTransform();
                        }

                        // BasisZ of the instance transform is later used as the extrusion
                        // direction.
                        if (tf != null && tf.BasisZ != null)
                        {
                            // Both lookups use the indexer, so an instance or space missing from
                            // the dictionaries throws KeyNotFoundException, and the outer catch
                            // ends the call with nothing added.
                            int spaceId = elementSpaceDictionary[sprinkler.Id.IntegerValue];
                            List<ElementId> spaceElements = spaceElementsDictionary[spaceId];
                            if (spaceElements != null && spaceElements.Count > 0)
                            {
                                XYZ gL = (sprinkler.Location as LocationPoint).Point;

                                XYZ maxC = bbox.Max;
                                XYZ minC = bbox.Min;

                                // pointOpen lies in the bottom plane with minC, so its distance to
                                // minC is the horizontal diagonal of the box.
                                XYZ pointOpen = new XYZ(maxC.X,
                                            maxC.Y,
                                            minC.Z);

                                double halfXY = pointOpen.DistanceTo(minC);
                                halfXY = halfXY / 2;
                                // Example: a 2 ft by 1.5 ft footprint gives a 2.5 ft diagonal and
                                // a 1.25 ft radius; with defaultRadius at 500 mm (about 1.64 ft),
                                // the radius becomes 1.64 ft.
                                if (halfXY < defaultRadius) halfXY = defaultRadius;

                                // tp lies straight above minC, so this distance is the box height,
                                // maxZ minus minZ.
                                XYZ tp = new XYZ(minC.X,
                                            minC.Y,
                                            maxC.Z);

                                double height = tp.DistanceTo(minC);

                                CurveLoop curveLoop = new CurveLoop();

                                // The circle is centred on the location point, not on the box
                                // centre, and lies in a plane parallel to XY at that point's
                                // height.
                                XYZ arc_center = gL;

                                Autodesk.Revit.ApplicationServices.Application app = sprinkler.Document.Application;

                                // The full circle is built from two half arcs, 0 to pi and pi to
                                // 2pi, which meet end to end so the loop closes.
                                Arc arc1 = app.Create.NewArc(
                                        arc_center,
                                        halfXY,
                                        0,
                                        Math.PI,
                                        XYZ.BasisX,
                                        XYZ.BasisY
                                );

                                Arc arc2 = app.Create.NewArc(
                                    arc_center,
                                    halfXY,
                                    Math.PI,
                                    2 * Math.PI,
                                    XYZ.BasisX,
                                    XYZ.BasisY
                                );

                                curveLoop.Append(arc1);
                                curveLoop.Append(arc2);

                                List<CurveLoop> curveList = new List<CurveLoop>();
                                curveList.Add(curveLoop);

                                // The extrusion starts in the plane of the location point and runs
                                // the box height along BasisZ, not from the bottom of the box.
                                Solid solidPrism = GeometryCreationUtilities.CreateExtrusionGeometry(
                                        curveList,
                                        tf.BasisZ,
                                        height
                                );

                                // The collector is limited to the space's element ids, so only
                                // those elements are tested.
                                FilteredElementCollector els = new FilteredElementCollector(sprinkler.Document, spaceElements);

                                List<ElementId> excludeList = new List<ElementId>();
                                ElementInfoCS eHostSprinkler = null;
                                // If the host lookup fails, only the sprinkler itself is excluded.
                                try
                                {
                                    eHostSprinkler = ElementInfoCS.GetHostData(sprinkler);
                                    if (eHostSprinkler != null && eHostSprinkler.HostElement != null && eHostSprinkler.HostElement.Id != null)
                                    {
                                        excludeList.Add(eHostSprinkler.HostElement.Id);
                                    }
                                }
                                catch { }
                                excludeList.Add(sprinkler.Id);

                                els.Excluding(excludeList);

                                // Returns the elements whose geometry intersects the cylinder,
                                // after the exclusions are applied.
                                IList<Element> ils = els.WherePasses(new ElementIntersectsSolidFilter(solidPrism)).ToElements();
                                if (ils != null && ils.Count > 0)
                                {
                                    if (intersectingElements == null)
                                    {
                                        intersectingElements = new List<Element>();
                                    }

                                    foreach (Element eInFilter in ils)
                                    {
                                        try
                                        {
                                            // pipesUsedInOtherTestsIds keeps one entry per element
                                            // id for this call only.
                                            if (eInFilter != null &&
                                                eInFilter.Id != null &&
                                                eInFilter.Id.IntegerValue != element.Id.IntegerValue &&
                                                !pipesUsedInOtherTestsIds.Contains(eInFilter.Id.IntegerValue))
                                            {
                                                intersectingElements.Add(eInFilter);
                                                pipesUsedInOtherTestsIds.Add(eInFilter.Id.IntegerValue);
                                            }
                                        }
                                        catch { }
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
        /// Works like the sprinkler check, but tests each solid returned by MyGeometry.GetSolids
        /// instead of a built cylinder, so it takes no radius. usedElementIds spans all solids, so
        /// an element hit by several solids is added once per call, though it may still be added
        /// again if an earlier call already added it.
        /// </summary>
        public void RunInterferenceCheckForElement(Element element,
                                                ref List<Element> intersectingElements,
                                                Dictionary<int, int> elementSpaceDictionary,
                                                Dictionary<int, List<ElementId>> spaceElementsDictionary)
        {
            HashSet<int> usedElementIds = new HashSet<int>();

            try
            {
                if (element != null && element is FamilyInstance)
                {
                    FamilyInstance familyInstance = element as FamilyInstance;
                    if (familyInstance != null)
                    {
                        // Indexer lookups throw for missing keys, and the outer catch then ends
                        // the call without any additions.
                        int spaceId = elementSpaceDictionary[familyInstance.Id.IntegerValue];
                        List<ElementId> spaceElements = spaceElementsDictionary[spaceId];
                        if (spaceElements != null && spaceElements.Count > 0)
                        {
                            List<Solid> solids = MyGeometry.GetSolids(familyInstance);
                            if (solids != null && solids.Count > 0)
                            {
                                // If the host lookup fails, eHost stays null and only the instance
                                // itself is excluded.
                                ElementInfoCS eHost = null;
                                try
                                {
                                    eHost = ElementInfoCS.GetHostData(familyInstance);
                                }
                                catch { }

                                List<ElementId> excludeList = new List<ElementId>();
                                if (eHost != null && eHost.HostElement != null && eHost.HostElement.Id != null)
                                {
                                    excludeList.Add(eHost.HostElement.Id);
                                }
                                excludeList.Add(familyInstance.Id);

                                // Null solids are skipped, and each remaining solid is tested on
                                // its own.
                                foreach (Solid solid in solids)
                                {
                                    if (solid == null) continue;

                                    // A new collector is made for each solid because WherePasses
                                    // adds its filter to the collector. Reusing one collector
                                    // would make later results also pass every earlier solid's
                                    // filter.
                                    FilteredElementCollector els = new FilteredElementCollector(familyInstance.Document, spaceElements);
                                    els.Excluding(excludeList);

                                    ElementIntersectsSolidFilter solidFilter = new ElementIntersectsSolidFilter(solid);
                                    IList<Element> ils = els.WherePasses(solidFilter).ToElements();
                                    if (ils != null && ils.Count > 0)
                                    {
                                        if (intersectingElements == null)
                                        {
                                            intersectingElements = new List<Element>();
                                        }

                                        foreach (Element eInFilter in ils)
                                        {
                                            try
                                            {
                                                // The id check across solids keeps an element
                                                // touched by two solids from being added twice.
                                                if (eInFilter != null &&
                                                    eInFilter.Id != null &&
                                                    !usedElementIds.Contains(eInFilter.Id.IntegerValue))
                                                {
                                                    intersectingElements.Add(eInFilter);
                                                    usedElementIds.Add(eInFilter.Id.IntegerValue);
                                                }
                                            }
                                            catch { }
                                        }
                                    }

                                    // The filter, result list and collector are released before
                                    // the next solid is tested; elements already copied into
                                    // intersectingElements stay there.
                                    solidFilter.Dispose();
                                    if (ils != null)
                                    {
                                        ils.Clear();
                                    }
                                    els.Dispose();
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
    }
}
