/*
 * Walks connected duct and pipe elements of a Revit model into trees of SystemTreeElement nodes,
 * fills each node's pressure drop and velocity, and derives line drops and balancing drops from
 * them. A walk either follows the model's flow directions from a system element, or spreads out
 * from a start connector and records in elementConnectors which connector of each element faces
 * back (OUT) and which lead on (IN). For each collected element a separate single-path line is
 * built with BuildLine, zero fitting drops on it are estimated from loss coefficients and
 * velocity, and the drops along its first-child chain are summed into TotalLineDrop. Balancing
 * needs BuildBalancingTrees to run first, because it fills the supply and return roots and leaf
 * maps that BalanceSystem and BalanceSystem2 then read and write back to the balancing parameter.
 * The system type picked at the most recent BuildLineTree call decides whether the pipe formulas
 * or the duct formulas are used.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace PelreLia.Revit.BID.ExtentionsLC.MEP.SystemElementsWalker
{
	#region class SystemManager
	/// <summary>
	/// Walk state persists on the instance between calls: the connector direction map, the system
	/// type and the balancing roots and leaf maps are all kept here. The results of one walk can
	/// therefore affect the next walk on the same instance.
	/// </summary>
	public class SystemManager
	{
		/// <summary>
		/// Leaves _commandData null, so UpdatePressureDropForDuctFitting returns without estimating
		/// any duct fitting drop on an instance built this way.
		/// </summary>
		public SystemManager()
		{ }

		/// <summary>
		/// Keeps the command data and builds a UI document and application handles from the active
		/// document. The elbow estimate needs _commandData and _applicationServices to create and
		/// extend its helper lines.
		/// </summary>
		public SystemManager(Autodesk.Revit.UI.ExternalCommandData commandData)
		{
			_commandData = commandData;
			_uidoc = new Autodesk.Revit.UI.UIDocument(commandData.Application.ActiveUIDocument.Document);

			_appCreation = commandData.Application.ActiveUIDocument.Document.Application.Create;
			_applicationServices = this._uidoc.Application.Application;
		}

		public SystemManager(bool calculatePreasuseDrop, bool calculateFittingsPreasureDrop)
		{
			this.calculatePreasuseDrop = calculatePreasuseDrop;
			this.calculateFittingsPreasureDrop = calculateFittingsPreasureDrop;
		}
		#region event ElementValidationHandler
		/// <summary>
		/// Raised by the connector-based BuildSystemTree with the candidate SystemTreeElement as
		/// sender, before the visited check. A handler that sets Cancel rejects that element, and
		/// nothing reachable only through it is walked.
		/// </summary>
		public event CancelEventHandler ElementValidationHandler;
		#endregion event ElementValidationHandler

		#region methods
		#region private methods
		/// <summary>
		/// Filled by BuildBalancingTrees with every element each direction's walk accepted, in
		/// visit order. They are then read again to splice the trees and to compute the balanced
		/// line drops.
		/// </summary>
		private List<SystemTreeElement> elementsSupply;
		private List<SystemTreeElement> elementsReturn;
        
		#endregion private methods

		#region public methods
		/// <summary>
		/// Builds the flow-direction tree from eSystem and returns its root. Unless
		/// SelectOnlyInModel or DesignPointMode is set, it also fills TotalLineDrop on every
		/// collected element.
		/// </summary>
		public SystemTreeElement BuildLineTree(
			Element eSystem
			, TreeWalkDirection.Direction direction
			, bool SelectOnlyInModel
			, bool DesignPointMode = false)
		{
			List<ElementId> visited = new List<ElementId>();
			Dictionary<ElementId, SystemTreeElement> leaves = new Dictionary<ElementId,SystemTreeElement>();
			SystemTreeElement tree = new SystemTreeElement(eSystem);
			List<SystemTreeElement> tempElementList = new List<SystemTreeElement>();
			Parameter pSys = eSystem.get_Parameter(BuiltInParameter.RBS_DUCT_SYSTEM_TYPE_PARAM);
			SetSystemTypeEnumeration(eSystem);
			// Classification filtering is switched on only when the start element's system type
			// text contains a supply or return marker. Otherwise the walk does not test
			// classification at all.
			bool IsConteinSystemClasification = false;
			if (pSys != null && pSys.AsString() != null)
			{
				if (pSys.AsString().IndexOf(SystemGlobalParameters.returnDirection) >= 0 ||
					pSys.AsString().IndexOf(SystemGlobalParameters.supplyDirection) >= 0)
				{
					IsConteinSystemClasification = true;
				}
			}
			// leaves is local here, so the leaf information is dropped after the walk; only
			// tempElementList is passed on to the line-drop step.
			BuildSystemTree(new TreeWalkDirection(direction), tree, visited, tempElementList, leaves, IsConteinSystemClasification);

			if (!SelectOnlyInModel && !DesignPointMode)
			{
				SetLineDrop(tempElementList, new TreeWalkDirection(direction));
			}
			return tree;
		}

		/// <summary>
		/// Set from the start element's category at each BuildLineTree call and read by
		/// CalculateSupplyLine and CalculateReturnLine to choose between the pipe and the duct
		/// fitting formulas; Other means no fitting drop is estimated.
		/// </summary>
		private SystemTypeEnumeration.SystemType _systemTypeEnum = SystemTypeEnumeration.SystemType.Other;
		private void SetSystemTypeEnumeration(Element eSystem)
		{
			try
			{
				// A category in neither group leaves the previous value unchanged. Only an
				// exception, such as one from a null Category, resets the value to Other.
				if (
					eSystem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_DuctCurves
					|| eSystem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_FlexDuctCurves
					|| eSystem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PlaceHolderDucts
					)
				{ _systemTypeEnum = SystemTypeEnumeration.SystemType.Ducts; }
				else if (
					eSystem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeCurves
					|| eSystem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_FlexPipeCurves
					|| eSystem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PlaceHolderPipes
					)
				{ _systemTypeEnum = SystemTypeEnumeration.SystemType.Pipes; }

			}
			catch
			{ _systemTypeEnum = SystemTypeEnumeration.SystemType.Other; }
		}

		/// <summary>
		/// Sets e.PressureDrop from the model in ordered steps. It reads the built-in drop
		/// parameter, duct first and then pipe, and clears it for fitting categories. Terminals,
		/// equipment, accessories, fixtures and sprinklers then take the drop of their first
		/// non-logical inflow connector. Finally a still-present parameter overwrites that
		/// connector value.
		/// </summary>
		private static void GetElementsPreasureDrop(TreeWalkDirection d, SystemTreeElement e, ConnectorManager cm)
		{
			Parameter pPreasureDrop = null;
			try
			{
				pPreasureDrop = e.Element.get_Parameter(BuiltInParameter.RBS_PRESSURE_DROP);
				if (pPreasureDrop == null)
				{ pPreasureDrop = e.Element.get_Parameter(BuiltInParameter.RBS_PIPE_PRESSUREDROP_PARAM); }
			}
			catch
			{ pPreasureDrop = null; }

			// fittings get their pressure drop calculated, not read from the parameter
			HashSet<int> fittingCategories = new HashSet<int>();
			fittingCategories.Add((int)BuiltInCategory.OST_PipeFitting);
			fittingCategories.Add((int)BuiltInCategory.OST_DuctFitting);
			fittingCategories.Add(-2008126);
			fittingCategories.Add(-2008128);
			if (e.Element != null && e.Element.Category != null && e.Element.Category.Id != null &&
				fittingCategories.Contains(e.Element.Category.Id.IntegerValue))
			{ pPreasureDrop = null; }

			// Elements in these categories report their drop on a connector. The loop takes the
			// first connector that is not logical and whose direction equals the walk's inflow
			// direction, so a device with several such connectors contributes only one value.
			HashSet<int> connectorDropCategories = new HashSet<int>();
			connectorDropCategories.Add((int)BuiltInCategory.OST_DuctTerminal);
			connectorDropCategories.Add((int)BuiltInCategory.OST_MechanicalEquipment);
			connectorDropCategories.Add((int)BuiltInCategory.OST_DuctAccessory);
			connectorDropCategories.Add((int)BuiltInCategory.OST_PipeAccessory);
			connectorDropCategories.Add((int)BuiltInCategory.OST_PlumbingFixtures);
			connectorDropCategories.Add((int)BuiltInCategory.OST_Sprinklers);
			try
			{
				if (e.Element != null && e.Element.Category != null && e.Element.Category.Id != null &&
					connectorDropCategories.Contains(e.Element.Category.Id.IntegerValue))
				{
					foreach (Connector c in cm.Connectors)
					{
						if (c != null && c.ConnectorType != ConnectorType.Logical && c.Direction == d.GetFlowIn())
						{
							e.PressureDrop = c.PressureDrop;
							break;
						}
					}
				}
			}
			catch
			{ }

			// Runs last, so for an accessory with both a drop parameter and a connector drop, the
			// parameter wins. Fittings reach this point with null and keep whatever PressureDrop
			// they already had.
			if (pPreasureDrop != null)
			{ e.PressureDrop = pPreasureDrop.AsDouble(); }
		}

		public bool calculatePreasuseDrop = true;

		public bool calculateFittingsPreasureDrop = true;

		#region methods
		#region private methods
		#region private methods BALANCE
		/// <summary>
		/// Depth-first walk in flow direction. An element is accepted when it is unseen, carries
		/// the system type parameter, names the walk direction in it when filtering is on, and has
		/// a connector manager. Children come from non-logical HVAC or piping connectors flowing
		/// out whose referenced connectors flow in. A rejected element returns false, so the caller
		/// does not attach it.
		/// </summary>
		bool BuildSystemTree(TreeWalkDirection d, SystemTreeElement e, List<ElementId> visited,
			List<SystemTreeElement> elements, Dictionary<ElementId, SystemTreeElement> leaves, bool checkSystemClasification)
		{
			#region check ID
			if (visited.Contains(e.Id))
			{
				return false;
			}
			#endregion check ID

			#region check SYSTEM
			Parameter pSys = e.Element.get_Parameter(BuiltInParameter.RBS_DUCT_SYSTEM_TYPE_PARAM);
			if (pSys == null) { return false; }
			string systemClasification;
			if (checkSystemClasification)
			{
				systemClasification = pSys.AsString();
				// With filtering on, an empty classification rejects the element, whereas both
				// BuildLine overloads and BuildTree let empty text pass.
				if (String.IsNullOrEmpty(systemClasification) ||
					(!String.IsNullOrEmpty(systemClasification) && systemClasification.IndexOf(d.GetDirection()) < 0))
				{
					return false;
				}
			}
			#endregion check SYSTEM

			ConnectorManager cm = null;
			// The id is marked visited before the connector manager check, so an element without
			// connectors is rejected once and is not retried through another path. The visited
			// check also keeps leaves.Add from ever seeing a duplicate key.
			visited.Add(e.Id);

			#region determine connector type(MEP or not)
			if (e.Element is MEPCurve)
			{
				MEPCurve mc = (MEPCurve)e.Element;
				cm = mc.ConnectorManager;
			}
			if (e.Element is FamilyInstance)
			{
				FamilyInstance fi = (FamilyInstance)e.Element;
				cm = fi.MEPModel.ConnectorManager;
			}
			#endregion determine connector type(MEP or not)
			if (cm == null) { return false; }
			#region PressureDrop
			GetElementsPreasureDrop(d, e, cm);
			#endregion PressureDrop
			elements.Add(e);
			// Every accepted element starts as a leaf and is removed from leaves as soon as one
			// child is attached, so only elements without accepted children remain.
			leaves.Add(e.Id, e);

			#region ...
			foreach (Connector c in cm.Connectors)
			{
				if (c.ConnectorType == ConnectorType.Logical)
				{
					continue;
				}
				
				if (c.Domain == Domain.DomainHvac || c.Domain == Domain.DomainPiping)
				{
					if (c.Direction == d.GetFlowOut())
					{
						foreach (Connector rc in c.AllRefs)
						{
							if (rc.ConnectorType == ConnectorType.Logical)
							{
								continue;
							}
							if (rc.Direction == d.GetFlowIn())
							{
								SystemTreeElement child = new SystemTreeElement(rc.Owner);
								// A child is attached only after its whole subtree has been built,
								// so each branch is complete before the next sibling is walked.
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
			#endregion ...
			return true;
		}

		/// <summary>
		/// Builds a separate line tree for each element, running back against the walk direction.
		/// It then computes drops along the first-child chain of that line and copies the root's
		/// TotalLineDrop back. An element whose line root got neither connector is skipped and
		/// keeps its previous TotalLineDrop.
		/// </summary>
		public void SetLineDrop(List<SystemTreeElement> elements, TreeWalkDirection direction)
		{
			foreach (SystemTreeElement e in elements)
			{
				SystemTreeElement tree = BuildLine(e.Element, direction);
				if (tree.ConnectorIn == null && tree.ConnectorOut == null)
				{
					continue;
				}

				// Forward walks pass velocity down from parents; other walks pull it up from
				// descendants.
				if (direction.WalkDirection == TreeWalkDirection.Walk.WalkForward)
				{
					CalculateSupplyLine(tree, false);
				}
				else
				{
					CalculateReturnLine(tree, false);
				}
				e.TotalLineDrop = tree.TotalLineDrop;
			}
		}//SetLineDrop

		/// <summary>
		/// Uses a fresh visited list, so each line is independent of the main tree walk and of the
		/// other lines.
		/// </summary>
		public SystemTreeElement BuildLine(Element eSystem, TreeWalkDirection direction)
		{
			List<ElementId> visited = new List<ElementId>();
			SystemTreeElement tree = new SystemTreeElement(eSystem);
			BuildLine(tree, visited, direction);
			return tree;
		}

		/// <summary>
		/// Reverse counterpart of BuildSystemTree. From e it follows non-logical entry connectors
		/// (GetFlowIn) to referenced connectors facing the other way (GetFlowOut). Forward walks
		/// store e's side as ConnectorIn and the child's side as ConnectorOut; other walks swap
		/// them. Every matching branch is attached, but the later calculations follow only
		/// Childs[0].
		/// </summary>
		bool BuildLine(SystemTreeElement e, List<ElementId> visited, TreeWalkDirection direction)
		{
			if (visited.Contains(e.Id))
			{
				return false;
			}

			Parameter pSys = e.Element.get_Parameter(BuiltInParameter.RBS_DUCT_SYSTEM_TYPE_PARAM);
			if (pSys == null)
			{ return false; }
			string systemClasification = pSys.AsString();
			// A missing or empty classification passes; only text that lacks the direction marker
			// rejects the element.
			if (!String.IsNullOrEmpty(systemClasification) && systemClasification.IndexOf(direction.GetDirection()) < 0)
			{ return false; }

			ConnectorManager cm = null;
			visited.Add(e.Id);

			#region determine connector type (MEP or not)
			if (e.Element is MEPCurve)
			{
				MEPCurve mc = (MEPCurve)e.Element;
				cm = mc.ConnectorManager;
			}
			if (e.Element is FamilyInstance)
			{
				FamilyInstance fi = (FamilyInstance)e.Element;
				cm = fi.MEPModel.ConnectorManager;
			}
			#endregion determine connector type (MEP or not)
			if (cm == null) { return false; }

			#region CalculatePreasureDrop
			// The drop is read again because line nodes are new SystemTreeElement objects,
			// separate from the nodes of the main tree.
			GetElementsPreasureDrop(direction, e, cm);
			#endregion CalculatePreasureDrop

			#region CalculateVelocity
			// Velocity comes from the velocity parameter or, failing that, the pressure/velocity
			// gradient parameter. Without either, it is not assigned here, and the line
			// calculations borrow it from a neighbouring node.
			Parameter pVelocity = e.Element.get_Parameter(BuiltInParameter.RBS_VELOCITY);
			if (pVelocity == null)
			{ pVelocity = e.Element.get_Parameter(BuiltInParameter.RBS_PRESSURE_VELOCITY_GRADIENT_PARAM); }
			if (pVelocity != null)
			{ e.Velocity = pVelocity.AsDouble(); }
			#endregion CalculateVelocity

			#region ...
			foreach (Connector c in cm.Connectors)
			{
				if (c.ConnectorType == ConnectorType.Logical)
				{ continue; }
				if (c.Domain == Domain.DomainHvac || c.Domain == Domain.DomainPiping)
				{
					if (c.Direction == direction.GetFlowIn())
					{
						if (direction.WalkDirection == TreeWalkDirection.Walk.WalkForward)
						{
							e.ConnectorIn = c;
						}
						else
						{
							e.ConnectorOut = c;
						}

						foreach (Connector rc in c.AllRefs)
						{
							if (rc.ConnectorType == ConnectorType.Logical)
							{ continue; }
							if (rc.Domain == Domain.DomainHvac || rc.Domain == Domain.DomainPiping)
							{
								if (rc.Direction == direction.GetFlowOut())
								{
									SystemTreeElement child = new SystemTreeElement(rc.Owner);
									if (direction.WalkDirection == TreeWalkDirection.Walk.WalkForward)
									{
										child.ConnectorOut = rc;
									}
									else
									{
										child.ConnectorIn = rc;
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
			#endregion ...
			return true;
		}

		/// <summary>
		/// Returns a diameter in the connector's own length units. Round connectors give twice the
		/// radius, rectangular and oval ones give an equivalent diameter from width and height, and
		/// a null connector or any other shape gives 0.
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
        /// Calcuate the Equivalent Diameter for the given width and height of a Rectangular Connector
		/// </summary>
		/// <param name="w">The connector width</param>
		/// <param name="h">The connector height</param>
		/// <param name="eqD">The calculated equivalent Diameter</param>
		public static void GetEquivalentDiameterRec(double w, double h, ref double eqD)
		{
			try
			{
				// Example: w = 1 and h = 1 give 1.3 × 1 / 2^0.25 ≈ 1.093; w = 2 and h = 1 give 1.3
				// × 1.542 / 1.316 ≈ 1.523.
				eqD = 1.3 * (Math.Pow(w * h, 0.625) / Math.Pow(w + h, 0.25));
			}
			catch
			{
				eqD = 0;
			}
			
		}

		/// <summary>
		/// Calcuate the Equivalent Diameter for the given width and height of a Ovoid Connector
		/// </summary>
		/// <param name="w">The connector width</param>
		/// <param name="h">The connector height</param>
		/// <param name="eqD">The calculated equivalent Diameter</param>
		public static void GetEquivalentDiameterOval(double w, double h, ref double eqD)
		{
			try
			{
				// p approximates the ellipse perimeter from the two semi-axes and a is the ellipse
				// area; the equivalent diameter combines them. Example: w = 2 and h = 1 give p ≈
				// 4.967, a ≈ 1.571 and eqD ≈ 1.49.
				double p = 2 * Math.PI * Math.Pow(0.5 * (Math.Pow(w / 2, 2) + Math.Pow(h / 2, 2)), 0.5);
				double a = Math.PI * w * h / 4;
				eqD = 1.55 * Math.Pow(a, 0.625) / Math.Pow(p, 0.2);
			}
			catch
			{
				eqD = 0;
			}
		}

		/// <summary>
		/// Flattens the tree pre-order into ElementInfoCS entries. Nodes without an Element are
		/// skipped, but their children are still visited.
		/// </summary>
		public void CollectElements(List<Common.ElementInfoCS> elements, SystemTreeElement e)
		{
			if (e.Element != null)
			{ elements.Add(new Common.ElementInfoCS(e.Element, true)); }
			foreach (SystemTreeElement te in e.Childs)
			{ CollectElements(elements, te); }
		}

		/// <summary>
		/// Processes the first-child chain top-down. It fills velocity and estimates a zero drop
		/// for te, recurses into Childs[0], and only then sums the chain, so TotalLineDrop sees the
		/// drops already estimated further down. Other children are not touched.
		/// </summary>
		public void CalculateSupplyLine(SystemTreeElement te, bool stop)
		{
			// when for some reasone no velocity was found on this tree element
			if (te.Velocity == 0.0)
			{
				if (te.Parent != null)
				{
					// If the parent also lacked a velocity and inherited one earlier in this
					// top-down recursion, that value is passed on, so a run of nodes without
					// velocity all take the nearest known value above them.
					te.Velocity = te.Parent.Velocity;
					// at this point if this was 0 then nothing could be done so we will let it pass
				}
			}
			// Only zero drops are estimated, so a drop read from the model is not replaced here.
			// The formula family follows _systemTypeEnum from the last BuildLineTree call.
			if (te.PressureDrop == 0.0)
			{
				if (_systemTypeEnum == SystemTypeEnumeration.SystemType.Pipes)
				{ UpdatePressureDrop(te); }
				else if (_systemTypeEnum == SystemTypeEnumeration.SystemType.Ducts)
				{ UpdatePressureDropForDuctFitting(te); }
			}
			if (te.Childs.Count > 0)
			{ CalculateSupplyLine(te.Childs[0], stop); }
			UpdateTotalLineDrop(te, stop);
		}

		public void CalculateReturnLine(SystemTreeElement te, bool stop)
		{
			// when for some reasone no velocity was found on this tree element
			if (te.Velocity == 0.0)
			{
				SystemTreeElement lcalculateSupplyLine = te;
				// Searches down the first-child chain for the first non-zero velocity. Example: te
				// 0, child 0, grandchild 3.2 gives te 3.2. If the chain ends without one, te takes
				// the last node's 0.
				while (lcalculateSupplyLine.Velocity == 0.0)
				{
					if (lcalculateSupplyLine.Childs.Count > 0)
					{ lcalculateSupplyLine = lcalculateSupplyLine.Childs[0]; }
					else
					{ break; }
				}
				te.Velocity = lcalculateSupplyLine.Velocity;
				// at this point if this was 0 then nothing could be done so we will let it pass
			}
			if (te.PressureDrop == 0.0)
			{
				if (_systemTypeEnum == SystemTypeEnumeration.SystemType.Pipes)
				{ UpdatePressureDrop(te); }
				else if (_systemTypeEnum == SystemTypeEnumeration.SystemType.Ducts)
				{ UpdatePressureDropForDuctFitting(te); }
			}
			if (te.Childs.Count > 0)
			{ CalculateReturnLine(te.Childs[0], stop); }
			UpdateTotalLineDrop(te, stop);
		}

		/// <summary>
		/// Sums the PressureDrop of every node below te along the first-child chain, excluding te
		/// itself. Example: te → A(2) → B(3) → C(5) gives 10. With stop set and B carrying the
		/// balancing parameter, the walk halts at B and gives 2.
		/// </summary>
		public void UpdateTotalLineDrop(SystemTreeElement te, bool stop)
		{
			SystemTreeElement lTe = te;
			double totalDrop = 0;
			while (lTe.Childs.Count > 0)
			{
				lTe = lTe.Childs[0];
				if (stop && lTe.Element != null && lTe.Element.get_Parameter(SystemGlobalParameters.PressureDropB_ParameterName) != null)
				{ break; }
				totalDrop += lTe.PressureDrop;
			}
			te.TotalLineDrop = totalDrop;
		}

		/// <summary>
		/// Pipe fitting estimate: a loss coefficient zeta is chosen from the fitting's part type
		/// and geometry, then turned into a drop from velocity and density. Nodes missing either
		/// connector, elements that are not family instances, and models that are not mechanical
		/// fittings are left unchanged.
		/// </summary>
		public void UpdatePressureDrop(SystemTreeElement te)
		{
			FamilyInstance fi = te.Element as FamilyInstance;
			if (te.ConnectorIn == null || te.ConnectorOut == null)
			{ return; }
			if (fi != null)
			{
				MechanicalFitting mf = fi.MEPModel as MechanicalFitting;
				#region PipeSystem
				PipingSystem ps;
				// because we could have element that have on of the connectors free, we can get the system only from the connector that are MEP'ed
				if (te.ConnectorIn != null)
				{
					ps = te.ConnectorIn.MEPSystem as PipingSystem;
				}
				else
				{
					ps = te.ConnectorOut.MEPSystem as PipingSystem;
				}
				#endregion PipeSystem
				double zeta = 0;
				if (mf != null)
				{
					if (mf.PartType == PartType.Elbow)
					{
						Parameter p = fi.get_Parameter(SystemGlobalParameters.CenterRadius_ParameterName);
						Parameter d = fi.get_Parameter(SystemGlobalParameters.NominalDiameter_ParameterName);
						if (p != null && d != null)
						{
							// Nominal diameter over centre radius, times 10, truncated. Example: d
							// = 0.5 and r = 1 give 5 and zeta 1.0; d = 1 gives 10 and 0.35; d = 2
							// gives 20 and 0.2; 25 and above give 0.15. Without both parameters
							// zeta is 0.7.
							int konstKoef = (int)((d.AsDouble() / p.AsDouble()) * 10.0);
							if (konstKoef <= 7) { zeta = 1.0; }
							if (konstKoef >= 7 && konstKoef < 15) { zeta = 0.35; }
							if (konstKoef >= 15 && konstKoef < 25) { zeta = 0.2; }
							if (konstKoef >= 25) { zeta = 0.15; }
						}
						else
						{ zeta = 0.7; }
					}
					if (mf.PartType == PartType.Transition)
					{
						// A narrowing from inlet to outlet uses 0.5; equal or widening sizes use
						// 1.0.
						double diaOut = GetDiameter(te.ConnectorOut);
						double diaIn = GetDiameter(te.ConnectorIn);
						if (diaOut < diaIn)
						{ zeta = 0.5; }
						else
						{ zeta = 1.0; }
					}
					if (mf.PartType == PartType.Tee)
					{
						#region Design point for TEE'S
						int conIn = 0;
						int conOut = 0;
						// Angles are scaled by 100 and truncated so they can be matched as
						// integers; for example 1.5708 becomes 157 and 0 stays 0.
						int conInAngle = (int)(te.ConnectorIn.Angle * 100);
						int conOutAngle = (int)(te.ConnectorOut.Angle * 100);
						Parameter p = fi.get_Parameter(SystemGlobalParameters.CenterRadius_ParameterName);
						Parameter d = fi.get_Parameter(SystemGlobalParameters.NominalDiameter_ParameterName);
						foreach (Connector c in mf.ConnectorManager.Connectors)
						{
							if (c.Domain == Domain.DomainPiping)
							{
								if (c.Direction == FlowDirectionType.In)
								{ conIn++; }
								if (c.Direction == FlowDirectionType.Out)
								{ conOut++; }
							}
						}
						// The coefficient depends on how many piping connectors flow in and out (1
						// in and 2 out, or 2 in and 1 out) and on the two traced connectors'
						// angles. Which table is used depends on whether both size parameters
						// exist. Any combination not listed keeps zeta 0 and gives no drop.
						if (p != null && d != null)
						{
							if (conIn == 1 && conOut == 2 && conInAngle == 0 && conOutAngle == 157)
							{ zeta = 1.9; }
							if (conIn == 2 && conOut == 1 && conInAngle == 157 && conOutAngle == 0)
							{ zeta = 0.4; }
							if (conIn == 1 && conOut == 2 && conInAngle == 0 && conOutAngle == 0)
							{ zeta = 0.3; }
							if (conIn == 2 && conOut == 1 && conInAngle == 0 && conOutAngle == 0)
							{ zeta = 0.2; }
						}
						else
						{
							if (conIn == 1 && conOut == 2 && conInAngle == 0 && conOutAngle == 157)
							{ zeta = 1.3; }
							if (conIn == 2 && conOut == 1 && conInAngle == 157 && conOutAngle == 0)
							{ zeta = 0.9; }
							if (conIn == 1 && conOut == 2 && conInAngle == 0 && conOutAngle == 0)
							{ zeta = 0.3; }
							if (conIn == 2 && conOut == 1 && conInAngle == 0 && conOutAngle == 0)
							{ zeta = 0.6; }
							if (conIn == 2 && conOut == 1 && conInAngle == 0 && conOutAngle == 157)
							{ zeta = 3.0; }
							if (conIn == 1 && conOut == 2 && conInAngle == 157 && conOutAngle == 0)
							{ zeta = 1.5; }
						}
						#endregion Design point for TEE'S
					}
					double pSystemDensity = 0;
					Parameter pSystemParamDensity = null;
					//System parameter are only on DuctSystems and PipeSystems not on the FamilyInstance
					if (ps != null)
					{
						pSystemParamDensity = ps.get_Parameter(BuiltInParameter.RBS_FLUID_DEFAULT_DENSITY);
					}
					// Density is used only when the system parameter exists and is stored as a
					// double; otherwise 0 reaches the formula and the pipe drop comes out 0.
					if (pSystemParamDensity != null && pSystemParamDensity.StorageType == StorageType.Double)
					{
						pSystemDensity = pSystemParamDensity.AsDouble();
					}
					#region convert and avoid possible exceptions 
					try
					{
						pSystemDensity = Common.MyUnit.CovertFromAPI(DisplayUnitType.DUT_KILOGRAMS_PER_CUBIC_METER, pSystemDensity);
					}
					catch
					{ pSystemDensity = 0; }
					#endregion end convert and avoid possible exceptions
					double Zi = 0;
					double curVelocity = Common.MyUnit.CovertFromAPI(DisplayUnitType.DUT_METERS_PER_SECOND, te.Velocity);
					if (ps != null)
					{// preasure Drop for PIPES
						// Example: zeta 0.35, v = 2 m/s and ρ = 1000 kg/m³ give 0.35 × 4 / 2 ×
						// 1000 = 700 Pa before conversion back to API units.
						Zi = zeta * Math.Pow(curVelocity, 2.0) / 2.0 * pSystemDensity;
					}
					else
					{// preasure Drop for DUCTS
						// This branch is used when no piping system was found on the connector.
						// Example: zeta 1 and v = 2 m/s give 4 / 19.6 × 9807 ≈ 2001 Pa.
						const double gravity = 9.8;
						Zi = zeta * Math.Pow(curVelocity, 2.0) / (2.0 * gravity) * (9807.0);
					}
					te.PressureDrop = Common.MyUnit.CovertToAPI(Zi, DisplayUnitType.DUT_PASCALS);
				}//if (mf != null)
			}//if (fi != null)
		}


		/// <summary>
		/// Duct fitting estimate, dispatched by part type. It needs both connectors and the command
		/// data, because the elbow estimate builds lines through it. Any exception inside a
		/// calculation is swallowed and leaves PressureDrop as it was.
		/// </summary>
		public void UpdatePressureDropForDuctFitting(SystemTreeElement te)
		{
			FamilyInstance fi = te.Element as FamilyInstance;
			if (te.ConnectorIn == null || te.ConnectorOut == null || _commandData == null)
			{ return; }

			if (fi != null)
			{
				MechanicalFitting mf = fi.MEPModel as MechanicalFitting;
				if (mf != null)
				{
					if (mf.PartType == PartType.Elbow)
					{
						const double gravity = 9.8;
						try { CalculatePreasureDropForElbow(te, gravity); }
						catch { }
					}

					if (mf.PartType == PartType.Transition)//Reducer
					{
						const double gravity = 9.8;
						try { CalculatePreasureDropForTransition(te, gravity); }
						catch { }
					}
					if (mf.PartType == PartType.Tee)
					{
						const double gravity = 9.8;
						try { CalculatePreasureDropForTee(mf, te, te.ConnectorIn, te.ConnectorOut, gravity); }
						catch { }
					}
				}
			}
		}

		/// <summary>
		/// Estimates the bend radius from geometry. Each connector's origin and X axis define a
		/// line; both lines are extended without bounds and intersected, and the distance from that
		/// centre to the inlet origin is the radius. Without an intersection, r stays 0 and nothing
		/// is set.
		/// </summary>
		private void CalculatePreasureDropForElbow(SystemTreeElement te, double gravity)
		{
			XYZ vecIN = te.ConnectorIn.CoordinateSystem.BasisX;
			XYZ vecOUT = te.ConnectorOut.CoordinateSystem.BasisX;
			if (vecIN != null && vecOUT != null)
			{
				// The points lie 5 units along the inlet axis and against the outlet axis, giving
				// bound lines through each origin that MakeLineUnbound can then extend.
				XYZ p1 = te.ConnectorIn.CoordinateSystem.Origin + 5.0 * vecIN;
				XYZ p2 = te.ConnectorOut.CoordinateSystem.Origin + 5.0 * (-vecOUT);

				Line ln = _commandData.Application.Application.Create.NewLineBound(p1, te.ConnectorIn.CoordinateSystem.Origin);
				Line ln1 = _commandData.Application.Application.Create.NewLineBound(p2, te.ConnectorOut.CoordinateSystem.Origin);
				ln = MyGeometry.MakeLineUnbound(ref _applicationServices, ln);
				ln1 = MyGeometry.MakeLineUnbound(ref _applicationServices, ln1);

				XYZ xyzCircleCenter = MyGeometry.GetLinesIntersectionPoint(ln, ln1);

				double r = 0;
				if (xyzCircleCenter != null)
				{
					r = xyzCircleCenter.DistanceTo(te.ConnectorIn.CoordinateSystem.Origin);
				}

				if (r == 0)
				{ return; }
				double outD = this.GetDiameter(te.ConnectorOut);
				double dif = r / outD;
				// Loss falls with the square of the radius-to-diameter ratio. Example: r/D of 1
				// gives 0.2758, and 2 gives about 0.069. Both are scaled by the bend angle over
				// 90°. An r of 0 gives no estimate.
				double E = 0.2758 / Math.Pow(dif, 2);
				double F = E * (te.ConnectorIn.Angle / (Math.PI / 2.0));

				double curVelocity = Common.MyUnit.CovertFromAPI(DisplayUnitType.DUT_METERS_PER_SECOND, te.Velocity);
				// Example: F = 0.2758, v = 5 m/s and an air density of 1.2 kg/m³ give 0.2758 × 25
				// / 2 × 1.2 ≈ 4.14 Pa.
				double Zi = F * Math.Pow(curVelocity, 2.0) / 2.0 * Common.MyUnit.CovertFromAPI(DisplayUnitType.DUT_KILOGRAMS_PER_CUBIC_METER, DuctSettings.GetDuctSettings(te.Element.Document).AirDensity);
				te.PressureDrop = Common.MyUnit.CovertToAPI(Zi, DisplayUnitType.DUT_PASCALS);

			}
		}

		/// <summary>
		/// Reducer estimate from the taper angle and the velocity ratio. Both velocities must be
		/// positive, or nothing is set.
		/// </summary>
		private void CalculatePreasureDropForTransition(SystemTreeElement te, double gravity)
		{
			if (te.ConnectorIn != null && te.ConnectorOut != null)
			{
				double diaOut = this.GetDiameter(te.ConnectorIn);

				double diaIn = this.GetDiameter(te.ConnectorOut);

				double E = Math.PI / 2.0;
				double Length = te.ConnectorIn.Origin.DistanceTo(te.ConnectorOut.Origin);
				// Example: diameters 1.0 and 0.6 over a connector distance of 2 give distance 0.2
				// and E = atan(0.1) ≈ 0.0997 rad. A difference of 0.001 or less keeps E at π/2.
				double distance = Math.Abs(diaOut - diaIn) / 2.0;
				if (distance > 0.001)
				{
					E = Math.Atan(distance / Length);
				}
				double zeta = 0.0;
				double inputVelocity = 0.0;
				double outputVelocity = 0.0;

				// Inlet velocity comes from this node or its nearest ancestor with a positive
				// value, falling back to a search through the model from the inlet connector.
				// Outlet velocity comes from the first child's subtree.
				inputVelocity = GetVelocityFromNearesParent(te);

				if (inputVelocity < 0.0001)
				{ inputVelocity = this.GetVelocityFromAnyNearestElementToInConnector(te.ConnectorIn); }
				if (te.Childs != null && te.Childs.Count > 0)
				{
					outputVelocity = GetVelocityFromNearesChild(te.Childs[0]);
				}

				if (inputVelocity > 0.0 && outputVelocity > 0.0)
				{
					double dif = inputVelocity / outputVelocity;
					// E still equal to π/2 means no diameter difference was found, so the
					// natural-log formula is used. Example: dif = 2 gives 0.415 × 0.693 − 0.0099 ≈
					// 0.278.
					if (Math.Abs(E - (double)1.5707963267948966) < 0.001)
					{
						zeta = 0.4150 * Math.Log(dif) - 0.0099;
					}
					else
					{ zeta = -0.58038182760732 * Math.Pow(Math.Log10(dif), 2.0) + 0.68996565826337 * Math.Log10(dif) - 0.0002862281611 * E; }
					// Equal inlet and outlet velocities, within 0.001, override either formula
					// with 1.0.
					if (Math.Abs(dif - 1.0) < 0.001)
					{ zeta = 1.0; }
					double curVelocity = Common.MyUnit.CovertFromAPI(DisplayUnitType.DUT_METERS_PER_SECOND, te.Velocity);
					double Zi = zeta * Math.Pow(curVelocity, 2.0) / 2.0 * Common.MyUnit.CovertFromAPI(DisplayUnitType.DUT_KILOGRAMS_PER_CUBIC_METER, DuctSettings.GetDuctSettings(te.Element.Document).AirDensity);
					te.PressureDrop = Common.MyUnit.CovertToAPI(Zi, DisplayUnitType.DUT_PASCALS);
				}
			}
		}

		/// <summary>
		/// Looks for a velocity near a connector, starting with the owner's own velocity parameter.
		/// If that is below 0.001, it recurses through connected connectors of other elements that
		/// count as outflow. With elementConnectors empty, that means the model direction;
		/// otherwise the OUT mark recorded in the map. The first value above 0.001 is returned, and
		/// an exception returns the value found so far.
		/// </summary>
		private double GetVelocityFromAnyNearestElementToInConnector(Connector connector)
		{
			double veloc = 0;
			try
			{
				if (connector.Owner != null)
				{
					Parameter pVelocity = connector.Owner.get_Parameter(BuiltInParameter.RBS_VELOCITY);
					if (pVelocity == null)
					{
						pVelocity = connector.Owner.get_Parameter(BuiltInParameter.RBS_PRESSURE_VELOCITY_GRADIENT_PARAM);
					}
					if (pVelocity != null)
					{ veloc = pVelocity.AsDouble(); }
					if (veloc < 0.001 && connector.AllRefs != null && connector.AllRefs.Size > 0)
					{
						foreach (Connector rc in connector.AllRefs)
						{
							if (rc.Owner != null && rc.Owner.Id.IntegerValue != connector.Owner.Id.IntegerValue)
							{
								Connector outPutRc = null;
								if (elementConnectors == null || (elementConnectors != null && elementConnectors.Count == 0))
								{
									if (rc.Direction == FlowDirectionType.Out)
									{
										outPutRc = rc;
									}
								}
								else if (elementConnectors != null && elementConnectors.Count > 0 &&
									elementConnectors.ContainsKey(rc.Owner.Id.IntegerValue) && this.ContainsOrigin(rc, elementConnectors[rc.Owner.Id.IntegerValue]) &&
									GetConnectorsDirection(rc, elementConnectors[rc.Owner.Id.IntegerValue]) == SystemTypeEnumeration.ConnectorFlowDirection.OUT)
								{
									outPutRc = rc;
								}
								if (outPutRc != null)
								{
									veloc = GetVelocityFromAnyNearestElementToInConnector(rc);
									if (veloc > 0.001)
									{ return veloc; }
								}
							}
						}
					}
				}
			}
			catch
			{
			}
			return veloc;
		}

		/// <summary>
		/// Climbs through parents until a node with a positive velocity is found; returns 0 when
		/// the root is reached without one.
		/// </summary>
		private double GetVelocityFromNearesParent(SystemTreeElement te)
		{
			double velocity = 0;
			if (te.Velocity > 0)
			{ return te.Velocity; }

			if (te != null && te.Parent != null)
			{ velocity = GetVelocityFromNearesParent(te.Parent); }
			return velocity;
		}

		/// <summary>
		/// Depth-first search of descendants in child order; the first positive velocity wins,
		/// otherwise the result is 0.
		/// </summary>
		private double GetVelocityFromNearesChild(SystemTreeElement te)
		{
			double velocity = 0;
			if (te.Velocity > 0)
			{ return te.Velocity; }

			if (te != null && te.Childs != null && te.Childs.Count > 0)
			{
				foreach (SystemTreeElement childEl in te.Childs)
				{
					velocity = GetVelocityFromNearesChild(childEl);
					if (velocity > 0)
					{ break; }
				}
			}

			return velocity;

		}

		/// <summary>
		/// Duct tee estimate: zeta is 1.0 for one inlet with two outlets or two inlets with one
		/// outlet, counted over HVAC and piping connectors. Any other combination keeps zeta 0 and
		/// gives a drop of 0.
		/// </summary>
		private void CalculatePreasureDropForTee(MechanicalFitting mf, SystemTreeElement te, Connector inC, Connector outC, double gravity)
		{
			//Design point for TEE'S
			int conIn = 0;
			int conOut = 0;
			foreach (Connector c in mf.ConnectorManager.Connectors)
			{
				if (c.Domain == Domain.DomainHvac || c.Domain == Domain.DomainPiping)
				{
					if (c.Direction == FlowDirectionType.In)
					{ conIn++; }
					if (c.Direction == FlowDirectionType.Out)
					{ conOut++; }
				}
			}
			double zeta = 0.0;
			if (conIn == 1 && conOut == 2)
			{ zeta = 1.0; }
			else if (conIn == 2 && conOut == 1)
			{ zeta = 1.0; }
			//V1 = V2 = V3
			double curVelocity = Common.MyUnit.CovertFromAPI(DisplayUnitType.DUT_METERS_PER_SECOND, te.Velocity);
			// Example: zeta 1, v = 4 m/s and an air density of 1.2 kg/m³ give 16 / 2 × 1.2 = 9.6
			// Pa.
			double Zi = zeta * Math.Pow(curVelocity, 2.0) / 2.0 * Common.MyUnit.CovertFromAPI(DisplayUnitType.DUT_KILOGRAMS_PER_CUBIC_METER, DuctSettings.GetDuctSettings(te.Element.Document).AirDensity);
			te.PressureDrop = Common.MyUnit.CovertToAPI(Zi, DisplayUnitType.DUT_PASCALS);
		}
		#endregion private methods BALANCE

		#region public methods BALANCE
		/// <summary>
		/// Starts to build tree on continuous line
		/// </summary>
		/// <param name="conectorToGoFrom">the element that contains this connectore will be represented as the first element in the tree</param>
		/// <param name="SelectOnlyInModel"></param>
		/// <returns></returns>
		public SystemTreeElement BuildLineTree(Connector conectorToGoFrom, bool SelectOnlyInModel = false)
		{
			// The connector's owner becomes the root; all other work is done by the overload
			// below.
			Element eSystem = conectorToGoFrom.Owner;
			return BuildLineTree(eSystem, conectorToGoFrom, SelectOnlyInModel);
		}

		/// <summary>
		/// Starts to build tree on continuous line
		/// </summary>
		/// <param name="eSystem"></param>
		/// <param name="conectorToGoFrom"></param>
		/// <param name="SelectOnlyInModel"></param>
		/// <returns></returns>
		public SystemTreeElement BuildLineTree(Element eSystem, Connector conectorToGoFrom, bool SelectOnlyInModel = false, bool DesingPointMode = false)
		{
			// Connector-driven walk. It seeds elementConnectors for the start element, builds the
			// tree, and unless selecting or in design-point mode fills TotalLineDrop through the
			// elementConnectors-based SetLineDrop.
			SetSystemTypeEnumeration(eSystem);
			List<ElementId> visited = new List<ElementId>();
			Dictionary<ElementId, SystemTreeElement> leaves = new Dictionary<ElementId, SystemTreeElement>();
			SystemTreeElement tree = new SystemTreeElement(eSystem);
			List<SystemTreeElement> tempElementList = new List<SystemTreeElement>();
			// elementConnectors persists on the instance and Dictionary.Add throws for a key
			// already present, so the start element must not already be recorded in it. The start
			// connector is marked OUT.
			this.elementConnectors.Add(eSystem.Id.IntegerValue, new Dictionary<XYZ, SystemTypeEnumeration.ConnectorFlowDirection>());
			this.elementConnectors[eSystem.Id.IntegerValue].Add(conectorToGoFrom.Origin, SystemTypeEnumeration.ConnectorFlowDirection.OUT);
			MEPCurve mc = eSystem as MEPCurve;
			//check on first element that work
			if (mc != null)
			{
				ConnectorManager cm = mc.ConnectorManager;
				if (cm != null)
				{
					foreach (Connector c in cm.Connectors)
					{
						// Other connectors more than 0.001 away are marked IN. A family-instance
						// start gets only its start connector recorded at this point.
						if (c.Origin.DistanceTo(conectorToGoFrom.Origin) > 0.001 &&
							this.elementConnectors.ContainsKey(eSystem.Id.IntegerValue) &&
							!this.elementConnectors[eSystem.Id.IntegerValue].ContainsKey(c.Origin))
						{
							this.elementConnectors[eSystem.Id.IntegerValue].Add(c.Origin, SystemTypeEnumeration.ConnectorFlowDirection.IN);
						}
					}
				}
			}


			// firstConnector = true limits the start element to its start connector and the taps
			// along it.
			BuildSystemTree(conectorToGoFrom, tree, visited, tempElementList, leaves, true);

			if (!SelectOnlyInModel && !DesingPointMode)
			{
				SetLineDrop(tempElementList);
			}
			return tree;
		}

		/// <summary>
		/// Connects element from this SetOfLeaves of type and different down stream levels via its connectors
		/// </summary>
		/// <param name="e">e is the element that will be conected to child elements via connectors traversion</param>
		/// <param name="visited">List of elements that are already conected to tree</param>
		/// <param name="elements">List of possible children elements</param>
		/// <returns></returns>
		bool BuildSystemTree(Connector connectorToGoFrom, SystemTreeElement e, List<ElementId> visited,
			List<SystemTreeElement> elements, Dictionary<ElementId, SystemTreeElement> leaves, bool firstConnector)
		{
			// event 
			if (this.ElementValidationHandler != null)
			{
				// The validation event runs first, even for elements already visited; a cancelled
				// element is rejected and its branch is not walked.
				var evnArg = new CancelEventArgs(false);
				ElementValidationHandler(e, evnArg);
				if (evnArg.Cancel) { return false; }
			}
			#region check ID
			if (visited.Contains(e.Id))
			{ return false; }

			#endregion check ID

			#region check SYSTEM
			Parameter pSys = e.Element.get_Parameter(BuiltInParameter.RBS_DUCT_SYSTEM_TYPE_PARAM);

			// Only the presence of the system type parameter is tested here; its text is not
			// compared with any direction.
			if (pSys == null)
			{ return false; }

			#endregion check SYSTEM

			ConnectorManager cm = null;
			visited.Add(e.Id);

			#region determine connector type(MEP or not)
			if (e.Element is MEPCurve)
			{
				MEPCurve mc = (MEPCurve)e.Element;
				cm = mc.ConnectorManager;
			}
			if (e.Element is FamilyInstance)
			{
				FamilyInstance fi = (FamilyInstance)e.Element;
				cm = fi.MEPModel.ConnectorManager;
			}
			#endregion determine connector type(MEP or not)
			if (cm == null)
			{ return false; }

			// For an element reached from a neighbour, connectorToGoFrom is the connector facing
			// that neighbour. It is recorded as OUT and the element's other connectors as IN.
			// BuildLine(Element) and the velocity search later rely on this map for direction,
			// since this walk itself ignores model flow directions.
			if (!this.elementConnectors.ContainsKey(connectorToGoFrom.Owner.Id.IntegerValue) && cm != null)
			{
				this.elementConnectors.Add(connectorToGoFrom.Owner.Id.IntegerValue, new Dictionary<XYZ, SystemTypeEnumeration.ConnectorFlowDirection>());
				this.elementConnectors[connectorToGoFrom.Owner.Id.IntegerValue].Add(connectorToGoFrom.Origin, SystemTypeEnumeration.ConnectorFlowDirection.OUT);
				foreach (Connector c in cm.Connectors)
				{
					if (c.Origin.DistanceTo(connectorToGoFrom.Origin) > 0.001 &&
						this.elementConnectors.ContainsKey(connectorToGoFrom.Owner.Id.IntegerValue) &&
						!this.elementConnectors[connectorToGoFrom.Owner.Id.IntegerValue].ContainsKey(c.Origin))
					{
						this.elementConnectors[connectorToGoFrom.Owner.Id.IntegerValue].Add(c.Origin, SystemTypeEnumeration.ConnectorFlowDirection.IN);
					}
				}
			}
			#region CalculatePreasureDrop
			// Only the named pressure drop parameter is read here; unlike the direction-driven
			// walk, no built-in or connector drop is used.
			Parameter pPreasreDrop = e.Element.get_Parameter(SystemGlobalParameters.PressureDrop_ParameterName);
			if (pPreasreDrop != null)
			{
				e.PressureDrop = pPreasreDrop.AsDouble();
			}
			#endregion CalculatePreasureDrop
			elements.Add(e);
			leaves.Add(e.Id, e);

			Dictionary<int, List<XYZ>> orderedOrigins = null;
			// For a duct or pipe curve with more than two connectors, each connector origin is
			// projected onto the curve and grouped by its distance from the start origin, and each
			// group gets an order number. Example: length 10, start at one end, taps at 3 and 7.
			// On the first element distances are measured from the far end, so the tap at 7 gets
			// number 1 and the tap at 3 gets number 2. The 0.001 < distance < length test excludes
			// the ends.
			if (e.Element is MEPCurve && cm != null && cm.Connectors.Size > 2)
			{
				try
				{
					MEPCurve mc = (MEPCurve)e.Element;
					Curve ductCurve = (mc.Location as LocationCurve).Curve;
					double length = ductCurve.Length;
					Dictionary<XYZ, double> connectorOriginsProjPer = new Dictionary<XYZ, double>();
					XYZ connectorToGoFromOrigin = connectorToGoFrom.Origin;
					if (firstConnector)
					{
						foreach (Connector c in cm.Connectors)
						{
							if ((length - c.Origin.DistanceTo(connectorToGoFrom.Origin)) < 0.0001)
							{
								connectorToGoFromOrigin = c.Origin;
							}
						}
					}
					foreach (Connector connector in cm.Connectors)
					{
						XYZ pointProjPerpendic = MyGeometry.GetPointProjectedPerpendicular(ductCurve as Line, connector.Origin);
						if (pointProjPerpendic.DistanceTo(connectorToGoFromOrigin) > 0.001 && pointProjPerpendic.DistanceTo(connectorToGoFromOrigin) < length)
						{
							connectorOriginsProjPer.Add(connector.Origin, pointProjPerpendic.DistanceTo(connectorToGoFromOrigin));
						}
					}
					if (connectorOriginsProjPer != null && connectorOriginsProjPer.Count > 0)
					{
						// Sorting by distance and rebuilding the dictionary gives the order that
						// the numbering loop then walks. Origins whose distances differ by less
						// than 0.0001 share one number, and temp keeps each origin in a single
						// group.
						var sortedDictionary = from entry in connectorOriginsProjPer orderby entry.Value ascending select entry;
						connectorOriginsProjPer = sortedDictionary.ToDictionary(kv => kv.Key, kv => kv.Value);
						orderedOrigins = new Dictionary<int, List<XYZ>>();
						List<XYZ> temp = new List<XYZ>();
						int j = 1;
						foreach (var v in connectorOriginsProjPer)
						{
							if (!CheckIfIsInserted(v.Key, temp))
							{
								List<XYZ> ordOrigins = new List<XYZ>();
								ordOrigins.Add(v.Key);
								temp.Add(v.Key);
								foreach (var v1 in connectorOriginsProjPer)
								{
									if (!CheckIfIsInserted(v1.Key, ordOrigins) && !CheckIfIsInserted(v1.Key, temp) &&
										Math.Abs(v.Value - v1.Value) < 0.0001)
									{
										ordOrigins.Add(v1.Key);
										temp.Add(v1.Key);
									}
								}
								orderedOrigins.Add(j, ordOrigins);
								j = j + 1;
							}
						}
					}
				}
				catch { }
			}
			// On the start element, taps are followed first: connectors lying between the start
			// connector and a full curve length away. Their references are walked as children and
			// marked with their tap order. A family-instance start has length 0 here, so none of
			// its connectors passes this filter.
			if (firstConnector == true)
			{
				double intLength = 0.0;
				if (e.Element is MEPCurve)
				{
					MEPCurve mc = (MEPCurve)e.Element;
					LocationCurve lc = mc.Location as LocationCurve;
					intLength = lc.Curve.Length;
				}
				foreach (Connector c in cm.Connectors)
				{
					if (firstConnector && c.Origin.DistanceTo(connectorToGoFrom.Origin) > 0.001 &&
						c.Origin.DistanceTo(connectorToGoFrom.Origin) < intLength && c.ConnectorType != ConnectorType.Logical)
					{
						if (c.Domain == Domain.DomainHvac || c.Domain == Domain.DomainPiping)
						{
							foreach (Connector rc in c.AllRefs)
							{
								if (rc.ConnectorType == ConnectorType.Logical)
								{
									continue;
								}
								SystemTreeElement child = new SystemTreeElement(rc.Owner);
								if (BuildSystemTree(rc, child, visited, elements, leaves, false))
								{
									if (orderedOrigins != null)
									{ SetAdditionalInfoForTreeElement(c, ref child, orderedOrigins); }
									e.AddChild(child);
									leaves.Remove(e.Id);
								}
							}
						}
					}
				}
			}
			// Then come the remaining links. On the start element only the start connector itself
			// is followed, and the loop stops after its first HVAC or piping match. On later
			// elements every connector is followed, and the one leading back is rejected by the
			// visited check.
			foreach (Connector c in cm.Connectors)
			{
				if (firstConnector && c.Origin.DistanceTo(connectorToGoFrom.Origin) > 0.001)
				{
					continue;
				}
				if (c.ConnectorType == ConnectorType.Logical)
				{
					continue;
				}
				if (c.Domain == Domain.DomainHvac || c.Domain == Domain.DomainPiping)
				{
					foreach (Connector rc in c.AllRefs)
					{
						if (rc.ConnectorType == ConnectorType.Logical)
						{
							continue;
						}
						SystemTreeElement child = new SystemTreeElement(rc.Owner);
						if (BuildSystemTree(rc, child, visited, elements, leaves, false))
						{
							if (orderedOrigins != null)
							{ SetAdditionalInfoForTreeElement(c, ref child, orderedOrigins); }
							e.AddChild(child);
							leaves.Remove(e.Id);
						}
					}
					if (firstConnector)
					{ break; }
				}
			}

			return true;
		}

		/// <summary>
		/// Marks the child as tapped directly off the curve when the connector it hangs from lies
		/// within 0.001 of a numbered origin, and stores that group's number. If several groups
		/// match, the last one wins.
		/// </summary>
		public void SetAdditionalInfoForTreeElement(Connector c, ref SystemTreeElement child, Dictionary<int, List<XYZ>> orderedOrigins)
		{
			try
			{
				foreach (var v in orderedOrigins)
				{
					if (v.Value != null)
					{
						foreach (var p in v.Value)
						{
							if (p.DistanceTo(c.Origin) < 0.001)
							{
								child.directConnectionToPipe = true;
								child.orderNumber = v.Key;
							}
						}
					}
				}
			}
			catch { }
		}

		/// <summary>
		/// elementConnectors-based counterpart of SetLineDrop: lines follow the recorded IN/OUT
		/// marks instead of model flow directions, and the supply-line rules are always applied.
		/// </summary>
		public void SetLineDrop(List<SystemTreeElement> elements)
		{
			foreach (SystemTreeElement e in elements)
			{
				SystemTreeElement tree = BuildLine(e.Element);
				if (tree.ConnectorIn == null && tree.ConnectorOut == null)
				{ continue; }
				CalculateSupplyLine(tree, false);
				e.TotalLineDrop = tree.TotalLineDrop;
			}
		}

		/// <summary>
		/// Counts an origin as inserted when any listed point has the same hash code.
		/// </summary>
		private bool CheckIfIsInserted(XYZ origin, List<XYZ> alreadyInserted)
		{
			bool isInserted = false;
			foreach (XYZ v in alreadyInserted)
			{
				if (v.GetHashCode() == origin.GetHashCode())
				{ isInserted = true; }
			}
			return isInserted;
		}

		public SystemTreeElement BuildLine(Element eSystem)
		{
			List<ElementId> visited = new List<ElementId>();
			SystemTreeElement tree = new SystemTreeElement(eSystem);
			BuildLine(tree, visited);
			return tree;
		}
		/// <summary>
		/// Follows connectors of e recorded as IN to referenced connectors recorded as OUT on their
		/// owners, storing e's side as ConnectorIn and the child's side as ConnectorOut. Elements
		/// never entered in elementConnectors end the line, and connectors whose origin was not
		/// recorded are ignored.
		/// </summary>
		bool BuildLine(SystemTreeElement e, List<ElementId> visited)
		{

			if (visited.Contains(e.Id))
			{
				return false;
			}
			if (!this.elementConnectors.ContainsKey(e.Id.IntegerValue))
			{ return false; }

			string systemClasification = e.Element.get_Parameter(BuiltInParameter.RBS_DUCT_SYSTEM_TYPE_PARAM).AsString();
			if (systemClasification == null)
			{ return false; }

			ConnectorManager cm = null;
			visited.Add(e.Id);

			#region determine connector type (MEP or not)
			if (e.Element is MEPCurve)
			{
				MEPCurve mc = (MEPCurve)e.Element;
				cm = mc.ConnectorManager;
			}
			if (e.Element is FamilyInstance)
			{
				FamilyInstance fi = (FamilyInstance)e.Element;
				cm = fi.MEPModel.ConnectorManager;
			}
			#endregion determine connector type (MEP or not)
			if (cm == null) { return false; }

			#region CalculatePreasureDrop
			Parameter pPreasreDrop = e.Element.get_Parameter(SystemGlobalParameters.PressureDrop_ParameterName);
			if (pPreasreDrop != null)
			{ e.PressureDrop = pPreasreDrop.AsDouble(); }
			#endregion CalculatePreasureDrop

			#region CalculateVelocity
			Parameter pVelocity = e.Element.get_Parameter(BuiltInParameter.RBS_VELOCITY);
			if (pVelocity == null)
			{ pVelocity = e.Element.get_Parameter(BuiltInParameter.RBS_PRESSURE_VELOCITY_GRADIENT_PARAM); }
			if (pVelocity != null)
			{ e.Velocity = pVelocity.AsDouble(); }
			#endregion CalculateVelocity

			#region ...
			foreach (Connector c in cm.Connectors)
			{
				if (c.ConnectorType == ConnectorType.Logical)
				{ continue; }
				if (!ContainsOrigin(c, this.elementConnectors[c.Owner.Id.IntegerValue]))
				{ continue; }
				if (c.Domain == Domain.DomainHvac || c.Domain == Domain.DomainPiping)
				{

					if (this.GetConnectorsDirection(c, this.elementConnectors[c.Owner.Id.IntegerValue]) == SystemTypeEnumeration.ConnectorFlowDirection.IN)
					{
						if (this.GetConnectorsDirection(c, this.elementConnectors[c.Owner.Id.IntegerValue]) == SystemTypeEnumeration.ConnectorFlowDirection.IN)
						{
							e.ConnectorIn = c;
						}
						else
						{
							e.ConnectorOut = c;
						}

						foreach (Connector rc in c.AllRefs)
						{
							if (rc.ConnectorType == ConnectorType.Logical)
							{ continue; }
							if (this.elementConnectors.ContainsKey(rc.Owner.Id.IntegerValue) && this.ContainsOrigin(rc, this.elementConnectors[rc.Owner.Id.IntegerValue]))
							{
								if (rc.Domain == Domain.DomainHvac || rc.Domain == Domain.DomainPiping)
								{
									if (this.GetConnectorsDirection(rc, this.elementConnectors[rc.Owner.Id.IntegerValue]) == SystemTypeEnumeration.ConnectorFlowDirection.OUT)
									{
										SystemTreeElement child = new SystemTreeElement(rc.Owner);
										if (this.GetConnectorsDirection(rc, this.elementConnectors[rc.Owner.Id.IntegerValue]) == SystemTypeEnumeration.ConnectorFlowDirection.OUT)
										{
											child.ConnectorOut = rc;
										}
										else
										{
											child.ConnectorIn = rc;
										}
										if (child.ConnectorOut != null)
										{
											if (BuildLine(child, visited))
											{
												e.AddChild(child);
											}
										}
										else if (child.ConnectorIn != null)
										{
											if (BuildLine(child, visited))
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
			#endregion ...
			return true;
		}

		/// <summary>
		/// True when GetConnectorsDirection finds a recorded origin, that is, any direction except
		/// NONE.
		/// </summary>
		private bool ContainsOrigin(Connector c, Dictionary<XYZ, SystemTypeEnumeration.ConnectorFlowDirection> cElementConnectors)
		{
			SystemTypeEnumeration.ConnectorFlowDirection connDirection = GetConnectorsDirection(c, cElementConnectors);
			if (connDirection == SystemTypeEnumeration.ConnectorFlowDirection.NONE)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Matches by position rather than key equality: the first recorded origin within 0.0001 of
		/// the connector's origin supplies the direction. If none is that close, the result is
		/// NONE.
		/// </summary>
		private SystemTypeEnumeration.ConnectorFlowDirection GetConnectorsDirection(Connector c, Dictionary<XYZ, SystemTypeEnumeration.ConnectorFlowDirection> cElementConnectors)
		{
			foreach (var cOriginDirection in cElementConnectors)
			{
				if (cOriginDirection.Key.DistanceTo(c.Origin) < 0.0001)
				{
					return cOriginDirection.Value;
				}
			}
			return SystemTypeEnumeration.ConnectorFlowDirection.NONE;
		}

		/// <summary>
		/// Roots built by BuildBalancingTrees; both are null until it has run.
		/// </summary>
		public SystemTreeElement GetBalanceTreeReturn()
		{ return teReturn; }

		public SystemTreeElement GetBalanceTreeSuply()
		{ return teSupply; }

		/// <summary>
		/// Leaf-level balancing, which needs BuildBalancingTrees first and each supply leaf id to
		/// be a return leaf too, since leavesReturn is indexed without a check. Each leaf pair's
		/// path drop (leaf drop, supply line and return line) is compared with the largest one. The
		/// difference becomes both leaves' balancing drop. Sibling groups are then reduced so that
		/// a shared part moves to the parent.
		/// </summary>
		public void BalanceSystem2()
		{
			List<SystemTreeElement> elementsS = new List<SystemTreeElement>();
			List<SystemTreeElement> elementsR = new List<SystemTreeElement>();
			// The direction-based SetLineDrop recomputes TotalLineDrop for all leaves first; the
			// totals below depend on it.
			elementsS.AddRange(this.leavesSupply.Values);
			SetLineDrop(elementsS, new TreeWalkDirection(TreeWalkDirection.Direction.Supply));
			elementsR.AddRange(this.leavesReturn.Values);
			SetLineDrop(elementsR, new TreeWalkDirection(TreeWalkDirection.Direction.Return));
			double longest = 0;
			//define max elements based on Supply
			foreach (SystemTreeElement te in this.leavesSupply.Values)
			{
				SystemTreeElement teRetLeaf = leavesReturn[te.Id];
				// Example: pair totals of 100, 80 and 65 give longest 100, so the balancing drops
				// become 0, 20 and 35.
				double pd = te.PressureDrop + te.TotalLineDrop + teRetLeaf.TotalLineDrop;
				if (pd > longest)
				{ longest = pd; }
			}
			// set all required preasure drop for leaves
			foreach (SystemTreeElement teS in this.leavesSupply.Values)
			{
				SystemTreeElement teR = leavesReturn[teS.Id];
				Parameter pS = teS.Element.get_Parameter(SystemGlobalParameters.PressureDropB_ParameterName);
				Parameter pR = teR.Element.get_Parameter(SystemGlobalParameters.PressureDropB_ParameterName);
				double trs = teS.PressureDrop + teS.TotalLineDrop + teR.TotalLineDrop;
				teS.PressureDropB = longest - trs;
				teR.PressureDropB = longest - trs;
				teS.Balanced = true;
				teR.Balanced = true;
				teS.Optimized = false;
				teR.Optimized = false;
				if (pS != null)
				{
					pS.Set(longest - trs);
					pR.Set(longest - trs);
				}
			}
			//optimize elements
			Dictionary<ElementId, List<SystemTreeElement>> SetOfLeavesSupply = new Dictionary<ElementId, List<SystemTreeElement>>();
			// Leaves are grouped by their parent's id; this relies on each leaf having a parent.
			foreach (SystemTreeElement teL in this.leavesSupply.Values)
			{
				SystemTreeElement teParent = teL.Parent;
				if (!SetOfLeavesSupply.ContainsKey(teParent.Id))
				{
					SetOfLeavesSupply.Add(teParent.Id, new List<SystemTreeElement>());
				}
				SetOfLeavesSupply[teParent.Id].Add(teL);
			}
			Dictionary<ElementId, List<SystemTreeElement>> SetOfLeavesReturn = new Dictionary<ElementId, List<SystemTreeElement>>();
			foreach (SystemTreeElement teL in this.leavesReturn.Values)
			{
				SystemTreeElement teParent = teL.Parent;
				if (!SetOfLeavesReturn.ContainsKey(teParent.Id))
				{
					SetOfLeavesReturn.Add(teParent.Id, new List<SystemTreeElement>());
				}
				SetOfLeavesReturn[teParent.Id].Add(teL);
			}
			// optimize elementsSupply and elementsReturn
			foreach (SystemTreeElement teLS in this.leavesSupply.Values)
			{
				List<SystemTreeElement> setLeefsS = SetOfLeavesSupply[teLS.Parent.Id];
				SystemTreeElement teRetLeaf = leavesReturn[teLS.Id];
				List<SystemTreeElement> setLeefsR = SetOfLeavesReturn[teRetLeaf.Parent.Id];
				// For each pair not yet optimized, the smaller sibling group of the two trees is
				// balanced, and the return group is used on a tie. BalanceSet marks its members
				// optimized, so later leaves whose own leaf or paired leaf was already optimized
				// skip this step.
				if (teLS.Optimized == false && teRetLeaf.Optimized == false)
				{
					if (setLeefsS.Count < setLeefsR.Count)
					{
						BalanceSet(setLeefsS);
					}
					else
					{
						BalanceSet(setLeefsR);
					}
				}
			}
		}

		/// <summary>
		/// Moves the part shared by a sibling group up to the parent. It subtracts the group's
		/// smallest balancing drop from each member, writes the results to their parameters, and
		/// gives the parent that minimum. Example: 20 and 35 become 0 and 15, and the parent gets
		/// 20. The set must not be empty, and every member and the parent need the balancing
		/// parameter.
		/// </summary>
		private void BalanceSet(List<SystemTreeElement> set)
		{
			double min = double.MaxValue;
			SystemTreeElement parent = set[0].Parent;

			foreach (SystemTreeElement te in set)
			{
				if (te.PressureDropB < min)
				{
					min = te.PressureDropB;
				}
			}
			foreach (SystemTreeElement te in set)
			{
				Parameter teP = te.Element.get_Parameter(SystemGlobalParameters.PressureDropB_ParameterName);
				te.PressureDropB = te.PressureDropB - min;
				teP.Set(te.PressureDropB);
				te.Optimized = true;
			}
			Parameter pP = parent.Element.get_Parameter(SystemGlobalParameters.PressureDropB_ParameterName);
			parent.Balanced = true;
			parent.PressureDropB = min;
			pP.Set(min);
		}

		/// <summary>
		/// Prepares the balancing state. The supply tree is walked forward and the return tree
		/// backward, with visited cleared in between so one element may belong to both. Elements
		/// without a balancing parameter are then spliced out. Finally line drops are computed that
		/// stop at the next balanced element.
		/// </summary>
		public void BuildBalancingTrees(Element eSupply, Element eReturn)
		{
			elementsSupply = new List<SystemTreeElement>();
			elementsReturn = new List<SystemTreeElement>();
			leavesSupply = new Dictionary<ElementId, SystemTreeElement>();
			leavesReturn = new Dictionary<ElementId, SystemTreeElement>();
			List<ElementId> visited = new List<ElementId>();
			teSupply = new SystemTreeElement(eSupply);
			teReturn = new SystemTreeElement(eReturn);
			BuildTree(new TreeWalkDirection(TreeWalkDirection.Direction.Supply), teSupply, visited, elementsSupply, leavesSupply);
			visited.Clear();
			BuildTree(new TreeWalkDirection(TreeWalkDirection.Direction.Return), teReturn, visited, elementsReturn, leavesReturn);
			BuildBalancingTree(elementsSupply);
			BuildBalancingTree(elementsReturn);
			SetLineDropBalanced(elementsSupply, new TreeWalkDirection(TreeWalkDirection.Direction.Supply));
			SetLineDropBalanced(elementsReturn, new TreeWalkDirection(TreeWalkDirection.Direction.Return));
		}

		/// <summary>
		/// Computes TotalLineDrop only for elements carrying the balancing parameter, with stop set
		/// so each sum ends at the next element that has it; other elements keep their previous
		/// value.
		/// </summary>
		public void SetLineDropBalanced(List<SystemTreeElement> elements, TreeWalkDirection direction)
		{
			foreach (SystemTreeElement e in elements)
			{
				if (e.Element.get_Parameter(SystemGlobalParameters.PressureDropB_ParameterName) != null)
				{
					SystemTreeElement tree = BuildLine(e.Element, direction);
					if (direction.WalkDirection == TreeWalkDirection.Walk.WalkForward)
					{
						CalculateSupplyLine(tree, true);
					}
					else
					{
						CalculateReturnLine(tree, true);
					}
					e.TotalLineDrop = tree.TotalLineDrop;
				}
			}
		}

		/// <summary>
		/// Runs at most 10 passes over both trees, until one pass reports both fully balanced. The
		/// &amp; also evaluates the return tree when the supply pass failed, so both trees advance
		/// on every pass.
		/// </summary>
		public void BalanceSystem()
		{
			bool retVal = false;
			int i = 0;
			while (retVal == false && i < 10)
			{
				retVal = BalanceSystem(teSupply, new TreeWalkDirection(TreeWalkDirection.Direction.Supply));
				retVal = retVal & BalanceSystem(teReturn, new TreeWalkDirection(TreeWalkDirection.Direction.Return));
				i++;
			}
		}

		/// <summary>
		/// Post-order: unbalanced children are handled first, and if any of them fails, this node
		/// waits for a later pass. A node with fewer than two children just marks them. Otherwise
		/// each child's path drop is its own drop plus its line drop plus the section beyond it.
		/// All sections must end at the same element, or the node waits; each child then gets
		/// longest minus its own total.
		/// </summary>
		private bool BalanceSystem(SystemTreeElement tree, TreeWalkDirection direction)
		{
			bool retVal = true;
			foreach (SystemTreeElement te in tree.Childs)
			{
				// An already balanced child is skipped; its siblings are still walked.
				if (te.Balanced)
				{ continue; }
				retVal = retVal & BalanceSystem(te, direction);
			}
			if (!retVal)
			{ return retVal; }
			if (tree.Childs.Count < 2)
			{
				foreach (SystemTreeElement te in tree.Childs)
				{
					te.Balanced = true;
					SetLeavesBalanced(te);
				}
				return true;
			}

			double longest = 0;
			ElementId ids = null;
			foreach (SystemTreeElement te in tree.Childs)
			{
				GetSectionResult gsr = GetSectionPressureDrop(te, direction);
				// Example: children with totals 12 and 7 give longest 12, so their balancing drops
				// become 0 and 5.
				double trs = te.PressureDrop + te.TotalLineDrop + gsr.sectionDrop;
				if (ids == null)
				{
					ids = gsr.lastId;
				}
				else if (ids != gsr.lastId)
				{
					return false;
				}

				if (trs > longest)
				{ longest = trs; }
			}
			foreach (SystemTreeElement te in tree.Childs)
			{
				GetSectionResult gsr = GetSectionPressureDrop(te, direction);
				double trs = te.PressureDrop + te.TotalLineDrop + gsr.sectionDrop;
				Parameter p = te.Element.get_Parameter(SystemGlobalParameters.PressureDropB_ParameterName);
				// Inner elements without the balancing parameter were spliced out by
				// BuildBalancingTree; a leaf without it keeps no extra drop.
				if (p != null)
				{ p.Set(longest - trs); }
				te.PressureDropB = longest - trs;
				te.Balanced = true;
				SetLeavesBalanced(te);
			}
			return true;
		}

		/// <summary>
		/// Marks the matching leaf in both leaf maps, since the supply and return trees can share
		/// ids.
		/// </summary>
		private void SetLeavesBalanced(SystemTreeElement e)
		{
			if (leavesSupply.ContainsKey(e.Id))
			{ leavesSupply[e.Id].Balanced = true; }
			if (leavesReturn.ContainsKey(e.Id))
			{ leavesReturn[e.Id].Balanced = true; }
		}

		/// <summary>
		/// Measures the drop beyond e up to where balancing must continue. It walks the first-child
		/// chain, adding line drops and, for balanced nodes, their TotalPressureDrop; the first
		/// unbalanced node ends the section. On reaching a leaf, it switches to the same leaf in
		/// the opposite tree and climbs its parents under the same rule, returning the last
		/// balanced node's id at that root.
		/// </summary>
		private GetSectionResult GetSectionPressureDrop(SystemTreeElement e, TreeWalkDirection direction)
		{
			SystemTreeElement lte = e;
			double sectionDrop = 0;
			while (lte.Childs.Count > 0)
			{
				lte = lte.Childs[0];
				sectionDrop += lte.TotalLineDrop;
				if (!lte.Balanced)
				{
					return new GetSectionResult(lte.Id, sectionDrop);
				}
				sectionDrop += lte.TotalPressureDrop;
			}
			if (direction.WalkDirection == TreeWalkDirection.Walk.WalkForward)
			{
				// The leaf must exist in the opposite leaf map; the dictionary indexer throws
				// otherwise.
				lte = leavesReturn[lte.Id];
			}
			else
			{
				lte = leavesSupply[lte.Id];
			}
			sectionDrop += lte.TotalLineDrop;
			lte = lte.Parent;
			SystemTreeElement id = lte;
			while (lte != null)
			{
				sectionDrop += lte.TotalLineDrop;
				if (!lte.Balanced)
				{
					return new GetSectionResult(lte.Id, sectionDrop);
				}
				sectionDrop += lte.TotalPressureDrop;
				id = lte;
				lte = lte.Parent;
			}
			return new GetSectionResult(id.Id, sectionDrop);
		}

		/// <summary>
		/// Splices out elements without the balancing parameter: an inner node hands its children
		/// to its own parent and leaves the tree, while roots and leaves without the parameter stay
		/// in place. All such elements count as balanced, so BalanceSystem skips them.
		/// </summary>
		private void BuildBalancingTree(List<SystemTreeElement> elements)
		{
			foreach (SystemTreeElement e in elements)
			{
				if (e.Element.get_Parameter(SystemGlobalParameters.PressureDropB_ParameterName) == null)
				{
					if (e.Parent != null && e.Childs.Count != 0)
					{
						e.Parent.RemoveChild(e);
						foreach (SystemTreeElement child in e.Childs)
						{
							e.Parent.AddChild(child);
						}
					}
					e.Balanced = true;
				}
			}
		}

		/// <summary>
		/// Direction walk used for balancing. It works like the direction-driven BuildSystemTree
		/// but follows only piping-domain connectors. Elements without the system type parameter or
		/// with empty classification pass; any other text must contain the direction marker.
		/// </summary>
		private bool BuildTree(TreeWalkDirection d, SystemTreeElement e, List<ElementId> visited, List<SystemTreeElement> elements, Dictionary<ElementId, SystemTreeElement> leaves)
		{
			if (visited.Contains(e.Id))
			{
				return false;
			}
			Parameter pSys = e.Element.get_Parameter(BuiltInParameter.RBS_DUCT_SYSTEM_TYPE_PARAM);
			string systemClasification;
			if (pSys != null)
			{
				systemClasification = pSys.AsString();
				if (!String.IsNullOrEmpty(systemClasification) &&
					(!String.IsNullOrEmpty(systemClasification) && systemClasification.IndexOf(d.GetDirection()) < 0))
				{
					return false;
				}
			}
			ConnectorManager cm = null;
			visited.Add(e.Id);
			if (e.Element is MEPCurve)
			{
				MEPCurve mc = (MEPCurve)e.Element;
				cm = mc.ConnectorManager;
			}
			if (e.Element is FamilyInstance)
			{
				FamilyInstance fi = (FamilyInstance)e.Element;
				cm = fi.MEPModel.ConnectorManager;
			}
			if (cm == null)
			{
				return false;
			}

			GetElementsPreasureDrop(d, e, cm);

			elements.Add(e);
			leaves.Add(e.Id, e);
			foreach (Connector c in cm.Connectors)
			{
				if (c.ConnectorType == ConnectorType.Logical)
				{
					continue;
				}
				if (c.Domain == Domain.DomainPiping && c.Direction == d.GetFlowOut())
				{
					foreach (Connector rc in c.AllRefs)
					{
						if (rc.ConnectorType == ConnectorType.Logical)
						{
							continue;
						}
						if (rc.Direction == d.GetFlowIn())
						{
							SystemTreeElement child = new SystemTreeElement(rc.Owner);
							if (BuildTree(d, child, visited, elements, leaves))
							{
								e.AddChild(child);
								leaves.Remove(e.Id);
							}
						}
					}
				}
			}
			return true;
		}
		#endregion public methods BALANCE

		/// <summary>
		/// Result of GetSectionPressureDrop: the element where the section ends and the drop summed
		/// up to that point.
		/// </summary>
		private class GetSectionResult
		{
			public ElementId lastId;
			public double sectionDrop;

			public GetSectionResult(ElementId lastId, double sectionDrop)
			{
				this.lastId = lastId;
				this.sectionDrop = sectionDrop;
			}
		}

		#endregion private methods
		#endregion methods
		#endregion public methods

		#region private field
		/// <summary>
		/// Roots of the balancing trees, set by BuildBalancingTrees and read by the balancing
		/// methods.
		/// </summary>
		private SystemTreeElement teSupply;
		private SystemTreeElement teReturn;
		/// <summary>
		/// Set only by the commandData constructor; UpdatePressureDropForDuctFitting and the elbow
		/// estimate depend on it.
		/// </summary>
		private Autodesk.Revit.UI.ExternalCommandData _commandData;

		private Autodesk.Revit.Creation.Application _appCreation;
		private Autodesk.Revit.ApplicationServices.Application _applicationServices;
		private Autodesk.Revit.UI.UIDocument _uidoc;

		/// <summary>
		/// Key is element ID, value is a HashMap with key connectorOrigin and value connectorType
		/// </summary>
		public Dictionary<int, Dictionary<XYZ, SystemTypeEnumeration.ConnectorFlowDirection>> elementConnectors =
			new Dictionary<int, Dictionary<XYZ, SystemTypeEnumeration.ConnectorFlowDirection>>();

		/// <summary>
		/// Leaf maps of the balancing trees, keyed by element id; BalanceSystem2,
		/// GetSectionPressureDrop and SetLeavesBalanced look leaves up across the two trees by id.
		/// </summary>
		private Dictionary<ElementId, SystemTreeElement> leavesSupply;
		private Dictionary<ElementId, SystemTreeElement> leavesReturn;
		#endregion private field

		#endregion methods
	}
	#endregion class SystemManager
}
