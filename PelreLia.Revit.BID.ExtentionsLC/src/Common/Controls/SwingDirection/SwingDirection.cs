/*
 * Lets a user pick doors or windows in a grid, then writes a swing-direction or hand/flip text
 * mark into a string parameter of each picked element. SwingDirectionGetDataFromDataGrid turns the
 * grid selection into a category, a parameter name and an element list, all handed back through
 * ref arguments. SetSetSwingDirectionMenu checks that such a list is non-empty, lies in the active
 * UI document and holds only doors and windows. Write then loads the saved settings for that
 * category and parameter, shows the settings dialog, saves the settings, optionally opens a
 * transaction, and passes each element to the per-element writers. A shared progress window is
 * closed before the modal dialog opens and started again after it returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Autodesk.Revit.DB;
using System.Windows.Forms;
using Ac.Mui;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SwingDirection.Config;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SwingDirection.Controllers;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SwingDirection.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SwingDirection
{
    /// <summary>
    /// Holds no state; every member is static.
    /// </summary>
    public class SwingDirection
    {
        #region SwingDirectionGetDataFromDataGrid
        /// <summary>
        /// Reads the category, parameter name and elements from the grid selection
        /// </summary>
        /// <returns>
        /// True if the selection holds doors or windows of one category
        /// </returns>
        public static bool SwingDirectionGetDataFromDataGrid(ref Autodesk.Revit.DB.Category category, ref string parameterName, ref List<Element> elements, ref DataGridView dg, Autodesk.Revit.DB.Document doc)
        {
            // Any exception while reading the selection, such as an Id cell that does not hold an
            // int, is caught below and returns false. The ref arguments keep whatever values they
            // had reached by then.
            try
            {
                // Four selection shapes are tested in this order: one cell, one row or cells on
                // one row, cells in one column, and anything spanning several rows. A single cell
                // also lies on one row and in one column, so it must be handled first.
                if (dg.SelectedCells.Count == 1)
                {
                    bool haveOnlySheets = false;
                    Element element = null;
                    elements = new List<Element>();
                    // The column Name is used as the parameter name, so grid columns must be named
                    // after the Revit parameters they show.
                    parameterName = dg.Columns[dg.SelectedCells[0].ColumnIndex].Name;
                    // The "Id" cell holds the element id as an int, and the element is looked up
                    // in doc by that id.
                    element = ElementInfoCS.GetElement(doc, (int)dg.Rows[dg.SelectedCells[0].RowIndex].Cells["Id"].Value);
                    if (element.Category != null)
                    {
                        category = element.Category;
                    }
                    // Only doors and windows pass. A wall row, for example, returns false here
                    // even though category has already been set through ref.
                    if ((element.Category.Id.IntegerValue != (Convert.ToInt32(BuiltInCategory.OST_Doors))) && (element.Category.Id.IntegerValue != (Convert.ToInt32(BuiltInCategory.OST_Windows))))
                    {
                        // Not a Door column and row
                        return false;
                    }
                    // haveOnlySheets is set when the chosen column cannot take the mark directly,
                    // either because its storage is not a string or because it is read-only. In
                    // that case the parameter name is replaced below by the category's default
                    // text parameter.
                    StorageType instanceStorageType = StorageType.None;
                    if (element != null)
                    {
                        // If the element has no parameter of that name, nothing is added to
                        // elements, but true can still be returned with an empty list.
                        Parameter instance = element.get_Parameter(parameterName);
                        if (instance != null)
                        {
                            if (instance.StorageType != StorageType.String)
                            {
                                haveOnlySheets = true;
                            }
                            if (instanceStorageType == StorageType.None)
                            {
                                instanceStorageType = instance.StorageType;
                            }
                            if ((instance.StorageType != instanceStorageType))
                            {
                                haveOnlySheets = true;
                            }
                            // A read-only element is still added to the list, but the flag is
                            // raised, so the default parameter is used instead of this column.
                            if (instance.IsReadOnly == false)
                            {
                                category = element.Category;
                                elements.Add(element);
                            }
                            else
                            {
                                elements.Add(element);
                                haveOnlySheets = true;
                            }
                        }
                    }
                    if ((category != null))
                    {
                        // If a door cell in a numeric column such as Width is selected, the
                        // storage is not a string, so the caller gets the default text parameter
                        // instead of "Width".
                        if (haveOnlySheets)
                        {
                            //Default value
                            parameterName = InstaceTextParametersGetter.GetTextParameter(doc, category, "BID");
                            return true;
                        }
                        else
                        {
                            return true;
                        }                        
                    }
                    return false;
                }
                else if (dg.SelectedRows.Count == 1 || DataGridViewUtilities.IsSelectedCellsOnSameRow(dg.SelectedCells))
                {
                    Element element = null;
                    elements = new List<Element>();
                    // Only the row of the first selected cell is read, so this branch yields
                    // exactly one element.
                    element = ElementInfoCS.GetElement(doc, (int)dg.Rows[dg.SelectedCells[0].RowIndex].Cells["Id"].Value);
                    if (element.Category != null)
                    {
                        category = element.Category;
                    }
                    if ((element.Category.Id.IntegerValue != (Convert.ToInt32(BuiltInCategory.OST_Doors))) && (element.Category.Id.IntegerValue != (Convert.ToInt32(BuiltInCategory.OST_Windows))))
                    {
                        // Not a Door column and row
                        return false;
                    }
                    elements.Add(element);
                    if ((category != null))
                    {
                        //Default value
                        parameterName = InstaceTextParametersGetter.GetTextParameter(doc, category, "BID");
                        return true;
                    }
                    return false;
                }
                else if (DataGridViewUtilities.IsSelectedCellsOnSameColumn(dg.SelectedCells))
                {
                    Element element = null;
                    bool haveOnlySheets = false;
                    elements = new List<Element>();
                    parameterName = dg.Columns[dg.SelectedCells[0].ColumnIndex].Name;
                    
                    // Yields the rows touched by the selection, giving one element per row.
                    List<DataGridViewRow> rows = DataGridViewUtilities.GetSelectedRows(dg);
                    foreach (DataGridViewRow row in rows)
                    {
                        element = ElementInfoCS.GetElement(doc, (int)row.Cells["Id"].Value);
                        // Validate Category
                        if (element.Category != null)
                        {
                            if (category == null)
                            {
                                category = element.Category;
                            }
                            else if (category.Id != element.Category.Id)
                            {
                                // Not a Door column and row
                                return false;
                            }
                        }
                        if ((element.Category.Id.IntegerValue != (Convert.ToInt32(BuiltInCategory.OST_Doors))) && (element.Category.Id.IntegerValue != (Convert.ToInt32(BuiltInCategory.OST_Windows))))
                        {
                            // Not a Door column and row
                            return false;
                        }
                        // Declared inside the loop, so each element's storage type is compared
                        // only against itself.
                        StorageType instanceStorageType = StorageType.None;
                        if (element != null)
                        {
                            Parameter instance = element.get_Parameter(parameterName);
                            if (instance != null)
                            {
                                if (instance.StorageType != StorageType.String)
                                {
                                    haveOnlySheets = true;
                                }
                                if (instanceStorageType == StorageType.None)
                                {
                                    instanceStorageType = instance.StorageType;
                                }
                                if ((instance.StorageType != instanceStorageType))
                                {
                                    haveOnlySheets = true;
                                }
                                if (instance.IsReadOnly == false)
                                {
                                    category = element.Category;
                                    elements.Add(element);
                                }
                                else
                                {
                                    elements.Add(element);
                                    haveOnlySheets = true;
                                }
                            }
                        }
                    }

                    // As in the single-cell case, one non-string or read-only hit anywhere in the
                    // column switches the whole selection to the default parameter.
                    if ((category != null))
                    {
                        if (haveOnlySheets)
                        {
                            //Default value
                            parameterName = InstaceTextParametersGetter.GetTextParameter(doc, category, "BID");
                            return true;
                        }
                        else
                        {
                            return true;
                        }
                    }
                    return false;
                }
                else if (dg.SelectedRows.Count > 1 || DataGridViewUtilities.IsSelectedCellsOnSameRow(dg.SelectedCells) == false)
                {
                    Element element = null;
                    elements = new List<Element>();

                    List<DataGridViewRow> rows = DataGridViewUtilities.GetSelectedRows(dg);
                    foreach (DataGridViewRow row in rows)
                    {
                        // Validate Category
                        element = ElementInfoCS.GetElement(doc, (int)row.Cells["Id"].Value);
                        if (element.Category != null)
                        {
                            // Elements are added before the category comparison, so after a
                            // mismatch the caller's list still holds the elements read up to that
                            // point.
                            elements.Add(element);
                            if (category == null)
                            {
                                category = element.Category;
                            }
                            else if (category.Id != element.Category.Id)
                            {
                                // Not a Door column and row
                                return false;
                            }
                        }
                        if ((element.Category.Id.IntegerValue != (Convert.ToInt32(BuiltInCategory.OST_Doors))) && (element.Category.Id.IntegerValue != (Convert.ToInt32(BuiltInCategory.OST_Windows))))
                        {
                            // Not a Door column and row
                            return false;
                        }
                    }

                    if ((category != null))
                    {
                        //Default value
                        parameterName = InstaceTextParametersGetter.GetTextParameter(doc, category, "BID");
                        return true;
                    }
                    return false;
                }
                // Not a Door column and row
                return false;
            }
            catch
            {
                return false;
            }
        }
        #endregion

        #region SetSetSwingDirectionMenu
        /// <summary>
        /// Returns true only when the list is non-empty and every element belongs to the active UI
        /// document and has a category. An element from another document, or one with no category,
        /// ends the check at once. An empty list gives counter 0 and so returns false.
        /// </summary>
        public static bool SetSetSwingDirectionMenu(List<Element> elements, Autodesk.Revit.UI.ExternalCommandData commandData)
        {
            int counter = 0;
            foreach (Element element in elements)
            {
                // Returns false as soon as any element belongs to a document other than the one
                // open in the active UI document.
                if (DocumentManager.IsActiveUIDocument(commandData.Application, element.Document) == false)
                {
                    return false;
                }
                if (element.Category == null)
                {
                    return false;
                }
                // This counts windows and doors, the two accepted categories. An element with another
                // category is not rejected here, but it makes the final count fall short of the
                // list size.
                if (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows | element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors)
                {
                    counter = counter + 1; ;
                }
            }
            // For example, three doors and one wall give counter 3 against a count of 4, so the
            // result is false.
            if ((counter == elements.Count) && (counter != 0))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion

        #region Write
        /// <summary>
        /// Shows the swing direction settings dialog and writes the marks to the elements
        /// </summary>
        /// <param name="document">Document</param>
        /// <param name="category">Category</param>
        /// <param name="parameterName">Parameter Name</param>
        /// <param name="elements">if Element List == Null or Count == 0 Selects all Category Elements from document and populates elements with them</param>
        /// <param name="labelMarkLeft"></param>
        /// <param name="labelMarkRight"></param>
        /// <param name="writeHandFlip">if true writes the hand/flip value instead of the swing direction</param>
        /// <param name="formCaption"></param>
        /// <param name="setFormLocationByMouse"></param>
        /// <param name="openTransaction">
        /// if true and a form caption is given, starts and closes the transaction inside the function</param>
        /// <returns></returns>
        public static bool Write(
            Autodesk.Revit.DB.Document document,
            Autodesk.Revit.DB.Category category,
            string parameterName,
            ref List<Element> elements,
            string labelMarkLeft = null,
        string labelMarkRight = null,
        bool writeHandFlip = false,
            string formCaption = null,
            bool setFormLocationByMouse = false,
            bool openTransaction = false)

        {
            // Calling Finish first closes any progress window left open from earlier, so a new one
            // can be started for reading the project.
            FormProgressThread.Finish();
            FormProgressThread.Start(ConfigAppDomain.GetComponentDisplayName());
            FormProgressThread.ProgressStatus(Localization.GetString("messageReadingProject"));

            bool isHostedRun = false;
            // When no elements are passed in, every element of the category is collected and the
            // dialog is told this is a hosted run. Because elements is a ref argument, the caller
            // receives that collected list.
            if (elements == null || elements.Count == 0)
            {
                elements = SortMarkCommon.GetElementsByCategory(document, category);
                isHostedRun = true;
            }
            // A category with no elements at all ends here with a message box and returns false.
            if (elements.Count == 0)
            {
                Microsoft.VisualBasic.Interaction.MsgBox("Elements not found.", Microsoft.VisualBasic.MsgBoxStyle.OkOnly, null);
                return false;
            }

            // Settings are loaded by category name and parameter name, so each pair keeps its own
            // saved configuration.
            SDConfig config = PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SwingDirection.Config.SDConfig.Load(
                category.Name,
                parameterName);
            // The dialog does not require a name for doors, but does for windows and every other
            // category.
            bool nameRequired = (category.Id.IntegerValue != (int)BuiltInCategory.OST_Doors);
            // The progress window is closed before the modal dialog appears and started again only
            // after the dialog returns OK.
            FormProgressThread.Finish();
            // config is passed by ref, so the settings used for saving and writing below are the
            // ones the dialog leaves in place.
            FormSDConfig frmSetSortMark = new FormSDConfig(
            ref config,
            isHostedRun,
            elements.Count,
            nameRequired);

            if (string.IsNullOrEmpty(labelMarkLeft) == false)
            {
                frmSetSortMark.LabelMarkLeft.Text = labelMarkLeft;
            }
            if (string.IsNullOrEmpty(labelMarkRight) == false)
            {
                frmSetSortMark.LabelMarkRight.Text = labelMarkRight;
            }
            if (string.IsNullOrEmpty(formCaption) == false)
            {
                frmSetSortMark.Text = formCaption;
            }
            frmSetSortMark.SetFormLocationByMouse = setFormLocationByMouse;
            frmSetSortMark.ShowDialog();
            // Cancelling or closing the dialog returns false without saving the settings or
            // changing any element.
            if (frmSetSortMark.DialogResult != System.Windows.Forms.DialogResult.OK)
            {
                return false;
            }
            frmSetSortMark.Close();

            FormProgressThread.Start(ConfigAppDomain.GetComponentDisplayName());

            // The settings are saved before writing, so they persist even if writing fails and is
            // rolled back.
            config.Save();
            Transaction transaction = null;
            // A transaction is opened here only when openTransaction is true and a caption is also
            // given, because the caption becomes the transaction name. Otherwise transaction stays
            // null, and the caller must already hold an open transaction, since Revit only allows
            // parameter changes inside one.
            if ((openTransaction) && (string.IsNullOrEmpty(formCaption) == false))
            {
                transaction = TransactionUtilities.Start(document, formCaption);
            }
            try
            {
                FormProgressThread.ProgressStatus(Localization.GetString("messgeUpdatingProject"));
                // writeHandFlip decides whether the swing-direction mark or the hand/flip value is
                // written. Both go into config.ParameterName.
                if (writeHandFlip == false)
                {
                    Write(elements, config);
                }
                else
                {
                    WriteFlip(elements, config);
                }
                TransactionUtilities.Commit(transaction);
            }
            catch
            {
                // On any exception during writing, the transaction is rolled back, the progress
                // window is closed, and the method returns false.
                TransactionUtilities.RollBack(transaction);
                FormProgressThread.Finish();
                return false;
            }
            FormProgressThread.Finish();
            return true;
        }



        /// <summary>
        /// Writes the swing-direction mark to each element in list order.
        /// </summary>
        public static void Write(List<Element> elements, SDConfig config)
        {
            // The progress range is set to elements.Count, and ProgressNext is called once per
            // element, so the bar finishes exactly at the last element.
            FormProgressThread.ProgressInit(elements.Count);
            foreach (Element element in elements)
            {
                FormProgressThread.ProgressNext();
                Write(element, config);
            }
        }

        /// <summary>
        /// Write the hand/flip parameter value for all elements in the list
        /// </summary>
        /// <param name="elements"></param>
        /// <param name="config"></param>
        public static void WriteFlip(List<Element> elements, SDConfig config)
        {
            // The progress bar advances the same way as in Write, one step per element.
            FormProgressThread.ProgressInit(elements.Count);
            foreach (Element element in elements)
            {
                FormProgressThread.ProgressNext();
                WriteFlip(element, config);
            }
        }

        /// <summary>
        /// Writes the swing-direction mark to one element.
        /// </summary>
        public static void Write(Element element, SDConfig config)
        {
            // The element is skipped without notice if the parameter is missing, read-only, or not
            // stored as a string.
            Parameter instance = element.get_Parameter(config.ParameterName);
            if ((instance != null)
                        && (instance.IsReadOnly == false)
                        && (instance.StorageType == StorageType.String))
            {
                // The element is passed using as, which gives null for any element that is not a
                // FamilyInstance.
                string mark = SwingDirectionAnalizer.GetMark(element as FamilyInstance, config);
                instance.Set(mark);
            }
        }

        /// <summary>
        /// Applies the same checks as the per-element Write, but takes the text from GetFlip
        /// instead of GetMark.
        /// </summary>
        public static void WriteFlip(Element element, SDConfig config)
        {
            Parameter instance = element.get_Parameter(config.ParameterName);
            if ((instance != null)
                && (instance.IsReadOnly == false)
                && (instance.StorageType == StorageType.String))
            {
                string mark = SwingDirectionAnalizer.GetFlip(element as FamilyInstance, config);
                instance.Set(mark);
            }
        }
        #endregion



    }
}
