using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using System.Xml.Serialization;
using Autodesk.Revit.UI;
using Ac.Mui;
using Tallenex.Products;
using Tallenex.Revit.NetworkLicenseLC.Interfaces;
using Tallenex.Revit.NetworkLicenseLC.SerializableObjects;

namespace Tallenex.Revit.NetworkLicenseLC.Classes
{
    /// <summary>
    /// The network licence. The shared licence file, made by the vendor and kept in the folder set by
    /// the licence file location command, lists one UserLicence entry per seat. Taking a licence marks a
    /// free entry with this computer and user until now + the release time; the entry is free again
    /// when it is released or when that time has passed. Without the licence file nothing is taken.
    /// </summary>
    public class NetworkLicenseManager : ILicenseProvider, ILicenseTimer
    {
        /// <summary>
        /// At most one pending idle release; ResetTimer replaces it and StopTimer clears it.
        /// </summary>
        private Timer releaseTimer;

        /// <summary>Text of the last result, for the user.</summary>
        public string Message { get; private set; }

        /// <summary>How long a taken licence stays valid without use: the ReleaseTime setting, one hour if it is not set.</summary>
        public static TimeSpan UserLicenseExpireTimeSpan
        {
            get
            {
                TimeSpan releaseTime;
                // A missing settings file, a missing element or text that does not parse all give
                // one hour.
                return TimeSpan.TryParse(ReadSetting("ReleaseTime"), out releaseTime) ? releaseTime : TimeSpan.FromHours(1);
            }
        }

        /// <summary>The licence file: the stored location, named by the UserLicence.LicensePath rule.</summary>
        public static string LicensePath
        {
            // The stored text goes through UserLicence.LicensePath on every read; the setter
            // stores the value as given.
            get { return new UserLicence { LicensePath = ReadSetting("LicensePath") }.LicensePath; }
            set { WriteSetting("LicensePath", value); }
        }

