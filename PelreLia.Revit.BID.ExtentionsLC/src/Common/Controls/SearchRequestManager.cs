/*
 * Stores two sets of search criteria: text, type and condition, plus a second set suffixed And.
 * All six values are plain strings.
 */
namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
    public class SearchRequestManager
    {
        public string SearchText { get; set; }
        public string SearchType { get; set; }
        public string SearchCondition { get; set; }
        public string SearchTextAnd { get; set; }
        public string SearchTypeAnd { get; set; }
        public string SearchConditionAnd { get; set; }

    }
}
