/*
 * Decides which context-menu commands the element browser offers for the current Revit selection,
 * and handles the clicks for inserting gravity points, showing room data, calculating areas and
 * sorting marks. The visibility checks read either a list of selected elements or the selected
 * cells of `_elementBrowser.bidBrowser.dataGridView`, whose rows carry an `ElementInfoCS` in the
 * "ZALTEZAElementHid" cell. Most checks first require every element to belong to the active UI
 * document. The click handlers take the current selection from `_elementBrowser` and act through
 * `_commandData`. Handlers that write parameters then tell the browser about the parameter and run
 * a light refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.BID.ModifyElementsMenuItems;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;
using PelreLia.Revit.BID.ExtentionsLC.Common.Interfaces;
using PelreLia.Revit.BID.ExtentionsLC.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2MenuCommands;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.RoomData.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.RoomData.HellperClasses;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark;
using System.Data;
using Autodesk.Revit.DB.Structure;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.RoomData;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Creation;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System.ServiceModel.Configuration;
using PelreLia.Revit.BID.ExtentionsLC.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;


namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2.Controllers
{
    public partial class Modify2CommonCommandsCntroller : ElementInfoControlerModify2, IModifyElementsController2
    {
        /// <summary>
        /// Shows the insert-gravity-point item only when the selection is non-empty and every
        /// element has a category in the list below. For example, a wall plus a floor leaves it
        /// visible, while a wall plus a door hides it when the door is reached. If the menu item
        /// field is null, nothing else runs.
        /// </summary>
        private void SetInsertGravityPointMenuItemVisibility(List<Element> selectedElements)
        {
            // The item is made visible first. The loop can only hide it, so it stays visible only
            // if every element passes.
            if (menuItemInsertGravityPoint != null)
                menuItemInsertGravityPoint.Visible = true;
            else
                return;
            // Categories are compared as integers, which is why each BuiltInCategory is cast and
            // matched against `Category.Id.IntegerValue`.
            List<int> allowedCategories = new List<int>();
            allowedCategories.Add((int)BuiltInCategory.OST_Walls);
            allowedCategories.Add((int)BuiltInCategory.OST_Roofs);
            allowedCategories.Add((int)BuiltInCategory.OST_Floors);
            allowedCategories.Add((int)BuiltInCategory.OST_Columns);
            allowedCategories.Add((int)BuiltInCategory.OST_StructuralFoundation);
            allowedCategories.Add((int)BuiltInCategory.OST_StructuralColumns);
            allowedCategories.Add((int)BuiltInCategory.OST_StructuralFraming);
            if (selectedElements != null && selectedElements.Count > 0)
                foreach (var e in selectedElements)
                {
                    // An element that is null or has no category skips this block and falls
                    // through to the hide-and-break below, so it also hides the item.
                    if (e != null && e.Category != null && e.Category.Id != null)
                    {
                        if (allowedCategories.Contains(e.Category.Id.IntegerValue))
                        {
                            // A matching element moves on to the next one. Only a mismatch reaches
                            // the hide-and-break.
                            continue;
                        }
                        menuItemInsertGravityPoint.Visible = false;
                        break;
                    }
                    menuItemInsertGravityPoint.Visible = false;
                    break;
                }
            else
                menuItemInsertGravityPoint.Visible = false;
        }


        /// <summary>
        /// Collects unhosted generic model types and lets the user pick one. It then places one
        /// instance of that type at the gravity centre of each selected element and reports how
        /// many were created and what failed. Any exception not caught inside is shown as an error
        /// message.
        /// </summary>
        private void menuItemInsertGravityPoint_Click(object sender, EventArgs e)
        {
            try {
                // Only element types of the Generic Model category in the active document are
                // collected. A FamilySymbol is kept when its hosting behaviour is None, which is
                // what the rest of the handler treats as point based.
                ElementId famillyCategoryId = new ElementId(BuiltInCategory.OST_GenericModel);
                //get list point based generic models
                HashSet<ElementId> pointBasedGenericModelFamilies = new HashSet<Autodesk.Revit.DB.ElementId>();
                FilteredElementCollector _filteredElementCollector = new FilteredElementCollector(_commandData.Application.ActiveUIDocument.Document);
                IList<Element> elementCollector = _filteredElementCollector.OfCategoryId(famillyCategoryId).WhereElementIsElementType().ToElements();
                foreach (Element element in elementCollector)
                {
                    if (element is FamilySymbol)
                    {
                        FamilySymbol fs = (FamilySymbol)element;
                        if (ElementInfoCS.GetFamilyHostingBehavior(fs) == FamilyHostingBehavior.None)
                            pointBasedGenericModelFamilies.Add(fs.Id);
                    }
                }
                // If no such type exists, the user gets an information message and nothing is
                // computed or placed.
                if (pointBasedGenericModelFamilies == null || (pointBasedGenericModelFamilies != null && pointBasedGenericModelFamilies.Count == 0))
                {
                    MessageBox.Show(Ac.Mui.Localization.GetString("messageNoPointBasedGenericSymbols"), Ac.Mui.Localization.GetString("menuItemInsertGravityPoint"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                //get selected elements
                List<Element> selectedElements = _elementBrowser.GetSelectedElements();
                
                //calculate gravity point locations
                int selected_elements = selectedElements.Count;
                // `inserted` counts created instances. It is reported against `selected_elements`,
                // the size of the whole selection, so elements with no computable centre still
                // count toward the total.
                int inserted=0;
                // `errors` is passed by reference into the centre calculation, which can add its
                // own messages. Insert failures are appended later, and everything collected is
                // shown once at the end.
                string errors = string.Empty;
                // Maps each source element to its gravity centre. If the map is null or empty, no
                // dialog opens and the handler goes straight to regeneration and error display.
                Dictionary<Element, XYZ> sourceElementForGravityCenter = MyGeometry.GetLocationPointForGravityCenter(selectedElements, ref errors);
                if(sourceElementForGravityCenter != null && sourceElementForGravityCenter.Count > 0)
                {
                    
                    FamilySymbol familySymbol = null;
                    // The browser form is limited to the collected point-based families, with the
                    // edit-family and keep-dimensions controls hidden and both OK and Close shown.
                    CategoryBrowserForm categoryBrowserForm = new CategoryBrowserForm(null);

                    categoryBrowserForm.ShowKeepOldDimensionsCheckBox(false);
                    categoryBrowserForm.buttonEditFamilySetVisible(false);
                    categoryBrowserForm.buttonCloseVisible(true);
                    categoryBrowserForm.buttonOkVisible(true);
                    categoryBrowserForm.InitializeForSpecifiedFamilies(_commandData, pointBasedGenericModelFamilies, null);

                    categoryBrowserForm.Text = Ac.Mui.Localization.GetString("menuItemInsertGravityPoint");

                    // The loop repeats only when the dialog returns OK with a selected id that
                    // does not resolve to a FamilySymbol. The user is then asked whether to try
                    // again. Every other outcome breaks out or returns.
                    do
                    {
                        // Cancelling or closing the dialog breaks out of the loop without placing
                        // anything.
                        if (categoryBrowserForm.ShowDialog() == DialogResult.OK)
                        {
                            if (categoryBrowserForm.SelectedElementId != null)
                            {
                                // Link information is gathered on a best-effort basis. Any
                                // exception is swallowed and leaves an empty list, so placement
                                // still proceeds for host elements.
                                List<LinkedDocumentInformation> linkedDocumentsInformation = new List<LinkedDocumentInformation>();
                                try
                                {
                                    
                                    List<Element> linkedDocumentsInstances = DocumentManager.GetLinkedDocumentsInstances(_document);
                                    linkedDocumentsInformation = DocumentManager.GetLinkedDocumentsInformation(_document, DocumentManager.GetLinkedDocumentsFromLinkElements(linkedDocumentsInstances, _document));
                                }
                                catch
                                { }
                                // Guards against the helper returning null, so the Add below
                                // always has a list.
                                if(linkedDocumentsInformation == null)
                                    linkedDocumentsInformation = new List<LinkedDocumentInformation>();
                                
                                // The host document is added with a null instance. GetLinkedDocumentEPP
                                // leaves that entry out, so host elements match no entry and are
                                // placed as they are in the else branch below.
                                linkedDocumentsInformation.Add(new LinkedDocumentInformation(_document, null));
                                
                                // The picked id is resolved in the active document. If it resolves
                                // to no element, the loop exits without placing anything.
                                Element element = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, categoryBrowserForm.SelectedElementId);
                                if(element == null)
                                    break;
                                familySymbol = element as FamilySymbol;
                                if (familySymbol != null)
                                {
                                    // Each element–centre pair is handled on its own. An exception
                                    // for one pair is recorded in `errors` and does not stop the
                                    // remaining pairs.
                                    foreach (var pair in sourceElementForGravityCenter)
                                    {
                                        if (pair.Key != null && pair.Value != null)
                                        {
                                            try
                                            {
                                                XYZ location = pair.Value;

                                                // Returns the link entries that match `pair.Key`.
                                                // When the list is non-empty the centre is treated
                                                // as being in link coordinates and transformed.
                                                // Otherwise the centre is used unchanged.
                                                List<LinkedDocumentInformation> elementLinkedDocumentsInformation = DocumentManager.GetLinkedDocumentEPP(linkedDocumentsInformation, pair.Key);
                                                FamilyInstance newFamilyInstance = null;
                                                // Entries with a null instance are skipped at the
                                                // check below, so only real link instances produce
                                                // transformed placements.
                                                if (elementLinkedDocumentsInformation != null && elementLinkedDocumentsInformation.Count > 0)
                                                {
                                                    foreach (LinkedDocumentInformation linkedDocumentInformation in elementLinkedDocumentsInformation)
                                                    {
                                                        // `pair.Key` is passed as the host argument to
                                                        // `NewFamilyInstance` in both branches.
                                                        if (linkedDocumentInformation != null && linkedDocumentInformation.instance != null)
                                                        {
                                                            try
                                                            {
                                                                // Each matching link entry transforms the original
                                                                // centre on its own, and only the last created
                                                                // instance is kept for counting.
                                                                location = linkedDocumentInformation.instance.GetTransform().OfPoint(pair.Value);
                                                                // Exceptions in this inner try are swallowed without
                                                                // a message. A link-only element whose placement
                                                                // fails therefore adds nothing to `errors` and is
                                                                // not counted.
                                                                newFamilyInstance = _commandData.Application.ActiveUIDocument.Document.Create.NewFamilyInstance(location, familySymbol, pair.Key, StructuralType.NonStructural);
                                                                
                                                            }
                                                            catch
                                                            { }
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // Host-document elements are placed at their
                                                    // untransformed centre.
                                                    newFamilyInstance = _commandData.Application.ActiveUIDocument.Document.Create.NewFamilyInstance(location, familySymbol, pair.Key, StructuralType.NonStructural);
                                                }
                                                    

                                                // A pair adds at most one to `inserted`, even when
                                                // several link entries each created an instance.
                                                if (newFamilyInstance != null)
                                                    inserted++;


                                            }
                                            catch (Exception ex)
                                            {
                                                // Each failure is appended as " - " followed by a
                                                // localized message built from the element id, its
                                                // name and the exception text, and ends with ";\n".
                                                errors = errors + " - " + string.Format(Ac.Mui.Localization.GetString("messageErrorWhileInsertingGravityCenter"), pair.Key.Id.IntegerValue.ToString(), pair.Key.Name, ex.Message) + ";\n";
                                            }

                                        }
                                    }
                                    // For example, with 5 elements selected, 4 centres found and 1
                                    // failed placement, the message reports 3 inserted out of 5.
                                    // The loop then ends.
                                    MessageBox.Show(string.Format(Ac.Mui.Localization.GetString("messageInsertedGravityPoints"), inserted, selected_elements), Ac.Mui.Localization.GetString("menuItemInsertGravityPoint"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                                    break;
                                }
                            }
                            else
                                break;
                        }
                        else
                            break;
                        // This is reached only when the picked element exists but is not a
                        // FamilySymbol. Choosing anything other than OK returns at once, which
                        // skips the regeneration and error display below.
                        if (MessageBox.Show(Ac.Mui.Localization.GetString("messageFamilySymbolWasNotRetrieved"), Ac.Mui.Localization.GetString("menuItemInsertGravityPoint"), MessageBoxButtons.OKCancel, MessageBoxIcon.Information) != DialogResult.OK)
                            return;

                    } while (true);
                }
                // Regeneration and view refresh run after every path that did not return early,
                // including when no centres were found. Their failures are ignored.
                try{
                    _commandData.Application.ActiveUIDocument.Document.Regenerate();
                    _commandData.Application.ActiveUIDocument.RefreshActiveView();
                }
                catch
                { }
                // The error list includes both centre-calculation messages and per-element
                // insertion failures.
                if (!string.IsNullOrEmpty(errors))
                {
                    MessageBox.Show(errors,Ac.Mui.Localization.GetString("menuItemInsertGravityPoint"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                    
                }
            } catch (Exception ex)
            {
                // Unexpected failures are shown with the component name as the caption.
                MessageBox.Show(ex.Message, ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }




        #region PUBLIC Virtual Methods

        /// <summary>
        /// Returns true when every element is in the active UI document and none is a grid. An
        /// empty list returns true. Any exception, such as from an element with a null Category, is
        /// logged and returns false.
        /// </summary>
        private static bool SetSortMarkMenuVisible(List<Element> elements, ExternalCommandData commandData)
        {
            // Elements of this category disable sorting.
            int gridsCategoryId = (int)BuiltInCategory.OST_Grids;
            foreach (Element element in elements)
            {
                try
                {
                    // The document check runs before the category check, so an element from
                    // another document returns false even if it is not a grid.
                    if (!DocumentManager.IsActiveUIDocument(commandData.Application, element.Document))
                        return false;
                    if (element.Category.Id.IntegerValue == gridsCategoryId)
                        return false;
                }
                catch(Exception ex)
                {
                    DebugUtilities.WriteLine(" aaaa  ", ex);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Allows type-parameter editing only when all selected cells lie in one column and each
        /// cell passes a writability check. A cell passes if its column is in the row's
        /// "ZALTEZAElementHIDParameters" set and the row's element is not read-only. Otherwise it
        /// passes only if the column is not read-only and the element's type either does not exist
        /// or has a writable parameter named after the column. The first cell that fails makes the
        /// method return false.
        /// </summary>
        private bool CheckForTypeParameters(ExternalCommandData commandData)
        {
            if (DataGridViewUtilities.IsSelectedCellsOnSameColumn(_elementBrowser.bidBrowser.dataGridView.SelectedCells))
            {
                foreach (DataGridViewCell cell in _elementBrowser.bidBrowser.dataGridView.SelectedCells)
                {
                    HashSet<string> ActHIDParameters = (HashSet<string>)_elementBrowser.bidBrowser.dataGridView.Rows[cell.RowIndex].Cells["ZALTEZAElementHIDParameters"].Value;
                    //Selected row
                    ElementInfoCS currentHID = (ElementInfoCS)_elementBrowser.bidBrowser.dataGridView.Rows[cell.RowIndex].Cells["ZALTEZAElementHid"].Value;
                    // Rows whose element is outside the active UI document end the check at once,
                    // before any parameter test.
                    if (!DocumentManager.IsActiveUIDocument(commandData.Application, currentHID.Element.Document)) return false;
                    if (ActHIDParameters.Contains(_elementBrowser.bidBrowser.dataGridView.Columns[cell.ColumnIndex].Name) && !currentHID.ReadOnly)
                        continue;
                    if(_elementBrowser.bidBrowser.dataGridView.Columns[cell.ColumnIndex].ReadOnly)
                        return false;
                    // When the element has no type element, the cell is accepted rather than
                    // rejected.
                    Element elementType = ElementInfoCS.GetObjectTypeAsElement(currentHID.Element);
                    if (elementType == null)
                        continue;
                    Parameter parameter = elementType.get_Parameter(cell.OwningColumn.Name);
                    if (parameter != null && parameter.IsReadOnly != true)
                        continue;
                    return false;
                }
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Reports whether all categorized elements share one category and returns that category
        /// through `singleCategoryId`. Elements without a category are ignored. For example, wall,
        /// uncategorized, wall gives true with the wall category. An empty list, or one with only
        /// uncategorized elements, gives true with a null id.
        /// </summary>
        public bool IsElementsOfSingleCategory(List<Element> elements, out ElementId singleCategoryId)
        {
            singleCategoryId = null;
            foreach (Element element in elements)
            {
                if (element.Category == null)
                    continue;
                if (singleCategoryId == null)
                    singleCategoryId = element.Category.Id;
                else
                {
                    // Categories are compared by integer value. The first differing category
                    // returns false, and `singleCategoryId` then holds the first category seen.
                    if (singleCategoryId.IntegerValue != element.Category.Id.IntegerValue)
                        return false;
                }
            }
            return true;
        }
        
        /// <summary>
        /// Returns true only if every element is in the active UI document and is a FamilyInstance
        /// that can have a type assigned. An empty list returns true.
        /// </summary>
        private bool SetReplaceTypeVisible(List<Element> selectedElements, ExternalCommandData commandData)
        {
            //select type
            foreach (Element element in selectedElements)
            {
                if (!DocumentManager.IsActiveUIDocument(commandData.Application, element.Document))
                        return false;
                FamilyInstance fi;
                if (element is FamilyInstance)
                {
                    fi = element as FamilyInstance;
                    if (!fi.CanHaveTypeAssigned())
                        return false;
                }
                else
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Same checks as the replace-type test, and in addition all instances must belong to one
        /// family, compared by the family id's integer value. For example, two types of the same
        /// door family pass, while a door and a window fail.
        /// </summary>
        private bool SetChangeTypeVisible(List<Element> selectedElements, ExternalCommandData commandData)
        {
            //select type
            int prevId = -1;
            foreach (Element element in selectedElements)
            {
                if (!DocumentManager.IsActiveUIDocument(commandData.Application, element.Document))
                        return false;
                FamilyInstance fi;
                if (element is FamilyInstance)
                {
                    fi = element as FamilyInstance;
                    if (!fi.CanHaveTypeAssigned())
                        return false;
                    // `prevId` is -1 until the first instance records its family id, and the id
                    // comparison is skipped for that first instance.
                    if (prevId == -1)
                    {
                        prevId = fi.Symbol.Family.Id.IntegerValue;
                        continue;
                    }
                    if (prevId != fi.Symbol.Family.Id.IntegerValue)
                        return false;
                }
                else
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Only the first element decides the result, because every branch inside the loop returns.
        /// A non-wall gives false. A wall whose two ends (0 and 1) both already allow joins gives
        /// false. A wall with either or both ends disallowed gives true. An empty list gives false.
        /// </summary>
        private bool SetAllowWallJoinsEndEnabled(List<Element> elements, ExternalCommandData commandData)
        {
            Wall selectedWall = null;
            foreach (Element element in elements)
            {
                if (element is Wall)
                {
                    selectedWall = element as Wall;
                    if (selectedWall == null)
                        continue;
                    bool a = WallUtils.IsWallJoinAllowedAtEnd(selectedWall, 0);
                    bool b = WallUtils.IsWallJoinAllowedAtEnd(selectedWall, 1);
                    if (a && b)
                        return false;
                    else
                    {
                        if (!a && !b)
                            return true;
                        else
                            return true;
                    }
                }
                else
                    return false;
            }
            return false;
        }

        /// <summary>
        /// As with the allow check, the first element alone decides. A wall gives true when at
        /// least one end still allows joins and false when both ends are disallowed. A non-wall or
        /// an empty list gives false.
        /// </summary>
        private bool SetDisallowWallJoinsEndEnabled(List<Element> elements, ExternalCommandData commandData)
        {
            Wall selectedWall = null;
            foreach (Element element in elements)
            {
                if (element is Wall)
                {
                    selectedWall = element as Wall;
                    if (selectedWall == null)
                        continue;
                    bool a = WallUtils.IsWallJoinAllowedAtEnd(selectedWall, 0);
                    bool b = WallUtils.IsWallJoinAllowedAtEnd(selectedWall, 1);
                    if (a && b)
                        return true;
                    else
                    {
                        if (!a && !b)
                            return false;
                        else
                            return true;
                    }
                }
                else
                    return false;
            }
            return false;
        }

        /// <summary>
        /// True only for a non-empty list in which every element is in the active UI document and
        /// has the Walls category. An element without a category returns false at once.
        /// </summary>
        private bool SetAllowDisallowWallJoinsEndMenu(List<Element> elements, ExternalCommandData commandData)
        {
            int counter = 0;
            foreach (Element element in elements)
            {
                if (!DocumentManager.IsActiveUIDocument(commandData.Application, element.Document))
                    return false;
                if (element.Category == null)
                    return false;
                if (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Walls)
                    counter = counter + 1;
            }
            // `counter` equals `Count` only when no element was a non-wall. The `counter != 0`
            // test makes an empty selection return false.
            if (counter == elements.Count && counter != 0)
                return true;
            return false;
        }

        /// <summary>
        /// True only when every element is in the active UI document and is a wall whose type kind
        /// is Curtain. An empty list returns true.
        /// </summary>
        private bool SetReplaceCurtainWallWithWindow(List<Element> selectedElements, ExternalCommandData commandData)
        {
            foreach (Element element in selectedElements)
            {
                if (!DocumentManager.IsActiveUIDocument(commandData.Application, element.Document))
                    return false;
                Wall curWall = element as Wall;
                if (curWall != null)
                {
                    if (curWall.WallType.Kind == WallKind.Curtain)
                        continue;
                    else
                        return false;
                }
                else
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Shows room data using the LessWall calculation method.
        /// </summary>
        public  void menuItemShowRoomDataLessWall_Click(object sender, EventArgs e)
        {
            ShowRoomsData(WallCalculationMetod.LessWall);
        }

        /// <summary>
        /// Shows room data using the CeilingHeight calculation method.
        /// </summary>
        public void menuItemShowRoomsDataByCeilingHeight_Click(object sender, EventArgs e)
        {
            ShowRoomsData(WallCalculationMetod.CeilingHeight);
        }

        /// <summary>
        /// Builds a table of the selected ids and asks `RoomWalls.GetRoomsWalls` to fill
        /// `roomResultSet`. On success it opens the room data form on the "RoomCurves" table. With
        /// nothing selected the table is null and no form opens.
        /// </summary>
        private void ShowRoomsData(WallCalculationMetod oWallCalculationMetod)
        {
            DataTable oSelectedRoomsTable = GetSelectionIds();
            DataSet roomResultSet = new DataSet();

            if (oSelectedRoomsTable != null)
            {
                bool bResult = false;

                // Both data objects are passed by reference, so the helper can fill or replace
                // them. A false result ends the method without showing the form.
                bResult = RoomWalls.GetRoomsWalls(_commandData, ref roomResultSet, ref oSelectedRoomsTable, oWallCalculationMetod, false, true, null, true);

                if (!bResult)
                    return;
                else
                {
                    FormShowRoomsData oFormShowRoomsData = new FormShowRoomsData(roomResultSet.Tables["RoomCurves"], oSelectedRoomsTable, _commandData, "MultipleSegmentDataCompact");
                    // `initTransaction4Modless` is set to true when the element browser's own form
                    // is not shown modally.
                    oFormShowRoomsData.initTransaction4Modless = !_elementBrowser.FindForm().Modal;
                    oFormShowRoomsData.ShowDialog();
                }
            }

            // Removes the "RoomCurves" table from the data set after the form closes.
            if (roomResultSet.Tables.Contains("RoomCurves"))
                roomResultSet.Tables.Remove("RoomCurves");
        }

        /// <summary>
        /// Returns null when the selection is null or empty. Otherwise it returns a "Selection"
        /// table with one row per element, holding its integer id and the Element object.
        /// </summary>
        internal DataTable GetSelectionIds()
        {
            List<Element> selectedElements = _elementBrowser.GetSelectedElements();

            if (selectedElements == null)
                return null;

            if (selectedElements.Count <= 0)
                return null;

            DataTable oSelectedIdsTable = new DataTable("Selection");
            // This column is created without a type, so ADO.NET makes it a string column and each
            // integer id is stored as text.
            oSelectedIdsTable.Columns.Add("Id");
            oSelectedIdsTable.Columns.Add("ElementObject", typeof(Element));

            foreach (Element oElement in selectedElements)
            {
                oSelectedIdsTable.Rows.Add(oElement.Id.IntegerValue, oElement);
            }

            return oSelectedIdsTable;
        }


        /// <summary>
        /// Enables the set-zone command only when every relevant grid row holds an MEP Space in the
        /// active UI document. For a single selected row or cell, or cells all on one row, every
        /// row in the grid is checked. Otherwise the selected rows and the rows owning the selected
        /// cells are checked.
        /// </summary>
        private bool SetMenuItemSetZone(ExternalCommandData commandData)
        {
            bool bResult = true;
            try
            {
                if (_elementBrowser.bidBrowser.dataGridView.SelectedRows.Count == 1 || _elementBrowser.bidBrowser.dataGridView.SelectedCells.Count == 1 ||
                    DataGridViewUtilities.IsSelectedCellsOnSameRow(_elementBrowser.bidBrowser.dataGridView.SelectedCells))
                {
                    // An element outside the active document returns false at once. A wrong
                    // category only clears `bResult`, and the loop carries on.
                    foreach (DataGridViewRow oGridRow in _elementBrowser.bidBrowser.dataGridView.Rows)
                    {
                        //Make sure all elements are in the active document
                        if (!DocumentManager.IsActiveUIDocument(commandData.Application, ((ElementInfoCS)oGridRow.Cells["ZALTEZAElementHid"].Value).Element.Document))
                            return false;
                        //All elements need to be spaces
                        if (((ElementInfoCS)oGridRow.Cells["ZALTEZAElementHid"].Value).Element.Category.Id.IntegerValue != (int)BuiltInCategory.OST_MEPSpaces)
                            bResult = false;
                    }
                }
                else if (_elementBrowser.bidBrowser.dataGridView.SelectedRows.Count > 1 || !DataGridViewUtilities.IsSelectedCellsOnSameRow(_elementBrowser.bidBrowser.dataGridView.SelectedCells))
                {
                    // Selected rows and the owning rows of selected cells are checked separately,
                    // so a row can be checked twice. The same result rules apply to both.
                    foreach (DataGridViewRow oGridRow in _elementBrowser.bidBrowser.dataGridView.SelectedRows)
                    {
                        //Make sure all elements are in the active document
                        if (!DocumentManager.IsActiveUIDocument(commandData.Application, ((ElementInfoCS)oGridRow.Cells["ZALTEZAElementHid"].Value).Element.Document))
                            return false;
                        if (((ElementInfoCS)oGridRow.Cells["ZALTEZAElementHid"].Value).Element.Category.Id.IntegerValue != (int)BuiltInCategory.OST_MEPSpaces)
                            bResult = false;
                    }
                    foreach (DataGridViewCell oGridCell in _elementBrowser.bidBrowser.dataGridView.SelectedCells)
                    {
                        //Make sure all elements are in the active document
                        if (!DocumentManager.IsActiveUIDocument(commandData.Application, ((ElementInfoCS)oGridCell.OwningRow.Cells["ZALTEZAElementHid"].Value).Element.Document))
                            return false;
                        if (((ElementInfoCS)oGridCell.OwningRow.Cells["ZALTEZAElementHid"].Value).Element.Category.Id.IntegerValue != (int)BuiltInCategory.OST_MEPSpaces)
                            bResult = false;
                    }
                }
            }
            catch (Exception)
            {
                // Any exception, for example a row without an `ElementInfoCS` value, disables the
                // command.
                bResult = false;
            }
            return bResult;
        }
        #region SET THIS Item specific methods

        /// <summary>
        /// calculate areas menu click handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menuItemCalculateAreas_Click(object sender, EventArgs e)
        {
            // These three values are filled by reference from the grid by
            // `CalculateAreasGetDataFromDataGrid`.
            Category calculateForCategory = null;
            string parameterName = string.Empty; 
            List<Element> zalteza_revitElements = new List<Element>(); 

            DataGridView _dataGridView = _elementBrowser.bidBrowser.DataGridView;
            // Proceeds only when the grid yields data and a non-blank target parameter name.
            if (Modify2MenuCommands.CalculateAreas.CalculateAreasGetDataFromDataGrid(ref calculateForCategory, ref parameterName, ref zalteza_revitElements, ref _dataGridView, _commandData.Application.ActiveUIDocument.Document))
            {
                if (string.IsNullOrWhiteSpace(parameterName))
                    return;
                
                // The element list from the grid is replaced by the browser's current selection. A
                // single selected element with a known category widens the list to all browser
                // elements of that category.
                zalteza_revitElements = _elementBrowser.GetSelectedElements();

                if (zalteza_revitElements.Count == 1 && calculateForCategory != null) //all elements of the same category
                    zalteza_revitElements = _elementBrowser.GetAllElementsAsElementsForCategory(calculateForCategory.Id.IntegerValue);

                // Writes the calculated areas into `parameterName`. The browser is then told about
                // the parameter and refreshed for it, so the new values appear.
                BID.ModifyElementsMenuItems.CalculateAreas calculateAreasDialog = new BID.ModifyElementsMenuItems.CalculateAreas(_commandData);
                calculateAreasDialog.Calculate(zalteza_revitElements, parameterName);
                //Add calculator for all elements in the currently operating GRID
                _elementBrowser.AddToAllParametersIfNeeded(parameterName, zalteza_revitElements);
                //refresh gridwiev
                _elementBrowser.AddToSelectedParameters(parameterName); //Make sure it refreshes
                _elementBrowser.RefreshDataLIGHT(parameterName, null, true, true); //Light refresh 
            }
            
        }
        #endregion



        /// <summary>
        /// Sort mark menu click handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menuItemSortMark_Click(object sender, EventArgs e)
        {
            Category sortCategory = null;
            string sortparameterName = null;
            List<Element> zalteza_revitElementsToSort = null;
            // If the first selected element is a grid, the grid-specific sorter handles the
            // request instead of the mark sorter.
            List<Element> selectedElementList = _elementBrowser.GetSelectedElements();
            //If sorting Grids we use our own sorting system
            if (selectedElementList.Count > 0 && selectedElementList[0].Category.Id.IntegerValue == (int)BuiltInCategory.OST_Grids)
            {
                // The grid sorter is called directly with null sender and event arguments.
                menuItemSortGrids_Click(null, null);
            }
            else if (ToolStripMenuItemSortMarkGetData(ref sortCategory, ref sortparameterName, ref zalteza_revitElementsToSort))
            {
                //limited selections
                if(zalteza_revitElementsToSort.Count == 1 || zalteza_revitElementsToSort.Count== 0)
                    zalteza_revitElementsToSort = null;
                // Lists with zero or one element are replaced by null before sorting. A blank
                // parameter name returns here, which also skips the `Progress.Hide` call at the
                // end.
                if (string.IsNullOrWhiteSpace(sortparameterName))
                    return;
                String LibraryLocation1 = this.LibraryLocation;
                // `Sort` takes the element list by reference, and the list it leaves behind is the
                // one used to update the browser's parameters and refresh.
                if (SortMark.SortMark.Sort(_commandData, sortCategory, sortparameterName, ref zalteza_revitElementsToSort, LibraryLocation1,false,true)) 
                {
                        //Add sorter for all elements in the currently operating GRID
                        _elementBrowser.AddToAllParametersIfNeeded(sortparameterName, zalteza_revitElementsToSort);
                        _elementBrowser.AddToSelectedParameters(sortparameterName); //Make sure it refreshes
                        _elementBrowser.RefreshDataLIGHT(sortparameterName, null, true, true); //Light refresh 
                }
            }
            // Hides the progress display after either the grid or the mark sort path.
            Ac.Gui.Forms.Progress.Hide();
        }
        #endregion
    }

}
