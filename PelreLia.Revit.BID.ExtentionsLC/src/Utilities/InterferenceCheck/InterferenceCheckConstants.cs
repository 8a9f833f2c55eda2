/*
 * Names shared by interference-check code: the first group names element parameters, the second
 * names data fields. They are public, non-readonly static fields, so any code can reassign them.
 */
using System;

namespace PelreLia.Revit.BID.ExtentionsLC.Utilities.InterferenceCheck
{
    public class InterferenceCheckConstants
    {
        public static string Width_ParameterName = "Width";
        public static string Height_ParameterName = "Height";
        public static string Radius_ParameterName = "Radius";
        public static string Depth_ParameterName = "Depth";

        /// <summary>
        /// Field names used for columns or keys of rule data.
        /// </summary>
        public static string Guid_FieldName = "Guid";
        public static string RuleParameterSet_FieldName = "RuleParameterSet";
        public static string RelatedCategory_FieldName = "RelatedCategory";
        public static string RelatedCategory1_FieldName = "RelatedCategory1";
        public static string RuleName_FieldName = "RuleName";
        public static string InsertFamilyType_FieldName = "InsertFamilyType";
        public static string FunctionName_FieldName = "FunctionName";
        public static string Shape_FieldName = "Shape";
        public static string Active_FieldName = "Active";
    }
}
