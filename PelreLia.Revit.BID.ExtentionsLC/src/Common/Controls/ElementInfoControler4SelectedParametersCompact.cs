/*
 * Builds a new table from a table of Revit elements, with one typed column per selected parameter
 * filled with each element's values, and records which parameters all the elements share.
 * BuildTable passes over the input rows twice. The first pass fills the browser's allParameters
 * and commonParameters maps from each element's instance and type parameters. Columns are then
 * added only for names in the browser's selectedParameters list, which BuildTable itself extends
 * with the input column names. The second pass adds one row per element with converted values and
 * the set of parameter names that row may edit. The two static factories return empty input tables
 * with an element column and a parameter-name set column.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
    #region Classes

    /// <summary>
    /// Adds the table-building step to the base controller; all three constructors pass their
    /// arguments to the base unchanged.
    /// </summary>
    public class ElementInfoControler4SelectedParametersCompact : PelreLia.Revit.BID.ExtentionsLC.Common.Controls.ElementInfoControler4SelectedParameters
    {
        /// <summary>
        /// When true, BuildTable shows a marquee progress window with a cancel button and returns
        /// null if the user cancels; when false, the progress window is not shown.
        /// </summary>
        private bool showProgressBar;

        #region Constructors

        public ElementInfoControler4SelectedParametersCompact(string ParametersFileName, string GroupingsFileName) :
            base(ParametersFileName, GroupingsFileName)
        {
        }

        /// <summary>
        /// Variant that also hands the base default parameter and grouping lists plus a list of
        /// ElementInfoCS items.
        /// </summary>
        public ElementInfoControler4SelectedParametersCompact(string ParametersFileName, string GroupingsFileName,
                                                              BuiltInParameter[] defaultParameters, BuiltInParameter[] defaultGrouping
            , List<ElementInfoCS> allElements) : base(ParametersFileName, GroupingsFileName, defaultParameters
                                                      , defaultGrouping, allElements)
        {
        }

        public ElementInfoControler4SelectedParametersCompact(string ParametersFileName, string GroupingsFileName,
                                                              BuiltInParameter[] defaultParameters
                                                              , BuiltInParameter[] defaultGrouping, DataTable dataTable
                                                              , string elementColumnName)
            : base(ParametersFileName, GroupingsFileName, defaultParameters
                  , defaultGrouping, dataTable, elementColumnName)
        {
        }

        #endregion Constructors

        /// <summary>
        /// Empty input table whose element column is typed ElementInfoCS, next to the HashSet
        /// column that BuildTable fills with editable parameter names.
        /// </summary>
        public static DataTable CreateDataTableElementInfoCS()
        {
            var tab = new DataTable();
            tab.Columns.Add(GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid, typeof(ElementInfoCS));
            tab.Columns.Add("ZALTEZAElementHIDParameters", typeof(HashSet<string>));

            return tab;
        }
        /// <summary>
        /// Empty input table whose element column holds Revit Element objects, the type BuildTable
        /// reads back with an as-cast.
        /// </summary>
        public static DataTable CreateDataTable()
        {
            var tab = new DataTable();
            tab.Columns.Add(GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid, typeof(Autodesk.Revit.DB.Element));
            tab.Columns.Add("ZALTEZAElementHIDParameters", typeof(HashSet<string>));

            return tab;
        }

        /// <summary>
        /// data must hold the element column and a ZALTEZAElementHIDParameters column, because
        /// builtTable gets only data's columns plus parameter columns and each new row writes both.
        /// Every row needs a non-null Element, since its Parameters are read without a check.
        /// Returns null when the progress window was shown and cancelled, otherwise the new table.
        /// </summary>
        public DataTable BuildTable(DataTable data, ElementBrowserCompact elementBrowser, string[] fields2copy, bool disposeDataAfterProceed)
        {
            bool isFirstRecord = false;
            // Both maps are rebuilt on every call, so entries from an earlier table never carry
            // over.
            elementBrowser.allParameters = new Dictionary<string, PelreLia.Revit.BID.ExtentionsLC.Common.Controls.ParameterInfo>();
            elementBrowser.commonParameters = new Dictionary<string, PelreLia.Revit.BID.ExtentionsLC.Common.Controls.ParameterInfo>();

            DataTable builtTable = new DataTable();
            // fill columns and initialize selected list
            foreach (DataColumn col in data.Columns)
            {
                builtTable.Columns.Add(col.ColumnName, col.DataType);
                // Input columns are hidden in the browser but also added to selectedParameters, so
                // later selection checks treat them as selected.
                elementBrowser.hiddenColumns.Add(col.ColumnName);
                if (!elementBrowser.selectedParameters.Contains(col.ColumnName))
                    elementBrowser.selectedParameters.Add(col.ColumnName);
            }

            if (showProgressBar)
            {
                Ac.Gui.Forms.Progress.Show(true);
                Ac.Gui.Forms.Progress.ProgressMargue();
                Ac.Gui.Forms.Progress.ShowCancelButton();
            }

            // process rows
            HashSet<string> parametersExisting = new HashSet<string>();
            // The loop body ends in an unconditional break, so it runs at most once; the
            // cancellation checks use break to leave it early.
            while (!showProgressBar || !Ac.Gui.Forms.Progress.WasTerminatedByUser)
            {
                foreach (DataRow row in data.Rows)
                {
                    Autodesk.Revit.DB.Element elem = row[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid] as Autodesk.Revit.DB.Element;

                    // create index parameters - check on multiple parameter names
                    parametersExisting.Clear();
                    // Instance parameters are indexed first with a true flag; a name already
                    // present keeps its first ParameterInfo, so repeated names on one element or
                    // across elements do not throw.
                    foreach (Parameter par in elem.Parameters)
                    {
                        if (!elementBrowser.allParameters.ContainsKey(par.Definition.Name))
                            elementBrowser.allParameters.Add(par.Definition.Name, new ParameterInfo(par, true));
                        parametersExisting.Add(par.Definition.Name);
                    }

                    // Type parameters are indexed with a false flag, only when the element has a
                    // type; an instance parameter with the same name wins because it was added
                    // first.
                    ElementId typeId = elem.GetTypeId();
                    Element elemType = ElementInfoCS.GetElement(elem.Document, typeId);
                    if (elemType != null)
                    {
                        foreach (Parameter par in elemType.Parameters)
                        {
                            if (!elementBrowser.allParameters.ContainsKey(par.Definition.Name))
                                elementBrowser.allParameters.Add(par.Definition.Name, new ParameterInfo(par, false));
                            parametersExisting.Add(par.Definition.Name);
                        }
                    }

                    // isFirstRecord is false only until the first row is handled. commonParameters
                    // becomes the intersection over all rows: the first row seeds it with
                    // everything indexed so far, which is that row's names, and each later row
                    // drops names it lacks. Example: rows with {A,B,C} and {B,C,D} leave {B,C}.
                    if (!isFirstRecord)
                    {
                        foreach (String param in elementBrowser.allParameters.Keys.ToList())
                            elementBrowser.commonParameters.Add(param, elementBrowser.allParameters[param]);
                        isFirstRecord = true;
                    }
                    else
                    {
                        // Keys are copied with ToList because removing from a dictionary while
                        // enumerating it would throw.
                        foreach (string par in elementBrowser.commonParameters.Keys.ToList())
                        {
                            if (!parametersExisting.Contains(par))
                                elementBrowser.commonParameters.Remove(par);
                        }
                    }

                    if (showProgressBar && Ac.Gui.Forms.Progress.WasTerminatedByUser) break;
                }

                if (showProgressBar && Ac.Gui.Forms.Progress.WasTerminatedByUser) break;

                // fill columns for parameters - from allParameters - this is initial stage
                foreach (PelreLia.Revit.BID.ExtentionsLC.Common.Controls.ParameterInfo sharedParameter in elementBrowser.allParameters.Values)
                {
                    if (!elementBrowser.selectedParameters.Contains(sharedParameter.Name))
                        continue;

                    switch (sharedParameter.StorageType)
                    {
                        case StorageType.Integer:
                            if (sharedParameter.ParameterType == ParameterType.YesNo)
                                builtTable.Columns.Add(sharedParameter.Name, typeof(bool));
                            else
                                builtTable.Columns.Add(sharedParameter.Name, typeof(int));
                            break;
                        case StorageType.Double:
                            builtTable.Columns.Add(sharedParameter.Name, typeof(double));
                            break;
                        case StorageType.String:
                            builtTable.Columns.Add(sharedParameter.Name, typeof(string));
                            break;
                        case StorageType.ElementId:
                            builtTable.Columns.Add(sharedParameter.Name, typeof(string));
                            break;
                    }
                }

                // fill rows for parameters
                Dictionary<string, Parameter> parameters = new Dictionary<string, Parameter>();
                foreach (DataRow row in data.Rows)
                {
                    Autodesk.Revit.DB.Element elem = row[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid] as Autodesk.Revit.DB.Element;

                    // Holds names of writable instance parameters only; type parameters never
                    // enter it, and ElementId parameters and any that fail below are removed
                    // again.
                    HashSet<string> elemParametersExisting = new HashSet<string>();
                    parameters.Clear();
                    foreach (Parameter par in elem.Parameters)
                    {
                        // The first parameter seen under a name is kept, instance before type,
                        // matching the order used when indexing in the first pass.
                        if (!parameters.ContainsKey(par.Definition.Name))
                        {
                            parameters.Add(par.Definition.Name, par);

                            // check for editable
                            if (!par.IsReadOnly)
                                elemParametersExisting.Add(par.Definition.Name);
                        }
                    }

                    ElementId typeId = elem.GetTypeId();
                    Element elemType = ElementInfoCS.GetElement(elem.Document, typeId);
                    if (elemType != null)
                    {
                        foreach (Parameter par in elemType.Parameters)
                        {
                            if (!parameters.ContainsKey(par.Definition.Name))
                            {
                                parameters.Add(par.Definition.Name, par);
                            }
                        }
                    }

                    DataRow newRow = builtTable.NewRow();
                    // These two cells rely on data having supplied columns with these exact names.
                    newRow["ZALTEZAElementHid"] = elem;
                    newRow["ZALTEZAElementHIDParameters"] = elemParametersExisting;

                    // Each name in fields2copy must exist in both tables, or the indexer throws.
                    foreach (string field in fields2copy)
                        newRow[field] = row[field];

                    foreach (Parameter sharedParameter in parameters.Values)
                    {
                        try
                        {
                            if (!elementBrowser.selectedParameters.Contains(sharedParameter.Definition.Name))
                                continue; // only update visible columns

                            switch (sharedParameter.StorageType)
                            {
                                case StorageType.Integer:
                                    if (sharedParameter.Definition.ParameterType == ParameterType.YesNo)
                                        newRow[sharedParameter.Definition.Name] = (sharedParameter.AsInteger() > 0) ? true : false;
                                    else
                                        newRow[sharedParameter.Definition.Name] = sharedParameter.AsInteger();
                                    break;
                                case StorageType.Double:
                                    // The API value is converted for display and then rounded by
                                    // magnitude: 12.3456 gives 12.3, 3.14159 gives 3.14, 0.123456
                                    // gives 0.1235 and 0.00123456 gives 0.001235. Zero and
                                    // negative values take the six-digit branch.
                                    double val = MyUnit.CovertFromAPI(sharedParameter.DisplayUnitType, sharedParameter.AsDouble());
                                    if (val > 10) // area double
                                        val = Math.Round(val, 1);
                                    else if (val > 1)
                                        val = Math.Round(val, 2);
                                    else if (val > 0.01)
                                        val =Math.Round(val, 4);
                                    else
                                        val = Math.Round(val, 6);
                                    newRow[sharedParameter.Definition.Name] = val;
                                    break;
                                case StorageType.String:
                                    newRow[sharedParameter.Definition.Name] = sharedParameter.AsString();
                                    break;
                                case StorageType.ElementId:
                                    ElementId eId = sharedParameter.AsElementId();
                                    // A null or negative id, such as the invalid id, is shown as
                                    // an empty string; otherwise the cell holds the referenced
                                    // element's Name.
                                    if (eId != null && eId.IntegerValue >= 0)
                                    {
                                        Autodesk.Revit.DB.Element eBased = ElementInfoCS.GetElement(elem.Document, eId);
                                        newRow[sharedParameter.Definition.Name] = eBased.Name;
                                    }
                                    else newRow[sharedParameter.Definition.Name] = "";

                                    // ElementId parameters are removed from the editable set even
                                    // when writable, so the row never offers them as editable.
                                    elemParametersExisting.Remove(sharedParameter.Definition.Name);
                                    break;
                            }
                        }
                        catch (Exception)
                        {
                            // Any exception while reading or writing a value leaves that cell
                            // unset and removes the name from the editable set.
                            elemParametersExisting.Remove(sharedParameter.Definition.Name);
                        }
                    } // compose rows

                    builtTable.Rows.Add(newRow);

                    // Cancellation stops adding rows; the rows added so far stay in builtTable.
                    if (Ac.Gui.Forms.Progress.WasTerminatedByUser) break;
                } // compose rows

                break;
            }

            if (showProgressBar) Ac.Gui.Forms.Progress.Hide();

            // When the progress window was used, a cancelled run returns null rather than a
            // partial table.
            if (showProgressBar && Ac.Gui.Forms.Progress.WasTerminatedByUser) return null;

            if (disposeDataAfterProceed)
            {
                // Setting data to null only clears the local parameter, so the caller's variable
                // still refers to the disposed table; GC.Collect then forces a collection
                // immediately.
                data.Dispose(); // switching to builtTable
                data = null;
                GC.Collect();
            }

            return builtTable;
        } // BuildTable
    }

    #endregion // Classes
}
