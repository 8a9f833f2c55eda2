using System;
using System.IO;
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
