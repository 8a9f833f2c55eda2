using System.Collections.Generic;
using System.Net.NetworkInformation;

namespace Tallenex.Revit.NetworkLicenseLC.Classes.Util
{
    public static class NewtorkUtilities
    {
        /// <summary>
        /// The hardware addresses (e.g. "02FC00000001") of the network adapters in the given state, in
        /// the order the system lists the adapters. Loopback adapters and empty addresses are left out.
        /// </summary>
        public static List<string> GetAllLocalMACs(OperationalStatus status)
        {
            List<string> macList = new List<string>();
            foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (adapter.OperationalStatus != status || adapter.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                {
                    continue;
                }
                string mac = adapter.GetPhysicalAddress().ToString();
                if (mac.Trim('0').Length > 0)
                {
                    macList.Add(mac);
                }
            }// foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
            return macList;
        }//public static List<string> GetAllLocalMACs(OperationalStatus status)
    }//public static class NewtorkUtilities
}
