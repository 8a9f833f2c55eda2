using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.Config
{
    public partial class SMModelCurvesFilter
    {
        /// <summary>
        /// Model lines (category Lines) that the configuration has not yet picked as sort curves.
        /// </summary>
        public SMModelCurvesFilter(SMConfig smConfig)
            : base(new[] { BuiltInCategory.OST_Lines })
        {
            _smConfig = smConfig;
        }
    }
}
