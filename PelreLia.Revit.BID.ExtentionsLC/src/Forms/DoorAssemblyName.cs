namespace PelreLia.Revit.BID.ExtentionsLC.Forms
{
    /// <summary>
    /// Names that link a door unit to its assembly family type.
    /// </summary>
    public static class DoorAssemblyName
    {
        /// <summary>
        /// The ElementId parameter of a door type that holds the id of the linked assembly type.
        /// </summary>
        public static string AssemblyParameterName = "assembly";
    }
}
