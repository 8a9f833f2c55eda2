/*
 * Adds two context-menu commands to a Revit element grid: one computes a parameter from a formula,
 * and one edits the formula's input values (normatives) for the selected elements. The rule set is
 * a list of FormulaData templates loaded from an XML file. Each template matches a grid column
 * through ParameterName and names, through FormulaDataParameterName, an element parameter that
 * holds a per-element FormulaData serialized as XML. Init must run first: it loads the templates,
 * adds the menu items and stores the command data, whose active document is later used to read
 * project information. Setting normatives writes that per-element XML, and Calculate later reads
 * it back to evaluate the formula and write the result parameter.
 */
using PelreLia.Revit.BID.ExtentionsLC.Common.Normatives;
using PelreLia.Revit.BID.ExtentionsLC.Common.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Utilities = PelreLia.Revit.BID.ExtentionsLC.Utilities.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.FormulaCalculator
{
    public class FormulaCalculator
    {
        /// <summary>
        /// These names serve both as the keys of the inserted menu items and as localization keys
        /// for their text. SetContextOpening finds the items again by the same names.
        /// </summary>
        private const string miFormulaCalculatorCalculate_Name = "miFormulaCalculatorCalculate";
        private const string miFormulaCalculatorSetNormatives_Name = "miFormulaCalculatorSetNormatives";
        private const string NormativeDataItem_ColumnName = "NormativeDataItem";
        /// <summary>
        /// Filled by XML deserialization in Init. SetNormatives and ResetTemplateFormulaData change
        /// the Value of its normative items in place, so those values stay in memory after the
        /// dialog closes.
        /// </summary>
        public List<FormulaData> FormulaDataList;
        /// <summary>
        /// SetNormatives sets this before showing the dialog, and Normatyve_FormShowData reads it
        /// to show the formula text under the grid.
        /// </summary>
        private string _currentFormula = default;
        /// <summary>
        /// Passes a value from Normatyve_CellValidating to Normatyve_CellValidated. It is cleared
        /// once written, so a later edit without a comma writes nothing extra.
        /// </summary>
        private double? _changedValue = default;
        private List<Element> _elements = default;
        private Autodesk.Revit.UI.ExternalCommandData _commandData = default;
        /// <summary>
        /// Used by GetParameter to reach ProjectInformation for project-sourced items. Until
        /// SetCommandData has run it is null, and project lookups return no parameter.
        /// </summary>
        private Autodesk.Revit.DB.Document _document = default;

        // конструктор без параметров необходим для десириализации документа
        public FormulaCalculator() { }

        /// <summary>
        /// Returns null instead of throwing when the file cannot be resolved or deserialized, and
        /// logs the exception.
        /// </summary>
        private static FormulaCalculator Init(string FileName)
        {
            try
            {
                string fullPath = ProgramData.GetFullPath(FileName);

                return Serializer.DeserializeXml(typeof(FormulaCalculator), fullPath) as FormulaCalculator;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine($@" Init(string FileName)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// When loading fails, the menu and command data are left untouched and null is returned,
        /// so callers must check the result before using it.
        /// </summary>
        public static FormulaCalculator Init(ExternalCommandData commandData, string FileName, ref ContextMenuStrip contextMenuStrip)
        {
            FormulaCalculator result = Init(FileName);
            if (result != null)
            {
                result.SetContextMenuStrip(ref contextMenuStrip);
                result.SetCommandData(commandData);
            }
            return result;
        }

        public void SetCommandData(ExternalCommandData commandData)
        {
            _commandData = commandData;
            _document = _commandData.Application.ActiveUIDocument.Document;
        }

        /// <summary>
        /// Each item is inserted at index 0, so the final order at the top of the menu is: set
        /// normatives, calculate, separator, then the menu's existing items.
        /// </summary>
        public void SetContextMenuStrip(ref ContextMenuStrip contextMenuStrip)
        {
            ToolStripSeparator separator = new ToolStripSeparator();
            separator.Name = "miFormulaCalculatorSeparator";
            contextMenuStrip.Items.Insert(0, separator);

            ToolStripMenuItem item = new ToolStripMenuItem();
            item.Name = miFormulaCalculatorCalculate_Name;
            item.Text = Ac.Mui.Localization.GetString(miFormulaCalculatorCalculate_Name);
            item.Click += miFormulaCalculatorCalculate_Click;
            contextMenuStrip.Items.Insert(0, item);

            ToolStripMenuItem itemNormative = new ToolStripMenuItem();
            itemNormative.Name = miFormulaCalculatorSetNormatives_Name;
            itemNormative.Text = Ac.Mui.Localization.GetString(miFormulaCalculatorSetNormatives_Name);
            itemNormative.Click += miFormulaCalculatorSetNormatives_Click;
            contextMenuStrip.Items.Insert(0, itemNormative);
        }

        /// <summary>
        /// Acts only when every selected cell lies in one column and exactly one template is bound
        /// to that column's name. Any other selection returns silently.
        /// </summary>
        private void miFormulaCalculatorCalculate_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem item = sender as ToolStripMenuItem;
            if (item != null)
            {
                ContextMenuStrip contextMenuStrip = item.GetCurrentParent() as ContextMenuStrip;
                if (contextMenuStrip != null)
                {
                    DataGridView dataGridView = contextMenuStrip.SourceControl as DataGridView;
                    if (dataGridView != null)
                    {
                        List<DataGridViewColumn> columns = (from c in dataGridView.SelectedCells.Cast<DataGridViewCell>() select c.OwningColumn).Distinct().ToList();
                        if (columns.Count != 1)
                        {
                            return;
                        }
                        string columnName = columns[0].Name;  //ParameterName
                        List<FormulaData> formulaDataList = GetFormulaData(columnName);
                        if (formulaDataList.Count != 1)
                        {
                            return;
                        }
                        Calculate(columnName, dataGridView);
                    }
                }
            }
        }

        /// <summary>
        /// For each selected row, the element's stored FormulaData XML supplies the formula and its
        /// inputs. Rows whose parameter is empty or whose XML cannot be deserialized are skipped.
        /// The value is written only when the evaluator yields exactly one result.
        /// </summary>
        private void Calculate(string columnName, DataGridView dataGridView)
        {
            FormulaData formulaDataTemplate = GetFormulaDataSingle(columnName);
            if (formulaDataTemplate == null)
            {
                return;
            }
            string parameterName = formulaDataTemplate.FormulaDataParameterName;
            // Several selected cells in one row count as one row, so each element is computed
            // once.
            List<DataGridViewRow> rows = (from c in dataGridView.SelectedCells.Cast<DataGridViewCell>() select c.OwningRow).Distinct().ToList();
            foreach (DataGridViewRow row in rows)
            {
                Element element = GetElement(row);
                string formulaDataString = ElementInfoCS.GetParameterValueString(element, parameterName);
                if (string.IsNullOrEmpty(formulaDataString))
                {
                    continue;
                }
                FormulaData formulaData = Serializer.DeserializeXml(formulaDataString, typeof(FormulaData)) as FormulaData;
                if (formulaData == null)
                {
                    continue;
                }
                // Each normative item becomes one named field with a one-value list, so the
                // evaluator sees a single record. Dictionary.Add throws if two items share a name.
                Dictionary<string, object> fieldNames = new Dictionary<string, object>();
                List<List<object>> listValues = new List<List<object>>();

                foreach (NormativeDataItem normativeDataItem in (formulaData.NormativeData != null && formulaData.NormativeData.NormativeDataItems != null) ? formulaData.NormativeData.NormativeDataItems : new List<NormativeDataItem>())
                {
                    fieldNames.Add(normativeDataItem.Name, null);
                    List<object> values = new List<object>();
                    double value = 0;
                    // Element and project values are read live from the model in internal units
                    // and converted with the item's CalculationDisplayUnitType. A missing
                    // parameter gives 0 through GetParameterValue. Other sources use the stored
                    // Value, which must be set.
                    if (normativeDataItem.Source == NormativeDataItemSource.Element || normativeDataItem.Source == NormativeDataItemSource.Project)
                    {
                        double parameterValue = GetParameterValue(normativeDataItem, element);
                        DisplayUnitType dut = normativeDataItem.CalculationDisplayUnitType.Value;
                        value = MyUnit.CovertFromAPI(dut, parameterValue);
                    }
                    else
                    {
                        value = normativeDataItem.Value.Value;
                    }
                    values.Add(value);
                    listValues.Add(values);
                }
                // CalculateValue is driven through its formula text box: the formula is assigned
                // to the box and Calculate is called, then the selected results are read back.
                CalculateValue.CalculateValue calculateValue = new CalculateValue.CalculateValue(fieldNames, listValues, StorageType.Double);
                calculateValue.TextBoxParametersCalculateFormula.Text = formulaData.Formula;
                calculateValue.Calculate();
                List<object> calculatedValues = calculateValue.SelectedCalculatedValues;
                if (calculatedValues.Count == 1)
                {
                    double calculatedValue = Convert.ToDouble(calculatedValues[0]);
                    ElementInfoCS.SetParameterValue(element, formulaData.ParameterName, calculatedValue);
                }
            }
            // Only a host form that implements IFormFormulaCalculator is told to refresh after the
            // values are written.
            if (dataGridView.FindForm() is IFormFormulaCalculator form)
            {
                form.RefreshFormulaCalculatorForm();
            }
        }

        /// <summary>
        /// Uses the same single-column, single-template check as the calculate command before
        /// opening the normatives dialog.
        /// </summary>
        private void miFormulaCalculatorSetNormatives_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem item = sender as ToolStripMenuItem;
            if (item != null)
            {
                ContextMenuStrip contextMenuStrip = item.GetCurrentParent() as ContextMenuStrip;
                if (contextMenuStrip != null)
                {
                    DataGridView dataGridView = contextMenuStrip.SourceControl as DataGridView;
                    if (dataGridView != null)
                    {
                        List<DataGridViewColumn> columns = (from c in dataGridView.SelectedCells.Cast<DataGridViewCell>() select c.OwningColumn).Distinct().ToList();
                        if (columns.Count != 1)
                        {
                            return;
                        }
                        string columnName = columns[0].Name;  //ParameterName
                        List<FormulaData> formulaDataList = GetFormulaData(columnName);
                        if (formulaDataList.Count != 1)
                        {
                            return;
                        }
                        FormulaData formulaData = formulaDataList[0];
                        SetNormatives(formulaData, dataGridView);
                    }
                }
            }
        }

        /// <summary>
        /// A null element means project-level items are checked against ProjectInformation;
        /// otherwise element-level items are checked against that element. Every matching item must
        /// resolve to a Double parameter whose magnitude is at least 0.001. For example, a stored
        /// 0.0005 fails the whole check. Each item that passes is cloned with its converted value
        /// and appended to foundNormativeDataItems, so the list builds up over repeated calls.
        /// </summary>
        private bool CheckParameters(FormulaData templateFormulaData, Element element, ref List<NormativeDataItem> foundNormativeDataItems)
        {
            try
            {
                NormativeDataItemSource nds = NormativeDataItemSource.Undefined;
                if (element is null)
                {
                    nds = NormativeDataItemSource.Project;
                }
                else
                {
                    nds = NormativeDataItemSource.Element;
                }

                // When the template has no items of this source, the check passes and nothing is
                // appended.
                var source = templateFormulaData.NormativeData.NormativeDataItems.Where(item => item.Source == nds);
                if (source.Count() == 0)
                {
                    return true;
                }

                foreach (NormativeDataItem item in source)
                {
                    Parameter parameter = GetParameter(item, element);
                    if (parameter == null)
                    {
                        return false;
                    }
                    if (parameter.StorageType != StorageType.Double)
                    {
                        return false;
                    }
                    if (Math.Abs(parameter.AsDouble()) < 0.001)
                    {
                        return false;
                    }
                    if (item != null)
                    {
                        NormativeDataItem foundItem = item.Clone();
                        DisplayUnitType dut = item.CalculationDisplayUnitType.Value;
                        foundItem.Value = MyUnit.CovertFromAPI(dut, parameter.AsDouble());


                        foundNormativeDataItems.Add
                            (
                                foundItem
                            );
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any exception, such as the template having no NormativeData, makes the check
                // fail.
                DebugUtilities.WriteLine($@" CheckProjectInfoParameters(FormulaData templateFormulaData)  ", ex);
            }
            return false;
        }

        /// <summary>
        /// Returns 0 when the parameter cannot be found, because the null access is caught and
        /// logged.
        /// </summary>
        private double GetParameterValue(NormativeDataItem normativeDataItem, Element element)
        {
            try
            {
                Parameter parameter = GetParameter(normativeDataItem, element);
                return parameter.AsDouble();
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine($@" GetParameterValue(NormativeDataItem normativeDataItem, Element element)  ", ex);
            }
            return 0;
        }

        /// <summary>
        /// Project-sourced items always read from ProjectInformation, whatever element is passed
        /// in. An item is looked up by its Name unless it carries a BuiltInParameter.
        /// </summary>
        private Parameter GetParameter(NormativeDataItem normativeDataItem, Element element)
        {
            Parameter parameter = null;
            try
            {
                if (normativeDataItem.Source == NormativeDataItemSource.Project)
                {
                    element = _document.ProjectInformation;
                }
                if (normativeDataItem.BuiltInParameter.HasValue == false)
                {
                    parameter = ElementInfoCS.GetParameter(element, normativeDataItem.Name);
                }
                else
                {
                    BuiltInParameter builtInParameter = normativeDataItem.BuiltInParameter.Value;
                    parameter = ElementInfoCS.GetParameter(element, builtInParameter);
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine($@"  GetParameter(NormativeDataItem normativeDataItem)  ", ex);
            }
            return parameter;
        }
        /// <summary>
        /// Validates the model values first, then seeds the dialog from values already stored on
        /// the selected elements, or from live parameter values when none are stored. On OK it
        /// writes the edited set back to every selected element. A failed check for the project or
        /// for any row ends the method with no dialog and no message.
        /// </summary>
        private void SetNormatives(FormulaData templateFormulaData, DataGridView dataGridView)
        {
            List<NormativeDataItem> teamplateNormativeDataItems = new List<NormativeDataItem>();

            // One list collects the project items here and each row's element items in the loop
            // below, so the fallback reset can compare values across all elements.
            if (!CheckParameters(templateFormulaData, null, ref teamplateNormativeDataItems))
            {
                return;
            }
            string normativeDataItemColumnName = "NormativeDataItem";

            List<DataGridViewRow> rows = (from c in dataGridView.SelectedCells.Cast<DataGridViewCell>() select c.OwningRow).Distinct().ToList();
            List<FormulaData> foundFormulaData = new List<FormulaData>();
            foreach (DataGridViewRow row in rows)
            {
                Element element = GetElement(row);
                if (!CheckParameters(templateFormulaData, element, ref teamplateNormativeDataItems))
                {
                    return;
                }
                // Reads the FormulaData this element already stores, if any, so earlier normatives
                // can be shown again.
                FormulaData formulaData = FormulaData.Deserialize(element, templateFormulaData.FormulaDataParameterName);


                if (formulaData != null)
                {
                    foundFormulaData.Add(formulaData);
                }
            }

            // When any element already stores data, its values take priority over live parameter
            // values. Rows without stored data then have no effect on the seeded values.
            if (foundFormulaData.Count > 0)
            {
                ResetTemplateFormulaData(ref templateFormulaData, foundFormulaData);
            }
            else
            {
                ResetTemplateFormulaData(ref templateFormulaData, teamplateNormativeDataItems);
            }
            // The first column holds the NormativeDataItem object itself, so the event handlers
            // and the OK step can get back the item behind each row.
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add(normativeDataItemColumnName, typeof(NormativeDataItem));
            dataTable.Columns.Add("Name");
            dataTable.Columns.Add("CalculationUnit");
            dataTable.Columns.Add("Source");
            dataTable.Columns.Add("Value", typeof(double));
            FormulaData formulaDataTemplate = templateFormulaData;
            foreach (NormativeDataItem item in formulaDataTemplate.NormativeData.NormativeDataItems)
            {
                DataRow dataRow = dataTable.NewRow();
                dataRow[normativeDataItemColumnName] = item;
                dataRow["Name"] = item.Name;
                // A null Value becomes DBNull, which shows as an empty cell and is how mixed
                // values across elements appear.
                if (!item.Value.HasValue)
                {
                    dataRow["Value"] = System.DBNull.Value;
                }
                else
                {
                    dataRow["Value"] = item.Value;
                }
                dataRow["Source"] = item.Source.ToString();
                dataRow["CalculationUnit"] = item.CalculationUnit;
                dataTable.Rows.Add(dataRow);
            }

            string miFormulaCalculatorSetNormatives_Name = Ac.Mui.Localization.GetString("miFormulaCalculatorSetNormatives");

            FormShowData form = new FormShowData
                (
                        dataTable.DefaultView,
                        miFormulaCalculatorSetNormatives_Name,
                        DataGridViewSelectionMode.CellSelect,
                        new bool[] { false },
                        new int[] {10},
                        new string[] { normativeDataItemColumnName, "Name", "CalculationUnit", "Source", "Value" }
                );
            // Must be set before ShowDialog, because Normatyve_FormShowData reads it when the form
            // is shown.
            _currentFormula = formulaDataTemplate.Formula;
            form.ShowDataAfterShown += Normatyve_FormShowData;
            form.ShowDataOkValidator += Normatyve_ValidateOK;
            form.ShowDataCellDoubleClick += Normatyve_CellDoubleClick;
            form.dataGrid.CellValidating += Normatyve_CellValidating;
            form.dataGrid.CellValidated += Normatyve_CellValidated;

            DialogResult result = form.ShowDialog();
            if (result == DialogResult.OK)
            {
                // Builds new normative data from the grid rows rather than from the template, so
                // the edits apply only to what is written to the elements.
                FormulaData normativeFormulaData = formulaDataTemplate.Clone(false);
                normativeFormulaData.NormativeData = new NormativeData();
                normativeFormulaData.NormativeData.NormativeDataItems = new List<NormativeDataItem>();
                foreach (DataGridViewRow row in form.dataGrid.Rows)
                {
                    if (row.Cells[normativeDataItemColumnName].Value is NormativeDataItem normativeDataItem)
                    {
                        NormativeDataItem normativeDataItemNew = normativeDataItem.Clone();
                        // Element and project values are stored as null because Calculate reads
                        // them live from the model. Only the other sources keep the value typed in
                        // the grid.
                        if (normativeDataItemNew.Source == NormativeDataItemSource.Element ||
                            normativeDataItemNew.Source == NormativeDataItemSource.Project)
                        {

                            normativeDataItemNew.Value = null;
                        }
                        else
                        {
                            // The cast relies on Normatyve_ValidateOK having refused OK while any
                            // non-element, non-project row had an empty Value.
                            normativeDataItemNew.Value = (double)row.Cells["Value"].Value;
                        }
                        normativeFormulaData.NormativeData.NormativeDataItems.Add(normativeDataItemNew);

                    }
                }
                // Each distinct document is collected so it is regenerated once after all of its
                // elements are written.
                HashSet<Document> documents = new HashSet<Document>();
                foreach (DataGridViewRow row in rows)
                {
                    Element element = GetElement(row);
                    normativeFormulaData.Serialize(element);
                    documents.Add(element.Document);
                }

                foreach (Document doc in documents)
                {
                    Utilities.Utilities.RegenerateDocument(doc);
                }
                // Recolors the source grid so the rows that now store normative data turn green.
                SetGridCellsColors(dataGridView);
            }
        }

        /// <summary>
        /// The first element's stored values overwrite the template's values by name. Each later
        /// element then clears any value that differs by more than 0.001. For example, values 2.0
        /// and 2.0005 keep 2.0, while 2.0 and 2.1 leave the cell empty. An empty template value is
        /// not compared again.
        /// </summary>
        private void ResetTemplateFormulaData(ref FormulaData templateFormulaData, List<FormulaData> foundFormulaData)
        {
            FormulaData firstFormulaData = foundFormulaData[0];
            foreach (NormativeDataItem item in templateFormulaData.NormativeData.NormativeDataItems)
            {
                NormativeDataItem itemFromFirstFormulaData = firstFormulaData.GetItem(item.Name);
                if (itemFromFirstFormulaData != null)
                {
                    item.Value = itemFromFirstFormulaData.Value;
                }
            }

            for (int i = 1; i < foundFormulaData.Count; i++)
            {
                foreach (NormativeDataItem templateItem in templateFormulaData.NormativeData.NormativeDataItems)
                {
                    if (templateItem.Value.HasValue == false)
                        continue;
                    NormativeDataItem foundItem = foundFormulaData[i].GetItem(templateItem.Name);
                    if (foundItem.Value.HasValue == false)
                        continue;
                    if (Math.Abs(templateItem.Value.Value - foundItem.Value.Value) > 0.001)
                    {
                        templateItem.Value = null;
                    }
                }
            }
        }

        /// <summary>
        /// Used when no element stores data. For each item name, the first collected value is
        /// copied into the template, and the first later value that differs by more than 0.001
        /// clears it. For example, a project value of 5 and element values of 5 and 6 leave it
        /// empty.
        /// </summary>
        private void ResetTemplateFormulaData(ref FormulaData templateFormulaData, List<NormativeDataItem> foundNormativeDataItems)
        {
            List<string> names = (from item in foundNormativeDataItems.Cast<NormativeDataItem>() select item.Name).Distinct().ToList();
            foreach (string source in names)
            {
                List<NormativeDataItem> items = foundNormativeDataItems.Cast<NormativeDataItem>().Where(item => item.Name == source).ToList();
                if (items.Count > 0)
                {
                    NormativeDataItem normativeDataItem = items[0];
                    // Assumes each collected name exists in the template and that every collected
                    // Value is set. This holds because the items are cloned from the template in
                    // CheckParameters.
                    templateFormulaData.GetItem(normativeDataItem.Name).Value = normativeDataItem.Value;
                    for (int i = 1; i < items.Count; i++)
                    {
                        normativeDataItem = items[i];
                        NormativeDataItem itemSource = templateFormulaData.GetItem(normativeDataItem.Name);
                        if (Math.Abs(normativeDataItem.Value.Value - itemSource.Value.Value) > 0.001)
                        {
                            itemSource.Value = null;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when the grid has no ElementObject column (nor the element browser's
        /// ZALTEZAElementHid) or the cell holds no Element; callers such as Calculate pass this
        /// result on without checking it.
        /// </summary>
        private Element GetElement(DataGridViewRow row)
        {
            Element element = null;
            if (row.DataGridView.Columns.Contains("ElementObject"))
            {
                element = row.Cells["ElementObject"].Value as Element;
            }
            else if (row.DataGridView.Columns.Contains("ZALTEZAElementHid"))
            {
                element = (row.Cells["ZALTEZAElementHid"].Value as ElementInfoCS)?.Element;
            }
            return element;
        }

        /// <summary>
        /// Runs after CellValidating for the same cell and replaces the committed cell value with
        /// the number parsed there.
        /// </summary>
        private void Normatyve_CellValidated(object sender, DataGridViewCellEventArgs e)
        {
            if (_changedValue.HasValue)
            {
                DataGridView dataGridView = sender as DataGridView;
                if (dataGridView != null)
                {
                    dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = _changedValue;
                    _changedValue = null;
                }
            }
        }

        private void Normatyve_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            DataGridView form = sender as DataGridView;
            if (form != null)
            {
                if (form.Columns[e.ColumnIndex].Name == "Value")
                {
                    string txt = e.FormattedValue.ToString();
                    int index = txt.LastIndexOf(",");
                    if (index > -1)
                    {
                        try
                        {
                            _changedValue = Convert.ToDouble(txt.Replace(",", "."));
                        }
                        catch (Exception ex)
                        {
                            _changedValue = null;
                            DebugUtilities.WriteLine($@" Normatyve_CellValidating(System.Object sender, System.Windows.Forms.DataGridViewCellValidatingEventArgs e)  ", ex);
                        }
                    }
                }
            }
            e.Cancel = false;
        }

        /// <summary>
        /// Double-clicking a Value cell of a normative-sourced item opens the item's linked file,
        /// if it has one. Other sources ignore the click.
        /// </summary>
        private void Normatyve_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            DataGridView form = sender as DataGridView;
            if (form != null)
            {
                if (form.Columns[e.ColumnIndex].Name == "Value")
                {
                    NormativeDataItem normativeDataItem = form.Rows[e.RowIndex].Cells["NormativeDataItem"].Value as NormativeDataItem;
                    if (normativeDataItem != null)
                    {
                        if (normativeDataItem.Source == NormativeDataItemSource.Normative)
                        {
                            if (!string.IsNullOrEmpty(normativeDataItem.FileName))
                            {
                                ProgramData.OpenFile(normativeDataItem.FileName);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Refuses OK while any row has an empty Value, unless that row's item is sourced from the
        /// element or the project. Those rows may stay empty because their values are not taken
        /// from the grid.
        /// </summary>
        private void Normatyve_ValidateOK(object sender, EventArgs e)
        {
            FormShowData formShowObjectData = sender as FormShowData;
            if (formShowObjectData != null)
            {
                DataGridView dataGridView = formShowObjectData.dataGrid;
                foreach (DataGridViewRow row in dataGridView.Rows)
                {
                    if (row.Cells["Value"].Value is System.DBNull)
                    {
                        NormativeDataItem normativeDataItem = row.Cells["NormativeDataItem"].Value as NormativeDataItem;
                        if (normativeDataItem == null)
                        {
                            formShowObjectData.OkValidated = false;
                            formShowObjectData.OkValidationMessage = "vz Test";
                            return;
                        }
                        if (normativeDataItem.Source != NormativeDataItemSource.Element &&
                            normativeDataItem.Source != NormativeDataItemSource.Project)
                        {
                            formShowObjectData.OkValidated = false;
                            formShowObjectData.OkValidationMessage = "vz Test";
                            return;
                        }
                    }
                }
            }
            formShowObjectData.OkValidated = true;
        }

        /// <summary>
        /// Makes only the Value column editable, then locks and greys rows whose values come from
        /// the model. It hides the form's message control and adds a label that shows the current
        /// formula.
        /// </summary>
        private void Normatyve_FormShowData(object sender, EventArgs e)
        {
            FormShowData form = sender as FormShowData;
            if (form != null)
            {
                form.dataGrid.ReadOnly = false;
                form.dataGrid.RowHeadersVisible = false;
                foreach (DataGridViewColumn column in form.dataGrid.Columns)
                {
                    column.ReadOnly = true;
                }
                form.dataGrid.Columns["Value"].ReadOnly = false;
                foreach (DataGridViewRow row in form.dataGrid.Rows)
                {
                    NormativeDataItem normativeDataItem = row.Cells["NormativeDataItem"].Value as NormativeDataItem;
                    if (normativeDataItem != null)
                    {
                        if (normativeDataItem.Source == NormativeDataItemSource.Element ||
                            normativeDataItem.Source == NormativeDataItemSource.Project)
                        {
                            row.Cells["Value"].ReadOnly = true;
                            foreach (DataGridViewCell cell in row.Cells)
                            {
                                cell.Style.BackColor = System.Drawing.Color.LightGray;
                            }
                        }
                    }
                }

                form._msg.Visible = false;

                Label label2 = new System.Windows.Forms.Label();
                label2.AutoSize = true;
                label2.Dock = System.Windows.Forms.DockStyle.Bottom;
                label2.Location = new System.Drawing.Point(3, 0);
                label2.Name = "formulaMessageLabel";
                label2.Size = new System.Drawing.Size(35, 13);
                label2.TabIndex = 5;
                label2.Text = _currentFormula;
                form.tableLayoutPanelContainer.Controls.Add(label2, 1, 0);
            }
        }

        /// <summary>
        /// Matches on ParameterName, which the grid uses as a column name. The result may hold
        /// several templates, and callers that need exactly one reject that case.
        /// </summary>
        public List<FormulaData> GetFormulaData(string parameterName)
        {
            return FormulaDataList.Where(item => item.ParameterName == parameterName).ToList();
        }

        /// <summary>
        /// Returns null both when no template matches and when more than one does.
        /// </summary>
        public FormulaData GetFormulaDataSingle(string parameterName)
        {
            List<FormulaData> formulaDataList = GetFormulaData(parameterName);
            if (formulaDataList.Count == 1)
            {
                return formulaDataList[0];
            }
            return null;
        }

        /// <summary>
        /// Окрашивает ячейки с числовыми параметрами в зависимости от наличия в элементе значения - зеленый, отсутствия значения - красный
        /// </summary>
        /// <param name="dataGridView"></param>
        public void SetGridCellsColors(string elementColumnName, bool isElement, DataGridView dataGridView)
        {
            // The element is taken from the named column only when isElement is true. Otherwise no
            // row is colored. Rows whose element lacks the storage parameter keep their current
            // color.
            try
            {
                foreach (FormulaData formulaData in FormulaDataList)
                {
                    foreach (DataGridViewRow row in dataGridView.Rows)
                    {
                        if (dataGridView.Columns.Contains(formulaData.ParameterName))
                        {
                            Element element = null;
                            if (isElement)
                            {
                                element = row.Cells[elementColumnName].Value as Element;
                            }
                            if (element != null)
                            {
                                Parameter parameter = ElementInfoCS.GetParameter(element, formulaData.FormulaDataParameterName);
                                if (parameter != null)
                                {
                                    string stringValue = parameter.AsString();
                                    if (string.IsNullOrEmpty(stringValue))
                                    {
                                        row.Cells[formulaData.ParameterName].Style.BackColor = System.Drawing.Color.LightPink;  // компоновка-расчет-red_3
                                    }
                                    else
                                    {
                                        row.Cells[formulaData.ParameterName].Style.BackColor = System.Drawing.Color.LightGreen;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine($@" SetGridCellsColors(System.Windows.Forms.DataGridView dataGridView)  ", ex);
            }
        }

        /// <summary>
        /// Окрашивает ячейки с числовыми параметрами в зависимости от наличия в элементе значения - зеленый, отсутствия значения - красный
        /// </summary>
        /// <param name="dataGridView"></param>
        public void SetGridCellsColors(DataGridView dataGridView)
        {
            // Same as the overload above, but finds each row's element with GetElement, so it
            // works with either supported element column.
            try
            {
                foreach (FormulaData formulaData in FormulaDataList)
                {
                    foreach (DataGridViewRow row in dataGridView.Rows)
                    {
                        if (dataGridView.Columns.Contains(formulaData.ParameterName))
                        {
                            Element element = GetElement(row);
                            if (element != null)
                            {
                                Parameter parameter = ElementInfoCS.GetParameter(element, formulaData.FormulaDataParameterName);
                                if (parameter != null)
                                {
                                    string stringValue = parameter.AsString();
                                    if (string.IsNullOrEmpty(stringValue))
                                    {
                                        row.Cells[formulaData.ParameterName].Style.BackColor = System.Drawing.Color.LightPink;  // компоновка-расчет-red_3
                                    }
                                    else
                                    {
                                        row.Cells[formulaData.ParameterName].Style.BackColor = System.Drawing.Color.LightGreen;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine($@" SetGridCellsColors(System.Windows.Forms.DataGridView dataGridView)  ", ex);
            }
        }
        /// <summary>
        /// Each item has its own try block, so a missing item, for which the collection's name
        /// lookup returns null, is logged without stopping the update of the other item.
        /// </summary>
        public void SetContextOpening(ref ContextMenuStrip contextMenuStrip, bool enabled)
        {
            try
            {
                contextMenuStrip.Items[miFormulaCalculatorCalculate_Name].Enabled = enabled;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine($@" SetContextOpening(ref System.Windows.Forms.ContextMenuStrip contextMenuStrip, bool enabled)  ", ex);
            }
            try
            {
                contextMenuStrip.Items[miFormulaCalculatorSetNormatives_Name].Enabled = enabled;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine($@" SetContextOpening(ref System.Windows.Forms.ContextMenuStrip contextMenuStrip, bool enabled)  ", ex);
            }
        }

        /// <summary>
        /// Both items are enabled when at least one template is bound to the column. The commands
        /// themselves still need exactly one, so with duplicate bindings the items are enabled but
        /// a click does nothing.
        /// </summary>
        public void SetContextOpening(ref ContextMenuStrip contextMenuStrip, string parameterName)
        {
            bool enabled = false;
            foreach (FormulaData item in FormulaDataList)
            {
                if (item.ParameterName == parameterName)
                {
                    enabled = true;
                    break;
                }
            }
            try
            {
                contextMenuStrip.Items[miFormulaCalculatorCalculate_Name].Enabled = enabled;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine($@" SetContextOpening(ref System.Windows.Forms.ContextMenuStrip contextMenuStrip, bool enabled)  ", ex);
            }
            try
            {
                contextMenuStrip.Items[miFormulaCalculatorSetNormatives_Name].Enabled = enabled;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine($@" SetContextOpening(ref System.Windows.Forms.ContextMenuStrip contextMenuStrip, bool enabled)  ", ex);
            }
        }
        /// <summary>
        /// Implemented by a host form that wants its display refreshed after Calculate has written
        /// new parameter values for its grid.
        /// </summary>
        public interface IFormFormulaCalculator
        {
            void RefreshFormulaCalculatorForm();

        }

    }

}
