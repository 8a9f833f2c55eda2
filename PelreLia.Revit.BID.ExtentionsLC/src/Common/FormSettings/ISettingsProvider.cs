namespace PelreLia.Revit.BID.ExtentionsLC.Common.FormSettings
{
    /// <summary>
    /// Interface for form which attributes should be stored
    /// </summary>
    public interface ISettingsProvider
    {
        /// <summary>
        /// Gets/Sets dictionary with form's settings
        /// </summary>
        SerializableDictionary<string, object> Settings { get; set; }
    }
}
