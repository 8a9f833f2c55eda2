/*
 * Picks one of three wall calculation modes, numbered from 1.
 */
namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.RoomData.HellperClasses
{
    public enum WallCalculationMetod
    {
        Room = 1,
        LessWall = 2,
        CeilingHeight = 3
    }
}
