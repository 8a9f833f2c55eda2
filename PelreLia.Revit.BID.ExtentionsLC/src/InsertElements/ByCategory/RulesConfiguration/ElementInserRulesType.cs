/*
 * Insertion rule kinds with explicit codes; NYNYY_ElementsInWall is declared last but has code 18,
 * between NearDoorsFace and LocationLine, so codes rather than declaration order identify each
 * rule. No member is 0, so a default value matches none.
 */
namespace PelreLia.Revit.BID.ExtentionsLC.InsertElements.ByCategory.RulesConfiguration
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
        NYNYY_ElementsInWall = 18,
    }
}
