/*
 * Connects a grid browser to the active Revit document. It adds a dynamic section box check box
 * and four context menu items, and copies the grid's selected rows into the document selection.
 * Each row's cell in the configured object column holds an Element or an ElementInfoCS; the
 * element goes into _selectedElements and then into the UIDocument selection.
 * GenerateElementSelectionFunction must run after construction to create the controls and hook the
 * events, and _isLoaded stops selection syncing between the browser's before and after column
 * selection events. Isolating hides the other hideable elements of the active view in a
 * sub-transaction and records them in _hiddenElements, so they can be unhidden later, including
 * when the form closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Panel = System.Windows.Forms.Panel;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
	public class BidBrowserElementManagerCompact
	{
		protected BidBrowser _bidBrowser;
		/// <summary>
		/// Name of the grid column whose cells hold each row's Element or ElementInfoCS.
		/// </summary>
		protected string _objectColumnName;
		protected ExternalCommandData _commandData;
		protected Document _document;
		protected UIDocument _uidoc;
		/// <summary>
		/// Elements from the selected rows, rebuilt by RetrieveSelectedRows; null until it first
		/// runs.
		/// </summary>
		protected List<Element> _selectedElements;
		/// <summary>
		/// Elements hidden by the last isolate, kept so UnhideHiddenElements can restore them in
		/// _hiddenElementsView.
		/// </summary>
		protected ElementSet _hiddenElements;
		/// <summary>
		/// View the elements in _hiddenElements were hidden in; unhiding uses this view, not
		/// whatever view is active later.
		/// </summary>
		protected Autodesk.Revit.DB.View _hiddenElementsView;
		protected Form _form;


		/// <summary>
		/// Check box location on the form, used only when no panel is given.
		/// </summary>
		protected int _x = 25;

		protected int _y = 25;
		/// <summary>
		/// True while the check box is checked, so tree selections re-box the section box instead
		/// of resetting it.
		/// </summary>
		protected bool _dynamicSectionBoxStatus;
		protected CheckBox _checkBoxDynamicSectionBox;
		protected BidBrowserDynamicSectionBoxCreator _dynamicSectionBox;

		/// <summary>
		/// Set through LinkedFile; while true, the menu items are disabled and no element reaches
		/// the document selection.
		/// </summary>
		protected bool _linkedFile = false;
		protected Panel _panel;
		/// <summary>
		/// Gates SelectElementsInProject; set once the controls exist and cleared while the
		/// browser's columns are being chosen.
		/// </summary>
		protected bool _isLoaded = false;

		/// <summary>
		/// Leaves every reference field null, so a subclass must call an Init overload before
		/// GenerateElementSelectionFunction.
		/// </summary>
		public BidBrowserElementManagerCompact()
		{

		}

		public BidBrowserElementManagerCompact(BidBrowser formBidBrowser, String elementObjectColumnName, ExternalCommandData commandData)
		{
			this._objectColumnName = elementObjectColumnName;
			this._commandData = commandData;
			this._bidBrowser = formBidBrowser;
			this._document = this._commandData.Application.ActiveUIDocument.Document;
			_uidoc = new UIDocument(_document);
			this._hiddenElements = new ElementSet();
			// The host form is looked up from the browser's parent, so the browser must already
			// sit inside a control on a form.
			this._form = _bidBrowser.Parent.FindForm();

		}

		/// <summary>
		/// Same setup as the matching constructor, for subclasses built with the parameterless
		/// constructor.
		/// </summary>
		protected void Init(BidBrowser formBidBrowser, String elementObjectColumnName, ExternalCommandData commandData)
		{
			this._objectColumnName = elementObjectColumnName;
			this._commandData = commandData;
			this._bidBrowser = formBidBrowser;
			this._document = this._commandData.Application.ActiveUIDocument.Document;
			_uidoc = new UIDocument(_document);
			this._hiddenElements = new ElementSet();
			this._form = _bidBrowser.Parent.FindForm();
		}

		public BidBrowserElementManagerCompact(BidBrowser formBidBrowser, String elementObjectColumnName, ExternalCommandData commandData, int dynamicSectionBoxX, int dynamicSectionBoxY)
		{
			this._objectColumnName = elementObjectColumnName;
			this._commandData = commandData;
			this._bidBrowser = formBidBrowser;
			this._document = this._commandData.Application.ActiveUIDocument.Document;
			_uidoc = new UIDocument(_document);
			this._hiddenElements = new ElementSet();
			this._form = _bidBrowser.Parent.FindForm();
			this._x = dynamicSectionBoxX;
			this._y = dynamicSectionBoxY;
		}

		/// <summary>
		/// With a panel, the check box is added to the panel and the _x/_y position is not used.
		/// </summary>
		public BidBrowserElementManagerCompact(BidBrowser formBidBrowser, String elementObjectColumnName, ExternalCommandData commandData, Panel panel)
		{
			this._objectColumnName = elementObjectColumnName;
			this._commandData = commandData;
			this._bidBrowser = formBidBrowser;
			this._document = this._commandData.Application.ActiveUIDocument.Document;
			_uidoc = new UIDocument(_document);
			this._hiddenElements = new ElementSet();
			this._form = _bidBrowser.Parent.FindForm();
			this._panel = panel;
		}

        /// <summary>
        /// Takes the host form directly instead of finding it from the browser's parent.
        /// </summary>
        public BidBrowserElementManagerCompact(Form form, BidBrowser formBidBrowser, String elementObjectColumnName, Autodesk.Revit.UI.ExternalCommandData commandData, Panel panel)
        {
            this._objectColumnName = elementObjectColumnName;
            this._commandData = commandData;
            this._bidBrowser = formBidBrowser;
            this._document = this._commandData.Application.ActiveUIDocument.Document;
            _uidoc = new UIDocument(_document);
            this._hiddenElements = new ElementSet();
            this._form = form;
            this._panel = panel;
        }

		protected void Init(BidBrowser formBidBrowser, String elementObjectColumnName, ExternalCommandData commandData, int dynamicSectionBoxX, int dynamicSectionBoxY)
		{
			this._objectColumnName = elementObjectColumnName;
			this._commandData = commandData;
			this._bidBrowser = formBidBrowser;
			this._document = this._commandData.Application.ActiveUIDocument.Document;
			_uidoc = new UIDocument(_document);
			this._hiddenElements = new ElementSet();
			this._form = _bidBrowser.Parent.FindForm();
			this._x = dynamicSectionBoxX;
			this._y = dynamicSectionBoxY;
		}

		/// <summary>
		/// Creates the check box and menu items and subscribes to grid, browser and form events;
		/// call it once, because calling it again adds duplicate items and handlers.
		/// </summary>
		public virtual void GenerateElementSelectionFunction()
		{
			_checkBoxDynamicSectionBox = new CheckBox();
			_checkBoxDynamicSectionBox.Name = "checkBoxDynamicSectionBox";
			_checkBoxDynamicSectionBox.Text = Ac.Mui.Localization.GetString("checkBoxDynamicSectionBox");
			_checkBoxDynamicSectionBox.AutoSize = true;

			// In a panel the check box follows the panel's layout; on the form it is placed at
			// (_x, _y).
			if (_panel != null)
			{
				_panel.Controls.Add(_checkBoxDynamicSectionBox);
			}
			else
			{
				_checkBoxDynamicSectionBox.Location = new System.Drawing.Point(_x, _y);
				_form.Controls.Add(_checkBoxDynamicSectionBox);
			}
			_checkBoxDynamicSectionBox.BringToFront();
			_checkBoxDynamicSectionBox.CheckedChanged += new System.EventHandler(checkBoxDynamicSectionBox_CheckedChanged);

			ToolStripMenuItem miRefreshView = new ToolStripMenuItem();
			miRefreshView.Name = "miRefreshView";
			// DisableMenuItems and EnableMenuItems find items by these names, so a renamed item
			// breaks those lookups.
			miRefreshView.Tag = miRefreshView.Name;
			miRefreshView.Size = new System.Drawing.Size(203, 22);
			miRefreshView.Text = "Refresh View";
			this._bidBrowser.GridContextMenu.Items.Add(miRefreshView);
			miRefreshView.Click += new EventHandler(miRefreshView_Click);

			ToolStripSeparator miSeparator = new ToolStripSeparator();
			miSeparator.Size = new System.Drawing.Size(203, 6);
			miSeparator.Name = "miSeparator";
			this._bidBrowser.GridContextMenu.Items.Add(miSeparator);

			ToolStripMenuItem miShowElementById = new ToolStripMenuItem();
			miShowElementById.Name = "miShowElementById";
			miShowElementById.Tag = miShowElementById.Name;
			miShowElementById.Size = new System.Drawing.Size(203, 22);
			miShowElementById.Text = "Show Element By ID";
			this._bidBrowser.GridContextMenu.Items.Add(miShowElementById);
			miShowElementById.Click += new EventHandler(miShowElementById_Click);

			ToolStripMenuItem miIsolateSelectedElementsInActiveView = new ToolStripMenuItem();
			miIsolateSelectedElementsInActiveView.Name = "miIsolateSelectedElementsInActiveView";
			miIsolateSelectedElementsInActiveView.Tag = miIsolateSelectedElementsInActiveView.Name;
			miIsolateSelectedElementsInActiveView.Size = new System.Drawing.Size(203, 22);
			miIsolateSelectedElementsInActiveView.Text = "Isolate Selected Elements In Active View";
			this._bidBrowser.GridContextMenu.Items.Add(miIsolateSelectedElementsInActiveView);
			miIsolateSelectedElementsInActiveView.Click += new EventHandler(miIsolateSelectedElementsInActiveView_Click);

			ToolStripMenuItem miUnhideHiddenElements = new ToolStripMenuItem();
			miUnhideHiddenElements.Name = "miUnhideHiddenElements";
			miUnhideHiddenElements.Tag = miUnhideHiddenElements.Name;
			miUnhideHiddenElements.Size = new System.Drawing.Size(203, 22);
			miUnhideHiddenElements.Text = "Unhide Hidden Elements";
			this._bidBrowser.GridContextMenu.Items.Add(miUnhideHiddenElements);
			miUnhideHiddenElements.Click += new EventHandler(miUnhideHiddenElements_Click);

			_bidBrowser.dataGridView.SelectionChanged += new EventHandler(dataGridView_SelectionChanged);
			_bidBrowser.BeforeSelectColumns += new EventHandler(_bidBrowser_BeforeSelectColumns);
			_bidBrowser.AfterSelectColumns += new EventHandler(_bidBrowser_AfterSelectColumns);
			_bidBrowser.TreeAfterSelect += new EventHandler(_bidBrowser_TreeAfterSelect);
			// Closing the form unhides isolated elements and resets any section box.
			_form.FormClosed += new FormClosedEventHandler(_form_FormClosed);
			_isLoaded = true;

		}

		/// <summary>
		/// Selection syncing resumes after the column change and runs once right away, so Revit
		/// matches the grid again.
		/// </summary>
		void _bidBrowser_AfterSelectColumns(object sender, EventArgs e)
		{
			_isLoaded = true;
			SelectElementsInProject();
		}

		void _bidBrowser_BeforeSelectColumns(object sender, EventArgs e)
		{
			_isLoaded = false;
		}

		void dataGridView_SelectionChanged(object sender, EventArgs e)
		{
			SelectElementsInProject();
		}

		/// <summary>
		/// Sets the menu state for the linked-file flag, then mirrors the selected rows, but only
		/// while _isLoaded is true.
		/// </summary>
		private void SelectElementsInProject()
		{
			if (_isLoaded)
			{
				if (_linkedFile)
				{
					DisableMenuItems();
				}
				else
				{
					EnableMenuItems();
				}

				RetrieveSelectedRows();
			}

		}

		/// <summary>
		/// Rebuilds _selectedElements from the selected grid rows and replaces the Revit selection
		/// with them.
		/// </summary>
		private void RetrieveSelectedRows()
		{
			_selectedElements = new List<Element>();

			// The Revit selection is cleared first, so afterwards it holds only the current rows'
			// elements.
			_uidoc.Selection.Elements.Clear();

			// Rows are taken from the selected cells and de-duplicated; for example, three
			// selected cells spread over two rows give two rows.
			var selectedRows = _bidBrowser.dataGridView.SelectedCells.Cast<DataGridViewCell>().Select(cell => cell.OwningRow).Distinct();
			// The items are enabled here and disabled below if an entry is null or the file is
			// linked.
			EnableMenuItems();
			foreach (DataGridViewRow row in selectedRows)
			{
				if (row.DataGridView.Columns.Contains(_objectColumnName))
				{
					if (row.Cells[_objectColumnName].Value is Element)
					{
						_selectedElements.Add(row.Cells[_objectColumnName].Value as Element);
					}

					if (row.Cells[_objectColumnName].Value is ElementInfoCS)
					{
						_selectedElements.Add(((ElementInfoCS)row.Cells[_objectColumnName].Value).Element);
					}
				}
			}

			// The loop stops at the first null entry. For example, [A, null, B] leaves only A
			// selected and the menu items disabled.
			foreach (Element element in _selectedElements)
			{
				if ((element == null) || _linkedFile)
				{
					DisableMenuItems();
					break;
				}

				if (element != null && !_linkedFile)
				{
					_uidoc.Selection.Elements.Add(element);
				}
			}
		}

		/// <summary>
		/// If the creator reports cantCreate, unchecking the box fires this handler again, and the
		/// else branch resets the box it just made.
		/// </summary>
		private void checkBoxDynamicSectionBox_CheckedChanged(object sender, EventArgs e)
		{
			if (_checkBoxDynamicSectionBox != null)
			{
				if (_checkBoxDynamicSectionBox.Checked == true)
				{
					_dynamicSectionBox = new BidBrowserDynamicSectionBoxCreator(_uidoc);
					_dynamicSectionBoxStatus = true;
					if (_dynamicSectionBox.cantCreate) _checkBoxDynamicSectionBox.Checked = false;
				}
				else
				{
					_dynamicSectionBox.ResetSectionBox();
					_uidoc.RefreshActiveView();
					_dynamicSectionBoxStatus = false;
				}
			}
		}

		/// <summary>
		/// After a tree selection, the section box is fitted to the grid's elements, or reset if
		/// dynamic boxing is off.
		/// </summary>
		private void _bidBrowser_TreeAfterSelect(object sender, EventArgs e)
		{
			if (_dynamicSectionBoxStatus)
			{
				_dynamicSectionBox.BoxLevelsWithSelectedElements(_bidBrowser.dataGridView, _objectColumnName, _document);
			}
			else
			{
				if (_dynamicSectionBox != null)
				{
					_dynamicSectionBox.ResetSectionBox();
					_uidoc.RefreshActiveView();
				}
			}
		}

		private void miUnhideHiddenElements_Click(object sender, EventArgs e)
		{
			// Runs only when an isolate has left hidden elements.
			if (_hiddenElements.Size > 0)
			{
				UnhideHiddenElements(_hiddenElements);
			}
		}

		private void _form_FormClosed(object sender, FormClosedEventArgs e)
		{
			UnhideHiddenElements(_hiddenElements);
			if (_dynamicSectionBox != null)
			{
				_dynamicSectionBox.ResetSectionBox();
				_uidoc.RefreshActiveView();
			}
		}

		/// <summary>
		/// Rows are read again, so isolation uses the selection at the time of the click.
		/// </summary>
		private void miIsolateSelectedElementsInActiveView_Click(object sender, EventArgs e)
		{
			if (_selectedElements != null) _selectedElements.Clear();
			RetrieveSelectedRows();
			ElementSet elementsToIsolate = new ElementSet();

			foreach (Element element in _selectedElements)
			{
				if (element != null && !_linkedFile)
				{
					elementsToIsolate.Insert(element);
				}
			}

			InitIsolateElements(elementsToIsolate);
		}

		private void InitIsolateElements(ElementSet elementsToIsolate)
		{
			Autodesk.Revit.DB.View view = _document.ActiveView;
			IsolateElements(elementsToIsolate, view);
		}

		private void IsolateElements(ElementSet elementsToIsolate, Autodesk.Revit.DB.View view)
		{
			// The previous isolation is undone first, so only one set of elements is hidden at a
			// time.
			if (_hiddenElements.Size > 0)
			{
				UnhideHiddenElements(_hiddenElements);
			}
			_hiddenElementsView = view;

			SubTransaction t = new SubTransaction(_document);
			if (t.Start() == TransactionStatus.Started)
			{
				// Collects the non-type elements in the view, scoped by the view's id.
				FilteredElementCollector collector = new FilteredElementCollector(view.Document, view.Id);
				ICollection<Element> elements = collector.WhereElementIsNotElementType().ToElements();
				foreach (Element element in elements)
				{
					if (!elementsToIsolate.Contains(element))
					{
						if (element.CanBeHidden(view))
						{
							if (!element.IsHidden(view))
							{
								_hiddenElements.Insert(element);
							}
						}
					}
				}

				try
				{
					Utilities.VisibilityUtilities.HideElements(view, _hiddenElements);
				}
				catch (Exception ex)
				{
					MessageBox.Show("ERROR: " + ex.Message);
				}
				// Entries that are still visible after the hide call are dropped, so
				// _hiddenElements lists only what was actually hidden and an unhide restores just
				// those.
				foreach (Element element in _hiddenElements.Cast<Element>().ToList())
				{
					if (element.IsHidden(view) == false)
					{
						_hiddenElements.Erase(element);
					}
				}

				foreach (Element element in elementsToIsolate.Cast<Element>().ToList())
				{
					if (element != null && element.IsHidden(view) == false)
					{
						elementsToIsolate.Erase(element);
					}
				}
			}

			// The sub-transaction is committed, then the document is regenerated and the view
			// refreshed so the change shows.
			t.Commit();
			_document.Regenerate();
			_uidoc.RefreshActiveView();
		}

		private void miShowElementById_Click(object sender, EventArgs e)
		{
			RetrieveSelectedRows();
			ElementSet elementSet = new ElementSet();

			foreach (Element element in _selectedElements)
			{
				if (element != null && !_linkedFile)
				{
					elementSet.Insert(element);
				}
			}

			// The form is hidden before ShowElements takes the user to the elements.
			_form.Hide();
			_commandData.Application.ActiveUIDocument.ShowElements(elementSet);
		}

		private void miRefreshView_Click(object sender, EventArgs e)
		{
			_uidoc.RefreshActiveView();
		}

		/// <summary>
		/// Unhides the given elements in the view they were hidden in and empties the set.
		/// </summary>
		private void UnhideHiddenElements(ElementSet elements)
		{
			if (elements.Size > 0)
			{
				SubTransaction t = new SubTransaction(_document);
				if (t.Start() == TransactionStatus.Started)
				{
					foreach (Element element in elements)
					{
						// Each element still hidden in _hiddenElementsView is unhidden on its own
						// one-element set; elements already visible are skipped.
						if (element != null)
							if (element.IsHidden(_hiddenElementsView))
							{
								ElementSet setOfElements = new ElementSet();
								setOfElements.Insert(element);
								PelreLia.Revit.BID.ExtentionsLC.Utilities.VisibilityUtilities.UnHideElements(_hiddenElementsView, setOfElements);
							}
					}
					// Clears the passed set, which is _hiddenElements at every call site here,
					// whether or not each unhide happened, so the next isolate starts empty.
					elements.Clear();

					t.Commit();
					_document.Regenerate();
					_uidoc.RefreshActiveView();
				}
			}

		}

		/// <summary>
		/// Looks the four items up by name, so GenerateElementSelectionFunction must have added
		/// them first.
		/// </summary>
		public void DisableMenuItems()
		{
			_bidBrowser.GridContextMenu.Items["miRefreshView"].Enabled = false;
			_bidBrowser.GridContextMenu.Items["miShowElementById"].Enabled = false;
			_bidBrowser.GridContextMenu.Items["miIsolateSelectedElementsInActiveView"].Enabled = false;
			_bidBrowser.GridContextMenu.Items["miUnhideHiddenElements"].Enabled = false;
		}

		/// <summary>
		/// Takes effect at the next selection sync or menu action, not at once.
		/// </summary>
		public void LinkedFile(bool yes)
		{
			if (yes)
			{
				_linkedFile = true;
			}
			else
			{
				_linkedFile = false;
			}
		}

		/// <summary>
		/// Like DisableMenuItems, this needs the named items to exist already.
		/// </summary>
		public void EnableMenuItems()
		{
			_bidBrowser.GridContextMenu.Items["miRefreshView"].Enabled = true;
			_bidBrowser.GridContextMenu.Items["miShowElementById"].Enabled = true;
			_bidBrowser.GridContextMenu.Items["miIsolateSelectedElementsInActiveView"].Enabled = true;
			_bidBrowser.GridContextMenu.Items["miUnhideHiddenElements"].Enabled = true;
		}
	}
}
