/*
 * Placement alignment: start, center, end or both ends, with Undefined at 0.
 */
namespace PelreLia.Revit.BID.ExtentionsLC.InsertElements.ByCategory.RulesConfiguration
{
    public enum Justification
    {
        Undefined = 0,
        Start = 1,
        Center = 2,
        End = 3,
        StartEnd = 4
    }
}
