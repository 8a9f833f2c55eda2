/*
 * Changes the family type of selected Revit family instances. ReplaceTypeForSelection gathers and
 * checks the current selection, or asks for a single pick when nothing is selected, and passes the
 * instances to ReplaceElements. ReplaceElements shows a progress indicator while
 * InitalizeReplaceElementForm sets up a CategoryBrowserForm, hides it, then opens the form as a
 * modal dialog. The category of the first instance picks the setup. For windows and doors a
 * CategoryBrowserController is attached to the form's OK button. For any other category
 * ReplaceElements itself assigns the chosen type id to every instance after OK.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Ac.Mui;
using Ac.Gui;
using Ac.Gui.Forms;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using PelreLia.Revit.BID.ExtentionsLC.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Common;

namespace PelreLia.Revit.BID.ExtentionsLC.BID.ReplaceType
{
    public class ReplaceType
    {
        public static Autodesk.Revit.UI.Result ReplaceTypeForSelection(Autodesk.Revit.UI.ExternalCommandData commandData)
        {
            List<Autodesk.Revit.DB.FamilyInstance> famInstances = new List<Autodesk.Revit.DB.FamilyInstance>();
            // Every selected element is checked. The first one that is not a family instance, or
            // that cannot take a type, shows a warning and returns Failed, so a mixed selection
            // changes nothing.
            foreach (Autodesk.Revit.DB.Element element in commandData.Application.ActiveUIDocument.Selection.Elements)
            {
                if (element is Autodesk.Revit.DB.FamilyInstance)
                {
                    Autodesk.Revit.DB.FamilyInstance fi = element as Autodesk.Revit.DB.FamilyInstance;
                    if (fi.CanHaveTypeAssigned())
                    {
                        famInstances.Add(fi);
                    }
                    else
                    {
                        MessageBoxUtilities.ShowMessage("messageFamilyInstanceCantHaveTypeAssigned", MessageBoxIcon.Warning);
                        return Result.Failed;
                    }
                }
                else
                {
                    MessageBoxUtilities.ShowMessage("messageSelectOnlyFamilyInstances", MessageBoxIcon.Warning);
                    return Result.Failed;
                }
            }
            // An empty selection leads to a single prompted pick. A cancelled or empty pick leaves
            // the list empty, and the method falls through to Failed.
            if (famInstances.Count == 0)
            {
                Autodesk.Revit.DB.Element element = SelectionUtils.PromptUserToSelectInModel(commandData, Autodesk.Revit.UI.Selection.ObjectType.Element, new SelectionFilter.FamilyInstanceFilter(), Ac.Mui.Localization.GetString("messageSelectFamilyInstance"), true);
                if (element != null)
                {
                    // The cast uses `as`, so the added item depends on what the prompt's filter
                    // lets the user pick.
                    famInstances.Add(element as Autodesk.Revit.DB.FamilyInstance);
                }
            }
            if (famInstances.Count > 0)
            {
                return ReplaceElements(famInstances, commandData);
            }
            return Result.Failed;
        }

        private static Autodesk.Revit.UI.Result ReplaceElements(List<FamilyInstance> famInstances, Autodesk.Revit.UI.ExternalCommandData commandData)
        {
            // The progress indicator covers the form setup only. It is hidden below before the
            // modal dialog opens.
            Progress.Show(ConfigAppDomain.GetComponentDisplayName(), true);
            Progress.SetComment(Localization.GetString("globalCaptionProceedingData"));

            CategoryBrowserForm catBrowserForm = new CategoryBrowserForm(null);

            // True means the window or door path was configured, where the controller callbacks do
            // the replacement. False means this method must apply the chosen type itself after OK.
            bool isCatSelected = InitalizeReplaceElementForm(famInstances, commandData, catBrowserForm);

            if (!isCatSelected)
            {
                // Replace Type Form
                catBrowserForm.Text = Localization.GetString("menuItemReplaceElements");
            }

            if (Progress.IsShown)
            {
                Progress.Hide();
            }

            // ************** Show Form *********************
            if (DialogResult.OK == catBrowserForm.ShowDialog())
            {
                try
                {
                    // Only the generic path changes types here. If OK is pressed with no selected
                    // id, nothing changes, and the method still reaches Succeeded.
                    if (catBrowserForm.SelectedElementId != null && !isCatSelected)
                    {
                        Progress.Show(Localization.GetString("globalCaptionProceedingData"), true);
                        foreach (FamilyInstance fi in famInstances)
                        {
                            // Each instance is checked against the chosen type in list order. The
                            // first invalid one returns Failed, and instances earlier in the list
                            // keep the type already assigned to them.
                            if (fi.IsValidType(catBrowserForm.SelectedElementId))
                            {
                                fi.ChangeTypeId(catBrowserForm.SelectedElementId);
                            }
                            else
                            {
                                MessageBoxUtilities.ShowMessage("messageFamilyInstanceCantHaveTypeAssigned", MessageBoxIcon.Warning);
                                return Result.Failed;
                            }
                        }
                        if(Progress.IsShown)
                            Progress.Hide();
                    }
                }
                catch
                {
                    // Any exception while changing types hides the indicator and reports Failed.
                    if (Progress.IsShown)
                        Progress.Hide();
                    return Result.Failed;
                }
                // Any OK on the dialog that completes without an exception returns Succeeded,
                // even when no type was chosen.
                return Result.Succeeded;
            }
            // Closing the dialog with anything other than OK returns Failed.
            return Result.Failed;
        }

        /// <summary>
        /// Reads famInstances[0], so the list must not be empty; ReplaceElements is only called
        /// with at least one instance. Only the first instance's category decides whether the
        /// window, door or generic setup is used.
        /// </summary>
        private static bool InitalizeReplaceElementForm(List<FamilyInstance> famInstances,
                ExternalCommandData commandData,
                CategoryBrowserForm catBrowserForm)
        {
            #region Questionable to keep

            bool isCatSelected = false;

            // ************* Replace Windows ************
            if (famInstances[0].Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
            {
                isCatSelected = true;
                // The same integer ids and the same new Form are passed to both the controller and
                // the browser form.
                List<int> elementIntIds = EPUtils.GetElementIds(famInstances);
                ElementId catElementId = new ElementId(BuiltInCategory.OST_Windows);
                Form parentForm = new Form();

                // Skylight and window branches both use the curtain-cell-maximum parameter with
                // integer storage and value 4. Here it goes to an include call; in the window
                // branch the same arguments go to an exclude call. The branches also differ in
                // their OK callback (skylight versus window replacement).
                if (CategoryBrowserController.isAllSelectedSkylights(elementIntIds, commandData))
                {
                    CategoryBrowserController cntrl = new CategoryBrowserController();
                    cntrl.Initialize(commandData, catElementId, elementIntIds, parentForm);
                    // In both window branches the OK and keep-old-dimensions callbacks are
                    // registered on the form before it is initialized with the controller.
                    catBrowserForm.buttonOkCallBack(cntrl.replaceWithSkylightCall);
                    catBrowserForm.cbKeepOldDimensionsCallBack(cntrl.cbKeepOldDimensionsCheckedChanged);
                    catBrowserForm.Initialize(commandData, catElementId, elementIntIds, parentForm, cntrl);
                    int maxcurtainCell = 4;
                    catBrowserForm.IncludeOnlyCategoryFamilyHavingBuiltinParameter( catElementId,
                            BuiltInParameter.CURTAIN_WALL_PANELS_MAX_NUMBER_OF_CURTAIN_CELLS,
                            StorageType.Integer,
                            maxcurtainCell
                        );
                }
                else
                {
                    CategoryBrowserController cntrl = new CategoryBrowserController();
                    cntrl.Initialize(commandData, catElementId, elementIntIds, parentForm);
                    catBrowserForm.buttonOkCallBack(cntrl.replaceWithWindowCall);
                    catBrowserForm.cbKeepOldDimensionsCallBack(cntrl.cbKeepOldDimensionsCheckedChanged);
                    catBrowserForm.Initialize(commandData, catElementId, elementIntIds, parentForm, cntrl);
                    catBrowserForm.buttonTypeNameConfigurationVisible(true);
                    int maxcurtainCell = 4;
                    catBrowserForm.ExcludeCategoryFamilyHavingBuiltinParameter( catElementId,
                            BuiltInParameter.CURTAIN_WALL_PANELS_MAX_NUMBER_OF_CURTAIN_CELLS,
                            StorageType.Integer,
                            maxcurtainCell
                        );
                }
                catBrowserForm.SetFormCaption(Localization.GetString("menuItemReplaceWindow"));
            }
            // ************* Replace Door ***************
            else if (famInstances[0].Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors)
            {
                isCatSelected = true;
                List<int> elementIntIds = EPUtils.GetElementIds(famInstances);
                Form parentForm = new Form();
                CategoryBrowserController cntrl = new CategoryBrowserController();
                // Doors use the instance's own category id rather than a newly built one.
                cntrl.Initialize(commandData, famInstances[0].Category.Id, elementIntIds, parentForm);
                catBrowserForm.buttonOkCallBack(cntrl.replaceWithDoorCall);
                catBrowserForm.cbKeepOldDimensionsCallBack(cntrl.cbKeepOldDimensionsCheckedChanged);
                catBrowserForm.Initialize(commandData, famInstances[0].Category.Id, elementIntIds, parentForm, cntrl);
                // Only the door branch turns on the keep-old-dimensions check box.
                catBrowserForm.ShowKeepOldDimensionsCheckBox(true);
                catBrowserForm.buttonTypeNameConfigurationVisible(true);
                catBrowserForm.SetFormCaption(Localization.GetString("menuItemReplaceDoor"));
            }
            // ************** Replace Type ***************
            else
            {
                // Generic type change: no controller is created, the edit-family-set button and
                // dimensions check box are hidden, and InitializeForTypeChange gets null as its
                // third argument.
                isCatSelected = false;
                catBrowserForm.ShowKeepOldDimensionsCheckBox(false);
                catBrowserForm.buttonEditFamilySetVisible(false);
                catBrowserForm.buttonCloseVisible(true); ;
                catBrowserForm.buttonOkVisible(true);
                catBrowserForm.InitializeForTypeChange(commandData, famInstances[0].Category.Id, null);
            }
            return isCatSelected;
            #endregion
        }
    }
}
