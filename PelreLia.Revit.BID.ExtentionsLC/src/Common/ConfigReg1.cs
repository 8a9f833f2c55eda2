/*
 * Reads and writes named string values under a LastValues subkey of the current user's registry
 * hive, creating that subkey when it is absent. Reads fall back to a caller-supplied default, and
 * failed writes are logged.
 */
using System;
using Microsoft.Win32;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Common
{
    public class ConfigReg1
    {
        private static string softwareName = @"Software\Ac\RevitExtentions";

        public static string GetValue(string name, string defaultValue)
        {
            try
            {
                string regPath = ConfigReg1.softwareName + @"\LastValues";

                // A read-only open is enough for reading; the subkey is created only when it does
                // not exist yet.
                RegistryKey ss = Registry.CurrentUser.OpenSubKey(regPath);
                if (ss == null)
                {
                    ss = Registry.CurrentUser.CreateSubKey(regPath);
                }

                // A missing value or one that is not a string yields defaultValue,
                // as does an exception.
                string val = ss.GetValue(name) as string;

                return val ?? defaultValue;
            }
            catch
            {
            }

            return defaultValue;
        }

        public static void SetValue(string name, string value)
        {
            try
            {
                string regPath = ConfigReg1.softwareName + @"\LastValues";

                // The true flag opens the key writable; without it, the SetValue call below would
                // throw and only be logged.
                RegistryKey ss = Registry.CurrentUser.OpenSubKey(regPath, true);
                if (ss == null)
                {
                    ss = Registry.CurrentUser.CreateSubKey(regPath);
                }

                ss.SetValue(name, value, RegistryValueKind.String);
            }
            catch (Exception ex)
            {
              // The exception is logged and not rethrown, so the caller never learns that a write
              // failed.
              DebugUtilities.WriteLine(ex);
            }
        }
    }
}
