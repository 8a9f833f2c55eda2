using System;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataReader
{
    /// <summary>
    /// Reads the host's enumerations from the names used in data files: headers
    /// ("Length", "UT_Length", "DUT_MILLIMETERS", "millimeters") and file name parts
    /// ("OST_Rooms", "PG_IDENTITY_DATA"). Each returns null for a name it does not know.
    /// </summary>
    public static class UnitTypeEnumerator
    {
        private static T? Parse<T>(string name, string prefix) where T : struct
        {
            if (string.IsNullOrEmpty(name))
                return null;
            name = name.Trim();
            T value;
            if (Enum.TryParse(name, true, out value) && Enum.IsDefined(typeof(T), value))
                return value;
            if (!name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) && Enum.TryParse(prefix + name, true, out value) && Enum.IsDefined(typeof(T), value))
                return value;
            return null;
        }

        public static ParameterType? GetParameterType(string name)
        {
            ParameterType? type = Parse<ParameterType>(name, "");
            if (type != null)
                return type;
            // A unit type name gives the parameter type of the same name (UT_Length: Length).
            UnitType? unitType = GetUnitTypeFromFormatOptionsName(name);
            if (unitType != null)
                return Parse<ParameterType>(unitType.Value.ToString().Substring(3).Replace("_", ""), "");
            return null;
        }

        public static UnitType? GetUnitTypeFromFormatOptionsName(string name)
        {
            return Parse<UnitType>(name, "UT_");
        }

        public static DisplayUnitType? GetDisplayUnitType(string name)
        {
            return Parse<DisplayUnitType>(name, "DUT_");
        }

        /// <summary>
        /// The category named by a file name part such as "OST_Rooms", boxed, or null.
        /// </summary>
        public static object GetCategoryId(string name)
        {
            BuiltInCategory? category = Parse<BuiltInCategory>(name, "OST_");
            if (category == null || category == BuiltInCategory.INVALID)
                return null;
            return category.Value;
        }

        /// <summary>
        /// The parameter group named by a file name part such as "PG_IDENTITY_DATA", boxed, or null.
        /// </summary>
        public static object GetParameterGroup(string name)
        {
            BuiltInParameterGroup? group = Parse<BuiltInParameterGroup>(name, "PG_");
            if (group == null)
                return null;
            return group.Value;
        }
    }
}
