namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
    using System.Windows.Forms;

    partial class CategoryBrowserControl1
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CategoryBrowserControl1));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.familyTree = new System.Windows.Forms.TreeView();
            this.listView1 = new System.Windows.Forms.ListView();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.ListViewImages = new System.Windows.Forms.ListView();
            this.ImageListImagesLarge = new System.Windows.Forms.ImageList(this.components);
            this.assemblyListView = new System.Windows.Forms.ListView();
            this.imageListAssemblies = new System.Windows.Forms.ImageList(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.tableLayoutPanel2);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.tableLayoutPanel3);
            this.splitContainer1.Size = new System.Drawing.Size(360, 447);
            this.splitContainer1.SplitterDistance = 220;
            this.splitContainer1.TabIndex = 40;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 1;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.Controls.Add(this.familyTree, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.listView1, 0, 1);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 2;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 0F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(220, 447);
            this.tableLayoutPanel2.TabIndex = 0;
            // 
            // familyTree
            // 
            this.familyTree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.familyTree.Location = new System.Drawing.Point(3, 3);
            this.familyTree.Name = "familyTree";
            this.familyTree.Size = new System.Drawing.Size(214, 441);
            this.familyTree.TabIndex = 0;
            this.familyTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.familyTree_AfterSelect);
            // 
            // listView1
            // 
            this.listView1.Location = new System.Drawing.Point(3, 450);
            this.listView1.Name = "listView1";
            this.listView1.ShowItemToolTips = true;
            this.listView1.Size = new System.Drawing.Size(0, 0);
            this.listView1.TabIndex = 1;
            this.listView1.UseCompatibleStateImageBehavior = false;
            // 
            // tableLayoutPanel3
            // 
            this.tableLayoutPanel3.ColumnCount = 1;
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel3.Controls.Add(this.ListViewImages, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.assemblyListView, 0, 1);
            this.tableLayoutPanel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel3.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.RowCount = 2;
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 0F));
            this.tableLayoutPanel3.Size = new System.Drawing.Size(136, 447);
            this.tableLayoutPanel3.TabIndex = 0;
            // 
            // ListViewImages
            // 
            this.ListViewImages.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ListViewImages.HideSelection = false;
            this.ListViewImages.LargeImageList = this.ImageListImagesLarge;
            this.ListViewImages.Location = new System.Drawing.Point(3, 3);
            this.ListViewImages.MultiSelect = false;
            this.ListViewImages.Name = "ListViewImages";
            this.ListViewImages.Size = new System.Drawing.Size(130, 441);
            this.ListViewImages.TabIndex = 3;
            this.ListViewImages.UseCompatibleStateImageBehavior = false;
            this.ListViewImages.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.ListViewImages_ItemDrag);
            this.ListViewImages.SelectedIndexChanged += new System.EventHandler(this.ListViewImages_SelectedIndexChanged_1);
            // 
            // ImageListImagesLarge
            // 
            this.ImageListImagesLarge.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ImageListImagesLarge.ImageStream")));
            this.ImageListImagesLarge.TransparentColor = System.Drawing.Color.Transparent;
            this.ImageListImagesLarge.Images.SetKeyName(0, "Blue hills.jpg");
            this.ImageListImagesLarge.Images.SetKeyName(1, "Sunset.jpg");
            this.ImageListImagesLarge.Images.SetKeyName(2, "Water lilies.jpg");
            this.ImageListImagesLarge.Images.SetKeyName(3, "Winter.jpg");
            // 
            // assemblyListView
            // 
            this.assemblyListView.LargeImageList = this.imageListAssemblies;
            this.assemblyListView.Location = new System.Drawing.Point(3, 450);
            this.assemblyListView.Name = "assemblyListView";
            this.assemblyListView.Size = new System.Drawing.Size(0, 0);
            this.assemblyListView.TabIndex = 4;
            this.assemblyListView.UseCompatibleStateImageBehavior = false;
            this.assemblyListView.SelectedIndexChanged += new System.EventHandler(this.assemblyListView_SelectedIndexChanged);
            // 
            // imageListAssemblies
            // 
            this.imageListAssemblies.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.imageListAssemblies.ImageSize = new System.Drawing.Size(128, 128);
            this.imageListAssemblies.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // CategoryBrowserControl1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Name = "CategoryBrowserControl1";
            this.Size = new System.Drawing.Size(360, 447);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel3.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
        internal System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.TreeView familyTree;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        internal ListView ListViewImages;
        private System.Windows.Forms.ImageList ImageListImagesLarge;
        private System.Windows.Forms.ListView assemblyListView;
        private System.Windows.Forms.ImageList imageListAssemblies;
        private ListView listView1;
    }
}
