// Stand-in for the maker's shared library (Tallenex.Gui.Forms), written from the add-in's calls:
// shows an exception that the add-in could not handle.
using System;
using System.Windows.Forms;

namespace Tallenex.Gui.Forms
{
    public static class ExceptionHandler
    {
        public static DialogResult Show(Exception exception)
        {
            return MessageBox.Show(exception.ToString(), exception.GetType().Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
