/*
 * Extends the common grid controller with a context-menu entry that narrows the grid to the
 * current Revit selection. InitController runs the base setup, then adds the entry. Its click
 * handler first filters without a selection. If that leaves the grid empty, it reloads the data
 * and filters again using the selection it captured beforehand, updating the row count after each
 * pass.
 */
using System;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Drawing;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataReader.DataReaderForRooms;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2.Controllers
{
    public class Modify2CommonCommandsCntrollerModless
    : Modify2CommonCommandsCntroller
    {
        /// <summary>
        /// Base setup runs first, then a separator and the item are each inserted at index 0. The
        /// item is inserted last, so it ends up on top, directly above the separator.
        /// </summary>
        public override void InitController(ref ElementBrowserModify2 elementBrowser)
        {


            base.InitController(ref elementBrowser);

            ToolStripSeparator s1 = new ToolStripSeparator();
            s1.Name = "menuItemSeparatorModless";
            GridContextMenu.Items.Insert(0, s1);

            System.Windows.Forms.ToolStripMenuItem menuItemFilterSelectedEleemnts = new System.Windows.Forms.ToolStripMenuItem();
            menuItemFilterSelectedEleemnts.Name = "menuItemFilterSelectedElemnts";
            menuItemFilterSelectedEleemnts.Size = new System.Drawing.Size(203, 22);
            menuItemFilterSelectedEleemnts.Text = "Show Selected Elements";
            menuItemFilterSelectedEleemnts.Click += new System.EventHandler(menuItemFilterSelectedEleemnts_Click);
            GridContextMenu.Items.Insert(0, menuItemFilterSelectedEleemnts);


        }
        void menuItemFilterSelectedEleemnts_Click(object sender, EventArgs e)
        {
            // The selection is captured before any filtering or reload, so the later retry uses
            // what was selected when the item was clicked.
            SelElementSet elementSet = GetSelectedElementsOfBrowserCategories();

            FilterSelectedElements(null);
            _elementBrowser.SetRowsCountCallBack(_elementBrowser.bidBrowser.dataGridView.RowCount, null);
            // The retry runs only when the first pass leaves no rows. An empty selection stops
            // right after the reload, leaving the full reloaded grid.
            if (_elementBrowser.bidBrowser.dataGridView.RowCount == 0)
            {
                _elementBrowser.RefreshDataHEAVY(false);
                if (elementSet.Size == 0)
                {
                    return;
                }
                FilterSelectedElements(elementSet);
                _elementBrowser.SetRowsCountCallBack(_elementBrowser.bidBrowser.dataGridView.RowCount, null);
            }
        }
    }
}
