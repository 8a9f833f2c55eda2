/*
 * Builds the grid context menu of the element browser and supplies small helpers used by menu and
 * selection handling. InitalizeMenuItems relabels an existing item and appends copy, paste,
 * copy-value, calculate-value and blueprint items. Only on a MODIFY2_TEST host with
 * _createAdditionalMenuForDataReader set does it insert one more item after the first separator.
 * AddToAllParametersIfNeeded fills the allParameters map from the first element of a list.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;
using System.Text;
using Ac.Mui;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using Autodesk.Revit.DB;
using RevitDB = Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using Autodesk.Revit.DB.Structure;
using System.Linq;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using System.Data.SqlClient;
using PelreLia.Revit.BID.ExtentionsLC.Migrate2013.Schedules;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
    public partial class ElementBrowserModify2 : UserControl
    {
        /// <summary>
        /// Must run after the control is placed on its form, because FindForm returns null before
        /// that and the optional item is then silently skipped. Run it once only, since each call
        /// adds another handler subscription and another set of items.
        /// </summary>
        private void InitalizeMenuItems()
        {
            bidBrowser.GridContextMenu.Opening += GridContextMenu_Opening;
            

            // The menu must already hold an item named menuItemChangeValue, because the string
            // indexer returns null otherwise and setting Text then throws.
            bidBrowser.GridContextMenu.Items["menuItemChangeValue"].Text = Localization.GetString("menuItemChangeSelectedParameters");

            // Copy function in menu
            miCopy = new ToolStripMenuItem();
            miCopy.Name = "miCopy";
            miCopy.Size = new System.Drawing.Size(203, 22);
            miCopy.Text = Localization.GetString("menuItemCopy");
            miCopy.Click += new EventHandler(this.miCopy_Click);
            miCopy.ShortcutKeys = Keys.Control | Keys.C;

            bidBrowser.GridContextMenu.Items.Add(miCopy);

            // Paste function in menu
            miPaste = new ToolStripMenuItem();
            miPaste.Name = "miPaste";
            miPaste.Size = new System.Drawing.Size(203, 22);
            miPaste.Text = Localization.GetString("menuItemPaste");
            miPaste.Click += new EventHandler(this.miPaste_Click);
            miPaste.ShortcutKeys = Keys.Control | Keys.V;

            bidBrowser.GridContextMenu.Items.Add(miPaste);

            // Copy value function in menu
            menuItemCopyValue = new ToolStripMenuItem();
            menuItemCopyValue.Name = "menuItemCopyValue";
            menuItemCopyValue.Size = new System.Drawing.Size(203, 22);
            menuItemCopyValue.Text = Localization.GetString("menuItemCopyValue");
            menuItemCopyValue.Click += new EventHandler(menuItemCopyValue_Click);
            bidBrowser.GridContextMenu.Items.Add(menuItemCopyValue);

            miCalculateValue = new ToolStripMenuItem();
            miCalculateValue.Name = "miCalculateValue";
            miCalculateValue.Tag = "miCalculateValue";
            miCalculateValue.Size = new System.Drawing.Size(203, 22);
            miCalculateValue.Text = Localization.GetString("menuItemCalculateValue");

            miCalculateValue.Click += new EventHandler(this.miCalculateValue_Click);
            bidBrowser.GridContextMenu.Items.Add(miCalculateValue);

            // Blueprint sheets of the selected elements
            miCreateBluePrint = new ToolStripMenuItem();
            miCreateBluePrint.Name = "miCreateBluePrint";
            miCreateBluePrint.Size = new System.Drawing.Size(203, 22);
            miCreateBluePrint.Text = Localization.GetString("menuItemCreateBluePrint");
            miCreateBluePrint.Click += new EventHandler(this.miCreateBluePrint_Click);
            bidBrowser.GridContextMenu.Items.Add(miCreateBluePrint);

            // Despite the variable name, this holds the first separator's index, and the optional
            // item goes right after it: a separator at index 3 puts the new item at 4 and shifts
            // later items down by one.
            int lastMenuSeparatorIndex = FormsUtilities.GetFirstMenuSeparatorIndex(this.BidBrowser.GridContextMenu.Items);

            // The as cast yields null for any other form type, so only MODIFY2_TEST hosts can get
            // the extra item.
            MODIFY2_TEST form = this.FindForm() as MODIFY2_TEST;

            if (form != null)
            if (form._createAdditionalMenuForDataReader == true)
            {
                    menuItemShowGeneralParameterCreationForm = new ToolStripMenuItem();
                    menuItemShowGeneralParameterCreationForm.Name = "menuItemShowGeneralParameterCreationForm";
                    menuItemShowGeneralParameterCreationForm.Size = new System.Drawing.Size(203, 22);
                    menuItemShowGeneralParameterCreationForm.Text = Localization.GetString("menuItemShowGeneralParameterCreationForm");
                    menuItemShowGeneralParameterCreationForm.Click += new EventHandler(menuItemShowGeneralParameterCreationForm_Click);
                    this.BidBrowser.GridContextMenu.Items.Insert(lastMenuSeparatorIndex + 1, menuItemShowGeneralParameterCreationForm);
            }


        }

        /// <summary>
        /// Prepares conditions (1/2) to enable Define Connection button
        /// </summary>
        private void PrepareElementsForDefineConnection()
        {
            var selectedElements = GetSelectedElementInfoCSs();
            // When activation is refused, the field keeps its earlier selection instead of being
            // cleared.
            if (ManageDefineConnectionActivation(selectedElements))
            {
                // Dynamically propagate info about selected elements from click to Define connection button activation    
                selectedElementsForDefineConnection = selectedElements;
            }
        }

        private bool SetMenuItemPaste()
        {
            // Paste is offered only for exactly one selected cell and only once the cells field is
            // set, so zero or several selected cells disable it.
            if (bidBrowser.DataGridView.SelectedCells.Count != 1 || cells == null)
            {
                return false;
            }
            return true;
        }

        private bool SetMenuItemCalculateValue()
        {
            // Calculate value is never disabled by this check, whatever the selection.
            return true;
        }

        public void AddToAllParametersIfNeeded(string parameterName, List<Element> elements)
        {
            ParameterInfo parameterInfo;
            Parameter param;

            // Names already present are left untouched, which also keeps Add below from throwing
            // on a duplicate key.
            if (!allParameters.Any(x => x.Key == parameterName))
            {
                // An empty list adds nothing.
                if (elements.Count > 0)
                {
                    // Only the first element is probed: if it lacks the parameter, nothing is
                    // added even when later elements have it.
                    param = elements[0].get_Parameter(parameterName);
                    if (param != null)
                    {
                        parameterInfo = new ParameterInfo(param, true);
                        allParameters.Add(parameterName, parameterInfo);
                    }
                }
            }
        }
    }
}
