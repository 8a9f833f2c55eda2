using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.InsertElements.Grouping;
using PelreLia.Revit.BID.ExtentionsLC.InsertElements.VirtualGrid.Binding;
using PelreLia.Revit.BID.ExtentionsLC.InsertElements.VirtualGrid.Schemas;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.InsertElements.VirtualGrid
{
    /// <summary>
    /// Reads a virtual grid from one of its members and keeps the grid, its members and the
    /// group bound to it in step when its settings, its wall or its room change.
    /// </summary>
    public class VirtualGridManager : IVirtualGridManager
    {
        public Document Doc { get; private set; }

        public SpatialElement Space { get; private set; }

        public VirtualGrid VGrid { get; private set; }

        public VirtualGridInfo GridInfo
        {
            get { return VGrid != null ? VGrid.GridInfo : null; }
        }

        public LockedGroupExtendInfo ExtendedInfo { get; private set; }

        public string VGridID { get; private set; }

        public FamilyInstance VgSubComponent { get; private set; }

        public FamilySymbol GridFs
        {
            get { return VgSubComponent != null ? VgSubComponent.Symbol : null; }
        }

        public GroupToGroupBinding Binding { get; private set; }

        public IElementInsertion InsertManager { get; set; }

        public int RealSubComponentCount { get; private set; }

        public bool CanChangeElementElevation { get; private set; }

        /// <summary>
        /// The members of the grid with their grid indices.
        /// </summary>
        public List<InsertedElement> VgElements = new List<InsertedElement>();

        /// <param name="canChangeElementElevation">Whether the settings form lets the user change the elements' elevation.</param>
        public VirtualGridManager(bool canChangeElementElevation)
        {
            CanChangeElementElevation = canChangeElementElevation;
        }

        public VirtualGridManager(FamilyInstance vgSubComponent, IElementInsertion insertManager, SpatialElement space, bool canChangeElementElevation = false)
            : this(canChangeElementElevation)
        {
            InsertManager = insertManager;
            Init(vgSubComponent.Document, vgSubComponent, space);
        }

        /// <summary>
        /// Reads the grid of the member from its storage: id, binding, settings, base wall and
        /// the other members in its room or space. GridInfo stays null when the member holds no
        /// grid settings.
        /// </summary>
        private void Init(Document doc, FamilyInstance vgSubComponent, SpatialElement space)
        {
            Doc = doc;
            VgSubComponent = vgSubComponent;
            Space = space;
            VGridID = RvtGroup.GetGroupID(vgSubComponent);

            MepSchemaSubclass elementInfo = null;
            try
            {
                Entity entity = vgSubComponent.GetEntity(VGridSchema.GetSchema());
                if (entity != null && entity.IsValid())
                    elementInfo = Serializer.DeserializeXml(entity.Get<string>("ElementInfo"), typeof(MepSchemaSubclass)) as MepSchemaSubclass;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" VirtualGridManager.Init  ", ex);
            }

            VirtualGridInfo gridInfo = elementInfo != null ? elementInfo.GridInfo : null;
            Binding = elementInfo != null ? elementInfo.binding : null;
            ExtendedInfo = elementInfo != null ? elementInfo.ExtendInfo : null;

            Wall wall = null;
            if (gridInfo != null && gridInfo.WallId != -1)
                wall = doc.GetElement(new ElementId(gridInfo.WallId)) as Wall;

            VGrid = new VirtualGrid(doc, space, wall, vgSubComponent.Symbol);
            VGrid.SetInfo(gridInfo);

            VgElements = GetGroupElementsXY(RvtGroup.GetGroupElementsVG(space, VGridID));
            if (gridInfo != null)
                GetCoords();
        }

        /// <summary>
        /// The grid points of the current settings; points outside the room or space are null.
        /// </summary>
        public XYZ[,] GetCoords()
        {
            VGrid.SetInfo(GridInfo);
            XYZ[,] coords = VGrid.CalculateCoordinates(true);

            int count = 0;
            foreach (XYZ point in coords)
                if (point != null)
                    count++;
            RealSubComponentCount = count;

            return coords;
        }

        public List<InsertedElement> GetGroupElementsXY(List<FamilyInstance> groupElements)
        {
            return RvtGroup.GetGroupElementsXY_VGGrid(groupElements);
        }

        public void RecalculateDiffuserElevation(XYZ point)
        {
            VGrid.RecalculateDiffuserElevation(point);
            if (GridInfo != null)
                GridInfo.Diffuser_Elevation = VGrid.Diffuser_Elevation;
        }

        /// <summary>
        /// Accepts a value entered in the settings form: counts from 1 to the largest grid size,
        /// distances and sizes above zero, anything else as it is.
        /// </summary>
        public bool CheckRule(string ruleParameterName, double value)
        {
            switch (ruleParameterName)
            {
                case "Number_X":
                case "Number_Y":
                    return value >= 1 && value <= GlobalParametersVG.VirtualGridMaxXYCount;
                case "Distance_X":
                case "Distance_Y":
                case "Length":
                case "Width":
                    return value > 0;
                case "Distances_Round_To":
                case "Min_Distance_From_Wall":
                case "Throw":
                    return value >= 0;
            }
            return true;
        }

        /// <summary>
        /// Shows the settings form of the grid; on OK the grid and the group bound to it are
        /// rebuilt and the settings become the document's defaults.
        /// </summary>
        public Result ShowChangeParametersForm(string formCaption = "")
        {
            bool cancel;
            if (GridInfo.PromptUserToUpdateParameters(Doc, this, out cancel, formCaption))
            {
                GlobalTransaction.StartTransaction();
                try
                {
                    UpdateVirtualGridProxy(GridInfo, VGridID, Binding, true);
                    CheckBinding(Binding);
                    GridInfo.SaveVirtualGridDefaults();
                }
                catch (Exception ex)
                {
                    DebugUtilities.WriteLine(" ShowChangeParametersForm  ", ex);
                }
                GlobalTransaction.CommitTransaction();
            }
            return cancel ? Result.Cancelled : Result.Succeeded;
        }

        /// <summary>
        /// Brings the members in line with the grid settings: members are added on new points and
        /// deleted from points that are gone, all take the type and values of the first member,
        /// are tagged again with the settings, and, with moveElements, moved onto their points.
        /// </summary>
        public void UpdateVirtualGridProxy(VirtualGridInfo gridInfo, string vGridID, GroupToGroupBinding binding, bool moveElements)
        {
            VGrid.SetInfo(gridInfo);
            VGridID = vGridID;
            Binding = binding;
            if (VgElements == null || VgElements.Count == 0)
                return;

            XYZ[,] coords = GetCoords();
            FamilyInstance fi = VgSubComponent != null && Doc.GetElement(VgSubComponent.Id) != null ? VgSubComponent : VgElements[0].Fi;
            Level level = VGrid.GetLevelFromSpace(VGrid.origin);

            VgElements = RvtGroup.UpdateGroupElementsXYAuto(InsertManager, ref fi, VgElements, RealSubComponentCount, coords, Doc,
                binding != null ? binding.BindsToGroup : null, level, true, false, false, this, true);
            VgSubComponent = fi;

            if (moveElements)
                PlacementGridUtilities.MoveXYElementsToPoints(VgElements, coords);
        }

        /// <summary>
        /// Brings the group bound to the grid in line with the grid's points.
        /// </summary>
        public void CheckBinding(GroupToGroupBinding binding)
        {
            if (binding == null || string.IsNullOrEmpty(binding.BindsToGroup))
                return;

            IVirtualGridBindingController controller;
            if (binding.BindingType == GroupToGroupBindingType.PlaceHolderToObject)
                controller = new DefaultBindingController();
            else
                controller = new InversedBindingController();
            controller.CheckBinding(this);
        }

        /// <summary>
        /// Sets the grid's binding to the group placed on it and writes it to every member.
        /// </summary>
        public void BindToGroup(string groupId)
        {
            Binding = new GroupToGroupBinding(GroupToGroupBindingType.PlaceHolderToObject, groupId);
            RvtGroup.MakeGroupSubcomponents(VgElements, VGridID, GridInfo, Space, Binding, ExtendedInfo);
        }

        /// <summary>
        /// Reads the grid of the member, from the room or space it now stands in.
        /// </summary>
        public void InintAndUpdateRefreshBeforeModifying(Document doc, FamilyInstance fi)
        {
            Init(doc, fi, ElementInfoCS.GetSpatialElement(fi, false));
        }

        /// <summary>
        /// When the room or space of the grid changed (another room, or a boundary that gives
        /// another grid rectangle), the rectangle is laid again and the members and the bound
        /// group follow. Returns the member to go on with, which may be another one when the
        /// first was deleted.
        /// </summary>
        public FamilyInstance RefreshVGridIfSpaceChanged(Document doc, VirtualGridManager vgm, bool checkBinding)
        {
            if (vgm.GridInfo == null || vgm.Space == null)
                return vgm.VgSubComponent;

            VirtualGridInfo gridInfo = vgm.GridInfo;
            XYZ oldOrigin = gridInfo.Origin;
            double oldLength = gridInfo.Length, oldWidth = gridInfo.Width;
            bool spaceChanged = HiddenGroup.InsertMehods.GetOriginalSpaceUID(vgm.VgSubComponent) != vgm.Space.UniqueId;

            if (gridInfo.WallBased)
                vgm.VGrid.CalculateBoundingRectangleWall(doc, gridInfo);
            else
                vgm.VGrid.CalculateBoundingRectangle(doc, gridInfo);
            if (!gridInfo.WallBased)
                gridInfo.Origin = new XYZ(gridInfo.Origin.X, gridInfo.Origin.Y, oldOrigin.Z);

            bool changed = spaceChanged || !oldOrigin.IsAlmostEqualTo(gridInfo.Origin)
                || Math.Abs(oldLength - gridInfo.Length) > 1e-6 || Math.Abs(oldWidth - gridInfo.Width) > 1e-6;
            if (changed)
            {
                GlobalTransaction.StartTransaction();
                try
                {
                    vgm.UpdateVirtualGridProxy(gridInfo, vgm.VGridID, vgm.Binding, true);
                    if (checkBinding)
                        vgm.CheckBinding(vgm.Binding);
                }
                catch (Exception ex)
                {
                    DebugUtilities.WriteLine(" RefreshVGridIfSpaceChanged  ", ex);
                }
                GlobalTransaction.CommitTransaction();
            }

            if (vgm.VgSubComponent != null && doc.GetElement(vgm.VgSubComponent.Id) != null)
                return vgm.VgSubComponent;
            return vgm.VgElements.Count > 0 ? vgm.VgElements[0].Fi : null;
        }
    }
}
