/*
 * Exports a grouped DataTable as an XML project file and tries to open it in WinProj.exe. If any
 * of the eight required columns is missing, the user is told and nothing is written. Otherwise
 * MSProjectCreator builds the file, which is saved under a new GUID name in the temp folder.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsLC.MSProject
{
    public class ExportMain
    {
        public void ExportToMSProject(DataTable dt)
        {
            var mandatoryColumns = new[]
            {
                "Level", "Category", "Family",
                "Mark", "Type", "Duration",
                "Cost", "BID_Phase"
            };

                
            foreach (var mandatoryColumn in mandatoryColumns)
            {
                if (!dt.Columns.Contains(mandatoryColumn))
                {
                    MessageBox.Show("Please make sure that Level, Category, Family, Mark, Type, Duration, Cost, BID_Phase are selected in grouping");
                    return;
                }
            }

            var crt = new MSProjectCreator(dt, new[] { "Level", "Category",
                "Family", "Mark+Type" });
            crt.Create();
                
            var tempPath = Path.GetTempPath();
            var mspath = Path.Combine(tempPath, Guid.NewGuid() + ".xml");
            crt.WriteToXML(mspath);

            // If launching WinProj.exe throws, Explorer opens with the file selected so the user
            // can still find it.
            try
            {
                Process.Start(@"WinProj.exe", "\""+ mspath+ "\"");
            }
            catch 
            {
                Process.Start("explorer.exe", @"/select, " + mspath);
            }
        }
    }
}
