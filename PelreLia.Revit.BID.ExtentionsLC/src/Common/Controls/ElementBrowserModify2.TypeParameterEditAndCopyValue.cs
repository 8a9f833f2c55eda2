/*
 * Copies and edits Revit parameter values from a WinForms grid where each row carries an
 * ElementInfoCS in the hidden "ZALTEZAElementHid" column. Editing a cell writes the new or cleared
 * value into the same-named parameter of the element GetObjectTypeAsElement returns for the row's
 * element. When the grid's data source changes, column visibility is reapplied from two
 * hidden-name lists and the headers are localized again. The copy-value command picks a
 * destination parameter on tag rows and a source column through a dialog, then copies the source
 * value into the destination for each target tag row. GetBoundRow links a grid row to the DataRow
 * behind it, which is where the hidden ElementInfoCS is read from.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Structure;

using Ac.Mui;

using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2MenuCommands;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark;
using PelreLia.Revit.BID.ExtentionsLC.Common.Forms;


using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
    public partial class ElementBrowserModify2 : UserControl
    {
        /// <summary>
        /// Cell-edit handler; any failure along the way ends it quietly, so an edit that cannot be
        /// applied leaves the model unchanged.
        /// </summary>
        public void DataGridView_CellValueChangedTypeParam(object sender, DataGridViewCellEventArgs e)
        {

            DataGridViewRow row = null;

            // An out-of-range row index throws here, is swallowed, and leaves row null so the
            // handler returns.
            try
            {
                row = bidBrowser.DataGridView.Rows[e.RowIndex];
            }
            catch
            {
            }
            if (row == null)
            {
                return;
            }


            //-- Nu gaar jeg efter ElementHiden


            ElementInfoCS ei = (ElementInfoCS)row.Cells["ZALTEZAElementHid"].Value;
            // Rows marked read-only never write back, even though the grid let the user edit the
            // cell.
            if (ei.ReadOnly)
            {
                return;
            }

            Element elem = ei.Element;
            // The column name is used as the parameter name.
            string col = bidBrowser.DataGridView.Columns[e.ColumnIndex].Name;

            //-- ..eller jeg gaar efter element
            elem = ElementInfoCS.GetObjectTypeAsElement(elem, null);
            // From here the parameter is looked up on the element GetObjectTypeAsElement returns,
            // not on the row's own element. A null result stops the edit.
            if (elem == null)
            {
                return;
            }

            //- Saa henter jeg mig den parameter der ændres

            Parameter param = elem.get_Parameter(col);

            // A column with no matching parameter on that element is ignored.
            if (param != null)
            {
                try
                {
                    // A DBNull cell means the user cleared it, which is handled by the reset
                    // branch below.
                    if (!(row.Cells[e.ColumnIndex].Value is DBNull))//Vi sætter en ny værdi
                    {
                        switch (param.StorageType)
                        {
                            case StorageType.Integer:
                                // Yes/No parameters are stored as integers but shown as
                                // checkboxes, so true becomes 1 and false becomes 0.
                                if (param.Definition.ParameterType == Autodesk.Revit.DB.ParameterType.YesNo)
                                {
                                    param.Set(((bool)row.Cells[e.ColumnIndex].Value) == true ? 1 : 0);
                                }
                                else
                                {
                                    param.Set((int)row.Cells[e.ColumnIndex].Value);
                                }
                                break;
                            case StorageType.Double:
                                // The grid holds the shown number, which is passed through
                                // MyUnit.CovertToAPI with the parameter's display unit type before
                                // it is stored.
                                double val = MyUnit.CovertToAPI((double)row.Cells[e.ColumnIndex].Value, param.DisplayUnitType);
                                param.Set(val);
                                break;
                            case StorageType.String://strings
                                param.Set((string)row.Cells[e.ColumnIndex].Value);
                                break;
                            // ElementId and other storage types are not written from a cell edit.
                            default:
                                break;
                        }
                    }
                    else//Vi sletter bare værdierne
                    {
                        switch (param.StorageType)
                        {
                            case StorageType.Integer:
                                // When cleared, a Yes/No value is left as it was, and any other
                                // integer becomes 0.
                                if (param.Definition.ParameterType != Autodesk.Revit.DB.ParameterType.YesNo)
                                {
                                    param.Set(0);
                                }
                                break;
                            case StorageType.Double:
                                // A cleared double becomes zero, passed through the same unit
                                // conversion as a normal edit.
                                double val = MyUnit.CovertToAPI(0, param.DisplayUnitType);
                                param.Set(val);
                                break;
                            case StorageType.String://strings
                                param.Set("");
                                break;
                            default:
                                break;
                        }

                    }
                }
                catch (Exception)
                {
                }
            }


        }

        /// <summary>
        /// Clears the cached cells, then recomputes every column's visibility for the new data
        /// source.
        /// </summary>
        protected virtual void DataGridView_DataSourceChanged(object sender, EventArgs e)
        {
            cells = null;



            DataGridView dataGridView = (DataGridView) sender;
            foreach (DataGridViewColumn dataGridViewColumn in dataGridView.Columns) {
                // A column is hidden if its name is in hiddenColumns. If it is still visible and
                // hiddenColumns4BimTree exists, that second list can hide it too, so either list
                // is enough to hide it.
                dataGridViewColumn.Visible = !this.hiddenColumns.Contains(dataGridViewColumn.Name);

                if (dataGridViewColumn.Visible && hiddenColumns4BimTree != null)
                {
                    dataGridViewColumn.Visible = !this.hiddenColumns4BimTree.Contains(dataGridViewColumn.Name);
                }


            }//end foreach (DataGridViewColumn

            //Multilanguage
            SetGridMultiLanguage();
        }

        /// <summary>
        /// Returns the DataRow behind a grid row, whether it is bound directly or through a
        /// DataRowView. Any other binding returns null.
        /// </summary>
        public DataRow GetBoundRow(DataGridViewRow row)
        {
            if(row.DataBoundItem is DataRow)
            {
                return row.DataBoundItem as DataRow;
            }
            else if (row.DataBoundItem is DataRowView)
            {
                DataRowView rowView = row.DataBoundItem as DataRowView;
                if (rowView != null)
                {
                    return rowView.Row;
                }
            }
            return null;
        }




        /// <summary>
        /// Copy-value command: copies a chosen column's value into a text parameter on tag
        /// (MarkedTag) rows, then refreshes the grid.
        /// </summary>
        public void menuItemCopyValue_Click(object sender, EventArgs e)
        {
            string copyParameterString = null;
            List<Element> partsToCopyToElements = null;
            var dataGridView = bidBrowser.DataGridView;

            bool copyLeaderDirection = false;
            Category categoryTag = null;
            // The helper fills the leader flag, tag category, destination parameter name and part
            // list from the grid. A false result stops the command.
            if (!CopyHostElementMarkCommand.CopyHostElementMarkGetDataFromDataGridREFACTORED(out copyLeaderDirection, ref categoryTag, ref copyParameterString, ref partsToCopyToElements, ref dataGridView, commandData.Application.ActiveUIDocument.Document, true))
            {
                return;
            }

            // With the leader flag set, the user picks a visible, writable Text parameter of the
            // tag category, and it replaces the destination name.
            if (copyLeaderDirection)
            {
                string caption = Localization.GetString("globalCaptionSelectWhereToCopy");
                copyParameterString = InstaceTextParametersGetter.GetAllVisibleNotReadOnlyParameters(commandData.Application.ActiveUIDocument.Document, categoryTag, "", ParameterType.Text, Localization.GetString("globalCaptionSelectWhereToCopy"));

            }

            //Hvis vi ikke har valgt en "Text" type Parameter til at vaere den vi kopierer til, saa stopper vi her
            if (string.IsNullOrWhiteSpace(copyParameterString))
            {
                return;
            }

            List<DataGridViewRow> selectedRowCollection = GetSelectedRows();

            List<DataGridViewRow> targetRows = selectedRowCollection.Where(x => (GetBoundRow(x)["ZALTEZAElementHid"] as ElementInfoCS).Element is MarkedTag).ToList();
            // The anchor tag row is taken from the user's selection before the target set may be
            // widened below.
            var selectedVitalVerdiRow = targetRows.FirstOrDefault();

            //Hvis der kun er et element
            if (partsToCopyToElements.Count == 1)
            {
                // With exactly one part, the targets widen to every element of the tag category
                // and every tag row in the grid. The anchor still comes from the selection.
                partsToCopyToElements = GetAllElementsAsElementsForCategory(categoryTag.Id.IntegerValue);

                var rowCollection = GetAllRows();
                targetRows = rowCollection.Where(x => (GetBoundRow(x)["ZALTEZAElementHid"] as ElementInfoCS).Element is MarkedTag).ToList();
            }//FI count == 1

            // Without a selected tag row there is no element to offer source parameters from, so
            // the command stops.
            if (selectedVitalVerdiRow == null)
            {
                return;
            }
            Element tempElement = (GetBoundRow(selectedVitalVerdiRow)["ZALTEZAElementHid"] as ElementInfoCS).Element;

            Parameter selectedParameter = ElementInfoCS.GetParameter(tempElement, copyParameterString);

            // Offers each visible column that resolves to a parameter on the anchor element,
            // except the destination itself, as a (column name, Parameter) pair for the dialog.
            IEnumerable<KeyValuePair<string, object>> resUnion = bidBrowser.dataGridView.Columns.Cast<DataGridViewColumn>()
               .Where(x => x.Visible == true)
               .Select(column => new Pair<string, Parameter>(column.Name, ElementInfoCS.GetParameter(tempElement, column.Name)))
               .Where(pair => pair.t1 != null && pair.t1.Definition.Name != selectedParameter.Definition.Name)
               .Select(pair => new KeyValuePair<string, object>(pair.t0, pair.t1));

            List<KeyValuePair<string,object>> lookupDataList2 = resUnion.ToList();

            DataTable dataTable = PrepareDataTable(lookupDataList2);

            DataView dataView = dataTable.DefaultView;
            string caption2 = Localization.GetString("globalCaptionSelectToWhatToCopy");

            // Shows the candidate pairs under localized headers. Only OK continues.
            FormShowData formShowData = new FormShowData(dataView, caption2, DataGridViewSelectionMode.FullRowSelect, new bool[2] { true, false }, new int[1] { 300 }, new string[2] { Localization.GetString("globalCaptionParameterName") + " [" + Autodesk.Revit.DB.ParameterType.Text.ToString() + "]", Localization.GetString("globalCaptionParameter") }, 0d);
            formShowData.ShowDataCellDoubleClick += new DataGridViewCellEventHandler(InstaceTextParametersGetter.FormShowData_CellDoubleClick);
            // Single selection means the outer copy loop below runs at most once.
            formShowData.dataGrid.MultiSelect = false;

            if (formShowData.ShowDialog() != DialogResult.OK)
            {
                return;
            }


            if (targetRows.Count != 0)
            {
                Element elemMarkTarget = (GetBoundRow(targetRows[0])["ZALTEZAElementHid"] as ElementInfoCS).Element;
                // Makes the destination parameter part of the tracked and selected parameter sets
                // so it appears after the refresh.
                AddToAllParametersIfNeeded(copyParameterString, new List<Element>() { elemMarkTarget });
                AddToSelectedParameters(copyParameterString);
            }

            foreach (DataGridViewRow dataRowSelected in formShowData.dataGrid.SelectedRows)
            {
                string paramName = dataRowSelected.Cells["Parameter Name"].Value.ToString();
                Parameter param = dataRowSelected.Cells["Parameter"].Value as Parameter;

                foreach (DataGridViewRow row in targetRows)
                {
                    Element el2 = (GetBoundRow(row)["ZALTEZAElementHid"] as ElementInfoCS).Element;
                    // The destination is found again by name on each target element, because every
                    // element has its own Parameter object.
                    selectedParameter = ElementInfoCS.GetParameter(el2, selectedParameter.Definition.Name);
                    if (selectedParameter.StorageType == StorageType.String)
                    {
                        // A text destination takes the grid cell's displayed value, and DBNull
                        // becomes an empty string.
                        selectedParameter.Set(row.Cells[paramName].Value is DBNull ? string.Empty : Convert.ToString(row.Cells[paramName].Value));
                    }
                    else
                    {
                        // Any other destination gets the raw value of the same-named source
                        // parameter on that element, read according to the source's storage type.
                        Parameter par = ElementInfoCS.GetParameter(el2, param.Definition.Name);

                        switch (par.StorageType)
                        {
                            case StorageType.Integer:
                                selectedParameter.Set(par.AsInteger());
                                break;

                            case StorageType.Double:
                                selectedParameter.Set(par.AsDouble());
                                break;

                            case StorageType.String:
                                selectedParameter.Set(par.AsString());
                                break;

                            case StorageType.ElementId:
                                selectedParameter.Set(par.AsElementId());
                                break;
                        }
                    }
                    try
                    {
                        // Mirrors the copied value into the destination's grid column. A missing
                        // column throws, and the exception is ignored.
                        row.Cells[selectedParameter.Definition.Name].Value = row.Cells[paramName].Value;
                    }
                    catch
                    {

                    }
                }

            }//end foreach (DataGridViewRow dataRowSelected in formShowData.dataGrid.SelectedRows)

            // Reloads the grid for the destination parameter so the written values show.
            RefreshDataLIGHT(copyParameterString, null, true, true);
        }


    }
}
