/*
 * Exposes a settable list of grouping field names kept hidden.
 */
using System.Collections.Generic;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2.Controllers
{
    internal interface ITreeViewInvisbleGroupingFields
    {
        List<string> InvisibleGroupingFields { get; set; }
    }
}
