/*
 * Names four ways two wall ends can meet, including with a gap.
 */
namespace PelreLia.Revit.BID.ExtentionsLC.BID.WallJoins.Enums
{
    public enum WallConnectionType
    {
        EndToEnd,
        TType,
        EndToEndWithGap,
        NoConnection,
    }
}
