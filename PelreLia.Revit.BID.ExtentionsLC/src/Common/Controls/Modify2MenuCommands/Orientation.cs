/*
 * Eight compass directions, counterclockwise from N, plus INVALID.
 */
namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2MenuCommands
{
    public enum Orientation
    {
        N,
        NW,
        W,
        SW,
        S,
        SE,
        E,
        NE,
        INVALID,
    }
}
