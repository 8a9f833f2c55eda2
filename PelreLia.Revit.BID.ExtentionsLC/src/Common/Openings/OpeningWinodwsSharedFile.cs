/*
 * Plans and places wall-hosted openings for window or door elements that sit either in a linked
 * model or in the current document. FindNewNeededOpeningsInCurrentDoc finds walls that meet each
 * element's enlarged bounding outline and lack a suitable opening. For each one it returns a
 * planned OpeningInfo record with a fresh GUID and element id -1, without changing the model.
 * InsertOpening takes one planned record, picks or creates a family type of matching size, places
 * an instance on each qualifying wall, and replaces the planned record with one keyed by the new
 * instance's UniqueId. A null link list selects the local path in both methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using PelreLia.Revit.BID.ExtentionsLC.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Openings
{
    public class OpeningWinodwsSharedFile
    {

        #region Methods

        /// <summary>
        /// Places openings for one source element and returns the last instance that was created
        /// successfully, or null when none was. openingInfo comes in as the planned record and goes
        /// out as the record of the last placed instance. lastSymbol is passed by ref to
        /// CreateNewType so type naming can continue across calls. All changes go into one "Insert
        /// Opening" transaction that is committed even when an exception is caught below.
        /// </summary>
        public static FamilyInstance InsertOpening(Document currentDocument, List<LinkedDocumentInformation> LinkedDocumentInformationData,
            FamilySymbol openingFs, NewTypeNaming ntn, ref string lastSymbol, OpeningsProjectInfoPersistence openingsPersistance,
            Element linkedWindow, ref OpeningInfo openingInfo)
        {
            // Holds the most recent successful placement; a failed placement on a later wall
            // restores this value, so the result never loses an earlier success.
            FamilyInstance openingFamilyInstance = null;
            // Guards the removal of the planned record so it happens once per call, even when the
            // element crosses several walls and several instances are placed.
            bool plannedInfoRemoved = false;

            Transaction mainInsertOpeningTransaction = new Transaction(currentDocument, "Insert Opening");
            mainInsertOpeningTransaction.Start();

            try
            {
                // Passing null asks for the model bounding box. When it is null, neither branch
                // runs, the transaction commits empty and the method returns null.
                var bBox = linkedWindow.get_BoundingBox(null);


                if (bBox != null)
                {
                    #region Linked document
                    // A non-null list means the source element lives in a linked model, so its
                    // coordinates must be carried into host coordinates through each link
                    // instance's transform.
                    if (LinkedDocumentInformationData != null)
                    {
                        // One linked model can be placed several times, so the work below repeats
                        // for every link instance that GetLinkedDocumentEPP returns for this
                        // element.
                        var linkedDocumentInformationData = DocumentManager.GetLinkedDocumentEPP(LinkedDocumentInformationData,
                            linkedWindow);
                        foreach (var linkedDocumentInformation in linkedDocumentInformationData)
                        {
                            var locationPointPoint = linkedWindow.GetLocationPointPoint();
                            // The location point is read in the linked model's coordinates.
                            // OfPoint maps it into the current document so it can be projected
                            // onto host walls.
                            var transformedLocationPoint =
                                linkedDocumentInformation.instance.GetTransform().OfPoint(locationPointPoint);

                            var minTransformed = linkedDocumentInformation.instance.GetTransform().OfPoint(bBox.Min);
                            var maxTransformed = linkedDocumentInformation.instance.GetTransform().OfPoint(bBox.Max);

                            // Transformed corners can leave min above max on an axis. For example,
                            // a 180° turn about Z maps (1,2,0) and (3,4,3) to (-1,-2,0) and
                            // (-3,-4,3), so this call runs before the Outline is built from the
                            // two points.
                            BoundingBoxUtilities.FixBBoxMinMax(ref minTransformed, ref maxTransformed);

                            var facingOrientation = ((FamilyInstance)linkedWindow).FacingOrientation;
                            var outline = new Outline(minTransformed, maxTransformed);
                            // The outline is enlarged by ref using the reversed facing direction
                            // and the link instance. Both the wall search and the opening search
                            // below use the enlarged outline.
                            BoundingBoxUtilities.ExpandBBoxTwoTimes(ref outline, facingOrientation.Negate(), linkedDocumentInformation.instance);

                            var bbif = new BoundingBoxIntersectsFilter(outline);
                            var collector1 = new FilteredElementCollector(currentDocument);
                            // Collects wall instances, not wall types, whose bounding boxes touch
                            // the enlarged outline. These are the candidate hosts.
                            var intersectingElements = collector1.OfCategory(BuiltInCategory.OST_Walls).WhereElementIsNotElementType().WherePasses(bbif).Cast<Wall>().ToList();

                            var collector2 = new FilteredElementCollector(currentDocument);
                            // Openings already placed in the current document near the element.
                            // CheckIfExistsGoodOpening compares against this list so a wall that
                            // already has a suitable opening is skipped.
                            var existingOpenings = collector2.OfCategory(BuiltInCategory.OST_Windows).WherePasses(bbif).ToList();


                            // Both sizes start at 1 and are overwritten by ref by GetDimensions,
                            // which reads them from the element in its own document.
                            double widthInFeet = 1;
                            double heightInFeet = 1;
                            CommonOpening.GetDimensions(linkedWindow, ref widthInFeet, ref heightInFeet, linkedWindow.Document);
                            var isValidParameters = CommonOpening.HasValidBuiltinWidthAndHeigthParameters(linkedWindow);

                            // Narrows the bounding-box hits to walls that
                            // GetValidWallsForLinkedWindow accepts for this element and link
                            // instance; bounding-box contact alone is not enough.
                            intersectingElements = CommonOpening.GetValidWallsForLinkedWindow(intersectingElements, linkedDocumentInformation.instance, linkedWindow);

                            foreach (var element in intersectingElements)
                            {
                                if (CommonOpening.IsWallValid(element) && !CommonOpening.CheckIfExistsGoodOpening(linkedWindow, element, existingOpenings))
                                {

                                    FamilySymbol matchyFS = null;

                                    // Type choice runs in this order. A type whose dimensions are
                                    // not type parameters is used as given, because the instance
                                    // width and height are set later. A type whose size already
                                    // equals the element's is reused. Otherwise the family is
                                    // searched for a type with the measured width and height.
                                    if (!CommonOpening.IsDimensionsTypeParam(
                                        openingFs))
                                    {
                                        matchyFS = openingFs;
                                    }
                                    else if (CommonOpening.IsDimensionsEqual(openingFs,
                                        linkedWindow))
                                    {
                                        matchyFS = openingFs;
                                    }
                                    else
                                    {
                                        matchyFS = CommonOpening.FindFamilySymbolInFamily(openingFs.Family,
                                            widthInFeet, heightInFeet, currentDocument);
                                    }

                                    // When no matching type exists, CreateNewType builds one named
                                    // through ntn and lastSymbol and returns it by ref in
                                    // matchyFS. If that also yields null, this wall is skipped.
                                    if (matchyFS == null)
                                    {
                                        CommonOpening.CreateNewType(currentDocument, openingFs, ntn, ref lastSymbol, linkedWindow,
                                            widthInFeet, heightInFeet, ref matchyFS);
                                    }

                                    if (matchyFS != null)
                                    {
                                        var locationCurve = element.GetLocationCurve();

                                        // Projects the element's location onto the wall's location
                                        // curve to find where on the wall the opening belongs.
                                        var curveProjectionResult = locationCurve.Curve.Project(transformedLocationPoint);
                                        if (curveProjectionResult != null && curveProjectionResult.XYZPoint != null)
                                        {
                                            // The plan position comes from the wall and the
                                            // elevation from the element. For example, an element
                                            // at (10, 3, 4.5) over a wall curve along y = 0 at z =
                                            // 0 projects to (10, 0, 0), giving fixPoint (10, 0,
                                            // 4.5).
                                            var fixPoint = new XYZ(curveProjectionResult.XYZPoint.X, curveProjectionResult.XYZPoint.Y,
                                                            transformedLocationPoint.Z);

                                            // Cleared so that a failure in the block below leaves
                                            // null, which the check after the block turns back
                                            // into the earlier success.
                                            var previousOpeningInstance = openingFamilyInstance;
                                            openingFamilyInstance = null;
                                            try
                                            {
                                                // The sub-transaction wraps only the creation and
                                                // repositioning, inside the outer transaction. It is
                                                // committed whether or not creation threw.
                                                SubTransaction createNewTransaction = new SubTransaction(currentDocument);
                                                createNewTransaction.Start();
                                                try
                                                {
                                                    // Creates the opening hosted by the wall, on the
                                                    // wall's level, as a non-structural instance.
                                                    // Hosting ties the opening to this wall.
                                                    openingFamilyInstance = currentDocument.Create.NewFamilyInstance(fixPoint,
                                                    matchyFS,
                                                    element,
                                                    element.Level,
                                                    StructuralType.NonStructural);

                                                    try
                                                    {
                                                        openingFamilyInstance.MoveElement(XYZ.Zero);
                                                        ((openingFamilyInstance.Location as LocationPoint).Point) = fixPoint;
                                                    }
                                                    catch { }
                                                }
                                                catch { }

                                                // Committing here makes the new instance part of the
                                                // document before its facing and parameters are
                                                // adjusted below.
                                                createNewTransaction.Commit();



                                                if (openingFamilyInstance != null)
                                                {
                                                    #region Rotate
                                                    try
                                                    {
                                                        openingFamilyInstance.MoveElement(XYZ.Zero);
                                                        // Regenerate refreshes the model after the zero move
                                                        // so that FlipFacingIfNeeded reads the new
                                                        // instance's current state when comparing it to the
                                                        // wall.
                                                        currentDocument.Regenerate();

                                                        openingFamilyInstance.flipFacing();
                                                        openingFamilyInstance.flipFacing();

                                                        CommonOpening.FlipFacingIfNeeded(openingFamilyInstance, element);
                                                    }
                                                    catch { }
                                                    #endregion

                                                    // The width and height measured on the element are
                                                    // converted with the current document's length units
                                                    // before being written as instance parameters.
                                                    var widthInternal = MyUnit.CovertToAPI(widthInFeet, currentDocument, UnitType.UT_Length);

                                                    var heiInternal = MyUnit.CovertToAPI(heightInFeet, currentDocument, UnitType.UT_Length);

                                                    // The size is written to the instance parameters as
                                                    // well, so the opening matches the element's
                                                    // measured size whichever type was chosen.
                                                    ElementInfoCS.SetParameterValue(openingFamilyInstance, BuiltInParameter.GENERIC_WIDTH, widthInternal);
                                                    ElementInfoCS.SetParameterValue(openingFamilyInstance, BuiltInParameter.GENERIC_HEIGHT, heiInternal);

                                                    try
                                                    {
                                                        openingFamilyInstance.MoveElement(XYZ.Zero);
                                                    }
                                                    catch { }

                                                    #region Insert opening info into doc

                                                    // The planned record is replaced on the first placement
                                                    // only. The new one keeps the planned newOpeningUID and
                                                    // is keyed by the real instance's UniqueId.
                                                    if (!plannedInfoRemoved)
                                                    {
                                                        openingsPersistance.RemoveOpeningInfo(openingInfo);
                                                        plannedInfoRemoved = true;
                                                    }
                                                    // The new record links the opening, the source
                                                    // element, the link instance and the host wall by
                                                    // UniqueId and stores the real element id. It keeps
                                                    // newOpeningUID from the planned record. Each
                                                    // placement replaces openingInfo, so the caller
                                                    // receives the last one.
                                                    openingInfo = new OpeningInfo(openingFamilyInstance.UniqueId,
                                                                          linkedWindow.UniqueId, linkedDocumentInformation.instance.UniqueId, element.UniqueId, openingInfo.newOpeningUID,
                                                                                  openingFamilyInstance.Id.IntegerValue, true);
                                                    openingInfo.FillOpeningInfo(openingFamilyInstance);
                                                    // The record is stored under the new instance's
                                                    // UniqueId, so later lookups by opening UniqueId
                                                    // find it.
                                                    openingsPersistance.SetOpeningInfo(openingFamilyInstance.UniqueId, openingInfo);
                                                    #endregion
                                                }
                                            }
                                            catch { }
                                            // Restores the last successful instance when this
                                            // wall's placement produced nothing.
                                            if (openingFamilyInstance == null)
                                            {
                                                openingFamilyInstance = previousOpeningInstance;
                                            }

                                        } //end projection
                                    } //end family symbol was found or created 
                                } //end wall and has no opening
                            } //end going through intersecting walls
                        } //on linked document window found

                        // Persists the records once after all link instances and walls are
                        // processed. An exception that reaches the outer catch skips this call.
                        openingsPersistance.Serialize(false);
                    }
                    #endregion
                    #region Local document
                    else
                    {                            
                        // A local element already uses the current document's coordinates, so its
                        // point and bounding box are used without a transform or a min/max fix.
                        var locationPointPoint = linkedWindow.GetLocationPointPoint();
                        var transformedLocationPoint = locationPointPoint;

                        var minTransformed = bBox.Min;
                        var maxTransformed = bBox.Max;

                        var facingOrientation = ((FamilyInstance)linkedWindow).FacingOrientation;
                        var outline = new Outline(minTransformed, maxTransformed);
                        // A null instance tells ExpandBBoxTwoTimes that no link transform applies.
                        BoundingBoxUtilities.ExpandBBoxTwoTimes(ref outline, facingOrientation.Negate(), null);

                        var bbif = new BoundingBoxIntersectsFilter(outline);
                        var collector1 = new FilteredElementCollector(currentDocument);
                        var intersectingWalls = collector1.OfCategory(BuiltInCategory.OST_Walls).WhereElementIsNotElementType().WherePasses(bbif).Cast<Wall>().ToList();
                        var collector2 = new FilteredElementCollector(currentDocument);
                        var existingOpenings = collector2.OfCategory(BuiltInCategory.OST_Windows).WherePasses(bbif).ToList();

                        // Local elements are filtered by GetValidWallsForLocalWindow, which takes
                        // no link instance.
                        intersectingWalls = CommonOpening.GetValidWallsForLocalWindow(intersectingWalls, linkedWindow);

                        var minTransformedMidPoint = bBox.GetBoundingBoxMidPoint();

                        var shootLineF = currentDocument.Application.Create.NewLineUnbound(minTransformedMidPoint, ((FamilyInstance)linkedWindow).FacingOrientation);

                        double widthInFeet = 1;
                        double heightInFeet = 1;
                        CommonOpening.GetDimensions(linkedWindow, ref widthInFeet, ref heightInFeet, linkedWindow.Document);

                        foreach (var element in intersectingWalls)
                        {
                            if (CommonOpening.IsWallValid(element))
                            {
                                if (!CommonOpening.CheckIfExistsGoodOpening(linkedWindow, 
                                    element, existingOpenings))
                                {
                                    FamilySymbol matchyFS = null;

                                    if (!CommonOpening.IsDimensionsTypeParam(openingFs))
                                    {
                                        matchyFS = openingFs;
                                    }
                                    else if (CommonOpening.IsDimensionsEqual(openingFs,
                                           linkedWindow))
                                    {
                                        matchyFS = openingFs;
                                    }
                                    else
                                    {
                                        matchyFS = CommonOpening.FindFamilySymbolInFamily(openingFs.Family,
                                            widthInFeet, heightInFeet, currentDocument);
                                    }

                                    if (matchyFS == null)
                                    {
                                        CommonOpening.CreateNewType(currentDocument, openingFs, ntn, ref lastSymbol, linkedWindow,
                                            widthInFeet, heightInFeet, ref matchyFS);
                                    }

                                    if (matchyFS != null)
                                    {
                                        var locationCurve = element.GetLocationCurve();

                                        // The projection uses the untransformed location point,
                                        // because local coordinates are already host coordinates.
                                        var curveProjectionResult = locationCurve.Curve.Project(locationPointPoint);
                                        if (curveProjectionResult != null && curveProjectionResult.XYZPoint != null)
                                        {
                                            var fixPoint = new XYZ(curveProjectionResult.XYZPoint.X, curveProjectionResult.XYZPoint.Y,
                                                            locationPointPoint.Z);
                                            var previousOpeningInstance = openingFamilyInstance;
                                            openingFamilyInstance = null;
                                            try
                                            {
                                                SubTransaction createNewTransaction = new SubTransaction(currentDocument);
                                                createNewTransaction.Start();
                                                try
                                                {
                                                    openingFamilyInstance = currentDocument.Create.NewFamilyInstance(fixPoint,
                                                    matchyFS,
                                                    element,
                                                    element.Level,
                                                    StructuralType.NonStructural);
                                                    try
                                                    {
                                                        openingFamilyInstance.MoveElement(XYZ.Zero);
                                                        ((openingFamilyInstance.Location as LocationPoint).Point) = fixPoint;
                                                    }
                                                    catch { }
                                                }
                                                catch { }
                                                // As in the linked path, the sub-transaction commits
                                                // even when creation failed and
                                                // openingFamilyInstance stayed null.
                                                createNewTransaction.Commit();


                                                if (openingFamilyInstance != null)
                                                {
                                                    #region Rotate
                                                    try
                                                    {
                                                        openingFamilyInstance.MoveElement(XYZ.Zero);
                                                        currentDocument.Regenerate();

                                                        openingFamilyInstance.flipFacing();
                                                        openingFamilyInstance.flipFacing();

                                                        CommonOpening.FlipFacingIfNeeded(openingFamilyInstance, element);
                                                    }
                                                    catch { }
                                                    #endregion

                                                    var widthInternal = MyUnit.CovertToAPI(widthInFeet, currentDocument, UnitType.UT_Length);
                                                    var heiInternal = MyUnit.CovertToAPI(heightInFeet, currentDocument, UnitType.UT_Length);

                                                    ElementInfoCS.SetParameterValue(openingFamilyInstance, BuiltInParameter.GENERIC_WIDTH, widthInternal);
                                                    ElementInfoCS.SetParameterValue(openingFamilyInstance, BuiltInParameter.GENERIC_HEIGHT, heiInternal);

                                                    try
                                                    {
                                                        openingFamilyInstance.MoveElement(XYZ.Zero);
                                                    }
                                                    catch { }

                                                    #region Insert opening info into doc

                                                    if (!plannedInfoRemoved)
                                                    {
                                                        openingsPersistance.RemoveOpeningInfo(openingInfo);
                                                        plannedInfoRemoved = true;
                                                    }
                                                    // "-1" takes the place of the link instance
                                                    // UniqueId, which marks the record as coming from an
                                                    // element in the current document.
                                                    openingInfo = new OpeningInfo(openingFamilyInstance.UniqueId,
                                                                              linkedWindow.UniqueId, "-1", element.UniqueId, openingInfo.newOpeningUID,
                                                                              openingFamilyInstance.Id.IntegerValue, true);
                                                    openingInfo.FillOpeningInfo(openingFamilyInstance);
                                                    openingsPersistance.SetOpeningInfo(openingFamilyInstance.UniqueId, openingInfo);
                                                    #endregion
                                                }
                                            }

                                            catch { }
                                            if (openingFamilyInstance == null)
                                            {
                                                openingFamilyInstance = previousOpeningInstance;
                                            }

                                        } //end projection
                                    } //end family symbol was found or created 
                                } //end wall has no opening
                            } //end wall valid
                        } //end going through intersecting walls
                        // Runs only when the local wall loop completes without an exception
                        // reaching the outer catch.
                        openingsPersistance.Serialize(false);
                    }
                    #endregion
                }
            }
            catch (Exception e)
            {
                // Errors are only logged. The outer transaction is still committed below, so
                // instances and records created before the failure remain.
                DebugUtilities.WriteLine(e);
            }
            mainInsertOpeningTransaction.Commit();
            // Either null, when nothing was placed, or the last instance that placement produced.
            return openingFamilyInstance;
        }

        /// <summary>
        /// Returns one planned OpeningInfo per source element and wall pair that needs an opening,
        /// without changing the model. existingOpenings are the stored records. A pair is skipped
        /// when any stored record for the same source element still resolves to an element in the
        /// current document. A null link list selects the local search.
        /// </summary>
        public static List<OpeningInfo> FindNewNeededOpeningsInCurrentDoc(
            List<OpeningInfo> existingOpenings, Document currentDocument, List<LinkedDocumentInformation> LinkedDocumentInformationData,
            List<Element> allLinkedWindows)
        {
            // Collects the planned records from every source element. Errors in one element are
            // logged and do not stop the others.
            List<OpeningInfo> openingsFound = new List<OpeningInfo>();
            if (LinkedDocumentInformationData != null)
            {
                foreach (var linkedWindow in allLinkedWindows)
                {
                    try
                    {
                        var bBox = linkedWindow.get_BoundingBox(null);
                        if (bBox != null)
                        {
                            // Init runs once for every element that has a bounding box, before its
                            // walls are examined.
                            OpeningsProjectInfoPersistence.Init(currentDocument, true);

                            var linkedDocumentInformationData = DocumentManager.GetLinkedDocumentEPP(LinkedDocumentInformationData,
                                linkedWindow);
                            // Repeats for each placement of the linked model, so one linked
                            // element can yield records for several link instances.
                            foreach (var linkedDocumentInformation in linkedDocumentInformationData)
                            {
                                var locationPointPoint = linkedWindow.GetLocationPointPoint();
                                var transformedLocationPoint =
                                    linkedDocumentInformation.instance.GetTransform().OfPoint(locationPointPoint);

                                var minTransformed = linkedDocumentInformation.instance.GetTransform().OfPoint(bBox.Min);
                                var maxTransformed = linkedDocumentInformation.instance.GetTransform().OfPoint(bBox.Max);

                                // Fixes the corner order after the transform, as in InsertOpening,
                                // before the Outline is built.
                                BoundingBoxUtilities.FixBBoxMinMax(ref minTransformed, ref maxTransformed);

                                var facingOrientation = ((FamilyInstance)linkedWindow).FacingOrientation;
                                var outline = new Outline(minTransformed, maxTransformed);

                                // Door outlines are not enlarged. Only other categories get the
                                // expansion along the reversed facing direction, so doors match
                                // only walls that meet their own transformed box.
                                if (linkedWindow.Category.Id.IntegerValue != (int)BuiltInCategory.OST_Doors)
                                {
                                    BoundingBoxUtilities.ExpandBBoxTwoTimes(ref outline, facingOrientation.Negate(), linkedDocumentInformation.instance);
                                }

                                var bbif = new BoundingBoxIntersectsFilter(outline);
                                var collector1 = new FilteredElementCollector(currentDocument);
                                var intersectingElements = collector1.OfCategory(BuiltInCategory.OST_Walls).WhereElementIsNotElementType().WherePasses(bbif).Cast<Wall>().ToList();

                                // Keeps only walls that GetValidWallsForLinkedWindow accepts for
                                // this element and link instance.
                                intersectingElements = CommonOpening.GetValidWallsForLinkedWindow(intersectingElements, linkedDocumentInformation.instance, linkedWindow);

                                var collector2 = new FilteredElementCollector(currentDocument);
                                var existingOpeningsInPluginOpen = collector2.OfCategory(BuiltInCategory.OST_Windows).WherePasses(bbif).ToList();

                                double widthInFeet = 1;
                                double heightInFeet = 1;
                                CommonOpening.GetDimensions(linkedWindow, ref widthInFeet, ref heightInFeet, linkedWindow.Document);

                                foreach (var element in intersectingElements)
                                {
                                    if (CommonOpening.IsWallValid(element) && !CommonOpening.CheckIfExistsGoodOpening(linkedWindow, element, existingOpeningsInPluginOpen))
                                    {
                                        var locationCurve = element.GetLocationCurve();

                                        // A wall is planned only if the element's location can be
                                        // projected onto its location curve, which mirrors the
                                        // placement test in InsertOpening.
                                        var curveProjectionResult = locationCurve.Curve.Project(transformedLocationPoint);
                                        if (curveProjectionResult != null && curveProjectionResult.XYZPoint != null)
                                        {

                                            try
                                            {

                                                // Stays true unless a stored record for this element
                                                // points at an opening element that still exists.
                                                bool newOpeningInfo = true;                                               

                                                // Any stored record for the same source element is
                                                // enough to suppress planning if its opening still
                                                // resolves. Records whose openings were deleted do
                                                // not count, so deleted openings get planned again.
                                                if (existingOpenings.Any(x => x.formOpeningFromUID == linkedWindow.UniqueId))
                                                {
                                                    var matched = existingOpenings.FindAll(x => x.formOpeningFromUID == linkedWindow.UniqueId);
                                                    foreach (var info in matched)
                                                    {
                                                        // Looks the stored opening up by UniqueId in the
                                                        // current document. A null result means the record
                                                        // is stale.
                                                        var existingOpening = ElementInfoCS.GetElement(currentDocument, info.openingUID);
                                                        if (existingOpening != null)
                                                        {                                                         
                                                            newOpeningInfo = false;
                                                            break;
                                                        }
                                                    }
                                                    
                                                }
                                                else
                                                {
                                                    newOpeningInfo = true;
                                                }

                                                if (newOpeningInfo)
                                                {
                                                 
                                                   
                                                        // The new GUID fills both the opening UID and
                                                        // newOpeningUID. InsertOpening later replaces the
                                                        // opening UID with the real UniqueId and keeps
                                                        // newOpeningUID.
                                                        var newOpeningId = Guid.NewGuid();

                                                        var uid = newOpeningId.ToString();
                                                    // Records whether the source element has usable
                                                    // built-in width and height parameters, stored with
                                                    // the planned record.
                                                    var isValidParameters = CommonOpening.HasValidBuiltinWidthAndHeigthParameters(linkedWindow);
                                                    // Element id -1 marks the record as planned, with no
                                                    // instance yet. Records added here are not checked
                                                    // against each other, so an element crossing two
                                                    // walls yields two records with different GUIDs.
                                                    openingsFound.Add(new OpeningInfo(uid,
                                                                              linkedWindow.UniqueId,
                                                                              linkedDocumentInformation.instance.UniqueId, element.UniqueId, uid,
                                                                              -1, isValidParameters));
                                                  
                                                    
                                                }
                                                
                                            }
                                            catch { }

                                        } //end projection
                                    } //end wall and has no opening
                                } //end going through intersecting walls
                            } //end going through linked documents

                        }
                    }
                    catch (Exception e)
                    {
                        // A failure for one element is logged and the loop moves on to the next
                        // element.
                        DebugUtilities.WriteLine(e);
                    }
                }
            }

            #region Local document
            else
            {
                // The local search uses the element's coordinates directly and adds a ray test
                // that the linked search does not have.
                foreach (var linkedWindow in allLinkedWindows)
                {
                    try
                    {
                        var bBox = linkedWindow.get_BoundingBox(null);
                        if (bBox != null)
                        {
                            OpeningsProjectInfoPersistence.Init(currentDocument, true);

                            var locationPointPoint = linkedWindow.GetLocationPointPoint();
                            var transformedLocationPoint = locationPointPoint;

                            var minTransformed = bBox.Min;
                            var maxTransformed = bBox.Max;

                            var facingOrientation = ((FamilyInstance)linkedWindow).FacingOrientation;
                            var outline = new Outline(minTransformed, maxTransformed);
                            // Local outlines are always enlarged, including for doors, with a null
                            // instance because no transform applies.
                            BoundingBoxUtilities.ExpandBBoxTwoTimes(ref outline, facingOrientation.Negate(), null);

                            var bbif = new BoundingBoxIntersectsFilter(outline);
                            var collector1 = new FilteredElementCollector(currentDocument);
                            var intersectingWalls = collector1.OfCategory(BuiltInCategory.OST_Walls).WhereElementIsNotElementType().WherePasses(bbif).Cast<Wall>().ToList();

                            // Keeps only walls that GetValidWallsForLocalWindow accepts for this
                            // element.
                            intersectingWalls = CommonOpening.GetValidWallsForLocalWindow(intersectingWalls, linkedWindow);

                            var collector2 = new FilteredElementCollector(currentDocument);
                            var existingOpeningsInPluginOpen = collector2.OfCategory(BuiltInCategory.OST_Windows).WherePasses(bbif).ToList();


                            var minTransformedMidPoint = bBox.GetBoundingBoxMidPoint();

                            // An unbounded line through the bounding-box centre along the facing
                            // direction. It is used to test whether a wall actually lies in front
                            // of or behind the element.
                            var shootLineF = currentDocument.Application.Create.NewLineUnbound(minTransformedMidPoint,
                                ((FamilyInstance)linkedWindow).FacingOrientation);

                            double widthInFeet = 1;
                            double heightInFeet = 1;
                            CommonOpening.GetDimensions(linkedWindow, ref widthInFeet, ref heightInFeet, linkedWindow.Document);


                            foreach (var element in intersectingWalls)
                            {
                                if (CommonOpening.IsWallValid(element))
                                {
                                    if (minTransformedMidPoint != null)
                                    {
                                        // Walls that the facing line does not cross are skipped
                                        // even though their bounding boxes touched the outline.
                                        var inter = MyGeometry.FindIntersectionsMethod(shootLineF, element);
                                        if (inter.Count == 0)
                                        {
                                            continue;
                                        }
                                    }

                                    // Checks the walls that pass the ray test for an existing
                                    // suitable opening, as in the linked search.
                                    if (!CommonOpening.CheckIfExistsGoodOpening(linkedWindow, element, existingOpeningsInPluginOpen))
                                    {
                                        var locationCurve = element.GetLocationCurve();

                                        var curveProjectionResult = locationCurve.Curve.Project(locationPointPoint);
                                        if (curveProjectionResult != null && curveProjectionResult.XYZPoint != null)
                                        {

                                            try
                                            {
                                                bool newOpeningInfo = true;

                                                // Uses the same rule as the linked search: planning
                                                // is suppressed only by a stored record for this
                                                // element whose opening element still exists.
                                                if (existingOpenings.Any(x => x.formOpeningFromUID == linkedWindow.UniqueId))
                                                {
                                                    var matched = existingOpenings.FindAll(x => x.formOpeningFromUID == linkedWindow.UniqueId);
                                                    foreach (var info in matched)
                                                    {
                                                        var existingOpening = ElementInfoCS.GetElement(currentDocument, info.openingUID);
                                                        if (existingOpening != null)
                                                        {
                                                            newOpeningInfo = false;
                                                            break;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    newOpeningInfo = true;
                                                }

                                                if (newOpeningInfo)
                                                {
                                                 
                                                        var newOpeningId = Guid.NewGuid();

                                                        var uid = newOpeningId.ToString();
                                                    var isValidParameters = CommonOpening.HasValidBuiltinWidthAndHeigthParameters(linkedWindow);
                                                    // "-1" in the link-instance slot marks a local
                                                    // source element, matching the records InsertOpening
                                                    // writes for local placements.
                                                    openingsFound.Add(new OpeningInfo(uid,
                                                                            linkedWindow.UniqueId, "-1", element.UniqueId,
                                                                              uid, -1, isValidParameters));
                                                  
                                                    
                                                }
                                                

                                            }
                                            catch { }

                                        } //end projection
                                    } //end wall has no opening
                                } //end wall valid
                            } //end going through intersecting walls
                        } 
                   
                    }
                    catch (Exception e)
                    {
                        // Logs the failure and continues with the next local element.
                        DebugUtilities.WriteLine(e);
                    }
                }
            }
            #endregion
            // An empty list means no element needed a new opening, or none had a bounding box.
            return openingsFound;
        }

        #endregion
    }
}
