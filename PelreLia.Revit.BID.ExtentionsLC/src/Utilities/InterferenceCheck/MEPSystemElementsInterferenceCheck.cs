/*
 * Starts an interference check for sprinkler systems. RunInterferenceCheck1 fills the category id
 * lists, with sprinklers for selection and pipes, pipe accessories and pipe fittings as connected
 * elements. The private runner then hands these lists to the fill manager and the check utilities.
 * Callers set Shape and InterferenceController before running, because the runner passes them on
 * after the user's selection. When a form named "InterferenceCheckForm" is already open, no second
 * check starts.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Utilities.InterferenceCheck.Enums;
using PelreLia.Revit.BID.ExtentionsLC.Utilities.InterferenceCheck.Controllers;
using System.Windows.Forms;
using Ac.Mui;
using Autodesk.Revit.DB.Mechanical;
using PelreLia.Revit.BID.ExtentionsLC.Utilities.InterferenceCheckInterferenceRun;
using PelreLia.Revit.BID.ExtentionsLC.Utilities.InterferenceCheckUtilitiesSelectionMethods;
using PelreLia.Revit.BID.ExtentionsLC.Common.InterferenceCheck.WithTable;

namespace PelreLia.Revit.BID.ExtentionsLC.Utilities.InterferenceCheck
{
    public class MEPSystemElementsInterferenceCheck
    {
        #region global vars
        public SolidProfileShape Shape;
        public InterferenceCheckController InterferenceController;

        private ExternalCommandData _commandData;
        private BuiltInCategory[] _filter;
        /// <summary>
        /// Holds the integer values of the BuiltInCategory enum, which Revit uses as category ids.
        /// </summary>
        private List<int> _categoryIdSprinkler;
        private List<int> _categoryId;
        private List<int> _categoryIdConnected;
        #endregion

        public MEPSystemElementsInterferenceCheck(ExternalCommandData commandData)
        {
            _commandData = commandData;
        }

        #region interference check - sprinkler systems
        /// <summary>
        /// Sets all category fields before the shared runner reads them. Without this step the
        /// runner would receive null lists.
        /// </summary>
        public Result RunInterferenceCheck1()
        {
            BuiltInCategory category = BuiltInCategory.OST_Sprinklers;
            _categoryId = new List<int>() { (int)BuiltInCategory.OST_Sprinklers, (int)BuiltInCategory.OST_PipeCurves, (int)BuiltInCategory.OST_PipeAccessory, (int)BuiltInCategory.OST_PipeFitting };
            _categoryIdConnected = new List<int>() { (int)BuiltInCategory.OST_PipeCurves, (int)BuiltInCategory.OST_PipeAccessory, (int)BuiltInCategory.OST_PipeFitting };

            _filter = new BuiltInCategory[] { category };
            _categoryIdSprinkler = new List<int>() { (int)category };
            return RunInterferenceCheck();
        }

        private Result RunInterferenceCheck()
        {
            try
            {
                // An open check form ends the call early with Succeeded, so only one check runs at
                // a time. Errors while listing open forms are ignored.
                foreach (System.Windows.Forms.Form form in System.Windows.Forms.Application.OpenForms)
                {
                    if (form.Name.Equals("InterferenceCheckForm"))
                    {
                        return Result.Succeeded;
                    }
                }
            }
            catch
            {
            }
            PelreLia.Revit.BID.ExtentionsLC.Common.SelectionFilter.ElementCategoryFilter categoryFilter = new PelreLia.Revit.BID.ExtentionsLC.Common.SelectionFilter.ElementCategoryFilter(_filter, false);
            SprinklerSystemInterferenceRun sprinklerInterferenceRun = new SprinklerSystemInterferenceRun();
            SystemInterferenceElementFillManager elementFillManagerSprinkler = new SystemInterferenceElementFillManager();
            elementFillManagerSprinkler.categoryIdSprinkler = _categoryIdSprinkler;
            elementFillManagerSprinkler.categoryId = _categoryId;
            elementFillManagerSprinkler.categoryIdConnected = _categoryIdConnected;
            InterferenceCheckUtilities interferenceCheck = new InterferenceCheckUtilities(_commandData);
            interferenceCheck.categoryIds = _categoryIdSprinkler;
            bool isInterferenceCheckCancelledbyUser = false;
            interferenceCheck.statusPrompt = Localization.GetString("globalCaptionSelectElement");
            // The cancel flag is passed by ref, and the initializer sets it when the user aborts
            // the element selection.
            interferenceCheck.InitializeInterferenceCheck(ref isInterferenceCheckCancelledbyUser, categoryFilter, true, elementFillManagerSprinkler, sprinklerInterferenceRun);
            // Running, pruning and showing results follow in this order, and only when the
            // selection was not cancelled.
            if (!isInterferenceCheckCancelledbyUser)
            {
                interferenceCheck.Shape = Shape;
                interferenceCheck.InvokeInterferenceCheck1(InterferenceController);
                interferenceCheck.EliminateRedundantInterferenceElements(true);
                interferenceCheck.ShowInterferenceCheckData(false);
            }
                 // The result is Succeeded whether the check ran, was cancelled or was already
                 // open.
                 return Result.Succeeded;
        }
        #endregion
    }
}
