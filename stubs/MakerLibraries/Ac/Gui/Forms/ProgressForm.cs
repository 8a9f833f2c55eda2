// Stand-in for the maker's shared library (Ac.Gui.Forms): the window shown by Progress.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Ac.Gui.Forms
{
    internal class ProgressForm : Form
    {
        internal readonly Label LabelStatus = new Label();
        internal readonly ProgressBar ProgressBarProgress = new ProgressBar();
        internal readonly Label LabelComment = new Label();
        internal readonly Button ButtonCancel = new Button();

        internal event EventHandler CancelClicked;

        internal ProgressForm()
        {
            SuspendLayout();
            LabelStatus.AutoEllipsis = true;
            LabelStatus.Location = new Point(12, 12);
            LabelStatus.Size = new Size(368, 20);
            ProgressBarProgress.Location = new Point(12, 38);
            ProgressBarProgress.Size = new Size(368, 23);
            ProgressBarProgress.Style = ProgressBarStyle.Marquee;
            LabelComment.AutoEllipsis = true;
            LabelComment.Location = new Point(12, 68);
            LabelComment.Size = new Size(368, 20);
            ButtonCancel.Location = new Point(305, 94);
            ButtonCancel.Size = new Size(75, 23);
            ButtonCancel.Text = "Cancel";
            ButtonCancel.Visible = false;
            ButtonCancel.Click += (sender, e) => { if (CancelClicked != null) CancelClicked(this, EventArgs.Empty); };
            ClientSize = new Size(392, 126);
            Controls.AddRange(new Control[] { LabelStatus, ProgressBarProgress, LabelComment, ButtonCancel });
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            TopMost = true;
            ResumeLayout(false);
        }
    }
}
