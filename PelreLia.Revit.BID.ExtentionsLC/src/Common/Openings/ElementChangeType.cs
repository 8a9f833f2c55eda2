namespace PelreLia.Revit.BID.ExtentionsLC.Common.Openings
{
    public enum ElementChangeType
    {
        /// <summary>
        /// INVALID is 0, the default for an unset field. None is a separate value, 1.
        /// </summary>
        INVALID = 0,
        None = 1,
        Delete = 2,
        Add = 3,
        ChangePosition = 4,
        ChangeDimension = 5,
        NotFound = 6,
        ChangeForm = 7,
        ChangeHost = 8,
        ChangeCutOffset = 9,
        ChangeInsulationThickness = 10,
        Unjoin = 11,
        /// <summary>
        /// An opening still to be created for a new linked door or window.
        /// </summary>
        CreateNew = 12,
        // States of the rows in the openings comparison trees.
        Existing = 13,
        New = 14,
        Deleted = 15,
        Modified = 16,
        Restored = 17,
        AddedNew = 18,
        Accepted = 19,
        AddedByModelMerge = 20,
        AddedViewLinks = 21,
    }
}
