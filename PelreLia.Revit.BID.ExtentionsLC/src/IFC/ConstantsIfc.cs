/*
 * Builds a default rule parameter set of four insulation thickness entries, one for pipes and one
 * each for rectangular, round and oval ducts, and keeps it in a shared static field. That field
 * stays null until InitDefault runs against a Revit document.
 */
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.IFC
{
    using PelreLia.Revit.BID.ExtentionsLC.Common.Serializations.RuleParameters;

    public class ConstantsIfc
    {
        /// <summary>
        /// Each InitDefault call replaces this with a newly built set.
        /// </summary>
        public static RuleParameterSet ParameterSet = null;

        /// <summary>
        /// These names are static but not readonly, so InitDefault uses whatever values they hold
        /// when it is called.
        /// </summary>
        public static string PipeInsulationThickness_ParameterName = "PipeInsulationThickness";
        public static string DuctInsulationThicknessRectangular_ParameterName = "DuctInsulationThicknessRectangular";
        public static string DuctInsulationThicknessRound_ParameterName = "DuctInsulationThicknessRound";
        public static string DuctInsulationThicknessOval_ParameterName = "DuctInsulationThicknessOval";

        public static RuleParameterSet InitDefault(Document _document)
        {
            RuleParameterSet paramSet = new RuleParameterSet();
            paramSet.CaptionWidth = 250;
            paramSet.ValueWidth = 75;

            // The pipe entry uses UT_PipeSize and the three duct entries use UT_HVAC_DuctSize; all
            // four pass the same remaining arguments.
            paramSet.AddRuleParameter(_document, PipeInsulationThickness_ParameterName, "Current Pipe Insulation Thickness", UnitType.UT_PipeSize, 0, true, false, null);
            paramSet.AddRuleParameter(_document, DuctInsulationThicknessRectangular_ParameterName, "Current Rectangular Duct Insulation Thickness", UnitType.UT_HVAC_DuctSize, 0, true, false, null);
            paramSet.AddRuleParameter(_document, DuctInsulationThicknessRound_ParameterName, "Current Round Duct Insulation Thickness", UnitType.UT_HVAC_DuctSize, 0, true, false, null);
            paramSet.AddRuleParameter(_document, DuctInsulationThicknessOval_ParameterName, "Current Oval Duct Insulation Thickness", UnitType.UT_HVAC_DuctSize, 0, true, false, null);       
            // This is assigned only after all four entries are added.
            ParameterSet = paramSet;
            
            return paramSet;
        }
    }
}
