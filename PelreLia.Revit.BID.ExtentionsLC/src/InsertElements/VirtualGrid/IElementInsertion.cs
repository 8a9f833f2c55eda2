/*
 * Declares placement of family instances. AddFace and AddNone fill a list from an XYZ[,] grid of
 * coordinates. The Single methods place one instance at point p, with p1 as a second point, for
 * grid indices x and y: on a face, a ceiling, a floor, a roof or a wall, or with no host.
 */
namespace PelreLia.Revit.BID.ExtentionsLC.InsertElements.VirtualGrid
{
    using Autodesk.Revit.DB;
    using System.Collections.Generic;

    public interface IElementInsertion
    {
        /// <summary>
        /// Shared state read while placing: whether placement is wall based, a vector toward the
        /// space, the host element and a reference plane.
        /// </summary>
        bool WallBased { get; set; }

        XYZ VectorToSpace { get; set; }

        Element Host { get; set; }

        ReferencePlane RPlane { get; set; }

        void AddFace(Document doc, XYZ[,] coords, FamilySymbol fs, ref List<InsertedElement> insertedElements, bool ceilingBottomFace, Level l = null);

        /// <summary>
        /// Takes the list by value, unlike AddFace, so it can add to the caller's list but cannot
        /// replace it.
        /// </summary>
        void AddFaceSingle(Document doc, FamilySymbol fs, List<InsertedElement> insertedElements, bool ceilingBottomFace, Document document, XYZ p, XYZ p1, int x, int y, Level l = null, FilteredElementCollector fc = null);

        void AddNone(Document doc, XYZ[,] coords, FamilySymbol fs, ref List<InsertedElement> insertedElements, Level l);

        /// <summary>
        /// The only single-placement method that returns the InsertedElement instead of adding it
        /// to a list.
        /// </summary>
        InsertedElement AddNoneSingle(Document doc, XYZ p, FamilySymbol fs, int x, int y, Level l);

        void AddCeilingSingle(Document doc, FamilySymbol fs, List<InsertedElement> insertedElements, bool ceilingBottomFace, Document document, XYZ p, XYZ p1, int x, int y, Level l = null, Outline outLine = null);

        void AddFloorSingle(Document doc, FamilySymbol fs, List<InsertedElement> insertedElements, bool ceilingBottomFace, Document document, XYZ p, XYZ p1, int x, int y, Level l = null, Outline outLine = null);

        void AddRoofSingle(Document doc, FamilySymbol fs, List<InsertedElement> insertedElements, bool ceilingBottomFace, Document document, XYZ p, XYZ p1, int x, int y, Level l = null, Outline outLine = null);

        /// <summary>
        /// Also takes the host wall and the spatial element's midpoint; Level and Outline are
        /// optional.
        /// </summary>
        void AddWallSingle(Document doc, FamilySymbol fs, List<InsertedElement> insertedElements, bool ceilingBottomFace, Document document, XYZ p, XYZ p1, int x, int y, Wall hostWall, XYZ spatialElementMidPoint, Level l = null, Outline outLine = null);
    }
}
