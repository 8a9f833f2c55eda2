using System;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.KeyNotes
{
    /// <summary>
    /// Finds the keynote rule an element satisfies.
    /// </summary>
    public static class KeyMatcher
    {
        /// <summary>
        /// The first rule all of whose properties the element has with the given value (compared
        /// as text, ignoring case; the element's type is looked at when the instance lacks the
        /// parameter; a value "*" only asks for the parameter to exist), or null.
        /// </summary>
        public static KeyData Match(Element element, KeyDataFile keyDataFile)
        {
            if (element == null || keyDataFile == null || keyDataFile.KeyDatas == null)
                return null;
            foreach (KeyData keyData in keyDataFile.KeyDatas)
            {
                if (keyData == null || keyData.Properties == null || keyData.Properties.Count == 0)
                    continue;
                bool matches = true;
                foreach (PropertyData property in keyData.Properties)
                {
                    string value = GetValue(element, property.PropertyName);
                    if (value == null || (property.PropertyValue != "*" && !string.Equals(value, property.PropertyValue, StringComparison.OrdinalIgnoreCase)))
                    {
                        matches = false;
                        break;
                    }
                }
                if (matches)
                    return keyData;
            }
            return null;
        }

        private static string GetValue(Element element, string name)
        {
            Parameter parameter = element.get_Parameter(name);
            if (parameter == null)
            {
                Element type = element.Document.GetElement(element.GetTypeId());
                if (type != null)
                    parameter = type.get_Parameter(name);
            }
            if (parameter == null)
                return null;
            switch (parameter.StorageType)
            {
                case StorageType.String:
                    return parameter.AsString() ?? "";
                case StorageType.Integer:
                    return parameter.AsInteger().ToString();
                case StorageType.Double:
                    return parameter.AsValueString() ?? parameter.AsDouble().ToString();
                case StorageType.ElementId:
                    Element referenced = element.Document.GetElement(parameter.AsElementId());
                    return referenced != null ? referenced.Name : "";
                default:
                    return "";
            }
        }
    }
}
