using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataReader
{
    /// <summary>
    /// What a data file's column header says about its parameter
    /// ("name##unit type##display unit"): parameter type, unit type and display unit; null where
    /// the header does not tell.
    /// </summary>
    public class DataReaderParameterInfo
    {
        public ParameterType? parameterType;
        public UnitType? unitType;
        public DisplayUnitType? displayUnitType;

        public DataReaderParameterInfo(ParameterType? parameterType, UnitType? unitType, DisplayUnitType? displayUnitType)
        {
            this.parameterType = parameterType;
            this.unitType = unitType;
            this.displayUnitType = displayUnitType;
        }
    }
}
