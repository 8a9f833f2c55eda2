/*
 * Insertion rule kinds with explicit codes from 1 to 23; NYNYY_ElementsInWall is declared last
 * with code 18, and SplitMEPcurves, UnderWindowsPower1 and UnderWindowsPower3 take 21 to 23. No
 * member is 0, so a default value matches none.
 */
namespace PelreLia.Revit.BID.ExtentionsLC.InsertElements.InsertElements
{
    /// <summary>
    /// Enumerator of types of rules to be applied durring element insertion
    /// </summary>
    public enum ElementInserRulesType
    {
        UnderWindows = 1,
        RoomLocationPoint = 2,
        Plintus = 3,
        Ceiling = 4,
        NearDoors = 5,
        UnderWindowsFace = 6,
        AreaPlan = 7,
        LocationPointWithRelatedParameters = 8,
        FaceLocationCurveIntersection = 9,
        LocationPointBottom = 10,
        LocationPointTop = 11,
        ColumnConnection = 12,
        Lintel = 13,
        LocationLineBottom = 14,
        LocationLineTop = 15,
        UnderWindowsPower = 16,
        NearDoorsFace = 17,
        LocationLine = 19,
        LocationLineVertical = 20,
        SplitMEPcurves = 21,
        UnderWindowsPower1 = 22,
        UnderWindowsPower3 = 23,
        NYNYY_ElementsInWall = 18,
    }
}
