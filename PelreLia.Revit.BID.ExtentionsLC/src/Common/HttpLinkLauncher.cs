using System.Diagnostics;

namespace PelreLia.Revit.BID.ExtentionsLC.Common
{
    /// <summary>
    /// Opens a web address in the user's default browser.
    /// </summary>
    public static class HttpLinkLauncher
    {
        public static void OpenLink(string url)
        {
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }
    }
}
