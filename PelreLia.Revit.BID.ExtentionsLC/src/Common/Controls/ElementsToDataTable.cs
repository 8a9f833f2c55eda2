/*
 * Turns Revit elements wrapped in ElementInfoCS into a System.Data.DataTable, with one row per
 * element and one typed column per parameter name, plus fixed grouping columns such as Level, Room
 * Name or Host Family. The BuildTable variants run two passes. The first walks each element's
 * instance and type parameters to collect allParameters (every name seen) and commonParameters
 * (names every element has). The second creates columns from allParameters and fills one row per
 * element. Each row keeps its source ElementInfoCS and a set of parameter names in two hidden
 * columns, which RefillDataTable, RefillColumn and UpdateData later read to rewrite rows in place.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using System.Data;
using Ac.Mui;
using Ac.Gui.Forms;
using System.Text;
using PelreLia.Revit.BID.ExtentionsLC.Common.Openings;
using System.Linq;

using PelreLia.Revit.BID.ExtentionsLC.Utilities;
namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
    /// <summary>
    /// Builds and refreshes element tables; instance methods share the showProgressBar setting,
    /// while the static helpers can be called on their own to add columns or fill single rows.
    /// </summary>
    public class ElementsToDataTable
    {
        /// <summary>
        /// When true, the builders show the Progress dialog with a cancel button, stop at the next
        /// check after the user cancels, and return null instead of a partial table.
        /// </summary>
        private bool showProgressBar;

        /// <summary>
        /// The flag is fixed for the life of the instance; create another instance to build without
        /// the dialog.
        /// </summary>
        public ElementsToDataTable(bool showProgressBar)
        {
            this.showProgressBar = showProgressBar;
        }

        /// <summary>
        /// Shortest entry point: forwards to the overload below with addBidGouping set to true, so
        /// the fixed grouping entries are always added.
        /// </summary>
        public DataTable BuildTable(List<ElementInfoCS> elements, HashSet<string> hiddenColumns, ref Dictionary<string, ParameterInfo> allParameters, ref Dictionary<string, ParameterInfo> commonParameters, List<Document> allDocuments)
        {
            return BuildTable(elements, hiddenColumns, ref allParameters, ref commonParameters, allDocuments, true);
        }

        ///  <summary>
        ///  Refills grouping columns in DataTable as per new BID Grouping parameters user defined to include in Grouping by default
        ///  </summary>
        ///  <param name="elements">Pass your elements in again as per DataTable row structure</param>
        ///  <param name="dataTableToRefill">Yup, again. DataTable</param>
        ///  <returns>
        ///  Same DataTable modified to include modified grouping columns
        ///  </returns>
        public DataTable RefillDataTable(List<ElementInfoCS> elements, HashSet<string> hiddenColumns, ref Dictionary<string, ParameterInfo> allParameters, ref Dictionary<string, ParameterInfo> commonParameters, List<Document> allDocuments, bool addBidGouping, DataTable dataTableToRefill, ElementInfoCS.ElementFieldGroups agregatedGroup, List<Document> linkedDocuments)
        {
            // Rows are rewritten in place and the same DataTable instance is returned, so any view
            // bound to it sees the changes without rebinding.
            foreach (
                DataRow row in dataTableToRefill.Rows)
            {
                ElementInfoCS ei = (ElementInfoCS)row["ZALTEZAElementHid"];
                // Re-reads the wrapped element's grouping values for the given group and linked
                // documents before they are copied into the row; the properties read below depend
                // on this call running first.
                ei.InitalizeFieldsByGroups(ei.Element, linkedDocuments, false, agregatedGroup);
                row["ZALTEZAElementHid"] = ei;
                // Every column named here must already exist in the table, or the DataRow indexer
                // throws; tables that went through AddGroupingColumns have all of them, and only
                // the two BID_ cells below are guarded.
                row["Type"] = ei.Element.Name;
                row["Document"] = ei.Document;
                row["Id"] = ei.Id;
                row["Category"] = ei.Category;
                row["Phase"] = ei.Phase;
                row["Family"] = ei.Family;
                row["Level"] = ei.Level;
                row["Department"] = ei.Department;
                row["Room Name"] = ei.RoomName;
                row["Room Number"] = ei.RoomNumber;
                row["Functionality"] = ei.Functionality;
                row["Host Category"] = ei.HostCategory;
                row["Host Family"] = ei.HostFamily;
                row["Host Type"] = ei.HostType;
                row["Host Mark"] = ei.HostMark;
                row["Host ID"] = ei.HostID;
                row["System Name"] = ei.SystemName;
                row["System Type"] = ei.SystemType;
                row["Space Name"] = ei.SpaceName;
                row["Space Number"] = ei.SpaceNumber;
                row["Zone Name"] = ei.ZoneName;
                row["Assembly Category"] = ei.AssemblyCategory;
                row["Assembly ID"] = ei.AssemblyID;
                row["Assembly Mark"] = ei.AssemblyMark;
                row["Assembly Family"] = ei.AssemblyFamily;
                row["Assembly Type"] = ei.AssemblyType;

                // The BID_ values are copied last under their own guard, so a table without those
                // columns still gets every other grouping cell updated.
                try
                {
                    row["BID_Keynote"] = ei.BID_Keynote;
                    row["BID_Phase"] = ei.BID_Phase;
                }
                catch (Exception) { }
            }

            return dataTableToRefill;
        }

        /// <summary>
        /// Forwards with an empty hiddenParameters set, so no parameter name is filtered out.
        /// </summary>
        public DataTable BuildTable(List<ElementInfoCS> elements, HashSet<string> hiddenColumns, ref Dictionary<string, ParameterInfo> allParameters, ref Dictionary<string, ParameterInfo> commonParameters, List<Document> allDocuments, bool addBidGouping)
        {
            // A new empty set is made on each call, so later changes by the callee cannot leak
            // into another call.
            return BuildTable(elements, hiddenColumns, new HashSet<string>(), ref allParameters, ref commonParameters, allDocuments, addBidGouping);
        }

        /// <summary>
        /// Virtual so a subclass can change how the grouped table is built; by default it forwards
        /// to the overload that adds AddGroupingColumns and passes temp through as
        /// BidGroupingInTable.
        /// </summary>
        public virtual DataTable BuildTable(List<ElementInfoCS> elements, HashSet<string> hiddenColumns, ref Dictionary<string, ParameterInfo> allParameters, ref Dictionary<string, ParameterInfo> commonParameters, List<Document> allDocuments, bool addBidGouping, bool temp, ref Dictionary<string, ParameterInfo> groupingFields)
        {
            // As in the other short overloads, hiddenParameters is a fresh empty set, so every
            // parameter name becomes a column.
            return BuildTable(elements, hiddenColumns, new HashSet<string>(), ref allParameters, ref commonParameters, allDocuments, addBidGouping, temp, ref groupingFields);
        }

        /// <summary>
        /// Two-pass builder without the fixed grouping columns of AddGroupingColumns: pass one
        /// collects names into allParameters and commonParameters, pass two makes one column per
        /// allParameters entry and one row per element.
        /// </summary>
        public DataTable BuildTable(List<ElementInfoCS> elements, HashSet<string> hiddenColumns, HashSet<string> hiddenParameters, ref Dictionary<string, ParameterInfo> allParameters, ref Dictionary<string, ParameterInfo> commonParameters, List<Document> allDocuments, bool addBidGouping)
        {
            // False until the first element has seeded commonParameters; after that each element
            // can only remove names from it.
            bool commonParametersSet = false;
            // Both out dictionaries are replaced, not cleared, so references the caller held
            // before the call keep their old contents.
            allParameters = new Dictionary<string, ParameterInfo>();
            commonParameters = new Dictionary<string, ParameterInfo>();

            // The element reference and the per-row name set go in the first two columns; the
            // names are also added to the caller's hiddenColumns so the grid can hide them.
            DataTable dt = new DataTable();
            dt.Columns.Add("ZALTEZAElementHid", typeof(ElementInfoCS));
            // hiddenColumns is the caller's set and is changed in place; HashSet.Add ignores a
            // name that is already there, so repeated builds with the same set do not fail.
            hiddenColumns.Add("ZALTEZAElementHid");
            dt.Columns.Add("ZALTEZAElementHIDParameters", typeof(HashSet<string>));
            hiddenColumns.Add("ZALTEZAElementHIDParameters");
            // Grouping entries go into allParameters before any element is read, so these names
            // come first in the column order and a real parameter with the same name is skipped by
            // the ContainsKey check below.
            if (addBidGouping)
            {
                allParameters.Add("Type", GlobalValuesBID.GetTypeParameterInfo());
                allParameters.Add("Document", new ParameterInfo("Document", Autodesk.Revit.DB.StorageType.String, "globalCaptionDocument"));
                allParameters.Add("Id", new ParameterInfo("Id", Autodesk.Revit.DB.StorageType.Integer, "globalCaptionId"));
                allParameters.Add("Category", new ParameterInfo("Category", Autodesk.Revit.DB.StorageType.String, "globalCaptionCategory"));
                allParameters.Add("Phase", new ParameterInfo("Phase", Autodesk.Revit.DB.StorageType.String, "globalCaptionPhase"));
                allParameters.Add("Family", new ParameterInfo("Family", Autodesk.Revit.DB.StorageType.String, "globalCaptionFamily"));
                allParameters.Add("Level", new ParameterInfo("Level", Autodesk.Revit.DB.StorageType.String, "globalCaptionLevel"));
                allParameters.Add("Department", new ParameterInfo("Department", Autodesk.Revit.DB.StorageType.String, "globalCaptionDepartment"));
                allParameters.Add("Room Name", new ParameterInfo("Room Name", Autodesk.Revit.DB.StorageType.String, "globalCaptionRoomName"));
                allParameters.Add("Room Number", new ParameterInfo("Room Number", Autodesk.Revit.DB.StorageType.String, "globalCaptionRoomNumber"));
                allParameters.Add("Functionality", new ParameterInfo("Functionality", Autodesk.Revit.DB.StorageType.String, "globalCaptionFunctionality"));
                allParameters.Add("Host Family", new ParameterInfo("Host Family", Autodesk.Revit.DB.StorageType.String, "globalCaptionHostFamily"));
                allParameters.Add("Host Type", new ParameterInfo("Host Type", Autodesk.Revit.DB.StorageType.String, "globalCaptionHostType"));
                allParameters.Add("Host Mark", new ParameterInfo("Host Mark", Autodesk.Revit.DB.StorageType.String, "globalCaptionHostMark"));
                allParameters.Add("Host ID", new ParameterInfo("Host ID", Autodesk.Revit.DB.StorageType.String, "globalCaptionHostID"));
                allParameters.Add("Space Name", new ParameterInfo("Space Name", Autodesk.Revit.DB.StorageType.String, "globalCaptionSpaceName"));
                allParameters.Add("Space Number", new ParameterInfo("Space Number", Autodesk.Revit.DB.StorageType.String, "globalCaptionSpaceNumber"));
                allParameters.Add("Zone Name", new ParameterInfo("Zone Name", Autodesk.Revit.DB.StorageType.String, "globalCaptionZoneName"));
            }

            // The dialog is shown as a marquee with no step count, so no progress value is
            // reported while the two passes run.
            if (showProgressBar)
            {
                Progress.Show(true);
                Progress.ProgressMargue();
                Progress.ShowCancelButton();
            }

            // Reused across elements in pass one and cleared per element; this is safe because
            // pass one never stores the set anywhere.
            HashSet<string> parameterNames = new HashSet<string>();
            int rowCounter = 0;
            // When no progress bar is shown the condition is always true; in both cases the body
            // ends with an unconditional break, so it runs at most once and each break inside
            // works as an early exit.
            while (!showProgressBar || !Progress.WasTerminatedByUser)
            {
                foreach (ElementInfoCS e in elements)
                {
                    // The grouping names are counted as present on every element, so they survive
                    // the commonParameters narrowing below whenever addBidGouping is on.
                    parameterNames.Clear();
                    if (addBidGouping)
                    {
                        parameterNames.Add("Type");
                        parameterNames.Add("Document");
                        parameterNames.Add("Id");
                        parameterNames.Add("Category");
                        parameterNames.Add("Phase");
                        parameterNames.Add("Family");
                        parameterNames.Add("Level");
                        parameterNames.Add("Room Name");
                        parameterNames.Add("Room Number");
                        parameterNames.Add("Functionality");
                        parameterNames.Add("Host Family");
                        parameterNames.Add("Host Type");
                        parameterNames.Add("Host Mark");
                        parameterNames.Add("Host ID");
                        parameterNames.Add("Space Name");
                        parameterNames.Add("Space Number");
                        parameterNames.Add("Zone Name");
                    }

                    // Instance parameters are read before type parameters, so when both define the
                    // same name the ParameterInfo built with the instance flag true is the one
                    // kept.
                    foreach (Parameter p in e.Element.Parameters)
                    {
                        if (!hiddenParameters.Contains(p.Definition.Name))
                        {
                            if (!allParameters.ContainsKey(p.Definition.Name))
                            {
                                allParameters.Add(p.Definition.Name, new ParameterInfo(p, true));
                            }
                            parameterNames.Add(p.Definition.Name);
                        }
                    }

                    // An element without a type, or a type that GetElement cannot resolve, just
                    // contributes no type parameters.
                    ElementId typeId = e.Element.GetTypeId();
                    Element typeElement = ElementInfoCS.GetElement(e.Element.Document, typeId);

                    if (typeElement != null)
                    {
                        foreach (Parameter p in typeElement.Parameters)
                        {
                            if (!hiddenParameters.Contains(p.Definition.Name))
                            {
                                if (!allParameters.ContainsKey(p.Definition.Name))
                                {
                                    allParameters.Add(p.Definition.Name, new ParameterInfo(p, false));
                                }
                                parameterNames.Add(p.Definition.Name);
                            }
                        }
                    }

                    // The first element seeds commonParameters with everything known so far; each
                    // later element removes keys it does not have. Example: element A yields
                    // {Type, Width}, element B yields {Type}; after B commonParameters is {Type}.
                    if (!commonParametersSet)
                    {
                        foreach (string key in allParameters.Keys.ToList())
                        {
                            commonParameters.Add(key, allParameters[key]);
                        }
                        commonParametersSet = true;
                    }
                    else
                    {
                        // Keys are copied with ToList before the loop because removing entries
                        // from a Dictionary while enumerating its live key collection throws.
                        foreach (string key in commonParameters.Keys.ToList())
                        {
                            if (!parameterNames.Contains(key))
                            {
                                commonParameters.Remove(key);
                            }
                        }
                    }

                    // Cancellation is checked after each element so a long pass one can stop
                    // early; the outer check right after the loop then leaves the while block.
                    if (showProgressBar && Progress.WasTerminatedByUser)
                    {
                        break;
                    }
                }

                if (showProgressBar && Progress.WasTerminatedByUser)
                {
                    break;
                }

                // Column types follow the stored kind: Yes/No integers become bool, other integers
                // int, doubles double, and both strings and element ids string, because id values
                // are later written as the referenced element's name.
                foreach (ParameterInfo p in allParameters.Values)
                {
                    switch (p.StorageType)
                    {
                        case Autodesk.Revit.DB.StorageType.Integer:
                            if (p.ParameterType == Autodesk.Revit.DB.ParameterType.YesNo)
                            {
                                dt.Columns.Add(p.Name, typeof(bool));
                            }
                            else
                            {
                                dt.Columns.Add(p.Name, typeof(int));
                            }
                            break;
                        case Autodesk.Revit.DB.StorageType.Double:
                            dt.Columns.Add(p.Name, typeof(double));
                            break;
                        case Autodesk.Revit.DB.StorageType.String:
                            dt.Columns.Add(p.Name, typeof(string));
                            break;
                        case Autodesk.Revit.DB.StorageType.ElementId:
                            dt.Columns.Add(p.Name, typeof(string));
                            break;
                    }
                }

                // A single dictionary is reused for all rows and cleared per element, so each row
                // sees only its own element's parameters.
                Dictionary<string, Parameter> parameterValues = new Dictionary<string, Parameter>();
                rowCounter = 0;
                foreach (ElementInfoCS e in elements)
                {
                    // A fresh set per element is needed here because the row stores the set object
                    // itself; reusing one set would make every row share the same names.
                    parameterNames = new HashSet<string>();
                    parameterValues.Clear();
                    // The first parameter seen under a name wins, so duplicate names within an
                    // element and type parameters that repeat an instance name are ignored.
                    foreach (Parameter p in e.Element.Parameters)
                    {
                        if (!hiddenParameters.Contains(p.Definition.Name) && !parameterValues.ContainsKey(p.Definition.Name))
                        {
                            parameterValues.Add(p.Definition.Name, p);

                            // Only writable instance parameters go into the row's name set; type
                            // parameters never do, so the set lists the instance values the row
                            // can change.
                            if (!p.IsReadOnly)
                                parameterNames.Add(p.Definition.Name);
                        }
                    }

                    // Type parameters fill only the names the instance did not already supply.
                    ElementId typeId = e.Element.GetTypeId();
                    Element typeElement = ElementInfoCS.GetElement(e.Element.Document, typeId);
                    if (typeElement != null)
                    {
                        foreach (Parameter p in typeElement.Parameters)
                        {
                            if (!hiddenParameters.Contains(p.Definition.Name) && !parameterValues.ContainsKey(p.Definition.Name))
                            {
                                parameterValues.Add(p.Definition.Name, p);
                            }
                        }
                    }

                    rowCounter++;

                    // NewRow gives a row matching the current columns; it is not in the table
                    // until Rows.Add at the end of this iteration.
                    DataRow row = dt.NewRow();
                    row["ZALTEZAElementHid"] = e;
                    // The stored set is later narrowed in the value loop below, after it has been
                    // attached to the row, which works because the cell holds a reference to the
                    // same set.
                    row["ZALTEZAElementHIDParameters"] = parameterNames;
                    if (addBidGouping)
                    {
                        row["Type"] = e.Element.Name;
                        row["Document"] = e.Document;
                        row["Id"] = e.Id;
                        row["Category"] = e.Category;
                        row["Phase"] = e.Phase;
                        row["Family"] = e.Family;
                        row["Level"] = e.Level;
                        row["Department"] = e.Department;
                        row["Room Name"] = e.RoomName;
                        row["Room Number"] = e.RoomNumber;
                        row["Functionality"] = e.Functionality;
                        row["Host Family"] = e.HostFamily;
                        row["Host Type"] = e.HostType;
                        row["Host Mark"] = e.HostMark;
                        row["Host ID"] = e.HostID;
                        row["Space Name"] = e.SpaceName;
                        row["Space Number"] = e.SpaceNumber;
                        row["Zone Name"] = e.ZoneName;
                    }

                    // Each parameter is written into the column of its own name; a name without a
                    // column, or a value the column type rejects, raises an exception that is
                    // caught below.
                    foreach (Parameter p in parameterValues.Values)
                    {
                        try
                        {
                            StorageType storageType = p.StorageType;
                            switch (storageType)
                            {
                                case Autodesk.Revit.DB.StorageType.Integer:
                                    if (p.Definition.ParameterType == Autodesk.Revit.DB.ParameterType.YesNo)
                                    {
                                        // Yes/No values are stored as bool: 1 becomes true and 0
                                        // becomes false.
                                        row[p.Definition.Name] = (p.AsInteger() > 0 ? true : false);
                                    }
                                    else
                                    {
                                        row[p.Definition.Name] = p.AsInteger();
                                    }
                                    break;
                                case Autodesk.Revit.DB.StorageType.Double:
                                    // Doubles are converted from internal units and rounded by
                                    // MyUnit before storing.
                                    row[p.Definition.Name] = MyUnit.CovertFromApiWithRounding(p);
                                    break;
                                case Autodesk.Revit.DB.StorageType.String:
                                    row[p.Definition.Name] = p.AsString();
                                    break;
                                case Autodesk.Revit.DB.StorageType.ElementId:
                                    // Negative ids, such as InvalidElementId (-1), are shown as an
                                    // empty string; otherwise the cell holds the referenced
                                    // element's Name.
                                    ElementId elementId = p.AsElementId();
                                    if (elementId != null && elementId.IntegerValue >= 0)
                                    {
                                        var element = ElementInfoCS.GetElement(e.Element.Document, elementId);
                                        row[p.Definition.Name] = element.Name;
                                    }
                                    else
                                    {
                                        row[p.Definition.Name] = "";
                                    }
                                    // Element id parameters are removed from the row's name set
                                    // even when the element name was read without error.
                                    parameterNames.Remove(p.Definition.Name);
                                    break;
                            }
                        }
                        catch (Exception)
                        {
                            // Any parameter whose value could not be read or stored is also
                            // removed from the name set, so the set lists only names whose cell
                            // was filled.
                            parameterNames.Remove(p.Definition.Name);
                        }
                    }

                    dt.Rows.Add(row);

                    // Cancellation is checked after each row is added, so a stopped build still
                    // holds the rows made so far until the null return below discards the table.
                    if (Progress.WasTerminatedByUser)
                    {
                        break;
                    }
                }

                // Leaves the single-pass while block after a full or cancelled row pass.
                break;
            }

            // The dialog is hidden before the cancellation test so it closes on both the cancelled
            // and the completed path.
            if (showProgressBar)
            {
                Progress.Hide(true);
            }

            // Callers must handle a null result, which only occurs with the dialog shown and the
            // user having cancelled.
            if (showProgressBar && Progress.WasTerminatedByUser)
            {
                return null;
            }

            return dt;
        }

        /// <summary>
        /// Grouped builder: adds every fixed grouping column via AddGroupingColumns, filters out
        /// parameters ParameterUtilities reports as hidden unless their name starts with the
        /// make-visible prefix, and fills rows through ProceedElement so missing columns are
        /// skipped instead of failing.
        /// </summary>
        public DataTable BuildTable(List<ElementInfoCS> elements, HashSet<string> hiddenColumns, HashSet<string> hiddenParameters, ref Dictionary<string, ParameterInfo> allParameters, ref Dictionary<string, ParameterInfo> commonParameters, List<Document> allDocuments, bool addBidGouping, bool BidGroupingInTable, ref Dictionary<string, ParameterInfo> groupingFields)
        {
            bool commonParametersSet = false;
            // Fixed to false in this method, so only the branches that test
            // ParameterUtilities.IsParameterHidden run below.
            bool addHiddenParameter = false;
            allParameters = new Dictionary<string, ParameterInfo>();
            commonParameters = new Dictionary<string, ParameterInfo>();

            DataTable dt = new DataTable();
            // The catch only rethrows, so exceptions from column setup reach the caller unchanged;
            // per-element failures are caught and logged further in.
            try
            {
                dt.Columns.Add("ZALTEZAElementHid", typeof(ElementInfoCS));
                hiddenColumns.Add("ZALTEZAElementHid");
                dt.Columns.Add("ZALTEZAElementHIDParameters", typeof(HashSet<string>));
                hiddenColumns.Add("ZALTEZAElementHIDParameters");
                // Unlike the plain builder, Type Mark, Host Type Mark, Host Keynote, Host Comments
                // and NestLevel are added as grouping entries here, while Type is left to
                // AddGroupingColumns.
                if (addBidGouping)
                {
                    allParameters.Add("Document", new ParameterInfo("Document", Autodesk.Revit.DB.StorageType.String, "globalCaptionDocument"));
                    allParameters.Add("Id", new ParameterInfo("Id", Autodesk.Revit.DB.StorageType.Integer, "globalCaptionId"));
                    allParameters.Add("Category", new ParameterInfo("Category", Autodesk.Revit.DB.StorageType.String, "globalCaptionCategory"));
                    allParameters.Add("Phase", new ParameterInfo("Phase", Autodesk.Revit.DB.StorageType.String, "globalCaptionPhase"));
                    allParameters.Add("Family", new ParameterInfo("Family", Autodesk.Revit.DB.StorageType.String, "globalCaptionFamily"));
                    allParameters.Add("Type Mark", new ParameterInfo("Type Mark", Autodesk.Revit.DB.StorageType.String, "globalCaptionTypeMark"));
                    allParameters.Add("Level", new ParameterInfo("Level", Autodesk.Revit.DB.StorageType.String, "globalCaptionLevel"));
                    allParameters.Add("Department", new ParameterInfo("Department", Autodesk.Revit.DB.StorageType.String, "globalCaptionDepartment"));
                    allParameters.Add("Room Name", new ParameterInfo("Room Name", Autodesk.Revit.DB.StorageType.String, "globalCaptionRoomName"));
                    allParameters.Add("Room Number", new ParameterInfo("Room Number", Autodesk.Revit.DB.StorageType.String, "globalCaptionRoomNumber"));
                    allParameters.Add("Functionality", new ParameterInfo("Functionality", Autodesk.Revit.DB.StorageType.String, "globalCaptionFunctionality"));
                    allParameters.Add("Host Family", new ParameterInfo("Host Family", Autodesk.Revit.DB.StorageType.String, "globalCaptionHostFamily"));
                    allParameters.Add("Host Type", new ParameterInfo("Host Type", Autodesk.Revit.DB.StorageType.String, "globalCaptionHostType"));
                    allParameters.Add("Host Mark", new ParameterInfo("Host Mark", Autodesk.Revit.DB.StorageType.String, "globalCaptionHostMark"));
                    allParameters.Add("Host Type Mark", new ParameterInfo("Host Type Mark", Autodesk.Revit.DB.StorageType.String, "globalCaptionHostTypeMark"));
                    allParameters.Add("Host Keynote", new ParameterInfo("Host Keynote", Autodesk.Revit.DB.StorageType.String, "globalCaptionHostKeynote"));
                    allParameters.Add("Host Comments", new ParameterInfo("Host Comments", Autodesk.Revit.DB.StorageType.String, "globalCaptionHostComments"));
                    allParameters.Add("Host ID", new ParameterInfo("Host ID", Autodesk.Revit.DB.StorageType.String, "globalCaptionHostID"));
                    allParameters.Add("Space Name", new ParameterInfo("Space Name", Autodesk.Revit.DB.StorageType.String, "globalCaptionSpaceName"));
                    allParameters.Add("Space Number", new ParameterInfo("Space Number", Autodesk.Revit.DB.StorageType.String, "globalCaptionSpaceNumber"));
                    allParameters.Add("Zone Name", new ParameterInfo("Zone Name", Autodesk.Revit.DB.StorageType.String, "globalCaptionZoneName"));
                    allParameters.Add("NestLevel", new ParameterInfo("NestLevel", Autodesk.Revit.DB.StorageType.Integer, "globalCaptionNestLevel"));
                }

                // The ref parameter receives the full grouping field list with built-in parameter
                // links, independent of addBidGouping.
                groupingFields = GetHidenGroupingFieldParameterInfoRefactor();

                if (showProgressBar)
                {
                    Progress.Show(true);
                    Progress.ProgressMargue();
                    Progress.ShowCancelButton();
                }

                HashSet<string> parameterNames = new HashSet<string>();
                // Grouping columns exist before pass two adds parameter columns, so their types
                // set here win over any later attempt to add the same name.
                AddGroupingColumns(dt);
                int rowCounter = 0;
                // As in the plain builder, the body ends with an unconditional break and runs at
                // most once.
                while (!showProgressBar || !Progress.WasTerminatedByUser)
                {
                    foreach (ElementInfoCS e in elements)
                    {
                        // A failure on one element is logged and that element is skipped for the
                        // name collection, so one bad element does not stop the build.
                        try
                        {
                            parameterNames.Clear();
                            if (addBidGouping)
                            {
                                parameterNames.Add("Type");
                                parameterNames.Add("Document");
                                parameterNames.Add("Id");
                                parameterNames.Add("Category");
                                parameterNames.Add("Phase");
                                parameterNames.Add("Family");
                                parameterNames.Add("Type Mark");
                                parameterNames.Add("Level");
                                parameterNames.Add("Room Name");
                                parameterNames.Add("Room Number");
                                parameterNames.Add("Functionality");
                                parameterNames.Add("Host Family");
                                parameterNames.Add("Host Type");
                                parameterNames.Add("Host Mark");
                                parameterNames.Add("Host Type Mark");
                                parameterNames.Add("Host Keynote");
                                parameterNames.Add("Host Comments");
                                parameterNames.Add("Host ID");
                                parameterNames.Add("Space Name");
                                parameterNames.Add("Space Number");
                                parameterNames.Add("Zone Name");
                                parameterNames.Add("NestLevel");
                            }


                            foreach (Parameter p in e.Element.Parameters)
                            {
                                if (!hiddenParameters.Contains(p.Definition.Name))
                                {

                                    if (!allParameters.ContainsKey(p.Definition.Name))
                                    {
                                        if (!addHiddenParameter)
                                        {
                                            // A parameter reported as hidden still gets a column
                                            // when its name starts with
                                            // column_MakeVisibleParamStartingString.
                                            if (!ParameterUtilities.IsParameterHidden(p.Definition))
                                            {
                                                allParameters.Add(p.Definition.Name, new ParameterInfo(p, true));
                                            }
                                            else if (p.Definition.Name.StartsWith(UniformatClasificationReader.GlobalParameters.column_MakeVisibleParamStartingString))
                                            {
                                                allParameters.Add(p.Definition.Name, new ParameterInfo(p, true));
                                            }
                                        }
                                        else
                                        {
                                            if (p.Definition.Name.StartsWith(UniformatClasificationReader.GlobalParameters.column_MakeVisibleParamStartingString))
                                            {
                                                allParameters.Add(p.Definition.Name, new ParameterInfo(p, true));
                                            }
                                            else
                                            {
                                                allParameters.Add(p.Definition.Name, new ParameterInfo(p, true));
                                            }
                                        }
                                    }
                                    // The row name set follows the same visibility rule as
                                    // allParameters, so hidden parameters also drop out of
                                    // commonParameters.
                                    if (!addHiddenParameter)
                                    {
                                        if (!ParameterUtilities.IsParameterHidden(p.Definition))
                                        {
                                            parameterNames.Add(p.Definition.Name);
                                        }
                                        else if (p.Definition.Name.StartsWith(UniformatClasificationReader.GlobalParameters.column_MakeVisibleParamStartingString))
                                        {
                                            parameterNames.Add(p.Definition.Name);
                                        }
                                    }
                                }
                            }

                            // Same type pass as for instance parameters, except visible type
                            // parameters are marked non-instance and prefix-matched hidden ones
                            // are marked instance.
                            ElementId typeId = e.Element.GetTypeId();
                            Element typeElement = ElementInfoCS.GetElement(e.Element.Document, typeId);

                            if (typeElement != null)
                            {
                                foreach (Parameter p in typeElement.Parameters)
                                {
                                    if (!hiddenParameters.Contains(p.Definition.Name))
                                    {
                                        if (!allParameters.ContainsKey(p.Definition.Name))
                                        {
                                            if (!addHiddenParameter)
                                            {
                                                if (!ParameterUtilities.IsParameterHidden(p.Definition))
                                                {
                                                    allParameters.Add(p.Definition.Name, new ParameterInfo(p, false));
                                                }
                                                else if (p.Definition.Name.StartsWith(UniformatClasificationReader.GlobalParameters.column_MakeVisibleParamStartingString))
                                                {
                                                    allParameters.Add(p.Definition.Name, new ParameterInfo(p, true));
                                                }
                                            }
                                            else
                                            {
                                                if (p.Definition.Name.StartsWith(UniformatClasificationReader.GlobalParameters.column_MakeVisibleParamStartingString))
                                                {
                                                    allParameters.Add(p.Definition.Name, new ParameterInfo(p, true));
                                                }
                                                else
                                                {
                                                    allParameters.Add(p.Definition.Name, new ParameterInfo(p, false));
                                                }
                                            }
                                        }
                                        if (!addHiddenParameter)
                                        {
                                            if (!ParameterUtilities.IsParameterHidden(p.Definition))
                                            {
                                                parameterNames.Add(p.Definition.Name);
                                            }
                                            else if (p.Definition.Name.StartsWith(UniformatClasificationReader.GlobalParameters.column_MakeVisibleParamStartingString))
                                            {
                                                parameterNames.Add(p.Definition.Name);
                                            }
                                        }
                                    }
                                }
                            }

                            // Seeding and narrowing work as in the plain builder: the first
                            // element copies every known key, later ones remove keys they lack.
                            if (!commonParametersSet)
                            {
                                foreach (string key in allParameters.Keys.ToList())
                                {
                                    commonParameters.Add(key, allParameters[key]);
                                }
                                commonParametersSet = true;
                            }
                            else
                            {
                                foreach (string key in commonParameters.Keys.ToList())
                                {
                                    if (!parameterNames.Contains(key))
                                    {
                                        commonParameters.Remove(key);
                                    }
                                }
                            }

                            if (showProgressBar && Progress.WasTerminatedByUser)
                            {
                                break;
                            }

                        }
                        catch (Exception ex)
                        {
                            // The message is only written through DebugUtilities; the element gets
                            // no row-level marker of the failure.
                            DebugUtilities.WriteLine(" BuildTable. Wrong Element  ", ex);
                        }
                    }

                    if (showProgressBar && Progress.WasTerminatedByUser)
                    {
                        break;
                    }

                    // Builds one column per collected parameter, using the same storage-to-type
                    // mapping as the plain builder.
                    foreach (ParameterInfo p in allParameters.Values)
                    {
                        // AddGroupingColumns already created names such as Id and NestLevel, so
                        // adding them again raises DuplicateNameException, which is swallowed and
                        // keeps the earlier type; for example NestLevel stays a string column
                        // although its ParameterInfo says Integer.
                        try
                        {
                            switch (p.StorageType)
                            {
                                case Autodesk.Revit.DB.StorageType.Integer:
                                    if (p.ParameterType == Autodesk.Revit.DB.ParameterType.YesNo)
                                    {
                                        dt.Columns.Add(p.Name, typeof(bool));
                                    }
                                    else
                                    {
                                        dt.Columns.Add(p.Name, typeof(int));
                                    }
                                    break;
                                case Autodesk.Revit.DB.StorageType.Double:
                                    dt.Columns.Add(p.Name, typeof(double));
                                    break;
                                case Autodesk.Revit.DB.StorageType.String:
                                    dt.Columns.Add(p.Name, typeof(string));
                                    break;
                                case Autodesk.Revit.DB.StorageType.ElementId:
                                    dt.Columns.Add(p.Name, typeof(string));
                                    break;
                            }
                        }
                        catch (DuplicateNameException)
                        {
                        }
                    }

                    // rowCounter is reset and then increased by ProceedElement once per processed
                    // element.
                    rowCounter = 0;
                    foreach (ElementInfoCS e in elements)
                    {
                        try
                        {
                            // Passing null as the row makes ProceedElement create and add a new
                            // row to dt.
                            ProceedElement(hiddenParameters, BidGroupingInTable, e, ref dt, ref rowCounter, null);

                            if (Progress.WasTerminatedByUser)
                            {
                                break;
                            }

                        }
                        catch (Exception ex)
                        {
                            DebugUtilities.WriteLine(" BuildTable. Wrong Element1  ", ex);
                        }
                    }

                    // Ends the single pass after the row loop, whether it completed or was
                    // cancelled.
                    break;
                }

                if (showProgressBar)
                {
                    Progress.Hide(true);
                }

                // As elsewhere, a cancelled build with the dialog shown yields null.
                if (showProgressBar && Progress.WasTerminatedByUser)
                {
                    return null;
                }

            }
            catch (Exception)
            {
                // Rethrows with the original stack trace; nothing is cleaned up here, so a thrown
                // exception leaves any shown dialog as it was.
                throw;
            }
            return dt;
        }

        #region

        /// <summary>
        /// Fills one row from an element: either a new row added to dt (row null) or an existing
        /// row updated in place. Values only go into columns the table already has, so one method
        /// serves both full builds and later refreshes.
        /// </summary>
        public static void ProceedElement(HashSet<string> hiddenParameters, bool BidGroupingInTable, ElementInfoCS e,
            ref DataTable dt, ref int rowCounter, DataRow row = null)
        {
            // Decides at the start whether the row is created and added here or already belongs to
            // the table.
            bool addRow = row == null;

            // A null set means no filtering, which UpdateData relies on when it passes null.
            if (hiddenParameters == null) hiddenParameters = new HashSet<string>();

            HashSet<string> parameterNames = new HashSet<string>();
            Dictionary<string, Parameter> parameterValues = new Dictionary<string, Parameter>();

            // The first parameter seen per name wins, with instance parameters taking precedence
            // over type parameters of the same name.
            foreach (Parameter p in e.Element.Parameters)
            {
                if (!hiddenParameters.Contains(p.Definition.Name) && !parameterValues.ContainsKey(p.Definition.Name))
                {
                    parameterValues.Add(p.Definition.Name, p);

                    if (!p.IsReadOnly)
                        parameterNames.Add(p.Definition.Name);
                }
            }

            // Type parameters fill names the instance lacks but are never added to the editable
            // name set.
            ElementId typeId = e.Element.GetTypeId();
            Element typeElement = ElementInfoCS.GetElement(e.Element.Document, typeId);
            if (typeElement != null)
            {
                foreach (Parameter p in typeElement.Parameters)
                {
                    if (!hiddenParameters.Contains(p.Definition.Name) && !parameterValues.ContainsKey(p.Definition.Name))
                    {
                        parameterValues.Add(p.Definition.Name, p);
                    }
                }
            }

            // Counts every processed element, including updates of existing rows; UpdateData
            // discards the count.
            rowCounter++;
            if (addRow)
                row = dt.NewRow();

            // AddValue writes only if the column exists, so a table lacking one of these columns
            // just leaves it out instead of throwing.
            AddValue(ref row, "ZALTEZAElementHid", e);
            // The localized caption for Type is added to the name set alongside the writable
            // instance parameter names.
            parameterNames.Add(Localization.GetString("globalCaptionType"));
            AddValue(ref row, "ZALTEZAElementHIDParameters", parameterNames);
            // Grouping values come from the ElementInfoCS properties rather than from Revit
            // parameters, so they are written even when no parameter of that name exists.
            if (BidGroupingInTable)
            {
                AddValue(ref row, "Type", e.Element.Name);
                AddValue(ref row, "Document", e.Document);
                AddValue(ref row, "Id", e.Id);
                AddValue(ref row, "Category", e.Category);
                AddValue(ref row, "Phase", e.Phase);
                AddValue(ref row, "Family", e.Family);
                AddValue(ref row, "Type Mark", e.TypeMark);
                AddValue(ref row, "Level", e.Level);
                AddValue(ref row, "Department", e.Department);
                AddValue(ref row, "Room Name", e.RoomName);
                AddValue(ref row, "Room Number", e.RoomNumber);
                AddValue(ref row, "Functionality", e.Functionality);
                AddValue(ref row, "Host Category", e.HostCategory);
                AddValue(ref row, "Host Family", e.HostFamily);
                AddValue(ref row, "Host Type", e.HostType);
                AddValue(ref row, "Host Mark", e.HostMark);
                AddValue(ref row, "Host Type Mark", e.HostTypeMark);
                AddValue(ref row, "Host Keynote", e.HostTypeKeyNote);
                AddValue(ref row, "Host Comments", e.HostComments);
                AddValue(ref row, "Host ID", e.HostID);
                AddValue(ref row, "System Name", e.SystemName);
                AddValue(ref row, "System Type", e.SystemType);
                AddValue(ref row, "Space Name", e.SpaceName);
                AddValue(ref row, "Space Number", e.SpaceNumber);
                AddValue(ref row, "Zone Name", e.ZoneName);
                AddValue(ref row, "Assembly Category", e.AssemblyCategory);
                AddValue(ref row, "Assembly ID", e.AssemblyID);
                AddValue(ref row, "Assembly Mark", e.AssemblyMark);
                AddValue(ref row, "Assembly Family", e.AssemblyFamily);
                AddValue(ref row, "Assembly Type", e.AssemblyType);

                // The BID_ values and NestLevel are guarded together, so an exception in any of
                // them skips those still left in this block.
                try
                {
                    AddValue(ref row, "BID_Keynote", e.BID_Keynote);
                    AddValue(ref row, "BID_Phase", e.BID_Phase);
                    AddValue(ref row, "NestLevel", ElementInfoCS.GetNestLevel(e.Element));
                }
                catch { }
            }

            // Same per-storage conversion as the builders; here element id parameters stay in the
            // name set unless reading them fails.
            foreach (Parameter p in parameterValues.Values)
            {
                try
                {
                    StorageType storageType = p.StorageType;
                    switch (storageType)
                    {
                        case Autodesk.Revit.DB.StorageType.Integer:
                            if (p.Definition.ParameterType == Autodesk.Revit.DB.ParameterType.YesNo)
                            {
                                AddValue(ref row, p.Definition.Name, p.AsInteger() > 0 ? true : false);
                            }
                            else
                            {
                                AddValue(ref row, p.Definition.Name, p.AsInteger());
                            }
                            break;
                        case Autodesk.Revit.DB.StorageType.Double:
                            AddValue(ref row, p.Definition.Name, MyUnit.CovertFromApiWithRounding(p));
                            break;
                        case Autodesk.Revit.DB.StorageType.String:
                            AddValue(ref row, p.Definition.Name, p.AsString());
                            break;
                        case Autodesk.Revit.DB.StorageType.ElementId:
                            ElementId elementId = p.AsElementId();
                            // Negative ids give an empty string; otherwise the referenced
                            // element's Name is stored.
                            if (elementId != null && elementId.IntegerValue >= 0)
                            {
                                var element = ElementInfoCS.GetElement(e.Element.Document, elementId);
                                AddValue(ref row, p.Definition.Name, element.Name);
                            }
                            else
                            {
                                AddValue(ref row, p.Definition.Name, "");
                            }
                            break;
                    }
                }
                catch (Exception)
                {
                    // Only a failure to read a value removes the name; a missing column does not,
                    // because AddValue catches nothing here and just skips it.
                    parameterNames.Remove(p.Definition.Name);
                }
            }

            // Existing rows are already in the table, so only a newly made row is added.
            if (addRow)
                dt.Rows.Add(row);
        }

        /// <summary>
        /// Writes a value only when the row's table has a column of that name; a value the column
        /// type rejects is logged and ignored.
        /// </summary>
        private static void AddValue(ref DataRow row, string rowName, object value)
        {
            try
            {
                // Column lookup through row.Table means the row must belong to or be created from
                // a table.
                if (row.Table.Columns.Contains(rowName))
                {
                    row[rowName] = value;
                }
            }
            catch (Exception ex)
            {
                // The debug message is the only trace of a rejected value; the cell keeps its
                // prior content.
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }

        }
        #endregion

        /// <summary>
        /// Builder for opening elements: collects names through NewMethodOpenings, adds columns
        /// through AddCoumnsByAllParameters, and fills rows through NewMethodOpeningsRow. It never
        /// shows the Progress dialog itself.
        /// </summary>
        public DataTable BuildTableOpenings(List<ElementInfoCS> elements, HashSet<string> hiddenColumns, HashSet<string> hiddenParameters, ref Dictionary<string, ParameterInfo> allParameters, ref Dictionary<string, ParameterInfo> commonParameters, List<Document> allDocuments, bool addBidGouping, bool BidGroupingInTable, ref Dictionary<string, ParameterInfo> groupingFields)
        {
            bool commonParametersSet = false;
            bool addHiddenParameter = false;
            allParameters = new Dictionary<string, ParameterInfo>();
            commonParameters = new Dictionary<string, ParameterInfo>();

            DataTable dt = new DataTable();
            try
            {
                dt.Columns.Add("ZALTEZAElementHid", typeof(ElementInfoCS));
                hiddenColumns.Add("ZALTEZAElementHid");
                dt.Columns.Add("ZALTEZAElementHIDParameters", typeof(HashSet<string>));
                hiddenColumns.Add("ZALTEZAElementHIDParameters");
                // Type is always registered here as a type-level entry, independent of
                // addBidGouping.
                ParameterInfo typeParameterInfo = GlobalValuesBID.GetTypeParameterInfo();
                typeParameterInfo.Instance = false;
                allParameters.Add("Type", typeParameterInfo);
                if (addBidGouping)
                {
                    allParameters.Add("Document", new ParameterInfo("Document", Autodesk.Revit.DB.StorageType.String, "globalCaptionDocument"));
                    allParameters.Add("Id", new ParameterInfo("Id", Autodesk.Revit.DB.StorageType.Integer, "globalCaptionId"));
                    allParameters.Add("Category", new ParameterInfo("Category", Autodesk.Revit.DB.StorageType.String, "globalCaptionCategory"));
                    allParameters.Add("Phase", new ParameterInfo("Phase", Autodesk.Revit.DB.StorageType.String, "globalCaptionPhase"));
                    allParameters.Add("Family", new ParameterInfo("Family", Autodesk.Revit.DB.StorageType.String, "globalCaptionFamily"));
                    allParameters.Add("Type Mark", new ParameterInfo("Type Mark", Autodesk.Revit.DB.StorageType.String, "globalCaptionTypeMark"));
                    allParameters.Add("Level", new ParameterInfo("Level", Autodesk.Revit.DB.StorageType.String, "globalCaptionLevel"));
                    allParameters.Add("Department", new ParameterInfo("Department", Autodesk.Revit.DB.StorageType.String, "globalCaptionDepartment"));
                    allParameters.Add("Room Name", new ParameterInfo("Room Name", Autodesk.Revit.DB.StorageType.String, "globalCaptionRoomName"));
                    allParameters.Add("Room Number", new ParameterInfo("Room Number", Autodesk.Revit.DB.StorageType.String, "globalCaptionRoomNumber"));
                    allParameters.Add("Functionality", new ParameterInfo("Functionality", Autodesk.Revit.DB.StorageType.String, "globalCaptionFunctionality"));
                    allParameters.Add("Host Family", new ParameterInfo("Host Family", Autodesk.Revit.DB.StorageType.String, "globalCaptionHostFamily"));
                    allParameters.Add("Host Type", new ParameterInfo("Host Type", Autodesk.Revit.DB.StorageType.String, "globalCaptionHostType"));
                    allParameters.Add("Host Type Mark", new ParameterInfo("Host Type Mark", Autodesk.Revit.DB.StorageType.String, "globalCaptionHostTypeMark"));
                    allParameters.Add("Host Keynote", new ParameterInfo("Host Keynote", Autodesk.Revit.DB.StorageType.String, "globalCaptionHostKeynote"));
                    allParameters.Add("Host Mark", new ParameterInfo("Host Mark", Autodesk.Revit.DB.StorageType.String, "globalCaptionHostMark"));
                    allParameters.Add("Host Comments", new ParameterInfo("Host Comments", Autodesk.Revit.DB.StorageType.String, "globalCaptionHostComments"));
                    allParameters.Add("Host ID", new ParameterInfo("Host ID", Autodesk.Revit.DB.StorageType.String, "globalCaptionHostID"));
                    allParameters.Add("Space Name", new ParameterInfo("Space Name", Autodesk.Revit.DB.StorageType.String, "globalCaptionSpaceName"));
                    allParameters.Add("Space Number", new ParameterInfo("Space Number", Autodesk.Revit.DB.StorageType.String, "globalCaptionSpaceNumber"));
                    allParameters.Add("Zone Name", new ParameterInfo("Zone Name", Autodesk.Revit.DB.StorageType.String, "globalCaptionZoneName"));
                    allParameters.Add("NestLevel", new ParameterInfo("NestLevel", Autodesk.Revit.DB.StorageType.Integer, "globalCaptionNestLevel"));
                }

                // Returns the same grouping field list as the grouped BuildTable.
                groupingFields = GetHidenGroupingFieldParameterInfoRefactor();

                // Grouping columns first, so later same-named parameter columns are skipped by
                // AddCoumnsByAllParameters.
                AddGroupingColumns(dt);
                // Runs at most once because the body ends with break.
                while (!showProgressBar || !Progress.WasTerminatedByUser)
                {
                    foreach (ElementInfoCS e in elements)
                    {
                        // The returned flag must be fed back on each call, or every element would
                        // reseed commonParameters instead of narrowing it.
                        commonParametersSet = NewMethodOpenings(hiddenParameters, allParameters, commonParameters, addHiddenParameter, commonParametersSet, e);
                    }

                    // Columns are added only after all names are known, so every row has a cell
                    // for every collected parameter.
                    AddCoumnsByAllParameters(allParameters, dt);

                    Dictionary<string, Parameter> parameterValues = new Dictionary<string, Parameter>();
                    // The dictionary is shared across rows and cleared by
                    // GetParameterNamesAndValuesTEMP on each call.
                    foreach (ElementInfoCS e in elements)
                    {
                        // Must run before NewMethodOpeningsRow for the same element, since it
                        // loads parameterValues with that element's parameters.
                        HashSet<string> parameterNames1 = GetParameterNamesAndValuesTEMP(hiddenParameters, parameterValues, e);
                        DataRow row = dt.NewRow();

                        // The row is filled before being added, so a failing indexer inside the
                        // grouping block does not leave a half-added row.
                        NewMethodOpeningsRow(BidGroupingInTable, parameterValues, e, parameterNames1, row);
                        dt.Rows.Add(row);

                        // Checked after each row; rows added so far remain in the table.
                        if (Progress.WasTerminatedByUser)
                        {
                            break;
                        }
                    }

                    break;
                }

                if (showProgressBar)
                {
                    Progress.Hide(true);
                }

                if (showProgressBar && Progress.WasTerminatedByUser)
                {
                    return null;
                }

            }
            catch (Exception)
            {
                throw;
            }
            return dt;
        }
        /// <summary>
        /// Rebuilds an openings table from pairs of an element and a row from an earlier table:
        /// element data is refreshed, while opening tracking cells such as UNIQUE_ID, the change
        /// types and the virtual-row flag are copied across. Item1 may be null; such rows get only
        /// the copied cells and the hidden-name set.
        /// </summary>
        public DataTable BuildTableOpenings2(List<Tuple<ElementInfoCS, DataRow>> elements, HashSet<string> hiddenColumns, HashSet<string> hiddenParameters, ref Dictionary<string, ParameterInfo> allParameters, ref Dictionary<string, ParameterInfo> commonParameters, List<Document> allDocuments, bool addBidGouping, bool BidGroupingInTable, ref Dictionary<string, ParameterInfo> groupingFields)
        {
            bool commonParametersSet = false;
            bool addHiddenParameter = false;
            allParameters = new Dictionary<string, ParameterInfo>();
            commonParameters = new Dictionary<string, ParameterInfo>();

            DataTable dt = new DataTable();
            try
            {
                // These tracking columns are created first and are filled only from the source
                // rows further down.
                dt.Columns.Add("PelreLiaHasWHParam", typeof(bool));
                dt.Columns.Add("OpeningInfo", typeof(OpeningInfo));
                dt.Columns.Add("ElementUID", typeof(string));
                dt.Columns.Add("WindowUID", typeof(string));
                dt.Columns.Add("OpeningUID", typeof(string));
                dt.Columns.Add("OpeningCutsUID", typeof(string));
                dt.Columns.Add(GlobalParametersOpenings.ChangeTypeOpeningFiledName, typeof(ElementChangeType));
                dt.Columns.Add("ChangeTypeWindow", typeof(ElementChangeType));
                dt.Columns.Add("UNIQUE_ID", typeof(string));
                dt.Columns.Add("IS_VIRTUAL_ROW", typeof(bool));
                // The visibility flag column name comes from GlobalConstantsBid, so it matches the
                // name the source rows use.
                dt.Columns.Add(GlobalConstantsBid.ZALTEZARowVisible_ParameterName, typeof(bool));
                dt.Columns.Add("ZALTEZAElementHid", typeof(ElementInfoCS));
                hiddenColumns.Add("ZALTEZAElementHid");
                dt.Columns.Add("ZALTEZAElementHIDParameters", typeof(HashSet<string>));
                hiddenColumns.Add("ZALTEZAElementHIDParameters");
                // Adds Type and, with addBidGouping, the other grouping entries to allParameters;
                // the dictionary is new, so no duplicate key is possible here.
                AddBIDGroupingParameters(allParameters, addBidGouping);

                groupingFields = GetHidenGroupingFieldParameterInfoRefactor();

                AddGroupingColumns(dt);
                // Single pass as in the other builders.
                while (!showProgressBar || !Progress.WasTerminatedByUser)
                {
                    foreach (Tuple<ElementInfoCS, DataRow> e in elements)
                    {
                        // NewMethodOpenings ignores a null element and returns the flag unchanged.
                        commonParametersSet = NewMethodOpenings(hiddenParameters, allParameters, commonParameters, addHiddenParameter, commonParametersSet, e.Item1);
                    }

                    AddCoumnsByAllParameters(allParameters, dt);

                    Dictionary<string, Parameter> parameterValues = new Dictionary<string, Parameter>();
                    // Added with only a name, so DataTable makes it a string column; it mirrors
                    // UNIQUE_ID under a space-separated name.
                    dt.Columns.Add("Unique ID");
                    foreach (Tuple<ElementInfoCS, DataRow> e in elements)
                    {
                        // For a null element the dictionary stays empty, so the value loop in
                        // NewMethodOpeningsRow writes nothing.
                        HashSet<string> parameterNames1 = GetParameterNamesAndValuesTEMP(hiddenParameters, parameterValues, e.Item1);
                        DataRow row = dt.NewRow();

                        NewMethodOpeningsRow(BidGroupingInTable, parameterValues, e.Item1, parameterNames1, row);
                        // Each source row must have these columns, or the indexer throws and the
                        // whole build fails through the rethrow below.
                        row["UNIQUE_ID"] = e.Item2["UNIQUE_ID"];
                        row["IS_VIRTUAL_ROW"] = e.Item2["IS_VIRTUAL_ROW"];
                        row[GlobalConstantsBid.ZALTEZARowVisible_ParameterName] = e.Item2[GlobalConstantsBid.ZALTEZARowVisible_ParameterName];
                        row["Unique ID"] = e.Item2["UNIQUE_ID"];
                        row["OpeningInfo"] = e.Item2["OpeningInfo"];
                        row["ElementUID"] = e.Item2["ElementUID"];
                        row["WindowUID"] = e.Item2["WindowUID"];
                        row["OpeningUID"] = e.Item2["OpeningUID"];
                        row["OpeningCutsUID"] = e.Item2["OpeningCutsUID"];
                        row[GlobalParametersOpenings.ChangeTypeOpeningFiledName] = e.Item2[GlobalParametersOpenings.ChangeTypeOpeningFiledName];
                        row["ChangeTypeWindow"] = e.Item2["ChangeTypeWindow"];

                        // Only this cell is guarded, so source rows from tables without
                        // PelreLiaHasWHParam are still accepted.
                        try
                        {
                            row["PelreLiaHasWHParam"] = e.Item2["PelreLiaHasWHParam"];
                        }
                        catch { }

                        dt.Rows.Add(row);

                        if (Progress.WasTerminatedByUser)
                        {
                            break;
                        }
                    }

                    break;
                }

                if (showProgressBar)
                {
                    Progress.Hide(true);
                }

                if (showProgressBar && Progress.WasTerminatedByUser)
                {
                    return null;
                }

            }
            catch (Exception)
            {
                throw;
            }
            return dt;
        }

        /// <summary>
        /// Registers Type as a type-level entry, plus the other grouping entries when addBidGouping
        /// is true; Dictionary.Add throws on an existing key, so allParameters must not already
        /// contain these names.
        /// </summary>
        public static void AddBIDGroupingParameters(Dictionary<string, ParameterInfo> allParameters, bool addBidGouping)
        {
            // Instance is set to false on the ParameterInfo returned by GetTypeParameterInfo
            // before it is stored.
            ParameterInfo typeParameterInfo = GlobalValuesBID.GetTypeParameterInfo();
            typeParameterInfo.Instance = false;
            allParameters.Add("Type", typeParameterInfo);
            if (addBidGouping)
            {
                allParameters.Add("Document", new ParameterInfo("Document", Autodesk.Revit.DB.StorageType.String, "globalCaptionDocument"));
                allParameters.Add("Id", new ParameterInfo("Id", Autodesk.Revit.DB.StorageType.Integer, "globalCaptionId"));
                allParameters.Add("Category", new ParameterInfo("Category", Autodesk.Revit.DB.StorageType.String, "globalCaptionCategory"));
                allParameters.Add("Phase", new ParameterInfo("Phase", Autodesk.Revit.DB.StorageType.String, "globalCaptionPhase"));
                allParameters.Add("Family", new ParameterInfo("Family", Autodesk.Revit.DB.StorageType.String, "globalCaptionFamily"));
                allParameters.Add("Level", new ParameterInfo("Level", Autodesk.Revit.DB.StorageType.String, "globalCaptionLevel"));
                allParameters.Add("Department", new ParameterInfo("Department", Autodesk.Revit.DB.StorageType.String, "globalCaptionDepartment"));
                allParameters.Add("Room Name", new ParameterInfo("Room Name", Autodesk.Revit.DB.StorageType.String, "globalCaptionRoomName"));
                allParameters.Add("Room Number", new ParameterInfo("Room Number", Autodesk.Revit.DB.StorageType.String, "globalCaptionRoomNumber"));
                allParameters.Add("Functionality", new ParameterInfo("Functionality", Autodesk.Revit.DB.StorageType.String, "globalCaptionFunctionality"));
                allParameters.Add("Host Family", new ParameterInfo("Host Family", Autodesk.Revit.DB.StorageType.String, "globalCaptionHostFamily"));
                allParameters.Add("Host Type", new ParameterInfo("Host Type", Autodesk.Revit.DB.StorageType.String, "globalCaptionHostType"));
                allParameters.Add("Host Mark", new ParameterInfo("Host Mark", Autodesk.Revit.DB.StorageType.String, "globalCaptionHostMark"));
                allParameters.Add("Host Type Mark", new ParameterInfo("Host Type Mark", Autodesk.Revit.DB.StorageType.String, "globalCaptionHostTypeMark"));
                allParameters.Add("Host Comments", new ParameterInfo("Host Comments", Autodesk.Revit.DB.StorageType.String, "globalCaptionHostComments"));
                allParameters.Add("Host ID", new ParameterInfo("Host ID", Autodesk.Revit.DB.StorageType.String, "globalCaptionHostID"));
                allParameters.Add("Space Name", new ParameterInfo("Space Name", Autodesk.Revit.DB.StorageType.String, "globalCaptionSpaceName"));
                allParameters.Add("Space Number", new ParameterInfo("Space Number", Autodesk.Revit.DB.StorageType.String, "globalCaptionSpaceNumber"));
                allParameters.Add("Zone Name", new ParameterInfo("Zone Name", Autodesk.Revit.DB.StorageType.String, "globalCaptionZoneName"));
                allParameters.Add("NestLevel", new ParameterInfo("NestLevel", Autodesk.Revit.DB.StorageType.Integer, "globalCaptionNestLevel"));
            }
        }

        /// <summary>
        /// Clears and refills the caller's parameterValues with the element's parameters and
        /// returns the names of its writable instance parameters; a null element gives an empty set
        /// and an empty dictionary.
        /// </summary>
        public static HashSet<string> GetParameterNamesAndValuesTEMP(HashSet<string> hiddenParameters, Dictionary<string, Parameter> parameterValues, ElementInfoCS e)
        {
            HashSet<string> parameterNames1 = new HashSet<string>();
            // Clearing happens before the null check, so leftover values from the previous element
            // never reach a row for a null element.
            parameterValues.Clear();
            if (e != null)
            {
                foreach (Parameter p in e.Element.Parameters)
                {
                    if (!hiddenParameters.Contains(p.Definition.Name) && !parameterValues.ContainsKey(p.Definition.Name))
                    {
                        parameterValues.Add(p.Definition.Name, p);

                        // Only writable instance parameters count as editable; type parameters are
                        // stored for reading only.
                        if (!p.IsReadOnly)
                            parameterNames1.Add(p.Definition.Name);
                    }
                }
                ElementId typeId = e.Element.GetTypeId();
                Element typeElement = ElementInfoCS.GetElement(e.Element.Document, typeId);
                // Type parameters fill only names the instance did not supply.
                if (typeElement != null)
                {
                    foreach (Parameter p in typeElement.Parameters)
                    {
                        if (!hiddenParameters.Contains(p.Definition.Name) && !parameterValues.ContainsKey(p.Definition.Name))
                        {
                            parameterValues.Add(p.Definition.Name, p);
                        }
                    }
                }
            }

            return parameterNames1;
        }

        /// <summary>
        /// Adds a typed column for each collected parameter whose name is not already a column, so
        /// grouping columns and earlier columns keep their type.
        /// </summary>
        public static void AddCoumnsByAllParameters(Dictionary<string, ParameterInfo> allParameters, DataTable dt)
        {
            foreach (ParameterInfo p in allParameters.Values)
            {
                try
                {
                    switch (p.StorageType)
                    {
                        case Autodesk.Revit.DB.StorageType.Integer:
                            if (p.ParameterType == Autodesk.Revit.DB.ParameterType.YesNo)
                            {
                                // Each Contains check makes the DuplicateNameException catch a
                                // second guard only.
                                if (!dt.Columns.Contains(p.Name))
                                {
                                    dt.Columns.Add(p.Name, typeof(bool));
                                }
                            }
                            else
                            {
                                if (!dt.Columns.Contains(p.Name))
                                {
                                    dt.Columns.Add(p.Name, typeof(int));
                                }
                            }
                            break;
                        case Autodesk.Revit.DB.StorageType.Double:
                            if (!dt.Columns.Contains(p.Name))
                            {
                                dt.Columns.Add(p.Name, typeof(double));
                            }
                            break;
                        case Autodesk.Revit.DB.StorageType.String:
                            if (!dt.Columns.Contains(p.Name))
                            {
                                dt.Columns.Add(p.Name, typeof(string));
                            }
                            break;
                        case Autodesk.Revit.DB.StorageType.ElementId:
                            if (!dt.Columns.Contains(p.Name))
                            {
                                dt.Columns.Add(p.Name, typeof(string));
                            }
                            break;
                    }
                }
                catch (DuplicateNameException)
                {
                }
            }
        }

        /// <summary>
        /// Writes an element's grouping values and parameter values into a detached row; the caller
        /// adds the row to the table. The hidden cells are set even when the element is null.
        /// </summary>
        public static void NewMethodOpeningsRow(bool BidGroupingInTable, Dictionary<string, Parameter> parameterValues, ElementInfoCS e, HashSet<string> parameterNames, DataRow row)
        {
            row["ZALTEZAElementHid"] = e;
            // The localized Type caption is added to the name set before the set is stored in the
            // row.
            parameterNames.Add(Localization.GetString("globalCaptionType"));
            row["ZALTEZAElementHIDParameters"] = parameterNames;
            // Grouping cells are written only with an element; unlike ProceedElement, the indexer
            // is used directly, so each column named here must exist, which AddGroupingColumns
            // provides.
            if (BidGroupingInTable && e != null)
            {
                row["Type"] = e.Element.Name;
                row["Document"] = e.Document;
                row["Id"] = e.Id;
                row["Category"] = e.Category;
                row["Phase"] = e.Phase;
                row["Family"] = e.Family;
                row["Type Mark"] = e.TypeMark;
                row["Level"] = e.Level;
                row["Department"] = e.Department;
                row["Room Name"] = e.RoomName;
                row["Room Number"] = e.RoomNumber;
                row["Functionality"] = e.Functionality;
                row["Host Category"] = e.HostCategory;
                row["Host Family"] = e.HostFamily;
                row["Host Type"] = e.HostType;
                row["Host Mark"] = e.HostMark;
                row["Host Type Mark"] = e.HostTypeMark;
                row["Host Keynote"] = e.HostTypeKeyNote;
                row["Host Comments"] = e.HostComments;
                row["Host ID"] = e.HostID;
                row["System Name"] = e.SystemName;
                row["System Type"] = e.SystemType;
                row["Space Name"] = e.SpaceName;
                row["Space Number"] = e.SpaceNumber;
                row["Zone Name"] = e.ZoneName;
                row["Assembly Category"] = e.AssemblyCategory;
                row["Assembly ID"] = e.AssemblyID;
                row["Assembly Mark"] = e.AssemblyMark;
                row["Assembly Family"] = e.AssemblyFamily;
                row["Assembly Type"] = e.AssemblyType;
                // BID_Keynote, BID_Phase and NestLevel share one guard; a failure there skips the
                // rest of the three.
                try
                {
                    row["BID_Keynote"] = e.BID_Keynote;
                    row["BID_Phase"] = e.BID_Phase;
                    row["NestLevel"] = ElementInfoCS.GetNestLevel(e.Element);
                }
                catch { }
            }
            // Same storage conversions as ProceedElement; values are written straight through the
            // indexer.
            foreach (Parameter p in parameterValues.Values)
            {
                try
                {
                    StorageType storageType = p.StorageType;
                    switch (storageType)
                    {
                        case Autodesk.Revit.DB.StorageType.Integer:
                            if (p.Definition.ParameterType == Autodesk.Revit.DB.ParameterType.YesNo)
                            {
                                row[p.Definition.Name] = (p.AsInteger() > 0 ? true : false);
                            }
                            else
                            {
                                row[p.Definition.Name] = p.AsInteger();
                            }
                            break;
                        case Autodesk.Revit.DB.StorageType.Double:
                            row[p.Definition.Name] = MyUnit.CovertFromApiWithRounding(p);
                            break;
                        case Autodesk.Revit.DB.StorageType.String:
                            row[p.Definition.Name] = p.AsString();
                            break;
                        case Autodesk.Revit.DB.StorageType.ElementId:
                            ElementId elementId = p.AsElementId();
                            // Negative ids become an empty string; otherwise the referenced
                            // element's name is shown.
                            if (elementId != null && elementId.IntegerValue >= 0)
                            {
                                var element = ElementInfoCS.GetElement(e.Element.Document, elementId);
                                row[p.Definition.Name] = element.Name;
                            }
                            else
                            {
                                row[p.Definition.Name] = "";
                            }
                            break;
                    }
                }
                catch (Exception)
                {
                    // A failed read or write removes the name from the set already stored in the
                    // row.
                    parameterNames.Remove(p.Definition.Name);
                }
            }
        }

        /// <summary>
        /// Pass-one step for one element: adds new visible parameter names to allParameters, then
        /// seeds or narrows commonParameters, and returns whether commonParameters has been seeded.
        /// </summary>
        public static bool NewMethodOpenings(HashSet<string> hiddenParameters, Dictionary<string, ParameterInfo> allParameters, Dictionary<string, ParameterInfo> commonParameters, bool addHiddenParameter, bool commonParametersSet, ElementInfoCS e)
        {
            if (e != null)
            {
                // A new set per call, so nothing carries over between elements.
                HashSet<string> parameterNames = new HashSet<string>();

                // Fixed to true, so the grouping names are always counted as present and never
                // drop out of commonParameters.
                bool addBidGouping = true;
                parameterNames.Clear();
                if (addBidGouping)
                {
                    parameterNames.Add("Type");
                    parameterNames.Add("Document");
                    parameterNames.Add("Id");
                    parameterNames.Add("Category");
                    parameterNames.Add("Phase");
                    parameterNames.Add("Family");
                    parameterNames.Add("Type Mark");
                    parameterNames.Add("Level");
                    parameterNames.Add("Room Name");
                    parameterNames.Add("Room Number");
                    parameterNames.Add("Functionality");
                    parameterNames.Add("Host Family");
                    parameterNames.Add("Host Type");
                    parameterNames.Add("Host Mark");
                    parameterNames.Add("Host Type Mark");
                    parameterNames.Add("Host Keynote");
                    parameterNames.Add("Host Comments");
                    parameterNames.Add("Host ID");
                    parameterNames.Add("Space Name");
                    parameterNames.Add("Space Number");
                    parameterNames.Add("Zone Name");
                    parameterNames.Add("NestLevel");
                }

                // With addHiddenParameter false, a parameter that ParameterUtilities reports as
                // hidden is neither registered nor counted, with no make-visible prefix exception
                // here.
                foreach (Parameter p in e.Element.Parameters)
                {
                    if (!hiddenParameters.Contains(p.Definition.Name))
                    {

                        if (!allParameters.ContainsKey(p.Definition.Name))
                        {
                            if (!addHiddenParameter)
                            {
                                if (!ParameterUtilities.IsParameterHidden(p.Definition))
                                {
                                    allParameters.Add(p.Definition.Name, new ParameterInfo(p, true));
                                }
                            }
                            else
                            {
                                allParameters.Add(p.Definition.Name, new ParameterInfo(p, true));
                            }
                        }
                        // The name set follows the same visibility test so commonParameters
                        // narrows by visible names only.
                        if ((!addHiddenParameter) && !ParameterUtilities.IsParameterHidden(p.Definition))
                        {
                            parameterNames.Add(p.Definition.Name);
                        }
                    }
                }

                ElementId typeId = e.Element.GetTypeId();
                Element typeElement = ElementInfoCS.GetElement(e.Element.Document, typeId);

                if (typeElement != null)
                {
                    foreach (Parameter p in typeElement.Parameters)
                    {
                        if (!hiddenParameters.Contains(p.Definition.Name))
                        {
                            if (!allParameters.ContainsKey(p.Definition.Name))
                            {
                                if (!addHiddenParameter)
                                {
                                    if (!ParameterUtilities.IsParameterHidden(p.Definition))
                                    {
                                        allParameters.Add(p.Definition.Name, new ParameterInfo(p, false));
                                    }
                                }
                                else
                                {
                                    allParameters.Add(p.Definition.Name, new ParameterInfo(p, false));
                                }
                            }
                            if ((!addHiddenParameter) && !ParameterUtilities.IsParameterHidden(p.Definition))
                            {
                                parameterNames.Add(p.Definition.Name);
                            }
                        }
                    }
                }

                // On the first element, keys are copied under a guard, so a key already present in
                // commonParameters is skipped instead of aborting the copy.
                if (!commonParametersSet)
                {
                    foreach (string key in allParameters.Keys.ToList())
                    {
                        try
                        {
                            commonParameters.Add(key, allParameters[key]);

                        }
                        catch { }
                    }
                    commonParametersSet = true;
                }
                else
                {
                    // Keys are copied with ToList so removal does not disturb enumeration.
                    foreach (string key in commonParameters.Keys.ToList())
                    {
                        if (!parameterNames.Contains(key))
                        {
                            commonParameters.Remove(key);
                        }
                    }
                }
            }

            // Returns the input flag untouched for a null element.
            return commonParametersSet;
        }

        /// <summary>
        /// Builds a name-to-ParameterInfo list of grouping fields without built-in parameter links.
        /// </summary>
        private Dictionary<string, ParameterInfo> GetHidenGroupingFieldParameterInfo()
        {
            Dictionary<string, ParameterInfo> hiddenGroupingFields = new Dictionary<string, ParameterInfo>();

            hiddenGroupingFields.Add("Type", GlobalValuesBID.GetTypeParameterInfo());
            hiddenGroupingFields.Add("Document", new ParameterInfo("Document", Autodesk.Revit.DB.StorageType.String, "globalCaptionDocument"));
            hiddenGroupingFields.Add("Id", new ParameterInfo("Id", Autodesk.Revit.DB.StorageType.Integer, "globalCaptionId"));
            hiddenGroupingFields.Add("Category", new ParameterInfo("Category", Autodesk.Revit.DB.StorageType.String, "globalCaptionCategory"));
            hiddenGroupingFields.Add("Phase", new ParameterInfo("Phase", Autodesk.Revit.DB.StorageType.String, "globalCaptionPhase"));
            hiddenGroupingFields.Add("Family", new ParameterInfo("Family", Autodesk.Revit.DB.StorageType.String, "globalCaptionFamily"));
            hiddenGroupingFields.Add("Level", new ParameterInfo("Level", Autodesk.Revit.DB.StorageType.String, "globalCaptionLevel"));
            hiddenGroupingFields.Add("Department", new ParameterInfo("Department", Autodesk.Revit.DB.StorageType.String, "globalCaptionDepartment"));
            hiddenGroupingFields.Add("Room Name", new ParameterInfo("Room Name", Autodesk.Revit.DB.StorageType.String, "globalCaptionRoomName"));
            hiddenGroupingFields.Add("Room Number", new ParameterInfo("Room Number", Autodesk.Revit.DB.StorageType.String, "globalCaptionRoomNumber"));
            hiddenGroupingFields.Add("Functionality", new ParameterInfo("Functionality", Autodesk.Revit.DB.StorageType.String, "globalCaptionFunctionality"));
            hiddenGroupingFields.Add("Host Category", new ParameterInfo("Host Category", Autodesk.Revit.DB.StorageType.String, "globalCaptionHostCategory"));
            hiddenGroupingFields.Add("Host Family", new ParameterInfo("Host Family", Autodesk.Revit.DB.StorageType.String, "globalCaptionHostFamily"));
            hiddenGroupingFields.Add("Host Type", new ParameterInfo("Host Type", Autodesk.Revit.DB.StorageType.String, "globalCaptionHostType"));
            hiddenGroupingFields.Add("Host Mark", new ParameterInfo("Host Mark", Autodesk.Revit.DB.StorageType.String, "globalCaptionHostMark"));
            hiddenGroupingFields.Add("Host ID", new ParameterInfo("Host ID", Autodesk.Revit.DB.StorageType.String, "globalCaptionHostID"));
            hiddenGroupingFields.Add("Space Name", new ParameterInfo("Space Name", Autodesk.Revit.DB.StorageType.String, "globalCaptionSpaceName"));
            hiddenGroupingFields.Add("Space Number", new ParameterInfo("Space Number", Autodesk.Revit.DB.StorageType.String, "globalCaptionSpaceNumber"));
            hiddenGroupingFields.Add("Zone Name", new ParameterInfo("Zone Name", Autodesk.Revit.DB.StorageType.String, "globalCaptionZoneName"));
            hiddenGroupingFields.Add("Assembly Category", new ParameterInfo("Assembly Family", Autodesk.Revit.DB.StorageType.String, "globalCaptionAssemblyCategory"));
            hiddenGroupingFields.Add("Assembly Family", new ParameterInfo("Assembly Family", Autodesk.Revit.DB.StorageType.String, "globalCaptionAssemblyFamily"));
            hiddenGroupingFields.Add("Assembly Type", new ParameterInfo("Assembly Type", Autodesk.Revit.DB.StorageType.String, "globalCaptionAssemblyType"));
            hiddenGroupingFields.Add("Assembly Mark", new ParameterInfo("Assembly Mark", Autodesk.Revit.DB.StorageType.String, "globalCaptionAssemblyMark"));
            hiddenGroupingFields.Add("Assembly ID", new ParameterInfo("Assembly ID", Autodesk.Revit.DB.StorageType.String, "globalCaptionAssemblyID"));
            hiddenGroupingFields.Add("BID_Phase", new ParameterInfo("BID_Phase", Autodesk.Revit.DB.StorageType.String, "globalCaptionBID_Phase"));
            hiddenGroupingFields.Add("BID_Keynote", new ParameterInfo("BID_Keynote", Autodesk.Revit.DB.StorageType.String, "globalCaptionBID_Keynote"));

            return hiddenGroupingFields;
        }

        /// <summary>
        /// Builds the grouping field list returned through groupingFields. Where a Revit built-in
        /// parameter exists the entry is flagged IsBuiltinParameter with its BuiltInParameter
        /// value; the others are plain string or integer entries resolved elsewhere.
        /// </summary>
        private Dictionary<string, ParameterInfo> GetHidenGroupingFieldParameterInfoRefactor()
        {
            Dictionary<string, ParameterInfo> hiddenGroupingFields = new Dictionary<string, ParameterInfo>();

            // The shared Type ParameterInfo is linked to ELEM_TYPE_PARAM.
            var parameterInfoForType = GlobalValuesBID.GetTypeParameterInfo();
            parameterInfoForType.IsBuiltinParameter = true;
            parameterInfoForType.BuiltinParam = Autodesk.Revit.DB.BuiltInParameter.ELEM_TYPE_PARAM;

            hiddenGroupingFields.Add("Type", parameterInfoForType);


            hiddenGroupingFields.Add("Document", new ParameterInfo("Document", Autodesk.Revit.DB.StorageType.String, "globalCaptionDocument"));

            var parameterInfoForId = new ParameterInfo("Id", Autodesk.Revit.DB.StorageType.Integer, "globalCaptionId");
            parameterInfoForId.IsBuiltinParameter = true;
            parameterInfoForId.BuiltinParam = Autodesk.Revit.DB.BuiltInParameter.ID_PARAM;
            hiddenGroupingFields.Add("Id", parameterInfoForId);

            var parameterInfoForCategory = new ParameterInfo("Category", Autodesk.Revit.DB.StorageType.String, "globalCaptionCategory");
            parameterInfoForCategory.IsBuiltinParameter = true;
            parameterInfoForCategory.BuiltinParam = Autodesk.Revit.DB.BuiltInParameter.ELEM_CATEGORY_PARAM;
            hiddenGroupingFields.Add("Category", parameterInfoForCategory);

            var parameterInfoForPhase = new ParameterInfo("Phase", Autodesk.Revit.DB.StorageType.String, "globalCaptionPhase");
            parameterInfoForPhase.IsBuiltinParameter = true;
            parameterInfoForPhase.BuiltinParam = Autodesk.Revit.DB.BuiltInParameter.PHASE_CREATED;
            hiddenGroupingFields.Add("Phase", parameterInfoForPhase);

            //Mark
            hiddenGroupingFields.Add("Mark", GlobalValuesBID.GetMarkParameterInfo());
            //Family


            var parameterInfoForFamily = new ParameterInfo("Family", Autodesk.Revit.DB.StorageType.String, "globalCaptionFamily");
            parameterInfoForFamily.IsBuiltinParameter = true;
            parameterInfoForFamily.BuiltinParam = Autodesk.Revit.DB.BuiltInParameter.ELEM_FAMILY_PARAM;
            hiddenGroupingFields.Add("Family", parameterInfoForFamily);


            var parameterInfoForLevel = new ParameterInfo("Level", Autodesk.Revit.DB.StorageType.String, "globalCaptionLevel");
            parameterInfoForLevel.IsBuiltinParameter = true;
            parameterInfoForLevel.BuiltinParam = Autodesk.Revit.DB.BuiltInParameter.SCHEDULE_LEVEL_PARAM;
            hiddenGroupingFields.Add("Level", parameterInfoForLevel);

            var parameterInfoForDepartment = new ParameterInfo("Department", Autodesk.Revit.DB.StorageType.String, "globalCaptionDepartment");
            parameterInfoForDepartment.IsBuiltinParameter = true;
            parameterInfoForDepartment.BuiltinParam = Autodesk.Revit.DB.BuiltInParameter.ROOM_DEPARTMENT;
            hiddenGroupingFields.Add("Department", parameterInfoForDepartment);

            var parameterInfoForRoomName = new ParameterInfo("Room Name", Autodesk.Revit.DB.StorageType.String, "globalCaptionRoomName");
            parameterInfoForRoomName.IsBuiltinParameter = true;
            parameterInfoForRoomName.BuiltinParam = Autodesk.Revit.DB.BuiltInParameter.ROOM_NAME;
            hiddenGroupingFields.Add("Room Name", parameterInfoForRoomName);

            var parameterInfoForRoomNumber = new ParameterInfo("Room Number", Autodesk.Revit.DB.StorageType.String, "globalCaptionRoomNumber");
            parameterInfoForRoomNumber.IsBuiltinParameter = true;
            parameterInfoForRoomNumber.BuiltinParam = Autodesk.Revit.DB.BuiltInParameter.ROOM_NUMBER;
            hiddenGroupingFields.Add("Room Number", parameterInfoForRoomNumber);

            hiddenGroupingFields.Add("Functionality", new ParameterInfo("Functionality", Autodesk.Revit.DB.StorageType.String, "globalCaptionFunctionality"));
            hiddenGroupingFields.Add("Host Category", new ParameterInfo("Host Category", Autodesk.Revit.DB.StorageType.String, "globalCaptionHostCategory"));
            hiddenGroupingFields.Add("Host Family", new ParameterInfo("Host Family", Autodesk.Revit.DB.StorageType.String, "globalCaptionHostFamily"));
            hiddenGroupingFields.Add("Host Type", new ParameterInfo("Host Type", Autodesk.Revit.DB.StorageType.String, "globalCaptionHostType"));
            hiddenGroupingFields.Add("Host Mark", new ParameterInfo("Host Mark", Autodesk.Revit.DB.StorageType.String, "globalCaptionHostMark"));


            var parameterInfoForHostId = new ParameterInfo("Host ID", Autodesk.Revit.DB.StorageType.String, "globalCaptionHostID");
            parameterInfoForHostId.IsBuiltinParameter = true;
            parameterInfoForHostId.BuiltinParam = Autodesk.Revit.DB.BuiltInParameter.HOST_ID_PARAM;
            hiddenGroupingFields.Add("Host ID", parameterInfoForHostId);

            var parameterInfoForSpaceName = new ParameterInfo("Space Name", Autodesk.Revit.DB.StorageType.String, "globalCaptionSpaceName");
            parameterInfoForSpaceName.IsBuiltinParameter = true;
            // Space Name and Space Number reuse the ROOM_NAME and ROOM_NUMBER built-ins.
            parameterInfoForSpaceName.BuiltinParam = Autodesk.Revit.DB.BuiltInParameter.ROOM_NAME;
            hiddenGroupingFields.Add("Space Name", parameterInfoForSpaceName);

            var parameterInfoForSpaceNumber = new ParameterInfo("Space Number", Autodesk.Revit.DB.StorageType.String, "globalCaptionSpaceNumber");
            parameterInfoForSpaceNumber.IsBuiltinParameter = true;
            parameterInfoForSpaceNumber.BuiltinParam = Autodesk.Revit.DB.BuiltInParameter.ROOM_NUMBER;
            hiddenGroupingFields.Add("Space Number", parameterInfoForSpaceNumber);

            var parameterInfoForZoneName = new ParameterInfo("Zone Name", Autodesk.Revit.DB.StorageType.String, "globalCaptionZoneName");
            parameterInfoForZoneName.IsBuiltinParameter = true;
            parameterInfoForZoneName.BuiltinParam = Autodesk.Revit.DB.BuiltInParameter.SPACE_ZONE_NAME;
            hiddenGroupingFields.Add("Zone Name", parameterInfoForZoneName);


            var parameterInfoForSystemName = new ParameterInfo("System Name", Autodesk.Revit.DB.StorageType.String, "globalCaptionSystemName");
            parameterInfoForSystemName.IsBuiltinParameter = true;
            // System Name is linked to RBS_SYSTEM_NAME_PARAM.
            parameterInfoForSystemName.BuiltinParam = Autodesk.Revit.DB.BuiltInParameter.RBS_SYSTEM_NAME_PARAM;
            hiddenGroupingFields.Add("System Name", parameterInfoForSystemName);


            var parameterInfoForSystemType = new ParameterInfo("System Type", Autodesk.Revit.DB.StorageType.String, "globalCaptionSystemType");
            parameterInfoForSystemType.IsBuiltinParameter = true;
            // System Type is linked to the duct system type built-in RBS_DUCT_SYSTEM_TYPE_PARAM.
            parameterInfoForSystemType.BuiltinParam = Autodesk.Revit.DB.BuiltInParameter.RBS_DUCT_SYSTEM_TYPE_PARAM;

            hiddenGroupingFields.Add("System Type", parameterInfoForSystemType);

            // Type Mark is linked to ALL_MODEL_TYPE_MARK.
            var parameterInfoForTypeMark = new ParameterInfo("Type Mark", Autodesk.Revit.DB.StorageType.String, "globalCaptionTypeMark");
            parameterInfoForTypeMark.IsBuiltinParameter = true;
            parameterInfoForTypeMark.BuiltinParam = Autodesk.Revit.DB.BuiltInParameter.ALL_MODEL_TYPE_MARK;
            hiddenGroupingFields.Add("Type Mark", parameterInfoForTypeMark);
            hiddenGroupingFields.Add("Host Comments", new ParameterInfo("Host Comments", Autodesk.Revit.DB.StorageType.String, "globalCaptionHostComments"));
            hiddenGroupingFields.Add("Host Keynote", new ParameterInfo("Host Keynote", Autodesk.Revit.DB.StorageType.String, "globalCaptionHostKeynote"));
            hiddenGroupingFields.Add("Host Type Mark", new ParameterInfo("Host Type Mark", Autodesk.Revit.DB.StorageType.String, "globalCaptionHostTypeMark"));
            hiddenGroupingFields.Add("NestLevel", new ParameterInfo("NestLevel", Autodesk.Revit.DB.StorageType.Integer, "globalCaptionNestLevel"));
            hiddenGroupingFields.Add("Assembly Category", new ParameterInfo("Assembly Category", Autodesk.Revit.DB.StorageType.String, "globalCaptionAssemblyCategory"));
            hiddenGroupingFields.Add("Assembly Family", new ParameterInfo("Assembly Family", Autodesk.Revit.DB.StorageType.String, "globalCaptionAssemblyFamily"));
            hiddenGroupingFields.Add("Assembly Type", new ParameterInfo("Assembly Type", Autodesk.Revit.DB.StorageType.String, "globalCaptionAssemblyType"));
            hiddenGroupingFields.Add("Assembly Mark", new ParameterInfo("Assembly Mark", Autodesk.Revit.DB.StorageType.String, "globalCaptionAssemblyMark"));
            hiddenGroupingFields.Add("Assembly ID", new ParameterInfo("Assembly ID", Autodesk.Revit.DB.StorageType.String, "globalCaptionAssemblyID"));
            hiddenGroupingFields.Add("BID_Phase", new ParameterInfo("BID_Phase", Autodesk.Revit.DB.StorageType.String, "globalCaptionBID_Phase"));
            hiddenGroupingFields.Add("BID_Keynote", new ParameterInfo("BID_Keynote", Autodesk.Revit.DB.StorageType.String, "globalCaptionBID_Keynote"));

            return hiddenGroupingFields;
        }

        /// <summary>
        /// Adds every fixed grouping column that is not yet present, so the call is harmless to
        /// repeat on the same table. Id is an int column and all others, including NestLevel, are
        /// string columns.
        /// </summary>
        public static void AddGroupingColumns(DataTable dt)
        {
            // Id is typed int so that it sorts and groups numerically.
            if (!dt.Columns.Contains("Id"))
            {
                dt.Columns.Add("Id", typeof(int));
            }

            if (!dt.Columns.Contains("Type"))
            {
                dt.Columns.Add("Type", typeof(string));
            }
            if (!dt.Columns.Contains("Document"))
            {
                dt.Columns.Add("Document", typeof(string));
            }
            if (!dt.Columns.Contains("Category"))
            {
                dt.Columns.Add("Category", typeof(string));
            }
            if (!dt.Columns.Contains("Phase"))
            {
                dt.Columns.Add("Phase", typeof(string));
            }
            if (!dt.Columns.Contains("Family"))
            {
                dt.Columns.Add("Family", typeof(string));
            }
            if (!dt.Columns.Contains("Type Mark"))
            {
                dt.Columns.Add("Type Mark", typeof(string));
            }
            if (!dt.Columns.Contains("Level"))
            {
                dt.Columns.Add("Level", typeof(string));
            }
            if (!dt.Columns.Contains("Department"))
            {
                dt.Columns.Add("Department", typeof(string));
            }
            if (!dt.Columns.Contains("Room Name"))
            {
                dt.Columns.Add("Room Name", typeof(string));
            }
            if (!dt.Columns.Contains("Room Number"))
            {
                dt.Columns.Add("Room Number", typeof(string));
            }
            if (!dt.Columns.Contains("Functionality"))
            {
                dt.Columns.Add("Functionality", typeof(string));
            }
            if (!dt.Columns.Contains("Host Category"))
            {
                dt.Columns.Add("Host Category", typeof(string));
            }
            if (!dt.Columns.Contains("Host Family"))
            {
                dt.Columns.Add("Host Family", typeof(string));
            }
            if (!dt.Columns.Contains("Host Type"))
            {
                dt.Columns.Add("Host Type", typeof(string));
            }
            if (!dt.Columns.Contains("Host Mark"))
            {
                dt.Columns.Add("Host Mark", typeof(string));
            }
            if (!dt.Columns.Contains("Host Type Mark"))
            {
                dt.Columns.Add("Host Type Mark", typeof(string));
            }
            if (!dt.Columns.Contains("Host Comments"))
            {
                dt.Columns.Add("Host Comments", typeof(string));
            }
            if (!dt.Columns.Contains("Host Keynote"))
            {
                dt.Columns.Add("Host Keynote", typeof(string));
            }
            if (!dt.Columns.Contains("Host ID"))
            {
                dt.Columns.Add("Host ID", typeof(string));
            }
            if (!dt.Columns.Contains("System Type"))
            {
                dt.Columns.Add("System Type", typeof(string));
            }
            if (!dt.Columns.Contains("System Name"))
            {
                dt.Columns.Add("System Name", typeof(string));
            }
            if (!dt.Columns.Contains("Space Name"))
            {
                dt.Columns.Add("Space Name", typeof(string));
            }
            if (!dt.Columns.Contains("Space Number"))
            {
                dt.Columns.Add("Space Number", typeof(string));
            }
            if (!dt.Columns.Contains("Zone Name"))
            {
                dt.Columns.Add("Zone Name", typeof(string));
            }
            if (!dt.Columns.Contains("Assembly Category"))
            {
                dt.Columns.Add("Assembly Category", typeof(string));
            }
            if (!dt.Columns.Contains("Assembly ID"))
            {
                dt.Columns.Add("Assembly ID", typeof(string));
            }
            if (!dt.Columns.Contains("Assembly Mark"))
            {
                dt.Columns.Add("Assembly Mark", typeof(string));
            }
            if (!dt.Columns.Contains("Assembly Family"))
            {
                dt.Columns.Add("Assembly Family", typeof(string));
            }
            if (!dt.Columns.Contains("Assembly Type"))
            {
                dt.Columns.Add("Assembly Type", typeof(string));
            }
            if (!dt.Columns.Contains("BID_Keynote"))
            {
                dt.Columns.Add("BID_Keynote", typeof(string));
            }
            if (!dt.Columns.Contains("BID_Phase"))
            {
                dt.Columns.Add("BID_Phase", typeof(string));
            }
            if (!dt.Columns.Contains("NestLevel"))
            {
                // NestLevel is created as string, while its ParameterInfo and
                // ElementInfoCS.GetNestLevel use an integer; integer values are converted when
                // written into this column.
                dt.Columns.Add("NestLevel", typeof(string));
            }
        }

        /// <summary>
        /// Builder that always adds the grouping entries and applies no hidden-parameter filter;
        /// doubles are rounded inline below.
        /// </summary>
        public DataTable BuildTable(List<ElementInfoCS> elements, HashSet<string> hiddenColumns, Dictionary<string, ParameterInfo> allParameters, Dictionary<string, ParameterInfo> commonParameters, List<Document> allDocuments)
        {
            bool commonParametersSet = false;
            // Because these two parameters are not ref, the dictionaries built below stay local to
            // this call and the caller's arguments are not changed.
            allParameters = new Dictionary<string, ParameterInfo>();
            commonParameters = new Dictionary<string, ParameterInfo>();

            DataTable dt = new DataTable();
            dt.Columns.Add("ZALTEZAElementHid", typeof(ElementInfoCS));
            hiddenColumns.Add("ZALTEZAElementHid");
            dt.Columns.Add("ZALTEZAElementHIDParameters", typeof(HashSet<string>));
            hiddenColumns.Add("ZALTEZAElementHIDParameters");
            // The grouping entries are registered unconditionally here.
            allParameters.Add("Type", GlobalValuesBID.GetTypeParameterInfo());
            allParameters.Add("Document", new ParameterInfo("Document", Autodesk.Revit.DB.StorageType.String, "globalCaptionDocument"));
            allParameters.Add("Id", new ParameterInfo("Id", Autodesk.Revit.DB.StorageType.Integer, "globalCaptionId"));
            allParameters.Add("Category", new ParameterInfo("Category", Autodesk.Revit.DB.StorageType.String, "globalCaptionCategory"));
            allParameters.Add("Phase", new ParameterInfo("Phase", Autodesk.Revit.DB.StorageType.String, "globalCaptionPhase"));
            allParameters.Add("Family", new ParameterInfo("Family", Autodesk.Revit.DB.StorageType.String, "globalCaptionFamily"));
            allParameters.Add("Level", new ParameterInfo("Level", Autodesk.Revit.DB.StorageType.String, "globalCaptionLevel"));
            allParameters.Add("Department", new ParameterInfo("Department", Autodesk.Revit.DB.StorageType.String, "globalCaptionDepartment"));
            allParameters.Add("Room Name", new ParameterInfo("Room Name", Autodesk.Revit.DB.StorageType.String, "globalCaptionRoomName"));
            allParameters.Add("Room Number", new ParameterInfo("Room Number", Autodesk.Revit.DB.StorageType.String, "globalCaptionRoomNumber"));
            allParameters.Add("Functionality", new ParameterInfo("Functionality", Autodesk.Revit.DB.StorageType.String, "globalCaptionFunctionality"));
            allParameters.Add("Host Family", new ParameterInfo("Host Family", Autodesk.Revit.DB.StorageType.String, "globalCaptionHostFamily"));
            allParameters.Add("Host Type", new ParameterInfo("Host Type", Autodesk.Revit.DB.StorageType.String, "globalCaptionHostType"));
            allParameters.Add("Host Mark", new ParameterInfo("Host Mark", Autodesk.Revit.DB.StorageType.String, "globalCaptionHostMark"));
            allParameters.Add("Host ID", new ParameterInfo("Host ID", Autodesk.Revit.DB.StorageType.String, "globalCaptionHostID"));
            allParameters.Add("Space Name", new ParameterInfo("Space Name", Autodesk.Revit.DB.StorageType.String, "globalCaptionSpaceName"));
            allParameters.Add("Space Number", new ParameterInfo("Space Number", Autodesk.Revit.DB.StorageType.String, "globalCaptionSpaceNumber"));
            allParameters.Add("Zone Name", new ParameterInfo("Zone Name", Autodesk.Revit.DB.StorageType.String, "globalCaptionZoneName"));

            if (showProgressBar)
            {
                Progress.Show(true);
                Progress.ProgressMargue();
                Progress.ShowCancelButton();
            }

            HashSet<string> parameterNames = new HashSet<string>();
            // Single pass, ended by the break after the row loop.
            while (!showProgressBar || !Progress.WasTerminatedByUser)
            {
                foreach (ElementInfoCS e in elements)
                {
                    parameterNames.Clear();
                    parameterNames.Add("Type");
                    parameterNames.Add("Document");
                    parameterNames.Add("Id");
                    parameterNames.Add("Category");
                    parameterNames.Add("Phase");
                    parameterNames.Add("Family");
                    parameterNames.Add("Level");
                    parameterNames.Add("Room Name");
                    parameterNames.Add("Room Number");
                    parameterNames.Add("Functionality");
                    parameterNames.Add("Host Family");
                    parameterNames.Add("Host Type");
                    parameterNames.Add("Host Mark");
                    parameterNames.Add("Host ID");
                    parameterNames.Add("Space Name");
                    parameterNames.Add("Space Number");
                    parameterNames.Add("Zone Name");


                    // Every parameter name is registered, with no hidden-parameter filter.
                    foreach (Parameter p in e.Element.Parameters)
                    {
                        if (!allParameters.ContainsKey(p.Definition.Name))
                        {
                            allParameters.Add(p.Definition.Name, new ParameterInfo(p, true));
                        }
                        parameterNames.Add(p.Definition.Name);
                    }

                    ElementId typeId = e.Element.GetTypeId();
                    Element typeElement = ElementInfoCS.GetElement(e.Element.Document, typeId);

                    if (typeElement != null)
                    {
                        foreach (Parameter p in typeElement.Parameters)
                        {
                            if (!allParameters.ContainsKey(p.Definition.Name))
                            {
                                allParameters.Add(p.Definition.Name, new ParameterInfo(p, false));
                            }
                            parameterNames.Add(p.Definition.Name);
                        }
                    }

                    // Seeding and narrowing of commonParameters as in the other builders.
                    if (!commonParametersSet)
                    {
                        foreach (string key in allParameters.Keys.ToList())
                        {
                            commonParameters.Add(key, allParameters[key]);
                        }
                        commonParametersSet = true;
                    }
                    else
                    {
                        foreach (string key in commonParameters.Keys.ToList())
                        {
                            if (!parameterNames.Contains(key))
                            {
                                commonParameters.Remove(key);
                            }
                        }
                    }

                    if (showProgressBar && Progress.WasTerminatedByUser)
                    {
                        break;
                    }
                }

                if (showProgressBar && Progress.WasTerminatedByUser)
                {
                    break;
                }

                // Same storage-to-column mapping as the other builders, without duplicate-name
                // guarding.
                foreach (ParameterInfo p in allParameters.Values)
                {
                    switch (p.StorageType)
                    {
                        case Autodesk.Revit.DB.StorageType.Integer:
                            if (p.ParameterType == Autodesk.Revit.DB.ParameterType.YesNo)
                            {
                                dt.Columns.Add(p.Name, typeof(bool));
                            }
                            else
                            {
                                dt.Columns.Add(p.Name, typeof(int));
                            }
                            break;
                        case Autodesk.Revit.DB.StorageType.Double:
                            dt.Columns.Add(p.Name, typeof(double));
                            break;
                        case Autodesk.Revit.DB.StorageType.String:
                            dt.Columns.Add(p.Name, typeof(string));
                            break;
                        case Autodesk.Revit.DB.StorageType.ElementId:
                            dt.Columns.Add(p.Name, typeof(string));
                            break;
                    }
                }

                Dictionary<string, Parameter> parameterValues = new Dictionary<string, Parameter>();
                foreach (ElementInfoCS e in elements)
                {
                    // A fresh set per row, because the row keeps a reference to it.
                    parameterNames = new HashSet<string>();
                    parameterValues.Clear();
                    foreach (Parameter p in e.Element.Parameters)
                    {
                        if (!parameterValues.ContainsKey(p.Definition.Name))
                        {
                            parameterValues.Add(p.Definition.Name, p);

                            if (!p.IsReadOnly)
                                parameterNames.Add(p.Definition.Name);
                        }
                    }

                    ElementId typeId = e.Element.GetTypeId();
                    Element typeElement = ElementInfoCS.GetElement(e.Element.Document, typeId);

                    if (typeElement != null)
                    {
                        foreach (Parameter p in typeElement.Parameters)
                        {
                            if (!parameterValues.ContainsKey(p.Definition.Name))
                            {
                                parameterValues.Add(p.Definition.Name, p);
                            }
                        }
                    }

                    // All grouping cells are written unconditionally, since their columns always
                    // exist in this variant.
                    DataRow row = dt.NewRow();
                    row["ZALTEZAElementHid"] = e;
                    row["ZALTEZAElementHIDParameters"] = parameterNames;
                    row["Type"] = e.Element.Name;
                    row["Document"] = e.Document;
                    row["Id"] = e.Id;
                    row["Category"] = e.Category;
                    row["Phase"] = e.Phase;
                    row["Family"] = e.Family;
                    row["Level"] = e.Level;
                    row["Department"] = e.Department;
                    row["Room Name"] = e.RoomName;
                    row["Room Number"] = e.RoomNumber;
                    row["Functionality"] = e.Functionality;
                    row["Host Family"] = e.HostFamily;
                    row["Host Type"] = e.HostType;
                    row["Host Mark"] = e.HostMark;
                    row["Host ID"] = e.HostID;
                    row["Space Name"] = e.SpaceName;
                    row["Space Number"] = e.SpaceNumber;
                    row["Zone Name"] = e.ZoneName;

                    foreach (Parameter p in parameterValues.Values)
                    {
                        try
                        {
                            StorageType storageType = p.StorageType;
                            switch (storageType)
                            {
                                case Autodesk.Revit.DB.StorageType.Integer:
                                    if (p.Definition.ParameterType == Autodesk.Revit.DB.ParameterType.YesNo)
                                    {
                                        row[p.Definition.Name] = (p.AsInteger() > 0 ? true : false);
                                    }
                                    else
                                    {
                                        row[p.Definition.Name] = p.AsInteger();
                                    }
                                    break;
                                case Autodesk.Revit.DB.StorageType.Double:
                                    // Rounds by size: above 10 to 1 decimal, above 1 to 2, above
                                    // 0.01 to 4, otherwise 6. Example: 12.345 gives 12.3, 3.14159
                                    // gives 3.14, 0.123456 gives 0.1235, 0.0012345 gives
                                    // 0.0012345; zero and negative values take the 6-decimal
                                    // branch.
                                    double num = MyUnit.CovertFromAPI(p.DisplayUnitType, p.AsDouble());
                                    if (num > 10.0)
                                        num = Math.Round(num, 1);
                                    else if (num > 1.0)
                                        num = Math.Round(num, 2);
                                    else if (num > 0.01)
                                        num = Math.Round(num, 4);
                                    else
                                        num = Math.Round(num, 6);
                                    row[p.Definition.Name] = num;
                                    break;
                                case Autodesk.Revit.DB.StorageType.String:
                                    row[p.Definition.Name] = p.AsString();
                                    break;
                                case Autodesk.Revit.DB.StorageType.ElementId:
                                    ElementId elementId = p.AsElementId();
                                    if (elementId != null && elementId.IntegerValue >= 0)
                                    {
                                        var element = ElementInfoCS.GetElement(e.Element.Document, elementId);
                                        row[p.Definition.Name] = element.Name;
                                    }
                                    else
                                    {
                                        row[p.Definition.Name] = "";
                                    }
                                    // Element id parameters are removed from the editable name set
                                    // once their cell is filled.
                                    parameterNames.Remove(p.Definition.Name);
                                    break;
                            }
                        }
                        catch (Exception)
                        {
                            parameterNames.Remove(p.Definition.Name);
                        }
                    }

                    dt.Rows.Add(row);

                    // Checked after each row; the null return below discards the table when the
                    // dialog was shown.
                    if (Progress.WasTerminatedByUser)
                    {
                        break;
                    }
                }

                break;
            }

            if (showProgressBar)
            {
                Progress.Hide(true);
            }

            if (showProgressBar && Progress.WasTerminatedByUser)
            {
                return null;
            }

            return dt;
        }


        /// <summary>
        /// Adds, if needed, a column for one parameter and fills it for every row from the wrapped
        /// element, marking the name as present in each row's hidden set.
        /// </summary>
        internal static void RefillColumn(ref DataTable dataTableToRefill, string parameterName)
        {
            // The column type is taken from the first row whose element has the parameter; if no
            // row has it no column is made, and each later write throws and is ignored.
            if (!dataTableToRefill.Columns.Contains(parameterName))
            {
                AddNewColumn(dataTableToRefill, parameterName);
            }

            foreach (
                DataRow row in dataTableToRefill.Rows)
            {
                ElementInfoCS ei = (ElementInfoCS)row["ZALTEZAElementHid"];
                var el = ei.Element;
                // Rows whose element is gone are skipped and keep their old cell value.
                if (el == null) continue;
                // A null result means the element has no parameter by that name, and the row is
                // left unchanged.
                Parameter parameter = el.get_Parameter(parameterName);

                if (parameter != null)
                {
                    try
                    {
                        // The name is added to the hidden set only if the value write succeeded,
                        // because a throw skips the second call.
                        SetRowColumn(parameterName, row, ei, parameter);
                        SetHidParameters(row, parameterName);
                    }
                    catch (Exception) { }
                }
            }


        }

        /// <summary>
        /// Adds a name to the set held in the row's hidden-parameter cell, changing that set in
        /// place.
        /// </summary>
        private static void SetHidParameters(DataRow row, string parameterName)
        {
            try
            {
                // If the cell does not hold a HashSet, the cast gives null, Add throws, and the
                // exception is ignored.
                var hidParameters = row["ZALTEZAElementHIDParameters"] as HashSet<string>;
                hidParameters.Add(parameterName);
            }
            catch (Exception) { }
        }


        /// <summary>
        /// Creates one column typed from the first row whose element has the parameter, using the
        /// same storage mapping as the builders.
        /// </summary>
        private static void AddNewColumn(DataTable dataTableToRefill, string parameterName)
        {
            try
            {
                // Rows without an element, or whose element lacks the parameter, are passed over
                // until one has it.
                foreach (
                    DataRow row in dataTableToRefill.Rows)
                {
                    ElementInfoCS ei = (ElementInfoCS)row["ZALTEZAElementHid"];
                    var el = ei.Element;
                    if (el == null) continue;
                    Parameter parameter = el.get_Parameter(parameterName);

                    if (parameter != null)
                    {

                        // Yes/No integers become bool, other integers int, doubles double, strings
                        // and element ids string; any other storage kind adds no column.
                        switch (parameter.StorageType)
                        {
                            case Autodesk.Revit.DB.StorageType.Integer:
                                if (parameter.Definition.ParameterType == Autodesk.Revit.DB.ParameterType.YesNo)
                                {
                                    dataTableToRefill.Columns.Add(parameterName, typeof(bool));
                                }
                                else
                                {
                                    dataTableToRefill.Columns.Add(parameterName, typeof(int));

                                }

                                break;
                            case Autodesk.Revit.DB.StorageType.Double:
                                dataTableToRefill.Columns.Add(parameterName, typeof(double));

                                break;
                            case Autodesk.Revit.DB.StorageType.String:
                                dataTableToRefill.Columns.Add(parameterName, typeof(string));

                                break;
                            case Autodesk.Revit.DB.StorageType.ElementId:
                                dataTableToRefill.Columns.Add(parameterName, typeof(string));
                                break;

                            default:
                                break;
                        }
                        // Stops after the first matching row, so at most one column is added.
                        break;
                    }

                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Maps a Revit storage type to a DataTable column type; with the default
        /// ParameterType.Invalid an integer maps to int, since only an explicit YesNo gives bool.
        /// </summary>
        public static Type GetColumnTypeFromParameterStorageType(StorageType parameterStorageType, ParameterType parameterType = ParameterType.Invalid)
        {
            StorageType storageType = parameterStorageType;
            switch (storageType)
            {
                case Autodesk.Revit.DB.StorageType.Integer:
                    if (parameterType == Autodesk.Revit.DB.ParameterType.YesNo)
                    {
                        return typeof(bool);
                    }
                    else
                    {
                        return typeof(int);
                    }

                case Autodesk.Revit.DB.StorageType.Double:
                    return typeof(double);
                case Autodesk.Revit.DB.StorageType.String:
                    return typeof(string);
                case Autodesk.Revit.DB.StorageType.ElementId:
                    return typeof(string);
            }
            // Storage kinds outside the four cases, such as None, fall back to string.
            return typeof(string);
        }

        /// <summary>
        /// Writes one converted parameter value into the named column; exceptions go to the caller,
        /// which in RefillColumn ignores them.
        /// </summary>
        private static void SetRowColumn(string parameterName,
            DataRow row, ElementInfoCS e, Parameter p)
        {
            StorageType storageType = p.StorageType;
            switch (storageType)
            {
                case Autodesk.Revit.DB.StorageType.Integer:
                    if (p.Definition.ParameterType == Autodesk.Revit.DB.ParameterType.YesNo)
                    {
                        row[parameterName] = (p.AsInteger() > 0 ? true : false);
                    }
                    else
                    {
                        row[parameterName] = p.AsInteger();
                    }
                    break;
                case Autodesk.Revit.DB.StorageType.Double:
                    row[parameterName] = MyUnit.CovertFromApiWithRounding(p);
                    break;
                case Autodesk.Revit.DB.StorageType.String:
                    row[parameterName] = p.AsString();
                    break;
                // As in the builders, negative ids give an empty string and others the referenced
                // element's name.
                case Autodesk.Revit.DB.StorageType.ElementId:
                    ElementId elementId = p.AsElementId();
                    if (elementId != null && elementId.IntegerValue >= 0)
                    {
                        var element = ElementInfoCS.GetElement(e.Element.Document, elementId);
                        row[parameterName] = element.Name;
                    }
                    else
                    {
                        row[parameterName] = "";
                    }
                    break;
            }
        }

        /// <summary>
        /// Refreshes every row whose wrapped element matches the given element by FullId, rewriting
        /// its cells in place through ProceedElement.
        /// </summary>
        public static void UpdateData(Element el, ref DataTable dt)
        {
            // Tables without both hidden columns are left untouched, since rows there cannot be
            // matched to elements.
            if (dt.Columns.Contains(GlobalConstantsBid.ZALTEZAElementHid_ParameterName) && dt.Columns.Contains(GlobalConstantsBid.ZALTEZAElementHIDParameters_ParameterName))
            {
                // A fresh wrapper is built once so FullId and every grouping value come from the
                // current element state.
                ElementInfoCS eiTemp = new ElementInfoCS(el, true);
                string fullIdToRowUpd = eiTemp.FullId;

                foreach (
                    DataRow dtRow in dt.Rows)
                {
                    var ei = dtRow[GlobalConstantsBid.ZALTEZAElementHid_ParameterName] as ElementInfoCS;
                    // All matching rows are updated, so an element present in several rows gets
                    // each one refreshed.
                    if (ei != null && ei.FullId == fullIdToRowUpd)
                    {
                        int rc = 0;
                        // Passing the existing row makes ProceedElement update it without adding a
                        // row; null hiddenParameters means no filtering, and the counter is
                        // discarded.
                        ProceedElement(null, true, eiTemp, ref dt, ref rc, dtRow);
                    }
                }



            }
        }
    }
}
