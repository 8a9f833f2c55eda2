/*
 * Shows a tree of SystemTreeElement nodes beside a grid of their Revit parameters. Init builds
 * _dataTable from every element in the tree, and BuildTree records each node's rows in _treeRows.
 * Selecting a node copies the rows of that node and its descendants into a table cut down to
 * selectedParameters, and binds that table to the grid. Grid edits go back to _dataTable and to
 * the element parameters, and a grid or tree selection selects the matching elements in the active
 * document. SetDesignPoints reads the PipeFixtureInformation that CalculateFixtureElements fills,
 * so it must run after it.
 */
namespace PelreLia.Revit.BID.ExtentionsLC.MEP.CompleteSystemElementsWalker
{
    using PelreLia.Revit.BID.ExtentionsLC.Common;
    using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;
    using PelreLia.Revit.BID.ExtentionsLC.Utilities;
    using Autodesk.Revit.DB;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Text;
    using System.Windows.Forms;
    using Localization = Ac.Mui.Localization;

    /// <summary>
    /// Implements F1Help through OpenHelp, which the designer wires to HelpRequested.
    /// </summary>
    public class SystemElementsForm : System.Windows.Forms.Form, F1Help
    {
        #region Private fields

        /// <summary>
        /// Gives access to the active UI document. It is used for selecting and showing elements
        /// and for the fitting category name in the design-point message.
        /// </summary>
        private Autodesk.Revit.UI.ExternalCommandData commandData;

        //Таблица 
        private DataTable _dataTable;

        /// <summary>
        /// Holds only the active document, added by the constructor. Init passes it to
        /// ElementsToDataTable.BuildTable.
        /// </summary>
        private List<Document> allDocuments;
        
        //Связь узла дерева и строк таблицы 
        public Dictionary<TreeNode, List<DataRow>> _treeRows;

        //Набор скрытых колонок
        private HashSet<string> hiddenColumns;

        //Набор ссылок на все параметры элементов
        private Dictionary<string, ParameterInfo> allParameters;

        //Набор ссылок на общие параметры
        private Dictionary<string, ParameterInfo> commonParameters;

        //Ширина колонок 
        private Dictionary<string, int> columnsWidths = new Dictionary<string, int>();

        //Набор параметров для отображения в таблице
        private List<string> selectedParameters;

        /// <summary>
        /// Maps an element id to the fixture information of the subtree below it, for pipe-curve
        /// elements only. Init recreates it and adds the root if that is a pipe curve, and
        /// FillPipeFixtureInformationDictionary adds the descendants. menuItemCalculateQvz_Click
        /// reads it to find the fixtures below a selected pipe.
        /// </summary>
        private Dictionary<int, PipeFixtureInformation> pipeFixtureInformationDictionary = new Dictionary<int, PipeFixtureInformation>();

        /// <summary>
        /// Init stores here the root tree element it was given.
        /// </summary>
        private SystemTreeElement _mainPlumbingTreeElement = null;

        public bool DesignPointMode = false;
        public bool UseNearestConnectorToLookFrom = true;
        public bool CompleteSystemInvestigationMode = false;

        /// <summary>
        /// Set by InitOnlyTree when its root is a range pipe; after that, BuildTreeOnly uses the
        /// caption format without a range number. Nothing here resets it, so it stays set for later
        /// calls on the same form.
        /// </summary>
        private bool _doNotShowRangeNumber = false;

        /// <summary>
        /// Ids of fittings already marked by CheckLeaves. An id found here is not added to the
        /// caller's list again, and the set lasts across SetDesignPoints calls on the same form.
        /// </summary>
        public List<ElementId> setPointElements = new List<ElementId>();

        /// <summary>
        /// SetDesignPoints sets this to true. CheckLeaves clears it once it has looked up the
        /// design-point parameter on a marked fitting, whether found or not, so the lookup and its
        /// message run at most once per call unless that step throws.
        /// </summary>
        private bool showDesignPointParameterMissing = true;

        #endregion Private fields

        #region Public constructors

        /// <summary>
        /// Builds the designer controls, localizes captions and keeps the active document. For an
        /// editable form it wires the three grid handlers that gate, grey out and write back edits.
        /// Init or InitOnlyTree must be called afterwards to fill the tree.
        /// </summary>
        public SystemElementsForm(Autodesk.Revit.UI.ExternalCommandData commandData, bool readOnly, string text)
        {
            InitializeComponent();
            // The grid's handle is made before any binding, so a later handle creation (Mono
            // binds again then) does not drop the column settings made after binding.
            IntPtr gridHandle = dataGridView.Handle;

            Ac.Mui.Localization.SetControlsText(this);

            menuItemChangeValue.Text = Localization.GetString("menuItemChangeValue");
            menuItemDeleteRows.Text = Localization.GetString("menuItemDeleteRows");
            menuItemSelectColumn.Text = Localization.GetString("menuItemSelectColumn");
            menuItemfilterBySelectedData.Text = Localization.GetString("menuItemfilterBySelectedData");
            menuItemdistinctValuesInColumn.Text = Localization.GetString("menuItemdistinctValuesInColumn");
            menuItemRemoveAllFilters.Text = Localization.GetString("menuItemRemoveAllFilters");
            menuItemCopyToClipboard.Text = Localization.GetString("menuItemCopyToClipboard");

            // A null or empty text keeps the designer caption.
            if (!string.IsNullOrEmpty(text))
                this.Text = text;

            this.commandData = commandData;

            allDocuments = new List<Document>();
            allDocuments.Add(commandData.Application.ActiveUIDocument.Document);

            // A read-only form attaches none of the edit handlers, so cells are neither greyed nor
            // written back to elements.
            if (readOnly)
                dataGridView.ReadOnly = true;
            else
            {
                dataGridView.CellValueChanged += DataGridView_CellValueChanged;
                dataGridView.CellFormatting += DataGridView_CellFormatting;
                dataGridView.CellBeginEdit += DataGridView_CellBeginEdit;
            }
        }

        #endregion Public constructors

        #region DataGridView Events
        /// <summary>
        /// Handles a committed grid edit: it updates the matching _dataTable row, then sets the
        /// Revit parameter of the same name on the row's element. Each grid column is named after a
        /// parameter, because GetTmpTable names its columns from selectedParameters.
        /// </summary>
        private void DataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            DataGridViewRow row = dataGridView.Rows[e.RowIndex];
            // The ZALTEZAElementHid cell holds the row's ElementInfoCS. A read-only element info
            // stops both the table write and the model write.
            ElementInfoCS elementInfo = (ElementInfoCS)row.Cells[SystemGlobalParameters.ZALTEZAElementHid_ParameterName].Value;
            if (elementInfo.ReadOnly)
                return;
            Element element = elementInfo.Element;

            string parameterName = dataGridView.Columns[e.ColumnIndex].Name;
            // The grid shows a copy; the table it is rebuilt from keeps the new value too.
            DataRow sourceRow = GetDataRowByElementId(elementInfo.Id);
            // The table is written only when the element has a row there and the column exists and
            // is not read-only in _dataTable; the bound copy does not carry that flag. A null grid
            // value is stored as DBNull.
            if (sourceRow != null && _dataTable.Columns.Contains(parameterName) && !_dataTable.Columns[parameterName].ReadOnly)
                sourceRow[parameterName] = row.Cells[e.ColumnIndex].Value ?? DBNull.Value;
            // When the element has no parameter with the column's name, only the table keeps the
            // new value.
            Parameter p = element.get_Parameter(parameterName);
            if (p != null)
            {
                // The storage type picks the cast applied to the cell value; storage types other
                // than these three are not written.
                switch (p.StorageType)
                {
                    case StorageType.Integer:
                        // Yes/no parameters are stored as integers, so a cell holding true is
                        // written as 1 and false as 0.
                        if (p.Definition.ParameterType == ParameterType.YesNo)
                        {
                            p.Set((bool)row.Cells[e.ColumnIndex].Value ? 1 : 0);
                        }
                        else
                        {
                            p.Set((int)row.Cells[e.ColumnIndex].Value);
                        }
                        break;
                    case StorageType.Double:
                        // The cell value goes through MyUnit.CovertToAPI with the parameter's
                        // DisplayUnitType before Set.
                        double value = MyUnit.CovertToAPI((double)row.Cells[e.ColumnIndex].Value, p.DisplayUnitType);
                        p.Set(value);
                        break;
                    case StorageType.String:
                        p.Set((string)row.Cells[e.ColumnIndex].Value);
                        break;
                }
            }
        }

        /// <summary>
        /// Editing is allowed only in columns named in the set stored in the
        /// ZALTEZAElementHIDParameters cell of the row, and only when the row's element info is not
        /// ReadOnly.
        /// </summary>
        private void DataGridView_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            DataGridView grid = (DataGridView)sender;

