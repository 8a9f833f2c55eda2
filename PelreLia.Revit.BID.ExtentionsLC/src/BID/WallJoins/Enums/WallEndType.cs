/*
 * Marks a wall's start, end or middle, with Invalid fixed at -1.
 */
namespace PelreLia.Revit.BID.ExtentionsLC.BID.WallJoins.Enums
{
    public enum WallEndType
    {
        Invalid = -1,
        Start = 0,
        End = 1,
        Midlle = 2,
    }
}
