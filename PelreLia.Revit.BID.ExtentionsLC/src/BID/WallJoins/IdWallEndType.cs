namespace PelreLia.Revit.BID.ExtentionsLC.BID.WallJoins
{
    using Autodesk.Revit.DB;
    using PelreLia.Revit.BID.ExtentionsLC.BID.WallJoins.Enums;

    /// <summary>
    /// One joined wall end: the wall's id and which of its ends takes part in the join. Stored
    /// with WallEndInformation, so it holds plain public fields and a parameterless constructor.
    /// </summary>
    public class IdWallEndType
    {
        public int IdInt;
        public WallEndType EndType;

        public IdWallEndType()
        {
        }

        public IdWallEndType(ElementId id, WallEndType endType)
        {
            this.IdInt = id.IntegerValue;
            this.EndType = endType;
        }

        /// <summary>
        /// Null when the wall no longer exists in the document.
        /// </summary>
        public Wall GetWall(Document doc)
        {
            return WallUtilities.GetWall(new ElementId(this.IdInt), doc);
        }
    }
}
