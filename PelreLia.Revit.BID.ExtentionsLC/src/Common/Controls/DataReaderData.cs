/*
 * Loads a comma-separated parameter table from a text file, turns it into a typed DataTable whose
 * numbers are in the document's units, and writes an edited table back in the file's layout. The
 * file may start with a line of tooltips. A header follows, whose cells have the form name##type
 * or name##type##units, and then the data lines. Each constructor reads the file immediately
 * unless its file-name parse fails, and records the outcome in goodFormat. FileNameInfoData parses
 * dot-separated parts of the file name, and when a document is given its sort count limits which
 * lines are kept. ToDataTable stores the document that SaveToFile needs to convert numbers back to
 * file units, so that conversion happens only after a ToDataTable call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using System.Data;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Ac.Mui;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
    /// <summary>
    /// Every instance is either loaded or has goodFormat false, because reading happens inside the
    /// constructors.
    /// </summary>
    public class DataReaderData
    {
        #region  Init
        /// <summary>
        /// Maps each cleaned column name to its position in a data line; it is handed to every
        /// FamilyDataRow so that values can be looked up by name.
        /// </summary>
        Dictionary<string, int> parameterIndex;
        /// <summary>
        /// Keyed by the raw text of a data line. A second identical line makes Add throw, the
        /// per-line catch swallows the exception, and the duplicate never reaches rows.
        /// </summary>
        Dictionary<string, FamilyDataRow> rowIndex;

        /// <summary>
        /// Rows that passed the sort filter, in file order; ToDataTable turns each one into a
        /// DataRow.
        /// </summary>
        List<FamilyDataRow> rows;

        /// <summary>
        /// Holds one entry per header cell plus a trailing Guid column, so a valid data line has
        /// one value fewer than this list has entries.
        /// </summary>
        List<ColumnInfo> columns;
        /// <summary>
        /// Cells of the optional first line, split on commas; stays null when the file starts
        /// directly with the header.
        /// </summary>
        List<string> columnToolTips;
        /// <summary>
        /// Filled by SetColumnsToolTipsDictionary and null until that method has run on a file that
        /// has tooltips.
        /// </summary>
        public Dictionary<string, string> columnsToolTipsDictionary;

        /// <summary>
        /// The header line exactly as read; SaveToFile writes it back unchanged.
        /// </summary>
        string firstLine;
        /// <summary>
        /// The file's first line. When there is no tooltip line it holds the same text as
        /// firstLine, and SaveToFile relies on that to avoid writing the header twice.
        /// </summary>
        string toolTipLine;

        /// <summary>
        /// False when the file name could not be parsed or the file failed any structure check in
        /// ReadFile.
        /// </summary>
        public bool goodFormat;
        public FileNameInfoData FileNameInfo;

        /// <summary>
        /// Type and unit information per column taken from the header; ToDataTable uses it to
        /// choose column types and unit conversions.
        /// </summary>
        Dictionary<string, DataReader.DataReaderParameterInfo> _dataReaderParameterInfo = new Dictionary<string, DataReader.DataReaderParameterInfo>();
        public Dictionary<string, DataReader.DataReaderParameterInfo> DataReaderParameterInfo { get { return _dataReaderParameterInfo; } }

        /// <summary>
        /// Names of every non-Guid column, rebuilt on each ToDataTable call.
        /// </summary>
        List<string> _controlerFields = new List<string>();
        public List<string> ControlerFields { get { return _controlerFields; } }

        /// <summary>
        /// Reads without file-name info, so no sort filtering takes place and
        /// GetParametersToolTipsDictionary has no parameter count to work with.
        /// </summary>
        public DataReaderData(string txtFileName)
        {
            this.goodFormat = ReadFile(txtFileName);
        }

        public DataReaderData(string txtFileName, bool checkFileNameInfo)
        {
            // When requested, the file name must parse first; a failed parse leaves the file
            // unread and goodFormat false.
            if (checkFileNameInfo)
            {
                this.FileNameInfo = FileNameInfoData.Init(txtFileName);
                if (this.FileNameInfo == null)
                {
                    this.goodFormat = false;
                    return;
                }
            }
            this.goodFormat = ReadFile(txtFileName);
        }

        /// <summary>
        /// Set only by the document constructor; its presence enables filtering rows by project
        /// information values.
        /// </summary>
        Document _document = null;

        /// <summary>
        /// The document from the last ToDataTable call; ValueInFileUnits converts only when this is
        /// set, so SaveToFile writes raw text if ToDataTable has not run.
        /// </summary>
        Document _tableDocument = null;
        
        /// <summary>
        /// Parses the file name first, then reads with the document available for sort-parameter
        /// filtering.
        /// </summary>
        public DataReaderData(Autodesk.Revit.DB.Document document, string txtFileName )
        {
            this.FileNameInfo = FileNameInfoData.Init(txtFileName);
            if (this.FileNameInfo == null)
            {
                this.goodFormat = false;
                return;
            }
            _document = document;
            this.goodFormat = ReadFile(txtFileName);
        }

        /// <summary>
        /// Validates the header and fills parameterIndex, columns, parameter info and rows. On the
        /// first structural problem it shows a message and returns false, and the finally block
        /// disposes the reader on every path.
        /// </summary>
        private bool ReadFile(string fileName)
        {
            // Recreated here so that each read starts from empty collections.
            parameterIndex = new Dictionary<string, int>();
            rowIndex = new Dictionary<string, FamilyDataRow>();
            rows = new List<FamilyDataRow>(100);

            StreamReader sr = new StreamReader(fileName, System.Text.Encoding.Default);
            try
            {
                bool hasTooltipLine = false;
                toolTipLine = sr.ReadLine();
                // A first line containing "##" is already the header, so setting hasTooltipLine to
                // true means the first line is not a tooltip line. A null first line also lands
                // here and is reported below as a missing header.
                if (toolTipLine == null || toolTipLine.Contains("##"))
                    hasTooltipLine = true;
                else
                {
                    // Tooltips are plain comma-separated text, one per header cell; their count is
                    // checked against the columns further down.
                    string[] toolTips = toolTipLine.Split(',');
                    columnToolTips = new List<string>();
                    for (int i = 0; i < toolTips.Length; i++)
                    {
                        columnToolTips.Add(toolTips[i]);
                    }
                }
                if (!hasTooltipLine)
                    firstLine = sr.ReadLine();
                else
                    firstLine = toolTipLine;

                // Reached for an empty file, or for one that holds only a tooltip line.
                if (firstLine == null)
                {
                    MessageBox.Show(string.Format(Localization.GetString("messageWrongFileStructure"), fileName), ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return false;
                }

                string[] vals = firstLine.Split(',');
                columns = new List<ColumnInfo>(vals.Length);

                bool checkColumns = true;
                for (int i = 0; i < vals.Length; i++)
                {

                    // Every header cell must contain "##"; a single plain cell rejects the whole
                    // file.
                    if (vals[i].IndexOf("##") < 0)
                    {
                        MessageBox.Show(string.Format(Localization.GetString("messageWrongHeader"), fileName, vals[i]), ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return false;
                    }
                }



                if (checkColumns)
                {
                    for (int i = 0; i < vals.Length; i++)
                    {
                        // A cell of the form name##type##units splits into three parts, and
                        // name##type into two. The name part is then trimmed and its inner
                        // whitespace collapsed, so "Max   Width" and "Max Width" count as the same
                        // name.
                        string[] p = vals[i].Split(new string[] { "##" }, StringSplitOptions.None);
                        if (i == 0 && p.Length == 1)
                            p[0] = DataReader.DataReaderGlobalParameters.columnName_Type;
                        else
                            p[0] = RemoveDubliacateSpacesFromString(p[0]);
                        // Duplicate names, checked after the whitespace cleanup, reject the file
                        // so that every lookup by name stays unambiguous.
                        if (!parameterIndex.ContainsKey(p[0]))
                            parameterIndex.Add(p[0], i);
                        else
                        {
                            MessageBox.Show(string.Format(Localization.GetString("messageDataFileContainsDublicatedNames"), p[0]), ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return false;
                        }

                        if (i == 0 && p.Length == 1)
                        {
                            columns.Add(new ColumnInfo(p[0], "", ""));

                            if (!_dataReaderParameterInfo.ContainsKey(p[0]))
                                _dataReaderParameterInfo.Add(p[0], new DataReader.DataReaderParameterInfo(Autodesk.Revit.DB.ParameterType.Text, null, null));

                        }
                        if (p.Length == 2) // if unit was not defined
                        {

                            // A type matching parameterTypeOther in any letter case is stored as
                            // Text. Otherwise GetParameterType maps the type text. No display unit
                            // is recorded either way, so ToDataTable applies no unit conversion to
                            // such a column.
                            if (!_dataReaderParameterInfo.ContainsKey(p[0]) && p[1].ToLower().Equals(DataReader.GlobalParametersDataReader.parameterTypeOther.ToLower()))
                                _dataReaderParameterInfo.Add(p[0], new DataReader.DataReaderParameterInfo(Autodesk.Revit.DB.ParameterType.Text, null, null));

                            else
                                if (!_dataReaderParameterInfo.ContainsKey(p[0]))
                                    _dataReaderParameterInfo.Add(p[0], new
                                    DataReader.DataReaderParameterInfo(DataReader.UnitTypeEnumerator.GetParameterType(p[1]),
                                    null,
                                    null));

                            columns.Add(new ColumnInfo(p[0], p[1], ""));
                        }
                        else if (p.Length == 3)
                        {
                            // With units present, the unit type and display unit type are also
                            // resolved, which lets ToDataTable and ValueInFileUnits convert
                            // between file units and document units.
                            if (!_dataReaderParameterInfo.ContainsKey(p[0]) && p[1].ToLower().Equals(DataReader.GlobalParametersDataReader.parameterTypeOther.ToLower()))
                                _dataReaderParameterInfo.Add(p[0], new DataReader.DataReaderParameterInfo(Autodesk.Revit.DB.ParameterType.Text, null, null));

                            else
                                if (!_dataReaderParameterInfo.ContainsKey(p[0]))
                                _dataReaderParameterInfo.Add(p[0], new
                                DataReader.DataReaderParameterInfo(DataReader.UnitTypeEnumerator.GetParameterType(p[1]),
                                DataReader.UnitTypeEnumerator.GetUnitTypeFromFormatOptionsName(p[1]), DataReader.UnitTypeEnumerator.GetDisplayUnitType(p[2])));
                            columns.Add(new ColumnInfo(p[0], p[1], p[2]));
                        }
                    }
                    // This column has no counterpart in the file: ToDataTable fills it with a new
                    // Guid per row and SaveToFile leaves it out.
                    columns.Add(new ColumnInfo(DataReader.DataReaderGlobalParameters.columnName_Guid, "", ""));
                }
                else
                {
                    MessageBox.Show(string.Format(Localization.GetString("messageWrongFileStructure"), fileName), ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }


                // Project information values that the first SortParameterCount cells of a line
                // must match; an empty list keeps every line.
                List<string> parameterValues = new List<string>();

                if (FileNameInfo != null)
                {
                    if (_document == null)
                        parameterValues = new List<string>();
                    else if (FileNameInfo.SortParameterCount > 0)
                    {
                        for (int i = 0; i < FileNameInfo.SortParameterCount; i++)
                        {
                            ColumnInfo info = columns[i];

                            // A sort column with units, or an empty project value, cancels the
                            // filter entirely rather than applying it to only some of the columns.
                            if (!String.IsNullOrEmpty(info.Units))
                            {
                                parameterValues = new List<string>();
                                break;
                            }

                            // Values are read from the document's project information by column
                            // name, so filtering applies only if each of those columns names a
                            // project parameter with a non-empty value.
                            string value = ElementInfoCS.GetParameterValueString(_document.ProjectInformation, info.ColumnName);

                            if (string.IsNullOrEmpty(value))
                            {
                                parameterValues = new List<string>();
                                break;
                            }

                            parameterValues.Add(value);
                        }

                    }
                }

                if (columnToolTips != null && columnToolTips.Count > 0)
                {
                    // Tooltips cover the header cells but not the added Guid column, hence the
                    // plus one: three tooltips need three header cells, which gives four columns.
                    if (columns.Count != columnToolTips.Count + 1)
                    {
                        MessageBox.Show(Localization.GetString("messageBadToolTipsLine"), ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return false;
                    }
                }

                string line;
                while ((line = sr.ReadLine()) != null)
                {
                    if (!String.IsNullOrEmpty(line))
                    {
                        // Exceptions on a line are swallowed and only that line is dropped.
                        // Examples are a line with fewer values than there are sort values, or a
                        // repeated line hitting rowIndex.
                        try
                        {
                            string[] lineParameterValues = line.Split(',');

                            bool all_equal_SortParameters_in_line_and_Library = true;

                            // Example: with project values "A" and "B", the line "A, B ,7" is kept
                            // because values are trimmed before comparing, while "A,C,7" is
                            // skipped.
                            for (int i = 0; i < parameterValues.Count; i++)
                            {
                                if (lineParameterValues[i].Trim() != parameterValues[i].Trim())
                                {
                                    all_equal_SortParameters_in_line_and_Library = false;
                                    break;
                                }
                            }

                            if (!all_equal_SortParameters_in_line_and_Library)
                                continue;

                            // Unlike a sort mismatch, which only skips the line, a line with the
                            // wrong number of values ends the whole read with false.
                            if (lineParameterValues.Count() + 1 != columns.Count)
                            {
                                MessageBox.Show(string.Format(Localization.GetString("messageFileDataCountNotSameAsHeaders"), line, fileName), ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                return false;
                            }

                            var row = new FamilyDataRow(lineParameterValues, parameterIndex);
                            rowIndex.Add(line, row);
                            rows.Add(row);
                        }
                        catch
                        {

                        }

                    }
                }
            }
            finally
            {
                // Runs on every return, including the early false results.
                if (sr != null) sr.Dispose();
            }
            return true;
        }

        #endregion

        /// <summary>
        /// Trims the text and replaces each run of whitespace, tabs included, with one space; for
        /// example, "  Max   Width " becomes "Max Width".
        /// </summary>
        public string RemoveDubliacateSpacesFromString(string phrase)
        {
            phrase = phrase.Trim();
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("\\s+");
            return regex.Replace(phrase, " ");           
        }

        /// <summary>
        /// Reverses the conversion ToDataTable applies, taking a numeric cell from the document's
        /// units back to the column's file unit for SaveToFile. Non-double values, columns without
        /// display unit info or units, and any conversion failure all return the plain ToString
        /// text.
        /// </summary>
        private string ValueInFileUnits(string columnName, object value)
        {
            string text = value.ToString();
            if (_tableDocument == null || !(value is double) || !_dataReaderParameterInfo.ContainsKey(columnName) || _dataReaderParameterInfo[columnName].displayUnitType == null)
                return text;
            ColumnInfo column = columns.Find(c => c.ColumnName == columnName);
            if (column == null || String.IsNullOrEmpty(column.Units))
                return text;
            try
            {
                var fileUnit = DataReader.UnitTypeEnumerator.GetDisplayUnitType(column.Units);
                var unitType = DataReader.UnitTypeEnumerator.GetUnitTypeFromFormatOptionsName(column.UnitTypeName);
                if (fileUnit == null || unitType == null)
                    return text;
                // The value is first brought into Revit's internal units using the document's
                // settings for the unit type, then expressed in the file's display unit.
                double apiValue = MyUnit.CovertToAPI((double)value, _tableDocument, (UnitType)unitType);
                return MyUnit.CovertFromAPI((DisplayUnitType)fileUnit, apiValue).ToString();
            }
            catch
            {
                return text;
            }
        }

       

        /// <summary>
        /// Writes the optional tooltip line, the header, and one comma-joined line per DataRow.
        /// Only UnauthorizedAccessException is caught and shown in a message box; other exceptions
        /// propagate to the caller.
        /// </summary>
        public void SaveToFile(DataTable dataTable, string fileName)
        {
            StreamWriter sw = null;
            try
            {
                sw = new StreamWriter(fileName,false, System.Text.Encoding.UTF8);
                using (sw)
                {
                    // When the file had no tooltip line, toolTipLine equals firstLine, so this
                    // check keeps the header from being written twice.
                    if (!String.IsNullOrEmpty(toolTipLine) && !toolTipLine.ToLower().Equals(firstLine.ToLower()))
                        sw.WriteLine(toolTipLine);
                    sw.WriteLine(firstLine);
                    foreach (DataRow row in dataTable.Rows)
                    {
                        string newLine = "";
                        foreach (DataColumn col in dataTable.Columns)
                        {
                            // Leaving out the Guid column makes each saved line match the header
                            // again.
                            if (!col.ColumnName.ToLower().Equals(DataReader.DataReaderGlobalParameters.columnName_Guid))
                            {
                                if (newLine != "" ) 
                                    newLine += ",";

                                // Yes/No values are written as 1 or 0.
                                if (col.DataType.Equals(typeof(bool)))
                                {
                                    if ((bool)row[col])
                                        newLine += "1";
                                    else 
                                        newLine += "0";
                                }
                                else
                                    newLine += ValueInFileUnits(col.ColumnName, row[col]);
                              
                            }

                        }
                        sw.WriteLine(newLine);

                    }

                }
            }
            catch (UnauthorizedAccessException ex)
            {
                if (sw!=null)
                    sw.Dispose();

                MessageBox.Show(ex.Message, Localization.GetString("messageBoxCaptionError"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
           
        }

        /// <summary>
        /// Returns the tooltips of the last FileNameInfo.ParameterCount columns by enumeration
        /// position. For example, six tooltips with ParameterCount 2 give startIndex 4 and keep
        /// positions 4 and 5. ParameterCount -1 gives startIndex 7 and an empty result.
        /// </summary>
        public Dictionary<string,string> GetParametersToolTipsDictionary()
        {
            Dictionary<string, string> newList = null;
            try {

                SetColumnsToolTipsDictionary();

                
                newList = new Dictionary<string, string>();
                int startIndex = columnsToolTipsDictionary.Count - FileNameInfo.ParameterCount;
                int count = -1;
                foreach (KeyValuePair<string, string> kvp in columnsToolTipsDictionary)
                {
                    count += 1;
                    
                    if (count >= startIndex)
                        newList.Add(kvp.Key, kvp.Value);
                }
            }
            catch (Exception ex)
            {
                // A null FileNameInfo or tooltip dictionary throws at the startIndex line; the
                // exception is logged and the empty dictionary created just before is returned.
                Utilities.DebugUtilities.WriteLine(" GetParametersToolTipsDictionary()  ", ex);
            }
            return newList;
        }

        /// <summary>
        /// Pairs each tooltip with the column at the same index. ReadFile ensured there is one
        /// tooltip fewer than columns, so the Guid column gets none. Without tooltips the field
        /// keeps its previous value.
        /// </summary>
        public void SetColumnsToolTipsDictionary()
        {
            if (columnToolTips != null && columnToolTips.Count > 0)
            {
                columnsToolTipsDictionary = new Dictionary<string, string>();
                for (int i = 0; i < columnToolTips.Count; i++)
                {
                    columnsToolTipsDictionary.Add(columns[i].ColumnName, columnToolTips[i]);
                }
            }
        }




        /// <summary>
        /// Builds one typed DataColumn per entry in columns and one DataRow per stored row,
        /// converting numbers into the document's units and assigning a new Guid per row. It also
        /// records doc for SaveToFile and refreshes ControlerFields and the tooltip dictionary.
        /// </summary>
        public DataTable ToDataTable(Autodesk.Revit.DB.Document doc)
        {
            DataTable dataTable = new DataTable();

            _controlerFields = new List<string>();

            _tableDocument = doc;

            SetColumnsToolTipsDictionary();

            foreach (var col in columns)
            {

                if (!col.ColumnName.ToLower().Equals(DataReader.DataReaderGlobalParameters.columnName_Guid.ToLower()))
                    _controlerFields.Add(col.ColumnName);

                // Type choice: units that resolve to a display unit, or a Number parameter, give
                // double; Integer gives int; YesNo gives bool; everything else, the Guid column
                // included, gives string.
                if ((!String.IsNullOrEmpty(col.Units) && DataReader.UnitTypeEnumerator.GetDisplayUnitType(col.Units) != null) ||
                    (_dataReaderParameterInfo.ContainsKey(col.ColumnName) && _dataReaderParameterInfo[col.ColumnName].parameterType != null && (ParameterType)_dataReaderParameterInfo[col.ColumnName].parameterType == ParameterType.Number))
                    dataTable.Columns.Add(col.ColumnName, typeof(double));
                else if (_dataReaderParameterInfo.ContainsKey(col.ColumnName) && _dataReaderParameterInfo[col.ColumnName].parameterType != null && (ParameterType)_dataReaderParameterInfo[col.ColumnName].parameterType == ParameterType.Integer)
                    dataTable.Columns.Add(col.ColumnName, typeof(int));
                else if (_dataReaderParameterInfo.ContainsKey(col.ColumnName) && _dataReaderParameterInfo[col.ColumnName].parameterType != null && (ParameterType)_dataReaderParameterInfo[col.ColumnName].parameterType == ParameterType.YesNo)
                    dataTable.Columns.Add(col.ColumnName, typeof(bool));
                else
                    dataTable.Columns.Add(col.ColumnName, typeof(string));
            }

            // Limits unit-conversion warnings to one message box per call, however many cells
            // fail.
            bool needShowUnitTypeMessage = true;
            foreach (var row in rows)
            {
                // A failure outside the conversion catch drops just this row from the table.
                try
                {
                   

                    DataRow newRow = dataTable.NewRow();
                    object newObj = null;
                    
                    foreach (var col in columns)
                    {
                        newObj = null;
                        if (col.ColumnName.ToLower().Equals(DataReader.DataReaderGlobalParameters.columnName_Guid))
                        {
                            newRow[col.ColumnName] = Guid.NewGuid();
                        }
                        else
                        {
                            // Only double columns whose header carried a display unit are
                            // converted; all other cells are parsed or copied in the branches
                            // below.
                            if (newRow.Table.Columns[col.ColumnName].DataType.Equals(typeof(double)) && _dataReaderParameterInfo.ContainsKey(col.ColumnName) && _dataReaderParameterInfo[col.ColumnName].displayUnitType != null)
                            {
                                try
                                {
                                    var newValFromFile = row.GetAsDouble(col.ColumnName);

                                    var newDisplayUnitType = DataReader.UnitTypeEnumerator.GetDisplayUnitType(col.Units);

                                    // newObj keeps the unit type so that the catch below can name
                                    // it in the warning.
                                    newObj = DataReader.UnitTypeEnumerator.GetUnitTypeFromFormatOptionsName(col.UnitTypeName);

                                    if (newDisplayUnitType != null && newObj != null)
                                    {
                                        // Converts from the file's unit to Revit's internal value,
                                        // then into the document's units for that unit type. If
                                        // that second step throws, the value is converted back
                                        // into the file unit and rounded to four decimals instead.
                                        newValFromFile = MyUnit.CovertToAPI(newValFromFile, (DisplayUnitType)newDisplayUnitType);
                                        var newValFromFile_SavedUnitType = newValFromFile;

                                        try
                                        {
                                            newValFromFile = MyUnit.CovertFromAPI(doc, (UnitType)newObj, newValFromFile, 4);
                                        }
                                        catch
                                        {
                                            newValFromFile = Math.Round(MyUnit.CovertFromAPI((DisplayUnitType)newDisplayUnitType, newValFromFile_SavedUnitType), 4);
                                        }
                                    }


                                    newRow[col.ColumnName] = newValFromFile;
                                    continue;
                                }
                                catch (Exception ex)
                                {

                                    if (needShowUnitTypeMessage)
                                    {
                                        if (newObj != null)
                                        {
                                            UnitType val = (UnitType)newObj;
                                            MessageBox.Show(String.Format(Localization.GetString("messageApplicationDoesNotSupprotParameter"), val.ToString(), ex.Message), Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                            needShowUnitTypeMessage = false;
                                        }
                                        else
                                        {
                                            MessageBox.Show(ex.Message, Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                            needShowUnitTypeMessage = false;
                                        }
                                    }
                                    // A failed conversion stores 0.0 and the row is still added.
                                    newRow[col.ColumnName] = 0.0;
                                    continue;
                                }
                            }
                            else
                                if (newRow.Table.Columns[col.ColumnName].DataType.Equals(typeof(double)) && _dataReaderParameterInfo.ContainsKey(col.ColumnName) && _dataReaderParameterInfo[col.ColumnName].displayUnitType != null)
                                    newRow[col.ColumnName] = row.GetAsDouble(col.ColumnName);
                                else
                                    if (newRow.Table.Columns[col.ColumnName].DataType.Equals(typeof(bool)))
                                        newRow[col.ColumnName] = row.GetAsBool(col.ColumnName);
                                    else if (newRow.Table.Columns[col.ColumnName].DataType.Equals(typeof(int)))
                                        newRow[col.ColumnName] = (int)row.GetAsDouble(col.ColumnName);
                                    else
                                        newRow[col.ColumnName] = row[col.ColumnName];
                        }
                    }
                    dataTable.Rows.Add(newRow);
                }
                catch 
                {

                }
            }
            return dataTable;
        }

        /// <summary>
        /// Maps "0" to false and "1" to true; any other text gives false, and a null value throws.
        /// </summary>
        public bool GetAsBool(string value)
        {
            if (value.ToLower().Equals("0"))
                return false;
            else if (value.ToLower().Equals("1"))
                return true;
            return false;
        }

      

        /// <summary>
        /// Linear search by exact, case-sensitive name; returns null when no column has that name.
        /// </summary>
        public DataReader.DataReaderParameterInfo GetParameterInfo(string name)
        {
            try
            {
                foreach (var key in _dataReaderParameterInfo)
                {
                    if (key.Key == name)
                        return key.Value;
                }
            }
            catch(Exception ex)
            {
                Utilities.DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            
            return null;
        }

        #region fileNameInfo
        /// <summary>
        /// Holds what Init parses from the dot-separated parts of a data file name; the defaults 0,
        /// -1 and null mark a field that has not been found yet.
        /// </summary>
        public class FileNameInfoData
        {
            public BuiltInCategory Category = 0;
            public BuiltInParameterGroup ParameterGroup = 0;
            public int ParameterCount = -1;
            public int SortParameterCount = -1;
            public string CalculationParameterName;
            public string FileExtention;
            
            public FileNameInfoData()
            {
            }

            /// <summary>
            /// Walks the segments from the end in this order: extension, category, parameter group,
            /// the "PN_" count, the "SN_" count, and then the calculation parameter name. For
            /// example, "Lib.Calc.SN_2.PN_5.&lt;group&gt;.&lt;category&gt;.txt" gives extension
            /// "txt", ParameterCount 5, SortParameterCount 2 and name "Calc". Segments further left
            /// are ignored once every field is set.
            /// </summary>
            public static FileNameInfoData Init(string fileName)
            {
               
                try
                {
                    var result = new FileNameInfoData();
                    string[] fileItems = fileName.Split(new char[] { '.' });
                    for (int i = fileItems.Length - 1; i >= 0; i--)
                    {
                        if (result.FileExtention == null)
                            result.FileExtention = fileItems[i];
                        else if (result.Category == 0)
                            result.Category = (BuiltInCategory)DataReader.UnitTypeEnumerator.GetCategoryId(fileItems[i]);
                        else if (result.ParameterGroup == 0)
                            result.ParameterGroup = (BuiltInParameterGroup)DataReader.UnitTypeEnumerator.GetParameterGroup(fileItems[i]);
                        else if (result.ParameterCount < 0)
                        {
                            // A segment without the expected prefix ends the walk and leaves the
                            // remaining fields at their defaults. A segment shorter than three
                            // characters throws instead, which makes Init return null.
                            if (fileItems[i].Substring(0, 3) != "PN_") 
                                break;
                            // The count is the text after the first underscore, so "PN_5" gives 5;
                            // non-numeric text also makes Init return null.
                            result.ParameterCount = Convert.ToInt32(fileItems[i].Split(new char[] { '_' })[1]);
                        }
                        else if (result.SortParameterCount < 0)
                        {
                            if (fileItems[i].Substring(0, 3) != "SN_")                             
                                break;
                            
                            result.SortParameterCount = Convert.ToInt32(fileItems[i].Split(new char[] { '_' })[1]);
                        }
                        else if (result.CalculationParameterName == null)
                            result.CalculationParameterName = fileItems[i];
                    }

                    return result;
                }
                catch (Exception ex)
                {
                    Utilities.DebugUtilities.WriteLine(" FileNameInfoData(string fileName)  ", ex);
                }
                return null;
            }

            /// <summary>
            /// Returns the full path of the first file in libraryLocation that matches
            /// searchPattern, starts with fileGroupPrefix and parses to the given calculation
            /// parameter name. It returns null when no file matches or the folder cannot be listed.
            /// </summary>
            public static string GetFileNameByCalculationParameterName (string libraryLocation, string searchPattern,  string fileGroupPrefix, string calculationParameterName)
            {
                try
                {
                    string newLibFileName = null;

                    var libraryFiles = Directory.GetFiles(libraryLocation, searchPattern);


                    int fileGroupPrefixLength = fileGroupPrefix.Length;

                    foreach (var libraryFile in libraryFiles)
                    {
                        // Errors on a single file are skipped so that one unparsable name does not
                        // stop the search.
                        try
                        {
                            var fileName = Path.GetFileName(libraryFile);
                            if (fileGroupPrefixLength > fileName.Length)
                                continue;
                            if (fileName.Substring(0, fileGroupPrefixLength) == fileGroupPrefix)
                            {
                                var fileInfo = FileNameInfoData.Init(fileName);
                                if (fileInfo != null && fileInfo.CalculationParameterName == calculationParameterName)
                                {
                                    newLibFileName = libraryFile;
                                    break;
                                }
                            }
                        }
                        catch
                        {

                        }
                    }
                    return newLibFileName;
                }
                catch (Exception ex)
                {
                    Utilities.DebugUtilities.WriteLine(" aaaa  ", ex);
                }
                return null;
            }
        }
        #endregion
       
    }
}
