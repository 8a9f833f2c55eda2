/*
 * Lists result codes a form reports on close; values are explicit and grouped in ranges, such as
 * 11 and 12 for male and female connections and 20 to 22 for join actions.
 */
namespace PelreLia.Revit.BID.ExtentionsLC.Common
{
    public enum FormExitCodes
    {
        Undefined = 0,
        Action1 = 1,
        RefreshData = 10,
        AdjustView = 99,
        MaleConnection = 11,
        FemaleConnection = 12,
        AllowJoinCustom = 20,
        DisallowJoinCustom = 21,
        ChangeGapDistance = 22,
        DecomposeWall = 30,
        PickElement = 40,
        InsertSpatialElement = 41,
        SelectElement = 42,
        GoToView = 43,
        Ok = 44,
        Fail = 45,
        None = 46,
        NoRoomSelected = 47,
        ReselectXmlFile = 60,
        DeleteFrame = 70,
    }
}
