namespace PelreLia.Revit.BID.ExtentionsLC.Forms
{
    /// <summary>
    /// Names that link a window unit to its assembly family type.
    /// </summary>
    public static class WindowsAssemblyName
    {
        /// <summary>
        /// The ElementId parameter of a window type (and instance) that holds the id of the linked
        /// assembly type; the browser controls read it as "assembly".
        /// </summary>
        public static string AssemblyParameterName = "assembly";

        /// <summary>
        /// Text that an assembly family's name contains.
        /// </summary>
        public static string AssemblyNameConst = "Assembly";
    }
}
