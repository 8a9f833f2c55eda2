/*
 * Derives pressure drop and equivalent diameters for system tree elements, and builds a system
 * tree whose walk starts from a range pipe. BuildLineTreeWithInvisiblePointsForRange projects the
 * start point onto the pipe's line, asks GetConnectorToGoFromForRangePipe for the start connector
 * and an optional start fitting or pipe, classifies a start fitting as sided or centred through
 * DefineJunctionTypeForFitting and CountRangesAndDistributions, then hands the walk to
 * BuildSystemTreeWithInvisiblePoints. The instance fields firstPipeWithTapsId and
 * elementsToOmmitForRangePipeLeave are shared with those nested walks and are set before, and
 * cleared after, each one. Most failures are swallowed by empty catch blocks, leaving outputs
 * unchanged or null.
 */
#region Directives
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;

using PelreLia.Revit.BID.ExtentionsLC;
using PelreLia.Revit.BID.ExtentionsLC.MEP;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
#endregion

namespace PelreLia.Revit.BID.ExtentionsLC.MEP.CompleteSystemElementsWalker
{
    public partial class SystemManager
    {
      #region Set Equivalent diameter, Pressure drop

        /// <summary>
        /// Fills e.PressureDrop for one tree element. The value comes from the element's pressure
        /// drop parameter or, for terminal, equipment, accessory, fixture and sprinkler categories,
        /// from the connector on the walk's flow-in side. The parameter is applied last, so when
        /// both sources exist the parameter value overwrites the connector value. For pipe, duct,
        /// cable tray and conduit fittings the parameter is dropped and no connector is read, so
        /// e.PressureDrop keeps whatever it already held.
        /// </summary>
        private static void GetElementsPreasureDrop(TreeWalkDirection d, SystemTreeElement e, ConnectorManager cm)       /*01  -Get Element Preasure Drop*/ 
        {
            Parameter param = null;
            try
            {
                // The duct parameter is tried first; an element without it gets null here and
                // falls through to the pipe parameter.
                param = e.Element.get_Parameter(BuiltInParameter.RBS_DUCT_STATIC_PRESSURE_DROP_UI);                      /*01.01  -For ducts and ducts availabe to fitting elements*/
                if (param == null)
                {
                    param = e.Element.get_Parameter(BuiltInParameter.ROHC_PRESSURE_DROP);                                /*01.02  -For pipes and pipes available to fitting element . Also for some fittings  */
                }
            }
            catch
            {
                // Any exception, including one from a null e.Element, leaves param null, so only
                // the connector path below can set a value.
                param = null;
            }
            // Categories are compared as integers, so the BuiltInCategory values are cast to int
            // to match Category.Id.IntegerValue.
            HashSet<int> cAttracedSystemszesForPresureDrop = new HashSet<int> { (int)BuiltInCategory.OST_PipeFitting, (int)BuiltInCategory.OST_DuctFitting, 
                                              (int)BuiltInCategory.OST_CableTrayFitting , (int)BuiltInCategory.OST_ConduitFitting };

            /*02 Check if current system Element has PressureDrop set, if set Flow in connector has priority */
            if (param != null && e.Element != null && e.Element.Category != null && 
                e.Element.Category.Id != null && cAttracedSystemszesForPresureDrop.Contains(e.Element.Category.Id.IntegerValue))
            {
                // Discarding param here means step 04 never runs for fitting categories.
                param = null;
            }

            /*03  -Reset Preasure drop for Systemm traps for air and her systems*/
            HashSet<int> cTrapsForPresureDrop = new HashSet<int> { (int)BuiltInCategory.OST_DuctTerminal, (int)BuiltInCategory.OST_MechanicalEquipment,
                                               (int)BuiltInCategory.OST_DuctAccessory, (int)BuiltInCategory.OST_PipeAccessory,
                                               (int)BuiltInCategory.OST_PlumbingFixtures, (int)BuiltInCategory.OST_Sprinklers };
            // A failure while reading connectors is swallowed, leaving e.PressureDrop as it was
            // before this step.
            try
            {
                if (e.Element != null && e.Element.Category != null && e.Element.Category.Id != null && cTrapsForPresureDrop.Contains(e.Element.Category.Id.IntegerValue))
                {
                    foreach (Connector c in cm.Connectors)  /*Since traps usualy have one connector od Receptacle type we will search for first traps one and regard it`s pressure drop Id*/
                    { 
                        // Logical connectors are skipped; only a physical connector whose
                        // Direction equals the flow-in direction reported by d.GetFlowIn() is
                        // used.
                        if(c != null && c.ConnectorType != ConnectorType.Logical &&  c.Direction == d.GetFlowIn())
                        {
                            e.PressureDrop = c.PressureDrop;
                            // Only the first matching connector counts; any later ones on the same
                            // element are ignored.
                            break;
                        }
                    }
                }
            }
            catch
            { }


            /*04  -Set pressure drop trought parameter*/
            if (param != null)
            {
                try
                {
                    // AsDouble returns the value in Revit internal units; if it throws, the
                    // connector value or the earlier value stays in place.
                    e.PressureDrop = param.AsDouble();
                }
                catch
                { 
                }
            }
        }

