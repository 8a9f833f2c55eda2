using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataSerializations;
using Ac.Mui;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
    public class ElementFilterControlModify2 : UserControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private TableLayoutPanel tableLayoutPanel1;
        internal ListView listViewGroups;
        internal Panel bottomnPanel;
        private TableLayoutPanel tableLayoutPanel2;
        private Button buttonMoveUp;
        private Button buttonCancel;
        private Button buttonMoveDown;
        private Button buttonOK;
        private TableLayoutPanel tableLayoutPanel3;
        public ListView listViewFields;
        private ColumnHeader columnHeader1;
        private bool _sys = true;
        private TableLayoutPanel tlpMain;
        public SplitContainer splitContainer1;

        private ElementFilter _filter;
        public ElementFilterSelected _filterSelected;
        public bool _isLoaded;
        private List<string> originalSelectedFields;
        private List<string> originalSelectedGroups;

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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.listViewFields = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.listViewGroups = new System.Windows.Forms.ListView();
            this.bottomnPanel = new System.Windows.Forms.Panel();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.buttonMoveUp = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonMoveDown = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.tlpMain = new System.Windows.Forms.TableLayoutPanel();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.bottomnPanel.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.tlpMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainer1.Location = new System.Drawing.Point(3, 3);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.tableLayoutPanel3);
            this.splitContainer1.Panel1.RightToLeft = System.Windows.Forms.RightToLeft.No;
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.tableLayoutPanel1);
            this.splitContainer1.Panel2.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.splitContainer1.Size = new System.Drawing.Size(162, 453);
            this.splitContainer1.SplitterDistance = 241;
            this.splitContainer1.TabIndex = 6;
            // 
            // tableLayoutPanel3
            // 
            this.tableLayoutPanel3.AutoSize = true;
            this.tableLayoutPanel3.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel3.ColumnCount = 1;
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel3.Controls.Add(this.listViewFields, 0, 0);
            this.tableLayoutPanel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel3.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.RowCount = 1;
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel3.Size = new System.Drawing.Size(162, 241);
            this.tableLayoutPanel3.TabIndex = 6;
            // 
            // listViewFields
            // 
            this.listViewFields.CheckBoxes = true;
            this.listViewFields.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            this.listViewFields.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listViewFields.FullRowSelect = true;
            this.listViewFields.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.listViewFields.HideSelection = false;
            this.listViewFields.Location = new System.Drawing.Point(3, 3);
            this.listViewFields.Name = "listViewFields";
            this.listViewFields.Size = new System.Drawing.Size(156, 235);
            this.listViewFields.TabIndex = 4;
            this.listViewFields.UseCompatibleStateImageBehavior = false;
            this.listViewFields.View = System.Windows.Forms.View.Details;
            this.listViewFields.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.listViewFields_ItemCheck);
            this.listViewFields.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.listViewFields_ItemSelectionChanged);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Width = 150;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.listViewGroups, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.bottomnPanel, 0, 1);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(162, 208);
            this.tableLayoutPanel1.TabIndex = 1;
            // 
            // listViewGroups
            // 
            this.listViewGroups.CheckBoxes = true;
            this.listViewGroups.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listViewGroups.FullRowSelect = true;
            this.listViewGroups.HideSelection = false;
            this.listViewGroups.Location = new System.Drawing.Point(3, 3);
            this.listViewGroups.Name = "listViewGroups";
            this.listViewGroups.Size = new System.Drawing.Size(156, 144);
            this.listViewGroups.TabIndex = 4;
            this.listViewGroups.UseCompatibleStateImageBehavior = false;
            this.listViewGroups.View = System.Windows.Forms.View.List;
            this.listViewGroups.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.listViewGroups_ItemChecked);
            this.listViewGroups.SelectedIndexChanged += new System.EventHandler(this.listViewGroups_SelectedIndexChanged);
            this.listViewGroups.Click += new System.EventHandler(this.listViewGroups_SelectedIndexChanged);
            // 
            // bottomnPanel
            // 
            this.bottomnPanel.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.bottomnPanel.AutoSize = true;
            this.bottomnPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.bottomnPanel.Controls.Add(this.tableLayoutPanel2);
            this.bottomnPanel.Location = new System.Drawing.Point(0, 150);
            this.bottomnPanel.Margin = new System.Windows.Forms.Padding(0);
            this.bottomnPanel.Name = "bottomnPanel";
            this.bottomnPanel.Size = new System.Drawing.Size(162, 58);
            this.bottomnPanel.TabIndex = 5;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.AutoSize = true;
            this.tableLayoutPanel2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel2.ColumnCount = 2;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.Controls.Add(this.buttonMoveUp, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.buttonCancel, 1, 1);
            this.tableLayoutPanel2.Controls.Add(this.buttonMoveDown, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this.buttonOK, 0, 1);
            this.tableLayoutPanel2.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel2.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 2;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.Size = new System.Drawing.Size(162, 58);
            this.tableLayoutPanel2.TabIndex = 2;
            // 
            // buttonMoveUp
            // 
            this.buttonMoveUp.AutoSize = true;
            this.buttonMoveUp.Location = new System.Drawing.Point(3, 3);
            this.buttonMoveUp.MinimumSize = new System.Drawing.Size(75, 23);
            this.buttonMoveUp.Name = "buttonMoveUp";
            this.buttonMoveUp.Size = new System.Drawing.Size(75, 23);
            this.buttonMoveUp.TabIndex = 0;
            this.buttonMoveUp.Text = "btMoveUp";
            this.buttonMoveUp.UseVisualStyleBackColor = true;
            this.buttonMoveUp.Click += new System.EventHandler(this.btMoveUp_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.AutoSize = true;
            this.buttonCancel.Location = new System.Drawing.Point(84, 32);
            this.buttonCancel.MinimumSize = new System.Drawing.Size(75, 23);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.btCancel_Click);
            // 
            // buttonMoveDown
            // 
            this.buttonMoveDown.AutoSize = true;
            this.buttonMoveDown.Location = new System.Drawing.Point(84, 3);
            this.buttonMoveDown.MinimumSize = new System.Drawing.Size(75, 23);
            this.buttonMoveDown.Name = "buttonMoveDown";
            this.buttonMoveDown.Size = new System.Drawing.Size(75, 23);
            this.buttonMoveDown.TabIndex = 0;
            this.buttonMoveDown.Text = "btMoveDo";
            this.buttonMoveDown.UseVisualStyleBackColor = true;
            this.buttonMoveDown.Click += new System.EventHandler(this.btMoveDown_Click);
            // 
            // buttonOK
            // 
            this.buttonOK.AutoSize = true;
            this.buttonOK.Location = new System.Drawing.Point(3, 32);
            this.buttonOK.MinimumSize = new System.Drawing.Size(75, 23);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 0;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.btOK_Click);
            // 
            // tlpMain
            // 
            this.tlpMain.ColumnCount = 1;
            this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tlpMain.Controls.Add(this.splitContainer1, 0, 0);
            this.tlpMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpMain.Location = new System.Drawing.Point(0, 0);
            this.tlpMain.Name = "tlpMain";
            this.tlpMain.RowCount = 1;
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 394F));
            this.tlpMain.Size = new System.Drawing.Size(168, 459);
            this.tlpMain.TabIndex = 7;
            // 
            // ElementFilterControlModify2
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tlpMain);
            this.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this.Name = "ElementFilterControlModify2";
            this.Size = new System.Drawing.Size(168, 459);
            this.Load += new System.EventHandler(this.ElementFilterControl_Load);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.bottomnPanel.ResumeLayout(false);
            this.bottomnPanel.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.tlpMain.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        public ElementFilterControlModify2()
        {
            InitializeComponent();

            if (!DesignMode)
            {
                Localization.SetControlsText(this);
            }
        }

        public ElementFilterSelected GetElementFilterSelected
        {
            get
            {
                return _filterSelected;
            }
        }

        // remove fields with matching group (used when removing a group)
        public void RemoveFormListView(ElementFilter filter, string group, string groupName)
        {
            foreach (Field field in filter.Fields)
            {
                // if field belongs to group:
                if (field.GroupCollection.Any(x => x == group))
                {
                    foreach (ListViewItem item in listViewFields.Items)
                    {
                        // remove
                        if (item.Tag.ToString() == field.Name)
                        {
                            listViewFields.Items.Remove(item);
                        }
                    }
                }
            }
        }

        // remove fields with matching group (used when "Selected Parameters" deselected)
        public void RemoveFormListViewByViewIfChecked(ElementFilter filter, string group, string groupName)
        {
            if (group == Localization.GetString(groupName))
            {
                foreach (Field field in filter.Fields)
                {
                    // if field belongs to group:
                    if (field.GroupCollection.Any(x => x == Localization.GetString(groupName)))
                    {
                        // remove
                        foreach (ListViewItem item in listViewFields.Items)
                        {
                            // remove
                            if (item.Text == field.Name)
                            {
                                listViewFields.Items.Remove(item);
                            }
                        }
                    }
                }
            }
        }

        // insert fields with matching group
        private void InsertIntoListView(string group, ElementFilter filter, ElementFilterSelected filterSelected)
        {
            if (filterSelected.Groups.Count == 0) // if no groups
            {
                foreach (Field field in filter.Fields)
                {
                    AddNewField(field, false);
                }
                SelectSelected(filterSelected);
            }
            else
            {
                if (group == "Common") // common
                {
                    List<Field> document = filter.Fields.Where(x => x.Name == "Document").ToList();
                    List<Field> level = filter.Fields.Where(x => x.Name == "Level").ToList();
                    if (filterSelected.Groups.Any(x => x == "Architectural"))
                    {
                        foreach (ListViewItem item in listViewFields.Items)
                        {
                            if (item.Tag.ToString() == "Room Number")
                            {
                                InsertInListViewAfterIndex(listViewFields, item.Index, "Common", filter);
                                break;
                            }
                        }
                        if (document != null && document.Count != 0)
                        {
                            var field = document[0];
                            var item = new ListViewItem();

                            string value = field.Name;
                            if (!string.IsNullOrEmpty(field.Caption))
                            {
                                value = field.Caption;
                            }
                            else if (!string.IsNullOrEmpty(field.mlCode))
                            {
                                value = Localization.GetString(field.mlCode, field.Name);
                            }

                            item.Text = value;
                            item.Tag = field.Name;
                            item.Checked = false;
                            listViewFields.Items.Insert(0, item);
                        }

                        if (level != null && level.Count != 0)
                        {
                            var field = level[0];
                            var item = new ListViewItem();

                            string value = field.Name;
                            if (!string.IsNullOrEmpty(field.Caption))
                            {
                                value = field.Caption;
                            }
                            else if (!string.IsNullOrEmpty(field.mlCode))
                            {
                                value = Localization.GetString(field.mlCode, field.Name);
                            }

                            item.Text = value;
                            item.Tag = field.Name;
                            item.Checked = false;
                            listViewFields.Items.Insert(1, item);
                        }
                    }
                    else if (filterSelected.Groups.Any(x => x == "Mechanical"))
                    {
                        foreach (ListViewItem item in listViewFields.Items)
                        {
                            if (item.Tag.ToString() == "Space Number")
                            {
                                InsertInListViewAfterIndex(listViewFields, item.Index, "Common", filter);
                                break;
                            }
                        }
                        if (document != null && document.Count != 0)
                        {
                            var field = document[0];
                            var item = new ListViewItem();

                            string value = field.Name;
                            if (!string.IsNullOrEmpty(field.Caption))
                            {
                                value = field.Caption;
                            }
                            else if (!string.IsNullOrEmpty(field.mlCode))
                            {
                                value = Localization.GetString(field.mlCode, field.Name);
                            }

                            item.Text = value;
                            item.Tag = field.Name;
                            item.Checked = false;
                            listViewFields.Items.Insert(0, item);
                        }

                        if (level != null && level.Count != 0)
                        {
                            var field = level[0];
                            var item = new ListViewItem();

                            string value = field.Name;
                            if (!string.IsNullOrEmpty(field.Caption))
                            {
                                value = field.Caption;
                            }
                            else if (!string.IsNullOrEmpty(field.mlCode))
                            {
                                value = Localization.GetString(field.mlCode, field.Name);
                            }

                            item.Text = value;
                            item.Tag = field.Name;
                            item.Checked = false;
                            listViewFields.Items.Insert(1, item);
                        }
                    }
                    else if (filterSelected.Groups.Any(x => x == "Host"))
                    {
                        foreach (ListViewItem item in listViewFields.Items)
                        {
                            if (item.Tag.ToString() == "Host ID")
                            {
                                InsertInListViewAfterIndex(listViewFields, item.Index, "Common", filter);
                                break;
                            }
                        }
                        if (document != null && document.Count != 0)
                        {
                            var field = document[0];
                            var item = new ListViewItem();

                            string value = field.Name;
                            if (!string.IsNullOrEmpty(field.Caption))
                            {
                                value = field.Caption;
                            }
                            else if (!string.IsNullOrEmpty(field.mlCode))
                            {
                                value = Localization.GetString(field.mlCode, field.Name);
                            }

                            item.Text = value;
                            item.Tag = field.Name;
                            item.Checked = false;
                            listViewFields.Items.Insert(0, item);
                        }

                        if (level != null && level.Count != 0)
                        {
                            var field = level[0];
                            var item = new ListViewItem();

                            string value = field.Name;
                            if (!string.IsNullOrEmpty(field.Caption))
                            {
                                value = field.Caption;
                            }
                            else if (!string.IsNullOrEmpty(field.mlCode))
                            {
                                value = Localization.GetString(field.mlCode, field.Name);
                            }

                            item.Text = value;
                            item.Tag = field.Name;
                            item.Checked = false;
                            listViewFields.Items.Insert(1, item);
                        }
                    }
                    else
                    {
                        foreach (Field field in filter.Fields)
                        {
                            if (field.GroupCollection.Any(x => x == "Common"))
                            {
                                InsertInListViewAfterIndex(listViewFields, -1, "Common", filter);
                                break;
                            }
                        }
                        if (document != null && document.Count != 0)
                        {
                            var field = document[0];
                            var item = new ListViewItem();

                            string value = field.Name;
                            if (!string.IsNullOrEmpty(field.Caption))
                            {
                                value = field.Caption;
                            }
                            else if (!string.IsNullOrEmpty(field.mlCode))
                            {
                                value = Localization.GetString(field.mlCode, field.Name);
                            }

                            item.Text = value;
                            item.Tag = field.Name;
                            item.Checked = false;
                            listViewFields.Items.Insert(0, item);
                        }

                        if (level != null && level.Count != 0)
                        {
                            var field = level[0];
                            var item = new ListViewItem();

                            string value = field.Name;
                            if (!string.IsNullOrEmpty(field.Caption))
                            {
                                value = field.Caption;
                            }
                            else if (!string.IsNullOrEmpty(field.mlCode))
                            {
                                value = Localization.GetString(field.mlCode, field.Name);
                            }

                            item.Text = value;
                            item.Tag = field.Name;
                            item.Checked = false;
                            listViewFields.Items.Insert(1, item);
                        }
                    }
                }
                else if (group == "Mechanical")
                {
                    if (filterSelected.Groups.Any(x => x == "Common"))
                    {
                        foreach (ListViewItem item in listViewFields.Items)
                        {
                            if (item.Tag.ToString() == "Level")
                            {
                                InsertInListViewAfterIndex(listViewFields, item.Index, "Mechanical", filter);
                                break;
                            }
                        }
                    }
                    else if (filterSelected.Groups.Any(x => x == "Architectural"))
                    {
                        foreach (ListViewItem item in listViewFields.Items)
                        {
                            if (item.Tag.ToString() == "Department")
                            {
                                InsertInListViewAfterIndex(listViewFields, item.Index, "Mechanical", filter);
                                break;
                            }
                        }
                    }
                    else
                    {
                        foreach (Field field in filter.Fields)
                        {
                            if (field.GroupCollection.Any(x => x == "Mechanical"))
                            {
                                InsertInListViewAfterIndex(listViewFields, -1, "Mechanical", filter);
                                break;
                            }
                        }
                    }
                }
                else if (group == "Architectural")
                {
                    if (filterSelected.Groups.Any(x => x == "Mechanical"))
                    {
                        foreach (ListViewItem item in listViewFields.Items)
                        {
                            if (item.Tag.ToString() == "Space Number")
                            {
                                InsertInListViewAfterIndex(listViewFields, item.Index, "Architectural", filter);
                                break;
                            }
                        }
                    }
                    else if (filterSelected.Groups.Any(x => x == "Common"))
                    {
                        foreach (ListViewItem item in listViewFields.Items)
                        {
                            try
                            {
                                if (item.Tag.ToString() == "Level")
                                {
                                    InsertInListViewAfterIndex(listViewFields, item.Index, "Architectural", filter);
                                    break;
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                    else
                    {
                        foreach (Field field in filter.Fields)
                        {
                            if (field.GroupCollection.Any(x => x == "Architectural"))
                            {
                                InsertInListViewAfterIndex(listViewFields, -1, "Architectural", filter);
                                break;
                            }
                        }
                    }
                }
                else if (group == "Host")
                {
                    if (filterSelected.Groups.Any(x => x == "Common"))
                    {
                        foreach (ListViewItem item in listViewFields.Items)
                        {
                            if (item.Tag.ToString() == "Level")
                            {
                                InsertInListViewAfterIndex(listViewFields, item.Index, "Host", filter);
                                break;
                            }
                        }
                    }
                    else if (filterSelected.Groups.Any(x => x == "Mechanical"))
                    {
                        foreach (ListViewItem item in listViewFields.Items)
                        {
                            if (item.Tag.ToString() == "System Type")
                            {
                                InsertInListViewAfterIndex(listViewFields, item.Index, "Host", filter);
                                break;
                            }
                        }
                    }
                    else if (filterSelected.Groups.Any(x => x == "Architectural"))
                    {
                        foreach (ListViewItem item in listViewFields.Items)
                        {
                            if (item.Tag.ToString() == "Department")
                            {
                                InsertInListViewAfterIndex(listViewFields, item.Index, "Host", filter);
                                break;
                            }
                        }
                    }
                    else
                    {
                        foreach (Field field in filter.Fields)
                        {
                            if (field.GroupCollection.Any(x => x == "Host"))
                            {
                                InsertInListViewAfterIndex(listViewFields, -1, "Host", filter);
                                break;
                            }
                        }
                    }
                }
                else
                {
                    foreach (Field field in filter.Fields)
                    {
                        if (field.GroupCollection.Any(x => x == group))
                        {
                            if (field.Name != "res_Quantity")
                            {
                                AddNewField(field, false);
                            }
                        }
                    }
                }

                SelectSelected(filterSelected);
            }
        }

        private void SelectSelected(ElementFilterSelected filterSelected)
        {
            foreach (ListViewItem it in listViewFields.Items)
            {
                if (filterSelected.Fields.Any(x => x == it.Tag.ToString()))
                {
                    it.Checked = true;
                }
            }
        }

        private void InsertInListViewAfterIndex(ListView listViewFields, int index, string groupName, ElementFilter filter)
        {
            foreach (Field field in filter.Fields)
            {
                if (field.GroupCollection.Any(x => x == groupName))
                {
                    if (field.Name != "Level" && field.Name != "Document")
                    {
                        var item = new ListViewItem();
                        string value = field.Name;
                        if (!string.IsNullOrEmpty(field.Caption))
                        {
                            value = field.Caption;
                        }
                        else if (!string.IsNullOrEmpty(field.mlCode))
                        {
                            value = Localization.GetString(field.mlCode, field.Name);
                        }

                        item.Text = value;
                        item.Tag = field.Name;
                        item.Checked = false;
                        listViewFields.Items.Insert(++index, item);
                    }
                }
            }
        }

        // fill per-group fields
        public void FillFieldsListView(ElementFilter filter, ElementFilterSelected filterSelected, ListViewItem selectedGroupItem)
        {
            var tag = selectedGroupItem.Tag.ToString();
            var isChecked = selectedGroupItem.Checked;

            if (filterSelected.Groups.Count == 0) // if no groups
            {
                listViewFields.Items.Clear();
                foreach (Field field in filter.Fields)
                {
                    AddNewField(field, false);
                }
                SelectSelected(filterSelected);
            }
            else
            {
                if (!isChecked)
                {
                    if (tag == "Common")
                    {
                        RemoveFormListView(filter, tag, "globalCaptionCommon");
                    }
                    if (tag == "Mechanical")
                    {
                        RemoveFormListView(filter, tag, "globalCaptionMechanical");
                    }
                    if (tag == "Architectural")
                    {
                        RemoveFormListView(filter, tag, "globalCaptionArchitectural");
                    }
                    if (tag == "Host")
                    {
                        RemoveFormListView(filter, tag, "globalCaptionHost");
                    }
                    if (tag == "Costs")
                    {
                        RemoveFormListView(filter, tag, "globalCaptionCosts");
                    }
                    if (tag == "Selected Parameters")
                    {
                        RemoveFormListView(filter, tag, "globalCaptionSelectedParemeters");
                    }
                    if (tag == "Child")
                    {
                        RemoveFormListView(filter, tag, "globalCaptionChild");
                    }
                    if (tag == "Assembly")
                    {
                        RemoveFormListView(filter, tag, "globalCaptionAssembly");
                    }
                }
                else
                {
                    if (filterSelected.Groups.Count == 1)
                    {
                        listViewFields.Items.Clear();
                    }
                    if (filterSelected.Groups.Count == 0)
                    {
                        listViewFields.Items.Clear();
                    }
                    InsertIntoListView(tag, filter, filterSelected);
                }
            }
        }
        public virtual void FillFieldsListView(ElementFilter filter, ElementFilterSelected filterSelected)
        {
            if (filterSelected.Groups.Any(x => x == "Common"))
            {
                Field Document = filter.GetField("Document");

                Field Level = filter.GetField("Level");
                AddFieldEPP2(Document);
                AddFieldEPP2(Level);

                if (filterSelected.Groups.Any(x => x == "Mechanical"))
                {
                    foreach (Field field in filter.Fields)
                    {
                        if (field.GroupCollection.Any(x => x == "Mechanical"))
                        {
                            AddFieldEPP2(field);
                        }
                    }
                }
                if (filterSelected.Groups.Any(x => x == "Architectural"))
                {
                    foreach (Field field in filter.Fields)
                    {
                        if (field.GroupCollection.Any(x => x == "Architectural"))
                        {
                            AddFieldEPP2(field);
                        }
                    }
                }
                if (filterSelected.Groups.Any(x => x == "Common"))
                {
                    foreach (Field field in filter.Fields)
                    {
                        if (field.GroupCollection.Any(x => x == "Common"))
                        {
                            if (field.Name != "Level" || field.Name != "Document")
                            {
                                AddFieldEPP2(field);
                                if (field.Name == "Id")
                                {
                                    if (filterSelected.Groups.Any(x => x == "Host"))
                                    {
                                        if (filterSelected.Groups.Any(x => x == "Host"))
                                        {
                                            foreach (Field field1 in filter.Fields)
                                            {
                                                if (field1.GroupCollection.Any(x => x == "Host"))
                                                {
                                                    AddFieldEPP2(field1);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                if (filterSelected.Groups.Any(x => x == "Costs"))
                {
                    foreach (Field field in filter.Fields)
                    {
                        if (field.GroupCollection.Any(x => x == "Costs"))
                        {
                            AddFieldEPP2(field);
                        }
                    }
                }
                if (filterSelected.Groups.Any(x => x == "Selected Parameters"))
                {
                    foreach (Field field in filter.Fields)
                    {
                        if (field.GroupCollection.Any(x => x == "Selected Parameters"))
                        {
                            if (field.Name != "Quantity" && field.Name != "res_Quantity")
                            {
                                AddFieldEPP2(field);
                            }
                        }
                    }
                }
                if (filterSelected.Groups.Any(x => x == "Assembly"))
                {
                    foreach (Field field in filter.Fields)
                    {
                        if (field.GroupCollection.Any(x => x == "Assembly"))
                        {
                            AddFieldEPP2(field);
                        }
                    }
                }
            }
            else
            {
                if (filterSelected.Groups.Any(x => x == "Mechanical"))
                {
                    foreach (Field field in filter.Fields)
                    {
                        if (field.GroupCollection.Any(x => x == "Mechanical"))
                        {
                            AddFieldEPP2(field);
                        }
                    }
                }
                if (filterSelected.Groups.Any(x => x == "Architectural"))
                {
                    foreach (Field field in filter.Fields)
                    {
                        if (field.GroupCollection.Any(x => x == "Architectural"))
                        {
                            AddFieldEPP2(field);
                        }
                    }
                }
                if (filterSelected.Groups.Any(x => x == "Host"))
                {
                    foreach (Field field in filter.Fields)
                    {
                        if (field.GroupCollection.Any(x => x == "Host"))
                        {
                            AddFieldEPP2(field);
                        }
                    }
                }
                if (filterSelected.Groups.Any(x => x == "Costs"))
                {
                    foreach (Field field in filter.Fields)
                    {
                        if (field.GroupCollection.Any(x => x == "Costs"))
                        {
                            AddFieldEPP2(field);
                        }
                    }
                }
                if (filterSelected.Groups.Any(x => x == "Selected Parameters"))
                {
                    foreach (Field field in filter.Fields)
                    {
                        if (field.GroupCollection.Any(x => x == "Selected Parameters"))
                        {
                            if (field.Name != "Quantity" && field.Name != "res_Quantity")
                            {
                                AddFieldEPP2(field);
                            }
                        }
                    }
                }
                if (filterSelected.Groups.Any(x => x == "Assembly"))
                {
                    foreach (Field field in filter.Fields)
                    {
                        if (field.GroupCollection.Any(x => x == "Assembly"))
                        {
                            AddFieldEPP2(field);
                        }
                    }
                }
            }
        }

        public void AddFieldEPP(List<Field> document)
        {
            if (document != null)
            {
                var field = document[0];
                if (_filterSelected.Fields.Any(x => x == field.Name) && !ContainsField(field.Name))
                {
                    AddNewField(field, true);
                }

                if (!ContainsField(field.Name))
                {
                    AddNewField(field, false);
                }
            }
        }
        public virtual void AddFieldEPP2(Field field)
        {
            if (_filterSelected.Fields.Any(x => x == field.Name) && !ContainsField(field.Name))
            {
                AddNewField(field, true);
            }

            if (!ContainsField(field.Name))
            {
                AddNewField(field, false);
            }
        }

        private void EnforceCommonGroup(ElementFilterSelected selectedFilter)
        {
            if (selectedFilter.Groups != null)
            {
                bool addedCommon = false;
                foreach (string asGroup in selectedFilter.Groups)
                {
                    if (!string.IsNullOrWhiteSpace(asGroup) && asGroup == "Common")
                    {
                        AddLevelField(selectedFilter);
                        addedCommon = true;
                    }
                }
                if (!addedCommon)
                {
                    selectedFilter.Groups = new List<string> { "Common" };
                    AddLevelField(selectedFilter);
                }
            }
            else
            {
                selectedFilter.Groups = new List<string> { "Common" };
                AddLevelField(selectedFilter);
            }
        }

        private static void AddLevelField(ElementFilterSelected selectedFilter)
        {
            if (selectedFilter.Fields != null)
            {
                if (selectedFilter.Fields.Count == 0)
                {
                    selectedFilter.Fields.Add("Level");
                }
            }
            else
            {
                selectedFilter.Fields = new List<string> { "Level" };
            }
        }

        public void Init(ElementFilter filter, ElementFilterSelected filterSelected)
        {
            EnforceCommonGroup(filterSelected);

            _isLoaded = false;
            _filterSelected = filterSelected;
            _filter = filter;

            originalSelectedFields = filterSelected.Fields;
            originalSelectedGroups = filterSelected.Groups;

            listViewFields.Items.Clear();
            listViewGroups.Items.Clear();

            if (!FromXml())
            {
                listViewFields.Items.Clear();

                FillFieldsListView(_filter, _filterSelected);

                AddGroups(filter, filterSelected);

                RefreshSelectedParametersFields(filter, filterSelected);
            }
            else
            {
                RefreshSelectedParametersFields(filter, filterSelected);
                // Add selected in original order so Indexes correctly map
                AddSelectedFieldsWithIndexes(_filterSelected);
            }

            // set controls enable
            SetMoveButtons();
        }

        private void AddGroups(ElementFilter filter, ElementFilterSelected filterSelected)
        {
            foreach (var asGroup in filterSelected.Groups)
            {
                try
                {
                    var group = filter.GetGroup(asGroup);

                    var item = new ListViewItem();

                    item.Text = Localization.GetString(group.mlCode, group.Name);

                    item.Tag = group.Name;
                    item.Checked = true;

                    listViewGroups.Items.Add(item);
                }
                catch
                {
                }
            }

            if (_filter.Groups != null)
            {
                foreach (var group in _filter.Groups)
                {
                    try
                    {
                        if (!ContainsGroup(group.Name))
                        {
                            var item = new ListViewItem();
                            item.Text = Localization.GetString(group.mlCode, group.Name);
                            item.Tag = group.Name;

                            listViewGroups.Items.Add(item);
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }

        private void RefreshSelectedParametersFields(ElementFilter filter, ElementFilterSelected filterSelected)
        {
            foreach (ListViewItem item in listViewGroups.Items)
            {
                if (item.Text == Localization.GetString("globalCaptionSelectedParemeters") && item.Checked)
                {
                    foreach (ListViewItem listViewItem in listViewFields.Items)
                    {
                        bool re = true;
                        foreach (Field field in _filter.Fields)
                        {
                            if (field.GroupCollection.Any(x => x == "Selected Parameters"))
                            {
                                re = true;
                                break;
                            }
                            else
                            {
                                if (listViewItem.Text == field.Name)
                                {
                                    re = false;
                                    break;
                                }
                            }
                        }
                        if (re)
                        {
                            listViewFields.Items.Remove(listViewItem);
                        }
                    }
                    InsertIntoListView(item.Tag.ToString(), filter, filterSelected);
                }
            }
        }

        // for old format
        private bool FromXmlOld()
        {
            ElementFilterSelected fields = _filter.DeserializeAllFields();
            _filter.DeserializeSelected();
            ElementFilterSelected selectedFields = _filterSelected;
            if (fields == null || selectedFields == null) { return false; }
            foreach (string asField in fields.Fields)
            {
                var field = _filter.GetField(asField);
                try
                {
                    if (_filterSelected.Fields.Any(x => x == field.Name) && !ContainsField(field.Name))
                    {
                        AddNewField(field, true);
                    }
                    if (!ContainsField(field.Name))
                    {
                        AddNewField(field, false);
                    }
                }
                catch
                {
                }
            }
            if (fields.Groups != null)
            {
                foreach (string asGroup in fields.Groups)
                {
                    try
                    {
                        var group = _filter.GetGroup(asGroup);

                        if (!ContainsGroup(group.Name))
                        {
                            var item = new ListViewItem();
                            item.Text = Localization.GetString(group.mlCode, group.Name);
                            item.Tag = group.Name;
                            if (selectedFields.Groups.Any(x => x == group.Name))
                            {
                                item.Checked = true;
                            }
                            listViewGroups.Items.Add(item);
                        }
                    }
                    catch
                    {
                    }
                }
            }
            return true;
        }

        // for new format
        private bool FromXml()
        {
            if (_filterSelected.Indexes != null && _filterSelected.Indexes.Count == _filterSelected.Fields.Count)
            {
                // Existing saved order -> use it first
                listViewFields.Items.Clear();
                FillFieldsListView(_filter, _filterSelected);
                AddGroups(_filter, _filterSelected);
                AddSelectedFieldsWithIndexes(_filterSelected);
                return true;
            }
            else
            {
                return FromXmlOld();
            }
        }

        // Add selected fields in the same order as saved Indexes (stable)
        private void AddSelectedFieldsWithIndexes(ElementFilterSelected _filterSelected)
        {
            foreach (Field field in _filter.Fields)
            {
                try
                {
                    if (_filterSelected.Fields.Any(x => x == field.Name) && ContainsField(field.Name))
                    {
                        SelectField(field.Name, _filterSelected.Indexes[_filterSelected.Fields.IndexOf(field.Name)]);
                    }
                }
                catch
                {
                }
            }
        }

        // Select item and keep order (use Remove/Insert to preserve first->last order)
        private void SelectField(string name, int newIndex)
        {
            int count = listViewFields.Items.Count;
            if (newIndex >= count)
                newIndex = count - 1;

            int oldIndex = -1;
            foreach (ListViewItem item in listViewFields.Items)
            {
                var tag = item.Tag as string;
                if (tag == name)
                    oldIndex = item.Index;
            }

            if (oldIndex != -1 && oldIndex != newIndex)
            {
                var it = listViewFields.Items[oldIndex];
                listViewFields.Items.RemoveAt(oldIndex);
                listViewFields.Items.Insert(newIndex, it);
            }
        }

        public void AddNewField(Field field, bool itemChecked)
        {
            var item = new ListViewItem();

            string value = field.Name;
            if (!string.IsNullOrEmpty(field.Caption))
            {
                value = field.Caption;
            }
            else if (!string.IsNullOrEmpty(field.mlCode))
            {
                value = Localization.GetString(field.mlCode, field.Name);
            }

            item.Text = value;
            item.Tag = field.Name;
            item.Checked = itemChecked;

            if (!ListViewItemsConains(item.Tag as string))
            {
                listViewFields.Items.Add(item);
            }
        }
        public bool ListViewItemsConains(string value)
        {
            foreach (ListViewItem item in listViewFields.Items)
            {
                if (item.Text == value)
                {
                    return true;
                }
            }
            return false;
        }

        private void AddNewFieldString(string field, bool itemChecked)
        {
            var item = new ListViewItem();

            var value = field;

            item.Text = value;
            item.Tag = field;
            item.Checked = itemChecked;

            if (!ListViewItemsConains(item.Tag as string))
            {
                listViewFields.Items.Add(item);
            }
        }

        public bool ContainsField(string name)
        {
            foreach (ListViewItem item in listViewFields.Items)
            {
                var check = item.Tag as string;
                if (check == name)
                {
                    return true;
                }
            }
            return false;
        }
        private bool ContainsGroup(string name)
        {
            foreach (ListViewItem item in listViewGroups.Items)
            {
                var check = item.Tag as string;
                if (check == name)
                {
                    return true;
                }
            }
            return false;
        }

        public virtual void listViewGroups_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            try
            {
                if (_isLoaded)
                {
                    var s = e.Item.Tag as string;
                    if (!string.IsNullOrWhiteSpace(s) && s == "Common")
                    {
                        if (!e.Item.Checked)
                        {
                            e.Item.Checked = true;
                        }
                    }
                    else
                    {
                        RefreshFieldData(e.Item);
                        if (listViewFields.CheckedItems.Count == 0)
                        {
                            ListViewItem item = null;
                            foreach (ListViewItem it in listViewFields.Items)
                            {
                                var its = it.Tag as string;
                                if (!string.IsNullOrWhiteSpace(its) && its == "Level")
                                {
                                    item = it;
                                }
                            }

                            if (item != null)
                            {
                                listViewFields.Items[listViewFields.Items.IndexOf(item)].Checked = true;
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        public void RefreshFieldData(ListViewItem selectedGroupItem)
        {
            var fields = new List<string>();
            foreach (ListViewItem item in listViewFields.Items)
            {
                if (item.Checked)
                {
                    fields.Add(item.Tag as string);
                }
            }

            var groups = new List<string>();
            foreach (ListViewItem item in listViewGroups.Items)
            {
                if (item.Checked)
                {
                    groups.Add(item.Tag as string);
                }
            }

            _filterSelected.Fields = fields;
            _filterSelected.Groups = groups;
            //фильтрация полей по группам
            FillFieldsListView(_filter, _filterSelected, selectedGroupItem);
        }

        private void RemoveNotChecked()
        {
            foreach (ListViewItem item in listViewFields.Items)
            {
                if (!item.Checked)
                {
                    listViewFields.Items.Remove(item);
                }
                else
                {
                    var checkedGroups = new List<string>();
                    foreach (ListViewItem group in listViewGroups.Items)
                    {
                        if (group.Checked)
                        {
                            checkedGroups.Add(group.Tag as string);
                        }
                    }

                    if (checkedGroups.Count > 0)
                    {
                        foreach (string nameGroup in checkedGroups)
                        {
                            foreach (Field field in _filter.Fields)
                            {
                                if (field.Name == item.Tag.ToString())
                                {
                                    var thisGroup = false;
                                    if (field.GroupCollection.Count > 0)
                                    {
                                        for (int i = 0; i < field.GroupCollection.Count; i++)
                                        {
                                            if (field.GroupCollection[i] == nameGroup)
                                            {
                                                thisGroup = true;
                                            }
                                        }
                                    }
                                    if (!thisGroup)
                                    {
                                        listViewFields.Items.Remove(item);
                                    }
                                    else
                                    {
                                        listViewFields.Items.Remove(item);
                                    }
                                }
                            }
                        }

                    }
                }
            }
        }

        private void btMoveUp_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem item in listViewFields.SelectedItems)
            {
                if (item.Index > 0)
                {
                    int a = item.Index;
                    ListViewItem lvi = item;
                    listViewFields.Items.RemoveAt(a);
                    listViewFields.Items.Insert(a - 1, lvi).Selected = true;
                }
            }
            SetMoveButtons();
        }

        private void btMoveDown_Click(object sender, EventArgs e)
        {
            for (int i = listViewFields.SelectedItems.Count - 1; i >= 0; i--)
            {
                var item = listViewFields.SelectedItems[i];

                if (item.Index < listViewFields.Items.Count - 1)
                {
                    int a = item.Index;
                    ListViewItem lvi = item;
                    listViewFields.Items.RemoveAt(a);
                    listViewFields.Items.Insert(a + 1, lvi).Selected = true;
                }
            }
            SetMoveButtons();
        }

        public void SetMoveButtons()
        {
            buttonMoveUp.Enabled = true;
            buttonMoveDown.Enabled = true;
            if (listViewFields.SelectedItems.Count == 0)
            {
                buttonMoveUp.Enabled = false;
                buttonMoveDown.Enabled = false;
            }
            else
            {
                foreach (ListViewItem item in listViewFields.SelectedItems)
                {
                    if (item.Index == 0)
                    {
                        buttonMoveUp.Enabled = false;
                    }
                    if (item.Index == listViewFields.Items.Count - 1)
                    {
                        buttonMoveDown.Enabled = false;
                    }
                }
            }
        }

        private void btOK_Click(object sender, EventArgs e)
        {
            _filter.SerializeSelected(listViewFields, listViewGroups);
            if (_filterSelected.Indexes == null || _filterSelected.Indexes.Count != _filterSelected.Fields.Count)
            {
                _filter.SerializeAllFields(listViewFields, listViewGroups);
            }
            _filterSelected.Fields = originalSelectedFields;
            _filterSelected.Groups = originalSelectedGroups;

            var f = FindForm();
            f.DialogResult = DialogResult.OK;
            f.Close();
        }

        public virtual void listViewFields_ItemSelectionChanged(object sender,
            ListViewItemSelectionChangedEventArgs e)
        {
            SetMoveButtons();
        }

        public virtual void listViewFields_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            try
            {
                foreach (ListViewItem item in listViewFields.SelectedItems)
                {
                    item.Selected = false;
                }
                if (e.CurrentValue == CheckState.Unchecked && _isLoaded)
                {
                    listViewFields.Items[e.Index].Selected = true;
                }
                else if (_isLoaded)
                {
                    var tag = listViewFields.Items[e.Index].Tag as string;
                    if (!string.IsNullOrWhiteSpace(tag))
                    {
                        if (tag == "Level")
                        {
                            if (e.NewValue == CheckState.Unchecked && listViewFields.CheckedItems.Count == 1)
                            {
                                e.NewValue = CheckState.Checked;
                            }
                        }
                        else if (e.NewValue == CheckState.Unchecked && listViewFields.CheckedItems.Count == 1)
                        {
                            ListViewItem item = null;
                            foreach (ListViewItem it in listViewFields.Items)
                            {
                                var its = it.Tag as string;
                                if (!string.IsNullOrWhiteSpace(its) && its == "Level")
                                {
                                    item = it;
                                }
                            }

                            if (item != null)
                            {
                                listViewFields.Items[listViewFields.Items.IndexOf(item)].Checked = true;
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        private void ElementFilterControl_Load(object sender, EventArgs e)
        {
            _sys = true;
        }

        private void listViewGroups_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        private void listViewGroups_Click(object sender, EventArgs e)
        {
            _sys = false;
        }

        private void btCancel_Click(object sender, EventArgs e)
        {
            this.FindForm().Close();
        }

        private void bottomnPanel_Paint(object sender, PaintEventArgs e)
        {
        }

        private void tableLayoutPanel2_Resize(object sender, System.EventArgs e)
        {
            if (tableLayoutPanel2.Width > 168)
            {
                splitContainer1.Width = tableLayoutPanel2.Width;
            }
        }

        private void listViewGroups_Click_1(object sender, EventArgs e)
        {
            listViewGroups_SelectedIndexChanged(sender, e);
        }
    }
}
