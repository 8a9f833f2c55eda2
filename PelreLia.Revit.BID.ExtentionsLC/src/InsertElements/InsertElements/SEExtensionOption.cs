/*
 * Undefined is 99, not 0, so a default value means StartEnd.
 */
namespace PelreLia.Revit.BID.ExtentionsLC.InsertElements.InsertElements
{
    public enum SEExtensionOption
    {
        Undefined = 99,
        StartEnd = 0,
        Start = 1,
        End = 2,
        None = 3
    }
}
