using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsLC.KeyNotes;
using Xunit;

namespace Tests.BID
{
    /// <summary>
    /// The data, export, parameter and admin commands of part 002 as the host program runs them.
    /// </summary>
    public class DataJobsTests
    {
        [Fact]
        public void ApplyKeynotesWritesTheKeyOfTheMatchingRule()
        {
            // The wall's type is exterior: the library's KeyNotesConfig.xml gives it B2010, which the picker selects.
            const string model = @"<Model title=""Keynotes"" units=""METRIC"">
  <Element id=""2"" class=""Level"" name=""L1"" category=""OST_Levels""/>
  <Element id=""3"" class=""WallType"" name=""Exterior 300"" category=""OST_Walls"">
    <Parameter name=""Function"" storage=""String"">Exterior</Parameter>
  </Element>
  <Element id=""5"" class=""Wall"" name=""Exterior 300"" category=""OST_Walls"" type=""3"" level=""2"">
    <Location curve=""0,0,0;10,0,0""/>
    <Parameter name=""BID_Keynote"" storage=""String""></Parameter>
  </Element>
</Model>";
            BidHost.PickParameter("BID_Keynote");
            Dialogs.WhenShown<frmMain>(form => ((Button)form.Controls.Find("buttonOK", true)[0]).PerformClick());

            // --select puts element 5, the wall, in the selection the command works on.
            string output = BidHost.Run(model, "CommandApplyKeynotes", 0, "--select", "5");

            // Each "changed" line of the host output names the element id, the parameter, and the
            // old and new value.
            Assert.Contains("changed 5 BID_Keynote: \"\" -> \"B2010\"", output);
        }

        [Fact]
        public void WallBasedToFaceBasedConvertsTheSelectedFamily()
        {
            // A wall-hosted light family with no instance placed, selected through its type.
            const string model = @"<Model title=""Families"" units=""METRIC"">
  <Element id=""10"" class=""Family"" name=""Wall Lamp"">
    <Parameter name=""Host"" builtin=""FAMILY_HOSTING_BEHAVIOR"" storage=""Integer"" readonly=""true"">1</Parameter>
  </Element>
  <Element id=""11"" class=""FamilySymbol"" name=""60W"" category=""OST_LightingFixtures"" family=""10""/>
</Model>";

            string output = BidHost.Run(model, "CommandWallBasedToFaceBased", 0, "--select", "11");

            // Type 11 is the one selected, but the change lands on its family, element 10.
            Assert.Contains("changed 10 Host: \"1\" -> \"5\"", output);
        }
    
        [Fact]
        public void CheckForUpdatesTellsOfANewerBuild()
        {
            // The service address is set in tests/App.config to this machine, where the stand-in web service
            // (stubs/WebServices) answers from a data file naming a build newer than this one (15.3.50428).
            string data = Path.Combine(Path.GetTempPath(), "bid-service-" + System.Guid.NewGuid().ToString("N"));
            // The folder name carries a new GUID, so runs never share a data folder.
            Directory.CreateDirectory(data);
            File.WriteAllText(Path.Combine(data, "LatestBuildVersion.txt"), "BID Extensions=1504_20150601\n");
            string program = typeof(WebServices.Program).Assembly.Location;
            // Under Mono an exe cannot be started directly. It runs through the mono runtime, and
            // the assembly path becomes the first argument.
            bool mono = System.Type.GetType("Mono.Runtime") != null;
            // The service takes the address to listen on, then the data folder.
            ProcessStartInfo start = new ProcessStartInfo(mono ? "mono" : program, (mono ? "\"" + program + "\" " : "") + "http://127.0.0.1:18391/ \"" + data + "\"")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            using (Process service = Process.Start(start))
            {
                try
                {
                    // The service tells it is serving once it listens.
                    Assert.StartsWith("Serving", service.StandardOutput.ReadLine());
                    string shown = null;
                    Dialogs.WhenShown<Form>(box =>
                    {
                        // The text is read from the form's private msgbox_text field, so this
                        // depends on the message box form having that field.
                        shown = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
                        // Setting DialogResult closes the modal box, so Run can return.
                        box.DialogResult = DialogResult.OK;
                    });

                    // No elements are needed. The command only asks the service.
                    BidHost.Run("<Model/>", "CommandCheckForUpdates", 0);

                    // The expected text comes from the same localization lookup, so the check
                    // holds in any UI language.
                    Assert.Equal(Ac.Mui.Localization.GetString("messageUpdateAvailable"), shown);
                }
                finally
                {
                    // Closing its input stops the service.
                    service.StandardInput.Close();
                    // Ten seconds for a clean exit, then a kill, so a stuck service never leaves
                    // the test hanging.
                    if (!service.WaitForExit(10000))
                        service.Kill();
                    // Deleted only after the service has stopped, since the service reads from
                    // this folder.
                    Directory.Delete(data, true);
                }
            }
        }
    
