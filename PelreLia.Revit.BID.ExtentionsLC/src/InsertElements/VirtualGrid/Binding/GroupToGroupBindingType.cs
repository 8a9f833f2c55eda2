namespace PelreLia.Revit.BID.ExtentionsLC.InsertElements.VirtualGrid.Binding
{
    /// <summary>
    /// The direction of a binding: placed objects bound to the grid (placeholder) that places
    /// them, or a grid bound to the group of objects placed on it.
    /// </summary>
    public enum GroupToGroupBindingType
    {
        ObjectToPalceHolder = 0,
        PlaceHolderToObject = 1
    }
}
