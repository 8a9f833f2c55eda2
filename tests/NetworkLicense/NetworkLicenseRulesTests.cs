/*
 * Checks the licence rules directly on UserLicence and NetworkLicenseManager, without the host.
 * The tests cover how the licence file path is derived, what the default user entry holds, and
 * that nothing is taken or written when the licence file is missing. They share the collection
 * fixture, so the package name and the empty licence folder are the same ones the jobs tests use.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using Tallenex.Revit.NetworkLicenseLC.Classes;
using Tallenex.Revit.NetworkLicenseLC.SerializableObjects;
using Xunit;

namespace Tests.NetworkLicense
{
    [Collection("NetworkLicense")]
    public class NetworkLicenseRulesTests
    {
        private readonly NetworkLicenseFixture fixture;

        public NetworkLicenseRulesTests(NetworkLicenseFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void LicensePathKeepsTheFolderAndNamesTheFileAfterThePackage()
        {
            // Package "Network Licence" (the product file): spaces removed, ".lic" added.
            UserLicence entry = new UserLicence { LicensePath = Path.Combine(fixture.LicenceFolder, "any name.txt") };
            Assert.Equal(Path.Combine(fixture.LicenceFolder, "NetworkLicence.lic"), entry.LicensePath);
            // An entry whose path was never set keeps null rather than a derived name.
            Assert.Null(new UserLicence().LicensePath);
        }

        [Fact]
        public void DefaultUserLicenseIsThisComputerAndUser()
        {
            UserLicence user = UserLicence.CreateDefaultUserLicense();
            // Expected addresses come from non-loopback adapters whose address is not all zeros.
            // For example, "000000000000" trims to empty and is dropped.
            string[] macs = NetworkInterface.GetAllNetworkInterfaces()
                .Where(adapter => adapter.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .Select(adapter => adapter.GetPhysicalAddress().ToString())
                .Where(mac => mac.Trim('0').Length > 0).ToArray();
            // With no such adapter, no default entry is made and null is expected.
            if (macs.Length == 0)
            {
                Assert.Null(user);
                return;
            }
            Assert.Equal(Environment.MachineName, user.PCNAME);
            Assert.Equal(Environment.UserName, user.USERNAME);
            Assert.Contains(user.PCMAC, macs);
            Assert.Equal(NetworkLicenseManager.UserLicenseExpireTimeSpan, user.ValidTimeSpanTime);
            Assert.False(user.Taken);
        }

        [Fact]
        public void WithoutLicenceFileNothingIsTakenAndNoFileIsMade()
        {
            // The file name x is replaced by NetworkLicence.lic, which the failure message names.
            NetworkLicenseManager.LicensePath = Path.Combine(fixture.LicenceFolder, "x");
            NetworkLicenseManager manager = new NetworkLicenseManager();
            string message;

            Assert.False(manager.GetLicense(Tallenex.Products.CurrentPackage.Package, Tallenex.Products.CurrentComponent.Component));
            Assert.Contains(Path.Combine(fixture.LicenceFolder, "NetworkLicence.lic"), manager.Message);
            Assert.False(manager.CheckLicense(Tallenex.Products.CurrentPackage.Package, Tallenex.Products.CurrentComponent.Component, out message));
            // Neither the failed get nor the failed check created a licence file.
            Assert.Empty(Directory.GetFiles(fixture.LicenceFolder));
        }
    }
}
