namespace PelreLia.Revit.BID.ExtentionsLC.Utilities.InterferenceCheck.Enums
{
    /// <summary>
    /// Whether the family placed for an interference is point based or line based; the values
    /// are the ids of the rules table ("Point Based" 0, "Line Based" 1).
    /// </summary>
    public enum InsertFamilyType
    {
        Point = 0,
        Line = 1
    }
}
