// Stand-in for the host's API (Revit), written from the add-in's calls: parameter bindings (which categories a project or shared parameter is given to) and the document's BindingMap.

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public abstract class Binding
    {
        internal Binding() { }
    }

    public abstract class ElementBinding : Binding
    {
        internal ElementBinding(CategorySet categories) { Categories = categories ?? new CategorySet(); }

        public CategorySet Categories { get; set; }

        /// <summary>True when the element gets parameters of this binding (its category is bound, and it is an instance or a type as the binding says).</summary>
        internal bool Covers(Element e)
        {
            Category category = e.Category;
            if (category == null || !Categories.Contains(category)) return false;
            return this is TypeBinding ? e is ElementType : !(e is ElementType);
        }
    }

    public class InstanceBinding : ElementBinding
    {
        public InstanceBinding() : base(null) { }
        public InstanceBinding(CategorySet categories) : base(categories) { }
    }

    public class TypeBinding : ElementBinding
    {
        public TypeBinding() : base(null) { }
        public TypeBinding(CategorySet categories) : base(categories) { }
    }

    /// <summary>The document's project and shared parameters: definition to binding; inserting one gives the parameter to every element it covers.</summary>
    public class BindingMap : IEnumerable
    {
        private readonly Document _document;
        private readonly List<KeyValuePair<Definition, Binding>> _items = new List<KeyValuePair<Definition, Binding>>();

        internal BindingMap(Document document) { _document = document; }

        public int Size { get { return _items.Count; } }

        public bool IsEmpty { get { return _items.Count == 0; } }

        public bool Contains(Definition key) { return Find(key) >= 0; }

        public Binding get_Item(Definition key)
        {
            int i = Find(key);
            return i < 0 ? null : _items[i].Value;
        }

        public bool Insert(Definition key, Binding item) { return Insert(key, item, BuiltInParameterGroup.PG_DATA); }

        /// <summary>False when the definition is bound already (ReInsert changes a binding).</summary>
        public bool Insert(Definition key, Binding item, BuiltInParameterGroup parameterGroup)
        {
            // A null definition or binding gives false in this stub, unlike Revit, which throws an
            // ArgumentNullException for a null argument. This stub also inserts without any open
            // transaction, whereas Revit throws when the document is changed outside one.
            if (key == null || item == null || Contains(key)) return false;
            key.ParameterGroup = parameterGroup;
            _items.Add(new KeyValuePair<Definition, Binding>(key, item));
            foreach (Element e in _document.AllElements) Apply(key, item, e);
            return true;
        }

        public bool ReInsert(Definition key, Binding item) { return ReInsert(key, item, key.ParameterGroup); }

        public bool ReInsert(Definition key, Binding item, BuiltInParameterGroup parameterGroup)
        {
            int i = Find(key);
            if (i < 0) return Insert(key, item, parameterGroup);
            Definition bound = _items[i].Key;
            bound.ParameterGroup = parameterGroup;
            _items[i] = new KeyValuePair<Definition, Binding>(bound, item);
            foreach (Element e in _document.AllElements)
            {
                Parameter p = e.get_Parameter(bound);
                ElementBinding eb = item as ElementBinding;
                if (p != null && p.Definition == bound && (eb == null || !eb.Covers(e))) e.RemoveParameter(p);
                else Apply(bound, item, e);
            }
            return true;
        }

        public bool Remove(Definition key)
        {
            int i = Find(key);
            if (i < 0) return false;
            Definition bound = _items[i].Key;
            _items.RemoveAt(i);
            foreach (Element e in _document.AllElements)
            {
                Parameter p = e.get_Parameter(bound);
                if (p != null && p.Definition == bound) e.RemoveParameter(p);
            }
            return true;
        }

        public void Clear()
        {
            foreach (Definition d in _items.Select(kv => kv.Key).ToList()) Remove(d);
        }

        public DefinitionBindingMapIterator ForwardIterator() { return new DefinitionBindingMapIterator(_items); }

        public DefinitionBindingMapIterator ReverseIterator()
        {
            List<KeyValuePair<Definition, Binding>> reversed = new List<KeyValuePair<Definition, Binding>>(_items);
            reversed.Reverse();
            return new DefinitionBindingMapIterator(reversed);
        }

        public IEnumerator GetEnumerator() { return _items.Select(kv => kv.Value).GetEnumerator(); }

        internal IEnumerable<KeyValuePair<Definition, Binding>> Items { get { return _items; } }

        /// <summary>Gives a new element the parameters of the bindings that cover it.</summary>
        internal void ApplyTo(Element e)
        {
            foreach (KeyValuePair<Definition, Binding> kv in _items) Apply(kv.Key, kv.Value, e);
        }

        private static void Apply(Definition definition, Binding binding, Element e)
        {
            ElementBinding eb = binding as ElementBinding;
            if (eb != null && eb.Covers(e)) e.AddParameter(definition, null);
        }

        private int Find(Definition key)
        {
            if (key == null) return -1;
            ExternalDefinition ext = key as ExternalDefinition;
            for (int i = 0; i < _items.Count; i++)
            {
                Definition d = _items[i].Key;
                if (ReferenceEquals(d, key)) return i;
                ExternalDefinition dx = d as ExternalDefinition;
                if (ext != null && dx != null ? ext.GUID == dx.GUID : d.Name == key.Name) return i;
            }
            return -1;
        }
    }

    public class DefinitionBindingMapIterator : IEnumerator
    {
        private readonly List<KeyValuePair<Definition, Binding>> _items;
        private int _index = -1;

        internal DefinitionBindingMapIterator(IEnumerable<KeyValuePair<Definition, Binding>> items)
        {
            _items = new List<KeyValuePair<Definition, Binding>>(items);
        }

        public Definition Key { get { return _items[_index].Key; } }

        public object Current { get { return _items[_index].Value; } }

        public bool MoveNext() { return ++_index < _items.Count; }

        public void Reset() { _index = -1; }
    }
}
