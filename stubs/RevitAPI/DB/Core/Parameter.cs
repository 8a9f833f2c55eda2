// Stand-in for the host's API (Revit), written from the add-in's calls: Parameter (a stored, typed value of an element) and ParameterSet.

using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace Autodesk.Revit.DB
{
    public class Parameter
    {
        private object _value;

        internal Parameter(Element element, Definition definition, StorageType storageType, object value)
        {
            Element = element;
            Definition = definition;
            StorageType = storageType;
            _value = Normalize(storageType, value);
            HasValue = value != null;
        }

        public Element Element { get; private set; }

        public Definition Definition { get; private set; }

        public StorageType StorageType { get; private set; }

        private bool _readOnly;

        /// <summary>Read-only as the model file or the host says; an instance's host id is always read-only.</summary>
        public bool IsReadOnly
        {
            get { return _readOnly || BuiltIn == BuiltInParameter.HOST_ID_PARAM; }
            internal set { _readOnly = value; }
        }

        public bool HasValue { get; private set; }

        /// <summary>True for a parameter the host gives that its element does not keep yet (Element.GivenParameter).</summary>
        internal bool Given { get; set; }

        internal BuiltInParameter BuiltIn
        {
            get { InternalDefinition d = Definition as InternalDefinition; return d == null ? BuiltInParameter.INVALID : d.BuiltInParameter; }
        }

        public bool IsShared { get { return Definition is ExternalDefinition; } }

        public Guid GUID
        {
            get
            {
                ExternalDefinition d = Definition as ExternalDefinition;
                if (d == null) throw new Autodesk.Revit.Exceptions.InvalidOperationException("The parameter is not a shared parameter.");
                return d.GUID;
            }
        }

        /// <summary>The built-in parameter's id, or for a project or shared parameter the id the document gives its name.</summary>
        public ElementId Id
        {
            get
            {
                if (BuiltIn != BuiltInParameter.INVALID) return new ElementId(BuiltIn);
                return Element != null && Element.Document != null ? Element.Document.ParameterIdOf(Definition.Name) : ElementId.InvalidElementId;
            }
        }

        public DisplayUnitType DisplayUnitType
        {
            get
            {
                UnitType ut = UnitConversion.UnitTypeOf(Definition.ParameterType);
                if (StorageType != StorageType.Double || ut == UnitType.UT_Undefined) return DisplayUnitType.DUT_GENERAL;
                ProjectUnit units = Element != null && Element.Document != null ? Element.Document.ProjectUnit : new ProjectUnit(DisplayUnit.METRIC);
                return units.get_FormatOptions(ut).Units;
            }
        }

        // ---- reading ----

        public double AsDouble() { return StorageType == StorageType.Double ? (double)_value : 0.0; }

        public int AsInteger() { return StorageType == StorageType.Integer ? (int)_value : 0; }

        public string AsString() { return StorageType == StorageType.String ? (string)_value : null; }

        public ElementId AsElementId() { return StorageType == StorageType.ElementId ? (ElementId)_value : ElementId.InvalidElementId; }

        /// <summary>The value as the host shows it: numbers in the project's display units, ids as the element's name.</summary>
        public string AsValueString()
        {
            switch (StorageType)
            {
                case StorageType.Double:
                    return UnitConversion.Format(AsDouble(), DisplayUnitType);
                case StorageType.Integer:
                    if (Definition.ParameterType == ParameterType.YesNo) return AsInteger() != 0 ? "Yes" : "No";
                    return AsInteger().ToString(CultureInfo.InvariantCulture);
                case StorageType.ElementId:
                    ElementId id = AsElementId();
                    if (id == ElementId.InvalidElementId) return "";
                    Element e = Element != null && Element.Document != null ? Element.Document.GetElement(id) : null;
                    return e != null ? e.Name : id.ToString();
                case StorageType.String:
                    return AsString();
                default:
                    return null;
            }
        }

        // ---- writing ----

        public bool Set(string value) { return StorageType == StorageType.String && Assign(value ?? ""); }

        public bool Set(double value) { return StorageType == StorageType.Double && Assign(value); }

        public bool Set(int value) { return StorageType == StorageType.Integer && Assign(value); }

        public bool Set(ElementId value) { return StorageType == StorageType.ElementId && value != null && Assign(value); }

        /// <summary>Sets a number typed in display units; false when the text is no number.</summary>
        public bool SetValueString(string text)
        {
            if (StorageType == StorageType.Double)
            {
                double value;
                return UnitConversion.TryParse(text, DisplayUnitType, out value) && Assign(value);
            }
            if (StorageType == StorageType.Integer)
            {
                int value;
                if (Definition.ParameterType == ParameterType.YesNo && text != null)
                {
                    if (text.Trim().Equals("Yes", StringComparison.OrdinalIgnoreCase)) return Assign(1);
                    if (text.Trim().Equals("No", StringComparison.OrdinalIgnoreCase)) return Assign(0);
                }
                return int.TryParse(text == null ? null : text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) && Assign(value);
            }
            return false;
        }

        private bool Assign(object value)
        {
            if (IsReadOnly)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The parameter \"" + Definition.Name + "\" is read-only.");
            object old = _value;
            bool oldHasValue = HasValue;
            string oldText = ValueText;
            _value = value;
            HasValue = true;
            KeepGiven();
            if (Element != null && Element.Document != null && !Equals(old, value))
                Element.Document.NoteModified(Element, Definition.Name, oldText, ValueText, () => { _value = old; HasValue = oldHasValue; });
            if (Element != null) Element.AfterSet(this);
            return true;
        }

        /// <summary>The value as the change log and the model file write it.</summary>
        internal string ValueText
        {
            get
            {
                if (!HasValue) return "";
                switch (StorageType)
                {
                    case StorageType.Double: return ((double)_value).ToString("R", CultureInfo.InvariantCulture);
                    case StorageType.Integer: return ((int)_value).ToString(CultureInfo.InvariantCulture);
                    case StorageType.ElementId: return ((ElementId)_value).ToString();
                    case StorageType.String: return (string)_value;
                    default: return "";
                }
            }
        }

        /// <summary>Sets the stored value without change tracking (model reader).</summary>
        internal void Load(object value)
        {
            _value = Normalize(StorageType, value);
            HasValue = value != null;
            KeepGiven();
        }

        private void KeepGiven()
        {
            if (Given && Element != null)
            {
                Given = false;
                Element.Keep(this);
            }
        }

        internal Parameter CopyTo(Element owner)
        {
            Parameter copy = new Parameter(owner, Definition, StorageType, _value);
            copy.HasValue = HasValue;
            copy.IsReadOnly = IsReadOnly;
            return copy;
        }

        /// <summary>Reads a value written by ValueText (model file).</summary>
        internal static object Parse(StorageType storageType, string text)
        {
            if (text == null) return null;
            switch (storageType)
            {
                case StorageType.Double: return double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
                case StorageType.Integer: return int.Parse(text, NumberStyles.Integer, CultureInfo.InvariantCulture);
                case StorageType.ElementId: return new ElementId(int.Parse(text, NumberStyles.Integer, CultureInfo.InvariantCulture));
                case StorageType.String: return text;
                default: return null;
            }
        }

        private static object Normalize(StorageType storageType, object value)
        {
            switch (storageType)
            {
                case StorageType.Double: return value == null ? 0.0 : Convert.ToDouble(value, CultureInfo.InvariantCulture);
                case StorageType.Integer: return value == null ? 0 : value is bool ? ((bool)value ? 1 : 0) : Convert.ToInt32(value, CultureInfo.InvariantCulture);
                case StorageType.ElementId: return value as ElementId ?? (value == null ? ElementId.InvalidElementId : new ElementId(Convert.ToInt32(value, CultureInfo.InvariantCulture)));
                case StorageType.String: return value == null ? "" : Convert.ToString(value, CultureInfo.InvariantCulture);
                default: return null;
            }
        }

        internal static StorageType StorageTypeOf(ParameterType type)
        {
            switch (type)
            {
                case ParameterType.Text: return StorageType.String;
                case ParameterType.Integer:
                case ParameterType.YesNo: return StorageType.Integer;
                case ParameterType.Material: return StorageType.ElementId;
                case ParameterType.Invalid: return StorageType.None;
                // Every parameter type not listed above becomes Double here, while in Revit some
                // of them store other kinds, such as a URL parameter, which holds a string.
                default: return StorageType.Double;
            }
        }

        /// <summary>The kind of value a built-in parameter holds when its adder does not say.</summary>
        internal static ParameterType DefaultTypeOf(BuiltInParameter bip, StorageType st)
        {
            switch (st)
            {
                case StorageType.String: return ParameterType.Text;
                case StorageType.Integer: return ParameterType.Integer;
                case StorageType.ElementId: return ParameterType.Invalid;
                case StorageType.None: return ParameterType.Invalid;
            }
            // From here on, the type is guessed from substrings of the enum name, and a name that
            // matches none of them becomes Length. Revit takes a built-in parameter's type from
            // that parameter's own definition.
            string name = bip.ToString();
            if (name.Contains("AREA")) return ParameterType.Area;
            if (name.Contains("VOLUME")) return ParameterType.Volume;
            if (name.Contains("ANGLE") || name.StartsWith("ROTATE")) return ParameterType.Angle;
            if (name.Contains("TEMP")) return ParameterType.HVACTemperature;
            if (name.Contains("LOAD")) return ParameterType.HVACHeatingLoad;
            if (name.Contains("FLOW") || name.Contains("VELOCITY") || name.Contains("PRESS") || name.Contains("DENSITY")
                || name.Contains("VISCOSITY") || name.Contains("WEIGHT") || name.Contains("ROHC")) return ParameterType.Number;
            return ParameterType.Length;
        }
    }

    public class ParameterSet : IEnumerable
    {
        private readonly List<Parameter> _items = new List<Parameter>();

        public ParameterSet() { }

        public int Size { get { return _items.Count; } }

        public bool IsEmpty { get { return _items.Count == 0; } }

        public bool Insert(Parameter item)
        {
            if (_items.Contains(item)) return false;
            _items.Add(item);
            return true;
        }

        public bool Contains(Parameter item) { return _items.Contains(item); }

        public int Erase(Parameter item) { return _items.Remove(item) ? 1 : 0; }

        public void Clear() { _items.Clear(); }

        public IEnumerator GetEnumerator() { return _items.GetEnumerator(); }

        public ParameterSetIterator ForwardIterator() { return new ParameterSetIterator(_items); }
    }

    public class ParameterSetIterator : ListIterator
    {
        internal ParameterSetIterator(List<Parameter> items) : base(items) { }
    }
}
