using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Ac.Mui;
using Autodesk.Revit.DB;
using Panel = System.Windows.Forms.Panel;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
    /// <summary>
    /// Implements the selection of elements in the Revit project, isolate, 
    /// hide and unhide elements based on what the user has selected in the grid
    /// </summary>
    public class BidBrowserElementManager
    {
        protected BidBrowser            _bidBrowser;
        protected string                _objectColumnName;
        protected ExternalCommandData   _commandData;
        protected Document              _document;
        protected UIDocument            _uidoc;
        protected List<Element>         _selectedElements;
        protected ElementSet            _hiddenElements;
        protected Autodesk.Revit.DB.View _hiddenElementsView;
        protected Form                  _form;
        protected bool                  _dynamicSectionBoxStatus;
        protected CheckBox              _checkBoxDynamicSectionBox;
        protected BidBrowserDynamicSectionBoxCreator    _dynamicSectionBox;
        
        protected bool                  _linkedFile;
        protected int                   _x = 25;
        protected int                   _y = 25;
        protected Panel                 _panel;
        protected TableLayoutPanel      _tableLayoutPanelDynamicBox;

        public bool                     _deleteCompleted = true;

        protected bool                  _isLoaded;

        /// <summary>
        /// Parameterless constructor leaves every field unset; a subclass must call one of the Init
        /// overloads before GenerateElementSelectionFunction, or the grid, form and document
        /// references are null.
        /// </summary>
        public BidBrowserElementManager()
        {

        }

        public BidBrowserElementManager(BidBrowser formBidBrowser, string elementObjectColumnName, ExternalCommandData commandData)
        {
            _objectColumnName   = elementObjectColumnName;
            _commandData        = commandData;
            _bidBrowser         = formBidBrowser;

            // The UIDocument is built over the document active when the manager is created, so
            // selection and refresh keep acting on that document even if the user later switches
            // documents.
            _document           = _commandData.Application.ActiveUIDocument.Document;
            _uidoc              = new UIDocument(_document);

            _hiddenElements     = new ElementSet();
            // The owning form is found through the browser's parent, so the browser must already
            // be placed in a container when the manager is constructed.
            _form               = _bidBrowser.Parent.FindForm();
        }

        protected  void Init(BidBrowser formBidBrowser, string elementObjectColumnName, ExternalCommandData commandData)
        {
            _objectColumnName   = elementObjectColumnName;
            _commandData        = commandData;
            _bidBrowser         = formBidBrowser;
            _document           = _commandData.Application.ActiveUIDocument.Document;
            _uidoc              = new UIDocument(_document);
            _hiddenElements     = new ElementSet();
            _form               = _bidBrowser.Parent.FindForm();
        }

        public BidBrowserElementManager(BidBrowser formBidBrowser, string elementObjectColumnName, ExternalCommandData commandData, int dynamicSectionBoxX, int dynamicSectionBoxY)
        {
            _objectColumnName   = elementObjectColumnName;
            _commandData        = commandData;
            _bidBrowser         = formBidBrowser;
            _document           = _commandData.Application.ActiveUIDocument.Document;
            _uidoc              = new UIDocument(_document);
            _hiddenElements     = new ElementSet();
            _form               = _bidBrowser.Parent.FindForm();
            _x                  = dynamicSectionBoxX;
            _y                  = dynamicSectionBoxY;
        }

        /// <summary>
        /// Constructor which will show the checkbox for the dynamic section box in the panel
        /// </summary>
        public BidBrowserElementManager(BidBrowser formBidBrowser, string elementObjectColumnName, ExternalCommandData commandData, Panel panel)
        {
            _objectColumnName   = elementObjectColumnName;
            _commandData        = commandData;
            _bidBrowser         = formBidBrowser;
            _document           = _commandData.Application.ActiveUIDocument.Document;
            _uidoc              = new UIDocument(_document);
            _hiddenElements     = new ElementSet();
            _form               = _bidBrowser.Parent.FindForm();
            _panel              = panel;
        }

        /// <summary>
        /// Constructor which will show the checkbox for the dynamic section box in the panel of a supplied form
        /// </summary>
        public BidBrowserElementManager(Form form, BidBrowser formBidBrowser, string elementObjectColumnName, ExternalCommandData commandData, Panel panel)
        {
            _objectColumnName   = elementObjectColumnName;
            _commandData        = commandData;
            _bidBrowser         = formBidBrowser;
            _document           = _commandData.Application.ActiveUIDocument.Document;
            _uidoc              = new UIDocument(_document);
            _hiddenElements     = new ElementSet();
            // The supplied form is the one whose FormClosed event restores hidden elements and
            // resets the section box.
            _form               = form;
            _panel              = panel;
        }

        protected  void Init(BidBrowser formBidBrowser, string elementObjectColumnName, ExternalCommandData commandData, int dynamicSectionBoxX, int dynamicSectionBoxY)
        {
            _objectColumnName   = elementObjectColumnName;
            _commandData        = commandData;
            _bidBrowser         = formBidBrowser;
            _document           = _commandData.Application.ActiveUIDocument.Document;
            _uidoc              = new UIDocument(_document);
            _hiddenElements     = new ElementSet();
            _form               = _bidBrowser.Parent.FindForm();
            _x                  = dynamicSectionBoxX;
            _y                  = dynamicSectionBoxY;
        }

        /// <summary>
        /// shows checkbox
        /// </summary>
        /// <param name="visible"></param>
        public void SetDynamicSectionBoxVisible(bool visible)
        {
            // The checkbox only exists after GenerateElementSelectionFunction, so calls made
            // earlier do nothing.
            if (_checkBoxDynamicSectionBox != null)
            {
                _checkBoxDynamicSectionBox.Visible = visible;
            }
        }

        /// <summary>
        /// Setups the control and menu code that handles element selection, hiding, unhiding and isolation
        /// when the user clicks on the grid.
        /// </summary>
        public virtual void GenerateElementSelectionFunction()
        {
            // create checkbox for dynamic section box
            _checkBoxDynamicSectionBox              = new CheckBox();
            // Placement order: a supplied panel wins, then the table layout panel, and only when
            // both are null is the checkbox placed on the form at _x, _y (25, 25 unless given).
            _checkBoxDynamicSectionBox.Name         = "checkBoxDynamicSectionBox";
            _checkBoxDynamicSectionBox.Text         = Localization.GetString("checkBoxDynamicSectionBox");
            _checkBoxDynamicSectionBox.AutoSize     = true;

            // add checkbox to control or form
            if (_panel != null)
            {
                // use this when added to the form
                _panel.Controls.Add(_checkBoxDynamicSectionBox);
            }
            else if (_tableLayoutPanelDynamicBox !=  null)
            {
                // use the table layout form, when the Panel is not installed
                _checkBoxDynamicSectionBox.Anchor   = AnchorStyles.Left;
                _tableLayoutPanelDynamicBox.Controls.Add(_checkBoxDynamicSectionBox, 0,0);
            }
            else
            {
                // this uses the form
                _checkBoxDynamicSectionBox.Location = (new System.Drawing.Point(_x, _y));
                _form.Controls.Add(_checkBoxDynamicSectionBox);
            }
            _checkBoxDynamicSectionBox.BringToFront();
            // Call this method once per manager; every call adds another checkbox, another set of
            // menu items and another subscription to each grid and form event.
            _checkBoxDynamicSectionBox.CheckedChanged += new EventHandler(checkBoxDynamicSectionBox_CheckedChanged);

            // generate menu for data grid using actions that are not dependent on the element being hosted by 
            // a documents or its underlying linked types
            ToolStripMenuItem menuItemRefreshView = new ToolStripMenuItem();
            // Name doubles as the lookup key used by EnableMenuItems and DisableMenuItems, so
            // renaming an item here breaks those lookups with a null reference.
            menuItemRefreshView.Name = "menuItemRefreshView";
            menuItemRefreshView.Tag  = "menuItemRefreshView";
            menuItemRefreshView.Size = new System.Drawing.Size(203, 22);
            menuItemRefreshView.Text = Localization.GetString("menuItemRefreshView");
            _bidBrowser.GridContextMenu.Items.Add(menuItemRefreshView);
            menuItemRefreshView.Click += new System.EventHandler(miRefreshView_Click);

            ToolStripSeparator menuItemSeparator1 = new ToolStripSeparator();
            menuItemSeparator1.Size = new System.Drawing.Size(203, 6);
            menuItemSeparator1.Name = "menuItemSeparator";
            _bidBrowser.GridContextMenu.Items.Add(menuItemSeparator1);

            // generate menu for data grid using actions that are dependent on the element being hosted by 
            // a documents or its underlying linked types
            ToolStripMenuItem menuItemShowElementById = new ToolStripMenuItem();
            menuItemShowElementById.Name = "menuItemShowElementById";
            menuItemShowElementById.Tag = "menuItemShowElementById";
            menuItemShowElementById.Size = new System.Drawing.Size(203, 22);
            menuItemShowElementById.Text = Localization.GetString("menuItemShowElementById");
            _bidBrowser.GridContextMenu.Items.Add(menuItemShowElementById);
            menuItemShowElementById.Click += new System.EventHandler(miShowElementById_Click);

            ToolStripMenuItem menuItemIsolateSelectedElementsInActiveView = new ToolStripMenuItem();
            menuItemIsolateSelectedElementsInActiveView.Name = "menuItemIsolateSelectedElementsInActiveView";
            menuItemIsolateSelectedElementsInActiveView.Tag = "menuItemIsolateSelectedElementsInActiveView";
            menuItemIsolateSelectedElementsInActiveView.Size = new System.Drawing.Size(203, 22);
            menuItemIsolateSelectedElementsInActiveView.Text = Localization.GetString("menuItemIsolateSelectedElementsInActiveView");
            _bidBrowser.GridContextMenu.Items.Add(menuItemIsolateSelectedElementsInActiveView);
            menuItemIsolateSelectedElementsInActiveView.Click += new EventHandler(miIsolateSelectedElementsInActiveView_Click);

            ToolStripMenuItem menuItemUnhideHiddenElements = new ToolStripMenuItem();
            menuItemUnhideHiddenElements.Name = "menuItemUnhideHiddenElements";
            menuItemUnhideHiddenElements.Tag = "menuItemUnhideHiddenElements";
            menuItemUnhideHiddenElements.Size = new System.Drawing.Size(203, 22);
            menuItemUnhideHiddenElements.Text = Localization.GetString("menuItemUnhideHiddenElements");
            _bidBrowser.GridContextMenu.Items.Add(menuItemUnhideHiddenElements);
            menuItemUnhideHiddenElements.Click += new EventHandler(miUnhideHiddenElements_Click);

            // Selection changes in the grid drive project selection; BeforeSelectColumns and
            // AfterSelectColumns bracket column rebuilding so those changes are ignored meanwhile.
            _bidBrowser.dataGridView.SelectionChanged   += new EventHandler(dataGridView_SelectionChanged);
            _bidBrowser.BeforeSelectColumns             += new EventHandler(_bidBrowser_BeforeSelectColumns);
            _bidBrowser.AfterSelectColumns              += new EventHandler(_bidBrowser_AfterSelectColumns);
            _bidBrowser.TreeAfterSelect                 += new EventHandler(_bidBrowser_TreeAfterSelect);

            // Closing the form restores hidden elements and the section box, so the view is not
            // left isolated after the browser goes away.
            _form.FormClosed += new FormClosedEventHandler(_form_FormClosed);
            // Set last so that no selection handling runs against a half-built menu.
            _isLoaded = true;
        }

        /// <summary>
        /// occurs after selected columns are updated
        /// </summary>
        private void _bidBrowser_AfterSelectColumns(object sender, EventArgs e)
        {
            try
            {
                // Reloading here and selecting at once syncs the project with whatever rows remain
                // selected after the columns changed.
                _isLoaded = true;
                SelectElementsInProject();
            }
            catch
            { }
        }

        /// <summary>
        /// ocurs before selecting columns
        /// </summary>
        private void _bidBrowser_BeforeSelectColumns(object sender, EventArgs e)
        {
            // Suppresses SelectElementsInProject while columns are rebuilt, since the grid fires
            // many selection changes during that time.
            _isLoaded = false;
        }

        /// <summary>
        /// Occurs when the selection is changed in the grid
        /// </summary>
        private void dataGridView_SelectionChanged(object sender, EventArgs e)
        {
            try
            {
                SelectElementsInProject();
            }
            catch
            { }
        }

        /// <summary>
        /// Wrapper to select elements in the project window
        /// </summary>
        private void SelectElementsInProject()
        {
            try
            {
                // Does nothing until the manager is loaded, or while columns are being reselected.
                if (_isLoaded)
                {
                    if (_linkedFile)
                    {
                        DisableMenuItems();
                    }
                    else
                    {
                        // RetrieveSelectedRows enables the menu again anyway and only disables it
                        // for null or linked elements.
                        EnableMenuItems();
                    }

                    RetrieveSelectedRows();
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Selects the elements of the selected rows in the data grid
        /// </summary>
        private void RetrieveSelectedRows()
        {
            // The list is replaced on every call, even when _deleteCompleted is false, so callers
            // then see an empty selection.
            _selectedElements = new List<Element>();
            try
            {
                if (_deleteCompleted)
                {
                    // clear elements in the project that were already selected
                    _uidoc.Selection.Elements.Clear();

                    // get hold of the rows that the user has selected
                    IEnumerable<DataGridViewRow> selectedRows
                        = from DataGridViewCell cell in _bidBrowser.dataGridView.SelectedCells
                          select cell.OwningRow;

                    // now traverse the selected rows and get the element ids
                    EnableMenuItems();
                    // Several selected cells in one row yield that row several times; Distinct
                    // keeps each element once.
                    foreach (DataGridViewRow row in selectedRows.Distinct())
                    {
                        if (row.DataGridView.Columns.Contains(_objectColumnName))
                        {
                            // A cell may hold either an Element or an ElementInfoCS wrapper; any
                            // other value is skipped silently.
                            if (row.Cells[_objectColumnName].Value is Element)
                            {
                                _selectedElements.Add(row.Cells[_objectColumnName].Value as Element);
                            }

                            if (row.Cells[_objectColumnName].Value is ElementInfoCS)
                            {
                                _selectedElements.Add((row.Cells[_objectColumnName].Value as ElementInfoCS).Element);
                            }
                        }
                    }

                    // test if any of them is missing or a linked item.  if so, disable right click menu
                    bool selected = true;
                    foreach (Element element in _selectedElements)
                    {
                        // One null element, or a grid of linked elements, cancels selecting the
                        // whole set, not just that entry.
                        if ((null == element) ||
                            (true == _linkedFile))
                        {
                            DisableMenuItems();
                            selected = false;
                            break;
                        }
                    }

                    // attempt to select the element
                    if (selected)
                    {
                        try
                        {
                           // The final argument is false; the list may be empty, in which case the
                           // project selection stays cleared.
                           SelectionUtils.SelectElementsInDocument(_uidoc, _selectedElements, false);
                        }
                        catch
                        { }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Turns the dynamic section box on or off
        /// </summary>
        private void checkBoxDynamicSectionBox_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (null != _checkBoxDynamicSectionBox)
                {
                    if (_checkBoxDynamicSectionBox.Checked)
                    {
                        _dynamicSectionBox  = new BidBrowserDynamicSectionBoxCreator(_uidoc);
                        _dynamicSectionBoxStatus = true;
                        
                        // When creation is refused, unchecking re-enters this handler, which calls
                        // ResetSectionBox on the new creator and sets the status back to false.
                        if (_dynamicSectionBox.cantCreate)
                        {
                            _checkBoxDynamicSectionBox.Checked = false;
                        }
                    }
                    else
                    {
                        // Reached only after a prior check, so _dynamicSectionBox is not null on
                        // this path.
                        _dynamicSectionBox.ResetSectionBox();
                        _uidoc.RefreshActiveView();
                        _dynamicSectionBoxStatus = false;
                    }
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Tree view has changed state
        /// </summary>
        private void _bidBrowser_TreeAfterSelect(object sender, EventArgs e)
        {
            try
            {
                // The box is rebuilt from the grid rows each time the tree selection changes while
                // the option is on.
                if (true == _dynamicSectionBoxStatus)
                {
                    // build the section box
                    _dynamicSectionBox.BoxLevelsWithSelectedElements(_bidBrowser.dataGridView, _objectColumnName, _document);
                }
                else if (null != _dynamicSectionBox)
                {
                    // reset the section box
                    _dynamicSectionBox.ResetSectionBox();
                    _uidoc.RefreshActiveView();
                }
            }
            catch
            { }
        }
        
        /// <summary>
        /// Unhides hidden elements in the Revit project
        /// </summary>
        private void miUnhideHiddenElements_Click(object sender, EventArgs e)
        {
            try
            {
                if (_hiddenElements.Size > 0)
                {
                    UnhideHiddenElements(_hiddenElements);
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Called when the form containing the editor is closed
        /// </summary>
        public void _form_FormClosed(object sender, FormClosedEventArgs e)
        {
            try
            {
                UnhideHiddenElements(_hiddenElements);

                if (null != _dynamicSectionBox)
                {
                    _dynamicSectionBox.ResetSectionBox();
                    _uidoc.RefreshActiveView();
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Isolates selected elements in the Revit project
        /// </summary>
        private void miIsolateSelectedElementsInActiveView_Click(object sender, EventArgs e)
        {
            try
            {
                // refresh the currently selected Elements
                if (null != _selectedElements)
                {
                    // Cleared here, but RetrieveSelectedRows replaces the list anyway.
                    _selectedElements.Clear();
                }
                RetrieveSelectedRows();

                // put the existing list into an ElementSet
                ElementSet elements = new ElementSet();
                foreach (Element element in _selectedElements)
                {
                    if ((null != element) && !_linkedFile)
                    {
                        elements.Insert(element);
                    }
                }
                // An empty set hides every hideable visible element of the active view.
                InitIsolateElements(elements);

            }
            catch
            { }
        }

        /// <summary>
        /// Setups the isolation function call
        /// </summary>
        private void InitIsolateElements(ElementSet elementsToIsolate)
        {
            try
            {
                Autodesk.Revit.DB.View view = _document.ActiveView;

                // isolate the elements in the view
                IsolateElements(elementsToIsolate, view);
            }
            catch
            { }
        }

        /// <summary>
        /// Isolates elements in a view
        /// </summary>
        private void IsolateElements(ElementSet elementsToIsolate, Autodesk.Revit.DB.View view)
        {
            SubTransaction subtrans = null;
            try
            {
                // Unhide elements that were temporarily hidden
                if (_hiddenElements.Size > 0)
                {
                    UnhideHiddenElements(_hiddenElements);
                }
                _hiddenElementsView = view;

                // A SubTransaction requires an open transaction on the document; Start fails
                // otherwise and the catch below runs.
                subtrans = new SubTransaction(_document);
                if (subtrans.Start() == TransactionStatus.Started)
                {
                    // collect the visible elements of the view that are not to be isolated
                    FilteredElementCollector collector = new FilteredElementCollector(view.Document, view.Id);
                    ICollection<Element> viewElements = collector.WhereElementIsNotElementType().ToElements();
                    foreach (Element viewElement in viewElements)
                    {
                        // Only elements the view can hide and that are now visible are recorded,
                        // so unhiding later never reveals what was hidden before isolation.
                        if ((!elementsToIsolate.Contains(viewElement)) &&
                            (viewElement.CanBeHidden(view)) &&
                            (!viewElement.IsHidden(view)))
                        {
                            _hiddenElements.Insert(viewElement);
                        }
                    }

                    // hide desired elements
                    try
                    {
                        VisibilityUtilities.HideElements(view, _hiddenElements);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("ERROR: " + ex.Message);
                    }

                    // check if hidden elements were successfully hidden
                    foreach (Element element in _hiddenElements.Cast<Element>().ToList())
                    {
                        // Elements that stayed visible are dropped so the unhide list matches what
                        // this action really hid.
                        if (!element.IsHidden(view))
                        {
                            _hiddenElements.Erase(element);
                        }
                    }

                    // filter any elements that may already be hidden
                    foreach (Element element in elementsToIsolate.Cast<Element>().ToList())
                    {
                        if ((null != element) && element.IsHidden(view))
                        {
                            elementsToIsolate.Erase(element);
                        }
                    }
                }
                // Commit runs even when Start failed, which throws into the catch below.
                subtrans.Commit();
                _document.Regenerate();
                _uidoc.RefreshActiveView();
            }
            catch
            {
                // subtrans is null if the SubTransaction constructor threw, so GetStatus would
                // throw from inside this catch.
                if (subtrans.GetStatus() == TransactionStatus.Started)
                {
                    subtrans.RollBack();
                }
            }
        }
        /// <summary>
        /// Shows the selected elements in the Revit project
        /// </summary>
        private void miShowElementById_Click(object sender, EventArgs e)
        { 
            try
            {
                // refresh the currently selected Elements
                RetrieveSelectedRows();

                // put the existing list into an ElementSet
                ElementSet elements = new ElementSet();
                foreach (Element element in _selectedElements)
                {
                    if ((null != element) && !_linkedFile)
                    {
                        elements.Insert(element);
                    }
                }

                // Hide the form before doing the zoom/pan
                _form.Hide();

                // show the selected elements in Revit, using the ActiveUIDocument
                _commandData.Application.ActiveUIDocument.ShowElements(elements);
            }
            catch
            { }
        }

        /// <summary>
        /// Refreshes the active view
        /// </summary>
        private void miRefreshView_Click(object sender, EventArgs e)
        {
            try
            {
                _uidoc.RefreshActiveView();
            }
            catch
            { }
        }

        /// <summary>
        /// unhides Element objects in the Revit project
        /// </summary>
        /// <param name="elements"></param>
        private void UnhideHiddenElements(ElementSet elements)
        {
            SubTransaction subtrans = null;
            try
            {
                // unhide the items that are temporarily hidden
                if (elements.Size > 0)
                {
                    subtrans = new SubTransaction(_document);
                    if (subtrans.Start() == TransactionStatus.Started)
                    {
                        foreach (Element element in elements)
                        {
                            // Elements are unhidden one at a time, so one already-visible or
                            // deleted element does not stop the rest.
                            if ((null != element) && element.IsHidden(_hiddenElementsView))
                            {
                                ElementSet unhideElement = new ElementSet();
                                unhideElement.Insert(element);
                                VisibilityUtilities.UnHideElements(_hiddenElementsView, unhideElement);
                            }
                        }

                        // get a clean slate for the next action
                        elements.Clear();

                        // commit the current subtransaction
                        subtrans.Commit();

                        // regen the doc
                        _document.Regenerate();
                        _uidoc.RefreshActiveView();
                    }
                }
            }
            catch
            {
                if (subtrans.GetStatus() == TransactionStatus.Started)
                {
                    subtrans.RollBack();
                }
            }
        }

        /// <summary>
        /// Disables menu items that depend on selected element
        /// </summary>
        public void DisableMenuItems()
        {
            // Refresh is disabled too, although it does not depend on the selection.
            _bidBrowser.GridContextMenu.Items["menuItemRefreshView"].Enabled = false;
            _bidBrowser.GridContextMenu.Items["menuItemShowElementById"].Enabled = false;
            _bidBrowser.GridContextMenu.Items["menuItemIsolateSelectedElementsInActiveView"].Enabled = false;
            _bidBrowser.GridContextMenu.Items["menuItemUnhideHiddenElements"].Enabled = false;
        }

        /// <summary>
        /// Used to mark that the data grid contains elements which reside in linked models
        /// </summary>
        /// <param name="yes"></param>
        public void LinkedFile(bool yes)
        {
            // Set before loading rows from linked models; while true, selection, show and isolate
            // skip every element.
            if (true == yes)
            {
                _linkedFile = true;
            }
            else
            {
                _linkedFile = false;
            }
        }

        /// <summary>
        /// Re enables menu items that depend on selected element
        /// </summary>
        public void EnableMenuItems()
        {
            _bidBrowser.GridContextMenu.Items["menuItemRefreshView"].Enabled = true;
            _bidBrowser.GridContextMenu.Items["menuItemShowElementById"].Enabled = true;
            _bidBrowser.GridContextMenu.Items["menuItemIsolateSelectedElementsInActiveView"].Enabled = true;
            _bidBrowser.GridContextMenu.Items["menuItemUnhideHiddenElements"].Enabled = true;
        }
    }
}
