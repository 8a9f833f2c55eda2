// Stand-in for the host's API (Revit), written from the add-in's calls: ElementSet and ElementArray, the 2012 collections of elements.

using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class ElementSet : IEnumerable
    {
        protected readonly List<Element> Items = new List<Element>();

        public ElementSet() { }

        public int Size { get { return Items.Count; } }

        public bool IsEmpty { get { return Items.Count == 0; } }

        public virtual bool Insert(Element element)
        {
            if (element == null || Contains(element)) return false;
            Items.Add(element);
            return true;
        }

        public virtual int Erase(Element element)
        {
            return element == null ? 0 : Items.RemoveAll(e => e == element || e.Id == element.Id && e.Document == element.Document);
        }

        public virtual bool Contains(Element element)
        {
            return element != null && Items.Exists(e => e == element || e.Id == element.Id && e.Document == element.Document);
        }

        public virtual void Clear() { Items.Clear(); }

        public IEnumerator GetEnumerator() { return Items.GetEnumerator(); }

        public ElementSetIterator ForwardIterator() { return new ElementSetIterator(Items); }
    }

    /// <summary>The groups of a group type.</summary>
    public class GroupSet : ElementSet { }

    public class ElementSetIterator : ListIterator
    {
        internal ElementSetIterator(List<Element> items) : base(new List<Element>(items)) { }
    }

    public class ElementArray : IEnumerable
    {
        private readonly List<Element> _items = new List<Element>();

        public ElementArray() { }

        public int Size { get { return _items.Count; } }

        public bool IsEmpty { get { return _items.Count == 0; } }

        [System.Runtime.CompilerServices.IndexerName("ArrayItem")]
        public Element this[int index] { get { return _items[index]; } set { _items[index] = value; } }

        public Element get_Item(int index) { return _items[index]; }

        public void Append(Element element) { _items.Add(element); }

        public void Insert(Element element, int index) { _items.Insert(index, element); }

        public void Clear() { _items.Clear(); }

        public IEnumerator GetEnumerator() { return _items.GetEnumerator(); }
    }
}
