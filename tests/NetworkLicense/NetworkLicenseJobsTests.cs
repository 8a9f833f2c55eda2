/*
 * Runs each command of the Network Licence add-in through the host program, starting from the
 * manifest beside the test assembly, and checks the host's printed output and exit code. Each test
 * first sets the static NetworkLicenseManager.LicensePath to a file in the fixture's empty licence
 * folder, or registers a dialog answer with Dialogs.WhenShown, and only then calls Run, because
 * the command reads that path or waits for its dialog while it runs. Tests in the collection share
 * the fixture and that static path, so xUnit runs them one after another.
 */
using System.IO;
using System.Windows.Forms;
using RevitHost;
using Tallenex.Revit.NetworkLicenseLC.Classes;
using Tallenex.Revit.NetworkLicenseLC.Forms;
using Xunit;

namespace Tests.NetworkLicense
{
    /// <summary>
    /// Each job of part 001 as the host program runs it: the manifest shipped beside the add-in,
    /// its start, then one command of its ribbon.
    /// </summary>
    [Collection("NetworkLicense")]
    public class NetworkLicenseJobsTests
    {
        /// <summary>
        /// Namespace prefix of the command classes; the ribbon lists full class names, and
        /// --command takes them.
        /// </summary>
        private const string Commands = "Tallenex.Revit.NetworkLicenseLC.Commands.";
        private readonly NetworkLicenseFixture fixture;

        public NetworkLicenseJobsTests(NetworkLicenseFixture fixture)
        {
            this.fixture = fixture;
        }

        private string LicenceFile
        {
            get { return Path.Combine(fixture.LicenceFolder, "NetworkLicence.lic"); }
        }

        /// <summary>
        /// Passes the manifest alone when command is null, which runs start-up only, or adds
        /// --command with the full class name. For example, Run("About", 0) passes the manifest,
        /// --command and Tallenex.Revit.NetworkLicenseLC.Commands.About. It asserts the exit code
        /// and returns everything the host wrote.
        /// </summary>
        private static string Run(string command, int exitCode)
        {
            string manifest = Path.Combine(Path.GetDirectoryName(typeof(NetworkLicenseJobsTests).Assembly.Location), "Tallenex.Revit.NetworkLicenseLC.addin");
            StringWriter output = new StringWriter();
            string[] args = command == null ? new[] { manifest } : new[] { manifest, "--command", Commands + command };
            Assert.Equal(exitCode, Host.Run(args, output));
            return output.ToString();
        }

        [Fact]
        public void StartBuildsTheRibbon()
        {
            string output = Run(null, 0);

            Assert.Contains("OnStartup Network Licence: Succeeded", output);
            // Line endings are turned into \n so the joined block matches whichever newline the
            // host writes. The block must appear as one run, so the order and indentation of tab,
            // panel, pulldown, buttons and separators are all checked.
            Assert.Contains(string.Join("\n", new[]
            {
                "Tab: Tallenex",
                "  Panel: Network Licence",
                "    Pulldown: Network Licence",
                "      Button: Licence file location -> " + Commands + "CommandLicenseFileLocation",
                "      ---",
                "      Button: Licence release time -> " + Commands + "CommandLicenseReleaseTime",
                "      ---",
                "      Button: Get licence -> " + Commands + "CommandGetLicense",
                "      Button: Release licence -> " + Commands + "CommandReleaseLicense",
                "      Button: Check for a free licence -> " + Commands + "CommandCheckForFreeLicense",
                "      ---",
                "      Button: About -> " + Commands + "About",
            }), output.Replace("\r\n", "\n"));
        }

        [Fact]
        public void LicenceFileLocationKeepsTheChosenFolder()
        {
            // Registered before Run so that the watcher is already polling when the modal form
            // appears. It types a path into the text box and clicks the accept button.
            Dialogs.WhenShown<FormLicenseFileLocation>(form =>
            {
                form.Controls.Find("textBoxLicensePath", true)[0].Text = Path.Combine(fixture.LicenceFolder, "chosen.lic");
                form.AcceptButton.PerformClick();
            });

            string output = Run("CommandLicenseFileLocation", 0);

            Assert.Contains("Result: Succeeded", output);
            // The typed name chosen.lic is not kept. The folder is kept, and the file name comes
            // from the package, as NetworkLicenseRulesTests checks.
            Assert.Equal(LicenceFile, NetworkLicenseManager.LicensePath);
        }

        [Fact]
        public void LicenceReleaseTimeRefusesWhenNoLicenceIsHeld()
        {
            NetworkLicenseManager.LicensePath = LicenceFile;

            string output = Run("CommandLicenseReleaseTime", 1);

            Assert.Contains("Message: The licence file " + LicenceFile + " was not found.", output);
        }

        [Fact]
        public void GetLicenceRefusesWithoutLicenceFile()
        {
            NetworkLicenseManager.LicensePath = LicenceFile;

            string output = Run("CommandGetLicense", 1);

            Assert.Contains("Result: Failed", output);
            Assert.Contains("Message: The licence file " + LicenceFile + " was not found.", output);
            Assert.False(File.Exists(LicenceFile));
        }

        [Fact]
        public void ReleaseLicenceTellsWhyNothingWasReleased()
        {
            NetworkLicenseManager.LicensePath = LicenceFile;

            // Here a missing licence file is reported in a task dialog, while the command still
            // succeeds with exit code 0.
            string output = Run("CommandReleaseLicense", 0);

            Assert.Contains("TaskDialog [Network Licence]: The licence file " + LicenceFile + " was not found.", output);
            Assert.Contains("Result: Succeeded", output);
        }

        [Fact]
        public void CheckForFreeLicenceRefusesWithoutLocationOrLicenceFile()
        {
            // An empty path gives a different message from a set path whose file is missing.
            NetworkLicenseManager.LicensePath = "";
            Assert.Contains("Message: The licence file location is not set.", Run("CommandCheckForFreeLicense", 1));

            NetworkLicenseManager.LicensePath = LicenceFile;
            Assert.Contains("Message: The licence file " + LicenceFile + " was not found.", Run("CommandCheckForFreeLicense", 1));
            Assert.False(File.Exists(LicenceFile));
        }

        [Fact]
        public void AboutShowsTheProductAndItsLicenceFile()
        {
            NetworkLicenseManager.LicensePath = LicenceFile;
            // Filled on the form's thread before the dialog closes. It stays null if the form
            // never appears within the watcher's 300 polls, which fails the last assertion.
            string shown = null;
            Dialogs.WhenShown<FormAbout>(form =>
            {
                shown = form.Controls.Find("labelProduct", true)[0].Text + "\n" + form.Controls.Find("labelLicensePath", true)[0].Text;
                form.AcceptButton.PerformClick();
            });

            string output = Run("About", 0);

            Assert.Contains("Result: Succeeded", output);
            Assert.Equal("Network Licence\nLicence file: " + LicenceFile, shown);
        }
    }
}
