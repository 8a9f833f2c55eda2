/*
 * Maps a license-type string to one of three installation kinds by case-insensitive comparison
 * with the enum member names, defaulting to Simple.
 */
using System;

namespace PelreLia.Revit.BID.ExtentionsLC.Common
{
    public class InstallationTypeManager
    {
        public enum InstallationType
        {
            Simple,
            Power,
            Free
        }

        public static InstallationType GetInstallationType(string licenseTypeString)
        {
            InstallationType installationType = InstallationType.Simple;
            try
            {
                // Lower-casing lets "Power", "POWER" and "power" all match. Unknown text keeps
                // Simple, and a null string throws here, so the catch also leaves Simple.
                licenseTypeString = licenseTypeString.ToLower();
                if (licenseTypeString == Enum.GetName(typeof(InstallationType), InstallationType.Power).ToLower())
                {
                    installationType = InstallationType.Power;
                }
                else
                {
                    if (licenseTypeString == Enum.GetName(typeof(InstallationType), InstallationType.Free).ToLower())
                    {
                        installationType = InstallationType.Free;
                    }
                }
            }
            catch
            {
            }
            return installationType;
        }
    }

}
