using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Tallenex.Products;
using Xunit;

namespace Tests.NetworkLicense
{
    /// <summary>
    /// Part 001's tests share the product loaded from the product file that ships beside the add-in,
    /// a settings folder of their own (under Mono the application data folder follows
    /// XDG_CONFIG_HOME) and an empty folder where the licence file is looked for: no test makes a
    /// licence file.
    /// </summary>
    public class NetworkLicenseFixture : IDisposable
    {
        private readonly string oldConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");

        public string Folder { get; private set; }
        public string LicenceFolder { get; private set; }

        public NetworkLicenseFixture()
        {
            Folder = Path.Combine(Path.GetTempPath(), "NetworkLicenseTests-" + Guid.NewGuid().ToString("N"));
            LicenceFolder = Path.Combine(Folder, "share");
            Directory.CreateDirectory(LicenceFolder);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Folder, "config"));
            string productFile = Path.Combine(Path.GetDirectoryName(typeof(NetworkLicenseFixture).Assembly.Location), "Tallenex.Revit.NetworkLicenseLC.Product.xml");
            CurrentPackage.Load(productFile);
            CurrentComponent.Load(productFile);
        }

        /// <summary>
        /// Runs act on the first form of type T that shows, on the form's own thread (the host runs
        /// commands on a thread of its own): the way a test answers a modal dialog.
        /// </summary>
        public static void WhenShown<T>(Action<T> act) where T : Form
        {
            Thread watcher = new Thread(() =>
            {
                for (int i = 0; i < 300; i++)
                {
                    T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.IsHandleCreated && f.Visible);
                    if (form != null)
                    {
                        form.BeginInvoke((Action)(() => act(form)));
                        return;
                    }
                    Thread.Sleep(100);
                }
            });
            watcher.IsBackground = true;
            watcher.Start();
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldConfigHome);
            Directory.Delete(Folder, true);
        }
    }

    [CollectionDefinition("NetworkLicense")]
    public class NetworkLicenseCollection : ICollectionFixture<NetworkLicenseFixture>
    {
    }
}
