/*
 * Moves the Revit spaces selected in the browser grid into a zone, then writes the zone's name
 * into the grid's bound DataTable. The target zone is either picked from the cached zone list or
 * created on the first selected space's level and phase. Other members filter the cached element
 * list by category, add parameters to the selected-parameter set, and undo those additions on
 * cancel. The refresh and form-state methods capture the grid's sort, filters, visible rows and
 * view state, rebuild the data, and then reapply them in a fixed order. StoreFormState must run
 * before RestoreFormState, because the restore reads the snapshot the store creates.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify3
{
    public partial class ElementBrowser3 : UserControl
    {
        #region private methods
        /// <summary>
        /// Changes the space zone.
        /// </summary>
        /// <param name="zone">The zone.</param>
        /// <returns></returns>
        bool ChangeSpaceZone(Zone zone)
        {

            //change space zone
            var selectedCells = bidBrowser.dataGridView.SelectedCells.Cast<DataGridViewCell>();
            // Selected cells are mapped to their owning rows and de-duplicated, so a row with
            // several selected cells is processed once.
            var selectedRows = selectedCells.Select(dataGridViewCell => dataGridViewCell.OwningRow).Distinct().ToList();

            // This holds each distinct previous zone of a moved space, matched with
            // ElementComparer<Zone>.Instance, so that zones left empty can be deleted after the
            // move.
            var zonesWithSpacesChanges = new List<Zone>();

            // Every space found is gathered here so that all of them can be added to the target
            // zone in one AddSpaces call.
            var spaceSet = new SpaceSet();
            foreach (var row in selectedRows)
            {
                Space space = null;

                // Each row's hidden "ZALTEZAElementHid" cell holds an ElementInfoCS. Rows with
                // DBNull there, or with an element that is not a Space, are skipped.
                if (bidBrowser.dataGridView.Columns.Contains("ZALTEZAElementHid"))
                {
                    if (!(row.Cells["ZALTEZAElementHid"].Value is System.DBNull))
                    {
                        ElementInfoCS elementInfo = (ElementInfoCS)row.Cells["ZALTEZAElementHid"].Value;
                        if (elementInfo.Element != null)
                        {
                            space = elementInfo.Element as Space;
                        }
                    }
                }
                if (space != null)
                {
                    spaceSet.Insert(space);

                    // A one-element set removes just this space from its own current zone.
                    // Selected spaces may sit in different zones, so removal is done space by
                    // space.
                    var spaceSetIndividual = new SpaceSet();
                    spaceSetIndividual.Insert(space);
                    // Any exception from the lookup or the removal is swallowed, and the space
                    // still stays in spaceSet to be offered to the target zone.
                    try
                    {
                        if (!zonesWithSpacesChanges.Contains(space.Zone, ElementComparer<Zone>.Instance))
                        {
                            zonesWithSpacesChanges.Add(space.Zone);
                        }

                        //this space will have zone space deleted
                        space.Zone.RemoveSpaces(spaceSetIndividual);
                    }
                    catch
                    {
                    }
                }
            }
            // Only an InvalidOperationException from AddSpaces is logged; the method then returns
            // false. By then the spaces have already been removed from their old zones and stay
            // removed, and the grid is left unchanged. Other exception types propagate to the
            // caller.
            try
            {
                //add spaces to our zone
                zone.AddSpaces(spaceSet);
            }
            catch (Autodesk.Revit.Exceptions.InvalidOperationException inex)
            {
                PelreLia.Revit.BID.ExtentionsLC.Utilities.DebugUtilities.WriteLine(inex);
                return false;
            }
            //delete empty zones because it can stay without spaces
            foreach (var localZ in zonesWithSpacesChanges.Select(z => z))
            {
                // A zone is deleted only if this move emptied it and it is not the default zone.
                // Example: spaces A and B of zone Z1 move to Z2; Z1 now has size 0, so it leaves
                // the cache and the document. If Z1 also held an unselected space C, it would be
                // kept.
                if (localZ != null && localZ.Spaces.Size == 0 && !localZ.IsDefaultZone)
                {
                    // FirstOrDefault() yields null if the cache holds no zone with this id; a
                    // zone can be missing when the Zones cache was filled before it was created
                    // and later adds were skipped for a duplicate name.
                    var ewerezone = Zones.Where(z => z.Id.IntegerValue == localZ.Id.IntegerValue).FirstOrDefault();
                    Zones.Remove(ewerezone);
                    ElementInfoCS.DeleteElement(wrapedCommandData.commandData.Application.ActiveUIDocument.Document, localZ);
                }
            }


            // The grid's DataSource is used as a DataTable. Cells are patched only when a "Zone
            // Name" or "Zone" column exists.
            DataTable data = bidBrowser.dataGridView.DataSource as System.Data.DataTable;
            if (data.Columns.Contains("Zone Name")
                || data.Columns.Contains("Zone"))
            {
                // Each selected grid row is resolved to its DataRow, whether the grid is bound to
                // rows directly or through a DataRowView.
                List<DataRow> rowsOne = new List<DataRow>();
                foreach (var row in selectedRows)
                {
                    DataRow selectedRow = null;
                    if (row.DataBoundItem is System.Data.DataRow)
                    {
                        selectedRow = row.DataBoundItem as DataRow;
                    }
                    else
                    {
                        selectedRow = ((DataRowView)(row.DataBoundItem)).Row;
                    }
                    rowsOne.Add(selectedRow);
                }

                // These flags record which zone columns were unlocked, so that only those are
                // locked again afterwards.
                var setedSpaceZoneNameColVisible = false;
                var setedZoneColVisible = false;
                // The columns are made writable for the edit, because SetField on a read-only
                // column throws.
                if (data.Columns.Contains("Zone Name"))
                {
                    data.Columns["Zone Name"].ReadOnly = false;
                    setedSpaceZoneNameColVisible = true;
                }
                if (data.Columns.Contains("Zone"))
                {
                    data.Columns["Zone"].ReadOnly = false;
                    setedZoneColVisible = true;
                }
                // Both zone columns get the target zone's name. A failure on any row is swallowed,
                // and the rows after it keep their old values.
                try
                {
                    foreach (var rowx in rowsOne)
                    {
                        if (data.Columns.Contains("Zone Name"))
                        {
                            rowx.SetField("Zone Name", zone.Name);
                        }
                        if (data.Columns.Contains("Zone"))
                        {
                            rowx.SetField("Zone", zone.Name);
                        }
                    }
                }
                catch
                {
                }
                if (data.Columns.Contains("Zone Name") && setedSpaceZoneNameColVisible)
                {
                    data.Columns["Zone Name"].ReadOnly = true;
                }
                if (data.Columns.Contains("Zone") && setedZoneColVisible)
                {
                    data.Columns["Zone"].ReadOnly = true;
                }
            }
            // AcceptChanges marks the edited rows as unchanged, and reassigning DataSource rebinds
            // the grid to the table.
            data.AcceptChanges();
            bidBrowser.dataGridView.DataSource = data;
            return true;
        }

        /// <summary>
        /// Creates a zone from the first selected row only. That row's space supplies the level and
        /// phase for the new zone, and the Zone overload then moves every selected space into it.
        /// If no row is selected, or the first row holds no space, nothing happens.
        /// </summary>
        void ChangeSpaceZone(string newZoneName)
        {
            //change space zone
            var selectedCells = bidBrowser.dataGridView.SelectedCells.Cast<DataGridViewCell>();

            var selectedRows = selectedCells.Select(dataGridViewCell => dataGridViewCell.OwningRow).Distinct().ToList();

            if (selectedRows.Count > 0)
            {
                var row = selectedRows.First();
                ElementId levelId = null;
                Space space = null;
                if (bidBrowser.dataGridView.Columns.Contains("ZALTEZAElementHid"))
                {
                    if (!(row.Cells["ZALTEZAElementHid"].Value is System.DBNull))
                    {
                        ElementInfoCS elemexx = (ElementInfoCS)row.Cells["ZALTEZAElementHid"].Value;
                        if (elemexx.Element != null)
                        {
                            space = elemexx.Element as Space;
                            levelId = elemexx.Element.Id;
                        }
                    }
                }
                if (space != null)
                {
                    // levelId is reused here to hold the space's ROOM_PHASE element id, which is
                    // looked up as the Phase passed to NewZone.
                    levelId = space.get_Parameter(BuiltInParameter.ROOM_PHASE).AsElementId();
                    Autodesk.Revit.DB.Phase phase = ElementInfoCS.GetElement(wrapedCommandData.commandData.Application.ActiveUIDocument.Document, levelId) as Phase;

                    // The zone is created and named in the document before the name check. If the
                    // cache already has a zone with this name, the new zone is still created but
                    // is not added to the cache.
                    Zone newZone = wrapedCommandData.commandData.Application.ActiveUIDocument.Document.Create.NewZone(space.Level, phase);
                    newZone.Name = newZoneName;
                    if (!Zones.Any(z => z.Name == newZoneName))
                    {
                        Zones.Add(newZone);
                    }

                    // A false result only shows a message box; the newly created zone stays in the
                    // document.
                    var ok = ChangeSpaceZone(newZone);
                    if (!ok)
                    {
                        MessageBox.Show("Unexpected Error Ocuured. Pleas try again.");
                    }
                }


            }

        }
        #endregion

        #region public methods
        /// <summary>
        /// On a read while the cache is empty, every non-default Zone in the active document is
        /// collected. A non-empty cache is returned as is, so zones created later appear only if
        /// they are added to this list directly. If the document has no such zones, every read
        /// queries it again.
        /// </summary>
        public List<Zone> Zones
        {
            get
            {
                if (this._zones.Count == 0)
                {
                    FilteredElementCollector lines = new FilteredElementCollector(wrapedCommandData.commandData.Application.ActiveUIDocument.Document);
                    ElementClassFilter f = new ElementClassFilter(typeof(Zone));
                    this._zones.Clear();
                    IList<Element> cat = lines.WherePasses(f).ToElements();
                    foreach (Element cur in cat)
                    {
                        if (cur is Zone)
                        {
                            Zone zone1 = cur as Zone;
                            if (!zone1.IsDefaultZone)
                            {
                                this._zones.Add(zone1);
                            }
                        }
                    }
                }
                return _zones;
            }
        }

        /// <summary>
        /// Scans the cached ElementInfoCS list and keeps the elements whose category id
        /// IntegerValue equals catId. Entries with a null info, element or category are skipped.
        /// </summary>
        public List<Element> GetAllElementsAsElementsForCategory(int catId)
        {
            List<Element> elements = new List<Element>();
            foreach (ElementInfoCS info in this._allElements)
            {
                if (info != null && info.Element != null && info.Element.Category != null && info.Element.Category.Id.IntegerValue == catId)
                {
                    elements.Add(info.Element);
                }
            }
            return elements;
        }

        /// <summary>
        /// Applies the same category-id match to the result of GetSelectedElements, skipping
        /// elements with no category.
        /// </summary>
        public List<Element> GetSelectedElementsCategory(int catId)
        {
            List<Element> list = GetSelectedElements();
            List<Element> elements = new List<Element>();
            foreach (Element item in list)
            {
                if (item.Category != null && item.Category.Id.IntegerValue == catId)
                {
                    elements.Add(item);
                }
            }
            return elements;
        }

        /// <summary>
        /// Unwraps the cached ElementInfoCS entries into their elements, skipping null entries and
        /// null elements.
        /// </summary>
        public List<Element> GetAllElementsAsElements()
        {
            List<Element> elements = new List<Element>();
            foreach (ElementInfoCS info in this._allElements)
            {
                if (info != null && info.Element != null)
                {
                    elements.Add(info.Element);
                }
            }
            return elements;
        }

        /// <summary>
        /// The parameter is read by name from the first element only, and it is added only when
        /// allParameters has no such key. If the list is empty or that element lacks the parameter,
        /// nothing is added.
        /// </summary>
        public void AddToAllParametersIfNeeded(string parameterName, List<Element> elements)
        {
            if (!allParameters.Any(p => p.Key == parameterName))
            {
                if (elements.Count > 0)
                {
                    var param = elements[0].get_Parameter(parameterName);
                    if(param != null)
                    {
                        ParameterInfo parameterInfo = new ParameterInfo(param, true);
                        allParameters.Add(parameterName, parameterInfo);
                    }

                }

            }
        }

        /// <summary>
        /// The name is added only when it is not yet selected and allParameters has an entry for
        /// it; a missing key yields a default pair whose Value is null. The ParameterInfo is then
        /// appended to the loaded list and saved, and the name is recorded so that
        /// ButtonCancelClicked can undo it. If LoadSelectedParameters returns null, the name is
        /// still selected but is neither saved nor recorded.
        /// </summary>
        public void AddToSelectedParameters(string parameterName)
        {

            if (selectedParameters != null && !selectedParameters.Any(k => k == parameterName))
            {
                KeyValuePair<string, ParameterInfo> paramToAdd = allParameters.FirstOrDefault(par => par.Key == parameterName);
                if (paramToAdd.Value != null)
                {
                    selectedParameters.Add(parameterName);
                    var selParameterInfos = LoadSelectedParameters();
                    if (selParameterInfos != null)
                    {
                        selParameterInfos.Add(paramToAdd.Value);
                        SaveSelectedParameters(selParameterInfos);

                        if (_addedSelectedParametersByCommans == null)
                        {
                            _addedSelectedParametersByCommans = new List<string>();
                        }

                        if (!_addedSelectedParametersByCommans.Any(p => p == parameterName))
                        {
                            _addedSelectedParametersByCommans.Add(parameterName);
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Regenerates the document, refills only the named column of the browser's existing table,
        /// and reinitialises the browser with that table.
        /// </summary>
        public void RefreshDataLIGHT(string parameterName)
        {
            DocumentManager.RegenerateDocument(wrapedCommandData.commandData.Application.ActiveUIDocument.Document);
            // The grid view state is captured before Init rebuilds the grid, and it is restored
            // near the end.
            DataGridViewState dgviewState = new DataGridViewState(this.bidBrowser.dataGridView);
            DataTable dataTable = bidBrowser._dataTable;
            ElementsToDataTable.RefillColumn(ref dataTable, parameterName);

            // The sort and filter lists are copied before Init and assigned back after it, each
            // copy starting empty when its source is null.
            List<Serializations.KeyValue> oldRowFilter = new List<Serializations.KeyValue>();
            if (bidBrowser.sortOBJ.RowFilter != null)
            {
                oldRowFilter.AddRange(bidBrowser.sortOBJ.RowFilter);
            }

            List<string> oldSortFilter = new List<string>();
            if (bidBrowser.sortOBJ.Sort != null)
            {
                oldSortFilter.AddRange(bidBrowser.sortOBJ.Sort);
            }

            List<Serializations.KeyValue> oldRowFilterGrid = new List<Serializations.KeyValue>();
            if (bidBrowser.sortOBJ.RowFilterGrid != null)
            {
                oldRowFilterGrid.AddRange(bidBrowser.sortOBJ.RowFilterGrid);
            }
            // The rows visible now are captured before Init, so that only those rows can be shown
            // again afterwards.
            var selectedElementsFromCurrentGridView = GetCurrentGridViewRows();
            bidBrowser.Init(wrapedCommandData.commandData, dataTable, selectedParameters, controler);
            bidBrowser.RowCountChanged += new System.EventHandler(SetRowsCountCallBack);
            if (selectedElementsFromCurrentGridView != null && selectedElementsFromCurrentGridView.Count > 0)
            {
                // The filter keeps rows whose "Element" cell holds an element with an id in the
                // captured set, and hides rows with no element. Example: if elements 101 and 205
                // were visible, only their rows stay after the refill.
                bidBrowser.FilterRows((o) =>
                {
                    if (o is DataRow)
                    {
                        DataRow row = (DataRow)o;
                        if (row.Field<Autodesk.Revit.DB.Element>("Element") != null && selectedElementsFromCurrentGridView.Any(k => k.Id == row.Field<Autodesk.Revit.DB.Element>("Element").Id.IntegerValue))
                        {
                            return true;
                        }
                    }
                    return false;
                });
            }
            // The row-count callback is called with the row count as its sender argument.
            SetRowsCountCallBack(bidBrowser.dataGridView.Rows.Count, null);
            bidBrowser.sortOBJ.Sort = oldSortFilter;
            bidBrowser.sortOBJ.RowFilter = oldRowFilter;
            bidBrowser.sortOBJ.RowFilterGrid = oldRowFilterGrid;
            // The restored sort and filter lists are assigned before CollectUiData and SetUiData
            // run, and the saved grid state is applied after them.
            bidBrowser.CollectUiData();
            bidBrowser.SetUiData();
            dgviewState.RestoreState(bidBrowser.dataGridView);
            bidBrowser.dataGridView.Refresh();
        }

        /// <summary>
        /// Reloads all data through RefreshAllData(false) behind a progress window. When
        /// newElementsCreated is true, the earlier visible-row filter is not reapplied, so new rows
        /// are not hidden. Any exception in the whole sequence is swallowed.
        /// </summary>
        public void RefreshDataHEAVY(bool newElementsCreated = false)
        {
            Ac.Gui.Forms.Progress.Show(Ac.Mui.Localization.GetString("globalCaptionProceedingData"), true);
            try
            {
                var selectedElementsFromCurrentGridView = GetCurrentGridViewRows();
                DataGridViewState dgviewState = new DataGridViewState(this.bidBrowser.dataGridView);
                List<Serializations.KeyValue> oldRowFilter = new List<Serializations.KeyValue>();
                if (bidBrowser.sortOBJ.RowFilter != null)
                {
                    oldRowFilter.AddRange(bidBrowser.sortOBJ.RowFilter);
                }

                List<string> oldSortFilter = new List<string>();
                if (bidBrowser.sortOBJ.Sort != null)
                {
                    oldSortFilter.AddRange(bidBrowser.sortOBJ.Sort);
                }

                List<Serializations.KeyValue> oldRowFilterGrid = new List<Serializations.KeyValue>();
                if (bidBrowser.sortOBJ.RowFilterGrid != null)
                {
                    oldRowFilterGrid.AddRange(bidBrowser.sortOBJ.RowFilterGrid);
                }

                RefreshAllData(false);
                if (!newElementsCreated && selectedElementsFromCurrentGridView != null && selectedElementsFromCurrentGridView.Count > 0)
                {
                    bidBrowser.FilterRows((o) =>
                    {
                        if (o is DataRow)
                        {
                            DataRow row = (DataRow)o;

                            // Rows are matched through the element column named in
                            // WellKnownStrings, comparing each captured id with the element id's
                            // IntegerValue.
                            if (row.Field<Autodesk.Revit.DB.Element>(WellKnownStrings.GridViewColumnNames.ElementColumnName) != null
                            && selectedElementsFromCurrentGridView.Any(k => k.Id == row.Field<Autodesk.Revit.DB.Element>(WellKnownStrings.GridViewColumnNames.ElementColumnName).Id.IntegerValue))
                            {
                                return true;
                            }
                        }
                        return false;
                    });
                }
                SetRowsCountCallBack(bidBrowser.dataGridView.Rows.Count, null);
                bidBrowser.sortOBJ.Sort = oldSortFilter;
                bidBrowser.sortOBJ.RowFilter = oldRowFilter;
                bidBrowser.sortOBJ.RowFilterGrid = oldRowFilterGrid;
                bidBrowser.CollectUiData();
                bidBrowser.SetUiData();
                try
                {
                    // _bem._deleteCompleted is false only while the grid state is restored, and
                    // _bidBrowser_AfterSelectColumns is then called with null arguments. Failures
                    // here are swallowed on their own, so Refresh still runs.
                    _bem._deleteCompleted = false;
                    dgviewState.RestoreState(bidBrowser.dataGridView);
                    _bem._deleteCompleted = true;
                    _bem._bidBrowser_AfterSelectColumns(null, null);
                }
                catch
                {
                }
                bidBrowser.dataGridView.Refresh();
            }
            catch
            {
            }
            // This runs whether or not the block above threw, because its catch swallows
            // everything; the window is hidden only if it is still shown.
            if (Ac.Gui.Forms.Progress.IsShown)
            {
                Ac.Gui.Forms.Progress.Hide();
            }
        }


        #region Form Controls methods
        /// <summary>
        /// Stores the state of the form.
        /// </summary>
        public void StoreFormState()
        {
            // Each call replaces _formState with a new snapshot.
            _formState = new Modify2State();
            var selectedElementsFromCurrentGridView = GetCurrentGridViewRows();
            var dgviewState = new PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataGridViewState(this.bidBrowser.dataGridView);
            var oldRowFilter = new List<Serializations.KeyValue>();
            if (this.bidBrowser.sortOBJ.RowFilter != null)
            {
                oldRowFilter.AddRange(this.bidBrowser.sortOBJ.RowFilter);
            }

            var oldSortFilter = new List<string>();
            if (this.bidBrowser.sortOBJ.Sort != null)
            {
                oldSortFilter.AddRange(this.bidBrowser.sortOBJ.Sort);
            }

            var oldRowFilterGrid = new List<Serializations.KeyValue>();
            if (this.bidBrowser.sortOBJ.RowFilterGrid != null)
            {
                oldRowFilterGrid.AddRange(this.bidBrowser.sortOBJ.RowFilterGrid);
            }
            // The snapshot holds the copied sort and filter lists, the visible rows and the
            // grid-state object just built.
            _formState.dgState = dgviewState;
            _formState.RowFilter = oldRowFilter;
            _formState.RowFilterGrid = oldRowFilterGrid;
            _formState.selectedElementsFromCurrentGridView = selectedElementsFromCurrentGridView;
            _formState.Sort = oldSortFilter;
        }

        /// <summary>
        /// Reapplies the snapshot in the same order as the refresh methods. Any exception is
        /// swallowed, including the null reference raised when no snapshot was stored.
        /// </summary>
        public void RestoreFormState()
        {
            try
            {
                if (_formState.selectedElementsFromCurrentGridView != null && _formState.selectedElementsFromCurrentGridView.Count > 0)
                {
                    this.bidBrowser.FilterRows((o) =>
                    {
                        if (o is DataRow)
                        {
                            DataRow row = (DataRow)o;
                            if (row.Field<Autodesk.Revit.DB.Element>(WellKnownStrings.GridViewColumnNames.ElementColumnName) != null
                            && _formState.selectedElementsFromCurrentGridView.Any(k => k.Id == row.Field<Autodesk.Revit.DB.Element>(WellKnownStrings.GridViewColumnNames.ElementColumnName).Id.IntegerValue))
                            {
                                return true;
                            }
                        }
                        return false;
                    });
                }
                SetRowsCountCallBack(this.bidBrowser.dataGridView.Rows.Count, null);
                // The snapshot's lists are assigned directly, not copied, so after a restore the
                // browser and _formState share the same list instances.
                this.bidBrowser.sortOBJ.Sort = _formState.Sort;
                this.bidBrowser.sortOBJ.RowFilter = _formState.RowFilter;
                this.bidBrowser.sortOBJ.RowFilterGrid = _formState.RowFilterGrid;
                this.bidBrowser.CollectUiData();
                this.bidBrowser.SetUiData();
                _formState.dgState.RestoreState(this.bidBrowser.dataGridView);

                this.bidBrowser.dataGridView.Refresh();
            }
            catch
            {
            }
        }
        #endregion

        #region Space zone Stuff
        /// <summary>
        /// Offers the cached zone names plus a new-zone entry whose value is null. Choosing a zone
        /// moves the selected spaces into it; choosing the null entry asks for a name and creates a
        /// zone.
        /// </summary>
        public void menuItemSetZone_Click(object sender, System.EventArgs e)
        {
            //pick available zones name plus add zone option
            var zonesNames = Zones.Select(z => new KeyValuePair<string, object>(z.Name, z));
            var zonesNamesKVP = zonesNames.ToList();
            // The null value marks the new-zone option, so an empty SelectedId leads to the name
            // dialog.
            zonesNamesKVP.Add(new KeyValuePair<string, object>("<" + Ac.Mui.Localization.GetString("globalCaptionNewZone") + ">", null));

            PelreLia.Revit.BID.ExtentionsLC.Forms.FormListSelector frms = new PelreLia.Revit.BID.ExtentionsLC.Forms.FormListSelector(zonesNamesKVP);

            if (frms.ShowDialog() == DialogResult.OK)
            {
                bool ok = true;

                // Any non-null selection returns here, even one that is not a Zone.
                if (frms.SelectedId != null)
                {
                    var pickedZone = frms.SelectedId as Zone;
                    if (pickedZone != null)
                    {
                        ok = ChangeSpaceZone(pickedZone);
                        if (!ok)
                        {
                            MessageBox.Show("Unexpected Error Ocuured. Pleas try again.");
                        }
                    }
                    return;
                }


                FormGetValue frm = new PelreLia.Revit.BID.ExtentionsLC.Common.Controls.FormGetValue(Ac.Mui.Localization.GetString("messageEnterNewZoneName"), typeof(string));
                if (frm.ShowDialog() == DialogResult.OK)
                {
                    string newZoneName = frm.ReturnValue;
                    // An empty name is ignored with no message, and the string overload shows its
                    // own error message on failure.
                    if (!string.IsNullOrEmpty(newZoneName))
                    {
                        ChangeSpaceZone(newZoneName);
                    }
                }
            }
        }
        #endregion
        #endregion

        #region selection
        /// <summary>
        /// Gets the distinct category names of all elements.
        /// </summary>
        /// <returns></returns>
        public List<string> GetAllElementsCategoriesNames()
        {
            // Collects the distinct category names of the cached elements. The whole projection is
            // built before the copy loop, so if any element or category is null, the logged
            // exception leaves the returned list empty.
            var catNames = new List<string>();
            try
            {
                List<string> catNamess = _allElements.Select(x => x.Element.Category.Name).Distinct().ToList();
                foreach (var catName in catNamess)
                {
                    catNames.Add(catName);
                }

            }
            catch (System.Exception e)
            {
                PelreLia.Revit.BID.ExtentionsLC.Utilities.DebugUtilities.WriteLine(" GetSelectedCategoriesNames()  ", e);
            }

            return catNames;
        }

        /// <summary>
        /// Gets selected categories.
        /// </summary>
        /// <returns>
        /// Selected categories.
        /// </returns>
        public List<Category> GetSelectedCategories()
        {
            // The field itself is returned, not a copy, so callers that change it change the
            // control's list.
            return _selectedCategories;
        }
        #endregion

        #region other

        /// <summary>
        /// The cached element list is replaced by reference; the given list is not copied.
        /// </summary>
        internal void SetAllElememts(List<ElementInfoCS> newWallElements)
        {
            _allElements = newWallElements;
        }

        /// <summary>
        /// Undoes every parameter added through AddToSelectedParameters. Each recorded name that is
        /// still selected and still known in allParameters is removed from selectedParameters, and
        /// its first matching ParameterInfo is removed from the loaded list. The recorded names
        /// themselves are not cleared here.
        /// </summary>
        internal void ButtonCancelClicked()
        {
            //undo parameter additions by commands
            if (_addedSelectedParametersByCommans != null && _addedSelectedParametersByCommans.Count > 0)
            {
                var selParameterInfos = LoadSelectedParameters();
                foreach (var parameterName in _addedSelectedParametersByCommans)
                {
                    if (selectedParameters != null && selectedParameters.Any(k => k == parameterName))
                    {
                        KeyValuePair<string, ParameterInfo> paramToAdd = allParameters.FirstOrDefault(par => par.Key == parameterName);
                        if (paramToAdd.Value != null)
                        {
                            selectedParameters.Remove(parameterName);

                            if (selParameterInfos != null)
                            {
                                // k tracks the loop position, so after the break it indexes the
                                // match; found stops the last item from being removed when there
                                // is no match. Example: for names [A, B, C] and target B, k is 1
                                // and RemoveAt(1) removes B.
                                int k = -1;
                                bool found = false;
                                foreach (var parInfo in selParameterInfos)
                                {
                                    k = k + 1;
                                    if (parInfo.Name == parameterName)
                                    {
                                        found = true;
                                        break;
                                    }
                                }
                                if (found)
                                {
                                    selParameterInfos.RemoveAt(k);
                                }

                            }
                        }
                    }
                }
                // The list is saved once, after all recorded names have been handled.
                SaveSelectedParameters(selParameterInfos);
            }
        }
        #endregion
    }
}
