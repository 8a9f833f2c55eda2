/*
 * A category picker dialog. On load it asks ModifyElementsCategories.ChooseCategory for candidate
 * categories, optionally narrows them to CategoryIds, sorts them and lists them in the inherited
 * grid, or cancels itself when none remain. The OK button copies the chosen rows into
 * _selectedCategories and closes with DialogResult.OK. The caller then reads GetSelectedCategories
 * or CategoryElements; the latter turns the selection into ElementInfoCS items, taken either from
 * Elements or from every document DocumentManager returns. Window position and size persist in
 * static fields between openings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.BID;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Forms
{
    public class SelectCategoryModify2 : FormShowData
    {
        private System.ComponentModel.IContainer components;
        #region Fields

        /// <summary>
        /// Set only by the two overloads that take a flag; the grid's MultiSelect setting follows
        /// it.
        /// </summary>
        protected bool _multiSelect;
        protected ExternalCommandData _commandData;
        protected Document _dbDocument;
        protected Dictionary<string, Category> _categories;
        protected Dictionary<string, Category> _selectedCategories;
        /// <summary>
        /// ChooseCategory fills this through ref, but GetAllCategories then replaces it with an
        /// empty list. Only a list assigned through Elements afterwards makes CategoryElements use
        /// the picked-elements path.
        /// </summary>
        private List<Element> _elements;
        protected List<ElementInfoCS> _categoryElements;
        private List<Document> _allDocuments;
        private string _categoryName;
        /// <summary>
        /// Optional filter of category id integers, compared with Category.Id.IntegerValue in
        /// GetAllCategories; null or empty means no filtering.
        /// </summary>
        public HashSet<int> CategoryIds;

        #endregion

        #region  Static Fields

        /// <summary>
        /// Shared by every instance, so the next dialog reopens where the last one closed. A zero
        /// locationX means nothing has been saved yet.
        /// </summary>
        private static int locationX;
        private static int locationY;
        private static int height;
        private static int width;

        #endregion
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
            this.SuspendLayout();
            // 
            // SelectCategoryModify2
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(495, 352);
            this.Name = "SelectCategoryModify2";
            this.Text = "SelectCategoryModify2";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SelectCategoryModify2_FormClosing);
            this.Load += new System.EventHandler(this.SelectCategoryModify2_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        /// <summary>
        /// Lets a caller supply picked elements after the dialog closes, so CategoryElements
        /// filters them instead of searching the documents.
        /// </summary>
        public List<Element> Elements
        {
            get { return _elements; }
            set { _elements = value; }
        }
        /// <summary>
        /// Each read appends to _categoryElements, which btOK_Click resets to a new list. With
        /// Elements non-empty it filters those elements; otherwise it collects instances of the
        /// selected categories from all documents.
        /// </summary>
        public List<ElementInfoCS> CategoryElements
        {
            get
            {
                if ((_elements != null) && (_elements.Count > 0))
                {
                    GetCategoryElementsFromPickedElements();
                    return _categoryElements;
                }
                GetCategoryElements();
                return _categoryElements;
            }
        }
        #region Constructor
        /// <summary>
        /// _multiSelect is still false when this runs, so grid multiselect is always switched off
        /// here. The flag-taking overloads chain through this and turn it back on afterwards.
        /// </summary>
        private SelectCategoryModify2()
        {
            InitializeComponent();

            if (!DesignMode)
            {
                Text = Ac.Mui.Localization.GetString("SelectCategoryForm");

                if (!_multiSelect)
                {
                    dataGrid.MultiSelect = false;
                }
            }
        }

        /// <summary>
        /// Along with the overload below, this is the only constructor that sets _commandData,
        /// which GetAllCategories passes to ChooseCategory.
        /// </summary>
        public SelectCategoryModify2(ExternalCommandData commandData)
            : this()
        {
            _commandData = commandData;
            _dbDocument = _commandData.Application.ActiveUIDocument.Document;
        }
        public SelectCategoryModify2(Document document)
            :this()
        {
            _dbDocument = document;

        }
        public SelectCategoryModify2(Document document, bool multiSelect)
            :this(document)
        {
            _multiSelect = multiSelect;
            if (_multiSelect)
            {
                dataGrid.MultiSelect = true;
            }
        }
        public SelectCategoryModify2(ExternalCommandData commandData, bool multiSelect)
            : this()
        {
            _commandData = commandData;
            _dbDocument = _commandData.Application.ActiveUIDocument.Document;
            _multiSelect = multiSelect;

            if (_multiSelect)
            {
                dataGrid.MultiSelect = true;
            }
        }
        #endregion

        /// <summary>
        /// Null until OK is pressed with at least one row selected; maps category name to Category.
        /// </summary>
        public Dictionary<string, Category> GetSelectedCategories()
        {
            return _selectedCategories;
        }
        /// <summary>
        /// Hook for derived forms, called last in Load after the grid is filled and the window is
        /// positioned.
        /// </summary>
        protected virtual void SetDefaultItems()
        {
        }
        public virtual void GetAllCategories()
        {
            _allDocuments = DocumentManager.GetAllDocuments(_dbDocument);
            _categories = new Dictionary<string, Category>();
            _elements = new List<Element>();
            // The elements ChooseCategory returns through ref are dropped on the next line.
            _categories = ModifyElementsCategories.ChooseCategory(_commandData, ref _elements);
            _elements = new List<Element>();
            // Example: if ChooseCategory returns three categories and only one of their ids is in
            // CategoryIds, the list shrinks to that one. If none match, the user is told which ids
            // were expected and the list is emptied, so Load cancels the dialog.
            if (_categories != null && _categories.Count > 0 && CategoryIds != null && CategoryIds.Count > 0)
            {
                Dictionary<string, Category> specialCategories = new Dictionary<string, Category>();
                foreach (var item in _categories)
                {
                    if (item.Value != null && item.Value.Id != null && CategoryIds.Contains(item.Value.Id.IntegerValue))
                    {
                        specialCategories.Add(item.Key, item.Value);
                    }
                }
                if (specialCategories != null && specialCategories.Count > 0)
                {
                    _categories.Clear();
                    _categories = specialCategories;
                }
                else
                {
                    string categories = string.Empty;
                    foreach (var item in CategoryIds)
                    {
                        // Each id is cast to BuiltInCategory only to print its enum name in the
                        // message.
                        BuiltInCategory category = (BuiltInCategory)item;
                        categories += " - " + category.ToString() + "\n";
                    }

                    MessageBox.Show(string.Format(Ac.Mui.Localization.GetString("messageMissingCategories"), categories), Ac.Mui.Localization.GetString("messageBoxCaptionMessage"),
                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    _categories.Clear();
                }
            }
            if (_categories != null && _categories.Count > 0)
            {
                // Keys are ordered by name; the grid's DataView sorts by the same text again.
                _categories = _categories.OrderBy(kv => kv.Key).ToDictionary((k) => k.Key, (k) => k.Value);
            }
        }

        protected void PopulateCategoryList(Dictionary<string, Category> categories)
        {
            if (categories != null)
            {
                // The hidden-value column keeps the Category object, which btOK_Click reads back
                // by the column name "CategoryElement". The second column holds the display name.
                DataTable table = new DataTable();
                table.Columns.Add("CategoryElement", typeof(Category));
                table.Columns.Add("Category");

                table.DefaultView.Sort = "Category";
                foreach (var cat in categories)
                {
                    table.Rows.Add(cat.Value, cat.Key);
                }
                dataGrid.DataSource = table.DefaultView;

                dataGrid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;

                InitalizeDataGrid(new bool[] { false, true }, new int[] { 10, 300 },
                                  new string[] { "CategoryElement", Ac.Mui.Localization.GetString("globalCaptionCategory") }, true);
                // Applied after InitalizeDataGrid, so this width is the one that takes effect.
                Width = 300;
            }
        }
        protected void SetPosition()
        {
            // Example: the first opening has locationX 0, so the form appears at (100, 100) with
            // its designer size. Later openings restore the saved position and size.
            if (locationX != 0)
            {
                Location = new System.Drawing.Point(locationX, locationY);
                Size = new System.Drawing.Size(width, height);
            }
            else
            {
                Location = new System.Drawing.Point(100, 100);
            }
        }

        protected virtual void SelectCategoryModify2_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Saved on every close, including the cancel raised from Load.
            locationX = Location.X;
            locationY = Location.Y;

            height = Height;
            width = Width;
        }

        protected virtual void SelectCategoryModify2_Load(object sender, EventArgs e)
        {
            // Runs in this order: load categories, fill the grid or cancel, position the window,
            // then the derived-form hook.
            GetAllCategories();
            if (_categories != null && _categories.Count>0)
            {
                PopulateCategoryList(_categories);
            }
            else
            {
                // Closing from inside Load still lets the rest of this handler run before the form
                // goes away.
                DialogResult = DialogResult.Cancel;
                Close();
            }
            SetPosition();
            SetDefaultItems();
        }
        protected override void btOK_Click(object sender, EventArgs e)
        {
            // Rows are read only when _categories is non-empty and _elements is not null;
            // otherwise the click does nothing and the dialog stays open.
            DataGridViewSelectedRowCollection selectedRows = dataGrid.SelectedRows;
            if (selectedRows != null)
            {
                _categoryElements = new List<ElementInfoCS>();
                _selectedCategories = new Dictionary<string, Category>();
                Category cat = null;
                if (_categories != null && _categories.Count > 0 && _elements != null)
                {
                    foreach (DataGridViewRow row in selectedRows)
                    {
                        try
                        {
                            // A row whose cell does not hold a Category throws on cat.Name, and a
                            // duplicate name throws on Add. Both are swallowed, so that row is
                            // skipped. _categoryName ends up with the last row handled.
                            cat = row.Cells["CategoryElement"].Value as Category;
                            var selectedCategory = new KeyValuePair<string, Category>(cat.Name, cat);
                            if (_multiSelect)
                            {
                                _categoryName = selectedCategory.Key;
                                _selectedCategories.Add(selectedCategory.Key, selectedCategory.Value);
                            }
                            else
                            {
                                _categoryName = selectedCategory.Key;
                                _selectedCategories.Add(selectedCategory.Key, selectedCategory.Value);
                            }
                            DialogResult = DialogResult.OK;
                            Close();
                        }
                        catch
                        {
                        }

                    }
                }
            }
        }


        /// <summary>
        /// Collects every non-type instance of one category from each document. Elements from
        /// documents whose PathName differs from the active document's are marked ReadOnly.
        /// </summary>
        private void SetCategoryElements(KeyValuePair<string, Category> category)
        {
            // The document is resolved from _dbDocument first, and from the command data only when
            // no document was given.
            if (_dbDocument != null)
            {
                _allDocuments = DocumentManager.GetAllDocuments(_dbDocument);
            }
            else if (_commandData != null)
            {
                _allDocuments = DocumentManager.GetAllDocuments(_commandData.Application.ActiveUIDocument.Document);
            }

            if (_allDocuments != null)
            {
                foreach (var doc in _allDocuments)
                {
                    FilteredElementCollector collector = new FilteredElementCollector(doc);
                    foreach (var item in collector.OfCategoryId(category.Value.Id).WhereElementIsNotElementType())
                    {
                        var currentElement = new ElementInfoCS(item, true);
                        if (_commandData.Application.ActiveUIDocument.Document.PathName != doc.PathName)
                        {
                            currentElement.ReadOnly = true;
                        }

                        _categoryElements.Add(currentElement);
                    }
                }
            }
        }
        private void GetCategoryElements()
        {
            if (_categoryElements == null)
            {
                _categoryElements = new List<ElementInfoCS>();
            }
            if (_dbDocument != null)
            {
                _allDocuments = DocumentManager.GetAllDocuments(_dbDocument);
            }
            else if (_commandData != null)
            {
                _allDocuments = DocumentManager.GetAllDocuments(_commandData.Application.ActiveUIDocument.Document);
            }

            // Both loops are needed: each selected category is searched in each document, so the
            // result is grouped by category, then by document.
            if (_allDocuments != null && _selectedCategories != null)
            {
                foreach (var cat in _selectedCategories)
                {
                    foreach (var doc in _allDocuments)
                    {
                        FilteredElementCollector collector = new FilteredElementCollector(doc);
                        foreach (var item in collector.OfCategoryId(cat.Value.Id).WhereElementIsNotElementType())
                        {
                            var currentElement = new ElementInfoCS(item, true);
                            // The reference document is _dbDocument if set, otherwise the active
                            // UI document. Matching PathName keeps an element editable.
                            if ((_dbDocument ?? _commandData.Application.ActiveUIDocument.Document).PathName != doc.PathName)
                            {
                                currentElement.ReadOnly = true;
                            }

                            _categoryElements.Add(currentElement);
                        }
                    }

                }
            }
        }
        /// <summary>
        /// Filters the caller-supplied elements by category id equality. These are never marked
        /// ReadOnly, because no document comparison is made.
        /// </summary>
        private void GetCategoryElementsFromPickedElements()
        {
            if (_categoryElements == null)
            {
                _categoryElements = new List<ElementInfoCS>();
            }

            if (_selectedCategories != null)
            {
                IEnumerable<Element> collection;
                foreach (var kvp in _selectedCategories)
                {
                    collection = from elem in _elements
                                 where elem.Category.Id == kvp.Value.Id
                                 select elem;

                    foreach (var item in collection)
                    {
                        var currentElement = new ElementInfoCS(item, true);
                        _categoryElements.Add(currentElement);
                    }
                }

            }
        }
    }
}
