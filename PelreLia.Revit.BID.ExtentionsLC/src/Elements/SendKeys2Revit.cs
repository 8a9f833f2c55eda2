using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsLC.Elements
{
    /// <summary>
    /// Runs a host command by typing its keyboard shortcut into the host's main window.
    /// </summary>
    public static class SendKeys2Revit
    {
        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(System.IntPtr hWnd);

        /// <summary>
        /// Brings the host's main window to the front and types the shortcut (e.g. "DW").
        /// </summary>
        public static void Keys(string shortcut)
        {
            System.IntPtr mainWindow = Process.GetCurrentProcess().MainWindowHandle;
            if (mainWindow != System.IntPtr.Zero)
            {
                try
                {
                    SetForegroundWindow(mainWindow);
                }
                catch (System.Exception)
                {
                    // No window manager call on this platform: the keys go to the active window.
                }
            }
            SendKeys.SendWait(shortcut);
        }
    }
}
