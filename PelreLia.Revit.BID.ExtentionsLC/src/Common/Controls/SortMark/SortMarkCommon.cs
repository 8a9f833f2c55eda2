/*
 * Collects what the SortMark plugin works on: the category of the current selection, every
 * instance element of a category, and the elements, category and parameter name picked in a grid.
 * It also registers the plugin's text shared parameter on every category that accepts bound
 * parameters. The grid reader maps each selected row to an element through its "Id" cell. When the
 * picked column cannot be written as text, it falls back to the text parameter that
 * GetTextParameter returns for the category. Results come back through ref arguments, and category
 * keeps the caller's value unless a row supplies one.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.Config;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using Definition = PelreLia.Revit.BID.ExtentionsLC.Utilities.SharedParameters.Definition;
using System;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark
{
    /// <summary>
    /// Class for common routines in SortMark plugin
    /// </summary>
    public class SortMarkCommon
    {
        /// <summary>
        /// Gets the category of the last selected element that has one
        /// </summary>
        /// <param name="doc">Document</param>
        /// <returns>Category</returns>
        public static Category GetCategoryFromSelectedElement(UIDocument doc)
        {
            // Each element that has a category overwrites cat, so the last such element in the
            // selection wins. The result is null when nothing selected has a category.
            Category cat = null;
            foreach (Element el in doc.Selection.Elements)
            {
                if (el.Category != null)
                {
                    cat = el.Category;
                }
            }
            return cat;
        }

        /// <summary>
        /// Gets elelments by category from document
        /// </summary>
        /// <param name="doc">Document</param>
        /// <param name="category">Category</param>
        /// <returns>Elements</returns>
        public static List<Element> GetElementsByCategory(Document doc, Category category)
        {
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            // WhereElementIsNotElementType keeps instances and drops types. The as cast gives null
            // rather than throwing if the IList that ToElements returns is not a List<Element>.
            return collector.OfCategoryId(category.Id).WhereElementIsNotElementType().ToElements() as List<Element>;
        }

        /// <summary>
        /// Gets elelments by category from document
        /// </summary>
        /// <param name="doc">Document</param>
        /// <param name="category">Category</param>
        /// <returns>Elements</returns>
        public static List<Element> GetElementsByCategory(Document doc, BuiltInCategory category)
        {
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            // This is the same query, keyed by the built-in enum value instead of a Category
            // object, so no Category lookup is needed first.
            return collector.OfCategory(category).WhereElementIsNotElementType().ToElements() as List<Element>;
        }

        /// <summary>
        /// Creates shared parameters 
        /// </summary>
        /// <param name="config">Pllugin's configuration</param>
        /// <param name="app">Application</param>
        public static void CreateSharedParameters(SMConfig config, UIApplication app)
        {
            Categories cats = app.ActiveUIDocument.Document.Settings.Categories;
            CategorySet catSetSortMarkSharedParameter = new CategorySet();
            // Tries every BuiltInCategory value against the document's categories and keeps those
            // that allow bound parameters, which gives the widest set the parameter can be bound
            // to.
            foreach (BuiltInCategory builtInCategoryId in Enum.GetValues(typeof(BuiltInCategory)))
            {
                Category c = null;
                try
                {
                    // The indexer can throw for enum values that have no matching category in this
                    // document. The empty catch skips those values and the loop goes on.
                    c = cats[builtInCategoryId];                    
                    if ((c != null) && (c.AllowsBoundParameters))
                    {
                        catSetSortMarkSharedParameter.Insert(c);
                    }
                }
                catch { }
            }
            // Holds a single text definition keyed by its own name, bound to the collected
            // category set, with BuiltInParameterGroup.INVALID as its group.
            var sortMarkSharedParameterCollection = new Dictionary<string, Definition>
            {
                {
                    SMConfig.ElementDataParameterName,
                    new Definition(SMConfig.ElementDataParameterName, ParameterType.Text,
                        catSetSortMarkSharedParameter, BuiltInParameterGroup.INVALID, false, false)
                }
            };

            // Passes the definition to the shared-parameter helper together with the named text
            // file and the SortMark group.
            Utilities.SharedParameters.CreateSharedParametersNew(app.ActiveUIDocument.Document,
                "T4R_SharedParameters.txt", SortMarkGlobalParameters.SortMarkSharedParameterGroup,
                sortMarkSharedParameterCollection, false, true, false);
        }

        /// <summary>
        /// Reads the grid selection into category, parameterName and elements, and returns true
        /// when one category is known at the end. The branch depends on the shape of the selection,
        /// tested in this order: one cell, one row, one column, then anything else. The order
        /// matters because a single cell also lies on one row and in one column.
        /// </summary>
        public static bool SortMarkGetDataFromDataGrid(ref Category category, ref string parameterName, ref List<Element> elements, ref DataGridView dg, Document doc)
        {
            // Any exception ends in the catch and yields false. Examples are an Id cell whose
            // value does not unbox to int, or a null element whose Category is read.
            try
            {
                if (dg.SelectedCells.Count == 1)
                {
                    bool isReadOnly = false;
                    Element el = null;
                    // elements is replaced at once, so the caller's list is dropped even if the
                    // method later returns false.
                    elements = new List<Element>();

                    // The column name of the selected cell is taken as the parameter to mark.
                    parameterName = dg.Columns[dg.SelectedCells[0].ColumnIndex].Name;
                    // Each grid row carries the element id in a column named Id.
                    el = ElementInfoCS.GetElement(doc, (int)dg.Rows[dg.SelectedCells[0].RowIndex].Cells["Id"].Value);
                    // If the element has no category, category keeps whatever the caller passed
                    // in.
                    if (el.Category != null)
                    {
                        category = el.Category;
                    }
                    StorageType st = StorageType.None;
                    if (el != null)
                    {
                        Parameter par = el.get_Parameter(parameterName);
                        if (par != null)
                        {
                            // A non-string parameter cannot take a text mark, so it is treated
                            // like a read-only one.
                            if (par.StorageType != StorageType.String) { isReadOnly = true; }
                            if (st == StorageType.None)
                            {
                                st = par.StorageType;
                            }
                            if (par.StorageType != st)
                            {
                                isReadOnly = true;
                            }
                            // The element is added whether or not the parameter is writable; only
                            // isReadOnly differs. An element that lacks the parameter is not
                            // added.
                            if (par.IsReadOnly == false)
                            {
                                category = el.Category;
                                elements.Add(el);
                            }
                            else
                            {
                                elements.Add(el);
                                isReadOnly = true;
                            }
                        }
                    }
                    if (category != null)
                    {
                        // If the picked column cannot be written as text, parameterName is swapped
                        // for the name GetTextParameter returns for the category. For example, a
                        // numeric column on a wall row falls back to the wall category's text
                        // parameter.
                        if (isReadOnly)
                        {
                            parameterName = InstaceTextParametersGetter.GetTextParameter(doc, category);
                            return true;
                        }
                        else
                        {
                            return true;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else if (dg.SelectedRows.Count == 1 || dg.SelectedCells.IsSelectedCellsOnSameRow())
                {
                    // A row selection uses only the row of the first selected cell. elements holds
                    // that one element, or nothing if the element has no category.
                    Element el = null;
                    elements = new List<Element>();

                    el = ElementInfoCS.GetElement(doc, (int)dg.Rows[dg.SelectedCells[0].RowIndex].Cells["Id"].Value);
                    if (el.Category != null)
                    {
                        elements.Add(el);
                        category = el.Category;
                    }
                    if (category != null)
                    {
                        // A row names no column, so the parameter always comes from
                        // GetTextParameter.
                        parameterName = InstaceTextParametersGetter.GetTextParameter(doc, category);
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else if (dg.SelectedCells.IsSelectedCellsOnSameColumn())
                {
                    Element el = null;
                    bool isReadOnly = false;
                    elements = new List<Element>();
                    // All selected cells share this column, so its name applies to every row.
                    parameterName = dg.Columns[dg.SelectedCells[0].ColumnIndex].Name;
                    List<DataGridViewRow> rows = dg.GetSelectedRows();
                    // Every row must match the first category seen. If the rows hold a wall and
                    // then a door, the door's row returns false at once, and elements keeps what
                    // was added so far.
                    foreach (var row in rows)
                    {
                        el = ElementInfoCS.GetElement(doc, (int)row.Cells["Id"].Value);
                        if (el.Category != null)
                        {
                            if (category == null)
                            {
                                category = el.Category;
                            }
                            else
                            {
                                if (category.Id != el.Category.Id)
                                {
                                    return false;
                                }
                            }
                        }
                        StorageType st = StorageType.None;
                        if (el != null)
                        {
                            Parameter par = el.get_Parameter(parameterName);
                            if (par != null)
                            {
                                // isReadOnly lives outside the loop, so one row with a non-string
                                // or read-only value sends the whole selection to the fallback
                                // text parameter.
                                if (par.StorageType != StorageType.String) { isReadOnly = true; }
                                if (st == StorageType.None)
                                {
                                    st = par.StorageType;
                                }
                                if (par.StorageType != st)
                                {
                                    isReadOnly = true;
                                }
                                if (par.IsReadOnly == false)
                                {
                                    category = el.Category;
                                    elements.Add(el);
                                }
                                else
                                {
                                    elements.Add(el);
                                    isReadOnly = true;
                                }
                            }
                        }
                    }
                    // True needs at least one row to have supplied a category, or the caller to
                    // have passed one in.
                    if (category != null)
                    {
                        if (isReadOnly)
                        {
                            parameterName = InstaceTextParametersGetter.GetTextParameter(doc, category);
                            return true;
                        }
                        else
                        {
                            return true;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else if (dg.SelectedRows.Count > 1 || dg.SelectedCells.IsSelectedCellsOnSameRow() == false)
                {
                    Element el = null;
                    elements = new List<Element>();
                    // For a selection spread over rows and columns, every row's element that has a
                    // category is collected, and no column name is used.
                    List<DataGridViewRow> rows = dg.GetSelectedRows();
                    foreach (var row in rows)
                    {
                        el = ElementInfoCS.GetElement(doc, (int)row.Cells["Id"].Value);
                        if (el.Category != null)
                        {
                            elements.Add(el);
                            if (category == null)
                            {
                                category = el.Category;
                            }
                            else
                            {
                                // A second, different category ends the call with false, and the
                                // rows after it are not read.
                                if (category.Id != el.Category.Id)
                                {
                                    return false;
                                }
                            }
                        }
                    }
                    if (category != null)
                    {
                        parameterName = InstaceTextParametersGetter.GetTextParameter(doc, category);
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }
    }
}
