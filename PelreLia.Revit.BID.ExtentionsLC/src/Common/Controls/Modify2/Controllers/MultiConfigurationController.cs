/*
 * Lets the user save and reload named pairs of the browser's two working settings files, one for
 * selected parameters and one for groupings, for each element category. InitController takes both
 * working file names from the browser's controller and adds Save and Open items to the grid's
 * context menu. Saving copies the two working files into a category folder with the prefixes sp_
 * and sg_ and a name the user types. Opening lists the sp_ files there, copies the chosen pair
 * back over the working files and asks the host form to close and refresh. Both actions need
 * exactly one selected category, and InitController must run first because the handlers read the
 * fields it sets.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Ac.Mui;
using PelreLia.Revit.BID.ExtentionsLC.Common.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Common.Interfaces;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using IOPath = System.IO.Path;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2.Controllers
{
   public class MultiConfigurationController
   {
      /// <summary>
      /// Relative root for saved configurations. Each category gets a subfolder, resolved to a full
      /// path through ApplicationData.GetFileName.
      /// </summary>
      string _multiConfigurationFolder = "MC";
      /// <summary>
      /// Working file names copied from the controller in InitController. Saving reads from these
      /// files and loading overwrites them.
      /// </summary>
      string selectedParametersFileName;
      string groupingFileName;
      ElementBrowser _elementBrowser;
      ExternalCommandData _commandData;
      Document _document;

      ToolStripSeparator miSeparatorMultiConfiguration;
      ToolStripMenuItem miOpen;
      ToolStripMenuItem miSave;

      /// <summary>
      /// Nothing is wired up unless the browser's controller is an ElementInfoControlerModify2, so
      /// the file-name fields stay null otherwise.
      /// </summary>
      public void InitController(ref ElementBrowser elementBrowser)
      {
         _elementBrowser = elementBrowser;

         #region Controller

         ElementInfoControlerModify2 controller = _elementBrowser.controler as ElementInfoControlerModify2;
         if (controller != null)
         {
            groupingFileName = controller.groupingFileName;
            selectedParametersFileName = controller.selectedParametersFileName;

            _commandData = _elementBrowser.commandData;
            _document = _elementBrowser.commandData.Application.ActiveUIDocument.Document;

            #endregion Controller

            #region Elements

            ContextMenuStrip gridContextMenu = elementBrowser.bidBrowser.GridContextMenu;

            // Drops this named item when it heads the menu, before the insertion point is computed
            // from the first separator.
            if (gridContextMenu.Items[0].Name == "toolStripSeparator4")
            {
               gridContextMenu.Items.RemoveAt(0);
            }

            // All three items are inserted at the same index, so each one pushes the previous one
            // down. With a first separator at 3 the index is 4, and the menu ends up with Save at
            // 4, Open at 5 and the new separator at 6.
            int menuFirstSeparatorIndex = FormsUtilities.GetFirstMenuSeparatorIndex(gridContextMenu.Items) + 1;

            miSeparatorMultiConfiguration = new ToolStripSeparator();

            miSeparatorMultiConfiguration.Name = "miSeparatorMultiConfiguration";

            gridContextMenu.Items.Insert(menuFirstSeparatorIndex, miSeparatorMultiConfiguration);

            miOpen = new ToolStripMenuItem();
            miOpen.Name = "miOpen";
            miOpen.Text = "miOpen";

            miOpen.Click += miOpen_Click;

            gridContextMenu.Items.Insert(menuFirstSeparatorIndex, miOpen);

            miSave = new ToolStripMenuItem();
            miSave.Name = "miSave";
            miSave.Text = "miSave";

            miSave.Click += miSave_Click;

            gridContextMenu.Items.Insert(menuFirstSeparatorIndex, miSave);
         }

         #endregion Elements



      }

      /// <summary>
      /// Lists the parameter half (sp_) of each saved pair. The grouping half is found later by
      /// name.
      /// </summary>
      void miOpen_Click(object sender, EventArgs e)
      {
         string formCaption = "vz";

         OpenConfiguration("sp_", formCaption);
      }

      void miSave_Click(object sender, EventArgs e)
      {
         SaveFile();

      }


      /// <summary>
      /// Stores the current working files as a named pair. Typing walls with category Doors
      /// selected targets MC\Doors\sp_walls.xml and MC\Doors\sg_walls.xml, each resolved through
      /// ApplicationData.GetFileName.
      /// </summary>
      void SaveFile()
      {
         string fileName = Microsoft.VisualBasic.Interaction.InputBox("vz", string.Empty);

         // InputBox returns an empty string when cancelled, so a cancel or a blank name saves
         // nothing.
         if (!string.IsNullOrEmpty(fileName))
         {
            List<string> selectedCategoriesNames = _elementBrowser.GetSelectedCategoriesNames();

            // Saving and loading each work inside a single category folder. Zero or several
            // selected categories make the action a silent no-op.
            if (selectedCategoriesNames.Count != 1)
            {
               // We should use one category
               return;
            }

            string folderNameCategory = IOPath.Combine(_multiConfigurationFolder, selectedCategoriesNames[0]);

            string saveFileNameparameters = IOPath.Combine(folderNameCategory, "sp_" + fileName + ".xml");
            string saveFileNameGroupings = IOPath.Combine(folderNameCategory, "sg_" + fileName + ".xml");

            string fileNameparametersFrom = ApplicationData.GetFileName(saveFileNameparameters, ApplicationData.FileExistsAction.Delete);
            string fileNameGroupingsFrom = ApplicationData.GetFileName(saveFileNameGroupings, ApplicationData.FileExistsAction.Delete);

            string fileNameparametersTo = ApplicationData.GetFileName(selectedParametersFileName, ApplicationData.FileExistsAction.None);
            string fileNameGroupingsTo = ApplicationData.GetFileName(groupingFileName, ApplicationData.FileExistsAction.None);

            // File.Copy is called without overwrite, so it throws if the saved file exists at this
            // point. Nothing in this method catches that.
            System.IO.File.Copy(fileNameparametersTo, fileNameparametersFrom);
            System.IO.File.Copy(fileNameGroupingsTo, fileNameGroupingsFrom);
         }
      }





      /// <summary>
      /// The matching sg_ file is rebuilt from the listed name, so an entry loads only when both
      /// halves exist. Otherwise File.Copy throws and the outer catch logs the failure.
      /// </summary>
      void OpenConfiguration(string filePrefix, string formCaption)
      {
         try
         {
            List<string> selectedCategoriesNames = _elementBrowser.GetSelectedCategoriesNames();

            if (selectedCategoriesNames.Count != 1)
            {
               // We should use one category
               return;
            }

            string folderNameCategory = IOPath.Combine(_multiConfigurationFolder, selectedCategoriesNames[0]);

            string folderNameParameters = ApplicationData.GetFileName(folderNameCategory, ApplicationData.FileExistsAction.None);

            string[] files = System.IO.Directory.GetFiles(folderNameParameters);

            DataTable dt = new DataTable();

            dt.Columns.Add("FullPath");
            dt.Columns.Add("Files");

            foreach (string fileEntry in files)
            {
               try
               {
                  string f = IOPath.GetFileName(fileEntry);

                  // A file name shorter than the prefix makes Substring throw, and the empty catch
                  // skips that file. A match such as sp_walls.xml is shown as walls, while its
                  // full path is kept in the first column.
                  if (f.Substring(0, filePrefix.Length) == filePrefix)
                  {
                     dt.Rows.Add(fileEntry, IOPath.GetFileNameWithoutExtension(f).Substring(filePrefix.Length));
                  }
               }
               catch
               { }
            }
            // Orders the list by the trimmed display name.
            dt.DefaultView.Sort = "Files";

            GC.Collect();

            string colName = Localization.GetString("globalCaptionFiles");

            var form = new FormShowData(dt.DefaultView,
                              formCaption,
                              DataGridViewSelectionMode.FullRowSelect,
                              new[] { false, true },
                              new[] { 10, 250 },
                              new[] { "FullPath", colName },
                              1, new System.Drawing.Size(550, 300),
                              null);

            ToolStripMenuItem miTest;

            miTest = new ToolStripMenuItem();
            miTest.Name = "vzTestToolStripMenuItem";
            miTest.Size = new System.Drawing.Size(118, 22);
            miTest.Text = "vz 444444";

            miTest.Click += vzTestToolStripMenuItem_Click;

            form.ShowDialog();


            // Loading goes ahead only on OK with exactly one row chosen. The row's Files value is
            // the trimmed name used to rebuild both paths.
            if (form.DialogResult == DialogResult.OK)
            {
               if (form.dataGrid.SelectedRows.Count == 1)
               {
                  DataGridViewRow row = form.dataGrid.SelectedRows[0];
                  string fileNameForLoadBase = row.Cells["Files"].Value.ToString();

                  string saveFileNameparameters = IOPath.Combine(folderNameCategory, "sp_" + fileNameForLoadBase + ".xml");
                  string saveFileNameGroupings = IOPath.Combine(folderNameCategory, "sg_" + fileNameForLoadBase + ".xml");

                  string fileNameparametersFrom = ApplicationData.GetFileName(saveFileNameparameters, ApplicationData.FileExistsAction.None);
                  string fileNameGroupingsFrom = ApplicationData.GetFileName(saveFileNameGroupings, ApplicationData.FileExistsAction.None);

                  // The working files are the destinations here, the reverse of SaveFile, so the
                  // loaded pair replaces the current settings.
                  string fileNameparametersTo = ApplicationData.GetFileName(selectedParametersFileName, ApplicationData.FileExistsAction.Delete);
                  string fileNameGroupingsTo = ApplicationData.GetFileName(groupingFileName, ApplicationData.FileExistsAction.Delete);

                  System.IO.File.Copy(fileNameparametersFrom, fileNameparametersTo);
                  System.IO.File.Copy(fileNameGroupingsFrom, fileNameGroupingsTo);

                  // Only a host form implementing IExitCodes is told to close and refresh after
                  // the copy. Otherwise the files are replaced with no further action.
                  IExitCodes exitCodes = _elementBrowser.FindForm() as IExitCodes;

                  if (exitCodes != null)
                  {
                     exitCodes.CloseDataRefresh();
                  }
               }
            }
         }

         catch (Exception ex)
         {
            // Any failure in listing, the dialog or copying is logged here instead of reaching the
            // menu click handler.
            DebugUtilities.WriteLine(" ProceedFiles(string dirNorm)  ", ex);
         }
      }

      void vzTestToolStripMenuItem_Click(object sender, EventArgs e)
      {

      }
   }
}
