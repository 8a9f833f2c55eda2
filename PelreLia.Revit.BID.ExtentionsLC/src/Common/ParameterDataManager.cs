/*
 * Keeps a per-project table of tool tips, keyed by parameter name and category, as XML in an
 * Extensible Storage string field on the document's Project Information element. Init builds an
 * instance from the active document and loads the table through SetData. SetData stores an empty
 * entity when none can be read, and rebuilds a fresh table when the stored XML fails to load or
 * has the wrong columns. UpdateParameterToolTip edits only the in-memory DataSet, and Serialize
 * writes it back to the entity. SetToolTips and GetToolTip use a tip only when exactly one row
 * matches.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;

using PelreLia.Revit.BID.ExtentionsLC.Common.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;


namespace PelreLia.Revit.BID.ExtentionsLC.Common
{
    public class ParameterDataManager
    {
        /// <summary>
        /// Holds the table named ToolTipsData; Serialize writes this whole DataSet, so any table
        /// added to it is stored too.
        /// </summary>
        DataSet _dataSet;
        DataTable _toolTipsData;
        /// <summary>
        /// The schema whose string field, looked up by the schema name, carries the serialized
        /// DataSet.
        /// </summary>
        Schema _schema;
        ExternalCommandData _commandData;
        Document _document;

         /// <summary>
         /// A cast of -1 marks that no single category is chosen. SetToolTips does nothing while
         /// this value stands, and only the two-argument Init changes it.
         /// </summary>
         public BuiltInCategory Category = (BuiltInCategory)(-1);


        public static void ShowToolTips(ExternalCommandData commandData)
        {
            ParameterDataManager parameterDataManager = Init(commandData);
            parameterDataManager.ShowToolTips();
        }

        public void ShowToolTips()
        {
            try
            {
                var myData = this._toolTipsData.DefaultView;
                FormShowData formShowData = new FormShowData(myData, "Tool Tips", DataGridViewSelectionMode.FullRowSelect, new bool[] { true, true }, new int[2] { 100, 300 });
                formShowData.ShowDialog();
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" ShowToolTips()  ", ex);
            }
        }




        public static ParameterDataManager Init(ExternalCommandData commandData, 
            Dictionary<int, Autodesk.Revit.DB.Category> categories)
        {
            ParameterDataManager parameterDataManager = Init(commandData);

            // Category is set only for exactly one entry, so a dictionary with two categories
            // keeps the -1 marker and no tips are applied to grid columns.
            if (categories.Count == 1)
            {
                // The dictionary key is cast straight to BuiltInCategory, so it must be the
                // integer id of a built-in category.
                var category = categories.FirstOrDefault();
                parameterDataManager.Category = (BuiltInCategory)category.Key;
            }
            return parameterDataManager;
        }

        public static ParameterDataManager Init(ExternalCommandData commandData)
        {
            ParameterDataManager parameterDataManager = new ParameterDataManager();
            parameterDataManager._commandData = commandData;
            parameterDataManager._document = commandData.Application.ActiveUIDocument.Document;

            // A failure while loading is only logged, so the returned instance may hold no table;
            // each public method catches and logs its own errors.
            try
            {
                parameterDataManager.SetData();
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" Init(ExternalCommandData commandData)  ", ex);
            }

            return parameterDataManager;
        }

        void SetData()
        {
            var pi = this._document.ProjectInformation;

            // The schema is fetched or created with Project Information as its element and a
            // string field named after the schema.
            this._schema = MySchema.GetOrCreateSchema(
                MySchema.ParameterDataManagerSchemaData.SchemaName, 
                new Element[] { pi },
                UnitType.UT_Number,
                MySchema.ParameterDataManagerSchemaData.SchemaName,
                "ParameterDataManager schema",
                typeof(string));

            Utilities.Utilities.RegenerateDocument(this._document);

            string data = null;

            var retrievedEntity = pi.GetEntity(this._schema);

            // If reading the field fails, for instance because no entity for this schema is stored
            // yet, the catch stores an entity with an empty string, regenerates and reads again
            // before deserializing.
            try
            {
                data = retrievedEntity.Get<string>(this._schema.GetField(MySchema.ParameterDataManagerSchemaData.SchemaName));
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" SetData()  1", ex);

                var entity = new Entity(this._schema);

                var field = this._schema.GetField(MySchema.ParameterDataManagerSchemaData.SchemaName);
                entity.Set<string>(field, "");
                pi.SetEntity(entity);

                Utilities.Utilities.RegenerateDocument(this._document);

                retrievedEntity = pi.GetEntity(this._schema);
                data = retrievedEntity.Get<string>(this._schema.GetField(MySchema.ParameterDataManagerSchemaData.SchemaName));
            }

            try
            {
                // XML that cannot be deserialized, or a table whose columns differ from
                // InitToolTipsDataTable, leads to InitNew, which replaces the stored data with an
                // empty table.
                this._dataSet = Serializer.DeserializeXml(data, typeof(DataSet)) as DataSet;

                var b = DataSetUtilities.CheckDataTableStructure(this._dataSet.Tables["ToolTipsData"], InitToolTipsDataTable());

                if (!b)
                {
                    this.InitNew(pi, retrievedEntity, data);
                }
                // After InitNew this reads the table from the replaced DataSet, so both branches
                // leave _toolTipsData pointing into _dataSet.
                this._toolTipsData = this._dataSet.Tables["ToolTipsData"];
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" SetData()  2", ex);

                this.InitNew(pi, retrievedEntity, data);
            }
        }

        /// <summary>
        /// Discards the loaded data, builds an empty tool-tip table, stores its XML on Project
        /// Information, then reads and deserializes it back. The in-memory DataSet is therefore the
        /// one round-tripped through storage. The entity and data parameters are reassigned only
        /// locally.
        /// </summary>
        void InitNew(ProjectInfo pi, 
            Entity retrievedEntity, 
            string retrievedData)
        {
            this.InitToolTipsDataSet();

            string serializedInfo = Serializer.SerializeXml(this._dataSet);
            Entity entity = new Entity(this._schema);
            Field field = this._schema.GetField(MySchema.ParameterDataManagerSchemaData.SchemaName);
            entity.Set<string>(field, serializedInfo);
            pi.SetEntity(entity);

            Utilities.Utilities.RegenerateDocument(this._document);

            retrievedEntity = pi.GetEntity(this._schema);
            retrievedData = retrievedEntity.Get<string>(this._schema.GetField(MySchema.ParameterDataManagerSchemaData.SchemaName));
            this._dataSet = Serializer.DeserializeXml(retrievedData, typeof(DataSet)) as DataSet;
            this._toolTipsData = this._dataSet.Tables["ToolTipsData"];

        }


        void InitToolTipsDataSet()
        {
            this._dataSet = new DataSet("Data");
            this._toolTipsData = InitToolTipsDataTable();

            this._dataSet.Tables.Add(this._toolTipsData);
        }

        /// <summary>
        /// The template for the stored table has three untyped columns; it is used both to build
        /// new data and to check loaded data.
        /// </summary>
        DataTable InitToolTipsDataTable()
        {
            DataTable toolTipsData = new DataTable("ToolTipsData");
            toolTipsData.Columns.Add("Name");
            toolTipsData.Columns.Add("ToolTip");
            toolTipsData.Columns.Add("Category");

            // String comparisons in this table's filter expressions are case-sensitive, so Width
            // and width count as separate names.
            toolTipsData.CaseSensitive = true;
            return toolTipsData;
        }


        public void UpdateParameterToolTip(DataGridViewColumn column, BuiltInCategory category)
        {
            try
            {
                // The category is keyed by its enum name from ToString, the same form SetToolTips
                // uses with Category.ToString().
                this.UpdateParameterToolTip(column.Name, column.ToolTipText, category.ToString());
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" UpdateParameterToolTip(DataGridViewColumn column, BuiltInCategory category)  ", ex);
            }
        }

        public void UpdateParameterToolTip(string name, string columnToolTipText, string category)
        {
            try
            {
                DataView dataView = this.GetDataView(name, category);

                // With no match, a new row is added with all three values.
                if (dataView == null || dataView.Count == 0)     
                {
                    var row = this._toolTipsData.NewRow();
                    row["Name"] = name;
                    row["ToolTip"] = columnToolTipText;
                    row["Category"] = category;
                    this._toolTipsData.Rows.Add(row);
                }
                else if (dataView.Count == 1) 
                {
                    string t = dataView[0]["ToolTip"].ToString();
                    if (t != columnToolTipText)
                    {
                        dataView[0]["ToolTip"] = columnToolTipText;
                    }

                    string c = dataView[0]["Category"].ToString();
                    if (c != category)
                    {
                        dataView[0]["Category"] = category;
                    }
                }
                else if (dataView.Count > 1) 
                {
                    // Deletion runs from the end because deleted rows leave the view and shift
                    // later indexes down; a delete that throws is skipped.
                    for (int i = dataView.Count - 1; i >= 0; i--)
                    {
                        try
                        {
                            dataView[i].Delete();
                        }
                        catch { }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" UpdateParameterToolTip(DataGridViewColumn column)  ", ex);
            }
        }

        /// <summary>
        /// Writes the current DataSet as XML into a new entity on Project Information, replacing
        /// the stored one. Edits from UpdateParameterToolTip persist only after this call. In the
        /// Revit API, changing the document requires an open transaction.
        /// </summary>
        public void Serialize()
        {
            try
            {
                var pi = this._document.ProjectInformation;

                string serializedInfo = Serializer.SerializeXml(this._dataSet);
                Entity entity = new Entity(this._schema);
                Field field = this._schema.GetField(MySchema.ParameterDataManagerSchemaData.SchemaName);
                entity.Set<string>(field, serializedInfo);
                pi.SetEntity(entity);

                Utilities.Utilities.RegenerateDocument(this._document);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" Serialize()  ", ex);
            }
        }


        public void SetToolTips(ref DataGridView dataGridView)
        {
            try 
            {
                // A column keeps its existing tool tip unless exactly one row matches both its
                // Name and the set category.
                if (this.Category != (BuiltInCategory)(-1))
                {
                    foreach (DataGridViewColumn column in dataGridView.Columns)
                    {
                        DataView dataView = this.GetDataView(column.Name, this.Category.ToString());
                        if (dataView != null && dataView.Count == 1)    
                        {
                            column.ToolTipText = dataView[0]["ToolTip"].ToString();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" SetToolTips(ref DataGridView dataGridView)  ", ex);
            }
        }

        /// <summary>
        /// Returns null when no row or more than one row matches, or when the lookup throws.
        /// </summary>
        public string GetToolTip(string parameterName, string category)
        {
            string toolTip;
            try
            {
                DataView dataView = this.GetDataView(parameterName, category);
                if (dataView != null && dataView.Count == 1)    
                {
                    toolTip = dataView[0]["ToolTip"].ToString();
                    return toolTip;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetToolTip(string parameterName, string category)  ", ex);
            }
            return null;
        }


        /// <summary>
        /// Pairs each column name with the value at the same index: Name with the parameter name,
        /// and Category with the category string.
        /// </summary>
        DataView GetDataView(string name, string category)
        {
            return DataSetUtilities.GetDataView(
                    this._toolTipsData,
                    new string[2] { "Name", 
                                    "Category" },
                    new string[2] { name, category });
        }

    }
}
