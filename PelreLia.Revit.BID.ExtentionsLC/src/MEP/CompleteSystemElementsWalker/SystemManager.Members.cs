using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Common;

namespace PelreLia.Revit.BID.ExtentionsLC.MEP.CompleteSystemElementsWalker
{
    /// <summary>
    /// The walk with invisible points: a pipe with tap connectors is split at its taps into
    /// invisible points (tree elements without an element), which carry the branches leaving
    /// the taps.
    /// </summary>
    public partial class SystemManager
    {
        /// <summary>
        /// The equivalent diameter of the connector's profile; 0 for none.
        /// </summary>
        public double GetDiameter(Connector c)
        {
            if (c != null)
            {
                if (c.Shape == ConnectorProfileType.Round)
                {
                    return c.Radius * 2.0;
                }
                else if (c.Shape == ConnectorProfileType.Rectangular)
                {
                    double eqD = 0;
                    GetEquivalentDiameterRec(c.Width, c.Height, ref eqD);
                    return eqD;
                }
                else if (c.Shape == ConnectorProfileType.Oval)
                {
                    double eqD = 0;
                    GetEquivalentDiameterOval(c.Width, c.Height, ref eqD);
                    return eqD;
                }
            }
            return 0;
        }

        /// <summary>
        /// For a pipe with two connectors: the end connector nearest the picked point; the given
        /// connector when the pipe has none.
        /// </summary>
        private Connector GetNearestConnectorToReferenceGlobalPoint(Element eSystem, XYZ point, Connector connectorToGoFrom, UIDocument uidoc)
        {
            MEPCurve mepCurve = eSystem as MEPCurve;
            if (mepCurve == null || mepCurve.ConnectorManager == null)
                return connectorToGoFrom;

            Connector nearest = connectorToGoFrom;
            foreach (Connector c in mepCurve.ConnectorManager.Connectors)
            {
                if (c.ConnectorType == ConnectorType.Logical)
                    continue;
                if (nearest == null || (point != null && c.Origin.DistanceTo(point) < nearest.Origin.DistanceTo(point)))
                    nearest = c;
            }
            return nearest;
        }

        /// <summary>
        /// For a pipe with taps: the end connector on the side of the tap nearest the picked
        /// point (projected on the pipe), so the walk leaves across the taps; with no tap, the end
        /// nearest the point.
        /// </summary>
        private void GetEndConnectorToGoFromByPointAndNearestTapConnector(Curve locCurve, ConnectorManager cm, ref Connector connectorToGoFrom, XYZ point, Document document)
        {
            List<Connector> ends = new List<Connector>();
            Connector nearestTap = null;
            foreach (Connector c in cm.Connectors)
            {
                if (c.ConnectorType == ConnectorType.Logical)
                    continue;
                if (IsEndConnector(c, locCurve))
                    ends.Add(c);
                else if (nearestTap == null || c.Origin.DistanceTo(point) < nearestTap.Origin.DistanceTo(point))
                    nearestTap = c;
            }
            if (ends.Count == 0)
                return;

            if (nearestTap == null)
            {
                connectorToGoFrom = ends.OrderBy(c => c.Origin.DistanceTo(point)).First();
                return;
            }

            XYZ towardsTap = locCurve.Project(nearestTap.Origin).XYZPoint - point;
            connectorToGoFrom = ends.OrderByDescending(c => (c.Origin - point).DotProduct(towardsTap)).First();
        }

        /// <summary>
        /// The tap connectors of the pipe whose projection on the pipe lies on the line from the
        /// picked point in the given direction, by connector origin, and their origins grouped by
        /// distance from the point: taps at one distance share a group, groups are numbered
        /// from 1, nearest first.
        /// </summary>
        private Dictionary<int, List<XYZ>> CollectAndGroupConnectorDictionaryWhichLieOnLineWithDirection(XYZ point, ConnectorManager cm, Line line,
            Curve locCurve, XYZ direction, ref Dictionary<XYZ, Connector> pointConnectorDictionary, TreeWalkDirection treeWalkDirection)
        {
            Dictionary<XYZ, double> distances = new Dictionary<XYZ, double>();
            foreach (Connector c in cm.Connectors)
            {
                if (c.ConnectorType == ConnectorType.Logical || IsEndConnector(c, locCurve))
                    continue;

                XYZ projected = locCurve.Project(c.Origin).XYZPoint;
                double distance = (projected - point).DotProduct(direction);
                if (distance > 0.001 && distance <= line.Length + 0.001 && !pointConnectorDictionary.ContainsKey(c.Origin))
                {
                    pointConnectorDictionary.Add(c.Origin, c);
                    distances.Add(c.Origin, distance);
                }
            }

            Dictionary<int, List<XYZ>> groups = new Dictionary<int, List<XYZ>>();
            double groupDistance = double.MinValue;
            foreach (KeyValuePair<XYZ, double> item in distances.OrderBy(x => x.Value))
            {
                if (groups.Count == 0 || item.Value - groupDistance > 0.0001)
                {
                    groups.Add(groups.Count + 1, new List<XYZ>());
                    groupDistance = item.Value;
                }
                groups[groups.Count].Add(item.Key);
            }
            return groups;
        }

