namespace PelreLia.Revit.BID.ExtentionsLC.Utilities
{
    /// <summary>
    /// Names of host parameters that have no BuiltInParameter value to look them up by.
    /// </summary>
    public static class BuiltInParameterExt
    {
        /// <summary>
        /// A room's or space's height from its base to its upper limit, as the host shows it.
        /// </summary>
        public const string ROOM_UNBOUND_HEIGHT = "Unbounded Height";
    }
}
