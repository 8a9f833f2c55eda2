// Stand-in for the host's API (Revit), written from the add-in's calls: the host's message dialog, which prints what it would show.
using System;

namespace Autodesk.Revit.UI
{
    public enum TaskDialogResult
    {
        None = 0,
        Ok = 1,
        Cancel = 2,
        Retry = 4,
        Yes = 6,
        No = 7,
        Close = 8
    }

    public static class TaskDialog
    {
        /// <summary>
        /// The dialog with only its Close button: prints the title and the text and returns Close, as when the user closes it.
        /// </summary>
        public static TaskDialogResult Show(string title, string mainInstruction)
        {
            Console.Out.WriteLine("TaskDialog [" + title + "]: " + mainInstruction);
            return TaskDialogResult.Close;
        }
    }
}
