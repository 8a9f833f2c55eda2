/*
 * Describes one named setting that is stored as XML and edited in a Windows Forms grid. The
 * runtime Type is skipped by the serializer and kept as a name string, so SetDataFromSerialization
 * rebuilds it after loading and reformats ValueString from the stored internal double when a unit
 * type is set. The SetDataSource variants fill a grid cell from the KeyValues list, from the
 * DataSource table view, or as read-only text. GetValueObject maps a chosen grid value back to an
 * object column of the DataSource table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using System.Xml.Serialization;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Serializations.RuleParameters
{
    public class RuleParameter
    {
        public string Name;
        public string Caption = null;
        public string Group = null;
        public string ValueString;
        [XmlIgnore]
        public Type DataType = null;
        public string DataTypeString;
        public List<KeyValue> KeyValues = null;
        public DataSourceData DataSource = null;
        public bool ReadOnly = false;
        public bool Separtator = false;
        public double ValueDouble = 0.0;
        public UnitType? UnitType;
        public bool Hidden = false;
        public string Format = "{ 0, 0 }";

        public RuleParameter()
        {
        }

        public void AddKeyValue(string Key, string Value)
        {
            // The list is created on first use, so a parameter without choices keeps KeyValues
            // null.
            if (KeyValues == null)
            {
                KeyValues = new List<KeyValue>();
            }
            KeyValues.Add(new KeyValue(Key, Value));
        }

        public void SetDataType(Type type)
        {
            DataType = type;
            DataTypeString = type.ToString();
        }

        /// <summary>
        /// The combo box stores the Key and shows the Value. The caller's cell variable is replaced
        /// by the new combo cell, which is why it is passed by ref.
        /// </summary>
        public void SetDataSource(ref DataGridViewCell cell)
        {
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add("Key");
            dataTable.Columns.Add("Value");

            foreach (KeyValue keyValue in KeyValues)
            {
                dataTable.Rows.Add(keyValue.Key,keyValue.Value);
            }
            
            DataGridViewComboBoxCell comboBoxCell = new DataGridViewComboBoxCell
            {
                DataSource = dataTable,
                ValueMember = "Key",
                DisplayMember = "Value"
            };

            cell = comboBoxCell;
        }

        public void SetDataSource1(ref DataGridViewCell cell)
        {
            DataGridViewComboBoxCell comboBoxCell = new DataGridViewComboBoxCell();
            // Sorting the default view orders the combo items without reordering the table itself.
            // With no SortName, the view keeps its current order.
            if (DataSource.SortName != null)
            {
                DataSource.DataTable.DefaultView.Sort = DataSource.SortName;
            }

            comboBoxCell.DataSource = DataSource.DataTable.DefaultView;
            comboBoxCell.ValueMember = DataSource.ValueName;
            comboBoxCell.DisplayMember = DataSource.DisplayName;
            cell = comboBoxCell;
        }

        public void SetDataSource2(ref DataGridViewCell cell)
        {
            // The existing cell shows the data source's value strings as fixed text instead of
            // being swapped for a combo box.
            cell.Value = DataSource.ValueStrings_ToString();
            cell.ReadOnly = true;
        }

        /// <summary>
        /// ValueDouble keeps the raw API value, while ValueString holds the converted number. If
        /// conversion throws, the raw value is shown unconverted.
        /// </summary>
        public void SetValueDouble(Document _document, UnitType unitType, double valueDouble, bool useRevitRounding = false)
        {
            this.SetDataType(typeof(double));
            double num = 0.0;
            // This path converts using the project's format options for this unit type.
            if (useRevitRounding)
            {
                try
                {
                    num = MyUnit.ConvertFromApiWithRounding(valueDouble, _document.ProjectUnit.GetFormatOptions(unitType).Units, unitType, _document, false, false);
                }
                catch
                {
                    num = valueDouble;
                }
            }
            else
            {
                try
                {
                    num = MyUnit.CovertFromAPI(_document, unitType, valueDouble);
                }
                catch
                {
                    num = valueDouble;
                }
            }
            this.ValueString = Convert.ToString(num);
            this.ValueDouble = valueDouble;
            this.UnitType = unitType;
        }
       
        public object GetValueObject(string fieldValue)
        {
            try
            {
                if (DataSource != null)
                {
                    if (DataSource.DataTable != null)
                    {
                        // The view is built from the ValueName column and fieldValue. Only exactly
                        // one row returns its ObjectValueName column; zero or several rows, a
                        // missing source or table, or any exception all give null.
                        DataView dataView = DataSetUtilities.GetDataView(DataSource.DataTable, DataSource.ValueName, fieldValue);
 
                        if (dataView.Count == 1)
                        {
                            return dataView[0][DataSource.ObjectValueName];
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                DebugUtilities.WriteLine(" GetValueObject()  ",exc,this);
            }
            return null;
        }

        public void SetDataFromSerialization(Autodesk.Revit.DB.Document document)
        {
            this.DataType = Type.GetType(DataTypeString);
            if (UnitType != null)
            {
                UnitType unitType = (Autodesk.Revit.DB.UnitType)UnitType;
                double valueDouble = ValueDouble;

                try
                {
                    // If conversion throws, the raw value is used. Either way ValueString keeps
                    // three decimals, so 1.23456 becomes 1.235.
                    valueDouble = MyUnit.CovertFromAPI(document, unitType, ValueDouble);
                }
                catch
                {
                }
                ValueString = Math.Round(valueDouble, 3).ToString();
            }
        }

        public void UpdateDataSource(string caption)
        {
            // ValueString is taken from the data source, and the parameter is retyped as
            // DataSourceData.
            string valueByDisplayName = this.DataSource.GetValueByDisplayName();
            this.Caption = caption;
            this.SetDataType(typeof(DataSourceData));
            this.ValueString = valueByDisplayName;
            return;
        }

    }
}
