/*
 * Holds one user's claim on a network license: whether it is taken, the machine name, MAC address
 * and user name, the times it was taken, is valid until and last ran, a validity span and a GUID.
 * CreateDefaultUserLicense fills in the current machine and user, and LicensePath derives the
 * license file name from the current package's definition name.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Tallenex.Revit.NetworkLicenseLC.Classes.Util;
using System.Windows.Forms;
using Ac.Mui;
using Tallenex.Products;
using System.IO;

namespace Tallenex.Revit.NetworkLicenseLC.SerializableObjects
{
    public class UserLicence
    {
        public bool Taken { get; set; }
        private string _licensePath;
        /// <summary>
        /// The getter rebuilds the file name on every read and writes the result back into the
        /// stored path, keeping only its directory. A null or empty stored path is returned
        /// unchanged.
        /// </summary>
        public string LicensePath
        {
            get
            {
                // For example, a package named "Net License" gives "NetLicense.lic", and a stored
                // path of dir\old.lic then becomes dir\NetLicense.lic.
                string licenceName = CurrentPackage.Package.Definition.Name;
                
                licenceName = licenceName.Replace(" ", "").Trim();

                // The check is case-sensitive, so a name such as "A.LIC" becomes "A.LIC.lic".
                if (!licenceName.EndsWith(".lic"))
                {
                    licenceName += ".lic";
                }

                if (!string.IsNullOrEmpty(_licensePath))
                {
                    _licensePath = Path.Combine(Path.GetDirectoryName(_licensePath), licenceName);
                }
                
                return _licensePath;
            }
            set
            {
                _licensePath = value;
            }
        }

        public string PCNAME { get; set; }
        public string PCMAC { get; set; }
        public string USERNAME { get; set; }
        public DateTime DATETAKEN { get; set; }
        public DateTime DayValidUntil { get; set; }
        public DateTime LASTRUNDATE { get; set; }
        public TimeSpan ValidTimeSpanTime { get; set; }
        public Guid GUID { get; set; }

        public UserLicence()
        {
        }

        /// <summary>
        /// DayValidUntil, LASTRUNDATE, ValidTimeSpanTime and LicensePath keep their default values.
        /// </summary>
        public UserLicence(bool taken, string pcName, string pcMac, string userName, DateTime dateTake, Guid guid)
        {
            this.Taken = taken;
            this.PCNAME = pcName;
            this.PCMAC = pcMac;
            this.USERNAME = userName;
            this.DATETAKEN = dateTake;
            this.GUID = guid;
        }// public UserLicence(bool taken, string pcName, string pcMac, string userName, DateTime dateTake, Guid guid)
        /// <summary>
        /// Returns a license for the current machine and user, or null when no MAC address is
        /// found. Taken, DATETAKEN and GUID keep their defaults.
        /// </summary>
        public static UserLicence CreateDefaultUserLicense()
        {
            UserLicence user = new UserLicence();

            #region Set PCNAME
            if (string.IsNullOrEmpty(user.PCNAME))
            {
                user.PCNAME = System.Environment.MachineName;
            }// if (string.IsNullOrEmpty(user.PCNAME))
            #endregion

            #region Set USERNAME
            if (string.IsNullOrEmpty(user.USERNAME))
            {
                user.USERNAME = System.Environment.UserName;
            }// if (string.IsNullOrEmpty(user.USERNAME))
            #endregion

            #region Set PCMAC
            if (string.IsNullOrEmpty(user.PCMAC))
            {
                try
                {
                    // Interfaces that are up are tried first, and any error from that lookup is
                    // ignored so that the fallback below still runs.
                    try
                    {
                        List<string> macList = Classes.Util.NewtorkUtilities.GetAllLocalMACs(System.Net.NetworkInformation.OperationalStatus.Up);
                        if (macList != null && macList.Count > 0)
                        {
                            user.PCMAC = macList[0];
                        }// if (macList != null && macList.Count > 0)
                    }
                    catch { } // Do nothing
                    // If no up interface gave a MAC, the first MAC of a down interface is used. An
                    // error in this lookup shows a warning and returns null.
                    if (string.IsNullOrEmpty(user.PCMAC))
                    {
                        List<string> macList = Classes.Util.NewtorkUtilities.GetAllLocalMACs(System.Net.NetworkInformation.OperationalStatus.Down);
                        if (macList != null && macList.Count > 0)
                        {
                            user.PCMAC = macList[0];
                        }// if (macList != null && macList.Count > 0)
                    }
                }
                catch (Exception)
                {
                    System.Windows.Forms.MessageBox.Show(Ac.Mui.Localization.GetString("messageLocalMacWasNotretrieved"), CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Warning);

                    return null;
                }
            }// if (string.IsNullOrEmpty(user.PCMAC))
            #endregion

            // The validity span is read from NetworkLicenseManager.UserLicenseExpireTimeSpan at
            // the moment the license is created.
            user.ValidTimeSpanTime = Classes.NetworkLicenseManager.UserLicenseExpireTimeSpan;

            // When both lookups finish without error but find nothing, null is returned with no
            // warning shown.
            if (!string.IsNullOrEmpty(user.PCMAC))
            {
                return user;
            }// if (!string.IsNullOrEmpty(user.PCMAC))
            return null;
        }//public static UserLicence CreateDefaultUserLicense()
    }//public class UserLicence
}