        /// <summary>
        /// Computes the circular-equivalent diameter of a rectangular section as 1.3 * (w*h)^0.625
        /// / (w+h)^0.25 and writes it to eqD. Example: w = h = 1 gives 1.3 * 1 / 2^0.25, about 1.3
        /// / 1.189 = 1.093. w and h must share one unit, and eqD comes back in that same unit.
        /// </summary>
        public static void GetEquivalentDiameterRec(double w, double h, ref double eqD)    /*01  -Get equivalent diameter for rectangular pipe*/
        {
              try
              {
              // Math.Pow does not throw on bad input; a negative w*h or w = h = 0 gives NaN here
              // rather than reaching the catch.
              eqD = 1.3 * Math.Pow(w * h, 0.625) / Math.Pow((w + h), 0.25);
              }
              catch
              {
                eqD = 0;
              }
        }

        /// <summary>
        /// Computes the equivalent diameter of an oval section treated as an ellipse with full axes
        /// w and h, from its area and an approximate perimeter. The result goes to eqD in the same
        /// unit as w and h.
        /// </summary>
        public static void GetEquivalentDiameterOval(double w, double h, ref double eqD)    /*02  -Get equivalent diameter for oval pipe*/
        {
            try
            {
                /*03.01  -calculate perimeter*/
                double p = 2 * Math.PI * Math.Pow(0.5 * (Math.Pow(w / 2, 2) + Math.Pow(h / 2, 2)), 0.5);
                // Ellipse area with semi-axes w/2 and h/2; p above approximates the ellipse
                // perimeter from the root mean square of the semi-axes, which is exact when w
                // equals h.
                double s = Math.PI * w * h / 4;
                // Equivalent diameter of an oval from area s and perimeter p: 1.55 * s^0.625 /
                // p^0.25. For w = h = 2, s = pi and p = 2*pi, so eqD is about 1.55 * 2.045 / 1.583,
                // about 2.00.
                eqD = 1.55 * Math.Pow(s, 0.625) / Math.Pow(p, 0.25);
            }
            catch
            {
                eqD = 0;
            }
        }
      #endregion


        /// <summary>
        /// Appends the elements of the subtree rooted at e to the caller's list in depth-first
        /// pre-order: a node comes before its children, and children follow the order of e.Childs.
        /// Invisible-point nodes carry no Element and add nothing, but their children are still
        /// visited. The list is never cleared, so repeated calls accumulate entries, and an element
        /// held by two nodes is added twice.
        /// </summary>
        public void CollectElements(List<ElementInfoCS> elements, SystemTreeElement e)   /*01  -Collect all system elements as list*/
        {
            /*01.01  -Add element Id if element type*/
            if (e.Element != null)
            {
                elements.Add(new ElementInfoCS(e.Element, true));
            }

            foreach (SystemTreeElement et in e.Childs)
            {
                // Recursion depth equals the depth of the tree.
                CollectElements(elements, et);
            }
        }

