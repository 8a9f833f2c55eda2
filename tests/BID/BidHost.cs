using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Common.Forms;
using RevitHost;
using Xunit;

namespace Tests.BID
{
    /// <summary>
    /// Runs one command of part 002 as the host program does: the manifest shipped beside the add-in,
    /// its start, a model written from the test's XML, a selection and picks.
    /// </summary>
    public static class BidHost
    {
        public const string Commands = "PelreLia.Revit.BID.ExtentionsLC.Commands.";

        /// <summary>Answers the parameter picker (FormShowData) with the row of the named parameter.</summary>
        public static void PickParameter(string name)
        {
            Dialogs.WhenShown<FormShowData>(form =>
            {
                DataGridViewRow row = form.dataGrid.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells["Parameter Name"].Value == name);
                form.dataGrid.ClearSelection();
                row.Selected = true;
                form.buttonOK.PerformClick();
            });
        }

        public static string Manifest
        {
            get { return Path.Combine(Path.GetDirectoryName(typeof(BidHost).Assembly.Location), "PelreLia.Revit.BID.ExtentionsLC.addin"); }
        }

        /// <summary>
        /// Writes modelXml (the host stand-in's model format) to a file of its own, runs the command with
        /// the extra host arguments (--select, --pick, --save ...), checks the exit code and returns all
        /// that the run printed.
        /// </summary>
        /// <summary>Run with --save, succeeding: savedModel is the model file the run saved.</summary>
        public static string RunAndSave(string modelXml, string command, out string savedModel, params string[] hostArguments)
        {
            string saved = Path.Combine(Path.GetTempPath(), "bid-saved-" + System.Guid.NewGuid().ToString("N") + ".xml");
            try
            {
                List<string> args = new List<string>(hostArguments) { "--save", saved };
                string output = Run(modelXml, command, 0, args.ToArray());
                savedModel = File.ReadAllText(saved);
                return output;
            }
            finally
            {
                File.Delete(saved);
            }
        }

        public static string Run(string modelXml, string command, int exitCode, params string[] hostArguments)
        {
            string model = Path.Combine(Path.GetTempPath(), "bid-model-" + System.Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(model, modelXml);
            try
            {
                List<string> args = new List<string> { Manifest, "--model", model, "--command", Commands + command };
                args.AddRange(hostArguments);
                StringWriter output = new StringWriter();
                int code = Host.Run(args.ToArray(), output);
                Assert.True(exitCode == code, "exit code " + code + ":\n" + output);
                return output.ToString();
            }
            finally
            {
                File.Delete(model);
            }
        }
    }
}
