namespace PelreLia.Revit.BID.ExtentionsLC.InsertElements.InsertElements
{
    /// <summary>
    /// The list of insertion rules of a family library, read from its RulesList.xml.
    /// </summary>
    public class RulesList
    {
    }
}