        /// <summary>%APPDATA%\&lt;product&gt;\&lt;sub product&gt;\Settings.xml: &lt;Settings&gt;&lt;LicensePath&gt;..&lt;/LicensePath&gt;&lt;ReleaseTime&gt;01:00:00&lt;/ReleaseTime&gt;&lt;/Settings&gt;</summary>
        private static string SettingsFile
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    Properties.Resources.ApplicationData_Product, Properties.Resources.ApplicationData_SubProduct, "Settings.xml");
            }
        }

        private static string ReadSetting(string name)
        {
            // Null when the file or the element is missing; a malformed settings file throws.
            return File.Exists(SettingsFile) ? (string)XDocument.Load(SettingsFile).Root.Element(name) : null;
        }

        private static void WriteSetting(string name, string value)
        {
            XDocument settings = File.Exists(SettingsFile) ? XDocument.Load(SettingsFile) : new XDocument(new XElement("Settings"));
            settings.Root.SetElementValue(name, value);
            // The first write also records ReleaseTime with the current value, one hour when
            // unset.
            if (settings.Root.Element("ReleaseTime") == null)
            {
                settings.Root.SetElementValue("ReleaseTime", UserLicenseExpireTimeSpan.ToString());
            }
            Directory.CreateDirectory(Path.GetDirectoryName(SettingsFile));
            settings.Save(SettingsFile);
        }

        public bool GetLicense(Package package, Component component)
        {
            // Null when the local identity cannot be read; nothing is taken then.
            UserLicence user = UserLicence.CreateDefaultUserLicense();
            if (user == null)
            {
                Message = Localization.GetString("messageLocalMacWasNotretrieved");
                return false;
            }
            UserLicence seat = null;
            // The file stays locked for the whole read, change and write, so while one computer
            // holds it another's open throws instead of waiting.
            bool opened = OpenLicenseFile(true, entries =>
            {
                // A licence this user holds is renewed; otherwise a free one is taken.
                seat = entries.FirstOrDefault(entry => IsHeldBy(entry, user)) ?? entries.FirstOrDefault(IsFree);
                if (seat == null)
                {
                    return false;
                }
                // A renewal keeps its taken date and GUID; only a newly taken entry gets new ones.
                if (!IsHeldBy(seat, user))
                {
                    seat.DATETAKEN = DateTime.Now;
                    seat.GUID = Guid.NewGuid();
                }
                seat.Taken = true;
                seat.PCNAME = user.PCNAME;
                seat.PCMAC = user.PCMAC;
                seat.USERNAME = user.USERNAME;
                seat.LASTRUNDATE = DateTime.Now;
                seat.ValidTimeSpanTime = user.ValidTimeSpanTime;
                // For example, last run at 09:00 with a one-hour span gives valid until 10:00.
                seat.DayValidUntil = seat.LASTRUNDATE + user.ValidTimeSpanTime;
                return true;
            });
            if (!opened)
            {
                return false;
            }
            // No held and no free entry: change returned false, so the file was not rewritten.
            if (seat == null)
            {
                Message = Localization.GetString("messageStatus" + GeneralLicenseStatus.NoFree);
                return false;
            }
            ResetTimer();
            Message = Localization.GetString("messageLicenseTaken", seat.DayValidUntil);
            return true;
        }// public bool GetLicense(Package package, Component component)

        public void ReleaseLicense(bool fromIdle, Package package, Component component, bool showReleasingMessage = true, bool showMessage = true)
        {
            // Any pending idle release is cancelled, also when this call comes from that timer.
            StopTimer();
            UserLicence user = UserLicence.CreateDefaultUserLicense();
            bool released = false;
            if (user == null)
            {
                Message = Localization.GetString("messageLocalMacWasNotretrieved");
            }
            else if (OpenLicenseFile(true, entries =>
            {
                // Every entry taken by this user is freed, expired ones included, since IsSameUser
                // ignores the valid-until time.
                foreach (UserLicence entry in entries.Where(entry => entry.Taken && IsSameUser(entry, user)))
                {
                    entry.Taken = false;
                    entry.LASTRUNDATE = DateTime.Now;
                    released = true;
                }
                return released;
            }))
            {
                Message = !released ? Localization.GetString("messageNoLicenseHeld")
                    : fromIdle ? Localization.GetString("messageLicenseReleasedIdle", UserLicenseExpireTimeSpan)
                    : Localization.GetString("messageLicenseReleased");
            }
            // When something was released showReleasingMessage decides; otherwise showMessage
            // does, which also covers a missing identity or a failed open.
            if (released ? showReleasingMessage : showMessage)
            {
                TaskDialog.Show(component.DisplayName, Message);
            }
        }// public void ReleaseLicense(...)

        public bool CheckLicense(Package package, Component component, out string message)
        {
            UserLicence user = UserLicence.CreateDefaultUserLicense();
            UserLicence held = null;
            int free = 0, seats = 0;
            if (user == null)
            {
                Message = Localization.GetString("messageLocalMacWasNotretrieved");
            }
            else if (OpenLicenseFile(false, entries =>
            {
                held = entries.FirstOrDefault(entry => IsHeldBy(entry, user));
                free = entries.Count(IsFree);
                seats = entries.Count;
                // Returning false keeps the file unwritten, even though it is opened read-only.
                return false;
            }))
            {
                if (held != null)
                {
                    Message = Localization.GetString("messageLicenseHeld", held.DayValidUntil);
                }
                else if (free == 0)
                {
                    Message = Localization.GetString("messageStatus" + GeneralLicenseStatus.NoFree);
                }
                else
                {
                    Message = Localization.GetString("messageFreeLicenses", free, seats);
                }
            }
            message = Message;
            // False also when the identity or the file could not be read.
            return held != null || free > 0;
        }// public bool CheckLicense(Package package, Component component, out string message)

        /// <summary>The licence this user holds, or null (Message tells why).</summary>
        public UserLicence GetHeldLicense()
        {
            UserLicence user = UserLicence.CreateDefaultUserLicense();
            UserLicence held = null;
            if (user == null)
            {
                Message = Localization.GetString("messageLocalMacWasNotretrieved");
                return null;
            }
            // When the open fails, Message already tells why and null is returned.
            if (OpenLicenseFile(false, entries => { held = entries.FirstOrDefault(entry => IsHeldBy(entry, user)); return false; }) && held == null)
            {
                Message = Localization.GetString("messageNoLicenseHeld");
            }
            return held;
        }

        /// <summary>Starts the release time again: when it passes, the licence is released as idle.</summary>
        public void ResetTimer()
        {
            StopTimer();
            // The timer fires once, on a thread-pool thread; a dialog is shown only if something
            // was released.
            releaseTimer = new Timer(state => ReleaseLicense(true, CurrentPackage.Package, CurrentComponent.Component, true, false),
                null, UserLicenseExpireTimeSpan, Timeout.InfiniteTimeSpan);
        }

        private void StopTimer()
        {
            if (releaseTimer != null)
            {
                releaseTimer.Dispose();
                releaseTimer = null;
            }
        }

        private static bool IsSameUser(UserLicence entry, UserLicence user)
        {
            // The computer name is not compared: the same user with the same adapter address
            // counts as the same holder.
            return entry.PCMAC == user.PCMAC && entry.USERNAME == user.USERNAME;
        }

        private static bool IsHeldBy(UserLicence entry, UserLicence user)
        {
            return !IsFree(entry) && IsSameUser(entry, user);
        }

        private static bool IsFree(UserLicence entry)
        {
            // An expired entry counts as free even though Taken is still true.
            return !entry.Taken || entry.DayValidUntil < DateTime.Now;
        }

        /// <summary>
        /// Reads the entries of the licence file, locked against other computers, and writes them back
        /// when change returns true. The file is never created: without it Message tells and false is returned.
        /// </summary>
        private bool OpenLicenseFile(bool write, Func<List<UserLicence>, bool> change)
        {
            string path = LicensePath;
            if (string.IsNullOrEmpty(path))
            {
                Message = Localization.GetString("messageLicenseFileLocationNotSet");
                return false;
            }
            if (!File.Exists(path))
            {
                Message = Localization.GetString("messageLicenseFileNotFound", path);
                return false;
            }
            XmlSerializer serializer = new XmlSerializer(typeof(List<UserLicence>));
            // A writer opens exclusively, and readers share only with readers, so a reader fails
            // while a writer holds the file and the other way round.
            using (FileStream stream = new FileStream(path, FileMode.Open, write ? FileAccess.ReadWrite : FileAccess.Read, write ? FileShare.None : FileShare.Read))
            {
                // A malformed licence file throws here; nothing in this class catches it.
                List<UserLicence> entries = (List<UserLicence>)serializer.Deserialize(stream);
                if (change(entries) && write)
                {
                    // Cutting the length to zero also moves the position back to the start, so the
                    // list is written whole with no old tail left over.
                    stream.SetLength(0);
                    serializer.Serialize(stream, entries);
                }
            }
            return true;
        }
    }//public class NetworkLicenseManager
}
