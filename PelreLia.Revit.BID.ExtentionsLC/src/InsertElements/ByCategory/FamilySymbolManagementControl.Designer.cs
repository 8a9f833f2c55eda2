using System.ComponentModel;
using System.Windows.Forms;
using SD = System.Drawing;

namespace PelreLia.Revit.BID.ExtentionsLC.InsertElements.ByCategory
{
  partial class FamilySymbolManagementControl
  {
    private IContainer components = null;
    private TableLayoutPanel tableLayoutPanelControls;
    internal PictureBox pictureBoxPicture;
    private Button buttonAdd;
    private Button buttonLoad;
    private Button buttonConfigure;

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.tableLayoutPanelControls = new TableLayoutPanel();
      this.pictureBoxPicture = new PictureBox();
      this.buttonAdd = new Button();
      this.buttonLoad = new Button();
      this.buttonConfigure = new Button();
      this.tableLayoutPanelControls.SuspendLayout();
      ((ISupportInitialize)(this.pictureBoxPicture)).BeginInit();
      this.SuspendLayout();
      // 
      // tableLayoutPanelControls
      // 
      this.tableLayoutPanelControls.ColumnCount = 1;
      this.tableLayoutPanelControls.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
      this.tableLayoutPanelControls.Controls.Add(this.pictureBoxPicture, 0, 0);
      this.tableLayoutPanelControls.Controls.Add(this.buttonAdd, 0, 1);
      this.tableLayoutPanelControls.Controls.Add(this.buttonLoad, 0, 2);
      this.tableLayoutPanelControls.Controls.Add(this.buttonConfigure, 0, 3);
      this.tableLayoutPanelControls.Location = new SD.Point(0, 0);
      this.tableLayoutPanelControls.Name = "tableLayoutPanelControls";
      this.tableLayoutPanelControls.RowCount = 4;
      this.tableLayoutPanelControls.RowStyles.Add(new RowStyle());
      this.tableLayoutPanelControls.RowStyles.Add(new RowStyle());
      this.tableLayoutPanelControls.RowStyles.Add(new RowStyle());
      this.tableLayoutPanelControls.RowStyles.Add(new RowStyle());
      this.tableLayoutPanelControls.Size = new SD.Size(96, 181);
      this.tableLayoutPanelControls.TabIndex = 0;
      // 
      // pictureBoxPicture
      // 
      this.pictureBoxPicture.BackColor = SD.SystemColors.ActiveCaptionText;
      this.pictureBoxPicture.ErrorImage = null;
      this.pictureBoxPicture.Location = new SD.Point(3, 3);
      this.pictureBoxPicture.Name = "pictureBoxPicture";
      this.pictureBoxPicture.Size = new SD.Size(88, 88);
      this.pictureBoxPicture.SizeMode = PictureBoxSizeMode.StretchImage;
      this.pictureBoxPicture.TabIndex = 49;
      this.pictureBoxPicture.TabStop = false;
      // 
      // buttonAdd
      // 
      this.buttonAdd.AutoSize = true;
      this.buttonAdd.AutoSizeMode = AutoSizeMode.GrowAndShrink;
      this.buttonAdd.Location = new SD.Point(3, 97);
      this.buttonAdd.MinimumSize = new SD.Size(80, 0);
      this.buttonAdd.Name = "buttonAdd";
      this.buttonAdd.Size = new SD.Size(80, 23);
      this.buttonAdd.TabIndex = 50;
      this.buttonAdd.Text = "Add";
      this.buttonAdd.UseVisualStyleBackColor = true;
      this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
      // 
      // buttonLoad
      // 
      this.buttonLoad.AutoSize = true;
      this.buttonLoad.AutoSizeMode = AutoSizeMode.GrowAndShrink;
      this.buttonLoad.Location = new SD.Point(3, 126);
      this.buttonLoad.MinimumSize = new SD.Size(80, 0);
      this.buttonLoad.Name = "buttonLoad";
      this.buttonLoad.Size = new SD.Size(80, 23);
      this.buttonLoad.TabIndex = 50;
      this.buttonLoad.Text = "Load";
      this.buttonLoad.UseVisualStyleBackColor = true;
      this.buttonLoad.Click += new System.EventHandler(this.buttonLoad_Click);
      // 
      // buttonConfigure
      // 
      this.buttonConfigure.AutoSize = true;
      this.buttonConfigure.AutoSizeMode = AutoSizeMode.GrowAndShrink;
      this.buttonConfigure.Location = new SD.Point(3, 155);
      this.buttonConfigure.MinimumSize = new SD.Size(80, 0);
      this.buttonConfigure.Name = "buttonConfigure";
      this.buttonConfigure.Size = new SD.Size(80, 23);
      this.buttonConfigure.TabIndex = 50;
      this.buttonConfigure.Text = "Configure";
      this.buttonConfigure.UseVisualStyleBackColor = true;
      this.buttonConfigure.Click += new System.EventHandler(this.buttonConfigure_Click);
      // 
      // FamilySymbolManagementControl
      // 
      this.AutoScaleDimensions = new SD.SizeF(6F, 13F);
      this.AutoScaleMode = AutoScaleMode.Font;
      this.Controls.Add(this.tableLayoutPanelControls);
      this.Name = "FamilySymbolManagementControl";
      this.Size = new SD.Size(145, 196);
      this.tableLayoutPanelControls.ResumeLayout(false);
      this.tableLayoutPanelControls.PerformLayout();
      ((ISupportInitialize)(this.pictureBoxPicture)).EndInit();
      this.ResumeLayout(false);
    }
  }
}
