using PelreLia.Revit.BID.ExtentionsLC.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataSerializations;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Forms
{
    /// <summary>
    /// The grouping dialog of the Modify browser: the field chooser of FormConfgirueFilter, saving
    /// the checked fields in order as the grouping of the browser tree.
    /// </summary>
    public class FormConfgirueFilterModify2 : FormConfgirueFilter
    {
        public FormConfgirueFilterModify2(ElementFilter filter, ElementFilterSelected filterSelected, string caption)
            : base(filter, filterSelected, caption)
        {
        }
    }
}
