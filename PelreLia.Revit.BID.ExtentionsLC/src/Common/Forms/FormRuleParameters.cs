/*
 * Passes the caller's rule parameter set to the embedded control when the form loads, and on OK
 * asks the control to build a new set against the stored Revit document.
 */
using System;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsLC.Common.Serializations.RuleParameters;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Forms
{
    /// <summary>
    /// Edits one rule parameter set in a RuleParameterSetControl; after OK, ParameterSet holds the
    /// set with the values read back from the grid.
    /// </summary>
    public partial class FormRuleParameters : Form
    {
        public RuleParameterSet ParameterSet;

        private readonly Document _document;

        public FormRuleParameters(RuleParameterSet parameterSet, string caption, bool showText, Document document)
        {
            InitializeComponent();
            ParameterSet = parameterSet;
            _document = document;
            Text = caption;
            // This is set in the constructor, so it is in place before the Load handler fills the
            // control.
            ruleParameterSetControl._showText = showText;
        }

        private void FormRuleParameters_Load(object sender, EventArgs e)
        {
            ruleParameterSetControl.Init(ParameterSet);
            ruleParameterSetControl.SetData();
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            RuleParameterSet result = ruleParameterSetControl.GetRuleParameterSet(_document);
            // A null result leaves the dialog open, and ParameterSet still holds the set that was
            // passed in.
            if (result == null)
            {
                return;
            }
            ParameterSet = result;
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
