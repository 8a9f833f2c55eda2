/*
 * Writes a value back to a Revit element parameter found by internal name, looking first on the
 * element and then on its type, and writes a null string when the value is DBNull.
 */
using Autodesk.Revit.DB;
using System;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.Config;
using Microsoft.VisualBasic;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.Controllers
{
    public class SMParameterWriter
    {
        public static void SetParameterValueFromDBValue(Element element, SMParameter param, object value)
        {
            var parameter = element.get_Parameter(param.InternalName);
            if (parameter == null)
            {
                // Failures in the type lookup, including a null type, are ignored and leave
                // parameter null, so nothing is written.
                try { parameter = ElementInfoCS.GetObjectTypeAsElement(element, null).get_Parameter(param.InternalName); }
                catch { }
            }
            if (parameter != null)
            {
                if (Information.IsDBNull(value))
                {
                    parameter.Set(Convert.ToString(null));
                }
                else
                {
                    // Only Integer, Double and String parameters are written; parameters with
                    // other storage types are left unchanged.
                    switch (parameter.StorageType)
                    {
                        case StorageType.Integer:
                            parameter.Set(Convert.ToInt32(value));
                            break;
                        case StorageType.Double:
                            parameter.Set(Convert.ToDouble(value));
                            break;
                        case StorageType.String:
                            parameter.Set(Convert.ToString(value));
                            break;
                    }
                }
            }
        }
    }
}
