/*
 * Context-menu commands for an element browser grid over a Revit model. One command replaces the
 * type of selected family instances: it saves parameter values, calls ChangeTypeId, then restores
 * them, inside a transaction opened only when the browser's form is modeless. Most other commands
 * follow one sequence: read a category, a parameter name and elements from the grid, ask for a
 * parameter when the grid supplies none, widen a single element to its whole category, write
 * values, then register the parameter and refresh the grid through _elementBrowser. The two
 * Initalize methods build the coordinate and elevation submenus, and they must run before the
 * Set…Menu methods, which dereference the items they create.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Ac.Gui.Forms;
using Ac.Mui;
using Autodesk.Revit.DB.Structure;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2MenuCommands;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SwingDirection;
using PelreLia.Revit.BID.ExtentionsLC.Common.Interfaces;
using PelreLia.Revit.BID.ExtentionsLC.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using Document = Autodesk.Revit.DB.Document;
using Element = Autodesk.Revit.DB.Element;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2.Controllers
{
    public partial class Modify2CommonCommandsCntroller : ElementInfoControlerModify2, IModifyElementsController2
    {
        /// <summary>
        /// Calls RestoreParameterByName on fi for each saved entry in list order. An exception from
        /// one entry is caught and dropped, so the remaining entries are still restored. An empty
        /// list does nothing.
        /// </summary>
        public void RestoreParameters(FamilyInstance fi, List<ParameterInformation> parameters)
        {
            foreach (ParameterInformation p in parameters)
            {
                try
                {
                    p.RestoreParameterByName(fi);
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// The outer try/finally guarantees that a transaction this method started is either
        /// committed or rolled back. The inner catch only logs errors, so control always reaches
        /// the finally block.
        /// </summary>
        private void ReplaceFamilyType()
        {
            // tc stays null when the browser's form is modal or cannot be found. In that case this
            // method neither commits nor rolls back anything.
            Transaction tc = null;
            try
            {
                try
                {
                    System.Windows.Forms.Form frm = null;
                    // If FindForm returns null, reading frm.Modal throws a NullReferenceException.
                    // The empty catch absorbs it, tc stays null, and the command goes on without
                    // its own transaction.
                    try
                    {
                        frm = _elementBrowser.FindForm();
                        // Only a modeless form gets a transaction, and the transaction is named
                        // after the form's title text.
                        if (!frm.Modal)
                        {
                            tc = TransactionUtilities.Start(_document, frm.Text);
                        }
                    }
                    catch { }
                    // The selected column names are passed to SaveParameters below, so the columns
                    // selected in the grid decide which values are captured before the type
                    // change.
                    List<Element> selectedElements = _elementBrowser.GetSelectedElements();
                    List<string> selectedColumnNames = _elementBrowser.GetSelectedColumnsNames();

                    // With nothing selected the method returns early. If a transaction was
                    // started, the finally block sees it still Started and rolls it back, so the
                    // model is left untouched.
                    if (selectedElements.Count == 0)
                    {
                        return;
                    }

                    // Returning here also lands in the finally rollback of the still-started
                    // transaction.
                    if (CheckIfChangeTypeIsAvailable(selectedElements) == false)
                    {
                        return;
                    }

                    // Sets the category browser up as a plain type picker: the keep-old-dimensions
                    // checkbox and the edit-family button are hidden, and the Close and OK buttons
                    // are shown.
                    CategoryBrowserForm cbf = new CategoryBrowserForm(null);
                    cbf.ShowKeepOldDimensionsCheckBox(false);
                    cbf.buttonEditFamilySetVisible(false);
                    cbf.buttonCloseVisible(true);
                    cbf.buttonOkVisible(true);

                    // The candidate types are seeded from the first selected element's category,
                    // while the full selection is handed over as well.
                    cbf.InitializeForTypeChange(_commandData, selectedElements[0].Category.Id, selectedElements);

                    cbf.Text = Localization.GetString("menuItemReplaceElement");

                    // Only OK with a non-null SelectedElementId goes on. Any other outcome leaves
                    // tc Started, and the finally block rolls it back.
                    if (cbf.ShowDialog() == DialogResult.OK)
                    {
                        if (cbf.SelectedElementId != null)
                        {
                            List<ParameterInformation> parms = null;
                            bool bChanged = false;
                            // The progress window is opened lazily. The IsShown test is repeated
                            // on every pass, so it is opened at most once, on the first element.
                            foreach (Element element in selectedElements)
                            {
                                if (Progress.IsShown == false)
                                {
                                    Progress.Show(Localization.GetString("globalCaptionProceedingData"), true);
                                }
                                // IsValidType filters out elements that cannot take the chosen
                                // type. Such elements are skipped without a message and do not set
                                // bChanged.
                                if (element.IsValidType(cbf.SelectedElementId) == true)
                                {
                                    // Elements already of the chosen type are skipped entirely.
                                    // Selecting only such elements therefore leaves bChanged
                                    // false, and the transaction is rolled back.
                                    if ((element as FamilyInstance).Symbol.Id != cbf.SelectedElementId)
                                    {
                                        // Values are captured before ChangeTypeId and written back
                                        // after it. The snapshot must come from the element in its
                                        // old type: swapping the order would save the values as
                                        // they are after the change.
                                        parms = SaveParameters(element as FamilyInstance, selectedColumnNames);
                                        element.ChangeTypeId(cbf.SelectedElementId);
                                        RestoreParameters(element as FamilyInstance, parms);
                                        bChanged = true;
                                    }
                                }
                            }
                            // Progress is hidden before the commit and refresh. The later checks
                            // only hide it if something has shown it again in the meantime.
                            if (Progress.IsShown == true)
                            {
                                Progress.Hide();
                            }

                            // The commit happens only when at least one element really changed.
                            // Otherwise tc stays Started, and the finally block rolls it back.
                            if (bChanged == true)
                            {
                                if (tc != null)
                                {
                                    TransactionUtilities.Commit(tc);
                                }
                                // The grid is refreshed after the commit, and only when something
                                // changed.
                                _elementBrowser.RefreshDataLIGHT("", null, true, false);
                                if (Progress.IsShown == true)
                                {
                                    Progress.Hide();
                                }
                            }
                            else
                            {
                                if (Progress.IsShown == true)
                                {
                                    Progress.Hide();
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception part-way through the loop is logged here. The finally block
                    // then rolls back the open transaction, undoing the type changes already
                    // applied. For example, if the third of five elements throws, the first two
                    // revert as well.
                    DebugUtilities.WriteLine(" ReplaceFamilyType()  ", ex);
                }
            }
            finally
            {
                // The status check keeps the block from rolling back a transaction that was
                // already committed above.
                if ( tc != null && TransactionUtilities.GetStatus(tc) == TransactionStatus.Started)
                {
                    TransactionUtilities.RollBack(tc);
                }
            }
        }

        /// <summary>
        /// Filters the current selection down to Wall instances, keeping selection order. The is
        /// test already guarantees that the cast yields a non-null wall.
        /// </summary>
        public List<Wall> GetSelectwedWalls()
        {

            List<Autodesk.Revit.DB.Element> selectedElements = _elementBrowser.GetSelectedElements();

            List<Wall> walls = new List<Wall>();

            foreach (Element element in selectedElements)
            {
                if (element is Wall)
                {
                    Wall wall = element as Wall;
                    if (wall != null)
                    {
                        walls.Add(wall);
                    }
                }
            }
            return walls;
        }

        /// <summary>
        /// Allows joins at both ends of each selected wall, end index 0 and end index 1. Elements
        /// that are not walls are ignored. No transaction is started in this handler.
        /// </summary>
        public void menuItemAllowWallJoinsAtEnd_Click(object sender, EventArgs e)
        {
            List<Autodesk.Revit.DB.Element> selectedElements = _elementBrowser.GetSelectedElements();

            foreach (Element element in selectedElements)
            {
                if (element is Wall)
                {
                    WallUtils.AllowWallJoinAtEnd(element as Wall, 0);
                    WallUtils.AllowWallJoinAtEnd(element as Wall, 1);
                }
            }
        }

        /// <summary>
        /// Mirror of the allow handler: disallows joins at end 0 and end 1 of every selected wall
        /// and ignores everything else. No transaction is started here either.
        /// </summary>
        public void menuItemDisallowWallJoinsAtEnd_Click(object sender, EventArgs e)
        {
            List<Autodesk.Revit.DB.Element> selectedElements = _elementBrowser.GetSelectedElements();

            foreach (Element element in selectedElements)
            {
                if (element is Wall)
                {
                    WallUtils.DisallowWallJoinAtEnd(element as Wall, 0);
                    WallUtils.DisallowWallJoinAtEnd(element as Wall, 1);
                }
            }
        }

        /// <summary>
        /// Writes a flipped or not-flipped value into a text parameter of the grid's elements. It
        /// uses the shared grid-parameter sequence, wrapped in a catch-all that logs errors.
        /// </summary>
        private void menuItemWriteHandFlipOrientation_Click(object sender, EventArgs e)
        {
            try
            {
                string parameterName = null;
                List<Autodesk.Revit.DB.Element> elements = null;

                DataGridView dataGridView = _elementBrowser.bidBrowser.DataGridView;
                bool emptyMarkParameterName = false;
                Category category = null;
                // Fills the flag, the category, the parameter name and the element list from the
                // grid, restricted to string storage. A false return ends the handler with no
                // change.
                if (CopyHostElementMarkCommand.CopyHostElementMarkGetDataFromDataGridREFACTORED(out emptyMarkParameterName, ref category, ref parameterName, ref elements, ref dataGridView, _commandData.Application.ActiveUIDocument.Document, StorageType.String))
                {
                    // When the grid supplies no usable parameter name, the user is asked for a
                    // text instance parameter of the category.
                    if (emptyMarkParameterName == true)
                    {
                        parameterName = InstaceTextParametersGetter.GetParameter(_commandData.Application.ActiveUIDocument.Document,
                            category,
                              "",
                            Autodesk.Revit.DB.ParameterType.Text,
                              "", 0, 0);
                    }

                    // A blank name, for example from a cancelled prompt, ends the command before
                    // anything is written.
                    if (string.IsNullOrWhiteSpace(parameterName) == true)
                    {
                        return;
                    }

                    // One selected element widens the operation to every element of that category
                    // in the browser. Zero elements is left as is here.
                    if (elements.Count == 1)
                    {
                        elements = _elementBrowser.GetAllElementsAsElementsForCategory(category.Id.IntegerValue);
                    }

                    // Detects modelessness the same way ReplaceFamilyType does. Any failure leaves
                    // modeless false.
                    bool modeless = false;
                    try
                    {
                        modeless = !(_elementBrowser.FindForm().Modal);
                    }
                    catch
                    {

                    }


                    // Passes the two state strings, the menu item's text and the modeless flag to
                    // Write. Elements is passed by ref, so the list registered below is whatever
                    // Write leaves in it. The grid is updated only when Write returns true.
                    if (SwingDirection.SwingDirection.Write(_commandData.Application.ActiveUIDocument.Document, 
                        category,
                        parameterName, ref elements, 
                        "Not Flipped/Mirrored", 
                          "Flipped/Mirrored", 
                          true,
                          menuItemWriteHandFlipOrientation.Text, 
                         true,
                        modeless))
                    {
                        _elementBrowser.AddToAllParametersIfNeeded(parameterName, elements);
                        _elementBrowser.AddToSelectedParameters(parameterName);
                        _elementBrowser.RefreshDataLIGHT(parameterName, null, true, true); 
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and swallowed, and the grid is not refreshed.
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            
        }

        /// <summary>
        /// Stores each element's orientation into a text parameter through the shared grid
        /// sequence. There is no try/catch, so exceptions propagate to the menu's caller. The grid
        /// is updated whether or not any value was written.
        /// </summary>
        private void menuItemCalculateOrientation_Click(object sender, EventArgs e)
        {
            string parameterName = null;
            List<Autodesk.Revit.DB.Element> elements = null;

            DataGridView dataGridView = _elementBrowser.bidBrowser.DataGridView;
            bool emptyMarkParameterName = false;
            Category category = null;
            if (CopyHostElementMarkCommand.CopyHostElementMarkGetDataFromDataGridREFACTORED(out emptyMarkParameterName, ref category, ref parameterName, ref elements, ref dataGridView, _commandData.Application.ActiveUIDocument.Document, StorageType.String))
            {
                if (emptyMarkParameterName == true)
                {
                    parameterName = InstaceTextParametersGetter.GetParameter(_commandData.Application.ActiveUIDocument.Document,
                        category,
                        "",
                        Autodesk.Revit.DB.ParameterType.Text,
                        "", 0, 0);
                }

                if (string.IsNullOrWhiteSpace(parameterName) == true)
                {
                    return;
                }

                // One element widens to the whole category. An empty list simply makes the loop
                // below do nothing.
                if (elements.Count == 1)
                {
                    elements = _elementBrowser.GetAllElementsAsElementsForCategory(category.Id.IntegerValue);
                }

                // SaveElementOrientation is called once per element. There is no overall success
                // flag, so the refresh below always runs.
                foreach (Element element in elements)
                {
                    OrientationServices.SaveElementOrientation(element, parameterName);
                }

                _elementBrowser.AddToAllParametersIfNeeded(parameterName, elements);
                _elementBrowser.AddToSelectedParameters(parameterName);
                _elementBrowser.RefreshDataLIGHT(parameterName, null, true, true); 
            }
        }

        /// <summary>
        /// Writes swing direction into a text parameter. Unlike the other commands, a small
        /// selection becomes a null list, so Write gets no element list at all.
        /// </summary>
        private void menuItemSetSwingDirection_Click(object sender, EventArgs e)
        {
            string parameterName = null;
            List<Autodesk.Revit.DB.Element> elements = null;

            DataGridView dataGridView = _elementBrowser.bidBrowser.DataGridView;
            bool emptyMarkParameterName = false;
            Category category = null;
            if (CopyHostElementMarkCommand.CopyHostElementMarkGetDataFromDataGridREFACTORED(out emptyMarkParameterName, ref category, ref parameterName, ref elements, ref dataGridView, _commandData.Application.ActiveUIDocument.Document, StorageType.String))
            {
                if (emptyMarkParameterName == true)
                {
                    parameterName = InstaceTextParametersGetter.GetParameter(_commandData.Application.ActiveUIDocument.Document,
                        category,
                        "",
                        Autodesk.Revit.DB.ParameterType.Text,
                        "", 0, 0);
                }

                if (string.IsNullOrWhiteSpace(parameterName) == true)
                {
                    return;
                }

                // Both zero and one element map to null. Only a selection of two or more elements
                // is handed to Write as a list.
                if (elements.Count == 0)
                {
                    elements = null;
                }
                else if (elements.Count == 1)
                {
                    elements = null;
                }
                // Elements is passed by ref. If it is still null after a successful Write, the
                // grid update below falls back to every element in the browser, not just the
                // category.
                if (SwingDirection.SwingDirection.Write(_commandData.Application.ActiveUIDocument.Document, category, parameterName, ref elements, null, null, false, null, false, false))
                {
                    if (elements == null)
                    {
                        elements = _elementBrowser.GetAllElementsAsElements();
                    }
                    _elementBrowser.AddToAllParametersIfNeeded(parameterName, elements);
                    _elementBrowser.AddToSelectedParameters(parameterName);
                    _elementBrowser.RefreshDataLIGHT(parameterName, null, true, true);  
                }
            }
        }


        /// <summary>
        /// Builds six coordinate leaf items, each wired to its click handler, under one parent
        /// item. It then inserts the parent into GridContextMenu.Items at index. The dropdown lists
        /// the shared start, middle and end items first, then the project ones.
        /// </summary>
        public void InitalizeCalculateCoordinatesMenuItem(int index)
        {
            menuItemCalculateCoordinatesSharedByStartPoint = new ToolStripMenuItem();
            menuItemCalculateCoordinatesSharedByStartPoint.Name = "menuItemSharedByStartPoint";
            menuItemCalculateCoordinatesSharedByStartPoint.Size = new System.Drawing.Size(203, 22);
            menuItemCalculateCoordinatesSharedByStartPoint.Text = Localization.GetString("menuItemSharedByStartPoint");
            menuItemCalculateCoordinatesSharedByStartPoint.Click += new EventHandler(menuItemCalculateCoordinatesSharedByStartPoint_Click);

            menuItemCalculateCoordinatesSharedByMiddlePoint = new ToolStripMenuItem();
            menuItemCalculateCoordinatesSharedByMiddlePoint.Name = "menuItemSharedByMiddlePoint";
            menuItemCalculateCoordinatesSharedByMiddlePoint.Size = new System.Drawing.Size(203, 22);
            menuItemCalculateCoordinatesSharedByMiddlePoint.Text = Localization.GetString("menuItemSharedByMiddlePoint");
            menuItemCalculateCoordinatesSharedByMiddlePoint.Click += new EventHandler(menuItemCalculateCoordinatesSharedByMiddlePoint_Click);

            menuItemCalculateCoordinatesSharedByEndPoint = new ToolStripMenuItem();
            menuItemCalculateCoordinatesSharedByEndPoint.Name = "menuItemSharedByEndPoint";
            menuItemCalculateCoordinatesSharedByEndPoint.Size = new System.Drawing.Size(203, 22);
            menuItemCalculateCoordinatesSharedByEndPoint.Text = Localization.GetString("menuItemSharedByEndPoint");
            menuItemCalculateCoordinatesSharedByEndPoint.Click += new EventHandler(menuItemCalculateCoordinatesSharedByEndPoint_Click);

            menuItemCalculateCoordinatesProjectByStartPoint = new ToolStripMenuItem();
            menuItemCalculateCoordinatesProjectByStartPoint.Name = "menuItemProjectByStartPoint";
            menuItemCalculateCoordinatesProjectByStartPoint.Size = new System.Drawing.Size(203, 22);
            menuItemCalculateCoordinatesProjectByStartPoint.Text = Localization.GetString("menuItemProjectByStartPoint");
            menuItemCalculateCoordinatesProjectByStartPoint.Click += new EventHandler(menuItemCalculateCoordinatesProjectByStartPoint_Click);

            menuItemCalculateCoordinatesProjectByMiddlePoint = new ToolStripMenuItem();
            menuItemCalculateCoordinatesProjectByMiddlePoint.Name = "menuItemProjectByMiddlePoint";
            menuItemCalculateCoordinatesProjectByMiddlePoint.Size = new System.Drawing.Size(203, 22);
            menuItemCalculateCoordinatesProjectByMiddlePoint.Text = Localization.GetString("menuItemProjectByMiddlePoint");
            menuItemCalculateCoordinatesProjectByMiddlePoint.Click += new EventHandler(menuItemCalculateCoordinatesProjectByMiddlePoint_Click);

            menuItemCalculateCoordinatesProjectByEndPoint = new ToolStripMenuItem();
            menuItemCalculateCoordinatesProjectByEndPoint.Name = "menuItemProjectByEndPoint";
            menuItemCalculateCoordinatesProjectByEndPoint.Size = new System.Drawing.Size(203, 22);
            menuItemCalculateCoordinatesProjectByEndPoint.Text = Localization.GetString("menuItemProjectByEndPoint");
            menuItemCalculateCoordinatesProjectByEndPoint.Click += new EventHandler(menuItemCalculateCoordinatesProjectByEndPoint_Click);

            menuItemCalculateCoordinates = new ToolStripMenuItem();
            menuItemCalculateCoordinates.DropDownItems.AddRange(new ToolStripItem[] {
            menuItemCalculateCoordinatesSharedByStartPoint,
            menuItemCalculateCoordinatesSharedByMiddlePoint,
            menuItemCalculateCoordinatesSharedByEndPoint,
            menuItemCalculateCoordinatesProjectByStartPoint,
            menuItemCalculateCoordinatesProjectByMiddlePoint,
            menuItemCalculateCoordinatesProjectByEndPoint});
            menuItemCalculateCoordinates.Name = "menuItemCalculateCoordinates";
            menuItemCalculateCoordinates.Size = new System.Drawing.Size(203, 22);
            menuItemCalculateCoordinates.Text = Localization.GetString("menuItemCalculateCoordinates");
            // Only the parent is inserted into the context menu. The leaf items are reachable only
            // through its dropdown.
            GridContextMenu.Items.Insert(index, menuItemCalculateCoordinates);

        }

        /// <summary>
        /// Builds four elevation leaf items and their parent, and inserts the parent at index. The
        /// dropdown order (shared top, shared bottom, project top, project bottom) differs from the
        /// order in which the items are created.
        /// </summary>
        public void InitalizeCalculateElevationsMenuItem(int index)
        {
            menuItemCalculateElevationsProjectTop = new ToolStripMenuItem();
            menuItemCalculateElevationsProjectTop.Name = "menuItemCalculateElevationsProjectTop";
            menuItemCalculateElevationsProjectTop.Size = new System.Drawing.Size(203, 22);
            menuItemCalculateElevationsProjectTop.Text = Localization.GetString("menuItemCalculateElevationsProjectTop");
            menuItemCalculateElevationsProjectTop.Click += new EventHandler(menuItemCalculateElevationsProjectTop_Click);

            menuItemCalculateElevationsProjectBottom = new ToolStripMenuItem();
            menuItemCalculateElevationsProjectBottom.Name = "menuItemCalculateElevationsProjectBottom";
            menuItemCalculateElevationsProjectBottom.Size = new System.Drawing.Size(203, 22);
            menuItemCalculateElevationsProjectBottom.Text = Localization.GetString("menuItemCalculateElevationsProjectBottom");
            menuItemCalculateElevationsProjectBottom.Click += new EventHandler(menuItemCalculateElevationsProjectBottom_Click);

            menuItemCalculateElevationsSharedTop = new ToolStripMenuItem();
            menuItemCalculateElevationsSharedTop.Name = "menuItemCalculateElevationsSharedTop";
            menuItemCalculateElevationsSharedTop.Size = new System.Drawing.Size(203, 22);
            menuItemCalculateElevationsSharedTop.Text = Localization.GetString("menuItemCalculateElevationsSharedTop");
            menuItemCalculateElevationsSharedTop.Click += new EventHandler(menuItemCalculateElevationsSharedTop_Click);

            menuItemCalculateElevationsSharedBottom = new ToolStripMenuItem();
            menuItemCalculateElevationsSharedBottom.Name = "menuItemCalculateElevationsSharedBottom";
            menuItemCalculateElevationsSharedBottom.Size = new System.Drawing.Size(203, 22);
            menuItemCalculateElevationsSharedBottom.Text = Localization.GetString("menuItemCalculateElevationsSharedBottom");
            menuItemCalculateElevationsSharedBottom.Click += new EventHandler(menuItemCalculateElevationsSharedBottom_Click);

            menuItemCalculateElevations = new ToolStripMenuItem();
            menuItemCalculateElevations.DropDownItems.AddRange(new ToolStripItem[] {
            menuItemCalculateElevationsSharedTop,
            menuItemCalculateElevationsSharedBottom,
            menuItemCalculateElevationsProjectTop,
            menuItemCalculateElevationsProjectBottom});
            menuItemCalculateElevations.Name = "menuItemCalculateElevations";
            menuItemCalculateElevations.Size = new System.Drawing.Size(203, 22);
            menuItemCalculateElevations.Text = Localization.GetString("menuItemCalculateElevations");
            GridContextMenu.Items.Insert(index, menuItemCalculateElevations);

        }

        /// <summary>
        /// Explodes the selected elements, then replaces the browser's entire element list with
        /// every non-type wall from all documents returned by DocumentManager. This is followed by
        /// a heavy refresh rather than a light one.
        /// </summary>
        private void menuItemExplodeWall_Click(object sender, EventArgs e)
        {
            ExplodeWall.CommandRunner explodeWall = new ExplodeWall.CommandRunner(_commandData);
            List<Element> elements = _elementBrowser.GetSelectedElements();
            explodeWall.Explode(elements);

            List<ElementInfoCS> existingElements = new List<ElementInfoCS>();
            var documents = DocumentManager.GetAllDocuments(_commandData.Application.ActiveUIDocument.Document);
            foreach (Document doc in documents)
            {
                FilteredElementCollector col = new FilteredElementCollector(doc);
                foreach (Element element in col.OfCategory(BuiltInCategory.OST_Walls).WhereElementIsNotElementType())
                {
                    ElementInfoCS ei = new ElementInfoCS(element,true);
                    // Walls from a document whose PathName differs from the active document's are
                    // marked read-only. Only the active document's walls stay editable in the
                    // grid.
                    if (_commandData.Application.ActiveUIDocument.Document.PathName != doc.PathName)
                    {
                        ei.ReadOnly = true;
                    }
                    existingElements.Add(ei);
                }
            }
            _elementBrowser.SetAllElememts(existingElements);
            _elementBrowser.RefreshDataHEAVY(true);
        }

        /// <summary>
        /// Copies host-element marks into a text parameter, with a two-step widening of the element
        /// list.
        /// </summary>
        private void menuItemCopyHostElementMark_Click(object sender, EventArgs e)
        {
            string parameterName = null;
            List<Autodesk.Revit.DB.Element> elements = null;

            DataGridView dataGridView = _elementBrowser.bidBrowser.DataGridView;
            bool emptyMarkParameterName = false;

            Category category = null;
            if (CopyHostElementMarkCommand.CopyHostElementMarkGetDataFromDataGridREFACTORED(out emptyMarkParameterName, ref category, ref parameterName, ref elements, ref dataGridView, _commandData.Application.ActiveUIDocument.Document, StorageType.String))
            {
                if (emptyMarkParameterName == true)
                {
                    parameterName = InstaceTextParametersGetter.GetParameter(_commandData.Application.ActiveUIDocument.Document,
                        category,
                        "",
                        Autodesk.Revit.DB.ParameterType.Text,
                        "", 0, 0);
                }

                if (string.IsNullOrWhiteSpace(parameterName) == true)
                {
                    return;
                }

                // An empty list falls back to the selected elements of the category. If that
                // yields exactly one element, the next test widens it again to the whole category.
                if (elements.Count == 0)
                {
                    elements = _elementBrowser.GetSelectedElementsCategory(category.Id.IntegerValue);
                }

                if (elements.Count == 1)
                {
                    elements = _elementBrowser.GetAllElementsAsElementsForCategory(category.Id.IntegerValue);
                }


                // The parameter is registered and the grid refreshed only when CopyHostElementMark
                // returns true.
                if (CopyHostElementMarkCommand.CopyHostElementMark(parameterName, elements))
                {
                    _elementBrowser.AddToAllParametersIfNeeded(parameterName, elements);
                    _elementBrowser.AddToSelectedParameters(parameterName);
                    _elementBrowser.RefreshDataLIGHT(parameterName, null, true, true); 
                }
            }
        }

        /// <summary>
        /// Shows or hides the coordinate parent item and all six of its leaf items together. This
        /// needs InitalizeCalculateCoordinatesMenuItem to have run first, or the fields are null.
        /// </summary>
        private void SetRecalculateSharedCoordinatesMenu(bool visible)
        {
            menuItemCalculateCoordinates.Visible = visible;
            menuItemCalculateCoordinatesSharedByStartPoint.Visible = visible;
            menuItemCalculateCoordinatesSharedByMiddlePoint.Visible = visible;
            menuItemCalculateCoordinatesSharedByEndPoint.Visible = visible;
            menuItemCalculateCoordinatesProjectByStartPoint.Visible = visible;
            menuItemCalculateCoordinatesProjectByMiddlePoint.Visible = visible;
            menuItemCalculateCoordinatesProjectByEndPoint.Visible = visible;
        }
        /// <summary>
        /// Shows or hides the elevation parent item and all four of its leaf items together. This
        /// needs InitalizeCalculateElevationsMenuItem to have run first.
        /// </summary>
        private void SetCalculateElevationsMenu(bool visible)
        {
            menuItemCalculateElevations.Visible = visible;
            menuItemCalculateElevationsProjectTop.Visible = visible;
            menuItemCalculateElevationsProjectBottom.Visible = visible;
            menuItemCalculateElevationsSharedTop.Visible = visible;
            menuItemCalculateElevationsSharedBottom.Visible = visible;
        }

        /// <summary>
        /// The project-top handler passes code "PT" and the project-bottom handler passes "PB". The
        /// shared handlers below pass "T" and "B".
        /// </summary>
        private void menuItemCalculateElevationsProjectTop_Click(object sender, EventArgs e)
        {
            RecalculateElevations("PT");
        }
        private void menuItemCalculateElevationsProjectBottom_Click(object sender, EventArgs e)
        {
            RecalculateElevations("PB");
        }
        /// <summary>
        /// Virtual, so derived controllers can replace it. It reads a Length-type parameter from
        /// the grid (with an extra true flag) instead of a string one. It then applies the same
        /// widening as the host-mark copy: empty goes to the selected elements of the category, and
        /// one goes to the whole category.
        /// </summary>
        public virtual void RecalculateElevations(string code)
        {
            string parameterName = null;
            List<Autodesk.Revit.DB.Element> elements = null;

            DataGridView dataGridView = _elementBrowser.bidBrowser.DataGridView;
            bool emptyMarkParameterName = false;


            Category category = null;
            if (CopyHostElementMarkCommand.CopyHostElementMarkGetDataFromDataGridREFACTORED(out emptyMarkParameterName, ref category, ref parameterName, ref elements, ref dataGridView, _commandData.Application.ActiveUIDocument.Document, ParameterType.Length, true))
            {
                if (emptyMarkParameterName == true)
                {
                    parameterName = InstaceTextParametersGetter.GetParameter(_commandData.Application.ActiveUIDocument.Document,
                        category,
                        "",
                        ParameterType.Length,
                        "", 0, 0);
                }

                if (string.IsNullOrWhiteSpace(parameterName) == true)
                {
                    return;
                }

                if (elements.Count == 0)
                {
                    elements = _elementBrowser.GetSelectedElementsCategory(category.Id.IntegerValue);
                }
                if (elements.Count == 1)
                {
                    elements = _elementBrowser.GetAllElementsAsElementsForCategory(category.Id.IntegerValue);
                }

                // There is no result check after CalculateElevationss, so the parameter is
                // registered and the grid refreshed every time this point is reached.
                CalculateElevations.CalculateElevationss(code, elements, parameterName, _commandData);
                _elementBrowser.AddToAllParametersIfNeeded(parameterName, elements);
                _elementBrowser.AddToSelectedParameters(parameterName);
                _elementBrowser.RefreshDataLIGHT(parameterName, null, true, true); 
            }
        }

        private void menuItemCalculateElevationsSharedTop_Click(object sender, EventArgs e)
        {
            RecalculateElevations("T");
        }
        private void menuItemCalculateElevationsSharedBottom_Click(object sender, EventArgs e)
        {
            RecalculateElevations("B");
        }
        /// <summary>
        /// Each coordinate handler only forwards its CurveCalculationtype value to
        /// CalculateCoordinates.
        /// </summary>
        private void menuItemCalculateCoordinatesSharedByStartPoint_Click(object sender, EventArgs e)
        {
            CalculateCoordinates(Modify2MenuCommands.CalculateCoordinates.CurveCalculationtype.SharedStartPoint);
        }
        private void menuItemCalculateCoordinatesSharedByMiddlePoint_Click(object sender, EventArgs e)
        {
            CalculateCoordinates(Modify2MenuCommands.CalculateCoordinates.CurveCalculationtype.SharedMiddlePoint);
        }
        private void menuItemCalculateCoordinatesSharedByEndPoint_Click(object sender, EventArgs e)
        {
            CalculateCoordinates(Modify2MenuCommands.CalculateCoordinates.CurveCalculationtype.SharedEndPoint);
        }
        private void menuItemCalculateCoordinatesProjectByStartPoint_Click(object sender, EventArgs e)
        {
            CalculateCoordinates(Modify2MenuCommands.CalculateCoordinates.CurveCalculationtype.ProjectStartPoint);
        }
        private void menuItemCalculateCoordinatesProjectByMiddlePoint_Click(object sender, EventArgs e)
        {
            CalculateCoordinates(Modify2MenuCommands.CalculateCoordinates.CurveCalculationtype.ProjectMiddlePoint);
        }
        private void menuItemCalculateCoordinatesProjectByEndPoint_Click(object sender, EventArgs e)
        {
            CalculateCoordinates(Modify2MenuCommands.CalculateCoordinates.CurveCalculationtype.ProjectEndPoint);
        }

        /// <summary>
        /// The framing location-mark handlers forward start, middle and end LocationMarkType values
        /// to SetFramingLocationMarkClick.
        /// </summary>
        private void menuItemSetFramingLocationMarkStart_Click(object sender, EventArgs e)
        {
            SetFramingLocationMarkClick(StructuralFramingGrids.LocationMarkType.StartLocationMark);
        }
        private void menuItemSetFramingLocationMark_Click(object sender, EventArgs e)
        {
            SetFramingLocationMarkClick(StructuralFramingGrids.LocationMarkType.LocationMark);
        }
        private void menuItemSetFramingLocationMarkEnd_Click(object sender, EventArgs e)
        {
            SetFramingLocationMarkClick(StructuralFramingGrids.LocationMarkType.EndLocationMark);
        }
    }
}
