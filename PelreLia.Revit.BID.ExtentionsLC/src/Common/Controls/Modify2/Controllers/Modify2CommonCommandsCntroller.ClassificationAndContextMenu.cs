/*
 * Lets the user pick Uniformat or OmniClass codes for the elements selected in the element browser
 * grid and writes them into Revit parameters, and decides which grid context-menu commands are
 * shown or enabled when that menu opens. InvokeClassificationForm opens the classification dialog
 * and takes one of two paths. It either writes the chosen code into a single text parameter, or it
 * creates one shared text parameter per chosen row code and fills them inside a transaction.
 * cmGrid_Opening reads the current selection from _elementBrowser and sets the menu item states
 * through the Set...Visibility/Enable helpers, first for every selection and then by whether the
 * elements share one category. The Add...AfterItem helpers reposition items inside
 * GridContextMenu.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Common.Forms;
using System.Text;
using System.Linq;
using Autodesk.Revit.DB.Architecture;
using PelreLia.Revit.BID.ExtentionsLC.UniformatClasificationReader;
using PelreLia.Revit.BID.ExtentionsLC.Common.Interfaces;
using System.ServiceModel;
using Autodesk.Revit.UI.Selection;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.RoomData.HellperClasses;

using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2MenuCommands;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SwingDirection;
using Ac.Mui;

#endregion
namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2.Controllers
{
    public partial class Modify2CommonCommandsCntroller: ElementInfoControlerModify2,IModifyElementsController2
    {



        #region UniformatClassificationCOBIE

        //UniformatClassificationCOBIE
        private void InvokeClassificationForm(string fileName, String formName, bool flat = true, string levelTitle = "", bool createSharedParameters = false)
        {
            // Any exception escaping either path is caught at the end and its message shown in an
            // error box, so a failure never propagates to the caller.
            try
            {
                //creo la lista delle categorie in uso
                List<Element> elements = _elementBrowser.GetSelectedElements();
                // Distinct category names of the selected elements; elements without a category or
                // with an empty category name are skipped.
                List<String> categoriesInUseNames = new List<string>();

                if (elements != null)
                {
                    foreach (Element item in elements)
                    {
                        if (item != null && item.Category != null && !String.IsNullOrEmpty(item.Category.Name))
                            if (!categoriesInUseNames.Contains(item.Category.Name))
                                categoriesInUseNames.Add(item.Category.Name);
                    }
                }

                // The dialog gets the command data, the browser's library location and the
                // classification file to read.
                UniformatClasificationReader.Forms.UniformatClassificationForm dlg = new UniformatClasificationReader.Forms.UniformatClassificationForm(_commandData, _elementBrowser.BidLibraryLocation, fileName);
                dlg.LevelTitleString = levelTitle;
                dlg.Text = formName;
                dlg.isFlat = flat;
                // For hierarchical (non-flat) forms the code column header is prefixed with the
                // first word of levelTitle; e.g. "Level 1 Title" gives "Level " + Column_Code.
                if (!flat)
                {
                    string[] lvlTStrings = levelTitle.Split(' ');
                    string sName = lvlTStrings[0];
                    dlg.Column_Code = sName + " " + GlobalParameters.Column_Code;
                }

                // The dialog filters by category only when the selection spans exactly one
                // category; two or more, or none, leave it on the "all categories" value.
                dlg.SelectedElementCategoryName = GlobalParameters.All_CategoryName;
                if (categoriesInUseNames != null && categoriesInUseNames.Count == 1)
                    dlg.SelectedElementCategoryName = categoriesInUseNames[0];


                // Nothing is written unless the user confirms with OK and a non-empty code was
                // chosen.
                if (dlg.ShowDialog() == DialogResult.OK && !String.IsNullOrEmpty(dlg.codeValue))
                {
                    //Aggiungo il parametro di istanza
                    if (!createSharedParameters)
                    {
                        //aggiungo il nuovo parametro di istanza se non già esistente
                        string instanceParameterName = null;
                        List<Element> elements1 = null;
                        DataGridView dataGridView = _elementBrowser.bidBrowser.DataGridView;

                        bool isInstanceParameter = false;
                        Category selectedElementsCategory = null;
                        // Fills the category, the target parameter name, the element list and the
                        // instance-parameter flag from the grid's selected cells (string
                        // parameters only); the whole write is skipped when it returns false.
                        if (CopyHostElementMarkCommand.CopyHostElementMarkGetDataFromDataGridREFACTORED(out isInstanceParameter, ref selectedElementsCategory, ref instanceParameterName, ref elements1, ref dataGridView, _commandData.Application.ActiveUIDocument.Document, StorageType.String))
                        {
                            // When an instance parameter is needed, the name comes from
                            // InstaceTextParametersGetter for the selected category instead of the
                            // grid column.
                            if (isInstanceParameter)
                            {
                                instanceParameterName = InstaceTextParametersGetter.GetParameter(_commandData.Application.ActiveUIDocument.Document, selectedElementsCategory, "", ParameterType.Text, "");
                            }

                            // An empty or whitespace name means no parameter was chosen, so no
                            // element is touched.
                            if (!String.IsNullOrWhiteSpace(instanceParameterName))
                            {
                                //selected elements are different - consider all the elements of the category
                                if (elements1 == null || elements1.Count <= 0)
                                    elements1 = _elementBrowser.GetSelectedElementsCategory(selectedElementsCategory.Id.IntegerValue);

                                // If the grid gave no elements, the selected elements of the
                                // category are used; if exactly one remains, the code is applied
                                // to every element of that category.
                                if (elements1.Count == 1)
                                    elements1 = _elementBrowser.GetAllElementsAsElementsForCategory(selectedElementsCategory.Id.IntegerValue);

                                foreach (Element item in elements1)
                                {
                                    // Failures on single elements are swallowed so the rest still
                                    // receive the code; only parameters stored as strings are set.
                                    try
                                    {
                                        Parameter instanceNewMarkParameter = item.get_Parameter(instanceParameterName);
                                        if (instanceNewMarkParameter != null && instanceNewMarkParameter.StorageType == StorageType.String)
                                            instanceNewMarkParameter.Set(dlg.codeValue);
                                    }
                                    catch
                                    {
                                    }
                                }

                                // Makes the written parameter a known and selected column, then
                                // refreshes only that column.
                                _elementBrowser.AddToAllParametersIfNeeded(instanceParameterName, elements1);
                                _elementBrowser.AddToSelectedParameters(instanceParameterName);
                                _elementBrowser.RefreshDataLIGHT(instanceParameterName);
                            }
                        }
                    }
                    else
                    {
                        //prendo tutte le categorie opened nel progetto
                        //prendo le categorie dal defnition file -> OpenedFileCategories
                        //prendo tutte le catgeorie dalle selected cells. ELEMENTS


                        //aggiungo il nuovo parametro di istanza se non già esistente
                        List<Element> elements1 = _elementBrowser.GetSelectedElements();
                        // The shared-parameter path needs at least one selected element; with
                        // none, it ends without a message.
                        if (elements1 != null && elements1.Count > 0)
                        {

                            //creo il category set
                            CategorySet categoriesSet = new CategorySet();

                            foreach (Element element in elements1)
                            {
                                try
                                {
                                    // Builds the binding category set from the selection, keeping
                                    // only categories that accept bound parameters and adding each
                                    // category once.
                                    if (element != null && element.Category != null && element.Category.AllowsBoundParameters && !categoriesSet.Contains(element.Category))
                                        categoriesSet.Insert(element.Category);
                                }
                                catch { }
                            }


                            // Categories collected by the dialog are added to the same set under
                            // the same bound-parameter rule; a failing entry is logged and
                            // skipped.
                            if (dlg.OpenedFileCategories != null && dlg.OpenedFileCategories.Count > 0)
                            {
                                foreach (KeyValuePair<int,Category> openedCategory in dlg.OpenedFileCategories)
                                {
                                    try
                                    {
                                        if (openedCategory.Value != null && openedCategory.Value.Id != null && openedCategory.Value.AllowsBoundParameters && !categoriesSet.Contains(openedCategory.Value))
                                            categoriesSet.Insert(openedCategory.Value);
                                    }
                                    catch(Exception ex)
                                    {
                                        DebugUtilities.WriteLine("Uniformat Classification - shared parameters categories assignement", ex);
                                    }
                                }
                            }

                            // Parameters are created only when there is at least one category to
                            // bind and at least one chosen row code; otherwise the user is told no
                            // elements are selected in the table.
                            if (categoriesSet != null && categoriesSet.Size > 0 && dlg.SelectedRowCodes != null && dlg.SelectedRowCodes.Count > 0)
                            {
                                // The form that hosts this browser (the interference browser's
                                // form has a name of its own).
                                Form classificationForm = _elementBrowser.FindForm();
                                // Without a hosting form nothing is created, because its Modal
                                // flag decides how transactions are handled.
                                if (classificationForm != null)
                                {
                                    Transaction trans = null;
                                    // Revit only lets a sub-transaction start inside an open
                                    // transaction; one is opened here only for a modeless host
                                    // form, and it is committed after the values have been
                                    // written.
                                    if (!classificationForm.Modal)
                                    {
                                        trans = new Transaction(_document);
                                        trans.Start(ConfigAppDomain.GetComponentDisplayName());
                                    }
                                    //lancio la transazione sul main document

                                    SubTransaction subTransaction = new SubTransaction(_document);
                                    // The sub-transaction wraps just the parameter creation, so a
                                    // cancel at the confirmation prompt can undo it on its own.
                                    subTransaction.Start();

                                    try
                                    {
                                        //get all the parameters
                                        Dictionary<string, SharedParameters.Definition> parameters = new Dictionary<string, SharedParameters.Definition>();
                                        // One text shared-parameter definition per chosen row
                                        // code, keyed by the code name, bound to the whole
                                        // category set and grouped under the Uniformat division
                                        // group.
                                        foreach(KeyValuePair<string, string> rowItem in dlg.SelectedRowCodes)
                                        {
                                            //define the parameter
                                            parameters[rowItem.Key] = new SharedParameters.Definition(rowItem.Key, ParameterType.Text, categoriesSet, BuiltInParameterGroup.PG_DIVISION_UNIFORMAT, true, false);
                                        }

                                        // Creates or binds the definitions in the active document
                                        // through the "C_S_P.txt" shared-parameter file, then
                                        // exposes the created names through SharedParameters
                                        // static properties read below.
                                        SharedParameters.CreateSharedParametersNew(_commandData.Application.ActiveUIDocument.Document, "C_S_P.txt", 
                                                                                            ConfigAppDomain.GetComponentDisplayName(),
                                                                                                parameters, false, true, false);

                                        string createdParameters = SharedParameters.CreatedParameters;
                                        string existingParameters = SharedParameters.ExistingParameters;

                                        string messageToShow = String.Empty;
                                        bool confirmOK = false;

                                        // When nothing new was created, a " - " placeholder fills
                                        // the message and confirmOK skips the prompt, so work
                                        // continues straight to writing values.
                                        if (String.IsNullOrEmpty(createdParameters))
                                        {
                                            createdParameters += " - " + "\n";
                                            confirmOK = true;
                                        }
                                        messageToShow += string.Format(Localization.GetString("messageSharedParametersCreatedNew"), createdParameters);

                                        bool closeTransaction = true;
                                        // The OK/Cancel prompt appears only when parameters were
                                        // actually created; any answer other than OK cancels the
                                        // whole operation.
                                        if (!String.IsNullOrEmpty(messageToShow) && !confirmOK && MessageBox.Show(messageToShow, ConfigAppDomain.GetComponentName(), MessageBoxButtons.OKCancel, MessageBoxIcon.Information) != DialogResult.OK)
                                            closeTransaction = false;

                                        //close transaction
                                        if (!closeTransaction)
                                        {
                                            // On cancel the sub-transaction is rolled back first,
                                            // then the outer transaction if this method opened it
                                            // and it is still started, and nothing is written to
                                            // elements.
                                            subTransaction.RollBack();

                                            if (!classificationForm.Modal && trans != null && trans.GetStatus() == TransactionStatus.Started)
                                                trans.RollBack();

                                            return;
                                        }
                                        else
                                            subTransaction.Commit();


                                        // Distinct parameter names written in this run; the list
                                        // is handed to the browser refresh so those columns are
                                        // redrawn.
                                        List<string> cNamesAlreadyCustomColumn = new List<string>();
                                        foreach (Element element in elements1)
                                        {
                                            foreach (KeyValuePair<string, string> rowItem in dlg.SelectedRowCodes)
                                            {
                                                try
                                                {
                                                    if (!cNamesAlreadyCustomColumn.Contains(rowItem.Key))
                                                        cNamesAlreadyCustomColumn.Add(rowItem.Key);
                                                    //set parameter value
                                                    Parameter parameter = element.get_Parameter(rowItem.Key);

                                                    // Only string parameters are set; an empty or null
                                                    // row value clears the parameter to "" instead of
                                                    // leaving the old text.
                                                    if (parameter != null && parameter.StorageType == StorageType.String)
                                                    {
                                                        if(!String.IsNullOrEmpty(rowItem.Value))
                                                            parameter.Set(rowItem.Value);
                                                        else
                                                            parameter.Set("");
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                            }
                                        }

                                        //if dialog is not modal should commit the transaction after to be sure that it is a loading then commit succesful
                                        if (!classificationForm.Modal && trans != null && trans.GetStatus() == TransactionStatus.Started)
                                            trans.Commit();

                                        //add new parameter to the bidbrowser
                                        foreach (KeyValuePair<string, string> rowItem in dlg.SelectedRowCodes)
                                        {
                                            // Each new parameter is registered and selected as a
                                            // browser column; errors are logged per parameter so
                                            // the rest still register.
                                            try
                                            {
                                                // Registers the parameter for these elements if the
                                                // browser does not know it yet.
                                                _elementBrowser.AddToAllParametersIfNeeded(rowItem.Key, elements1);
                                                _elementBrowser.AddToSelectedParameters(rowItem.Key);

                                            }
                                            catch(Exception ex)
                                            {
                                                // Logged only; the loop goes on with the next code.
                                                DebugUtilities.WriteLine("Uniformat Classification - shared parameters bidbrowser refresh error", ex);
                                            }
                                        }

                                        // The refresh runs after the outer transaction is
                                        // committed, so the grid reads the stored values.
                                        try
                                        {
                                            // Refreshes with no single target column, passing the
                                            // written names instead.
                                            _elementBrowser.RefreshDataLIGHT("", cNamesAlreadyCustomColumn, false);
                                        }
                                        catch (Exception ex)
                                        {
                                            DebugUtilities.WriteLine("Uniformat Classification - shared parameters elementbrowser refresh error", ex);
                                        }


                                    }
                                    catch (Exception ex)
                                    {
                                        // On any error while creating or writing, both
                                        // transactions are rolled back if still started and the
                                        // error is only logged, not shown.
                                        if (subTransaction != null && subTransaction.GetStatus() == TransactionStatus.Started)
                                            subTransaction.RollBack();

                                        // The outer transaction is only touched for a modeless
                                        // form, matching where it was opened.
                                        if (!classificationForm.Modal && trans != null && trans.GetStatus() == TransactionStatus.Started)
                                            trans.RollBack();

                                        DebugUtilities.WriteLine("Uniformat Classification - shared parameters creation error", ex);
                                    }

                                }
                            }
                            else
                                MessageBox.Show(Localization.GetString("messageNoSelectedElementsInTable"), ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                // Reports any failure from the dialog or either path to the user.
                MessageBox.Show(ex.Message, ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        #endregion


        #region CONTEXT MENU

        /// <summary>
        /// Moves the browser's Copy Value item to just after menuItemBefore, and does nothing if
        /// Copy Value is not in the menu. E.g. [A, B, Copy, C] with A as the anchor becomes [A,
        /// Copy, B, C].
        /// </summary>
        protected void AddCopyValueItemAfterItem(ToolStripMenuItem menuItemBefore)
        {
            // The item must be removed first, otherwise the index of the anchor would still count
            // it.
            if (GridContextMenu.Items.Contains(_elementBrowser.menuItemCopyValue))
            {
                GridContextMenu.Items.Remove(_elementBrowser.menuItemCopyValue);
                // If the anchor is not in the menu, IndexOf gives -1, so the item goes to position
                // 0, or is appended when the menu is now empty.
                int index = GridContextMenu.Items.IndexOf(menuItemBefore);

                //aggiungo alla fine
                if (index + 1 == GridContextMenu.Items.Count)
                    GridContextMenu.Items.Add(_elementBrowser.menuItemCopyValue);
                else
                    GridContextMenu.Items.Insert(index + 1, _elementBrowser.menuItemCopyValue);
            }
        }

        /// <summary>
        /// Same repositioning as the Copy Value helper, applied to the browser's Calculate Value
        /// item.
        /// </summary>
        protected void AddCalculateValueItemAfterItem(ToolStripMenuItem menuItemBefore)
        {
            // Runs only when Calculate Value is currently in the menu.
            if (GridContextMenu.Items.Contains(_elementBrowser.miCalculateValue))
            {
                GridContextMenu.Items.Remove(_elementBrowser.miCalculateValue);
                // Index is taken after removal; a -1 for a missing anchor puts the item first.
                int index = GridContextMenu.Items.IndexOf(menuItemBefore);

                //aggiungo alla fine
                if (index + 1 == GridContextMenu.Items.Count)
                    GridContextMenu.Items.Add(_elementBrowser.miCalculateValue);
                else
                    GridContextMenu.Items.Insert(index + 1, _elementBrowser.miCalculateValue);
            }
        }

        /// <summary>
        /// Inserts menuItemToAdd right after menuItemAddAfter, appending when the anchor is last;
        /// nothing happens if the anchor is not in the menu.
        /// </summary>
        protected void AddMenuItemAfterItem(ToolStripMenuItem menuItemToAdd, ToolStripMenuItem menuItemAddAfter)
        {
            if (GridContextMenu.Items.Contains(menuItemAddAfter))
            {
                // Unlike the two helpers above, no earlier copy of menuItemToAdd is removed first.
                int index = GridContextMenu.Items.IndexOf(menuItemAddAfter);

                //aggiungo alla fine
                if (index + 1 == GridContextMenu.Items.Count)
                    GridContextMenu.Items.Add(menuItemToAdd);
                else
                    GridContextMenu.Items.Insert(index + 1, menuItemToAdd);
            }
        }

        /// <summary>
        /// Runs when the grid context menu opens: first settings that do not depend on categories,
        /// then either hides all single-category commands or sets each one from its own check on
        /// the selection.
        /// </summary>
        public virtual void cmGrid_Opening(object sender, EventArgs e)
        {
            // Errors are only logged, so the menu still opens with whatever states were already
            // set.
            try
            {
                List<Element> selectedElements = _elementBrowser.GetSelectedElements();


                // categoryId is filled only for a single-category selection and is used below to
                // load the whole category.
                ElementId categoryId = null;
                // True only when all selected elements share one category.
                bool isCategory = IsElementsOfSingleCategory(selectedElements, out categoryId);

                //selected columns
                List<DataGridViewColumn> selectedColumns = _elementBrowser.GetSelectedColumns();


                // These four run for every selection, before the single-category split.
                SetChangeValueEnable(selectedColumns, selectedElements);

                SetInsertGravityPointMenuItemVisibility(selectedElements);

                SetFlatUniformatAndOmniClassReaderMenuItemVisibility();

                SetUniformatAndOmniClassReaderMenuItemVisibility(selectedElements);

                //se selected è di una sola categoria torna true

                //se non è di una sola categoria
                if (!isCategory)
                {
                    // A mixed-category selection hides every element- and category-specific
                    // command and disables Calculate Value and Copy Value.
                    menuItemSortMark.Visible = false;
                    menuItemSetZone.Visible = false;
                    menuItemCalculateAreas.Visible = false;
                    SetRecalculateSharedCoordinatesMenu(false);
                    SetCalculateElevationsMenu(false);
                    menuItemCopyHostElementMark.Visible = false;
                    SetSetFramingLocationMarkMenu(false);
                    menuItemSetSwingDirection.Visible = false;
                    menuItemShowRoomData.Visible = false;
                    menuItemReplaceWindow.Visible = false;
                    menuItemReplaceDoor.Visible = false;
                    menuItemReplaceCurtainWallWithWindow.Visible = false;
                    menuItemExplodeWall.Visible = false;

                    menuItemCalculateOrientation.Visible = false;
                    menuItemWriteHandFlipOrientation.Visible = false;

                    FormsUtilities.SetMenuItemVisible(ref menuItemAllowWallJoinsAtEnd, false);
                    FormsUtilities.SetMenuItemVisible(ref menuItemDisallowWallJoinsAtEnd, false);
                    FormsUtilities.SetMenuItemVisible(ref menuItemAllowWallJoinsAtEndOnlyIntersections, false);
                    FormsUtilities.SetMenuItemVisible(ref menuItemDisallowWallJoinsAtEndOnlyIntersections, false);
                    FormsUtilities.SetMenuItemVisible(ref menuItemWallJoins, false);

                    FormsUtilities.SetMenuItemVisible(ref menuItemReplaceType, false);
                    FormsUtilities.SetMenuItemVisible(ref menuItemChangeType, false);

                    // Disabled rather than hidden, so these browser items keep their place in the
                    // menu.
                    _elementBrowser.miCalculateValue.Enabled = false;
                    _elementBrowser.menuItemCopyValue.Enabled = false;

                }
                else//se la selezione è di una sola categoria allora allow or disallow
                {


                    // Sort Mark is shown only when its feature was initialised; otherwise its
                    // current visibility is left as it is.
                    if (initSortMark)
                        menuItemSortMark.Visible = true;


                    // Replace Type and Change Type each follow their own test on the current
                    // selection.
                    menuItemReplaceType.Visible = SetReplaceTypeVisible(selectedElements, _commandData);
                    menuItemChangeType.Visible = SetChangeTypeVisible(selectedElements, _commandData);

                    // Replace Type is hidden whenever door or window replacement applies, so only
                    // the door or window command appears.
                    if (SetReplaceDoorVisible(selectedElements, _commandData)
                        || SetReplaceWindowVisible(selectedElements, _commandData))
                        menuItemReplaceType.Visible = false;


                    // Room data, window/door replacement, curtain-wall replacement and
                    // explode-wall are judged on the selection as selected, before it is widened
                    // below.
                    menuItemShowRoomData.Visible = RoomsData.SetShowRoomDataMenu(selectedElements, _commandData);

                    menuItemReplaceWindow.Visible = SetReplaceWindowVisible(selectedElements, _commandData);
                    menuItemReplaceDoor.Visible = SetReplaceDoorVisible(selectedElements, _commandData);




                    // Curtain-wall replacement and wall exploding each depend on their own
                    // selection test.
                    menuItemReplaceCurtainWallWithWindow.Visible = SetReplaceCurtainWallWithWindow(selectedElements, _commandData);
                    // Explode Wall visibility comes from ExplodeWalls for this selection.
                    menuItemExplodeWall.Visible = ExplodeWalls.SetExplodeWallsMenu(selectedElements, _commandData);


                    //  COMANDI CHE HANNO COME RIFERIMENTO UN ELEMENTO (NON POSSONO ESSARE ASSOCIATI ALLE CATEGORIE)    
                    //solo comandi da elemento (COORDINATE - CALCULATE AREA - CALCOLA QUOTE - REWRITE MARK - FRAMING - SWING DIRECTION)
                    //recupero tutti gli elementi della categoria
                    if (selectedElements.Count == 1)
                        selectedElements = _elementBrowser.GetAllElementsAsElementsForCategory(categoryId.IntegerValue);

                    //set zone
                    menuItemSetZone.Visible = SetMenuItemSetZone(_commandData);
                    
                    //calculate area menuitem visibility
                    menuItemCalculateAreas.Visible = CalculateAreas.SetCalculateAreasMenu2(_elementBrowser.GetAllElements(), _commandData);


                    // A single selected row has been widened to every element of its category, so
                    // this and the following tests judge the whole category; this test sets the
                    // final Calculate Areas visibility.
                    if (CalculateAreas.SetCalculateAreasMenu(selectedElements, _commandData))
                        menuItemCalculateAreas.Visible = true;
                    else
                        menuItemCalculateAreas.Visible = false;



                    // Calculate Elevations and Recalculate Shared Coordinates share one test and
                    // are always shown or hidden together.
                    if (CalculateElevations.SetCalculateElevationsMenu(selectedElements, _commandData))
                    {
                        // Both commands are turned on by the same check.
                        SetCalculateElevationsMenu(true);
                        // Paired with the elevations item above.
                        SetRecalculateSharedCoordinatesMenu(true);
                    }
                    else
                    {
                        // Both commands are turned off together.
                        SetCalculateElevationsMenu(false);
                        // Paired with the elevations item above.
                        SetRecalculateSharedCoordinatesMenu(false);
                    }


                    // Each element-based command decides its own visibility from the possibly
                    // widened element list.
                    menuItemCopyHostElementMark.Visible = CopyHostElementMarkCommand.SetCopyHostElementMarkMenu(selectedElements, _commandData);
                    // Framing location mark visibility from its own test.
                    menuItemSetFramingLocationMark.Visible = SetFramingLocationMark.SetSetFramingLocationMarkMenu(selectedElements, _commandData);
                    // Swing direction visibility from its own test.
                    menuItemSetSwingDirection.Visible = SwingDirection.SwingDirection.SetSetSwingDirectionMenu(selectedElements, _commandData);
                    // Hand/flip orientation needs every element to be a family instance; see the
                    // helper below.
                    SetWriteHandFlipOrientationVisible(selectedElements);
                    // Orientation writing follows OrientationServices' test.
                    menuItemCalculateOrientation.Visible = OrientationServices.SetWriteOrientationMenu(selectedElements, _commandData);

                    //allow or disallow
                    try
                    {
                        // One test drives all five wall-join items, so they appear and disappear
                        // as a group.
                        bool visible = SetAllowDisallowWallJoinsEndMenu(selectedElements, _commandData);
                        // Same flag for each wall-join item.
                        menuItemAllowWallJoinsAtEnd.Visible = visible;
                        // Same flag for each wall-join item.
                        menuItemDisallowWallJoinsAtEnd.Visible = visible;
                        // Same flag for each wall-join item.
                        menuItemAllowWallJoinsAtEndOnlyIntersections.Visible = visible;
                        // Same flag for each wall-join item.
                        menuItemDisallowWallJoinsAtEndOnlyIntersections.Visible = visible;
                        // The parent wall-joins item follows the same flag.
                        menuItemWallJoins.Visible = visible;

                        // Whenever they are visible, the four join commands are enabled.
                        bool enabled = true;
                        // Enabled for every single-category selection.
                        menuItemAllowWallJoinsAtEnd.Enabled = enabled;
                        // Enabled for every single-category selection.
                        menuItemAllowWallJoinsAtEndOnlyIntersections.Enabled = enabled;
                        // Enabled for every single-category selection.
                        menuItemDisallowWallJoinsAtEnd.Enabled = enabled;
                        // Enabled for every single-category selection.
                        menuItemDisallowWallJoinsAtEndOnlyIntersections.Enabled = enabled;
                    }
                    catch
                    { }
                }


            }
            catch (Exception ex)
            {
                // Logged without rethrowing, so opening the menu never fails.
                DebugUtilities.WriteLine(" EnableOrDisableMenuItems(object sender, EventArgs e)  ", ex);
            }

        }

        /// <summary>
        /// Shows Write Hand/Flip Orientation only when the list is non-empty and every element is a
        /// family instance with a category in the active document. E.g. three elements with two
        /// family instances keep it hidden.
        /// </summary>
        private void SetWriteHandFlipOrientationVisible(List<Element> elements)
        {
            // Counts family instances; the item is shown only if this count equals the list size.
            int fiCount = 0;
            foreach (Element element in elements)
            {
                // One element from another document, such as a linked one, hides the item at once.
                if (!DocumentManager.IsActiveUIDocument(_commandData.Application, element.Document))
                {
                    menuItemWriteHandFlipOrientation.Visible = false;
                    return;
                }
                // One uncategorised element also hides the item at once.
                if (element.Category == null)
                {
                    menuItemWriteHandFlipOrientation.Visible = false;
                    return;
                }
                // Only family instances add to the count.
                if (element is FamilyInstance)
                    fiCount++;
            }
            // The fiCount > 0 check keeps the item hidden for an empty list.
            if (fiCount == elements.Count && fiCount > 0)
            {
                menuItemWriteHandFlipOrientation.Visible = true;
                return;
            }
            // Reached when at least one element is not a family instance.
            menuItemWriteHandFlipOrientation.Visible = false;
        }


        /// <summary>
        /// Enables Change Value only for one selected, non-grouping column whose parameter exists
        /// and is writable on every selected element; the item is disabled on any failure.
        /// </summary>
        private void SetChangeValueEnable(List<DataGridViewColumn> selectedColumns, List<Element> selectedElements)
        {
            // Declared outside the try so the catch can disable it.
            ToolStripMenuItem menuItemChangeValue = null;
            try
            {
                // The item is looked up by name in the grid's context menu; the as-cast gives null
                // if it is not a menu item.
                menuItemChangeValue = _elementBrowser.bidBrowser.cmGrid.Items["menuItemChangeValue"] as ToolStripMenuItem;

                //se non ho selezionato una sola colonna disabilito il comando
                if (selectedColumns.Count != 1)
                {
                    FormsUtilities.SetMenuItemEnabled(ref menuItemChangeValue, false);
                    return;
                }

                //se ho selezionato una colonna ma è quella del gruppin disabilita il comando
                string selectedColumnName = selectedColumns[0].Name;
                // Columns used for grouping the grid can't be edited through this command.
                foreach (string groupColumnName in _elementBrowser.bidBrowser._groupFields)
                {
                    if (groupColumnName == selectedColumnName)
                    {
                        FormsUtilities.SetMenuItemEnabled(ref menuItemChangeValue, false);
                        return;
                    }
                }

                // An empty element list passes every check, so the item ends enabled.
                foreach (var item in selectedElements)
                {
                    //recupero il parametro
                    bool paramInstance = false;
                    // Looks the parameter up on the instance or, failing that, the type, by the
                    // selected column's name.
                    Parameter selectedParam = ElementInfoCS.GetParameter_InstanceOrType(item, _elementBrowser.GetSelectedColumns()[0].Name, ref paramInstance);

                    // A missing parameter on any element disables the command.
                    if (selectedParam == null)
                    {
                        FormsUtilities.SetMenuItemEnabled(ref menuItemChangeValue, false);
                        return;
                    }

                    // Any read-only parameter disables the command.
                    if (selectedParam.IsReadOnly)
                    {
                        FormsUtilities.SetMenuItemEnabled(ref menuItemChangeValue, false);
                        return;
                    }

                    // Element-id parameters are editable here only when they hold a material.
                    if (selectedParam.StorageType == StorageType.ElementId && selectedParam.Definition.ParameterType != ParameterType.Material)
                    {
                        FormsUtilities.SetMenuItemEnabled(ref menuItemChangeValue, false);
                        return;
                    }

                }

                // Reached only when every element passed all checks.
                FormsUtilities.SetMenuItemEnabled(ref menuItemChangeValue, true);
            }
            catch (Exception ex)
            {
                // Any exception leaves the command disabled.
                FormsUtilities.SetMenuItemEnabled(ref menuItemChangeValue, false);
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
        }


        /// <summary>
        /// Shows the flat Uniformat and OmniClass readers only when one column is selected and the
        /// first selected cell holds editable text; both items are hidden first and hidden on
        /// errors.
        /// </summary>
        private void SetFlatUniformatAndOmniClassReaderMenuItemVisibility()
        {
            try
            {
                // Both items must exist; otherwise nothing is changed.
                if (menuItemUniformatClassificationFlat != null && menuItemOmniClassClassificationFlat != null)
                {
                    // Hidden by default so that each early exit leaves them hidden.
                    menuItemUniformatClassificationFlat.Visible = false;
                    menuItemOmniClassClassificationFlat.Visible = false;
                                                        
                    // Without selected cells there is no value to write, so they stay hidden.
                    if (_elementBrowser.bidBrowser.dataGridView.SelectedCells.Count > 0)
                    {
                        List<DataGridViewColumn> columns = _elementBrowser.bidBrowser.GetSelectedColumns();

                        // Only a single selected column qualifies.
                        if (columns != null && columns.Count == 1)
                        {
                            // Only the first selected cell is checked for string type and
                            // editability.
                            if(_elementBrowser.bidBrowser.dataGridView.SelectedCells[0].ValueType == typeof(string) && !_elementBrowser.bidBrowser.dataGridView.SelectedCells[0].ReadOnly)
                            {
                                // Both flat readers are shown together.
                                menuItemUniformatClassificationFlat.Visible = true;
                                menuItemOmniClassClassificationFlat.Visible = true;
                            }
                        }
                    }
                }
            }
            catch { }
        }
        

        /// <summary>
        /// Shows the hierarchical Uniformat and OmniClass readers unless the selection is empty or
        /// contains an element whose category can't take bound parameters, then sets the CCS
        /// space-classification items from room, area and space categories.
        /// </summary>
        private void SetUniformatAndOmniClassReaderMenuItemVisibility(List<Element> selectedElements)
        {
            try
            {
                // Both items must exist for this part to run.
                if (menuItemUniformatClassification != null && menuItemOmniClassClassification != null)
                {
                    // Visible by default; any one unsuitable element hides both.
                    menuItemUniformatClassification.Visible = true;
                    menuItemOmniClassClassification.Visible = true;

                    // An empty or null selection hides both readers.
                    if (selectedElements != null && selectedElements.Count > 0)
                    {
                        foreach (Element item in selectedElements)
                        {
                            // Elements without a category don't affect the result.
                            if (item != null && item.Category != null)
                            {
                                //not show for datum views
                                //Levels, Grids, Matchlines, Sections, Detail Item Datum, Reference Plane
                                if (item.Category.Id != null && !item.Category.AllowsBoundParameters)
                                {
                                    // Datum categories such as levels, grids or reference planes
                                    // can't hold the created parameters, so both readers are
                                    // hidden.
                                    menuItemUniformatClassification.Visible = false;
                                    menuItemOmniClassClassification.Visible = false;
                                    // The first such element settles it.
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        // No selection: both readers hidden.
                        menuItemUniformatClassification.Visible = false;
                        menuItemOmniClassClassification.Visible = false;
                    }
                }
            }
            catch
            {
                // On any error both readers are hidden.
                menuItemUniformatClassification.Visible = false;
                menuItemOmniClassClassification.Visible = false;
            }



            // The CCS items are handled only if the space-function item exists.
            if (menuItemCCSSpaceFunctionClassification != null)
            {
                try
                {
                    // Rooms, areas and MEP spaces are the only categories allowed for CCS space
                    // classification.
                    HashSet<int> spaceCategories = new HashSet<int>();
                    spaceCategories.Add((int)BuiltInCategory.OST_Rooms);
                    spaceCategories.Add((int)BuiltInCategory.OST_Areas);
                    spaceCategories.Add((int)BuiltInCategory.OST_MEPSpaces);
                    // Stays true unless some categorised element falls outside the space
                    // categories; an empty list leaves it true.
                    bool visibleCuneco = true;
                    bool isUniformatFamPresent = false;

                    // A null list throws here, and the catch below hides all CCS items.
                    foreach (Element element in selectedElements)
                    {
                        if (element != null && element.Category != null && element.Category.Id != null)
                        {
                            // One element that is not a bound-parameter room, area or space hides
                            // the classification items.
                            if (!element.Category.AllowsBoundParameters || !spaceCategories.Contains(element.Category.Id.IntegerValue))
                            {
                                visibleCuneco = false;
                                break;
                            }
                        }
                    }

                    // A second pass looks for any space element that already carries the CCS space
                    // class code parameter.
                    foreach (Element element in selectedElements)
                    {
                        if (element != null && element.Category != null && element.Category.Id != null)
                        {
                            // Only elements in the space categories that accept bound parameters
                            // are checked.
                            if (element.Category.AllowsBoundParameters && spaceCategories.Contains(element.Category.Id.IntegerValue))
                            {
                                // The parameter is looked up by the name in
                                // GlobalParameters.column_CCSSpaceClassCode.
                                Parameter uniformatPar = element.get_Parameter(GlobalParameters.column_CCSSpaceClassCode);
                                if (uniformatPar != null)
                                {
                                    // One element with the parameter is enough to offer the update
                                    // command.
                                    isUniformatFamPresent = true;
                                    break;
                                }
                            }
                        }
                    }

                    // Both space-function items share the category test.
                    menuItemCCSSpaceFunctionClassification.Visible = visibleCuneco;

                    // This item is optional and set only when it exists.
                    if (menuItemCunecoCCSSpaceFunctionClassification != null)
                        menuItemCunecoCCSSpaceFunctionClassification.Visible = visibleCuneco;

                    // Update is offered only when some space element already has the
                    // classification parameter.
                    if (menuItemCunecoUpdateCCSClassifications != null)
                        menuItemCunecoUpdateCCSClassifications.Visible = isUniformatFamPresent;
                }
                catch
                {
                    // On error every CCS item is hidden.
                    menuItemCCSSpaceFunctionClassification.Visible = false;

                    // Optional item, hidden when present.
                    if (menuItemCunecoCCSSpaceFunctionClassification != null)
                        menuItemCunecoCCSSpaceFunctionClassification.Visible = false;

                    // Optional item, hidden when present.
                    if (menuItemCunecoUpdateCCSClassifications != null)
                        menuItemCunecoUpdateCCSClassifications.Visible = false;
                }
            }
        }

        #endregion





    }
}
