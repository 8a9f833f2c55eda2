/*
 * Holds ten size values for drawing a table: the body, header and footer text sizes, a border
 * height and padding for each of those row kinds, and one side padding.
 */
using Autodesk.Revit.UI;

namespace PelreLia.Revit.BID.ExtentionsLC.DrawDataTable
{
    class FontParameters
    {
        public double	textSize;
        public double	headerSize;
        public double	footerSize;
        public double	headerBorderHeight;
        public double	headerPadding;
        public double	textBorderHeight;
        public double	textPadding;
        public double	footerBorderHeight;
        public double	footerPadding;
        public double	sidePadding;

        /// <summary>
        /// Each argument is copied into the public mutable field of the same name with no checks,
        /// so zero or negative values pass through unchanged.
        /// </summary>
        public FontParameters(double textSize, double headerSize, double footerSize, double headerBorderHeight, double headerPadding, double textBorderHeight, double textPadding, double footerBorderHeight, double footerPadding, double sidePadding)
        {
            this.textSize = textSize;
            this.headerSize = headerSize;
            this.footerSize = footerSize;
            this.headerBorderHeight = headerBorderHeight;
            this.headerPadding = headerPadding;
            this.textBorderHeight = textBorderHeight;
            this.textPadding = textPadding;
            this.footerBorderHeight = footerBorderHeight;
            this.footerPadding = footerPadding;
            this.sidePadding = sidePadding;
        }
    }
}
