/*
 * Pairs a category's integer id with its name in two public fields.
 */
namespace PelreLia.Revit.BID.ExtentionsLC.Common.Openings.Serialization
{
    public class PelreLiaOpeningCategory
    {
        public int Id;
        public string Name;
    }
}
