/*
 * Chooses whether openings go to the structural or the external wall layer.
 */
namespace PelreLia.Revit.BID.ExtentionsLC.ExplodeWall
{
    public enum DecomposeWallConfigurationType
    {
        PutOpeningsToStructuralLayer,
        PutOpeningsToExternalLayer
    }
}
