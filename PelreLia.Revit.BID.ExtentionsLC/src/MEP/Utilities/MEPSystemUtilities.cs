/*
 * Static helpers for Revit MEP connectors: reading them from curves and family instances, finding
 * them by position, connecting and disconnecting them, placing and orienting fittings, and moving
 * elements between MEP systems. Most lookups go through GetConnectors and the GetConnectorsAtPoint
 * overloads, which keep only connectors whose origin is within 0.001 internal units of a point.
 * The connect, disconnect and fitting methods build on those results. Fitting insertion runs a
 * fixed sequence for each host connector: place the symbol at the connector origin, rotate it,
 * slide it along the connector axis, then connect it. The class holds no state, and model changes
 * need a transaction the caller has open. Nearly every method catches its own exceptions and
 * returns null, an empty list or nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ac.Mui;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using Autodesk.Revit.DB.Structure;
using PelreLia.Revit.BID.ExtentionsLC.Common.StorageClasses;
using Autodesk.Revit.UI.Selection;
namespace PelreLia.Revit.BID.ExtentionsLC.MEP.Utilities
{
    public class MEPSystemUtilities
    {

        /// <summary>
        /// Takes a family instance out of the systems its connectors report, then adds all of its
        /// connectors to the system of mainElement. Only FamilyInstance inputs do anything; other
        /// element kinds pass no check, and the method returns without changing the model. Any
        /// exception ends in the catch and is logged, so the caller cannot tell a partial move from
        /// a full one.
        /// </summary>
        public static void MoveElement2MEPSystem(MEPCurve mainElement, Element element2Move)
        {
            try
            {
                if (element2Move != null)
                {
                    // The cast gives null for MEPCurves and other non-instance elements, which
                    // makes the whole method a no-op for them.
                    FamilyInstance element = element2Move as FamilyInstance;
                    if (element != null)
                    {
                        if (element.MEPModel.ConnectorManager != null)
                        {
                            if (element.MEPModel.ConnectorManager.Connectors != null)
                            {
                                // The systems are collected first, which keeps the Remove calls
                                // below out of the connector enumeration. Several connectors can
                                // report the same system, so the list may hold duplicates, and
                                // connectors without a system add null entries that the check
                                // below skips.
                                List<MEPSystem> systems = new List<MEPSystem>();
                                foreach (Connector connector in element.MEPModel.ConnectorManager.Connectors)
                                {
                                    systems.Add(connector.MEPSystem);
                                }
                                foreach (MEPSystem system in systems)
                                {
                                    if (system != null)
                                    {
                                        ElementSet elements = new ElementSet();
                                        // Finds the instance among the system's members by
                                        // UniqueId and stops at the first hit, so the set holds at
                                        // most one element.
                                        foreach (Element element2 in system.Elements)
                                        {
                                            if (element2 != null && element2.UniqueId == element2Move.UniqueId)
                                            {
                                                elements.Insert(element2);
                                                break;
                                            }
                                        }
                                        // Remove is called only when this pass found the instance.
                                        // A system that appears twice in the list finds nothing on
                                        // its second pass if the first removal has already taken
                                        // effect.
                                        if (elements.Size > 0)
                                        {
                                            system.Remove(elements);
                                        }
                                    }
                                }

                                // Nothing is added when mainElement or its system is null, but the
                                // removals above have already run by then.
                                if (mainElement != null)
                                {
                                    if (mainElement.MEPSystem != null)
                                    {
                                        // The instance is taken out of the target system before
                                        // being added back, so the Add below starts from an
                                        // instance that is no longer a member there.
                                        ElementSet elements = new ElementSet();
                                        foreach (Element element3 in mainElement.MEPSystem.Elements)
                                        {
                                            if (element3 != null && element3.UniqueId == element2Move.UniqueId)
                                            {
                                                elements.Insert(element3);
                                                break;
                                            }
                                        }
                                        if (elements.Size > 0)
                                        {
                                            mainElement.MEPSystem.Remove(elements);
                                        }
                                        // Adds every connector of the instance to the target
                                        // system, not only the connectors that were in other
                                        // systems.
                                        mainElement.MEPSystem.Add(element.MEPModel.ConnectorManager.Connectors);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" MoveElement2MEPSystem(MEPCurve mainElement, Element element2Move)  ", ex);
            }
        }

        /// <summary>
        /// Does the same move as the MEPCurve overload, except that the target system is passed in
        /// directly. RegenerateDocument is called on that system's document before the connector
        /// systems are read and again after the add.
        /// </summary>
        public static void MoveElement2MEPSystem(MEPSystem mepSystem, Element element2Move)
        {
            try
            {
                if (element2Move != null)
                {
                    FamilyInstance element = element2Move as FamilyInstance;
                    if (element != null)
                    {
                        if (element.MEPModel.ConnectorManager != null)
                        {
                            if (element.MEPModel.ConnectorManager.Connectors != null)
                            {
                                // Runs before any connector's MEPSystem is read below.
                                ExtentionsLC.Utilities.Utilities.RegenerateDocument(mepSystem.Document);
                                // Collects each connector's system first; duplicates and nulls are
                                // handled by the loop below.
                                List<MEPSystem> systems = new List<MEPSystem>();
                                foreach (Connector connector in element.MEPModel.ConnectorManager.Connectors)
                                {
                                    systems.Add(connector.MEPSystem);
                                }
                                foreach (MEPSystem system in systems)
                                {
                                    if (system != null)
                                    {
                                        ElementSet elements = new ElementSet();
                                        foreach (Element element2 in system.Elements)
                                        {
                                            if (element2 != null && element2.UniqueId == element2Move.UniqueId)
                                            {
                                                elements.Insert(element2);
                                                break;
                                            }
                                        }
                                        if (elements.Size > 0)
                                        {
                                            system.Remove(elements);
                                        }
                                    }
                                }

                                // The target system is checked for null only here, after its
                                // document has already been used above.
                                if (mepSystem != null)
                                {
                                    // The same UniqueId search as above, applied to the target
                                    // system so that the instance is not added twice.
                                    ElementSet elements = new ElementSet();
                                    foreach (Element element3 in mepSystem.Elements)
                                    {
                                        if (element3 != null && element3.UniqueId == element2Move.UniqueId)
                                        {
                                            elements.Insert(element3);
                                            break;
                                        }
                                    }
                                    if (elements.Size > 0)
                                    {
                                        mepSystem.Remove(elements);
                                    }
                                    // All of the instance's connectors join the target system.
                                    mepSystem.Add(element.MEPModel.ConnectorManager.Connectors);

                                    ExtentionsLC.Utilities.Utilities.RegenerateDocument(mepSystem.Document);
                                }
                            }
                        }

                    }
                }
            }

            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" MoveElement2MEPSystem(MEPSystem mepSystem, Element element2Move)  ", ex);
            }
        }

        /// <summary>
        /// Moves an MEPCurve into mepSystem. The connectors are read from the curve itself
        /// (element2Move.ConnectorManager).
        /// </summary>
        public static void MoveElement2MEPSystemMEPCurve(MEPSystem mepSystem, MEPCurve element2Move)
        {
            try
            {
                // Works on the curve's own ConnectorManager. No MEPModel is involved, so no
                // FamilyInstance cast is needed, and the same two-phase remove and add follows.
                if (element2Move != null)
                {
                    List<MEPSystem> systems = new List<MEPSystem>();
                    // Each connector's system is gathered first; connectors with no system add
                    // null, which the loop below skips.
                    foreach (Connector connector in element2Move.ConnectorManager.Connectors)
                    {
                        systems.Add(connector.MEPSystem);
                    }
                    foreach (MEPSystem system in systems)
                    {
                        if (system != null)
                        {
                            ElementSet elements = new ElementSet();
                            foreach (Element element in system.Elements)
                            {
                                if (element != null && element.UniqueId == element2Move.UniqueId)
                                {
                                    elements.Insert(element);
                                    break;
                                }
                            }
                            if (elements.Size > 0)
                            {
                                system.Remove(elements);
                            }
                        }
                    }

                    // When mepSystem is null, the curve still leaves its old systems but joins no
                    // new one.
                    if (mepSystem != null)
                    {
                        ElementSet elements = new ElementSet();
                        foreach (Element element in mepSystem.Elements)
                        {
                            if (element != null && element.UniqueId == element2Move.UniqueId)
                            {
                                elements.Insert(element);
                                break;
                            }
                        }
                        if (elements.Size > 0)
                        {
                            mepSystem.Remove(elements);
                        }
                        // The connectors added to mepSystem are the curve's own connectors.
                        mepSystem.Add(element2Move.ConnectorManager.Connectors);
                    }
                }
            }

            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" MoveElement2MEPSystem(MEPSystem mepSystem, Element element2Move)  ", ex);
            }
        }

        /// <summary>
        /// Get Connectors of single element, for example connectors of Sprinkler, Device and other.
        /// </summary>
        /// <param name="element">Element</param>
        /// <returns>List<Connector></returns>
        public static List<Connector> GetElementsMepConnectors(Element element)
        {
            // Returns null for anything that is not a FamilyInstance, for instances without an
            // MEPModel or connector manager, for an empty connector set, and when reading the
            // connectors throws. A returned list holds no null entries.
            if (element != null && element is FamilyInstance)
            {
                try
                {
                    FamilyInstance familyInstance = element as FamilyInstance;
                    if (familyInstance != null)
                    {
                        if (familyInstance.MEPModel != null)
                        {
                            if (familyInstance.MEPModel.ConnectorManager != null)
                            {
                                if (familyInstance.MEPModel.ConnectorManager.Connectors != null)
                                {
                                    // An empty set returns null rather than an empty list, so
                                    // callers must test for null before using Count.
                                    if (familyInstance.MEPModel.ConnectorManager.Connectors.Size > 0)
                                    {
                                        MEPModel mep = familyInstance.MEPModel;
                                        ConnectorManager connMgr = mep.ConnectorManager;
                                        List<Connector> connectors = new List<Connector>();
                                        foreach (Connector c in connMgr.Connectors)
                                        {
                                            if (c != null)
                                            {
                                                connectors.Add(c);
                                            }
                                        }
                                        return connectors;
                                    }
                                }
                            }
                        }

                    }
                }
                catch
                {
                    return null;
                }
            }
            return null;
        }
        /// <summary>
        /// Reads the connector manager of the curve's MEPSystem, not the curve's own
        /// ConnectorManager. Returns null when the curve has no system, when the system has no
        /// connectors, or after logging an exception.
        /// </summary>
        public static List<Connector> GetMEPCurveConnectors(MEPCurve element)
        {
            try
            {
                if (element != null && element.MEPSystem != null && element.MEPSystem.ConnectorManager != null && element.MEPSystem.ConnectorManager.Connectors != null && element.MEPSystem.ConnectorManager.Connectors.Size > 0)
                {
                    ConnectorManager connMgr = element.MEPSystem.ConnectorManager;
                    List<Connector> connectors = new List<Connector>();
                    foreach (Connector c in connMgr.Connectors)
                    {
                        if (c != null)
                        {
                            connectors.Add(c);
                        }
                    }
                    return connectors;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetMEPCurveConnectors(MEPCurve element)  ", ex);
            }
            return null;
        }
        /// <summary>
        /// Inserts Fitting(Takeoff, Tee, Transition) into document.
        /// </summary>
        /// <param name="elements">List<Element></param>
        /// <param name="connectorSymbol">FamilySymbol(New symbol)</param>
        /// <param name="document">Document</param>
        /// <param name="direction">FlowDirectionType</param>
        /// <param name="connectionType">FormExitCodes</param>
        /// <param name="onlyHorizontalConnectors">bool</param>
        public static void InsertFittingConnectorsWithDirectionVectorOfConnector(List<Element> elements, FamilySymbol connectorSymbol, Document document, FlowDirectionType direction, FormExitCodes connectionType, bool onlyHorizontalConnectors)
        {
            // Local holders for the ref outputs of the full overload; the placed fitting and its
            // host connector are discarded here.
            FamilyInstance fittingInstance = null;
            Connector connected2 = null;

            InsertFittingConnectorsWithDirectionVectorOfConnector(elements, connectorSymbol, document, direction, connectionType, onlyHorizontalConnectors, ref fittingInstance, ref connected2);
        }
        /// <summary>
        /// Inserts Fitting(Takeoff, Tee, Transition) into document.
        /// </summary>
        /// <param name="elements">List<Element></param>
        /// <param name="connectorSymbol">FamilySymbol(New symbol)</param>
        /// <param name="document">Document</param>
        /// <param name="direction">FlowDirectionType</param>
        /// <param name="connectionType">FormExitCodes</param>
        /// <param name="onlyHorizontalConnectors">bool</param>
        /// <param name="fittingInstance">FamilyInstance(New inserted)</param>
        /// <param name="connected2">Connector(Existing, origin)</param>
        public static void InsertFittingConnectorsWithDirectionVectorOfConnector(List<Element> elements, FamilySymbol connectorSymbol, Document document, FlowDirectionType direction, FormExitCodes connectionType, bool onlyHorizontalConnectors, ref FamilyInstance fittingInstance, ref Connector connected2, bool check2SpaceElement = false)
        {
            // Nothing is placed without a non-empty element list and a symbol. For each element
            // that has a level and connectors, a fitting is placed on every connector that matches
            // the flow direction, and that is horizontal when onlyHorizontalConnectors is set.
            // After the loop, fittingInstance and connected2 hold the last fitting placed and its
            // host connector. When nothing is placed they keep the values the caller passed in.
            if (elements != null && elements.Count > 0 && connectorSymbol != null)
            {
                try
                {
                    foreach (Element e in elements)
                    {
                        if (e != null)
                        {
                            // Elements without a level are skipped entirely, even when they have
                            // matching connectors.
                            Level level = ElementInfoCS.GetLevel(e);
                            if (level != null)
                            {
                                // Null from GetElementsMepConnectors means a non-instance or an
                                // instance without connectors; either one is skipped.
                                List<Connector> connectors = GetElementsMepConnectors(e);
                                if (connectors != null && connectors.Count > 0)
                                {
                                    foreach (Connector c in connectors)
                                    {
                                        // Only connectors whose FlowDirectionType equals the
                                        // requested direction get a fitting.
                                        if (c != null && c.Direction == direction)
                                        {
                                            // GetConnectorOrigin returns null when reading Origin
                                            // throws, so such connectors are skipped.
                                            XYZ origin = GetConnectorOrigin(c);
                                            if (origin != null)
                                            {
                                                try
                                                {
                                                    // BasisZ is the connector axis. A Z part above
                                                    // 0.0001 counts as non-horizontal, so an axis of
                                                    // (0.6, 0, 0.8) is skipped when only horizontal
                                                    // connectors are wanted, while (1, 0, 0.00005) is
                                                    // kept.
                                                    XYZ connectorNormal = c.CoordinateSystem.BasisZ;

                                                    if (onlyHorizontalConnectors && Math.Abs(connectorNormal.Z) > 0.0001)
                                                    {
                                                        continue;
                                                    }
                                                    if (connectionType == FormExitCodes.FemaleConnection)
                                                    {
                                                        connectorNormal = -connectorNormal;
                                                    }

                                                    // The fitting starts at the host connector origin.
                                                    // The rotation and the offset move below both work
                                                    // relative to this point.
                                                    fittingInstance = document.Create.NewFamilyInstance(origin, connectorSymbol, StructuralType.NonStructural);

                                                    // Set before the follow-up steps, so the ref output
                                                    // names the host connector even if rotating, moving
                                                    // or connecting fails.
                                                    connected2 = c;
                                                    // Read from the new instance right after placement;
                                                    // the same list is passed to all three steps below.
                                                    List<Connector> connectorFitting = GetElementsMepConnectors(fittingInstance);

                                                    // Each step has its own empty catch, so a failed
                                                    // rotation still lets the move and the connect run.
                                                    // Failures at this level are not logged.
                                                    try
                                                    {
                                                        // Passes the unmodified host connector axis.
                                                        // RotateInsertedFitting adds the half turn for a
                                                        // female connection itself.
                                                        RotateInsertedFitting(document, e, c.CoordinateSystem.BasisZ, origin, fittingInstance, connectorFitting, connectionType, check2SpaceElement);
                                                    }
                                                    catch
                                                    {
                                                    }
                                                    try
                                                    {
                                                        // Slides the fitting along the host axis so that its
                                                        // facing connector lands on the insertion point.
                                                        MoveInsertedFittingByOriginDistanceToConnector(document, c, origin, fittingInstance, connectorFitting);
                                                    }
                                                    catch
                                                    {
                                                    }
                                                    try
                                                    {
                                                        // Connects the host to a fitting connector that lies
                                                        // at the original origin point.
                                                        ConnectConnectorToNearestFittingConnector(c, origin, connectorFitting);
                                                    }
                                                    catch
                                                    {
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    DebugUtilities.WriteLine(" Connector insertion error", ex);
                }
            }
        }

        /// <summary>
        /// Creates a reference plane in the given view from the bubble end, free end and cut
        /// vector, then names it. Any exception returns null. If setting the name throws,
        /// NewReferencePlane has already run and its plane is not returned.
        /// </summary>
        public static ReferencePlane CreateReferencePlane(Document doc, View view, XYZ bubbleEnd, XYZ freeEnd, XYZ cutVec, string name)
        {
            try
            {
                ReferencePlane ReferencePlane = doc.Create.NewReferencePlane(bubbleEnd, freeEnd, cutVec, view);
                ReferencePlane.Name = name;
                return ReferencePlane;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Orders a two-connector fitting into key 0 and key 1 by testing which connector's axis
        /// points from that connector toward the instance location point. Only indexes 0 and 1 are
        /// read, so a list shorter than two throws and returns null, and extra connectors are
        /// ignored. Null is also returned when the location is not a point, or when both connectors
        /// sit on the location point.
        /// </summary>
        public static Dictionary<int, Connector> GetInOutConnector(FamilyInstance fittingInstance, List<Connector> fittingConnectors)
        {
            Dictionary<int, Connector> d = new Dictionary<int, Connector>();
            try
            {
                if (fittingInstance.Location is LocationPoint)
                {
                    XYZ point = (fittingInstance.Location as LocationPoint).Point;

                    // Distance of each connector from the location point; one closer than 0.0001
                    // gives no usable direction and leaves its vector null.
                    double half = fittingConnectors[0].Origin.DistanceTo(point);
                    double other = fittingConnectors[1].Origin.DistanceTo(point);

                    XYZ toHalf = null;
                    XYZ toOther = null;
                    if (half > 0.0001)
                    {
                        toHalf = (point - fittingConnectors[0].Origin).Normalize();
                    }
                    if (other > 0.0001)
                    {
                        toOther = (point - fittingConnectors[1].Origin).Normalize();
                    }

                    // Worked case: location (0,0,0), connector 0 at (-1,0,0) with axis (1,0,0).
                    // The direction toward the point is (1,0,0), which equals the axis, so
                    // connector 0 becomes key 0 and connector 1 becomes key 1. With axis (-1,0,0)
                    // instead, the two are swapped.
                    if (toHalf != null)
                    {
                        if (toHalf.IsAlmostEqualTo(fittingConnectors[0].CoordinateSystem.BasisZ))
                        {
                            d.Add(0, fittingConnectors[0]);
                            d.Add(1, fittingConnectors[1]);
                        }
                        else
                        {
                            d.Add(0, fittingConnectors[1]);
                            d.Add(1, fittingConnectors[0]);
                        }
                        return d;
                    }
                    else if (toOther != null)
                    {
                        if (toOther.IsAlmostEqualTo(fittingConnectors[1].CoordinateSystem.BasisZ))
                        {
                            d.Add(0, fittingConnectors[1]);
                            d.Add(1, fittingConnectors[0]);
                        }
                        else
                        {
                            d.Add(0, fittingConnectors[0]);
                            d.Add(1, fittingConnectors[1]);
                        }
                        return d;
                    }
                }
            }
            catch
            {
                return null;
            }
            return null;
        }

        /// <summary>
        /// Rotates insterted fitting
        /// </summary>
        /// <param name="document">Document</param>
        /// <param name="e">Element - Element on the which family instance is inserted</param>
        /// <param name="insertionDirectionVector">XYZ</param>
        /// <param name="origin">XYZ, position, where family instance is inserted</param>
        /// <param name="fittingInstance">FamilyInstance</param>
        /// <param name="fittingConnectors">List<Connector></param>
        /// <param name="connectionType">FormExitCodes</param>
        private static void RotateInsertedFitting(Document document, Element e, XYZ insertionDirectionVector, XYZ origin, FamilyInstance fittingInstance, List<Connector> fittingConnectors, FormExitCodes connectionType, bool check2SpaceElement = false)
        {
            // Needs a non-empty fitting connector list and a host element. The host is read as a
            // FamilyInstance for its FacingOrientation; any exception raised here goes back to the
            // caller's empty catch.
            if (fittingConnectors != null)
            {
                if (fittingConnectors.Count > 0)
                {
                    if (e != null)
                    {
                        // Key 1 of this map is used only when the fitting reports no
                        // HandOrientation.
                        Dictionary<int, Connector> connectorDictionary = GetInOutConnector(fittingInstance, fittingConnectors);
                        // The reference direction for the spin is the host's facing direction,
                        // normalized.
                        XYZ elementVector = (e as FamilyInstance).FacingOrientation.Normalize();

                        // With check2SpaceElement set, the vector from
                        // MyGeometry.GetVector2SpaceElement replaces the facing direction when it
                        // is not null.
                        if (check2SpaceElement)
                        {
                            FamilyInstance familyInstance = e as FamilyInstance;
                            XYZ res = MyGeometry.GetVector2SpaceElement(familyInstance, false);
                            if (res != null)
                            {
                                elementVector = res;
                            }
                        }

                        // Counter-clockwise angle about world Z from the reference direction to
                        // the fitting's hand direction, from 0 up to 2π. For facing (0,1,0) and
                        // hand (1,0,0) it is 3π/2.
                        double angle = 0.0;
                        if (fittingInstance.HandOrientation != null)
                        {
                            angle = elementVector.AngleOnPlaneTo(fittingInstance.HandOrientation, XYZ.BasisZ);
                        }
                        else
                        {
                            angle = elementVector.AngleOnPlaneTo(connectorDictionary[1].CoordinateSystem.BasisZ, XYZ.BasisZ);
                        }

                        // Any connector axis with a Z part above 0.001 uses two rotations: a tilt
                        // about the axis perpendicular to world X and the connector axis, then a
                        // spin about the connector axis. A purely
                        // horizontal axis needs only one turn about world Z.
                        if (Math.Abs(insertionDirectionVector.Z) > 0.001)
                        {
                            // The tilt amount is the angle between the insertion axis and world X,
                            // from 0 to π. For an axis of (0,0,1) it is π/2, and a female
                            // connection adds π to give 3π/2.
                            double directionAngle = insertionDirectionVector.AngleTo(XYZ.BasisX);

                            //In AutoCAD Z is in. and in Revit Z is out. So, we need to rotate inserted Wyll Fitting for 180 degree.
                            if (connectionType == FormExitCodes.FemaleConnection)
                            {
                                directionAngle = directionAngle + Math.PI;
                            }

                            // The tilt axis passes through the origin, perpendicular to world X
                            // and to the insertion axis. Because the Z part is above 0.001, the
                            // insertion axis is never parallel to X, so the cross product has
                            // length and Normalize returns a unit vector. For (0,0,1) the axis is
                            // (0,-1,0).
                            XYZ pt1 = XYZ.BasisX.CrossProduct(insertionDirectionVector).Normalize();
                            // The bound line runs 2 units from the origin; RotateElement uses only
                            // its position and direction.
                            XYZ pt2 = origin + 2 * pt1;
                            Line ax = document.Application.Create.NewLineBound(origin, pt2);
                            ElementTransformUtils.RotateElement(document, fittingInstance.Id, ax, directionAngle);

                            // The female half turn is added to the spin as well as to the tilt.
                            if (connectionType == FormExitCodes.FemaleConnection)
                            {
                                angle = angle + Math.PI;
                            }

                            // The second rotation spins the fitting about the insertion axis
                            // itself, by the facing-to-hand angle computed above.
                            XYZ pt = insertionDirectionVector;
                            pt2 = origin + 2 * pt;
                            ax = document.Application.Create.NewLineBound(origin, pt2);
                            ElementTransformUtils.RotateElement(document, fittingInstance.Id, ax, angle);
                        }
                        else
                        {
                            // In the horizontal case a single turn is made about a vertical axis
                            // through the origin. It uses the counter-clockwise angle from the
                            // fitting's hand direction to the insertion axis: hand (1,0,0) and
                            // axis (0,1,0) give π/2, or 3π/2 for a female connection.
                            double v = fittingInstance.HandOrientation.AngleOnPlaneTo(insertionDirectionVector, XYZ.BasisZ);
                            XYZ pt1 = new XYZ(0, 0, 1).Normalize();
                            XYZ pt2 = origin + 2 * pt1;
                            Line ax = document.Application.Create.NewLineBound(origin, pt2);
                            if (connectionType == FormExitCodes.FemaleConnection)
                            {
                                v = v + Math.PI;
                            }
                            ElementTransformUtils.RotateElement(document, fittingInstance.Id, ax, v);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds the first fitting connector whose axis is opposite to the host connector axis and
        /// measures its distance from the insertion point. It then moves the whole fitting that
        /// distance along the host axis. Example: with host axis (0,0,1) and the facing connector
        /// 0.25 from the origin, the fitting moves by (0,0,0.25). With no opposite connector the
        /// distance stays 0 and nothing moves.
        /// </summary>
        private static void MoveInsertedFittingByOriginDistanceToConnector(Document document, Connector connector, XYZ origin, FamilyInstance fittingInstance, List<Connector> fittingConnectors)
        {
            if (fittingConnectors != null)
            {
                if (fittingConnectors.Count > 0)
                {
                    double distance = 0.0;
                    foreach (Connector i in fittingConnectors)
                    {
                        if (i != null)
                        {
                            // IsAlmostEqualTo uses Revit's default tolerance, so only near-exact
                            // opposite axes count.
                            if (i.CoordinateSystem.BasisZ.IsAlmostEqualTo(-connector.CoordinateSystem.BasisZ))
                            {
                                distance = i.Origin.DistanceTo(origin);
                                break;
                            }
                        }
                    }

                    // Shifts of 0.001 or less are skipped.
                    if (distance > 0.001)
                    {
                        ElementTransformUtils.MoveElement(document, fittingInstance.Id, connector.CoordinateSystem.BasisZ * distance);
                    }
                }
            }
        }

        /// <summary>
        /// Connects the host connector to the first fitting connector found within 0.005 of the
        /// insertion point. This is the first one in list order, not necessarily the closest. When
        /// none is that close, nothing is connected. Origins are read at this point, after the
        /// rotate and move steps.
        /// </summary>
        private static void ConnectConnectorToNearestFittingConnector(Connector c, XYZ origin, List<Connector> fittingConnectors)
        {
            if (fittingConnectors != null)
            {
                if (fittingConnectors.Count > 0)
                {
                    Connector nearest = null;
                    foreach (Connector i in fittingConnectors)
                    {
                        if (i != null)
                        {
                            if (i.Origin.DistanceTo(origin) <= 0.005)
                            {
                                nearest = i;
                                break;
                            }
                        }
                    }
                    if (nearest != null)
                    {
                        nearest.ConnectTo(c);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the connector origin, or null after logging when reading Origin throws.
        /// </summary>
        public static XYZ GetConnectorOrigin(Connector connector)
        {
            try
            {
                return connector.Origin;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetConnectorOrigin(Connector connector)  ", ex);
            }
            return null;
        }
        
        /// <summary>
        /// Connects each pipe connector to each instance connector whose origin lies within 0.001
        /// of it. A pair that cannot connect is skipped by the inner catch without logging. An
        /// exception outside that catch, such as one from reading the instance's connectors, is
        /// logged and ends the loop.
        /// </summary>
        public static void ConnectPipe(Pipe pipe, FamilyInstance familyInstance)
        {
            try
            {
                foreach (Connector conn1 in familyInstance.MEPModel.ConnectorManager.Connectors)
                {
                    if (conn1 != null)
                    {
                        foreach (Connector conn2 in pipe.ConnectorManager.Connectors)
                        {
                            if (conn2 != null)
                            {
                                try
                                {
                                    double distance = conn2.Origin.DistanceTo(conn1.Origin);
                                    if (distance < 0.001)
                                    {
                                        conn2.ConnectTo(conn1);
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" ConnectPipe(Autodesk.Revit.DB.Plumbing.Pipe pipe, FamilyInstance sprinkler)  ", ex);
            }
        }

        /// <summary>
        /// Like ConnectPipe, but coincident connectors are compared by radius first. Radii within
        /// 0.001 of each other are connected directly: the pipe side calls ConnectTo when pipeFirst
        /// is true, and the instance side otherwise. Different radii get a transition fitting from
        /// the pipe connector to the instance connector; for example, radii 0.0833 and 0.0625
        /// differ by about 0.021, so a transition is created.
        /// </summary>
        public static void ConnectPipeWithTransition(Pipe pipe, FamilyInstance familyInstance, bool pipeFirst = true)
        {
            try
            {
                foreach (Connector conn1 in familyInstance.MEPModel.ConnectorManager.Connectors)
                {
                    if (conn1 != null)
                    {
                        foreach (Connector conn2 in pipe.ConnectorManager.Connectors)
                        {
                            if (conn2 != null)
                            {
                                try
                                {
                                    double distance = conn2.Origin.DistanceTo(conn1.Origin);
                                    if (distance < 0.001)
                                    {
                                        // GetRadius gives 0 when Radius cannot be read, so such a
                                        // connector compares as radius 0.
                                        double radius1 = GetRadius(conn1);
                                        double radius2 = GetRadius(conn2);

                                        if (Math.Abs(radius1 - radius2) < 0.001)
                                        {
                                            if (pipeFirst)
                                            {
                                                conn2.ConnectTo(conn1);
                                            }
                                            else
                                            {
                                                conn1.ConnectTo(conn2);
                                            }
                                        }
                                        else
                                        {
                                            pipe.Document.Create.NewTransitionFitting(conn2, conn1);
                                        }
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" ConnectPipe(Autodesk.Revit.DB.Plumbing.Pipe pipe, FamilyInstance sprinkler)  ", ex);
            }
        }

        /// <summary>
        /// Creates a union between c2 and each pipe connector lying more than 0.001 from c1; c1 is
        /// used only as a position to exclude. For a pipe with one end on c1, only the other end
        /// gets a union. All failures are ignored without logging.
        /// </summary>
        public static void ConnectUnionTest(Pipe pipe, Connector c1, Connector c2, Document doc)
        {
            //conn1 = pipe connector
            if (pipe != null && c1 != null && c2 != null && doc != null)
            {
                try
                {
                    foreach (Connector conn1 in pipe.ConnectorManager.Connectors)
                    {
                        if (conn1 != null)
                        {
                            double distance = conn1.Origin.DistanceTo(c1.Origin);
                            if (distance > 0.001)
                            {
                                doc.Create.NewUnionFitting(conn1, c2);
                            }
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Creates a union fitting between each instance connector and every pipe connector within
        /// 0.001 of it. Failures for single pairs are ignored, and other failures are logged.
        /// </summary>
        public static void ConnectPipeWithTransitionTest(Pipe pipe, FamilyInstance familyInstance, Document doc)
        {
            //conn1 = pipe connector
            if (pipe != null && familyInstance != null && doc != null)
            {
                try
                {
                    foreach (Connector conn1 in familyInstance.MEPModel.ConnectorManager.Connectors)
                    {
                        foreach (Connector conn2 in pipe.ConnectorManager.Connectors)
                        {
                            if (conn2 != null)
                            {
                                try
                                {
                                    double distance = conn2.Origin.DistanceTo(conn1.Origin);
                                    if (distance < 0.001)
                                    {
                                        doc.Create.NewUnionFitting(conn2, conn1);
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    DebugUtilities.WriteLine(" ConnectPipe(Autodesk.Revit.DB.Plumbing.Pipe pipe, FamilyInstance sprinkler)  ", ex);
                }
            }
        }

        /// <summary>
        /// Returns the connector radius, or 0 after logging when reading it throws.
        /// </summary>
        private static double GetRadius(Connector connector)
        {
            try
            {
                return connector.Radius;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return 0;
        }
        /// <summary>
        /// Gets connector origin
        /// </summary>
        /// <param name="familyInstance">FamilyInstance</param>
        /// <returns>XYZ</returns>
        public static XYZ GetConnectorOrigin(FamilyInstance familyInstance)
        {
            // Returns an origin only for an instance with exactly one connector. Zero or several
            // connectors, or a missing MEPModel or connector manager, give null.
            try
            {
                if (familyInstance != null)
                {
                    if (familyInstance.MEPModel != null)
                    {
                        if (familyInstance.MEPModel.ConnectorManager != null)
                        {
                            if (familyInstance.MEPModel.ConnectorManager.Connectors != null)
                            {
                                if (familyInstance.MEPModel.ConnectorManager.Connectors.Size == 1)
                                {
                                    foreach (Connector connector in familyInstance.MEPModel.ConnectorManager.Connectors)
                                    {
                                        if (connector != null)
                                        {
                                            return connector.Origin;
                                        }
                                    }
                                }
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetConnectorOrigin(FamilyInstance familyInstance)  ", ex);
            }
            return null;
        }

        public static Transform GetConnectorCoordinateSystem(FamilyInstance familyInstance)
        {
            // Uses the same exactly-one rule as GetConnectorOrigin. Callers read BasisZ from the
            // returned transform as the connector axis.
            try
            {
                if (familyInstance != null)
                {
                    if (familyInstance.MEPModel != null)
                    {
                        if (familyInstance.MEPModel.ConnectorManager != null)
                        {
                            if (familyInstance.MEPModel.ConnectorManager.Connectors != null)
                            {
                                if (familyInstance.MEPModel.ConnectorManager.Connectors.Size == 1)
                                {
                                    foreach (Connector connector in familyInstance.MEPModel.ConnectorManager.Connectors)
                                    {
                                        if (connector != null)
                                        {
                                            return connector.CoordinateSystem;
                                        }
                                    }
                                }
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetConnectorOrigin(FamilyInstance familyInstance)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Returns the curve's connectors whose origin is within 0.001 of the point. The result is
        /// empty, not null, when none match or the curve has no connectors; null comes only from a
        /// logged exception.
        /// </summary>
        public static List<Connector> GetConnectorsAtPoint(MEPCurve mepCurve, XYZ point)
        {
            try
            {
                List<Connector> res = new List<Connector>();
                List<Connector> connectors = GetConnectors(mepCurve.ConnectorManager.Connectors);
                if (connectors != null)
                {
                    if (connectors.Count > 0)
                    {
                        foreach (Connector conn in connectors)
                        {
                            if (conn != null)
                            {
                                double distance = conn.Origin.DistanceTo(point);
                                if (distance < 0.001)
                                {
                                    res.Add(conn);
                                }
                            }
                        }
                    }
                }
                return res;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetConnectorsAtPoint(MEPCurve mepCurve, XYZ point)  ", ex);
            }
            return null;
        }
        /// <summary>
        /// Get single Connector of element, for example connector of HangerRodBracket
        /// </summary>
        /// <param name="element">Element</param>
        /// <returns>Connector</returns>
        public static Connector GetConnectorSingle(Element element)
        {
            // Returns a connector only when the element has exactly one; none or several give
            // null.
            try
            {
                List<Connector> connectors = GetConnectors(element);
                if (connectors != null)
                {
                    if (connectors.Count == 1)
                    {
                        return connectors[0];
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Reads MEPCurve connectors from the curve's ConnectorManager and family instance
        /// connectors from MEPModel, testing MEPCurve first. Other element kinds, null input and
        /// exceptions give null. An empty set also gives null through the ConnectorSet overload.
        /// </summary>
        public static List<Connector> GetConnectors(Element element)
        {
            try
            {
                MEPCurve pipe = element as MEPCurve;
                if (pipe != null)
                {
                    return GetConnectors(pipe.ConnectorManager.Connectors);
                }

                FamilyInstance familyInstance = element as FamilyInstance;
                if (familyInstance != null)
                {
                    return GetConnectors(familyInstance.MEPModel.ConnectorManager.Connectors);
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetConnectors(Element element)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Copies the non-null connectors of a set into a list. A null or empty set returns null
        /// rather than an empty list, so callers that loop over the result need a null check or the
        /// notNullColection overload.
        /// </summary>
        public static List<Connector> GetConnectors(ConnectorSet connectorSet)
        {
            if (connectorSet != null)
            {
                if (connectorSet.Size > 0)
                {
                    try
                    {
                        List<Connector> connectors = new List<Connector>();
                        foreach (Connector connector in connectorSet)
                        {
                            if (connector != null)
                            {
                                connectors.Add(connector);
                            }
                        }
                        return connectors;
                    }
                    catch (Exception ex)
                    {
                        DebugUtilities.WriteLine(" aaaa  ", ex);
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Get connector z-vector. 
        /// </summary>
        /// <param name="familyInstance">FamilyInstance</param>
        /// <returns>XYZ</returns>
        public static XYZ GetConnectorCoordinateSystemBasisZ(FamilyInstance familyInstance)
        {
            // Null when the instance does not have exactly one connector.
            try
            {
                Transform transform = GetConnectorCoordinateSystem(familyInstance);
                if (transform != null)
                {
                    return transform.BasisZ;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Point search across several curves; the matches from all curves are joined in curve
        /// order. A null list or curve throws and is logged, which gives null.
        /// </summary>
        public static List<Connector> GetConnectorsAtPoint(List<MEPCurve> mepCurves, XYZ point)
        {
            try
            {
                List<Connector> res = new List<Connector>();
                foreach (MEPCurve mepCurve in mepCurves)
                {
                    List<Connector> connectors = GetConnectors(mepCurve.ConnectorManager.Connectors);

                    if (connectors != null)
                    {
                        if (connectors.Count > 0)
                        {
                            foreach (Connector conn in connectors)
                            {
                                if (conn != null)
                                {
                                    double distance = conn.Origin.DistanceTo(point);
                                    if (distance < 0.001)
                                    {
                                        res.Add(conn);
                                    }
                                }
                            }
                        }
                    }
                }
                return res;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine("    ", ex);
            }
            return null;
        }

        /// <summary>
        /// Gathers non-type elements from a collector built around the point with size 0.01, then
        /// keeps the connectors within 0.001 of the point through the element-list overload. The
        /// collector narrows the candidates, and the distance test decides.
        /// </summary>
        public static List<Connector> GetConnectorsAtPoint(Document _document, XYZ point)
        {
            try
            {
                FilteredElementCollector collector = FilteredElementCollectorUtilities.GetFilteredElementCollectorByPointCubic(_document, point, 0.01);
                List<Element> elements = collector.WhereElementIsNotElementType().ToList<Element>();

                return GetConnectorsAtPoint(elements, point);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Checks only MEPCurves and family instances. Each element has its own try, so an element
        /// that throws is skipped and the rest are still searched. The result can be empty.
        /// </summary>
        public static List<Connector> GetConnectorsAtPoint(List<Element> elements, XYZ point)
        {
            try
            {
                List<Connector> res = new List<Connector>();
                foreach (Element element in elements)
                {
                    try
                    {
                        MEPCurve pipe = element as MEPCurve;
                        if (pipe != null)
                        {
                            if (pipe.ConnectorManager != null)
                            {
                                if (pipe.ConnectorManager.Connectors != null)
                                {
                                    List<Connector> connectors = GetConnectors(pipe.ConnectorManager.Connectors);
                                    if (connectors != null && connectors.Count > 0)
                                    {
                                        foreach (Connector conn in connectors)
                                        {
                                            if (conn != null)
                                            {
                                                double distance = conn.Origin.DistanceTo(point);
                                                if (distance < 0.001)
                                                {
                                                    res.Add(conn);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Not an else branch: an element is tested as a family instance even after
                        // the MEPCurve test, though one element cannot be both.
                        FamilyInstance familyInstance = element as FamilyInstance;
                        if (familyInstance != null)
                        {
                            if (familyInstance.MEPModel != null)
                            {
                                if (familyInstance.MEPModel.ConnectorManager != null)
                                {
                                    if (familyInstance.MEPModel.ConnectorManager.Connectors != null)
                                    {
                                        List<Connector> connectors = GetConnectors(familyInstance.MEPModel.ConnectorManager.Connectors);
                                        if (connectors != null && connectors.Count > 0)
                                        {
                                            foreach (Connector conn in connectors)
                                            {
                                                if (conn != null)
                                                {
                                                    double distance = conn.Origin.DistanceTo(point);
                                                    if (distance < 0.001)
                                                    {
                                                        res.Add(conn);
                                                    }
                                                }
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
                return res;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine("    ", ex);
            }
            return null;
        }

        /// <summary>
        /// Creates a Tee Fitting from three Connector objects.
        /// </summary>
        /// <param name="document">Document</param>
        /// <param name="connector1">Connector</param>
        /// <param name="connector2">Connector</param>
        /// <param name="connector3">Connector</param>
        /// <returns>FamilyInstance</returns>
        public static FamilyInstance NewTeeFitting(Document document, Connector connector1, Connector connector2, Connector connector3)
        {
            try
            {
                Connector conn1, conn2, conn3;
                conn1 = connector1;
                conn2 = connector2;
                conn3 = connector3;

                // Pairs are tested in the order (1,2), (1,3), (2,3). The first pair whose owners
                // MyGeometry reports as having collinear location curves is passed first, and the
                // remaining connector last. If only the owners of connectors 1 and 3 are
                // collinear, the call becomes (1,3,2). When no pair matches, the original order is
                // kept.
                if (MyGeometry.IsCollinearLocationCurveCurves(connector1.Owner, connector2.Owner))
                {
                    conn1 = connector1;
                    conn2 = connector2;
                    conn3 = connector3;
                }
                else if (MyGeometry.IsCollinearLocationCurveCurves(connector1.Owner, connector3.Owner))
                {
                    conn1 = connector1;
                    conn2 = connector3;
                    conn3 = connector2;
                }
                else if (MyGeometry.IsCollinearLocationCurveCurves(connector2.Owner, connector3.Owner))
                {
                    conn1 = connector2;
                    conn2 = connector3;
                    conn3 = connector1;
                }

                return document.Create.NewTeeFitting(conn1, conn2, conn3);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" NewTeeFitting(Document document, Connector connector1, Connector connector2, Connector connector3)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Creates a Transitiion Fitting from two Connector objects. Families FabricationConnectors!!!
        /// </summary>
        /// <param name="document">Document</param>
        /// <param name="connector1">Connector</param>
        /// <param name="connector2">Connector</param>
        /// <returns>FamilyInstance</returns>
        public static FamilyInstance NewTransitionFitting(Document document, Connector connector1, Connector connector2)
        {
            try
            {
                Connector conn1, conn2;
                conn1 = connector1;
                conn2 = connector2;

                // A connector whose owner is not a Pipe moves to second place, so (fitting
                // connector, pipe connector) becomes (pipe, fitting). When neither owner is a
                // Pipe, the two are still swapped.
                if (connector1.Owner is Pipe == false)
                {
                    conn1 = connector2;
                    conn2 = connector1;
                }

                return document.Create.NewTransitionFitting(conn1, conn2);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Creates a U Fitting from two Connector objects. One of the connectors must have an orientation of "Out" and the other must be "In".
        /// </summary>
        /// <param name="document">Document</param>
        /// <param name="connector1">Connector</param>
        /// <param name="connector2">Connector</param>
        /// <returns>FamilyInstance</returns>
        public static FamilyInstance NewUnionFitting(Document document, Connector connector1, Connector connector2, XYZ vector)
        {
            try
            {
                Connector conn1, conn2;
                conn1 = connector1;
                conn2 = connector2;

                // Same swap rule as NewTransitionFitting, but based on MEPCurve ownership, so any
                // curve owner keeps connector1 first.
                if (connector1.Owner is MEPCurve == false)
                {
                    conn1 = connector2;
                    conn2 = connector1;
                }

                return document.Create.NewUnionFitting(conn1, conn2);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Creates an Elbow Fitting given two Connector objects referring to the elbow's two open ends.
        /// </summary>
        /// <param name="document">Document</param>
        /// <param name="connector1">Connector</param>
        /// <param name="connector2">Connector</param>
        /// <returns>FamilyInstance</returns>
        public static FamilyInstance NewElbowFitting(Document document, Connector connector1, Connector connector2)
        {
            try
            {
                // Direct call; null is returned after logging when the elbow cannot be made.
                return document.Create.NewElbowFitting(connector1, connector2);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Creates a Cross Fitting based on the four Connector objects provided.
        /// </summary>
        /// <param name="document">Document</param>
        /// <param name="connector1">Connector</param>
        /// <param name="connector2">Connector</param>
        /// <param name="connector3">Connector</param>
        /// <param name="connector4">Connector</param>
        /// <returns>FamilyInstance</returns>
        public static FamilyInstance NewCrossFitting(Document document, Connector connector1, Connector connector2, Connector connector3, Connector connector4)
        {
            try
            {
                Connector conn1 = null, conn2 = null, conn3 = null, conn4 = null;

                // Only pairs that include connector1 are tested, in the order (1,2), (1,3), (1,4).
                // The matching partner goes second and the other two keep their relative order, so
                // a match on (1,4) gives (1,4,2,3). When none match, all four stay null.
                if (MyGeometry.IsCollinearLocationCurveCurves(connector1.Owner, connector2.Owner))
                {
                    conn1 = connector1;
                    conn2 = connector2;
                    conn3 = connector3;
                    conn4 = connector4;
                }
                else if (MyGeometry.IsCollinearLocationCurveCurves(connector1.Owner, connector3.Owner))
                {
                    conn1 = connector1;
                    conn2 = connector3;
                    conn3 = connector2;
                    conn4 = connector4;
                }
                else if (MyGeometry.IsCollinearLocationCurveCurves(connector1.Owner, connector4.Owner))
                {
                    conn1 = connector1;
                    conn2 = connector4;
                    conn3 = connector2;
                    conn4 = connector3;
                }

                return document.Create.NewCrossFitting(conn1, conn2, conn3, conn4);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        public static List<FamilyInstance> GetConnectedFamilyInstances(Connector conn)
        {
            // Keeps the FamilyInstance owners among the connector's references, in AllRefs order.
            // No category lookup is made, since null is passed.
            try
            {
                List<FamilyInstance> res = new List<FamilyInstance>();
                List<Element> ce = GetConnectedElements(conn, null);
                foreach (Element e in ce)
                {
                    FamilyInstance fi = e as FamilyInstance;
                    if (fi != null)
                    {
                        res.Add(fi);
                    }
                }
                return res;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        public static List<Element> GetConnectedElements(Connector conn, BuiltInCategory? checkCategory = null)
        {
            // Lists the owners of connectors that conn references, leaving out conn's own owner.
            // When a category is given and conn has no references at all, a collector of that
            // category around the connector origin with size 0.001 is searched instead, and its
            // element is added only if exactly one is found. The same owner can appear more than
            // once.
            try
            {
                List<Element> res = new List<Element>();
                Element owner = conn.Owner;
                if (checkCategory != null && conn.AllRefs.Size == 0)
                {
                    FilteredElementCollector collector = FilteredElementCollectorUtilities.GetFilteredElementCollectorByPointCubic(owner.Document, conn.Origin, 0.001);
                    BuiltInCategory category = checkCategory.Value;
                    List<Element> elements = collector.OfCategory(category).WhereElementIsNotElementType().ToList<Element>();
                    if (elements.Count == 1)
                    {
                        res.Add(elements[0]);
                    }
                }

                // AllRefs can also contain connectors on conn's own element; the UniqueId test
                // drops those.
                foreach (Connector connector in conn.AllRefs)
                {
                    Element e = connector.Owner;
                    if (owner.UniqueId != e.UniqueId)
                    {
                        res.Add(e);
                    }
                }
                return res;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        public static void ConnectAtPoint(Document _document, XYZ point)
        {
            // Connects the two connectors at the point only when exactly two are found. One, three
            // or more leave the model unchanged.
            try
            {
                List<Connector> connectors = GetConnectorsAtPoint(_document, point);
                if (connectors.Count == 2)
                {
                    connectors[0].ConnectTo(connectors[1]);
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
        }

        /// <summary>
        /// Collects the host connectors that InsertFittingConnectorsWithDirectionVectorOfConnector
        /// would place fittings on, using the same level, direction and horizontal filters, without
        /// creating anything. The list is never null. An error stops the scan silently and returns
        /// what has been gathered so far.
        /// </summary>
        public static List<Connector> GetConnectors(List<Element> elements, FlowDirectionType direction, bool onlyHorizontalConnectors)
        {
            List<Connector> connectors = new List<Connector>();
            if (elements != null)
            {
                if (elements.Count > 0)
                {
                    try
                    {
                        foreach (Element e in elements)
                        {
                            if (e != null)
                            {
                                Level level = ElementInfoCS.GetLevel(e);
                                if (level != null)
                                {
                                    List<Connector> ConnectorsForSprinkler = GetElementsMepConnectors(e);
                                    if (ConnectorsForSprinkler != null && ConnectorsForSprinkler.Count > 0)
                                    {
                                        foreach (Connector c in ConnectorsForSprinkler)
                                        {
                                            if (c != null && c.Direction == direction)
                                            {
                                                XYZ origin = GetConnectorOrigin(c);
                                                if (origin != null)
                                                {
                                                    try
                                                    {
                                                        XYZ connectorNormal = c.CoordinateSystem.BasisZ;

                                                        // The same 0.0001 Z test as in the insertion loop;
                                                        // continue inside the try moves on to the next
                                                        // connector.
                                                        if (onlyHorizontalConnectors && Math.Abs(connectorNormal.Z) > 0.0001)
                                                        {
                                                            continue;
                                                        }

                                                        connectors.Add(c);
                                                    }
                                                    catch
                                                    {
                                                    }
                                                }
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
            }
            return connectors;
        }

        /// <summary>
        /// Places a fitting on one host connector and treats its owner as the host element. A
        /// non-horizontal connector with onlyHorizontalConnectors set returns before placement,
        /// leaving both ref outputs as passed in. When the owner is not a FamilyInstance, the
        /// rotation step throws and is caught, while the move and connect steps still run.
        /// </summary>
        public static void InsertFittingConnectors(Connector mainConnector, FamilySymbol connectorSymbol, Document document, FlowDirectionType direction, FormExitCodes connectionType, bool onlyHorizontalConnectors, ref FamilyInstance fittingInstance, ref Connector connected2, bool check2SpaceElement = false)
        {
            try
            {
                Element e = mainConnector.Owner;
                if (e != null)
                {
                    Connector c = mainConnector;
                    if (c != null)
                    {
                        XYZ origin = GetConnectorOrigin(c);
                        if (origin != null)
                        {
                            try
                            {
                                XYZ connectorNormal = c.CoordinateSystem.BasisZ;

                                if (onlyHorizontalConnectors && Math.Abs(connectorNormal.Z) > 0.0001)
                                {
                                    return;
                                }
                                if (connectionType == FormExitCodes.FemaleConnection)
                                {
                                    connectorNormal = -connectorNormal;
                                }

                                // The same three steps follow as in the list version, each in its
                                // own empty catch.
                                fittingInstance = document.Create.NewFamilyInstance(origin, connectorSymbol, StructuralType.NonStructural);

                                connected2 = c;
                                List<Connector> connectorFitting = GetElementsMepConnectors(fittingInstance);

                                try
                                {
                                    RotateInsertedFitting(document, e, c.CoordinateSystem.BasisZ, origin, fittingInstance, connectorFitting, connectionType, check2SpaceElement);
                                }
                                catch
                                {
                                }
                                try
                                {
                                    MoveInsertedFittingByOriginDistanceToConnector(document, c, origin, fittingInstance, connectorFitting);
                                }
                                catch
                                {
                                }
                                try
                                {
                                    ConnectConnectorToNearestFittingConnector(c, origin, connectorFitting);
                                }
                                catch
                                {
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" Connector insertion error", ex);
            }
        }

        /// <summary>
        /// Groups an element's connectors by axis direction. Each connector joins the first group
        /// that holds a member whose axis MyGeometry.IsCollinearVectors accepts with tolerance
        /// 0.001; otherwise it starts a new group. Connector 0 always starts the first group.
        /// Returns null when the element has no connectors.
        /// </summary>
        public static List<List<Connector>> GetConnectorsCollinear(FamilyInstance familyInstance)
        {
            try
            {
                List<List<Connector>> res = new List<List<Connector>>();
                List<Connector> connectors = GetConnectors(familyInstance);
                if (connectors == null || connectors.Count == 0)
                {
                    return null;
                }

                List<Connector> firstGroup = new List<Connector>();
                firstGroup.Add(connectors[0]);
                res.Add(firstGroup);

                for (int i = 1; i < connectors.Count; i++)
                {
                    bool found = false;
                    Connector con1 = connectors[i];
                    for (int j = 0; j < res.Count; j++)
                    {
                        List<Connector> checkList = res[j];
                        foreach (Connector con2 in checkList)
                        {
                            // One accepted member is enough to join a group. For axes (1,0,0),
                            // (0,1,0) and (1,0,0), the third joins the first group and the second
                            // stays alone.
                            if (MyGeometry.IsCollinearVectors(con2.CoordinateSystem.BasisZ, con1.CoordinateSystem.BasisZ, 0.001))
                            {
                                checkList.Add(con1);
                                found = true;
                            }
                            if (found)
                            {
                                break;
                            }
                        }
                        if (found)
                        {
                            break;
                        }
                    }
                    if (!found)
                    {
                        List<Connector> list = new List<Connector>();
                        list.Add(con1);
                        res.Add(list);
                    }
                }
                return res;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        public static void ConnectTo(List<ConnectorsPair> insertedConnectors)
        {
            // Connects each pair's first connector to its second. A pair that fails is skipped and
            // the remaining pairs still run.
            try
            {
                foreach (ConnectorsPair pair in insertedConnectors)
                {
                    try
                    {
                        pair.Connector1.ConnectTo(pair.Connector2);
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
        }

        public static void SetDimentions(List<ConnectorsPair> insertedConnectors)
        {
            // Copies the size from Connector1 to Connector2 for pairs where Connector1 belongs to
            // an MEPCurve and both share a shape: the radius for round, and height and width for
            // rectangular and oval. For example, a round pipe connector of radius 0.0833 sets its
            // partner to 0.0833. Other shapes, mismatched shapes and failing pairs are left
            // unchanged.
            try
            {
                foreach (ConnectorsPair pair in insertedConnectors)
                {
                    try
                    {
                        if (pair.Connector1.Owner is MEPCurve && pair.Connector1.Shape == pair.Connector2.Shape)
                        {
                            switch (pair.Connector1.Shape)
                            {
                                case ConnectorProfileType.Round:
                                    pair.Connector2.Radius = pair.Connector1.Radius;
                                    break;
                                case ConnectorProfileType.Rectangular:
                                    pair.Connector2.Height = pair.Connector1.Height;
                                    pair.Connector2.Width = pair.Connector1.Width;
                                    break;
                                case ConnectorProfileType.Oval:
                                    pair.Connector2.Height = pair.Connector1.Height;
                                    pair.Connector2.Width = pair.Connector1.Width;
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
        }

        public static List<Connector> GetConnectorsCollinear2(Element element)
        {
            // Returns the first two connectors at distinct origins (more than 0.00001 apart) whose
            // axes are collinear, as a two-item list; the outer loop stops at the first match. The
            // list is empty when no such pair exists. It is null when the element has no
            // connectors, because looping over null throws and is logged.
            try
            {
                List<Connector> res = new List<Connector>();
                List<Connector> connectors = GetConnectors(element);

                foreach (Connector c in connectors)
                {
                    bool found = false;
                    foreach (Connector c1 in connectors)
                    {
                        if (c.Origin.DistanceTo(c1.Origin) > 0.00001)
                        {
                            if (MyGeometry.IsCollinearVectors(c.CoordinateSystem.BasisZ, c1.CoordinateSystem.BasisZ, 0.001))
                            {
                                res.Add(c);
                                res.Add(c1);
                                found = true;
                                break;
                            }
                        }
                    }
                    if (found)
                    {
                        break;
                    }
                }
                return res;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        public static ConnectorProfileType GetShape(MEPCurve mepCurve)
        {
            // Returns the profile shape shared by all of the curve's connectors. Mixed shapes, no
            // connectors or any exception give Invalid.
            try
            {
                List<Connector> connectors = GetConnectors(mepCurve);
                ConnectorProfileType? res = null;

                foreach (Connector c in connectors)
                {
                    // The first connector sets the reference shape, and every later one must match
                    // it.
                    if (res == null)
                    {
                        res = c.Shape;
                    }
                    if (c.Shape != res)
                    {
                        return ConnectorProfileType.Invalid;
                    }
                }
                if (res != null)
                {
                    return res.Value;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return ConnectorProfileType.Invalid;
        }

        public static FamilyInstance NewTakeoffFitting(Connector connector, Pipe pipe)
        {
            // Creates a takeoff from the connector onto the pipe; null after logging on failure.
            try
            {
                return pipe.Document.Create.NewTakeoffFitting(connector, pipe);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        public static List<Connector> GetConnectorsAtOriginPoint(Connector connector)
        {
            // Returns the connectors at this connector's origin that belong to other elements; the
            // connector's own element is filtered out by UniqueId.
            try
            {
                List<Connector> res = new List<Connector>();
                List<Connector> connectors = GetConnectorsAtPoint(connector.Owner.Document, connector.Origin);
                foreach (Connector c in connectors)
                {
                    if (c.Owner.UniqueId != connector.Owner.UniqueId)
                    {
                        res.Add(c);
                    }
                }
                return res;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Disconnects the element and fills points with the connection positions, discarding the
        /// list of separated pairs.
        /// </summary>
        public static void DisconnectElement(Element element, ref List<XYZ> points)
        {
            List<ConnectorsPair> conectedConnectors = new List<ConnectorsPair>();
            DisconnectElement(element, ref points, ref conectedConnectors);
        }

        /// <summary>
        /// For each of the element's connectors, finds all connectors at its origin in the document
        /// and disconnects them only when exactly two are found. Each success adds a copy of the
        /// origin to points and the separated pair to conectedConnectors, so both lists can drive a
        /// later reconnection. A null pair list is replaced with a new one; points must already
        /// exist.
        /// </summary>
        public static void DisconnectElement(Element element, ref List<XYZ> points, ref List<ConnectorsPair> conectedConnectors)
        {
            try
            {
                if (conectedConnectors == null)
                {
                    conectedConnectors = new List<ConnectorsPair>();
                }
                Document document = element.Document;
                List<Connector> connectors = GetConnectors(element);
                
                foreach (Connector connector in connectors)
                {
                    //3 connectors but only 2 are connected
                    List<Connector> connectorsAtPoint = GetConnectorsAtPoint(document, connector.Origin);
                    if (connectorsAtPoint != null && connectorsAtPoint.Count == 2)
                    {
                        try
                        {
                            connectorsAtPoint[0].DisconnectFrom(connectorsAtPoint[1]);
                            XYZ or1 = connector.Origin;
                            // A new XYZ is built from the coordinates, so the stored point is a
                            // separate object from the connector's origin.
                            points.Add(new XYZ(or1.X, or1.Y, or1.Z));

                            conectedConnectors.Add(new ConnectorsPair(connectorsAtPoint[0], connectorsAtPoint[1]));
                        }
                        catch (Exception ex)
                        {
                            DebugUtilities.WriteLine(" DisconnectElement(Element element) Loop  ", ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" DisconnectElement(Element element)  ", ex);
            }
        }

        /// <summary>
        /// Unlike the other overloads, this one always replaces the pair list with a new one. At
        /// each origin it disconnects the element's connector from every connector of another
        /// element found there, not only when exactly two meet. The returned list holds both
        /// connectors of each separated pair, the element side first, in the same order as the
        /// pairs.
        /// </summary>
        public static List<Connector> DisconnectElement(ref Element element, ref List<ConnectorsPair> disconnectedConnectors)
        {
            try
            {
                disconnectedConnectors = new List<ConnectorsPair>();
                List<Connector> res = new List<Connector>();
                List<Connector> connectors = GetConnectors(element);

                foreach (Connector connector in connectors)
                {
                    List<Connector> connectorsAtPoint = GetConnectorsAtOriginPoint(connector);
                    foreach (Connector c1 in connectorsAtPoint)
                    {
                        try
                        {
                            connector.DisconnectFrom(c1);
                            XYZ or1 = connector.Origin;

                            res.Add(connector);
                            res.Add(c1);

                            disconnectedConnectors.Add(new ConnectorsPair(connector, c1));
                        }
                        catch
                        {
                        }
                    }
                }
                return res;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" DisconnectElement(Element element)  ", ex);
            }
            return null;
        }

        public static List<ConnectorsPair> GetConnectedElementsConnectorsPairs(Connector conn)
        {
            // Pairs conn with each connector it references on a different element; conn is the
            // first connector of every pair.
            try
            {
                List<ConnectorsPair> res = new List<ConnectorsPair>();
                Element owner = conn.Owner;
                foreach (Connector connector in conn.AllRefs)
                {
                    Element e = connector.Owner;
                    if (owner.UniqueId != e.UniqueId)
                    {
                        res.Add(new ConnectorsPair(conn, connector));
                    }
                }
                return res;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        public static void ConnectTo(Connector connector1, Connector connector2)
        {
            // Connects the two connectors and logs instead of throwing on failure, so callers
            // cannot tell success from failure.
            try
            {
                connector1.ConnectTo(connector2);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
        }

        public static List<Connector> ConnectElement(ref Element el)
        {
            // Reconnects an element to its neighbours. At each connector origin where exactly two
            // connectors are found, they are connected and both are added to the result. They are
            // added even when connecting fails, because ConnectTo only logs errors.
            try
            {
                List<Connector> connectorPairs = new List<Connector>();
                Document doc = el.Document;
                List<Connector> connectors = GetConnectors(el);
                foreach (Connector connector in connectors)
                {
                    List<Connector> ConnectorsAtPoint = GetConnectorsAtPoint(doc, connector.Origin);
                    if (ConnectorsAtPoint.Count == 2)
                    {
                        ConnectTo(ConnectorsAtPoint[0], ConnectorsAtPoint[1]);

                        connectorPairs.Add(ConnectorsAtPoint[0]);
                        connectorPairs.Add(ConnectorsAtPoint[1]);
                    }
                }
                return connectorPairs;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }
        public static void ChangeConnectorsRadiuses(double diameter, List<Connector> connectors)
        {
            // Sets each connector's radius to half the given diameter, skipping connectors already
            // within 0.001 of it. A diameter of 0.1667 gives a radius of 0.08335, so a connector
            // at 0.0625 is changed and one at 0.0834 is left alone. Connectors whose radius cannot
            // be read or set are skipped.
            try
            {
                if (connectors != null)
                {
                    if (connectors.Count > 0)
                    {
                        double radius = diameter / 2.0;
                        foreach (Connector c in connectors)
                        {
                            try
                            {
                                if (Math.Abs(radius - c.Radius) > 0.001)
                                {
                                    c.Radius = radius;
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" ChangeConnectorsRadiuses(double diameter, List<Connector> connectors)  ", ex);
            }
        }

        public static Connector GetConnectorNearest(Element element, XYZ point)
        {
            // Returns the element's connector closest to the point; on a tie the earlier connector
            // wins, because OrderBy is stable. Returns null when the element has no connectors,
            // since the null list makes the query throw and the error is logged.
            try
            {
                List<Connector> connectors = GetConnectors(element);
                return 
                    connectors.Select(item => new { item, dist = point.DistanceTo(item.Origin) })
                              .OrderBy(a => a.dist)
                              .Select(a => a.item)
                              .FirstOrDefault();
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetConnectorNearest(Element element, XYZ point)  ", ex);
            }
            return null;
        }

        public static List<Element> GetConnectedElements(Element element, BuiltInCategory? checkCategory = null)
        {
            // Joins the connected elements of all the element's connectors, passing the category
            // through; duplicates are kept.
            try
            {
                List<Element> res = new List<Element>();
                List<Connector> connectors = GetConnectors(element);
                foreach (Connector connector in connectors)
                {
                    List<Element> e = GetConnectedElements(connector, checkCategory);
                    if (e != null && e.Count > 0)
                    {
                        foreach (Element el in e)
                        {
                            if (el != null)
                            {
                                res.Add(el);
                            }
                        }
                    }
                }
                return res;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetConnectedElements(Element element, Nullable<BuiltInCategory> checkCategory = null)  ", ex);
            }
            return null;
        }

        public static Connector GetConnectorNearest(List<Element> elements, XYZ point)
        {
            // Returns the overall nearest connector across the elements, built from each element's
            // own nearest. The strict comparison keeps the earlier element on ties, and elements
            // without connectors are skipped.
            try
            {
                Connector res = null;

                foreach (var element in elements)
                {
                    Connector connector = GetConnectorNearest(element, point);
                    if (connector != null)
                    {
                        if (res == null)
                        {
                            res = connector;
                        }
                        else
                        {
                            if (point.DistanceTo(connector.Origin) < point.DistanceTo(res.Origin))
                            {
                                res = connector;
                            }
                        }
                    }
                }
                return res;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetConnectorNearest(List<Element> elements, XYZ point)  ", ex);
            }
            return null;
        }

        public static List<Connector> GetConnectors(Element element, bool notNullColection)
        {
            // With notNullColection set, a null result becomes an empty list that LINQ and loops
            // can use directly.
            List<Connector> res = GetConnectors(element);
            if (notNullColection)
            {
                if (res == null)
                {
                    return new List<Connector>();
                }
            }
            return res;
        }

        public static Connector GetConnectorSingle(List<Element> elements, XYZ point, bool mostDistant)
        {
            // Joins the connectors of all elements, using the empty-list form so that elements
            // without connectors drop out. Returns either the connector farthest from the point or
            // the nearest one. Returns null when no element has connectors.
            try
            {
                IEnumerable<Connector> res;
                if (mostDistant)
                {
                    res = elements
                        .Select(element => new { element, Connectors = GetConnectors(element, true) })
                        .SelectMany(a => a.Connectors, (a, connector) => new { a, connector })
                        .Select(a => new { a, dist = point.DistanceTo(a.connector.Origin) })
                        .OrderByDescending(a => a.dist)
                        .Select(a => a.a.connector);

                    return res.FirstOrDefault();
                }
                else
                {
                    res = elements
                        .Select(el => new { el, Connectors = GetConnectors(el, true) })
                        .SelectMany(a => a.Connectors, (a, connector) => new { a, connector })
                        .Select(a => new { a, dist = point.DistanceTo(a.connector.Origin) })
                        .OrderBy(a => a.dist)
                        .Select(a => a.a.connector);

                    return res.FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetConnectorSingle(List<Element> elements, XYZ point, bool mostDistant)  ", ex);
            }
            return null;
        }

        public static List<Element> DisconnectElements(Element element, XYZ startPoint, XYZ endPoint)
        {
            // Builds a bounded line from startPoint to endPoint. Each of the element's connectors
            // that MyGeometry.IsOnCurve places on that line is disconnected from the nearest
            // connector among the elements it is connected to. Returns the owners it was separated
            // from, in connector order.
            try
            {
                List<Element> connectedElements = new List<Element>();
                Document doc = element.Document;

                // NewLineBound needs two distinct end points, so startPoint and endPoint must
                // differ.
                Line line = doc.Application.Create.NewLineBound(startPoint, endPoint);

                List<Connector> connnectors = GetConnectors(element);
                foreach (Connector conn in connnectors)
                {
                    if (MyGeometry.IsOnCurve(line, conn.Origin))
                    {
                        List<Element> connectedElements1 = GetConnectedElements(conn);
                        Connector connectorWith = GetConnectorNearest(connectedElements1, conn.Origin);
                        DisconnectFrom(conn, connectorWith);
                        connectedElements.Add(connectorWith.Owner);
                    }
                }
                return connectedElements;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" DisconnectElements(Element element, XYZ startPoint, XYZ endPoint)  ", ex);
            }
            return null;
        }

        public static List<Element> DisconnectElements(XYZ startPoint, XYZ vector, Element element)
        {
            // Picks endPoint from the element's tessellated location line, which must give exactly
            // two points. It takes the point with the greatest MyGeometry.GetDistanceByVector
            // value measured from startPoint along vector. When that value exceeds 0.001, the
            // other overload disconnects along the segment from startPoint to that point;
            // otherwise null is returned.
            try
            {
                Document doc = element.Document;
                XYZ endPoint = null;

                List<XYZ> points = MyGeometry.GetPointsTessellatedOfLocationLine(element);
                if (points == null || points.Count != 2)
                {
                    return null;
                }
                var res = points.Select(item => new { item, dist = MyGeometry.GetDistanceByVector(startPoint, item, vector, -1.0) })
                        .OrderByDescending(a => a.dist)
                        .Select(a => new { item = a.item, dist = a.dist }).FirstOrDefault();
                if (res != null)
                {
                    if (res.dist > 0.001)
                    {
                        endPoint = res.item;
                        return DisconnectElements(element, startPoint, endPoint);
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" DisconnectElements(XYZ startPoint, XYZ vector, Element element)  ", ex);
            }
            return null;
        }

        private static void DisconnectFrom(Connector c, Connector c1)
        {
            // Private wrapper that logs a failed DisconnectFrom instead of throwing.
            try
            {
                c.DisconnectFrom(c1);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" DisconnectFrom(Connector c, Connector c1)  ", ex);
            }
        }

        public static List<Connector> GetConnectedConnector(Connector connector, Type excludeType = null)
        {
            // Returns the connectors this one references, leaving out those on its own element and
            // those whose owner's exact runtime type equals excludeType. GetType never matches a
            // subclass, and with a null excludeType nothing is excluded by type.
            try
            {
                List<Connector> res = new List<Connector>();
                string uniqueId = connector.Owner.UniqueId;
                foreach (Connector c in connector.AllRefs)
                {
                    if (uniqueId != c.Owner.UniqueId)
                    {
                        if (c.Owner.GetType() != excludeType)
                        {
                            res.Add(c);
                        }
                    }
                }
                return res;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetConnectedConnector(Connector connector, Type excludeType = null)  ", ex);
            }
            return null;
        }

        public static List<Connector> GetConnectors(List<Element> elements)
        {
            // Joins the connectors of all the elements; elements without connectors add nothing.
            try
            {
                List<Connector> res = new List<Connector>();
                foreach (Element mepE in elements)
                {
                    List<Connector> connectors = GetConnectors(mepE);
                    if (connectors != null)
                    {
                        if (connectors.Count > 0)
                        {
                            foreach (Connector conn in connectors)
                            {
                                res.Add(conn);
                            }
                        }
                    }
                }
                return res;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetConnectors(Element element)  ", ex);
            }
            return null;
        }

        public static Pipe GetPipe(Document document, ref Connector nearestConnector)
        {
            // Asks the user to pick a pipe through a category filter for OST_PipeCurves and a
            // localized prompt. A cancelled pick returns null. Otherwise nearestConnector is set
            // to the pipe connector nearest the clicked point, and the pipe is returned.
            try
            {
                Pipe element = null;

                Reference pickedRef = null;
                bool cancelled = false;
                PelreLia.Revit.BID.ExtentionsLC.Common.SelectionFilter.ElementCategoryFilter pipeFilter = new PelreLia.Revit.BID.ExtentionsLC.Common.SelectionFilter.ElementCategoryFilter(new BuiltInCategory[] { BuiltInCategory.OST_PipeCurves }, false);
                string message = Localization.GetString("message056");
                cancelled = false;

                pickedRef = SelectionUtils.PromptUserToSelectInModelReference(document, ObjectType.Element, pipeFilter, message, ref cancelled);

                if (cancelled)
                {
                    return null;
                }
                
                if (pickedRef != null)
                {
                    element = document.GetElement(pickedRef) as Pipe;
                }

                nearestConnector = GetConnectorNearest(element, pickedRef.GlobalPoint);
                return element;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetPipe(Document document, ref Connector nearestConnector)  ", ex);
            }
            return null;
        }

        public static void ConnectAtConnectorOrigin(Connector connector)
        {
            // Connects the two connectors at this connector's origin only when exactly two are
            // found there.
            try
            {
                List<Connector> connectors = GetConnectorsAtPoint(connector.Owner.Document, connector.Origin);
                if (connectors.Count == 2)
                {
                    connectors[0].ConnectTo(connectors[1]);
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" ConnectAtConnectorOrigin(Connector connector)  ", ex);
            }
        }

        public static void ConnectAtConnectorOriginWithPipeRadius(Connector connector)
        {
            // Works like ConnectAtConnectorOrigin, but one of the two connectors must be on a Pipe
            // and the other on a family instance. If their radii differ by more than 0.001, the
            // instance connector first takes the pipe's radius, and then the pipe side connects.
            // Two pipes or two instances leave the model unchanged.
            try
            {
                List<Connector> connectors = GetConnectorsAtPoint(connector.Owner.Document, connector.Origin);
                if (connectors.Count == 2)
                {
                    Connector pipeConnector = null;
                    Connector otherConnector = null;

                    foreach (Connector item in connectors)
                    {
                        if (item.Owner is Pipe)
                        {
                            pipeConnector = item;
                        }
                        if (item.Owner is FamilyInstance)
                        {
                            otherConnector = item;
                        }
                    }
                    if (pipeConnector != null && otherConnector != null)
                    {
                        if (Math.Abs(pipeConnector.Radius - otherConnector.Radius) > 0.001)
                        {
                            otherConnector.Radius = pipeConnector.Radius;
                        }
                        pipeConnector.ConnectTo(otherConnector);
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" ConnectAtConnectorOriginWithPipeRadius(Connector connector)  ", ex);
            }
        }

        public static FamilyInstance ConnectAtPointWithTransition(Document _document, XYZ point, XYZ vector = null)
        {
            // Places a transition between the two connectors at the point when exactly two are
            // found. With a vector, connector 0 goes second when its axis is within 0.1 radians
            // (about 5.7 degrees) of the vector. NewTransitionFitting may still swap them so that
            // a pipe connector comes first.
            try
            {
                List<Connector> connectors = GetConnectorsAtPoint(_document, point);
                if (connectors.Count == 2)
                {
                    if (vector != null)
                    {
                        if (Math.Abs(connectors[0].CoordinateSystem.BasisZ.AngleTo(vector)) < 0.1)
                        {
                            return NewTransitionFitting(_document, connectors[1], connectors[0]);
                        }
                    }
                    return NewTransitionFitting(_document, connectors[0], connectors[1]);
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" ConnectAtPointWithTransition(Document _document, XYZ point, XYZ vector = null)  ", ex);
            }
            return null;
        }
        public static FamilyInstance NewCrossFitting(Document document, Connector connector1, Connector connector2, Connector connector3, Connector connector4, JunctionType preferedJunctionType)
        {
            // Uses the same pairing as the other NewCrossFitting overload, then compares the
            // preferred junction type of the type of conn1's owner with the requested one. A match
            // keeps the order (1,2,3,4); otherwise the two pairs trade places as (3,4,1,2),
            // putting the other run first.
            try
            {
                Connector conn1 = null, conn2 = null, conn3 = null, conn4 = null;

                if (MyGeometry.IsCollinearLocationCurveCurves(connector1.Owner, connector2.Owner))
                {
                    conn1 = connector1;
                    conn2 = connector2;
                    conn3 = connector3;
                    conn4 = connector4;
                }
                else if (MyGeometry.IsCollinearLocationCurveCurves(connector1.Owner, connector3.Owner))
                {
                    conn1 = connector1;
                    conn2 = connector3;
                    conn3 = connector2;
                    conn4 = connector4;
                }
                else if (MyGeometry.IsCollinearLocationCurveCurves(connector1.Owner, connector4.Owner))
                {
                    conn1 = connector1;
                    conn2 = connector4;
                    conn3 = connector2;
                    conn4 = connector3;
                }

                Connector c1 = null, c2 = null, c3 = null, c4 = null;
                // The junction type is read from the first paired connector's owner only, so that
                // owner must have a type that casts to MEPCurveType.
                MEPCurveType pipeType = MyElement.GetObjectTypeAsElementType(conn1.Owner) as MEPCurveType;
                JunctionType junctionType = MEPCurveUtilities.GetPreferredJunctionType(pipeType);
                //Revit can make crosses only with horizontal pipes. tee can't.
                if (junctionType == preferedJunctionType)
                {
                    c1 = conn1;
                    c2 = conn2;
                    c3 = conn3;
                    c4 = conn4;
                }
                else
                {
                    c1 = conn3;
                    c2 = conn4;
                    c3 = conn1;
                    c4 = conn2;
                }
                return document.Create.NewCrossFitting(c1, c2, c3, c4);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" NewCrossFitting(Document document, Connector connector1, Connector connector2, Connector connector3,  ", ex);
            }
            return null;
        }

        public static void ConnectIfNotConnected(Document document, XYZ point)
        {
            // Connects the two connectors at the point only if the first one has no connection to
            // another element; connectors owned by a PipingSystem do not count. Nothing happens
            // when any other number of connectors is found.
            try
            {
                List<Connector> connectors = GetConnectorsAtPoint(document, point);
                if (connectors != null && connectors.Count == 2)
                {
                    List<Connector> connectorsConnected = GetConnectedConnector(connectors[0], typeof(PipingSystem));
                    if (connectorsConnected != null && connectorsConnected.Count == 0)
                    {
                        ConnectTo(connectors[0], connectors[1]);
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" ConnectIfNotConnected(Document document, XYZ point)  ", ex);
            }
        }

        public static void ConnectIfNotConnected(Element element)
        {
            // Runs the point check at each of the element's connector origins, so each free joint
            // found there with exactly two connectors is connected.
            try
            {
                Document document = element.Document;
                List<Connector> connectors = GetConnectors(element);
                foreach (Connector conn in connectors)
                {
                    XYZ point = GetConnectorOrigin(conn);
                    ConnectIfNotConnected(document, point);
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" ConnectIfNotConnected(Element element)  ", ex);
            }
        }
    }
}
