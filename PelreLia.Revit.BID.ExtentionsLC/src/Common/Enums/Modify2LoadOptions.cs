/*
 * Load mode: Undefined at 0 or Partial at 1.
 */
namespace PelreLia.Revit.BID.ExtentionsLC.Common.Enums
{
    public enum Modify2LoadOptions
    {
        Undefined = 0,
        Partial = 1
    }
}
