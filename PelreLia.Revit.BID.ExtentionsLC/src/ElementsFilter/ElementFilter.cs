using System.Collections.Generic;
using System.Reflection;
using PelreLia.Revit.BID.ExtentionsLC.Common;

namespace PelreLia.Revit.BID.ExtentionsLC.ElementsFilter
{
    /// <summary>
    /// Builds element filters from element data.
    /// </summary>
    public static class ElementFilter
    {
        /// <summary>
        /// A filter that matches the element's values of the given fields; an empty value becomes
        /// the empty-data marker, so it matches elements without a value.
        /// </summary>
        public static ElementFilterInfo GetElementFilterFromElementInfo(ElementInfoCS elementInfo, IEnumerable<string> fieldNames)
        {
            var filter = new ElementFilterInfo();
            foreach (string fieldName in fieldNames)
            {
                PropertyInfo property = typeof(ElementFilterInfo).GetProperty(fieldName);
                if (property == null || property.PropertyType != typeof(string))
                    continue;
                string value = GetValue(elementInfo, fieldName);
                property.SetValue(filter, string.IsNullOrEmpty(value) ? GlobalConstants.emptyDataString : value, null);
            }
            return filter;
        }

        /// <summary>
        /// The value of an ElementInfoCS field or property of that name, as text.
        /// </summary>
        public static string GetValue(ElementInfoCS elementInfo, string fieldName)
        {
            FieldInfo field = typeof(ElementInfoCS).GetField(fieldName);
            if (field != null)
            {
                object value = field.GetValue(elementInfo);
                return value != null ? value.ToString() : null;
            }
            PropertyInfo property = typeof(ElementInfoCS).GetProperty(fieldName);
            if (property != null && property.GetIndexParameters().Length == 0)
            {
                object value = property.GetValue(elementInfo, null);
                return value != null ? value.ToString() : null;
            }
            return null;
        }
    }
}
