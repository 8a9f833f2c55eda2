/*
 * Collects what is needed to build a new wall that stands for one compound-structure layer of an
 * existing wall: the chosen wall type, the matching layer, the target curve, the source wall's
 * outer profile with its vertical offsets, and the source wall's writable instance and type
 * parameters. The constructor does the work in a fixed order: it matches newWallType against the
 * types CommandRunner.GetNewWallType gives per layer, then CalculateProfile reads the exterior
 * side face inside a sub-transaction that is rolled back, then SaveParameters takes a snapshot.
 * RestoreParameters is later called on a created wall to copy the snapshot back and apply the
 * computed base offset, top offset and height. The static helpers match faces by the end points of
 * the edges in their first edge loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsLC.ExplodeWall
{
    /// <summary>
    /// Holds per-wall data that is filled once in the constructor and read back through properties
    /// and RestoreParameters.
    /// </summary>
    public class NewWallInformation
    {
        //from wall
        private List<ParameterInformation> parameters;
        /// <summary>
        /// Writable parameters of the source wall's type, restored onto the new wall's type before
        /// the instance parameters.
        /// </summary>
        private List<ParameterInformation> parametersType;
        /// <summary>
        /// Vertical span of the profile, max Z minus min Z, written as the new wall's user height.
        /// </summary>
        private double unConnectedHeight;
        private CurveArray profile; //without openings
        private double profileZBaseOffset; //wall element offset + profile offset
        /// <summary>
        /// Measured from the top constraint level's elevation, or from the wall start Z when the
        /// top is unconnected.
        /// </summary>
        private double profileZTopOffset;//wall element offset + profile offset


        /// <summary>
        /// Stays null when the type has no compound structure or no layer yields newWallType.
        /// </summary>
        private CompoundStructureLayer wallCSL;

        /// <summary>
        /// Filled by CalculateProfile; RestoreParameters writes it to WALL_USER_HEIGHT_PARAM.
        /// </summary>
        public double UnConnectedHeight
        {
            get { return unConnectedHeight; }
            set { unConnectedHeight = value; }
        }

        /// <summary>
        /// Written to WALL_TOP_OFFSET by RestoreParameters for walls whose location curve is not
        /// cyclic.
        /// </summary>
        public double ProfileZTopOffset
        {
            get { return profileZTopOffset; }
            set { profileZTopOffset = value; }
        }

        /// <summary>
        /// Written to WALL_BASE_OFFSET by RestoreParameters for walls whose location curve is not
        /// cyclic.
        /// </summary>
        public double ProfileZBaseOffset
        {
            get { return profileZBaseOffset; }
            set { profileZBaseOffset = value; }
        }

        /// <summary>
        /// Either the curves of the longest edge loop of the exterior side face, or the joined
        /// four-curve version when that test succeeds.
        /// </summary>
        public CurveArray Profile
        {
            get { return profile; }
            set { profile = value; }
        }

        /// <summary>
        /// The layer whose generated wall type has the same Id as NewWallType; null if none
        /// matched.
        /// </summary>
        public CompoundStructureLayer WallCSL
        {
            get { return wallCSL; }
            set { wallCSL = value; }
        }

        //end from wall
        private WallInformation originalWall;
        /// <summary>
        /// The location curve for the new wall; IsArc and IsLine are fixed from the value given to
        /// the constructor, so setting Curve later does not change them.
        /// </summary>
        private Curve curve;
        private WallType newWallType;
        private bool isArc;
        private bool isLine;
        /// <summary>
        /// Only stored and exposed here; nothing in this class reads it.
        /// </summary>
        private bool wasConnected;
        public WallInformation OriginalWall
        {
            get { return originalWall; }
        }


        public Curve Curve
        {
            get { return curve; }
            set { curve = value; }
        }
        public WallType NewWallType
        {
            get { return newWallType; }
        }

        public bool IsArc
        {
            get { return isArc; }
        }
        public bool IsLine
        {
            get { return isLine; }
        }

        public bool WasConnected
        {
            get { return wasConnected; }
            set { wasConnected = value; }
        }

        /// <summary>
        /// SaveParameters runs after CalculateProfile, whose sub-transaction is rolled back, so the
        /// saved values come from the wall as it was before inserts were deleted and sweeps
        /// cleared.
        /// </summary>
        public NewWallInformation(WallType newWallType, WallInformation originalWall, Curve curve, CommandRunner commandRunner)
        {
            this.newWallType = newWallType;
            //get csl which depending on the wall type:
            CompoundStructure _fiCompoundStructure = originalWall.Wall.WallType.GetCompoundStructure();
            // A type with no compound structure skips the layer search and leaves wallCSL null.
            if (_fiCompoundStructure != null)
            {

                // The cleared structure is not written back to the type here; failures from
                // clearing are ignored.
                try
                {
                    _fiCompoundStructure.ClearWallSweeps(WallSweepType.Sweep);
                    _fiCompoundStructure.ClearWallSweeps(WallSweepType.Reveal);

                }
                catch
                { }

                IList<CompoundStructureLayer> compoundStructureLayers = _fiCompoundStructure.GetLayers();
                if (compoundStructureLayers != null)
                {
                    foreach (CompoundStructureLayer compoundStructureLayer in compoundStructureLayers)
                    {
                        // Layers whose material id does not resolve to a Material are skipped
                        // without a name being built.
                        Material material = ElementInfoCS.GetElement(originalWall.Wall.Document, compoundStructureLayer.MaterialId) as Material;
                        if (material != null)
                        {
                            // The name joins the material name, the width converted from internal
                            // units by MyUnit, and " mm"; for material "Brick" and a converted
                            // width of 110 it is "Brick 110 mm".
                            String _sNewwTypeName = material.Name + " " + MyUnit.CovertFromAPI(commandRunner.Document, UnitType.UT_Length, compoundStructureLayer.Width) + " mm";
                            WallType newWallType1;
                            newWallType1 = commandRunner.GetNewWallType(compoundStructureLayer, _sNewwTypeName);
                            if (newWallType1 == null)
                            {
                                // A null type ends the search over the remaining layers, so
                                // wallCSL stays null.
                                break;
                            }
                            // Matching is by ElementId, and the first matching layer wins when
                            // several layers give the same type.
                            if (newWallType.Id == newWallType1.Id)
                            {
                                wallCSL = compoundStructureLayer;
                                break;
                            }
                        }
                    }
                }
            }

            this.originalWall = originalWall;
            this.curve = curve;
            // Arc and Line are tested separately; any other curve kind leaves both flags false.
            if (curve is Arc)
            {
                isArc = true;
            }
            if (curve is Line)
            {
                isLine = true;
            }
            CalculateProfile(originalWall, commandRunner);
            SaveParameters(originalWall.Wall);
        }

        /// <summary>
        /// Reads the wall outline without inserts, sweeps or reveals by deleting them inside a
        /// sub-transaction, reading the exterior face, then rolling back; afterwards it derives the
        /// vertical offsets and height from the outline's Z range.
        /// </summary>
        public void CalculateProfile(WallInformation originalWall, CommandRunner commandRunner)
        {
            // With all four flags true the list takes openings, shadows, embedded walls and shared
            // embedded inserts, so the side face is read without their holes.
            IList<ElementId> FamilyInsertIds = originalWall.Wall.FindInserts(true, true, true, true);
            CurveArray cArrWall = new CurveArray();
            // Every change made inside this sub-transaction is temporary; both the normal path and
            // the catch roll it back.
            SubTransaction subTransaction1 = new SubTransaction(commandRunner.CommandData.Application.ActiveUIDocument.Document);
            subTransaction1.Start();
            try
            {
                foreach (ElementId id in FamilyInsertIds)
                {
                    Element elem = ElementInfoCS.GetElement(commandRunner.CommandData.Application.ActiveUIDocument.Document, id);
                    ElementInfoCS.DeleteElement(commandRunner.CommandData.Application.ActiveUIDocument.Document, elem);
                }
                try
                {
                    CompoundStructure _fiCompoundStructure = originalWall.WallType.GetCompoundStructure();
                    // Unlike the constructor, the cleared structure is written back to the type so
                    // the regenerated faces show no sweeps or reveals.
                    _fiCompoundStructure.ClearWallSweeps(WallSweepType.Reveal);
                    _fiCompoundStructure.ClearWallSweeps(WallSweepType.Sweep);
                    originalWall.WallType.SetCompoundStructure(_fiCompoundStructure);
                }
                catch
                { }

                // Regeneration makes the deletions and type change visible in the geometry before
                // the side faces are queried.
                commandRunner.CommandData.Application.ActiveUIDocument.Document.Regenerate();

                Element wallElement = ElementInfoCS.GetElement(commandRunner.CommandData.Application.ActiveUIDocument.Document, originalWall.Wall.Id);
                IList<Reference> sideFaceReferencesOut = HostObjectUtils.GetSideFaces(wallElement as Wall, ShellLayerType.Exterior);
                IList<Reference> sideFaceReferencesIn = HostObjectUtils.GetSideFaces(wallElement as Wall, ShellLayerType.Interior);

                // Only the first exterior side face is used for the outline.
                GeometryObject geomWallFacesOut = originalWall.Wall.GetGeometryObjectFromReference(sideFaceReferencesOut[0]);
                GeometryObject geomWallFacesIn = originalWall.Wall.GetGeometryObjectFromReference(sideFaceReferencesIn[0]);
                profile = new CurveArray();

                if (geomWallFacesOut is PlanarFace)
                {
                    PlanarFace upPf = geomWallFacesOut as PlanarFace;

                    if (upPf.EdgeLoops != null && !upPf.EdgeLoops.IsEmpty)
                    {
                        #region Use faces
                        //simplification for walls with openings!
                        EdgeArray arEdgesUp = MyGeometry.GetLongestEdgeLoop(upPf.EdgeLoops);
                        foreach (Edge e in arEdgesUp)

                        {
                            // Each edge curve goes both into profile and into cArrWall, which is
                            // the input for the rectangle test below.
                            profile.Append(e.AsCurve());
                            cArrWall.Append(e.AsCurve());
                        }
                        #endregion
                    }
                }
                else if (geomWallFacesOut is CylindricalFace)
                {
                    CylindricalFace upCf = geomWallFacesOut as CylindricalFace;

                    if (upCf.EdgeLoops != null && !upCf.EdgeLoops.IsEmpty)
                    {
                        #region Use faces
                        //simplification for walls with openings!
                        EdgeArray arEdgesUp = MyGeometry.GetLongestEdgeLoop(upCf.EdgeLoops);
                        foreach (Edge e in arEdgesUp)

                        {
                            profile.Append(e.AsCurve());
                            cArrWall.Append(e.AsCurve());
                        }
                        #endregion
                    }
                }
                // Rolling back puts the deleted inserts and the type's sweeps and reveals back;
                // the profile curves read before this are kept in the arrays.
                if (subTransaction1.GetStatus() == TransactionStatus.Started)
                {
                    subTransaction1.RollBack();
                }
                commandRunner.CommandData.Application.ActiveUIDocument.Document.Regenerate();
            }
            catch (Exception)
            {
                // Any failure, such as an empty side-face list, also rolls back, leaving profile
                // with whatever curves were appended before the failure.
                subTransaction1.RollBack();
                commandRunner.CommandData.Application.ActiveUIDocument.Document.Regenerate();
            }
            CurveArray rectangularCurveArr = new CurveArray();
            // When joining collinear segments gives exactly four curves, the joined set replaces
            // the raw edge loop.
            if (IsCurveArrayRectangleAndJoinSegments(ref cArrWall, commandRunner, out rectangularCurveArr))
            {
                profile = rectangularCurveArr;
            }
            profileZBaseOffset = FindSmallestZ(profile);
            // Example: wall start Z 0 and a profile from Z 1 to Z 11 give a base offset of 1.
            profileZBaseOffset = profileZBaseOffset - MyGeometry.GetEndPoint((originalWall.Wall.Location as LocationCurve).Curve, 0).Z;
            profileZTopOffset = FindBiggestZ(profile);

            //if the wall top is constrained to a level, then profileZTopOffset should start from this level
            Parameter topLevelParam = originalWall.Wall.get_Parameter(BuiltInParameter.WALL_HEIGHT_TYPE);
            ElementId topElementId = topLevelParam.AsElementId();
            if (topElementId != null)
            {
                Element levelElement = ElementInfoCS.GetElement(commandRunner.Document, topElementId);
                if (levelElement is Level)
                {
                    Level topLevel = levelElement as Level;
                    // Example: with a top level at elevation 8 and a profile top at Z 11, the top
                    // offset is 3.
                    profileZTopOffset -= topLevel.ProjectElevation;
                }
            }
            //if the wall top is unconnected, then profileZTopOffset should start from wallstart.Z
            if (topElementId.IntegerValue == -1)
            {
                // An invalid element id (-1) means no top level, so the offset is measured from
                // the wall start Z; with start Z 0 and top Z 11 it is 11.
                profileZTopOffset -= MyGeometry.GetEndPoint((originalWall.Wall.Location as LocationCurve).Curve, 0).Z;

            }

            // With the profile from Z 1 to Z 11 the height is 10, independent of the offset cases
            // above.
            unConnectedHeight = FindBiggestZ(profile) - FindSmallestZ(profile);
        }
        /// <summary>
        /// Keeps only the Line curves, joins touching segments that share a direction group by
        /// group, and reports true only when exactly four curves remain; the ref array itself is
        /// never reassigned.
        /// </summary>
        private bool IsCurveArrayRectangleAndJoinSegments(ref CurveArray posssibleCurveArray, CommandRunner commandRunner, out CurveArray rectangularCurveArr)
        {
            rectangularCurveArr = new CurveArray();
            // With two or fewer curves nothing is added, so the result is empty and the method
            // returns false.
            if (posssibleCurveArray != null && posssibleCurveArray.Size > 2)
            {
                #region Vertical walls:
                List<Line> continuosLines = new List<Line>();
                foreach (Curve curve in posssibleCurveArray)
                {
                    if (curve != null)
                    {
                        Line l = null;
                        try
                        {
                            // A cast from a non-line curve throws and is caught, so arcs and other
                            // curves are dropped from the test.
                            l = (Line)curve;
                        }
                        catch
                        {

                        }
                        if (l != null)
                        {
                            continuosLines.Add(l);
                        }
                    }
                }
                // Fewer than four lines cannot make four sides, so the output stays empty.
                if (continuosLines.Count >= 4)
                {
                    MyGeometry.ProceedLinesData plcd = new MyGeometry.ProceedLinesData(commandRunner.CommandData.Application.Application, continuosLines);
                    List<List<Curve>> contLinesCurve = plcd.GetLinesContinuos();

                    foreach (List<Curve> cvList in contLinesCurve)
                    {
                        Curve first = null;
                        foreach (Curve second in cvList)
                        {
                            if (first == null)
                            {
                                first = second;
                            }
                            else
                            {
                                // A join needs the end of the running curve to meet the start of
                                // the next one and their direction vectors to be almost equal.
                                if (MyGeometry.GetEndPoint(first, 1).IsAlmostEqualTo(MyGeometry.GetEndPoint(second, 0)))
                                {
                                    XYZ v_two = MyGeometry.GetVectorOfCurve(second);
                                    XYZ v_first = MyGeometry.GetVectorOfCurve(first);
                                    if (v_two != null && v_first != null && v_two.IsAlmostEqualTo(v_first))//if the curves have the same direction, then create 1 curve from them and proceed:
                                    {
                                        // The running curve grows from its own start to the next
                                        // curve's end, so three collinear pieces in a row collapse
                                        // into one line.
                                        first = commandRunner.CommandData.Application.Application.Create.NewLine(MyGeometry.GetEndPoint(first, 0), MyGeometry.GetEndPoint(second, 1),true);
                                    }
                                    else //if the curves dont have the same direction, do not join them in 1 curve, proceed with the first one and create second
                                    {
                                        rectangularCurveArr.Append(first);
                                        first = second;
                                    }
                                }
                                else//if the curves are not continuous, add the first and start to modify the second one
                                {
                                    rectangularCurveArr.Append(first);
                                    first = second;
                                }
                            }
                        }
                        // The last running curve of each group is flushed here, so every group
                        // adds at least one curve.
                        if (first != null)
                        {
                            rectangularCurveArr.Append(first);
                        }
                    }
                }
                #endregion      
            }
            // The count is over all groups together; a rectangle with its top split into two
            // collinear pieces (5 lines) joins to 4 and passes, while an L-shaped outline (6
            // corners) gives 6 and fails.
            if (rectangularCurveArr.Size == 4)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// When the longest loop of pf has more edges than that of pff, pf is replaced by pff; ties
        /// and null loops keep pf, and pff is never changed.
        /// </summary>
        private void PickOneFaceFromTwo(ref PlanarFace pf, ref PlanarFace pff)
        {
            if (pf != null && pff != null && pf.EdgeLoops != null && pff.EdgeLoops != null && pf.EdgeLoops.Size == pf.EdgeLoops.Size)
            {
                EdgeArray arEdgesUp = MyGeometry.GetLongestEdgeLoop(pf.EdgeLoops);
                EdgeArray arEdgesUpTwo = MyGeometry.GetLongestEdgeLoop(pff.EdgeLoops);

                if (arEdgesUp != null && arEdgesUpTwo != null && arEdgesUp.Size > arEdgesUpTwo.Size)
                {
                    pf = pff;
                }
            }
        }



        /// <summary>
        /// The cylindrical-face version of the same choice: pf ends as the face whose longest loop
        /// has fewer edges, ties keep pf.
        /// </summary>
        private void PickOneFaceFromTwo(ref CylindricalFace pf, ref CylindricalFace pff)
        {
            if (pf != null && pff != null && pf.EdgeLoops != null && pff.EdgeLoops != null && pf.EdgeLoops.Size == pf.EdgeLoops.Size)
            {
                EdgeArray arEdgesUp = MyGeometry.GetLongestEdgeLoop(pf.EdgeLoops);
                EdgeArray arEdgesUpTwo = MyGeometry.GetLongestEdgeLoop(pff.EdgeLoops);

                if (arEdgesUp != null && arEdgesUpTwo != null && arEdgesUp.Size > arEdgesUpTwo.Size)
                {
                    pf = pff;
                }
            }
        }
        /// <summary>
        /// Returns the lowest Z in the array; an empty array returns double.MaxValue.
        /// </summary>
        private double FindSmallestZ(CurveArray cArrWall)
        {
            double dSmallest = double.MaxValue;
            foreach (Curve curve in cArrWall)
            {
                // For non-cyclic curves only the two ends (normalized parameters 0 and 1) are
                // checked.
                if (!curve.IsCyclic)
                {
                    if (curve.Evaluate(0, true).Z < dSmallest)
                    {
                        dSmallest = curve.Evaluate(0, true).Z;
                    }
                    if (curve.Evaluate(1, true).Z < dSmallest)
                    {
                        dSmallest = curve.Evaluate(1, true).Z;
                    }
                }
                else
                {
                    // Cyclic curves are tessellated so that points between the ends also count.
                    IList<XYZ> xyz = curve.Tessellate();
                    foreach (XYZ v in xyz)
                    {
                        if (v.Z < dSmallest)
                        {
                            dSmallest = v.Z;
                        }
                    }

                }
            }
            return dSmallest;
        }

        /// <summary>
        /// Finds, in the element's geometry, the faces that match the given faces by edge end
        /// points, so the returned faces come from geometry computed with references.
        /// </summary>
        public static List<Face> GetFacesWithReferences(Element element, List<Face> faces, Options geometryOptions = null)
        {
            if (geometryOptions == null)
            {
                // Default options ask for references at fine detail without invisible objects;
                // options passed in are used as given.
                geometryOptions = element.Document.Application.Create.NewGeometryOptions();
                geometryOptions.IncludeNonVisibleObjects = false;
                geometryOptions.ComputeReferences = true;
                geometryOptions.DetailLevel = DetailLevels.Fine;
            }
            List<Face> foundFaces = new List<Face>();
            GeometryElement geomElement = element.get_Geometry(geometryOptions);
            GeometryObjectArray geomObjs = geomElement.Objects;
            foreach (GeometryObject geomObj in geomObjs)
            {
                if (geomObj is Solid)
                {
                    Solid solid = geomObj as Solid;
                    // Every input face is checked against every candidate, so a candidate matching
                    // several inputs is added once per match and the list may hold duplicates.
                    foreach (Face face in faces)
                    {
                        foreach (Face candidate in solid.Faces)
                        {
                            if (IsFacesEqual(face, candidate))
                            {
                                foundFaces.Add(candidate);
                            }
                        }
                    }
                }
                else if (geomObj is GeometryInstance)
                {
                    GeometryInstance geomInst = geomObj as GeometryInstance;
                    // Solids inside instances are read from the symbol geometry and compared in
                    // the same way as top-level solids.
                    GeometryElement transformed = geomInst.GetSymbolGeometry();
                    foreach (GeometryObject geomInstObj in transformed.Objects)
                    {
                        if (geomInstObj is Solid)
                        {
                            Solid solid = geomInstObj as Solid;
                            foreach (Face face in faces)
                            {
                                foreach (Face candidate in solid.Faces)
                                {
                                    if (IsFacesEqual(face, candidate))
                                    {
                                        foundFaces.Add(candidate);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return foundFaces;
        }

        /// <summary>
        /// Needs the same loop count and a non-empty first face, then compares only the first loop,
        /// edge by edge at the same index; edges past the first loop's size in the second loop are
        /// ignored.
        /// </summary>
        public static bool IsFacesEqual(Face face, Face f)
        {
            if (face.EdgeLoops != null && f.EdgeLoops != null && face.EdgeLoops.Size == f.EdgeLoops.Size && !face.EdgeLoops.IsEmpty)
            {
                EdgeArray firstEdges = face.EdgeLoops.get_Item(0);
                EdgeArray secondEdges = f.EdgeLoops.get_Item(0);
                // The index walks the first face's loop; a shorter second loop gives false.
                if (secondEdges.Size < firstEdges.Size)
                {
                    return false;
                }
                for (int i = 0; i < firstEdges.Size; i++)
                {
                    if (!IsCurvesEqual(firstEdges.get_Item(i).AsCurve(), secondEdges.get_Item(i).AsCurve()))
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Compares end points in order, so a reversed curve is not equal, and the shape between
        /// the ends is not checked.
        /// </summary>
        private static bool IsCurvesEqual(Curve curve, Curve curve_2)
        {
            if (MyGeometry.GetEndPoint(curve, 0).IsAlmostEqualTo(MyGeometry.GetEndPoint(curve_2, 0)) &&
                      MyGeometry.GetEndPoint(curve, 1).IsAlmostEqualTo(MyGeometry.GetEndPoint(curve_2, 1)))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Mirror of FindSmallestZ; an empty array returns double.MinValue.
        /// </summary>
        private double FindBiggestZ(CurveArray cArrWall)
        {
            double dBiggest = double.MinValue;
            foreach (Curve curve in cArrWall)
            {
                if (!curve.IsCyclic)
                {
                    if (curve.Evaluate(0, true).Z > dBiggest)
                    {
                        dBiggest = curve.Evaluate(0, true).Z;
                    }
                    if (curve.Evaluate(1, true).Z > dBiggest)
                    {
                        dBiggest = curve.Evaluate(1, true).Z;
                    }
                }
                else
                {
                    IList<XYZ> xyz = curve.Tessellate();
                    foreach (XYZ v in xyz)
                    {
                        if (v.Z > dBiggest)
                        {
                            dBiggest = v.Z;
                        }
                    }
                }
            }
            return dBiggest;
        }

        /// <summary>
        /// Only writable parameters are kept, since only those can be set again; the type list
        /// stays empty when the wall has no type.
        /// </summary>
        private void SaveParameters(Wall fi)
        {
            parameters = new List<ParameterInformation>();
            foreach (Parameter p in fi.Parameters)
            {
                if (!p.IsReadOnly)
                {
                    ParameterInformation saveP = new ParameterInformation(p);
                    parameters.Add(saveP);
                }
            }
            parametersType = new List<ParameterInformation>();
            if (fi.WallType != null)
            {
                foreach (Parameter p in fi.WallType.Parameters)
                {
                    if (!p.IsReadOnly)
                    {
                        ParameterInformation saveP = new ParameterInformation(p);
                        parametersType.Add(saveP);
                    }
                }
            }
        }

        /// <summary>
        /// Writes type parameters, then the top and base constraints, then every saved instance
        /// parameter, and finally the computed offsets and height so they override the copied
        /// values.
        /// </summary>
        public void RestoreParameters(Wall fi)
        {

            if (fi.WallType != null)
            {
                foreach (ParameterInformation info in parametersType)
                {
                    // Type parameters go onto the new wall's type, so they affect every wall that
                    // uses that type.
                    info.RestoreParameterType(fi.WallType);
                }
            }
            if (parameters != null)
            {
                try
                {
                    // Parameters are found by their label name, matched against the saved
                    // definition name; the two constraints are set first so that levels are in
                    // place before the other values, and any error is ignored.
                    String topOffset = LabelUtils.GetLabelFor(BuiltInParameter.WALL_HEIGHT_TYPE);
                    ParameterInformation paramTop = parameters.Find(x => x.definition.Name == topOffset);
                    if (paramTop != null)
                    {
                        paramTop.RestoreParameter(fi);
                    }
                    String bottomOffset = LabelUtils.GetLabelFor(BuiltInParameter.WALL_BASE_CONSTRAINT);
                    ParameterInformation paramBottom = parameters.Find(x => x.definition.Name == bottomOffset);
                    if (paramBottom != null)
                    {
                        paramBottom.RestoreParameter(fi);
                    }
                }
                catch
                {

                }
            }
            // This loop sets all saved parameters, including the two constraints again; the list
            // is always created in the constructor.
            foreach (ParameterInformation info in parameters)
            {
                info.RestoreParameter(fi);

            }

            // Walls on a cyclic location curve keep the copied offsets and height.
            if (!(fi.Location as LocationCurve).Curve.IsCyclic)
            {
                try
                {
                    Parameter basOffsetParameter = fi.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET);
                    if (basOffsetParameter != null && !basOffsetParameter.IsReadOnly)
                    {
                        // The base offset is the profile's lowest Z measured from the source
                        // wall's start Z.
                        basOffsetParameter.Set(profileZBaseOffset);
                    }
                    Parameter topOffsetParameter = fi.get_Parameter(BuiltInParameter.WALL_TOP_OFFSET);
                    if (topOffsetParameter != null && !topOffsetParameter.IsReadOnly)
                    {
                        // Set after the constraints so it is read against the restored top level,
                        // or against the wall start when the top is unconnected.
                        topOffsetParameter.Set(profileZTopOffset);
                    }

                    //change wall unconnected Height:
                    Parameter unconnectHeight = fi.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM);
                    // The read-only check skips the height when the wall does not allow it to be
                    // written.
                    if (unconnectHeight != null && !unconnectHeight.IsReadOnly)
                    {
                        // Height is the full vertical span of the source profile.
                        unconnectHeight.Set(unConnectedHeight);
                    }
                }
                catch
                {

                }
            }
        }
    }
}
