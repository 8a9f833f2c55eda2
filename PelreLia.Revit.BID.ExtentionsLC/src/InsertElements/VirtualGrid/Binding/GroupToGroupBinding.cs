namespace PelreLia.Revit.BID.ExtentionsLC.InsertElements.VirtualGrid.Binding
{
    /// <summary>
    /// Ties a group to another group by its id; stored (as XML) with every group member.
    /// </summary>
    public class GroupToGroupBinding
    {
        public GroupToGroupBindingType BindingType;

        /// <summary>
        /// The id of the group this one is bound to.
        /// </summary>
        public string BindsToGroup;

        public GroupToGroupBinding()
        {
        }

        public GroupToGroupBinding(GroupToGroupBindingType bindingType, string bindsToGroup)
        {
            BindingType = bindingType;
            BindsToGroup = bindsToGroup;
        }
    }
}
