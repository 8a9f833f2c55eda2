// Stand-in for the host's API (Revit), written from the add-in's calls: Document, an in-memory model holding elements by id, with a change journal that transactions commit or undo; DocumentSet.

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;

namespace Autodesk.Revit.DB
{
    public partial class Document
    {
        private readonly SortedDictionary<int, Element> _elements = new SortedDictionary<int, Element>();
        private readonly Dictionary<string, int> _parameterIds = new Dictionary<string, int>();
        private readonly List<JournalEntry> _journal = new List<JournalEntry>();
        private int _nextId = 1;
        private Autodesk.Revit.Creation.Document _create;
        private Settings _settings;
        private BindingMap _bindings;

        internal Document() : this(false) { }

        private Document(bool isFamilyDocument)
        {
            IsFamilyDocument = isFamilyDocument;
            Title = "Project1";
            PathName = "";
            DisplayUnitSystem = DisplayUnit.METRIC;
            ProjectUnit = new ProjectUnit(DisplayUnit.METRIC);
            ActiveProjectLocation = new ProjectLocation();
            ChangeLog = new List<string>();
            EnsureProjectInfo();
        }

        /// <summary>Gives a project its project information element, as every Revit project has one.</summary>
        internal void EnsureProjectInfo()
        {
            if (IsFamilyDocument || ProjectInformation != null) return;
            ProjectInfo info = new ProjectInfo();
            info.SetNameSilently("Project Name");
            info.SetCategory(BuiltInCategory.OST_ProjectInformation);
            AddElement(info, _nextId);
        }

        // ---- identity ----

        public string Title { get; internal set; }

        public string PathName { get; internal set; }

        public bool IsFamilyDocument { get; internal set; }

        public bool IsModified { get; private set; }

        /// <summary>True for a linked model's document: it can't be modified, as no transaction can be opened in it.</summary>
        internal bool IsLinkedDocument { get; set; }

        public Autodesk.Revit.ApplicationServices.Application Application { get; internal set; }

