// Stand-in for the host's API (Revit), written from the add-in's calls: the session's UI events (Idling, ViewActivated).
using System;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI.Events
{
    public class IdlingEventArgs : EventArgs
    {
        internal IdlingEventArgs()
        {
        }
    }

    public class ViewActivatedEventArgs : EventArgs
    {
        internal ViewActivatedEventArgs(Document document, View previousActiveView, View currentActiveView)
        {
            Document = document;
            PreviousActiveView = previousActiveView;
            CurrentActiveView = currentActiveView;
        }

        public Document Document { get; private set; }

        public View PreviousActiveView { get; private set; }

        public View CurrentActiveView { get; private set; }
    }
}
