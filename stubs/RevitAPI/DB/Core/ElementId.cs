// Stand-in for the host's API (Revit), written from the add-in's calls: ElementId, an element's integer id with value equality.

using System;

namespace Autodesk.Revit.DB
{
    public class ElementId : IEquatable<ElementId>, IComparable<ElementId>
    {
        private readonly int _value;

        public ElementId(int id) { _value = id; }
        public ElementId(BuiltInCategory category) { _value = (int)category; }
        public ElementId(BuiltInParameter parameter) { _value = (int)parameter; }

        public int IntegerValue { get { return _value; } }

        public static ElementId InvalidElementId { get { return new ElementId(-1); } }

        public bool Equals(ElementId other) { return !ReferenceEquals(other, null) && other._value == _value; }
        public override bool Equals(object obj) { return Equals(obj as ElementId); }
        public override int GetHashCode() { return _value; }
        public int Compare(ElementId id) { return _value.CompareTo(id._value); }
        public int CompareTo(ElementId other) { return _value.CompareTo(other._value); }
        public override string ToString() { return _value.ToString(); }

        public static bool operator ==(ElementId a, ElementId b)
        {
            if (ReferenceEquals(a, null)) return ReferenceEquals(b, null);
            return a.Equals(b);
        }
        public static bool operator !=(ElementId a, ElementId b) { return !(a == b); }
    }
}
