using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.FormulaCalculator
{
    /// <summary>
    /// One named input of a formula: where its value comes from (a parameter of the element or
    /// the project, a normative file, a constant, ...), the value when it is not read from the
    /// model, and the unit the formula expects it in.
    /// </summary>
    public class NormativeDataItem
    {
        public string Name;
        public NormativeDataItemSource Source;
        /// <summary>
        /// Null when the value is read from the model or not known.
        /// </summary>
        public double? Value;
        /// <summary>
        /// The unit's name as shown to the user.
        /// </summary>
        public string CalculationUnit;
        /// <summary>
        /// The unit the formula takes the value in; values read from the model are converted
        /// from internal units to it.
        /// </summary>
        public DisplayUnitType? CalculationDisplayUnitType;
        /// <summary>
        /// The built-in parameter to read; when null the parameter is found by Name.
        /// </summary>
        public BuiltInParameter? BuiltInParameter;
        /// <summary>
        /// The normative file the value was taken from.
        /// </summary>
        public string FileName;

        public NormativeDataItem()
        {
        }

        public NormativeDataItem(NormativeDataItem item)
        {
            this.Name = item.Name;
            this.Source = item.Source;
            this.Value = item.Value;
            this.CalculationUnit = item.CalculationUnit;
            this.CalculationDisplayUnitType = item.CalculationDisplayUnitType;
            this.BuiltInParameter = item.BuiltInParameter;
            this.FileName = item.FileName;
        }

        public NormativeDataItem Clone()
        {
            return new NormativeDataItem(this);
        }
    }
}
