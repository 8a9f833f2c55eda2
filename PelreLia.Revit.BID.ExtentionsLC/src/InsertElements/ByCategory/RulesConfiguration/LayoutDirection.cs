/*
 * Layout direction, clockwise or counterclockwise, with Undefined at 0.
 */
namespace PelreLia.Revit.BID.ExtentionsLC.InsertElements.ByCategory.RulesConfiguration
{
    public enum LayoutDirection
    {
        Undefined = 0,
        Clockwise = 1,
        Counterclockwise = 2
    }
}
