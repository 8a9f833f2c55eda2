namespace PelreLia.Revit.BID.ExtentionsLC.Common
{
    /// <summary>
    /// Command types that define behaivior of TreeView node Drop events
    /// </summary>
    public enum TreeViewNodeCommandType
    {

        /// <summary>
        /// Same as the level
        /// </summary>
        Filter = 1,

        /// <summary>
        /// Can be used to assign a value to the field of child child node
        /// </summary>
        GetChildChild = 2,

        /// <summary>
        /// For example used to add all fields as rows in the details grid
        /// </summary>
        GetChildFields = 3,

        /// <summary>
        /// for example, used to combine room numbers, creating a filter clause "room number in (102, 101, 353)"
        /// </summary>
        GetChildRoomNumbers = 4,

        /// <summary>
        /// opens a window for all file data to be shown
        /// </summary>
        ShowChildFieldsData = 5,

        /// <summary>
        /// Used as a container for a whole level of data of type of what node corresponds to
        /// </summary>
        NodeDataObject = 6,

        /// <summary>
        /// There is no member with value 0, so an unset field of this type holds 0, which matches
        /// none of the names.
        /// </summary>
        DataSource = 10,

        /// <summary>
        /// Other uses 999, well above the rest, so new commands can take numbers below it.
        /// </summary>
        Other = 999
    }

}
