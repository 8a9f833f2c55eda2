using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataSerializations;
using ElementFilter = PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataSerializations.ElementFilter;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
    /// <summary>
    /// The element browser of the BidBrowser generation: the given elements as a table in a
    /// BidBrowser (grouped tree and grid), the columns chosen by the user ("Select Parameters",
    /// kept in a settings file), and the dynamic section box and selection commands of
    /// BidBrowserElementManager in the panel above.
    /// </summary>
    public partial class ElementBrowser : UserControl
    {
        public ExternalCommandData commandData;
        public ElementInfoControler controler;
        public Dictionary<string, ParameterInfo> allParameters;
        public Dictionary<string, ParameterInfo> commonParameters;
        public HashSet<string> hiddenColumns;
        /// <summary>
        /// The columns shown; null shows every column.
        /// </summary>
        public List<string> selectedParameters;

        private string _parametersFileName;
        private DataTable _dataTable;
        private List<ElementInfoCS> _allElements;
        private BidBrowserElementManager _bem;

        public ElementBrowser()
        {
            InitializeComponent();
        }

        /// <summary>
        /// parametersFileName is the settings file of the shown columns.
        /// </summary>
        public void Init(string parametersFileName)
        {
            _parametersFileName = parametersFileName;
            if (controler == null)
            {
                controler = new ElementInfoControler();
            }
            bidBrowser.GenericButton.Visible = true;
            bidBrowser.GenericButton.Text = Ac.Mui.Localization.GetString("globalCaptionSelectParameters");
            bidBrowser.GenericButton.Click += new EventHandler(GenericButton_Click);
            bidBrowser.DataSourceChanged += new EventHandler(DataGridView_DataSourceChanged);
            bidBrowser.DataGridView.CellFormatting += new DataGridViewCellFormattingEventHandler(DataGridView_CellFormatting);
        }

        /// <summary>
        /// Builds the table of the elements and shows it. Returns false when no table can be built.
        /// </summary>
        public bool Init(Form form, ExternalCommandData commandData, List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements)
        {
            this.commandData = commandData;
            _allElements = elements;
            allParameters = new Dictionary<string, ParameterInfo>();
            commonParameters = new Dictionary<string, ParameterInfo>();
            hiddenColumns = new HashSet<string>();

            _dataTable = new ElementsToDataTable(false).BuildTable(elements, hiddenColumns, ref allParameters, ref commonParameters, allDocuments);
            if (_dataTable == null)
            {
                return false;
            }

            List<ParameterInfo> parameters = LoadSelectedParameters();
            ElementInfoControler4SelectedParameters selectedParametersControler = controler as ElementInfoControler4SelectedParameters;
            if (parameters == null && selectedParametersControler != null)
            {
                // The controller writes its default columns when nothing is saved yet.
                ElementFilter filter;
                ElementFilterSelected filterSelected;
                selectedParametersControler.GetFilter(out filter, out filterSelected, out parameters);
            }
            SetSelectedParameters(parameters);

            bidBrowser.Init(commandData, _dataTable, selectedParameters, controler);
            // The element manager adds the selection commands (refresh view, show by id, isolate,
            // unhide) to the grid menu and the dynamic section box to the panel, once per control.
            if (_bem == null)
            {
                _bem = new BidBrowserElementManager(form, bidBrowser, "ZALTEZAElementHid", commandData, pnDynamicSection);
                _bem.GenerateElementSelectionFunction();
            }
            return true;
        }

        public DataTable GetDataTable()
        {
            return _dataTable;
        }

        /// <summary>
        /// The names of the categories of the elements shown.
        /// </summary>
        public List<string> GetSelectedCategoriesNames()
        {
            if (_allElements == null)
            {
                return new List<string>();
            }
            return _allElements.Where(x => !string.IsNullOrEmpty(x.Category)).Select(x => x.Category).Distinct().ToList();
        }

        private List<ParameterInfo> LoadSelectedParameters()
        {
            if (string.IsNullOrEmpty(_parametersFileName))
            {
                return null;
            }
            return ApplicationData.DeserializeXml(typeof(List<ParameterInfo>), _parametersFileName) as List<ParameterInfo>;
        }

        /// <summary>
        /// The element and its hidden parameters travel with each row; the grid hides them.
        /// </summary>
        private void SetSelectedParameters(List<ParameterInfo> parameters)
        {
            if (parameters == null)
            {
                selectedParameters = null;
                return;
            }
            selectedParameters = parameters.Select(x => x.Name).ToList();
            foreach (string column in new string[] { "ZALTEZAElementHid", "ZALTEZAElementHIDParameters" })
            {
                if (!selectedParameters.Contains(column))
                {
                    selectedParameters.Add(column);
                }
            }
        }

        private void GenericButton_Click(object sender, EventArgs e)
        {
            if (_dataTable == null)
            {
                return;
            }
            SelectElementsForm form = new SelectElementsForm(allParameters, commonParameters, LoadSelectedParameters());
            if (form.ShowDialog() == DialogResult.OK)
            {
                if (!string.IsNullOrEmpty(_parametersFileName))
                {
                    ApplicationData.SerializeXml(form.SelectedParameters, _parametersFileName);
                }
                SetSelectedParameters(form.SelectedParameters);
                bidBrowser.Init(commandData, _dataTable, selectedParameters, controler);
            }
        }

        private void DataGridView_DataSourceChanged(object sender, EventArgs e)
        {
            if (hiddenColumns == null)
            {
                return;
            }
            foreach (DataGridViewColumn column in bidBrowser.DataGridView.Columns)
            {
                column.Visible = !hiddenColumns.Contains(column.Name);
            }
        }

        /// <summary>
        /// Cells of parameters the row's element does not have, and all cells of read-only
        /// elements, are greyed and locked.
        /// </summary>
        public void DataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            try
            {
                DataGridView dataGridView = (DataGridView)sender;
                HashSet<string> elementParameters = (HashSet<string>)dataGridView.Rows[e.RowIndex].Cells["ZALTEZAElementHIDParameters"].Value;
                ElementInfoCS elementInfo = (ElementInfoCS)dataGridView.Rows[e.RowIndex].Cells["ZALTEZAElementHid"].Value;
                if ((!elementParameters.Contains(dataGridView.Columns[e.ColumnIndex].Name) || elementInfo.ReadOnly) &&
                    !dataGridView.Columns[e.ColumnIndex].ReadOnly)
                {
                    e.CellStyle.BackColor = System.Drawing.Color.LightGray;
                    dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].ReadOnly = true;
                }
            }
            catch
            {
            }
        }
    }
}
