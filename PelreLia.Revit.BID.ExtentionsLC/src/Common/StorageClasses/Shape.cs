namespace PelreLia.Revit.BID.ExtentionsLC.Common.StorageClasses
{
    /// <summary>
    /// Enumerator of the duct shapes
    /// </summary>
    public enum Shape
    {
        Rectangular = 1,
        Round = 2,
        Oval = 3,
        /// <summary>
        /// Undefined is listed last, but it is 0 and so is the default of the type.
        /// </summary>
        Undefined = 0
    }
}
