/*
 * Part of a Revit browser control that creates assemblies from grid rows, filters rows, keeps grid
 * selection across a sort change, and builds a clash-based element tree.
 * GroubByHostIdAndCreateAssemblies first calls FindHostElementsParameters, which shows a dialog to
 * pick a host parameter. It then groups rows by "Parent_Id", creates one assembly per group inside
 * one transaction, and renames the new assembly types in a second pass. A checkbox switches the
 * tree between clash and dependence grouping, and its state is kept per component name in a static
 * dictionary. IfColumnSortedBeforeChange and IfColumnSortedAfterChange form a pair: the first
 * clears the sort and returns what the second needs to restore it.
 */
namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
    using PelreLia.Revit.BID.ExtentionsLC;
    using PelreLia.Revit.BID.ExtentionsLC.CalculateValue;
    using PelreLia.Revit.BID.ExtentionsLC.Common;
    using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2.Controllers;
    using PelreLia.Revit.BID.ExtentionsLC.Common.Serializations;
    using PelreLia.Revit.BID.ExtentionsLC.Utilities;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Windows.Forms;
    using System.Windows.Forms.VisualStyles;
    using Autodesk.Revit.DB;

    public partial class BidBrowserModify2 : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Groups rows by their string "Parent_Id" and builds one assembly per group from the host
        /// plus the rows' "Id" values. The type name comes from the host's chosen parameter. Keys
        /// sort as strings, so "100" is handled before "20".
        /// </summary>
        private void GroubByHostIdAndCreateAssemblies(System.Data.DataTable dt, string nameTemplate)
        {
            AssemblyCreationController AssemblyCreationController = new AssemblyCreationController();

            var query =
                from result in dt.AsEnumerable()
                select result;

            var query2 =
                from result in query.Select(
                      p => new { Col1 = p, Col2 = p.Field<string>("Parent_Id") })
                group result.Col1 by result.Col2;

            var query3 =
                from result in query2
                orderby result.Key
                select result;

            int index = 1;

            // Shows the parameter dialog before any transaction starts. A null result means
            // nothing was picked, so the method returns without touching the document.
            var HostElementsParameters = FindHostElementsParameters(dt);
            if (HostElementsParameters == null)
            {
                return;
            }

            int cntAssemblyies = 0;

            Dictionary<AssemblyInstance, string> assemblyInstancesWithNames = new Dictionary<AssemblyInstance, string>();

            Transaction transaction = new Transaction(_commandData.Application.ActiveUIDocument.Document);
            transaction.SetName("Create Assembly Instance");
            FailureHandlingOptions failureOptions = transaction.GetFailureHandlingOptions();
            // The preprocessor and clear-after-rollback option are set before Start, so they cover
            // failures raised while the assemblies are created.
            failureOptions.SetFailuresPreprocessor(new NewAssemblyCreatedMessageSwallower());
            failureOptions.SetClearAfterRollback(true);
            transaction.SetFailureHandlingOptions(failureOptions);
            transaction.Start();

            foreach (var group in query3)
            {
                ElementId hostId = null;
                List<ElementId> id = new List<ElementId>();

                int hostIintId;
                // A key that is not an integer, including a null key, skips the host lookup.
                // hostValue stays empty and hostId stays null, but the group's rows are still
                // gathered below.
                bool convert = int.TryParse(group.Key, out hostIintId);

                string hostValue = "";

                if (convert)
                {
                    ElementId elementId = new ElementId(hostIintId);
                    Element element = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, elementId);
                    if (HostElementsParameters != null && element != null)
                    {
                        Parameter selectParameter = element.get_Parameter(HostElementsParameters);

                        if (selectParameter != null)
                        {
                            switch (selectParameter.StorageType)
                            {
                                case StorageType.Integer:
                                    {
                                        if (selectParameter.Definition.ParameterType == ParameterType.YesNo)
                                        {
                                            // Yes/No parameters are stored as integers. Zero or
                                            // any negative value gives "false", any positive value
                                            // gives "true", for example 1 -> "true".
                                            hostValue = selectParameter.AsInteger() <= 0 ? "false" : "true";
                                        }
                                        else
                                        {
                                            hostValue = selectParameter.AsInteger().ToString();
                                        }
                                        break;
                                    }

                                case StorageType.Double:
                                    {
                                        // Doubles are converted and rounded through MyUnit, then
                                        // formatted with ToString, which follows the current
                                        // culture's number format.
                                        double dd = MyUnit.CovertFromApiWithRounding(selectParameter);
                                        hostValue = dd.ToString();
                                        break;
                                    }

                                case StorageType.String:
                                    {
                                        hostValue = selectParameter.AsString();
                                        break;
                                    }

                                case StorageType.ElementId:
                                    {
                                        ElementId ElementId = selectParameter.AsElementId();
                                        // Negative ids such as -1 mean no element is referenced,
                                        // so hostValue is left empty instead of being looked up.
                                        if (ElementId != null && ElementId.IntegerValue >= 0)
                                        {
                                            Element elements = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, ElementId);
                                            hostValue = elements.Name;
                                        }
                                        else
                                        {
                                            hostValue = "";
                                        }
                                        break;
                                    }
                            }
                        }
                    }

                    if (element != null
                        && element.Category != null)
                    {
                        // hostId holds the host's category id, not the host's own id. It is what
                        // CreateAssembly receives as its second argument.
                        hostId = element.Category.Id;
                    }

                    // A parsed Parent_Id of -1 skips the whole group, so its rows get no assembly.
                    // Otherwise the host id becomes the first member of the list.
                    if (elementId == null || elementId.IntegerValue == -1)
                    {
                        continue;
                    }
                    else
                    {
                        id.Add(elementId);
                    }
                }

                foreach (DataRow row in group)
                {
                    object rowId = row["Id"];
                    int intId = -1;
                    try
                    {
                        // This is a direct unbox, so it needs a boxed Int32. DBNull, long or
                        // string values throw, and that row is skipped without an error.
                        intId = (int)rowId;
                    }
                    catch
                    {
                        continue;
                    }
                    ElementId elementId = new ElementId(intId);

                    // Rows with id -1 are left out, so they never reach CreateAssembly.
                    if (elementId != null && elementId.IntegerValue != -1)
                    {
                        id.Add(elementId);
                    }
                }

                // index is passed by ref, so CreateAssembly can advance it across groups. assemblyInstancesWithNames
                // receives the new assembly and its intended name. The count rises only when the
                // call reports success.
                if (AssemblyCreationController.CreateAssembly(id, hostId, _commandData.Application.ActiveUIDocument.Document, hostValue, ref index, ref assemblyInstancesWithNames))
                {
                    cntAssemblyies++;
                }
            }

            // The assemblies are committed first. The same Transaction object is then started
            // again for the renaming pass.
            transaction.Commit();

            transaction.Start();

            // Tries each intended name. If the type name already starts with it, the name is left
            // as is. When setting the name throws, a counter is appended and tried again, for
            // example "Wall" -> "Wall1" -> "Wall2". The loop stops once a name is accepted, or
            // when NamingUtils rejects the candidate.
            foreach (KeyValuePair<AssemblyInstance, string> pair in assemblyInstancesWithNames)
            {
                string name = pair.Value;
                int i = 1;
                bool renamed = false;
                while (!renamed)
                {
                    try
                    {
                        if (!AssemblyCreationController.IsAssemblyTypeNameStartingWithString(pair.Key.AssemblyTypeName, name))
                        {
                            pair.Key.AssemblyTypeName = name;
                        }
                        renamed = true;
                    }
                    catch (System.Exception ex)
                    {
                        DebugUtilities.WriteLine(ex);
                        name = pair.Value + i.ToString();
                        if (!NamingUtils.IsValidName(name))
                        {
                            break;
                        }
                        i++;
                    }
                }
            }

            transaction.Commit();

            // The count covers only CreateAssembly calls that returned true. Failed renames do not
            // lower it.
            if (cntAssemblyies != 0)
            {
                MessageBox.Show(cntAssemblyies.ToString() + " assembly(-s) created.", "Message", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// Walks the groups in the same order as the caller. For each Parent_Id that resolves to an
        /// element, it lists that element's parameter names in sorted order and shows a selection
        /// dialog. It returns the first parameter whose definition name equals the picked name. If
        /// a dialog is cancelled or nothing valid is picked, it moves on to the next host, so the
        /// dialog may appear several times. It returns null when every host is passed over.
        /// </summary>
        private Autodesk.Revit.DB.Definition FindHostElementsParameters(System.Data.DataTable dt)
        {
            var query =
    from result in dt.AsEnumerable()
    select result;

            var query2 =
                from result in query.Select(
                                     p => new { Col1 = p, Col2 = p.Field<string>("Parent_Id") })
                               group result.Col1 by result.Col2;

            var query3 =
                from result in query2
                orderby result.Key
                select result;

            foreach (var group in query3)
            {
                int hostIintId;
                bool convert = int.TryParse(group.Key, out hostIintId);

                if (convert)
                {
                    ElementId elementId = new ElementId(hostIintId);
                    Element element = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, elementId);
                    if (element == null)
                    {
                        continue;
                    }

                    List<string> fieldNames = new List<string>();
                    foreach (Parameter prm in element.Parameters)
                    {
                        if (prm != null && prm.Definition != null)
                        {
                            fieldNames.Add(prm.Definition.Name);
                        }
                    }
                    // The list is sorted, so SelectedId indexes the sorted names rather than the
                    // element's parameter order. The definition is looked up again by name below.
                    fieldNames.Sort();
                    SelectParameterListForm2 listForm = new SelectParameterListForm2(fieldNames, @"Select " + element.Category.Name + " Parameter");
                    if (listForm.ShowDialog() == DialogResult.OK)
                    {
                        if (listForm.SelectedId >= 0)
                        {
                            string selectedField = "";
                            try
                            {
                                // An out-of-range index is logged rather than thrown, and
                                // selectedField keeps its initial value.
                                selectedField = fieldNames[listForm.SelectedId];
                            }
                            catch (System.Exception ex)
                            {
                                DebugUtilities.WriteLine(ex);
                            }

                            // When several parameters share a name, the first one in enumeration
                            // order is returned.
                            foreach (Parameter prm in element.Parameters)
                            {
                                if (prm != null && prm.Definition != null && prm.Definition.Name == selectedField)
                                {
                                    return prm.Definition;
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// A row passes only when it matches both RowFilter and RowFilterGrid. It fails when the
        /// grid has no DataTable source or when anything throws.
        /// </summary>
        internal bool CheckRowFilter(System.Data.DataRow row)
        {
            try
            {
                var dt = dataGridView.DataSource as System.Data.DataTable;

                if (dt == null)
                {
                    return false;
                }

                bool result = false;

                result = CheckRowFilter(RowFilter, dt, row);

                if (!result)
                {
                    return false;
                }

                result = CheckRowFilter(RowFilterGrid, dt, row);

                if (!result)
                {
                    return false;
                }

                return true;
            }
            catch (System.Exception ex)
            {
                DebugUtilities.WriteLine(" CheckRowFilter(DataRow row)  ", ex);
            }
            return false;
        }

        /// <summary>
        /// Every KeyValue must name an existing column, and the row's value as text must equal
        /// Value exactly (ordinal and case sensitive). For example, Key "Level" with Value "L1"
        /// matches "L1" but not "l1". A null or empty list matches any row. An exception counts as
        /// no match.
        /// </summary>
        private bool CheckRowFilter(List<KeyValue> list, System.Data.DataTable dt, System.Data.DataRow row)
        {
            try
            {
                if (list != null)
                {
                    foreach (KeyValue keyValue in list)
                    {
                        if (!dt.Columns.Contains(keyValue.Key))
                        {
                            return false;
                        }
                        if (row[keyValue.Key].ToString() != keyValue.Value)
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
            catch (System.Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return false;
        }

        /// <summary>
        /// Cancels every user attempt to delete a grid row, so rows can only be removed through
        /// code.
        /// </summary>
        private void dataGridView_UserDeletingRow(object sender, System.Windows.Forms.DataGridViewRowCancelEventArgs e)
        {
            e.Cancel = true;
        }

        /// <summary>
        /// Selects the top-left cell. Failures, such as a grid with rows but no columns, are
        /// ignored.
        /// </summary>
        public void SelectFirstCellOfGrid()
        {
            try
            {
                if (dataGridView != null
               && dataGridView.Rows != null
               && dataGridView.Rows.Count > 0)
                {
                    dataGridView.ClearSelection();
                    dataGridView.Rows[0].Cells[0].Selected = true;
                }
            }
            catch
            {
            }
        }

        public System.Windows.Forms.DataGridView GetDataGridView()
        {
            return dataGridView;
        }

        /// <summary>
        /// Acts only when the grid is sorted by the column of the first selected cell. It records
        /// each selected cell's DataRow, all paired with that first cell's column, then clears
        /// DefaultView.Sort so rows stop moving while values in the sorted column change. It then
        /// reselects the same rows. With no selected cells, SelectedCells[0] throws, and the
        /// outputs stay as an empty sort and an empty list.
        /// </summary>
        public static void IfColumnSortedBeforeChange(System.Windows.Forms.DataGridView dataGridView, out string sort, out System.Collections.Generic.List<System.Tuple<DataRow, string>> selectedPrior)
        {
            sort = "";
            selectedPrior = new List<Tuple<DataRow, string>>();
            try
            {
                if (dataGridView.SortedColumn != null
                    && dataGridView.SortedColumn.Name == dataGridView.SelectedCells[0].OwningColumn.Name)
                {
                    // A row with several selected cells is recorded once per cell. Find later
                    // returns its first entry, so only one cell per row is reselected.
                    foreach (DataGridViewCell cell in dataGridView.SelectedCells)
                    {
                        selectedPrior.Add(new Tuple<System.Data.DataRow, string>(((System.Data.DataRowView)cell.OwningRow.DataBoundItem).Row, dataGridView.SelectedCells[0].OwningColumn.Name));
                    }

                    sort = (dataGridView.DataSource as System.Data.DataTable).DefaultView.Sort;
                    (dataGridView.DataSource as System.Data.DataTable).DefaultView.Sort = "";
                    dataGridView.Refresh();
                    dataGridView.ClearSelection();
                    foreach (System.Windows.Forms.DataGridViewRow r in dataGridView.Rows)
                    {
                        Tuple<DataRow, string> data;
                        // Rows are matched by DataRow reference, not by position, so the selection
                        // follows each row after the view is reordered.
                        data = selectedPrior.Find(delegate (Tuple<DataRow, string> bk)
                        {
                            return bk.Item1 == ((System.Data.DataRowView)r.DataBoundItem).Row;
                        });

                        if (data != null)
                        {
                            r.Cells[data.Item2].Selected = true;
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reverses IfColumnSortedBeforeChange. An empty sort means nothing was cleared, so nothing
        /// is done. Otherwise it restores the saved sort, reselects the recorded rows in their new
        /// positions, and swallows all exceptions.
        /// </summary>
        public static void IfColumnSortedAfterChange(System.Windows.Forms.DataGridView dataGridView, string sort, System.Collections.Generic.List<System.Tuple<DataRow, string>> selectedPrior)
        {
            try
            {
                if (sort != "")
                {
                    (dataGridView.DataSource as System.Data.DataTable).DefaultView.Sort = sort;
                    // AcceptChanges commits pending row edits and resets their RowState to
                    // Unchanged. A failure here is ignored, so the sort and reselection still run.
                    try
                    {
                        (dataGridView.DataSource as System.Data.DataTable).DefaultView.Table.AcceptChanges();
                    }
                    catch
                    {
                    }
                    dataGridView.Refresh();
                    dataGridView.ClearSelection();
                    foreach (DataGridViewRow r in dataGridView.Rows)
                    {
                        Tuple<DataRow, string> data;
                        data = selectedPrior.Find(delegate (Tuple<DataRow, string> bk)
                        {
                            return bk.Item1 == ((System.Data.DataRowView)r.DataBoundItem).Row;
                        });

                        if (data != null)
                        {
                            r.Cells[data.Item2].Selected = true;
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Exposes the checkbox field that CreateSwitchForInterferenceCheckTreeManagement fills. It
        /// stays null until that method runs, unless it is assigned through this setter.
        /// </summary>
        public System.Windows.Forms.CheckBox CheckBoxInverseTreeDependence
        {
            get
            {
                return _checkBoxInverseTreeDependence;
            }
            set
            {
                _checkBoxInverseTreeDependence = value;
            }
        }

        /// <summary>
        /// Created on first access and shared by every instance of the control. Keys are component
        /// names from ConfigAppDomain and values are the last saved checkbox state.
        /// </summary>
        public static Dictionary<string, bool> SelectedClashDepenedence
        {
            get
            {
                if (_selectedClashDepenedence == null)
                {
                    _selectedClashDepenedence = new Dictionary<string, bool>();
                }
                return _selectedClashDepenedence;
            }
        }

        /// <summary>
        /// Returns the saved state for the current component. If none is stored, or the lookup
        /// throws, it defaults to true.
        /// </summary>
        public bool GetClashDepenedenceSessionValue()
        {
            try
            {
                string componentName = ConfigAppDomain.GetComponentName();

                if (SelectedClashDepenedence.ContainsKey(componentName))
                {
                    return SelectedClashDepenedence[componentName];
                }
            }
            catch
            {
            }
            return true;
        }

        /// <summary>
        /// Saves the checkbox state under the current component name, overwriting any earlier
        /// value. If the checkbox is null, the exception is swallowed and nothing is stored.
        /// </summary>
        public void SetClashDepenedenceSessionValue()
        {
            try
            {
                string componentName = ConfigAppDomain.GetComponentName();

                if (SelectedClashDepenedence.ContainsKey(componentName))
                {
                    SelectedClashDepenedence[componentName] = _checkBoxInverseTreeDependence.Checked;
                }
                else
                {
                    SelectedClashDepenedence.Add(componentName, _checkBoxInverseTreeDependence.Checked);
                }
            }
            catch
            {
            }
        }


        /// <summary>
        /// Builds the clash switch and adds it to the grouping panel. The initial Checked value is
        /// set before CheckedChanged is attached, so restoring the saved state does not rebuild the
        /// tree. Errors are swallowed and leave the switch out.
        /// </summary>
        public void CreateSwitchForInterferenceCheckTreeManagement()
        {
            try
            {
                _checkBoxInverseTreeDependence = new System.Windows.Forms.CheckBox();
                _checkBoxInverseTreeDependence.Name = "checkBoxInverseTreeDependence";
                _checkBoxInverseTreeDependence.Text = Ac.Mui.Localization.GetString("checkBoxClashDepenedence");
                _checkBoxInverseTreeDependence.Checked = GetClashDepenedenceSessionValue();
                _checkBoxInverseTreeDependence.AutoSize = true;
                _checkBoxInverseTreeDependence.CheckedChanged += checkBoxInverseTreeDependence_CheckedChanged;

                tableLayoutPanelGrouping.AutoSize = true;
                tableLayoutPanelGrouping.Controls.Add(_checkBoxInverseTreeDependence);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Checked rebuilds the tree from clash data; unchecked rebuilds it from element
        /// dependence. The handler does nothing if the checkbox field is null.
        /// </summary>
        private void checkBoxInverseTreeDependence_CheckedChanged(object sender, System.EventArgs e)
        {
            if (_checkBoxInverseTreeDependence != null)
            {
                if (_checkBoxInverseTreeDependence.Checked)
                {
                    CreateTreeByDocumentCategoryClashElementElement();
                }
                else
                {
                    CreateTreeByDocumentCategoryElementDependence();
                }
            }
        }

        /// <summary>
        /// Builds the grouping from ElementsDictionary and passes it to CreateTree.
        /// </summary>
        private void CreateTreeByDocumentCategoryClashElementElement()
        {
            var newDictionary = FillElementsDictionaryWithSpatialeCategoryClashDependence();

            // If no clash data is found, the current tree and its row links are cleared.
            if (newDictionary != null && newDictionary.Count > 0)
            {
                CreateTree(newDictionary);
            }
            else
            {
                _treeRows.Clear();
                treeView.Nodes.Clear();
            }
        }

        /// <summary>
        /// Makes passes over ElementsDictionary, skipping entries with a null or empty list. The
        /// first pass indexes every key and listed element by integer id, keeping the first element
        /// seen for each id. The last pass finds each key's host space and builds a map of space id
        /// -&gt; listed element id -&gt; key ids. For example, keys 10 and 11 in space 5 both
        /// listing 20, and key 10 also listing 21, give {5: {20: [10, 11], 21: [10]}}. Each item
        /// has its own try/catch, so one failing element skips only itself.
        /// </summary>
        private Dictionary<int, Dictionary<int, Dictionary<Autodesk.Revit.DB.Element, List<Autodesk.Revit.DB.Element>>>> FillElementsDictionaryWithSpatialeCategoryClashDependence()
        {
            Dictionary<int, Autodesk.Revit.DB.Element> add = new Dictionary<int, Autodesk.Revit.DB.Element>();

            foreach (KeyValuePair<Autodesk.Revit.DB.Element, List<Autodesk.Revit.DB.Element>> dependentElement in ElementsDictionary)
            {
                try
                {
                    if (dependentElement.Key.Id != null
                 && dependentElement.Value != null
                 && dependentElement.Value.Count > 0)
                    {
                        if (!add.ContainsKey(dependentElement.Key.Id.IntegerValue))
                        {
                            add.Add(dependentElement.Key.Id.IntegerValue, dependentElement.Key);
                        }

                        foreach (Autodesk.Revit.DB.Element el in dependentElement.Value)
                        {
                            try
                            {
                                if (!add.ContainsKey(el.Id.IntegerValue))
                                {
                                    add.Add(el.Id.IntegerValue, el);
                                }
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

            Dictionary<int, List<int>> spatialElementDictionaryClash = new Dictionary<int, List<int>>();

            foreach (KeyValuePair<Autodesk.Revit.DB.Element, List<Autodesk.Revit.DB.Element>> dependentElement in ElementsDictionary)
            {
                try
                {
                    if (dependentElement.Key.Id != null
                 && dependentElement.Value != null
                 && dependentElement.Value.Count > 0)
                    {
                        foreach (Autodesk.Revit.DB.Element el in dependentElement.Value)
                        {
                            try
                            {
                                if (!spatialElementDictionaryClash.ContainsKey(el.Id.IntegerValue))
                                {
                                    spatialElementDictionaryClash.Add(el.Id.IntegerValue, new List<int>() { dependentElement.Key.Id.IntegerValue });
                                }
                                else
                                {
                                    spatialElementDictionaryClash[el.Id.IntegerValue].Add(dependentElement.Key.Id.IntegerValue);
                                }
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

            Dictionary<int, Dictionary<int, List<int>>> spatialElementDictionaryClashDependence = new Dictionary<int, Dictionary<int, List<int>>>();

            foreach (KeyValuePair<Autodesk.Revit.DB.Element, List<Autodesk.Revit.DB.Element>> dependentElement in ElementsDictionary)
            {
                try
                {
                    if (dependentElement.Key.Id != null
                 && dependentElement.Value != null
                 && dependentElement.Value.Count > 0)
                    {
                        // The default host comes from GetSpatialElement. An entry in
                        // elementSpaceDictionary for this key takes precedence below.
                        var host = ElementInfoCS.GetSpatialElement(dependentElement.Key, false);

                        if (elementSpaceDictionary != null
                         && elementSpaceDictionary.Count > 0
                         && elementSpaceDictionary.ContainsKey(dependentElement.Key.Id.IntegerValue))
                        {
                            try
                            {
                                // If the mapped element is not a SpatialElement, the cast gives
                                // null. The entry is then dropped, even when GetSpatialElement had
                                // found a space.
                                host = ElementInfoCS.GetElement(dependentElement.Key.Document, elementSpaceDictionary[dependentElement.Key.Id.IntegerValue]) as Autodesk.Revit.DB.SpatialElement;
                            }
                            catch
                            {
                            }
                        }

                        if (host != null)
                        {
                            int intIdHost = host.Id.IntegerValue;
                            foreach (Autodesk.Revit.DB.Element el in dependentElement.Value)
                            {
                                try
                                {
                                    if (!spatialElementDictionaryClashDependence.ContainsKey(intIdHost))
                                    {
                                        spatialElementDictionaryClashDependence.Add(intIdHost, new Dictionary<int, List<int>>());
                                    }

                                    if (!spatialElementDictionaryClashDependence[intIdHost].ContainsKey(el.Id.IntegerValue))
                                    {
                                        spatialElementDictionaryClashDependence[intIdHost].Add(el.Id.IntegerValue, new List<int>() { dependentElement.Key.Id.IntegerValue });
                                    }
                                    else
                                    {
                                        spatialElementDictionaryClashDependence[intIdHost][el.Id.IntegerValue].Add(dependentElement.Key.Id.IntegerValue);
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }
                catch
                {
                }
            }

            // Null is returned when no entry found a host space, and the caller then clears the
            // tree.
            if (spatialElementDictionaryClashDependence != null && spatialElementDictionaryClashDependence.Count > 0)
            {
                return FillElementsDictionaryWithSpatialeCategoryDependence(spatialElementDictionaryClashDependence, add);
            }

            return null;
        }
    }
}
