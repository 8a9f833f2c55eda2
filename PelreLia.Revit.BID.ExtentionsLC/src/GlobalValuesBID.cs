/*
 * Builds descriptors for three table columns: Mark and Type, which are tied to Revit built-in
 * parameters, and an integer quantity column that is not built in. Each call returns a new
 * ParameterInfo object.
 */
using Autodesk.Revit.DB;

using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;

namespace PelreLia.Revit.BID.ExtentionsLC
{
    public static class GlobalValuesBID
    {
        /// <summary>
        /// гарантированные параметры для таблиц
        /// </summary>
        public static ParameterInfo GetMarkParameterInfo()
        {
            ParameterInfo result = new ParameterInfo("Mark", StorageType.String, "globalCaptionMark");
            result.IsBuiltinParameter = true;
            // The group caption comes from Revit's localized label for the Identity Data parameter
            // group.
            result.Group = LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_IDENTITY_DATA);
            result.BuiltinParam = BuiltInParameter.ALL_MODEL_MARK;
            return result;
        }
        public static ParameterInfo GetQuantityParameterInfo()
        {
            ParameterInfo result = new ParameterInfo("res_Quantity", StorageType.Integer, "globalCaptionQuantity");
            result.IsBuiltinParameter = false;
            // This column is identified by a fixed ParameterId instead of by a BuiltinParam value.
            result.ParameterId = -181818;
            return result;
        }
        public static ParameterInfo GetTypeParameterInfo()
        {
            ParameterInfo result = new ParameterInfo("Type", StorageType.String, "globalCaptionType");
            result.IsBuiltinParameter = true;
            result.BuiltinParam = BuiltInParameter.ELEM_TYPE_PARAM;
            result.Group = LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_IDENTITY_DATA);
            // Instance is set to false, which marks Type as a type-level parameter rather than an
            // instance parameter.
            result.Instance = false;
            return result;
        }
    }
}
