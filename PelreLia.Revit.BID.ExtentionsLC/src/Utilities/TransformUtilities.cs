/*
 * Declares TransformUtilities, a public class with no members.
 */
using Autodesk.Revit.DB;


namespace PelreLia.Revit.BID.ExtentionsLC.Utilities
{
    public class TransformUtilities
    {
        
    }
}
