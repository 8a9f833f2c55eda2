namespace PelreLia.Revit.BID.ExtentionsLC.Common
{
    /// <summary>
    /// If controller has multiple calls to DataProcceeder, the DataSourceDataType specifies what calls are allowed
    /// </summary>
    public enum DataSourceDataType
    {
        DataSet = 1,
        /// <summary>
        /// Undefined is 0, which is the value of an unset field of this type.
        /// </summary>
        Undefined = 0
    }
}