        internal string UniqueIdPrefix
        {
            get
            {
                if (_uniqueIdPrefix == null)
                {
                    // Revit's unique ids don't come from the title. This stub hashes the title, so
                    // two documents with the same title get the same prefix.
                    using (MD5 md5 = MD5.Create())
                        _uniqueIdPrefix = new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(Title ?? ""))).ToString();
                }
                return _uniqueIdPrefix;
            }
            set { _uniqueIdPrefix = value; }
        }
        private string _uniqueIdPrefix;

        /// <summary>One line per element added, value changed or element deleted by committed work (the host program prints it).</summary>
        public List<string> ChangeLog { get; private set; }

        // ---- settings ----

        public Settings Settings { get { return _settings ?? (_settings = new Settings(this)); } }

        public DisplayUnit DisplayUnitSystem { get; internal set; }

        public ProjectUnit ProjectUnit { get; internal set; }

        public ProjectInfo ProjectInformation { get { return AllElements.OfType<ProjectInfo>().FirstOrDefault(); } }

        public ProjectLocation ActiveProjectLocation { get; internal set; }

        public BindingMap ParameterBindings { get { return _bindings ?? (_bindings = new BindingMap(this)); } }

        public Autodesk.Revit.Creation.Document Create { get { return _create ?? (_create = new Autodesk.Revit.Creation.Document(this)); } }

        public FamilyManager FamilyManager { get; internal set; }

        /// <summary>The view the model file names as active, else the first view that is no template.</summary>
        public View ActiveView
        {
            get
            {
                View view = GetElement(ActiveViewId) as View;
                return view ?? AllElements.OfType<View>().FirstOrDefault(v => !v.IsTemplate);
            }
        }

        internal ElementId ActiveViewId = ElementId.InvalidElementId;

        public FamilySymbolSet TitleBlocks
        {
            get
            {
                FamilySymbolSet set = new FamilySymbolSet();
                foreach (FamilySymbol fs in AllElements.OfType<FamilySymbol>())
                    if (fs.BuiltInCategory == BuiltInCategory.OST_TitleBlocks) set.Insert(fs);
                return set;
            }
        }

        public IEnumerable<WallType> WallTypes { get { return AllElements.OfType<WallType>().ToList(); } }

        // ---- elements ----

        internal IEnumerable<Element> AllElements { get { return _elements.Values; } }

        public Element GetElement(ElementId id)
        {
            Element e;
            return id != null && _elements.TryGetValue(id.IntegerValue, out e) ? e : null;
        }

        public Element GetElement(string uniqueId)
        {
            return AllElements.FirstOrDefault(e => e.UniqueId == uniqueId);
        }

        public Element GetElement(Reference reference)
        {
            return reference == null ? null : GetElement(reference.ElementId);
        }

        public Element get_Element(ElementId id) { return GetElement(id); }

        public Element get_Element(string uniqueId) { return GetElement(uniqueId); }

        public Element get_Element(Reference reference) { return GetElement(reference); }

        /// <summary>Gives the element the next id and this document, binds project parameters to it and notes its addition.</summary>
        internal void AddElement(Element e)
        {
            AddElement(e, _nextId);
            Element added = e;
            Note(new JournalEntry(ChangeKind.Added, e.Id, "added " + e.Id + " " + e.GetType().Name + " \"" + e.Name + "\"", () => Unlink(added)));
        }

        /// <summary>Puts an element under a given id (the model reader), without noting a change.</summary>
        internal void AddElement(Element e, int id)
        {
            e.Id = new ElementId(id);
            e.Document = this;
            _elements[id] = e;
            if (id >= _nextId) _nextId = id + 1;
            ParameterBindings.ApplyTo(e);
        }

        internal void RemoveElement(ElementId id)
        {
            Element e = GetElement(id);
            if (e == null) return;
            Unlink(e);
            Note(new JournalEntry(ChangeKind.Deleted, id, "deleted " + id, () => { _elements[id.IntegerValue] = e; e.Document = this; }));
        }

        private void Unlink(Element e)
        {
            _elements.Remove(e.Id.IntegerValue);
        }

        public ICollection<ElementId> Delete(ElementId elementId)
        {
            return Delete(new List<ElementId> { elementId });
        }

        public ICollection<ElementId> Delete(Element element)
        {
            return Delete(new List<ElementId> { element.Id });
        }

        public ICollection<ElementId> Delete(ElementSet elements)
        {
            return Delete(elements.Cast<Element>().Select(e => e.Id).ToList());
        }

        /// <summary>Deletes the elements and all that depend on them (instances of a deleted type, hosted and view-owned elements).</summary>
        public ICollection<ElementId> Delete(ICollection<ElementId> elementIds)
        {
            List<ElementId> deleted = new List<ElementId>();
            Queue<ElementId> queue = new Queue<ElementId>(elementIds.Where(id => GetElement(id) != null));
            if (queue.Count == 0 && elementIds.Count > 0)
                throw new Autodesk.Revit.Exceptions.ArgumentException("The element does not exist in the document.");
            while (queue.Count > 0)
            {
                ElementId id = queue.Dequeue();
                if (deleted.Contains(id) || GetElement(id) == null) continue;
                deleted.Add(id);
                foreach (Element dependent in AllElements.Where(x => x.DependsOn(id)).ToList())
                    queue.Enqueue(dependent.Id);
            }
            foreach (ElementId id in deleted) RemoveElement(id);
            return deleted;
        }

        /// <summary>
        /// Revit regenerates the model here and throws when no transaction is open. This stub does
        /// nothing and checks nothing.
        /// </summary>
        public void Regenerate() { }

        /// <summary>
        /// Revit joins the model's geometry here. This stub does nothing.
        /// </summary>
        public void AutoJoinElements() { }

        public bool Close() { return Close(true); }

        public bool Close(bool saveModified)
        {
            // Revit throws when asked to close the document that is active in its user interface,
            // and a closed document can't be used again. This stub always returns true and leaves
            // the document in use.
            if (saveModified && IsModified && !string.IsNullOrEmpty(PathName)) Save();
            return true;
        }

        // ---- spatial look-ups ----

        public Room GetRoomAtPoint(XYZ point) { return GetRoomAtPoint(point, null); }

        public Room GetRoomAtPoint(XYZ point, Phase phase)
        {
            return AllElements.OfType<Room>().FirstOrDefault(r => InPhase(r, BuiltInParameter.ROOM_PHASE, phase) && r.IsPointInRoom(point));
        }

        public Space GetSpaceAtPoint(XYZ point) { return GetSpaceAtPoint(point, null); }

        public Space GetSpaceAtPoint(XYZ point, Phase phase)
        {
            return AllElements.OfType<Space>().FirstOrDefault(s => InPhase(s, BuiltInParameter.ROOM_PHASE, phase) && s.IsPointInSpace(point));
        }

        private static bool InPhase(Element e, BuiltInParameter phaseParameter, Phase phase)
        {
            // Revit's GetRoomAtPoint without a phase takes the project's last phase. This stub
            // takes a null phase as any phase, so a room or space of any phase can be found.
            if (phase == null) return true;
            Parameter p = e.get_Parameter(phaseParameter) ?? e.get_Parameter(BuiltInParameter.ROOM_PHASE_ID);
            return p == null || p.AsElementId() == ElementId.InvalidElementId || p.AsElementId() == phase.Id;
        }

        /// <summary>The faces of the model that a ray from origin along direction meets, nearest first.</summary>
        public IList<ReferenceWithContext> FindReferencesWithContextByDirection(XYZ origin, XYZ direction, View3D view)
        {
            List<ReferenceWithContext> found = new List<ReferenceWithContext>();
            XYZ dir = direction.Normalize();
            Line ray = Line.CreateUnbound(origin, dir);
            Options options = new Options();
            options.ComputeReferences = true;
            foreach (Element e in AllElements.ToList())
            {
                if (e is ElementType || e is View) continue;
                if (view != null && e.IsHidden(view)) continue;
                GeometryElement geometry = e.get_Geometry(options);
                if (geometry == null) continue;
                foreach (Face face in FacesOf(geometry))
                {
                    IntersectionResultArray results;
                    if (face.Intersect(ray, out results) != SetComparisonResult.Overlap || results == null) continue;
                    foreach (IntersectionResult r in results)
                    {
                        double proximity = r.XYZPoint.Subtract(origin).DotProduct(dir);
                        if (proximity >= 0 && face.Reference != null)
                            found.Add(new ReferenceWithContext(face.Reference, proximity));
                    }
                }
            }
            return found.OrderBy(r => r.Proximity).ToList();
        }

        private static IEnumerable<Face> FacesOf(IEnumerable<GeometryObject> objects)
        {
            foreach (GeometryObject o in objects)
            {
                Solid solid = o as Solid;
                if (solid != null)
                {
                    foreach (Face f in solid.Faces) yield return f;
                    continue;
                }
                GeometryInstance instance = o as GeometryInstance;
                if (instance != null)
                    foreach (Face f in FacesOf(instance.GetInstanceGeometry())) yield return f;
                GeometryElement nested = o as GeometryElement;
                if (nested != null)
                    foreach (Face f in FacesOf(nested)) yield return f;
            }
        }

        // ---- families ----

        /// <summary>A family document for the family: its parameters come from the family's first symbol.</summary>
        public Document EditFamily(Family family)
        {
            if (family == null || IsFamilyDocument)
                throw new Autodesk.Revit.Exceptions.ArgumentException("The family can't be edited.");
            // Revit throws when the document is modifiable, that is, while a transaction is open,
            // and its family document holds the family's content. This stub doesn't look at open
            // scopes, and its family document skips the project information and so holds no
            // elements.
            Document familyDoc = new Document(true);
            familyDoc.Title = family.Name + ".rfa";
            familyDoc.Application = Application;
            familyDoc.FamilyManager = new FamilyManager();
            return familyDoc;
        }

        public bool LoadFamily(string filename)
        {
            Family family;
            return LoadFamily(filename, null, out family);
        }

        public bool LoadFamily(string filename, out Family family) { return LoadFamily(filename, null, out family); }

        /// <summary>Loads the family (and its symbols) of a family file, which here is a model file holding a Family and its FamilySymbols.</summary>
        public bool LoadFamily(string filename, IFamilyLoadOptions options, out Family family)
        {
            family = null;
            if (!File.Exists(filename)) return false;
            Document source = Open(filename);
            Family sourceFamily = source.AllElements.OfType<Family>().FirstOrDefault();
            if (sourceFamily == null) return false;
            Family existing = AllElements.OfType<Family>().FirstOrDefault(f => f.Name == sourceFamily.Name);
            if (existing != null)
            {
                bool overwrite;
                // Revit passes whether the family has instances in the project. This stub always
                // passes false, ignores the overwrite answer, and only adds symbols the loaded
                // family lacks, leaving the existing ones unchanged.
                if (options == null || !options.OnFamilyFound(false, out overwrite)) return false;
                family = existing;
                foreach (FamilySymbol fs in source.AllElements.OfType<FamilySymbol>().Where(s => s.FamilyId == sourceFamily.Id))
                    if (!existing.Symbols.Cast<FamilySymbol>().Any(s => s.Name == fs.Name)) CopySymbol(fs, existing);
                return true;
            }
            family = (Family)sourceFamily.CopyElement();
            AddElement(family);
            foreach (FamilySymbol fs in source.AllElements.OfType<FamilySymbol>().Where(s => s.FamilyId == sourceFamily.Id))
                CopySymbol(fs, family);
            return true;
        }

        public bool LoadFamilySymbol(string filename, string symbolName)
        {
            FamilySymbol symbol;
            return LoadFamilySymbol(filename, symbolName, out symbol);
        }

        /// <summary>Loads one symbol of a family file; false when the file, the symbol or an unloaded symbol is missing.</summary>
        public bool LoadFamilySymbol(string filename, string symbolName, out FamilySymbol symbol)
        {
            symbol = null;
            if (!File.Exists(filename)) return false;
            Document source = Open(filename);
            Family sourceFamily = source.AllElements.OfType<Family>().FirstOrDefault();
            FamilySymbol sourceSymbol = source.AllElements.OfType<FamilySymbol>().FirstOrDefault(s => s.Name == symbolName);
            if (sourceFamily == null || sourceSymbol == null) return false;
            Family family = AllElements.OfType<Family>().FirstOrDefault(f => f.Name == sourceFamily.Name);
            if (family != null && family.Symbols.Cast<FamilySymbol>().Any(s => s.Name == symbolName)) return false;
            if (family == null)
            {
                family = (Family)sourceFamily.CopyElement();
                AddElement(family);
            }
            symbol = CopySymbol(sourceSymbol, family);
            return true;
        }

        private FamilySymbol CopySymbol(FamilySymbol source, Family family)
        {
            FamilySymbol copy = (FamilySymbol)source.CopyElement();
            copy.FamilyId = family.Id;
            AddElement(copy);
            return copy;
        }

        // ---- parameter ids ----

        /// <summary>The id a project or shared parameter's name stands under (the same for every element of this document).</summary>
        internal ElementId ParameterIdOf(string name)
        {
            int id;
            if (!_parameterIds.TryGetValue(name, out id))
                _parameterIds[name] = id = 500000000 + _parameterIds.Count;
            return new ElementId(id);
        }

        // ---- change journal ----

        internal enum ChangeKind { Added, Modified, Deleted }

        internal class JournalEntry
        {
            internal JournalEntry(ChangeKind kind, ElementId id, string line, Action undo)
            {
                Kind = kind; Id = id; Line = line; Undo = undo;
            }
            internal ChangeKind Kind;
            internal ElementId Id;
            internal string Line;
            internal Action Undo;
        }

        /// <summary>How many transactions, sub-transactions and groups are open.</summary>
        internal int OpenScopes { get; set; }

        internal int JournalMark { get { return _journal.Count; } }

        /// <summary>Notes a change of a value of an element (parameter, name, type, location); undo puts the old value back.</summary>
        internal void NoteModified(Element e, string what, string oldValue, string newValue, Action undo)
        {
            if (e.Document != this || GetElement(e.Id) != e) return;
            Note(new JournalEntry(ChangeKind.Modified, e.Id, "changed " + e.Id + " " + what + ": \"" + oldValue + "\" -> \"" + newValue + "\"", undo));
        }

        private void Note(JournalEntry entry)
        {
            if (IsLinkedDocument)
            {
                // The change is refused: what was done is put back first.
                if (entry.Kind == ChangeKind.Added) Unlink(GetElement(entry.Id));
                else if (entry.Undo != null) entry.Undo();
                throw new Autodesk.Revit.Exceptions.ModificationOutsideTransactionException("Attempt to modify the model outside of transaction.");
            }
            IsModified = true;
            // Revit throws ModificationOutsideTransactionException for any change made with no
            // transaction open. This stub throws only for a linked document. Otherwise it writes
            // the change straight to the change log, where UndoTo can't reach it.
            if (OpenScopes > 0) _journal.Add(entry);
            else ChangeLog.Add(entry.Line);
        }

        /// <summary>Undoes the changes noted since the mark, newest first.</summary>
        internal void UndoTo(int mark)
        {
            for (int i = _journal.Count - 1; i >= mark; i--)
            {
                JournalEntry entry = _journal[i];
                if (entry.Kind == ChangeKind.Added)
                {
                    Element e = GetElement(entry.Id);
                    if (e != null) Unlink(e);
                }
                else if (entry.Undo != null) entry.Undo();
                _journal.RemoveAt(i);
            }
        }

        /// <summary>Keeps the changes of the outermost scope: runs the updaters on them, then writes them to the change log.</summary>
        internal void CommitJournal()
        {
            if (_journal.Count > 0)
            {
                ICollection<ElementId> added = Ids(ChangeKind.Added);
                ICollection<ElementId> deleted = Ids(ChangeKind.Deleted);
                ICollection<ElementId> modified = Ids(ChangeKind.Modified).Where(id => !added.Contains(id) && !deleted.Contains(id)).ToList();
                added = added.Where(id => !deleted.Contains(id)).ToList();
                UpdaterRegistry.OnCommitted(this, added, modified, deleted);
            }
            foreach (JournalEntry entry in _journal) ChangeLog.Add(entry.Line);
            _journal.Clear();
        }

        private ICollection<ElementId> Ids(ChangeKind kind)
        {
            return _journal.Where(j => j.Kind == kind).Select(j => j.Id).Distinct().ToList();
        }
    }

    public class DocumentSet : IEnumerable
    {
        private readonly List<Document> _items = new List<Document>();

        public DocumentSet() { }

        public int Size { get { return _items.Count; } }

        public bool IsEmpty { get { return _items.Count == 0; } }

        public bool Insert(Document item)
        {
            if (item == null || _items.Contains(item)) return false;
            _items.Add(item);
            return true;
        }

        public int Erase(Document item) { return _items.Remove(item) ? 1 : 0; }

        public bool Contains(Document item) { return _items.Contains(item); }

        public void Clear() { _items.Clear(); }

        public IEnumerator GetEnumerator() { return _items.GetEnumerator(); }
    }
}
