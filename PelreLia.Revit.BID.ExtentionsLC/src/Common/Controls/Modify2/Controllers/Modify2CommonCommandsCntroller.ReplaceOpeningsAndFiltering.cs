/*
 * Handles several commands of an element browser panel. CalculateCoordinates and
 * SetFramingLocationMarkClick each resolve a target text parameter and an element list from the
 * browser's data grid, write computed values into that parameter and refresh the grid column. The
 * Replace*Click handlers open a CategoryBrowserForm wired to a CategoryBrowserController whose OK
 * callback does the replacement, and the SetReplace*Visible methods decide from the current
 * selection whether those commands apply. FilterSelectedElements narrows the browser grid to the
 * project selection, using GetSelectedElementsOfBrowserCategories to drop selected elements
 * outside the browser's categories. All of them share the _elementBrowser and _commandData fields.
 */
#region Usings

#region .NET

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

#endregion // .NET

#region Autodesk

using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Ac.Mui;

#endregion // Autodesk

#region PelreLia

using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using PelreLia.Revit.BID.ExtentionsLC.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Common.Interfaces;

#endregion // PelreLia

#endregion // Usings

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2.Controllers
{
    public partial class Modify2CommonCommandsCntroller : ElementInfoControlerModify2, IModifyElementsController2
    {
        /// <summary>
        /// Writes a coordinate string for each target element into a user-chosen text parameter,
        /// then makes that parameter visible in the browser grid.
        /// </summary>
        private void CalculateCoordinates(Controls.Modify2MenuCommands.CalculateCoordinates.CurveCalculationtype pointType)
        {
            string userParameter = null;
            List<Element> elements = null;
            DataGridView dgvData = _elementBrowser.bidBrowser.DataGridView;
            bool isTypeParameters = false;
            Category selectedCategory = null;

            // The call fills the category, parameter name and element list through its ref and out
            // arguments; when it returns false the method does nothing.
            if (Controls.Modify2MenuCommands.CopyHostElementMarkCommand.CopyHostElementMarkGetDataFromDataGridREFACTORED(out isTypeParameters, ref selectedCategory, 
                ref userParameter, ref elements, ref dgvData, _commandData.Application.ActiveUIDocument.Document, 
                Autodesk.Revit.DB.StorageType.String))
                {
                    // A type-parameter choice in the grid is not written; the user is asked for an
                    // instance text parameter of the same category instead.
                    if (isTypeParameters)
                    {
                        userParameter = SortMark.InstaceTextParametersGetter.GetParameter(_commandData.Application.ActiveUIDocument.Document, selectedCategory, "", ParameterType.Text, "");
                    }

                    // An empty or cancelled parameter choice ends the command before any element
                    // is touched.
                    if (string.IsNullOrWhiteSpace(userParameter))
                    {
                        return;
                    }

                    // Zero grid rows fall back to the elements selected in that category, and a
                    // list that then holds exactly one element is widened to the whole category.
                    // Example: nothing picked and one selected element in the category gives every
                    // element of that category.
                    if (elements.Count == 0)
                    {
                        elements = _elementBrowser.GetSelectedElementsCategory(selectedCategory.Id.IntegerValue);
                    }

                    if (elements.Count == 1)
                    {
                        elements = _elementBrowser.GetAllElementsAsElementsForCategory(selectedCategory.Id.IntegerValue);
                    }

                    Controls.Modify2MenuCommands.CalculateCoordinates calculateCoordinates = new Controls.Modify2MenuCommands.CalculateCoordinates(_commandData, true);

                    foreach (Element item in elements)
                    {
                        Parameter param = item.get_Parameter(userParameter);
                        // Elements that lack the parameter, or whose parameter is not Text, are
                        // skipped without notice.
                        if (param != null && param.Definition.ParameterType == Autodesk.Revit.DB.ParameterType.Text)
                        {
                            string value = calculateCoordinates.CalculateCoordinatess(item, pointType);
                            param.Set(value);
                        }
                    }

                    Dictionary<string, SharedParameters.Definition> outSharedParameters = new Dictionary<string, SharedParameters.Definition>();
                    SharedParameters.CreateSharedParametersNew(_commandData.Application.ActiveUIDocument.Document, SortMark.InstaceTextParametersGetter.tools4RevitSharedFile,
                        "", outSharedParameters, false, true);

                    // The parameter is added to the full parameter list, then marked selected,
                    // then the grid is refreshed on it, so the new values appear as a column.
                    _elementBrowser.AddToAllParametersIfNeeded(userParameter, elements);
                    _elementBrowser.AddToSelectedParameters(userParameter);
                    _elementBrowser.RefreshDataLIGHT(userParameter);
                }
        }


        /// <summary>
        /// Uses the same parameter and element resolution as CalculateCoordinates, but hands the
        /// whole list to StructuralFramingGrids, which writes the location marks.
        /// </summary>
        private void SetFramingLocationMarkClick(Controls.Modify2MenuCommands.StructuralFramingGrids.LocationMarkType locationMarkType)
        {
            string userParameter = null;
            List<Element> elements = null;
            DataGridView dgvData = _elementBrowser.bidBrowser.DataGridView;
            bool isTypeParameters = false;
            Category selectedCategory = null;

            if (Controls.Modify2MenuCommands.CopyHostElementMarkCommand.CopyHostElementMarkGetDataFromDataGridREFACTORED(out isTypeParameters, ref selectedCategory, 
                  ref userParameter, ref elements, ref dgvData, _commandData.Application.ActiveUIDocument.Document,
                Autodesk.Revit.DB.StorageType.String))
                {
                    if (isTypeParameters)
                    {
                        userParameter = SortMark.InstaceTextParametersGetter.GetParameter(_commandData.Application.ActiveUIDocument.Document, selectedCategory, "", ParameterType.Text, "");
                    }

                    if (string.IsNullOrWhiteSpace(userParameter))
                    {
                        return;
                    }

                    // Same widening rule as above: an empty list becomes the category selection,
                    // and a single element becomes the whole category.
                    if (elements.Count == 0)
                    {
                        elements = _elementBrowser.GetSelectedElementsCategory(selectedCategory.Id.IntegerValue);
                    }

                    if (elements.Count == 1)
                    {
                        elements = _elementBrowser.GetAllElementsAsElementsForCategory(selectedCategory.Id.IntegerValue);
                    }

                    Controls.Modify2MenuCommands.StructuralFramingGrids structuralFramingGrids = new Controls.Modify2MenuCommands.StructuralFramingGrids(_commandData);
                    // The writing of values happens inside SetLocationMarks, which receives the
                    // target parameter name and the mark type.
                    structuralFramingGrids.SetLocationMarks(elements, userParameter, locationMarkType);

                    _elementBrowser.AddToAllParametersIfNeeded(userParameter, elements);
                    _elementBrowser.AddToSelectedParameters(userParameter);
                    _elementBrowser.RefreshDataLIGHT(userParameter);
                }
        }


        /// <summary>
        /// Opens the replacement dialog for the selected windows, configured differently when every
        /// selected element is a skylight.
        /// </summary>
        private void ReplaceWindowClick(object sender, EventArgs e)
        {
            
            List<Element> refs = _elementBrowser.GetSelectedElements();
            List<int> selectedElements = EPUtils.GetElementIds(refs);

            ElementId builtinCategory = new ElementId(BuiltInCategory.OST_Windows);
            System.Windows.Forms.Form dlg = new System.Windows.Forms.Form();

            CategoryBrowserForm form = new CategoryBrowserForm(null);

            // Both branches wire the controller in the same order: controller Initialize, OK and
            // checkbox callbacks, then form Initialize with that controller. Only the OK callback
            // and the family filter differ.
            if (CategoryBrowserController.isAllSelectedSkylights(selectedElements, _elementBrowser.commandData))
            {
                CategoryBrowserController cBC = new CategoryBrowserController();
                cBC.Initialize(_elementBrowser.commandData, builtinCategory, selectedElements, dlg);
                form.buttonOkCallBack(new EventHandler(cBC.replaceWithSkylightCall));
                form.cbKeepOldDimensionsCallBack(new EventHandler(cBC.cbKeepOldDimensionsCheckedChanged));
                form.Initialize(_elementBrowser.commandData, builtinCategory, selectedElements, dlg, cBC);
                // The same parameter and value 4 go to the Include call here and to the Exclude
                // call in the other branch.
                int t = 4;
                form.IncludeOnlyCategoryFamilyHavingBuiltinParameter(builtinCategory, BuiltInParameter.FAMILY_HOSTING_BEHAVIOR, Autodesk.Revit.DB.StorageType.Integer, t);
            }
            else
            {
                CategoryBrowserController cBC = new CategoryBrowserController();
                cBC.Initialize(_elementBrowser.commandData, builtinCategory, selectedElements, dlg);
                form.buttonOkCallBack(new EventHandler(cBC.replaceWithWindowCall));
                form.cbKeepOldDimensionsCallBack(new EventHandler(cBC.cbKeepOldDimensionsCheckedChanged));
                form.Initialize(_elementBrowser.commandData, builtinCategory, selectedElements, dlg, cBC);
                // The type-name configuration button is shown only for plain window replacement,
                // not for skylights.
                form.buttonTypeNameConfigurationVisible(true);
                int t = 4;
                form.ExcludeCategoryFamilyHavingBuiltinParameter(builtinCategory, BuiltInParameter.FAMILY_HOSTING_BEHAVIOR, Autodesk.Revit.DB.StorageType.Integer, t);
            }

            form.SetFormCaption(Localization.GetString("menuItemReplaceWindow"));
            form.ShowDialog();
        }

        /// <summary>
        /// Tells whether the window replacement command applies to the given selection.
        /// </summary>
        public bool SetReplaceWindowVisible(List<Element> selectedElements, ExternalCommandData commandData)
        {
            int selElementsCount = 0;

            foreach (Element refItem in selectedElements)
            {
                // Null entries are skipped here; any element from a document other than the active
                // one returns false.
                if (refItem != null)
                {
                    if (DocumentManager.IsActiveUIDocument(commandData.Application, refItem.Document) == false)
                    {
                        return false;
                    }
                }
            }

            // Reads only the first element's Category; an empty list or a first element without a
            // category goes on to the loop below. When that element is a window, the answer rests on the
            // skylight checks alone and the loop below is skipped.
            if (selectedElements.Count > 0 && selectedElements[0] != null && selectedElements[0].Category != null
                && selectedElements[0].Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
            {
                List<int> selectedElements1 = EPUtils.GetElementIds(selectedElements);
                // A selection that mixes skylights and windows returns false. Every other
                // selection whose first element is a window returns true. These skylight checks
                // use the _commandData field, not the commandData argument.
                if (CategoryBrowserController.isAtLeastOneSkylightAndOneWindow(selectedElements1, _commandData))
                {
                    return false;
                }
                else if (CategoryBrowserController.isAllSelectedSkylights(selectedElements1, _commandData))
                {
                    return true;
                }
                else
                {
                    return true;
                }
            }

            // Reached when the first element is not a window or has no category. The method
            // returns true only if every element has the Windows category, and an element without
            // a category returns false at once.
            foreach (Element refItem in selectedElements)
            {
                if (refItem.Category == null)
                    return false;
                else
                    if (refItem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
                {
                    selElementsCount++;
                }
            }

            // An empty list gives 0 and returns false, so a command with no selection stays
            // hidden.
            if (selElementsCount == selectedElements.Count && selElementsCount != 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Returns true only when the list is non-empty and every element is in the active document
        /// and has the Doors category.
        /// </summary>
        public bool SetReplaceDoorVisible(List<Element> selectedElements, ExternalCommandData commandData)
        {
            int selElementsCount = 0;

            foreach (Element refItem in selectedElements)
            {
                if (DocumentManager.IsActiveUIDocument(commandData.Application, refItem.Document) == false)
                {
                    return false;
                }

                if (refItem.Category == null)
                    return false;
                else
                    if (refItem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors)
                {
                    selElementsCount++;
                }
            }

            // Example: three doors count 3 of 3 and return true; two doors and a wall count 2 of 3
            // and return false.
            if (selElementsCount == selectedElements.Count && selElementsCount != 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Opens the door replacement dialog for the selected elements. Unlike the window command,
        /// it sets no family hosting filter and shows the keep-old-dimensions checkbox.
        /// </summary>
        private void ReplaceDoorClick(object sender, EventArgs e)
        {
            List<Element> refs = _elementBrowser.GetSelectedElements();
            List<int> selectedElements = EPUtils.GetElementIds(refs);

            ElementId builtinCategory = new ElementId(BuiltInCategory.OST_Doors);
            System.Windows.Forms.Form dlg = new System.Windows.Forms.Form();

            CategoryBrowserForm form = new CategoryBrowserForm(null);

            CategoryBrowserController cBC = new CategoryBrowserController();
            cBC.Initialize(_commandData, builtinCategory, selectedElements, dlg);
            form.buttonOkCallBack(new EventHandler(cBC.replaceWithDoorCall));
            form.cbKeepOldDimensionsCallBack(new EventHandler(cBC.cbKeepOldDimensionsCheckedChanged));
            form.Initialize(_commandData, builtinCategory, selectedElements, dlg, cBC);
            // The checkbox is shown explicitly, and its handler was registered on the controller
            // above.
            form.ShowKeepOldDimensionsCheckBox(true);
            form.buttonTypeNameConfigurationVisible(true);
            form.SetFormCaption(Localization.GetString("menuItemReplaceDoor"));
            form.ShowDialog();
        }

        /// <summary>
        /// Replaces the selected elements with windows, so the dialog lists the Windows category
        /// and excludes families that match the hosting parameter with value 4.
        /// </summary>
        private void ReplaceCurtainWallClick(object sender, EventArgs e)
        {
            List<Element> refs = _elementBrowser.GetSelectedElements();
            List<int> selectedElements = EPUtils.GetElementIds(refs);

            // The Windows category is passed here, not a curtain wall category, because the form
            // offers window families as replacements.
            ElementId builtinCategory = new ElementId(BuiltInCategory.OST_Windows);
            System.Windows.Forms.Form dlg = new System.Windows.Forms.Form();
            CategoryBrowserForm form = new CategoryBrowserForm(null);

            CategoryBrowserController cBC = new CategoryBrowserController();
            cBC.Initialize(_commandData, builtinCategory, selectedElements, dlg);
            form.buttonOkCallBack(new EventHandler(cBC.replaceCurtainWallWithWindowCall));
            form.cbKeepOldDimensionsCallBack(new EventHandler(cBC.cbKeepOldDimensionsCheckedChanged));
            form.Initialize(_commandData, builtinCategory, selectedElements, dlg, cBC);

            int t = 4;
            form.ExcludeCategoryFamilyHavingBuiltinParameter(builtinCategory, BuiltInParameter.FAMILY_HOSTING_BEHAVIOR, Autodesk.Revit.DB.StorageType.Integer, t);
            form.ShowKeepOldDimensionsCheckBox(true);
            form.buttonTypeNameConfigurationVisible(true);
            form.SetFormCaption(Localization.GetString("menuItemReplaceCurtainWallWithWindow"));
            form.ShowDialog();
        }

        /// <summary>
        /// Narrows the browser grid to the given elements, or to the project selection when none
        /// are given.
        /// </summary>
        public void FilterSelectedElements(SelElementSet es = null)
        {
            TreeNode selectedNode = null;
            try 
            {
                // The root tree node drives the grid view. A tree with no nodes makes the indexer
                // throw, which is swallowed, and the method returns.
                selectedNode = _elementBrowser.bidBrowser.treeView.Nodes[0];
            }
            catch
            {
            }
            if(selectedNode == null)
            {
                return;
            }

            List<ElementInfoCS> all = _elementBrowser._allElements;
            // The browser selection is cleared before the emptiness check below, so an empty
            // selection leaves the browser with no selected elements.
            _elementBrowser.selectedElements = new HashSet<ElementInfoCS>();
            // A null or empty argument falls back to the project selection, limited to categories
            // present in the browser.
            if (es == null || es.Size == 0)
            {
                es = GetSelectedElementsOfBrowserCategories();
            }
            if (es.Size == 0)
            {
                return;
            }
            foreach(Element selElement in es)
            {
                ElementInfoCS tmp = new ElementInfoCS(selElement, true);
                // Elements are matched by FullId against the browser's full list. Only a single
                // match is added, so elements missing from the browser and ids that appear twice
                // are both left out.
                List<ElementInfoCS> filteresElement = all.Where(item => item.FullId == tmp.FullId ).ToList();
                if (filteresElement.Count == 1)
                {
                    ElementInfoCS selItem = filteresElement.FirstOrDefault();
                    _elementBrowser.selectedElements.Add(selItem);
                }
            }
            // Rebuilds a temporary table for the root node, shows it, then calls the tree
            // selection handler with null arguments to refresh the view.
            DataTable tablenew = _elementBrowser.bidBrowser.GetTmpTable();
            _elementBrowser.bidBrowser.ViewGridRows(tablenew, selectedNode);
            _elementBrowser.bidBrowser.ShowTmpTable(tablenew);
            _elementBrowser.bidBrowser_TreeAfterSelect(null, null);
        }

        
        /// <summary>
        /// Strips from the active project selection every element whose category is not among the
        /// browser's categories, and returns that same set object.
        /// </summary>
        public SelElementSet GetSelectedElementsOfBrowserCategories()
        {
            SelElementSet selectedInProject = _elementBrowser.commandData.Application.ActiveUIDocument.Selection.Elements;
            Dictionary<int, Category> categories = _elementBrowser.GetAllElementsCategories();
            // Each pass removes at most one element and then breaks out, so the set is never
            // changed while the foreach over it is running. A pass with no removal ends the loop.
            // Example: five selected elements with two outside the browser's categories take three
            // passes.
            while (true)
            {
                bool removed = false;
                foreach (Element item in selectedInProject)
                {
                    bool flagExists = false;
                    foreach (var category in categories)
                    {
                        // Categories are compared by integer id against the dictionary keys.
                        if (category.Key == item.Category.Id.IntegerValue)
                        {
                            flagExists = true;
                            break;
                        }
                    }
                    if(!flagExists)
                    {
                        selectedInProject.Remove(item);
                        removed = true;
                        break;
                    }
                }
                if (!removed)
                {
                    break;
                }
            }
            return selectedInProject;
        }
    }
}
