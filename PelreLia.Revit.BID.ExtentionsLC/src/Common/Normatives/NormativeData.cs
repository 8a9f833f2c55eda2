/*
 * Finds and loads "normative" data files for a Revit project from a library folder and shows them
 * in WinForms pickers and a parameter creator dialog. An instance keeps the command data, the
 * active document, the library path and the normatives subfolder, which is the library path joined
 * with a default or caller-given folder name. The table builders list files or folders as
 * DataTables with a full-path column for binding. ProceedFiles opens the wizard form on such a
 * table inside a Revit SubTransaction and commits it only when the dialog returns OK. Init_PV_A
 * loads a one-row table located by a parameter name, and GetMonthValue then reads numbered columns
 * from that row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using System.IO;
using System.Data;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataReader;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using PelreLia.Revit.BID.ExtentionsLC.Common.FormulaCalculator;


namespace PelreLia.Revit.BID.ExtentionsLC.Common.Normatives
{
    public class NormativeData
    {
        /// <summary>
        /// File-name prefix used by Init_PV_A to locate the file holding the PV_A table.
        /// </summary>
        public static string PV_A_FileNamePrefix = "PV_A_";
        public static string CP_FileNamePrefix = "CP_";
        /// <summary>
        /// Lists the direct subfolders of the normatives path, skipping names that start with '_',
        /// and lets the user pick one in a grid sorted by name. It returns the selected folder
        /// name, not a full path, only when the dialog ends with OK and exactly one row is
        /// selected. Cancel, any other selection or any exception returns null.
        /// </summary>
        private string GetDirectory_00()
        {
            try
            {
                string[] dirs = System.IO.Directory.GetDirectories(_libraryPathNormatives);

                DataTable dt = new DataTable();
                dt.Columns.Add("Directories");
                foreach (string dir in dirs)
                {
                    string d = System.IO.Path.GetFileName(dir);
                    // Folders whose names start with an underscore are left out of the list.
                    if (d[0] != '_')
                        dt.Rows.Add(new object[] { d });
                }

                dt.DefaultView.Sort = "Directories";

                System.GC.Collect();

                PelreLia.Revit.BID.ExtentionsLC.Common.Forms.FormShowData frmSD = new Common.Forms.FormShowData(dt.DefaultView,
                "Project Data - Get Folder",
                DataGridViewSelectionMode.FullRowSelect, new bool[] { true }, new int[] { 250 }, new string[] { "Directories" }, 1, new System.Drawing.Size(350, 300), null);

                frmSD.ShowDialog();
                if (frmSD.DialogResult == DialogResult.OK)
                {
                    DataGridViewSelectedRowCollection c = frmSD.dataGrid.SelectedRows;
                    if (c != null && c.Count == 1)
                    {
                        return c[0].Cells["Directories"].Value.ToString();
                    }
                }
            }
            catch (Exception eee)
            {
                DebugUtilities.WriteLine(" GetDirectory()  ", eee);
            }
            return null;
        }

        /// <summary>
        /// The command data and document are set only by the constructor that takes command data;
        /// an instance built with the parameterless constructor has neither.
        /// </summary>
        private Autodesk.Revit.UI.ExternalCommandData _commandData = null;
        private Autodesk.Revit.DB.Document _document = null;
        private string _libraryPath = null;
        /// <summary>
        /// Library path combined with _subFolder; every file and folder listing below starts from
        /// here.
        /// </summary>
        private string _libraryPathNormatives = null;

        [System.Xml.Serialization.XmlIgnore]
        public List<Autodesk.Revit.DB.Element> Elements;

        /// <summary>
        /// -1 means no category filter; any other value keeps only files whose name-derived
        /// category equals it.
        /// </summary>
        public int CategoryId = -1;

        /// <summary>
        /// Filled only by Init_PV_A, together with the parameter name below; GetMonthValue needs
        /// both.
        /// </summary>
        private System.Data.DataTable _dt_PV_A = null;
        private string _PV_A_ParameterName = null;

        /// <summary>
        /// Default subfolder name, replaced when the constructor receives a non-null
        /// normativeFolderName.
        /// </summary>
        private string _subFolder = GlobalConstantsBid.Global_Normatives;

        /// <summary>
        /// The named inputs of a formula, when the data is stored with a formula (FormulaData).
        /// </summary>
        public List<NormativeDataItem> NormativeDataItems;

        /// <summary>
        /// For XML serialization inside FormulaData: only the items are kept.
        /// </summary>
        public NormativeData()
        {
        }

        /// <summary>
        /// Passing null for normativeFolderName keeps the default subfolder; the normatives path is
        /// fixed here and does not change when fields change later.
        /// </summary>
        public NormativeData(Autodesk.Revit.UI.ExternalCommandData commandData, string libraryPath, string normativeFolderName = null)
        {
            if (normativeFolderName != null)
            {
                _subFolder = normativeFolderName;
            }

            _commandData = commandData;
            _document = _commandData.Application.ActiveUIDocument.Document;
            _libraryPath = libraryPath;
            _libraryPathNormatives = Path.Combine(_libraryPath, this._subFolder);
        }

        /// <summary>
        /// Asks CalculationStandard for a folder under the normatives path and hands it to
        /// ProceedFiles. No folder, or any exception, gives Result.Cancelled; otherwise the result
        /// is whatever ProceedFiles returns.
        /// </summary>
        public Autodesk.Revit.UI.Result ManageData(string filePrefix, string formCaption)
        {
            try
            {
                // 1. Get dir
                string dirNorm = CalculationStandard.GetDirectory(_document, _libraryPathNormatives, true, true);
                if (dirNorm != null)
                {
                    return ProceedFiles(dirNorm, filePrefix, formCaption);
                }
            }
            catch (Exception eee)
            {
                DebugUtilities.WriteLine(" ManageData()  ", eee);
            }
            return Result.Cancelled;
        }

        /// <summary>
        /// Gets the data table.
        /// </summary>
        /// <param name="dirNorm">The dir norm.</param>
        /// <param name="filePrefix">The file prefix.</param>
        /// <returns></returns>
        public System.Data.DataTable GetNormativeFilesDataTable(string dirNorm, string filePrefix)
        {
            System.Data.DataTable dt = null;
            try
            {
                // dirNorm is a folder name relative to the normatives path.
                string smp = System.IO.Path.Combine(_libraryPathNormatives, dirNorm);
                string[] files = System.IO.Directory.GetFiles(smp);

                // An empty folder returns null instead of an empty table; callers such as
                // ProceedFiles treat both the same way.
                if (files.Length == 0)
                {
                    return null;
                }

                // collect files in DataTable
                dt = new System.Data.DataTable();
                dt.Columns.Add(GlobalConstantsBid.FullPath_ColumnName);
                dt.Columns.Add("Files");
                // Third column holds the step name taken from the file name by GetWizzardStepName.
                dt.Columns.Add("WizzardStep", typeof(string));

                foreach (string file in files)
                {
                    try
                    {
                        string f = System.IO.Path.GetFileName(file);
                        // A file name shorter than the prefix makes Substring throw; the empty
                        // catch below then skips that file and the loop goes on.
                        if (f.Substring(0, filePrefix.Length) == filePrefix)
                        {
                            if (CategoryId != -1)
                            {
                                // The category is parsed from the file name by FileNameInfoData
                                // and compared to CategoryId as an integer; a file whose name
                                // cannot be parsed throws and is skipped.
                                if ((int)PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataReaderData.FileNameInfoData.Init(f).Category == CategoryId)
                                {
                                    dt.Rows.Add(new object[] { file, f, GetWizzardStepName(f) });
                                }
                            }
                            else
                            {
                                dt.Rows.Add(new object[] { file, f, GetWizzardStepName(f) });
                            }
                        }
                    }
                    catch { }
                }

                // Only DefaultView is sorted by name; dt.Rows keep the order in which
                // Directory.GetFiles returned the files.
                dt.DefaultView.Sort = "Files";

                System.GC.Collect();
            }
            catch (Exception eee)
            {
                DebugUtilities.WriteLine(" GetDataTable(string dirNorm, string filePrefix)  ", eee);
            }
            // On an exception after the table was created, the rows collected so far are still
            // returned.
            return dt;
        }

        /// <summary>
        /// Gets the data table of the normative files.
        /// </summary>
        /// <param name="addNone">Adds a "none" row first.</param>
        /// <param name="justStructure">Returns only the table structure.</param>
        /// <returns></returns>
        public System.Data.DataTable GetNormativeFilesDataTable(bool addNone = false, bool justStructure = false)
        {
            // DataTable to be returned
            System.Data.DataTable dt = null;
            try
            {
                dt = new System.Data.DataTable();
                dt.Columns.Add(GlobalConstantsBid.FullPath_ColumnName);
                dt.Columns.Add(GlobalConstantsBid.Name_ColumnName);

                if (addNone)
                {
                    dt.Rows.Add(new object[] { "", Ac.Mui.Localization.GetString("globalCaptionNone") });
                }

                if (justStructure)
                {
                    return dt;
                }
                // Datatable with available files is collected

                string nSP = _libraryPathNormatives;
                string[] files = System.IO.Directory.GetFiles(nSP);

                // With no files the table still comes back, holding at most the "none" row.
                if (files.Length == 0)
                {
                    return dt;
                }

                // collect files in DataTable
                foreach (var file in files.OrderBy(f => f))
                {
                    try
                    {
                        string f = System.IO.Path.GetFileNameWithoutExtension(file);
                        dt.Rows.Add(new object[] { file, f });
                    }
                    catch { }
                }
                System.GC.Collect();
            }
            catch (Exception eee)
            {
                DebugUtilities.WriteLine(" aaaa  ", eee);
            }
            return dt;
        }
        /// <summary>
        /// Gets the data table of the normative folders.
        /// </summary>
        /// <param name="addNone">Adds a "none" row first.</param>
        /// <returns></returns>
        public System.Data.DataTable GetNormativeFoldersDataTable(bool addNone = false)
        {
            // DataTable to be returned
            System.Data.DataTable dt = null;
            try
            {
                dt = new System.Data.DataTable();
                dt.Columns.Add(GlobalConstantsBid.FullPath_ColumnName);
                dt.Columns.Add(GlobalConstantsBid.Name_ColumnName);

                if (addNone)
                {
                    dt.Rows.Add(new object[] { "", Ac.Mui.Localization.GetString("globalCaptionNone") });
                }

                // Datatable with available files is collected
                string nSP = _libraryPathNormatives;
                string[] files = System.IO.Directory.GetDirectories(nSP);

                if (files.Length == 0)
                {
                    return null;
                }

                // collect files in DataTable
                foreach (var file in files.OrderBy(f => f))
                {
                    try
                    {
                        string f = System.IO.Path.GetFileName(file);
                        dt.Rows.Add(new object[] { file, f });
                    }
                    catch { }
                }
                System.GC.Collect();
            }
            catch (Exception eee)
            {
                DebugUtilities.WriteLine(" aaaa  ", eee);
            }
            return dt;
        }

        /// <summary>
        /// Proceeds the files.
        /// </summary>
        /// <param name="dirNorm">The dir norm.</param>
        /// <returns></returns>
        private Autodesk.Revit.UI.Result ProceedFiles(string dirNorm, string filePrefix, string formCaption)
        {
            try
            {
                System.Data.DataTable dt = GetNormativeFilesDataTable(dirNorm, filePrefix);
                if (dt == null || dt != null && dt.Rows.Count == 0)
                {
                    System.Windows.Forms.MessageBox.Show(String.Format(Ac.Mui.Localization.GetString("messageFilesForNormativeNotFound"), dirNorm), Ac.Mui.Localization.GetString("messageBoxCaptionMessage"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    return Result.Cancelled;
                }

                Autodesk.Revit.DB.SubTransaction t = new Autodesk.Revit.DB.SubTransaction(this._document);
                t.Start();
                try
                {
                    GeneralParameterCreatorFormWithWizzard frm = null;
                    if (Elements == null)
                    {
                        frm = new GeneralParameterCreatorFormWithWizzard(this._commandData, Ac.Mui.Localization.GetString("globalCaptionProjectData"), dt);
                    }
                    else
                    {
                        frm = new GeneralParameterCreatorFormWithWizzard(this._commandData, Ac.Mui.Localization.GetString("globalCaptionProjectData"), this.Elements, dt);
                    }
                    frm.dataReader.UseProjectInfoFilter = true;
                    frm.dataReader.InsertOnlyYellowFieldsToConfigure = true;
                    frm.dataReader.LibraryDirectory = this._libraryPath;
                    // The first row of dt.Rows, not of the sorted view, becomes the form's initial
                    // file.
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        frm.dataReader.InitialFilePath = dt.Rows[0][GlobalConstantsBid.FullPath_ColumnName].ToString();
                    }
                    if (!string.IsNullOrEmpty(formCaption))
                    {
                        frm.Text = formCaption;
                    }
                    frm.CenterForm = true;
                    System.Windows.Forms.DialogResult rs = frm.ShowDialog();
                    if (rs == System.Windows.Forms.DialogResult.OK)
                    {
                        t.Commit();
                        return Result.Succeeded;
                    }
                    else
                    {
                        t.RollBack();
                        return Result.Cancelled;
                    }
                }
                catch
                {
                    t.RollBack();
                    return Result.Cancelled;
                }
            }
            catch (Exception eee)
            {
                DebugUtilities.WriteLine(" ProceedFiles(string dirNorm)  ", eee);
            }
            return Result.Cancelled;
        }

        /// <summary>
        /// Gets the name of the wizzard step.
        /// </summary>
        /// <param name="file">The file.</param>
        /// <returns></returns>
        private string GetWizzardStepName(string file)
        {
            if (!string.IsNullOrEmpty(file))
            {
                string[] fsplit = file.Split('.');
                int n = 0;
                for (int i = 0; i < fsplit.Length; i++)
                {
                    if (fsplit[i].ToLower().StartsWith("SN_".ToLower()))
                    {
                        n = i;
                        break;
                    }
                }
                if (n != 0)
                {
                    n = n - 1;
                }
                return fsplit[n];
            }
            return "Undefined Step";
        }

        /// <summary>
        /// Handles the CellDoubleClick event of the ProceedFiles control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.DataGridViewCellEventArgs"/> instance containing the event data.</param>
        private void ProceedFiles_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                DataGridView dgw = sender as DataGridView;
                if (dgw != null)
                {
                    Autodesk.Revit.DB.SubTransaction t = new Autodesk.Revit.DB.SubTransaction(this._document);
                    t.Start();
                    try
                    {
                        GeneralParameterCreatorForm frm = null;
                        if (Elements == null)
                        {
                            frm = new GeneralParameterCreatorForm(_commandData, Ac.Mui.Localization.GetString("globalCaptionProjectData"));
                        }
                        else
                        {
                            frm = new GeneralParameterCreatorForm(_commandData, Ac.Mui.Localization.GetString("globalCaptionProjectData"), Elements);
                        }
                        frm.dataReader.UseProjectInfoFilter = true;
                        frm.dataReader.InsertOnlyYellowFieldsToConfigure = true;
                        frm.dataReader.LibraryDirectory = this._libraryPath;
                        frm.dataReader.InitialFilePath = dgw.Rows[e.RowIndex].Cells[GlobalConstantsBid.FullPath_ColumnName].Value.ToString();
                        System.Windows.Forms.DialogResult r = frm.ShowDialog();
                        if (r == System.Windows.Forms.DialogResult.OK)
                        {
                            t.Commit();
                            Utilities.Utilities.RegenerateDocument(this._document);
                            if (frm.CreateProjectParametersRun)
                            {

                                dgw.CurrentCell.Style.BackColor = System.Drawing.Color.LightGreen;
                            }
                        }
                        else
                        {
                            t.RollBack();
                        }
                    }
                    catch
                    {
                        t.RollBack();
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Loads the file found for parameterName as a DataTable through DataReaderData. It returns
        /// null when no file is found, the file is not in a valid format, the table has no rows or
        /// an exception occurs, so callers need to check only for null.
        /// </summary>
        public System.Data.DataTable GetDataTableByCalculationParameterName(string fileGroupPrefix, string parameterName)
        {
            try
            {
                string file = GetFileNameByCalculationParameterName(fileGroupPrefix, parameterName);
                if (file != null)
                {
                    System.Data.DataTable _dt_SettingsEnergi = null;
                    DataReaderData dr = new DataReaderData(this._document, file);
                    if (dr.goodFormat)
                    {
                        _dt_SettingsEnergi = dr.ToDataTable(this._document);
                    }
                    else
                    {
                        return null;
                    }
                    if (_dt_SettingsEnergi.Rows.Count == 0)
                    {
                        return null;
                    }
                    return _dt_SettingsEnergi;
                }
            }
            catch (Exception eee)
            {
                DebugUtilities.WriteLine(" GetDataTableByCalculationParameterName(string fileGroupPrefix, string parameterName)  ", eee);
            }
            return null;
        }

        /// <summary>
        /// Searches the *.txt files of a folder chosen through CalculationStandard for the one
        /// matching the group prefix and parameter name. The search starts from the library path
        /// returned by CalculationStandard.GetNormativeLibraryPath, not from the
        /// _libraryPathNormatives field. No folder chosen or any exception gives null.
        /// </summary>
        public string GetFileNameByCalculationParameterName(string fileGroupPrefix, string parameterName)
        {
            try
            {
                string nPath = CalculationStandard.GetNormativeLibraryPath(_libraryPath);
                string dirNorm = CalculationStandard.GetDirectory(_document, nPath, true, true, true);
                if (dirNorm == null)
                {
                    return null;
                }
                nPath = Path.Combine(nPath, dirNorm);
                return DataReaderData.FileNameInfoData.GetFileNameByCalculationParameterName(nPath, "*.txt", fileGroupPrefix, parameterName);
            }
            catch (Exception eee)
            {
                DebugUtilities.WriteLine(" GetFileNameByCalculationParameterName(string parameterName)  ", eee);
            }
            return null;
        }

        /// <summary>
        /// Builds an instance for PV_A data and accepts it only when the loaded table has exactly
        /// one row. A missing file, an empty or multi-row table, or an exception yields null, so a
        /// non-null result always has a row 0 for GetMonthValue.
        /// </summary>
        public static NormativeData Init_PV_A(Autodesk.Revit.UI.ExternalCommandData _commandData, string _libraryLocation, string parameterName)
        {
            try
            {
                NormativeData ndp = new NormativeData(_commandData, _libraryLocation);
                ndp._PV_A_ParameterName = parameterName;
                ndp._dt_PV_A = ndp.GetDataTableByCalculationParameterName(PV_A_FileNamePrefix, ndp._PV_A_ParameterName);
                if (ndp._dt_PV_A == null)
                {
                    return null;
                }
                if (ndp._dt_PV_A.Rows.Count != 1)
                {
                    return null;
                }
                return ndp;
            }
            catch (Exception eee)
            {
                DebugUtilities.WriteLine(" Init_PV_A  ", eee);
            }
            return null;
        }

        /// <summary>
        /// The column name is the parameter name followed by the month as two digits: for parameter
        /// "PVA" and month 3 it reads column "PVA03" of row 0. The cell is cast directly to double,
        /// so a missing column or a non-double value throws. This works only on an instance
        /// returned by Init_PV_A.
        /// </summary>
        public double GetMonthValue(int month)
        {
            string n = this._PV_A_ParameterName + string.Format("{0:00}", month);
            return (double)this._dt_PV_A.Rows[0][n];
        }
    }
}
