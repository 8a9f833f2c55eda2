namespace PelreLia.Revit.BID.ExtentionsLC.Common.FormulaCalculator
{
    public enum NormativeDataItemSource
    {
        Project = 1,//geted from Revit project element
        Element = 2,//Extracted from element
        Calculated = 3,//calculated by meden of formula
        Normative = 4,//Geted from some directory 
        Constant = 5, //Defined as constant in unit data.
        /// <summary>
        /// Undefined is listed last, but it is 0 and so is the default of the type.
        /// </summary>
        Undefined = 0
    }
}
