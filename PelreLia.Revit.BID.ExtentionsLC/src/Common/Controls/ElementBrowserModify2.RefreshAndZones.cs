/*
 * Refreshes the element browser grid and moves MEP spaces between zones.
 * ExtractNewElementsForUpdate rebuilds _allElements from the categories already in it.
 * RefreshDataLIGHT refills columns of the existing DataTable, and RefreshDataHEAVY rebuilds
 * everything through RefreshAllData. Both refresh methods first capture the visible elements,
 * sort, filters and grid layout, then put them back after the rebuild; StoreFormState and
 * RestoreFormState do the same on demand. The zone menu handler lets the user pick a cached zone
 * or name a new one; both ChangeSpaceZone overloads act on the spaces held in the hidden
 * ZALTEZAElementHid column of the selected rows, keeping the Zones cache in step when zones are
 * created or deleted.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;

using Ac.Gui.Forms;

using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;
using PelreLia.Revit.BID.ExtentionsLC.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using Ac.Mui;
using PelreLia.Revit.BID.ExtentionsLC.Common.Serializations;
using System.Xml.Linq;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
    public partial class ElementBrowserModify2
    {
        /// <summary>
        /// previous selected Categories is cleared
        /// collect new allElements
        /// </summary>
        private void ExtractNewElementsForUpdate()
        {
            try
            {
                // Entries already in selectedCategories are kept and merged with the categories
                // found below, so they are collected again as well.
                if (selectedCategories == null)
                {
                    selectedCategories = new Dictionary<string, Category>();
                }
                // Categories are keyed by name, so many elements of one category add a single
                // entry, and the first Category object seen for a name supplies the Id used for
                // every document below. A failure on one element is swallowed and the loop goes
                // on.
                foreach (var allElement in _allElements)
                {
                    try
                    {
                        if (allElement != null &&
                            allElement.Element != null &&
                            allElement.Element.Category != null &&
                            allElement.Element.Category.Id != null)
                        {
                            if (!selectedCategories.ContainsKey(allElement.Element.Category.Name))
                            {
                                selectedCategories.Add(allElement.Element.Category.Name, allElement.Element.Category);
                            }
                        }
                    }
                    catch
                    {
                    }
                }
                // When no category was found, _allElements is left as it was; otherwise it is
                // emptied and rebuilt from scratch.
                if (selectedCategories != null && selectedCategories.Count > 0)
                {
                    _allElements.Clear();
                    foreach (var it in selectedCategories)
                    {
                        if (it.Value != null && it.Value.Id != null)
                        {
                            // Each category is collected from every document in _allDocuments,
                            // instances only, so element types never enter the list.
                            foreach (var document in _allDocuments)
                            {
                                FilteredElementCollector allCatInstancesByCat = new FilteredElementCollector(
                                    document);
                                foreach (Autodesk.Revit.DB.Element el in allCatInstancesByCat
                                    .OfCategoryId(it.Value.Id).WhereElementIsNotElementType())
                                {
                                    ElementInfoCS elementInfo = new ElementInfoCS(el, true);

                                    // Elements whose document PathName differs from the active
                                    // document's PathName are flagged ReadOnly.
                                    if (commandData.Application.ActiveUIDocument.Document.PathName !=
                                        document.PathName)
                                    {
                                        elementInfo.ReadOnly = true;
                                    }

                                    _allElements.Add(elementInfo);
                                }
                            }
                        }
                    }
                    // Clearing the dictionary keeps the categories gathered here from carrying
                    // over into the next call.
                    selectedCategories.Clear();
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Moves the spaces of the selected grid rows into the given zone, deletes previous zones
        /// left empty and writes the zone name into the table. Returns false only when Revit
        /// rejects AddSpaces; by then the spaces have already been taken out of their old zones,
        /// and the grid is not updated.
        /// </summary>
        private bool ChangeSpaceZone(Zone zone)
        {
            var cells = bidBrowser.dataGridView.SelectedCells.Cast<DataGridViewCell>();
            //to bypass Multiple cells selection
            var rows = cells.Select(r => r.OwningRow).Distinct().ToList();
            // Each previous zone is collected once, compared with ElementComparer rather than by
            // reference, as in the cache lookup further down.
            List<Zone> zonesToDelete = new List<Zone>();
            SpaceSet spaceSetForNewZone = new SpaceSet();
            foreach (var movieRow in rows)
            {
                Space space = null;
                // The hidden ZALTEZAElementHid column carries the row's ElementInfoCS; rows
                // holding DBNull there, or whose element is not a Space, make no model change.
                if (bidBrowser.dataGridView.Columns.Contains("ZALTEZAElementHid"))
                {
                    if (!(movieRow.Cells["ZALTEZAElementHid"].Value is DBNull))
                    {
                        ElementInfoCS element = (ElementInfoCS)movieRow.Cells["ZALTEZAElementHid"].Value;
                        if (element.Element != null)
                        {
                            space = element.Element as Space;
                            ElementId spaceId = element.Element.Id;
                        }
                    }
                }
                if (space != null)
                {
                    // The space is queued for the target zone before it is detached, and the
                    // bookkeeping and the removal share one try, so a space whose old zone cannot
                    // be handled is still queued.
                    spaceSetForNewZone.Insert(space);
                    SpaceSet spacesSetRemove = new SpaceSet();
                    spacesSetRemove.Insert(space);
                    try
                    {
                        if (!zonesToDelete.Contains(space.Zone, ElementComparer<Zone>.Instance))
                        {
                            zonesToDelete.Add(space.Zone);
                        }
                        space.Zone.RemoveSpaces(spacesSetRemove);
                    }
                    catch { }
                }
            }
            try
            {
                // Only Revit's InvalidOperationException is handled here; any other exception
                // leaves the method.
                zone.AddSpaces(spaceSetForNewZone);
            }
            catch (Autodesk.Revit.Exceptions.InvalidOperationException ex)
            {
                DebugUtilities.WriteLine(ex);
                return false;
            }
            //Zone deleting
            foreach (var z in zonesToDelete)
            {
                // A previous zone is deleted only when it is left with no spaces and is not the
                // default zone. Example: zone A held spaces 1 and 2, both selected, so A ends with
                // Size 0 and is removed from the cache and the document; with only space 1
                // selected, A keeps space 2 and stays.
                if (z != null && z.Spaces.Size == 0 && !z.IsDefaultZone)
                {
                    var localZ = z;
                    // The lookup compares elements because the cached instance may differ from the
                    // one taken from the space; a zone not cached removes nothing.
                    Zone orZ = this.Zones.FirstOrDefault(zz => ElementComparer<Zone>.Instance.Equals(zz, localZ));
                    this.Zones.Remove(orZ);
                    ElementInfoCS.DeleteElement(commandData.Application.ActiveUIDocument.Document, z);
                }
            }

            // The grid's DataTable is edited directly, so the new name shows without rebuilding
            // the data.
            DataTable buff = bidBrowser.dataGridView.DataSource as DataTable;
            if (buff.Columns.Contains("Zone Name") || buff.Columns.Contains("Zone"))
            {
                List<DataRow> rowsOfDataTable = new List<DataRow>();

                // DataBoundItem is either the DataRow itself or a DataRowView, depending on how
                // the table is bound; both are unwrapped to the underlying DataRow.
                foreach (var movieRow in rows)
                {
                    DataRow movieRowDane = null;
                    if (movieRow.DataBoundItem is DataRow)
                    {
                        movieRowDane = movieRow.DataBoundItem as DataRow;
                    }
                    else
                    {
                        movieRowDane = ((DataRowView) movieRow.DataBoundItem).Row;
                    }
                    rowsOfDataTable.Add(movieRowDane);


                }
                // The flags are set whenever the column exists, not from its earlier ReadOnly
                // value, so after the write both zone columns end up read-only.
                bool isZoneNameReadOnly = false;
                bool isZoneReadOnly = false;
                if (buff.Columns.Contains("Zone Name"))
                {
                    buff.Columns["Zone Name"].ReadOnly = false;
                    isZoneNameReadOnly = true;
                }
                if (buff.Columns.Contains("Zone"))
                {
                    buff.Columns["Zone"].ReadOnly = false;
                    isZoneReadOnly = true;
                }
                // A failure while writing stops the remaining rows silently; the columns are still
                // locked again below.
                try
                {
                    foreach (var r in rowsOfDataTable)
                    {
                        if (buff.Columns.Contains("Zone Name"))
                        {
                            r.SetField<string>("Zone Name", zone.Name);
                        }
                        if (buff.Columns.Contains("Zone"))
                        {
                            r.SetField<string>("Zone", zone.Name);
                        }
                    }
                }
                catch 
                { 
                }
                if (buff.Columns.Contains("Zone Name") && isZoneNameReadOnly)
                {
                    buff.Columns["Zone Name"].ReadOnly = true;
                }
                if (buff.Columns.Contains("Zone") && isZoneReadOnly)
                {
                    buff.Columns["Zone"].ReadOnly = true;
                }
            }
            // AcceptChanges turns the written values into original ones, so they do not stay as
            // pending row changes; the table is then assigned back to the grid.
            buff.AcceptChanges();
            bidBrowser.dataGridView.DataSource = buff;

            return true;
        }
        /// <summary>
        /// Creates a zone named newZoneName on the level and phase of the first selected space,
        /// then moves every selected space into it through the other overload. Nothing is created
        /// when the first selected row holds no space, even if later rows do.
        /// </summary>
        private void ChangeSpaceZone(string newZoneName)
        {
            var cells = bidBrowser.dataGridView.SelectedCells.Cast<DataGridViewCell>();
            //for multiply seleccted cells
            var rows = cells.Select(r => r.OwningRow).Distinct().ToList();
            if (rows.Count > 0)
            {
                var movieRow = rows.First();
                Space space = null;
                ElementId spaceLevelId = null;
                if (bidBrowser.dataGridView.Columns.Contains("ZALTEZAElementHid"))
                {
                    if (!(movieRow.Cells["ZALTEZAElementHid"].Value is DBNull))
                    {
                        ElementInfoCS element = (ElementInfoCS)movieRow.Cells["ZALTEZAElementHid"].Value;
                        if (element.Element != null)
                        {
                            space = element.Element as Space;
                            spaceLevelId = element.Element.Id;
                        }
                    }
                }
                if (space != null)
                {
                    // spaceLevelId first holds the element id and is then overwritten with the
                    // value of the space's ROOM_PHASE_ID parameter, which is used to look up the
                    // Phase.
                    spaceLevelId = space.get_Parameter(BuiltInParameter.ROOM_PHASE_ID).AsElementId();
                    Phase activePhase = ElementInfoCS.GetElement(commandData.Application.ActiveUIDocument.Document, spaceLevelId) as Phase;
                    //Create a zone vertical
                    Zone zone = commandData.Application.ActiveUIDocument.Document.Create.NewZone(space.Level, activePhase);
                    zone.Name = newZoneName;
                    // The cache takes the new zone only when no cached zone has the same name;
                    // reading Zones here can itself fill an empty cache from the document.
                    if (!Zones.Any(z => z.Name == newZoneName))
                    {
                        Zones.Add(zone);
                    }
                    // This call reads the whole selection again, not only the first row.
                    bool isOk = ChangeSpaceZone(zone);
                    if (!isOk)
                    {
                        MessageBox.Show("Unexpected Error Ocuured. Pleas try again.");
                    }
                }
            }
        }



        /// <summary>
        /// get all revit zones in current document excap default zone
        /// </summary>
        public List<Zone> Zones
        {
            // Loads lazily: the document is queried only while the cache is empty, so zones
            // created or deleted elsewhere are seen only if the code keeps _zones in step, as
            // ChangeSpaceZone does. In a document with no non-default zones the count stays zero,
            // so the query runs on every read.
            get
            {
                if (_zones.Count == 0)
                {

                    FilteredElementCollector col = new FilteredElementCollector(commandData.Application.ActiveUIDocument.Document);

                    ElementClassFilter zoneTypeFilter = new ElementClassFilter(typeof(Zone));
                    _zones.Clear();
                    IList<Autodesk.Revit.DB.Element> zones = col.WherePasses(zoneTypeFilter).ToElements();
                    foreach (var z in zones)
                    {
                        if (z is Zone)
                        {
                            Zone zone = z as Zone;
                            // Default zones are left out, so the zone picker never offers them.
                            if (!zone.IsDefaultZone)
                            {
                                _zones.Add(zone);
                            }
                        }
                    }
                }
                return _zones;
            }
        }
        /// <summary>
        /// Reports whether a callback is assigned to _afterSelectParameters; both refresh methods
        /// invoke it when set.
        /// </summary>
        public bool IsAfterSelectParametersDefined()
        {
            if (_afterSelectParameters == null)
            {
                return false;
            }
            return true;

        }
        #region POST HELPERS
        /// <summary>
        /// Filters the cached _allElements by the integer value of the category id; null entries
        /// and elements without a category are skipped.
        /// </summary>
        public List<Autodesk.Revit.DB.Element> GetAllElementsAsElementsForCategory(int catId)
        {
            List<Autodesk.Revit.DB.Element> result = new List<Autodesk.Revit.DB.Element>();
            foreach (ElementInfoCS el in _allElements)
            {
                if (el != null && el.Element != null &&
                    el.Element.Category != null &&
                    el.Element.Category.Id.IntegerValue == catId)
                {
                    result.Add(el.Element);
                }
            }
            return result;
        }
        public List<Autodesk.Revit.DB.Element> GetSelectedElementsCategory(int catId)
        {
            // Same category test as above, applied to what GetSelectedElements returns instead of
            // the whole cache; elements without a category are skipped.
            List<Autodesk.Revit.DB.Element> elementsAll = GetSelectedElements();
            List<Autodesk.Revit.DB.Element> result = new List<Autodesk.Revit.DB.Element>();
            foreach (Autodesk.Revit.DB.Element e in elementsAll)
            {
                if (e.Category != null && e.Category.Id.IntegerValue == catId)
                {
                    result.Add(e);
                }
            }
            return result;
        }
        /// <summary>
        /// ALL ELEMENTS
        /// </summary>
        /// <returns></returns>
        public List<Autodesk.Revit.DB.Element> GetAllElementsAsElements()
        {
            // Unwraps every non-null ElementInfoCS in _allElements, in list order, with no
            // category filter.
            List<Autodesk.Revit.DB.Element> result = new List<Autodesk.Revit.DB.Element>();
            foreach (ElementInfoCS el in _allElements)
            {
                if (el != null && el.Element != null)
                {
                    result.Add(el.Element);
                }
            }
            return result;
        }
        #endregion

        #region Selected Parameter Handlers
        public void AddToSelectedParameters(string parameterName)
        {

            // A parameter is added only when selectedParameters exists, does not already hold the
            // name, and allParameters knows it.
            if (selectedParameters != null && !selectedParameters.Any(p => p == parameterName))
            {
                // FirstOrDefault on key-value pairs yields a default pair whose Value is null when
                // no key matches, which the next check rejects.
                var sel = allParameters.FirstOrDefault<KeyValuePair<string, ParameterInfo>>(p => p.Key == parameterName);
                if (sel.Value != null)
                {
                    selectedParameters.Add(parameterName);
                    // The name is added to selectedParameters before the stored list is loaded; if
                    // LoadSelectedParameters returns null, the name stays selected but is neither
                    // saved nor recorded in _addedSelectedParametersByCommans.
                    List<ParameterInfo> pins = LoadSelectedParameters();
                    if (pins != null)
                    {
                        pins.Add(sel.Value);
                        this.SaveSelectedParameters(pins);
                        // _addedSelectedParametersByCommans is created on first use and holds each
                        // name once.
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
        /// refills the columns of the given parameters
        /// and, when resetFilter is set, reinitializes the grid and restores its state
        /// </summary>
        public void RefreshDataLIGHT(string parameterName, List<string> parameterNames = null, bool regenerate = true, bool resetFilter = true)
        {
            try
            {
                // Regeneration runs first, so the refilled values reflect recent model changes.
                if (regenerate)
                {
                    DocumentManager.RegenerateDocument(commandData.Application.ActiveUIDocument.Document);
                }

                // The grid layout is captured before the table is touched, because the restore at
                // the end needs the state from before Init.
                DataGridViewState bgvStates = new DataGridViewState(bidBrowser.dataGridView);
                DataTable data = bidBrowser._dataTable;
                // parameterName is used only when parameterNames is null or empty; otherwise it is
                // ignored and each listed name is refilled, a failure on one name being logged
                // without stopping the others.
                if (parameterNames == null || (parameterNames != null && parameterNames.Count == 0))
                {
                    ElementsToDataTable.RefillColumn(ref data, parameterName);
                }
                else
                {
                    foreach (var it in parameterNames)
                    {
                        try
                        {
                            ElementsToDataTable.RefillColumn(ref data, it);
                        }
                        catch (Exception ex)
                        {
                            DebugUtilities.WriteLine("DataTable refil from list of parameter names", ex);
                        }
                    }
                }
                // Returning here leaves the try directly, so the _afterSelectParameters callback
                // and the final dataGridView.Refresh at the end of the method are skipped too.
                if (!resetFilter)
                {
                    return;
                }
                /// Save grid state PART TWO
                List<KeyValue> oldFilter = new List<KeyValue>();
                // Sort and both filters are copied into new lists before Init, so the values put
                // back later do not depend on the lists the browser holds during reinitialization.
                if (bidBrowser.RowFilter != null)
                {
                    oldFilter.AddRange(bidBrowser.RowFilter);
                }
                List<string> oldSort = new List<string>();
                if (bidBrowser.Sort != null)
                {
                    oldSort.AddRange(bidBrowser.Sort);
                }
                List<KeyValue> oldFilterGrid = new List<KeyValue>();
                if (bidBrowser.RowFilterGrid != null)
                {
                    oldFilterGrid.AddRange(bidBrowser.RowFilterGrid);
                }
                // The elements visible now are remembered, so rows can be limited to them again
                // after Init.
                HashSet<ElementInfoCS> selectedElementsFromCurrentGridView = GetCurrentGridViewRows();
                bidBrowser.Init(commandData,
                            data,
                            selectedParameters,
                            controler,
                            _allElements, _allDocuments);
                // The interference tree is built once and keeps its selected node, so Init shows
                // no new rows there; the node is shown again, with the refilled columns.
                if (bidBrowser.ElementsDictionary != null && bidBrowser.ElementsDictionary.Count > 0)
                {
                    bidBrowser.Refresh();
                }
                bidBrowser.RowCountChanged += new EventHandler(SetRowsCountCallBack);
                bidBrowser.AfterConfigure += new EventHandler(bidBrowser.FillMoreElementInfoIfNeeded);
                // The element manager is created once and reused by later refreshes; the restore
                // step below uses its _deleteCompleted flag.
                if (_bem == null)
                {
                    _bem = new BidBrowserElementManagerModify2(bidBrowser, "ZALTEZAElementHid", commandData, pnDynamicSection);
                    _bem.GenerateElementSelectionFunction();
                }
                if (selectedElementsFromCurrentGridView != null && selectedElementsFromCurrentGridView.Count > 0)
                {
                    // Rows whose hidden element is not in the remembered set are hidden; a cell
                    // holding DBNull gives null through the as cast.
                    bidBrowser.FilterRows(row =>
                    {
                        ElementInfoCS el = null;
                        if (((DataRow)row)["ZALTEZAElementHid"] != null)
                        {
                            el = ((DataRow)row)["ZALTEZAElementHid"] as ElementInfoCS;
                            return selectedElementsFromCurrentGridView.Contains(el);
                        }
                        return false;
                    });
                }

                // The row counter gets the filtered count before sort and filters are reapplied.
                SetRowsCountCallBack(bidBrowser.dataGridView.Rows.Count, null);

                bidBrowser.Sort = oldSort;
                bidBrowser.RowFilter = oldFilter;
                bidBrowser.RowFilterGrid = oldFilterGrid;

                // CollectUiData and then SetUiData run after the saved sort and filters have been
                // assigned.
                bidBrowser.CollectUiData();
                bidBrowser.SetUiData();

                try
                {
                    // _deleteCompleted is false only while RestoreState runs, then
                    // AfterSelectColumns is called by hand; if RestoreState throws, the flag stays
                    // false.
                    _bem._deleteCompleted = false;
                    bgvStates.RestoreState(bidBrowser.dataGridView);
                    _bem._deleteCompleted = true;
                    _bem._bidBrowser_AfterSelectColumns(null, null);
                }
                catch
                {
                }
            }
            catch
            {
            }
            try
            {
                // The callback runs after the grid work even when that work threw, since the outer
                // catch swallows every exception.
                if (_afterSelectParameters != null)
                {
                    _afterSelectParameters(null, null);
                }
            }
            catch
            {
            }
            bidBrowser.dataGridView.Refresh();
        }
        /// <summary>
        /// collect all elements and element info
        /// and restore the grid state
        /// </summary>
        public void RefreshDataHEAVY(bool newElementsCreated = false)
        {
            // The progress window covers the whole rebuild; because every exception below is
            // swallowed, the hide at the end is reached after a failure as well.
            Ac.Gui.Forms.Progress.Show(Ac.Mui.Localization.GetString("globalCaptionProceedingData"), true);
            try
            {
                // Visible elements, grid layout, sort and filters are captured before
                // RefreshAllData replaces the data.
                HashSet<ElementInfoCS> selectedElementsFromCurrentGridView = GetCurrentGridViewRows();
                DataGridViewState bgvStates = new DataGridViewState(bidBrowser.dataGridView);
                /// Save grid state PART TWO
                List<KeyValue> oldFilter = new List<KeyValue>();
                if (bidBrowser.RowFilter != null)
                {
                    oldFilter.AddRange(bidBrowser.RowFilter);
                }
                List<string> oldSort = new List<string>();
                if (bidBrowser.Sort != null)
                {
                    oldSort.AddRange(bidBrowser.Sort);
                }
                List<KeyValue> oldFilterGrid = new List<KeyValue>();
                if (bidBrowser.RowFilterGrid != null)
                {
                    oldFilterGrid.AddRange(bidBrowser.RowFilterGrid);
                }
                // The loop runs at most twice: a pass whose filtered result has no rows is
                // repeated once with the remembered set cleared, which shows all rows. Example: 5
                // rows visible before, 0 left after the rebuild and filter, so a second
                // RefreshAllData runs without the element filter; an empty grid on that second
                // pass also ends the loop.
                bool secondAttempt = false;
                while (true)
                {
                    RefreshAllData(false);
                    // When new elements were created, the element filter is skipped so the new
                    // rows are not hidden by the old visible set.
                    if (!newElementsCreated)
                    {
                        if (selectedElementsFromCurrentGridView != null && selectedElementsFromCurrentGridView.Count > 0)
                        {
                            bidBrowser.FilterRows(row =>
                            {
                                ElementInfoCS el = null;
                                if (((DataRow)row)["ZALTEZAElementHid"] != null)
                                {
                                    el = ((DataRow)row)["ZALTEZAElementHid"] as ElementInfoCS;
                                    //when ADD parameter pressed without submitting
                                    //ZALTEZAElementHid = null
                                    //next selected is cleared
                                    //filter evaluate to false for all rows
                                    //so need to second attempt and unfiltered
                                    return selectedElementsFromCurrentGridView.Contains(el);
                                }
                                 
                                return false;
                            });
                        }
                    }
                    // Sort, filters and UI data are reapplied only on the pass that ends the loop.
                    if (secondAttempt == true || bidBrowser.dataGridView.RowCount != 0)
                    {
                        SetRowsCountCallBack(bidBrowser.dataGridView.Rows.Count, null);

                        bidBrowser.Sort = oldSort;
                        bidBrowser.RowFilter = oldFilter;
                        bidBrowser.RowFilterGrid = oldFilterGrid;

                        bidBrowser.CollectUiData();
                        bidBrowser.SetUiData();
                        break;
                    }
                    secondAttempt = true;
                    selectedElementsFromCurrentGridView.Clear();
                }
                try
                {
                    // Same restore order as in RefreshDataLIGHT.
                    _bem._deleteCompleted = false;
                    bgvStates.RestoreState(bidBrowser.dataGridView);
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
            try
            {
                if (_afterSelectParameters != null)
                {
                    _afterSelectParameters(null, null);
                }
            }
            catch
            {
            }
            if (Ac.Gui.Forms.Progress.IsShown)
            {
                Ac.Gui.Forms.Progress.Hide();
            }
        }

        /// <summary>
        /// Captures into a new _formState the visible elements, grid layout, sort and both filters,
        /// using copies of the browser's lists, for a later RestoreFormState.
        /// </summary>
        public void StoreFormState()
        {
            _formState = new Modify2State();

            HashSet<ElementInfoCS> selectedElementsFromCurrentGridView = GetCurrentGridViewRows();

            DataGridViewState bgvState = new DataGridViewState(bidBrowser.dataGridView);


            /// Save grid state PART TWO
            List<KeyValue> oldFilter = new List<KeyValue>();
            if (bidBrowser.RowFilter != null)
            {
                oldFilter.AddRange(bidBrowser.RowFilter);
            }
            List<string> oldSort = new List<string>();
            if (bidBrowser.Sort != null)
            {
                oldSort.AddRange(bidBrowser.Sort);
            }
            List<KeyValue> oldFilterGrid = new List<KeyValue>();
            if (bidBrowser.RowFilterGrid != null)
            {
                oldFilterGrid.AddRange(bidBrowser.RowFilterGrid);
            }

            _formState.dgState = bgvState;
            _formState.RowFilter = oldFilter;
            _formState.RowFilterGrid = oldFilterGrid;
            _formState.selectedElementsFromCurrentGridView = selectedElementsFromCurrentGridView;
            _formState.Sort = oldSort;
        }
        /// <summary>
        /// Reapplies the state saved by StoreFormState to the current grid without rebuilding data.
        /// The stored lists are assigned themselves, so the browser and _formState share them
        /// afterwards; RestoreState runs here without toggling _bem._deleteCompleted or calling
        /// AfterSelectColumns.
        /// </summary>
        public void RestoreFormState()
        {
            try
            {
                // When no elements were captured, no row filter is applied and all rows stay
                // visible.
                if (_formState.selectedElementsFromCurrentGridView != null && _formState.selectedElementsFromCurrentGridView.Count > 0)
                {
                    bidBrowser.FilterRows(row =>
                    {
                        ElementInfoCS el = null;
                        if (((DataRow)row)["ZALTEZAElementHid"] != null)
                        {
                            el = ((DataRow)row)["ZALTEZAElementHid"] as ElementInfoCS;
                            //when ADD parameter pressed without submitting
                            //ZALTEZAElementHid = null
                            //next selected is cleared
                            //filter evaluate to false for all rows
                            //so need to second attempt and unfiltered
                            return _formState.selectedElementsFromCurrentGridView.Contains(el);
                        }

                        return false;
                    });
                }
                SetRowsCountCallBack(bidBrowser.dataGridView.Rows.Count, null);

                bidBrowser.Sort = _formState.Sort;
                bidBrowser.RowFilter = _formState.RowFilter;
                bidBrowser.RowFilterGrid = _formState.RowFilterGrid;

                bidBrowser.CollectUiData();
                bidBrowser.SetUiData();
                _formState.dgState.RestoreState(bidBrowser.dataGridView);
                bidBrowser.dataGridView.Refresh();
            }
            catch
            {
            }
        }
        #endregion

        public void menuItemSetZone_Click(object sender, EventArgs e)
        {
            // The zone picker lists the cached Zones as name-to-zone pairs; a localized new-zone
            // entry with a null value is appended last.
            var q = Zones.Select(z => new KeyValuePair<string, object>(z.Name, z));
            var qList = q.ToList();

            qList.Add(new KeyValuePair<string, object>("<" + Ac.Mui.Localization.GetString("globalCaptionNewZone") + ">", null));
            FormListSelector flsZoneSel = new FormListSelector(qList);
            if (flsZoneSel.ShowDialog() == DialogResult.OK)
            {
                bool isOk = true;
                // A null SelectedId leads to the name prompt for a new zone; a non-null value that
                // is not a Zone does nothing.
                if (flsZoneSel.SelectedId != null)
                {
                    Zone zone = flsZoneSel.SelectedId as Zone;
                    if (zone != null)
                    {
                        isOk = ChangeSpaceZone(zone);
                        if (!isOk)
                        {
                            MessageBox.Show("Unexpected Error Ocuured. Pleas try again.");
                        }
                        return;
                    }
                }
                else
                {
                    FormGetValue fgv = new FormGetValue(Localization.GetString("messageEnterNewZoneName"), typeof(string));
                    if (fgv.ShowDialog() == DialogResult.OK)
                    {
                        string val = fgv.ReturnValue;
                        // A null or empty name creates nothing; any other text creates a zone,
                        // even when a zone with that name already exists.
                        if (!string.IsNullOrEmpty(val))
                        {
                            ChangeSpaceZone(val);
                        }
                    }
                }
            }
        }
    }
}
