using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.Forms
{
    /// <summary>
    /// What a replacement needs to place a new window or door where an old one (or a curtain wall)
    /// stood: the old element, the name and size of the new type, the host and the placement.
    /// </summary>
    public class ElementInsertionInfo
    {
        public ElementId Id;
        /// <summary>
        /// The name of the type to find or create.
        /// </summary>
        public string Name;
        public double Length;
        public double Heigth;
        public double BaseOffset;
        public Element Host;
        public FamilySymbol FamilyFS;
        public XYZ InsertionPoint;
        /// <summary>
        /// The two ends of a line through the insertion point, away from the host, used to move
        /// and mirror the new instance into the old one's place.
        /// </summary>
        public XYZ TempLinePoint1;
        public XYZ TempLinePoint2;
        public XYZ Direction;
        public XYZ HandOrientation;
        public double Rotation;
        public bool FacingFliped;
        public bool HandFliped;
    }
}
