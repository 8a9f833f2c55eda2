using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataReader
{
    /// <summary>
    /// Shows a data (normative) file in an element browser grid, grouped by its leading columns.
    /// Files are tab-separated text whose header cells are "name##unit type##display unit" and
    /// whose name ends with the category and parameter group ("...PG_X.OST_Rooms.txt"). The menu
    /// opens a file, adds the rows of further files, saves the table back to its file or the
    /// shown rows to a new one, and opens the template folder.
    /// </summary>
    public partial class DataReaderControl : UserControl
    {
        public ExternalCommandData CommandData;

        /// <summary>
        /// A file whose name does not contain this word is not opened.
        /// </summary>
        public string MustContainWord = "";

        /// <summary>
        /// Only the parameter columns (the yellow ones) take part in the grouping configuration.
        /// </summary>
        public bool InsertOnlyYellowFieldsToConfigure;

        /// <summary>
        /// Folder the open dialog starts in, and file opened when the control is first shown.
        /// </summary>
        public string InitialDirectoryPath;
        public string InitialFilePath;

        /// <summary>
        /// The library folder, used when no initial folder is given.
        /// </summary>
        public string LibraryDirectory;

        /// <summary>
        /// Shows only the rows that agree with the project: a column named like a text parameter
        /// of Project Information that has a value keeps the rows with that value or none.
        /// </summary>
        public bool UseProjectInfoFilter;

        /// <summary>
        /// The files whose rows are shown; the first one is the one saved to.
        /// </summary>
        public List<string> _openFiles = new List<string>();

        /// <summary>
        /// Parameter group named by the first file's name, or null.
        /// </summary>
        public BuiltInParameterGroup? PG_ParameterGroup;

        private DataReaderData _data;

        public DataReaderControl()
        {
            InitializeComponent();
            bidBrowser.DataGridView.DataBindingComplete += DataGridView_DataBindingComplete;
        }

        /// <summary>
        /// The file's tool-tip line gives the parameter columns their tool-tips.
        /// </summary>
        private void DataGridView_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            Dictionary<string, string> toolTips = _data == null ? null : _data.GetParametersToolTipsDictionary();
            if (toolTips == null)
                return;
            foreach (KeyValuePair<string, string> toolTip in toolTips)
                if (bidBrowser.DataGridView.Columns.Contains(toolTip.Key))
                    bidBrowser.DataGridView.Columns[toolTip.Key].ToolTipText = toolTip.Value;
        }

        /// <summary>
        /// What the headers of the shown file say about each column's parameter.
        /// </summary>
        public Dictionary<string, DataReaderParameterInfo> DataReaderParameterInfo
        {
            get { return _data != null ? _data.DataReaderParameterInfo : new Dictionary<string, DataReaderParameterInfo>(); }
        }

        private void DataReaderControl_Load(object sender, EventArgs e)
        {
            if (!DesignMode && CommandData != null && !string.IsNullOrEmpty(InitialFilePath) && File.Exists(InitialFilePath))
                OpenFileFromString(InitialFilePath);
        }

        private bool CheckFileName(string path)
        {
            if (string.IsNullOrEmpty(MustContainWord) || Path.GetFileName(path).Contains(MustContainWord))
                return true;
            MessageBox.Show(string.Format(Ac.Mui.Localization.GetString("messageWrongFileStructure"), path), ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return false;
        }

        private DataReaderData Read(string path)
        {
            var data = new DataReaderData(CommandData.Application.ActiveUIDocument.Document, path);
            return data.goodFormat ? data : null;
        }

        /// <summary>
        /// Shows the file in place of what was shown before.
        /// </summary>
        public bool OpenFileFromString(string path)
        {
            if (CommandData == null || string.IsNullOrEmpty(path) || !File.Exists(path) || !CheckFileName(path))
                return false;
            DataReaderData data = Read(path);
            if (data == null)
                return false;
            DataTable table = data.ToDataTable(CommandData.Application.ActiveUIDocument.Document);
            _data = data;
            _openFiles = new List<string> { path };
            PG_ParameterGroup = null;
            if (data.FileNameInfo != null && data.FileNameInfo.ParameterGroup != 0)
                PG_ParameterGroup = data.FileNameInfo.ParameterGroup;
            Show(table);
            return true;
        }

        private void ApplyProjectInfoFilter(DataTable table)
        {
            if (!UseProjectInfoFilter)
                return;
            Element projectInfo = CommandData.Application.ActiveUIDocument.Document.ProjectInformation;
            if (projectInfo == null)
                return;
            var parts = new List<string>();
            foreach (DataColumn column in table.Columns)
            {
                if (column.DataType != typeof(string))
                    continue;
                Parameter parameter = projectInfo.get_Parameter(column.ColumnName);
                if (parameter == null || parameter.StorageType != StorageType.String || string.IsNullOrEmpty(parameter.AsString()))
                    continue;
                string name = "[" + column.ColumnName.Replace("]", "\\]") + "]";
                parts.Add("(" + name + " IS NULL OR " + name + " = '' OR " + name + " = '" + parameter.AsString().Replace("'", "''") + "')");
            }
            table.DefaultView.RowFilter = string.Join(" AND ", parts);
        }

        /// <summary>
        /// Adds the rows of another file with the same columns.
        /// </summary>
        private bool AddFile(string path)
        {
            if (_data == null)
                return OpenFileFromString(path);
            if (_openFiles.Contains(path) || !CheckFileName(path))
                return false;
            DataReaderData data = Read(path);
            if (data == null)
                return false;
            DataTable added = data.ToDataTable(CommandData.Application.ActiveUIDocument.Document);
            DataTable table = bidBrowser.DataTable;
            foreach (DataColumn column in added.Columns)
            {
                if (!table.Columns.Contains(column.ColumnName))
                {
                    MessageBox.Show(string.Format(Ac.Mui.Localization.GetString("messageWrongFileStructure"), path), ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
            }
            table.Merge(added, false, MissingSchemaAction.Ignore);
            _openFiles.Add(path);
            Show(table);
            return true;
        }

        private void Show(DataTable table)
        {
            int fieldsNotInGroup = _data.FileNameInfo != null && _data.FileNameInfo.ParameterCount > 0 ? _data.FileNameInfo.ParameterCount : 0;
            ApplyProjectInfoFilter(table);
            bool filtered = table.DefaultView.RowFilter.Length > 0;
            if (filtered)
                table = table.DefaultView.ToTable();
            // A filtered table holds only part of the file, so it is not saved over the file.
            menuItemSave.Enabled = !filtered;
            var controler = new DataReaderFormControler(_data.ControlerFields, fieldsNotInGroup);
            controler.InsertToConfigureOnlyYellowFields = InsertOnlyYellowFieldsToConfigure;
            bidBrowser.Init(CommandData, table, controler);
        }

        private string AskFile(bool save)
        {
            FileDialog dialog = save ? new SaveFileDialog() : new OpenFileDialog();
            using (dialog)
            {
                dialog.Filter = "Data files (*.txt;*.csv)|*.txt;*.csv|All files (*.*)|*.*";
                string directory = !string.IsNullOrEmpty(InitialDirectoryPath) ? InitialDirectoryPath : LibraryDirectory;
                if (!string.IsNullOrEmpty(directory) && Directory.Exists(directory))
                    dialog.InitialDirectory = directory;
                return dialog.ShowDialog(this) == DialogResult.OK ? dialog.FileName : null;
            }
        }

        private void menuItemOpen_Click(object sender, EventArgs e)
        {
            string path = AskFile(false);
            if (path != null)
                OpenFileFromString(path);
        }

        private void menuItemAdd_Click(object sender, EventArgs e)
        {
            string path = AskFile(false);
            if (path != null)
                AddFile(path);
        }

        private void menuItemSave_Click(object sender, EventArgs e)
        {
            if (_data == null || _openFiles.Count == 0)
                return;
            bidBrowser.DataGridView.EndEdit();
            _data.SaveToFile(bidBrowser.DataTable, _openFiles[0]);
        }

        /// <summary>
        /// Saves the rows shown in the grid to a file the user names.
        /// </summary>
        private void menuItemSaveView_Click(object sender, EventArgs e)
        {
            var shown = bidBrowser.DataGridView.DataSource as DataTable;
            if (_data == null || shown == null)
                return;
            string path = AskFile(true);
            if (path != null)
                _data.SaveToFile(shown, path);
        }

        private void menuItemOpenTemplateDirectory_Click(object sender, EventArgs e)
        {
            string directory = !string.IsNullOrEmpty(InitialDirectoryPath) ? InitialDirectoryPath
                : !string.IsNullOrEmpty(LibraryDirectory) ? LibraryDirectory
                : (_openFiles.Count > 0 ? Path.GetDirectoryName(_openFiles[0]) : null);
            if (string.IsNullOrEmpty(directory) || !Directory.Exists(directory))
                return;
            try
            {
                Process.Start(directory);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" DataReaderControl open directory ", ex);
            }
        }
    }
}
