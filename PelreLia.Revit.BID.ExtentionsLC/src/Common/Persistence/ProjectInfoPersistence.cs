/*
 * Stores one DataSet as an XML string in an extensible storage field on the project's
 * ProjectInformation element. Subclasses work with a Main table keyed by a Code column. InitData
 * or InitDataIfExists must run first to bind the document and schema and to load or create the
 * table. GetDataView and RefreshSerialization then work on that in-memory table, and changes reach
 * the model only when Serialize writes the whole DataSet back.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using System.Data;
using System.Xml;
using System.Windows.Forms;
using Autodesk.Revit.DB.ExtensibleStorage;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Persistence
{
    /// <summary>
    /// Holds the state of one schema field. Subclasses fill and read _dataTable and call Serialize
    /// to persist it.
    /// </summary>
    public class ProjectInfoPersistence
    {
        protected Document _document;
        protected Element _schemaElement;
        protected Schema _schema;
        /// <summary>
        /// _dataTable is the Main table inside _dataSet. Serialize writes the whole set and skips
        /// the write when either is null.
        /// </summary>
        protected DataSet _dataSet;
        protected DataTable _dataTable;
        protected string _schemaName;
        protected Guid _schemaGuid;
        protected string _schemaFieldName;
        protected string _schemaDocumentation;
        public static string Code_FieldName = "Code";
        public static string Value_FieldName = "Value";
        public static string Main_TableName = "Main";
        public static string DataSet_Name = "Data";

        public void InitData(Document document, string schemaName, Guid schemaGuid, string schemaFieldName, string schemaDocumentation)
        {
            try
            {
                _schemaName = schemaName;
                _schemaGuid = schemaGuid;
                _schemaFieldName = schemaFieldName;
                _schemaDocumentation = schemaDocumentation;

                _document = document;
                _schemaElement = document.ProjectInformation;

                _schema = MySchema.GetOrCreateSchema(schemaName, schemaGuid, schemaFieldName, schemaDocumentation);

                string d = MySchema.GetEntityValueString(_schema, _schemaElement, schemaFieldName);
                // An empty string means nothing is stored yet, so a new set named Data is built
                // with a Main table of Code and Value. Loaded data leaves _dataTable null when it
                // has no Main table.
                if (string.IsNullOrEmpty(d))
                {
                    _dataSet = new DataSet(DataSet_Name);

                    _dataTable = new DataTable(Main_TableName);
                    _dataTable.Columns.Add(Code_FieldName);
                    _dataTable.Columns.Add(Value_FieldName);
                    _dataSet.Tables.Add(_dataTable);
                }
                else
                {
                    _dataSet = Serializer.DeserializeXml(d, typeof(DataSet)) as DataSet;
                    if (_dataSet.Tables.Contains(Main_TableName))
                        _dataTable = _dataSet.Tables[Main_TableName];
                }
            }

            catch (Exception ex)
            {
                DebugUtilities.WriteLine("   Init(Document document, string schemaName, Guid schemaGuid, string schemaFieldName, string schemaDocumentation)  ", ex);
            }
        }

        public void InitDataIfExists(Document document, string schemaName, Guid schemaGuid, string schemaFieldName, string schemaDocumentation)
        {
            try
            {
                _schemaName = schemaName;
                _schemaGuid = schemaGuid;
                _schemaFieldName = schemaFieldName;
                _schemaDocumentation = schemaDocumentation;

                _document = document;
                _schemaElement = document.ProjectInformation;

                // This line is the only difference from InitData: the schema is looked up rather
                // than created, and Schema.Lookup returns null when no schema has this GUID.
                _schema = Schema.Lookup(schemaGuid);

                string d = MySchema.GetEntityValueString(_schema, _schemaElement, schemaFieldName);
                if (string.IsNullOrEmpty(d))
                {
                    _dataSet = new DataSet(DataSet_Name);

                    _dataTable = new DataTable(Main_TableName);
                    _dataTable.Columns.Add(Code_FieldName);
                    _dataTable.Columns.Add(Value_FieldName);
                    _dataSet.Tables.Add(_dataTable);
                }
                else
                {
                    _dataSet = Serializer.DeserializeXml(d, typeof(DataSet)) as DataSet;
                    if (_dataSet.Tables.Contains(Main_TableName))
                        _dataTable = _dataSet.Tables[Main_TableName];
                }
            }

            catch (Exception ex)
            {
                DebugUtilities.WriteLine("   Init(Document document, string schemaName, Guid schemaGuid, string schemaFieldName, string schemaDocumentation)  ", ex);
            }
        }

         /// <summary>
         /// CurrentRows leaves out rows that are marked deleted but not yet accepted. Returns null
         /// when the view can't be built.
         /// </summary>
         protected DataView GetDataView(string CodeId)
        {
            try
            {
                return new DataView(_dataTable, DataSetUtilities.GetString4RowFilter(Code_FieldName, CodeId), "", DataViewRowState.CurrentRows);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetDataView(string CodeId)  ", ex);
            }

            return null;
        }
        
        /// <summary>
        /// Replaces the stored string with the whole DataSet as XML, then regenerates. With
        /// forceNullSerialization and no table, it stores an empty string instead, which the next
        /// InitData reads as no data.
        /// </summary>
        public void Serialize(bool forceNullSerialization = false)
        {
            try
            {
                if (_schema != null && _dataSet != null && _dataTable != null)
                {
                    string s = Serializer.SerializeXml(_dataSet);
                    MySchema.SetSchemaEntity(_schema, _schemaElement, _schemaFieldName, s);
                    DocumentManager.RegenerateDocument(_document);
                }
                else
                    if (forceNullSerialization)
                    {
                        MySchema.SetSchemaEntity(_schema, _schemaElement, _schemaFieldName, "");
                        DocumentManager.RegenerateDocument(_document);
                    }
            }

            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" Serialize()  ", ex);
            }
        }

        /// <summary>
        /// Returns the live table, not a copy, so edits made through it are saved by the next
        /// Serialize.
        /// </summary>
        public DataTable GetDataTableMain()
        {
            try
            {
                return _dataTable;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetDataTableMain()  ", ex);
            }

            return null;
        }

        public void DeleteElement(Element radiator, ref List<string> deletedUids)
        {
            try
            {
                // The UniqueId is read before the delete, while the element is still valid.
                string s = radiator.UniqueId;
                ElementInfoCS.DeleteElement(radiator);
                deletedUids.Add(s);
            }

            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
        }

        /// <summary>
        /// Removes the row for each queued id, then saves. An id matching zero or several current
        /// rows is skipped, so an id queued twice does no harm. Delete only marks a row;
        /// AcceptChanges removes marked rows from the table before Serialize writes it.
        /// </summary>
        public void RefreshSerialization(List<string> deletedUids)
        {
            try
            {
                foreach (string s in deletedUids)
                {
                    DataView dv = GetDataView(s);
                    if (dv.Count == 1)
                        dv[0].Delete();
                }

                _dataTable.AcceptChanges();

                this.Serialize();
            }

            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
        }
    }
}
