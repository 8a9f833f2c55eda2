/*
 * Wraps WinForms message boxes for the add-in: each method hides the progress display, shows a
 * modal box titled with the component display name from ConfigAppDomain, and returns the user's
 * choice where there is one. The ShowMessage overloads look text up through Localization by
 * message code, optionally with arguments, while ShowMessage1 and the ShowText methods show the
 * caller's text as given. Exceptions go to the debug log instead of propagating, and the
 * DialogResult methods then return a fallback value.
 */
using System;
using System.Windows.Forms;
using System.Xml.Serialization;
using Ac.Mui;
using Ac.Gui.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Common;
namespace PelreLia.Revit.BID.ExtentionsLC.Utilities
{
    public class MessageBoxUtilities
    {
        #region Show message
        public static void ShowMessage(string messageCode, MessageBoxIcon messageIconType = MessageBoxIcon.Warning)
        {
            try
            {
                Ac.Gui.Forms.Progress.Hide();
                // messageCode is a localization key, not display text; ShowMessage1 takes text
                // that is already final.
                string message = Localization.GetString(messageCode);
                MessageBox.Show(message, ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, messageIconType);
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" ShowMessage(string messageCode)  ", e);
            }
        }        

        public static void ShowMessage1(string message, MessageBoxIcon messageIconType = MessageBoxIcon.Warning)
        {
            try
            {
                Ac.Gui.Forms.Progress.Hide();
                MessageBox.Show(message, ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, messageIconType);
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" ShowMessage(string messageCode)  ", e);
            }
        }

        public static void ShowMessage(string messageCode, string[] args)
        {
            try
            {
                Ac.Gui.Forms.Progress.Hide();
                // The args array goes to Localization.GetString together with the code, so
                // placeholder handling is up to that lookup.
                string message = Localization.GetString(messageCode, args);
                MessageBox.Show(message, ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" ShowMessage(string messageCode, string[] args)  ", e);
            }
        }

        public static DialogResult ShowMessageYesNo(string messageCode, string[] args)
        {
            try
            {
                Ac.Gui.Forms.Progress.Hide();
                string message = Localization.GetString(messageCode, args);
                return MessageBox.Show(message, ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" ShowMessage(string messageCode, string[] args)  ", e);
            }
            // Reached only when lookup or display threw; returning No lets callers treat a failed
            // prompt as a refusal.
            return DialogResult.No;
        }

        public static DialogResult ShowTextYesNo(string text)
        {
            try
            {
                Ac.Gui.Forms.Progress.Hide();
                return MessageBox.Show(text, ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" ShowMessage(string messageCode, string[] args)  ", e);
            }
            return DialogResult.No;
        }

        public static DialogResult ShowTextOKCancel(string text)
        {
            try
            {
                Ac.Gui.Forms.Progress.Hide();
                return MessageBox.Show(text, ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" ShowMessage(string messageCode, string[] args)  ", e);
            }
            // On failure the result is DialogResult.No, so a caller testing for OK treats a failed
            // display as not confirmed.
            return DialogResult.No;
        }


        public static DialogResult ShowTextYesNoCancel(string text)
        {
            try
            {
                Ac.Gui.Forms.Progress.Hide();
                return MessageBox.Show(text, ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning);
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" ShowMessage(string messageCode, string[] args)  ", e);
            }
            // The fallback is No here too, so a failure reads the same as the user choosing No.
            return DialogResult.No;
        }

        public static void ShowText(string text)
        {
            try
            {
                Ac.Gui.Forms.Progress.Hide();
                MessageBox.Show(text, ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" ShowText(string text)  ", e);
            }
        }

        public static DialogResult ShowTextYesNo(string title, string text, DialogResult defaultResult, bool hideProgress)
        {
            try
            {
                // Unlike the other methods, hiding the progress display is optional here, letting
                // a caller keep it shown while asking.
                if (hideProgress)
                {
                    Ac.Gui.Forms.Progress.Hide();
                }
                // The caller supplies the title instead of the component display name.
                return MessageBox.Show(text, title, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" ShowText(string text)  ", e);
            }
            // The caller decides what a failed display means by passing defaultResult.
            return defaultResult;
        }
        #endregion
    }
}
