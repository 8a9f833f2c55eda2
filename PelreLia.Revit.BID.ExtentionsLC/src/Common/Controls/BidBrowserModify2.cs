/*
 * Extends a WinForms user control that lists Revit element data in a tree and grid, here for
 * openings and cut openings. InitOpenings or InitCutOpening first forces the required hidden
 * columns into the visible-column list and stores the data table, command data, controller,
 * document and grouping fields. InitOpenings also picks the tree controller and refreshes the
 * tree. InitJoinTable builds the ElementRelations table. The lookup and delete helpers read that
 * table, the main _dataTable and AdditionalInfo, and the Add helpers write to ElementRelations and
 * AdditionalInfo. FindCreteChangeRow places a row under a tree node grouped by change type, and
 * the event accessors let subscribers attach safely from several threads.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Autodesk.Revit;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.ApplicationServices;
using System.IO.Ports;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Electrical;
using System.Drawing.Printing;
using Ac.Mui;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2.Controllers;
using System.Threading;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataSerializations;
using PelreLia.Revit.BID.ExtentionsLC.Common.Openings;
using System.Linq.Expressions;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify3.Interfaces;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify3.Classes;


namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
    public partial class BidBrowserModify2 : UserControl
    {
        /// <summary>
        /// Sets up the control for openings and then calls UpdateTree last, so the tree is built
        /// only after the columns, data, filter, persistence and controllers are all in place.
        /// </summary>
        public void InitOpenings(ExternalCommandData commandData, System.Data.DataTable dataTable, List<string> visibleColumns, BidBrowserControler controler, Document currentDocument, List<LinkedDocumentInformation> SelectedLinkedDocumentInformationData)
        {
            // Kept on the control so later code can reach the linked documents chosen by the
            // caller.
            this.SelectedLinkedDocumentInformationData = SelectedLinkedDocumentInformationData;


            // A null list is replaced by an empty one. Otherwise the caller's own list is changed
            // in place, so the caller also sees the added column names.
            if (visibleColumns == null)
            {
                visibleColumns = new List<string>();
            }
            // Each required column is appended only if it is absent, so calling this twice adds no
            // duplicates. For example, ["Name"] becomes ["Name", UNIQUEID, "OpeningInfo", the
            // row-visible name, "PelreLiaHasWHParam", VIRTUAL_ROW, the change-type name], and a
            // second call leaves it as it is.
            if (!visibleColumns.Contains(UNIQUEID))
            {
                visibleColumns.Add(UNIQUEID);
            }
            if (!visibleColumns.Contains("OpeningInfo"))
            {
                visibleColumns.Add("OpeningInfo");
            }
            if (!visibleColumns.Contains(GlobalConstantsBid.ZALTEZARowVisible_ParameterName))
            {
                visibleColumns.Add(GlobalConstantsBid.ZALTEZARowVisible_ParameterName);
            }
            if (!visibleColumns.Contains("PelreLiaHasWHParam"))
            {
                visibleColumns.Add("PelreLiaHasWHParam");
            }
            if (!visibleColumns.Contains(GlobalConstantsBid.VIRTUAL_ROW))
            {
                visibleColumns.Add(GlobalConstantsBid.VIRTUAL_ROW);
            }
            if (!visibleColumns.Contains(GlobalParametersOpenings.ChangeTypeOpeningFiledName))
            {
                visibleColumns.Add(GlobalParametersOpenings.ChangeTypeOpeningFiledName);
            }

            // The same list object is stored, so later changes made through _visibleColumns are
            // visible to the caller too.
            _visibleColumns = visibleColumns;


            _dataTable = dataTable;
            _commandData = commandData;
            _controler = controler;

            // The working document comes from the active UI document, not from the currentDocument
            // argument, which is used only for the openings persistence below.
            _document = _commandData.Application.ActiveUIDocument.Document;
            _uidoc = new UIDocument(_document);
            // The controller fills both filters through out parameters. The grouping fields come
            // from the selected part of _filter, so _filter must be set before the next line runs.
            _controler.GetFilter(out _filter, out _filterSelected);
            _groupFields = _filter.DeserializeSelected().Fields;

            //Buttons and grid
            buttonConfigureGrouping.Enabled = true;
            buttonExport2Excel.Enabled = true;
            buttonDrawTable.Enabled = true;
            this.cmGrid.Enabled = true;

            // Persistence is bound to the document passed in by the caller, which may differ from
            // _document when that argument is some other document.
            _openingsPersistance = OpeningsProjectInfoPersistence.Init(currentDocument, true);

            // With no tree controller, a new OpeningsTreeView is created. An existing
            // OpeningsTreeView or OpeningsTreeViewReverse is kept, so the user's chosen direction
            // survives, and is pointed back at this control. A controller of any other type is
            // left as it is.
            if (treeViewController == null)
            {
                var tmp = new OpeningsTreeView();
                tmp.bidBrowser = this;
                treeViewController = tmp;
            }
            else if (treeViewController is OpeningsTreeView)
            {
                var tmp = treeViewController as OpeningsTreeView;
                tmp.bidBrowser = this;
                treeViewController = tmp;
            }
            else if (treeViewController is OpeningsTreeViewReverse)
            {
                var tmp = treeViewController as OpeningsTreeViewReverse;
                tmp.bidBrowser = this;
                treeViewController = tmp;
            }

            // The display controller is replaced on every call, and host rows are switched on so
            // they show together with the openings.
            var tmpDisplayDTController = new ShowDataTableOpenings();
            
            tmpDisplayDTController.showHostRows = true;
            _displayDTController = tmpDisplayDTController;


            //Update the interface.
            UpdateTree();

        }


        /// <summary>
        /// Sets up the control for cut openings with the same storage steps as InitOpenings. The
        /// list must not be null, because there is no null check before the first Contains. This
        /// method does not touch the tree or display controllers and does not call UpdateTree.
        /// </summary>
        public void InitCutOpening(ExternalCommandData commandData, System.Data.DataTable dataTable, List<string> visibleColumns, BidBrowserControler controler, Document currentDocument)
        {
            //Visible columns
            _visibleColumns = visibleColumns;
            // As in InitOpenings, each extra column is added only when missing, and the caller's
            // list object is the one that changes.
            if (!_visibleColumns.Contains(VIRTUAL_ROW))
            {
                _visibleColumns.Add(VIRTUAL_ROW);
            }
            if (!_visibleColumns.Contains(GlobalConstantsBid.ZALTEZARowVisible_ParameterName))
            {
                _visibleColumns.Add(GlobalConstantsBid.ZALTEZARowVisible_ParameterName);
            }
            if (!_visibleColumns.Contains(UNIQUEID))
            {
                _visibleColumns.Add(UNIQUEID);
            }
            if (!_visibleColumns.Contains("COPseudoUID"))
            {
                _visibleColumns.Add("COPseudoUID");
            }
            if (!_visibleColumns.Contains("PelreLiaElementPair"))
            {
                _visibleColumns.Add("PelreLiaElementPair");
            }
            if (!_visibleColumns.Contains("PelreLiaCutOut"))
            {
                _visibleColumns.Add("PelreLiaCutOut");
            }
			if (!_visibleColumns.Contains(GlobalConstantsBid.ZALTEZAElementHIDParameters_ParameterName))
            {
                _visibleColumns.Add(GlobalConstantsBid.ZALTEZAElementHIDParameters_ParameterName);
            }
			if (!_visibleColumns.Contains(GlobalConstantsBid.ZALTEZAElementHid_ParameterName))
            {
                _visibleColumns.Add(GlobalConstantsBid.ZALTEZAElementHid_ParameterName);
            }
			if (!_visibleColumns.Contains(GlobalConstantsBid.ZALTEZAElementHID_All_Parameters_ParameterName))
            {
                _visibleColumns.Add(GlobalConstantsBid.ZALTEZAElementHID_All_Parameters_ParameterName);
            }

            // The data, command data and controller are stored before the document is read from
            // _commandData, so this order matters.
            _dataTable = dataTable;
            _commandData = commandData;
            _controler = controler;

            _document = _commandData.Application.ActiveUIDocument.Document;
            _uidoc = new UIDocument(_document);
            // GetFilter must give a non-null _filter, because its selected fields are read at
            // once.
            _controler.GetFilter(out _filter, out _filterSelected);
            _groupFields = _filter.DeserializeSelected().Fields;

            //Buttons and grid
            buttonConfigureGrouping.Enabled = true;
            buttonExport2Excel.Enabled = true;
            buttonDrawTable.Enabled = true;
            this.cmGrid.Enabled = true;


        }


        /// <summary>
        /// Replaces any previous ElementRelations with a new two-column table. Columns added by
        /// name only are string columns, so values are stored as text.
        /// </summary>
        public void InitJoinTable(List<Tuple<ElementInfoCS, DataRow>> dTuples)
        {
            ElementRelations = new System.Data.DataTable();
            ElementRelations.Columns.Add("ElementID");
            ElementRelations.Columns.Add("JoinsToElementID");
            // Any tuple that fails, such as one whose row has no "OpeningCutsUID" column or whose
            // element info is null, is skipped, and the loop goes on with the next tuple.
            foreach (var tuple in dTuples)
            {
                try
                {
                    // For example, an element with UniqueId "A" whose row has OpeningCutsUID "B"
                    // gives the relation row (A, B). AcceptChanges then marks it as unchanged, so
                    // it is not treated as a pending insert.
                    ElementRelations.Rows.Add(tuple.Item1.Element.UniqueId, (tuple.Item2["OpeningCutsUID"]));
                    ElementRelations.AcceptChanges();
                }

                catch { continue; }
            }
        }

        /// <summary>
        /// Filter data table by UniqueId. Search the information in the  
        /// </summary>
        public List<DataRow> GetRelatedRows(string UniqueId, System.Data.DataTable dt)
        {
            // Finds the first relation row whose ElementID equals UniqueId. It returns the rows of
            // dt whose UNIQUEID equals that relation's JoinsToElementID, or an empty list when no
            // relation matches.
            List<DataRow> rowsToReturn = new List<DataRow>();


            foreach (DataRow drRel in ElementRelations.Rows)
            {
                if (UniqueId == drRel["ElementID"].ToString())
                {

                    // Rows whose UniqueId cell is null are left out. With the relation (A, B),
                    // GetRelatedRows("A", dt) returns the dt rows whose UNIQUEID is "B".
                    var result = from myRow in dt.AsEnumerable()
                                 where myRow.IsNull(UNIQUEID)
                                 == false && (myRow.Field<string>(UNIQUEID) == drRel["JoinsToElementID"].ToString())
                                 select myRow;
                    // The method returns on the first matching relation, so any later relation
                    // rows with the same ElementID are never looked at.
                    return result.ToList();
                }
            }

            return rowsToReturn;
        }

        /// <summary>
        /// Same lookup as GetRelatedRows, matching the relation row on its ElementID column.
        /// </summary>
        public List<DataRow> GetRelatedRowsREFACTORED(string UniqueId, System.Data.DataTable dt)
        {
            List<DataRow> rowsToReturn = new List<DataRow>();


            // When ElementRelations has no rows, the loop does nothing and an empty list is
            // returned.
            foreach (DataRow drRel in ElementRelations.Rows)
            {
                if (UniqueId == drRel["ElementID"].ToString())
                {

                    var result = from myRow in dt.AsEnumerable()
                                 where myRow.IsNull(UNIQUEID)
                                 == false && (myRow.Field<string>(UNIQUEID) == drRel["JoinsToElementID"].ToString())
                                 select myRow;
                    // Like GetRelatedRows, only the first matching relation is used.
                    return result.ToList();
                }
            }

            return rowsToReturn;
        }

        /// <summary>
        /// Filter data tables by UniqueId. Search the information in the  
        /// </summary>
        public List<DataRow> GetRelatedRowsFormJoinsTo(string UniqueId, System.Data.DataTable dt)
        {


            // Works in the reverse direction and collects every match. It takes all relation rows
            // that point to UniqueId, then gathers the dt rows whose UNIQUEID equals each one's
            // ElementID.
            var result = from myRow in ElementRelations.AsEnumerable()
                         where myRow.Field<string>("JoinsToElementID") == UniqueId
                         select myRow;

            var rowsToReturn = new List<DataRow>();


            // With the relations (A, B) and (C, B), asking for "B" returns A's rows followed by
            // C's rows. A relation stored twice adds its rows twice.
            foreach (var drRel in result)
            {
                var result2 = from myRow in dt.AsEnumerable()
                              where myRow.IsNull(UNIQUEID)
                              == false && (myRow.Field<string>(UNIQUEID) == drRel["ElementID"].ToString())
                              select myRow;


                rowsToReturn.AddRange(result2.ToList());

            }

            return rowsToReturn;
        }

        /// <summary>
        /// Search an element by is UniqueId in a datatable
        /// </summary>
        public DataRow GetDataRowUniqueID(System.Data.DataTable dt, string UniqueId)
        {
            // Scans row by row and returns the first row whose UNIQUEID text equals UniqueId, or
            // null. If the table has no UNIQUEID column, every row throws, the errors are
            // swallowed, and the result is null.
            foreach (DataRow dr in dt.Rows)
            {
                try
                {
                    if (dr[UNIQUEID].ToString() == UniqueId)
                    {
                        return dr;
                    }
                }
                catch
                {
                }
            }
            return null;

        }

        /// <summary>
        /// Search an element by is UniqueId in a datatable
        /// </summary>
        public DataRow GetAditionalInfoDataRowUniqueID(System.Data.DataTable dt, string UniqueId)
        {
            // Same scan, but on the ElementID column. ElementRelations and the rows written by
            // ADDITIONAL_INFO_Add both fill that column.
            foreach (DataRow dr in dt.Rows)
            {
                try
                {
                    if (dr["ElementID"].ToString() == UniqueId)
                    {
                        return dr;
                    }
                }
                catch
                {
                }
            }
            return null;

        }

        /// <summary>
        /// Same scan, but matching the UNIQUEID column rather than ElementID.
        /// </summary>
        public DataRow GetAditionalInfoDataRowUniqueIDREFACTORED(System.Data.DataTable dt, string UniqueId)
        {
            foreach (DataRow dr in dt.Rows)
            {
                try
                {
                    if (dr[UNIQUEID].ToString() == UniqueId)
                    {
                        return dr;
                    }
                }
                catch
                {
                }
            }
            return null;

        }


        /// <summary>
        /// Search an element by its opening id in a datatable
        /// </summary>
        public DataRow GetAditionalInfoDataRowOpInfoID(System.Data.DataTable dt, int elId)
        {
            // Returns the first row whose OpeningInfo cell holds an opening with the given id. A
            // cell that is DBNull or of another type fails the cast, and that row is skipped.
            foreach (DataRow dr in dt.Rows)
            {
                try
                {
                    var tmpOpInfo = (OpeningInfo)dr["OpeningInfo"];
                    if (tmpOpInfo != null)
                    {
                        // An openingID of -1 never matches, so a call with elId = -1 always
                        // returns null.
                        if (tmpOpInfo.openingID != -1 && tmpOpInfo.openingID == elId)
                        {
                            return dr;
                        }
                    }
                }
                catch
                {
                }
            }
            return null;

        }


        internal void MAIN_DATATABLE_DeleteByID(string uid)
        {
            // Removes only the first row with this UniqueId. Rows.Remove takes the row out of the
            // collection at once, without leaving a deleted row to accept.
            var dr = this.GetDataRowUniqueID(_dataTable, uid);
            if (dr != null)
            {
                this._dataTable.Rows.Remove(dr);
            }

        }
        internal void RELATED_ELEMENT_DeleteByID(string uid)
        {
            // Only the first relation whose ElementID equals uid is removed, and any other
            // relations from that element stay.
            var dr = this.GetAditionalInfoDataRowUniqueID(ElementRelations, uid);
            if (dr != null)
            {
                this.ElementRelations.Rows.Remove(dr);
            }
        }
        public void ADDITIONAL_INFO_DeleteByID(string uid)
        {
            // The match is on AdditionalInfo's ElementID column, which ADDITIONAL_INFO_Add fills
            // with the same uid as UNIQUE_ID.
            var dr = this.GetAditionalInfoDataRowUniqueID(AdditionalInfo, uid);
            if (dr != null)
            {
                this.AdditionalInfo.Rows.Remove(dr);
            }
        }
        internal void RELATED_ELEMENT_Add(string uid1, string uid2)
        {
            // There is no duplicate check, so adding the same pair twice gives two relation rows.
            // GetRelatedRowsFormJoinsTo would then return the related rows twice.
            var dr = this.ElementRelations.NewRow();
            dr["ElementID"] = uid1;
            dr["JoinsToElementID"] = uid2;
            this.ElementRelations.Rows.Add(dr);
            this.ElementRelations.AcceptChanges();
        }
        internal void ADDITIONAL_INFO_Add(string uid, OpeningInfo openingInfo)
        {
            // AdditionalInfo must already have all five columns written here. The uid is written
            // to both UNIQUE_ID and ElementID so that either lookup helper can find the row.
            var dr = this.AdditionalInfo.NewRow();
            dr["UNIQUE_ID"] = uid;
            dr["OpeningInfo"] = openingInfo;
            dr["ElementID"] = uid;
            // New rows start with change type None and are not virtual.
            dr[GlobalParametersOpenings.ChangeTypeOpeningFiledName] = ElementChangeType.None;
            dr["IS_VIRTUAL_ROW"] = false;
            this.AdditionalInfo.Rows.Add(dr);
            this.AdditionalInfo.AcceptChanges();
        }



        /// <summary>
        /// Finds or creates the child of parent that groups the row by its change-type value, and
        /// returns that child so the caller can nest further levels under it. When dr is null,
        /// parent is returned unchanged.
        /// </summary>
        public TreeNode FindCreteChangeRow(TreeNode parent, DataRow dr, List<string> InvisibleGroupingFields)
        {
            if (dr != null)
            {
                string fieldName = GlobalParametersOpenings.ChangeTypeOpeningFiledName;
                // A missing value comes back as DBNull.Value, not null, so the Equals call below
                // still works.
                object fieldValue = dr[fieldName];
                TreeNode tn = null;
                foreach (TreeNode node in parent.Nodes)
                {
                    TreeViewTag tag = node.Tag as TreeViewTag;

                    // Equals compares boxed enum values by value, so a node tagged with the same
                    // ElementChangeType is reused. Its caption is then refreshed from the current
                    // change-type name.
                    if (tag != null && fieldValue.Equals(tag.FieldValue))
                    {
                        string change = "";

                        if (dr[fieldName] is ElementChangeType)
                        {
                            change = ElementChangeTypeUtils.GetName((ElementChangeType)(dr[fieldName]));
                            tag.Caption = change;
                            node.Tag = tag;
                        }

                        tn = node;
                        break;
                    }
                }

                if (tn == null)
                {
                    TreeViewTag tt = null;
                    String change = "";
                    TreeViewNodeStyle tns = new TreeViewNodeStyle();
                    // If the cell is not an ElementChangeType, the cast throws and is ignored,
                    // leaving the name empty and the default node style.
                    try
                    {
                        var elementChangeType = (ElementChangeType)(dr[fieldName]);
                        change = ElementChangeTypeUtils.GetName(elementChangeType);
                        tns = ElementChangeTypeUtils.GetTreeViewNodeStyle(elementChangeType);
                    }
                    catch { }

                    // The branches are tried in order: an empty value gets the localized empty
                    // caption; a known change name becomes the text; a grouping field that is not
                    // hidden shows its raw value; otherwise the fallback below is used.
                    if (fieldValue == null || String.IsNullOrEmpty(fieldValue.ToString()))
                    {
                        tn = parent.Nodes.Add(Utilities.Utilities.GetMessageText("globalCaptionEmptyPlus"));
                        tt = new TreeViewTag(fieldName, fieldValue, change, tns);
                    }
                    else if (change != "")
                    {
                        tn = parent.Nodes.Add(change);
                        tt = new TreeViewTag(fieldName, fieldValue, change, tns);
                    }
                    else if (!InvisibleGroupingFields.Contains(fieldName))
                    {
                        tn = parent.Nodes.Add(fieldValue.ToString());
                        tt = new TreeViewTag(fieldName, fieldValue, change, tns);

                    }
                    else
                    {
                        string family = String.Empty;
                        string type = String.Empty;
                        string categoryName = String.Empty;
                        Autodesk.Revit.DB.Mechanical.Space elType = null;

                        ElementChangeType elementChangeType = ElementChangeType.None;
                        bool isElementChangeType = false;
                        try
                        {
                            // The cast is tried again only to tell a change-type value apart from
                            // other values for the fallback label.
                            elementChangeType = (ElementChangeType)(dr[fieldName]);
                            isElementChangeType = true;
                        }
                        catch { }

                        if (isElementChangeType)
                        {

                            switch (elementChangeType)
                            {
                                case ElementChangeType.AddedNew:
                                    tn = parent.Nodes.Add("New Opening");
                                    // A fresh Guid is used as the tag value, so no later lookup
                                    // can match this node, and each such row gets its own "New
                                    // Opening" node.
                                    tt = new TreeViewTag(fieldName, (Guid.NewGuid()).ToString(), "New Opening", tns);
                                    break;
                                case ElementChangeType.Accepted:
                                case ElementChangeType.AddedByModelMerge:
                                case ElementChangeType.AddedViewLinks:
                                case ElementChangeType.None:
                                default:
                                    break;
                            }

                        }
                        else
                        {
                            // For values that are not change types, the label comes from the row's
                            // element. For example, category "Walls" and element id 1234 give
                            // "Walls;  ID : 1234".
                            ElementInfoCS elInfo = dr["ZALTEZAElementHid"] as ElementInfoCS;
                            if (elInfo != null)
                            {
                                ElementInfoCS.GetFamilyAndTypeInfo(elInfo.Element, ref family, ref type, ref categoryName, ref elType);

                                tn = parent.Nodes.Add(categoryName + ";  ID : " + (elInfo.Element.Id.IntegerValue).ToString());
                                tt = new TreeViewTag(fieldName, fieldValue, change, tns);
                            }
                            else
                            {
                                tn = parent.Nodes.Add("New Window Opening");
                                tt = new TreeViewTag(fieldName, fieldValue, change, tns);
                            }

                        }
                    }
                    tn.Tag = tt;
                    // The style is applied only when a tag was created.
                    if (tt != null)
                        tt.ApplyStyleToNode(tn);
                }
                // The found or new node becomes the result, so the next grouping level is added
                // beneath it.
                parent = tn;
            }

            return parent;
        }



        /// <summary>
        /// Subscribing reads the current delegate and builds the combined one. CompareExchange
        /// stores it only if the field still holds what was read, otherwise the loop retries with
        /// the newer value, so handlers added at the same time on other threads are not lost.
        /// </summary>
        public event EventHandler DataSourceChanged
        {
            add
            {
                System.EventHandler eventHandler = this._dataSourceChanged;
                System.EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    System.EventHandler value2 = (System.EventHandler)System.Delegate.Combine(eventHandler2, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this._dataSourceChanged, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
            // Delegate.Remove returns the same delegate when the handler is not subscribed, so the
            // exchange succeeds on the first pass and nothing changes. Removing the last handler
            // leaves the field null.
            remove
            {
                System.EventHandler eventHandler = this._dataSourceChanged;
                System.EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    System.EventHandler value2 = (System.EventHandler)System.Delegate.Remove(eventHandler2, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this._dataSourceChanged, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
        }
        /// <summary>
        /// Uses the same compare-and-retry subscription on _treeAfterSelect, so concurrent add and
        /// remove calls cannot overwrite each other.
        /// </summary>
        public event System.EventHandler TreeAfterSelect
        {
            add
            {
                System.EventHandler eventHandler = this._treeAfterSelect;
                System.EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    System.EventHandler value2 = (System.EventHandler)System.Delegate.Combine(eventHandler2, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this._treeAfterSelect, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
            remove
            {
                System.EventHandler eventHandler = this._treeAfterSelect;
                System.EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    System.EventHandler value2 = (System.EventHandler)System.Delegate.Remove(eventHandler2, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this._treeAfterSelect, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
        }

        /// <summary>
        /// Uses the same lock-free pattern on the _dataUpdate field.
        /// </summary>
        public event System.EventHandler DataUpdate
        {
            add
            {
                System.EventHandler eventHandler = this._dataUpdate;
                System.EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    System.EventHandler value2 = (System.EventHandler)System.Delegate.Combine(eventHandler2, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this._dataUpdate, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
            remove
            {
                System.EventHandler eventHandler = this._dataUpdate;
                System.EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    System.EventHandler value2 = (System.EventHandler)System.Delegate.Remove(eventHandler2, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this._dataUpdate, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
        }

        /// <summary>
        /// Typed as DataRowChangeEventHandler, so subscribers receive DataRowChangeEventArgs rather
        /// than plain EventArgs. The retry loop is the same as for the other events.
        /// </summary>
        public event System.Data.DataRowChangeEventHandler RowDeleted
        {
            add
            {
                System.Data.DataRowChangeEventHandler dataRowChangeEventHandler = this._rowDeleted;
                System.Data.DataRowChangeEventHandler dataRowChangeEventHandler2;
                do
                {
                    dataRowChangeEventHandler2 = dataRowChangeEventHandler;
                    System.Data.DataRowChangeEventHandler value2 = (System.Data.DataRowChangeEventHandler)System.Delegate.Combine(dataRowChangeEventHandler2, value);
                    dataRowChangeEventHandler = System.Threading.Interlocked.CompareExchange<DataRowChangeEventHandler>(ref this._rowDeleted, value2, dataRowChangeEventHandler2);
                }
                while (dataRowChangeEventHandler != dataRowChangeEventHandler2);
            }
            remove
            {
                System.Data.DataRowChangeEventHandler dataRowChangeEventHandler = this._rowDeleted;
                System.Data.DataRowChangeEventHandler dataRowChangeEventHandler2;
                do
                {
                    dataRowChangeEventHandler2 = dataRowChangeEventHandler;
                    System.Data.DataRowChangeEventHandler value2 = (System.Data.DataRowChangeEventHandler)System.Delegate.Remove(dataRowChangeEventHandler2, value);
                    dataRowChangeEventHandler = System.Threading.Interlocked.CompareExchange<DataRowChangeEventHandler>(ref this._rowDeleted, value2, dataRowChangeEventHandler2);
                }
                while (dataRowChangeEventHandler != dataRowChangeEventHandler2);
            }
        }

        /// <summary>
        /// Uses the same lock-free add/remove on _beforeSelectColumns.
        /// </summary>
        public event System.EventHandler BeforeSelectColumns
        {
            add
            {
                System.EventHandler eventHandler = this._beforeSelectColumns;
                System.EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    System.EventHandler value2 = (System.EventHandler)System.Delegate.Combine(eventHandler2, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this._beforeSelectColumns, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
            remove
            {
                System.EventHandler eventHandler = this._beforeSelectColumns;
                System.EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    System.EventHandler value2 = (System.EventHandler)System.Delegate.Remove(eventHandler2, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this._beforeSelectColumns, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
        }

        /// <summary>
        /// Uses the same lock-free add/remove on _afterSelectColumns.
        /// </summary>
        public event System.EventHandler AfterSelectColumns
        {
            add
            {
                System.EventHandler eventHandler = this._afterSelectColumns;
                System.EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    System.EventHandler value2 = (System.EventHandler)System.Delegate.Combine(eventHandler2, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this._afterSelectColumns, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
            remove
            {
                System.EventHandler eventHandler = this._afterSelectColumns;
                System.EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    System.EventHandler value2 = (System.EventHandler)System.Delegate.Remove(eventHandler2, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this._afterSelectColumns, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
        }

        /// <summary>
        /// Uses the same lock-free add/remove on _rowCountChanged.
        /// </summary>
        public event System.EventHandler RowCountChanged
        {
            add
            {
                System.EventHandler eventHandler = this._rowCountChanged;
                System.EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    System.EventHandler value2 = (System.EventHandler)System.Delegate.Combine(eventHandler2, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this._rowCountChanged, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
            remove
            {
                System.EventHandler eventHandler = this._rowCountChanged;
                System.EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    System.EventHandler value2 = (System.EventHandler)System.Delegate.Remove(eventHandler2, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this._rowCountChanged, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
        }

        /// <summary>
        /// Uses the same lock-free add/remove on _afterDeletedAllOfSelected.
        /// </summary>
        public event System.EventHandler AfterDeletedAllOfSelected
        {
            add
            {
                System.EventHandler eventHandler = this._afterDeletedAllOfSelected;
                System.EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    System.EventHandler value2 = (System.EventHandler)System.Delegate.Combine(eventHandler2, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this._afterDeletedAllOfSelected, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
            remove
            {
                System.EventHandler eventHandler = this._afterDeletedAllOfSelected;
                System.EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    System.EventHandler value2 = (System.EventHandler)System.Delegate.Remove(eventHandler2, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this._afterDeletedAllOfSelected, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
        }

        /// <summary>
        /// Uses the same lock-free add/remove on _beforeDelete.
        /// </summary>
        public event System.EventHandler BeforeDelete
        {
            add
            {
                System.EventHandler eventHandler = this._beforeDelete;
                System.EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    System.EventHandler value2 = (System.EventHandler)System.Delegate.Combine(eventHandler2, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this._beforeDelete, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
            remove
            {
                System.EventHandler eventHandler = this._beforeDelete;
                System.EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    System.EventHandler value2 = (System.EventHandler)System.Delegate.Remove(eventHandler2, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this._beforeDelete, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
        }

        /// <summary>
        /// Uses the same lock-free add/remove on _afterDelete.
        /// </summary>
        public event System.EventHandler AfterDelete
        {
            add
            {
                System.EventHandler eventHandler = this._afterDelete;
                System.EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    System.EventHandler value2 = (System.EventHandler)System.Delegate.Combine(eventHandler2, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this._afterDelete, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
            remove
            {
                System.EventHandler eventHandler = this._afterDelete;
                System.EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    System.EventHandler value2 = (System.EventHandler)System.Delegate.Remove(eventHandler2, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this._afterDelete, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
        }
    }
}
