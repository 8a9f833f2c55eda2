/*
 * Lets the user pick a calculation standard, which is a subfolder of the normatives library, and
 * stores that choice as a text parameter on the project information element. GetDirectory first
 * reads any stored value into a shared static field. Depending on its flags, it then returns that
 * value or shows a sorted list of subfolders in a dialog. The after-shown handler reads the same
 * static field to pre-select the stored standard, so GetDirectory must set it before showing the
 * form.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;

using PelreLia.Revit.BID.ExtentionsLC.Common.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Normatives
{
    // Define calculation standard to be used in the project

    public class CalculationStandard
    {
        /// <summary>
        /// Name of the project information parameter that holds the chosen folder name; it is used
        /// both to read the value and to create the shared parameter.
        /// </summary>
        public static string CalculationStandard_ParameterName = "Calculation Standard";

        private static string _subFolder = GlobalConstantsBid.Global_Normatives;
        /// <summary>
        /// Value read from the project by the latest GetDirectory call, and the value the
        /// after-shown handler pre-selects; this is state shared between the two.
        /// </summary>
        private static string _defaultNormative = null;

        /// <summary>
        /// Combines the library root with the normatives subfolder; if Path.Combine throws, for
        /// example on a null argument, the error is logged and null is returned.
        /// </summary>
        public static string GetNormativeLibraryPath(string libraryPath)
        {
            string normativeLibrary = null;

            try
            {
                normativeLibrary = Path.Combine(libraryPath, _subFolder);
            }
            catch (Exception exception)
            {
                PelreLia.Revit.BID.ExtentionsLC.Utilities.DebugUtilities.WriteLine(" GetNormativeLibraryPath(Document document, string libraryPath)  ", exception);
            }

            return normativeLibrary;
        }

        /// <summary>
        /// Always opens the picker, because the stored value is not returned, and writes the choice
        /// to the project; returns true only when the user confirms exactly one row, and false on
        /// cancel or error.
        /// </summary>
        public static bool SetDirectory(Document document, string libraryPathNormatives)
        {
            try
            {
                string normative = CalculationStandard.GetDirectory(document, libraryPathNormatives, false, true);
                if(normative != null)
                {
                    return true;
                }
            }
            catch (Exception exception)
            {
                PelreLia.Revit.BID.ExtentionsLC.Utilities.DebugUtilities.WriteLine(" SetDirectory(Document document, string libraryPathNormatives)  ", exception);
            }

            return false;
        }

        /// <summary>
        /// Overload that passes getOnlyExisting as false, so the dialog opens whenever no stored
        /// value is returned.
        /// </summary>
        public static string GetDirectory(Document document, string libraryPathNormatives, bool returnProjectInformation, bool writeProjectInformation)
        {
            return CalculationStandard.GetDirectory(document, libraryPathNormatives, returnProjectInformation, writeProjectInformation, false);
        }

        /// <summary>
        /// Checks in order: the stored value if requested and present, then null if only existing
        /// values are wanted, then the dialog; it returns a folder name rather than a full path,
        /// and null on cancel, a wrong selection count or an exception.
        /// </summary>
        public static string GetDirectory(Document document, string libraryPathNormatives, bool returnProjectInformation, bool writeProjectInformation, bool getOnlyExisting)
        {
            try
            {
                // Cleared first, so that when this project has no parameter, a value from an
                // earlier call does not carry into the pre-selection.
                _defaultNormative = null;
                Parameter parameter = ElementInfoCS.GetParameter(document.ProjectInformation, CalculationStandard_ParameterName);
                if(parameter != null)
                {
                    _defaultNormative = parameter.AsString();
                }

                // A stored value is returned without checking that the folder still exists on
                // disk.
                if(returnProjectInformation && _defaultNormative != null)
                {
                    return _defaultNormative;
                }

                // With getOnlyExisting set, both a missing value and returnProjectInformation
                // being false give null without opening a dialog.
                if(getOnlyExisting)
                {
                    return null;
                }

                string[] directories = Directory.GetDirectories(libraryPathNormatives);

                DataTable dataTable = new DataTable();
                dataTable.Columns.Add("Directories");
                foreach(string directory in directories)
                {
                    string name = Path.GetFileName(directory);
                    // Folders whose names begin with an underscore are left out of the list.
                    if(name[0] != '_')
                    {
                        dataTable.Rows.Add(name);
                    }
                }
                // The form receives the sorted DefaultView rather than the table, so the list
                // appears in alphabetical order.
                dataTable.DefaultView.Sort = "Directories";

                GC.Collect();

                FormShowData form = new FormShowData(dataTable.DefaultView, "Project Data - Get Folder", DataGridViewSelectionMode.FullRowSelect, 
                                        new bool[] { true }, new int[] { 250 }, new string[] { "Directories" }, 1, new System.Drawing.Size(350, 300));

                // Subscribed before ShowDialog, which blocks until the form closes.
                form.ShowDataAfterShown += new System.EventHandler(GetDirectory_FormAfterShown);

                form.ShowDialog();

                if(form.DialogResult == System.Windows.Forms.DialogResult.OK)
                {
                    DataGridViewSelectedRowCollection selectedRows = form.dataGrid.SelectedRows;
                    // Exactly one selected row is required.
                    if((selectedRows != null) && (selectedRows.Count == 1))
                    {
                        // Only the folder name shown in the grid is taken here, not a full path.
                        string directory = selectedRows[0].Cells["Directories"].Value.ToString();

                        if(writeProjectInformation)
                        {
                            // Any failure while creating or writing the parameter is swallowed,
                            // and the selected name is still returned.
                            try
                            {
                                // The text parameter is bound only to the project information
                                // category and created before the value is set, so that it exists
                                // on that element when SetParameterValue runs.
                                Dictionary<string, Utilities.SharedParameters.Definition> parameterDefinition = new Dictionary<string, Utilities.SharedParameters.Definition>();

                                CategorySet categorySet = new CategorySet();
                                categorySet.Insert(document.Settings.Categories.get_Item(BuiltInCategory.OST_ProjectInformation));

                                Utilities.SharedParameters.Definition definition = new Utilities.SharedParameters.Definition(CalculationStandard_ParameterName, ParameterType.Text, categorySet, true);
                                parameterDefinition.Add(CalculationStandard_ParameterName, definition);
                                Utilities.SharedParameters.CreateSharedParametersNew(document, "CalculationStandard.txt", "CalculationStandard", parameterDefinition, true, false, false);

                                // The document is regenerated both between creating the parameter
                                // and writing it, and again after writing.
                                Utilities.Utilities.RegenerateDocument(document);

                                ElementInfoCS.SetParameterValue(document.ProjectInformation, CalculationStandard_ParameterName, directory);

                                Utilities.Utilities.RegenerateDocument(document);
                            }
                            catch{}
                        }

                        return directory;
                    }
                }
            }
            catch(Exception exception)
            {
                PelreLia.Revit.BID.ExtentionsLC.Utilities.DebugUtilities.WriteLine(" GetDirectory()  ", exception);
            }

            return null;
        }

        /// <summary>
        /// Compares each row's text with the stored value and makes the first exact, case-sensitive
        /// match the current cell, which selects that row under full-row selection; a row whose
        /// value throws on ToString is skipped by the inner catch.
        /// </summary>
        private static void GetDirectory_FormAfterShown(object sender, EventArgs e)
        {
            try
            {
                if(_defaultNormative != null)
                {
                    FormShowData form = sender as FormShowData;
                    if(form != null)
                    {
                        foreach(DataGridViewRow row in form.dataGrid.Rows)
                        {
                            try
                            {
                                string cell = row.Cells["Directories"].Value.ToString();

                                if(cell == _defaultNormative)
                                {
                                    form.dataGrid.CurrentCell = row.Cells["Directories"];
                                    break;
                                }
                            }
                            catch{}
                        }
                    }
                }
            }
            catch(Exception exception)
            {
                PelreLia.Revit.BID.ExtentionsLC.Utilities.DebugUtilities.WriteLine(" GetDirectory_FormAfterShown(object sender, EventArgs e)  ", exception);
            }    	
        }
    }
}
