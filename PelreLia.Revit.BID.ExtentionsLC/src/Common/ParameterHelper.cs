namespace PelreLia.Revit.BID.ExtentionsLC.Common
{
    public static class ParameterHelper
    {
        /// <summary>
        /// The integer value of an element id parameter that points at no element
        /// (ElementId.InvalidElementId).
        /// </summary>
        public const int IntergerNavigator = -1;
    }
}
