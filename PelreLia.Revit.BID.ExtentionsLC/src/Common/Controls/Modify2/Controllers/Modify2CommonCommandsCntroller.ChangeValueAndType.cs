/*
 * Provides the grid context-menu actions of the element browser's Modify2 controller for editing
 * parameter values, materials and family types of the Revit elements behind the selected grid
 * rows. Each grid row carries its element, either directly or inside an ElementInfoCS wrapper, in
 * a hidden column, and the methods resolve the selection back to Revit elements through it. The
 * change-value click handler tries several routes in a fixed order: a custom handler, the
 * browser's built-in change-value command, a material picker, a type-parameter command, and
 * finally a plain value dialog. It then refreshes the grid. Family type changes require all
 * selected elements to be FamilyInstances of one family, offer that family's symbols in a picker,
 * and open a transaction only when the host form is not modal.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows.Forms;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;
using PelreLia.Revit.BID.ExtentionsLC.Common.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2.Controllers
{
    public partial class Modify2CommonCommandsCntroller : ElementInfoControlerModify2, PelreLia.Revit.BID.ExtentionsLC.Common.Interfaces.IModifyElementsController2
    {
        #region Set Value

        /// <summary>
        /// Resolves the current grid selection into a category, a target parameter name and an
        /// element list for a sort mark command. It returns true when a category was found, and
        /// false otherwise or on any exception. Four selection shapes are tested in order: one
        /// cell, one row or cells on one row, cells in one column, and several rows. When the
        /// selected column can't take text directly, parameterName is replaced by the text
        /// parameter that InstaceTextParametersGetter.GetTextParameter picks for the category. The
        /// ref arguments serve as outputs, and elements gets a new list in each branch.
        /// </summary>
        private bool ToolStripMenuItemSortMarkGetData(ref Autodesk.Revit.DB.Category category, ref string parameterName, ref List<Autodesk.Revit.DB.Element> elements)
        {
            // Any exception raised while reading the selection, such as a missing hidden column,
            // ends in the catch and returns false.
            try
            {
                // With one selected cell, the cell's column name is the candidate parameter and
                // the cell's row supplies the element.
                if (_elementBrowser.bidBrowser.dataGridView.SelectedCells.Count == 1)
                {
                    // singleElement records that the selected column can't be written as plain
                    // text on this element. It switches parameterName to the category's text
                    // parameter further down.
                    bool singleElement = false;
                    Element element = null;
                    elements = new List<Element>();

                    // Columns are named after the parameter they show, so the column name is used
                    // directly for the parameter lookup below.
                    parameterName = _elementBrowser.bidBrowser.dataGridView.Columns[_elementBrowser.bidBrowser.dataGridView.SelectedCells[0].ColumnIndex].Name;
                    // The hidden element column holds either a Revit Element or an ElementInfoCS
                    // wrapper, and both are unwrapped to the Element. Any other value leaves
                    // element null.
                    object elementTag = _elementBrowser.bidBrowser.dataGridView.Rows[_elementBrowser.bidBrowser.dataGridView.SelectedCells[0].OwningRow.Index].Cells[ElementInfoColumnsSettings.COlumnElementHid.Name].Value;
                    if (elementTag is Autodesk.Revit.DB.Element)
                        element = elementTag as Autodesk.Revit.DB.Element;
                    else if (elementTag is ElementInfoCS)
                        element = (elementTag as ElementInfoCS).Element;

                    // When the element has no category, category keeps whatever value the caller
                    // passed in.
                    if (element.Category != null)
                        category = element.Category;

                    // Starts at None so that the first parameter found sets the storage type used
                    // for the comparison below.
                    Autodesk.Revit.DB.StorageType parameterStorageType = Autodesk.Revit.DB.StorageType.None;
                    if (element != null)
                    {
                        // The lookup uses the column name, so a column that isn't a parameter of
                        // the element gives null and takes the else branch.
                        Autodesk.Revit.DB.Parameter parameter = element.get_Parameter(parameterName);
                        if (parameter != null)
                        {
                            // Only a String parameter can take the sort mark text directly. An
                            // Integer or Double column, for example, sets singleElement.
                            if (parameter.StorageType != Autodesk.Revit.DB.StorageType.String)
                                singleElement = true;

                            if (parameterStorageType == Autodesk.Revit.DB.StorageType.None)
                                parameterStorageType = parameter.StorageType;

                            if (parameter.StorageType != parameterStorageType)
                                singleElement = true;

                            // The element is added whether or not the parameter is writable. A
                            // read-only parameter only forces the fallback to the text parameter.
                            if (!parameter.IsReadOnly)
                            {
                                category = element.Category;
                                elements.Add(element);
                            }
                            else
                            {
                                elements.Add(element);
                                singleElement = true;
                            }
                        }
                        else
                        {
                            singleElement = true;
                        }
                    }

                    // false tells the caller that no category could be determined from the
                    // selection.
                    if (category != null)
                    {
                        if (singleElement)
                        {
                            // Change Sort Mark for single instance selected

                            parameterName = PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.InstaceTextParametersGetter.GetTextParameter(_commandData.Application.ActiveUIDocument.Document, category, PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.InstaceTextParametersGetter.GLOBAL_PARAMETER_NAME_FOR_ELEMENTS, null, 0, 0);
                            // Both outcomes return true. They differ only in whether parameterName
                            // was swapped for the category's text parameter.
                            return true;
                        }
                        else
                        {
                            // Change Sort Mark for selected instances in column

                            return true;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else if (_elementBrowser.bidBrowser.dataGridView.SelectedRows.Count == 1 ||
                    DataGridViewUtilities.IsSelectedCellsOnSameRow(_elementBrowser.bidBrowser.dataGridView.SelectedCells)
                    )
                {
                    // Change Sort Mark  for instances that are selected as entire rows
                    Element element = null;
                    // For a whole-row selection only the first selected cell's row is resolved,
                    // and elements stays empty. parameterName always comes from the category's
                    // text parameter rather than from a column.
                    elements = new List<Element>();
                    // SelectedCells[0] is used even when a row is selected as a whole, because a
                    // DataGridView also reports the cells of selected rows as selected.
                    object elementTag = _elementBrowser.bidBrowser.dataGridView.Rows[_elementBrowser.bidBrowser.dataGridView.SelectedCells[0].OwningRow.Index].Cells[ElementInfoColumnsSettings.COlumnElementHid.Name].Value;
                    if (elementTag is Autodesk.Revit.DB.Element)
                        element = elementTag as Autodesk.Revit.DB.Element;
                    else if (elementTag is ElementInfoCS)
                        element = (elementTag as ElementInfoCS).Element;


                    if (element.Category != null)
                        category = element.Category;


                    if (category != null)
                    {
                        parameterName = PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.InstaceTextParametersGetter.GetTextParameter(_commandData.Application.ActiveUIDocument.Document, category, PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.InstaceTextParametersGetter.GLOBAL_PARAMETER_NAME_FOR_ELEMENTS, null, 0, 0);

                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else if (DataGridViewUtilities.IsSelectedCellsOnSameColumn(_elementBrowser.bidBrowser.dataGridView.SelectedCells))
                {
                    // Cells in one column: every selected row is visited, and all elements must
                    // share one category, otherwise the method returns false immediately.
                    Element element = null;
                    bool singleElement = false;
                    elements = new List<Element>();

                    // All selected cells share this column, so the first cell's column name stands
                    // for all of them.
                    parameterName = _elementBrowser.bidBrowser.dataGridView.Columns[_elementBrowser.bidBrowser.dataGridView.SelectedCells[0].ColumnIndex].Name;
                    List<System.Windows.Forms.DataGridViewRow> selectedRows = _elementBrowser.GetSelectedRows();
                    foreach (System.Windows.Forms.DataGridViewRow item in selectedRows)
                    {
                        object elementTag = item.Cells[ElementInfoColumnsSettings.COlumnElementHid.Name].Value;
                        if (elementTag is Autodesk.Revit.DB.Element)
                            element = elementTag as Autodesk.Revit.DB.Element;
                        else if (elementTag is ElementInfoCS)
                            element = (elementTag as ElementInfoCS).Element;

                        // The first non-null category is kept. Any later row with a different
                        // category Id ends the method with false, for example a wall row followed
                        // by a door row.
                        if (element.Category != null)
                        {
                            if (category == null)
                                category = element.Category;
                            else
                                if (category.Id != element.Category.Id)
                                    return false;
                        }

                        // Declared inside the loop, so it starts at None again for each row.
                        Autodesk.Revit.DB.StorageType parameterStorageType = Autodesk.Revit.DB.StorageType.None;
                        if (element != null)
                        {
                            Autodesk.Revit.DB.Parameter parameter = element.get_Parameter(parameterName);
                            if (parameter != null)
                            {
                                if (parameter.StorageType != Autodesk.Revit.DB.StorageType.String)
                                    singleElement = true;

                                if (parameterStorageType == Autodesk.Revit.DB.StorageType.None)
                                    parameterStorageType = parameter.StorageType;

                                if (parameter.StorageType != parameterStorageType)
                                    singleElement = true;

                                // As in the single-cell case, elements with a read-only parameter
                                // are still collected but force the category's text parameter.
                                if (!parameter.IsReadOnly)
                                {
                                    category = element.Category;
                                    elements.Add(element);
                                }
                                else
                                {
                                    elements.Add(element);
                                    singleElement = true;
                                }
                            }
                        }
                    }
                    // Unlike the single-cell branch, a row whose element lacks the parameter is
                    // passed over without setting singleElement.
                    if (category != null)
                    {
                        if (singleElement)
                        {
                            parameterName = PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.InstaceTextParametersGetter.GetTextParameter(_commandData.Application.ActiveUIDocument.Document, category, PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.InstaceTextParametersGetter.GLOBAL_PARAMETER_NAME_FOR_ELEMENTS, null, 0, 0);

                            return true;
                        }
                        else
                        {
                            return true;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else if (_elementBrowser.bidBrowser.dataGridView.SelectedRows.Count > 1 ||
                    !DataGridViewUtilities.IsSelectedCellsOnSameRow(_elementBrowser.bidBrowser.dataGridView.SelectedCells))
                {
                    // Remaining shapes are several rows, or cells spread over rows and columns.
                    // Each element with a category is collected, all categories must match, and
                    // the name comes from the category's text parameter.
                    Element element = null;

                    elements = new List<Element>();

                    List<System.Windows.Forms.DataGridViewRow> selectedRows = _elementBrowser.GetSelectedRows();
                    foreach (System.Windows.Forms.DataGridViewRow item in selectedRows)
                    {
                        object elementTag = item.Cells[ElementInfoColumnsSettings.COlumnElementHid.Name].Value;
                        if (elementTag is Autodesk.Revit.DB.Element)
                            element = elementTag as Autodesk.Revit.DB.Element;
                        else if (elementTag is ElementInfoCS)
                            element = (elementTag as ElementInfoCS).Element;

                        // Elements without a category are left out of the list and play no part in
                        // the category check.
                        if (element.Category != null)
                        {
                            elements.Add(element);

                            if (category == null)
                            {
                                category = element.Category;
                            }
                            else
                                if (category.Id != element.Category.Id)
                                    return false;
                        }
                    }

                    if (category != null)
                    {
                        parameterName = PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.InstaceTextParametersGetter.GetTextParameter(_commandData.Application.ActiveUIDocument.Document, category, PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.InstaceTextParametersGetter.GLOBAL_PARAMETER_NAME_FOR_ELEMENTS, null, 0, 0);
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch
            {
                return false;
            }
            // Reached only when none of the four selection-shape conditions matched.
            return false;
        }

        /// <summary>
        /// Sets the framing location mark submenu and its three entries to the same visibility, so
        /// the parent and its children stay consistent. The fields must already exist, which means
        /// InitalizeSetFramingLocationMarkMenuItem has run.
        /// </summary>
        private void SetSetFramingLocationMarkMenu(bool visible)
        {
            this.menuItemSetFramingLocationMark.Visible = visible;
            this.menuItemSetFramingLocationMarkStart.Visible = visible;
            this.menuItemSetFramingLocationMarkLocation.Visible = visible;
            this.menuItemSetFramingLocationMarkEnd.Visible = visible;
        }

        /// <summary>
        /// Builds the framing location mark submenu with Start, Location and End entries, each with
        /// a localized text from Ac.Mui.Localization. It inserts the submenu into GridContextMenu
        /// at the given index. Each call creates new items and inserts another submenu.
        /// </summary>
        private void InitalizeSetFramingLocationMarkMenuItem(int index)
        {
            // menuItemSetFramingLocationMarkStart
            menuItemSetFramingLocationMarkStart = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemSetFramingLocationMarkStart.Name = "menuItemSetFramingLocationMarkStart";
            this.menuItemSetFramingLocationMarkStart.Size = new System.Drawing.Size(203, 22);
            this.menuItemSetFramingLocationMarkStart.Text = Ac.Mui.Localization.GetString("menuItemSetFramingLocationMarkStart");
            // Start has its own handler, while Location is wired to
            // menuItemSetFramingLocationMark_Click.
            this.menuItemSetFramingLocationMarkStart.Click += menuItemSetFramingLocationMarkStart_Click;
            // menuItemSetFramingLocationMarkLocation
            menuItemSetFramingLocationMarkLocation = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemSetFramingLocationMarkLocation.Name = "menuItemSetFramingLocationMarkLocation";
            this.menuItemSetFramingLocationMarkLocation.Size = new System.Drawing.Size(203, 22);
            this.menuItemSetFramingLocationMarkLocation.Text = Ac.Mui.Localization.GetString("menuItemSetFramingLocationMarkLocation");
            this.menuItemSetFramingLocationMarkLocation.Click += new System.EventHandler(this.menuItemSetFramingLocationMark_Click);
            // menuItemSetFramingLocationMarkEnd
            menuItemSetFramingLocationMarkEnd = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemSetFramingLocationMarkEnd.Name = "menuItemSetFramingLocationMarkEnd";
            this.menuItemSetFramingLocationMarkEnd.Size = new System.Drawing.Size(203, 22);
            this.menuItemSetFramingLocationMarkEnd.Text = Ac.Mui.Localization.GetString("menuItemSetFramingLocationMarkEnd");
            this.menuItemSetFramingLocationMarkEnd.Click += new System.EventHandler(this.menuItemSetFramingLocationMarkEnd_Click);
            // menuItemSetFramingLocationMark
            menuItemSetFramingLocationMark = new System.Windows.Forms.ToolStripMenuItem();
            // The three children are created first so they can be placed in the parent's drop-down
            // here.
            this.menuItemSetFramingLocationMark.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemSetFramingLocationMarkStart,
            this.menuItemSetFramingLocationMarkLocation,
            this.menuItemSetFramingLocationMarkEnd});
            this.menuItemSetFramingLocationMark.Name = "menuItemSetFramingLocationMark";
            this.menuItemSetFramingLocationMark.Size = new System.Drawing.Size(203, 22);
            this.menuItemSetFramingLocationMark.Text = Ac.Mui.Localization.GetString("menuItemSetFramingLocationMark");
            // index is a position in GridContextMenu.Items, so it must lie between zero and the
            // current item count.
            this.GridContextMenu.Items.Insert(index, this.menuItemSetFramingLocationMark);
        }

        #endregion

        #region Sort Grids
        /// <summary>
        /// Sorts the grids of the active document through SortGrids.Sort, then reloads the browser
        /// with RefreshDataHEAVY so the grid shows the result.
        /// </summary>
        private void menuItemSortGrids_Click(object sender, EventArgs e)
        {
            PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortGrids.SortGrids.Sort(_commandData.Application.ActiveUIDocument.Document, true, null);
            _elementBrowser.RefreshDataHEAVY(false);
        }
        #endregion

        #region Change Value

        /// <summary>
        /// Entry point for Change Value. When the browser has a custom handler, that handler takes
        /// over completely. Otherwise the first route that applies wins: the built-in command when
        /// every element has the column as a non-ElementId parameter, the material picker for a
        /// writable material parameter, the type-parameter command, and finally the plain value
        /// dialog. Exceptions are logged with DebugUtilities and not shown to the user.
        /// </summary>
        private void menuItemChangeValue_Click(object sender, EventArgs e)
        {
            try
            {
                if (_elementBrowser.bidBrowser.changeValueCustom == null)
                {
                    List<Autodesk.Revit.DB.Element> selectedElements = _elementBrowser.GetSelectedElements();
                    List<DataGridViewColumn> biDataGridViewColumns = _elementBrowser.GetSelectedColumns();
                    // Only the first selected column is checked. An empty element list passes,
                    // because Check4ChangeParametersVisible returns true when no element fails.
                    if (Check4ChangeParametersVisible(selectedElements, biDataGridViewColumns[0].Name))
                    {
                        
                                _elementBrowser.bidBrowser.miChangeValue_Click(null, null);
                       
                        try
                        {
                            // The light refresh runs only for a non-modal host form. The inner
                            // catch keeps a refresh failure, such as FindForm returning null, out
                            // of the outer log.
                            if (!_elementBrowser.FindForm().Modal)
                            {
                                _elementBrowser.RefreshDataLIGHT("", null, true, true);
                            }
                        }
                        catch
                        { }
                    }
                    else if (Check4Material(selectedElements[0]))
                    {
                        // The chosen material is written to every selected element. Its name comes
                        // back, or an empty string when the dialog was cancelled or no material
                        // was applied.
                        string newMaterialName = ChangeMaterial(selectedElements[0], _elementBrowser.GetSelectedColumns()[0], selectedElements);
                        try
                        {
                            // An empty name means nothing was applied, so the grid is left as it
                            // is.
                            if (!(string.IsNullOrWhiteSpace(newMaterialName)))
                            {
                                // After the light refresh, the selected rows' cells in this column
                                // are set to the material name directly, so the grid shows the new
                                // value.
                                _elementBrowser.RefreshDataLIGHT(_elementBrowser.GetSelectedColumns()[0].Name, null, true, true);
                                List<System.Windows.Forms.DataGridViewRow> selectedRows = _elementBrowser.GetSelectedRows();
                                foreach (var row in selectedRows)
                                {
                                    row.Cells[_elementBrowser.GetSelectedColumns()[0].Name].Value = newMaterialName;
                                }
                            }
                        }
                        catch { }
                    }
                    else if (CheckForTypeParameters(_commandData))
                    {
                        menuItemChangeTypeParameterValue_Click(null, null);
                    }
                    else
                    {

                        // refreshNeeded becomes true only when ChangeValue wrote a type parameter.
                        // A type value is shared by every instance of that type, so other rows can
                        // change too.
                        bool refreshNeeded = false;
                        ChangeValue(_elementBrowser.bidBrowser.dataGridView, ref refreshNeeded);
                        if(refreshNeeded)
                        {
                            string columnName = "";
                            // With more than one selected column, an empty column name is passed
                            // to the refresh.
                            if (biDataGridViewColumns.Count == 1)
                            {
                                columnName = biDataGridViewColumns[0].Name;
                            }
                            _elementBrowser.RefreshDataLIGHT(columnName, null, true, true);
                        }
                    }
                }
                else
                {
                    // changeValueCustom is a delegate that receives the grid and replaces all of
                    // the built-in handling.
                    _elementBrowser.bidBrowser.changeValueCustom(_elementBrowser.bidBrowser.dataGridView);
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" menuItemChangeValue_Click(System.Object sender, System.EventArgs e)  ", ex);
            }
        }

        /// <summary>
        /// Asks for one value with FormGetValue, seeded from the first selected cell, and applies
        /// it to each selected cell. Writable String or Double type parameters are set in the model
        /// through SetParameterValueString and set refreshNeeded. Other writable cells only receive
        /// the value in the grid. The sort state is captured before the edits and restored after
        /// them.
        /// </summary>
        private void ChangeValue(DataGridView dataGridView, ref bool refreshNeeded)
        {
            if (dataGridView.SelectedCells.Count > 0)
            {
                FormGetValue form = new FormGetValue(Ac.Mui.Localization.GetString("menuItemChangeValue"), dataGridView.SelectedCells[0]);
                form.ShowDialog();

                // Cancelling or closing the dialog leaves every cell unchanged.
                if (form.DialogResult == DialogResult.OK)
                {
                    string reloadSortedByColumnAsync;
                    List<Tuple<DataRow, string>> tuple;
                    // inspect if column was sorted
                    BidBrowserModify2.IfColumnSortedBeforeChange(dataGridView, out reloadSortedByColumnAsync, out tuple);

                    foreach (DataGridViewCell cell in dataGridView.SelectedCells)
                    {
                        // The row's ElementInfoCS comes from the hidden element column.
                        // GetParameter_InstanceOrType then reports through typeParameter whether
                        // the column was found on the element's type.
                        ElementInfoCS eInfo = cell.OwningRow.Cells[GlobalConstantsBid.ZALTEZAElementHid_ParameterName].Value as ElementInfoCS;
                        bool typeParameter = false;

                        Parameter tParameter = ElementInfoCS.GetParameter_InstanceOrType(eInfo.Element, cell.OwningColumn.Name, ref typeParameter);
                        // A type parameter that is read-only or has another storage type, such as
                        // Integer, is skipped entirely. The else branch doesn't catch it because
                        // typeParameter is true.
                        if (tParameter != null && typeParameter)
                        {
                            if (!tParameter.IsReadOnly &&
                                (
                                tParameter.StorageType == StorageType.String
                                ||
                                tParameter.StorageType == StorageType.Double
                               ))
                            {
                                ElementInfoCS.SetParameterValueString(tParameter, form.ReturnValue);
                                cell.Value = form.ReturnValue;
                                refreshNeeded = true;
                            }
                        }
                        else if (!cell.ReadOnly && !typeParameter)
                        {
                       
                                // Instance-parameter cells and cells that aren't parameters only
                                // get the grid value here. The cell's ReadOnly flag is the only
                                // guard.
                                cell.Value = form.ReturnValue;
                        }
                    }

                    // Must follow the loop and reuse the values that IfColumnSortedBeforeChange
                    // captured before any cell changed.
                    BidBrowserModify2.IfColumnSortedAfterChange(dataGridView, reloadSortedByColumnAsync, tuple);

                    // Moves keyboard focus off the edited cells onto the export button.
                    _elementBrowser.bidBrowser.buttonExport2Excel.Focus();
                }
            }
        }
        /// <summary>
        /// Returns true when every element has a parameter with this name that isn't
        /// ElementId-typed. A missing parameter, or an ElementId parameter such as a material,
        /// gives false. An empty list gives true.
        /// </summary>
        private bool Check4ChangeParametersVisible(List<Autodesk.Revit.DB.Element> selectedElements, string parameterNames)
        {
            foreach (var oElement in selectedElements)
            {
                Parameter oParameter = oElement.get_Parameter(parameterNames);
                if (oParameter != null)
                {
                    if (oParameter.StorageType == StorageType.ElementId)
                        return false;
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Applies the same test to each element's type from GetObjectTypeAsElement. An element
        /// whose type can't be resolved also gives false, and an empty list gives true.
        /// </summary>
        private bool Check4ChangeTypeParametersVisible(List<Autodesk.Revit.DB.Element> selectedElements, string parameterNames)
        {
            foreach (var oElement in selectedElements)
            {
                Element elementType = ElementInfoCS.GetObjectTypeAsElement(oElement, null);
                if (elementType != null)
                {
                    Parameter oParameter = elementType.get_Parameter(parameterNames);
                    if (oParameter != null)
                    {
                        if (oParameter.StorageType == StorageType.ElementId)
                            return false;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns true only for a writable ElementId parameter whose definition is of type
        /// Material, found on the element or its type under the first selected column's name. Any
        /// exception, including an empty column selection, gives false.
        /// </summary>
        private bool Check4Material(Autodesk.Revit.DB.Element oElement)
        {
            try
            {
                if (oElement != null)
                {
                    bool typeParameter = false;
                    Parameter tParameter = ElementInfoCS.GetParameter_InstanceOrType(oElement, _elementBrowser.GetSelectedColumns()[0].Name, ref typeParameter);
                    if (tParameter != null &&
                        !tParameter.IsReadOnly &&
                        tParameter.StorageType == StorageType.ElementId &&
                        tParameter.Definition.ParameterType == Autodesk.Revit.DB.ParameterType.Material)
                    {
                        return true;
                    }
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Shows a picker of materials and sets the chosen material's Id on the column's parameter
        /// of each element in elementsToChange. It returns the material's name, or an empty string.
        /// element is the sample used to read the current material and to build the candidate list.
        /// </summary>
        private string ChangeMaterial(Element element, DataGridViewColumn dataGridViewColumn, List<Element> elementsToChange)
        {
            string newMaterialName = string.Empty;

            bool typeParameter = false;
            Parameter tParameter = ElementInfoCS.GetParameter_InstanceOrType(element, dataGridViewColumn.Name, ref typeParameter);
            if (tParameter != null &&
                !tParameter.IsReadOnly &&
                tParameter.StorageType == StorageType.ElementId)
            {
                Element materialE = ElementInfoCS.GetElement(element.Document, tParameter.AsElementId());
                // The parameter is accepted when its current value is an element in the Materials
                // category, or when it is Material-typed and found on the element itself. The
                // second case still applies when materialE is null.
                if ((materialE != null
                        &&
                        materialE.Category != null
                        && materialE.Category.Id.IntegerValue == (int)Autodesk.Revit.DB.BuiltInCategory.OST_Materials
                    )
                    ||
                   (tParameter.Definition.ParameterType == Autodesk.Revit.DB.ParameterType.Material
                   && element.get_Parameter(tParameter.Definition) != null
                   )
                )
                {

                    // The table lists elements of the current material's category, or of
                    // OST_Materials when there is no current material.
                    DataTable dt = PrepareDataTAbleForChangeMaterial(element, materialE);

                    DataView changeMaterialDataView = dt.DefaultView;
                    // The dialog uses single full-row selection with double-click enabled, so at
                    // most one material is picked.
                    FormShowData fsd = new FormShowData(changeMaterialDataView, "Change Material", DataGridViewSelectionMode.FullRowSelect, new bool[] { true, false }, new int[] { 300 }, new string[] { "Material", "" }, 0);
                    fsd.Width = 300;
                    fsd.EnableDoubleClick();
                    fsd.dataGrid.MultiSelect = false;
                    if (fsd.ShowDialog() == DialogResult.OK)
                    {
                        DataGridViewSelectedRowCollection selRows = fsd.dataGrid.SelectedRows;
                        Autodesk.Revit.DB.ElementId newMaterialId = null;
                        foreach (DataGridViewRow selRow in selRows)
                        {
                            // The column named CategoryId actually holds each material's own
                            // ElementId, as built in PrepareDataTAbleForChangeMaterial.
                            newMaterialId = selRow.Cells["CategoryId"].Value as Autodesk.Revit.DB.ElementId;
                            break;
                        }
                        if (newMaterialId != null)
                        {
                            Element newMaterial = ElementInfoCS.GetElement(element.Document, newMaterialId);
                            if (newMaterial != null)
                            {
                                // Each element resolves the parameter for itself, on the instance
                                // or on its type. A failure on one element is swallowed and the
                                // remaining elements are still set.
                                foreach (var elementToChange in elementsToChange)
                                {
                                    try
                                    {
                                        typeParameter = false;
                                        tParameter = ElementInfoCS.GetParameter_InstanceOrType(elementToChange, dataGridViewColumn.Name, ref typeParameter);
                                        if (tParameter != null)
                                        {
                                            tParameter.Set(newMaterialId);
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }
                                // The name is returned even when some of the Set calls above
                                // failed.
                                newMaterialName = newMaterial.Name;
                            }
                        }
                    }
                }
            }
            return newMaterialName;
        }

        /// <summary>
        /// Builds the picker table with one row per non-type element in the material category,
        /// holding the element's name and ElementId, sorted by name. The column names say Category,
        /// but they hold the material's name and Id.
        /// </summary>
        private static DataTable PrepareDataTAbleForChangeMaterial(Element element, Element elMaterial)
        {
            FilteredElementCollector materialFEC = new FilteredElementCollector(element.Document);
            List<Element> materialElements = new List<Element>();
            // The list is filtered by the current material's category when there is one, and by
            // OST_Materials otherwise.
            if (elMaterial != null && elMaterial.Category != null)
            {
                materialElements = materialFEC.OfCategoryId(elMaterial.Category.Id).WhereElementIsNotElementType().ToElements() as List<Element>;
            }
            else
            {
                materialElements = materialFEC.OfCategory(Autodesk.Revit.DB.BuiltInCategory.OST_Materials).WhereElementIsNotElementType().ToElements() as List<Element>;
            }
            DataTable dt = new DataTable();
            dt.Columns.Add("CategoryName", typeof(string));
            dt.Columns.Add("CategoryId", typeof(Autodesk.Revit.DB.ElementId));
            foreach (var materialE in materialElements)
            {
                dt.Rows.Add(materialE.Name, materialE.Id);
            }
            // The sort applies to DefaultView, which is the view passed to the dialog. The table's
            // own row order is unchanged.
            dt.DefaultView.Sort = "CategoryName";

            return dt;
        }

        /// <summary>
        /// Returns true when every element is a FamilyInstance that can take a type and all of them
        /// share one family, which is returned through fam. For example, two doors of family A give
        /// true with fam = A, while doors of families A and B give false. An empty list gives true
        /// with fam null.
        /// </summary>
        public bool CheckIfChangeTypeIsAvailable(List<Element> selectedElements, out Autodesk.Revit.DB.Family fam)
        {
            fam = null;
            foreach (Element element in selectedElements)
            {
                if (element is Autodesk.Revit.DB.FamilyInstance)
                {
                    Autodesk.Revit.DB.FamilyInstance fi = element as Autodesk.Revit.DB.FamilyInstance;
                    if (!fi.CanHaveTypeAssigned())
                        return false;
                    if (fam == null)
                    {
                        fam = fi.Symbol.Family;
                        // The first instance only records its family, and later instances compare
                        // their family Id against it.
                        continue;
                    }
                    if (fam.Id != (element as Autodesk.Revit.DB.FamilyInstance).Symbol.Family.Id)
                        return false;
                }
                else
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// This overload drops the same-family rule. It returns true when every element is a
        /// FamilyInstance that can have a type assigned, and true for an empty list.
        /// </summary>
        public bool CheckIfChangeTypeIsAvailable(List<Element> selectedElements)
        {
            foreach (Element element in selectedElements)
            {
                if (element is Autodesk.Revit.DB.FamilyInstance)
                {
                    Autodesk.Revit.DB.FamilyInstance fi = element as Autodesk.Revit.DB.FamilyInstance;
                    if (!fi.CanHaveTypeAssigned())
                        return false;
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Lists the symbols of the selection's shared family. On OK it moves each selected
        /// instance whose symbol differs to the chosen one, then runs a heavy refresh if any
        /// instance changed.
        /// </summary>
        private void ChangeFamilyTypeEPP()
        {
            List<Element> selectedElements = _elementBrowser.GetSelectedElements();
            Family fam = null;
            // The fam == null test stops the empty selection, for which the check returns true
            // without setting a family.
            if (!CheckIfChangeTypeIsAvailable(selectedElements, out fam) || fam == null)
                return;

            DataTable dt = new DataTable();
            dt.Columns.Add("FamilySymbolName", typeof(string));
            dt.Columns.Add("FamilySymbolId", typeof(Autodesk.Revit.DB.ElementId));
            // fam is non-null here, because an empty selection returns at the check above.
            foreach (Autodesk.Revit.DB.FamilySymbol symbol in fam.Symbols)
            {
                dt.Rows.Add(symbol.Name, symbol.Id);
            }
            dt.DefaultView.Sort = "FamilySymbolName";

            DataView fstypeDataView = dt.DefaultView;
            FormShowData fsd = new FormShowData(fstypeDataView, "Change Family Type", DataGridViewSelectionMode.FullRowSelect, new bool[] { true, false }, new int[] { 300 }, new string[] { "Family Type", "" }, 0);
            fsd.EnableDoubleClick();
            fsd.dataGrid.MultiSelect = false;
            if (fsd.ShowDialog() == DialogResult.OK)
            {
                DataGridViewSelectedRowCollection selRows = fsd.dataGrid.SelectedRows;
                Autodesk.Revit.DB.ElementId newFSymbolId = null;
                // MultiSelect is off, so at most one row is selected; the loop takes the first one
                // and stops.
                foreach (DataGridViewRow selRow in selRows)
                {
                    newFSymbolId = selRow.Cells["FamilySymbolId"].Value as Autodesk.Revit.DB.ElementId;
                    break;
                }
                bool refreshView = false;
                if (newFSymbolId != null)
                {
                    Transaction t = null;
                    System.Windows.Forms.Form form = _elementBrowser.FindForm();
                    // A transaction named after the form's title is opened only for a non-modal
                    // form. For a modal form, ChangeTypeId runs without a transaction started
                    // here.
                    if (!form.Modal)
                    {
                        t = TransactionUtilities.Start(_document, form.Text);
                    }
                    try
                    {
                        foreach (Element element in selectedElements)
                        {
                            Autodesk.Revit.DB.FamilyInstance fi = element as Autodesk.Revit.DB.FamilyInstance;
                            if (fi != null)
                            {
                                // Instances already on the chosen symbol are skipped, so
                                // refreshView stays false when nothing differs.
                                if (fi.Symbol.Id != newFSymbolId)
                                {
                                    element.ChangeTypeId(newFSymbolId);
                                    refreshView = true;
                                }
                            }
                        }
                        // The commit comes after all instances. An exception from any ChangeTypeId
                        // jumps to the catch, which rolls back the whole transaction, including
                        // instances changed earlier.
                        if (t != null)
                        {
                            TransactionUtilities.Commit(t);
                        }
                    }
                    catch
                    {
                        if (t != null)
                        {
                            TransactionUtilities.RollBack(t);
                        }
                    }
                }
                if (refreshView)
                {
                    _elementBrowser.RefreshDataHEAVY(false);
                }
            }
        }

        private void menuItemReplaceType_Click(object sender, EventArgs e)
        {
            ReplaceFamilyType();
        }

        /// <summary>
        /// Handles Change Type through the same-family symbol picker in ChangeFamilyTypeEPP.
        /// </summary>
        private void menuItemChangeType_Click(object sender, EventArgs e)
        {
            ChangeFamilyTypeEPP();
        }

        /// <summary>
        /// Captures a ParameterInformation for each named parameter that exists on the instance and
        /// is writable. Missing or read-only names are skipped, so the result keeps the order of
        /// neededParameters but can be shorter.
        /// </summary>
        private List<ParameterInformation> SaveParameters(Autodesk.Revit.DB.FamilyInstance fi, List<string> neededParameters)
        {
            List<ParameterInformation> parameters = new List<ParameterInformation>();
            Parameter thisParameter = null;
            ParameterInformation thisParameterInformation = null;

            foreach (string parameterName in neededParameters)
            {
                thisParameter = fi.get_Parameter(parameterName);
                if (thisParameter != null && !thisParameter.IsReadOnly)
                {
                    thisParameterInformation = new ParameterInformation(thisParameter);
                    parameters.Add(thisParameterInformation);
                }
            }

            return parameters;
        }


        #endregion
    }
}
