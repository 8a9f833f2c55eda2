namespace PelreLia.Revit.BID.ExtentionsLC.InsertElements.VirtualGrid
{
    /// <summary>
    /// Places sprinklers on the points of a virtual grid; they take their host (none, ceiling,
    /// face, ...) from their family, as air terminals do.
    /// </summary>
    public class SprinklerInsertManager : DiffuserInsertManager
    {
    }
}
