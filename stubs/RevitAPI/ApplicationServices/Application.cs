// Stand-in for the host's API (Revit), written from the add-in's calls: the host application (documents, events, shared parameter file, library paths).
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;

namespace Autodesk.Revit.ApplicationServices
{
    public enum ProductType
    {
        Revit,
        Architecture,
        Structure,
        MEP
    }

    /// <summary>
    /// The session's application: one per host run, holding the open documents.
    /// </summary>
    public class Application
    {
        private readonly List<Document> _documents = new List<Document>();
        private Autodesk.Revit.Creation.Application _create;

        public Application()
        {
            Product = ProductType.MEP;
            SharedParametersFilename = "";
        }

        public ProductType Product { get; internal set; }

        public string VersionName { get { return "Autodesk Revit 2013"; } }

        public Autodesk.Revit.Creation.Application Create
        {
            get
            {
                if (_create == null)
                    _create = new Autodesk.Revit.Creation.Application();
                return _create;
            }
        }

        public DocumentSet Documents
        {
            get
            {
                DocumentSet set = new DocumentSet();
                foreach (Document doc in _documents)
                    set.Insert(doc);
                return set;
            }
        }

        public string SharedParametersFilename { get; set; }

        /// <summary>
        /// What the session's UIApplication objects share: the active document, the running add-in and the UI events.
        /// </summary>
        internal Document ActiveDocument;
        internal AddInId ActiveAddInId;
        internal EventHandler<Autodesk.Revit.UI.Events.IdlingEventArgs> Idling;
        internal EventHandler<Autodesk.Revit.UI.Events.ViewActivatedEventArgs> ViewActivated;

        public event EventHandler<DocumentClosingEventArgs> DocumentClosing;
        public event EventHandler<DocumentClosedEventArgs> DocumentClosed;
        public event EventHandler<DocumentSavedAsEventArgs> DocumentSavedAs;

        /// <summary>
        /// Reads the file named by SharedParametersFilename; null when none is set or it is missing, as in Revit.
        /// </summary>
        public DefinitionFile OpenSharedParameterFile()
        {
            if (string.IsNullOrEmpty(SharedParametersFilename) || !System.IO.File.Exists(SharedParametersFilename))
                return null;
            return DefinitionFile.Open(SharedParametersFilename);
        }

        public Document OpenDocumentFile(string fileName)
        {
            Document doc = Document.Open(fileName);
            AddDocument(doc);
            return doc;
        }

        /// <summary>
        /// A new empty project; the template is not read here.
        /// </summary>
        public Document NewProjectDocument(string templateFileName)
        {
            Document doc = new Document();
            AddDocument(doc);
            return doc;
        }

        internal void AddDocument(Document doc)
        {
            doc.Application = this;
            if (!_documents.Contains(doc))
                _documents.Add(doc);
        }

        internal void SaveDocumentAs(Document doc, string path)
        {
            doc.SaveAs(path);
            EventHandler<DocumentSavedAsEventArgs> handler = DocumentSavedAs;
            if (handler != null)
                handler(this, new DocumentSavedAsEventArgs(doc, path));
        }

        internal void CloseDocument(Document doc)
        {
            EventHandler<DocumentClosingEventArgs> closing = DocumentClosing;
            if (closing != null)
                closing(this, new DocumentClosingEventArgs(doc));
            int id = _documents.IndexOf(doc);
            _documents.Remove(doc);
            if (ActiveDocument == doc)
                ActiveDocument = null;
            EventHandler<DocumentClosedEventArgs> closed = DocumentClosed;
            if (closed != null)
                closed(this, new DocumentClosedEventArgs(id));
        }
    }

    /// <summary>
    /// The application as an add-in sees it during OnStartup.
    /// </summary>
    public class ControlledApplication
    {
        private IDictionary<string, string> _libraryPaths = new Dictionary<string, string>();

        internal ControlledApplication()
        {
        }

        /// <summary>
        /// A copy of the library paths (display name to folder), as Revit hands out.
        /// </summary>
        public IDictionary<string, string> GetLibraryPaths()
        {
            return new Dictionary<string, string>(_libraryPaths);
        }

        public void SetLibraryPaths(IDictionary<string, string> paths)
        {
            _libraryPaths = new Dictionary<string, string>(paths);
        }
    }
}
