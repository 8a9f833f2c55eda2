using System.Globalization;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.MultiConfig
{
    /// <summary>
    /// Name of the region whose configuration folder is preferred.
    /// </summary>
    public static class RegionUtilities
    {
        /// <summary>
        /// The two-letter code of the current region (e.g. "DK"), or the given default when none
        /// is known.
        /// </summary>
        public static string GetRegionName(string defaultName)
        {
            try
            {
                string name = RegionInfo.CurrentRegion.TwoLetterISORegionName;
                if (!string.IsNullOrEmpty(name))
                    return name;
            }
            catch { }
            return defaultName;
        }
    }
}
