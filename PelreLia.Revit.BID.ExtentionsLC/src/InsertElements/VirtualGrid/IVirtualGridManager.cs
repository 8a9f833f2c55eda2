namespace PelreLia.Revit.BID.ExtentionsLC.InsertElements.VirtualGrid
{
    using System.Collections.Generic;
    using Autodesk.Revit.DB;
    using PelreLia.Revit.BID.ExtentionsLC.InsertElements.VirtualGrid.Binding;
    using PelreLia.Revit.BID.ExtentionsLC.InsertElements.VirtualGrid.Schemas;

    /// <summary>
    /// One virtual grid in a room or space: its geometry and settings, its members and the group
    /// it is bound to.
    /// </summary>
    public interface IVirtualGridManager
    {
        Document Doc { get; }

        SpatialElement Space { get; }

        VirtualGrid VGrid { get; }

        VirtualGridInfo GridInfo { get; }

        LockedGroupExtendInfo ExtendedInfo { get; }

        /// <summary>
        /// The grid id, shared by all its members.
        /// </summary>
        string VGridID { get; }

        /// <summary>
        /// The member the grid was read from, and its type.
        /// </summary>
        FamilyInstance VgSubComponent { get; }

        FamilySymbol GridFs { get; }

        GroupToGroupBinding Binding { get; }

        IElementInsertion InsertManager { get; set; }

        /// <summary>
        /// The number of grid points that hold an element.
        /// </summary>
        int RealSubComponentCount { get; }

        bool CanChangeElementElevation { get; }

        XYZ[,] GetCoords();

        List<InsertedElement> GetGroupElementsXY(List<FamilyInstance> groupElements);

        bool CheckRule(string ruleParameterName, double value);

        void UpdateVirtualGridProxy(VirtualGridInfo gridInfo, string vGridID, GroupToGroupBinding binding, bool moveElements);

        void CheckBinding(GroupToGroupBinding binding);
    }
}
