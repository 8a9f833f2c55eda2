/*
 * Keeps a modeless element browser form in step with the Revit model as elements are added,
 * deleted or changed. The static RegisterUpdater and UnregisterUpdater build throwaway instances
 * only to get the fixed updater id. The instance RegisterUpdater also attaches triggers for a
 * chosen set of categories. It reads _document and _commandData, so both must be assigned first.
 * Execute needs the form passed in through SetModifyForm: it pushes new rows into the form's data
 * table, tree view and grid, removes rows for deleted ids and refreshes changed rows, swallowing
 * any exception.
 */
using Ac.Mui;
using System;
using System.Collections.Generic;
using System.Data;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsLC.BID;
using System.Text;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2.Controllers.ModifyModlessFormControls
{
    /// <summary>
    /// Revit dynamic updater whose Execute runs inside the transaction that caused the change, so
    /// it only reads the model and writes to the form.
    /// </summary>
    public class ModifyModlessTriger : IUpdater
    {
        private AddInId addinID = null;
        private UpdaterId updaterID = null;


        public static bool m_updateActive = false;
        
        /// <summary>
        /// Document the triggers are attached to and from which Execute resolves every element id;
        /// it must be set before the instance RegisterUpdater and before any Execute.
        /// </summary>
        public Document _document = null;
        /// <summary>
        /// Supplies the category choice during trigger setup and the active document path used to
        /// mark foreign elements read-only.
        /// </summary>
        public ExternalCommandData _commandData = null;

        public ICollection<ElementId> elementIds = null;

        public EventHandler callbackRefresh = null;
        /// <summary>
        /// Form whose elementBrowser Execute both filters with and writes into; if it is null, the
        /// outer catch in Execute ends the run silently.
        /// </summary>
        public MODIFY2_TEST modifyFormModless = null;

        private UIDocument _uidoc;
        public ModifyModlessTriger(AddInId id)
        {
            addinID = id;
            // The id comes from a fixed Guid, so every instance reports the same UpdaterId, which
            // lets the static methods match a registration made by another instance.
            updaterID = new UpdaterId(addinID, new Guid("9770da06-e44f-4a97-bb80-3e67150b37fb"));
        }

        public string GetAdditionalInformation()
        {
            return Localization.GetString("messageElemetsStateUpdaterAdditionalInformation");
        }

        public ChangePriority GetChangePriority()
        {
            return ChangePriority.Structure;
        }

        public UpdaterId GetUpdaterId()
        {
            return updaterID;
        }

        /// <summary>
        /// Registers without triggers; both overloads check registration first, so calling this
        /// before the instance overload makes that overload skip its trigger setup.
        /// </summary>
        public static void RegisterUpdater(AddInId addInId)
        {
            IUpdater updater = new ModifyModlessTriger(addInId);

            // Attempt to register the updater if it was not previously registered
            if (false == UpdaterRegistry.IsUpdaterRegistered(updater.GetUpdaterId())) // must use own UpdaterId, different from those used by Revit
            {
                // The second argument marks the updater optional, so Revit does not warn about it
                // when a document it touched is opened without this add-in.
                UpdaterRegistry.RegisterUpdater(updater, true); // making the updater optional (as of Revit 2014)
            }
        }

        /// <summary>
        /// Get the updater's name.
        /// </summary>
        /// <returns>The updater's name.</returns>
        public string GetUpdaterName()
        {
            return Localization.GetString("globalCaptionElemetsStateUpdater");
        }

        /// <summary>
        /// Only the reference is stored; the form object itself is shared with the caller, and
        /// later changes to it are seen by Execute.
        /// </summary>
        public void SetModifyForm(ref MODIFY2_TEST modifyFormModless)
        {
            this.modifyFormModless = modifyFormModless;
        }

        /// <summary>
        /// Registers the given updater and attaches its triggers to _document, limited to the
        /// categories picked below.
        /// </summary>
        public void RegisterUpdater(IUpdater updater)
        {
            if (false == UpdaterRegistry.IsUpdaterRegistered(updater.GetUpdaterId())) // must use own UpdaterId, different from those used by Revit
            {
                UpdaterRegistry.RegisterUpdater(updater, true); // making the updater optional (as of Revit 2014)

                List<ElementId> lstCat = new List<ElementId>();
                { 
                    // Categories come back keyed by name; entries with a null category or id are
                    // skipped so the filter gets only real category ids.
                    Dictionary<string, Category> dictFilter = ModifyElementsCategories.ChooseCategory(_commandData);


                    foreach (var item in dictFilter)
                    {
                        if (item.Value != null && item.Value.Id != null)
                        {
                            lstCat.Add(item.Value.Id);
                        }
                    }
                }
                ElementFilter filter = new ElementMulticategoryFilter(lstCat);

                // Three triggers on the same filter: addition, deletion and any change; Execute
                // tells them apart by asking UpdaterData for each kind of id.
                UpdaterRegistry.AddTrigger(updater.GetUpdaterId(),
                                document: _document, elementFilter: filter,
                                changeType: Element.GetChangeTypeElementAddition());

            
                UpdaterRegistry.AddTrigger(updater.GetUpdaterId(),
                            document: _document, elementFilter: filter,
                            changeType: Element.GetChangeTypeElementDeletion());

                // The any-change trigger also fires for added and deleted elements, which is why
                // Execute later skips modified ids found in those lists.
                UpdaterRegistry.AddTrigger(updater.GetUpdaterId(),
                                document: _document, elementFilter: filter,
                                changeType: Element.GetChangeTypeAny());
            }
        }

        public static void UnregisterUpdater(AddInId addInId)
        {
            try
            {
                // A new instance is enough here because the updater id is fixed, whatever instance
                // was registered.
                IUpdater updater = new ModifyModlessTriger(addInId);
                if (UpdaterRegistry.IsUpdaterRegistered(updater.GetUpdaterId()))
                {
                    UpdaterRegistry.UnregisterUpdater(updater.GetUpdaterId());
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" UnregisterUpdater(AddInId addInId)  ", ex);
            }
        }

        public void Execute(UpdaterData data)
        {
            try
            {
                // Kept in scope for the modified-element pass, where it is used to skip ids that
                // were just added.
                ICollection<ElementId> elements = data.GetAddedElementIds();
                List<Element> added = new List<Element>();

                foreach (ElementId id in elements)
                {
                    Element el = ElementInfoCS.GetElement(_document, id);
                    {
                        // Only elements the browser's Check accepts become new rows.
                        if (modifyFormModless.elementBrowser.Check(el))
                        {
                            added.Add(el);
                        }
                    }
                }
                if (added != null && added.Count > 0)
                {
                    try
                    {
                        string filename = modifyFormModless.elementBrowser._specifiedParametersFileName;
                        // Field groups read from the browser's specified-parameters file decide
                        // which parameter columns each new element gets.
                        ElementInfoCS.ElementFieldGroups agregattedGroups = modifyFormModless.GetAgregattedGroups(filename, false);

                        ElementsToDataTable ElementsToDataTableInstance = new ElementsToDataTable(false);
                        List<ElementInfoCS> lstElementInfo = new List<ElementInfoCS>();
                        {
                            foreach (var item in added)
                            {
                                if (item != null && item.Document != null)
                                {
                                    ElementInfoCS ElementInfoInstance = new ElementInfoCS(item, false);
                                    // Each element is initialised against its own document only.
                                    List<Document> _documents = new List<Document>(1);
                                    _documents.Add(item.Document);
                                    
                                    ElementInfoInstance.InitalizeFieldsByGroups(item, _documents, false, agregattedGroups);

                                    // Elements whose document path differs from the active
                                    // document's are shown but flagged read-only.
                                    if (_commandData.Application.ActiveUIDocument.Document.PathName != item.Document.PathName)
                                    {
                                        ElementInfoInstance.ReadOnly = true;
                                    }
                                    lstElementInfo.Add(ElementInfoInstance);
                                }
                            }
                        }

                        // Builds a temporary table for just the new elements; the ref arguments
                        // let it update the browser's parameter, common-parameter and grouping
                        // lists.
                        DataTable dtNeighbors = ElementsToDataTableInstance.BuildTable(lstElementInfo, modifyFormModless.elementBrowser.hiddenColumns,
                            ref modifyFormModless.elementBrowser.allParameters, 
                            ref modifyFormModless.elementBrowser.commonParameters, 
                            modifyFormModless.elementBrowser._allDocuments,
                            false, true, ref modifyFormModless.elementBrowser.groupingParameters);

                        if (dtNeighbors != null && dtNeighbors.Rows.Count > 0 )
                        {
                            foreach (DataRow item in dtNeighbors.Rows)
                            {
                                // Copies by column name into the browser's own table; a column
                                // missing from the temporary table throws, is caught, and leaves
                                // that cell at its default, while extra temporary columns are
                                // ignored.
                                var newRow = modifyFormModless.elementBrowser._dataTable.NewRow();
                                foreach (DataColumn col in modifyFormModless.elementBrowser._dataTable.Columns )
                                {
                                    try
                                    {
                                        newRow[col.ColumnName] = item[col.ColumnName];
                                    }
                                    catch  { }
                                }
                                modifyFormModless.elementBrowser._dataTable.Rows.Add(newRow);
                            }
                            // The tree view reads the newly appended rows, so it is refreshed only
                            // after all of them are added.
                            modifyFormModless.elementBrowser.bidBrowser.AddNewDataRowentryToTreeView();
                        }

                        // Called even when the temporary table has no rows.
                        modifyFormModless.elementBrowser.AddNewDataRowsToGrid(dtNeighbors);
                    }
                    catch  { }
                }

                ICollection<ElementId> deleted = data.GetDeletedElementIds();
                if (deleted != null && deleted.Count > 0)
                {
                    // Deleted elements are identified by integer id, with duplicates collapsed by
                    // the set.
                    HashSet<int> idsDeleted = new HashSet<int>();
                    foreach (ElementId id in deleted)
                    {
                        if (id != null && !idsDeleted.Contains(id.IntegerValue))
                        {
                            idsDeleted.Add(id.IntegerValue);
                        }
                    }

                    // The tree and its data table are updated first, then the grid.
                    modifyFormModless.elementBrowser.bidBrowser.RemoveElementsFromDataTableTreeView(idsDeleted);
                    modifyFormModless.elementBrowser.RemoveDataRowsFromGrid(idsDeleted);
                }

                ICollection<ElementId> modified = data.GetModifiedElementIds();
                if (modified != null)
                {
                    foreach (var mid in modified)
                    {
                        bool ignpre = false;
                        int modifiedElementId = mid.IntegerValue;

                        // Resolved before the category check, which decides whether the browser
                        // shows this element at all.
                        Element modifiedElement = ElementInfoCS.GetElement(_document, mid);

                        if (modifyFormModless.elementBrowser.IsElementInSelectedCategories(modifiedElement))
                        {
                            // An id reported as both added and modified in one change is treated
                            // as an addition only; for example, id 42 appearing in both lists is
                            // skipped here.
                            if (elements != null)
                            {
                                foreach (ElementId item in elements)
                                {
                                    if (item.IntegerValue == modifiedElementId)
                                    {
                                        ignpre = true;
                                        break;
                                    }
                                }
                            }

                            if (!ignpre)
                            {
                                // Likewise, a deleted id reported as modified is skipped, because
                                // its row was already removed above.
                                if (deleted != null)
                                {
                                    foreach (ElementId item in deleted)
                                    {
                                        if (item.IntegerValue == modifiedElementId)
                                        {
                                            ignpre = true;
                                            break;
                                        }

                                    }
                                }

                                if (!ignpre)
                                {
                                    // Refreshes the row of an element that was already listed.
                                    modifyFormModless.elementBrowser.UpdateData(modifiedElement);
                                }
                            }
                        }
                    }
                }
            }
            catch  { }
        }
    }
}
