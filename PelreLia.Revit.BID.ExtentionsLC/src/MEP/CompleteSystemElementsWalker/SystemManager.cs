/*
 * Builds a tree of connected piping and HVAC elements from a start connector, then uses that tree
 * to compute line pressure drops and balancing values. BuildLineTree seeds the shared
 * elementConnectors map and calls BuildSystemTree, which walks connector references depth-first.
 * For each element it reaches, it records the origin it entered through as OUT and its other
 * connector origins as IN. SetLineDrop then runs BuildLine for each element, which follows only
 * IN-to-OUT connections, so elementConnectors must be filled before it is used. BalanceSystem2
 * pairs the leaves in leavesSupply and leavesReturn by element id and writes the pressure
 * difference each pair needs to reach the largest total.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;

using PelreLia.Revit.BID.ExtentionsLC.Common;



namespace PelreLia.Revit.BID.ExtentionsLC.MEP.CompleteSystemElementsWalker
{
   public partial class SystemManager
   {
       private ElementId firstPipeWithTapsId;

       private List<int> elementsToOmmitForRangePipeLeave;


       /// <summary>
       /// Raised for every element BuildSystemTree is asked to visit, before the visited check; a
       /// handler that sets Cancel makes that call return false, so the element and its whole
       /// branch stay out of the tree.
       /// </summary>
       private CancelEventHandler elementVisiting;

       /// <summary>
       /// Roots of the supply and return trees, handed out unchanged by GetBalanceTreeSuply and
       /// GetBalanceTreeReturn.
       /// </summary>
       private SystemTreeElement teSupply;
       private SystemTreeElement teReturn;
       private List<SystemTreeElement> elementsSupply;
       private List<SystemTreeElement> elementsReturn;


       private ExternalCommandData _commandData;
       private Autodesk.Revit.Creation.Application _appCreation;
       private Autodesk.Revit.ApplicationServices.Application _applicationServices;
       private UIDocument _uidoc;


       /// <summary>
       /// Leaf elements keyed by element id; BalanceSystem2 indexes leavesReturn with each supply
       /// leaf's id, so every supply leaf must have a return leaf under the same id or the indexer
       /// throws.
       /// </summary>
       private Dictionary<ElementId, SystemTreeElement> leavesSupply;
       private Dictionary<ElementId, SystemTreeElement> leavesReturn;

       #region [methods]

       /// <summary>
       /// Starts from the element that owns the connector, with design point mode off.
       /// </summary>
       public SystemTreeElement BuildLineTree(Connector conectorToGoFrom, bool SelectOnlyInModel = false)
       {
           Element eSystem = conectorToGoFrom.Owner;

           return BuildLineTree(eSystem, conectorToGoFrom, SelectOnlyInModel, false);
       }
       /// <summary>
       /// Returns the root of a tree built from eSystem outward through conectorToGoFrom; line
       /// drops are computed on the collected elements unless SelectOnlyInModel or DesingPointMode
       /// is set.
       /// </summary>
       public SystemTreeElement BuildLineTree(Element eSystem, Connector conectorToGoFrom, bool SelectOnlyInModel = false, bool DesingPointMode = false)
       {

           SetSystemTypeEnumeration(eSystem);

           var visited = new List<ElementId>();
           var leaves = new Dictionary<ElementId, SystemTreeElement>();
           var SystemTreeElement = new SystemTreeElement(eSystem);

           var Elements = new List<SystemTreeElement>();

           // Dictionary.Add throws if elementConnectors already has an entry for this element id,
           // so a start element can be seeded only once per map.
           elementConnectors.Add(eSystem.Id.IntegerValue, new Dictionary<XYZ, SystemTypeEnumeration.ConnectorFlowDirection>());

           // The start connector is tagged OUT, the same tag BuildSystemTree gives the connector
           // it enters an element through; BuildLine later relies on this tag to know which way to
           // walk.
           elementConnectors[eSystem.Id.IntegerValue].Add(conectorToGoFrom.Origin, SystemTypeEnumeration.ConnectorFlowDirection.OUT);

           var ee = eSystem as MEPCurve;

           if (ee != null)
           {

               var ccmm = ee.ConnectorManager;

               if (ccmm != null)
               {
                   foreach (Connector connector in ccmm.Connectors)
                   {

                       // Any other connector more than 0.001 feet from the start origin is tagged
                       // IN; only curves get these tags here, while a start fitting keeps just its
                       // OUT entry.
                       if (connector.Origin.DistanceTo(conectorToGoFrom.Origin) > 0.001)
                       {
                           if (elementConnectors.ContainsKey(eSystem.Id.IntegerValue) && !elementConnectors[eSystem.Id.IntegerValue].ContainsKey(connector.Origin))
                           {
                               elementConnectors[eSystem.Id.IntegerValue].Add(connector.Origin, SystemTypeEnumeration.ConnectorFlowDirection.IN);
                           }
                       }
                   }
               }
           }
           // firstConnector is true only for this root call, which makes the walk treat the start
           // element specially: it measures taps from its far end and branches into them.
           BuildSystemTree(conectorToGoFrom, SystemTreeElement, visited, Elements, leaves, true);


           if (!SelectOnlyInModel && !DesingPointMode)
           {
               SetLineDrop(Elements);
           }



           return SystemTreeElement;
       }


       /// <summary>
       /// Returns true when e was accepted into the tree. Returns false when the visit is
       /// cancelled, e was already visited, it has no system classification parameter, or no
       /// connector manager can be found. An accepted element is added to elements and leaves, and
       /// each accepted child is attached to it.
       /// </summary>
       private bool BuildSystemTree(Connector connectorToGoFrom, SystemTreeElement e, List<ElementId> visited, List<SystemTreeElement> elements, Dictionary<ElementId, SystemTreeElement> leaves, bool firstConnector)
       {
           if (elementVisiting != null)
           {
               CancelEventArgs cancelEventArgs = new CancelEventArgs(false);
               this.elementVisiting(e, cancelEventArgs);
               if (cancelEventArgs.Cancel)
                   return false;
           }
           // The visited check prevents infinite recursion, because every connection is also
           // reachable back from the neighbour's side.
           if (visited.Contains(e.Id))
               return false;

           Parameter systemType = e.Element.get_Parameter(BuiltInParameter.RBS_SYSTEM_CLASSIFICATION_PARAM);

           if (systemType == null)
               return false;

           ConnectorManager cm = null;




           // Marked visited before the connector manager test, so an element rejected for lacking
           // connectors is also never tried again.
           visited.Add(e.Id);

           if (e.Element is MEPCurve)
           {
               var pipe = (MEPCurve)e.Element;
               cm = pipe.ConnectorManager;
           }

           if (e.Element is FamilyInstance)
           {
               var familyInstance = (FamilyInstance)e.Element;
               cm = familyInstance.MEPModel.ConnectorManager;
           }

           if (cm == null)
           {
               return false;
           }


           // Runs the first time a given owner is reached. The connector the walk arrived on is
           // tagged OUT and the rest are tagged IN. Later arrivals at the same owner keep the
           // first tags.
           if (!elementConnectors.ContainsKey(connectorToGoFrom.Owner.Id.IntegerValue))
           {
               if (cm != null)
               {
                   elementConnectors.Add(connectorToGoFrom.Owner.Id.IntegerValue, new Dictionary<XYZ, SystemTypeEnumeration.ConnectorFlowDirection>());
                   elementConnectors[connectorToGoFrom.Owner.Id.IntegerValue].Add(connectorToGoFrom.Origin, SystemTypeEnumeration.ConnectorFlowDirection.OUT);
                   foreach (Connector cr in cm.Connectors)
                   {
                       if (cr.Origin.DistanceTo(connectorToGoFrom.Origin) > 0.001)
                       {
                           if (elementConnectors.ContainsKey(connectorToGoFrom.Owner.Id.IntegerValue) && !elementConnectors[connectorToGoFrom.Owner.Id.IntegerValue].ContainsKey(cr.Origin))
                           {
                               elementConnectors[connectorToGoFrom.Owner.Id.IntegerValue].Add(cr.Origin, SystemTypeEnumeration.ConnectorFlowDirection.IN);

                           }
                       }
                   }

               }
           }


           var parameter = e.Element.get_Parameter(SystemGlobalParameters.PressureDrop_ParameterName);

           if (parameter != null)
           {
               e.PressureDrop = parameter.AsDouble();
           }




           // Each accepted element starts out as a leaf; it is removed from leaves as soon as one
           // child is accepted under it, so the leaves left at the end are the branch ends.
           elements.Add(e);


           leaves.Add(e.Id, e);

           //get supplu or return end of pipe so wee ccan splitrange this pipe

           Dictionary<int, List<XYZ>> orderedOrigins = null;


           // Only curves with more than two connectors, meaning taps besides the two ends, get
           // their taps ordered.
           if (e.Element is MEPCurve && cm != null && cm.Connectors.Size > 2)
           {

               try
               {
                   var pipe = (MEPCurve)e.Element;
                   Curve kri = (pipe.Location as LocationCurve).Curve;
                   var len = kri.Length;

                   Dictionary<XYZ, double> distDic = new Dictionary<XYZ, double>();
                   var zeroPoint = connectorToGoFrom.Origin;

                   // On the start element, the distance origin moves to a connector whose distance
                   // from the start differs from the curve length by less than 0.0001 or exceeds
                   // it, so taps are counted from the far end.
                   if (firstConnector)
                   {
                       foreach (Connector poc in cm.Connectors)
                       {
                           if ((len - poc.Origin.DistanceTo(connectorToGoFrom.Origin) < 0.0001))
                           {
                               zeroPoint = poc.Origin;
                           }
                       }
                   }

                   // Each connector is projected onto the line, and its distance from zeroPoint is
                   // kept only if it is above 0.001 and below the length. This drops the end at
                   // zeroPoint and normally the opposite end too.
                   foreach (Connector poc in cm.Connectors)
                   {
                       var projectedPoint = PelreLia.Revit.BID.ExtentionsLC.Common.MyGeometry.GetPointProjectedPerpendicular(kri as Line, poc.Origin);

                       if (projectedPoint.DistanceTo(zeroPoint) > 0.001 && projectedPoint.DistanceTo(zeroPoint) < len)
                       {
                           distDic.Add(poc.Origin, projectedPoint.DistanceTo(zeroPoint));
                       }
                   }

                   // try to devide line tranches first by collection set line to be one serie one line first dist from supply and second line set as second in serie lin size from supply
                   if (distDic != null && distDic.Count > 0)
                   {
                       // Connectors are grouped by equal projected distance (within 0.0001) and
                       // groups are numbered from 1 by increasing distance. Example: projections
                       // at 2.0, 2.0 and 5.0 give {1: [a, b], 2: [c]}.
                       var sortedDistances = distDic.OrderBy(b => b.Value).ToDictionary(b => b.Key, b => b.Value);

                       orderedOrigins = new Dictionary<int, List<XYZ>>();
                       List<XYZ> insertedOrigins = new List<XYZ>();

                       int i = 1;

                       foreach (var item in sortedDistances)
                       {
                           if (!CheckIfIsInserted(item.Key, insertedOrigins))
                           {
                               List<XYZ> origins = new List<XYZ>();
                               origins.Add(item.Key);

                               insertedOrigins.Add(item.Key);


                               foreach (var item2 in sortedDistances)
                               {
                                   if (!CheckIfIsInserted(item2.Key, origins) && !CheckIfIsInserted(item2.Key, insertedOrigins))
                                   {
                                       if (Math.Abs(item.Value - item2.Value) < 0.0001)
                                       {
                                           origins.Add(item2.Key);
                                           insertedOrigins.Add(item2.Key);
                                       }
                                   }
                               }

                               orderedOrigins.Add(i, origins);
                               i++;
                           }

                       }
                   }


               }
               catch
               {

               }
           }







           // On the start element only, every non-logical piping or HVAC connector lying strictly
           // between the start origin and the far end is followed as a branch. For a fitting,
           // distFromCordToEnd stays 0, so no connector passes and this loop adds nothing.
           if (firstConnector)
           {
               var distFromCordToEnd = 0.0;

               if (e.Element is MEPCurve)
               {
                   var pipe = (MEPCurve)e.Element;
                   LocationCurve kri = pipe.Location as LocationCurve;
                   distFromCordToEnd = kri.Curve.Length;
               }

               foreach (Connector c in cm.Connectors)
               {


                   if (firstConnector && c.Origin.DistanceTo(connectorToGoFrom.Origin) > 0.001 && c.Origin.DistanceTo(connectorToGoFrom.Origin) < distFromCordToEnd && c.ConnectorType != ConnectorType.Logical)

                   {
                       if (c.Domain == Domain.DomainPiping || c.Domain == Domain.DomainHvac)
                       {
                           foreach (Connector cc in c.AllRefs)
                           {
                               if (cc.ConnectorType != ConnectorType.Logical)
                               {
                                   SystemTreeElement child = new SystemTreeElement(cc.Owner);
                                   if (this.BuildSystemTree(cc, child, visited, elements, leaves, false))
                                   {
                                       if (orderedOrigins != null)
                                       {
                                           // Tags the child with the number of the tap group whose
                                           // origin matches the connector it hangs from.
                                           SetAdditionalInfoForTreeElement(c, ref child, orderedOrigins);
                                       }


                                       e.AddChild(child);
                                       leaves.Remove(e.Id);
                                   }
                               }
                           }

                       }


                   }
               }
           }




           // On later elements every connector is followed, and the one leading back is rejected
           // by the visited check. On the start element only the connector at the start origin is
           // followed, stopping after the first piping or HVAC one.
           foreach (Connector Connect2or in cm.Connectors)
           {

               if (!firstConnector || Connect2or.Origin.DistanceTo(connectorToGoFrom.Origin) <= 0.001)
               {
                   if (Connect2or.ConnectorType != ConnectorType.Logical)
                   {
                       if (Connect2or.Domain == Domain.DomainPiping || Connect2or.Domain == Domain.DomainHvac)
                       {
                           foreach (Connector cc in Connect2or.AllRefs)
                           {
                               if (cc.ConnectorType != ConnectorType.Logical)
                               {
                                   SystemTreeElement child = new SystemTreeElement(cc.Owner);
                                   if (this.BuildSystemTree(cc, child, visited, elements, leaves, false))
                                   {
                                       if (orderedOrigins != null)
                                       {
                                           SetAdditionalInfoForTreeElement(Connect2or, ref child, orderedOrigins);
                                       }


                                       e.AddChild(child);
                                       leaves.Remove(e.Id);
                                   }
                               }
                           }

                           if (firstConnector)
                           {
                               break;
                           }
                       }
                   }
               }

           }





           return true;
       }
       /// <summary>
       /// Scans every group, and for any stored origin within 0.001 of c's origin marks the child
       /// as directly connected and gives it that group's number. If several match, the last one
       /// scanned wins. Exceptions are swallowed, leaving the child as it was.
       /// </summary>
       public void SetAdditionalInfoForTreeElement(Connector c, ref SystemTreeElement child, Dictionary<int, List<XYZ>> orderedOrigins)
       {
           try
           {
               foreach (var item in orderedOrigins)
               {
                   if (item.Value != null)
                   {
                       foreach (var innerItem in item.Value)
                       {
                           if (innerItem.DistanceTo(c.Origin) < 0.001)
                           {
                               child.directConnectionToPipe = true;
                               child.orderNumber = item.Key;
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
       /// Two points count as the same when their hash codes are equal; the whole list is always
       /// scanned.
       /// </summary>
       private bool CheckIfIsInserted(XYZ origin, List<XYZ> alreadyInserted)
       {
           bool value = false;

           foreach (XYZ item in alreadyInserted)
           {
               if (item.GetHashCode() == origin.GetHashCode())
               {
                   value = true;
               }
           }
           return value;
       }

       /// <summary>
       /// For each element, builds a line tree downstream from it with BuildLine. If BuildLine set
       /// a connector on the root, CalculateSupplyLine computes the line drop, which is copied back
       /// to the element.
       /// </summary>
       public void SetLineDrop(List<SystemTreeElement> elements)
       {
           foreach (var item in elements)
           {
               var li = BuildLine(item.Element);

               if (li.ConnectorIn != null || li.ConnectorOut != null)
               {
                   CalculateSupplyLine(li, false);
                   item.TotalLineDrop = li.TotalLineDrop;
               }


           }

       }

       /// <summary>
       /// Uses a fresh visited list, so each call walks independently of the main tree walk.
       /// </summary>
       public SystemTreeElement BuildLine(Element eSystem)
       {
           var visited = new List<ElementId>();
           var SystemTreeElement = new SystemTreeElement(eSystem);


           BuildLine(SystemTreeElement, visited);

           return SystemTreeElement;
       }


       /// <summary>
       /// Walks away from the start along the tags made by BuildSystemTree: it leaves e through its
       /// IN-tagged connectors and enters neighbours whose matching connector is tagged OUT.
       /// Returns false for elements already visited, absent from elementConnectors, lacking a
       /// classification value, or lacking connectors.
       /// </summary>
       private bool BuildLine(SystemTreeElement e, List<ElementId> visited)
       {
           if (visited.Contains(e.Id))
               return false;




           // Elements that BuildSystemTree never reached have no tags and end the line here.
           if (!elementConnectors.ContainsKey(e.Id.IntegerValue))
           {
               return false;
           }


           string systemType = e.Element.get_Parameter(BuiltInParameter.RBS_SYSTEM_CLASSIFICATION_PARAM).AsString();

           if (systemType == null)
               return false;


           ConnectorManager cm = null;



           visited.Add(e.Id);

           if (e.Element is MEPCurve)
           {
               var pipe = (MEPCurve)e.Element;
               cm = pipe.ConnectorManager;
           }
           if (e.Element is FamilyInstance)
           {
               var familyInstance = (FamilyInstance)e.Element;
               cm = familyInstance.MEPModel.ConnectorManager;
           }

           if (cm == null)
           {
               return false;
           }

           var parameter = e.Element.get_Parameter(SystemGlobalParameters.PressureDrop_ParameterName);

           if (parameter != null)
           {
               e.PressureDrop = parameter.AsDouble();
           }

           // Pipe flow is read first and duct flow only when no pipe flow parameter exists; the
           // value is stored in Velocity.
           parameter = e.Element.get_Parameter(BuiltInParameter.RBS_PIPE_FLOW_PARAM);


           if (parameter == null)
           {
               parameter = e.Element.get_Parameter(BuiltInParameter.RBS_DUCT_FLOW_PARAM);
           }

           if (parameter != null)
           {
               e.Velocity = parameter.AsDouble();
           }


           foreach (Connector Connect2or in cm.Connectors)
           {

               // Connectors whose origin has no tag within 0.0001 are ignored; the owner here is
               // e's element, which the check above guarantees is in the map.
               if (Connect2or.ConnectorType != ConnectorType.Logical && ContainsOrigin(Connect2or, elementConnectors[Connect2or.Owner.Id.IntegerValue]))
               {

                   if (Connect2or.Domain == Domain.DomainPiping || Connect2or.Domain == Domain.DomainHvac)
                   {
                       if (GetConnectorsDirection(Connect2or, elementConnectors[Connect2or.Owner.Id.IntegerValue]) == SystemTypeEnumeration.ConnectorFlowDirection.IN)
                       {

                           if (GetConnectorsDirection(Connect2or, elementConnectors[Connect2or.Owner.Id.IntegerValue]) == SystemTypeEnumeration.ConnectorFlowDirection.IN)
                           {
                               e.ConnectorIn = Connect2or;
                           }
                           else
                           {
                               e.ConnectorOut = Connect2or;
                           }

                           foreach (Connector cc in Connect2or.AllRefs)
                           {
                               if (cc.ConnectorType != ConnectorType.Logical && elementConnectors.ContainsKey(cc.Owner.Id.IntegerValue) && ContainsOrigin(cc, elementConnectors[cc.Owner.Id.IntegerValue]))
                               {
                                   if (cc.Domain == Domain.DomainPiping || cc.Domain == Domain.DomainHvac)
                                   {

                                       // Only a neighbour entered through its OUT-tagged connector
                                       // is followed, so the walk cannot turn back toward the
                                       // start, where neighbours are tagged IN.
                                       if (GetConnectorsDirection(cc, elementConnectors[cc.Owner.Id.IntegerValue]) == (SystemTypeEnumeration.ConnectorFlowDirection.OUT))
                                       {

                                           SystemTreeElement child = new SystemTreeElement(cc.Owner);

                                           if (GetConnectorsDirection(cc, elementConnectors[cc.Owner.Id.IntegerValue]) == (SystemTypeEnumeration.ConnectorFlowDirection.OUT))
                                           {
                                               child.ConnectorOut = cc;
                                           }
                                           else
                                           {
                                               child.ConnectorIn = cc;
                                           }




                                           if (child.ConnectorOut != null)
                                           {

                                               if (this.BuildLine(child, visited))
                                               {
                                                   e.AddChild(child);

                                               }
                                           }


                                           if (child.ConnectorOut == null && child.ConnectorIn != null)
                                           {

                                               if (this.BuildLine(child, visited))
                                               {
                                                   e.AddChild(child);

                                               }
                                           }


                                       }


                                   }
                               }

                           }


                       }

                   }

               }
           }


           return true;
       }







       /// <summary>
       /// True when a tag for c's origin exists, whatever its direction.
       /// </summary>
       private bool ContainsOrigin(Connector c, Dictionary<XYZ, SystemTypeEnumeration.ConnectorFlowDirection> cElementConnectors)
       {
           SystemTypeEnumeration.ConnectorFlowDirection cElementConnectorDirection = GetConnectorsDirection(c, cElementConnectors);

           if (cElementConnectorDirection == SystemTypeEnumeration.ConnectorFlowDirection.NONE)
           {
               return false;
           }
           else
           {
               return true;
           }
       }
       /// <summary>
       /// Linear scan with a 0.0001 tolerance that returns the first matching tag, or NONE.
       /// Example: a connector at (1, 0, 0) matches a key at (1.00005, 0, 0).
       /// </summary>
       private SystemTypeEnumeration.ConnectorFlowDirection GetConnectorsDirection(Connector c, Dictionary<XYZ, SystemTypeEnumeration.ConnectorFlowDirection> cElementConnectors)
       {
           foreach (var item in cElementConnectors)
           {
               if (item.Key.DistanceTo(c.Origin) < 0.0001)
               {

                   return item.Value;
               }
           }

           return SystemTypeEnumeration.ConnectorFlowDirection.NONE;

       }
       #endregion

       #region[BALANCE]
       public SystemTreeElement GetBalanceTreeReturn()
       {
           return this.teReturn;
       }
       public SystemTreeElement GetBalanceTreeSuply()
       {
           return this.teSupply;
       }

       /// <summary>
       /// Requires leavesSupply and leavesReturn to be filled with matching ids. It computes line
       /// drops for both sides, finds the largest supply pressure drop plus both line drops over
       /// all pairs, and gives each pair the difference from that maximum. Example: pair totals 10
       /// and 14 give a maximum of 14, so the pairs get 4 and 0.
       /// </summary>
       public void BalanceSystem2()
       {
           var supplyElements = new List<SystemTreeElement>();
           var returnElements = new List<SystemTreeElement>();

           supplyElements.AddRange(this.leavesSupply.Values);
           SetLineDrop(supplyElements, new TreeWalkDirection(TreeWalkDirection.Direction.Supply));

           returnElements.AddRange(this.leavesReturn.Values);
           SetLineDrop(returnElements, new TreeWalkDirection(TreeWalkDirection.Direction.Return));

           double pressureDropMax = 0.0;



           // The supply element's own PressureDrop is counted once per pair; the return element's
           // PressureDrop is not added.
           foreach (var supply in this.leavesSupply.Values)
           {
               var _return = this.leavesReturn[supply.Id];
               var pd = supply.PressureDrop + supply.TotalLineDrop + _return.TotalLineDrop;

               if (pd > pressureDropMax)
               {
                   pressureDropMax = pd;
               }
           }

           foreach (var supply in this.leavesSupply.Values)
           {
               var _return = this.leavesReturn[supply.Id];

               var PressureDropB_SupplyParameter = supply.Element.get_Parameter(SystemGlobalParameters.PressureDropB_ParameterName);
               var PressureDropB_ReturnParameter = _return.Element.get_Parameter(SystemGlobalParameters.PressureDropB_ParameterName);

               var pressureDrop = supply.PressureDrop + supply.TotalLineDrop + _return.TotalLineDrop;
               supply.PressureDropB = pressureDropMax - pressureDrop;
               _return.PressureDropB = pressureDropMax - pressureDrop;

               // Every pair is reset to balanced but not optimized, so the final loop considers
               // all pairs.
               supply.Balanced = true;
               _return.Balanced = true;

               supply.Optimized = false;
               _return.Optimized = false;


               // Parameter.Set changes the model, so this needs an open Revit transaction; the
               // value is written only when the supply element has the parameter.
               if (PressureDropB_SupplyParameter != null)
               {
                   PressureDropB_SupplyParameter.Set(pressureDropMax - pressureDrop);
                   PressureDropB_ReturnParameter.Set(pressureDropMax - pressureDrop);

               }
           }

           // Supply leaves are grouped by their parent's id, so every leaf must have a parent.
           // Leaves sharing a parent form one set for BalanceSet.
           var pressureDropBForAllSegments = new Dictionary<ElementId, List<SystemTreeElement>>();
           foreach (var supply in this.leavesSupply.Values)
           {
               SystemTreeElement elementsupplyParent = supply.Parent;

               if (!pressureDropBForAllSegments.ContainsKey(elementsupplyParent.Id))
               {
                   pressureDropBForAllSegments.Add(elementsupplyParent.Id, new List<SystemTreeElement>());
               }

               pressureDropBForAllSegments[elementsupplyParent.Id].Add(supply);
           }

           var pressureDropBForAllSegmentsReturn = new Dictionary<ElementId, List<SystemTreeElement>>();
           foreach (var retturn in this.leavesReturn.Values)
           {
               SystemTreeElement elementReturnParent = retturn.Parent;

               if (!pressureDropBForAllSegmentsReturn.ContainsKey(elementReturnParent.Id))
               {
                   pressureDropBForAllSegmentsReturn.Add(elementReturnParent.Id, new List<SystemTreeElement>());
               }

               pressureDropBForAllSegmentsReturn[elementReturnParent.Id].Add(retturn);
           }

           // For each pair still marked not optimized on both sides, the smaller of its supply or
           // return sibling set is passed to BalanceSet; on a tie the return set is used.
           foreach (var supply in this.leavesSupply.Values)
           {
               var supplyElements2 = pressureDropBForAllSegments[supply.Parent.Id];
               var returnEl = this.leavesReturn[supply.Id];
               var returnElements2 = pressureDropBForAllSegmentsReturn[returnEl.Parent.Id];

               if (!supply.Optimized && !returnEl.Optimized)
               {

                   if (supplyElements2.Count < returnElements2.Count)
                   {
                       BalanceSet(supplyElements2);
                   }
                   else
                   {
                       BalanceSet(returnElements2);
                   }
               }
           }
       }

       #endregion
   }


}
