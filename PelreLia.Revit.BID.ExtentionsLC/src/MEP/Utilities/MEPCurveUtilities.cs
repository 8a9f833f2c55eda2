/*
 * Static helpers for pipes and other MEP curves in a Revit document. GetBidirectionalPipe asks the
 * user to pick a pipe and accepts it only when IsBidirectional passes. It then finds the connector
 * nearest the picked point through GetNearestConnector2Point. Split cuts each pipe that inserted
 * elements sit on, trims the pieces to their connectors, and connects and sizes them in one
 * sub-transaction per pipe. The other methods check connector shape and collinearity or read pipe
 * type settings, and most catch exceptions and return null, false or a default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ac.Mui;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.Common.StorageClasses;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI.Selection;

namespace PelreLia.Revit.BID.ExtentionsLC.MEP.Utilities
{
    public class MEPCurveUtilities
    {
        /// <summary>
        /// Returns the picked pipe only if every connector on it is bidirectional; on cancel,
        /// rejection or error it returns null. nearestConnector is assigned only on success and
        /// otherwise keeps the caller's value.
        /// </summary>
        public static Pipe GetBidirectionalPipe(Document document, ref Connector nearestConnector)
        {
            Pipe result = null;
            try
            {
                Reference reference = null;
                bool canceled = false;
                // Restricts the pick to pipe curves.
                PelreLia.Revit.BID.ExtentionsLC.Common.SelectionFilter.ElementCategoryFilter filterTitleBlock = new PelreLia.Revit.BID.ExtentionsLC.Common.SelectionFilter.ElementCategoryFilter(new BuiltInCategory[] { BuiltInCategory.OST_PipeCurves }, false);
                string description = Localization.GetString("message056");
                canceled = false;
                reference =
                            SelectionUtils.PromptUserToSelectInModelReference(document,
                                                                                         ObjectType.Element,
                                                                                         filterTitleBlock,
                                                                                         description,
                                                                                         ref canceled);
                if (canceled)
                    return null;

                if (reference != null)
                {
                    result = document.GetElement(reference) as Pipe;
                }

                // A null reference leaves result null, and IsBidirectional then fails inside its
                // own try and returns false. This check therefore also rejects an empty pick or an
                // element that is not a Pipe.
                if (!IsBidirectional(result))
                    return null;

                // Uses the point where the user clicked on the pipe, so the connector returned is
                // the one nearer that click.
                nearestConnector = GetNearestConnector2ReferenceGlobalPoint(result, reference);
                return result;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }
        /// <summary>
        /// True when no connector has a direction other than Bidirectional. A null ConnectorManager
        /// or an empty connector set also gives true. Any exception, including one from a null
        /// curve, gives false.
        /// </summary>
        public static bool IsBidirectional(MEPCurve mepCurve)
        {
            bool result = true;
            try
            {
                MEPCurve mepCurve1 = mepCurve;
                var conManager = mepCurve1.ConnectorManager;
                if (conManager != null)
                {
                    foreach (Connector connector in conManager.Connectors)
                    {
                        // The first non-bidirectional connector settles the result, so the scan
                        // stops there.
                        if (connector.Direction != FlowDirectionType.Bidirectional)
                        {
                            result = false;
                            break;
                        }
                    }
                }

                return result;
            }
            catch
            {
            }
            return false;
        }

        public static Connector GetNearestConnector2ReferenceGlobalPoint(Element element, Reference r)
        {
            return GetNearestConnector2Point(element, r.GlobalPoint);
        }

        /// <summary>
        /// Keeps the connector whose origin lies closest to point. It returns null for elements
        /// that are not MEPCurves, for a curve with no connectors and on any exception. The
        /// comparison is strict, so on a tie the first connector in enumeration order wins: two
        /// connectors both 2.0 away return the first.
        /// </summary>
        public static Connector GetNearestConnector2Point(Element element, XYZ point)
        {
            Connector result = null;
            if (element is MEPCurve)
            {
                try
                {
                    MEPCurve mepCurve1 = (MEPCurve)element;
                    var conManager = mepCurve1.ConnectorManager;
                    double minDistance = double.MaxValue;
                    if (conManager != null)
                    {
                        foreach (Connector connector in conManager.Connectors)
                        {
                            double distance =
                                connector.Origin.DistanceTo(point);
                            if (distance < minDistance)
                            {
                                minDistance = distance;
                                result = connector;
                            }
                        }
                    }
                }
                catch
                {
                    return null;
                }
            }
            return result;
        }
        /// <summary>
        /// Checks that the curve has exactly two connectors and that GetConnectorsCollinear2 gives
        /// the instance exactly two. Their Z axes must be collinear within 0.001, and all four
        /// connectors must share one profile shape. connsFI is replaced before any check, so the
        /// caller receives the instance's connectors even when the result is false.
        /// </summary>
        public static bool CheckUnionConnectors(ref FamilyInstance familyInstance, MEPCurve mepCurve,
                                                ref List<Connector> connsFI)
        {
            try
            {
                List<Connector> conns = MEPSystemUtilities.GetConnectors(mepCurve);
                connsFI = MEPSystemUtilities.GetConnectorsCollinear2(familyInstance);

                if (conns.Count != 2 || connsFI.Count != 2)
                    return false;

                bool isCollinear = MyGeometry.IsCollinearVectors(connsFI[0].CoordinateSystem.BasisZ,
                                                                 connsFI[1].CoordinateSystem.BasisZ, 0.001);
                if (!isCollinear)
                    return false;

                // The curve's first connector sets the shape that the other three must match.
                ConnectorProfileType shape = conns[0].Shape;
                if (shape != conns[1].Shape)
                    return false;

                foreach (Connector connector in connsFI)
                {
                    if (connector.Shape != shape)
                        return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }

            return false;
        }
        /// <summary>
        /// Splits each pipe that the inserted items refer to at their connectors and records in ln
        /// which curve piece meets which connector. ln is shared across pipes, so ConnectTo and
        /// SetDimentions after each pipe receive every pair gathered so far, including pairs from
        /// earlier pipes. An exception rolls back only the most recent sub-transaction, because
        /// earlier pipes' sub-transactions are already committed.
        /// </summary>
        public static void Split(InsertedElementData insertedElementData)
        {
            SubTransaction st = null;
            Document document = null;
            List<ConnectorsPair> ln = new List<ConnectorsPair>();
            try
            {
                if (insertedElementData != null && insertedElementData.Items != null && insertedElementData.Items.Count > 0)
                {
                    document = insertedElementData.Items[0].RelatedElement.Document;
                    // Each pipe is handled once, even when several inserted items sit on it.
                    List<string> uids = insertedElementData.Items.Select(item => new { item, uid = item.RelatedElement.UniqueId }).Select(a => a.uid).Distinct().ToList();
                    foreach (string uid in uids)
                    {
                        Element pipeTmp = ElementInfoCS.GetElement(document, uid);
                        // Only straight pipes are split; a pipe whose location curve is not a Line
                        // is skipped.
                        Line lineTmp = MyGeometry.GetLocationCurveCurve(pipeTmp) as Line;
                        if (lineTmp == null)
                            continue;

                        XYZ startPoint = MyGeometry.GetEndPoint(lineTmp, 0);
                        XYZ endPoint = MyGeometry.GetEndPoint(lineTmp, 1);
                        XYZ mainVector = MyGeometry.GetVectorOfCurve(lineTmp);
                        // Collects every connector of the items on this pipe, with its distance
                        // from the pipe start (dist) and from the end (dist1) along the pipe
                        // direction. Sorting by dist orders the connectors from start to end.
                        var l5 = (from item in insertedElementData.Items
                                  let familyInstance = item.InsertedElement as FamilyInstance
                                  let conns = item.Connectors
                                  from connector in conns
                                  let dist = MyGeometry.GetDistanceByVector(startPoint, connector.Origin, mainVector, -1)
                                  let dist1 = MyGeometry.GetDistanceByVector(endPoint, connector.Origin, mainVector, -1)
                                  let uid1 = item.RelatedElement.UniqueId
                                  where uid == uid1
                                  orderby dist
                                  select new { dist, dist1, connector }).ToList();

                        // If the sub-transaction cannot start, the whole method returns, and the
                        // remaining pipes are not processed.
                        st = SubTransactionUtilities.Start(document);
                        if (st == null)
                            return;
                        // The first two connectors' spacing plus a 0.1 margin limits every later
                        // pair. For example, a first pair 0.5 apart gives a limit of 0.6, and a
                        // later pair 0.6 or more apart rolls back this pipe and ends the method.
                        // Fewer than two entries in l5 throw here and go to the catch.
                        double pairDistance = l5[0].connector.Origin.DistanceTo(l5[1].connector.Origin) + 0.1;
                        Element curElement = pipeTmp;
                        int i = 0;
                        // When an inserted element already sits at the pipe start (within 0.001),
                        // no split is needed. The pipe is trimmed to begin at the second
                        // connector, and the loop starts with the next pair.
                        if (l5[0].dist < 0.001)
                        {
                            Curve curve = MyGeometry.GetLocationCurveCurve(curElement);
                            XYZ point = MyGeometry.GetEndPoint(curve, 1);
                            Line newLine = document.Application.Create.NewLineBound(l5[1].connector.Origin,
                                                                                     point);
                            LocationCurve lc = MyGeometry.GetLocationCurve(curElement);
                            lc.Curve = newLine;

                            // Regenerates so the trimmed geometry is current before the pair is
                            // recorded.
                            DocumentManager.RegenerateDocument(document);
                            
                            ConnectorsPair.AddConnectors(ref ln, curElement as MEPCurve, l5[1].connector.Owner as FamilyInstance, l5[1].connector);
                            i = 2;
                        }
                        // Connectors are taken two at a time. The pipe is cut at the first
                        // connector of a pair, and the following piece is trimmed to start at the
                        // second, leaving a gap between them.
                        for (; i < l5.Count; i = i + 2)
                        {
                            Connector ct = l5[i].connector;
                            Connector ct1 = l5[i + 1].connector;
                            double dist1 = ct.Origin.DistanceTo(ct1.Origin);
                            if (dist1 >= pairDistance)
                            {
                                SubTransactionUtilities.RollBack(st);
                                return;
                            }

                            // Cuts curElement at ct. The code then continues along el1, the piece
                            // returned by SplitElement.
                            Element el1 = MyElement.SplitElement(curElement, ct.Origin);
                            DocumentManager.RegenerateDocument(document);

                            ConnectorsPair.AddConnectors(ref ln, curElement as MEPCurve, ct.Owner as FamilyInstance, ct);
                            // Breaking here leaves el1 untrimmed and not paired with ct1.
                            if (l5[i + 1].dist1 > 0)//last item
                                break;
                            curElement = el1;
                            Curve curve = MyGeometry.GetLocationCurveCurve(curElement);
                            XYZ point = MyGeometry.GetEndPoint(curve, 1);
                            // Moves the start of the new piece to the pair's second connector and
                            // keeps its far end.
                            Line newLine = document.Application.Create.NewLineBound(ct1.Origin, point);
                            LocationCurve lc = MyGeometry.GetLocationCurve(curElement);
                            lc.Curve = newLine;

                            DocumentManager.RegenerateDocument(document);
                            // Both connectors of a pair are recorded against ct's owner.
                            ConnectorsPair.AddConnectors(ref ln, curElement as MEPCurve, ct.Owner as FamilyInstance, ct1);
                           
                        }
                        DocumentManager.RegenerateDocument(document);
                        // Connecting, then setting dimensions, each followed by a regeneration,
                        // happen before the commit.
                        MEPSystemUtilities.ConnectTo(ln);
                        DocumentManager.RegenerateDocument(document);
                        MEPSystemUtilities.SetDimentions(ln);
                        DocumentManager.RegenerateDocument(document);
                        SubTransactionUtilities.Commit(st);
                    }
                }
            }
            catch (Exception ex)
            {
                SubTransactionUtilities.RollBack(st);
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
        }
        
        /// <summary>
        /// Returns Tap when reading the preferred junction type throws, for example for a null
        /// type.
        /// </summary>
        public static JunctionType GetPreferredJunctionType(MEPCurveType mepPCurveType)
        {
            try
            {
                return mepPCurveType.PreferredJunctionType;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return JunctionType.Tap;
        }
        /// <summary>
        /// Returns the pipe type's Transition and sets isRound to true only when every connector of
        /// the pipe is round, so a pipe with no connectors also counts as round. Any other shape
        /// returns null with isRound false. isRound is cleared first, so it is also false after any
        /// exception.
        /// </summary>
        public static Element GetTransition4RoundPipe(Pipe pipe, ref bool isRound)
        {
            try
            {
                isRound = false;
                List<Connector> conns = MEPSystemUtilities.GetConnectors(pipe);
                foreach (Connector connector in conns)
                {
                    if (connector.Shape != ConnectorProfileType.Round)
                    {
                        isRound = false;
                        return null;
                    }
                }
                isRound = true;
                return pipe.PipeType.Transition;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }
    }
}