        #region Build system element tree for range pipe
        /// <summary>
        /// Builds a system tree starting on the range pipe eSystem and returns its root. It returns
        /// null when the pipe has no curve location or connector manager, or when no start
        /// connector can be chosen. The root is the start fitting if one was found, otherwise an
        /// invisible point at the chosen connector's origin. junctionConnetion and junctionWasSet
        /// are written only when a start fitting exists; otherwise both keep the values the caller
        /// passed in.
        /// </summary>
        public SystemTreeElement BuildLineTreeWithInvisiblePointsForRange(Element eSystem, Reference r, ref RangeConnectionType junctionConnetion,
                                                                          ref bool junctionWasSet, XYZ startPointP = null, TreeWalkDirection.Direction direction = TreeWalkDirection.Direction.Bidirectional)                 
        {
            SystemTreeElement st = null;

            // The cast throws for any element that is not an MEPCurve, and nothing here catches
            // it, so the exception reaches the caller.
            MEPCurve mepCurve = (MEPCurve)eSystem;
            Curve locCurve = null;
            ConnectorManager connectorManager = mepCurve.ConnectorManager;

            if (mepCurve.Location != null && mepCurve.Location is LocationCurve)
            {
                locCurve = (mepCurve.Location as LocationCurve).Curve;
            }

            if (locCurve != null && connectorManager != null)
            {
                XYZ startPoint = null;
                // With no reference, startPointP must be supplied; it is used as given and then
                // projected.
                if (r == null)
                {
                    startPoint = startPointP;     /*Use predifined startPoint , while first or second pick was on range pipe*/
                }
                else
                {
                    startPoint = r.GlobalPoint;
                }

                // Projecting onto the pipe axis lets the nearest-end test work from the axis
                // rather than from the picked point itself; the as-cast gives null for a curve
                // that is not a Line.
                XYZ startPointProj = MyGeometry.GetPointProjectedPerpendicular(locCurve as Line, startPoint);
                Element startFitting = null;
                Element startPipe = null;

                // Returns the connector the walk starts from and may set startFitting or
                // startPipe; a null result means the pipe was not recognized, and then this method
                // returns null.
                Connector connectorToGoFrom = GetConnectorToGoFromForRangePipe(locCurve, startPointProj, connectorManager.Connectors, ref startFitting, ref startPipe);         /*01 Get connector info*/
                                                                     /*02 First start to build system tree*/
                if (connectorToGoFrom != null)                      /*connector is not null*/
                {
                    // This root is replaced below in both branches, so only the branch choice
                    // decides the returned root.
                    st = new SystemTreeElement(eSystem);                             /*02.01  -Initiate system elemet tre*/

                    List<ElementId> allReadyAddedElementsInLeave = new List<ElementId>(); /*02.02  -Used for connector distribution ids*/
                    List<SystemTreeElement> allReadyAddedFittings = new List<SystemTreeElement>();

                    // Runs before DefineJunctionTypeForFitting and the main walk, both of which
                    // build subtrees, so the system type of eSystem is set before either starts.
                    SetSystemTypeEnumeration(eSystem);

                    if (startFitting != null)
                    {
                        st = new SystemTreeElement(startFitting);
                    }
                    else
                    {
                        // Without a start fitting the root is an invisible point: a node with no
                        // Element, a fresh Guid, and the start connector's origin as both its
                        // location and its only point.
                        st = new SystemTreeElement();
                        st.InvisiblePoint = true;
                        st.invisiblePointId = Guid.NewGuid();
                        st.InvisiblePointLocation = connectorToGoFrom.Origin;
                        st.InvisiblePointPoints = new List<XYZ> { connectorToGoFrom.Origin };
                    }

                                                                         /*02.03  -Build system tree for connector*/
                                                                         /*02.04  -Determine range pipe connection type*/
                    SystemTreeElement st0 = null;
                    // The first walked node is startPipe when the start was moved to another pipe,
                    // otherwise the range pipe itself.
                    if(startPipe == null)
                    {
                         st0 = new SystemTreeElement(eSystem);
                    }
                    else
                    {
                         st0 = new SystemTreeElement(startPipe);
                    }
                    SystemTreeElement childStart = null;
                    bool connFound = false;
                    if (startFitting != null)
                    {
                        // Set here and again before the main walk, because
                        // CountRangesAndDistributions sets firstPipeWithTapsId to null after each
                        // branch walk it runs.
                        firstPipeWithTapsId = startFitting.Id;
                    }

                    if (startFitting != null)
                    {
                        allReadyAddedElementsInLeave.Add(startFitting.Id);  /*add this fitting to allready added list*/
                        int rangeCount = 1; /*since we allready handle start pipe, range count for fitting is increased*/
                        int distributionCount = 0;
                        // Counts, on the fitting's other connectors, attached range pipes and
                        // attached non-range pipes whose branch walk found a connection.
                        DefineJunctionTypeForFitting(startFitting, connectorToGoFrom, ref rangeCount, ref distributionCount);
                        // Sided means one range pipe with at most two branches. Centerd means two
                        // range pipes with one branch, or several range pipes with an equal number
                        // of branches; && binds before ||, so rangeCount 2 with distributionCount
                        // 1 and rangeCount 3 with distributionCount 3 are both Centerd. rangeCount
                        // 3 with distributionCount 1 matches neither rule and keeps the caller's
                        // value.
                        if (rangeCount == 1 && (distributionCount == 0 || distributionCount == 1 || distributionCount == 2))
                        {
                            junctionConnetion = RangeConnectionType.Sided;
                        }
                        else if(rangeCount == 2 && distributionCount == 1 || rangeCount > 1 && rangeCount == distributionCount)
                        {
                            junctionConnetion = RangeConnectionType.Centerd;
                        }
                        // Set even when neither rule matched, so the flag means a start fitting
                        // was examined, not that a type was assigned.
                        junctionWasSet = true;
                        if (st.SystemTreeElementAdditionalInfo == null)
                        {
                            st.SystemTreeElementAdditionalInfo = new SystemTreeElementAdditionalInfo();
                        }
                        // The root here is the start fitting node, so the junction type is stored
                        // on the fitting.
                        st.SystemTreeElementAdditionalInfo.RangeConnectionType = junctionConnetion;
                    }
                    
                    // Cleared so the main walk runs without the omit list used by the branch
                    // walks.
                    elementsToOmmitForRangePipeLeave = null;
                    if (startFitting != null)
                    {
                        firstPipeWithTapsId = startFitting.Id;
                    }
                    // The main walk starts from the chosen connector with st0 as its first node; a
                    // returned childStart replaces st0 as the root's child.
                    if (BuildSystemTreeWithInvisiblePoints(false, ref connFound,
                                                           connectorToGoFrom,
                                                           st0,
                                                           allReadyAddedElementsInLeave,
                                                           allReadyAddedFittings,
                                                           false,
                                                           ref childStart,                              /*out*/
                                                           false,
                                                           null
                                                           ))
                    {
                        // If the walk returns false, nothing is attached and the root is returned
                        // without children.
                        if (childStart != null)
                        {
                            st.AddChild(childStart);
                        }
                        else
                        {
                            st.AddChild(st0);
                        }

                    }
                    // Reset so walks run later outside this method do not inherit the start
                    // fitting id.
                    firstPipeWithTapsId = null;
                    
                }
            }
             return st;
        }

