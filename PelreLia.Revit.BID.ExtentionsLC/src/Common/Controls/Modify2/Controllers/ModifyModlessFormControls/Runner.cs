/*
 * Opens Revit's modeless element-editing form and keeps it alive across Revit idle cycles. The
 * public entry points build sort/filter and multi-configuration controllers. They then hand off to
 * the private ModifyElementsModless, which configures a new form, calls ShowDialogModless and
 * subscribes revitApp_Idling. The form is not shown at once: on a later idle tick the handler
 * shows it if CanShowForm is set and registers an updater bound to it. Once the form is hidden and
 * CanShowForm is false, the handler drops the form, unsubscribes itself and unregisters the
 * updater. Set enableMultipleCategories, CheckForScheduleColumns and LoadOptions before calling an
 * entry point, because the form is built from them.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsLC.BID.Controllers;
using PelreLia.Revit.BID.ExtentionsLC.Common.Enums;
using PelreLia.Revit.BID.ExtentionsLC.Migrate2013;
using PelreLia.Revit.BID.ExtentionsLC.Migrate2013.Schedules;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Architecture;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2.Controllers.ModifyModlessFormControls
{
    public class Runner
    {
        /// <summary>
        /// Replaced by a new form on each run, and set to null by the idle handler when the form is
        /// torn down.
        /// </summary>
        public MODIFY2_TEST modifyFormModless;
        /// <summary>
        /// When false, a selection spanning several categories cancels the run, category picking is
        /// disabled and the browser is single-select.
        /// </summary>
        public bool enableMultipleCategories = false;
        /// <summary>
        /// When true, the form is widened by 75 pixels and passed this flag. Only the public
        /// overload without a category also wires a SchedulableFieldColorController refresh into
        /// the configuration controller.
        /// </summary>
        public bool CheckForScheduleColumns = false;
        public Modify2LoadOptions LoadOptions;

        ExternalCommandData commandData;
        string transactionName;

        /// <summary>
        /// Empty callback handed to SchedulableFieldColorController, so checkbox changes trigger
        /// nothing here.
        /// </summary>
        public void OnSchedulableFieldColorCheckBoxChanged(bool isChecked)
        {
        }

        /// <summary>
        /// commandData supplies the selection, the application and the add-in id for every run;
        /// transactionName becomes the form caption.
        /// </summary>
        public Runner(ExternalCommandData commandData, string transactionName)
        {
            this.commandData = commandData;
            this.transactionName = transactionName;
        }

        /// <summary>
        /// Limits the form to one built-in category and replaces any sort/filter controller already
        /// on controllerMC. With hideDeleteChangeCalculateMenuItems set, it also hides the
        /// delete-rows, change-value and calculate-value menu items.
        /// </summary>
        public Autodesk.Revit.UI.Result ModifyElementsModlessBIMView(MultiConfigurationController2 controllerMC, ElementInfoControlerModify2 menuController,
            string libraryPath, BuiltInCategory builtinCat, bool hideDeleteChangeCalculateMenuItems)
        {
            SortFilterController2 sortFilterController = new SortFilterController2("BID_MEMC02\\_SFS");
            controllerMC.SortFilterController = sortFilterController;

            // A non-empty current selection makes the sort/filter start from the selected
            // elements.
            if (commandData.Application.ActiveUIDocument.Selection.Elements.Size > 0)
            {
                sortFilterController.FromSelection = true;
            }


            // The category's integer value, for example (int)builtinCat, is the only member, so
            // the form receives CategoryIds with one entry.
            HashSet<int> hs = new HashSet<int>();
            hs.Add((int)builtinCat);
            // modify for only one category of family types.

            Autodesk.Revit.UI.Result modifyResult = ModifyElementsModless(
               controllerMC, menuController,
               libraryPath, hs);

            // If the run was cancelled, modifyFormModless may be null or left from an earlier run.
            // The empty catch swallows any resulting exception, and modifyResult is still
            // returned.
            try
            {
                modifyFormModless.elementBrowser.BidBrowser.buttonDrawTable.Visible = false;

                // configure category
                modifyFormModless.elementBrowser.bidBrowser.ConfigureGroupingButton.AutoSize = false;
                // Turning off AutoSize and setting a zero size collapses the grouping button
                // instead of setting Visible.
                modifyFormModless.elementBrowser.bidBrowser.ConfigureGroupingButton.Size = new System.Drawing.Size(0, 0);

                modifyFormModless.elementBrowser.bidBrowser.GenericButton.Visible = false;
                modifyFormModless.elementBrowser.bidBrowser.GenericButton1.Visible = false;
            }
            catch { }

            if (hideDeleteChangeCalculateMenuItems)
            {
                try
                {
                    modifyFormModless.elementBrowser.bidBrowser.menuItemDeleteRows.Visible = false;
                    modifyFormModless.elementBrowser.bidBrowser.menuItemChangeValue.Visible = false;
                    modifyFormModless.elementBrowser.miCalculateValue.Visible = false;
                }
                catch { }
            }

            return modifyResult;
        }


        /// <summary>
        /// Runs without a category restriction by passing null categoryIds to the private overload.
        /// </summary>
        public Autodesk.Revit.UI.Result ModifyElementsModless(ElementInfoControlerModify2 menuController = null,
           string libraryPath = "")
     {
            // The library path reaches the menu controller only when both a controller and a
            // non-empty path are given.
            if ((menuController != null) && (!string.IsNullOrEmpty(libraryPath)))
            {
                menuController.LibraryLocation = libraryPath;
            }

            // Settings key "BID_MEMC02"; the sort/filter controller uses the same key with the
            // "\\_SFS" suffix.
            Modless_MulticonfigurationController mmc =
                new Modless_MulticonfigurationController("BID_MEMC02");
            if (CheckForScheduleColumns)
            {
                SchedulableFieldColorController cc = new SchedulableFieldColorController(
                    this.OnSchedulableFieldColorCheckBoxChanged);
                mmc._refreshControls = cc.RefreshControls;
            }

            //sort&filter
            SortFilterController2 sortFilterController = new SortFilterController2("BID_MEMC02\\_SFS");
            mmc.SortFilterController = sortFilterController;

            if (commandData.Application.ActiveUIDocument.Selection.Elements.Size > 0)
            {
                sortFilterController.FromSelection = true;
            }

            return ModifyElementsModless(
                mmc, menuController, libraryPath, null);
        }



        /// <summary>
        /// Validates the selection, builds and configures the form, turns its buttons into modeless
        /// mode and arms the idle handler. It returns Cancelled only for a multi-category selection
        /// when that is disabled.
        /// </summary>
        private Autodesk.Revit.UI.Result ModifyElementsModless(
            MultiConfigurationController2 controllerMC = null, ElementInfoControlerModify2 menuController = null,
            string libraryPath = "", HashSet<int> categoryIds = null)
        {
            // Hides any progress window before a message box or the form can appear.
            Ac.Gui.Forms.Progress.Hide();

            bool hasMultipleCategoriesSelected = SelectionUtils.IsMultipleCategoriesSelected(commandData);
            if (!enableMultipleCategories && hasMultipleCategoriesSelected)
            {
                MessageBoxUtilities.ShowMessage("messageBoxMultipleCategoriesSelected", MessageBoxIcon.Warning);
                return Autodesk.Revit.UI.Result.Cancelled;
            }

            modifyFormModless = new MODIFY2_TEST();

            modifyFormModless.SetLoadOptions(LoadOptions);

            modifyFormModless.CheckForScheduleColumns = CheckForScheduleColumns;
            modifyFormModless.CategoryIds = categoryIds;

            if (CheckForScheduleColumns)
            {
                modifyFormModless.Size = new System.Drawing.Size(
                    modifyFormModless.Size.Width + 75,
                    modifyFormModless.Size.Height);
            }
            modifyFormModless.BidLibraryLocation = libraryPath;
            // A failure to pass the library path to the element browser is ignored; the form-level
            // path above is already set.
            try
            {
                modifyFormModless.elementBrowser.BidLibraryLocation = libraryPath;

            }
            catch { }

            // Without a supplied menu controller, a default Modify2BidCntroller drives the form.
            if (menuController == null)
            {
                modifyFormModless.FormController = new Modify2BidCntroller();
            }
            else
            {
                modifyFormModless.FormController = menuController;
            }

            if (controllerMC != null)
            {
                modifyFormModless.FormMultiConfigurationController = controllerMC;
            }

            if (!enableMultipleCategories)
            {
                modifyFormModless.DissablePickCategoriesButton();
            }
            modifyFormModless.Text = transactionName;

            modifyFormModless.elementBrowser.MultiSelect = enableMultipleCategories;
            modifyFormModless.MinimizeFormOnAdjustView = true;
            // The result decides only whether the idle handler will show the form; the method
            // returns Succeeded either way.
            bool showsFormModless = modifyFormModless.ShowDialogModless(commandData);

            // Hides OK and gives Cancel OK's caption, so a single close button remains. Adjust
            // View is relabelled as Refresh. Errors here are only logged.
            try
            {
                modifyFormModless.buttonAdjustView.Visible = true;
                modifyFormModless.buttonAdjustView.Text = Ac.Mui.Localization.GetString("globalCaptionRefresh");

                modifyFormModless.buttonOK.Visible = false;
                modifyFormModless.buttonCancel.Text = modifyFormModless.buttonOK.Text;
                modifyFormModless.tableLayoutPanel1.ColumnStyles[2] = new ColumnStyle(SizeType.AutoSize);
                modifyFormModless.tableLayoutPanel1.ColumnStyles[1] = new ColumnStyle(SizeType.AutoSize);
                modifyFormModless.elementBrowser.bidBrowser.initTransaction4Modless = true;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" ModifyElementsModless - modifyFormModless.buttonAdjustView.Visible = false; ", ex);
            }

            revitApp = commandData.Application;
            // Each successful run adds a subscription.
            revitApp.Idling += new EventHandler<Autodesk.Revit.UI.Events.IdlingEventArgs>(revitApp_Idling);
            if (showsFormModless)
            {
                CanShowForm = true;
            }
            else
            {
                CanShowForm = false;
            }

     

            return Autodesk.Revit.UI.Result.Succeeded;
        }

        UIApplication revitApp;
        bool CanShowForm = false;
        /// <summary>
        /// While the form is visible the handler does nothing. When it is hidden, a pending
        /// CanShowForm shows it once and registers the updater. Otherwise the form is released, the
        /// handler unsubscribes and the updater is unregistered.
        /// </summary>
        private void revitApp_Idling(object sender, Autodesk.Revit.UI.Events.IdlingEventArgs e)
        {
            if (modifyFormModless != null && !modifyFormModless.Visible)
            {
                if (CanShowForm)
                {
                    // Cleared before Show, so the next time the form is hidden the handler takes
                    // the teardown branch instead of reshowing it.
                    CanShowForm = false;
                    modifyFormModless.Show(new FormWrapper());
                    RegisterUpdaterForModifyManyModlessForm();
                }
                else
                {
                    modifyFormModless = null;
                    // Removing a new delegate works because delegates compare equal by target and
                    // method.
                    revitApp.Idling -= new EventHandler<Autodesk.Revit.UI.Events.IdlingEventArgs>(revitApp_Idling);
                    if (commandData != null)
                    {
                        try
                        {
                            ModifyModlessTriger.UnregisterUpdater(commandData.Application.ActiveAddInId);
                        }
                        catch { }
                    }

                }
            }
           
        } // END revitApp_Idling()

        /// <summary>
        /// Creates a ModifyModlessTriger for the active document, gives it the form by reference
        /// and registers it. Any failure is swallowed, leaving the form without an updater.
        /// </summary>
        private void RegisterUpdaterForModifyManyModlessForm()
        {

            if (commandData != null)
            {
                try
                {
                    ModifyModlessTriger uProgress = new ModifyModlessTriger(commandData.Application.ActiveAddInId);
                    uProgress._document = commandData.Application.ActiveUIDocument.Document;
                    uProgress._commandData = commandData;

                    uProgress.SetModifyForm(ref modifyFormModless);

                    uProgress.RegisterUpdater(uProgress);
                }
                catch { }
            }

        }

    } // END class Runner
}
