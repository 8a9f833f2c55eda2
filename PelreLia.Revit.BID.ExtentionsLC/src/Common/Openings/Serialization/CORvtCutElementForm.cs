/*
 * Cut element shapes: rectangle or cylinder, with Undefined at 0.
 */
namespace PelreLia.Revit.BID.ExtentionsLC.Common.Openings.Serialization
{
    public enum CORvtCutElementForm
    {
        Undefined = 0,
        Rectangle = 1,
        Cylinder = 2
    }
}
