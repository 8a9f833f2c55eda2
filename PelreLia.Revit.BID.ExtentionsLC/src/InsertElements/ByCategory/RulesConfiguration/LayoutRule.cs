/*
 * Layout by fixed spacing or by fixed count, with Undefined at 0.
 */
namespace PelreLia.Revit.BID.ExtentionsLC.InsertElements.ByCategory.RulesConfiguration
{
    public enum LayoutRule
    {
        Undefined = 0,
        FixedDistance = 1,
        FixedNumber = 2
    }
}
