/*
 * Names where a wall is shortened or lengthened: one end or both.
 */
namespace PelreLia.Revit.BID.ExtentionsLC.BID.WallJoins.Enums
{
    public enum WallShorteningType
    {
        AtStartPoint,
        AtEndPoint,
        AtBothEnds,
        ShorthenOneEnd,
        LenthenOneEnd,
    }
}
