/*
 * Opens a browser of the project's categories and families, narrowed to the categories of the
 * current selection when something is selected, and lets the user drag a family symbol out to
 * place it. Before PromptForFamilyInstancePlacement runs, the caller's transaction is committed,
 * and it is started again afterwards, including after an exception. After each drag placement the
 * dialog is shown again. Any other way of closing the dialog ends the loop.
 */
using System;
using System.Windows.Forms;


using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI.Selection;

using PelreLia.Revit.BID.ExtentionsLC.Common;
using System.Collections.Generic;
using PelreLia.Revit.BID.ExtentionsLC.Forms;

namespace PelreLia.Revit.BID.ExtentionsLC.BID.FamilyBrowser
{
    public class ProjectFamilyBrowser
    {
        public static void ShowProjectFamilyBrowser(ExternalCommandData commandData, Transaction currentTransaction)
        {
            // The loop below acts only when the dialog closes with exitCode "DragDrop" and a
            // non-null selectedFamilySymbolForDrag.
            var categoryBrowserForm = new CategoryBrowserForm(currentTransaction)
            {
                EnableDragDropWithSymbolPlace = true
            };
            categoryBrowserForm.ShowKeepOldDimensionsCheckBox(false);
            categoryBrowserForm.buttonEditFamilySetVisible(true);
            categoryBrowserForm.buttonCloseVisible(true);
            categoryBrowserForm.buttonOkVisible(false);
            // The progress window stays up while categories are collected and the form is
            // initialized, and is hidden just before the dialog is shown.
            Ac.Gui.Forms.Progress.Show(ConfigAppDomain.GetComponentDisplayName(), true);
            Ac.Gui.Forms.Progress.SetComment(Ac.Mui.Localization.GetString("globalCaptionProceedingData"));
            var ids = new HashSet<ElementId>();
            // null means no category restriction; the set is created only when elements are
            // selected.
            HashSet<BuiltInCategory> selectedCategories = null;
            if (commandData != null && commandData.Application.ActiveUIDocument.Selection.Elements.Size > 0)
            {
                selectedCategories = new HashSet<BuiltInCategory>();
                foreach (Element element in commandData.Application.ActiveUIDocument.Selection.Elements)
                {
                    // Elements with no category are skipped.
                    if (element?.Category == null || element.Category.Id == null) continue;
                    try
                    {
                        // The category id's integer is cast directly to BuiltInCategory. The
                        // Contains check keeps one entry per category, so two selected walls add a
                        // single wall category.
                        var categoryToCreate = (BuiltInCategory)element.Category.Id.IntegerValue;
                        if (!selectedCategories.Contains(categoryToCreate))
                            selectedCategories.Add(categoryToCreate);
                    }
                    catch
                    {
                    }
                }
            }
            // ids is filled through the reference and then passed to Initialize.
            CategoryBrowserForm.FillCategories(commandData.Application.ActiveUIDocument.Document, ref ids, selectedCategories, null);
            categoryBrowserForm.Initialize(commandData, ids);
            Ac.Gui.Forms.Progress.Hide();
            categoryBrowserForm.Text = Ac.Mui.Localization.GetString("formProjectFamilyBrowser");
            while (true)
            {
                categoryBrowserForm.ShowDialog();
                if (!string.IsNullOrEmpty(categoryBrowserForm.exitCode) && categoryBrowserForm.exitCode.Equals("DragDrop") && categoryBrowserForm.selectedFamilySymbolForDrag != null)
                {
                    try
                    {
                        // Committing here means the caller's transaction is not open while the
                        // user places instances.
                        if (currentTransaction != null && currentTransaction.GetStatus() == TransactionStatus.Started)
                        {
                            currentTransaction.Commit();
                        }
                        // If this throws, for example when the user cancels placement, the catch
                        // below restarts the transaction that was committed.
                        commandData.Application.ActiveUIDocument.PromptForFamilyInstancePlacement(categoryBrowserForm.selectedFamilySymbolForDrag);

                        // If the transaction is not in the Committed state, the dialog is reopened
                        // without restarting it.
                        if (currentTransaction.GetStatus() != TransactionStatus.Committed) continue;
                        // Restarting returns the caller's transaction to the Started state it had
                        // before the commit above.
                        currentTransaction.Start();
                    }
                    catch
                    {
                        // The transaction is restored after a failure too, but only when it was
                        // actually committed.
                        if (currentTransaction != null && currentTransaction.GetStatus() == TransactionStatus.Committed)
                            currentTransaction.Start();
                    }
                }
                else
                {
                    break;
                }
            }
        }
    }
}
