/*
 * Distribution along a line, a perimeter or at a point; Undefined is 0.
 */
namespace PelreLia.Revit.BID.ExtentionsLC.InsertElements.ByCategory.RulesConfiguration
{
    public enum DistributionBy
    {
        Undefined = 0,
        Line = 1,
        Perimeter = 2,
        Point = 3
    }
}
