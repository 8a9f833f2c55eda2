/*
 * Axis or plane used for distribution; single axes use codes 10 to 12 and planes use 20 to 22.
 */
namespace PelreLia.Revit.BID.ExtentionsLC.InsertElements.ByCategory.RulesConfiguration
{
    public enum DistributionOn
    {
        Undefined = 0,
        XAxis = 10,
        YAxis = 11,
        ZAxis = 12,
        XYPlan = 20,
        XZPlan = 21,
        YZPlan = 22
    }
}
