/*
 * Shows a dialog that wraps a DataReaderControl and adds OK and Cancel buttons that set the dialog
 * result. The constructor that takes command data passes it to the embedded control, then
 * localizes the form and the control's browser. Window position and size are kept in static
 * fields, so closing one instance records them and the next instance restores them on Load.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Ac.Mui;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataReader
{
    public class DataReaderForm : Form, F1Help
    {
        private IContainer components;
        private TableLayoutPanel tableLayoutPanelSuper;
        private DataReaderControl dataReaderControl1;
        private TableLayoutPanel tableLayoutPanel1;
        private Button buttonOk;
        private Button buttonCancel;

        private Autodesk.Revit.UI.ExternalCommandData _commandData;
        private Autodesk.Revit.DB.Architecture.Room r ;

        /// <summary>
        /// Static, so every instance of the form in the process shares them; FormClosing writes
        /// them and SetPosition reads them.
        /// </summary>
        private static int locationX;
        private static int locationY;
        private static int height;
        private static int width;

        #region Designer

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The OK/Cancel panel is added into the embedded control's browser layout at column 4, row
        /// 0, not into this form's own panel.
        /// </summary>
        private void InitializeComponent()
        {
            this.dataReaderControl1 = new DataReaderControl();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.tableLayoutPanelSuper = new TableLayoutPanel();
            this.buttonOk = new Button();
            this.buttonCancel = new Button();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanelSuper.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanelSuper
            // 
            this.tableLayoutPanelSuper.Dock = DockStyle.Fill;
            this.tableLayoutPanelSuper.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.tableLayoutPanelSuper.AutoSize = true;
            this.tableLayoutPanelSuper.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanelSuper.ColumnCount = 1;
            this.tableLayoutPanelSuper.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanelSuper.Controls.Add(this.dataReaderControl1, 0, 0);
            this.tableLayoutPanelSuper.Location = new Point(0, 0);
            this.tableLayoutPanelSuper.Name = "tableLayoutPanelSuper";
            this.tableLayoutPanelSuper.RowCount = 1;
            this.tableLayoutPanelSuper.RowStyles.Add(new RowStyle());
            this.tableLayoutPanelSuper.Size = new Size(777, 427);
            this.tableLayoutPanelSuper.TabIndex = 9;
            // 
            // dataReaderControl1
            // 
            this.dataReaderControl1.Dock = DockStyle.Fill;
            this.dataReaderControl1.Margin = new Padding(0);
            this.dataReaderControl1.Location = new Point(0, 0);
            this.dataReaderControl1.bidBrowser.tableLayoutPanel4.Controls.Add(this.tableLayoutPanel1, 4, 0);
            this.dataReaderControl1.Name = "dataReaderControl1";
            this.dataReaderControl1.Size = new Size(780, 433);
            this.dataReaderControl1.TabIndex = 0;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.buttonOk, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.buttonCancel, 1, 0);
            this.tableLayoutPanel1.Location = new Point(604, 397);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.Size = new Size(172, 29);
            this.tableLayoutPanel1.TabIndex = 9;
            // 
            // buttonOk
            // 
            this.buttonOk.Anchor = AnchorStyles.None;
            this.buttonOk.AutoSize = true;
            this.buttonOk.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.buttonOk.Location = new Point(3, 3);
            this.buttonOk.MinimumSize = new Size(80, 23);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new Size(80, 23);
            this.buttonOk.TabIndex = 0;
            this.buttonOk.Text = "OK";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new EventHandler(this.buttonOk_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = AnchorStyles.None;
            this.buttonCancel.AutoSize = true;
            this.buttonCancel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.buttonCancel.Location = new Point(89, 3);
            this.buttonCancel.MinimumSize = new Size(80, 23);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(80, 23);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
            // 
            // DataReaderForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(777, 427);
            this.Controls.Add(this.tableLayoutPanelSuper);
            this.Name = "DataReaderForm";
            this.FormClosing += new FormClosingEventHandler(this.DataReaderForm_FormClosing);
            this.Load += new EventHandler(this.DataReaderForm_Load);
            this.ShowIcon = false;
            this.Text = "DataReaderForm";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanelSuper.ResumeLayout(false);
            this.tableLayoutPanelSuper.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion Designer

        #region Constructors

        public DataReaderForm()
        {
            InitializeComponent();
        }

        public DataReaderForm(Autodesk.Revit.UI.ExternalCommandData commandData)
            : this()
        {
            _commandData = commandData;
            // The embedded control gets the same command data this form holds.
            dataReaderControl1.CommandData = commandData;
            Localization.SetControlsText(this);
            Localization.SetControlText(dataReaderControl1.bidBrowser);
        }
        public DataReaderForm(Autodesk.Revit.UI.ExternalCommandData commandData, string FormName)
            : this(commandData)
        {
            this.Text = FormName;
        }
        #endregion

        #region Events

        #region Controls events

        private void buttonOk_Click(object sender, EventArgs e)
        {
            // On a form shown with ShowDialog, setting DialogResult closes it, which raises
            // FormClosing and saves the position.
            this.DialogResult = DialogResult.OK;
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        private void DataReaderForm_Load(object sender, EventArgs e)
        {
            SetPosition();
        }

        private void DataReaderForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            locationX = Location.X;
            locationY = Location.Y;
            height = this.Height;
            width = this.Width;
        }
        private void SetPosition()
        {
            // An X of 0 counts as nothing saved, so a form closed at X 0 also takes this branch:
            // default (100, 100) location and designer size.
            if (locationX != 0)
            {
                Location = new System.Drawing.Point(locationX, locationY);
                Size = new System.Drawing.Size(width, height);
            }
            else
            {
                Location = new System.Drawing.Point(100, 100);
            }
        }
        public void OpenHelp(System.Object sender,
            System.Windows.Forms.HelpEventArgs hlpevent)
        {
            ConfigAppDomain.ShowHelp();
        }

        #endregion Controls events

        #endregion Events
    }
}
