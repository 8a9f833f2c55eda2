/*
 * Wraps a DataTable, and optionally a DataSet, as a lookup source described by column names: a
 * display column, a value column, a sort expression and an object-value column. Lookups go through
 * DataSetUtilities.GetDataView, which is given a column and a value, and then read another column
 * from the first row of the view. SelectedDisplayName is shared state: SetSelectedDisplayName
 * fills it from a value, and GetValueByDisplayName, GetObjectValueBySelectedDisplayName and
 * GetValue4Cell read it. Most methods catch exceptions, log them and return null or an empty
 * string.
 */
using System;
using System.Collections.Generic;
using System.Data;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using Autodesk.Revit.UI;
using System.Xml.Serialization;

namespace PelreLia.Revit.BID.ExtentionsLC.Common
{
    public class DataSourceData
    {
        /// <summary>
        /// XmlIgnore keeps both tables out of XML output, so after deserialization only the names,
        /// strings and type are restored and DataTable stays null until it is assigned or SetData
        /// runs.
        /// </summary>
        [XmlIgnore]
        public DataTable DataTable;
        [XmlIgnore]
        public DataSet DataSet;
        public string DataTableName;
        public string DisplayName;  
        public string ValueName;
        public string SortName;  
        public string ObjectValueName;
        public string SelectedDisplayName;
        public List<string> ValueStrings;
        public DataSourceDataType DataSourceType;
        /// <summary>
        /// The parameterless constructor leaves ValueStrings null and DataSourceType at its default
        /// value.
        /// </summary>
        public DataSourceData() 
        {
        }


        /// <summary>
        /// Reads DataTable.TableName, so a null table throws here. ValueStrings is not created and
        /// DataSourceType is not set, so they keep their defaults.
        /// </summary>
        public DataSourceData(DataTable DataTable, string DisplayName, string ValueName, string SortName, string ObjectValueName)
        {
            this.DataTable = DataTable;
            this.DataTableName = DataTable.TableName;
            this.DisplayName = DisplayName;
            this.ValueName = ValueName;
            this.SortName = SortName;
            this.ObjectValueName = ObjectValueName;
        }

        public DataSourceData(DataSet DataSet, string DisplayName, string ValueName, string SortName, string ObjectValueName)
        {
            this.DataSet = DataSet;
            // The working table is a copy of the first table. The sort below is set on the set's
            // own table, found by name, not on this copy.
            this.DataTable = DataSet.Tables[0].Copy();
            this.DataTableName = DataTable.TableName;
            this.DisplayName = DisplayName;
            this.ValueName = ValueName;
            this.SortName = SortName;
            this.DataSet.Tables[DataTableName].DefaultView.Sort = this.SortName;            
            this.ObjectValueName = ObjectValueName;
            ValueStrings = new List<string>();
            DataSourceType = DataSourceDataType.DataSet;
        }


        public string GetValueByDisplayName()
        {
            try
            {
                // A result needs exactly one matching row. Zero matches or several matches fall
                // through to null.
                DataView dataView =  DataSetUtilities.GetDataView(DataTable, this.DisplayName, this.SelectedDisplayName);
                if (dataView != null && dataView.Count == 1)
                {
                    return dataView[0][this.ValueName].ToString();
                }
            }
            catch (Exception exception)
            {
                DebugUtilities.WriteLine(" GetValueByDisplayName()  ", exception, this);
            }
            return null;

        }

        public  object  GetObjectValueByName(string fieldValue)
        {
            try
            {
                DataView dataView = DataSetUtilities.GetDataView(DataTable, this.DisplayName, fieldValue); 
                // Unlike GetValueByDisplayName, this takes the first of any number of matches.
                if (dataView != null && dataView.Count > 0)
                {
                    return dataView[0][this.ObjectValueName];
                }
            }
            catch (Exception exception)
            {
                DebugUtilities.WriteLine(" GetValueByDisplayName()  ", exception, this);
            }
            return null;
        }

