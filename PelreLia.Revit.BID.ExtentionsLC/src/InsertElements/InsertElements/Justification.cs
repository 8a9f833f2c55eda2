/*
 * Alignment: start, center, end or both ends; Undefined is 0.
 */
namespace PelreLia.Revit.BID.ExtentionsLC.InsertElements.InsertElements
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
