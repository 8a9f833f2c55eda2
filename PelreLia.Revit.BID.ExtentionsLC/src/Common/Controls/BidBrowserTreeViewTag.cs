/*
 * Plain data holder that a tree view node can carry as its tag, pairing a field name and value
 * with an optional display caption.
 */
namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
    public class BidBrowserTreeViewTag
    {
        public string FieldName;
        public object FieldValue;
        public string Caption;

        public BidBrowserTreeViewTag()
        {
        }


        public BidBrowserTreeViewTag(string fieldName, object fieldValue, string caption = null)
        {
            FieldName = fieldName;
            FieldValue = fieldValue;
            Caption = caption;
        }
    }
}
