// Stand-in for the host's API (Revit), written from the add-in's calls: the application's document events (closing, closed, saved as).
using System;

namespace Autodesk.Revit.DB.Events
{
    public class DocumentClosingEventArgs : EventArgs
    {
        internal DocumentClosingEventArgs(Document document)
        {
            Document = document;
        }

        public Document Document { get; private set; }
    }

    public class DocumentClosedEventArgs : EventArgs
    {
        internal DocumentClosedEventArgs(int documentId)
        {
            DocumentId = documentId;
        }

        /// <summary>
        /// The closed document is gone: only its number in the session is left.
        /// </summary>
        public int DocumentId { get; private set; }
    }

    public class DocumentSavedAsEventArgs : EventArgs
    {
        internal DocumentSavedAsEventArgs(Document document, string pathName)
        {
            Document = document;
            PathName = pathName;
        }

        public Document Document { get; private set; }

        public string PathName { get; private set; }
    }
}
