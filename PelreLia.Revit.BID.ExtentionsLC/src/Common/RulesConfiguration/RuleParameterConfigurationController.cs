/*
 * Drives a grid editor of rule parameters. Init loads a versioned XML configuration from
 * application data, falls back once to a copy from the library folder and then to a default, and
 * builds one grid column per configured field. Serialize turns the grid back into a one-table
 * DataSet, storing fields flagged for serialization as XML strings under a postfixed column, and
 * writes it out. GetFieldValue reads a value back by key from the loaded configuration. Init must
 * run first, since the other methods read RulesControl and RulesConfiguration, which it sets; data
 * sources, defaults and deserialization come from subclasses through the virtual members.
 */
using System;
using System.Data;
using System.IO;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Common.Serializations.RuleParameters;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using System.Reflection;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.RulesConfiguration
{
    public class RuleParameterConfigurationController
    {
        /// <summary>
        /// Init loads this name from application data, and takes the library folder file of the
        /// same name as its fallback source.
        /// </summary>
        public String RulesConfigurationFileName = "RuleParameterConfiguration.xml";
        public RuleParameterConfiguration RulesConfiguration;
        protected ConfigureRulesControl RulesControl;
        protected ExternalCommandData _commandData;
        protected Document _document;
        /// <summary>
        /// Expected configuration version: Init replaces or discards a loaded file whose Version
        /// differs, and Serialize stamps this value into what it writes.
        /// </summary>
        protected int Version;
        protected string _libraryLocation;

        /// <summary>
        /// Serialize uses this name for both the DataSet and its single table.
        /// </summary>
        protected string Data_FieldName = "Data";
        /// <summary>
        /// Added to a field's name to form the string column that holds its serialized value, so
        /// field Rule is stored in column Rule_S.
        /// </summary>
        protected string Serialize_Postfix = "_S";

        /// <summary>
        /// Returns false when no usable configuration or data sources result, or on any exception,
        /// which is only logged; true once the grid has its columns.
        /// </summary>
        public bool Init(ExternalCommandData commandData, ConfigureRulesControl ucConfigureRules, string libraryLocation)
        {
            try
            {
                RulesControl = ucConfigureRules;
                RulesControl.Controller = this;
                SetRulesControlExternalCellValidating();
                // Rows are cleared before columns, so a repeated Init starts from an empty grid.
                RulesControl.dgData.Rows.Clear();
                RulesControl.dgData.Columns.Clear();
                _commandData = commandData;
                _document = commandData.Application.ActiveUIDocument.Document;
                _libraryLocation = libraryLocation;

                // Lets the library copy be tried only once: the second pass breaks whatever was
                // loaded.
                bool newConfigurationSet = false;
                while (true)
                {
                    // Example with Version 3: a stored file at version 2 fails the check, the
                    // library file is copied and the loop reloads; a version 3 copy is kept, while
                    // any other version still ends the loop and is discarded below.
                    RulesConfiguration = RuleParameterConfiguration.InitFromApplicationData(RulesConfigurationFileName);

                    if (newConfigurationSet ||
                        (RulesConfiguration != null && Version == RulesConfiguration.Version))
                    {
                        break;
                    }

                    newConfigurationSet = true;
                    // The copy target has a leading underscore, the same name Serialize writes to
                    // through ApplicationData when it is given no file name.
                    string newFileLoaction = ApplicationData.GetFileName("_" + RulesConfigurationFileName, ApplicationData.FileExistsAction.Delete);
                    string rulesConfigurationFileLocation = Path.Combine(_libraryLocation, RulesConfigurationFileName);
                    // If File.Copy throws, for example when the library file is missing, the catch
                    // logs it and Init returns false.
                    File.Copy(rulesConfigurationFileLocation, newFileLoaction);
                }

                // A mismatch can remain only after the fallback pass, meaning neither file had the
                // expected Version.
                if (RulesConfiguration != null && Version != RulesConfiguration.Version)
                {
                    RulesConfiguration = null;
                }

                if (RulesConfiguration == null)
                {
                    // The base SetDefaultConfiguration returns null, so without an override Init
                    // fails here when no file matches.
                    RulesConfiguration = SetDefaultConfiguration();
                }

                if (RulesConfiguration == null)
                {
                    return false;
                }

                // Must come before SetFields, because each combo box column looks up its table in
                // FieldDataSources.
                SetFieldDataSources();

                if (RulesConfiguration.FieldDataSources == null)
                {
                    return false;
                }

                SetFields();

                // Called only once the columns exist.
                SetFieldsData();

                // The parameter panel starts hidden; SelectionChanged hides it again.
                RulesControl.ruleParameterSetControlMain.Visible = false;
                return true;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }

            return false;
        }


        /// <summary>
        /// Empty hook that Init calls after the columns are built.
        /// </summary>
        public virtual void SetFieldsData()
        {
        }

        /// <summary>
        /// Empty hook that Init calls before the grid is cleared.
        /// </summary>
        public virtual void SetRulesControlExternalCellValidating()
        {
            
        }

       

        /// <summary>
        /// Adds columns in field order; a field type the switch does not handle adds no column, and
        /// then its Hidden flag has no effect.
        /// </summary>
        public virtual void SetFields()
        {
            foreach (var field in RulesConfiguration.Fields.Fields)
            {
                DataGridViewColumn tbc = null;
                switch (field.FieldType)
                {
                    case RuleParameterConfigurationFieldType.Text:
                        tbc = AddTextBoxColumn(field);
                        break;
                    case RuleParameterConfigurationFieldType.ComboBox:
                        tbc = AddComboBoxColumn(field, true);
                        break;
                    case RuleParameterConfigurationFieldType.Boolean:
                        tbc = AddBooleanColumn(field);
                        break;
                    case RuleParameterConfigurationFieldType.ComboBoxCell:
                        tbc = AddComboBoxColumn(field, false);
                        break;
                }

                if (field.Hidden && tbc != null)
                {
                    tbc.Visible = false;
                }
            }

         
        }

        private DataGridViewColumn AddTextBoxColumn(RuleParameterConfigurationField f)
        {
            var grid = RulesControl.dgData;
            var textBoxColumn = new DataGridViewTextBoxColumn();
            textBoxColumn.Name = f.Name;
            textBoxColumn.HeaderText = f.Caption;
            textBoxColumn.ValueType = typeof(String);
            grid.Columns.Add(textBoxColumn);
            return textBoxColumn;
        }

        private DataGridViewColumn AddBooleanColumn(RuleParameterConfigurationField f)
        {
            var grid = RulesControl.dgData;
            var booleanColumn = new DataGridViewCheckBoxColumn();
            booleanColumn.Name = f.Name;
            booleanColumn.HeaderText = f.Caption;
            booleanColumn.ValueType = typeof(Boolean);
            grid.Columns.Add(booleanColumn);
            return booleanColumn;
        }

        /// <summary>
        /// Requires FieldDataSources to hold a table named after the field, with an Id column whose
        /// type becomes the column's ValueType. With initData false, as for ComboBoxCell, the
        /// column gets no DataSource, ValueMember or DisplayMember.
        /// </summary>
        private DataGridViewColumn AddComboBoxColumn(RuleParameterConfigurationField f, bool initData)
        {
            var grid = RulesControl.dgData;
            var comboBoxColumn = new DataGridViewComboBoxColumn();
            comboBoxColumn.Name = f.Name;
            comboBoxColumn.HeaderText = f.Caption;
            DataTable dataSource = RulesConfiguration.FieldDataSources.Tables[f.Name];
            comboBoxColumn.ValueType = dataSource.Columns["Id"].DataType;

            if (initData)
            {

                // Binding to DefaultView lists the table's rows, storing Id in the cell and
                // showing Name.
                comboBoxColumn.DataSource = dataSource.DefaultView;
                comboBoxColumn.ValueMember = "Id";
                comboBoxColumn.DisplayMember = "Name";
            }

            grid.Columns.Add(comboBoxColumn);
            return comboBoxColumn;
        }

        /// <summary>
        /// The base gives an empty DataSet, which passes Init's null check but has no tables for
        /// combo box columns to find.
        /// </summary>
        public virtual void SetFieldDataSources()
        {
            RulesConfiguration.FieldDataSources = new DataSet();
        }

        /// <summary>
        /// Builds an empty table in the shape AddComboBoxColumn binds to: an int Id as the value
        /// and a string Name as the display text.
        /// </summary>
        public DataTable GetDataTableStructureInt(String tableName)
        {
            DataTable dt = new DataTable(tableName);
            dt.Columns.Add("Id", typeof(int));
            dt.Columns.Add("Name");
            return dt;
        }

        public virtual RuleParameterConfiguration SetDefaultConfiguration()
        {
            return null;
        }

        /// <summary>
        /// Hides the parameter panel on every selection change; a failure is only logged.
        /// </summary>
        public virtual void SelectionChanged(object sender, EventArgs e)
        {
            try
            {
                RulesControl.ruleParameterSetControlMain.Visible = false;
               
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
        }

        public virtual void CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
         
        }

        /// <summary>
        /// Nothing is written when any row is rejected or when the grid holds only its new-row
        /// placeholder, so the saved file stays as it was.
        /// </summary>
        public virtual void Serialize(DataGridView dgData, string fileName = null)
        {
            try
            {
                // The parameter panel's values reach the rule through its CellValidating, which comes
                // before the edited value is taken into its cell, and nothing follows it when OK
                // takes the focus: the panel's edit is ended and its values go into the parameter
                // set it shows, the rule's own.
                var panel = RulesControl.ruleParameterSetControlMain;
                if (panel._parameterSet != null && panel.dataGrid.EndEdit())
                {
                    panel.GetRuleParameterSet(_document);
                }

                if (dgData.Rows.Count == 1 && dgData.Rows[0].IsNewRow)
                {
                    return;
                }

                var newRuleParameterConfiguration = new RuleParameterConfiguration();
                // Stamped with the current Version, so a later Init accepts the file without the
                // fallback.
                newRuleParameterConfiguration.Version = Version;

                // Field definitions are carried over from the loaded configuration, so the saved
                // file keeps the same fields and flags.
                newRuleParameterConfiguration.Fields = RulesConfiguration.Fields;

                newRuleParameterConfiguration.Data = new DataSet(Data_FieldName);

                DataTable dt = new DataTable(Data_FieldName);
                newRuleParameterConfiguration.Data.Tables.Add(dt);

                // The table's columns must exist before AddRow writes into them by name.
                SetDataFields(ref dt, dgData);

                bool success = true;
                for (int i = 0; i <= dgData.Rows.Count - 1; i++)
                {
                    DataGridViewRow row = dgData.Rows[i];

                    // The placeholder row is always last, so the scan ends here after the real
                    // rows.
                    if (row.IsNewRow)
                    {
                        break;
                    }

                    // The first rejected row stops the scan and cancels the whole save.
                    if (!AddRow(row, dt))
                    {
                        success = false;
                        break;
                    }
                }

                if (success)
                {
                    // Without a file name the result goes to application data under the
                    // underscore-prefixed name that Init copies to; otherwise it goes to the given
                    // path.
                    if(fileName == null)
                    {
                        ApplicationData.SerializeXml(newRuleParameterConfiguration, "_" + RulesConfigurationFileName);
                    }
                    else
                    {
                        Serializer.SerializeXml(newRuleParameterConfiguration, fileName);
                    }
                   
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
                MessageBox.Show("The rules could not be saved: " + ex.Message, "Rule Parameter Configuration", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Builds one DataRow from a grid row and adds it to the table only if every cell holds a
        /// value.
        /// </summary>
        public virtual bool AddRow(DataGridViewRow row, DataTable dt)
        {
            try
            {
                var dr = dt.NewRow();
                foreach (DataGridViewCell c in row.Cells)
                {

                    // An empty cell rejects the row: the selection is cleared and only that cell
                    // is selected to point it out, and the half-built row is never added.
                    if (c.Value == null || c.Value is DBNull)
                    {
                        foreach (DataGridViewCell ccells in c.DataGridView.SelectedCells)
                        {
                            ccells.Selected = false;
                        }

                        c.Selected = true;

                        return false;
                    }

                    // A grid column with no configured field, or one whose table column
                    // SetDataFields did not create, makes this step throw, and the catch rejects
                    // the row.
                    var fieldConfiguration = RulesConfiguration.Fields.GetField(c.OwningColumn.Name);

                    if (fieldConfiguration.Serialize)
                    {
                        // Stored as an XML string in the postfixed column; GetFieldValue reads it
                        // back through DeserializeValue.
                        dr[c.OwningColumn.Name + Serialize_Postfix] = Serializer.SerializeXml(c.Value);
                    }
                    else
                    {
                        dr[c.OwningColumn.Name] = c.Value;
                    }

                }
                dt.Rows.Add(dr);
                return true;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }

            return false;
        }

        /// <summary>
        /// Serialized fields get a postfixed column of the default string type; the others take the
        /// ValueType of the grid column with the same name.
        /// </summary>
        public virtual void SetDataFields(ref DataTable dt, DataGridView dgData)
        {
            try
            {
                foreach (var f in RulesConfiguration.Fields.Fields)
                {
                    // A failure for one field, such as a missing grid column or a duplicate name,
                    // skips only that field, and the remaining fields still get columns.
                    try
                    {
                        if (f.Serialize)
                        {
                            dt.Columns.Add(f.Name + Serialize_Postfix);
                        }
                        else
                        {
                            dt.Columns.Add(f.Name, dgData.Columns[f.Name].ValueType);
                        }
                    }
                    catch { }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
        }

        public virtual void RowsAdded(object sender, System.Windows.Forms.DataGridViewRowsAddedEventArgs e)
        {
            
        }

        /// <summary>
        /// Reloads from application data only, without the version check or fallbacks that Init
        /// applies.
        /// </summary>
        public virtual void InitRuleParameterConfiguration()
        {
            RulesConfiguration = RuleParameterConfiguration.InitFromApplicationData(RulesConfigurationFileName);
        }

        /// <summary>
        /// Scans the first data table for the first row whose key field, as a string, equals key.
        /// Serialized fields are read from the postfixed column and decoded by DeserializeValue.
        /// Returns null when no row matches or on an error.
        /// </summary>
        public object GetFieldValue(string key, string fieldName)
        {
            try
            {

                var field = RulesConfiguration.Fields.GetField(fieldName);
                foreach (DataRow dr in RulesConfiguration.Data.Tables[0].Rows)
                {
                    var rKey = dr[RulesConfiguration.Fields.KeyFieldName].ToString();
                    if (rKey == key)
                    {
                        if (field.Serialize)
                        {
                            var ser = dr[fieldName + Serialize_Postfix].ToString();
                            return DeserializeValue(fieldName, ser);
                        }

                        return dr[fieldName];
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }

            return null;
        }


        /// <summary>
        /// The base returns null, so GetFieldValue gives null for serialized fields unless a
        /// subclass overrides this.
        /// </summary>
        public virtual object DeserializeValue(string fieldName, string val)
        {
            return null;
        }
    }
}
