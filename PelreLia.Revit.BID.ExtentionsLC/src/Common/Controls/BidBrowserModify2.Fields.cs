using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataSerializations;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2.Controllers;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify3.Interfaces;
using PelreLia.Revit.BID.ExtentionsLC.Common.EventHandlers;
using PelreLia.Revit.BID.ExtentionsLC.Common.Openings;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
    /// <summary>
    /// The state of the browser that its other pieces share: the source table and its tree, the
    /// document it was opened on, the grouping filter, and the handlers behind its events.
    /// </summary>
    public partial class BidBrowserModify2
    {
        public delegate void ListOfObjectsEventHandler(object sender, ListOfObjectsEventArgs e);
        public delegate void SortDataEventHandler(object sender, BidBrowserSortDataEventArgs e);

        // Handlers behind the events declared in the other pieces.
        private EventHandler _dataSourceChanged;
        private EventHandler _treeAfterSelect;
        private EventHandler _dataUpdate;
        private DataRowChangeEventHandler _rowDeleted;
        private EventHandler _beforeSelectColumns;
        private EventHandler _afterSelectColumns;
        private EventHandler _rowCountChanged;
        private EventHandler _afterDeletedAllOfSelected;
        private EventHandler _beforeDelete;
        private EventHandler _afterDelete;
        private ListOfObjectsEventHandler _setRowFilterEvent;
        private SortDataEventHandler _sortDataEvent;

        public event EventHandler BeforeConfigure;
        public event EventHandler AfterConfigure;
        public event EventHandler AfterConfigureQuantity;

        public ExternalCommandData _commandData;
        public Document _document;
        public UIDocument _uidoc;
        public BidBrowserControler _controler;
        public DataTable _dataTable;
        private List<string> _visibleColumns;
        private List<ElementInfoCS> _elements;
        private List<Document> _allDocuments;

        private PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataSerializations.ElementFilter _filter;
        private ElementFilterSelected _filterSelected;
        public List<string> _groupFields;

        /// <summary>
        /// Each leaf node of the tree with the source rows filed under it.
        /// </summary>
        public Dictionary<TreeNode, List<DataRow>> _treeRows;
        /// <summary>
        /// Rows of the table bound to the grid, each with its row of _dataTable.
        /// </summary>
        private Dictionary<DataRow, DataRow> _newOldRows;
        private Dictionary<string, int> _columnsWidths;

        public ITreeViewController treeViewController;
        public IDislapayDataTable _displayDTController;
        public ParameterDataManager ParameterData;
        private OpeningsProjectInfoPersistence _openingsPersistance;
        public List<LinkedDocumentInformation> SelectedLinkedDocumentInformationData;

        /// <summary>
        /// Interference check: each checked element with the elements it meets, and the space of
        /// each element id.
        /// </summary>
        public Dictionary<Element, List<Element>> ElementsDictionary;
        public Dictionary<int, int> elementSpaceDictionary;
        public PelreLia.Revit.BID.ExtentionsLC.Common.InterferenceCheck.WithTable.I_InterferenceRun InterferenceRunManager;
        public PelreLia.Revit.BID.ExtentionsLC.Common.InterferenceCheck.WithTable.I_InterferenceRun InterferenceRunManagerTable;

        /// <summary>
        /// Openings: element to joined element (ElementID, JoinsToElementID) and the extra data of
        /// each row, both keyed by unique id.
        /// </summary>
        public DataTable ElementRelations;
        public DataTable AdditionalInfo;

        private CheckBox _checkBoxInverseTreeDependence;
        private static Dictionary<string, bool> _selectedClashDepenedence;

        /// <summary>
        /// Replaces the Change Value dialog when set.
        /// </summary>
        public Action<DataGridView> changeValueCustom;
        /// <summary>
        /// Chooses which of the deleted rows' elements are deleted from the model.
        /// </summary>
        public Func<ElementSet, ElementSet> FilterElementsForDelete;

        public bool initTransaction4Modless = false;
        public bool SortTreeView = false;
        public bool SelectAllRowsAfterTreeViewSelectionChanged = false;
        protected bool ConfigureGroupingOK;
        private bool SelectingAllRows = false;
        private bool DataSettingsStarted = false;
        private bool _resetRowFilterGrid = false;
        private bool sorted = false;
        private List<DataGridViewCell> selected;
    }
}
