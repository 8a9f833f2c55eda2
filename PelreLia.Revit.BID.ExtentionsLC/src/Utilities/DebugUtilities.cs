using System;
using System.Diagnostics;

namespace PelreLia.Revit.BID.ExtentionsLC.Utilities
{
    /// <summary>
    /// Writes caught exceptions to the trace output, with the place they were caught at and,
    /// where given, the object that caught them. Nothing is shown to the user.
    /// </summary>
    public static class DebugUtilities
    {
        public static void WriteLine(Exception exception)
        {
            WriteLine(null, exception, null);
        }

        public static void WriteLine(string message, Exception exception)
        {
            WriteLine(message, exception, null);
        }

        public static void WriteLine(string message, Exception exception, object sender)
        {
            try
            {
                string place = string.IsNullOrWhiteSpace(message) ? "" : message.Trim();
                if (sender != null)
                {
                    place = sender.GetType().FullName + (place.Length > 0 ? ": " + place : "");
                }
                Trace.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + place);
                if (exception != null)
                {
                    Trace.WriteLine(exception.ToString());
                }
            }
            catch
            {
            }
        }
    }
}
