/*
 * Carries out every licence command for the Revit host. Each command fills the public fields,
 * calls Start, and copies message and Result back. Start picks a branch by the action string and
 * shows the outcome in a task dialog or form. Every failure, including any exception thrown in a
 * branch, goes through Fail. The licence manager is static and shared by all instances, so what it
 * holds lasts from one command to the next.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Ac.Mui;
using Tallenex.Products;
using Tallenex.Revit.NetworkLicenseLC.Classes;
using Tallenex.Revit.NetworkLicenseLC.Forms;
using Tallenex.Revit.NetworkLicenseLC.SerializableObjects;

namespace Tallenex.Revit.NetworkLicenseLC.Core
{
    /// <summary>
    /// Does the work of every command: action is the command's class name, actionParam an extra
    /// argument (none is used yet). Result and message go back to the host through the command.
    /// </summary>
    public class Core
    {
        /// <summary>One licence manager for the session, so the release timer outlives each command.</summary>
        internal static readonly NetworkLicenseManager LicenseManager = new NetworkLicenseManager();

        /// <summary>
        /// These fields are set by the calling command before Start; afterwards message holds the
        /// failure text that goes back to the host.
        /// </summary>
        public ExternalCommandData commandData;
        public string message;
        public ElementSet elements;
        public string action;
        public string actionParam;
        public Result Result { get; private set; }

        public void Start()
        {
            Package package = CurrentPackage.Package;
            Component component = CurrentComponent.Component;
            // Success is the default; only Fail or a cancelled dialog changes it, so a branch that
            // just returns without calling Fail reports success.
            Result = Result.Succeeded;
            try
            {
                switch (action)
                {
                    case "CommandLicenseFileLocation":
                        using (FormLicenseFileLocation form = new FormLicenseFileLocation(NetworkLicenseManager.LicensePath))
                        {
                            // Closing or cancelling the dialog keeps the stored path and reports
                            // Cancelled; the using block still disposes the form on this early
                            // return.
                            if (form.ShowDialog() != DialogResult.OK)
                            {
                                Result = Result.Cancelled;
                                return;
                            }
                            // The path is kept on the static property, so later commands and the
                            // About form read the new value.
                            NetworkLicenseManager.LicensePath = form.LicensePath;
                        }
                        TaskDialog.Show(component.DisplayName, Localization.GetString("messageLicenseFileLocation", NetworkLicenseManager.LicensePath));
                        break;
                    case "CommandLicenseReleaseTime":
                        UserLicence held = LicenseManager.GetHeldLicense();
                        // Null means no licence is held; the manager's Message gives the reason
                        // shown to the user.
                        if (held == null)
                        {
                            Fail(LicenseManager.Message);
                            return;
                        }
                        TaskDialog.Show(component.DisplayName, Localization.GetString("messageLicenseReleaseTime", held.DayValidUntil, NetworkLicenseManager.UserLicenseExpireTimeSpan));
                        break;
                    case "CommandGetLicense":
                        if (!LicenseManager.GetLicense(package, component))
                        {
                            Fail(LicenseManager.Message);
                            return;
                        }
                        TaskDialog.Show(component.DisplayName, LicenseManager.Message);
                        break;
                    case "CommandReleaseLicense":
                        // Nothing is shown after a release, and the result stays Succeeded unless
                        // the call throws.
                        LicenseManager.ReleaseLicense(false, package, component);
                        break;
                    case "CommandCheckForFreeLicense":
                        string checkMessage;
                        if (!LicenseManager.CheckLicense(package, component, out checkMessage))
                        {
                            Fail(checkMessage);
                            return;
                        }
                        TaskDialog.Show(component.DisplayName, checkMessage);
                        break;
                    case "About":
                        using (FormAbout form = new FormAbout())
                        {
                            form.ShowDialog();
                        }
                        break;
                    case "EHelpWeb":
                        // Without a HelpURL value the command fails with a localised message
                        // instead of starting an empty process.
                        string helpUrl = component.Parameters.GetValue("HelpURL");
                        if (string.IsNullOrEmpty(helpUrl))
                        {
                            Fail(Localization.GetString("messageNoHelpAddress"));
                            return;
                        }
                        Process.Start(helpUrl);
                        break;
                    default:
                        // An action name with no branch fails instead of succeeding silently.
                        Fail("Unknown action: " + action);
                        break;
                }
            }
            catch (Exception ex)
            {
                // An exception from a dialog, the manager or Process.Start becomes a Failed result
                // carrying its text, so it does not reach the host.
                Fail(ex.Message);
            }
        }// public void Start()

        /// <summary>
        /// Sets both outputs together; the command copies message back into the host's ref
        /// parameter.
        /// </summary>
        private void Fail(string text)
        {
            message = text;
            Result = Result.Failed;
        }
    }//public class Core
}
