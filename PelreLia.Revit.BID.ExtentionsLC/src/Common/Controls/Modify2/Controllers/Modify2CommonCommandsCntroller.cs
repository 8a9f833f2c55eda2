/*
 * Writes classification values from a table into Revit elements as shared text parameters, then
 * shows those parameters in the element browser. Both CreateSharedParametersForCCSS overloads
 * follow the same path. They collect the bindable categories of the target elements and build one
 * text parameter definition per data column. They create the parameters inside a subtransaction
 * and ask the user to confirm when new parameters are reported. Then they write the string values,
 * commit, and register and refresh the columns in _elementBrowser. One overload takes rows that
 * pair a DataRow with its element, the other copies one grid row onto every element selected in
 * the browser, and the menu handlers open classification forms through InvokeClassificationForm.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Autodesk.Revit.DB;

using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.Common.Interfaces;


namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2.Controllers
{
    public partial class Modify2CommonCommandsCntroller : ElementInfoControlerModify2, IModifyElementsController2
    {

        /// <summary>
        /// Copies each row's column values onto that row's own element as shared text parameters.
        /// This only happens while the form found under the name MODIFY2_TEST is open. Every row is
        /// expected to share the first row's DataTable, because parameter definitions and the
        /// browser columns come from that table alone.
        /// </summary>
        private void CreateSharedParametersForCCSS(System.Collections.Generic.List<PelreLia.Revit.BID.ExtentionsLC.UniformatClasificationReader.ElementDataRow> elementDataRowList)
        {
            // A null or empty list shows the "no selected elements" error box instead of doing any
            // work.
            if (elementDataRowList != null && elementDataRowList.Count > 0)
            {
                // Collects the distinct categories of the row elements; the parameters created
                // below are bound to exactly this set.
                CategorySet categorySetForSharedParameter = new CategorySet();
                foreach (PelreLia.Revit.BID.ExtentionsLC.UniformatClasificationReader.ElementDataRow rowData in elementDataRowList)
                {
                    // An exception while reading one row's category skips only that row, so one
                    // bad element does not stop the others from being collected.
                    try
                    {
                        // Categories that do not allow bound parameters are left out, and the
                        // Contains check keeps each category in the set once even when many
                        // elements share it.
                        if (rowData != null
                            && rowData.element != null
                            && rowData.element.Category != null
                            && rowData.element.Category.AllowsBoundParameters
                            && !categorySetForSharedParameter.Contains(rowData.element.Category))
                        {
                            categorySetForSharedParameter.Insert(rowData.element.Category);
                        }
                    }
                    catch(System.Exception ex)
                    {
                    }
                }
                // If no element has a bindable category, the method ends here without any message
                // and without touching the document.
                if (categorySetForSharedParameter != null && categorySetForSharedParameter.Size > 0)
                {
                    // When this form is not open, nothing is created or written and no message is
                    // shown.
                    System.Windows.Forms.Form Modify2_Test = PelreLia.Revit.BID.ExtentionsLC.Utilities.FormsUtilities.GetFormOpen("MODIFY2_TEST");
                    if (Modify2_Test != null)
                    {

                        Transaction transaction1 = null;
                        // A non-modal form gets its own outer transaction here. A Revit
                        // SubTransaction needs a transaction that is already open, so in the modal
                        // case the subtransaction depends on one being open already.
                        if (!Modify2_Test.Modal)
                        {
                            transaction1 = new Transaction(_document);
                            transaction1.Start(ConfigAppDomain.GetComponentDisplayName());
                        }

                        // The subtransaction brackets only the parameter creation, so it can be
                        // rolled back on its own when the user cancels at the confirmation dialog.
                        SubTransaction subtransaction1 = new SubTransaction(_document);
                        subtransaction1.Start();
                        try
                        {

                            // Keyed by column name, so assigning to the same key again replaces
                            // the earlier definition rather than adding a duplicate.
                            Dictionary<string, PelreLia.Revit.BID.ExtentionsLC.Utilities.SharedParameters.Definition> pDefinition = new
                                Dictionary<string, Utilities.SharedParameters.Definition>();

                            // Columns come from the first row's table. If that row or its dataRow
                            // is null, the exception goes to the outer catch, which rolls both
                            // transactions back.
                            foreach (System.Data.DataColumn col in elementDataRowList[0].dataRow.Table.Columns)
                            {
                                // The GUID and ID columns are bookkeeping columns and never become
                                // parameters; the same pair is skipped when writing values and
                                // when registering browser columns.
                                if (!col.ColumnName.Equals(PelreLia.Revit.BID.ExtentionsLC.UniformatClasificationReader.GlobalParameters.column_GUID)
                                    && !col.ColumnName.Equals(PelreLia.Revit.BID.ExtentionsLC.UniformatClasificationReader.GlobalParameters.column_ID))
                                {
                                    // All definitions are text parameters in PG_DATA bound to the
                                    // same category set. The three CCS description columns differ
                                    // from the rest only by passing false instead of true as the
                                    // first boolean flag.
                                    if (col.ColumnName.Equals(PelreLia.Revit.BID.ExtentionsLC.UniformatClasificationReader.GlobalParameters.column_CCSClassCodeAndDescription)
                                        || col.ColumnName.Equals(PelreLia.Revit.BID.ExtentionsLC.UniformatClasificationReader.GlobalParameters.column_CCSSubClassCodeAndDescription)
                                        || col.ColumnName.Equals(PelreLia.Revit.BID.ExtentionsLC.UniformatClasificationReader.GlobalParameters.column_CCSSpaceMainClassDescription)
                                        )
                                    {
                                        // Example: a table with columns GUID, ID, a CCS class
                                        // column and one other column yields two definitions, the
                                        // CCS one with the flag false and the other with it true.
                                        pDefinition[col.ColumnName] = new PelreLia.Revit.BID.ExtentionsLC.Utilities.SharedParameters.Definition(col.ColumnName, ParameterType.Text,
                                                                                                                                                categorySetForSharedParameter,
                                                                                                                                                BuiltInParameterGroup.PG_DATA,
                                                                                                                                                false,
                                                                                                                                                false);
                                    }
                                    else
                                    {
                                        pDefinition[col.ColumnName] = new PelreLia.Revit.BID.ExtentionsLC.Utilities.SharedParameters.Definition(col.ColumnName, ParameterType.Text,
                                                                                                                                                categorySetForSharedParameter,
                                                                                                                                                BuiltInParameterGroup.PG_DATA,
                                                                                                                                                true,
                                                                                                                                                false);
                                    }

                                }
                            }


                            // The parameters are created in the active UI document, using the
                            // fixed file name and the component display name as arguments
                            // alongside the definitions.
                            PelreLia.Revit.BID.ExtentionsLC.Utilities.SharedParameters.CreateSharedParametersNew(_commandData.Application.ActiveUIDocument.Document,
                                                                                                    "C_S_P.txt",
                                                                                                    ConfigAppDomain.GetComponentDisplayName(),
                                                                                                    pDefinition,
                                                                                                    false,
                                                                                                    true,
                                                                                                    false);

                            // These static values are read after the call, so they describe what
                            // that call just reported as created and as already existing.
                            string DisplayMessage = PelreLia.Revit.BID.ExtentionsLC.Utilities.SharedParameters.CreatedParameters;
                            string DisplayMessageRedundant = PelreLia.Revit.BID.ExtentionsLC.Utilities.SharedParameters.ExistingParameters;

                            string displayMessage = string.Empty;
                            bool displayMessageRequired = false;
                            // When nothing new was reported, a " - " placeholder fills the message
                            // and the flag marks that the confirmation dialog is to be skipped.
                            if (string.IsNullOrEmpty(DisplayMessage))
                            {
                                DisplayMessage += " - \n";
                                displayMessageRequired = true;
                            }
                            // The localized template receives the list of created parameters (or
                            // the placeholder) as its first format argument.
                            displayMessage += string.Format(Ac.Mui.Localization.GetString("messageSharedParametersCreatedNew"), DisplayMessage);

                            bool commitTransactions = true;
                            // The OK/Cancel dialog appears only when parameters were reported as
                            // created. If none were, commitTransactions stays true and the values
                            // are written without asking.
                            if (!string.IsNullOrEmpty(displayMessage) && !displayMessageRequired)
                            {
                                if (MessageBox.Show(displayMessage, ConfigAppDomain.GetComponentName(), MessageBoxButtons.OKCancel, MessageBoxIcon.Information) != DialogResult.OK)
                                {
                                    commitTransactions = false;
                                }
                            }

                            // Cancel rolls back the parameter creation and, for a non-modal form,
                            // the outer transaction too. No values are written, and the column
                            // width refresh at the end is skipped by the early return.
                            if (!commitTransactions)
                            {
                                subtransaction1.RollBack();
                                if (!Modify2_Test.Modal && transaction1 != null && transaction1.GetStatus() == TransactionStatus.Started)
                                {
                                    transaction1.RollBack();
                                }
                                return;
                            }
                            else
                            {

                                // The subtransaction is committed before the values are written,
                                // so the writes below fall only under the outer transaction, not
                                // under the subtransaction.
                                subtransaction1.Commit();

                                // Gathers each written column name once, in first-seen order, for
                                // the browser refresh at the end.
                                List<string> CategoryAndQTOArgumentsNamesFlat = new List<string>();

                                // Each row writes only onto its own element, so different rows can
                                // carry different values.
                                foreach (PelreLia.Revit.BID.ExtentionsLC.UniformatClasificationReader.ElementDataRow rowData in elementDataRowList)
                                {
                                    //write values
                                    foreach (System.Data.DataColumn contentColumn in rowData.dataRow.Table.Columns)
                                    {
                                        // An exception for one column, for example a null element,
                                        // is caught inside the loop, so only that value is skipped
                                        // and the others are still written.
                                        if (!contentColumn.ColumnName.Equals(PelreLia.Revit.BID.ExtentionsLC.UniformatClasificationReader.GlobalParameters.column_GUID)
                                            && !contentColumn.ColumnName.Equals(PelreLia.Revit.BID.ExtentionsLC.UniformatClasificationReader.GlobalParameters.column_ID))
                                        {
                                            try
                                            {
                                                if (!CategoryAndQTOArgumentsNamesFlat.Contains(contentColumn.ColumnName))
                                                {
                                                    CategoryAndQTOArgumentsNamesFlat.Add(contentColumn.ColumnName);
                                                }

                                                // The parameter is looked up by the column name.
                                                // Values are written only when a parameter of that
                                                // name exists and stores a string, so non-text
                                                // parameters are left alone.
                                                Parameter param = rowData.element.get_Parameter(contentColumn.ColumnName);
                                                if (param != null && param.StorageType == StorageType.String)
                                                {

                                                    // A DBNull cell converts to an empty string, so
                                                    // missing values clear the parameter instead of
                                                    // leaving an older value in place.
                                                    if (!string.IsNullOrEmpty(rowData.dataRow[contentColumn].ToString()))
                                                    {
                                                        param.Set(rowData.dataRow[contentColumn].ToString());
                                                    }
                                                    else
                                                    {
                                                        param.Set("");
                                                    }
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                            }
                                        }
                                    }
                                }


                                // The outer transaction is committed only if it was started here
                                // and is still open. In the modal case, committing is left to
                                // whoever owns the open transaction.
                                if (!Modify2_Test.Modal && transaction1 != null && transaction1.GetStatus() == TransactionStatus.Started)
                                {
                                    transaction1.Commit();
                                }

                                // Rows with a null element are dropped, so the browser receives
                                // only real elements.
                                List<Element> elementsList = new List<Element>();

                                foreach (PelreLia.Revit.BID.ExtentionsLC.UniformatClasificationReader.ElementDataRow rowData in elementDataRowList)
                                {
                                    if (rowData != null && rowData.element != null)
                                    {
                                        elementsList.Add(rowData.element);
                                    }
                                }


                                // Each data column, apart from GUID and ID, is added to the
                                // browser's known and selected parameters. A failure for one
                                // column is logged and the loop goes on.
                                foreach (System.Data.DataColumn dataGridViewColumn in elementDataRowList[0].dataRow.Table.Columns)
                                {
                                    if (!dataGridViewColumn.ColumnName.Equals(PelreLia.Revit.BID.ExtentionsLC.UniformatClasificationReader.GlobalParameters.column_GUID)
                                        && !dataGridViewColumn.ColumnName.Equals(PelreLia.Revit.BID.ExtentionsLC.UniformatClasificationReader.GlobalParameters.column_ID))
                                    {
                                        try
                                        {
                                            _elementBrowser.AddToAllParametersIfNeeded(dataGridViewColumn.ColumnName, elementsList);
                                            _elementBrowser.AddToSelectedParameters(dataGridViewColumn.ColumnName);
                                        }
                                        catch (System.Exception ex)
                                        {
                                            PelreLia.Revit.BID.ExtentionsLC.Utilities.DebugUtilities.WriteLine("CCSS Classification - shared parameters bidbrowser refresh error", ex);
                                        }
                                    }
                                }
                                try
                                {
                                    // Refreshes the browser for just the written column names
                                    // collected above.
                                    _elementBrowser.RefreshDataLIGHT("", CategoryAndQTOArgumentsNamesFlat, false, true);
                                }
                                catch (System.Exception ex)
                                {
                                    PelreLia.Revit.BID.ExtentionsLC.Utilities.DebugUtilities.WriteLine("CCSS Classification - shared parameters elementbrowser refresh error", ex);
                                }

                            }
                        }
                        catch (System.Exception ex)
                        {
                            // After the subtransaction has been committed its status is no longer
                            // Started, so a failure later on rolls back only the outer
                            // transaction.
                            if (subtransaction1 != null && subtransaction1.GetStatus() == TransactionStatus.Started)
                            {
                                subtransaction1.RollBack();
                            }
                            // The outer transaction is rolled back only when it was opened here,
                            // so a transaction owned elsewhere in the modal case is left
                            // untouched.
                            if (!Modify2_Test.Modal && transaction1 != null && transaction1.GetStatus() == TransactionStatus.Started)
                            {
                                transaction1.RollBack();
                            }
                            PelreLia.Revit.BID.ExtentionsLC.Utilities.DebugUtilities.WriteLine("CCSS Classification - shared parameters creation error", ex);
                        }

                        // Column widths are refreshed on both the success path and the failure
                        // path, since only the cancel path returns early.
                        PelreLia.Revit.BID.ExtentionsLC.Utilities.DataGridViewUtilities.SetAutoColumnWidths(_elementBrowser.bidBrowser.dataGridView);
                    }
                }
            }
            else
            {

                // Reached only for a null or empty list, not when categories or the form are
                // missing.
                System.Windows.Forms.MessageBox.Show(Ac.Mui.Localization.GetString("messageNoSelectedElementsInTable"),
                                                     ConfigAppDomain.GetComponentName(),
                                                     System.Windows.Forms.MessageBoxButtons.OK,
                                                     System.Windows.Forms.MessageBoxIcon.Error);
            }
        }


        /// <summary>
        /// Applies the values of one grid row to every element currently selected in the element
        /// browser. Parameter names come from the row's visible columns instead of from a
        /// DataTable, and the transaction, confirmation and refresh steps match the row-list
        /// overload.
        /// </summary>
        private void CreateSharedParametersForCCSS(System.Windows.Forms.DataGridViewRow dataGridViewRow)
        {
            // The selection is read once here and used for the categories, the value writes and
            // the browser registration, so all three act on the same set of elements.
            System.Collections.Generic.List<Element> selectedElements = _elementBrowser.GetSelectedElements();
            // A null or empty selection shows the same error box as the row-list overload does for
            // an empty list.
            if (selectedElements != null && selectedElements.Count > 0)
            {

                CategorySet categorySetForSharedParameter = new CategorySet();
                foreach (Element selectedElement in selectedElements)
                {
                    try
                    {
                        // Null elements, elements without a category and categories that do not
                        // allow bound parameters are skipped, and each category enters the set at
                        // most once.
                        if (selectedElement != null
                            && selectedElement.Category != null
                            && selectedElement.Category.AllowsBoundParameters
                            && !categorySetForSharedParameter.Contains(selectedElement.Category))
                        {
                            categorySetForSharedParameter.Insert(selectedElement.Category);
                        }
                    }
                    catch
                    {
                    }
                }
                if (categorySetForSharedParameter != null && categorySetForSharedParameter.Size > 0)
                {


                    // Without the MODIFY2_TEST form open, the method returns with no message and
                    // no changes.
                    System.Windows.Forms.Form Modify2_Test = PelreLia.Revit.BID.ExtentionsLC.Utilities.FormsUtilities.GetFormOpen("MODIFY2_TEST");
                    if (Modify2_Test != null)
                    {

                        Transaction transaction1 = null;
                        // Only a non-modal form gets an outer transaction here. In the modal case
                        // the subtransaction below needs an already open transaction.
                        if (!Modify2_Test.Modal)
                        {
                            transaction1 = new Transaction(_document);
                            transaction1.Start(ConfigAppDomain.GetComponentDisplayName());
                        }

                        SubTransaction subtransaction1 = new SubTransaction(_document);
                        subtransaction1.Start();
                        try
                        {

                            Dictionary<string, PelreLia.Revit.BID.ExtentionsLC.Utilities.SharedParameters.Definition> pDefinition = new
                                Dictionary<string, Utilities.SharedParameters.Definition>();

                            // Only visible columns other than ID become parameters. Unlike the
                            // row-list overload, the GUID column is not excluded here by name.
                            foreach (System.Windows.Forms.DataGridViewCell cell in dataGridViewRow.Cells)
                            {
                                if (cell.OwningColumn.Visible && !cell.OwningColumn.Name.Equals(PelreLia.Revit.BID.ExtentionsLC.UniformatClasificationReader.GlobalParameters.column_ID))
                                {
                                    // The three CCS description columns get the false flag, and
                                    // all other columns get true, as in the row-list overload.
                                    if (cell.OwningColumn.Name.Equals(PelreLia.Revit.BID.ExtentionsLC.UniformatClasificationReader.GlobalParameters.column_CCSClassCodeAndDescription)
                                        || cell.OwningColumn.Name.Equals(PelreLia.Revit.BID.ExtentionsLC.UniformatClasificationReader.GlobalParameters.column_CCSSubClassCodeAndDescription)
                                        || cell.OwningColumn.Name.Equals(PelreLia.Revit.BID.ExtentionsLC.UniformatClasificationReader.GlobalParameters.column_CCSSpaceMainClassDescription)
                                        )
                                    {
                                        pDefinition[cell.OwningColumn.Name] = new PelreLia.Revit.BID.ExtentionsLC.Utilities.SharedParameters.Definition(cell.OwningColumn.Name, ParameterType.Text,
                                                                                                                                                categorySetForSharedParameter,
                                                                                                                                                BuiltInParameterGroup.PG_DATA,
                                                                                                                                                false,
                                                                                                                                                false);
                                    }
                                    else
                                    {
                                        pDefinition[cell.OwningColumn.Name] = new PelreLia.Revit.BID.ExtentionsLC.Utilities.SharedParameters.Definition(cell.OwningColumn.Name, ParameterType.Text,
                                                                                                                                                categorySetForSharedParameter,
                                                                                                                                                BuiltInParameterGroup.PG_DATA,
                                                                                                                                                true,
                                                                                                                                                false);
                                    }

                                }
                            }


                            // Called with the same arguments as in the row-list overload, so both
                            // paths create parameters the same way.
                            PelreLia.Revit.BID.ExtentionsLC.Utilities.SharedParameters.CreateSharedParametersNew(_commandData.Application.ActiveUIDocument.Document,
                                                                                                    "C_S_P.txt",
                                                                                                    ConfigAppDomain.GetComponentDisplayName(),
                                                                                                    pDefinition,
                                                                                                    false,
                                                                                                    true,
                                                                                                    false);

                            string DisplayMessage = PelreLia.Revit.BID.ExtentionsLC.Utilities.SharedParameters.CreatedParameters;
                            string DisplayMessageRedundant = PelreLia.Revit.BID.ExtentionsLC.Utilities.SharedParameters.ExistingParameters;

                            string displayMessage = string.Empty;
                            bool displayMessageRequired = false;
                            // An empty created-parameters report sets the flag, which later skips
                            // the confirmation dialog.
                            if (string.IsNullOrEmpty(DisplayMessage))
                            {
                                DisplayMessage += " - \n";
                                displayMessageRequired = true;
                            }
                            displayMessage += string.Format(Ac.Mui.Localization.GetString("messageSharedParametersCreatedNew"), DisplayMessage);

                            bool commitTransactions = true;
                            // The dialog is shown only when new parameters were reported, and any
                            // answer other than OK cancels.
                            if (!string.IsNullOrEmpty(displayMessage) && !displayMessageRequired)
                            {
                                if (MessageBox.Show(displayMessage, ConfigAppDomain.GetComponentName(), MessageBoxButtons.OKCancel, MessageBoxIcon.Information) != DialogResult.OK)
                                {
                                    commitTransactions = false;
                                }
                            }

                            // On cancel, the parameter creation and any outer transaction opened
                            // here are rolled back before returning.
                            if (!commitTransactions)
                            {
                                subtransaction1.RollBack();
                                if (!Modify2_Test.Modal && transaction1 != null && transaction1.GetStatus() == TransactionStatus.Started)
                                {
                                    transaction1.RollBack();
                                }
                                return;
                            }
                            else
                            {

                                // Committing here keeps the created parameters. The value writes
                                // that follow are covered only by the outer transaction.
                                subtransaction1.Commit();

                                List<string> CategoryAndQTOArgumentsNamesFlat = new List<string>();

                                // Every selected element receives the same values from the single
                                // grid row, so for example three selected walls all get the same
                                // class text.
                                foreach (Autodesk.Revit.DB.Element element in selectedElements)
                                {
                                    //write values
                                    foreach (System.Windows.Forms.DataGridViewCell cell in dataGridViewRow.Cells)
                                    {
                                        if (cell.OwningColumn.Visible && !cell.OwningColumn.Name.Equals(PelreLia.Revit.BID.ExtentionsLC.UniformatClasificationReader.GlobalParameters.column_ID))
                                        {
                                            try
                                            {
                                                // The name list stays free of duplicates even though
                                                // the cells are visited once per element.
                                                if (!CategoryAndQTOArgumentsNamesFlat.Contains(cell.OwningColumn.Name))
                                                {
                                                    CategoryAndQTOArgumentsNamesFlat.Add(cell.OwningColumn.Name);
                                                }

                                                // Only existing string parameters of the same name
                                                // are written, and others are left unchanged.
                                                Parameter param = element.get_Parameter(cell.OwningColumn.Name);
                                                if (param != null && param.StorageType == StorageType.String)
                                                {

                                                    // A null cell value throws on ToString, and the
                                                    // catch below leaves just that parameter unchanged.
                                                    // An empty string clears the parameter.
                                                    if (!string.IsNullOrEmpty(cell.Value.ToString()))
                                                    {
                                                        param.Set(cell.Value.ToString());
                                                    }
                                                    else
                                                    {
                                                        param.Set("");
                                                    }
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                            }
                                        }
                                    }
                                }


                                // Commits the outer transaction only when it was started here and
                                // is still open.
                                if (!Modify2_Test.Modal && transaction1 != null && transaction1.GetStatus() == TransactionStatus.Started)
                                {
                                    transaction1.Commit();
                                }

                                // The visible non-ID columns are registered in the browser for the
                                // selected elements, with errors logged for each column.
                                foreach (System.Windows.Forms.DataGridViewCell cell in dataGridViewRow.Cells)
                                {
                                    if (cell.OwningColumn.Visible && !cell.OwningColumn.Name.Equals(PelreLia.Revit.BID.ExtentionsLC.UniformatClasificationReader.GlobalParameters.column_ID))
                                    {
                                        try
                                        {
                                            _elementBrowser.AddToAllParametersIfNeeded(cell.OwningColumn.Name, selectedElements);
                                            _elementBrowser.AddToSelectedParameters(cell.OwningColumn.Name);
                                        }
                                        catch (System.Exception ex)
                                        {
                                            PelreLia.Revit.BID.ExtentionsLC.Utilities.DebugUtilities.WriteLine("CCSS Classification - shared parameters bidbrowser refresh error", ex);
                                        }
                                    }
                                }
                                try
                                {
                                    // Refreshes the browser limited to the column names that were
                                    // written.
                                    _elementBrowser.RefreshDataLIGHT("", CategoryAndQTOArgumentsNamesFlat, false, true);
                                }
                                catch (System.Exception ex)
                                {
                                    PelreLia.Revit.BID.ExtentionsLC.Utilities.DebugUtilities.WriteLine("CCSS Classification - shared parameters elementbrowser refresh error", ex);
                                }

                            }
                        }
                        catch (System.Exception ex)
                        {
                            // Rolls back whichever of the two transactions is still open, then
                            // logs the error.
                            if (subtransaction1 != null && subtransaction1.GetStatus() == TransactionStatus.Started)
                            {
                                subtransaction1.RollBack();
                            }
                            if (!Modify2_Test.Modal && transaction1 != null && transaction1.GetStatus() == TransactionStatus.Started)
                            {
                                transaction1.RollBack();
                            }
                            PelreLia.Revit.BID.ExtentionsLC.Utilities.DebugUtilities.WriteLine("CCSS Classification - shared parameters creation error", ex);
                        }

                        // Runs after success or failure, but not after a cancel, which has already
                        // returned.
                        PelreLia.Revit.BID.ExtentionsLC.Utilities.DataGridViewUtilities.SetAutoColumnWidths(_elementBrowser.bidBrowser.dataGridView);
                    }
                }
            }
            else
            {

                System.Windows.Forms.MessageBox.Show(Ac.Mui.Localization.GetString("messageNoSelectedElementsInTable"),
                                                     ConfigAppDomain.GetComponentName(),
                                                     System.Windows.Forms.MessageBoxButtons.OK,
                                                     System.Windows.Forms.MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Opens the OmniClass classification with a title caption, passing false and then true as
        /// the two boolean arguments.
        /// </summary>
        private void menuItemOmniClassClassification_Click(object sender, EventArgs e)
        {
            InvokeClassificationForm(PelreLia.Revit.BID.ExtentionsLC.UniformatClasificationReader.GlobalParameters.File_omniClassClassification,
                                     Ac.Mui.Localization.GetString("menuItemOmniClassClassification"),
                                     false,
                                     Ac.Mui.Localization.GetString("globalCaptionOmniTitle"),
                                     true);
        }

        /// <summary>
        /// The flat variant uses the same OmniClass file but passes true, an empty title and false,
        /// the opposite booleans of the handler above.
        /// </summary>
        private void menuItemOmniClassClassificationFlat_Click(object sender, EventArgs e)
        {
            InvokeClassificationForm(PelreLia.Revit.BID.ExtentionsLC.UniformatClasificationReader.GlobalParameters.File_omniClassClassification,
                                     Ac.Mui.Localization.GetString("menuItemOmniClassClassificationFlat"),
                                     true,
                                     "",
                                     false);
        }

        /// <summary>
        /// Opens the Uniformat classification with a localized title, using the same argument
        /// pattern as the non-flat OmniClass handler.
        /// </summary>
        private void menuItemUniformatClassification_Click(object sender, EventArgs e)
        {
            InvokeClassificationForm(PelreLia.Revit.BID.ExtentionsLC.UniformatClasificationReader.GlobalParameters.File_uniformatClassification,
                                     Ac.Mui.Localization.GetString("menuItemUniformatClassification"),
                                     false,
                                     Ac.Mui.Localization.GetString("globalCaptionUniTitle"),
                                     true);
        }

        /// <summary>
        /// The flat Uniformat variant passes true, an empty title and false, the same pattern as
        /// the flat OmniClass handler.
        /// </summary>
        private void menuItemUniformatClassificationFlat_Click(object sender, EventArgs e)
        {
            InvokeClassificationForm(PelreLia.Revit.BID.ExtentionsLC.UniformatClasificationReader.GlobalParameters.File_uniformatClassification,
                                     Ac.Mui.Localization.GetString("menuItemUniformatClassificationFlat"),
                                     true,
                                     "",
                                     false);

        }
    }
}
