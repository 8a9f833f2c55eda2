/*
 * Holds shared names for Revit parameters, captions and a data file, plus a helper that writes an
 * integer design-point value onto an element. Most names come from Localization.GetString when the
 * class is first used, so they follow the language loaded at that moment. A few are fixed
 * literals. All are public static and not readonly, so any caller can reassign one, and later
 * lookups by that name will use the new value.
 */
using System;
using System.Text;
using Autodesk.Revit.DB;
using Ac.Mui;

namespace PelreLia.Revit.BID.ExtentionsLC.MEP.CompleteSystemElementsWalker
{
    public class SystemGlobalParameters
    {
        public static string treeParentNodeName = Localization.GetString("globalCaptionBalancing");
        public static string supplyDirection = Localization.GetString("globalCaptionSupply");
        public static string returnDirection = Localization.GetString("globalCaptionReturn");

        /// <summary>
        /// These two names are literal rather than localized, so they stay the same in every UI
        /// language.
        /// </summary>
        public static string ZALTEZAElementHid_ParameterName = "ZALTEZAElementHid";
        public static string ZALTEZAElementHIDParameters_ParameterName = "ZALTEZAElementHIDParameters";
        public static string Mark_ParameterName = Localization.GetString("globalCaptionMark");
        /// <summary>
        /// A bare file name with no directory, so where it resolves depends on the caller.
        /// </summary>
        public static string SelectedParametersRadiatorsDataFile = "SM_SP.xml";
        public static string Balanced_ParameterName = Localization.GetString("globalCaptionBalanced");
        public static string PressureDropB_ParameterName = Localization.GetString("parameterNamePressureDropB");
        public static string PressureDropR_ParameterName = Localization.GetString("parameterNamePressureDropR");
        public static string PressureDropV_ParameterName = Localization.GetString("parameterNamePressureDropV");
        public static string PressureDrop_ParameterName = Localization.GetString("parameterNamePressureDrop");
        public static string CenterRadius_ParameterName = Localization.GetString("parameterNameCenterRadius");
        public static string NominalDiameter_ParameterName = Localization.GetString("parameterNameNominalDiameter");
        public static string DesignPoint_ParameterName = Localization.GetString("DesignPoint_ParameterName");

        /// <summary>
        /// Fixed English parameter names, not passed through Localization, unlike the names above.
        /// </summary>
        public static string ParameterName_RangePipe = "Range Pipe";
        public static string ParameterName_RangeConnectionType = "Range Connection Type";
        public static string ParameterName_RangeSprinklersCount = "Range Sprinklers Count";
        public static string ParameterName_NPF = "NPF";
        public static string ParameterName_RangeNumber = "Range Number";

        /// <summary>
        /// Returns true only when the element has a writable integer (or Yes/No) parameter under the
        /// localized design point name and the value was set; otherwise false.
        /// </summary>
        public static bool SetDesignParameterForElement(Element e, int value)
        {
            try
            {
                // A name lookup; if the element has no parameter with this localized name, the
                // result is null and the method returns false.
                Parameter param_DesignPoint = e.get_Parameter(SystemGlobalParameters.DesignPoint_ParameterName);
                // The storage check keeps Set(int) from being called on a parameter of another
                // storage kind.
                if (param_DesignPoint != null && param_DesignPoint.StorageType == StorageType.Integer && !param_DesignPoint.IsReadOnly)
                {
                    // Revit throws when a document is changed outside an open transaction, so
                    // callers need one active, or the catch below turns the failure into false.
                    param_DesignPoint.Set(value);
                    return true;
                }
                else
                    return false;
            }
            catch
            {
                // Every exception, including one from a null element, becomes false, so callers
                // cannot tell a missing parameter from a failed write.
                return false;
            }
        }
    }


}
