// Stand-in for the maker's shared library (Ac.Gui.Forms): the progress window that long jobs show
// while they run on the host's thread. The window lives on the caller's thread; each call that
// changes it also lets the window process its messages (at most every 50 ms), so it repaints,
// animates and takes the click on its Cancel button while the job runs.
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace Ac.Gui.Forms
{
    public static class Progress
    {
        private static ProgressForm form;
        private static string title = "";
        private static string status = "";
        private static string comment = "";
        private static bool marquee = true;
        private static int maximum;
        private static int value;
        private static bool cancelButtonShown;
        private static bool terminatedByUser;
        private static readonly Stopwatch sinceLastPump = Stopwatch.StartNew();

        /// <summary>True while the window is on screen.</summary>
        public static bool IsShown
        {
            get { return form != null && !form.IsDisposed && form.Visible; }
        }

        /// <summary>True once the user pressed Cancel, until the next fresh Show.</summary>
        public static bool WasTerminatedByUser
        {
            get
            {
                Pump(false);
                return terminatedByUser;
            }
        }

        /// <summary>Shows the window; a fresh start (resetProgress) clears the bar, the texts, the
        /// Cancel button and the user's cancel, otherwise the window comes back as it was.</summary>
        public static void Show(bool resetProgress)
        {
            if (resetProgress)
            {
                status = "";
                comment = "";
                marquee = true;
                maximum = 0;
                value = 0;
                cancelButtonShown = false;
                terminatedByUser = false;
            }
            if (form == null || form.IsDisposed)
            {
                form = new ProgressForm();
                form.CancelClicked += Form_CancelClicked;
            }
            Apply();
            if (!form.Visible)
                form.Show();
            Pump(true);
        }

        /// <summary>Shows the window with the given caption.</summary>
        public static void Show(string caption, bool resetProgress)
        {
            title = caption ?? "";
            Show(resetProgress);
        }

        public static void Hide()
        {
            Hide(false);
        }

        /// <summary>Hides the window by closing it, with or without closeWindow: a window left open
        /// but hidden would count as an open tool window for the host. The next Show opens a new one;
        /// the state, and whether the user cancelled, are kept.</summary>
        public static void Hide(bool closeWindow)
        {
            if (form == null || form.IsDisposed)
                return;
            form.Hide();
            form.CancelClicked -= Form_CancelClicked;
            form.Close();
            form.Dispose();
            form = null;
        }

        public static void SetStatus(string text)
        {
            status = text ?? "";
            Apply();
            Pump(true);
        }

        public static void SetComment(string text)
        {
            comment = text ?? "";
            Apply();
            Pump(false);
        }

        /// <summary>A bar of the given number of steps, starting at 0.</summary>
        public static void ProgressInit(int steps)
        {
            marquee = false;
            maximum = Math.Max(0, steps);
            value = 0;
            Apply();
            Pump(true);
        }

        /// <summary>One step further; stops at the last step.</summary>
        public static void ProgressNext()
        {
            if (value < maximum)
                value++;
            Apply();
            Pump(false);
        }

        /// <summary>A running bar for work of unknown length.</summary>
        public static void ProgressMargue()
        {
            marquee = true;
            Apply();
            Pump(true);
        }

        public static void ShowCancelButton()
        {
            cancelButtonShown = true;
            Apply();
            Pump(true);
        }

        public static void HideCancelButton()
        {
            cancelButtonShown = false;
            Apply();
        }

        private static void Form_CancelClicked(object sender, EventArgs e)
        {
            terminatedByUser = true;
            Apply();
        }

        private static void Apply()
        {
            if (form == null || form.IsDisposed)
                return;
            form.Text = title;
            form.LabelStatus.Text = status;
            form.LabelComment.Text = comment;
            if (marquee)
            {
                form.ProgressBarProgress.Style = ProgressBarStyle.Marquee;
            }
            else
            {
                form.ProgressBarProgress.Style = ProgressBarStyle.Continuous;
                form.ProgressBarProgress.Maximum = Math.Max(1, maximum);
                form.ProgressBarProgress.Value = Math.Min(value, form.ProgressBarProgress.Maximum);
            }
            form.ButtonCancel.Visible = cancelButtonShown;
            form.ButtonCancel.Enabled = !terminatedByUser;
        }

        // Lets the window process its messages; a forced pump (a change of stage) always runs,
        // the frequent ones (steps, comments, cancel checks) at most every 50 ms.
        private static void Pump(bool force)
        {
            if (!IsShown)
                return;
            if (!force && sinceLastPump.ElapsedMilliseconds < 50)
                return;
            sinceLastPump.Restart();
            form.Update();
            Application.DoEvents();
        }
    }
}
