namespace PelreLia.Revit.BID.ExtentionsLC.Utilities.InterferenceCheck.Enums
{
    /// <summary>
    /// The solid an interference rule checks around an element: the element's own solid or a
    /// shape sized by the rule's parameters. The values are stored as numbers in the rules table.
    /// </summary>
    public enum SolidProfileShape
    {
        ElementSolid = 0,
        Prism = 1,
        Cilinder = 2,
        Sphere = 3,
        Halfsphere = 4,
        SphereType2 = 5
    }
}
