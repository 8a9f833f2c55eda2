/*
 * Carries one grid-marking configuration as public fields: its code and name, the starting mark
 * value and three display flags.
 */
namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortGrids
{
    /// <summary>
    /// store SortGridsSettings Configurations (Code, Name, start mark value and display options)
    /// </summary>
    public class SortGridsSettings
    {
        #region Display SortGridsSettings Settings

        public bool showArc;
        public bool showDiagonal;
        public bool changeLastSymbol;

        public string configurationName;
        public string configurationCode;
        public string startMarkValue;

        #endregion

        public SortGridsSettings()
        {
        }

        /// <summary>
        /// Sets every field except configurationName, which stays null until it is assigned
        /// separately.
        /// </summary>
        public SortGridsSettings(string configurationCode, string startMarkValue, bool showArc, bool showDiagonal, bool changeLastSymbol)
        {
            this.configurationCode = configurationCode;
            this.startMarkValue = startMarkValue;
            this.showArc = showArc;
            this.showDiagonal = showDiagonal;
            this.changeLastSymbol = changeLastSymbol;
        }
    }
}
