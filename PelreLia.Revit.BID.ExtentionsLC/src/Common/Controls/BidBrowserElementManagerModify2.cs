/*
 * Links a grid-and-tree browser control to the active Revit document. Grid rows the user selects
 * are turned into Revit elements and selected in the model. A context menu lets the user refresh
 * the view, show, isolate or unhide those elements, and a checkbox turns on a section box that
 * follows the selection. GenerateElementSelectionFunction must run after construction: it builds
 * the checkbox and menu items, attaches the event handlers and sets _isLoaded so grid events take
 * effect. Elements hidden by isolation, and the view they were hidden in, are kept in fields so a
 * later unhide or closing the form can restore them.
 */
#region Namespaces
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;

using Autodesk.Revit.DB;
using Panel = System.Windows.Forms.Panel;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using Autodesk.Revit.UI.Selection;

#endregion

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{

	public class BidBrowserElementManagerModify2
	{
		#region Attributes

		/// <summary>
		/// Browser whose grid, tree, context menu and column-selection events this class hooks
		/// into.
		/// </summary>
		protected BidBrowserModify2 _bidBrowser;
		/// <summary>
		/// Grid column whose cells hold Element or ElementInfoCS values; rows of a grid without
		/// this column contribute nothing.
		/// </summary>
		protected string _objectColumnName;
		protected ExternalCommandData _commandData;
		protected Autodesk.Revit.DB.Document _document;
		/// <summary>
		/// Built from _document rather than read from ActiveUIDocument.
		/// </summary>
		protected Autodesk.Revit.UI.UIDocument _uidoc;
		/// <summary>
		/// Elements resolved from the current grid selection; RetrieveSelectedRows replaces this
		/// list each time it runs.
		/// </summary>
		protected List<Element> _selectedElements;
		/// <summary>
		/// Elements hidden by IsolateElements; UnhideHiddenElements empties it after restoring
		/// them.
		/// </summary>
		protected ElementSet _hiddenElements;
		/// <summary>
		/// View in which _hiddenElements were hidden; UnhideHiddenElements works in this view, so
		/// it must be set before any unhide.
		/// </summary>
		protected Autodesk.Revit.DB.View _hiddenElementsView;


		/// <summary>
		/// Host form; its FormClosed event decides whether hidden elements and the section box are
		/// restored.
		/// </summary>
		protected Form _form;
		/// <summary>
		/// True while the section box is active; the tree and element selection handlers fit or
		/// reset the box according to it.
		/// </summary>
		protected bool _dynamicSectionBoxStatus = false;

		protected CheckBox _checkBoxDynamicSectionBox;
		public CheckBox CheckBoxDynamicSectionBox { get { return _checkBoxDynamicSectionBox; } }
		protected BidBrowserDynamicSectionBoxCreator _dynamicSectionBox;

		/// <summary>
		/// Set through LinkedFile; while true the menu items are disabled and no elements are
		/// selected, shown or isolated.
		/// </summary>
		protected bool _linkedFile = false;
		/// <summary>
		/// Checkbox position, used only when no panel is given.
		/// </summary>
		protected int _x = 25;
		protected int _y = 25;

		/// <summary>
		/// While false, RetrieveSelectedRows and _bidBrowser_ElementAfterSelect do nothing.
		/// </summary>
		public bool _deleteCompleted = true;
		#endregion

		protected Panel _panel;

        /// <summary>
        /// Gate for SelectElementsInProject; it is false between BeforeSelectColumns and
        /// AfterSelectColumns, so grid events raised while columns change are ignored.
        /// </summary>
        public bool _isLoaded = false;

        #region Methods
        /// <summary>
        /// Checkbox state keyed by ConfigAppDomain.GetComponentName(); static, so it is shared by
        /// all instances.
        /// </summary>
        static Dictionary<string, bool> _dynCheckboxpersistance;
		/// <summary>
		/// Created on first access, so callers never see null.
		/// </summary>
		static public Dictionary<string, bool> DynCheckboxpersistance
		{
			get
			{
				if (_dynCheckboxpersistance == null)
				{
					_dynCheckboxpersistance = new Dictionary<string, bool>();
				}
				return _dynCheckboxpersistance;
			}
		}
		private string checkStateSavingCode = "DynamicSectionBoxChecked";
		/// <summary>
		/// Restores the saved checkbox state, but only a stored true changes the checkbox; a stored
		/// false or a missing key leaves it as it is. Setting Checked raises CheckedChanged, which
		/// runs CreateDynamicSectionBox. The checkbox must already exist, which is why
		/// GenerateElementSelectionFunction calls this last; any exception, such as a null
		/// checkbox, is swallowed.
		/// </summary>
		public void GetDynamicSectionBoxSessionValue()
		{
			try
			{
				bool boolValue = false;
				string vCode = ConfigAppDomain.GetComponentName();
				if (DynCheckboxpersistance.ContainsKey(vCode))
				{
					boolValue = DynCheckboxpersistance[vCode];
				}
				if (boolValue)
				{
					CheckBoxDynamicSectionBox.Checked = boolValue;
				}
			}
			catch { }
		}
		/// <summary>
		/// True whenever an entry exists for the component name, whatever value it holds.
		/// </summary>
		public bool IsDynamicSectionBoxSessionValueAvailable()
		{
			try
			{
				string vCode = ConfigAppDomain.GetComponentName();
				if (DynCheckboxpersistance.ContainsKey(vCode))
				{
					return true;
				}
			}
			catch { }
			return false;
		}
		/// <summary>
		/// Stores the current checkbox state under the component name, overwriting any earlier
		/// value; _form_FormClosed calls it when the form closes with OK.
		/// </summary>
		public void SetDynamicSectionBoxSessionValue()
		{
			try
			{
				string vCode = ConfigAppDomain.GetComponentName();
				if (DynCheckboxpersistance.ContainsKey(vCode))
				{
					DynCheckboxpersistance[vCode] = CheckBoxDynamicSectionBox.Checked;
				}
				else
				{
					DynCheckboxpersistance.Add(vCode, CheckBoxDynamicSectionBox.Checked);
				}
			}
			catch { }
		}
		/// <summary>
		/// Takes the document from the active UI document and the host form from the browser's
		/// parent. No panel is set, so the checkbox later goes on the form at the default 25,25.
		/// </summary>
		public BidBrowserElementManagerModify2(BidBrowserModify2 formBidBrowser, string elementObjectColumnName, ExternalCommandData commandData)
		{
			_objectColumnName = elementObjectColumnName;
			_commandData = commandData;
			_bidBrowser = formBidBrowser;
			_document = _commandData.Application.ActiveUIDocument.Document;
			_uidoc = new Autodesk.Revit.UI.UIDocument(_document);
			_hiddenElements = new ElementSet();
			_form = this._bidBrowser.Parent.FindForm();

		}

		/// <summary>
		/// Repeats the first constructor's setup, for use by derived classes.
		/// </summary>
		protected void Init(BidBrowserModify2 formBidBrowser, string elementObjectColumnName, ExternalCommandData commandData)
		{
			_objectColumnName = elementObjectColumnName;
			_commandData = commandData;
			_bidBrowser = formBidBrowser;
			_document = _commandData.Application.ActiveUIDocument.Document;
			_uidoc = new Autodesk.Revit.UI.UIDocument(_document);
			_hiddenElements = new ElementSet();
			_form = this._bidBrowser.Parent.FindForm();
		}

		/// <summary>
		/// Like the first constructor, but with the checkbox position used when it is placed on the
		/// form.
		/// </summary>
		public BidBrowserElementManagerModify2(BidBrowserModify2 formBidBrowser, string elementObjectColumnName, ExternalCommandData commandData, int dynamicSectionBoxX, int dynamicSectionBoxY)
		{
			_objectColumnName = elementObjectColumnName;
			_commandData = commandData;
			_bidBrowser = formBidBrowser;
			_document = _commandData.Application.ActiveUIDocument.Document;
			_uidoc = new Autodesk.Revit.UI.UIDocument(_document);
			_hiddenElements = new ElementSet();
			_form = this._bidBrowser.Parent.FindForm();
			_x = dynamicSectionBoxX;
			_y = dynamicSectionBoxY;
		}

		/// <summary>
		/// With a panel, GenerateElementSelectionFunction adds the checkbox to the panel and
		/// ignores _x and _y.
		/// </summary>
		public BidBrowserElementManagerModify2(BidBrowserModify2 formBidBrowser, string elementObjectColumnName, ExternalCommandData commandData, Panel panel)
		{
			_objectColumnName = elementObjectColumnName;
			_commandData = commandData;
			_bidBrowser = formBidBrowser;
			_document = _commandData.Application.ActiveUIDocument.Document;
			_uidoc = new Autodesk.Revit.UI.UIDocument(_document);
			_hiddenElements = new ElementSet();
			_form = this._bidBrowser.Parent.FindForm();
			_panel = panel;
		}
		/// <summary>
		/// Takes the host form directly instead of searching up from the browser's parent.
		/// </summary>
		public BidBrowserElementManagerModify2(Form form,BidBrowserModify2 formBidBrowser, string elementObjectColumnName, ExternalCommandData commandData, Panel panel)
		{
			_objectColumnName = elementObjectColumnName;
			_commandData = commandData;
			_bidBrowser = formBidBrowser;
			_document = _commandData.Application.ActiveUIDocument.Document;
			_uidoc = new Autodesk.Revit.UI.UIDocument(_document);
			_hiddenElements = new ElementSet();
			_form = form;
			_panel = panel;
		}

		/// <summary>
		/// Repeats the coordinate constructor's setup, for derived classes.
		/// </summary>
		protected void Init(BidBrowserModify2 formBidBrowser, string elementObjectColumnName, ExternalCommandData commandData, int dynamicSectionBoxX, int dynamicSectionBoxY)
		{
			_objectColumnName = elementObjectColumnName;
			_commandData = commandData;
			_bidBrowser = formBidBrowser;
			_document = _commandData.Application.ActiveUIDocument.Document;
			_uidoc = new Autodesk.Revit.UI.UIDocument(_document);
			_hiddenElements = new ElementSet();
			_form = this._bidBrowser.Parent.FindForm();
			_x = dynamicSectionBoxX;
			_y = dynamicSectionBoxY;
		}

		/// <summary>
		/// Builds the checkbox and four context-menu items and attaches the grid, column, tree and
		/// form handlers. The items' Name values are the keys that EnableMenuItems and
		/// DisableMenuItems look up, so those methods only work after this has run. The
		/// CheckedChanged handler is attached before the saved state is restored, so a restored
		/// check creates the section box straight away.
		/// </summary>
		public virtual void GenerateElementSelectionFunction()
		{
			_checkBoxDynamicSectionBox = new System.Windows.Forms.CheckBox();
			_checkBoxDynamicSectionBox.Name = "checkBoxDynamicSectionBox";
			_checkBoxDynamicSectionBox.Text = Ac.Mui.Localization.GetString("checkBoxDynamicSectionBox");
			_checkBoxDynamicSectionBox.AutoSize = true;

			// A panel takes precedence over the form, and no location is set in that case.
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
			_checkBoxDynamicSectionBox.CheckedChanged += new EventHandler(checkBoxDynamicSectionBox_CheckedChanged);

			ToolStripSeparator separator = new ToolStripSeparator();
			separator.Size = new System.Drawing.Size(203, 6);
			separator.Name = "miSeparator";
			// The separator keeps these items apart from whatever the browser's menu already
			// holds.
			_bidBrowser.GridContextMenu.Items.Add(separator);

			ToolStripMenuItem miRefreshView = new ToolStripMenuItem();
			miRefreshView.Name = "menuItemRefreshView";
			miRefreshView.Tag = "menuItemRefreshView";
			miRefreshView.Size = new System.Drawing.Size(203, 22);
			miRefreshView.Text = Ac.Mui.Localization.GetString("menuItemRefreshView");
			_bidBrowser.GridContextMenu.Items.Add(miRefreshView);
			miRefreshView.Click += new System.EventHandler(miRefreshView_Click);

			ToolStripMenuItem miShowElementById = new ToolStripMenuItem();
			miShowElementById.Name = "menuItemShowElementById";
			miShowElementById.Tag = "menuItemShowElementById";
			miShowElementById.Size = new System.Drawing.Size(203, 22);
			miShowElementById.Text = Ac.Mui.Localization.GetString("menuItemShowElementById");
			_bidBrowser.GridContextMenu.Items.Add(miShowElementById);
			miShowElementById.Click += new EventHandler(miShowElementById_Click);

			ToolStripMenuItem miIsolateSelectedElementsInActiveView = new ToolStripMenuItem();
			miIsolateSelectedElementsInActiveView.Name = "menuItemIsolateSelectedElementsInActiveView";
			miIsolateSelectedElementsInActiveView.Tag = "menuItemIsolateSelectedElementsInActiveView";
			miIsolateSelectedElementsInActiveView.Size = new System.Drawing.Size(203, 22);
			miIsolateSelectedElementsInActiveView.Text = Ac.Mui.Localization.GetString("menuItemIsolateSelectedElementsInActiveView");
			_bidBrowser.GridContextMenu.Items.Add(miIsolateSelectedElementsInActiveView);
			miIsolateSelectedElementsInActiveView.Click += new EventHandler(miIsolateSelectedElementsInActiveView_Click);

			ToolStripMenuItem miUnhideHiddenElements = new ToolStripMenuItem();
			miUnhideHiddenElements.Name = "menuItemUnhideHiddenElements";
			miUnhideHiddenElements.Tag = "menuItemUnhideHiddenElements";
			miUnhideHiddenElements.Size = new System.Drawing.Size(203, 22);
			miUnhideHiddenElements.Text = Ac.Mui.Localization.GetString("menuItemUnhideHiddenElements");
			_bidBrowser.GridContextMenu.Items.Add(miUnhideHiddenElements);
			miUnhideHiddenElements.Click += new EventHandler(miUnhideHiddenElements_Click);

			// After this, changes to the grid selection are pushed into the Revit selection.
			_bidBrowser.dataGridView.SelectionChanged += new EventHandler(dataGridView_SelectionChanged);
			_bidBrowser.BeforeSelectColumns += new EventHandler(_bidBrowser_BeforeSelectColumns);
			_bidBrowser.AfterSelectColumns += new EventHandler(_bidBrowser_AfterSelectColumns);

			this._bidBrowser.TreeAfterSelect += new EventHandler(_bidBrowser_TreeAfterSelect);
			// Closing the form decides whether isolation and the section box are kept or undone.
			_form.FormClosed += new FormClosedEventHandler(_form_FormClosed);
			this._isLoaded = true;
			GetDynamicSectionBoxSessionValue();
		}

		/// <summary>
		/// Turns syncing back on after a column change and reselects whatever rows are now
		/// selected.
		/// </summary>
		public void _bidBrowser_AfterSelectColumns(object sender, EventArgs e)
		{
			try
			{
				this._isLoaded = true;
				SelectElementsInProject(false);
			}
			catch { }
		}

		private void _bidBrowser_BeforeSelectColumns(object sender, EventArgs e)
		{
			this._isLoaded = false;
		}

		private void dataGridView_SelectionChanged(object sender, EventArgs e)
		{
			try
			{
				SelectElementsInProject(false);

			}
			catch { }
		}

		/// <summary>
		/// Sets the menu state from the linked-file flag, then syncs the selection; the active view
		/// is refreshed only when refresh is true.
		/// </summary>
		public void SelectElementsInProject(bool refresh = false)
		{
			try
			{
				if (this._isLoaded)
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

					if (refresh && _uidoc != null)
					{
						_uidoc.RefreshActiveView();
					}
				}
			}
			catch { }
		}

		/// <summary>
		/// Maps the selected cells to distinct rows; three cells spread over two rows give two
		/// rows. The Revit selection is cleared first. Linked elements, and ElementInfoCS values
		/// that are read-only or have no Element, are skipped and disable the menu items. The
		/// remaining elements are checked for validity and passed to
		/// SelectionUtils.SelectElementsInDocument.
		/// </summary>
		public virtual void RetrieveSelectedRows()
		{
			_selectedElements = new List<Element>();

			try
			{
				if (_deleteCompleted)
				{
					_selectedElements = new List<Element>();

					_uidoc.Selection.Elements.Clear();
					var cells = _bidBrowser.dataGridView.SelectedCells.Cast<DataGridViewCell>();
					var rows = cells.Select(cell => cell.OwningRow).Distinct();



					// Enabled first, so only a linked or unusable row can leave the menu disabled.
					EnableMenuItems();
					bool linkedObj = false;
					foreach (DataGridViewRow row in rows)
					{
						if (row.DataGridView.Columns.Contains(_objectColumnName))
						{
							if (row.Cells[_objectColumnName].Value is Element)
							{
								var el = row.Cells[_objectColumnName].Value as Element;
								if (!ElementInfoCS.IsElementLinked(el, _uidoc))
								{
									_selectedElements.Add(el);
								}
								else
								{

									linkedObj = true;
								}
							}

							// Both checks run on the same cell, and a value is handled by
							// whichever type it matches.
							if (row.Cells[_objectColumnName].Value is ElementInfoCS)
							{
								ElementInfoCS elementInfo = (ElementInfoCS)row.Cells[_objectColumnName].Value;
								if (!elementInfo.ReadOnly)
								{
									var el = elementInfo.Element;
									if (el != null)
									{
										_selectedElements.Add(elementInfo.Element);
									}
									else
									{
										linkedObj = true;
									}
								}
								else
								{
									linkedObj = true;
								}
							}
						}

						// linkedObj is never reset inside the loop, so once one row sets it, the
						// menu is disabled again after every later row.
						if (linkedObj)
						{
							DisableMenuItems();
						}
					}

					List<Element> ss = new List<Element>();
					foreach (var element in _selectedElements)
					{
						// When _linkedFile is set, the loop stops at the first element, so ss
						// stays empty and nothing is selected.
						if (element == null || this._linkedFile)
						{
							DisableMenuItems();
							break;
						}
						else if (element != null && !this._linkedFile)
						{
							bool stillExist = true;
							try
							{
								// Reading Id is used as a probe: if it throws, the element is
								// treated as no longer valid and left out.
								var ssddas = element.Id;
							}
							catch
							{
								stillExist = false;
							}

							if (stillExist)
							{
								ss.Add(element);
							}

						}
					}

					try
					{
						// With no valid elements the Revit selection simply stays cleared from the
						// step above.
						if (ss != null && ss.Count > 0)
						{

							SelectionUtils.SelectElementsInDocument(_uidoc, ss, false);
							ss = null;
							try
							{
								_uidoc.RefreshActiveView();
							}
							catch { }
						}
					}
					catch { }
				}
			}
			catch { }
		}

		public virtual void checkBoxDynamicSectionBox_CheckedChanged(object sender, EventArgs e)
		{
			CreateDynamicSectionBox();
		}
		/// <summary>
		/// When checked, creates a new section box creator for the document. If the creator reports
		/// cantCreate, or the tree has no nodes, the box is unchecked. Unchecking raises
		/// CheckedChanged again, and that nested call runs the else branch, which resets the box.
		/// When unchecked, the box is reset, the view refreshed and the status cleared.
		/// </summary>
		public virtual void CreateDynamicSectionBox()
		{
			try
			{
				if (_checkBoxDynamicSectionBox != null)
				{
					if (_checkBoxDynamicSectionBox.Checked)
					{
						_dynamicSectionBox = new BidBrowserDynamicSectionBoxCreator(_uidoc);
						if(_dynamicSectionBox.cantCreate == true)
                        {
							CheckBoxDynamicSectionBox.Checked = false;
                        }
						try
						{
							if (_bidBrowser != null && _bidBrowser.TreeView != null && _bidBrowser.TreeView.Nodes != null && _bidBrowser.TreeView.Nodes.Count == 0)
							{
								_checkBoxDynamicSectionBox.Checked = false;
							}
						}
						catch { }
						// The status follows the checkbox, so if it was unchecked just above the
						// status set false by the recursive CheckedChanged call is kept.
						_dynamicSectionBoxStatus = _checkBoxDynamicSectionBox.Checked;
					}
					else
					{
						_dynamicSectionBox.ResetSectionBox();

						_uidoc.RefreshActiveView();
						_dynamicSectionBoxStatus = false;
					}
				}
			}
			catch { }
		}

		/// <summary>
		/// When the box is active, fits it to the elements in the grid; otherwise resets any
		/// existing box to its previous state.
		/// </summary>
		public virtual void _bidBrowser_TreeAfterSelect(object sender, EventArgs e)
		{
			try
			{
				if (_dynamicSectionBoxStatus)
				{

					_dynamicSectionBox.BoxLevelsWithSelectedElements(_bidBrowser.dataGridView, _objectColumnName, _document);
				}
				else if (_dynamicSectionBox != null)
				{
					_dynamicSectionBox.ResetSectionBox();

					_uidoc.RefreshActiveView();
				}
			}
			catch { }

		}

		/// <summary>
		/// Fits the section box to the given elements, after removing linked ones. RemoveAll
		/// changes the caller's list in place. Nothing happens while _deleteCompleted is false.
		/// </summary>
		public virtual void _bidBrowser_ElementAfterSelect(List<Element> elements)
		{
			try
			{
				if (_dynamicSectionBoxStatus)
				{
					if (_deleteCompleted)
					{

						try
						{
							elements.RemoveAll(x => ElementInfoCS.IsElementLinked(x, _uidoc));
						}
						catch { }

						_dynamicSectionBox.BoxLevelsWithSelectedElement222(elements, _document);
					}
				}
				else if (_dynamicSectionBox != null)
				{
					_dynamicSectionBox.ResetSectionBox();

					_uidoc.RefreshActiveView();
				}
			}
			catch { }
		}



		/// <summary>
		/// Does nothing here; derived classes can override it.
		/// </summary>
		public virtual void _bidBrowser_ElementAfterSelectCutOpeningLinked(Element linkedElement, Element host, XYZ point, Level level = null)
		{
		}

		private void miUnhideHiddenElements_Click(object sender, EventArgs e)
		{
			UnhideHiddenElemens();
		}
		/// <summary>
		/// Unhides only when an isolation left something hidden.
		/// </summary>
		public void UnhideHiddenElemens()
		{
			try
			{
				if (_hiddenElements.Size > 0)
				{
					UnhideHiddenElements(_hiddenElements);
				}
			}
			catch { }
		}

		/// <summary>
		/// Only an OK close with the checkbox checked keeps isolation and the section box. An OK
		/// close also saves the checkbox state. Any other result, an unchecked box, or a sender
		/// that is not a Form (the exception is caught) leaves unhide true, so hidden elements are
		/// restored and the box is reset.
		/// </summary>
		public virtual void _form_FormClosed(object sender, FormClosedEventArgs e)
		{
			bool unhide = true;
			try
			{
				if ((sender as Form).DialogResult == DialogResult.OK)
				{
					try
					{
						this.SetDynamicSectionBoxSessionValue();
					}
					catch { }
					unhide = !this.CheckBoxDynamicSectionBox.Checked;
				}
			}
			catch { }

			try
			{
				if (unhide)
				{
					UnhideHiddenElements(_hiddenElements);
					if (_dynamicSectionBox != null)
					{
						_dynamicSectionBox.ResetSectionBox();
						_uidoc.RefreshActiveView();
					}
				}
			}
			catch { }
		}

		public virtual void miIsolateSelectedElementsInActiveView_Click(Object sender, EventArgs e)
		{
			IsoleteSelectedElementsInDataGrid();
		}
		/// <summary>
		/// Clears the old list, re-reads the grid selection, and isolates the resulting elements in
		/// the active view.
		/// </summary>
		public void IsoleteSelectedElementsInDataGrid()
		{
			try
			{
				if(_selectedElements != null)
				{
					_selectedElements.Clear();
				}

				RetrieveSelectedRows();
				ElementSet elementsToIsolate = new ElementSet();
				foreach (Element element in _selectedElements)
				{
					if (element != null && !this._linkedFile)
					{
						elementsToIsolate.Insert(element);
					}
				}

				InitIsolateElements(elementsToIsolate);
			}
			catch { }
		}

		public virtual void InitIsolateElements(ElementSet elementsToIsolate)
		{
			try
			{
				Autodesk.Revit.DB.View v = _document.ActiveView;
				IsolateElements(elementsToIsolate, v);
			}
			catch { }
		}

		/// <summary>
		/// Restores any earlier isolation first, so only one isolated set exists at a time, then
		/// records the view. Every non-type element in the view that is not in the target set, can
		/// be hidden and is not already hidden is added to _hiddenElements. For example, 10
		/// elements with 2 chosen and 1 unhideable give 7 to hide.
		/// </summary>
		public virtual  void IsolateElements(ElementSet elementsToIsolate,
								  Autodesk.Revit.DB.View view)
		{
			Autodesk.Revit.DB.SubTransaction trans = null;
			try
			{
				if (_hiddenElements.Size > 0)
				{
					UnhideHiddenElements(_hiddenElements);
				}
				_hiddenElementsView = view;

				// A Revit SubTransaction only starts inside a Transaction already open on the
				// document, so the caller must have one open.
				trans = new Autodesk.Revit.DB.SubTransaction(_document);

				if (trans.Start() == Autodesk.Revit.DB.TransactionStatus.Started)
				{
					FilteredElementCollector workingView =
						new FilteredElementCollector(
						  view.Document, view.Id);

					ICollection<Element> elementsInView =
					  workingView.WhereElementIsNotElementType().ToElements();

					foreach (Element current in elementsInView)
					{
						if (!elementsToIsolate.Contains(current)
						  && current.CanBeHidden(view)
						  && !current.IsHidden(view))
						{
							_hiddenElements.Insert(current);
						}
					}

					try
					{
						// If hiding fails, the message is shown and the pruning steps below still
						// run.
						VisibilityUtilities.HideElements(view, _hiddenElements);
					}
					catch(Exception ex)
					{
						System.Windows.Forms.MessageBox.Show("ERROR: " + ex.Message);
					}
					//Remove any excluded elements that Revit didn't let us hide
					foreach (Element current in _hiddenElements.Cast<Element>().ToList())
					{
						if (!current.IsHidden(view))
						{
							_hiddenElements.Erase(current);
						}
					}

					//Remove any elements that are not hidden
					foreach (Element current in elementsToIsolate.Cast<Element>().ToList())
					{
						// The loop runs over a copy, so erasing from elementsToIsolate is safe;
						// the same applies to the _hiddenElements loop above.
						if (current != null && !current.IsHidden(view))
						{
							elementsToIsolate.Erase(current);
						}
					}
				}

				// Regenerating and refreshing makes the new visibility appear in the view.
				trans.Commit();
				_document.Regenerate();

				_uidoc.RefreshActiveView();
			}
			catch
			{
				// Any failure after the start undoes the partial hide.
				if (trans.GetStatus() == Autodesk.Revit.DB.TransactionStatus.Started)
				{
					trans.RollBack();
				}
			}
		}

		public virtual void miShowElementById_Click(Object sender, EventArgs e)
		{
			ShowElement();
		}
		/// <summary>
		/// Re-reads the grid selection and asks Revit to bring those elements into view. In a
		/// linked file, or with nothing selected, an empty set is passed.
		/// </summary>
		public virtual void ShowElement()
		{
			try
			{
				RetrieveSelectedRows();

				ElementSet elementsToIsolate = new ElementSet();
				foreach (Element element in _selectedElements)
				{
					if (element != null && !this._linkedFile)
					{
						elementsToIsolate.Insert(element);
					}
				}

				UIApplication uiapp = _commandData.Application;
				uiapp.ActiveUIDocument.ShowElements(elementsToIsolate);
			}
			catch { }
		}

		private void miRefreshView_Click(object sender, EventArgs e)
		{
			try
			{
				_uidoc.RefreshActiveView();
			}
            catch { }
		}

		/// <summary>
		/// Unhides, one at a time and in _hiddenElementsView, only those elements that are still
		/// hidden there. An empty set opens no transaction.
		/// </summary>
		public virtual void UnhideHiddenElements(ElementSet elements)
		{
			Autodesk.Revit.DB.SubTransaction trans = null;
			try
			{
				if (elements.Size > 0)
				{
					trans = new Autodesk.Revit.DB.SubTransaction(_document);

					if (trans.Start() == Autodesk.Revit.DB.TransactionStatus.Started)
					{
						foreach (Element current in elements)
						{
							if (current != null)
							{
								if (current.IsHidden(_hiddenElementsView))
								{
									ElementSet set = new ElementSet();
									set.Insert(current);
									VisibilityUtilities.UnHideElements(_hiddenElementsView, set);
								}
							}
						}

						// The set is emptied once every element has been visited, including ones
						// that were not hidden in that view, so a later unhide has nothing
						// left to undo.
						elements.Clear();
						trans.Commit();
						_document.Regenerate();

						_uidoc.RefreshActiveView();
					}
				}
			}
			catch
			{
				if (trans.GetStatus() == Autodesk.Revit.DB.TransactionStatus.Started)
				{
					trans.RollBack();
				}
			}
		}

		/// <summary>
		/// Items are found by the names given in GenerateElementSelectionFunction; before that runs
		/// the lookup returns null and this throws.
		/// </summary>
		public void DisableMenuItems()
		{
			_bidBrowser.GridContextMenu.Items["menuItemRefreshView"].Enabled = false;
			_bidBrowser.GridContextMenu.Items["menuItemShowElementById"].Enabled = false;
			_bidBrowser.GridContextMenu.Items["menuItemIsolateSelectedElementsInActiveView"].Enabled = false;
			_bidBrowser.GridContextMenu.Items["menuItemUnhideHiddenElements"].Enabled = false;
		}

		/// <summary>
		/// Only sets the flag; it takes effect on the next selection sync or menu action.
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

		public void EnableMenuItems()
		{
			_bidBrowser.GridContextMenu.Items["menuItemRefreshView"].Enabled = true;
			_bidBrowser.GridContextMenu.Items["menuItemShowElementById"].Enabled = true;
			_bidBrowser.GridContextMenu.Items["menuItemIsolateSelectedElementsInActiveView"].Enabled = true;
			_bidBrowser.GridContextMenu.Items["menuItemUnhideHiddenElements"].Enabled = true;
		}

		/// <summary>
		/// Turns on selection syncing without building the checkbox, menu items or handlers.
		/// </summary>
		public void GenerateMenuDl()
		{
			_isLoaded = true;
		}

		#endregion
	}
}
