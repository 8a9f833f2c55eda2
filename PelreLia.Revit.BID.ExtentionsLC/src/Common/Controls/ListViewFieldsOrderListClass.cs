/*
 * Holds one list view row's clone with its current and default positions and a check flag, all set
 * by the constructor and exposed as public fields.
 */
using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
    public class ListViewFieldsOrderListClass
    {

        public ListViewItem clone;
        public int currentIndex;
        public int defaultIndex;
        public bool check;

        public ListViewFieldsOrderListClass(ListViewItem clone, int currentIndex, int defaultIndex, bool check)
        {
            this.clone = clone;
            this.currentIndex = currentIndex;
            this.defaultIndex = defaultIndex;
            this.check = check;
        }





    }



}
