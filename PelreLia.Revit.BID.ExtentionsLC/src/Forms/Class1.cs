/*
 * Declares an empty class with no members or behavior.
 */
namespace PelreLia.Revit.BID.ExtentionsLC.Forms
{
    class Class1
    {
    }
}
