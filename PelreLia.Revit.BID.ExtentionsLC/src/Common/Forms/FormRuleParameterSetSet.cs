/*
 * Shows a Windows Forms dialog for editing the rule parameter sets held in a RuleParameterSetSet
 * against a Revit Document. When the form loads, each item is paired by its index with a hidden
 * designer control named "ruleParameterSetControl" plus that index. The control is then shown,
 * initialised with the item and added to a list. Pressing OK asks each item, in order, to refresh
 * itself from its paired control and the document. The dialog closes with DialogResult.OK only if
 * every refresh succeeds.
 */
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;
using PelreLia.Revit.BID.ExtentionsLC.Common.Interfaces;
using PelreLia.Revit.BID.ExtentionsLC.Common.Serializations.RuleParameters;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Forms
{
    public class FormRuleParameterSetSet : Form, IExitCodes, F1Help
    {
        public FormExitCodes ExitCode;

        /// <summary>
        /// Αποθηκευμένες ρυθμίσεις από προσφατότερη κλήση της φόρμας επιλογής παραμέτρων
        /// </summary>

        public RuleParameterSetSet RuleParameterSetSet;

        /// <summary>
        /// Προηγούμενη θέση της φόρμας
        /// </summary>

        public System.Drawing.Point PrevLocation;

        /// <summary>
        /// Filled in the same order as RuleParameterSetSet.Items, because RefreshSets reads it by
        /// item index; it stays empty until the Load handler has run.
        /// </summary>
        private List<RuleParameterSetControl> _ruleParameterSetControls;

        private Document _document;

        private System.ComponentModel.IContainer components;

        public TableLayoutPanel tableLayoutPanelMain;
        public TableLayoutPanel TableLayoutPanel1;
        public Button buttonCancel;
        public Button buttonOK;
        public TableLayoutPanel tableLayoutPanelParameterSets;
        public RuleParameterSetControl ruleParameterSetControl0;
        public RuleParameterSetControl ruleParameterSetControl1;
        public RuleParameterSetControl ruleParameterSetControl2;
        public ControlMulticonfiguration controlMulticonfiguration;

        private FormRuleParameterSetSet()
        {
            InitializeComponent();

            // Localization and the F1 help handler are skipped while the form is hosted by the
            // designer.
            if (!DesignMode)
            {
                Ac.Mui.Localization.SetControlsText(this);

                HelpRequested += new HelpEventHandler(OpenHelp);
            }
        }

        public FormRuleParameterSetSet(string formCaption,
            RuleParameterSetSet ruleParameterSetSet, Document document)
            : this()
        {
            this.Text = formCaption;
            _ruleParameterSetControls = new List<RuleParameterSetControl>();
            this.RuleParameterSetSet = ruleParameterSetSet;
            _document = document;
        }

        /// <summary>
        /// Items with no matching control, or whose control is not a RuleParameterSetControl, are
        /// skipped and get no list entry; the designer creates only controls 0 to 2.
        /// </summary>
        private void SetRuleParameterSetSetData()
        {
            for (int i=0; i< RuleParameterSetSet.Items.Count; i++)
            {
                var control = FormsUtilities.GetControlByName(tableLayoutPanelParameterSets,
                    "ruleParameterSetControl" + i.ToString());

                if (control != null)
                {
                    var ruleParameterSetControlX = control as RuleParameterSetControl;

                    if (ruleParameterSetControlX != null)
                    {
                        control.Visible = true;
                        ruleParameterSetControlX.Init(
                            RuleParameterSetSet.Items[i]);
                        ruleParameterSetControlX.SetData();

                        _ruleParameterSetControls.Add(
                            ruleParameterSetControlX);
                    }
                }
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // When RefreshSets returns false the form stays open, so the user can correct the
            // input.
            if (RefreshSets())
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        /// <summary>
        /// Stops at the first set whose Refresh returns false. Sets earlier in the list keep
        /// whatever Refresh did to them. Any exception is logged and reported as false.
        /// </summary>
        public bool RefreshSets()
        {
            try
            {
                for (int i = 0; i < RuleParameterSetSet.Items.Count; i++)
                {
                    var set = RuleParameterSetSet.Items[i];

                    if (!set.Refresh(
                        _ruleParameterSetControls[i], _document))
                    {
                        return false;
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" aaaa  ", e);

                return false;
            }

        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        public void OpenHelp(object sender, HelpEventArgs hlpevent)
        {
            ConfigAppDomain.ShowHelp();
        }

        private void FormRuleParameterSetSet_Load(
            object sender, EventArgs e)
        {
            if (!DesignMode)
            {
                SetRuleParameterSetSetData();

                // Only an X above zero counts as a saved position. For example, the default (0,0),
                // or (0,300), falls back to placing the form by the mouse.
                if (PrevLocation.X > 0)
                {
                    Location = PrevLocation;
                }
                else
                {
                    MyGUI.SetFormLocationByMouse(this);
                }
            }
        }

        /// <summary>
        /// Sets ExitCode but not DialogResult, so callers must check ExitCode to tell this close
        /// apart from OK or Cancel.
        /// </summary>
        public void CloseDataRefresh()
        {
            ExitCode = FormExitCodes.RefreshData;

            this.Close();
        }

        /// <summary>
        /// Widens the configuration control and its combo box by the same amount. A delta of 8 is
        /// ignored; a delta of 25 widens both by 25.
        /// </summary>
        public void SetControlMulticonfigurationWidth(int delta)
        {
            if (delta > 10)
            {
                controlMulticonfiguration.Width += delta;
                controlMulticonfiguration._comboBoxSavedConfiguration.Width
                    += delta;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// All three set controls start hidden, so slots with no item stay invisible. Their names
        /// must match the name built in SetRuleParameterSetSetData.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanelMain = new TableLayoutPanel();
            this.TableLayoutPanel1 = new TableLayoutPanel();
            this.buttonCancel = new Button();
            this.buttonOK = new Button();
            this.tableLayoutPanelParameterSets = new TableLayoutPanel();
            this.ruleParameterSetControl0 = new RuleParameterSetControl();
            this.ruleParameterSetControl1 = new RuleParameterSetControl();
            this.ruleParameterSetControl2 = new RuleParameterSetControl();
            this.controlMulticonfiguration = new ControlMulticonfiguration();
            this.tableLayoutPanelMain.SuspendLayout();
            this.TableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanelParameterSets.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanelMain
            // 
            this.tableLayoutPanelMain.Anchor = AnchorStyles.Top | AnchorStyles.Bottom
                | AnchorStyles.Left | AnchorStyles.Right;
            this.tableLayoutPanelMain.AutoSize = true;
            this.tableLayoutPanelMain.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanelMain.ColumnCount = 1;
            this.tableLayoutPanelMain.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanelMain.Controls.Add(this.TableLayoutPanel1, 0, 2);
            this.tableLayoutPanelMain.Controls.Add(this.tableLayoutPanelParameterSets, 0, 1);
            this.tableLayoutPanelMain.Controls.Add(this.controlMulticonfiguration, 0, 0);
            this.tableLayoutPanelMain.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
            this.tableLayoutPanelMain.RowCount = 3;
            this.tableLayoutPanelMain.RowStyles.Add(new RowStyle());
            this.tableLayoutPanelMain.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanelMain.RowStyles.Add(new RowStyle());
            this.tableLayoutPanelMain.Size = new System.Drawing.Size(549, 545);
            this.tableLayoutPanelMain.TabIndex = 0;
            // 
            // TableLayoutPanel1
            // 
            this.TableLayoutPanel1.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.TableLayoutPanel1.AutoSize = true;
            this.TableLayoutPanel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.TableLayoutPanel1.ColumnCount = 2;
            this.TableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.TableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.TableLayoutPanel1.Controls.Add(this.buttonCancel, 1, 0);
            this.TableLayoutPanel1.Controls.Add(this.buttonOK, 0, 0);
            this.TableLayoutPanel1.Location = new System.Drawing.Point(414, 513);
            this.TableLayoutPanel1.Name = "TableLayoutPanel1";
            this.TableLayoutPanel1.RowCount = 1;
            this.TableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.TableLayoutPanel1.Size = new System.Drawing.Size(132, 29);
            this.TableLayoutPanel1.TabIndex = 5;
            // 
            // buttonCancel
            // 
            this.buttonCancel.AutoSize = true;
            this.buttonCancel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.buttonCancel.Location = new System.Drawing.Point(69, 3);
            this.buttonCancel.MinimumSize = new System.Drawing.Size(60, 23);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(60, 23);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
            // 
            // buttonOK
            // 
            this.buttonOK.AutoSize = true;
            this.buttonOK.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.buttonOK.Location = new System.Drawing.Point(3, 3);
            this.buttonOK.MinimumSize = new System.Drawing.Size(60, 23);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(60, 23);
            this.buttonOK.TabIndex = 1;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
            // 
            // tableLayoutPanelParameterSets
            // 
            this.tableLayoutPanelParameterSets.AutoSize = true;
            this.tableLayoutPanelParameterSets.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanelParameterSets.ColumnCount = 1;
            this.tableLayoutPanelParameterSets.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanelParameterSets.Controls.Add(this.ruleParameterSetControl0, 0, 0);
            this.tableLayoutPanelParameterSets.Controls.Add(this.ruleParameterSetControl1, 0, 1);
            this.tableLayoutPanelParameterSets.Controls.Add(this.ruleParameterSetControl2, 0, 2);
            this.tableLayoutPanelParameterSets.Dock = DockStyle.Fill;
            this.tableLayoutPanelParameterSets.Location = new System.Drawing.Point(3, 39);
            this.tableLayoutPanelParameterSets.Name = "tableLayoutPanelParameterSets";
            this.tableLayoutPanelParameterSets.RowCount = 3;
            this.tableLayoutPanelParameterSets.RowStyles.Add(new RowStyle(SizeType.Percent, 33.33333F));
            this.tableLayoutPanelParameterSets.RowStyles.Add(new RowStyle(SizeType.Percent, 33.33334F));
            this.tableLayoutPanelParameterSets.RowStyles.Add(new RowStyle(SizeType.Percent, 33.33333F));
            this.tableLayoutPanelParameterSets.Size = new System.Drawing.Size(543, 468);
            this.tableLayoutPanelParameterSets.TabIndex = 6;
            // 
            // ruleParameterSetControl0
            // 
            this.ruleParameterSetControl0.AutoSize = true;
            this.ruleParameterSetControl0.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.ruleParameterSetControl0.Dock = DockStyle.Fill;
            this.ruleParameterSetControl0.Location = new System.Drawing.Point(3, 3);
            this.ruleParameterSetControl0.Name = "ruleParameterSetControl0";
            this.ruleParameterSetControl0.Size = new System.Drawing.Size(537, 149);
            this.ruleParameterSetControl0.TabIndex = 0;
            this.ruleParameterSetControl0.Visible = false;
            // 
            // ruleParameterSetControl1
            // 
            this.ruleParameterSetControl1.AutoSize = true;
            this.ruleParameterSetControl1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.ruleParameterSetControl1.Dock = DockStyle.Fill;
            this.ruleParameterSetControl1.Location = new System.Drawing.Point(3, 158);
            this.ruleParameterSetControl1.Name = "ruleParameterSetControl1";
            this.ruleParameterSetControl1.Size = new System.Drawing.Size(537, 150);
            this.ruleParameterSetControl1.TabIndex = 1;
            this.ruleParameterSetControl1.Visible = false;
            // 
            // ruleParameterSetControl2
            // 
            this.ruleParameterSetControl2.AutoSize = true;
            this.ruleParameterSetControl2.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.ruleParameterSetControl2.Dock = DockStyle.Fill;
            this.ruleParameterSetControl2.Location = new System.Drawing.Point(3, 314);
            this.ruleParameterSetControl2.Name = "ruleParameterSetControl2";
            this.ruleParameterSetControl2.Size = new System.Drawing.Size(537, 151);
            this.ruleParameterSetControl2.TabIndex = 2;
            this.ruleParameterSetControl2.Visible = false;
            // 
            // controlMulticonfiguration
            // 
            this.controlMulticonfiguration.Dock = DockStyle.Fill;
            this.controlMulticonfiguration.Location = new System.Drawing.Point(3, 3);
            this.controlMulticonfiguration.Name = "controlMulticonfiguration";
            this.controlMulticonfiguration.Size = new System.Drawing.Size(543, 30);
            this.controlMulticonfiguration.TabIndex = 7;
            // 
            // FormRuleParameterSetSet
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(557, 548);
            this.Controls.Add(this.tableLayoutPanelMain);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Name = "FormRuleParameterSetSet";
            this.ShowIcon = false;
            this.Text = "FormRuleParameterSetSet";
            this.Load += new EventHandler(this.FormRuleParameterSetSet_Load);
            this.tableLayoutPanelMain.ResumeLayout(false);
            this.tableLayoutPanelMain.PerformLayout();
            this.TableLayoutPanel1.ResumeLayout(false);
            this.TableLayoutPanel1.PerformLayout();
            this.tableLayoutPanelParameterSets.ResumeLayout(false);
            this.tableLayoutPanelParameterSets.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
