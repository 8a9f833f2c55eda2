/*
 * Turns a ParameterInfo into a display name. It starts from the stored Name and swaps in Revit's
 * label when the parameter id maps to a BuiltInParameter other than INVALID.
 */
using System;

using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;

namespace PelreLia.Revit.BID.ExtentionsLC.Migrate2013.Schedules
{
    public static class ParameterInfoUtilities
    {
        public static string GetParameterInfoName(ParameterInfo pi)
        {
            // Stays empty when pi is null.
            string result = "";
            // Any exception is swallowed, so the result stays at the last value set before the
            // failure, usually pi.Name.
            try
            {
                if (pi != null)
                {
                    result = pi.Name;

                    // In both branches the label is looked up from ParameterId, not from
                    // BuiltinParam.
                    if (pi.BuiltinParam != BuiltInParameter.INVALID)
                    {
                        result = Autodesk.Revit.DB.LabelUtils.GetLabelFor((BuiltInParameter)pi.ParameterId);
                    }
                    else
                    {
                        //ak je nejaky parameter Enum.IsDefined a nie je to INVALID
                        if (Enum.IsDefined(typeof(BuiltInParameter), pi.ParameterId) && pi.ParameterId != (int)BuiltInParameter.INVALID)
                        {
                            // This reached when BuiltinParam is INVALID but the integer id is
                            // still a defined built-in value.
                            result = Autodesk.Revit.DB.LabelUtils.GetLabelFor((BuiltInParameter)pi.ParameterId);
                        }
                    }
                    
                }
            }
            catch
            { }
            return result;
        }
    }
}
