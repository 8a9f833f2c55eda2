/*
 * Runs the two commands that fill a virtual grid with sprinklers or duct terminals. Each one takes
 * a grid element from the selection or a prompt, resolves its room or space and builds a
 * VirtualGridManager with the matching insert manager. It then asks for a family symbol and places
 * instances at the grid coordinates through SpecialGrid.PlaceOnCoords. The placed elements are
 * grouped under a new GUID bound to the grid's id, both id lists are stored in project info, and
 * the grid is bound to the new group. Cancelling a prompt, or having no space or grid info,
 * returns with nothing placed.
 */
using System;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsLC.InsertElements.VirtualGrid;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.InsertElements.Sprinklers;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using PelreLia.Revit.BID.ExtentionsLC.InsertElements.Diffusers;
using PelreLia.Revit.BID.ExtentionsLC.InsertElements.VirtualGrid.Binding;
using PelreLia.Revit.BID.ExtentionsLC.InsertElements.Grouping;
using static PelreLia.Revit.BID.ExtentionsLC.Common.SelectionFilter;
using System.Collections.Generic;
using Autodesk.Revit.UI.Selection;

namespace PelreLia.Revit.BID.ExtentionsLC.InsertElements.VirtualGrid
{

	public class VGFamilyInstanceInsertionManager
	{
		/// <summary>
		/// Used only to open the family symbol picker.
		/// </summary>
		private ExternalCommandData _commandData;

		public VGFamilyInstanceInsertionManager(ExternalCommandData commandData)
		{
			this._commandData = commandData;
		}

		public void InsertToVirtualGridSprinkler(Document doc, bool groupInsertedElements, string caption)
		{
			FamilyInstance virtualGridElement = VirtualGridSubcomponent.GetVirtualGridFromSelectionOrPrompt(doc, new SprinklerMarkAndHiddenGroupSelectionFilter());
			if (virtualGridElement == null)
			{
				return;
			}
			SpatialElement space = ElementInfoCS.GetSpatialElement(virtualGridElement, false);
			if (space != null)
			{
				SprinklerInsertManager sprinklerInsertManager = new SprinklerInsertManager();
				VirtualGridManager vgm = new VirtualGridManager(virtualGridElement, sprinklerInsertManager, space);
				if (vgm.GridInfo != null)
				{
					FamilySymbol fs = SelectionUtils.PromptUserToSelectFamilySymbol(_commandData, BuiltInCategory.OST_Sprinklers, caption);
					if (fs == null)
					{
						return;
					}
					try
					{
						// The grid origin takes the grid element's location Z so coordinates are
						// produced at that height; if this fails, the old origin is kept.
						vgm.GridInfo.Origin = new XYZ(vgm.GridInfo.Origin.X, vgm.GridInfo.Origin.Y, MyGeometry.GetLocationPointPoint(virtualGridElement).Z);
					}
					catch (Exception)
					{
					}
					XYZ[,] coords = vgm.GetCoords();
					//lets get level
					Level l = LevelUtil.GetLevelByElevation(MyGeometry.GetLocationPointPoint(virtualGridElement).Z, true, doc);

					// Only sprinklers receive the level found from the grid element's elevation;
					// the diffuser path passes none.
					List<InsertedElement> sprinkles = SpecialGrid.PlaceOnCoords(sprinklerInsertManager, doc, coords, fs, space, l);
					//now grouping
					GroupToGroupBinding groupEditingBinding = new GroupToGroupBinding(GroupToGroupBindingType.ObjectToPalceHolder, vgm.VGridID);
					// Each insertion creates a new group id, while the binding points back to the
					// grid through its VGridID.
					string newGroupId = Guid.NewGuid().ToString();
					RvtGroup.MakeGroupXY(sprinkles, space, "--INVALID--", groupEditingBinding, newGroupId, vgm);
					//update project info string
					GroupProjectInfoPersistence pi_store = GroupProjectInfoPersistence.Init(doc);
					// The grid's element ids and the new group's element ids are each stored under
					// their own key, with a fresh Init and a Serialize around each write.
					pi_store.SetGroupIds(vgm.VGridID, InsertedElement.ToElementIds(vgm.VgElements));
					pi_store.Serialize();
					pi_store = GroupProjectInfoPersistence.Init(doc);
					pi_store.SetGroupIds(newGroupId, InsertedElement.ToElementIds(sprinkles));
					pi_store.Serialize();
					// Binding comes last, after both id lists have been stored.
					vgm.BindToGroup(newGroupId);
				}
			}
		}

		public void InsertToVirtualGrid(Document doc, bool groupInsertedElements, string formCaption)
		{
			// A grid element must pass both the diffuser virtual grid filter and the hidden group
			// filter.
			List<ISelectionFilter> fList = new List<ISelectionFilter>();
			fList.Add(new DiffuserVirtualGridElementSelectionFilter());
			fList.Add(new HiddenGroupElementSelectionFilter());
			LogicalAndSelectionFilter finalFilter = new LogicalAndSelectionFilter(fList);
			FamilyInstance virtualGridElement = VirtualGridSubcomponent.GetVirtualGridFromSelectionOrPrompt(doc, finalFilter);

			if (virtualGridElement == null)
			{
				return;
			}
			SpatialElement space = ElementInfoCS.GetSpatialElement(virtualGridElement, false);

			if (space != null)
			{
				DiffuserInsertManager diffuserInsertManager = new DiffuserInsertManager();
				VirtualGridManager vgm = new VirtualGridManager(virtualGridElement, diffuserInsertManager, space);
				if (vgm.GridInfo != null)
				{
					FamilySymbol fs = SelectionUtils.PromptUserToSelectFamilySymbol(_commandData, BuiltInCategory.OST_DuctTerminal, formCaption);
					if (fs == null)
					{
						return;
					}
					try
					{
						// Diffuser elevation is recomputed from the grid element's location before
						// coordinates are taken; if this fails, the existing values are kept.
						vgm.RecalculateDiffuserElevation(MyGeometry.GetLocationPointPoint(virtualGridElement));
					}
					catch (Exception)
					{
					}
					XYZ[,] coords = vgm.GetCoords();
					// The insert manager is assigned after coordinates are computed, although the
					// constructor already received it.
					vgm.InsertManager = diffuserInsertManager;
					List<InsertedElement> diffusers = SpecialGrid.PlaceOnCoords(diffuserInsertManager, doc, coords, fs, space);
					// When grouping is off, the placed diffusers are left ungrouped and unrecorded.
					if (!groupInsertedElements)
					{
						return;
					}
					//now grouping
					GroupToGroupBinding groupEditingBinding = new GroupToGroupBinding(GroupToGroupBindingType.ObjectToPalceHolder, vgm.VGridID);
					string newGroupId = Guid.NewGuid().ToString();
					RvtGroup.MakeGroupXY(diffusers, space, "--INVALID--", groupEditingBinding, newGroupId, vgm);
					//update project info string
					GroupProjectInfoPersistence pi_store = GroupProjectInfoPersistence.Init(doc);
					pi_store.SetGroupIds(vgm.VGridID, InsertedElement.ToElementIds(vgm.VgElements));
					pi_store.Serialize();
					pi_store = GroupProjectInfoPersistence.Init(doc);
					pi_store.SetGroupIds(newGroupId, InsertedElement.ToElementIds(diffusers));
					pi_store.Serialize();
					vgm.BindToGroup(newGroupId);
				}
			}
		}
	}
}
