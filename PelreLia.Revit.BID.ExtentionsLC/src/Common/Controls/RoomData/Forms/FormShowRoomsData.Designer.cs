namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.RoomData.Forms
{
    partial class FormShowRoomsData
    {
        private System.ComponentModel.IContainer components = null;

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
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.listBoxRooms = new System.Windows.Forms.ListBox();
            this.dataGridViewSegments = new System.Windows.Forms.DataGridView();
            this.buttonClose = new System.Windows.Forms.Button();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewSegments)).BeginInit();
            this.SuspendLayout();
            //
            // splitContainer
            //
            this.splitContainer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.splitContainer.Location = new System.Drawing.Point(12, 12);
            this.splitContainer.Name = "splitContainer";
            this.splitContainer.Panel1.Controls.Add(this.listBoxRooms);
            this.splitContainer.Panel2.Controls.Add(this.dataGridViewSegments);
            this.splitContainer.Size = new System.Drawing.Size(760, 408);
            this.splitContainer.SplitterDistance = 180;
            this.splitContainer.TabIndex = 0;
            //
            // listBoxRooms
            //
            this.listBoxRooms.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listBoxRooms.IntegralHeight = false;
            this.listBoxRooms.Name = "listBoxRooms";
            this.listBoxRooms.TabIndex = 0;
            this.listBoxRooms.SelectedIndexChanged += new System.EventHandler(this.listBoxRooms_SelectedIndexChanged);
            //
            // dataGridViewSegments
            //
            this.dataGridViewSegments.AllowUserToAddRows = false;
            this.dataGridViewSegments.AllowUserToDeleteRows = false;
            this.dataGridViewSegments.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridViewSegments.Name = "dataGridViewSegments";
            this.dataGridViewSegments.ReadOnly = true;
            this.dataGridViewSegments.RowHeadersVisible = false;
            this.dataGridViewSegments.TabIndex = 1;
            //
            // buttonClose
            //
            this.buttonClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonClose.Location = new System.Drawing.Point(697, 426);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(75, 23);
            this.buttonClose.TabIndex = 2;
            this.buttonClose.Text = "Close";
            this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
            //
            // FormShowRoomsData
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonClose;
            this.ClientSize = new System.Drawing.Size(784, 461);
            this.Controls.Add(this.splitContainer);
            this.Controls.Add(this.buttonClose);
            this.Name = "FormShowRoomsData";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Rooms Data";
            this.Load += new System.EventHandler(this.FormShowRoomsData_Load);
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            this.splitContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewSegments)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.SplitContainer splitContainer;
        private System.Windows.Forms.ListBox listBoxRooms;
        private System.Windows.Forms.DataGridView dataGridViewSegments;
        private System.Windows.Forms.Button buttonClose;
    }
}