        /// <summary>
        /// Builds the chain of invisible points of the pipe of root, one per group of taps in
        /// group order, each carrying the branches that leave its taps. Returns the first point;
        /// lastPoint gets the last one, where the walk along the pipe goes on. Null when no point
        /// was made.
        /// </summary>
        private SystemTreeElement BuildTreeWithInvisible(bool firstPipeWithTapsCreated, ref bool coupleTreeSplit, Dictionary<int, List<XYZ>> pointInvisibleTaps,
            ConnectorManager cm, ref SystemTreeElement root, List<ElementId> visited, List<SystemTreeElement> elements, List<XYZ> points,
            ref SystemTreeElement lastPoint, bool sknNotInRange, TreeWalkDirection.Direction direction)
        {
            if (!visited.Contains(root.Id))
                visited.Add(root.Id);
            Curve locCurve = root.Element.Location is LocationCurve ? (root.Element.Location as LocationCurve).Curve : null;

            SystemTreeElement firstPoint = null;
            foreach (KeyValuePair<int, List<XYZ>> group in pointInvisibleTaps.OrderBy(x => x.Key))
            {
                List<XYZ> origins = group.Value.Where(o => points.Any(p => p.DistanceTo(o) < 0.001)).ToList();
                if (origins.Count == 0)
                    continue;

                SystemTreeElement invisiblePoint = new SystemTreeElement();
                invisiblePoint.InvisiblePoint = true;
                invisiblePoint.invisiblePointId = System.Guid.NewGuid();
                invisiblePoint.InvisiblePointLocation = locCurve != null ? locCurve.Project(origins[0]).XYZPoint : origins[0];
                invisiblePoint.InvisiblePointPoints = origins;

                foreach (Connector tap in cm.Connectors)
                {
                    if (tap.ConnectorType == ConnectorType.Logical || !origins.Any(o => o.DistanceTo(tap.Origin) < 0.001))
                        continue;
                    foreach (Connector cc in tap.AllRefs)
                    {
                        if (cc.ConnectorType == ConnectorType.Logical || cc.Owner == null)
                            continue;
                        SystemTreeElement child = new SystemTreeElement(cc.Owner);
                        SystemTreeElement childStart = null;
                        if (BuildSystemTreeWithInvisiblePoints(firstPipeWithTapsCreated, ref coupleTreeSplit, cc, child, visited, elements, false, ref childStart, sknNotInRange, direction))
                            invisiblePoint.AddChild(child);
                    }
                }

                if (firstPoint == null)
                    firstPoint = invisiblePoint;
                else
                    lastPoint.AddChild(invisiblePoint);
                lastPoint = invisiblePoint;
            }
            return firstPoint;
        }

        /// <summary>
        /// Walks the system from the element of e, entered by connectorToGoFrom (or, as the start
        /// element, leaving only through it), attaching a tree element for every element reached.
        /// Elements already visited, listed in elementsToOmmitForRangePipeLeave or refused by the
        /// visiting handler are left out. hasTaps is set when a pipe with tap connectors is
        /// reached; a probe walk (stopAtTaps) goes no further there. childStart is left as it is:
        /// everything reached hangs under e. Returns false when e itself is left out.
        /// </summary>
        private bool BuildSystemTreeWithInvisiblePoints(bool stopAtTaps, ref bool hasTaps, Connector connectorToGoFrom, SystemTreeElement e,
            List<ElementId> visited, List<SystemTreeElement> elements, bool firstConnector, ref SystemTreeElement childStart,
            bool sknNotInRange, TreeWalkDirection.Direction? direction)
        {
            if (elementVisiting != null)
            {
                CancelEventArgs cancelEventArgs = new CancelEventArgs(false);
                elementVisiting(e, cancelEventArgs);
                if (cancelEventArgs.Cancel)
                    return false;
            }
            if (!firstConnector && visited.Contains(e.Id))
                return false;
            if (!visited.Contains(e.Id))
                visited.Add(e.Id);

            ConnectorManager cm = null;
            if (e.Element is MEPCurve)
                cm = ((MEPCurve)e.Element).ConnectorManager;
            else if (e.Element is FamilyInstance && ((FamilyInstance)e.Element).MEPModel != null)
                cm = ((FamilyInstance)e.Element).MEPModel.ConnectorManager;
            if (cm == null)
                return false;

            elements.Add(e);

            if (e.Element is MEPCurve && cm.Connectors.Size > 2)
            {
                hasTaps = true;
                if (stopAtTaps)
                    return true;
            }

            foreach (Connector c in cm.Connectors)
            {
                if (firstConnector && c.Origin.DistanceTo(connectorToGoFrom.Origin) > 0.001)
                    continue;
                if (c.ConnectorType == ConnectorType.Logical || (c.Domain != Domain.DomainPiping && c.Domain != Domain.DomainHvac))
                    continue;

                foreach (Connector cc in c.AllRefs)
                {
                    if (cc.ConnectorType == ConnectorType.Logical || cc.Owner == null || cc.Owner.Id == e.Id)
                        continue;
                    if (elementsToOmmitForRangePipeLeave != null && elementsToOmmitForRangePipeLeave.Contains(cc.Owner.Id.IntegerValue))
                        continue;

                    SystemTreeElement child = new SystemTreeElement(cc.Owner);
                    SystemTreeElement childOfChild = null;
                    if (BuildSystemTreeWithInvisiblePoints(stopAtTaps, ref hasTaps, cc, child, visited, elements, false, ref childOfChild, sknNotInRange, direction))
                        e.AddChild(child);
                }

                if (firstConnector)
                    break;
            }
            return true;
        }

        private static bool IsEndConnector(Connector c, Curve locCurve)
        {
            return c.Origin.DistanceTo(MyGeometry.GetEndPoint(locCurve, 0)) < 0.0001
                   || c.Origin.DistanceTo(MyGeometry.GetEndPoint(locCurve, 1)) < 0.0001;
        }
    }
}