        [Fact]
        public void CreateBuildingEnergyParametersBindsTheLibraryDefinitions()
        {
            const string model = @"<Model title=""Energy"" units=""METRIC"">
  <Element id=""2"" class=""Level"" name=""L1"" category=""OST_Levels""/>
  <Element id=""5"" class=""Mechanical.Space"" name=""Office"" category=""OST_MEPSpaces"" level=""2""/>
</Model>";
            string saved = Path.Combine(Path.GetTempPath(), "bid-energy-" + System.Guid.NewGuid().ToString("N") + ".xml");
            try
            {
                // --save writes the model out after the command, so the parameter bindings can be
                // checked in that file.
                string output = BidHost.Run(model, "CommandCreateBuildingEnergyParameters", 0, "--save", saved);

                // The space's internal temperature starts at 0 °C (273.15 K inside the host).
                Assert.Contains("changed 5 θit: \"\" -> \"273.15\"", output);
                // The library's space data sheet gives the space its winter temperature (20 °C) and heating.
                Assert.Contains("changed 5 Teta_i_w: \"\" -> \"293.15\"", output);
                Assert.Contains("changed 5 Šilta patalpa: \"\" -> \"1\"", output);
                string savedModel = File.ReadAllText(saved);
                Assert.Contains("<Binding name=\"Šildoma Patalpa\"", savedModel);
                Assert.Contains("type=\"YesNo\" kind=\"Instance\" group=\"PG_DATA\" categories=\"OST_Rooms OST_MEPSpaces\"", savedModel);
            }
            finally
            {
                // File.Delete does not throw when the file is missing, so a run that never saved
                // still ends cleanly.
                File.Delete(saved);
            }
        }
    
        [Fact]
        public void CostReportPricesTheElementsByTheirKeynote()
        {
            // A wall of 10 m² (107.639104 ft²) whose keynote's job is priced per m²: labour 10, materials 5, machinery 2, half an hour.
            const string model = @"<Model title=""Costs"" units=""METRIC"">
  <Element id=""2"" class=""Level"" name=""L1"" category=""OST_Levels""/>
  <Element id=""3"" class=""WallType"" name=""Exterior 300"" category=""OST_Walls""/>
  <Element id=""5"" class=""Wall"" name=""Exterior 300"" category=""OST_Walls"" type=""3"" level=""2"">
    <Location curve=""0,0,0;10,0,0""/>
    <Parameter name=""Area"" builtin=""HOST_AREA_COMPUTED"" storage=""Double"" readonly=""true"">107.639104</Parameter>
    <Parameter name=""BID_Keynote"" storage=""String"">B2010</Parameter>
    <Parameter name=""BID_Cost"" storage=""Double"">0</Parameter>
    <Parameter name=""BID_Duration"" storage=""Double"">0</Parameter>
    <Parameter name=""BID_Job"" storage=""Double"">0</Parameter>
    <Parameter name=""BID_Machinery"" storage=""Double"">0</Parameter>
    <Parameter name=""BID_Materials"" storage=""Double"">0</Parameter>
  </Element>
</Model>";
            string jobFolder = Path.Combine(Path.GetTempPath(), "bid-jobs-" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(jobFolder);
            // Worked numbers for 10 m²: job 10×10 = 100, materials 5×10 = 50, machinery 2×10 = 20,
            // cost 100+50+20 = 170, duration 0.5×10 = 5 h.
            File.WriteAllText(Path.Combine(jobFolder, "Jobs.xml"), @"<Jobs>
  <Job Keynote=""B2010"" Description=""Exterior walls"" Unit=""Area"" HoursPerUnit=""0.5"">
    <Resources><JobResource Group=""1"" UnitPrice=""10""/><JobResource Group=""20"" UnitPrice=""5""/><JobResource Group=""70"" UnitPrice=""2""/></Resources>
  </Job>
</Jobs>");
            // The job folder is chosen in the folder dialog.
            Dialogs.WhenShown<Form>(dialog =>
            {
                // The dialog shows up as a Form whose private owner field holds the
                // FolderBrowserDialog. Setting SelectedPath there is what the command reads back.
                FolderBrowserDialog folderDialog = (FolderBrowserDialog)dialog.GetType().GetField("owner", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog);
                folderDialog.SelectedPath = jobFolder;
                dialog.DialogResult = DialogResult.OK;
            });
            string report = Path.Combine(Path.GetTempPath(), "CostReport.html");
            // The report path is fixed. Deleting the old file first means the later read proves
            // this run wrote it.
            File.Delete(report);
            try
            {
                string output = BidHost.Run(model, "CommandCostReport", 0, "--select", "5");

                Assert.Contains("changed 5 BID_Cost: \"0\" -> \"170\"", output);
                Assert.Contains("changed 5 BID_Duration: \"0\" -> \"5\"", output);
                Assert.Contains("changed 5 BID_Job: \"0\" -> \"100\"", output);
                Assert.Contains("changed 5 BID_Machinery: \"0\" -> \"20\"", output);
                Assert.Contains("changed 5 BID_Materials: \"0\" -> \"50\"", output);
                Assert.Contains("<td>B2010</td><td>Exterior walls</td>", File.ReadAllText(report));
            }
            finally
            {
                Directory.Delete(jobFolder, true);
            }
        }
    }
}