        /// <summary>
        /// Counts the start fitting's range and distribution connections. A startFitting that is
        /// not a FamilyInstance, or that has no MEPModel, throws inside the try; the exception is
        /// swallowed and both counts stay as passed in.
        /// </summary>
        private void DefineJunctionTypeForFitting(Element startFitting, Connector connectorToGoFrom, ref int rangeCount, ref int distributionCount)
        {
            try
            {
                FamilyInstance fi = startFitting as FamilyInstance;

                ConnectorManager cmStartFitting = fi.MEPModel.ConnectorManager;

                if (cmStartFitting != null)
                {
                    /*Count range and distribution connectors available*/
                    CountRangesAndDistributions(connectorToGoFrom, cmStartFitting.Connectors, ref rangeCount, ref distributionCount);
                }
            }
            catch
            { 
            }
        }

        /// <summary>
        /// Visits every connector of the fitting except the one at parentConnector's origin and
        /// inspects the elements connected to it. Each other MEPCurve that is a range pipe adds one
        /// to rangeCount. Each other MEPCurve that is not a range pipe starts a branch walk and
        /// adds one to distributionCount if that walk sets connFound. Connected elements that are
        /// not MEPCurves, such as other fittings, are not counted.
        /// </summary>
        private void CountRangesAndDistributions(Connector parentConnector, ConnectorSet connectorSet, ref int rangeCount, ref int distributionCount)
        {
             try
             {
                 int logicalConnectorsCount = 0;
                 foreach (Connector connectorC in connectorSet)
                 {
                     if (!connectorC.IsConnected)
                     {
                         logicalConnectorsCount = logicalConnectorsCount + 1;
                     }
                     /*01.01  -Searching for other connectors on same fitting*/
                     if (connectorC.Origin.DistanceTo(parentConnector.Origin) > 0.0001)
                     {
                         // The 0.0001 tolerance is in internal units and finds the connector the
                         // walk arrived through by position; a failure on one connector is
                         // swallowed and the loop goes on to the next.
                         try
                         {
                             if (connectorC.AllRefs != null && connectorC.AllRefs.Size > 0)
                             {
                                 foreach (Connector currC in connectorC.AllRefs)
                                 {
                                     // parentConnector's owner is excluded so the pipe owning the
                                     // starting connector is not counted again.
                                     if (currC.Owner != null && currC.Owner.Id != parentConnector.Owner.Id && currC.Owner is MEPCurve && !IsRangePipe(currC.Owner))
                                     {
                                         /*02.01  -Try to build system tree for discovered connector*/
                                         List<ElementId> allReadyAddedElementsInLeave = new List<ElementId>();
                                         List<SystemTreeElement> allReadyAddedFittings = new List<SystemTreeElement>();
                                         SystemTreeElement firstSystemTreeElementForRangeLeave = new SystemTreeElement(currC.Owner);

                                         SystemTreeElement childStart = null;

                                         // Set only for this branch walk and cleared right after
                                         // it; it holds the ids of the parent connector's owner,
                                         // the branch pipe and the fitting.
                                         elementsToOmmitForRangePipeLeave = new List<int> { parentConnector.Owner.Id.IntegerValue, currC.Owner.Id.IntegerValue, connectorC.Owner.Id.IntegerValue };
                                         bool connFound = false;
                                         // The first argument true marks this as a branch walk,
                                         // unlike the main walk, which passes false; only
                                         // connFound is used afterwards, and the built subtree is
                                         // discarded.
                                         BuildSystemTreeWithInvisiblePoints(true, ref connFound,
                                                                   currC,
                                                                   firstSystemTreeElementForRangeLeave,
                                                                   allReadyAddedElementsInLeave,
                                                                   allReadyAddedFittings,
                                                                   false,
                                                                   ref childStart,                              /*out*/
                                                                   false,
                                                                   null
                                                                   );
                                         // Both shared fields are cleared after each branch, which
                                         // is why the caller sets firstPipeWithTapsId again before
                                         // its own walk.
                                         firstPipeWithTapsId = null;
                                         elementsToOmmitForRangePipeLeave = null;
                                         if (connFound)
                                         {
                                             distributionCount = distributionCount + 1;
                                         }

                                     }
                                     else if (currC.Owner != null && currC.Owner.Id != parentConnector.Owner.Id && currC.Owner is MEPCurve && IsRangePipe(currC.Owner))
                                     {
                                         rangeCount = rangeCount + 1;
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
             catch
             {
             }
        }

        /// <summary>
        /// Chooses the connector on the range pipe from which the tree walk begins, and may set
        /// startFitting and startPipe. It first checks the pipe's end connectors directly. If
        /// needed, it then runs MoveToLastRangePipeInLeave from each end and compares the two
        /// outcomes. It shows a message and returns null when neither end is usable, and returns
        /// null without a message for status pairs that no rule covers.
        /// </summary>
        private Connector GetConnectorToGoFromForRangePipe(Curve locCurve, XYZ startPoint, ConnectorSet connectorSet, ref Element startFitting, ref Element startPipe)
        {
            Connector connectorToGoFrom = null;
            List<Tuple<Connector, ConnectionStatus, Element>> possibleConnectors = new List<Tuple<Connector, ConnectionStatus, Element>>();
            try
            {
                /*Seach for first connector nearest to start point*/
                /*Possible reasonable scenarios
                 * 1) Ending connector is reached, for both
                 * 2) Closing fitting for one of connector is prered only (returned from closing fitting)
                 *    or needed in case preferd connector is ending fitting
                 * 3) Range connected fittings - leaves preferd
               */
                Connector nearestConnectortoStartPoint = GetNearestEndConnectorToPoint(startPoint, locCurve, connectorSet);
                // The nearest end connector is added first, so index 0 is the end closest to the
                // start point and index 1 the opposite end.
                List<Connector> connectorsToCheck = new List<Connector>();
                connectorsToCheck.Add(nearestConnectortoStartPoint);
                foreach (Connector c in connectorSet)
                {
                    // Connectors within 0.001 of the nearest one count as the same end and are
                    // skipped; the rest must lie within 0.0001 of a curve end point, which leaves
                    // out connectors along the pipe's length.
                    if (c != null && c.Origin.DistanceTo(nearestConnectortoStartPoint.Origin) > 0.001)
                    {
                        if (c.Origin.DistanceTo(MyGeometry.GetEndPoint(locCurve, 0)) < 0.0001 ||
                            c.Origin.DistanceTo(MyGeometry.GetEndPoint(locCurve, 1)) < 0.0001)
                        {
                            connectorsToCheck.Add(c);
                        }
                    }
                }

                foreach (Connector cTC in connectorsToCheck)
                {
                    ConnectionStatus cStat = ConnectionStatus.Empty;
                    Element fittting = null;
                    CheckConnector(cTC, ref cStat, ref fittting, null);
                    // An end already attached to a fitting with distribution is returned at once,
                    // and the nearest end is checked first.
                    if (cStat == ConnectionStatus.ConnectedToFittingWithDistribution)
                    {
                        startFitting = fittting;
                        return cTC;
                    }
                    // The rules below read indices 0 and 1; with fewer than two entries the
                    // indexing throws and the outer catch leads to a null return.
                    possibleConnectors.Add(new Tuple<Connector, ConnectionStatus, Element>(cTC, cStat, fittting));
                }

                /*Strat checking availabel connectors example conities*/
                if ((possibleConnectors[0].Item2 == ConnectionStatus.Empty && possibleConnectors[1].Item2 == ConnectionStatus.Empty) ||
                    (possibleConnectors[0].Item2 == ConnectionStatus.EndingFitting && possibleConnectors[1].Item2 == ConnectionStatus.EndingFitting))
                {
                    // Both ends empty or both at ending fittings: the pipe is not recognized, the
                    // user is told, and no tree is built.
                    MessageBoxUtilities.ShowMessage("messageRangePipeNotRecognized", MessageBoxIcon.Asterisk);
                    return null;
                }

                // One end empty and the other at an ending fitting: the walk starts from the empty
                // end, with that end's owner, the range pipe, as startPipe.
                if (possibleConnectors[1].Item2 == ConnectionStatus.Empty && possibleConnectors[0].Item2 == ConnectionStatus.EndingFitting)
                {
                    startPipe = possibleConnectors[1].Item1.Owner;
                    startFitting = possibleConnectors[1].Item3;
                    // With no fitting found, the first end connector of startPipe that is not
                    // connected is returned instead; if none exists or the cast fails, the
                    // recorded end connector is returned.
                    if (startFitting == null && startPipe != null)
                    {
                        try
                        {
                            MEPCurve min = (MEPCurve)startPipe;
                            ConnectorManager cmin = min.ConnectorManager;
                            Curve locmc = (min.Location as LocationCurve).Curve;
                            foreach (Connector cin in cmin.Connectors)      /*We need connector which belongs to first discovered pipe or to range pipe (both of them)*/
                            {
                                if (cin.Origin.DistanceTo(MyGeometry.GetEndPoint(locmc, 0)) < 0.0001 ||
                                    cin.Origin.DistanceTo(MyGeometry.GetEndPoint(locmc, 1)) < 0.0001)
                                {
                                    if (!cin.IsConnected)
                                    {
                                        return cin;
                                    }
                                }
                            }
                        }
                        catch
                        { }
                    }
                    return possibleConnectors[1].Item1;
                }
                // Mirror of the previous rule with the two ends swapped.
                if (possibleConnectors[0].Item2 == ConnectionStatus.Empty && possibleConnectors[1].Item2 == ConnectionStatus.EndingFitting)
                {
                    startPipe = possibleConnectors[0].Item1.Owner;
                    startFitting = possibleConnectors[0].Item3;
                    if (startFitting == null && startPipe != null)
                    {
                        try
                        {
                            MEPCurve min = (MEPCurve)startPipe;
                            ConnectorManager cmin = min.ConnectorManager;
                            Curve locmc = (min.Location as LocationCurve).Curve;
                            foreach (Connector cin in cmin.Connectors)      /*We need connector which belongs to first discovered pipe or to range pipe (both of them)*/
                            {
                                if (cin.Origin.DistanceTo(MyGeometry.GetEndPoint(locmc, 0)) < 0.0001 ||
                                    cin.Origin.DistanceTo(MyGeometry.GetEndPoint(locmc, 1)) < 0.0001)
                                {
                                    if (!cin.IsConnected)
                                    {
                                        return cin;
                                    }
                                }
                            }
                        }
                        catch
                        { }
                    }
                    return possibleConnectors[0].Item1;
                }
                // Second pass: MoveToLastRangePipeInLeave runs from each end and fills a result
                // flag, a status, a fitting, a start connector and a start pipe through its ref
                // parameters.
                List<Tuple<ConnectionStatus, Connector, Element, Element>> possibleConnectorsAlt = new List<Tuple<ConnectionStatus, Connector, Element, Element>>();
                int count = 0;
                foreach (Tuple<Connector,ConnectionStatus,Element> tup in possibleConnectors)
                {
                    ConnectionStatus cStact = ConnectionStatus.Empty;
                    Element fitting = null;
                    Element startingPipe = null;
                    bool result = false;
                    Connector connectorToGoFromCommon = null;
                    List<ElementId> allReadyAddedElementsInLeave = new List<ElementId>();
                    // Each end gets a fresh added-elements list, so the two searches do not share
                    // visited ids.
                    MoveToLastRangePipeInLeave(ref result, true, allReadyAddedElementsInLeave, tup.Item1, ref cStact, ref fitting, ref connectorToGoFromCommon, ref startingPipe);

                    /*Determine result*/
                    if (result && cStact == ConnectionStatus.ConnectedToFittingWithDistribution)
                    {
                        // A search that succeeds at a fitting with distribution is returned at
                        // once, with its pipe and fitting as the start.
                        startPipe = startingPipe;
                        startFitting = fitting;
                        return connectorToGoFromCommon;
                    }
                    else
                    {
                        // Missing outputs fall back to the end's own pipe and, for an Empty
                        // status, to the end connector itself, so the rules below have a pipe and,
                        // for an empty end, a connector to return.
                        if (startingPipe == null)
                        {
                            startingPipe = tup.Item1.Owner;
                        }
                        if (cStact == ConnectionStatus.Empty && connectorToGoFromCommon == null) /*Means cStact is empty*/
                        {
                            connectorToGoFromCommon = tup.Item1;
                        }
                        // Tuple order here is status, connector, pipe, fitting, unlike
                        // possibleConnectors, whose order is connector, status, fitting.
                        possibleConnectorsAlt.Add(new Tuple<ConnectionStatus, Connector, Element, Element>(cStact, connectorToGoFromCommon, startingPipe, fitting));
                        count = count + 1;
                    }
                }

                /*Here we have list of possible connectors for each connection, example conditions*/
                /*Strat checking availabel connectors example conities*/
                if (possibleConnectorsAlt[0].Item1 == ConnectionStatus.Empty && possibleConnectorsAlt[1].Item1 == ConnectionStatus.ConnectedToClosingFitting)
                {
                    // This rule and the five after it each pair an Empty end with a closing
                    // fitting, a fitting with range, or an ending fitting at the other end. Each
                    // starts from the Empty end and runs the same unconnected-connector search on
                    // its pipe.
                    startPipe = possibleConnectorsAlt[0].Item3;
                    startFitting = possibleConnectorsAlt[0].Item4;
                    if (startFitting == null && startPipe != null)
                    {
                        try
                        {
                            MEPCurve min = (MEPCurve)startPipe;
                            ConnectorManager cmin = min.ConnectorManager;
                            Curve locmc = (min.Location as LocationCurve).Curve;
                            foreach (Connector cin in cmin.Connectors)      /*We need connector which belongs to first discovered pipe or to range pipe (both of them)*/
                            {
                                if (cin.Origin.DistanceTo(MyGeometry.GetEndPoint(locmc, 0)) < 0.0001 ||
                                    cin.Origin.DistanceTo(MyGeometry.GetEndPoint(locmc, 1)) < 0.0001)
                                {
                                    if (!cin.IsConnected)
                                    {
                                        return cin;
                                    }
                                }
                            }
                        }
                        catch
                        { }
                    }
                    return possibleConnectorsAlt[0].Item2;
                }
                // Mirror of the previous rule with the ends swapped.
                if (possibleConnectorsAlt[1].Item1 == ConnectionStatus.Empty && possibleConnectorsAlt[0].Item1 == ConnectionStatus.ConnectedToClosingFitting)
                {
                    startPipe = possibleConnectorsAlt[1].Item3;
                    startFitting = possibleConnectorsAlt[1].Item4;
                    if (startFitting == null && startPipe != null)
                    {
                        try
                        {
                            MEPCurve min = (MEPCurve)startPipe;
                            ConnectorManager cmin = min.ConnectorManager;
                            Curve locmc = (min.Location as LocationCurve).Curve;
                            foreach (Connector cin in cmin.Connectors)      /*We need connector which belongs to first discovered pipe or to range pipe (both of them)*/
                            {
                                if (cin.Origin.DistanceTo(MyGeometry.GetEndPoint(locmc, 0)) < 0.0001 ||
                                    cin.Origin.DistanceTo(MyGeometry.GetEndPoint(locmc, 1)) < 0.0001)
                                {
                                    if (!cin.IsConnected)
                                    {
                                        return cin;
                                    }
                                }
                            }
                        }
                        catch
                        { }
                    }
                    return possibleConnectorsAlt[1].Item2;
                }
                // Empty end opposite a fitting with range: start from the empty end.
                if (possibleConnectorsAlt[0].Item1 == ConnectionStatus.Empty && possibleConnectorsAlt[1].Item1 == ConnectionStatus.ConnectedToFittingWithRange)
                {
                    startPipe = possibleConnectorsAlt[0].Item3;
                    startFitting = possibleConnectorsAlt[0].Item4;
                    if (startFitting == null && startPipe != null)
                    {
                        try
                        {
                            MEPCurve min = (MEPCurve)startPipe;
                            ConnectorManager cmin = min.ConnectorManager;
                            Curve locmc = (min.Location as LocationCurve).Curve;
                            foreach (Connector cin in cmin.Connectors)      /*We need connector which belongs to first discovered pipe or to range pipe (both of them)*/
                            {
                                if (cin.Origin.DistanceTo(MyGeometry.GetEndPoint(locmc, 0)) < 0.0001 ||
                                    cin.Origin.DistanceTo(MyGeometry.GetEndPoint(locmc, 1)) < 0.0001)
                                {
                                    if (!cin.IsConnected)
                                    {
                                        return cin;
                                    }
                                }
                            }
                        }
                        catch
                        { }
                    }
                    return possibleConnectorsAlt[0].Item2;
                }
                // Mirror of the previous rule with the ends swapped.
                if (possibleConnectorsAlt[1].Item1 == ConnectionStatus.Empty && possibleConnectorsAlt[0].Item1 == ConnectionStatus.ConnectedToFittingWithRange)
                {
                    startPipe = possibleConnectorsAlt[1].Item3;
                    startFitting = possibleConnectorsAlt[1].Item4;
                    if (startFitting == null && startPipe != null)
                    {
                        try
                        {
                            MEPCurve min = (MEPCurve)startPipe;
                            ConnectorManager cmin = min.ConnectorManager;
                            Curve locmc = (min.Location as LocationCurve).Curve;
                            foreach (Connector cin in cmin.Connectors)      /*We need connector which belongs to first discovered pipe or to range pipe (both of them)*/
                            {
                                if (cin.Origin.DistanceTo(MyGeometry.GetEndPoint(locmc, 0)) < 0.0001 ||
                                    cin.Origin.DistanceTo(MyGeometry.GetEndPoint(locmc, 1)) < 0.0001)
                                {
                                    if (!cin.IsConnected)
                                    {
                                        return cin;
                                    }
                                }
                            }
                        }
                        catch
                        { }
                    }
                    return possibleConnectorsAlt[1].Item2;
                }
                // Empty end opposite an ending fitting reached in the second pass: start from the
                // empty end.
                if (possibleConnectorsAlt[0].Item1 == ConnectionStatus.Empty && possibleConnectorsAlt[1].Item1 == ConnectionStatus.EndingFitting)
                {
                    startPipe = possibleConnectorsAlt[0].Item3;
                    startFitting = possibleConnectorsAlt[0].Item4;
                    if (startFitting == null && startPipe != null)
                    {
                        try
                        {
                            MEPCurve min = (MEPCurve)startPipe;
                            ConnectorManager cmin = min.ConnectorManager;
                            Curve locmc = (min.Location as LocationCurve).Curve;
                            foreach (Connector cin in cmin.Connectors)      /*We need connector which belongs to first discovered pipe or to range pipe (both of them)*/
                            {
                                if (cin.Origin.DistanceTo(MyGeometry.GetEndPoint(locmc, 0)) < 0.0001 ||
                                    cin.Origin.DistanceTo(MyGeometry.GetEndPoint(locmc, 1)) < 0.0001)
                                {
                                    if (!cin.IsConnected)
                                    {
                                        return cin;
                                    }
                                }
                            }
                        }
                        catch
                        { }
                    }
                    return possibleConnectorsAlt[0].Item2;
                }
                // Mirror of the previous rule with the ends swapped.
                if (possibleConnectorsAlt[1].Item1 == ConnectionStatus.Empty && possibleConnectorsAlt[0].Item1 == ConnectionStatus.EndingFitting)
                {
                    startPipe = possibleConnectorsAlt[1].Item3;
                    startFitting = possibleConnectorsAlt[1].Item4;
                    if (startFitting == null && startPipe != null)
                    {
                        try
                        {
                            MEPCurve min = (MEPCurve)startPipe;
                            ConnectorManager cmin = min.ConnectorManager;
                            Curve locmc = (min.Location as LocationCurve).Curve;
                            foreach (Connector cin in cmin.Connectors)      /*We need connector which belongs to first discovered pipe or to range pipe (both of them)*/
                            {
                                if (cin.Origin.DistanceTo(MyGeometry.GetEndPoint(locmc, 0)) < 0.0001 ||
                                    cin.Origin.DistanceTo(MyGeometry.GetEndPoint(locmc, 1)) < 0.0001)
                                {
                                    if (!cin.IsConnected)
                                    {
                                        return cin;
                                    }
                                }
                            }
                        }
                        catch
                        { }
                    }
                    return possibleConnectorsAlt[1].Item2;
                }
                // After the second pass, both ends empty, both at closing fittings, or both at
                // ending fittings: the pipe is not recognized and the user is told.
                if ((possibleConnectorsAlt[0].Item1 == ConnectionStatus.Empty && possibleConnectorsAlt[1].Item1 == ConnectionStatus.Empty) ||
                    (possibleConnectorsAlt[0].Item1 == ConnectionStatus.ConnectedToClosingFitting && possibleConnectorsAlt[1].Item1 == ConnectionStatus.ConnectedToClosingFitting) ||
                    (possibleConnectorsAlt[0].Item1 == ConnectionStatus.EndingFitting && possibleConnectorsAlt[1].Item1 == ConnectionStatus.EndingFitting))
                {
                    MessageBoxUtilities.ShowMessage("messageRangePipeNotRecognized", MessageBoxIcon.Asterisk);
                    return null;
                }

            }
            catch
            {
            }
            // Reached when no rule matched or an exception was caught; connectorToGoFrom is never
            // reassigned after its null start, so this returns null.
            return connectorToGoFrom;
        }
      #endregion          
    } 
}
