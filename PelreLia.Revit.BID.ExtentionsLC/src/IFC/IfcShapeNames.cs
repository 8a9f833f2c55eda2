namespace PelreLia.Revit.BID.ExtentionsLC.IFC
{
    /// <summary>
    /// The names of the project's duct and pipe types, by cross-section shape, that replace IFC
    /// elements; each list is separated by semicolons.
    /// </summary>
    public static class IfcShapeNames
    {
        public static string RectangularDuct = "Rectangular Duct";
        public static string RoundDuct = "Round Duct";
        public static string OvalDuct = "Oval Duct";
        public static string PipeTypes = "Standard";
    }
}
