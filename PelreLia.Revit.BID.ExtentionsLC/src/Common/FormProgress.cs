/*
 * A progress dialog whose display is changed only through eight public delegate fields, each bound
 * in the constructor to a private Internal method that updates the bar, a label or the Cancel
 * button, or closes and disposes the form. Those methods and the constructor hold the static
 * thisLock while they work, so updates from every instance go through one shared lock. The bar
 * starts in marquee style until init switches it to a counted bar that next advances.
 */
#region Namespaces
using System;
using System.Windows.Forms;
using System.Threading;
using Ac.Mui;
#endregion

namespace PelreLia.Revit.BID.ExtentionsLC.Common
{
  internal partial class FormProgress : Form
  {
    #region Delegates
    public delegate void DelegateClose();
    public DelegateClose m_delegateClose;

    public delegate void DelegateProgressInit(int maximum);
    public DelegateProgressInit m_delegateProgressInit;

    public delegate void DelegateProgressNext();
    public DelegateProgressNext m_delegateProgressNext;

    public delegate void DelegateProgressMargue();
    public DelegateProgressMargue m_delegateProgressMargue;

    public delegate void DelegateProgressStatus(string text);
    public DelegateProgressStatus m_delegateProgressStatus;

    public delegate void DelegateProgressComment(string text);
    public DelegateProgressComment m_delegateProgressComment;

    public delegate void DelegateShowCancelButton();
    public DelegateShowCancelButton m_delegateShowCancelButton;

    public delegate void DelegateHideCancelButton();
    public DelegateHideCancelButton m_delegateHideCancelButton;
    #endregion

    string m_FormTitle = "...";

    #region Constructor
    /// <summary>
    /// Title sets both the caption and m_FormTitle, and the designer's placeholder label texts are
    /// replaced with "..." and an empty comment.
    /// </summary>
    public FormProgress(string Title)
    {
      Monitor.Enter(thisLock);
      InitializeComponent();
      m_FormTitle = Title;
      Text=Title;
      
      LabelStatus.Text = "...";
      LabelComment.Text = "";

      // Callers reach the Internal methods only through these fields, which are assigned here
      // before the constructor returns.
      m_delegateClose = new DelegateClose(InternalClose);
      m_delegateProgressInit = new DelegateProgressInit(InternalProgressInit);
      m_delegateProgressNext = new DelegateProgressNext(InternalProgressNext);
      m_delegateProgressMargue = new DelegateProgressMargue(InternalProgressMargue);
      m_delegateProgressStatus = new DelegateProgressStatus(InternalProgressStatus);
      m_delegateProgressComment = new DelegateProgressComment(InternalProgressComment);
      m_delegateShowCancelButton = new DelegateShowCancelButton(InternalShowCancelButton);
      m_delegateHideCancelButton = new DelegateHideCancelButton(InternalHideCancelButton);
     
      // Localization.SetControlsText is skipped while the form is hosted by the designer.
      if (!DesignMode)
        Localization.SetControlsText(this);
      Monitor.Exit(thisLock);
    }
    #endregion

    #region Event terminating from user
    public delegate void EventTerminatedByUserEventHandler();
    public event EventTerminatedByUserEventHandler EventTerminatedByUser;
    #endregion

    #region Internal using member
    /// <summary>
    /// Static, so one lock is shared by all FormProgress instances; Monitor is reentrant, so a
    /// thread already holding it can enter again.
    /// </summary>
    private static object thisLock = new object();
    /// <summary>
    /// Switches from the designer's marquee style to a counted bar running from 0 to maximum;
    /// ProgressBar throws for a negative maximum.
    /// </summary>
    private void InternalProgressInit(int maximum)
    {
      Monitor.Enter(thisLock);
      ProgressBarProgress.Style = ProgressBarStyle.Continuous;
      ProgressBarProgress.Maximum = maximum;
      ProgressBarProgress.Value = 0;
      Monitor.Exit(thisLock);
    }
    /// <summary>
    /// Advances by one only while below Maximum: with Maximum 3, four calls leave Value at 3
    /// instead of throwing.
    /// </summary>
    private void InternalProgressNext()
    {
      Monitor.Enter(thisLock);
      if (ProgressBarProgress.Maximum > ProgressBarProgress.Value)
        ProgressBarProgress.Value += 1;
      Monitor.Exit(thisLock);
    }
    /// <summary>
    /// Returns to the indeterminate style and leaves Value and Maximum as they were.
    /// </summary>
    private void InternalProgressMargue()
    {
      Monitor.Enter(thisLock);
      ProgressBarProgress.Style = ProgressBarStyle.Marquee;
      Monitor.Exit(thisLock);
    }
    private void InternalProgressStatus(string text)
    {
      Monitor.Enter(thisLock);
      LabelStatus.Text = text;
      Monitor.Exit(thisLock);
    }
    private void InternalProgressComment(string text)
    {
      Monitor.Enter(thisLock);
      LabelComment.Text = text;
      Monitor.Exit(thisLock);
    }
    /// <summary>
    /// Close is followed by Dispose, so the form cannot be shown again after this delegate runs.
    /// </summary>
    private void InternalClose()
    {
      Monitor.Enter(thisLock);
        Close();
        Dispose();
      Monitor.Exit(thisLock);
    }
    /// <summary>
    /// The designer keeps the button hidden until this is called.
    /// </summary>
    private void InternalShowCancelButton()
    {
      Monitor.Enter(thisLock);
      buttonCancel.Visible = true;
      Monitor.Exit(thisLock);
    }
    private void InternalHideCancelButton()
    {
      Monitor.Enter(thisLock);
      buttonCancel.Visible = false;
      Monitor.Exit(thisLock);
    }
    #endregion

    #region Event handlers
    void MuiProgressFormThreaded_Load(object sender, EventArgs e)
    {
      Text =m_FormTitle;
    }

    void FormProgress_FormClosing(object sender, FormClosingEventArgs e)
    {
      Monitor.Enter(thisLock);
      Monitor.Exit(thisLock);
    }
    /// <summary>
    /// Only on Yes is the button disabled and relabelled, which blocks a second confirmation; the
    /// form stays open and stopping the work is left to the subscribers of EventTerminatedByUser.
    /// </summary>
    void ButtonCancel_Click(object sender, EventArgs e)
    {
      if (MessageBox.Show(Localization.GetString("messageTerminateOperation"), Localization.GetString("messageBoxCaptionTerminate"), MessageBoxButtons.YesNo) == DialogResult.Yes)
      {
        buttonCancel.Text = Localization.GetString("buttonCancelling", "Cancelling");
        buttonCancel.Enabled = false;

        if (EventTerminatedByUser != null)
        {
          EventTerminatedByUser();
        }
      }
    }
    #endregion
  }
}
