/*
 * Base logic for inserting elements: it orients family instances against a related element's curve
 * and settles extension end points. CorrectJustification and ChangeSEExtensionOption fix
 * justification and start/end extension choices for curves that run toward negative X or Y.
 * CorrectEndPoints then adds or removes the computed end points in a point list to match that
 * option. RotateFamilyInstance, FlipFamilyInstance and FlipFamilyInstanceWorkPlane turn, mirror or
 * work-plane-flip an instance using angle and Yes/No parameters named by HangersManager and read
 * through ElementInfo; a successful mirror also negates the deck slope through AfterFlip.
 * CorrectPoint, with a direction from GetLineVector, moves a point onto an element's planar face.
 * Most methods catch exceptions and either log them or end quietly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using StorageClasses = PelreLia.Revit.BID.ExtentionsLC.Common.StorageClasses;
using MyGeometry = PelreLia.Revit.BID.ExtentionsLC.Common.MyGeometry;
using ElementInfo = PelreLia.Revit.BID.ExtentionsLC.Common.ElementInfoCS;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using HangersManager = PelreLia.Revit.BID.ExtentionsLC.MEP.Common.HangersManager;
using ElementTransformUtilities = PelreLia.Revit.BID.ExtentionsLC.Utilities.ElementTransformUtilities;
using System.Data;
using MyUnit = PelreLia.Revit.BID.ExtentionsLC.Common.MyUnit;
namespace PelreLia.Revit.BID.ExtentionsLC.InsertElements.InsertElements
{
    public class ElementInserRules
    {
        public bool Modless;

        protected DataTable _relatedElements1;

        protected ExternalCommandData _commandData;
        protected bool _relatedElementsParametersChanged;

        /// <summary>
        /// Normalizes a curve to run toward positive X, or toward positive Y when both ends share
        /// X. For a reversed curve, Start and End justification swap and the extension option is
        /// mirrored, so both still name the same physical ends.
        /// </summary>
        protected void CorrectJustification(Curve oCurve, ref Justification _justification, ref SEExtensionOption optSE)
        {
            try
            {
                var startPoint = MyGeometry.GetEndPoint(oCurve, 0);
                var endPoint = MyGeometry.GetEndPoint(oCurve, 1);
                // Ends that share X and Y within 0.001 form a vertical line, whose plan direction
                // cannot be judged, so nothing changes.
                if (Math.Abs(startPoint.X - endPoint.X) < 0.001 
                    && Math.Abs(startPoint.Y - endPoint.Y) < 0.001)
                {
                    return;
                }
                // A justification other than Start or End needs only the extension option
                // mirrored; for example, a curve from (5,0,0) to (0,0,0) with optSE Start ends
                // with End.
                if (_justification != Justification.End && _justification != Justification.Start)
                {
                    // With equal X the Y order decides direction, so a line from (0,3) to (0,1)
                    // counts as reversed.
                    if (Math.Abs(startPoint.X - endPoint.X) < 0.001)
                    {
                        if (startPoint.Y > endPoint.Y)
                            ChangeSEExtensionOption(ref optSE);
                    }
                    else
                    {
                        if (startPoint.X > endPoint.X)
                        {
                            ChangeSEExtensionOption(ref optSE);
                        }
                    }
                }
                else
                {
                    if (Math.Abs(startPoint.X - endPoint.X) < 0.001)
                    {
                        if (startPoint.Y > endPoint.Y)
                        {
                            // Both ref values change together: Start justification on a curve from
                            // (5,0) to (0,0) becomes End, and optSE End becomes Start.
                            _justification = _justification == Justification.End ? Justification.Start : Justification.End;
                            ChangeSEExtensionOption(ref optSE);
                        }
                    }
                    else
                    {
                        if (startPoint.X > endPoint.X)
                        {
                            _justification = _justification == Justification.End ? Justification.Start : Justification.End;
                            ChangeSEExtensionOption(ref optSE);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utilities.DebugUtilities.WriteLine(" aaaa  ", ex);
            }
        }

        /// <summary>
        /// Swaps Start and End; any other value, such as StartEnd or None, passes through
        /// unchanged.
        /// </summary>
        private void ChangeSEExtensionOption(ref SEExtensionOption optSE)
        {
            try
            {
                if (optSE == SEExtensionOption.Start)
                {
                    optSE = SEExtensionOption.End;
                    return;
                }
                if (optSE == SEExtensionOption.End)
                {
                    optSE = SEExtensionOption.Start;
                    return;
                }
            }
            catch (Exception ex)
            {
                Utilities.DebugUtilities.WriteLine(" aaaa  ", ex);
            }
        }

        /// <summary>
        /// Makes the list hold a point at each calculated end exactly when opt extends that end.
        /// Start or StartEnd adds the start point if no point lies within 0.001 of it, while None
        /// or End removes every point that close; the end point works the same way with End or
        /// StartEnd. For example, opt End with [(0,0,0),(5,0,0)], start (0,0,0) and end (10,0,0)
        /// gives [(5,0,0),(10,0,0)].
        /// </summary>
        protected void CorrectEndPoints(ref List<XYZ> points, XYZ startCalculatedPoint, XYZ endCalculatedPoint, SEExtensionOption opt)
        {
            try
            {
                // With an adding option the loop stops after one pass; with a removing option the
                // second pass finds nothing left and breaks.
                while (true)
                {
                    // ToList copies the matches first, so removing them does not change the list
                    // while it is being enumerated.
                    var pointsFind = points.Where(item => item.DistanceTo(startCalculatedPoint) < 0.001).ToList();
                    if ((opt == SEExtensionOption.Start || opt == SEExtensionOption.StartEnd))
                    {
                        if (pointsFind.Count == 0)
                        {
                            points.Add(startCalculatedPoint);
                        }
                    }
                    if ((opt == SEExtensionOption.None || opt == SEExtensionOption.End) && pointsFind.Count > 0)
                    {
                        foreach (var point in pointsFind)
                        {
                            points.Remove(point);
                        }
                    }
                    else
                        break;
                }

                while (true)
                {
                    var pointsFind = points.Where(item => item.DistanceTo(endCalculatedPoint) < 0.001).ToList();
                    if ((opt == SEExtensionOption.End || opt == SEExtensionOption.StartEnd))
                    {
                        if (pointsFind.Count == 0)
                        {
                            points.Add(endCalculatedPoint);
                        }
                    }
                    if ((opt == SEExtensionOption.None || opt == SEExtensionOption.Start) && pointsFind.Count > 0)
                    {
                        foreach (var point in pointsFind)
                        {
                            points.Remove(point);
                        }
                    }
                    else
                        break;
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Turns the instance about a line through its location point so that its HandOrientation
        /// lines up with the plan direction of the related element's straight location curve. A
        /// curve that is not a Line, or a null instance, leaves it untouched.
        /// </summary>
        protected void RotateFamilyInstance(Element relatedElement, FamilyInstance familyInstance,
            bool proceedFamilyRotated)
        {
            try
            {
                if (familyInstance != null)
                {
                    var relElementCurve = MyGeometry.GetLocationCurveCurve(relatedElement) as Autodesk.Revit.DB.Line;
                    if (relElementCurve != null)
                    {
                        var relDirection = MyGeometry.GetVectorOfCurveByXY(relElementCurve);
                        var curveDirection = MyGeometry.GetFamilyInstanceCrossProduct(familyInstance);
                        // AngleOnPlaneTo measures from relDirection to HandOrientation around
                        // curveDirection and gives radians in [0, 2π).
                        double angleFound = relDirection.AngleOnPlaneTo(familyInstance.HandOrientation, curveDirection);
                        // This inner try falls back to the unadjusted angle when the parameter
                        // read fails, instead of stopping the rotation.
                        try
                        {
                            // When asked, the instance's own FamilyRotated angle is subtracted;
                            // for example, a found angle of π/2 with FamilyRotated π/6 leaves π/3.
                            if (proceedFamilyRotated)
                            {
                                var found = false;
                                var familyRotationParameter = ElementInfo.GetParameter_InstanceOrType(familyInstance, HangersManager.FamilyRotated_ParameterName, ref found);
                                if (familyRotationParameter != null && familyRotationParameter.StorageType == StorageType.Double && familyRotationParameter.Definition.ParameterType == ParameterType.Angle)
                                {
                                    angleFound = (angleFound - familyRotationParameter.AsDouble());

                                }
                            }
                        }
                        catch (Exception ex)
                        {
                        }
                        MyUnit.CovertFromAPI(DisplayUnitType.DUT_DEGREES_AND_MINUTES, angleFound);
                        // Angles of 0.001 radians or less count as already aligned, and the rotate
                        // call is skipped.
                        if (Math.Abs(angleFound) > 0.001)
                        {
                            // The axis is curveDirection reversed, the normal around which the
                            // angle was measured, placed through the instance's location point as
                            // an unbound line.
                            var axisOfRotation = curveDirection * -1;
                            var elementPoint = MyGeometry.GetLocationPointPoint(familyInstance);
                            var line = familyInstance.Document.Application.Create.NewLineUnbound(elementPoint, axisOfRotation);
                            ElementTransformUtilities.RotateElement(familyInstance, line, angleFound, true);
                        }

                    }
                }

            }
            catch (Exception ex)
            {
                Utilities.DebugUtilities.WriteLine(" aaaa  ", ex);
            }

        }

        /// <summary>
        /// Mirrors the instance when needed so that its connection sits on side "L" or "R". Side
        /// "A" is first resolved from connectedToRelatedDirection.
        /// </summary>
        protected void FlipFamilyInstance(Element relatedElement, FamilyInstance familyInstance,
            bool proceedFamilyRotated, string side, XYZ connectedToRelatedDirection)
        {
            try
            {
                var needFlip = false;

                // This is true when FamilyRotated is missing or zero; facing is then used both to
                // find left and right and to flip, and hand is used otherwise.
                var isHandFlip = FlipFacingOrHand(familyInstance);
                var isConnectionRotated = isConnectionRotatedPlus(familyInstance);
                var connectinonRotated = GetConectionRotatedAngle(familyInstance);
                if (side == "A")
                {
                    XYZ leftDirection, rightDirection;
                    GetLeftRightDirection(familyInstance, connectinonRotated, isHandFlip, out leftDirection, out rightDirection);
                    // Both directions stay zero when GetLeftRightDirection failed, so matching is
                    // skipped and side stays "A", which never flips.
                    if (!leftDirection.IsAlmostEqualTo(XYZ.Zero) && !rightDirection.IsAlmostEqualTo(XYZ.Zero))
                    {
                        if (leftDirection.IsAlmostEqualTo(connectedToRelatedDirection))
                        {
                            side = "L";
                        }
                        else if (rightDirection.IsAlmostEqualTo(connectedToRelatedDirection))
                        {
                            side = "R";
                        }
                    }
                }
                // For "L", a negative ConnectionRotated angle asks for a flip. Otherwise needFlip
                // follows the current flipped state, so an instance that is already mirrored is
                // mirrored back.
                if (side == "L")
                {
                    if (!isConnectionRotated)
                    {
                        if (connectinonRotated < 0)
                        {
                            needFlip = true;
                        }
                        else
                        {
                            needFlip = IsFlipped(familyInstance, isHandFlip);
                        }
                    }
                    else
                        needFlip = IsFlipped(familyInstance, isHandFlip);
                }
                // For "R", a positive ConnectionRotated angle asks for a flip; a zero, negative or
                // missing angle falls back to the current flipped state.
                if (side == "R")
                {
                    if (isConnectionRotated)
                    {
                        if (connectinonRotated > 0)
                        {
                            needFlip = true;
                        }
                        else
                        {
                            needFlip = IsFlipped(familyInstance, isHandFlip);
                        }
                    }
                    else
                        needFlip = IsFlipped(familyInstance, isHandFlip);
                }

                if (needFlip)
                {
                    // The facing/hand choice matches the one used for left and right. AfterFlip
                    // runs only when the API call reports that the flip happened.
                    if (isHandFlip)
                    {
                        if (familyInstance.CanFlipFacing)
                        {
                            var flipped = familyInstance.flipFacing();
                            if (flipped)
                            {
                                AfterFlip(familyInstance);
                            }
                        }
                    }
                    else
                    {
                        if (familyInstance.CanFlipHand)
                        {
                            var flipped = familyInstance.flipHand();
                            if (flipped)
                            {
                                AfterFlip(familyInstance);
                            }

                        }
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Sets IsWorkPlaneFlipped only when the instance allows it and the Yes/No parameter is on.
        /// It never clears an existing work-plane flip.
        /// </summary>
        protected void FlipFamilyInstanceWorkPlane(Element relatedElement, FamilyInstance familyInstance)
        {
            try
            {
                if (familyInstance != null)
                {
                    if (familyInstance.CanFlipWorkPlane && IsFlipWorkPlaneNeeded(familyInstance))
                    {
                        familyInstance.IsWorkPlaneFlipped = true;
                    }
                }
            }
            catch
            {

            }
        }

        private bool IsFlipWorkPlaneNeeded(FamilyInstance familyInstance)
        {
            try
            {
                var found = false;
                var flipParameter =
                    ElementInfo.GetParameter_InstanceOrType(familyInstance,
                        HangersManager.FlipWorkPlaneParameterName,
                        ref found);
                // The parameter counts only as an integer-stored Yes/No, where 1 means yes; a
                // value of 0, a missing parameter or another type returns false.
                if (flipParameter != null && flipParameter.StorageType == StorageType.Integer && flipParameter.Definition.ParameterType == ParameterType.YesNo)
                {
                    var parameterValue = flipParameter.AsInteger();
                    if (parameterValue == 1)
                    {
                        return true;
                    }
                }
            }
            catch
            {

            }
            return false;
        }
        /// <summary>
        /// Negates the deck slope parameter of a just-mirrored instance; for example, 0.05 becomes
        /// -0.05. A missing parameter or a failure leaves it unchanged.
        /// </summary>
        public static void AfterFlip(FamilyInstance familyInstance)
        {
            try
            {
                if (familyInstance != null)
                {
                    var deckSlopeParameter = ElementInfo.GetParameter(familyInstance,
                            HangersManager.DeckSlope_ParameterName);

                    if (deckSlopeParameter != null)
                    {
                        var ds = deckSlopeParameter.AsDouble();
                        ds = -ds;
                        deckSlopeParameter.Set(ds);
                    }

                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Returns false only for a Double Angle ConnectionRotated parameter below zero. A missing
        /// parameter, another type, zero, a positive value or a failed lookup all give true.
        /// </summary>
        private bool isConnectionRotatedPlus(FamilyInstance familyInstance)
        {
            try
            {
                var found = false;
                var connectionRotated =
                    ElementInfo.GetParameter_InstanceOrType(familyInstance,
                        HangersManager.ConnectionRotated_ParameterName,
                        ref found);
                if (connectionRotated != null && connectionRotated.StorageType == StorageType.Double && connectionRotated.Definition.ParameterType == ParameterType.Angle)
                {
                    var angle = connectionRotated.AsDouble();

                    if (angle < 0)
                    {
                        return false;

                    }

                }
            }
            catch
            {

            }
            return true;
        }
        /// <summary>
        /// Returns opposite vectors along FacingOrientation when flipFacing is true, and along
        /// HandOrientation otherwise; a flipped instance swaps which one is left. On failure both
        /// stay XYZ.Zero.
        /// </summary>
        private void GetLeftRightDirection(FamilyInstance familyInstance, double angleFound, bool flipFacing, out XYZ leftDirection, out XYZ rightDirection)
        {
            leftDirection = XYZ.Zero;
            rightDirection = XYZ.Zero;
            try
            {
                var isFlipped = IsFlipped(familyInstance, flipFacing);
                if (flipFacing)
                {
                    if (isFlipped)
                    {
                        leftDirection = familyInstance.FacingOrientation.Negate();
                        rightDirection = familyInstance.FacingOrientation;
                    }
                    else
                    {
                        // For an unflipped instance, left is FacingOrientation when facing is
                        // used, but the negated HandOrientation when hand is used.
                        leftDirection = familyInstance.FacingOrientation;
                        rightDirection = familyInstance.FacingOrientation.Negate();
                    }
                }
                else
                {
                    if (isFlipped)
                    {
                        leftDirection = familyInstance.HandOrientation;
                        rightDirection = familyInstance.HandOrientation.Negate();
                    }
                    else
                    {
                        leftDirection = familyInstance.HandOrientation.Negate();
                        rightDirection = familyInstance.HandOrientation;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reads FacingFlipped or HandFlipped to match the chosen axis; it returns false if the
        /// read throws.
        /// </summary>
        private bool IsFlipped(FamilyInstance familyInstance, bool flipFacing)
        {
            try
            {
                if (flipFacing)
                {
                    return familyInstance.FacingFlipped;
                }
                return familyInstance.HandFlipped;
            }
            catch
            {

            }
            return false;
        }

        /// <summary>
        /// Returns the ConnectionRotated angle in API units, or 0 when the parameter is missing or
        /// not a Double Angle. Unlike its neighbours it has no try block, so a lookup exception
        /// reaches the caller.
        /// </summary>
        public static double GetConectionRotatedAngle(FamilyInstance familyInstance)
        {
            var connectionRotated = 0.0;
            var found = false;
            var cr =
                ElementInfo.GetParameter_InstanceOrType(familyInstance,
                    HangersManager.ConnectionRotated_ParameterName,
                    ref found);
            if (cr != null && cr.StorageType == StorageType.Double && cr.Definition.ParameterType == ParameterType.Angle)
            {
                connectionRotated = cr.AsDouble();
            }
            return connectionRotated;
        }
        /// <summary>
        /// Defaults to true and turns false only when FamilyRotated is a Double Angle that
        /// DoubleUtilities.IsDoublesEqual judges different from 0.
        /// </summary>
        public static bool FlipFacingOrHand(FamilyInstance familyInstance)
        {
            var flipFacing = true;
            var found = false;
            var familyRotationParameter =
                ElementInfo.GetParameter_InstanceOrType(familyInstance,
                    HangersManager.FamilyRotated_ParameterName,
                    ref found);
            if (familyRotationParameter != null && familyRotationParameter.StorageType == StorageType.Double && familyRotationParameter.Definition.ParameterType == ParameterType.Angle)
            {
                var familyRotation = familyRotationParameter.AsDouble();

                if (!Utilities.DoubleUtilities.IsDoublesEqual(familyRotation, 0))
                {
                    flipFacing = false;
                }
            }
            return flipFacing;
        }
        /// <summary>
        /// Returns null for a curve that MyGeometry.IsHorizontal treats as horizontal, or on
        /// failure; CorrectPoint then uses the Z axis. Otherwise it applies GetCrossProduct twice
        /// with BasisZ. For the ordinary cross product this gives a vector perpendicular to the
        /// curve in its vertical plane, such as (1,0,-1) for a curve vector (1,0,1).
        /// </summary>
        protected XYZ GetLineVector(Curve curve, XYZ point)
        {
            try
            {
                if (!MyGeometry.IsHorizontal(curve))
                {
                    var vectorCurve = MyGeometry.GetVectorOfCurve(curve);
                    var crossProduct = MyGeometry.GetCrossProduct(vectorCurve, XYZ.BasisZ);
                    return MyGeometry.GetCrossProduct(vectorCurve, crossProduct);
                }
            }
            catch (Exception ex)
            {
                Utilities.DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }
        /// <summary>
        /// Shifts point by vectorOffset times offset and casts an unbound line through it along
        /// lineVector. It returns the lowest intersection with element, or the highest when top is
        /// true, if that hit lies on a planar face. In every other case, including failure, the
        /// original unshifted point comes back.
        /// </summary>
        protected XYZ CorrectPoint(XYZ point, Element element, XYZ vectorOffset, double offset, XYZ lineVector,
    bool top)
        {
            var result = point;
            try
            {
                var document = element.Document;
                if (lineVector == null)
                {
                    lineVector = new XYZ(0, 0, 1);
                }
                var newPoint = point + vectorOffset * offset;
                var line3d = document.Application.Create.NewLineUnbound(newPoint, lineVector);
                List<StorageClasses.PointAndElement> pointsElements = null;
                MyGeometry.FindIntersectionsMethod(line3d, element, ref pointsElements);
                // Sorting by Z makes First the lowest hit and Last the highest; hits at Z 1.0 and
                // 3.0 give 3.0 when top is true.
                var pointsZ = pointsElements.Select(item => new { item, Z = item.Point.Z }).OrderBy(a => a.Z).Select(a => new { Z = a.Z, item = a.item }).ToList();
                // An empty intersection list makes First throw, and the catch then returns the
                // original point.
                var retItem = pointsZ.First().item;
                if (top)
                {
                    retItem = pointsZ.Last().item;
                }
                // A hit whose AdditionalData is not a PlanarFace leaves result as the original
                // point, not the shifted one.
                var fac = retItem.AdditionalData as PlanarFace
                          ;
                if (fac != null)
                {
                    result = retItem.Point;
                }
            }
            catch (Exception ex)
            {
                Utilities.DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return result;
        }
    }
}
