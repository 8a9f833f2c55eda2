using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace Tests
{
    public static class Dialogs
    {
        /// <summary>
        /// The forms open now, as a watcher thread reads them: the UI thread may change the list meanwhile, and
        /// then the watcher sees none this time and looks again.
        /// </summary>
        public static Form[] Open()
        {
            try
            {
                return Application.OpenForms.Cast<Form>().ToArray();
            }
            catch (InvalidOperationException)
            {
                return new Form[0];
            }
        }

        /// <summary>
        /// Runs act on the first form of type T that shows (and that which accepts, when given), on the
        /// form's own thread (the host runs commands on a thread of its own): the way a test answers a
        /// modal dialog.
        /// </summary>
        public static void WhenShown<T>(Action<T> act, Func<T, bool> which = null) where T : Form
        {
            Thread watcher = new Thread(() =>
            {
                for (int i = 0; i < 300; i++)
                {
                    T form = Open().OfType<T>().FirstOrDefault(f => f.IsHandleCreated && f.Visible && (which == null || which(f)));
                    if (form != null)
                    {
                        form.BeginInvoke((Action)(() => act(form)));
                        return;
                    }
                    Thread.Sleep(100);
                }
            });
            watcher.IsBackground = true;
            watcher.Start();
        }
    }
}
