/*
 * Has only an empty public constructor and holds no state.
 */
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.Utilities
{
    public class DimensionUtilities
    {
        public DimensionUtilities()
        {
        }
    }
}
