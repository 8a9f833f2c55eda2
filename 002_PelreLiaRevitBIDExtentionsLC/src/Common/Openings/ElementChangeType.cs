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
    }
}
