namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
    /// <summary>
    /// The compact variant of ElementBrowser, whose table ElementInfoControler4SelectedParametersCompact
    /// builds from given data; it adds no members.
    /// </summary>
    public class ElementBrowserCompact : ElementBrowser
    {
    }
}
