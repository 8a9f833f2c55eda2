// Stand-in for the host's API (Revit), written from the add-in's calls: FilteredElementCollector, which selects a document's elements through filters and hands them out.

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class FilteredElementCollector : IEnumerable<Element>, IDisposable
    {
        private readonly Document _document;
        private readonly List<Func<Element, bool>> _tests = new List<Func<Element, bool>>();

        public FilteredElementCollector(Document document)
        {
            if (document == null) throw new Autodesk.Revit.Exceptions.ArgumentNullException("document");
            _document = document;
        }

        /// <summary>The elements visible in the view: not types or views, owned by no other view, not hidden in it, their category shown.</summary>
        public FilteredElementCollector(Document document, ElementId viewId) : this(document)
        {
            View view = document.GetElement(viewId) as View;
            if (view == null) throw new Autodesk.Revit.Exceptions.ArgumentException("The id is no view of the document.");
            // Revit judges what the view actually shows. This stub applies only these four tests,
            // so elements that Revit would leave out, such as those outside the crop, still pass.
            _tests.Add(e => !(e is ElementType) && !(e is View)
                && (e.OwnerViewId == ElementId.InvalidElementId || e.OwnerViewId == viewId)
                && !e.IsHidden(view)
                && (e.Category == null || e.Category.get_Visible(view)));
        }

        /// <summary>Only the elements of the given ids.</summary>
        public FilteredElementCollector(Document document, ICollection<ElementId> elementIds) : this(document)
        {
            HashSet<int> ids = new HashSet<int>(elementIds.Select(id => id.IntegerValue));
            _tests.Add(e => ids.Contains(e.Id.IntegerValue));
        }

        public FilteredElementCollector WherePasses(ElementFilter filter)
        {
            _tests.Add(filter.PassesFilter);
            return this;
        }

        public FilteredElementCollector OfClass(Type type) { return WherePasses(new ElementClassFilter(type)); }

        public FilteredElementCollector OfCategory(BuiltInCategory category) { return WherePasses(new ElementCategoryFilter(category)); }

        public FilteredElementCollector OfCategoryId(ElementId categoryId) { return WherePasses(new ElementCategoryFilter(categoryId)); }

        public FilteredElementCollector WhereElementIsElementType() { return WherePasses(new ElementIsElementTypeFilter()); }

        public FilteredElementCollector WhereElementIsNotElementType() { return WherePasses(new ElementIsElementTypeFilter(true)); }

        public FilteredElementCollector WhereElementIsViewIndependent() { return WherePasses(new ElementOwnerViewFilter(ElementId.InvalidElementId)); }

        public FilteredElementCollector WhereElementIsCurveDriven() { return WherePasses(new ElementIsCurveDrivenFilter()); }

        public FilteredElementCollector OwnedByView(ElementId viewId) { return WherePasses(new ElementOwnerViewFilter(viewId)); }

        public FilteredElementCollector Excluding(ICollection<ElementId> idsToExclude)
        {
            HashSet<int> ids = new HashSet<int>(idsToExclude.Select(id => id.IntegerValue));
            _tests.Add(e => !ids.Contains(e.Id.IntegerValue));
            return this;
        }

        public FilteredElementCollector UnionWith(FilteredElementCollector other)
        {
            HashSet<int> mine = new HashSet<int>(Select().Select(e => e.Id.IntegerValue));
            HashSet<int> theirs = new HashSet<int>(other.Select().Select(e => e.Id.IntegerValue));
            _tests.Clear();
            _tests.Add(e => mine.Contains(e.Id.IntegerValue) || theirs.Contains(e.Id.IntegerValue));
            return this;
        }

        public FilteredElementCollector IntersectWith(FilteredElementCollector other)
        {
            HashSet<int> theirs = new HashSet<int>(other.Select().Select(e => e.Id.IntegerValue));
            _tests.Add(e => theirs.Contains(e.Id.IntegerValue));
            return this;
        }

        private IEnumerable<Element> Select()
        {
            // A collector made with only a document and given no filter makes this stub hand out
            // every element. Revit instead throws InvalidOperationException when elements are
            // asked of such a collector.
            return _document.AllElements.Where(e => _tests.All(t => t(e))).ToList();
        }

        public IList<Element> ToElements() { return Select().ToList(); }

        public ICollection<ElementId> ToElementIds() { return Select().Select(e => e.Id).ToList(); }

        public Element FirstElement() { return Select().FirstOrDefault(); }

        public ElementId FirstElementId()
        {
            Element e = FirstElement();
            return e == null ? ElementId.InvalidElementId : e.Id;
        }

        public int GetElementCount() { return Select().Count(); }

        public IEnumerator<Element> GetEnumerator() { return Select().GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        public FilteredElementIterator GetElementIterator() { return new FilteredElementIterator(Select()); }

        public void Dispose() { }
    }

    public class FilteredElementIterator : IEnumerator<Element>
    {
        private readonly List<Element> _items;
        private int _index = -1;

        internal FilteredElementIterator(IEnumerable<Element> items) { _items = items.ToList(); }

        public Element Current { get { return _items[_index]; } }

        object IEnumerator.Current { get { return Current; } }

        public bool MoveNext() { return ++_index < _items.Count; }

        public void Reset() { _index = -1; }

        public bool IsDone() { return _index >= _items.Count; }

        public void Dispose() { }
    }
}
