/*
 * Shows a RuleParameterSet as a grid of read-only captions and editable values, with an optional
 * group picture on the left and an optional preview picture on the right. The calls must run in
 * order: Init binds the set's table and sizes the layout, SetData swaps in check box or list cells
 * per parameter and sets _isLoaded, and GetRuleParameterSet copies the edited values back into the
 * same set. Grid row i is matched to RuleParameters[i] by position, so both must keep the same
 * order. A host can take over clicks, validation and double-clicks by assigning the External
 * delegate fields.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Data;
 
using Autodesk.Revit.DB;

using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using PelreLia.Revit.BID.ExtentionsLC.Common.Serializations.RuleParameters;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;
using PelreLia.Revit.BID.ExtentionsLC.Calculate.Areas;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Forms
{
    public partial class RuleParameterSetControl : UserControl
    {

        public RuleParameterSetControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// When set, these take over from the built-in behaviour: the group image and visualization
        /// double-clicks, and the cell click after the shared combo handling. Validation is
        /// forwarded only once _isLoaded is true.
        /// </summary>
        public DataGridViewCellValidatingEventHandler ExternalCellValidating;
        public DataGridViewCellEventHandler ExternalCellClick;
        public EventHandler ExternalGroupImageDoubleClick;
        public EventHandler ExternalVisualizationDoubleClick;

        /// <summary>
        /// Set by Init and read by every other method, so Init must run before any event or getter.
        /// </summary>
        public RuleParameterSet _parameterSet;
        /// <summary>
        /// Passed to FormShowImages when the group image is double-clicked; nothing in this class
        /// assigns it.
        /// </summary>
        public bool _showText;

        /// <summary>
        /// Stays false while Init and SetData bind and replace cells, so the host's validation
        /// handler does not see those changes.
        /// </summary>
        protected bool _isLoaded = false;
        DataTable _data;

        public void Init(RuleParameterSet parameterSet)
        {
            _parameterSet = parameterSet;
            groupBoxData.Text = parameterSet.Caption;

            // The table supplies the Name, RuleParameter, Caption and Value columns used below;
            // Clone copies only the schema, so rows are copied over one by one.
            _data = _parameterSet.ToDataTable();
            // A Yes/No value is held as a bool, which its check box shows.
            DataTable data = _data.Clone();
            // The column is retyped before any row is added, so it can hold a bool in some rows
            // and text in others.
            data.Columns["Value"].DataType = typeof(object);
            foreach (DataRow row in _data.Rows)
            {
                DataRow copy = data.Rows.Add(row.ItemArray);
                RuleParameter rp = copy["RuleParameter"] as RuleParameter;
                bool value;
                // For a bool parameter, the text "True" becomes true; text that bool.TryParse
                // rejects, such as "yes", stays a string.
                if (rp != null && typeof(bool).Equals(rp.DataType) && bool.TryParse(copy["Value"] as string, out value))
                    copy["Value"] = value;
            }
            _data = data;

            // Clearing the source first makes the grid regenerate its columns when Init runs again
            // with a new table.
            dataGrid.DataSource = null;
            dataGrid.DataSource = _data;
            
            dataGrid.Columns["Name"].Visible = false;
            dataGrid.Columns["Name"].ReadOnly = true;

            dataGrid.Columns["RuleParameter"].Visible = false;
            dataGrid.Columns["RuleParameter"].ReadOnly = true;

            dataGrid.Columns["Caption"].ReadOnly = true;
            dataGrid.Columns["Value"].ReadOnly = false;

            dataGrid.ColumnHeadersVisible = false;
            dataGrid.RowHeadersVisible = false;

            // Widths of 10 pixels or less, including 0, are ignored and the Fill sizing applies.
            if (_parameterSet.CaptionWidth > 10)
            {
                dataGrid.Columns["Caption"].Width = _parameterSet.CaptionWidth;
            }
            if (_parameterSet.ValueWidth > 10)
            {
                dataGrid.Columns["Value"].Width = _parameterSet.ValueWidth;
            }

            if (_parameterSet.Resource == null)
            {
                // The hidden picture's width goes to the grid; with the designer sizes, 349 plus
                // 85 gives 434.
                dataGrid.Width += pictureBoxGroupImage.Width;
                pictureBoxGroupImage.Visible = false;
            }
            else
            {
                pictureBoxGroupImage.Image = _parameterSet.Resource.GetImageDefault();
            }

            if (_parameterSet.VisualisationSize == null)
            {
                dataGrid.Width += pictureBoxVisualization.Width;
                pictureBoxVisualization.Visible = false;
            }
            else
            {
                pictureBoxVisualization.Visible = true;

                // The old width is kept so the grid absorbs the change: resizing from 85 to 120
                // takes 35 from the grid, and resizing to 60 gives it 25.
                int w = pictureBoxVisualization.Width;

                pictureBoxVisualization.Size = new Size(
                    _parameterSet.VisualisationSize.Width,
                    _parameterSet.VisualisationSize.Height );

                dataGrid.Width += w - pictureBoxVisualization.Width;
            }
        }
        /// <summary>
        /// Unless a host handles it, opens an image picker over the set's resource images, with the
        /// current key preselected and the list from GetPictureSort. On OK, the chosen key is
        /// stored in Resource.Value and its image is shown.
        /// </summary>
        public void PictureBoxGroupImage_DoubleClick(object sender, EventArgs e)
        {
            if (ExternalGroupImageDoubleClick != null)
            {
                ExternalGroupImageDoubleClick(sender, e);
                return;
            }

            var list = _parameterSet.GetPictureSort();
            FormShowImages form = new FormShowImages(
                _parameterSet.Resource.Resource,
                pictureBoxGroupImage.Size,
                _parameterSet.Resource.Value,
                _showText, list);
            form.Text = this.FindForm().Text;
            form.Width = 552;
            form.Height = 434;
            form.ShowDialog();
            if (form.DialogResult == DialogResult.OK)
            {
                // Takes the first selected item's ImageKey as the new value.
                _parameterSet.Resource.Value =
                    form.ListViewImages.SelectedItems[0].ImageKey;
                pictureBoxGroupImage.Image =
                    form.GetImage();
            }
        }

        /// <summary>
        /// Must run after Init. It walks RuleParameters by index, hides Hidden rows and gives each
        /// Value cell an editor: a check box for bool, a list for KeyValues, otherwise one built
        /// from DataSource. Rows matching none of these keep the text cell.
        /// </summary>
        public void SetData()
        {
            if (dataGrid.Rows.Count > 0)
            {
                try
                {
                    // Makes the first row's Value cell current; any failure is ignored so setup
                    // continues.
                    dataGrid.CurrentCell = dataGrid.Rows[0].Cells["Value"];
                }
                catch
                {
                }
            }

            for (int i = 0; i <= _parameterSet.RuleParameters.Count - 1; i++)
            {
                RuleParameter parameter = _parameterSet.RuleParameters[i];

                if (parameter.Hidden)
                {
                    dataGrid.Rows[i].Visible = false;
                }

                if (parameter.DataType != null 
                    && parameter.DataType.Equals(typeof(bool)))
                {
                    dataGrid.Rows[i].Cells["Value"] =
                        new DataGridViewCheckBoxCell();
                }
                else
                    if ( parameter.KeyValues != null && parameter.KeyValues.Count > 0)
                    {
                        DataGridViewCell cell = dataGrid.Rows[i].Cells["Value"];
                        // The helper receives the cell by ref and may hand back a new cell object,
                        // which is then put into the row.
                        parameter.SetDataSource(ref cell);
                        dataGrid.Rows[i].Cells["Value"] = cell;
                    }
                    else if (parameter.DataSource != null)
                    {
                        if (parameter.DataSource.DataSourceType == DataSourceDataType.DataSet)
                        {
                            DataGridViewCell cell = dataGrid.Rows[i].Cells["Value"];
                            // The cell is not put back into the row here, so only changes made to
                            // the existing cell object take effect.
                            parameter.SetDataSource2(ref cell);
                        }
                        else
                        {
                            DataGridViewCell cell = dataGrid.Rows[i].Cells["Value"];
                            parameter.SetDataSource1(ref cell);
                            dataGrid.Rows[i].Cells["Value"] = cell;
                            try
                            {
                                // The value is looked up by display name; if that gives nothing
                                // and the cell is still DBNull, the first row of the source's
                                // default view supplies the ValueName column. Any exception, for
                                // example on an empty view, leaves the cell as it was.
                                string value = parameter.DataSource.GetValueByDisplayName();
                                if (!string.IsNullOrEmpty(value))
                                {
                                    dataGrid.Rows[i].Cells["Value"].Value = value;
                                }
                                else if (dataGrid.Rows[i].Cells["Value"].Value is DBNull)
                                {
                                    dataGrid.Rows[i].Cells["Value"].Value =
                                        parameter.DataSource.DataTable.DefaultView[0][parameter.DataSource.ValueName];
                                }
                            }
                            catch
                            {
                            }
                        }
                    } 

            }

            // From here on, validation events reach the host.
            _isLoaded = true;
        }

        private void pictureBoxGroupImage_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Runs the shared combo handling first, then either the host's handler or the built-in
        /// picker for DataSet-sourced parameters. The picker gets the DataSet by ref. On OK, every
        /// row of the Selected table adds its DisplayName text to ValueStrings, and the joined
        /// string becomes both the parameter's ValueString and the cell's value.
        /// </summary>
        private void dataGrid_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                FormsUtilities.DataGridViewComboBox_CellClick(sender, e);
                // A host that handles the click itself opens its own dialog instead.
                if (ExternalCellClick != null)
                {
                    ExternalCellClick(sender, e);
                    return;
                }

                // Uses the grid's current cell rather than the event's row index.
                RuleParameter parameter = dataGrid.CurrentCell.OwningRow.Cells["RuleParameter"].Value as RuleParameter;
                if (parameter != null && parameter.DataSource != null &&
                    parameter.DataSource.DataSourceType == DataSourceDataType.DataSet)
                {
                    SelectForm formSelect = new SelectForm(
                        ref parameter.DataSource.DataSet,
                        parameter.DataSource.DataTableName,
                        RuleParameterSet.Selected_TableName);
                    formSelect.VisibleColumns = new string[] { "FamilyTypeName" };
                    formSelect.VisibleColumnsHeaders = new string[] { "Material" };
                    formSelect.AutoSizeColumnsMode =
                        DataGridViewAutoSizeColumnsMode.Fill;
                    
                    DialogResult result = formSelect.ShowDialog();
                    if (result == DialogResult.OK)
                    {
                        parameter.DataSource.ValueStrings = new List<string>();
                        foreach (DataRow row in
                            parameter.DataSource.DataSet.Tables[RuleParameterSet.Selected_TableName].Rows)
                        {
                            parameter.DataSource.ValueStrings.Add(row[parameter.DataSource.DisplayName].ToString());
                        }
                        parameter.ValueString = parameter.DataSource.ValueStrings_ToString();

                        dataGrid.CurrentCell.OwningRow.Cells["Value"].Value = parameter.ValueString;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged, so a failed click leaves the value unchanged.
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
        }
        private void dataGrid_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            if (_isLoaded && ExternalCellValidating != null)
            {
                ExternalCellValidating(sender, e);
            }
        }

        /// <summary>
        /// Because a handler is attached, the grid does not show its default error dialog;
        /// conversion errors are dropped.
        /// </summary>
        private void dataGrid_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {

        }

        private void dataGrid_SelectionChanged(object sender, EventArgs e)
        {
            RefreshVisualisation();
        }
        /// <summary>
        /// Runs only when the set has a VisualisationSize. The current row's value text is turned
        /// into an object by GetValueObject, and if that is an ElementType its Revit preview image
        /// is drawn at GetSize. Any other result leaves the previous image; exceptions, such as a
        /// null value, are logged.
        /// </summary>
        private void RefreshVisualisation()
        {
            try
            {
                if (_parameterSet.VisualisationSize != null)
                {
                    RuleParameter parameter = dataGrid.CurrentCell.OwningRow.Cells["RuleParameter"].Value as RuleParameter;
                    if (parameter != null)
                    {
                        ElementType symbol =
                            parameter.GetValueObject(dataGrid.CurrentCell.OwningRow.Cells["Value"].Value.ToString()) as ElementType;
                        if (symbol != null)
                        {
                            Size imgSize = _parameterSet.GetSize();
                            pictureBoxVisualization.Image = symbol.GetPreviewImage(imgSize);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" RefreshVisualisation()  ", ex, this);
            }
        }

        private void dataGrid_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            try
            {
                if (dataGrid.IsCurrentCellDirty)
                {
                    // Committing as soon as the cell turns dirty makes check box and list changes
                    // raise CellValueChanged at once, so the preview updates without leaving the
                    // cell.
                    dataGrid.CommitEdit(DataGridViewDataErrorContexts.Commit);
                }
            }
            catch
            {
            }
        }

        private void dataGrid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            RefreshVisualisation();
        }

        private void pictureBoxVisualization_DoubleClick(object sender, EventArgs e)
        {
            if (ExternalVisualizationDoubleClick != null)
            {
                ExternalVisualizationDoubleClick(sender, e);
            }
        }

        /// <summary>
        /// Copies grid values back by index, only where the row's RuleParameter has the same Name
        /// as the set's parameter at that index. A check box cell gives "True" or "False" as
        /// ValueString.
        /// </summary>
        public void RefreshParameterSet(Document doc)
        {
            try
            {
                DataGridView grid = dataGrid;

                for (int i = 0; i < _parameterSet.RuleParameters.Count; i++)
                {
                    RuleParameter parameter = _parameterSet.RuleParameters[i];
                    DataGridViewRow row = grid.Rows[i];
                    RuleParameter ruleParam = row.Cells["RuleParameter"].Value as RuleParameter;
                    if (ruleParam != null && ruleParam.Name == parameter.Name)
                    {
                        parameter.ValueString = row.Cells["Value"].Value.ToString();

                        if (parameter.UnitType.HasValue)
                        {
                            UnitType unitType = parameter.UnitType.Value;
                            // Non-numeric or empty text throws here. The outer catch logs the
                            // error and passes it on, so GetRuleParameterSet returns null.
                            double value = Convert.ToDouble(parameter.ValueString);
                            double val = value;
                            try
                            {
                                // For example, "2.5" is parsed with the current culture to 2.5 and
                                // converted to the document's internal units for the unit type; if
                                // the conversion throws, 2.5 is kept.
                                val = MyUnit.CovertToAPI(value, doc, unitType);
                            }
                            catch
                            {
                            }
                            parameter.ValueDouble = val;
                        }

                        if (parameter.DataSource != null)
                        {
                            // FormattedValue is the text the cell displays, so list cells store
                            // their display text here and not the underlying value.
                            parameter.DataSource.SelectedDisplayName = row.Cells["Value"].FormattedValue.ToString();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" RefreshParameterSet(Document doc)  ", ex, this);
                throw;
            }
        }
        /// <summary>
        /// Returns the same set instance, now updated from the grid, or null if copying any row
        /// failed.
        /// </summary>
        public RuleParameterSet GetRuleParameterSet(Document document)
        {
            try
            {
                RefreshParameterSet(document);
                return _parameterSet;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetRuleParameterSet(Document document)  ", ex);
            }
            return null;
        }
    }
}
