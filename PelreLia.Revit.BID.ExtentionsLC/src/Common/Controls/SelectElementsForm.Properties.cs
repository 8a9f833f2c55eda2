namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
#region

    public partial class SelectElementsForm
    {
        /// <summary>
        /// Full parameter set keyed by name. The constructor stores it in key order when the sort
        /// succeeds.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, ParameterInfo> allParameters;

        protected System.Collections.Generic.Dictionary<string, ParameterInfo> commonParameters;

        private System.Collections.Generic.List<ParameterInfo> selectedParameters;
        /// <summary>
        /// These are static, so the last closed form's position and size carry over to the next
        /// instance in the same process.
        /// </summary>
        private static int locationX;
        private static int locationY;
        private static int height;
        private static int width;

        /// <summary>
        /// After OK, this holds the rebuilt list in the user's order. Until then, it holds the
        /// constructor's list.
        /// </summary>
        public System.Collections.Generic.List<ParameterInfo> SelectedParameters {
            get => selectedParameters;
        }

        public System.Windows.Forms.CheckBox CheckBoxCommonParameters {
            get => checkBoxCommonParameters;
            set => checkBoxCommonParameters = value;
        }

        /// <summary>
        /// The filter text, stored in lower case. _filtered records whether a filter is in effect,
        /// so that Add and Remove apply it again.
        /// </summary>
        private string _filterString = string.Empty;
        private bool _filtered;

    }

    #endregion
}
