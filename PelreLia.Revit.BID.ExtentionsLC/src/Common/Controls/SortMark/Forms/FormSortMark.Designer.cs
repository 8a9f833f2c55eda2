using Microsoft.VisualBasic.CompilerServices;
namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.Forms
{
	[global::Microsoft.VisualBasic.CompilerServices.DesignerGenerated()]
	internal partial class FormSortMark : System.Windows.Forms.Form
	{

		//Form overrides dispose to clean up the component list.
		[global::System.Diagnostics.DebuggerNonUserCode()]
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing && components != null) {
					components.Dispose();
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		//Required by the Windows Form Designer
		private System.ComponentModel.IContainer components;

		//NOTE: The following procedure is required by the Windows Form Designer
		//It can be modified using the Windows Form Designer.  
		//Do not modify it using the code editor.
		[global::System.Diagnostics.DebuggerStepThrough()]
		private void InitializeComponent()
		{
			this.TableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.ButtonOK = new System.Windows.Forms.Button();
			this.ButtonOK.Click += new System.EventHandler(this.OK_Button_Click);
			this.ButtonCancel = new System.Windows.Forms.Button();
			this.ButtonCancel.Click += new System.EventHandler(this.Cancel_Button_Click);
			this.CheckBoxNonCompact = new System.Windows.Forms.CheckBox();
			this.CheckBoxNonCompact.CheckedChanged += new System.EventHandler(this.CheckBoxNonCompact_CheckedChanged);
			this.TabControl1 = new System.Windows.Forms.TabControl();
			this.TabPageGrouping = new System.Windows.Forms.TabPage();
			this.GroupBoxGrouping = new System.Windows.Forms.GroupBox();
			this.TableLayoutPanel7 = new System.Windows.Forms.TableLayoutPanel();
			this.LabelDescGrouping = new System.Windows.Forms.Label();
			this.SmParameterCollectorGroupBy = new PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.Controls.SMParameterCollector();
			this.SmParameterCollectorGroupBy.ParametersChanged += new PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.Controls.SMParameterCollector.ParametersChangedEventHandler(this.SmParameterCollectorGroupBy_ParametersChanged);
			this.TabPageNumbering = new System.Windows.Forms.TabPage();
			this.GroupBoxNumbering = new System.Windows.Forms.GroupBox();
			this.TableLayoutPanel5 = new System.Windows.Forms.TableLayoutPanel();
			this.CheckBoxDoNotNumberTheOnlyItemInGroup = new System.Windows.Forms.CheckBox();
			this.CheckBoxDoNotNumberTheOnlyItemInGroup.CheckedChanged += new System.EventHandler(this.CheckBoxDoNotNumberTheOnlyItemInGroup_CheckedChanged);
			this.LabelDescNumbering = new System.Windows.Forms.Label();
			this.SmParameterCollectorNumberBy = new PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.Controls.SMParameterCollector();
			this.SmParameterCollectorNumberBy.ParametersChanged += new PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.Controls.SMParameterCollector.ParametersChangedEventHandler(this.SMParameterCollectorNumberBy_ParametersChanged);
			this.TabPageSubNumbering = new System.Windows.Forms.TabPage();
			this.GroupBoxSubNumbering = new System.Windows.Forms.GroupBox();
			this.TableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
			this.LabelDescSubNumbering = new System.Windows.Forms.Label();
			this.SmParameterCollectorSubNumberBy = new PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.Controls.SMParameterCollector();
			this.SmParameterCollectorSubNumberBy.ParametersChanged += new PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.Controls.SMParameterCollector.ParametersChangedEventHandler(this.SmParameterCollectorSubNumberBy_ParametersChanged);
			this.CheckBoxDoNotSubNumberTheOnlyItemInGroup = new System.Windows.Forms.CheckBox();
			this.CheckBoxDoNotSubNumberTheOnlyItemInGroup.CheckedChanged += new System.EventHandler(this.CheckBoxDoNotSubNumberTheOnlyItemInGroup_CheckedChanged);
			this.TabPageSorting = new System.Windows.Forms.TabPage();
			this.GroupBoxSorting = new System.Windows.Forms.GroupBox();
			this.TableLayoutPanel8 = new System.Windows.Forms.TableLayoutPanel();
			this.LabelDescSorting = new System.Windows.Forms.Label();
			this.SmParameterCollectorSortBy = new PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.Controls.SMParameterCollector();
			this.SmParameterCollectorSortBy.ParametersChanged += new PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.Controls.SMParameterCollector.ParametersChangedEventHandler(this.SmParameterCollectorSortBy_ParametersChanged);
			this.TabPageMarks = new System.Windows.Forms.TabPage();
			this.GroupBoxMarks = new System.Windows.Forms.GroupBox();
			this.TableLayoutPanel9 = new System.Windows.Forms.TableLayoutPanel();
			this.LabelDescMarks = new System.Windows.Forms.Label();
			this.SmEnumsConfiguratorMarks = new PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.Controls.SMEnumsConfigurator();
			this.TabPageSortMark = new System.Windows.Forms.TabPage();
			this.GroupBoxSortMark = new System.Windows.Forms.GroupBox();
			this.TableLayoutPanel10 = new System.Windows.Forms.TableLayoutPanel();
			this.LabelDescSortMark = new System.Windows.Forms.Label();
			this.SmMarkConfiguratorSortMark = new PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.Controls.SMMarkConfigurator();
			this.Label8 = new System.Windows.Forms.Label();
			this.tlpMain = new System.Windows.Forms.TableLayoutPanel();
			this.Panel1 = new System.Windows.Forms.Panel();
			this.TableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
			this.LabelCategory = new System.Windows.Forms.Label();
			this.LabelSortMarkCategory = new System.Windows.Forms.Label();
			this.LabelParameter = new System.Windows.Forms.Label();
			this.LabelSortMarkParameter = new System.Windows.Forms.Label();
			this.LabelElements = new System.Windows.Forms.Label();
			this.LabelSortMarkElements = new System.Windows.Forms.Label();
			this.groupBoxConfigurations = new System.Windows.Forms.GroupBox();
			this.smConfigurationControl1 = new PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.Controls.SMConfigurationControl();
			this.MyListBoxCollector1 = new PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.HellperClasses.MyListBoxCollector();
			this.TableLayoutPanel1.SuspendLayout();
			this.TabControl1.SuspendLayout();
			this.TabPageGrouping.SuspendLayout();
			this.GroupBoxGrouping.SuspendLayout();
			this.TableLayoutPanel7.SuspendLayout();
			this.TabPageNumbering.SuspendLayout();
			this.GroupBoxNumbering.SuspendLayout();
			this.TableLayoutPanel5.SuspendLayout();
			this.TabPageSubNumbering.SuspendLayout();
			this.GroupBoxSubNumbering.SuspendLayout();
			this.TableLayoutPanel3.SuspendLayout();
			this.TabPageSorting.SuspendLayout();
			this.GroupBoxSorting.SuspendLayout();
			this.TableLayoutPanel8.SuspendLayout();
			this.TabPageMarks.SuspendLayout();
			this.GroupBoxMarks.SuspendLayout();
			this.TableLayoutPanel9.SuspendLayout();
			this.TabPageSortMark.SuspendLayout();
			this.GroupBoxSortMark.SuspendLayout();
			this.TableLayoutPanel10.SuspendLayout();
			this.tlpMain.SuspendLayout();
			this.Panel1.SuspendLayout();
			this.TableLayoutPanel4.SuspendLayout();
			this.groupBoxConfigurations.SuspendLayout();
			this.SuspendLayout();
			//
			//TableLayoutPanel1
			//
			this.TableLayoutPanel1.ColumnCount = 3;
			this.TableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100f));
			this.TableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.TableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.TableLayoutPanel1.Controls.Add(this.ButtonOK, 1, 0);
			this.TableLayoutPanel1.Controls.Add(this.ButtonCancel, 2, 0);
			this.TableLayoutPanel1.Controls.Add(this.CheckBoxNonCompact, 0, 0);
			this.TableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.TableLayoutPanel1.Location = new System.Drawing.Point(0, 344);
			this.TableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
			this.TableLayoutPanel1.Name = "TableLayoutPanel1";
			this.TableLayoutPanel1.RowCount = 1;
			this.TableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.TableLayoutPanel1.Size = new System.Drawing.Size(692, 29);
			this.TableLayoutPanel1.TabIndex = 0;
			//
			//ButtonOK
			//
			this.ButtonOK.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.ButtonOK.Location = new System.Drawing.Point(549, 3);
			this.ButtonOK.Name = "ButtonOK";
			this.ButtonOK.Size = new System.Drawing.Size(67, 23);
			this.ButtonOK.TabIndex = 0;
			this.ButtonOK.Text = "OK";
			//
			//ButtonCancel
			//
			this.ButtonCancel.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.ButtonCancel.Location = new System.Drawing.Point(622, 3);
			this.ButtonCancel.Name = "ButtonCancel";
			this.ButtonCancel.Size = new System.Drawing.Size(67, 23);
			this.ButtonCancel.TabIndex = 1;
			this.ButtonCancel.Text = "Cancel";
			//
			//CheckBoxNonCompact
			//
			this.CheckBoxNonCompact.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.CheckBoxNonCompact.AutoSize = true;
			this.CheckBoxNonCompact.Location = new System.Drawing.Point(3, 6);
			this.CheckBoxNonCompact.Name = "CheckBoxNonCompact";
			this.CheckBoxNonCompact.Size = new System.Drawing.Size(295, 17);
			this.CheckBoxNonCompact.TabIndex = 2;
			this.CheckBoxNonCompact.Text = "Enable non-compact numbering (preserve used numbers)";
			this.CheckBoxNonCompact.UseVisualStyleBackColor = true;
			//
			//TabControl1
			//
			this.TabControl1.Controls.Add(this.TabPageGrouping);
			this.TabControl1.Controls.Add(this.TabPageNumbering);
			this.TabControl1.Controls.Add(this.TabPageSubNumbering);
			this.TabControl1.Controls.Add(this.TabPageSorting);
			this.TabControl1.Controls.Add(this.TabPageMarks);
			this.TabControl1.Controls.Add(this.TabPageSortMark);
			this.TabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.TabControl1.Location = new System.Drawing.Point(3, 74);
			this.TabControl1.Name = "TabControl1";
			this.TabControl1.SelectedIndex = 0;
			this.TabControl1.Size = new System.Drawing.Size(686, 267);
			this.TabControl1.TabIndex = 25;
			//
			//TabPageGrouping
			//
			this.TabPageGrouping.Controls.Add(this.GroupBoxGrouping);
			this.TabPageGrouping.Location = new System.Drawing.Point(4, 22);
			this.TabPageGrouping.Name = "TabPageGrouping";
			this.TabPageGrouping.Padding = new System.Windows.Forms.Padding(3);
			this.TabPageGrouping.Size = new System.Drawing.Size(678, 241);
			this.TabPageGrouping.TabIndex = 0;
			this.TabPageGrouping.Text = "Grouping";
			this.TabPageGrouping.UseVisualStyleBackColor = true;
			//
			//GroupBoxGrouping
			//
			this.GroupBoxGrouping.Controls.Add(this.TableLayoutPanel7);
			this.GroupBoxGrouping.Dock = System.Windows.Forms.DockStyle.Fill;
			this.GroupBoxGrouping.Location = new System.Drawing.Point(3, 3);
			this.GroupBoxGrouping.Name = "GroupBoxGrouping";
			this.GroupBoxGrouping.Size = new System.Drawing.Size(672, 235);
			this.GroupBoxGrouping.TabIndex = 3;
			this.GroupBoxGrouping.TabStop = false;
			this.GroupBoxGrouping.Text = "Configure Grouping of elements";
			//
			//TableLayoutPanel7
			//
			this.TableLayoutPanel7.ColumnCount = 1;
			this.TableLayoutPanel7.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100f));
			this.TableLayoutPanel7.Controls.Add(this.LabelDescGrouping, 0, 0);
			this.TableLayoutPanel7.Controls.Add(this.SmParameterCollectorGroupBy, 0, 1);
			this.TableLayoutPanel7.Dock = System.Windows.Forms.DockStyle.Fill;
			this.TableLayoutPanel7.Location = new System.Drawing.Point(3, 16);
			this.TableLayoutPanel7.Name = "TableLayoutPanel7";
			this.TableLayoutPanel7.RowCount = 2;
			this.TableLayoutPanel7.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40f));
			this.TableLayoutPanel7.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100f));
			this.TableLayoutPanel7.Size = new System.Drawing.Size(666, 216);
			this.TableLayoutPanel7.TabIndex = 4;
			//
			//LabelDescGrouping
			//
			this.LabelDescGrouping.AutoSize = true;
			this.LabelDescGrouping.Location = new System.Drawing.Point(3, 0);
			this.LabelDescGrouping.Name = "LabelDescGrouping";
			this.LabelDescGrouping.Size = new System.Drawing.Size(288, 26);
			this.LabelDescGrouping.TabIndex = 1;
			this.LabelDescGrouping.Text = "Select parameters to group elements and isolate numbering.\r\nDo not select any pa" + "rameters for global element numbering.";
			//
			//SmParameterCollectorGroupBy
			//
			this.SmParameterCollectorGroupBy.Dock = System.Windows.Forms.DockStyle.Fill;
			this.SmParameterCollectorGroupBy.Location = new System.Drawing.Point(3, 43);
			this.SmParameterCollectorGroupBy.Name = "SmParameterCollectorGroupBy";
			this.SmParameterCollectorGroupBy.Size = new System.Drawing.Size(660, 170);
			this.SmParameterCollectorGroupBy.Sorted = true;
			this.SmParameterCollectorGroupBy.TabIndex = 3;
			//
			//TabPageNumbering
			//
			this.TabPageNumbering.Controls.Add(this.GroupBoxNumbering);
			this.TabPageNumbering.Location = new System.Drawing.Point(4, 22);
			this.TabPageNumbering.Name = "TabPageNumbering";
			this.TabPageNumbering.Padding = new System.Windows.Forms.Padding(3);
			this.TabPageNumbering.Size = new System.Drawing.Size(678, 241);
			this.TabPageNumbering.TabIndex = 1;
			this.TabPageNumbering.Text = "Numbering";
			this.TabPageNumbering.UseVisualStyleBackColor = true;
			//
			//GroupBoxNumbering
			//
			this.GroupBoxNumbering.Controls.Add(this.TableLayoutPanel5);
			this.GroupBoxNumbering.Dock = System.Windows.Forms.DockStyle.Fill;
			this.GroupBoxNumbering.Location = new System.Drawing.Point(3, 3);
			this.GroupBoxNumbering.Name = "GroupBoxNumbering";
			this.GroupBoxNumbering.Size = new System.Drawing.Size(672, 235);
			this.GroupBoxNumbering.TabIndex = 4;
			this.GroupBoxNumbering.TabStop = false;
			this.GroupBoxNumbering.Text = "Configure Numbering";
			//
			//TableLayoutPanel5
			//
			this.TableLayoutPanel5.ColumnCount = 1;
			this.TableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100f));
			this.TableLayoutPanel5.Controls.Add(this.CheckBoxDoNotNumberTheOnlyItemInGroup, 0, 2);
			this.TableLayoutPanel5.Controls.Add(this.LabelDescNumbering, 0, 0);
			this.TableLayoutPanel5.Controls.Add(this.SmParameterCollectorNumberBy, 0, 1);
			this.TableLayoutPanel5.Dock = System.Windows.Forms.DockStyle.Fill;
			this.TableLayoutPanel5.Location = new System.Drawing.Point(3, 16);
			this.TableLayoutPanel5.Name = "TableLayoutPanel5";
			this.TableLayoutPanel5.RowCount = 3;
			this.TableLayoutPanel5.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40f));
			this.TableLayoutPanel5.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100f));
			this.TableLayoutPanel5.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.TableLayoutPanel5.Size = new System.Drawing.Size(666, 216);
			this.TableLayoutPanel5.TabIndex = 3;
			//
			//CheckBoxDoNotNumberTheOnlyItemInGroup
			//
			this.CheckBoxDoNotNumberTheOnlyItemInGroup.AutoSize = true;
			this.CheckBoxDoNotNumberTheOnlyItemInGroup.Location = new System.Drawing.Point(3, 196);
			this.CheckBoxDoNotNumberTheOnlyItemInGroup.Name = "CheckBoxDoNotNumberTheOnlyItemInGroup";
			this.CheckBoxDoNotNumberTheOnlyItemInGroup.Size = new System.Drawing.Size(212, 17);
			this.CheckBoxDoNotNumberTheOnlyItemInGroup.TabIndex = 5;
			this.CheckBoxDoNotNumberTheOnlyItemInGroup.Text = "Do not Number if only one item in group";
			this.CheckBoxDoNotNumberTheOnlyItemInGroup.UseVisualStyleBackColor = true;
			//
			//LabelDescNumbering
			//
			this.LabelDescNumbering.AutoSize = true;
			this.LabelDescNumbering.Location = new System.Drawing.Point(3, 0);
			this.LabelDescNumbering.Name = "LabelDescNumbering";
			this.LabelDescNumbering.Size = new System.Drawing.Size(194, 13);
			this.LabelDescNumbering.TabIndex = 1;
			this.LabelDescNumbering.Text = "Select parameters to use for numbering.";
			//
			//SmParameterCollectorNumberBy
			//
			this.SmParameterCollectorNumberBy.Dock = System.Windows.Forms.DockStyle.Fill;
			this.SmParameterCollectorNumberBy.Location = new System.Drawing.Point(3, 43);
			this.SmParameterCollectorNumberBy.Name = "SmParameterCollectorNumberBy";
			this.SmParameterCollectorNumberBy.Size = new System.Drawing.Size(660, 147);
			this.SmParameterCollectorNumberBy.Sorted = true;
			this.SmParameterCollectorNumberBy.TabIndex = 2;
			//
			//TabPageSubNumbering
			//
			this.TabPageSubNumbering.Controls.Add(this.GroupBoxSubNumbering);
			this.TabPageSubNumbering.Location = new System.Drawing.Point(4, 22);
			this.TabPageSubNumbering.Name = "TabPageSubNumbering";
			this.TabPageSubNumbering.Padding = new System.Windows.Forms.Padding(3);
			this.TabPageSubNumbering.Size = new System.Drawing.Size(678, 241);
			this.TabPageSubNumbering.TabIndex = 2;
			this.TabPageSubNumbering.Text = "SubNumbering";
			this.TabPageSubNumbering.UseVisualStyleBackColor = true;
			//
			//GroupBoxSubNumbering
			//
			this.GroupBoxSubNumbering.Controls.Add(this.TableLayoutPanel3);
			this.GroupBoxSubNumbering.Dock = System.Windows.Forms.DockStyle.Fill;
			this.GroupBoxSubNumbering.Location = new System.Drawing.Point(3, 3);
			this.GroupBoxSubNumbering.Name = "GroupBoxSubNumbering";
			this.GroupBoxSubNumbering.Size = new System.Drawing.Size(186, 68);
			this.GroupBoxSubNumbering.TabIndex = 5;
			this.GroupBoxSubNumbering.TabStop = false;
			this.GroupBoxSubNumbering.Text = "Configure SubNumbering";
			//
			//TableLayoutPanel3
			//
			this.TableLayoutPanel3.ColumnCount = 1;
			this.TableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100f));
			this.TableLayoutPanel3.Controls.Add(this.LabelDescSubNumbering, 0, 0);
			this.TableLayoutPanel3.Controls.Add(this.SmParameterCollectorSubNumberBy, 0, 1);
			this.TableLayoutPanel3.Controls.Add(this.CheckBoxDoNotSubNumberTheOnlyItemInGroup, 0, 2);
			this.TableLayoutPanel3.Dock = System.Windows.Forms.DockStyle.Fill;
			this.TableLayoutPanel3.Location = new System.Drawing.Point(3, 16);
			this.TableLayoutPanel3.Name = "TableLayoutPanel3";
			this.TableLayoutPanel3.RowCount = 3;
			this.TableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40f));
			this.TableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100f));
			this.TableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.TableLayoutPanel3.Size = new System.Drawing.Size(180, 49);
			this.TableLayoutPanel3.TabIndex = 4;
			//
			//LabelDescSubNumbering
			//
			this.LabelDescSubNumbering.AutoSize = true;
			this.LabelDescSubNumbering.Location = new System.Drawing.Point(3, 0);
			this.LabelDescSubNumbering.Name = "LabelDescSubNumbering";
			this.LabelDescSubNumbering.Size = new System.Drawing.Size(142, 26);
			this.LabelDescSubNumbering.TabIndex = 1;
			this.LabelDescSubNumbering.Text = "Select parameters to use for subnumbering.";
			//
			//SmParameterCollectorSubNumberBy
			//
			this.SmParameterCollectorSubNumberBy.Dock = System.Windows.Forms.DockStyle.Fill;
			this.SmParameterCollectorSubNumberBy.Location = new System.Drawing.Point(3, 43);
			this.SmParameterCollectorSubNumberBy.Name = "SmParameterCollectorSubNumberBy";
			this.SmParameterCollectorSubNumberBy.Size = new System.Drawing.Size(174, 1);
			this.SmParameterCollectorSubNumberBy.Sorted = true;
			this.SmParameterCollectorSubNumberBy.TabIndex = 3;
			//
			//CheckBoxDoNotSubNumberTheOnlyItemInGroup
			//
			this.CheckBoxDoNotSubNumberTheOnlyItemInGroup.AutoSize = true;
			this.CheckBoxDoNotSubNumberTheOnlyItemInGroup.Location = new System.Drawing.Point(3, 29);
			this.CheckBoxDoNotSubNumberTheOnlyItemInGroup.Name = "CheckBoxDoNotSubNumberTheOnlyItemInGroup";
			this.CheckBoxDoNotSubNumberTheOnlyItemInGroup.Size = new System.Drawing.Size(174, 17);
			this.CheckBoxDoNotSubNumberTheOnlyItemInGroup.TabIndex = 4;
			this.CheckBoxDoNotSubNumberTheOnlyItemInGroup.Text = "Do not SubNumber if only one item in group";
			this.CheckBoxDoNotSubNumberTheOnlyItemInGroup.UseVisualStyleBackColor = true;
			//
			//TabPageSorting
			//
			this.TabPageSorting.Controls.Add(this.GroupBoxSorting);
			this.TabPageSorting.Location = new System.Drawing.Point(4, 22);
			this.TabPageSorting.Name = "TabPageSorting";
			this.TabPageSorting.Padding = new System.Windows.Forms.Padding(3);
			this.TabPageSorting.Size = new System.Drawing.Size(678, 241);
			this.TabPageSorting.TabIndex = 3;
			this.TabPageSorting.Text = "Sorting";
			this.TabPageSorting.UseVisualStyleBackColor = true;
			//
			//GroupBoxSorting
			//
			this.GroupBoxSorting.Controls.Add(this.TableLayoutPanel8);
			this.GroupBoxSorting.Dock = System.Windows.Forms.DockStyle.Fill;
			this.GroupBoxSorting.Location = new System.Drawing.Point(3, 3);
			this.GroupBoxSorting.Name = "GroupBoxSorting";
			this.GroupBoxSorting.Size = new System.Drawing.Size(186, 68);
			this.GroupBoxSorting.TabIndex = 6;
			this.GroupBoxSorting.TabStop = false;
			this.GroupBoxSorting.Text = "Configure Sorting";
			//
			//TableLayoutPanel8
			//
			this.TableLayoutPanel8.ColumnCount = 1;
			this.TableLayoutPanel8.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100f));
			this.TableLayoutPanel8.Controls.Add(this.LabelDescSorting, 0, 0);
			this.TableLayoutPanel8.Controls.Add(this.SmParameterCollectorSortBy, 0, 1);
			this.TableLayoutPanel8.Dock = System.Windows.Forms.DockStyle.Fill;
			this.TableLayoutPanel8.Location = new System.Drawing.Point(3, 16);
			this.TableLayoutPanel8.Name = "TableLayoutPanel8";
			this.TableLayoutPanel8.RowCount = 2;
			this.TableLayoutPanel8.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40f));
			this.TableLayoutPanel8.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100f));
			this.TableLayoutPanel8.Size = new System.Drawing.Size(180, 49);
			this.TableLayoutPanel8.TabIndex = 4;
			//
			//LabelDescSorting
			//
			this.LabelDescSorting.AutoSize = true;
			this.LabelDescSorting.Location = new System.Drawing.Point(3, 0);
			this.LabelDescSorting.Name = "LabelDescSorting";
			this.LabelDescSorting.Size = new System.Drawing.Size(173, 26);
			this.LabelDescSorting.TabIndex = 1;
			this.LabelDescSorting.Text = "Select parameters to use for sorting elements before numbering.";
			//
			//SmParameterCollectorSortBy
			//
			this.SmParameterCollectorSortBy.Dock = System.Windows.Forms.DockStyle.Fill;
			this.SmParameterCollectorSortBy.Location = new System.Drawing.Point(3, 43);
			this.SmParameterCollectorSortBy.Name = "SmParameterCollectorSortBy";
			this.SmParameterCollectorSortBy.Size = new System.Drawing.Size(174, 3);
			this.SmParameterCollectorSortBy.TabIndex = 3;
			//
			//TabPageMarks
			//
			this.TabPageMarks.Controls.Add(this.GroupBoxMarks);
			this.TabPageMarks.Location = new System.Drawing.Point(4, 22);
			this.TabPageMarks.Name = "TabPageMarks";
			this.TabPageMarks.Padding = new System.Windows.Forms.Padding(3);
			this.TabPageMarks.Size = new System.Drawing.Size(678, 241);
			this.TabPageMarks.TabIndex = 4;
			this.TabPageMarks.Text = "Marks";
			this.TabPageMarks.UseVisualStyleBackColor = true;
			//
			//GroupBoxMarks
			//
			this.GroupBoxMarks.Controls.Add(this.TableLayoutPanel9);
			this.GroupBoxMarks.Dock = System.Windows.Forms.DockStyle.Fill;
			this.GroupBoxMarks.Location = new System.Drawing.Point(3, 3);
			this.GroupBoxMarks.Name = "GroupBoxMarks";
			this.GroupBoxMarks.Size = new System.Drawing.Size(186, 68);
			this.GroupBoxMarks.TabIndex = 7;
			this.GroupBoxMarks.TabStop = false;
			this.GroupBoxMarks.Text = "Configure Marks";
			//
			//TableLayoutPanel9
			//
			this.TableLayoutPanel9.ColumnCount = 1;
			this.TableLayoutPanel9.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100f));
			this.TableLayoutPanel9.Controls.Add(this.LabelDescMarks, 0, 0);
			this.TableLayoutPanel9.Controls.Add(this.SmEnumsConfiguratorMarks, 0, 1);
			this.TableLayoutPanel9.Dock = System.Windows.Forms.DockStyle.Fill;
			this.TableLayoutPanel9.Location = new System.Drawing.Point(3, 16);
			this.TableLayoutPanel9.Name = "TableLayoutPanel9";
			this.TableLayoutPanel9.RowCount = 2;
			this.TableLayoutPanel9.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40f));
			this.TableLayoutPanel9.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100f));
			this.TableLayoutPanel9.Size = new System.Drawing.Size(180, 49);
			this.TableLayoutPanel9.TabIndex = 3;
			//
			//LabelDescMarks
			//
			this.LabelDescMarks.AutoSize = true;
			this.LabelDescMarks.Location = new System.Drawing.Point(3, 0);
			this.LabelDescMarks.Name = "LabelDescMarks";
			this.LabelDescMarks.Size = new System.Drawing.Size(123, 26);
			this.LabelDescMarks.TabIndex = 1;
			this.LabelDescMarks.Text = "Fill marks to be used for configurable parameters.";
			//
			//SmEnumsConfiguratorMarks
			//
			this.SmEnumsConfiguratorMarks.Dock = System.Windows.Forms.DockStyle.Fill;
			this.SmEnumsConfiguratorMarks.Location = new System.Drawing.Point(3, 43);
			this.SmEnumsConfiguratorMarks.Name = "SmEnumsConfiguratorMarks";
			this.SmEnumsConfiguratorMarks.NonCompactNumbering = false;
			this.SmEnumsConfiguratorMarks.Size = new System.Drawing.Size(174, 3);
			this.SmEnumsConfiguratorMarks.TabIndex = 2;
			//
			//TabPageSortMark
			//
			this.TabPageSortMark.Controls.Add(this.GroupBoxSortMark);
			this.TabPageSortMark.Location = new System.Drawing.Point(4, 22);
			this.TabPageSortMark.Name = "TabPageSortMark";
			this.TabPageSortMark.Padding = new System.Windows.Forms.Padding(3);
			this.TabPageSortMark.Size = new System.Drawing.Size(678, 241);
			this.TabPageSortMark.TabIndex = 5;
			this.TabPageSortMark.Text = "Sort Mark";
			this.TabPageSortMark.UseVisualStyleBackColor = true;
			//
			//GroupBoxSortMark
			//
			this.GroupBoxSortMark.Controls.Add(this.TableLayoutPanel10);
			this.GroupBoxSortMark.Dock = System.Windows.Forms.DockStyle.Fill;
			this.GroupBoxSortMark.Location = new System.Drawing.Point(3, 3);
			this.GroupBoxSortMark.Name = "GroupBoxSortMark";
			this.GroupBoxSortMark.Size = new System.Drawing.Size(186, 68);
			this.GroupBoxSortMark.TabIndex = 8;
			this.GroupBoxSortMark.TabStop = false;
			this.GroupBoxSortMark.Text = "Configure Sort Mark";
			//
			//TableLayoutPanel10
			//
			this.TableLayoutPanel10.ColumnCount = 1;
			this.TableLayoutPanel10.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100f));
			this.TableLayoutPanel10.Controls.Add(this.LabelDescSortMark, 0, 0);
			this.TableLayoutPanel10.Controls.Add(this.SmMarkConfiguratorSortMark, 0, 1);
			this.TableLayoutPanel10.Dock = System.Windows.Forms.DockStyle.Fill;
			this.TableLayoutPanel10.Location = new System.Drawing.Point(3, 16);
			this.TableLayoutPanel10.Name = "TableLayoutPanel10";
			this.TableLayoutPanel10.RowCount = 2;
			this.TableLayoutPanel10.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40f));
			this.TableLayoutPanel10.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100f));
			this.TableLayoutPanel10.Size = new System.Drawing.Size(180, 49);
			this.TableLayoutPanel10.TabIndex = 22;
			//
			//LabelDescSortMark
			//
			this.LabelDescSortMark.AutoSize = true;
			this.LabelDescSortMark.Location = new System.Drawing.Point(3, 0);
			this.LabelDescSortMark.Name = "LabelDescSortMark";
			this.LabelDescSortMark.Size = new System.Drawing.Size(111, 13);
			this.LabelDescSortMark.TabIndex = 1;
			this.LabelDescSortMark.Text = "Build Sort Mark value.";
			//
			//SmMarkConfiguratorSortMark
			//
			this.SmMarkConfiguratorSortMark.Dock = System.Windows.Forms.DockStyle.Fill;
			this.SmMarkConfiguratorSortMark.Location = new System.Drawing.Point(3, 43);
			this.SmMarkConfiguratorSortMark.Name = "SmMarkConfiguratorSortMark";
			this.SmMarkConfiguratorSortMark.Size = new System.Drawing.Size(174, 3);
			this.SmMarkConfiguratorSortMark.TabIndex = 2;
			//
			//Label8
			//
			this.Label8.AutoSize = true;
			this.Label8.Location = new System.Drawing.Point(6, 16);
			this.Label8.Name = "Label8";
			this.Label8.Size = new System.Drawing.Size(194, 13);
			this.Label8.TabIndex = 1;
			this.Label8.Text = "Select parameters to use for numbering.";
			//
			//tlpMain
			//
			this.tlpMain.ColumnCount = 1;
			this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100f));
			this.tlpMain.Controls.Add(this.TableLayoutPanel1, 0, 3);
			this.tlpMain.Controls.Add(this.TabControl1, 0, 2);
			this.tlpMain.Controls.Add(this.Panel1, 0, 1);
			this.tlpMain.Controls.Add(this.groupBoxConfigurations, 0, 0);
			this.tlpMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tlpMain.Location = new System.Drawing.Point(0, 0);
			this.tlpMain.Name = "tlpMain";
			this.tlpMain.RowCount = 4;
			this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100f));
			this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20f));
			this.tlpMain.Size = new System.Drawing.Size(692, 373);
			this.tlpMain.TabIndex = 26;
			//
			//Panel1
			//
			this.Panel1.AutoSize = true;
			this.Panel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.Panel1.Controls.Add(this.TableLayoutPanel4);
			this.Panel1.Location = new System.Drawing.Point(3, 52);
			this.Panel1.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
			this.Panel1.Name = "Panel1";
			this.Panel1.Size = new System.Drawing.Size(653, 19);
			this.Panel1.TabIndex = 26;
			//
			//TableLayoutPanel4
			//
			this.TableLayoutPanel4.AutoSize = true;
			this.TableLayoutPanel4.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.TableLayoutPanel4.ColumnCount = 8;
			this.TableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.TableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.TableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20f));
			this.TableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.TableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.TableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20f));
			this.TableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.TableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.TableLayoutPanel4.Controls.Add(this.LabelCategory, 0, 0);
			this.TableLayoutPanel4.Controls.Add(this.LabelSortMarkCategory, 1, 0);
			this.TableLayoutPanel4.Controls.Add(this.LabelParameter, 3, 0);
			this.TableLayoutPanel4.Controls.Add(this.LabelSortMarkParameter, 4, 0);
			this.TableLayoutPanel4.Controls.Add(this.LabelElements, 6, 0);
			this.TableLayoutPanel4.Controls.Add(this.LabelSortMarkElements, 7, 0);
			this.TableLayoutPanel4.Location = new System.Drawing.Point(3, 3);
			this.TableLayoutPanel4.Name = "TableLayoutPanel4";
			this.TableLayoutPanel4.RowCount = 1;
			this.TableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.TableLayoutPanel4.Size = new System.Drawing.Size(647, 13);
			this.TableLayoutPanel4.TabIndex = 0;
			//
			//LabelCategory
			//
			this.LabelCategory.AutoSize = true;
			this.LabelCategory.Location = new System.Drawing.Point(3, 0);
			this.LabelCategory.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
			this.LabelCategory.Name = "LabelCategory";
			this.LabelCategory.Size = new System.Drawing.Size(52, 13);
			this.LabelCategory.TabIndex = 1;
			this.LabelCategory.Text = "Category:";
			//
			//LabelSortMarkCategory
			//
			this.LabelSortMarkCategory.AutoSize = true;
			this.LabelSortMarkCategory.Location = new System.Drawing.Point(55, 0);
			this.LabelSortMarkCategory.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
			this.LabelSortMarkCategory.Name = "LabelSortMarkCategory";
			this.LabelSortMarkCategory.Size = new System.Drawing.Size(118, 13);
			this.LabelSortMarkCategory.TabIndex = 3;
			this.LabelSortMarkCategory.Text = "LabelSortMarkCategory";
			//
			//LabelParameter
			//
			this.LabelParameter.AutoSize = true;
			this.LabelParameter.Location = new System.Drawing.Point(199, 0);
			this.LabelParameter.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
			this.LabelParameter.Name = "LabelParameter";
			this.LabelParameter.Size = new System.Drawing.Size(97, 13);
			this.LabelParameter.TabIndex = 2;
			this.LabelParameter.Text = "Write to parameter:";
			//
			//LabelSortMarkParameter
			//
			this.LabelSortMarkParameter.AutoSize = true;
			this.LabelSortMarkParameter.Location = new System.Drawing.Point(296, 0);
			this.LabelSortMarkParameter.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
			this.LabelSortMarkParameter.Name = "LabelSortMarkParameter";
			this.LabelSortMarkParameter.Size = new System.Drawing.Size(124, 13);
			this.LabelSortMarkParameter.TabIndex = 4;
			this.LabelSortMarkParameter.Text = "LabelSortMarkParameter";
			//
			//LabelElements
			//
			this.LabelElements.AutoSize = true;
			this.LabelElements.Location = new System.Drawing.Point(446, 0);
			this.LabelElements.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
			this.LabelElements.Name = "LabelElements";
			this.LabelElements.Size = new System.Drawing.Size(79, 13);
			this.LabelElements.TabIndex = 0;
			this.LabelElements.Text = "Mark elements:";
			//
			//LabelSortMarkElements
			//
			this.LabelSortMarkElements.AutoSize = true;
			this.LabelSortMarkElements.Location = new System.Drawing.Point(525, 0);
			this.LabelSortMarkElements.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
			this.LabelSortMarkElements.Name = "LabelSortMarkElements";
			this.LabelSortMarkElements.Size = new System.Drawing.Size(119, 13);
			this.LabelSortMarkElements.TabIndex = 5;
			this.LabelSortMarkElements.Text = "LabelSortMarkElements";
			//
			//groupBoxConfigurations
			//
			this.groupBoxConfigurations.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.groupBoxConfigurations.Controls.Add(this.smConfigurationControl1);
			this.groupBoxConfigurations.Dock = System.Windows.Forms.DockStyle.Fill;
			this.groupBoxConfigurations.Location = new System.Drawing.Point(3, 3);
			this.groupBoxConfigurations.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
			this.groupBoxConfigurations.Name = "groupBoxConfigurations";
			this.groupBoxConfigurations.Size = new System.Drawing.Size(686, 46);
			this.groupBoxConfigurations.TabIndex = 28;
			this.groupBoxConfigurations.TabStop = false;
			this.groupBoxConfigurations.Text = "Configurations";
			//
			//smConfigurationControl1
			//
			this.smConfigurationControl1.AutoSize = true;
			this.smConfigurationControl1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.smConfigurationControl1.Location = new System.Drawing.Point(7, 13);
			this.smConfigurationControl1.Margin = new System.Windows.Forms.Padding(0);
			this.smConfigurationControl1.Name = "smConfigurationControl1";
			this.smConfigurationControl1.Size = new System.Drawing.Size(524, 27);
			this.smConfigurationControl1.TabIndex = 27;
			//
			//MyListBoxCollector1
			//
			this.MyListBoxCollector1.Location = new System.Drawing.Point(6, 70);
			this.MyListBoxCollector1.Name = "MyListBoxCollector1";
			this.MyListBoxCollector1.Size = new System.Drawing.Size(618, 258);
			this.MyListBoxCollector1.TabIndex = 2;
			//
			//FormSortMark
			//
			this.AcceptButton = this.ButtonOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.ButtonCancel;
			this.ClientSize = new System.Drawing.Size(692, 373);
			this.Controls.Add(this.tlpMain);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FormSortAndMark_FormClosed);
			this.Load += new System.EventHandler(this.FormSortAndMark_Load);
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.OpenHelp);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormSortMark";
			this.ShowIcon = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Sort and Mark Elements";
			this.TableLayoutPanel1.ResumeLayout(false);
			this.TableLayoutPanel1.PerformLayout();
			this.TabControl1.ResumeLayout(false);
			this.TabPageGrouping.ResumeLayout(false);
			this.GroupBoxGrouping.ResumeLayout(false);
			this.TableLayoutPanel7.ResumeLayout(false);
			this.TableLayoutPanel7.PerformLayout();
			this.TabPageNumbering.ResumeLayout(false);
			this.GroupBoxNumbering.ResumeLayout(false);
			this.TableLayoutPanel5.ResumeLayout(false);
			this.TableLayoutPanel5.PerformLayout();
			this.TabPageSubNumbering.ResumeLayout(false);
			this.GroupBoxSubNumbering.ResumeLayout(false);
			this.TableLayoutPanel3.ResumeLayout(false);
			this.TableLayoutPanel3.PerformLayout();
			this.TabPageSorting.ResumeLayout(false);
			this.GroupBoxSorting.ResumeLayout(false);
			this.TableLayoutPanel8.ResumeLayout(false);
			this.TableLayoutPanel8.PerformLayout();
			this.TabPageMarks.ResumeLayout(false);
			this.GroupBoxMarks.ResumeLayout(false);
			this.TableLayoutPanel9.ResumeLayout(false);
			this.TableLayoutPanel9.PerformLayout();
			this.TabPageSortMark.ResumeLayout(false);
			this.GroupBoxSortMark.ResumeLayout(false);
			this.TableLayoutPanel10.ResumeLayout(false);
			this.TableLayoutPanel10.PerformLayout();
			this.tlpMain.ResumeLayout(false);
			this.tlpMain.PerformLayout();
			this.Panel1.ResumeLayout(false);
			this.Panel1.PerformLayout();
			this.TableLayoutPanel4.ResumeLayout(false);
			this.TableLayoutPanel4.PerformLayout();
			this.groupBoxConfigurations.ResumeLayout(false);
			this.groupBoxConfigurations.PerformLayout();
			this.ResumeLayout(false);

		}
		internal System.Windows.Forms.TableLayoutPanel TableLayoutPanel1;
		internal System.Windows.Forms.Button ButtonOK;
		internal System.Windows.Forms.Button ButtonCancel;
		internal System.Windows.Forms.Label Label1;
		internal System.Windows.Forms.Button Button7;
		internal System.Windows.Forms.Button Button8;
		internal System.Windows.Forms.Button Button9;
		internal System.Windows.Forms.Button Button10;
		internal System.Windows.Forms.TabControl TabControl1;
		internal System.Windows.Forms.TabPage TabPageGrouping;
		internal System.Windows.Forms.TabPage TabPageNumbering;
		internal System.Windows.Forms.Label LabelDescGrouping;
		internal System.Windows.Forms.TabPage TabPageSubNumbering;
		internal System.Windows.Forms.TabPage TabPageSorting;
		internal System.Windows.Forms.TabPage TabPageMarks;
		internal System.Windows.Forms.TabPage TabPageSortMark;
		internal System.Windows.Forms.GroupBox GroupBoxGrouping;
		internal System.Windows.Forms.GroupBox GroupBoxNumbering;
		internal System.Windows.Forms.Label LabelDescNumbering;
		internal System.Windows.Forms.GroupBox GroupBoxSubNumbering;
		internal System.Windows.Forms.Label LabelDescSubNumbering;
		internal System.Windows.Forms.Label Label8;
		internal HellperClasses.MyListBoxCollector MyListBoxCollector1;
		internal System.Windows.Forms.GroupBox GroupBoxSorting;
		internal System.Windows.Forms.Label LabelDescSorting;
		internal System.Windows.Forms.GroupBox GroupBoxMarks;
		internal System.Windows.Forms.Label LabelDescMarks;
		internal System.Windows.Forms.GroupBox GroupBoxSortMark;
		internal System.Windows.Forms.Label LabelDescSortMark;
		internal Controls.SMParameterCollector SmParameterCollectorNumberBy;
		internal Controls.SMParameterCollector SmParameterCollectorGroupBy;
		internal Controls.SMParameterCollector SmParameterCollectorSubNumberBy;
		internal Controls.SMParameterCollector SmParameterCollectorSortBy;
		internal PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.Controls.SMEnumsConfigurator SmEnumsConfiguratorMarks;
		internal System.Windows.Forms.TableLayoutPanel TableLayoutPanel3;
		internal System.Windows.Forms.TableLayoutPanel TableLayoutPanel5;
		internal System.Windows.Forms.TableLayoutPanel TableLayoutPanel7;
		internal System.Windows.Forms.TableLayoutPanel TableLayoutPanel8;
		internal System.Windows.Forms.TableLayoutPanel TableLayoutPanel9;
		internal System.Windows.Forms.TableLayoutPanel TableLayoutPanel10;
		internal PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.Controls.SMMarkConfigurator SmMarkConfiguratorSortMark;
		internal System.Windows.Forms.TableLayoutPanel tlpMain;
		internal System.Windows.Forms.TableLayoutPanel TableLayoutPanel4;
		internal System.Windows.Forms.Label LabelCategory;
		internal System.Windows.Forms.Label LabelElements;
		internal System.Windows.Forms.Label LabelParameter;
		internal System.Windows.Forms.Label LabelSortMarkCategory;
		internal System.Windows.Forms.Label LabelSortMarkParameter;
		internal System.Windows.Forms.Label LabelSortMarkElements;
		internal System.Windows.Forms.Panel Panel1;
		internal System.Windows.Forms.CheckBox CheckBoxDoNotSubNumberTheOnlyItemInGroup;
		internal System.Windows.Forms.CheckBox CheckBoxDoNotNumberTheOnlyItemInGroup;
		internal System.Windows.Forms.CheckBox CheckBoxNonCompact;
		internal Controls.SMConfigurationControl smConfigurationControl1;
		private System.Windows.Forms.GroupBox groupBoxConfigurations;
	}
}
