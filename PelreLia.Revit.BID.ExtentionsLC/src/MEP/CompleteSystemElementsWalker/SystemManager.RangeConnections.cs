/*
 * Walks a piping network from a given connector along range pipes and the fittings between them,
 * then classifies where the run ends. MoveToLastRangePipeInLeave recurses element by element over
 * a shared visited list and asks CheckConnector about each pipe fitting it meets. CheckConnector
 * dispatches by the fitting's connector count to CheckFittingForConnection or
 * CheckIfGoesOnlyToRange, and these may recurse through chained fittings. A branch that leaves
 * through a non-range pipe is explored by building a subtree with
 * BuildSystemTreeWithInvisiblePoints and searching it with CheckForSprinkler. Results come back
 * through ref parameters, and swallowed exceptions leave them as last set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.Exceptions;

namespace PelreLia.Revit.BID.ExtentionsLC.MEP.CompleteSystemElementsWalker
{
    public partial class SystemManager
    {
        /// <summary>
        /// Outcomes of classifying what lies past a connector. Empty means nothing further is
        /// connected, and ConnectedToClosingFitting means a one-connector fitting. EndingFitting
        /// means the branch leads to sprinklers, and ConnectedToFittingWithRange means it continues
        /// into another range pipe. ConnectedToFittingWithDistribution means it leaves through a
        /// non-range pipe whose subtree has no sprinklers or is flagged by the tree build.
        /// </summary>
        public enum ConnectionStatus { Empty, ConnectedToFittingWithDistribution, ConnectedToFittingWithRange, ConnectedToClosingFitting, EndingFitting };
        
        /// <summary>
        /// Depth-first walk from parentConnector's owner that enters each element once and
        /// continues only into family instances or range pipes. Once stop is true every remaining
        /// call returns at once, so the ref outputs keep the values set by the fitting that ended
        /// the walk. Recursive calls pass first as false.
        /// </summary>
        private void MoveToLastRangePipeInLeave( ref bool stop, bool first, List<ElementId> visited, Connector parentConnector,
            ref SystemManager.ConnectionStatus lastPipesConnectionStatus, 
            ref Autodesk.Revit.DB.Element lastFitting ,
            ref Autodesk.Revit.DB.Connector lastConnector,
            ref Autodesk.Revit.DB.Element startPipe)
            {
            if (!stop)
            {
                // Skipping owners already seen keeps loops in the network from recursing forever.
                if (visited.Contains(parentConnector.Owner.Id))
                    return;

                 
                Autodesk.Revit.DB.Curve locCurve = null;

                ConnectorManager cnMngr = null;

                // The element is marked before its connectors are scanned, so branches reached
                // from here cannot come back into it.
                visited.Add(parentConnector.Owner.Id);

                // Pipes and ducts supply their own connectors, and family instances supply them
                // through their MEP model. Any other owner leaves cnMngr null, and the call ends
                // with nothing explored.
                if(parentConnector.Owner is Autodesk.Revit.DB.MEPCurve)
                {
                    MEPCurve pp = parentConnector.Owner as MEPCurve;
                    cnMngr = pp.ConnectorManager;
                     
                    if (pp.Location != null)
                    {
                        if (pp.Location is LocationCurve)
                        {
                            locCurve = (pp.Location as LocationCurve).Curve;
                        }
                    }
                }
                else
                {
                    if (parentConnector.Owner is FamilyInstance)
                    {
                        FamilyInstance fitt = parentConnector.Owner as FamilyInstance;
                        cnMngr = fitt.MEPModel.ConnectorManager;
                    }
                }

                if (cnMngr != null)
                {
                    
                    foreach (Connector con in cnMngr.Connectors)
                    {
                        // On the first call only the connector lying on parentConnector's origin
                        // (within 0.0001) is followed. The walk therefore starts in one direction
                        // instead of fanning out from every connector of the start element.
                        if (first && con.Origin.DistanceTo(parentConnector.Origin) > 0.0001)//da ne gi razgleda
                            continue;

                        {
                            if (locCurve != null)
                            {
                                // For curves, connectors lying more than 0.001 from both ends of
                                // the location curve are ignored, so only the end connectors lead
                                // onward.
                                if (con.Origin.DistanceTo(PelreLia.Revit.BID.ExtentionsLC.Common.MyGeometry.GetEndPoint(locCurve, 0)) > 0.001 && con.Origin.DistanceTo(PelreLia.Revit.BID.ExtentionsLC.Common.MyGeometry.GetEndPoint(locCurve, 1)) > 0.001)
                                    continue;
                            }
                            // An exception while reading references abandons only the remaining
                            // references of this connector; the other connectors are still
                            // scanned.
                            try
                            {
                                foreach (Connector c in con.AllRefs)
                                {
                                    if (c.Owner == null || (c.Owner is MEPCurve || c.Owner is FamilyInstance))
                                    {
                                        if (c.Owner == null || !visited.Contains(c.Owner.Id))
                                        {
                                            if (c.Owner != null && c.Owner.Id != parentConnector.Owner.Id)
                                            {
                                                // Non-pipe owners such as fittings are always
                                                // entered, but a pipe is entered only when it is a
                                                // range pipe; other pipes quietly end this branch.
                                                if (!(c.Owner is MEPCurve) || IsRangePipe(c.Owner))
                                                {
                                                    // Records the most recent range pipe reached. This
                                                    // may be replaced below when the walk stops at an
                                                    // empty or ending fitting.
                                                    if (c.Owner is MEPCurve && IsRangePipe(c.Owner))
                                                    {
                                                        startPipe = c.Owner;
                                                    }

                                                    // A neighbouring pipe fitting is classified from
                                                    // this element's connector con before the walk steps
                                                    // into it. Only ConnectedToFittingWithRange lets the
                                                    // walk pass through; every other status stops the
                                                    // whole walk.
                                                    if (c.Owner.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeFitting)
                                                    {
                                                        ConnectionStatus connectionStatus = ConnectionStatus.Empty;
                                                        Autodesk.Revit.DB.Element startFitting = null;

                                                        CheckConnector(con, ref connectionStatus, ref startFitting, visited);

                                                        if (connectionStatus == ConnectionStatus.ConnectedToFittingWithDistribution || connectionStatus == ConnectionStatus.Empty || connectionStatus == ConnectionStatus.ConnectedToClosingFitting ||
                                                          connectionStatus == ConnectionStatus.EndingFitting)
                                                        {
                                                            stop = true;

                                                            // With distribution, lastFitting is the fitting
                                                            // CheckConnector reports, and lastConnector is the
                                                            // connector leaving this element.
                                                            if (connectionStatus == ConnectionStatus.ConnectedToFittingWithDistribution)
                                                            {
                                                                lastPipesConnectionStatus = connectionStatus;
                                                                lastFitting = startFitting;
                                                                lastConnector = con;
                                                            }
                                                            else if (connectionStatus == ConnectionStatus.Empty || connectionStatus == ConnectionStatus.EndingFitting)
                                                            {
                                                                // For empty or ending results, the neighbouring
                                                                // fitting becomes lastFitting and lastConnector is
                                                                // the neighbour's connector c. If the current
                                                                // element is a curve, it also becomes startPipe.
                                                                lastPipesConnectionStatus = connectionStatus;
                                                                if (c.Owner != null && c.Owner is FamilyInstance)
                                                                {
                                                                    lastFitting = c.Owner;
                                                                }
                                                                if(locCurve!=null)
                                                                {
                                                                    startPipe = parentConnector.Owner;
                                                                }
                                                                lastConnector = c;
                                                            }
                                                            else if (connectionStatus == ConnectionStatus.ConnectedToClosingFitting)
                                                            {
                                                                // A closing fitting updates only the status; the
                                                                // other outputs keep their earlier values.
                                                                lastPipesConnectionStatus = connectionStatus;
                                                            }

                                                            return;
                                                        }
                                                    }


                                                    // Set before recursing, so that if no deeper call
                                                    // stops the walk, lastConnector still points at the
                                                    // deepest connector passed through.
                                                    lastConnector = con;

                                                    // Continues from the neighbour's connector c, and
                                                    // the deeper call finds the current element already
                                                    // in visited.
                                                    MoveToLastRangePipeInLeave(ref stop,false, visited, c,
                                                        ref lastPipesConnectionStatus,
                                                        ref lastFitting,
                                                          ref  lastConnector, ref startPipe);

                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Returns the connector that lies at an end of locCurve (within 0.0001) and is closest to
        /// startPoint, or null when no connector sits at either end. For ends at (0,0,0) and
        /// (10,0,0) with startPoint (2,0,0), the distances are 2 and 8, so the connector at the
        /// origin wins. On a tie the first one enumerated is kept.
        /// </summary>
        private Autodesk.Revit.DB.Connector GetNearestEndConnectorToPoint(Autodesk.Revit.DB.XYZ startPoint, Autodesk.Revit.DB.Curve locCurve,
            Autodesk.Revit.DB.ConnectorSet connectorSet)
        {
            double minDist = double.MaxValue;

            Autodesk.Revit.DB.Connector nearestConnector = null;

            foreach (Connector connector in connectorSet)
            {
                if (connector.Origin.DistanceTo(PelreLia.Revit.BID.ExtentionsLC.Common.MyGeometry.GetEndPoint(locCurve, 0)) < 0.0001 || connector.Origin.DistanceTo(PelreLia.Revit.BID.ExtentionsLC.Common.MyGeometry.GetEndPoint(locCurve, 1)) < 0.0001)
                {
                    double dist = connector.Origin.DistanceTo(startPoint);

                    if (dist < minDist)
                    {
                        minDist = dist;
                        nearestConnector = connector;
                    }
                }
            }

            return nearestConnector;
        }
 
       /// <summary>
       /// Classifies what lies beyond connector c from the first connected pipe fitting owned by
       /// another element. One connector means a closing fitting, two means the fitting is looked
       /// through by CheckFittingForConnection, and more means a branch fitting handled by
       /// CheckIfGoesOnlyToRange. Each case returns, so later references are not examined.
       /// </summary>
       private void CheckConnector(Connector c, 
        ref SystemManager.ConnectionStatus connectionStatus, 
        ref Element startFitting, 
        List<ElementId> visited
        )
        {
                // A null connector leaves connectionStatus and startFitting as the caller set
                // them.
                if(c!=null)
        {
            try
            {
                if (c.IsConnected && c.AllRefs != null && c.AllRefs.Size > 0)
                {
   
                    foreach (Connector cOpose in c.AllRefs)
                    {
                        if (cOpose.Owner != null && cOpose.Owner.Id != c.Owner.Id && cOpose.Owner.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeFitting)
                        {
                            FamilyInstance fitt = cOpose.Owner as FamilyInstance;
                            ConnectorManager cm = fitt.MEPModel.ConnectorManager;
                            if (cm.Connectors != null && cm.Connectors.Size == 1)
                            {
                                connectionStatus = ConnectionStatus.ConnectedToClosingFitting;
                                return;
                            }
                            else if (cm.Connectors != null && cm.Connectors.Size == 2)
                            {
                                Autodesk.Revit.DB.Element tmpFitting = null;

                                CheckFittingForConnection(c, cm.Connectors, ref connectionStatus, ref tmpFitting, visited);

                                // For a two-connector fitting, startFitting is that fitting when
                                // the result is distribution. Otherwise it is whatever the nested
                                // check set, which stays null unless that check reached a further
                                // fitting.
                                if(connectionStatus == ConnectionStatus.ConnectedToFittingWithDistribution)
                                {
                                    startFitting = fitt;
                                }
                                else
                                {
                                    startFitting = tmpFitting;
                                }
                                return;
                            }
                            else if (cm.Connectors != null && cm.Connectors.Size > 2)
                            {
                                CheckIfGoesOnlyToRange(c, cm.Connectors, ref connectionStatus, visited);
                                startFitting = fitt;
                                return;
                            }
                        }
                    }
                }

                // Reached when no pipe fitting decided the result. If c has no references the
                // status becomes Empty; a connected c whose neighbours are not pipe fittings
                // leaves the status unchanged.
                if(!c.IsConnected || c.AllRefs == null || ( c.AllRefs != null && c.AllRefs.Size == 0))
               {
                     connectionStatus = ConnectionStatus.Empty;
                }
            }
            catch (Exception exp)
            {
            }
        }
        }
        
         /// <summary>
         /// Looks through a fitting from the side of parentConnector. Connectors at
         /// parentConnector's origin are skipped, and on the others each referenced element not
         /// owned by parentConnector's owner decides the status. A range pipe gives
         /// ConnectedToFittingWithRange and a non-range pipe is explored as a subtree. Another pipe
         /// fitting is handled by connector count as in CheckConnector, recursing through chains of
         /// two-connector fittings.
         /// </summary>
         private void CheckFittingForConnection(Connector parentConnector, ConnectorSet connectorSet, ref SystemManager.ConnectionStatus connectionStatus, ref Autodesk.Revit.DB.Element startFitting,
            List<ElementId> visited
            )
        {
            try
            {
                foreach (Connector c in connectorSet)
                {
                    if (c.Origin.DistanceTo(parentConnector.Origin) > 0.0001)
                    {
                        try
                        {
                            if (c.AllRefs != null && c.AllRefs.Size > 0)
                            {
                                foreach (Connector cOpose in c.AllRefs)
                                {
                                    if (cOpose.Owner != null && parentConnector.Owner.Id != cOpose.Owner.Id)
                                    {
                                        if (cOpose.Owner.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Sprinklers)
                                        {
                                            // A sprinkler sets EndingFitting without returning, so
                                            // a later reference or connector can still replace it.
                                            connectionStatus = ConnectionStatus.EndingFitting;
                                        }
                                        else if (cOpose.Owner is MEPCurve && IsRangePipe(cOpose.Owner))
                                        {
                                            connectionStatus = ConnectionStatus.ConnectedToFittingWithRange;
                                            return;
                                        }
                                        else if (cOpose.Owner is MEPCurve && !IsRangePipe(cOpose.Owner))
                                        {
                                            List<Autodesk.Revit.DB.ElementId> roofVisited = new List<ElementId>();
                                            List<SystemTreeElement> fitings = new List<SystemTreeElement>();
                                            SystemTreeElement psTree = new SystemTreeElement(cOpose.Owner);
                                            SystemTreeElement pRes = null;
                                            // The shared omit list is filled just for this build
                                            // and set back to null right after it, with
                                            // firstPipeWithTapsId also reset. Neither value
                                            // therefore carries into later work on this
                                            // SystemManager.
                                            this.elementsToOmmitForRangePipeLeave = new List<int>(new int[] { parentConnector.Owner.Id.IntegerValue, cOpose.Owner.Id.IntegerValue, c.Owner.Id.IntegerValue });

                                            bool hasTaps = false;

                                            BuildSystemTreeWithInvisiblePoints(true,ref hasTaps, cOpose, psTree, roofVisited, fitings, false, ref pRes, false, null);

                                            firstPipeWithTapsId = null;

                                            this.elementsToOmmitForRangePipeLeave = null;

                                            bool sprinklersFound = false;

                                            // Sprinklers are searched only when the build reported
                                            // no taps. With taps, sprinklersFound stays false and
                                            // the branch counts as distribution.
                                            if (!hasTaps)
                                            {
                                                CheckForSprinkler(psTree, ref sprinklersFound);
                                            }

                                            if (!sprinklersFound)
                                            {
                                                connectionStatus = ConnectionStatus.ConnectedToFittingWithDistribution;
                                            }
                                            else if (sprinklersFound)
                                            {
                                                connectionStatus = ConnectionStatus.EndingFitting;
                                            }

                                            psTree = null;
                                            return;
                                        }
                                        else if (cOpose.Owner.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeFitting)
                                        {
                                            FamilyInstance fitt = cOpose.Owner as FamilyInstance;
                                            ConnectorManager cm = fitt.MEPModel.ConnectorManager;
                                            if (cm.Connectors != null && cm.Connectors.Size == 1)
                                            {
                                                connectionStatus = ConnectionStatus.ConnectedToClosingFitting;
                                                return;
                                            }
                                            else if (cm.Connectors != null && cm.Connectors.Size == 2)
                                            {
                                                Autodesk.Revit.DB.Element tmpFitting = null; 

                                                // Recurses with this fitting's own connector c as
                                                // the parent. In the next fitting the connector
                                                // touching c is skipped, and this fitting is
                                                // excluded as an owner.
                                                CheckFittingForConnection (c,cm.Connectors, ref connectionStatus, ref tmpFitting, visited);

                                                startFitting = tmpFitting;
                                                return;
                                            }
                                            else if (cm.Connectors != null && cm.Connectors.Size > 2)
                                            {
                                                CheckIfGoesOnlyToRange(c, cm.Connectors, ref connectionStatus, visited);
                                                startFitting = fitt;
                                                return;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception exp)
                        {
                        }
                    }
                }
            }
            catch
            {
            }
        }


        /// <summary>
        /// Pairs an element id with a drop value, both filled in by the constructor.
        /// </summary>
        class GetSectionResult
        {
            public ElementId lastId;
            public double sectionDrop;

            public GetSectionResult(ElementId lastId, double sectionDrop)
            {
                this.lastId = lastId;
                this.sectionDrop = sectionDrop;
            }
        }
  
        /// <summary>
        /// Depth-first search of te's descendants for an element in the sprinkler category; te
        /// itself is not tested. The flag is only ever set to true, and once set the remaining
        /// siblings and subtrees are skipped. If it enters as true, nothing is searched.
        /// </summary>
        private void CheckForSprinkler(SystemTreeElement te, ref bool sprinklerFound)
        {
            try
            {
                if (!sprinklerFound)
                {
                    if (te != null && te.Childs != null && te.Childs.Count > 0)
                    {
                        foreach (SystemTreeElement pte in te.Childs)
                        {
                            if (pte != null && pte.Element != null && pte.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Sprinklers)
                            {
                                sprinklerFound = true;
                                break;
                            }
                            else if (!sprinklerFound && pte.Childs != null && pte.Childs.Count > 0)
                            {
                                CheckForSprinkler(pte, ref sprinklerFound);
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
        /// Classifies a fitting with more than two connectors, entered from parentConnector, by
        /// tallying its other connectors: unconnected ones, branches ending in sprinklers, and
        /// range pipes. rangePiepCount starts at 1 for the range pipe the walk came from. Any
        /// branch reaching distribution wins at once; otherwise the counts pick Empty,
        /// EndingFitting or ConnectedToFittingWithRange.
        /// </summary>
        private void CheckIfGoesOnlyToRange(Connector parentConnector, ConnectorSet connectorSet,
            ref SystemManager.ConnectionStatus connectionStatus, List<ElementId> visited)
        {
            try
            {
                bool hasConnectionsToDistribution = false;
                int unconnectedCount = 0;
                int endingFittingsCount = 0;
                int rangePiepCount = 1;

                foreach (Connector c in connectorSet)
                {
                    // Every connector is counted here, including the one facing parentConnector.
                    if (!c.IsConnected)
                    {
                        unconnectedCount++;
                    }

                    if (c.Origin.DistanceTo(parentConnector.Origin) > 0.0001)
                    {
                        try
                        {
                            if (c.AllRefs != null && c.AllRefs.Size > 0)
                            {
                                foreach (Connector cOpose in c.AllRefs)
                                {
                                    if (cOpose.Owner != null && cOpose.Owner.Id != parentConnector.Owner.Id && cOpose.Owner is MEPCurve && !IsRangePipe(cOpose.Owner))
                                    {
                                        List<Autodesk.Revit.DB.ElementId> roofVisited1 = new List<ElementId>();
                                        List<SystemTreeElement> fitings = new List<SystemTreeElement>();
                                        SystemTreeElement psTree = new SystemTreeElement(cOpose.Owner);
                                        SystemTreeElement pRes = null;

                                        this.elementsToOmmitForRangePipeLeave = new List<int>(new int[] { parentConnector.Owner.Id.IntegerValue, cOpose.Owner.Id.IntegerValue, c.Owner.Id.IntegerValue });

                                        // hasConnectionsToDistribution is passed as the build's
                                        // taps flag, so a subtree with taps marks the whole
                                        // fitting as distribution.
                                        BuildSystemTreeWithInvisiblePoints(true, ref hasConnectionsToDistribution, cOpose, psTree, roofVisited1, fitings, false, ref pRes, false, null);
                                        firstPipeWithTapsId =null;

                                        this.elementsToOmmitForRangePipeLeave = null;

                                        if (hasConnectionsToDistribution)
                                        {
                                            // This leaves only the reference loop; the check after
                                            // it leaves the connector loop as well.
                                            break;
                                        }
                                        else
                                        {
                                            bool sprinklersFound = false;
                                            CheckForSprinkler(psTree, ref sprinklersFound);

                                            if (sprinklersFound)
                                            {
                                                endingFittingsCount++;
                                            }
                                        }

                                        psTree = null;
                                    }
                                    else if (cOpose.Owner != null && cOpose.Owner.Id != parentConnector.Owner.Id && cOpose.Owner is MEPCurve && IsRangePipe(cOpose.Owner))
                                    {
                                        rangePiepCount++;
                                    }
                                    else if (cOpose.Owner != null && cOpose.Owner.Id != parentConnector.Owner.Id && cOpose.Owner.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Sprinklers)
                                    {
                                        endingFittingsCount++;
                                    }
                                    else if (cOpose.Owner != null && cOpose.Owner.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeFitting)
                                    {
                                        // Adding the neighbouring fitting to the caller's visited
                                        // list keeps the range walk from entering it again.
                                        if (visited != null && !visited.Contains(cOpose.Owner.Id))
                                        {
                                            visited.Add(cOpose.Owner.Id);
                                        }

                                        FamilyInstance fitt = cOpose.Owner as FamilyInstance;

                                        ConnectorManager cm = fitt.MEPModel.ConnectorManager;
                                        ConnectionStatus connectionStatus1 = ConnectionStatus.Empty;

                                        Autodesk.Revit.DB.Element tmpFitting = null;

                                        // cOpose, the neighbour's connector, is the parent here,
                                        // so the neighbour is looked through from the side facing
                                        // this fitting.
                                        CheckFittingForConnection(cOpose, cm.Connectors, ref connectionStatus1, ref tmpFitting, visited);

                                        if (connectionStatus1 == ConnectionStatus.EndingFitting)
                                        {
                                            endingFittingsCount++;
                                        }
                                        else if (connectionStatus1 == ConnectionStatus.ConnectedToFittingWithRange)
                                        {
                                            rangePiepCount++;
                                        }
                                        else if (connectionStatus1 == ConnectionStatus.ConnectedToFittingWithDistribution)
                                        {
                                            hasConnectionsToDistribution = true;
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception exp)
                        {
                        }
                    }

                    if (hasConnectionsToDistribution)
                        break;
                }

                if (hasConnectionsToDistribution)
                {
                    connectionStatus = ConnectionStatus.ConnectedToFittingWithDistribution;
                }
                else if (unconnectedCount == connectorSet.Size - 1)//-1 poradi obrasnoto drugo zaprezano
                {
                    connectionStatus = ConnectionStatus.Empty;
                }
                else if (unconnectedCount >= 0 && rangePiepCount == 1 && endingFittingsCount > 0)
                {
                    connectionStatus = ConnectionStatus.EndingFitting;
                }
                else
                {
                    connectionStatus = ConnectionStatus.ConnectedToFittingWithRange;
                }
            }
            catch
            {
            }
        }
    }
}
