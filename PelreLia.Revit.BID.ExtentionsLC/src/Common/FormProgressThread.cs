#region Namespaces
using System;
using System.Threading;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
#endregion

namespace PelreLia.Revit.BID.ExtentionsLC.Common
{
  /// <summary>
  /// Runs a FormProgress on a thread of its own, so the window keeps painting while the calling
  /// thread works. Every call is handed to the form's thread through the form's delegates; calls
  /// made while no window is open are ignored.
  /// </summary>
  public static class FormProgressThread
  {
    private static FormProgress m_form;

    /// <summary>
    /// Opens a new progress window with the given title, closing any earlier one, and returns once
    /// it is on screen.
    /// </summary>
    public static void Start(string title)
    {
      Finish();
      FormProgress form = null;
      ManualResetEvent shown = new ManualResetEvent(false);
      Thread thread = new Thread(() =>
      {
        try
        {
          form = new FormProgress(title);
          form.Shown += (sender, e) => shown.Set();
          Application.Run(form);
        }
        catch (Exception ex)
        {
          DebugUtilities.WriteLine(" FormProgressThread.Start ", ex);
        }
        finally
        {
          shown.Set();
        }
      });
      thread.SetApartmentState(ApartmentState.STA);
      thread.IsBackground = true;
      thread.Start();
      shown.WaitOne();
      m_form = form;
    }

    public static void ProgressInit(int maximum)
    {
      Call(f => f.m_delegateProgressInit, maximum);
    }

    public static void ProgressNext()
    {
      Call(f => f.m_delegateProgressNext);
    }

    public static void ProgressMargue()
    {
      Call(f => f.m_delegateProgressMargue);
    }

    public static void ProgressStatus(string text)
    {
      Call(f => f.m_delegateProgressStatus, text);
    }

    public static void ProgressComment(string text)
    {
      Call(f => f.m_delegateProgressComment, text);
    }

    /// <summary>
    /// Closes the window; its thread ends with it.
    /// </summary>
    public static void Finish()
    {
      Call(f => f.m_delegateClose);
      m_form = null;
    }

    private static void Call(Func<FormProgress, Delegate> method, params object[] args)
    {
      FormProgress form = m_form;
      if (form == null || form.IsDisposed || !form.IsHandleCreated)
        return;
      try
      {
        form.Invoke(method(form), args);
      }
      catch (Exception ex)
      {
        DebugUtilities.WriteLine(" FormProgressThread ", ex);
      }
    }
  }
}