            // The set is read from each row, so the same column can be editable in one row and
            // closed in another.
            HashSet<string> readOnlyCells = (HashSet<string>)grid.Rows[e.RowIndex].Cells[SystemGlobalParameters.ZALTEZAElementHIDParameters_ParameterName].Value;
            ElementInfoCS elementInfo = (ElementInfoCS)grid.Rows[e.RowIndex].Cells[SystemGlobalParameters.ZALTEZAElementHid_ParameterName].Value;
            if (!readOnlyCells.Contains(grid.Columns[e.ColumnIndex].Name) || elementInfo.ReadOnly)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Uses the same test as DataGridView_CellBeginEdit. A blocked cell in a column that is not
        /// read-only is painted light grey and marked ReadOnly on the cell itself, which
        /// cmGrid_Opening and changeValueToolStripMenuItem_Click then check. A cell is marked only
        /// once it has been formatted, and cells of read-only columns keep their normal colour.
        /// </summary>
        private void DataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            DataGridView grid = (DataGridView)sender;
            HashSet<string> readOnlyCells = (HashSet<string>)grid.Rows[e.RowIndex].Cells[SystemGlobalParameters.ZALTEZAElementHIDParameters_ParameterName].Value;
            ElementInfoCS elementInfo = (ElementInfoCS)grid.Rows[e.RowIndex].Cells[SystemGlobalParameters.ZALTEZAElementHid_ParameterName].Value;
            if (!readOnlyCells.Contains(grid.Columns[e.ColumnIndex].Name) || elementInfo.ReadOnly)
            {
                if (!grid.Columns[e.ColumnIndex].ReadOnly)
                {
                    e.CellStyle.BackColor = System.Drawing.Color.LightGray;
                    grid.Rows[e.RowIndex].Cells[e.ColumnIndex].ReadOnly = true;
                }
            }

        }
        #endregion

        #region Public methods

        /// <summary>
        /// Отобразить только дерево
        /// </summary>
        /// <param name="te"></param>
        public void InitOnlyTree(SystemTreeElement te)
        {
            // BeginUpdate and EndUpdate hold repainting until the whole subtree is added.
            treeViewIn.BeginUpdate();

            // Only a range-pipe root switches the range-fitting captions of its children to the
            // format without a number.
            if (te.Element != null && te.Element is MEPCurve)
            {
                if (SystemManager.IsRangePipe(te.Element))
                {
                    this._doNotShowRangeNumber = true;
                }
            }
            
            // The caption starts with the invisible-point label or the category name, and stays
            // empty when neither applies. Each later part is appended after ': ' or '; '.
            string text = String.Empty;
            if (te.InvisiblePoint)
            {
                text = Localization.GetString("globalCaptionInvisiblePoint");
            }
            else if (te.Element != null)
            {
                text = te.Element.Category.Name;
            }

            // The sprinkler count is the SK value that CalculateTreeFixtures accumulates, inserted
            // into a localized format.
            if (te.PipeFixtureInformation != null)
            {
                text = text + ": " + String.Format(Localization.GetString("globalCaptionNumberofSprinklers"), te.PipeFixtureInformation.SK.ToString());
            }

            if (te.SystemTreeElementAdditionalInfo != null)
            {
                if (te.SystemTreeElementAdditionalInfo.PipeAssignedType == PipeAssignedType.Range)
                {
                    text = text + "; " + Localization.GetString("globalCaptionRangePipe");
                }
            }
            if (te.SystemTreeElementAdditionalInfo != null)
            {
                if (te.SystemTreeElementAdditionalInfo.PipeAssignedType == PipeAssignedType.Distribution)
                {
                    text = text + "; " + Localization.GetString("globalCaptionDistibutionPipe");
                }
            }

            // At the root, fitting labels are added only for family instances and invisible
            // points, and a range fitting never shows its range number.
            bool redMark = false;
            if (te.SystemTreeElementAdditionalInfo != null)
            {
                if ((te.Element != null && te.Element is FamilyInstance) || te.InvisiblePoint)
                {
                    if (te.SystemTreeElementAdditionalInfo.FittingType == FittingType.Range)
                    {
                        string connectionType = Localization.GetString("globalCaptionUnknown");
                        if (te.SystemTreeElementAdditionalInfo.RangeConnectionType == RangeConnectionType.Centerd)
                        {
                            connectionType = Localization.GetString("globalCaptionCenter");
                        }
                        else if (te.SystemTreeElementAdditionalInfo.RangeConnectionType == RangeConnectionType.Sided)
                        {
                            connectionType = Localization.GetString("globalCaptionSide");
                        }
                        text = text + "; " + String.Format(Localization.GetString("globalCaptionDistributionFittingDescriptionWithoutNumber"), connectionType);
                        // A range fitting whose connection type is Unknown is drawn in red.
                        if (te.SystemTreeElementAdditionalInfo.RangeConnectionType == RangeConnectionType.Unknown)
                        {
                            redMark = true;
                        }
                    }
                    else if (te.SystemTreeElementAdditionalInfo.FittingType == FittingType.Sprinkler)
                    {
                        text = text + "; " + Localization.GetString("globalCaptionSprinklerFitting");
                    }
                    else if (te.SystemTreeElementAdditionalInfo.FittingType == FittingType.Distribution)
                    {
                        text = text + "; " + Localization.GetString("globalCaptionDistributionFitting");
                    }
                    else if (te.SystemTreeElementAdditionalInfo.FittingType == FittingType.OnRange)
                    {
                        text = text + "; " + Localization.GetString("globalCaptionRangeFitting");
                    }
                }
            }

            // Nodes.Add is not preceded by a clear, so repeated calls add further top-level nodes
            // beside the earlier ones.
            TreeNode someNode = this.treeViewIn.Nodes.Add(text);

            if (redMark)
            {
                someNode.ForeColor = System.Drawing.Color.Red;
            }

            // treeViewIn_AfterSelect reads the tree element back from Tag.
            someNode.Tag = te;
            BuildTreeOnly(someNode, te);

            treeViewIn.EndUpdate();

            // Every level is expanded once the tree is built.
            if (this.treeViewIn.Nodes != null && this.treeViewIn.Nodes.Count > 0)
            {
                treeViewIn.ExpandAll();
            }
        }

        /// <summary>
        /// Adds one node per child, depth first, for every child whether or not it has an element.
        /// BuildTree differs here: it drops children that have no table row.
        /// </summary>
        private void BuildTreeOnly(TreeNode rootNode, SystemTreeElement e)
        {
            foreach (SystemTreeElement te in e.Childs)
            {
                TreeNode node = null;
                String text = String.Empty;
                if (te.InvisiblePoint)
                {
                    text = Localization.GetString("globalCaptionInvisiblePoint");
                }
                else if (te.Element != null)
                {
                    text = te.Element.Category.Name;
                }
                // A design point already uses ': ' after the category, so the count then follows
                // '; '. The caption reads category, ': ', design-point label, '; ', count text,
                // instead of category, ': ', count text.
                String startText = ": ";
                bool blueMark = false;
                if (te.DesignPoint)
                {
                    startText = "; ";
                    text = text + ": " + Localization.GetString("globalCaptionDesignPoint");
                    blueMark = true;
                }

                if (te.PipeFixtureInformation != null)
                {
                    text = text + startText + String.Format(Localization.GetString("globalCaptionNumberofSprinklers"), te.PipeFixtureInformation.SK.ToString());
                }

                if (te.SystemTreeElementAdditionalInfo != null)
                {
                    if (te.SystemTreeElementAdditionalInfo.PipeAssignedType == PipeAssignedType.Range)
                    {
                        text = text + "; " + Localization.GetString("globalCaptionRangePipe");
                    }
                }
                if (te.SystemTreeElementAdditionalInfo != null)
                {
                    if (te.SystemTreeElementAdditionalInfo.PipeAssignedType == PipeAssignedType.Distribution)
                    {
                        text = text + "; " + Localization.GetString("globalCaptionDistibutionPipe");
                    }
                }

                bool redMark = false;
                // Below the root, the range-fitting caption applies to any element, while the
                // other fitting labels still require a family instance or an invisible point.
                if (te.SystemTreeElementAdditionalInfo != null)
                {
                    if (te.SystemTreeElementAdditionalInfo.FittingType == FittingType.Range)
                    {
                        string connectionType = Localization.GetString("globalCaptionUnknown");
                        if (te.SystemTreeElementAdditionalInfo.RangeConnectionType == RangeConnectionType.Centerd)
                        {
                            connectionType = Localization.GetString("globalCaptionCenter");
                        }
                        else if (te.SystemTreeElementAdditionalInfo.RangeConnectionType == RangeConnectionType.Sided)
                        {
                            connectionType = Localization.GetString("globalCaptionSide");
                        }
                        // The range number is shown unless the root was a range pipe.
                        if (!this._doNotShowRangeNumber)
                        {
                            text = text + "; " + String.Format(Localization.GetString("globalCaptionDistributionFittingDescription"), connectionType, te.SystemTreeElementAdditionalInfo.RangeNumber.ToString());
                        }
                        else
                        {
                            text = text + "; " + String.Format(Localization.GetString("globalCaptionDistributionFittingDescriptionWithoutNumber"), connectionType);
                        }
                        if (te.SystemTreeElementAdditionalInfo.RangeConnectionType == RangeConnectionType.Unknown)
                        {
                            redMark = true;
                        }
                    }
                    else if (te.SystemTreeElementAdditionalInfo != null)
                    {
                        if ((te.Element != null && te.Element is FamilyInstance) || te.InvisiblePoint)
                        {
                            if (te.SystemTreeElementAdditionalInfo.FittingType == FittingType.Sprinkler)
                            {
                                text = text + "; " + Localization.GetString("globalCaptionSprinklerFitting");
                            }
                            else if (te.SystemTreeElementAdditionalInfo.FittingType == FittingType.Distribution)
                            {
                                text = text + "; " + Localization.GetString("globalCaptionDistributionFitting");
                            }
                            else if (te.SystemTreeElementAdditionalInfo.FittingType == FittingType.OnRange)
                            {
                                text = text + "; " + Localization.GetString("globalCaptionRangeFitting");
                            }
                        }
                    }
                }

                node = rootNode.Nodes.Add(text);

                // Red for an Unknown range connection wins over blue for a design point.
                if (redMark)
                {
                    node.ForeColor = System.Drawing.Color.Red;
                }
                if (blueMark && !redMark)
                {
                    node.ForeColor = System.Drawing.Color.Blue;
                }

                node.Tag = te;
                BuildTreeOnly(node, te);
            }
        }

        /// <summary>
        /// Fills the grid side in this order: loads the column choice, builds _dataTable from every
        /// element in the tree, picks a pressure unit, builds the captions and node-to-row links,
        /// then selects the root node so treeViewIn_AfterSelect binds the grid. A null te does
        /// nothing. The grid selection and width handlers are attached last.
        /// </summary>
        public void Init(SystemTreeElement te)
        {
            if (te != null)
            {
                // A null result means the saved XML could not be read. The default single mark
                // column is then saved, so the next load finds it.
                var selectedParameters = LoadSelectedParameters();
                if (selectedParameters != null)
                {
                    this.selectedParameters = new List<string>(selectedParameters.Select(x => x.Name));
                }
                else
                {
                    selectedParameters = DefaultColumnsInitialization(selectedParameters);

                    SaveSelectedParameters(selectedParameters);
                    this.selectedParameters = new List<string>(selectedParameters.Select(x => x.Name));
                }

                // The two helper columns are added to every selection, because the edit, selection
                // and filter handlers read their cells by name.
                AddSpecialColumns();

                DisplayUnitType pressureDUT = DisplayUnitType.DUT_PASCALS;
                ElementsToDataTable etd = new ElementsToDataTable(false); // Не считать величины
                allParameters = new Dictionary<string, ParameterInfo>();
                hiddenColumns = new HashSet<string>();
                // commonParameters starts as a copy of the empty allParameters. BuildTable
                // receives both by ref, and btSelectParameters_Click later offers them to
                // SelectElementsForm.
                commonParameters = new Dictionary<string, ParameterInfo>(allParameters);
                List<ElementInfoCS> allElements = new List<ElementInfoCS>();
                // CollectElements walks the tree in preorder, adding one ElementInfoCS per tree
                // element that has an element.
                CollectElements(allElements, te);

                _dataTable = etd.BuildTable(allElements, hiddenColumns, ref this.allParameters, ref this.commonParameters, this.allDocuments);

                // The pressure unit comes from the first element with a static pressure loss or
                // pressure drop parameter, following the first-child chain down from te; siblings
                // are not searched. If none is found, pascals are used, and a lookup that throws
                // counts as not found.
                SystemTreeElement last = te;
                while (last != null)
                {
                    if (last.Element != null)
                    {
                        Parameter p = null;
                        try
                        {
                            p = last.Element.get_Parameter(BuiltInParameter.RBS_PIPE_STATIC_PRESSURE_LOSS);
                            if (p == null)
                            {
                                p = last.Element.get_Parameter(BuiltInParameter.RBS_PIPE_PRESSURE_DROP);
                            }
                        }
                        catch
                        {
                            p = null;
                        }
                        if (p != null)
                        {
                            pressureDUT = p.DisplayUnitType;
                            break;
                        }
                    }

                    if (last.Childs.Count > 0)
                        last = last.Childs[0];
                    else
                        break;
                }

                //Вывод основного дерева в частном 
                double PD = Math.Round(MyUnit.CovertFromAPI(pressureDUT, te.PressureDrop), 3);
                // Both drops are converted from internal units to pressureDUT and rounded to three
                // decimals, so 12.34567 would show as 12.346.
                double LPD = Math.Round(MyUnit.CovertFromAPI(pressureDUT, te.TotalLineDrop), 3);

                TreeNode tn = null;

                // Each Init starts a new dictionary and a new node map, so links from an earlier
                // call are dropped.
                this.pipeFixtureInformationDictionary = new Dictionary<int, PipeFixtureInformation>();

                this._treeRows = new Dictionary<TreeNode, List<DataRow>>();
                if (te.Element != null)
                {
                    DataRow r = GetDataRowByElementId(te.Element.Id.IntegerValue);
                    if (r != null)
                    {
                        // Fixture information is computed only when missing, and it stays on the
                        // tree element, where SetDesignPoints and the dictionary read it.
                        if (te.PipeFixtureInformation == null)
                        {
                            PipeFixtureInformation pipeFixtureInformation = new PipeFixtureInformation();
                            pipeFixtureInformation = this.CalculateTreeFixtures(te, pipeFixtureInformation);
                            te.PipeFixtureInformation = pipeFixtureInformation;
                        }
                        // Only pipe curves go into the dictionary. The root is added here, and its
                        // descendants are added by FillPipeFixtureInformationDictionary.
                        if (!this.pipeFixtureInformationDictionary.ContainsKey(te.Element.Id.IntegerValue))
                        {
                            if (te.Element.Category != null && te.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeCurves)
                            {
                                this.pipeFixtureInformationDictionary.Add(te.Element.Id.IntegerValue, te.PipeFixtureInformation);
                            }
                        }
                        // Example: a root in category Pipes with drops 1.5 and 3.25 and 4 fixtures
                        // gives 'Pipes: PD=1.5;  LPD=3.25; NPF=4;', with two spaces after PD. The
                        // numbers use the current culture's decimal separator.
                        String text = te.Element.Category.Name + ": " + "PD=" + PD + ";  " + "LPD=" + LPD + "; " + "NPF=" + te.PipeFixtureInformation.SK.ToString() + ";";
                        if (te.DesignPoint)
                        {
                            text = Localization.GetString("globalCaptionDesingPoint") + " - " + text;
                        }

                        if (te.SystemTreeElementAdditionalInfo != null)
                        {
                            // The pipe type is appended by its enum name, for example ' PT :
                            // Range;', and only when it is not Unknown.
                            if (te.SystemTreeElementAdditionalInfo.PipeAssignedType != PipeAssignedType.Unknown)
                            {
                                text = text + " PT : " + te.SystemTreeElementAdditionalInfo.PipeAssignedType.ToString() + ";";
                            }
                        }
                        if (te.SystemTreeElementAdditionalInfo != null)
                        {
                            if (te.SystemTreeElementAdditionalInfo.FittingType == FittingType.Range)
                            {
                                if (te.SystemTreeElementAdditionalInfo.RangeConnectionType != RangeConnectionType.Unknown)
                                {
                                    text = text + " RCT : " + te.SystemTreeElementAdditionalInfo.RangeConnectionType.ToString() + ";";
                                }
                            }
                        }
                        if (te.SystemTreeElementAdditionalInfo != null)
                        {
                            if (te.SystemTreeElementAdditionalInfo.FittingType == FittingType.Range)
                            {
                                // The range number appears only once RNCounted is set.
                                if (te.SystemTreeElementAdditionalInfo.RNCounted)
                                {
                                    text = text + " RN : " + te.SystemTreeElementAdditionalInfo.RangeNumber.ToString() + ";";
                                }
                            }
                        }
                        if (te.SystemTreeElementAdditionalInfo != null)
                        {
                            if (te.SystemTreeElementAdditionalInfo.FittingType == FittingType.Range)
                            {
                                if (te.SystemTreeElementAdditionalInfo.RangeSprinklerCount > 0)
                                {
                                    text = text + " RSC : " + te.SystemTreeElementAdditionalInfo.RangeSprinklerCount.ToString() + ";";
                                }
                            }
                        }
                        tn = this.treeViewIn.Nodes.Add(text);
                        
                        // A design point is drawn red, and SetDesignParameterForElement is called
                        // with 1 on its element, so building the tree also writes to the model.
                        if (te.DesignPoint)
                        {
                            tn.ForeColor = System.Drawing.Color.Red;
                            SystemGlobalParameters.SetDesignParameterForElement(te.Element, 1);
                        }
                        // _treeRows links each node to the rows it shows itself;
                        // treeViewIn_AfterSelect adds the rows of all descendants.
                        if (!_treeRows.ContainsKey(tn))
                            _treeRows.Add(tn, new List<DataRow>());
                        _treeRows[tn].Add(r);
                    }
                }
                else
                {
                    // A root without an element gets a plain node with no rows, so selecting it
                    // shows only the rows of its descendants.
                    tn = treeViewIn.Nodes.Add(SystemGlobalParameters.treeParentNodeName);
                }
                tn.Tag = te;
                BuildTree(tn, te, pressureDUT);

                // FillPipeFixtureInformationDictionary runs after BuildTree because BuildTree
                // fills the PipeFixtureInformation it copies. Elements that BuildTree skipped may
                // be stored with null.
                this._mainPlumbingTreeElement = te;
                this.FillPipeFixtureInformationDictionary(te);

                // Selecting the root is what fills the grid, through treeViewIn_AfterSelect.
                treeViewIn.SelectedNode = tn;

                // The width handler is removed before it is added, so only one copy stays
                // attached.
                this.dataGridView.SelectionChanged += new EventHandler(dataGridView_SelectionChanged);
                this.dataGridView.ColumnWidthChanged -= new DataGridViewColumnEventHandler(dataGridView_ColumnWidthChanged);
                this.dataGridView.ColumnWidthChanged += new DataGridViewColumnEventHandler(dataGridView_ColumnWidthChanged);
            }
        }

        /// <summary>
        /// Adds a node for each child that has an element with a row in _dataTable, and recurses
        /// only through those, so a child without a row hides its whole subtree. Captions use the
        /// same PD/LPD/NPF format as the root caption in Init, with the design-point prefix and red
        /// colour.
        /// </summary>
        private void BuildTree(TreeNode rootNode, SystemTreeElement e, DisplayUnitType pressureDUT)
        {
            foreach (SystemTreeElement te in e.Childs)
            {
                //Отображение в таблице
                DataRow r = te.Element != null ? GetDataRowByElementId(te.Element.Id.IntegerValue) : null;
                if (r != null)
                {
                    //Вывод основного дерева в частном 
                    double PD = Math.Round(MyUnit.CovertFromAPI(pressureDUT, te.PressureDrop), 3);
                    // Each node converts its own drops with the unit found in Init.
                    double LPD = Math.Round(MyUnit.CovertFromAPI(pressureDUT, te.TotalLineDrop), 3);

                    if (te.PipeFixtureInformation == null)
                    {
                        PipeFixtureInformation pipeFixtureInformation = new PipeFixtureInformation();
                        pipeFixtureInformation = this.CalculateTreeFixtures(te, pipeFixtureInformation);
                        te.PipeFixtureInformation = pipeFixtureInformation;
                    }

                    TreeNode node = null;
                    String text = te.Element.Category.Name + ": " + "PD=" + PD + ";  " + "LPD=" + LPD + "; " + "NPF=" + te.PipeFixtureInformation.SK.ToString() + ";";
                    if (te.DesignPoint)
                    {
                        text = Localization.GetString("globalCaptionDesingPoint") + " - " + text;
                    }

                    // Here a range fitting with no pipe type gets ' DF;', which the root caption
                    // in Init does not add.
                    if (te.SystemTreeElementAdditionalInfo != null)
                    {
                        if (te.SystemTreeElementAdditionalInfo.PipeAssignedType != PipeAssignedType.Unknown)
                        {
                            text = text + " PT : " + te.SystemTreeElementAdditionalInfo.PipeAssignedType.ToString() + ";";
                        }
                        else if (te.SystemTreeElementAdditionalInfo.FittingType == FittingType.Range)
                        {
                            text = text + " DF;";
                        }
                    }
                    if (te.SystemTreeElementAdditionalInfo != null)
                    {
                        if (te.SystemTreeElementAdditionalInfo.FittingType == FittingType.Range)
                        {
                            if (te.SystemTreeElementAdditionalInfo.RangeConnectionType != RangeConnectionType.Unknown)
                            {
                                text = text + " RCT : " + te.SystemTreeElementAdditionalInfo.RangeConnectionType.ToString() + ";";
                            }
                        }
                    }
                    if (te.SystemTreeElementAdditionalInfo != null)
                    {
                        if (te.SystemTreeElementAdditionalInfo.FittingType == FittingType.Range && te.SystemTreeElementAdditionalInfo.RNCounted)
                        {
                            text = text + " RN : " + te.SystemTreeElementAdditionalInfo.RangeNumber.ToString() + ";";
                        }
                    }
                    if (te.SystemTreeElementAdditionalInfo != null)
                    {
                        if (te.SystemTreeElementAdditionalInfo.FittingType == FittingType.Range)
                        {
                            if (te.SystemTreeElementAdditionalInfo.RangeSprinklerCount > 0)
                            {
                                text = text + " RSC : " + te.SystemTreeElementAdditionalInfo.RangeSprinklerCount.ToString() + ";";
                            }
                        }
                    }
                    // Example: a range fitting with drops 0.5 and 2, 3 fixtures, a sided
                    // connection, range number 2 and 3 sprinklers reads 'Pipe Fittings: PD=0.5;
                    // LPD=2; NPF=3; DF; RCT : Sided; RN : 2; RSC : 3;'.
                    node = rootNode.Nodes.Add(text);

                    if (te.DesignPoint)
                    {
                        node.ForeColor = System.Drawing.Color.Red;
                        SystemGlobalParameters.SetDesignParameterForElement(te.Element, 1);
                    }
                    node.Tag = te;
                    // The node was just created, so this key check only guards the map shared with
                    // Init.
                    if (!_treeRows.ContainsKey(node))
                        _treeRows.Add(node, new List<DataRow>());
                    _treeRows[node].Add(r);
                    
                    BuildTree(node, te, pressureDUT);
                }
            }
        }

        /// <summary>
        /// Resets the design-point parameter to 0 on e and on each pipe-fitting descendant. It also
        /// gives every descendant a freshly counted PipeFixtureInformation, stored as well in the
        /// caller's dictionary under the tree element's Id, where the first entry per id stays. e's
        /// own information is left as it is.
        /// </summary>
        public void CalculateFixtureElements(SystemTreeElement e, ref Dictionary<int, PipeFixtureInformation> dictionaryOfElementsAndPipeFixtureInformation)
        {
            // Errors while resetting e are ignored; the same steps on descendants are not guarded.
            try
            {
                if (e.Element != null)
                {
                    if (e.Element.Category != null)
                    {
                        if (e.Element.Category.Id != null)
                        {
                            if (e.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeFitting)
                            {
                                SystemGlobalParameters.SetDesignParameterForElement(e.Element, 0);
                            }
                        }
                    }
                }
            }
            catch
            {

            }
            foreach (SystemTreeElement te in e.Childs)
            {
                // CalculateTreeFixtures walks the whole subtree of each descendant, so a chain of
                // n elements costs about n*n/2 visits.
                PipeFixtureInformation pipeFixtureInformation = new PipeFixtureInformation();
                pipeFixtureInformation = this.CalculateTreeFixtures(te, pipeFixtureInformation);
                te.PipeFixtureInformation = pipeFixtureInformation;

                if (!dictionaryOfElementsAndPipeFixtureInformation.ContainsKey(te.Id.IntegerValue))
                {
                    dictionaryOfElementsAndPipeFixtureInformation.Add(te.Id.IntegerValue, pipeFixtureInformation);
                }
                
                if (te.Element != null)
                {
                    if (te.Element.Category != null)
                    {
                        if (te.Element.Category.Id != null)
                        {
                            if (te.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeFitting)
                            {
                                SystemGlobalParameters.SetDesignParameterForElement(te.Element, 0);
                            }
                        }
                    }
                }

                CalculateFixtureElements(te, ref dictionaryOfElementsAndPipeFixtureInformation);
            }
        }

        /// <summary>
        /// Visits every descendant of e. Each pipe fitting whose SK exceeds
        /// AdditionalDataManager.FireRatingMaxValue hands its subtree to CheckLeaves, which appends
        /// marked fittings to setElements. It reads PipeFixtureInformation on fittings without a
        /// null check, so CalculateFixtureElements or Init must have filled it first.
        /// </summary>
        public void SetDesignPoints(SystemTreeElement e, ref List<Element> setElements)
        {
            showDesignPointParameterMissing = true;
            // A null list is replaced and handed back through ref.
            if (setElements == null)
            {
                setElements = new List<Element>();
            }
            foreach (SystemTreeElement te in e.Childs)
            {
                if (te.Element != null)
                {
                    if (te.Element.Category != null)
                    {
                        if (te.Element.Category.Id != null)
                        {
                            if (te.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeFitting)
                            {
                                if (te.PipeFixtureInformation.SK > AdditionalDataManager.FireRatingMaxValue)
                                {
                                    this.CheckLeaves(te, ref setElements);
                                }
                            }
                        }
                    }
                }
                // Recursion also goes below fittings that were already checked, so nested fittings
                // over the limit search overlapping subtrees. setPointElements keeps each fitting
                // from entering setElements twice.
                this.SetDesignPoints(te, ref setElements);
            }
        }

        /// <summary>
        /// Looks among e's children for a pipe fitting to mark as a design point. A child at or
        /// above the limit is marked when its SK equals the limit or when none of its children
        /// reach it; otherwise the search goes down into that child. Marking one child stops the
        /// scan of its siblings.
        /// </summary>
        private void CheckLeaves(SystemTreeElement e, ref List<Element> setElements)
        {
            foreach (SystemTreeElement te in e.Childs)
            {
                if (te.PipeFixtureInformation != null)
                {
                    if (te.PipeFixtureInformation.SK >= AdditionalDataManager.FireRatingMaxValue)
                    {
                        if (te.Element != null)
                        {
                            if (te.Element.Category != null)
                            {
                                if (te.Element.Category.Id != null)
                                {
                                    if (te.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeFitting)
                                    {
                                        // Example with a limit of 4: fitting B (SK 6) has fitting
                                        // children C (SK 5) and D (SK 1). C reaches the limit, so
                                        // B is not lowest and the search moves into B. All of C's
                                        // children are below 4, so C is marked.
                                        bool isLowestBranch = true;
                                        foreach (SystemTreeElement childTreeElement in te.Childs)
                                        {
                                            if (childTreeElement.PipeFixtureInformation != null)
                                            {
                                                if (childTreeElement.PipeFixtureInformation.SK >= AdditionalDataManager.FireRatingMaxValue)
                                                {
                                                    isLowestBranch = false;
                                                }
                                            }
                                        }
                                        // SK is already at least the limit here, so the first test
                                        // is true only when SK equals it.
                                        if (te.PipeFixtureInformation.SK <= AdditionalDataManager.FireRatingMaxValue || isLowestBranch == true)
                                        {
                                            te.DesignPoint = true;
                                            if (te.Element == null)
                                            {
                                                break;
                                            }
                                            // The parameter check and its message run once, on the
                                            // first fitting marked. The progress window is hidden
                                            // while the box is up and shown again afterwards.
                                            if (this.showDesignPointParameterMissing)
                                            {
                                                try
                                                {
                                                    Parameter designPointParameter = te.Element.get_Parameter(SystemGlobalParameters.DesignPoint_ParameterName);
                                                    if (designPointParameter != null)
                                                    {
                                                        this.showDesignPointParameterMissing = false;
                                                    }
                                                    else
                                                    {
                                                        if (Ac.Gui.Forms.Progress.IsShown)
                                                        {
                                                            Ac.Gui.Forms.Progress.Hide();
                                                        }
                                                        try
                                                        {
                                                            MessageBox.Show(
                                                                String.Format(Localization.GetString("messageNoDesignPoint"),
                                                                SystemGlobalParameters.DesignPoint_ParameterName,
                                                                commandData.Application.ActiveUIDocument.Document.Settings.Categories.get_Item(BuiltInCategory.OST_PipeFitting).Name),
                                                                ConfigAppDomain.GetComponentName(),
                                                                MessageBoxButtons.OK,
                                                                MessageBoxIcon.Information);
                                                        }
                                                        catch
                                                        {
                                                            // If the fitting category name can't be read from
                                                            // the document settings, the message uses the
                                                            // literal 'Pipe Fittings'.
                                                            MessageBox.Show(
                                                                String.Format(Localization.GetString("messageNoDesignPoint"),
                                                                SystemGlobalParameters.DesignPoint_ParameterName,
                                                                "Pipe Fittings"),
                                                                ConfigAppDomain.GetComponentName(),
                                                                MessageBoxButtons.OK,
                                                                MessageBoxIcon.Information);
                                                        }
                                                        this.showDesignPointParameterMissing = false;
                                                        if (!Ac.Gui.Forms.Progress.IsShown)
                                                        {
                                                            Ac.Gui.Forms.Progress.Show(false);
                                                        }
                                                    }
                                                }
                                                catch 
                                                {
                                                }
                                            }
                                            // The parameter is set to 1 even when the fitting was
                                            // marked before; only the list additions are skipped
                                            // for it.
                                            SystemGlobalParameters.SetDesignParameterForElement(te.Element, 1);

                                            if (this.setPointElements.Contains(te.Element.Id))
                                            {
                                                break;
                                            }
                                            this.setPointElements.Add(te.Element.Id);
                                            setElements.Add(te.Element);
                                            break;
                                        }
                                    }
                                }
                                // Children at or above the limit that were not marked, whether
                                // fittings or not, are searched in turn.
                                CheckLeaves(te, ref setElements);
                            }
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Works in one of two modes. With a table (after Init), it rebuilds the grid for the
        /// selected node and returns. With no table (after InitOnlyTree), it selects the node's
        /// element in the document instead.
        /// </summary>
        private void treeViewIn_AfterSelect(object sender, TreeViewEventArgs e)
        {
            //Отбор по дереву
            {
                if (_dataTable != null)
                {
                    // t copies the name, type and ReadOnly flag of every _dataTable column, so
                    // ViewGridRows can copy rows by column name.
                    DataTable t = new DataTable();
                    foreach (DataColumn c in _dataTable.Columns)
                    {
                        if (!t.Columns.Contains(c.ColumnName))
                        {
                            t.Columns.Add(c.ColumnName, _dataTable.Columns[c.ColumnName].DataType);
                            t.Columns[c.ColumnName].ReadOnly = _dataTable.Columns[c.ColumnName].ReadOnly;
                        }
                    }

                    // пройтись по таблице и добавить нужные строчки
                    ViewGridRows(t, e.Node);

                    //Отобразить результирующую таблицу
                    ShowTmpTable(GetTmpTable(t, true));
                    // This return limits the document-selection block to the tree-only mode.
                    return;
                }
            }
            // Выбрать текущий элемент в документе
            {
                // Every failure in this block is swallowed, so an element that can't be reached
                // leaves the selection empty.
                if (e != null && e.Node != null && e.Node.Tag != null)
                {
                    try
                    {
                        SystemTreeElement ste = (SystemTreeElement)e.Node.Tag;
                        if (ste != null)
                        {
                            // Nodes with neither an element nor the design-point flag do nothing.
                            if (ste.Element != null || ste.DesignPoint)
                            {
                                Autodesk.Revit.UI.UIDocument uidoc = commandData.Application.ActiveUIDocument;
                                // The current document selection is cleared first, so only this
                                // node's elements end up selected.
                                uidoc.Selection.Elements.Clear();
                                // An ordinary element is only selected. For a design point, its
                                // element is selected and passed to ShowElements; for an invisible
                                // point, its pipe-fitting children are used instead.
                                if (!ste.DesignPoint)
                                {
                                    try
                                    {
                                        ElementId id = ste.Element.Id;

                                        SelectionUtils.SelectElementsInDocument(uidoc, new List<Element>() { ste.Element }, false);
                                    }
                                    catch
                                    {

                                    }
                                }
                                else
                                {
                                    //Выбрать все дочерние узлы по выбранному идентификатору
                                    List<ElementId> eids = new List<ElementId>();
                                    List<Element> elementList = new List<Element>();
                                    if (ste.InvisiblePoint)
                                    {
                                        if (ste.Childs != null && ste.Childs.Count > 0)
                                        {
                                            foreach (SystemTreeElement cste in ste.Childs)
                                            {
                                                if (cste.Element != null)
                                                {
                                                    if (cste.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeFitting)
                                                    {
                                                        try
                                                        {
                                                            ElementId id = cste.Element.Id;
                                                            elementList.Add(cste.Element);
                                                            eids.Add(id);
                                                        }
                                                        catch
                                                        {

                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        try
                                        {
                                            ElementId id = ste.Element.Id;
                                            elementList.Add(ste.Element);
                                            eids.Add(id);
                                        }
                                        catch
                                        {

                                        }
                                    }


                                    if (elementList != null && elementList.Count > 0)
                                    {
                                        try
                                        {
                                            SelectionUtils.SelectElementsInDocument(uidoc, elementList, false);
                                        }
                                        catch
                                        {
                                        }
                                    }

                                    if (eids != null && eids.Count > 0)
                                    {
                                        try
                                        {
                                            uidoc.ShowElements(eids);
                                        }
                                        catch
                                        {

                                        }
                                    }
                                }
                                // The active view is refreshed whether or not anything was
                                // selected.
                                try
                                {
                                    uidoc.RefreshActiveView();
                                }
                                catch
                                {

                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Copies into t the rows linked to node, then those of every descendant in preorder, so
        /// the grid order follows the tree. Deleted or detached rows are skipped. t must have every
        /// _dataTable column, as built in treeViewIn_AfterSelect.
        /// </summary>
        private void ViewGridRows(DataTable t, TreeNode node)
        {
            if (_treeRows.ContainsKey(node))
            {
                foreach (DataRow r in _treeRows[node])
                {
                    if (r.RowState != DataRowState.Deleted && r.RowState != DataRowState.Detached)
                    {
                        DataRow tr = t.NewRow();
                        foreach (DataColumn c in _dataTable.Columns)
                        {
                            tr[c.ColumnName] = r[c.ColumnName];
                        }
                        t.Rows.Add(tr);
                    }
                }
            }
            foreach (TreeNode childNode in node.Nodes)
            {
                ViewGridRows(t, childNode);
            }
        }

        /// <summary>
        /// Scans the default view of _dataTable for the first row whose ZALTEZAElementHid cell
        /// holds an ElementInfoCS with this Id, and returns null when none matches. The scan is
        /// linear and BuildTree calls it once per tree element, so building costs about elements
        /// times rows. Rows whose cell can't be read are skipped, and _dataTable must already
        /// exist.
        /// </summary>
        public DataRow GetDataRowByElementId(int elementId)
        {
            DataRow result = null;
            foreach (DataRowView rowView in _dataTable.DefaultView)
            {
                DataRow r = rowView.Row;
                try
                {
                    ElementInfoCS ei = r[SystemGlobalParameters.ZALTEZAElementHid_ParameterName] as ElementInfoCS;
                    if (ei != null && ei.Id == elementId)
                    {
                        return r;
                    }
                }
                catch
                {

                }
            }
            return result;
        }
        #endregion Public methods

        #region EventHandlers
        /// <summary>
        /// Сохранить ширину колонок 
        /// </summary>
        private void dataGridView_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            // Widths are remembered by column name for the form's lifetime, so ShowTmpTable can
            // reapply them after every rebinding.
            columnsWidths[e.Column.Name] = e.Column.Width;
        }
        /// <summary>
        /// Returns a new list that holds only the mark parameter info from GlobalValuesBID.
        /// </summary>
        private List<ParameterInfo> DefaultColumnsInitialization(List<ParameterInfo> list)
        {
            list = new List<ParameterInfo>();
            list.Add(GlobalValuesBID.GetMarkParameterInfo());
            return list;
        }

        /// <summary>
        /// Selects in the document the elements of every row that has at least one selected cell;
        /// rows without an element are skipped. Because the selection is cleared first, an empty
        /// grid selection also clears the document selection.
        /// </summary>
        private void dataGridView_SelectionChanged(object sender, EventArgs e)
        {
            var rows = (dataGridView.SelectedCells.Cast<DataGridViewCell>().Select(cell => cell.OwningRow)).Distinct();
            Autodesk.Revit.UI.UIDocument uidoc = commandData.Application.ActiveUIDocument;
            uidoc.Selection.Elements.Clear();
            try
            {
                List<Element> el = new List<Element>();
                foreach (DataGridViewRow row in rows)
                {
                    ElementInfoCS elementInfo = (ElementInfoCS)row.Cells[SystemGlobalParameters.ZALTEZAElementHid_ParameterName].Value;
                    if (elementInfo != null)
                    {
                        if (elementInfo.Element != null)
                        {
                            el.Add(elementInfo.Element);
                        }
                    }
                }
                if (el != null)
                {
                    if (el.Count > 0)
                    {
                        SelectionUtils.SelectElementsInDocument(uidoc, el, false);
                    }
                }
            }
            catch
            {

            }
            // The refresh runs even when selecting failed.
            uidoc.RefreshActiveView();
        }

        /// <summary>
        /// Adds to pipeFixtureInformation every descendant of e, not e itself, that is in the
        /// plumbing-fixture or sprinkler category, and returns the same object. SK rises once per
        /// occurrence, while FixturIdList keeps each id once. For example, two sprinklers and a
        /// plumbing fixture below a pipe give SK 3 and three ids; an object that already holds
        /// counts is added to.
        /// </summary>
        public PipeFixtureInformation CalculateTreeFixtures(SystemTreeElement e, PipeFixtureInformation pipeFixtureInformation)
        {
            foreach (SystemTreeElement te in e.Childs)
            {
                if (te.Element != null && te.Element.Category != null)
                {
                    if (te.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PlumbingFixtures || te.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Sprinklers)
                    {
                        pipeFixtureInformation.SK = pipeFixtureInformation.SK + 1;
                        if (!pipeFixtureInformation.FixturIdList.Contains(te.Element.Id.IntegerValue))
                        {
                            pipeFixtureInformation.FixturIdList.Add(te.Element.Id.IntegerValue);
                        }
                    }
                }
                pipeFixtureInformation = this.CalculateTreeFixtures(te, pipeFixtureInformation);
            }
            return pipeFixtureInformation;
        }

        /// <summary>
        /// Adds every pipe-curve descendant not already present, with whatever
        /// PipeFixtureInformation it holds. The first entry per id wins, including the root entry
        /// added by Init.
        /// </summary>
        private void FillPipeFixtureInformationDictionary(SystemTreeElement e)
        {
            foreach (SystemTreeElement te in e.Childs)
            {
                if (te.Element != null && !this.pipeFixtureInformationDictionary.ContainsKey(te.Element.Id.IntegerValue))
                {
                    if (te.Element.Category != null)
                    {
                        if (te.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeCurves)
                        {
                            this.pipeFixtureInformationDictionary.Add(te.Element.Id.IntegerValue, te.PipeFixtureInformation);
                        }
                    }
                }

                this.FillPipeFixtureInformationDictionary(te);
            }
        }

        /// <summary>
        /// For each selected row on a pipe, takes the fixtures below it from
        /// pipeFixtureInformationDictionary and finds the largest type parameter qpt among them. It
        /// reads qhmax and U from the pipe's system and writes the computed qvz parameter on the
        /// pipe. Pipes missing dictionary information, fixtures or any of these parameters are
        /// skipped.
        /// </summary>
        private void menuItemCalculateQvz_Click(object sender, EventArgs e)
        {
            MEPSystem system = null;
            var rows = (dataGridView.SelectedCells.Cast<DataGridViewCell>().Select(cell => cell.OwningRow)).Distinct();
            Autodesk.Revit.UI.UIDocument uidoc = commandData.Application.ActiveUIDocument;

            foreach (DataGridViewRow row in rows)
            {
                ElementInfoCS elementInfoA = (ElementInfoCS)row.Cells[SystemGlobalParameters.ZALTEZAElementHid_ParameterName].Value;
                if (elementInfoA != null)
                {
                    if (elementInfoA.Element != null)
                    {
                        if (elementInfoA.Element.Category != null)
                        {
                            if (elementInfoA.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeCurves)
                            {
                                try
                                {
                                    MEPCurve mepC = elementInfoA.Element as MEPCurve;
                                    if (mepC != null)
                                    {
                                        if (system == null || (system != null && system.Id.IntegerValue != mepC.MEPSystem.Id.IntegerValue))
                                        {
                                            system = mepC.MEPSystem;
                                        }
                                        // Keys are unique, so SingleOrDefault yields either the
                                        // one entry or a default pair whose Value is null.
                                        var pairToUse = this.pipeFixtureInformationDictionary.Where(trE => trE.Key == elementInfoA.Element.Id.IntegerValue).SingleOrDefault();
                                        if (pairToUse.Value != null)
                                        {
                                            PipeFixtureInformation pipeFixtureInformation = pairToUse.Value;
                                            if (pipeFixtureInformation.FixturIdList != null && pipeFixtureInformation.FixturIdList.Count > 0)
                                            {
                                                double maxqpt = Double.MinValue;
                                                FamilyInstance maxFamilyInstance = null;
                                                Parameter maxQptParameter = null;

                                                Parameter qhmaxParameter = mepC.MEPSystem.get_Parameter("qhmax");
                                                Parameter uParameter = mepC.MEPSystem.get_Parameter("U");

                                                // Fixtures that are not family instances, or whose
                                                // type lacks qpt, are ignored; on a tie the first
                                                // fixture is kept.
                                                for (int i = 0; i < pipeFixtureInformation.FixturIdList.Count; i++)
                                                {
                                                    Element fixtureElement = PelreLia.Revit.BID.ExtentionsLC.Common.ElementInfoCS.GetElement(uidoc.Document, pipeFixtureInformation.FixturIdList[i]);
                                                    FamilyInstance fi = fixtureElement as FamilyInstance;
                                                    if (fi != null)
                                                    {
                                                        if (fi.Symbol != null)
                                                        {
                                                            Parameter qPTParameter = fi.Symbol.get_Parameter("qpt");
                                                            if (qPTParameter != null)
                                                            {
                                                                double qpt = qPTParameter.AsDouble();
                                                                if (qpt > maxqpt)
                                                                {
                                                                    maxFamilyInstance = fi;
                                                                    maxQptParameter = qPTParameter;
                                                                    maxqpt = qpt;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }

                                                if (maxFamilyInstance != null && maxQptParameter != null && qhmaxParameter != null && uParameter != null)
                                                {
                                                    int u = uParameter.AsInteger();
                                                    int N = pipeFixtureInformation.SK;
                                                    // N counts every plumbing fixture among the system's
                                                    // elements, sprinklers not included. SK is used only
                                                    // when the system or its element set is missing.
                                                    if (mepC.MEPSystem != null && mepC.MEPSystem.Elements != null)
                                                    {
                                                        N = 0;  // Количество 
                                                        ElementSet elements = mepC.MEPSystem.Elements;
                                                        foreach (Element elem in elements) 
                                                        {
                                                            if (elem.Category != null)
                                                            {
                                                                if (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PlumbingFixtures)
                                                                {
                                                                    N = N + 1;
                                                                }
                                                            }
                                                        }
                                                    }
                                                    int a = pipeFixtureInformation.SK;
                                                    double qhmax = qhmaxParameter.AsDouble();
                                                    // Worked example: qhmax 2, u 10, maxqpt 0.2 and N
                                                    // 100 give q = 20 / 20 = 1. With a = 5, z = 5 and
                                                    // wtz = 4.985, so relev = 0.2 + 0.777 * 4.985^0.686
                                                    // ≈ 0.2 + 0.777 * 3.010 ≈ 2.539, and qvz = 5 * 0.2 *
                                                    // 2.539 ≈ 2.539.
                                                    double q = (qhmax * u) / (maxqpt * N);
                                                    double relev = 0;
                                                    double z = a * q;
                                                    // relev is 0.2 below z = 0.015, follows the power
                                                    // curve up to z = 10, and stays 0 above 10. If N is
                                                    // 0, q is infinite or NaN, neither branch matches,
                                                    // relev stays 0 and qvz becomes 0.
                                                    if (0.015 <= z && z <= 10)
                                                    {
                                                        double wtz = z - 0.015;
                                                        relev = 0.2 + 0.777 * Math.Pow(wtz, 0.686);
                                                    }
                                                    else if (z < 0.015)
                                                    {
                                                        relev = 0.2;
                                                    }
                                                    double qvz = 5 * maxqpt * relev;
                                                    // A missing qvz parameter makes Set throw, which is
                                                    // caught here, as is a failed Set.
                                                    Parameter qvzParameter = elementInfoA.Element.get_Parameter("qvz");
                                                    try
                                                    {
                                                        qvzParameter.Set(qvz);
                                                    }
                                                    catch(Exception)
                                                    {
                                                    }

                                                }
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Other errors for this pipe are shown in a message box, and
                                    // the loop goes on to the next row.
                                    MessageBox.Show(ex.Message, ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Information);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Binds dt to the grid and restores the saved widths. The width handler is detached while
        /// rebinding, so widths of newly generated columns don't overwrite the saved ones.
        /// DataSourceChanged, raised by these assignments, sets column visibility.
        /// </summary>
        private void ShowTmpTable(DataTable dt)
        {
            dataGridView.ColumnWidthChanged -= dataGridView_ColumnWidthChanged;
            dataGridView.DataSource = null;
            dataGridView.DataSource = dt;

            foreach (string columnName in columnsWidths.Keys)
            {
                if (dataGridView.Columns.Contains(columnName))
                {
                    dataGridView.Columns[columnName].Width = columnsWidths[columnName];
                }
            }
            dataGridView.ColumnWidthChanged += dataGridView_ColumnWidthChanged;
        }

        /// <summary>
        /// Создание короткой таблицы в соответствии со списокм выбранных столбцов
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        private DataTable GetTmpTable(DataTable table, bool withData)
        {
            DataTable tmp = new DataTable();
            foreach (var parameter in selectedParameters)
            {
                if (table.Columns.Contains(parameter))
                {
                    tmp.Columns.Add(parameter, table.Columns[parameter].DataType);
                }
            }

            if (withData)
            {
                foreach (DataRow row in table.Rows)
                {
                    DataRow tmpRow = tmp.NewRow();
                    foreach (DataColumn column in tmp.Columns)
                    {
                        // Values are copied by column name, so every row of table must hold each
                        // kept column.
                        tmpRow[column] = row[column.ColumnName];
                    }
                    tmp.Rows.Add(tmpRow);
                }
            }
            return tmp;
        }

        /// <summary>
        /// Appends the two helper columns to selectedParameters when they are missing, so they are
        /// bound to the grid for the edit, selection and filter handlers to read.
        /// </summary>
        private void AddSpecialColumns()
        {
            if (!selectedParameters.Contains(SystemGlobalParameters.ZALTEZAElementHid_ParameterName))
            {
                selectedParameters.Add(SystemGlobalParameters.ZALTEZAElementHid_ParameterName);
            }

            if (!selectedParameters.Contains(SystemGlobalParameters.ZALTEZAElementHIDParameters_ParameterName))
            {
                selectedParameters.Add(SystemGlobalParameters.ZALTEZAElementHIDParameters_ParameterName);
            }
        }

        /// <summary>
        /// The walk is preorder, and an element reached twice in the tree is added twice.
        /// </summary>
        private void CollectElements(List<ElementInfoCS> elements, SystemTreeElement e)
        {
            if (e.Element != null)
                elements.Add(new ElementInfoCS(e.Element, true));

            foreach (var item in e.Childs)
            {
                CollectElements(elements, item);
            }
        }

        /// <summary>
        /// A column is shown only when BuildTable did not put it in hiddenColumns and it is in
        /// selectedParameters. This runs on every DataSource change, including the null assignment
        /// in ShowTmpTable.
        /// </summary>
        private void dataGridView_DataSourceChanged(object sender, EventArgs e)
        {
            DataGridView grid = (DataGridView)sender;

            foreach (DataGridViewColumn column in grid.Columns)
            {
                column.Visible = !hiddenColumns.Contains(column.Name) && selectedParameters.Contains(column.Name);
            }
        }

        /// <summary>
        /// Any failure, such as a missing or unreadable file, returns null, which Init treats as no
        /// saved choice.
        /// </summary>
        private List<ParameterInfo> LoadSelectedParameters()
        {
            try
            {
                return (List<ParameterInfo>)ApplicationData.DeserializeXml(typeof(List<ParameterInfo>), SystemGlobalParameters.SelectedParametersRadiatorsDataFile);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Errors are shown to the user and not rethrown, so the in-memory selection still applies.
        /// </summary>
        private void SaveSelectedParameters(List<ParameterInfo> selectedParameters)
        {
            try
            {
                ApplicationData.SerializeXml(selectedParameters, SystemGlobalParameters.SelectedParametersRadiatorsDataFile);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// After OK, saves the new column choice and rebuilds the grid for the selected node. It
        /// then reapplies the previous row filter by keeping only rows whose element info was shown
        /// before. Cancelling changes nothing.
        /// </summary>
        private void btSelectParameters_Click(object sender, EventArgs e)
        {
            SelectElementsForm sef = new SelectElementsForm(allParameters, commonParameters, LoadSelectedParameters());
            sef.ShowDialog();
            if (sef.DialogResult == DialogResult.OK)
            {
                SaveSelectedParameters(sef.SelectedParameters);
                this.selectedParameters = new List<string>(sef.SelectedParameters.Select(x => x.Name));
                AddSpecialColumns();

                if (treeViewIn.SelectedNode != null)
                {
                    // The set is filled only when the helper column was bound; if it stays empty,
                    // the rebuilt grid ends up with no rows.
                    HashSet<ElementInfoCS> selectedElementsFromCurrentGridView = new HashSet<ElementInfoCS>();
                    foreach (DataGridViewRow row in dataGridView.Rows)
                    {
                        if (dataGridView.Columns.Contains(SystemGlobalParameters.ZALTEZAElementHid_ParameterName))
                        {
                            ElementInfoCS eic = (ElementInfoCS)row.Cells[SystemGlobalParameters.ZALTEZAElementHid_ParameterName].Value;
                            selectedElementsFromCurrentGridView.Add(eic);
                        }
                    }
                    
                    // Rebuilding from _dataTable drops any filter; FilterRows then restores it
                    // from the saved set.
                    treeViewIn_AfterSelect(treeViewIn, new TreeViewEventArgs(treeViewIn.SelectedNode));
                    FilterRows(a => selectedElementsFromCurrentGridView.Contains((ElementInfoCS)((DataRow)a)[SystemGlobalParameters.ZALTEZAElementHid_ParameterName]));
                }
            }
        }

        /// <summary>
        /// Predicate used by FilterRows; it receives the bound DataRow as an object.
        /// </summary>
        private delegate bool ShowRow<T>(T x);

        /// <summary>
        /// Keeps the shown rows that showRow accepts, cut down to the selected columns; a null
        /// predicate leaves the grid empty. Each filter starts from the rows on screen, so filters
        /// narrow in turn until treeViewIn_AfterSelect rebuilds the grid.
        /// </summary>
        private void FilterRows(ShowRow<object> showRow)
        {
            DataTable tmp = GetTmpTable((DataTable)dataGridView.DataSource, false);

            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                // ShowTmpTable binds the grid to a DataTable, so each bound item is a DataRowView.
                DataRow origRow = ((DataRowView)row.DataBoundItem).Row;

                if (showRow != null && showRow(origRow))
                {
                    DataRow tmpRow = tmp.NewRow();
                    foreach (DataColumn column in tmp.Columns)
                    {
                        tmpRow[column.ColumnName] = origRow[column.ColumnName];
                    }
                    tmp.Rows.Add(tmpRow);
                }
            }

            ShowTmpTable(tmp);
        }

        private void btOk_Click(object sender, EventArgs e)
        {
            // Setting DialogResult alone ends a form shown with ShowDialog; Close also covers a
            // form shown without it.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void btExcel_Click(object sender, EventArgs e)
        {
            // Exports the grid as it is bound now, that is, the selected node's rows after any
            // filters.
            PelreLia.Revit.BID.ExtentionsLC.Export.Excel.ExportToExcel(dataGridView);    
        }

        private void btDrawTable_Click(object sender, EventArgs e)
        {
            this.FindForm();
            // The new-row placeholder is switched off before the grid is handed, with commandData,
            // to TableDataFormatForm.
            dataGridView.AllowUserToAddRows = false;
            PelreLia.Revit.BID.ExtentionsLC.DrawDataTable.TableDataFormatForm tdff = new PelreLia.Revit.BID.ExtentionsLC.DrawDataTable.TableDataFormatForm(dataGridView, commandData);
            tdff.ShowDialog();
        }

        private void copyToClipboardToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The clipboard is cleared first, so with no selected cells it ends up empty.
            Clipboard.Clear();
            if (dataGridView.SelectedCells.Count > 0)
                Clipboard.SetDataObject(dataGridView.GetClipboardContent());
        }

        private void selectColumnToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Takes the first visible column among the selected cells, in SelectedCells order, and
            // adds all its cells to the current selection.
            DataGridViewColumn selectedColumn = dataGridView.SelectedCells
                .Cast<DataGridViewCell>()
                .Where(cell => cell.OwningColumn.Visible)
                .Select(cell => cell.OwningColumn)
                .Distinct()
                .FirstOrDefault();

            if (selectedColumn != null)
            {
                // The selection handler is detached while cells are selected one by one, so the
                // document selection is not rebuilt per cell. It is not raised afterwards, so the
                // document keeps the earlier selection until the grid selection next changes.
                dataGridView.SelectionChanged -= dataGridView_SelectionChanged;

                foreach (DataGridViewRow row in dataGridView.Rows)
                {
                    row.Cells[selectedColumn.Index].Selected = true;
                }

                dataGridView.SelectionChanged += dataGridView_SelectionChanged;
            }
        }

        private void changeValueToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (dataGridView.SelectedCells.Count > 0)
            {
                // The first selected cell seeds the input form. The result goes to every selected
                // cell not marked ReadOnly, and on an editable form each assignment raises
                // CellValueChanged, which writes the value to _dataTable and the element.
                FormGetValue fgv = new FormGetValue(Localization.GetString("globalCaptionChangeValue"), dataGridView.SelectedCells[0]);
                fgv.ShowDialog();

                if (fgv.DialogResult == DialogResult.OK)
                {
                    foreach (DataGridViewCell cell in dataGridView.SelectedCells)
                    {
                        if (!cell.ReadOnly)
                            cell.Value = fgv.ReturnValue;
                    }

                    buttonExcel.Focus();
                }
            }
        }

        /// <summary>
        /// Filters by all the selected cells; FilterByCells decides how several cells combine.
        /// </summary>
        private void filterBySelectedDataToolStripMenuItem_Click(object sender, EventArgs e)
        {
            List<DataGridViewCell> cells = new List<DataGridViewCell>();
            foreach (DataGridViewCell cell in dataGridView.SelectedCells)
            {
                cells.Add(cell);
            }

            FilterByCells(cells);
        }

        /// <summary>
        /// Keeps the shown rows that match the given cells. Within one column, a row must equal any
        /// of the chosen values; across columns, it must match in every column involved. For
        /// example, cells A and B in one column and DN20 in another keep rows with A or B that also
        /// have DN20. With no cells, every row is kept.
        /// </summary>
        private void FilterByCells(List<DataGridViewCell> cells)
        {
            DataTable tmp = GetTmpTable((DataTable)dataGridView.DataSource, false);

            Dictionary<int, bool> selectedCells = new Dictionary<int, bool>(cells.Count);

            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                // The per-column flags are reset for each row.
                selectedCells.Clear();
                foreach (DataGridViewCell cell in cells)
                {
                    if (!selectedCells.ContainsKey(cell.ColumnIndex))
                        selectedCells.Add(cell.ColumnIndex, false);

                    // Values are compared with Equals on the boxed objects, so a 1 stored as an
                    // int does not match 1.0 stored as a double.
                    if (row.Cells[cell.ColumnIndex].Value.Equals(cell.Value))
                        selectedCells[cell.ColumnIndex] = true;
                }
                bool needAdd = true;
                foreach (bool value in selectedCells.Values)
                {
                    if (!value)
                    {
                        needAdd = false;
                        break;
                    }
                }

                DataRow origRow = ((DataRowView)row.DataBoundItem).Row;

                if (needAdd)
                {
                    DataRow tmpRow = tmp.NewRow();
                    foreach (DataColumn column in tmp.Columns)
                    {
                        tmpRow[column.ColumnName] = origRow[column.ColumnName];
                    }
                    tmp.Rows.Add(tmpRow);
                }
            }

            ShowTmpTable(tmp);
        }

        /// <summary>
        /// Removes filters by rebuilding the grid for the selected node from _dataTable; edits
        /// already written back are kept.
        /// </summary>
        private void removeAllFiltersToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TreeViewEventArgs args = new TreeViewEventArgs(treeViewIn.SelectedNode);
            treeViewIn_AfterSelect(sender, args);
        }

        /// <summary>
        /// Builds a table of the sorted, distinct, non-null values of each selected visible column,
        /// taken from visible rows. It lets the user pick values in DistinctValuesForm, then
        /// filters the grid by them through FilterByCells.
        /// </summary>
        private void distinctValuesInColumnToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DataGridViewColumn[] columns = dataGridView.SelectedCells.Cast<DataGridViewCell>().Where(cell => cell.OwningColumn.Visible).Select(cell => cell.OwningColumn).Distinct().ToArray();

            DataTable table = new DataTable();
            foreach (DataGridViewColumn column in dataGridView.Columns)
            {
                if (columns.Contains(column))
                    table.Columns.Add(column.Name, column.ValueType);
            }

            foreach (DataGridViewColumn column in columns)
            {
                var values = dataGridView.Rows.Cast<DataGridViewRow>()
                    .Where(row => row.Visible && row.Cells[column.Index].Value != DBNull.Value)
                    .OrderBy(row => row.Cells[column.Index].Value)
                    .Select(row => row.Cells[column.Index].Value)
                    .Distinct();
                // Columns are filled side by side by index, so row i holds the i-th value of each
                // column and shorter columns leave DBNull. For example, values A, B, C in one
                // column and DN20 in another give the rows (A, DN20), (B, null) and (C, null).
                int i = 0;
                foreach (object value in values)
                {
                    DataRow tableRow;
                    if (i < table.Rows.Count)
                    {
                        tableRow = table.Rows[i];
                    }
                    else
                    {
                        tableRow = table.NewRow();
                        table.Rows.Add(tableRow);
                    }
                    tableRow[column.Name] = value;
                    i++;
                }
            }

            DistinctValuesForm dvf = new DistinctValuesForm(table);
            dvf.ShowDialog();
            if (dvf.DialogResult == DialogResult.OK)
            {
                List<DataGridViewCell> selectedCells = new List<DataGridViewCell>();
                // Each picked value becomes the first grid cell holding it, because FilterByCells
                // works on grid cells and their columns.
                foreach (DataGridViewCell distinctCell in dvf.SelectedCells)
                {
                    foreach (DataGridViewRow row in dataGridView.Rows)
                    {
                        if (distinctCell.Value.Equals(row.Cells[distinctCell.OwningColumn.Name].Value))
                        {
                            selectedCells.Add(row.Cells[distinctCell.OwningColumn.Name]);
                            break;
                        }
                    }
                }

                FilterByCells(selectedCells);
            }
        }

        /// <summary>
        /// Select Column is enabled only when the selected cells span exactly one column. Change
        /// Value also needs that column not to be read-only and no selected cell to be ReadOnly.
        /// Delete Rows keeps the disabled state set by the designer.
        /// </summary>
        private void cmGrid_Opening(object sender, CancelEventArgs e)
        {
            List<DataGridViewColumn> columns = GetSelectedColumns();

            menuItemChangeValue.Enabled = false;
            menuItemSelectColumn.Enabled = false;

            if (columns.Count == 1)
            {
                menuItemSelectColumn.Enabled = true;

                if (!columns[0].ReadOnly)
                {
                    menuItemChangeValue.Enabled = true;
                }
            }

            foreach (DataGridViewCell cell in dataGridView.SelectedCells)
            {
                if (cell.ReadOnly)
                {
                    menuItemChangeValue.Enabled = false;
                    break;
                }
            }
        }

        /// <summary>
        /// Hidden columns are included, unlike the column lists built for Select Column and
        /// Distinct Values.
        /// </summary>
        private List<DataGridViewColumn> GetSelectedColumns()
        {
            return dataGridView.SelectedCells.Cast<DataGridViewCell>().Select(c => c.OwningColumn).Distinct().ToList();
        }

        private void btCancel_Click(object sender, EventArgs e)
        {
            // Setting DialogResult closes a form shown with ShowDialog.
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// The saved position and size are static, so they carry over to later instances of the
        /// form in the same process.
        /// </summary>
        private static int locationX;
        private static int locationY;

        private static int height;
        private static int width;

        /// <summary>
        /// Stores position and size on closing, for SetPosition to use on the next load.
        /// </summary>
        private void BalancingForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            locationX = this.Location.X;
            locationY = this.Location.Y;

            height = this.Height;
            width = this.Width;
        }

        /// <summary>
        /// A saved X of 0 counts as nothing saved, so a form closed exactly at X 0 opens next time
        /// at (100, 100) with its designer size.
        /// </summary>
        private void SetPosition()
        {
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

        private void BalancingFormForm_Load(object sender, EventArgs e)
        {
            SetPosition();
        }
        /// <summary>
        /// F1 opens help through ConfigAppDomain.ShowHelp, ignoring the event arguments.
        /// </summary>
        public void OpenHelp(object sender, System.Windows.Forms.HelpEventArgs hlpevent)
        {
            PelreLia.Revit.BID.ExtentionsLC.Common.ConfigAppDomain.ShowHelp();
        }
        #endregion

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Tree of system elements; its AfterSelect decides what the grid shows.
        /// </summary>
        private System.Windows.Forms.TreeView treeViewIn;
        public System.Windows.Forms.TableLayoutPanel tableLayoutPanelGrid;
        /// <summary>
        /// Bound by ShowTmpTable to the current temporary table; its helper columns carry each
        /// row's element info and its set of editable columns.
        /// </summary>
        private System.Windows.Forms.DataGridView dataGridView;
        /// <summary>
        /// Grid context menu; cmGrid_Opening enables its items from the current selection.
        /// </summary>
        private System.Windows.Forms.ContextMenuStrip cmGrid;
        private System.Windows.Forms.ToolStripMenuItem menuItemChangeValue;
        private System.Windows.Forms.ToolStripMenuItem menuItemDeleteRows;
        private System.Windows.Forms.ToolStripMenuItem menuItemSelectColumn;
        private System.Windows.Forms.ToolStripMenuItem menuItemfilterBySelectedData;
        private System.Windows.Forms.ToolStripMenuItem menuItemdistinctValuesInColumn;
        private System.Windows.Forms.ToolStripMenuItem menuItemRemoveAllFilters;
        private System.Windows.Forms.ToolStripMenuItem menuItemCopyToClipboard;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        public System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel5;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelMain;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelExportDrawSelect;
        private System.Windows.Forms.Button buttonSelectParameters;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelOKCancel;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonExcel;
        private System.Windows.Forms.Button buttonDrawTable;

        /// <summary>
        /// Disposes the designer's component container, which holds cmGrid, before the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the tree in a fixed 190-pixel left panel and the grid with its button row on
        /// the right. It wires the tree, grid, menu, button and form events; the edit handlers are
        /// wired by the constructor instead.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.treeViewIn = new System.Windows.Forms.TreeView();
            this.tableLayoutPanelGrid = new System.Windows.Forms.TableLayoutPanel();
            this.dataGridView = new System.Windows.Forms.DataGridView();
            this.cmGrid = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuItemChangeValue = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemDeleteRows = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.menuItemSelectColumn = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemfilterBySelectedData = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemdistinctValuesInColumn = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemRemoveAllFilters = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.menuItemCopyToClipboard = new System.Windows.Forms.ToolStripMenuItem();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.tableLayoutPanel5 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
            this.buttonDrawTable = new System.Windows.Forms.Button();
            this.buttonExcel = new System.Windows.Forms.Button();
            this.tableLayoutPanelOKCancel = new System.Windows.Forms.TableLayoutPanel();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonSelectParameters = new System.Windows.Forms.Button();
            this.tableLayoutPanelExportDrawSelect = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanelGrid.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            this.cmGrid.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.tableLayoutPanel5.SuspendLayout();
            this.tableLayoutPanelMain.SuspendLayout();
            this.tableLayoutPanelOKCancel.SuspendLayout();
            this.tableLayoutPanelExportDrawSelect.SuspendLayout();
            this.SuspendLayout();
            // 
            // treeViewIn
            // 
            this.treeViewIn.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeViewIn.HideSelection = false;
            this.treeViewIn.Location = new System.Drawing.Point(3, 3);
            this.treeViewIn.Name = "treeViewIn";
            this.treeViewIn.Size = new System.Drawing.Size(184, 451);
            this.treeViewIn.TabIndex = 1;
            this.treeViewIn.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewIn_AfterSelect);
            // 
            // tableLayoutPanelGrid
            // 
            this.tableLayoutPanelGrid.AutoSize = true;
            this.tableLayoutPanelGrid.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanelGrid.ColumnCount = 1;
            this.tableLayoutPanelGrid.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelGrid.Controls.Add(this.tableLayoutPanelExportDrawSelect, 0, 1);
            this.tableLayoutPanelGrid.Controls.Add(this.dataGridView, 0, 0);
            this.tableLayoutPanelGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelGrid.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelGrid.Name = "tableLayoutPanelGrid";
            this.tableLayoutPanelGrid.RowCount = 2;
            this.tableLayoutPanelGrid.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelGrid.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelGrid.Size = new System.Drawing.Size(673, 457);
            this.tableLayoutPanelGrid.TabIndex = 0;
            // 
            // dataGridView
            // 
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView.ContextMenuStrip = this.cmGrid;
            this.dataGridView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView.Location = new System.Drawing.Point(3, 3);
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.Size = new System.Drawing.Size(667, 410);
            this.dataGridView.TabIndex = 5;
            this.dataGridView.DataSourceChanged += new System.EventHandler(this.dataGridView_DataSourceChanged);
            // 
            // cmGrid
            // 
            this.cmGrid.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemChangeValue,
            this.menuItemDeleteRows,
            this.toolStripSeparator3,
            this.menuItemSelectColumn,
            this.menuItemfilterBySelectedData,
            this.menuItemdistinctValuesInColumn,
            this.menuItemRemoveAllFilters,
            this.toolStripSeparator2,
            this.menuItemCopyToClipboard});
            this.cmGrid.Name = "cmGrid";
            this.cmGrid.Size = new System.Drawing.Size(193, 170);
            this.cmGrid.Opening += new System.ComponentModel.CancelEventHandler(this.cmGrid_Opening);
            // 
            // menuItemChangeValue
            // 
            this.menuItemChangeValue.Name = "menuItemChangeValue";
            this.menuItemChangeValue.Size = new System.Drawing.Size(192, 22);
            this.menuItemChangeValue.Text = "Change Value";
            this.menuItemChangeValue.Click += new System.EventHandler(this.changeValueToolStripMenuItem_Click);
            // 
            // menuItemDeleteRows
            // 
            this.menuItemDeleteRows.Enabled = false;
            this.menuItemDeleteRows.Name = "menuItemDeleteRows";
            this.menuItemDeleteRows.Size = new System.Drawing.Size(192, 22);
            this.menuItemDeleteRows.Text = "Delete Rows";
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(189, 6);
            // 
            // menuItemSelectColumn
            // 
            this.menuItemSelectColumn.Name = "menuItemSelectColumn";
            this.menuItemSelectColumn.Size = new System.Drawing.Size(192, 22);
            this.menuItemSelectColumn.Text = "Select Column";
            this.menuItemSelectColumn.Click += new System.EventHandler(this.selectColumnToolStripMenuItem_Click);
            // 
            // menuItemfilterBySelectedData
            // 
            this.menuItemfilterBySelectedData.Name = "menuItemfilterBySelectedData";
            this.menuItemfilterBySelectedData.Size = new System.Drawing.Size(192, 22);
            this.menuItemfilterBySelectedData.Text = "Filter by Selected Data";
            this.menuItemfilterBySelectedData.Click += new System.EventHandler(this.filterBySelectedDataToolStripMenuItem_Click);
            // 
            // menuItemdistinctValuesInColumn
            // 
            this.menuItemdistinctValuesInColumn.Name = "menuItemdistinctValuesInColumn";
            this.menuItemdistinctValuesInColumn.Size = new System.Drawing.Size(192, 22);
            this.menuItemdistinctValuesInColumn.Text = "Distinct Values in Column";
            this.menuItemdistinctValuesInColumn.Click += new System.EventHandler(this.distinctValuesInColumnToolStripMenuItem_Click);
            // 
            // menuItemRemoveAllFilters
            // 
            this.menuItemRemoveAllFilters.Name = "menuItemRemoveAllFilters";
            this.menuItemRemoveAllFilters.Size = new System.Drawing.Size(192, 22);
            this.menuItemRemoveAllFilters.Text = "Remove All Filters";
            this.menuItemRemoveAllFilters.Click += new System.EventHandler(this.removeAllFiltersToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(189, 6);
            // 
            // menuItemCopyToClipboard
            // 
            this.menuItemCopyToClipboard.Name = "menuItemCopyToClipboard";
            this.menuItemCopyToClipboard.Size = new System.Drawing.Size(192, 22);
            this.menuItemCopyToClipboard.Text = "Copy to Clipboard";
            this.menuItemCopyToClipboard.Click += new System.EventHandler(this.copyToClipboardToolStripMenuItem_Click);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.Location = new System.Drawing.Point(8, 8);
            this.splitContainer1.Margin = new System.Windows.Forms.Padding(8, 8, 8, 4);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Panel1.Controls.Add(this.tableLayoutPanel5);
            this.splitContainer1.Panel2.Controls.Add(this.tableLayoutPanelGrid);
            this.splitContainer1.Size = new System.Drawing.Size(867, 457);
            this.splitContainer1.SplitterDistance = 190;
            this.splitContainer1.TabIndex = 3;
            // 
            // tableLayoutPanel5
            // 
            this.tableLayoutPanel5.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel5.ColumnCount = 1;
            this.tableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel5.Controls.Add(this.treeViewIn, 0, 0);
            this.tableLayoutPanel5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel5.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel5.Name = "tableLayoutPanel5";
            this.tableLayoutPanel5.RowCount = 1;
            this.tableLayoutPanel5.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel5.Size = new System.Drawing.Size(190, 457);
            this.tableLayoutPanel5.TabIndex = 2;
            // 
            // tableLayoutPanelMain
            // 
            this.tableLayoutPanelMain.ColumnCount = 1;
            this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelMain.Controls.Add(this.splitContainer1, 0, 0);
            this.tableLayoutPanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelMain.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
            this.tableLayoutPanelMain.RowCount = 1;
            this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelMain.Size = new System.Drawing.Size(883, 469);
            this.tableLayoutPanelMain.TabIndex = 4;
            // 
            // buttonDrawTable
            // 
            this.buttonDrawTable.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.buttonDrawTable.AutoSize = true;
            this.buttonDrawTable.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonDrawTable.Location = new System.Drawing.Point(97, 6);
            this.buttonDrawTable.MinimumSize = new System.Drawing.Size(80, 0);
            this.buttonDrawTable.Name = "buttonDrawTable";
            this.buttonDrawTable.Size = new System.Drawing.Size(80, 23);
            this.buttonDrawTable.TabIndex = 3;
            this.buttonDrawTable.Text = "Draw Table";
            this.buttonDrawTable.UseVisualStyleBackColor = true;
            this.buttonDrawTable.Click += new System.EventHandler(this.btDrawTable_Click);
            // 
            // buttonExcel
            // 
            this.buttonExcel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.buttonExcel.AutoSize = true;
            this.buttonExcel.Location = new System.Drawing.Point(3, 6);
            this.buttonExcel.MinimumSize = new System.Drawing.Size(80, 0);
            this.buttonExcel.Name = "buttonExcel";
            this.buttonExcel.Size = new System.Drawing.Size(88, 23);
            this.buttonExcel.TabIndex = 2;
            this.buttonExcel.Text = "Export to Excel";
            this.buttonExcel.UseVisualStyleBackColor = true;
            this.buttonExcel.Click += new System.EventHandler(this.btExcel_Click);
            // 
            // tableLayoutPanelOKCancel
            // 
            this.tableLayoutPanelOKCancel.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.tableLayoutPanelOKCancel.AutoSize = true;
            this.tableLayoutPanelOKCancel.ColumnCount = 2;
            this.tableLayoutPanelOKCancel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelOKCancel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelOKCancel.Controls.Add(this.buttonOK, 0, 0);
            this.tableLayoutPanelOKCancel.Controls.Add(this.buttonCancel, 1, 0);
            this.tableLayoutPanelOKCancel.Location = new System.Drawing.Point(492, 3);
            this.tableLayoutPanelOKCancel.Name = "tableLayoutPanelOKCancel";
            this.tableLayoutPanelOKCancel.RowCount = 1;
            this.tableLayoutPanelOKCancel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelOKCancel.Size = new System.Drawing.Size(172, 29);
            this.tableLayoutPanelOKCancel.TabIndex = 3;
            // 
            // buttonCancel
            // 
            this.buttonCancel.AutoSize = true;
            this.buttonCancel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonCancel.Location = new System.Drawing.Point(89, 3);
            this.buttonCancel.MinimumSize = new System.Drawing.Size(80, 0);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(80, 23);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.btCancel_Click);
            // 
            // buttonOK
            // 
            this.buttonOK.AutoSize = true;
            this.buttonOK.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonOK.Location = new System.Drawing.Point(3, 3);
            this.buttonOK.MinimumSize = new System.Drawing.Size(80, 0);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(80, 23);
            this.buttonOK.TabIndex = 0;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.btOk_Click);
            // 
            // buttonSelectParameters
            // 
            this.buttonSelectParameters.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.buttonSelectParameters.AutoSize = true;
            this.buttonSelectParameters.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonSelectParameters.Location = new System.Drawing.Point(183, 6);
            this.buttonSelectParameters.MinimumSize = new System.Drawing.Size(80, 0);
            this.buttonSelectParameters.Name = "buttonSelectParameters";
            this.buttonSelectParameters.Size = new System.Drawing.Size(103, 23);
            this.buttonSelectParameters.TabIndex = 1;
            this.buttonSelectParameters.Text = "Select Parameters";
            this.buttonSelectParameters.UseVisualStyleBackColor = true;
            this.buttonSelectParameters.Click += new System.EventHandler(this.btSelectParameters_Click);
            // 
            // tableLayoutPanelExportDrawSelect
            // 
            this.tableLayoutPanelExportDrawSelect.AutoSize = true;
            this.tableLayoutPanelExportDrawSelect.ColumnCount = 4;
            this.tableLayoutPanelExportDrawSelect.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelExportDrawSelect.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelExportDrawSelect.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelExportDrawSelect.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelExportDrawSelect.Controls.Add(this.buttonSelectParameters, 2, 0);
            this.tableLayoutPanelExportDrawSelect.Controls.Add(this.tableLayoutPanelOKCancel, 3, 0);
            this.tableLayoutPanelExportDrawSelect.Controls.Add(this.buttonExcel, 0, 0);
            this.tableLayoutPanelExportDrawSelect.Controls.Add(this.buttonDrawTable, 1, 0);
            this.tableLayoutPanelExportDrawSelect.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelExportDrawSelect.Location = new System.Drawing.Point(3, 419);
            this.tableLayoutPanelExportDrawSelect.Name = "tableLayoutPanelExportDrawSelect";
            this.tableLayoutPanelExportDrawSelect.RowCount = 1;
            this.tableLayoutPanelExportDrawSelect.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelExportDrawSelect.Size = new System.Drawing.Size(667, 35);
            this.tableLayoutPanelExportDrawSelect.TabIndex = 4;
            // 
            // SystemElementsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(883, 469);
            this.Controls.Add(this.tableLayoutPanelMain);
            this.MinimumSize = new System.Drawing.Size(726, 125);
            this.Name = "SystemElementsForm";
            this.ShowIcon = false;
            this.Text = "Balance ";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.BalancingForm_FormClosing);
            this.Load += new System.EventHandler(this.BalancingFormForm_Load);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.OpenHelp);
            this.tableLayoutPanelGrid.ResumeLayout(false);
            this.tableLayoutPanelGrid.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.cmGrid.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.tableLayoutPanel5.ResumeLayout(false);
            this.tableLayoutPanelMain.ResumeLayout(false);
            this.tableLayoutPanelOKCancel.ResumeLayout(false);
            this.tableLayoutPanelOKCancel.PerformLayout();
            this.tableLayoutPanelExportDrawSelect.ResumeLayout(false);
            this.tableLayoutPanelExportDrawSelect.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
