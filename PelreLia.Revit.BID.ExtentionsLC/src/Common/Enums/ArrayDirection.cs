namespace PelreLia.Revit.BID.ExtentionsLC.Common.Enums
{
    /// <summary>
    /// Enumerator of arrow directions
    /// </summary>
    public enum ArrayDirection
    {
        /// <summary>
        /// Undefined (0) is what an unset field holds.
        /// </summary>
        Undefined = 0,
        HorizontalRight = 1,
        VerticalDown = 2
    }
}
