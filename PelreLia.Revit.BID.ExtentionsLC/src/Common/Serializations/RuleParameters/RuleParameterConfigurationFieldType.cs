namespace PelreLia.Revit.BID.ExtentionsLC.Common.Serializations.RuleParameters
{
    public enum RuleParameterConfigurationFieldType
    {
        Text = 1,
        ComboBox = 2,
        Boolean = 3,
        ComboBoxCell = 4,//is not shown on the parameters form, editing data grid view cell and does not have outOfTheBox property
        /// <summary>
        /// Undefined is listed last, but it is 0 and so is the default of the type.
        /// </summary>
        Undefined = 0
    }
}
