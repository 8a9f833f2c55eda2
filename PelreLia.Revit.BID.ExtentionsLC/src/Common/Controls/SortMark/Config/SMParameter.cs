using System;
using System.Text;
using System.Xml.Serialization;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.HellperClasses;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.Config
{
    /// <summary>
    /// One criterion the sort-mark tool can read from an element: a named or built-in parameter of
    /// the instance, its type, family, host or space, or a custom value the reader computes. Two
    /// parameters are equal when their IDs are equal.
    /// </summary>
    [Serializable]
    public class SMParameter
    {
        public enum ParameterType
        {
            Parameter,
            BuildInParameter,
            Custom
        }

        public enum ParameterSource
        {
            Instance,
            Type,
            Family,
            FromHost,
            FromHostType,
            FromSpace
        }

        /// <summary>
        /// Same numeric values as the host's StorageType, so the two convert by a cast.
        /// </summary>
        public enum ParameterStorageType
        {
            None = 0,
            Integer = 1,
            Double = 2,
            String = 3,
            ElementId = 4
        }

        public ParameterType Type = ParameterType.Parameter;
        public ParameterSource Source = ParameterSource.Instance;
        public string InternalName = "";
        public string DisplayName = "";
        public ParameterStorageType StorageType = ParameterStorageType.String;
        public ParameterStorageType DisplayType = ParameterStorageType.String;

        /// <summary>
        /// Found on the analysed elements; worked out anew on every run.
        /// </summary>
        [XmlIgnore] public bool Exists;

        public SMParameter()
        {
        }

        public SMParameter(ParameterType type, ParameterSource source, string internalName, string displayName, ParameterStorageType storageType)
        {
            Type = type;
            Source = source;
            InternalName = internalName;
            DisplayName = displayName;
            StorageType = storageType;
            DisplayType = storageType == ParameterStorageType.ElementId ? ParameterStorageType.String : storageType;
        }

        /// <summary>
        /// The ID serves as a data table column name in sort and filter expressions, so it holds
        /// only letters, digits and underscores.
        /// </summary>
        public SMParameterId ID()
        {
            string name = InternalName ?? "";
            var sb = new StringBuilder();
            bool replaced = false;
            foreach (char c in name)
            {
                if (char.IsLetterOrDigit(c) && c < 128)
                    sb.Append(c);
                else
                {
                    sb.Append('_');
                    replaced = true;
                }
            }
            string value = "SM_" + Type + "_" + Source + "_" + sb;
            if (replaced)
            {
                // Names that differ only in the replaced characters keep different IDs.
                int hash = 17;
                foreach (char c in name)
                    hash = unchecked(hash * 31 + c);
                value += "_" + ((uint)hash).ToString("X8");
            }
            return new SMParameterId(value);
        }

        public Type DisplaySystemType()
        {
            switch (DisplayType)
            {
                case ParameterStorageType.Integer:
                    return typeof(int);
                case ParameterStorageType.Double:
                    return typeof(double);
                default:
                    return typeof(string);
            }
        }

        public MyListBoxItem ToListBoxItem()
        {
            return new MyListBoxItem(this, DisplayName);
        }

        public override bool Equals(object obj)
        {
            var other = obj as SMParameter;
            return other != null && other.ID().Value == ID().Value;
        }

        public override int GetHashCode()
        {
            return ID().Value.GetHashCode();
        }

        /// <summary>
        /// Same parameter by ID, so a parameter read from a saved configuration matches the
        /// predefined one of the current run.
        /// </summary>
        public static bool operator ==(SMParameter a, SMParameter b)
        {
            if (ReferenceEquals(a, b))
                return true;
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
                return false;
            return a.Equals(b);
        }

        public static bool operator !=(SMParameter a, SMParameter b)
        {
            return !(a == b);
        }

        public override string ToString()
        {
            return DisplayName;
        }
    }

    /// <summary>
    /// Identity of an SMParameter, compared by its text.
    /// </summary>
    [Serializable]
    public class SMParameterId
    {
        public string Value = "";

        public SMParameterId()
        {
        }

        public SMParameterId(string value)
        {
            Value = value;
        }

        public override bool Equals(object obj)
        {
            var other = obj as SMParameterId;
            return other != null && other.Value == Value;
        }

        public override int GetHashCode()
        {
            return (Value ?? "").GetHashCode();
        }

        public override string ToString()
        {
            return Value;
        }
    }
}
