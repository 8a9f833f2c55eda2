/*
 * Holds the parameter names, as public static strings, that the balancing code looks up on Revit
 * elements by name: pressure drops, a balanced flag, radius and diameter.
 */
namespace PelreLia.Revit.BID.ExtentionsLC.MEP.CompleteSystemElementsWalker
{
    public class BalancingGlobalParameters
    {
        public static string PressureDropB_ParameterName = "Pressure Drop B";
        public static string Balanced_ParameterName = "Balanced";
        public static string CenterRadius_ParameterName = "Center Radius";
        public static string NominalDiameter_ParameterName = "Nominal Diameter";
        public static string PressureDrop_ParameterName = "Pressure Drop";
    }
}
