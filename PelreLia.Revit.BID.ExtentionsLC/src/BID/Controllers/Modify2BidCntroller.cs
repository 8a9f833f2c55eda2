/*
 * Adds two commands to the element browser's grid context menu and shows each one only when the
 * whole selection fits it. InitController first stores the browser, its command data and the
 * active document, then hooks the menu's Opening event, runs the base set-up and last inserts the
 * two items. The Opening handler checks every selected element's category and shows the connection
 * command for structural framing or the boundary command for lines. Both click handlers act on the
 * browser's current selection and, on success, close the host MODIFY2_TEST form so it can react to
 * the change.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2.Controllers;
using PelreLia.Revit.BID.ExtentionsLC.Common.Interfaces;
using PelreLia.Revit.BID.ExtentionsLC.Properties;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DefineConnections;
using Ac.Mui;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.BID.Controllers
{
    /// <summary>
    /// Adds element-browser context menu commands for defining beam connections and drawing area
    /// boundaries.
    /// </summary>
    public class Modify2BidCntroller : Modify2CommonCommandsCntroller, IModifyElementsController2
    {
        /// <summary>
        /// Kept from the browser during InitController; the click handlers pass it on to SetLoad
        /// and to the view regeneration.
        /// </summary>
        private ExternalCommandData _commandData;
        /// <summary>
        /// The active document captured at init time; the boundary command opens its
        /// sub-transaction on it.
        /// </summary>
        private Autodesk.Revit.DB.Document _document;

        /// <summary>
        /// Created in InitalizeMenu, so this and the next field are null until InitController has
        /// run.
        /// </summary>
        protected ToolStripMenuItem menuItemDefineConnections;
        protected ToolStripMenuItem menuItemDrawAreaBoundaries;

        #region IModifyElementsController Members

        void IModifyElementsController2.InitController(ref ElementBrowserModify2 elementBrowser)
        {
            _elementBrowser = elementBrowser;
            this._commandData = _elementBrowser.commandData;
            this._document = _elementBrowser.commandData.Application.ActiveUIDocument.Document;

            this.GridContextMenu = elementBrowser.bidBrowser.GridContextMenu;
            // The visibility handler is attached before any item exists; both items are created
            // before the menu can open, because InitalizeMenu runs at the end of this method.
            this.GridContextMenu.Opening += new System.ComponentModel.CancelEventHandler(Grid_Opening);
            // Set before the base initialisation runs, so that call already sees the flag as
            // false.
            this.createClassificationMenu = false;
            base.InitController(ref elementBrowser);

            // Runs last, so the anchor search scans the menu in the state the base initialisation
            // left it.
            this.InitalizeMenu();
        }

        private void Grid_Opening(object sender, EventArgs e)
        {
            int structuralFramingId = (int)BuiltInCategory.OST_StructuralFraming;
            int linesId = (int)BuiltInCategory.OST_Lines;

            // Both flags start true and each element that does not match clears one, so a flag
            // stays true only if every selected element has that category. With an empty selection
            // both stay true and both items are shown.
            bool isStructuralFraming = true;
            bool isLines = true;

            this.menuItemDefineConnections.Visible = false;


            List<Element> els = this._elementBrowser.GetSelectedElements();

            foreach (Element el in els)
            {
                // A null element or a category-less element hides both commands at once and ends
                // the scan.
                if (el == null || el.Category == null)
                {
                    isStructuralFraming = false;
                    isLines = false;
                    break;
                }

                if (el.Category.Id.IntegerValue != structuralFramingId)
                {
                    isStructuralFraming = false;
                }

                if (el.Category.Id.IntegerValue != linesId)
                {
                    isLines = false;
                }
            }

            this.menuItemDefineConnections.Visible = isStructuralFraming;
            this.menuItemDrawAreaBoundaries.Visible = isLines;
        }

        private void InitalizeMenu()
        {
            this.menuItemDefineConnections = new ToolStripMenuItem();
            this.menuItemDefineConnections.Name = "menuItemDefineConnections";
            this.menuItemDefineConnections.Size = new System.Drawing.Size(203, 22);
            this.menuItemDefineConnections.Text = Localization.GetString("DefineConnectionsForm");
            this.menuItemDefineConnections.Click += new System.EventHandler(this.DefineConnections_Click);

            this.menuItemDrawAreaBoundaries = new ToolStripMenuItem();
            this.menuItemDrawAreaBoundaries.Name = "menuItemDrawAreaBoundaries";
            this.menuItemDrawAreaBoundaries.Size = new System.Drawing.Size(203, 22);
            this.menuItemDrawAreaBoundaries.Text = Ac.Mui.Localization.GetString("menuItemDrawAreaBoundaries");
            this.menuItemDrawAreaBoundaries.Click += new System.EventHandler(this.DrawAreaBoundaries_Click);

            // The two items are placed just before the item named
            // "menuItemSetFramingLocationMark". Inserting the boundary item first and then the
            // connection item at the same index gives the order connections, boundaries, anchor.
            // If no item has that name, neither item is added to the menu.
            for (int i=0;i<GridContextMenu.Items.Count;i++ )
            {
                if(GridContextMenu.Items[i].Name == "menuItemSetFramingLocationMark")
                {
                    GridContextMenu.Items.Insert(i, menuItemDrawAreaBoundaries);
                    GridContextMenu.Items.Insert(i, menuItemDefineConnections);
                    return;
                }
            }
        }

        /// <summary>
        /// Wraps the boundary drawing in a sub-transaction so a failed or throwing attempt leaves
        /// the document unchanged.
        /// </summary>
        private void DrawAreaBoundaries_Click(object sender, EventArgs e)
        {
            SubTransaction st = new SubTransaction(_document);
            st.Start();
            try
            {
                AreaManager am = new AreaManager(_document);
                List<Element> selectedEls = this._elementBrowser.GetSelectedElements();
                Result r = am.DrawAreaBoundaryCurves(selectedEls);
                // Only a Succeeded result is committed. Any other result, or an exception, falls
                // through to the RollBack below.
                if (r == Result.Succeeded)
                {
                    st.Commit();
                    MODIFY2_TEST frm = this._elementBrowser.FindForm() as MODIFY2_TEST;
                    if (frm != null)
                    {
                        frm.DialogResult = DialogResult.OK;
                        frm.Close();
                    }
                    // Returning here skips the RollBack, which is reached only when nothing was
                    // committed.
                    return;
                }
            }
            catch (Exception ex)
            {
                
                DebugUtilities.WriteLine(" aaaaaa  ", ex, this);
            }
            st.RollBack();
        }

        private void DefineConnections_Click(object sender, EventArgs e)
        {
            DefineConnectionsForm frm = new DefineConnectionsForm(Localization.GetString("DefineConnectionsForm"));
            frm.ShowDialog();
            // Loads are set only when the dialog is confirmed. The connection standard comes from
            // the combo box's selected value and the cooperation flag from the check box.
            if (frm.DialogResult == DialogResult.OK)
            {
                SetLoad setLoad = new SetLoad(this._commandData);

                HashSet<ElementInfoCS> elInfCSs = this._elementBrowser.GetSelectedElementInfoCSs();
                setLoad.SetLoads(elInfCSs, frm.cbAccordingTo.SelectedValue.ToString(), frm.checkBoxGoodCooperation.Checked);

                MODIFY2_TEST form = this._elementBrowser.FindForm() as MODIFY2_TEST;
                // When the browser sits in a MODIFY2_TEST form, the active view is regenerated and
                // the form closes with RefreshData, so its caller knows to reload.
                if (form != null)
                {
                    DocumentManager.RegenerateWithRefreshActiveView(this._commandData);
                    form.ExitCode = FormExitCodes.RefreshData;
                    form.Close();
                }
            }
        }
        #endregion
    }
}
