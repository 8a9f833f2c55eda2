/*
 * Places instances of a family symbol on the points of a virtual grid and records each one as an
 * InsertedElement carrying its 1-based X/Y grid index. AddFace and AddNone walk every non-null
 * point of the coordinate array. The Single methods handle one point each: ceilings, floors and
 * roofs go through a bounding-box search for the nearest host, and walls go through a choice of
 * face, reference plane or the wall itself. A failed placement is logged and swallowed, so that
 * point simply gets no entry in the list. RPlane and VectorToSpace are set from outside and change
 * how wall placement picks its host and face.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.InsertElements.VirtualGrid
{
    /// <summary>
    /// Places air terminals (or any family) on the points of a virtual grid, on the host their
    /// family needs: none, a ceiling, floor or roof above or below the point, a ceiling face, or
    /// the base wall (its room-side face, or the reference plane standing in for a linked wall).
    /// </summary>
    public class DiffuserInsertManager : IElementInsertion
    {
        public bool WallBased { get; set; }

        /// <summary>
        /// The horizontal direction from the base wall into the room or space.
        /// </summary>
        public XYZ VectorToSpace { get; set; }

        public Element Host { get; set; }

        /// <summary>
        /// When set, wall placements are hosted by this plane instead of the wall, and the
        /// wall-face lookup is skipped.
        /// </summary>
        public ReferencePlane RPlane { get; set; }

        public void AddFace(Document doc, XYZ[,] coords, FamilySymbol fs, ref List<InsertedElement> insertedElements, bool ceilingBottomFace, Level l = null)
        {
            for (int i = 0; i < coords.GetLength(0); i++)
                for (int j = 0; j < coords.GetLength(1); j++)
                    if (coords[i, j] != null)
                    {
                        // The probe point sits one internal unit (a foot) below the grid point,
                        // and it is what gets projected onto the ceiling face.
                        XYZ p1 = new XYZ(coords[i, j].X, coords[i, j].Y, coords[i, j].Z - 1);
                        // The narrowed collector is handed to AddFaceSingle so it searches only
                        // these ceilings instead of building a collector of every ceiling.
                        FilteredElementCollector fc = FilteredElementCollectorUtilities.GetFilteredElementCollectorByPoint(doc, p1, 2)
                            .OfCategory(BuiltInCategory.OST_Ceilings).WhereElementIsNotElementType();
                        // Indices are passed as i + 1 and j + 1 because PlacementGridUtilities
                        // subtracts 1 to get back to array positions; doc is passed both as the
                        // creation and the search document.
                        AddFaceSingle(doc, fs, insertedElements, ceilingBottomFace, doc, coords[i, j], p1, i + 1, j + 1, l, fc);
                    }
        }

        /// <summary>
        /// Places the instance on the bottom (or top) face of the first ceiling found that lies
        /// over the point; nothing is placed when there is none.
        /// </summary>
        public void AddFaceSingle(Document doc, FamilySymbol fs, List<InsertedElement> insertedElements, bool ceilingBottomFace, Document document, XYZ p, XYZ p1, int x, int y, Level l = null, FilteredElementCollector fc = null)
        {
            try
            {
                // With no collector given, every ceiling of document is scanned; document may
                // differ from doc, where the instance is created.
                if (fc == null)
                    fc = new FilteredElementCollector(document).OfCategory(BuiltInCategory.OST_Ceilings).WhereElementIsNotElementType();

                foreach (Element ceiling in fc)
                {
                    HostObject hostObject = ceiling as HostObject;
                    // IsOver compares only X and Y, so a ceiling at any height qualifies, and the
                    // first match in collector order is used rather than the nearest.
                    if (hostObject == null || !IsOver(ceiling, p1))
                        continue;

                    IList<Reference> faces = ceilingBottomFace ? HostObjectUtils.GetBottomFaces(hostObject) : HostObjectUtils.GetTopFaces(hostObject);
                    foreach (Reference reference in faces)
                    {
                        Face face = ceiling.GetGeometryObjectFromReference(reference) as Face;
                        // Project gives null when the point does not project inside the face; the
                        // next face is then tried.
                        IntersectionResult projection = face != null ? face.Project(p1) : null;
                        if (projection == null)
                            continue;

                        FamilyInstance fi = doc.Create.NewFamilyInstance(face, projection.XYZPoint, XYZ.BasisX, fs);
                        if (fi != null)
                        {
                            insertedElements.Add(new InsertedElement(fi, projection.XYZPoint, x, y));
                            // Returning after the first success keeps it to one instance per grid
                            // point.
                            return;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" AddFaceSingle  ", ex);
            }
        }

        public void AddNone(Document doc, XYZ[,] coords, FamilySymbol fs, ref List<InsertedElement> insertedElements, Level l)
        {
            for (int i = 0; i < coords.GetLength(0); i++)
                for (int j = 0; j < coords.GetLength(1); j++)
                    if (coords[i, j] != null)
                    {
                        InsertedElement insertedElement = AddNoneSingle(doc, coords[i, j], fs, i + 1, j + 1, l);
                        // Points that could not be placed return null and are left out of the
                        // list.
                        if (insertedElement != null)
                            insertedElements.Add(insertedElement);
                    }
        }

        /// <summary>
        /// Places an unhosted instance at the point, on the level when one is given; null when
        /// it cannot be placed.
        /// </summary>
        public InsertedElement AddNoneSingle(Document doc, XYZ p, FamilySymbol fs, int x, int y, Level l)
        {
            try
            {
                FamilyInstance fi = l != null
                    ? doc.Create.NewFamilyInstance(p, fs, l, StructuralType.NonStructural)
                    : doc.Create.NewFamilyInstance(p, fs, StructuralType.NonStructural);
                if (fi != null)
                    return new InsertedElement(fi, p, x, y);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" AddNoneSingle  ", ex);
            }
            return null;
        }

        public void AddCeilingSingle(Document doc, FamilySymbol fs, List<InsertedElement> insertedElements, bool ceilingBottomFace, Document document, XYZ p, XYZ p1, int x, int y, Level l = null, Outline outLine = null)
        {
            // The grid point p is not used; placement works from the probe point p1.
            AddHostedSingle(BuiltInCategory.OST_Ceilings, ceilingBottomFace, doc, fs, insertedElements, document, p1, x, y, l, outLine);
        }

        public void AddFloorSingle(Document doc, FamilySymbol fs, List<InsertedElement> insertedElements, bool ceilingBottomFace, Document document, XYZ p, XYZ p1, int x, int y, Level l = null, Outline outLine = null)
        {
            // Floors always pass false, so each floor is measured at its top (bounding box Max Z)
            // whatever ceilingBottomFace says.
            AddHostedSingle(BuiltInCategory.OST_Floors, false, doc, fs, insertedElements, document, p1, x, y, l, outLine);
        }

        public void AddRoofSingle(Document doc, FamilySymbol fs, List<InsertedElement> insertedElements, bool ceilingBottomFace, Document document, XYZ p, XYZ p1, int x, int y, Level l = null, Outline outLine = null)
        {
            AddHostedSingle(BuiltInCategory.OST_Roofs, ceilingBottomFace, doc, fs, insertedElements, document, p1, x, y, l, outLine);
        }

        /// <summary>
        /// Places the instance at the point on the wall: on the reference plane that stands in
        /// for a linked wall, on the wall's face toward the room for face-based families, or
        /// hosted by the wall.
        /// </summary>
        public void AddWallSingle(Document doc, FamilySymbol fs, List<InsertedElement> insertedElements, bool ceilingBottomFace, Document document, XYZ p, XYZ p1, int x, int y, Wall hostWall, XYZ spatialElementMidPoint, Level l = null, Outline outLine = null)
        {
            try
            {
                FamilyInstance fi = null;
                Face face = null;
                // The face lookup runs only when there is no reference plane, a wall is given and
                // the family is face-hosted.
                if (RPlane == null && hostWall != null && ElementInfoCS.GetFamilyHostingBehavior(fs) == FamilyHostingBehavior.Face)
                    face = GetWallFaceTowards(hostWall, spatialElementMidPoint);

                if (face != null)
                {
                    IntersectionResult projection = face.Project(p);
                    // If the point does not project onto the face, the unprojected point is used.
                    XYZ point = projection != null ? projection.XYZPoint : p;
                    // The reference direction is the wall orientation crossed with Z, a horizontal
                    // direction along the wall.
                    fi = doc.Create.NewFamilyInstance(face, point, hostWall.Orientation.CrossProduct(XYZ.BasisZ), fs);
                }
                else
                {
                    // The reference plane takes precedence over the wall, so a linked wall is
                    // never used as the host directly.
                    Element host = RPlane != null ? RPlane : hostWall;
                    fi = l != null
                        ? doc.Create.NewFamilyInstance(p, fs, host, l, StructuralType.NonStructural)
                        : doc.Create.NewFamilyInstance(p, fs, host, StructuralType.NonStructural);
                }

                if (fi != null)
                    insertedElements.Add(new InsertedElement(fi, p, x, y));
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" AddWallSingle  ", ex);
            }
        }

        /// <summary>
        /// Hosts the instance by the element of the category nearest above (bottom) or below
        /// (top) the point whose box covers the point, searched inside the outline when given.
        /// </summary>
        private void AddHostedSingle(BuiltInCategory category, bool bottom, Document doc, FamilySymbol fs, List<InsertedElement> insertedElements, Document document, XYZ p1, int x, int y, Level l, Outline outLine)
        {
            try
            {
                FilteredElementCollector fc = new FilteredElementCollector(document).OfCategory(category).WhereElementIsNotElementType();
                if (outLine != null)
                    fc = fc.WherePasses(new BoundingBoxIntersectsFilter(outLine));

                Element host = null;
                double hostZ = 0;
                foreach (Element element in fc)
                {
                    BoundingBoxXYZ boundingBox = element.get_BoundingBox(null);
                    if (boundingBox == null || !IsOver(element, p1))
                        continue;
                    double z = bottom ? boundingBox.Min.Z : boundingBox.Max.Z;
                    // The host is picked by absolute Z distance on either side of p1. For example,
                    // with p1.Z = 10 and hosts measured at 9 and 12, the distances are 1 and 2, so
                    // the host at 9 wins.
                    if (host == null || Math.Abs(z - p1.Z) < Math.Abs(hostZ - p1.Z))
                    {
                        host = element;
                        hostZ = z;
                    }
                }
                if (host == null)
                    return;

                // The instance is placed at the host's bounding-box Z, not at the probe height.
                XYZ point = new XYZ(p1.X, p1.Y, hostZ);
                FamilyInstance fi = l != null
                    ? doc.Create.NewFamilyInstance(point, fs, host, l, StructuralType.NonStructural)
                    : doc.Create.NewFamilyInstance(point, fs, host, StructuralType.NonStructural);
                if (fi != null)
                    insertedElements.Add(new InsertedElement(fi, point, x, y));
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" AddHostedSingle  ", ex);
            }
        }

        /// <summary>
        /// Edges count as inside, and Z is ignored, so only the plan footprint of the box matters.
        /// </summary>
        private static bool IsOver(Element element, XYZ point)
        {
            BoundingBoxXYZ boundingBox = element.get_BoundingBox(null);
            return boundingBox != null
                   && point.X >= boundingBox.Min.X && point.X <= boundingBox.Max.X
                   && point.Y >= boundingBox.Min.Y && point.Y <= boundingBox.Max.Y;
        }

        private Face GetWallFaceTowards(Wall wall, XYZ point)
        {
            // Interior side faces are tried before exterior ones; the first planar face whose
            // normal points toward the target is returned.
            foreach (ShellLayerType side in new[] { ShellLayerType.Interior, ShellLayerType.Exterior })
                foreach (Reference reference in HostObjectUtils.GetSideFaces(wall, side))
                {
                    PlanarFace face = wall.GetGeometryObjectFromReference(reference) as PlanarFace;
                    if (face == null)
                        continue;
                    // Without a point, the configured VectorToSpace is tested instead. For
                    // example, a normal (0,1,0) with toPoint (0,3,0) gives a dot product of 3 > 0,
                    // so that face is chosen.
                    XYZ toPoint = point != null ? point - face.Origin : VectorToSpace;
                    if (toPoint != null && face.Normal.DotProduct(toPoint) > 0)
                        return face;
                }
            // Null makes AddWallSingle fall back to hosting by the wall or reference plane.
            return null;
        }
    }
}