        public object GetObjectValueBySelectedDisplayName()
        {
            try
            {
                DataView dataView = DataSetUtilities.GetDataView(DataTable , this.DisplayName , this.SelectedDisplayName); 
                if (dataView != null && dataView.Count > 0)
                {
                    return dataView[0][this.ObjectValueName];
                }
            }
            catch (Exception exception)
            {
                DebugUtilities.WriteLine(" GetValueByDisplayName()  ", exception, this);
            }
            return null;
        }

        public string ValueStrings_ToString()
        {
            try
            {
                // Each item is followed by a semicolon, so ["A","B"] gives "A;B;". A null or empty
                // list gives "".
                string returnValue = "";
                if(ValueStrings == null || ValueStrings.Count == 0)
                    return returnValue;
                foreach(string item in ValueStrings)
                {
                    returnValue += item + ";";
                }
                return returnValue;
            }
            catch  (Exception exception)
            {
                DebugUtilities.WriteLine(" aaaa  ", exception);
            }

            return "";

        }

        public void SetData (DataTable dataTable, string Selected_TableName)
        {
            if (DataSourceType == DataSourceDataType.DataSet)
            {
                // Only the DataSet type rebuilds the set. Other types just replace DataTable at
                // the end.
                DataSet dataSet = new DataSet("Data");
                DataTable dataTable1 = dataTable.Copy();
                // Clone copies the schema without rows, so the table for selected rows starts
                // empty with the same columns.
                DataTable dataTableForSelected = dataTable1.Clone();
                dataTableForSelected.TableName = Selected_TableName;

                // For each entry in ValueStrings, the matching row of the copy, found by its
                // DisplayName column, is passed to MoveDataRow with the selected table. Entries
                // with no match are skipped. A null ValueStrings throws at this loop.
                foreach (string item in ValueStrings)
                {
                    DataRow dataRow = DataSetUtilities.GetDataRow(dataTable1, DisplayName, item);
                    if(dataRow != null)
                    {
                        DataSetUtilities.MoveDataRow(ref dataRow, ref dataTableForSelected);
                    }
                }

                dataSet.Tables.Add(dataTable1);
                dataSet.Tables.Add(dataTableForSelected);
                dataSet.AcceptChanges();
                DataSet = dataSet;
                try
                {
                    // A sort expression naming a missing column throws. The empty catch ignores
                    // that, so the table stays unsorted.
                    if (string.IsNullOrEmpty(this.SortName) == false)
                    {
                        dataTable1.DefaultView.Sort = this.SortName;
                    }
                }
                catch 
                {
                }
            }
            // DataTable becomes the table passed in, not the copy held in the set.
            this.DataTable = dataTable;
           
        }

        public void SetSelectedDisplayName(string value)
        {
            try
            {
                // This is the reverse lookup: it filters on ValueName and reads DisplayName.
                // SelectedDisplayName changes only on a single match and otherwise keeps its
                // earlier value.
                DataView dataView = DataSetUtilities.GetDataView(this.DataTable, this.ValueName, value);
                if (dataView != null && dataView.Count == 1)
                {
                    this.SelectedDisplayName = dataView[0][this.DisplayName].ToString();
                }
            }
            catch (Exception exception)
            {
                DebugUtilities.WriteLine(" GetValueByDisplayName()  ", exception, this);
            }
        }

        public  object  GetValue4Cell()
        {
            try
            {
                string  retunstring = this.GetValueByDisplayName();
                // Null means there was no unique match for SelectedDisplayName.
                if (retunstring == null)
                {
                    if (this.DataTable == null) return null;

                    try
                    {
                        // The fallback view has no filter and is ordered by SortName, so it
                        // returns the ValueName of the first sorted row. For example, with
                        // SortName "Name ASC" and names B and A, it returns A's value.
                        DataView dataView = new DataView(this.DataTable, "", this.SortName, DataViewRowState.CurrentRows);
                        if (dataView.Count > 0)
                            return dataView[0][this.ValueName];
                    }
                    catch
                     {
                    }
                }
                return retunstring;
            }
            catch (Exception exception)
            {
                DebugUtilities.WriteLine(" aaaa  ", exception);
            }
            return null;

        }

    }

  

   
}
