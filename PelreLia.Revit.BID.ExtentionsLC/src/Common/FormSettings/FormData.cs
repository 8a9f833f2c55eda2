/*
 * Records a form's location, size, splitter position and form-specific settings, then applies them
 * back to a form. The Form constructor reads these values from a live form. SetData clamps the
 * position so the saved window fits on the primary screen, then restores the size, location,
 * splitter and settings. Both directions find the splitter with the same control search.
 */
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.FormSettings
{
    /// <summary>
    /// Keeps window size, location and extra data that was defined.
    /// </summary>
    public class FormData
    {
        public int X;
        public int Y;
        public int Height;
        public int Width;
        /// <summary>
        /// Stays 0 when no splitter was found, and SetData treats 0 or less as "leave the splitter
        /// alone".
        /// </summary>
        public int SplitterDistance;

        // for extras
        public SerializableDictionary<string, object> FormSpecificSettings;

        public FormData()
        {
        }

        /// <summary>
        /// FormSpecificSettings stays null when the form does not implement ISettingsProvider.
        /// </summary>
        public FormData(Form form)
        {
            X = form.Location.X;
            Y = form.Location.Y;
            Height = form.Height;
            Width = form.Width;

            var splitContainer = this.GetSplitter(form);
            if (splitContainer != null)
            {
                this.SplitterDistance = splitContainer.SplitterDistance;
            }

            var settingsProvider = form as ISettingsProvider;
            if (settingsProvider != null)
            {
                this.FormSpecificSettings = settingsProvider.Settings;
            }
        }

        /// <summary>
        /// Searches only the form's direct children and returns the first SplitContainer among
        /// them. Under an ElementBrowser it looks exactly three levels down, among the direct
        /// children of a BidBrowser that is itself a grandchild. Any exception is logged and the
        /// method returns null.
        /// </summary>
        private SplitContainer GetSplitter(Form form)
        {
            try
            {
                foreach (Control control in form.Controls)
                {
                    if (control is SplitContainer)
                    {
                        return control as SplitContainer;
                    }

                    if (control is Controls.ElementBrowser)
                    {
                        foreach (Control control1 in control.Controls)
                        {
                            foreach (Control control2 in control1.Controls)
                            {
                                if (control2 is Controls.BidBrowser)
                                {
                                    foreach (Control control3 in control2.Controls)
                                    {
                                        if (control3 is SplitContainer)
                                        {
                                            return control3 as SplitContainer;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetSplitter(System.Windows.Forms.Form form)  ", ex);
            }

            return null;
        }

        public void SetData(Form form)
        {
            // Negative coordinates are first clamped to 0. The window is then shifted so its right
            // and bottom edges fit the primary screen. For example, with a screen 1920 wide, X =
            // 1500 and Width = 600, X becomes 1320.
            if (X < 0)
                X = 0;
            if (Y < 0)
                Y = 0;
            var maxScreenXSize = Screen.PrimaryScreen.Bounds.Width;
            var maxScreenYSize = Screen.PrimaryScreen.Bounds.Height;
            if (X + Width > maxScreenXSize)
                X = maxScreenXSize - Width;
            if (Y + Height > maxScreenYSize)
                Y = maxScreenYSize - Height;

            // Layout is suspended so the size, location and splitter changes happen without layout
            // passes in between. It resumes at the end.
            form.SuspendLayout();

            form.Size = new Size(Width, Height);
            form.Location = new Point(X, Y);

            var splitContainer = this.GetSplitter(form);
            if (splitContainer != null && this.SplitterDistance > 0)
            {
                splitContainer.SplitterDistance = this.SplitterDistance;
            }

            var settingsProvider = form as ISettingsProvider;
            if (settingsProvider != null)
            {
                // Hands the stored settings back to the form. The value is null when none were
                // captured.
                settingsProvider.Settings = this.FormSpecificSettings;
            }

            form.ResumeLayout();
        }
    }
}
