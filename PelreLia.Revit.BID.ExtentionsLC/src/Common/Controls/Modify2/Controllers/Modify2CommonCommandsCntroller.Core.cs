/*
 * Sets up the element browser's grid context menu with model commands and handles a few of their
 * clicks directly. The host calls InitController, which takes the browser, its command data, the
 * active document and the grid menu into fields and then calls InitalizeMenuCommands. That method
 * builds every item in a fixed order and subscribes cmGrid_Opening last. The click handlers read
 * the grid selection or the browser's selected elements when clicked, not when the menu is built.
 * They then pass the selection to WallJoinsManager, to classification dialogs, or write parameter
 * values themselves.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using PelreLia.Revit.BID.ExtentionsLC.BID.WallJoins;
using PelreLia.Revit.BID.ExtentionsLC.BID.WallJoins.Configuration;
using PelreLia.Revit.BID.ExtentionsLC.Common.Interfaces;
using PelreLia.Revit.BID.ExtentionsLC.UniformatClasificationReader;
using PelreLia.Revit.BID.ExtentionsLC.UniformatClasificationReader.Forms;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2.Controllers
{
    /// <summary>
    /// Core of the common browser commands: joins the element browser to this controller and puts
    /// the commands held by the other pieces of the class on the grid's context menu.
    /// </summary>
    public partial class Modify2CommonCommandsCntroller : ElementInfoControlerModify2, IModifyElementsController2
    {
        /// <summary>
        /// Set only by InitController, so each of these is null until the host has called it.
        /// </summary>
        protected ElementBrowserModify2 _elementBrowser;
        protected ExternalCommandData _commandData;
        protected Document _document;

        /// <summary>
        /// The grid's context menu of the browser given to InitController.
        /// </summary>
        protected ContextMenuStrip GridContextMenu;

        /// <summary>
        /// When false (set before InitController), the classification items are not created.
        /// </summary>
        protected bool createClassificationMenu = true;

        /// <summary>
        /// Whether sort mark may be offered for the browser's elements; set by InitController.
        /// </summary>
        protected bool initSortMark = true;

        /// <summary>
        /// Menu item fields are assigned while InitalizeMenuCommands builds the menu. Items never
        /// built, such as the classification group when createClassificationMenu is false, stay
        /// null.
        /// </summary>
        protected ToolStripMenuItem menuItemSortMark;
        protected ToolStripMenuItem menuItemSetZone;
        protected ToolStripMenuItem menuItemCalculateAreas;
        protected ToolStripMenuItem menuItemCopyHostElementMark;
        protected ToolStripMenuItem menuItemSetSwingDirection;
        protected ToolStripMenuItem menuItemShowRoomData;
        protected ToolStripMenuItem menuItemReplaceWindow;
        protected ToolStripMenuItem menuItemReplaceDoor;
        protected ToolStripMenuItem menuItemReplaceCurtainWallWithWindow;
        protected ToolStripMenuItem menuItemCalculateOrientation;
        protected ToolStripMenuItem menuItemWriteHandFlipOrientation;
        protected ToolStripMenuItem menuItemAllowWallJoinsAtEnd;
        protected ToolStripMenuItem menuItemDisallowWallJoinsAtEnd;
        protected ToolStripMenuItem menuItemAllowWallJoinsAtEndOnlyIntersections;
        protected ToolStripMenuItem menuItemDisallowWallJoinsAtEndOnlyIntersections;
        protected ToolStripMenuItem menuItemWallJoins;
        protected ToolStripMenuItem menuItemReplaceType;
        protected ToolStripMenuItem menuItemChangeType;
        protected ToolStripMenuItem menuItemExplodeWall;
        protected ToolStripMenuItem menuItemInsertGravityPoint;

        protected ToolStripMenuItem menuItemCalculateCoordinates;
        protected ToolStripMenuItem menuItemCalculateCoordinatesSharedByStartPoint;
        protected ToolStripMenuItem menuItemCalculateCoordinatesSharedByMiddlePoint;
        protected ToolStripMenuItem menuItemCalculateCoordinatesSharedByEndPoint;
        protected ToolStripMenuItem menuItemCalculateCoordinatesProjectByStartPoint;
        protected ToolStripMenuItem menuItemCalculateCoordinatesProjectByMiddlePoint;
        protected ToolStripMenuItem menuItemCalculateCoordinatesProjectByEndPoint;

        protected ToolStripMenuItem menuItemCalculateElevations;
        protected ToolStripMenuItem menuItemCalculateElevationsProjectTop;
        protected ToolStripMenuItem menuItemCalculateElevationsProjectBottom;
        protected ToolStripMenuItem menuItemCalculateElevationsSharedTop;
        protected ToolStripMenuItem menuItemCalculateElevationsSharedBottom;

        protected ToolStripMenuItem menuItemSetFramingLocationMark;
        protected ToolStripMenuItem menuItemSetFramingLocationMarkStart;
        protected ToolStripMenuItem menuItemSetFramingLocationMarkLocation;
        protected ToolStripMenuItem menuItemSetFramingLocationMarkEnd;

        protected ToolStripMenuItem menuItemUniformatClassification;
        protected ToolStripMenuItem menuItemUniformatClassificationFlat;
        protected ToolStripMenuItem menuItemOmniClassClassification;
        protected ToolStripMenuItem menuItemOmniClassClassificationFlat;
        protected ToolStripMenuItem menuItemCCSSpaceFunctionClassification;
        protected ToolStripMenuItem menuItemCunecoCCSSpaceFunctionClassification;
        protected ToolStripMenuItem menuItemCunecoUpdateCCSClassifications;

        /// <summary>
        /// Does no setup; the object has no browser, document or menu until InitController runs.
        /// </summary>
        public Modify2CommonCommandsCntroller()
        {
        }

        /// <summary>
        /// Called by the host form once the browser holds its data.
        /// </summary>
        public virtual void InitController(ref ElementBrowserModify2 elementBrowser)
        {
            // The browser is kept so that the handlers can later read its grid and selection.
            _elementBrowser = elementBrowser;
            _commandData = elementBrowser.commandData;
            // The document is taken once, from whatever UI document is active at this moment.
            _document = _commandData.Application.ActiveUIDocument.Document;
            // Must be set before InitalizeMenuCommands, which adds every item to this menu.
            GridContextMenu = elementBrowser.bidBrowser.GridContextMenu;
            // The library (sort-mark configurations, ...) is the browser's unless the starter gave one.
            if (string.IsNullOrEmpty(LibraryLocation))
                LibraryLocation = elementBrowser.BidLibraryLocation;

            // Computed over all of the browser's elements, not the selection, and before any menu
            // item exists.
            initSortMark = SetSortMarkMenuVisible(_elementBrowser.GetAllElementsAsElements(), _commandData);

            // Runs last, because it needs the browser, the command data and the menu fields set
            // above.
            InitalizeMenuCommands();
        }

        /// <summary>
        /// Creates the command items on the grid's context menu; their visibility is set each time
        /// the menu opens (cmGrid_Opening).
        /// </summary>
        public virtual void InitalizeMenuCommands()
        {
            // Change value goes through this controller, which falls back to the grid's own editor.
            ToolStripMenuItem menuItemChangeValue = GridContextMenu.Items["menuItemChangeValue"] as ToolStripMenuItem;
            // The two value items are added only when the grid menu already has an item with this
            // name; otherwise that step is skipped.
            if (menuItemChangeValue != null)
            {
                // The browser's own handler is removed first so that one click does not run both
                // editors. Removing a handler that was never subscribed does nothing.
                menuItemChangeValue.Click -= _elementBrowser.bidBrowser.miChangeValue_Click;
                menuItemChangeValue.Click += menuItemChangeValue_Click;
                // Both extra items are tied to the change value item; the calculate item is placed
                // relative to the browser's copy-value item.
                AddCopyValueItemAfterItem(menuItemChangeValue);
                AddCalculateValueItemAfterItem(_elementBrowser.menuItemCopyValue);
            }

            // Separators divide the menu into groups: type and replace commands, calculations and
            // marks, walls, and classification.
            GridContextMenu.Items.Add(new ToolStripSeparator());

            // Each NewMenuItem call appends to the menu, so the order of these calls is the order
            // the user sees.
            menuItemReplaceType = NewMenuItem("menuItemReplaceType", menuItemReplaceType_Click);
            menuItemChangeType = NewMenuItem("menuItemChangeType", menuItemChangeType_Click);
            menuItemReplaceWindow = NewMenuItem("menuItemReplaceWindow", ReplaceWindowClick);
            menuItemReplaceDoor = NewMenuItem("menuItemReplaceDoor", ReplaceDoorClick);
            menuItemReplaceCurtainWallWithWindow = NewMenuItem("menuItemReplaceCurtainWallWithWindow", ReplaceCurtainWallClick);
            GridContextMenu.Items.Add(new ToolStripSeparator());

            // Whether Sort mark is shown is decided on opening; initSortMark, computed in
            // InitController, is the stored result of that check.
            menuItemSortMark = NewMenuItem("menuItemSortMark", menuItemSortMark_Click);
            menuItemCalculateAreas = NewMenuItem("menuItemCalculateAreas", menuItemCalculateAreas_Click);
            // The current item count is passed in, so the coordinates group depends on being built
            // at exactly this point, after Calculate areas.
            InitalizeCalculateCoordinatesMenuItem(GridContextMenu.Items.Count);
            InitalizeCalculateElevationsMenuItem(GridContextMenu.Items.Count);
            menuItemCopyHostElementMark = NewMenuItem("menuItemCopyHostElementMark", menuItemCopyHostElementMark_Click);
            InitalizeSetFramingLocationMarkMenuItem(GridContextMenu.Items.Count);
            menuItemSetSwingDirection = NewMenuItem("menuItemSetSwingDirection", menuItemSetSwingDirection_Click);
            menuItemWriteHandFlipOrientation = NewMenuItem("menuItemWriteHandFlipOrientation", menuItemWriteHandFlipOrientation_Click);
            menuItemCalculateOrientation = NewMenuItem("menuItemCalculateOrientation", menuItemCalculateOrientation_Click);
            // This handler belongs to the browser itself, not to this controller.
            menuItemSetZone = NewMenuItem("menuItemSetZone", _elementBrowser.menuItemSetZone_Click);

            // Passing null for the click handler leaves the parent without one, so it only opens
            // its submenu.
            menuItemShowRoomData = NewMenuItem("menuItemShowRoomData", null);
            menuItemShowRoomData.DropDownItems.Add(NewSubMenuItem("menuItemShowRoomDataLessWall", menuItemShowRoomDataLessWall_Click));
            menuItemShowRoomData.DropDownItems.Add(NewSubMenuItem("menuItemShowRoomsDataByCeilingHeight", menuItemShowRoomsDataByCeilingHeight_Click));

            menuItemInsertGravityPoint = NewMenuItem("menuItemInsertGravityPoint", menuItemInsertGravityPoint_Click);
            GridContextMenu.Items.Add(new ToolStripSeparator());

            menuItemExplodeWall = NewMenuItem("menuItemExplodeWall", menuItemExplodeWall_Click);
            menuItemAllowWallJoinsAtEnd = NewMenuItem("menuItemAllowWallJoinsAtEnd", menuItemAllowWallJoinsAtEnd_Click);
            menuItemDisallowWallJoinsAtEnd = NewMenuItem("menuItemDisallowWallJoinsAtEnd", menuItemDisallowWallJoinsAtEnd_Click);
            // A second parent item with no click handler, holding the wall join submenu built
            // below.
            menuItemWallJoins = NewMenuItem("menuItemWallJoins", null);
            menuItemAllowWallJoinsAtEndOnlyIntersections = NewSubMenuItem("menuItemAllowWallJoinsAtEndOnlyIntersections", menuItemAllowWallJoinsAtEndOnlyIntersections_Click);
            menuItemDisallowWallJoinsAtEndOnlyIntersections = NewSubMenuItem("menuItemDisallowWallJoinsAtEndOnlyIntersections", menuItemDisallowWallJoinsAtEndOnlyIntersections_Click);
            menuItemWallJoins.DropDownItems.Add(menuItemAllowWallJoinsAtEndOnlyIntersections);
            menuItemWallJoins.DropDownItems.Add(menuItemDisallowWallJoinsAtEndOnlyIntersections);
            // Each click creates a new WallJoinsManager and asks GetSelectwedWalls for the walls
            // at that moment, so a selection change after the menu was built still counts.
            menuItemWallJoins.DropDownItems.Add(NewSubMenuItem("menuItemWallJoinsDisallowFromTypes", (s, e) => new WallJoinsManager(_commandData).DisallowWallJoinsToSelectedFormTypesConfig(GetSelectwedWalls(), _commandData)));
            menuItemWallJoins.DropDownItems.Add(NewSubMenuItem("menuItemWallJoinsRestore", (s, e) => new WallJoinsManager(_commandData).AllowWallJoinsToSelectedFormConfig(GetSelectwedWalls(), _commandData)));
            menuItemWallJoins.DropDownItems.Add(NewSubMenuItem("menuItemWallJoinsLengthen", (s, e) => new WallJoinsManager(_commandData).ClickJoinsLenthen(GetSelectwedWalls(), _commandData)));
            menuItemWallJoins.DropDownItems.Add(NewSubMenuItem("menuItemWallJoinsShorten", (s, e) => new WallJoinsManager(_commandData).ClickJoinsShorten(GetSelectwedWalls(), _commandData)));
            menuItemWallJoins.DropDownItems.Add(NewSubMenuItem("menuItemWallJoinsReverse", (s, e) => new WallJoinsManager(_commandData).ClickJoinsReverse(GetSelectwedWalls(), _commandData)));
            // The two gap commands receive only the walls; unlike the commands above, they get no
            // command data.
            menuItemWallJoins.DropDownItems.Add(NewSubMenuItem("menuItemWallJoinsGapFromSettings", (s, e) => new WallJoinsManager(_commandData).ChangeGapDistanceFromConfig(GetSelectwedWalls())));
            menuItemWallJoins.DropDownItems.Add(NewSubMenuItem("menuItemWallJoinsGapFromTypeSettings", (s, e) => new WallJoinsManager(_commandData).ChangeGapDistanceFromTYPEConfig(GetSelectwedWalls())));
            // Opens the configuration form and does not use the selection.
            menuItemWallJoins.DropDownItems.Add(NewSubMenuItem("menuItemWallJoinsConfiguration", (s, e) => WallJoinsConfiguration.ShowConfigurationForm(_commandData)));

            // The flag is read only here, so it must be set before InitController; setting it
            // afterwards does not add or remove items.
            if (createClassificationMenu)
            {
                GridContextMenu.Items.Add(new ToolStripSeparator());
                menuItemUniformatClassification = NewMenuItem("menuItemUniformatClassification", menuItemUniformatClassification_Click);
                menuItemUniformatClassificationFlat = NewMenuItem("menuItemUniformatClassificationFlat", menuItemUniformatClassificationFlat_Click);
                menuItemOmniClassClassification = NewMenuItem("menuItemOmniClassClassification", menuItemOmniClassClassification_Click);
                menuItemOmniClassClassificationFlat = NewMenuItem("menuItemOmniClassClassificationFlat", menuItemOmniClassClassificationFlat_Click);
                menuItemCCSSpaceFunctionClassification = NewMenuItem("menuItemCCSSpaceFunctionClassification", menuItemCCSSpaceFunctionClassification_Click);
                menuItemCunecoCCSSpaceFunctionClassification = NewMenuItem("menuItemCunecoCCSSpaceFunctionClassification", menuItemCunecoCCSSpaceFunctionClassification_Click);
                menuItemCunecoUpdateCCSClassifications = NewMenuItem("menuItemCunecoUpdateCCSClassifications", menuItemCunecoUpdateCCSClassifications_Click);
            }

            // Subscribed after all items exist. A second call to InitalizeMenuCommands would add
            // every item again and subscribe cmGrid_Opening a second time.
            GridContextMenu.Opening += new System.ComponentModel.CancelEventHandler(cmGrid_Opening);
        }

        /// <summary>
        /// A grid menu item named after its text key, added at the end of the menu.
        /// </summary>
        private ToolStripMenuItem NewMenuItem(string name, EventHandler click)
        {
            // Builds the item the same way as a submenu item and then appends it to the end of the
            // grid menu.
            ToolStripMenuItem menuItem = NewSubMenuItem(name, click);
            GridContextMenu.Items.Add(menuItem);
            return menuItem;
        }

        private static ToolStripMenuItem NewSubMenuItem(string name, EventHandler click)
        {
            // The name serves as both the control's Name, used for lookups such as
            // Items["menuItemChangeValue"], and its text key.
            ToolStripMenuItem menuItem = new ToolStripMenuItem();
            menuItem.Name = name;
            // Every item gets the same fixed size of 203 by 22.
            menuItem.Size = new System.Drawing.Size(203, 22);
            // The displayed text is the localized string whose key is the item's name.
            menuItem.Text = Ac.Mui.Localization.GetString(name);
            if (click != null)
                menuItem.Click += click;
            return menuItem;
        }

        /// <summary>
        /// Change value for cells of one column that CheckForTypeParameters accepted: a cell of an
        /// instance parameter takes the value in the grid, otherwise the value is written to the
        /// parameter of the row element's type.
        /// </summary>
        private void menuItemChangeTypeParameterValue_Click(object sender, EventArgs e)
        {
            DataGridView dataGridView = _elementBrowser.bidBrowser.dataGridView;
            // With no cell selected, no dialog appears and nothing changes.
            if (dataGridView.SelectedCells.Count == 0)
                return;
            // The dialog is seeded from the first selected cell only.
            FormGetValue form = new FormGetValue(Ac.Mui.Localization.GetString("menuItemChangeValue"), dataGridView.SelectedCells[0]);
            form.ShowDialog();
            // Any result other than OK, such as closing the dialog, writes nothing.
            if (form.DialogResult != DialogResult.OK)
                return;

            // The column is taken from the first selected cell, and every other selected cell is
            // written under that same column name, whatever column it sits in.
            string columnName = dataGridView.SelectedCells[0].OwningColumn.Name;
            foreach (DataGridViewCell cell in dataGridView.SelectedCells)
            {
                // Each row carries its element and the set of its own parameter names in the two
                // special columns.
                HashSet<string> instanceParameters = (HashSet<string>)cell.OwningRow.Cells["ZALTEZAElementHIDParameters"].Value;
                ElementInfoCS elementInfo = (ElementInfoCS)cell.OwningRow.Cells["ZALTEZAElementHid"].Value;
                // Example: if the column is listed for the row but the element is read-only, the
                // cell is not changed and the value goes to the type parameter instead.
                if (instanceParameters.Contains(columnName) && !elementInfo.ReadOnly)
                {
                    cell.Value = form.ReturnValue;
                    continue;
                }
                // Rows whose element has no type are skipped without a message.
                Element elementType = ElementInfoCS.GetObjectTypeAsElement(elementInfo.Element);
                if (elementType != null)
                    ElementInfoCS.SetParameterValueString(elementType, columnName, form.ReturnValue);
            }
            // The grid is refreshed once, for the edited column, after all cells have been
            // handled.
            _elementBrowser.RefreshDataLIGHT(columnName, null, true, true);
        }

        private void menuItemAllowWallJoinsAtEndOnlyIntersections_Click(object sender, EventArgs e)
        {
            // Unlike the Disallow command below, this call passes only the walls and no command
            // data.
            new WallJoinsManager(_commandData).AllowWallJoinsOnlyIntersections(GetSelectwedWalls());
        }

        /// <summary>
        /// Disjoins the selected walls at their ends with the gap of the wall joins configuration.
        /// </summary>
        private void menuItemDisallowWallJoinsAtEndOnlyIntersections_Click(object sender, EventArgs e)
        {
            new WallJoinsManager(_commandData).DisallowWallJoinsToSelectedFormConfig(GetSelectwedWalls(), _commandData);
        }

        /// <summary>
        /// Writes the CCS space-function row chosen from the library file into the selected rooms,
        /// areas or spaces.
        /// </summary>
        private void menuItemCCSSpaceFunctionClassification_Click(object sender, EventArgs e)
        {
            // Both CCS items share one helper; the file and the web flag choose the data source
            // and the dialog title.
            ShowCCSSpaceFunctionClassification(GlobalParameters.File_CCSSpaceFunctionClassification, false);
        }

        /// <summary>
        /// Same as above, with the classification read from the Cuneco web service.
        /// </summary>
        private void menuItemCunecoCCSSpaceFunctionClassification_Click(object sender, EventArgs e)
        {
            // Differs from the item above only in its file name and in passing true, which sets
            // the dialog's FromWeb.
            ShowCCSSpaceFunctionClassification(GlobalParameters.File_CunecoClassificationFileName, true);
        }

        private void ShowCCSSpaceFunctionClassification(string fileName, bool fromWeb)
        {
            // The library folder comes from the browser's BidLibraryLocation, not from
            // LibraryLocation, even when a starter gave one.
            FormCCSSpaceFunctionClassification dlg = new FormCCSSpaceFunctionClassification(_commandData, _elementBrowser.BidLibraryLocation, fileName);
            dlg.FromWeb = fromWeb;
            dlg.Text = Ac.Mui.Localization.GetString(fromWeb ? "menuItemCunecoCCSSpaceFunctionClassification" : "menuItemCCSSpaceFunctionClassification");
            // Cancel, or OK with no row chosen, writes nothing.
            if (dlg.ShowDialog() == DialogResult.OK && dlg.selectedRow != null)
                CreateSharedParametersForCCSS(dlg.selectedRow);
        }

        /// <summary>
        /// Rewrites the CCS values of the selected rooms, areas and spaces that already carry a
        /// space class code, from the current Cuneco classification row of that code.
        /// </summary>
        private void menuItemCunecoUpdateCCSClassifications_Click(object sender, EventArgs e)
        {
            FormCCSSpaceFunctionClassification dlg = new FormCCSSpaceFunctionClassification(_commandData, _elementBrowser.BidLibraryLocation, GlobalParameters.File_CunecoClassificationFileName);
            // The web data must be retrieved before the table is built, because the table is built
            // from UniformatEntries.
            dlg.RetrieveDataFromWeb();
            DataTable classifications = dlg.FormDataTableFromEntries(dlg.UniformatEntries);
            // Without a table the command stops, and no element is changed.
            if (classifications == null)
                return;

            // Pairs each element with the classification row matching its current code; these
            // pairs are what gets written.
            List<ElementDataRow> elementDataRowList = new List<ElementDataRow>();
            foreach (Element element in _elementBrowser.GetSelectedElements())
            {
                Parameter code = element.get_Parameter(GlobalParameters.column_CCSSpaceClassCode);
                // Elements that lack the code parameter, or whose code is empty, are left out and
                // keep their values.
                if (code == null || string.IsNullOrEmpty(code.AsString()))
                    continue;
                foreach (DataRow row in classifications.Rows)
                {
                    // A row whose code cell is not a string, such as DBNull, gives null here and
                    // never matches.
                    if (code.AsString().Equals(row[GlobalParameters.column_CCSSpaceClassCode] as string))
                    {
                        elementDataRowList.Add(new ElementDataRow() { element = element, dataRow = row });
                        // The first matching row wins; later rows with the same code are ignored.
                        break;
                    }
                }
            }
            // Runs even when no element matched, in which case the list passed is empty.
            CreateSharedParametersForCCSS(elementDataRowList);
        }
    }
}
