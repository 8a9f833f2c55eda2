using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsLC.Utilities
{
  public class FormWrapper : IWin32Window
  {
    private IntPtr _hwnd;

    public FormWrapper(IntPtr RevitWindowHandle)
    {
      _hwnd = RevitWindowHandle;
    }

    /// <summary>
    /// Uses the main window of the current process, which inside the host is its main window.
    /// </summary>
    public FormWrapper()
    {
      _hwnd = GetRevitHandle();
    }

    public IntPtr GetRevitHandle()
    {
      Process p = Process.GetCurrentProcess();
      System.IntPtr h = p.MainWindowHandle;
      // With no main window (zero handle) a plain window stands in as the owner: Mono's Form.Show(owner) needs a real control.
      if (h == IntPtr.Zero)
        h = new Control().Handle;
      return h;
    }

    #region IWin32Window Members

    /// <summary>
    /// Lets the handle be passed as a dialog owner so dialogs stay above the host window.
    /// </summary>
    public IntPtr Handle
    {
      get { return _hwnd; }
    }

    #endregion IWin32Window Members
  }
}
