/*
 * Shared names used across the add-in: parameter names, data-column names, a virtual-row marker,
 * configuration-key prefixes and a list of built-in parameter ids stored as integers. Every field
 * is public static and not readonly, so any code can reassign these values at run time, and every
 * user then sees the new value.
 */
#region Namespaces
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.Serialization.Formatters.Binary;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
#endregion

namespace PelreLia.Revit.BID.ExtentionsLC
{
    public class GlobalConstantsBid
    {
        public static String BidBrowserField_ZALTEZAElementHid = "ZALTEZAElementHid";
        public static String ZALTEZAElementHid_ParameterName = "ZALTEZAElementHid";
        public static String ZALTEZAElementHIDParameters_ParameterName = "ZALTEZAElementHIDParameters";
        public static String ZALTEZAElementHID_All_Parameters_ParameterName = "ZALTEZAElementHIDAllParameters";
        public static String FamilyHostingBehavior_ParameterName = "FamilyHostingBehavior";
        public static String Global_Normatives = "Normatives";
        public static String ZALTEZARowVisible_ParameterName = "ZALTEZARowVisible";
        public static String VIRTUAL_ROW = "IS_VIRTUAL_ROW";
        public static String Display_ColumnName = "Display";
        public static String FullPath_ColumnName = "FullPath";
        public static String Name_ColumnName = "Name";
        public static String Value_ColumnName = "Value";
        /// <summary>
        /// InsertBeam looks up a parameter with this name on each newly created beam and writes the
        /// host element's integer id into it.
        /// </summary>
        public static String HostID = "HostID";
        public static String Default_Global = "Default";
        /// <summary>
        /// This value and the one at the other AppConfig entry end in a dot, so they read as
        /// prefixes that other code extends with a longer key.
        /// </summary>
        public static String InsertElementsSelectedFields_Global = "AppConfig.InsertElementsSelectedFields.";
        public static String ParameterName_RangePipe = "Range Pipe";
        public static String InsertElementsSelectedForm_Global = "AppConfig.InsertElementsSelectedForm.";

        /// <summary>
        /// Holds the three FAMILY_CONTAINING_* built-in parameters cast to int, so a lookup against
        /// this list must pass an int rather than the enum value.
        /// </summary>
        public static List<int> ScheduleNoFiltersparameters = new List<int>()
        {
            (int) BuiltInParameter.FAMILY_CONTAINING_COLUMNS_PARAM,
            (int) BuiltInParameter.FAMILY_CONTAINING_RAILINGS_PARAM,
            (int) BuiltInParameter.FAMILY_CONTAINING_WALLS_PARAM
        };
    }
}
