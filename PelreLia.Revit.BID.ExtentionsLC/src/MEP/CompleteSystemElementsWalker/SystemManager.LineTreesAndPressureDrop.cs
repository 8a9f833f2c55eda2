/*
 * Builds trees of connected Revit MEP elements by following their piping and HVAC connectors, and
 * sums fitting pressure drops along them. BuildLineTree walks from a start element with
 * BuildSystemTree. Unless SelectOnlyInModel or DesignPointMode is set, SetLineDrop then builds,
 * for every element reached, a second tree with BuildLine using the opposite connector pairing,
 * and adds the fitting drops down its first-child chain into TotalLineDrop. Each fitting drop is a
 * loss coefficient, chosen from the fitting's part type and geometry, times the velocity pressure.
 * Pipes use the piping system type's fluid density and ducts use the document's air density.
 * BuildLineTree sets _systemTypeEnum, which picks the pipe or duct formulas, so it must run before
 * the Calculate methods, and duct drops also need _commandData from the command-data constructor.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using PelreLia.Revit.BID.ExtentionsLC.Common;

namespace PelreLia.Revit.BID.ExtentionsLC.MEP.CompleteSystemElementsWalker
{
    public partial class SystemManager
    {
        /// <summary>
        /// Maps each element integer id to its connector origins and their flow direction. While it
        /// is empty, GetVelocityFromAnyNearestElementToInConnector goes by each connector's own
        /// Direction; once filled, it decides which neighbour connectors count as outlets.
        /// </summary>
        public Dictionary<int, Dictionary<XYZ, SystemTypeEnumeration.ConnectorFlowDirection >> elementConnectors = new Dictionary<int,Dictionary<XYZ, SystemTypeEnumeration.ConnectorFlowDirection>>();

        #region ===Property Members===
        /// <summary>
        /// Defaults to Other, under which the Calculate methods compute no fitting drops;
        /// BuildLineTree sets it from the start element's category.
        /// </summary>
        private SystemTypeEnumeration.SystemType _systemTypeEnum = SystemTypeEnumeration.SystemType.Other;

        public bool calculatePreasuseDrop = true;

        public bool calculateFittingsPreasureDrop = true;
        #endregion

        #region ===Initialized===
        /// <summary>
        /// Leaves _commandData null, so UpdatePressureDropForDuctFitting returns without computing
        /// duct fitting drops for an instance made this way.
        /// </summary>
        public SystemManager()
        {
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="commandData"></param>
        public SystemManager(ExternalCommandData commandData)
        {
            // _commandData is what UpdatePressureDropForDuctFitting checks before it works, and
            // the elbow routine uses it to create lines.
            this._commandData = commandData;
            this._uidoc = new UIDocument(commandData.Application.ActiveUIDocument.Document);

            _appCreation = commandData.Application.ActiveUIDocument.Document.Application.Create;
            // _applicationServices is passed by ref to MyGeometry.MakeLineUnbound in the elbow
            // calculation.
            _applicationServices = this._uidoc.Application.Application;
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="calculatePreasuseDrop"></param>
        /// <param name="calculateFittingsPreasureDrop"></param>
        public SystemManager(bool calculatePreasuseDrop, bool calculateFittingsPreasureDrop)
        {
            // Like the parameterless constructor, this leaves _commandData unset, so duct fitting
            // drops are skipped for such an instance.
            this.calculatePreasuseDrop = calculatePreasuseDrop;
            this.calculateFittingsPreasureDrop = calculateFittingsPreasureDrop;
        }
        #endregion

        #region ===Build elements tree===
        /// <summary>
        /// Build element tree from system element 
        /// </summary>
        /// <param name="eSystem">System element</param>
        /// <param name="direction">Work mode - Supply or return</param>
        /// <param name="SelectOnlyInModel">Select only elements contained in model</param>
        /// <returns - system element of type: SystemTreeElement"></returns>
        public SystemTreeElement BuildLineTree(Element eSystem, TreeWalkDirection.Direction direction, bool SelectOnlyInModel, bool DesignPointMode = false)
        {
            // visited is shared by the whole walk, so an element reachable by several paths
            // appears once, under the first parent that reached it.
            List<ElementId> visited = new List<ElementId>();
            // Each visited element is added here and removed once one of its children is accepted,
            // so at the end it maps ids to the tree's leaf nodes.
            Dictionary<ElementId, SystemTreeElement> leaves = new Dictionary<ElementId, SystemTreeElement>();
            SystemTreeElement te = new SystemTreeElement(eSystem);
            // Receives every accepted node in visit order (pre-order); SetLineDrop later iterates
            // it.
            List<SystemTreeElement> elements = new List<SystemTreeElement>();
            Parameter prm = eSystem.get_Parameter(BuiltInParameter.RBS_SYSTEM_CLASSIFICATION_PARAM);


            // Must run before SetLineDrop because it fixes _systemTypeEnum, which picks the pipe
            // or duct formula.
            SetSystemTypeEnumeration(eSystem);

            bool checkSystemClasification = false;

            // Classification filtering is switched on only when the start element's own
            // classification contains the return or supply marker. Otherwise connected elements
            // are accepted whatever their classification text says.
            if (prm != null)
            {
                if (prm.AsString().IndexOf(SystemGlobalParameters.returnDirection) >= 0 || prm.AsString().IndexOf(SystemGlobalParameters.supplyDirection) >= 0)
                {
                    checkSystemClasification = true;
                }
            }


            BuildSystemTree(new TreeWalkDirection(direction), te, visited, elements, leaves, checkSystemClasification);
            // Line drops are computed only for a full analysis; with either flag set, the tree is
            // returned with TotalLineDrop untouched.
            if (SelectOnlyInModel == false && DesignPointMode == false)
            {
                SetLineDrop(elements, new TreeWalkDirection(direction));
            }
            return te;
        }

        /// <summary>
        /// Recursive depth-first walk that adds e and its downstream neighbours. It returns false
        /// when e is rejected (already visited, no classification parameter, wrong classification
        /// or no connector manager), so the caller does not attach it.
        /// </summary>
        private bool BuildSystemTree(TreeWalkDirection d, SystemTreeElement e, List<ElementId> visited, List<SystemTreeElement> elements, Dictionary<ElementId, SystemTreeElement> leaves, bool checkSystemClasification)
        {
            if (visited.Contains(e.Id))
            {
                return false;
            }

            Parameter presetSystemClasification = e.Element.get_Parameter(BuiltInParameter.RBS_SYSTEM_CLASSIFICATION_PARAM);
            if (presetSystemClasification == null)
            {
                return false;
            }
            

            // With filtering on, an empty classification or one not containing d.GetDirection()
            // rejects the element.
            if (checkSystemClasification == true)
            {
                string strSC = presetSystemClasification.AsString();
                if (string.IsNullOrEmpty(strSC) || (!string.IsNullOrEmpty(strSC) && strSC.IndexOf(d.GetDirection()) < 0))
                {
                    return false;
                }
            }

            ConnectorManager connectormanager  = null;
            // The element is marked visited before the connector manager check, so one without a
            // manager is not retried from another path either.
            visited.Add(e.Id);

            if (e.Element is MEPCurve)
            {
                MEPCurve ductType = e.Element as MEPCurve;
                connectormanager = ductType.ConnectorManager;
            }


            if (e.Element is FamilyInstance)
            {
                FamilyInstance fi = e.Element as FamilyInstance;
                connectormanager = fi.MEPModel.ConnectorManager;
            }

            
            if (connectormanager == null)
            {
                return false;
            }
            

            // GetElementsPreasureDrop runs on each accepted element before its children are
            // walked.
            GetElementsPreasureDrop(d, e, connectormanager);

            
            elements.Add(e);
            leaves.Add(e.Id, e);
            foreach (Connector connector in connectormanager.Connectors)
            {
                // Logical connectors are skipped both on e and on the neighbour side.
                if (connector.ConnectorType == Autodesk.Revit.DB.ConnectorType.Logical)
                {
                    continue;
                }
                
                if (connector.Domain == Domain.DomainPiping || connector.Domain == Domain.DomainHvac)
                {
                    // Only connectors matching the walk's outflow are followed, and only into
                    // neighbour connectors matching its inflow, so the tree grows along the walk
                    // direction. The neighbour connector's domain is not checked.
                    if (connector.Direction == d.GetFlowOut())
                    {
                        foreach (Connector refConnector in connector.AllRefs)
                        {
                            if (refConnector.ConnectorType == Autodesk.Revit.DB.ConnectorType.Logical)
                            {
                                continue;
                            }
                            
                            if (refConnector.Direction == d.GetFlowIn())
                            {
                                SystemTreeElement child = new SystemTreeElement(refConnector.Owner);
                                // A neighbour that is already visited or rejected returns false
                                // and is not attached, which also stops cycles.
                                if (BuildSystemTree(d, child, visited, elements, leaves, checkSystemClasification))
                                {
                                    e.AddChild(child);
                                    leaves.Remove(e.Id);
                                }
                            }
                        }
                    }
                }

            }
            // Returns true even with no accepted children, because e itself belongs to the tree.
            return true;
        }

        /// <summary>
        /// For each element of the walk, builds a separate line tree with BuildLine and copies the
        /// summed drop of its first-child chain into the element's TotalLineDrop.
        /// </summary>
        public void SetLineDrop(List<SystemTreeElement> elements,TreeWalkDirection direction)
        {
            foreach (SystemTreeElement te in elements)
            {
                SystemTreeElement w = BuildLine(te.Element, direction);
                // w gets ConnectorIn (supply) or ConnectorOut (return) only when the start element
                // has a connector matching the walk's inflow; without one, TotalLineDrop is left
                // unchanged.
                if (w.ConnectorIn != null || w.ConnectorOut != null)
                {
                    if (direction.WalkDirection == TreeWalkDirection.Direction.Supply)
                    {
                        // stop is false, so the sum runs to the end of the chain without halting
                        // at elements carrying the PressureDropB parameter.
                        CalculateSupplyLine(w, false);
                    }
                    else
                    {
                        CalculateReturnLine(w, false);
                    }
                    te.TotalLineDrop = w.TotalLineDrop;
                }
            }
        }

        public SystemTreeElement BuildLine(Element eSystem, TreeWalkDirection direction)
        {
            // A fresh visited list per call gives each element in SetLineDrop an independent tree.
            List<ElementId> visited = new List<ElementId>();
            SystemTreeElement te = new SystemTreeElement(eSystem);
            BuildLine(te, visited, direction);
            return te;
        }

        /// <summary>
        /// Mirror of BuildSystemTree: follows e's connectors matching the walk's inflow to
        /// neighbour connectors matching its outflow. On each node it records the two connectors
        /// the line passes through.
        /// </summary>
        private bool BuildLine(SystemTreeElement e, List<ElementId> visited, TreeWalkDirection direction)
        {
            if (visited.Contains(e.Id))
            {
                return false;
            }

            Parameter prm = e.Element.get_Parameter(BuiltInParameter.RBS_SYSTEM_CLASSIFICATION_PARAM);
            if (prm == null)
            {
                return false;
            }

            string strSC = prm.AsString();
            // Unlike BuildSystemTree with filtering on, an empty classification is accepted here;
            // only a non-empty one lacking the direction text rejects the element.
            if (!string.IsNullOrEmpty(strSC) && strSC.IndexOf(direction.GetDirection()) < 0)
            {
                return false;
            }

            ConnectorManager connectormanager = null;
            visited.Add(e.Id);

            if (e.Element is MEPCurve )
            {
                MEPCurve ductType = e.Element as MEPCurve;
                connectormanager = ductType.ConnectorManager;
            }

            if (e.Element is FamilyInstance )
            {
                FamilyInstance fi = e.Element as FamilyInstance;
                connectormanager = fi.MEPModel.ConnectorManager;
            }

            
            if (connectormanager == null)
            {
                return false;
            }

            GetElementsPreasureDrop(direction, e, connectormanager);
            

            // Duct velocity is tried first, then pipe velocity. An element with neither keeps its
            // default Velocity, which the Calculate methods later fill from neighbours.
            Parameter velocityParameter = e.Element.get_Parameter(BuiltInParameter.RBS_DUCT_VELOCITY_PARAM);
            if (velocityParameter == null)
                velocityParameter = e.Element.get_Parameter(BuiltInParameter.RBS_PIPE_VELOCITY_PARAM);

            if (velocityParameter != null)
            {
                e.Velocity = velocityParameter.AsDouble();
            }

            foreach (Connector connector in connectormanager.Connectors)
            {
                if (connector.ConnectorType == Autodesk.Revit.DB.ConnectorType.Logical)
                {
                    continue;
                }
                
                if (connector.Domain == Domain.DomainPiping || connector.Domain == Domain.DomainHvac)
                {
                    if (connector.Direction == direction.GetFlowIn())
                    {
                        // For supply the matching connector becomes the node's ConnectorIn, and
                        // for return its ConnectorOut; if several match, the last one enumerated
                        // wins.
                        if (direction.WalkDirection == TreeWalkDirection.Direction.Supply)
                        {
                            e.ConnectorIn = connector;
                        }
                        else
                        {
                            e.ConnectorOut = connector;
                        }

                        foreach (Connector refConnector in connector.AllRefs)
                        {
                            if (refConnector.ConnectorType == Autodesk.Revit.DB.ConnectorType.Logical)
                            {
                                continue;
                            }

                            if (refConnector.Domain == Domain.DomainPiping || refConnector.Domain == Domain.DomainHvac)
                            {
                                if (refConnector.Direction == direction.GetFlowOut())
                                {
                                    // The neighbour's connector becomes the child's other end.
                                    // After the child's own loop, a fitting node therefore has
                                    // both ConnectorIn and ConnectorOut, which both pressure drop
                                    // methods require; the start node gets only one end.
                                    SystemTreeElement child = new SystemTreeElement(refConnector.Owner);
                                    if (direction.WalkDirection == TreeWalkDirection.Direction.Supply)
                                    {
                                        child.ConnectorOut = refConnector;
                                    }
                                    else
                                    {
                                        child.ConnectorIn = refConnector;
                                    }

                                    if (BuildLine(child, visited, direction))
                                    {
                                        e.AddChild(child);
                                    }
                                }

                            }
                        }
                    }

                }

            }

            return true;
        }

        #endregion

        #region ===Calculate preasure and pressure drop===
        /// <summary>
        /// Walks only the first-child chain. It fills a missing velocity from the parent, computes
        /// the node's fitting drop if it is still zero, recurses into Childs[0], and then sums the
        /// chain below into TotalLineDrop, so each total includes the child drops computed beneath
        /// it.
        /// </summary>
        public void CalculateSupplyLine(SystemTreeElement te, bool stop)
        {
            // Velocity is inherited top-down: the parent is processed first, so a run of
            // zero-velocity nodes gets the nearest non-zero ancestor's velocity.
            if (te.Velocity == 0)
            {
                if (te.Parent != null)
                    te.Velocity = te.Parent.Velocity;
            }

            // A zero drop is recomputed on every call and a non-zero one is kept; with
            // _systemTypeEnum Other, no formula runs.
            if (te.PressureDrop == 0)
            {
                if (_systemTypeEnum == SystemTypeEnumeration.SystemType.Pipes)
                {
                    UpdatePressureDrop(te);
                }
                else if (_systemTypeEnum == SystemTypeEnumeration.SystemType.Ducts)
                {
                    UpdatePressureDropForDuctFitting(te);
                }
            }

            if (te.Childs.Count > 0)
            {
                CalculateSupplyLine(te.Childs[0], stop);
            }
            {
                UpdateTotalLineDrop(te, stop);
            }

        }

        /// <summary>
        /// Same as CalculateSupplyLine, except that a missing velocity comes from the first
        /// descendant on the first-child chain that has one.
        /// </summary>
        public void CalculateReturnLine(SystemTreeElement te, bool stop)
        {
            if (te.Velocity == 0)
            {
                SystemTreeElement parentChild = te;
                // Example: te(0)→A(0)→B(3.2) gives te 3.2; if the chain ends without a velocity,
                // te keeps 0.
                while (parentChild.Velocity == 0)
                {
                    if (parentChild.Childs.Count <= 0)
                        break;
                    parentChild = parentChild.Childs[0];
                }
                te.Velocity = parentChild.Velocity;
            }

            if (te.PressureDrop == 0)
            {
                if (_systemTypeEnum == SystemTypeEnumeration.SystemType.Pipes)
                {
                    UpdatePressureDrop(te);
                }
                else if (_systemTypeEnum == SystemTypeEnumeration.SystemType.Ducts)
                {
                    UpdatePressureDropForDuctFitting(te);
                }
            }
            if (te.Childs.Count > 0)
            {
                CalculateReturnLine(te.Childs[0], stop);
            }

            {
                UpdateTotalLineDrop(te, stop);
            }
        }

        /// <summary>
        /// Sums PressureDrop of the nodes below te on the first-child chain, excluding te itself.
        /// Example: te→A(10)→B(5)→C(3) gives 18; with stop set and B carrying the PressureDropB
        /// parameter, the loop breaks before adding B and gives 10.
        /// </summary>
        public void UpdateTotalLineDrop(SystemTreeElement te, bool stop)
        {
            SystemTreeElement child = te;
            double TotalResult = 0;
            while (child.Childs.Count > 0)
            {
                child = child.Childs[0];
                if (stop)
                {
                    if (child.Element != null)
                    {
                        if (child.Element.get_Parameter(SystemGlobalParameters.PressureDropB_ParameterName) != null)
                        {
                            break;
                        }
                    }
                }
                TotalResult = TotalResult + child.PressureDrop;
            }
            te.TotalLineDrop = TotalResult;
        }

        /// <summary>
        /// Pipe fitting drop: chooses a loss coefficient K from the fitting's part type and
        /// geometry, then multiplies it by the velocity pressure. Non-fittings, and nodes lacking
        /// either connector, are left unchanged.
        /// </summary>
        public void UpdatePressureDrop(SystemTreeElement te)
        {
            FamilyInstance fi = te.Element as FamilyInstance;
            if (te.ConnectorIn == null || te.ConnectorOut == null)
                return;

            if (fi != null)
            {
                MechanicalFitting mf = fi.MEPModel as MechanicalFitting;
                PipingSystem ps;
                if (te.ConnectorIn != null)
                {
                    ps = te.ConnectorIn.MEPSystem as PipingSystem;
                }
                else 
                {
                    ps = te.ConnectorOut.MEPSystem as PipingSystem;
                }

                

                
                // Part types other than elbow, transition and tee keep K = 0 and so get a zero
                // drop.
                double K = 0;

                if (mf != null)
                {
                    if (mf.PartType == PartType.Elbow)
                    {
                        Parameter param1 = fi.get_Parameter(SystemGlobalParameters.CenterRadius_ParameterName);
                        Parameter param2 = fi.get_Parameter(SystemGlobalParameters.NominalDiameter_ParameterName);
                        if (param1 != null && param2 != null)
                        {
                            // Nominal diameter over centre radius, times 10, truncated: e.g. 0.1 /
                            // 0.15 × 10 = 6.67 → 6 gives K = 1. The ranges overlap at 7, where the
                            // later test wins and K = 0.35.
                            int result = (int)(param2.AsDouble() / param1.AsDouble() * 10);
                            if (result <= 7)
                            {
                                K = 1;
                            }
                            if (result >= 7 && result < 15)
                            {
                                K = 0.35;
                            }
                            if (result >= 15 && result < 25)
                            {
                                K = 0.2;
                            }
                            if (result >= 25)
                            {
                                K = 0.15;
                            }
                        }
                        else
                        {
                            // Without both parameters, a fixed K = 0.7 is used.
                            K = 0.7;
                        }
                    }

                    if (mf.PartType == PartType.Transition)
                    {
                        // K = 0.5 when the outlet diameter is smaller than the inlet; otherwise,
                        // equal diameters included, K = 1.
                        double y1 = this.GetDiameter(te.ConnectorOut);
                        double y2 = GetDiameter(te.ConnectorIn);
                            
                        if (y1 < y2)
                        {
                            K = 0.5;
                        }
                        else
                        {
                            K = 1;
                        }
                    }

                    if (mf.PartType == PartType.Tee)
                    {
                        int countInConnectors = 0;
                        int countOutConnectors = 0;
                        // Connector angles in radians are scaled by 100 and truncated, so a right
                        // angle (π/2 ≈ 1.5708) becomes 157 and a straight connection 0. Other
                        // angles match none of the cases below and leave K = 0.
                        int angleIn = (int)(te.ConnectorIn.Angle * 100);
                        int angleOut = (int)(te.ConnectorOut.Angle * 100);
                        Parameter param1 = fi.get_Parameter(SystemGlobalParameters.CenterRadius_ParameterName);
                        Parameter param2 = fi.get_Parameter(SystemGlobalParameters.NominalDiameter_ParameterName);

                        // Only piping connectors are counted, which tells a splitting tee (1 in, 2
                        // out) from a combining tee (2 in, 1 out).
                        foreach (Connector con in mf.ConnectorManager.Connectors)
                        {
                            if (con.Domain == Domain.DomainPiping)
                            {
                                if (con.Direction == FlowDirectionType.In)
                                {
                                    countInConnectors++;
                                }
                                if (con.Direction == FlowDirectionType.Out)
                                {
                                    countOutConnectors++;
                                }
                            }
                        }


                        // The K table depends on whether the fitting has both centre radius and
                        // nominal diameter parameters. Within each table the combinations are
                        // mutually exclusive, so at most one assignment applies.
                        if (param1 != null && param2 != null)
                        {
                            if (countInConnectors == 1 && countOutConnectors == 2 && angleIn == 0 && angleOut == 157)
                            {
                                K = 1.9;
                            }
                            if (countInConnectors == 2 && countOutConnectors == 1 && angleIn == 157 && angleOut == 0)
                            {
                                K = 0.4;
                            }
                            if (countInConnectors == 1 && countOutConnectors == 2 && angleIn == 0 && angleOut == 0)
                            {
                                K = 0.3;
                            }
                            if (countInConnectors == 2 && countOutConnectors == 1 && angleIn == 0 && angleOut == 0)
                            {
                                K = 0.2;
                            }
                        }
                        else 
                        {
                            if (countInConnectors == 1 && countOutConnectors == 2 && angleIn == 0 && angleOut == 157)
                            {
                                K = 1.3;
                            }
                            if (countInConnectors == 2 && countOutConnectors == 1 && angleIn == 157 && angleOut == 0)
                            {
                                K = 0.9;
                            }
                            if (countInConnectors == 1 && countOutConnectors == 2 && angleIn == 0 && angleOut == 0)
                            {
                                K = 0.3;
                            }
                            if (countInConnectors == 2 && countOutConnectors == 1 && angleIn == 0 && angleOut == 0)
                            {
                                K = 0.6;
                            }
                            if (countInConnectors == 2 && countOutConnectors == 1 && angleIn == 0 && angleOut == 157)
                            {
                                K = 3;
                            }
                            if (countInConnectors == 1 && countOutConnectors == 2 && angleIn == 157 && angleOut == 0)
                            {
                                K = 1.5;
                            }
                        }
                    }








                    Parameter paramViscosity = null;
                    if (ps != null)
                    {
                        // The fluid density is a parameter of the piping system's type.
                        Element psType = ps.Document.GetElement(ps.GetTypeId());
                        paramViscosity = psType != null ? psType.get_Parameter(BuiltInParameter.RBS_PIPE_FLUID_DENSITY_PARAM) : null;
                    }

                    // Stays 0 when the system, its type or a double-valued density is missing, or
                    // when the unit conversion throws; that selects the fallback formula below.
                    double paramViscosityValue = 0;
                    if (paramViscosity != null)
                    {
                        if (paramViscosity.StorageType == StorageType.Double)
                        {
                            paramViscosityValue = paramViscosity.AsDouble();
                        }
                    }
                    try
                    {
                        paramViscosityValue = MyUnit.CovertFromAPI(DisplayUnitType.DUT_KILOGRAMS_PER_CUBIC_METER, paramViscosityValue);
                    }
                    catch
                    {
                        paramViscosityValue = 0;
                    }
                    double resultValue = 0;
                    // Velocity is in metres per second and density in kg/m³, so the result is in
                    // pascals.
                    double velocity = MyUnit.CovertFromAPI(DisplayUnitType.DUT_METERS_PER_SECOND, te.Velocity);
                    if (paramViscosityValue > 0)
                    {
                        // Example: K = 0.35, v = 2 m/s and density 1000 kg/m³ give 0.35 × 4 / 2 ×
                        // 1000 = 700 Pa.
                        resultValue = K * Math.Pow(velocity, 2) / 2 * paramViscosityValue;
                    }
                    else 
                    {
                        //in Pa 
                        const double g1 = 9.80;
                        // Without a density, the velocity head K·v²/(2g) in metres is converted at
                        // 9807 Pa per metre of water; K = 1 and v = 1 m/s give about 500 Pa.
                        resultValue = K * Math.Pow(velocity, 2) / (2 * g1) * 9807;
                    }
                    
                    // Converted back to API units before storing.
                    te.PressureDrop = MyUnit.CovertToAPI(resultValue, DisplayUnitType.DUT_PASCALS);
                }
            }
        }

        /// <summary>
        /// Duct fitting drop: dispatches on part type to the elbow, transition or tee routine, and
        /// each routine writes te.PressureDrop through DuctFittingPressureDrop.
        /// </summary>
        public void UpdatePressureDropForDuctFitting(SystemTreeElement te)
        {
            FamilyInstance fi = te.Element as FamilyInstance;
            // _commandData is null after the parameterless and flag constructors, so only an
            // instance built from command data computes duct drops.
            if (te.ConnectorIn == null || te.ConnectorOut == null || this._commandData == null)
                return;

            if (fi != null)
            {
                MechanicalFitting mf = fi.MEPModel as MechanicalFitting;
                if (mf != null)
                {
                    MechanicalSystem ps;
                    if (te.ConnectorIn != null)
                    {
                        ps = te.ConnectorIn.MEPSystem as MechanicalSystem;
                    }
                    else
                    {
                        ps = te.ConnectorOut.MEPSystem as MechanicalSystem;
                    }

                    const double g = 9.80;

                    if (mf.PartType == PartType.Elbow)
                    {
                        // Exceptions in each routine are swallowed, and te.PressureDrop keeps its
                        // previous value, which is zero when reached from the Calculate methods.
                        try
                        {
                            CalculatePreasureDropForElbow(te, g);
                        }
                        catch
                        {
                        }
                    }

                    if (mf.PartType == PartType.Transition)
                    {
                        try
                        {
                            CalculatePreasureDropForTransition(te, g);
                        }
                        catch
                        {
                        }
                    }

                    if (mf.PartType == PartType.Tee)
                    {
                        try
                        {
                            CalculatePreasureDropForTee(mf, te, te.ConnectorIn, te.ConnectorOut, g);
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Estimates the elbow's bend radius by extending the two connector axes and intersecting
        /// them. K then comes from that radius over the outlet diameter, scaled by the bend angle.
        /// </summary>
        private void CalculatePreasureDropForElbow(SystemTreeElement te, double g)
        {
            XYZ vectorIn = te.ConnectorIn.CoordinateSystem.BasisX;
            XYZ vectorOut = te.ConnectorOut.CoordinateSystem.BasisX;
            if (vectorIn != null && vectorOut != null)
            {
                // The points lie 5 internal length units (feet) along the inlet's BasisX and
                // against the outlet's BasisX. The lines through them and the connector origins
                // are made unbound, so the intersection may lie beyond either segment.
                XYZ p2 = te.ConnectorIn.CoordinateSystem.Origin + (5 * (vectorIn));
                XYZ p3 = te.ConnectorOut.CoordinateSystem.Origin + (5 * ((-vectorOut)));
                Line l1 = _commandData.Application.Application.Create.NewLineBound(p2, te.ConnectorIn.CoordinateSystem.Origin);
                Line l2 = _commandData.Application.Application.Create.NewLineBound(p3, te.ConnectorOut.CoordinateSystem.Origin);

                l1 = MyGeometry.MakeLineUnbound(ref this._applicationServices, l1);
                l2 = MyGeometry.MakeLineUnbound(ref this._applicationServices, l2);
                XYZ p4 = MyGeometry.GetLinesIntersectionPoint(l1, l2);
                double dist = 0;
                // If the lines do not intersect, dist stays 0.
                if (p4 != null)
                {
                    dist = p4.DistanceTo(te.ConnectorIn.CoordinateSystem.Origin);
                }
                
                double a = GetDiameter(te.ConnectorIn);
                double c = GetDiameter(te.ConnectorOut);
                // Example: dist 0.5 with outlet diameter 0.5 gives r2 = 1 and y2 = 0.2758; with a
                // 45° angle (π/4), K = 0.2758 × 0.5 = 0.1379.
                double r2 = dist / c;
                double y2 = 0.2758 / Math.Pow(r2, 2);
                double K = y2 * te.ConnectorIn.Angle / (Math.PI / 2);

                //pressure drop
                te.PressureDrop = DuctFittingPressureDrop(te, K);
            }
        }

        /// <summary>
        /// Derives a coefficient w from the taper angle and the ratio of the nearest upstream and
        /// downstream velocities. No drop is written when either velocity is missing.
        /// </summary>
        private void CalculatePreasureDropForTransition(SystemTreeElement te, double g)
        {
            if (te.ConnectorIn != null && te.ConnectorOut != null)
            {
                int id = te.Id.IntegerValue;
                double d1 = GetDiameter(te.ConnectorIn);
                double d2 = GetDiameter(te.ConnectorOut);
                double alfa = Math.PI / 2;
                // s1 is the length between the two connector origins and s2 the radial change, so
                // alfa = atan(s2/s1) is the taper half-angle. E.g. diameters 0.5 and 0.3 over 0.4
                // give atan(0.25) ≈ 0.245 rad; when the radii differ by 0.001 or less, alfa stays
                // π/2.
                double s1 = te.ConnectorIn.Origin.DistanceTo(te.ConnectorOut.Origin);
                //диаметр изменяется в пространстве
                double s2 = Math.Abs(d1 - d2) / 2;
                if (s2 > 0.001)
                    alfa = Math.Atan(s2 / s1);


                double w = 0;
                double v1 = 0;
                double v2 = 0;
                // v1 is the nearest non-zero velocity among te and its ancestors, falling back to
                // the element connected at the inlet connector.
                v1 = this.GetVelocityFromNearesParent(te);
                if (v1 < 0.0001)
                {
                    //get any element from connectorIn
                    v1 = this.GetVelocityFromAnyNearestElementToInConnector(te.ConnectorIn);
                }

                if (te.Childs != null && te.Childs.Count > 0)
                {
                    // v2 is the first positive velocity found depth-first under the first child.
                    v2 = this.GetVelocityFromNearesChild(te.Childs[0]);
                }
                if (v1 > 0 && v2 > 0)
                {
                    // Example: v1 = 4 and v2 = 2 give u = 2. At alfa = π/2, w = 0.415 × ln 2 −
                    // 0.0099 ≈ 0.278; at alfa ≈ 0.245, w = −0.5804 × 0.0906 + 0.6900 × 0.3010 −
                    // 0.00029 × 0.245 ≈ 0.155.
                    double u = v1 / v2;
                    //разширение потока

                    if (Math.Abs(alfa - Math.PI / 2) < 0.001)
                    {
                        w = 0.415 * Math.Log(u) - 0.0099;
                    }
                    else
                    {
                        w = -0.58038182760732 * Math.Pow(Math.Log10(u), 2) + 0.68996565826337 * Math.Log10(u) - 0.0002862281611 * alfa;
                    }
                    // A ratio within 0.001 of 1 overrides both formulas with w = 1.
                    if (Math.Abs(u - 1) < 0.001)
                    {
                        w = 1;
                    }

                    //pressure drop
                    te.PressureDrop = DuctFittingPressureDrop(te, w);
                }
            }
        }
        

        /// <summary>
        /// Reads a velocity from the element owning the connector. Failing that, it steps through
        /// the connected connectors to neighbouring elements and recurses from those whose
        /// connector counts as an outlet, returning the first velocity above 0.001; an exception
        /// ends the search with whatever was found.
        /// </summary>
        private double GetVelocityFromAnyNearestElementToInConnector(Connector connector)
        {
            double v1 = 0;


            try
            {

                if (connector.Owner != null)
                {
                    Parameter velocityParameter = connector.Owner.get_Parameter(BuiltInParameter.RBS_DUCT_VELOCITY_PARAM);
                    if (velocityParameter == null)
                        velocityParameter = connector.Owner.get_Parameter(BuiltInParameter.RBS_PIPE_VELOCITY_PARAM);

                    if (velocityParameter != null)
                    {
                        v1 = velocityParameter.AsDouble();
                    }

                    if (v1 < 0.001)
                    {
                        //not found velocity(diameter) in owner
                        if (connector.AllRefs != null && connector.AllRefs.Size > 0)
                        {
                            foreach (Connector childCon in connector.AllRefs)
                            {
                                if (childCon.Owner != null)
                                {
                                    // Connectors of the same owner are skipped, so the search
                                    // moves on to another element.
                                    if (childCon.Owner.Id.IntegerValue != connector.Owner.Id.IntegerValue)
                                    {
                                        Connector ConnectorOut = null;

                                        // With elementConnectors empty, a neighbour connector
                                        // counts as an outlet by its own Direction. Otherwise it
                                        // counts only when elementConnectors records its owner,
                                        // ContainsOrigin matches it against that owner's entries
                                        // and GetConnectorsDirection reports OUT.
                                        if (elementConnectors == null || (elementConnectors != null && elementConnectors.Count == 0) )
                                        {
                                            if (childCon.Direction == FlowDirectionType.Out)
                                            {
                                                ConnectorOut = childCon;
                                            }
                                        }
                                        else if (elementConnectors != null && elementConnectors.Count > 0)
                                        {
                                            if (elementConnectors.ContainsKey(childCon.Owner.Id.IntegerValue) &&
                                                ContainsOrigin(childCon, elementConnectors[childCon.Owner.Id.IntegerValue]) &&
                                                GetConnectorsDirection(childCon, elementConnectors[childCon.Owner.Id.IntegerValue]) == SystemTypeEnumeration.ConnectorFlowDirection.OUT)
                                                    ConnectorOut = childCon;
                                        }
                                        



                                        if (ConnectorOut != null)
                                        {
                                            v1 = this.GetVelocityFromAnyNearestElementToInConnector(ConnectorOut);
                                            if (v1 > 0.001)
                                            {
                                                return v1;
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


            return v1;
        }


        /// <summary>
        /// Returns te's velocity if it is positive, else the nearest positive velocity up the
        /// Parent chain, or 0 if there is none.
        /// </summary>
        private double GetVelocityFromNearesParent(SystemTreeElement te)
        {
            double result = 0;
            if (te.Velocity > 0)
            {
                return te.Velocity;
            }
            if (te != null && te.Parent != null)
            {
                result = this.GetVelocityFromNearesParent(te.Parent);
            }
            return result;
        }

        /// <summary>
        /// Searches depth-first through the children in order: returns te's own positive velocity
        /// or the first positive one in its subtree, else 0.
        /// </summary>
        private double GetVelocityFromNearesChild(SystemTreeElement te)
        {
            double result = 0;
            if (te.Velocity > 0)
            {
                return te.Velocity;
            }
            if (te != null && te.Childs != null && te.Childs.Count > 0)
            {
                foreach (SystemTreeElement ch in te.Childs)
                {
                    result = GetVelocityFromNearesChild(ch);
                    if (result > 0)
                    {
                        break;
                    }
                }
            }
            return result;
        }


        /// <summary>
        /// Duct tee: K = 1 for a splitting (1 in, 2 out) or combining (2 in, 1 out) tee, counted
        /// over HVAC and piping connectors, else 0. The drop is therefore the velocity pressure
        /// itself or zero.
        /// </summary>
        private void CalculatePreasureDropForTee(MechanicalFitting mf, SystemTreeElement te, Connector inC, Connector outC, double g)
        {
            int countInConnectors = 0;
            int countOutConnectors = 0;
            int angleIn = (int)(te.ConnectorIn.Angle * 100);
            int angleOut = (int)(te.ConnectorOut.Angle * 100);

            foreach (Connector con in mf.ConnectorManager.Connectors)
            {
                if (con.Domain == Domain.DomainHvac || con.Domain == Domain.DomainPiping)
                {
                    if (con.Direction == FlowDirectionType.In)
                    {
                        countInConnectors++;
                    }
                    if (con.Direction == FlowDirectionType.Out)
                    {
                        countOutConnectors++;
                    }
                }
            }
            double K = 0;
            if (countInConnectors == 1 && countOutConnectors == 2)
                K = 1;
            else if (countInConnectors == 2 && countOutConnectors == 1)
                K = 1;

            te.PressureDrop = DuctFittingPressureDrop(te, K);
        }

        /// <summary>
        /// The dynamic pressure K·ρ·v²/2 of a duct fitting, with its velocity in metres per second and the
        /// document's air density: pascals, stored in API units.
        /// </summary>
        private static double DuctFittingPressureDrop(SystemTreeElement te, double K)
        {
            // Example: K = 1, 5 m/s and 1.2 kg/m³ give 1 × 25 / 2 × 1.2 = 15 Pa before conversion
            // back to API units.
            double velocity = MyUnit.CovertFromAPI(DisplayUnitType.DUT_METERS_PER_SECOND, te.Velocity);
            double airDensity = MyUnit.CovertFromAPI(DisplayUnitType.DUT_KILOGRAMS_PER_CUBIC_METER, DuctSettings.GetDuctSettings(te.Element.Document).AirDensity);
            return MyUnit.CovertToAPI(K * Math.Pow(velocity, 2) / 2 * airDensity, DisplayUnitType.DUT_PASCALS);
        }
        #endregion

        #region ===Events===
        /// <summary>
        /// Subscribers are kept in the elementVisiting delegate, and add and remove forward
        /// directly to it.
        /// </summary>
        public event CancelEventHandler ElementValidationHandler
        {
            add
            {
                elementVisiting += value;
            }
            remove
            {
                elementVisiting -= value;
            }
        }
        #endregion

        #region ===Private methods===
        /// <summary>
        /// Classifies by the start element's category: duct, flex duct and placeholder duct give
        /// Ducts; pipe, flex pipe and placeholder pipe give Pipes. Other categories leave the field
        /// unchanged, and an exception, such as from a missing category, resets it to Other.
        /// </summary>
        private void SetSystemTypeEnumeration(Element eSystem)
        {
            try
            {
                if (eSystem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_DuctCurves || eSystem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_FlexDuctCurves || eSystem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PlaceHolderDucts)
                {
                    this._systemTypeEnum = SystemTypeEnumeration.SystemType.Ducts;
                }
                else if (eSystem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeCurves || eSystem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_FlexPipeCurves || eSystem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PlaceHolderPipes)
                {
                    this._systemTypeEnum = SystemTypeEnumeration.SystemType.Pipes;
                }
            }
            catch
            {
                this._systemTypeEnum = SystemTypeEnumeration.SystemType.Other;
            }
        }

        #endregion
    }
}
