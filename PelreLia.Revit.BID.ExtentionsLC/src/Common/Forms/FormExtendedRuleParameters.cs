using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;
using PelreLia.Revit.BID.ExtentionsLC.Common.Serializations.RuleParameters;
using PelreLia.Revit.BID.ExtentionsLC.InsertElements.VirtualGrid;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Forms
{
    /// <summary>
    /// Edits one rule parameter set, with Apply besides OK and, for a virtual grid, buttons that
    /// close the form to let the user adjust the view or pick a wall (ExitCode tells which; the
    /// caller opens the form again afterwards). After OK or Apply, RefreshParameterSet reads the
    /// values back into ParameterSet.
    /// </summary>
    public partial class FormExtendedRuleParameters : Form
    {
        public RuleParameterSet ParameterSet;
        public FormExitCodes ExitCode = FormExitCodes.Undefined;
        /// <summary>
        /// True once Apply has been pressed.
        /// </summary>
        public bool applyPerformed;
        /// <summary>
        /// Place the form at the mouse position when it opens.
        /// </summary>
        public bool LocateOnMousePoint;
        /// <summary>
        /// The grid of the parameters.
        /// </summary>
        public DataGridView dgData;
        /// <summary>
        /// Called on a click on a grid cell (sender: the grid).
        /// </summary>
        public DataGridViewCellEventHandler ExternalCellClickEventHandler;
        /// <summary>
        /// Called on OK with the parameter set read back from the grid as sender; Cancel keeps the
        /// form open.
        /// </summary>
        public CancelEventHandler ExternalFormValidator;

        private readonly Document _document;
        private readonly Func<string, double, bool> _checkRule;

        /// <param name="checkRule">tells whether a number is allowed for the rule parameter of
        /// that name; null allows all</param>
        /// <param name="gridType">the kind of virtual grid edited</param>
        /// <param name="vgManager">the virtual grid edited; with none, the form has no buttons to
        /// adjust the view or pick a wall</param>
        public FormExtendedRuleParameters(RuleParameterSet parameterSet, string caption, bool showText, Document document,
            Func<string, double, bool> checkRule, VirtualGridType gridType = VirtualGridType.Supply, IVirtualGridManager vgManager = null)
        {
            InitializeComponent();
            ParameterSet = parameterSet;
            _document = document;
            _checkRule = checkRule;
            Text = caption;
            ruleParameterSetControl._showText = showText;
            dgData = ruleParameterSetControl.dataGrid;
            ruleParameterSetControl.ExternalCellClick += dgData_CellClick;
            ruleParameterSetControl.ExternalCellValidating += dgData_CellValidating;
            buttonAdjustView.Visible = vgManager != null;
            buttonPickElement.Visible = vgManager != null;
        }

        /// <summary>
        /// Leaves only OK and Cancel.
        /// </summary>
        public void HideButtons()
        {
            buttonApply.Visible = false;
            buttonAdjustView.Visible = false;
            buttonPickElement.Visible = false;
        }

        /// <summary>
        /// Reads the values of the grid back into ParameterSet; false when a value could not be read.
        /// </summary>
        public bool RefreshParameterSet()
        {
            RuleParameterSet result = ruleParameterSetControl.GetRuleParameterSet(_document);
            if (result != null)
            {
                ParameterSet = result;
            }
            return result != null;
        }

        /// <summary>
        /// Shows another parameter set in the grid; InitalizeGridLook then sets its cells up.
        /// </summary>
        public void BindData(RuleParameterSet parameterSet)
        {
            ParameterSet = parameterSet;
            ruleParameterSetControl.Init(parameterSet);
        }

        /// <summary>
        /// Sets up the cells of the bound rows (editors, read-only and value cells).
        /// </summary>
        public void InitalizeGridLook()
        {
            ruleParameterSetControl.SetData();
        }

        private void FormExtendedRuleParameters_Load(object sender, EventArgs e)
        {
            BindData(ParameterSet);
            InitalizeGridLook();
            if (LocateOnMousePoint)
            {
                MyGUI.SetFormLocationByMouse(this);
            }
        }

        private void dgData_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (ExternalCellClickEventHandler != null && e.RowIndex >= 0)
            {
                ExternalCellClickEventHandler(sender, e);
            }
        }

        /// <summary>
        /// A number the rule does not allow is refused in the cell.
        /// </summary>
        private void dgData_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            if (_checkRule == null || dgData.Columns[e.ColumnIndex].Name != "Value")
            {
                return;
            }
            RuleParameter parameter = dgData.Rows[e.RowIndex].Cells["RuleParameter"].Value as RuleParameter;
            double value;
            if (parameter != null && e.FormattedValue != null
                && double.TryParse(e.FormattedValue.ToString(), NumberStyles.Float, CultureInfo.CurrentCulture, out value)
                && !_checkRule(parameter.Name, value))
            {
                dgData.Rows[e.RowIndex].ErrorText = parameter.Caption ?? parameter.Name;
                e.Cancel = true;
            }
            else
            {
                dgData.Rows[e.RowIndex].ErrorText = "";
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            if (!RefreshParameterSet())
            {
                return;
            }
            if (ExternalFormValidator != null)
            {
                CancelEventArgs args = new CancelEventArgs();
                ExternalFormValidator(ParameterSet, args);
                if (args.Cancel)
                {
                    return;
                }
            }
            DialogResult = DialogResult.OK;
            Close();
        }

        private void buttonApply_Click(object sender, EventArgs e)
        {
            applyPerformed = true;
        }

        private void buttonAdjustView_Click(object sender, EventArgs e)
        {
            ExitCode = FormExitCodes.AdjustView;
            RefreshParameterSet();
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void buttonPickElement_Click(object sender, EventArgs e)
        {
            ExitCode = FormExitCodes.PickElement;
            RefreshParameterSet();
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
