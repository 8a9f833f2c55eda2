/*
 * Rotates a beam family instance about a vertical axis so that it lines up with another element's
 * facing or a curtain wall's orientation. Both methods use the same angle rule. When the reference
 * X component is positive, the angle from the beam's facing to the reference is increased by π.
 * Otherwise the reference is turned into (x, −y, 0) and the angle to that vector is used. The axis
 * is a one-unit line pointing straight down from a pivot point, and
 * ElementTransformUtilities.RotateElement applies the rotation.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using PelreLia.Revit.BID.ExtentionsLC.Common;

namespace PelreLia.Revit.BID.ExtentionsLC.InsertBeam
{
    class RotateBeam
    {
        public static void _RotateBeam(
                ExternalCommandData commandData,
                FamilyInstance element, 
                FamilyInstance beam) {

                    // The pivot is the reference element's location point, not the beam's, so the
                    // element must be point-based.
                    LocationPoint elementLocationPoint = element.Location as LocationPoint;

                    Autodesk.Revit.DB.XYZ elementOrientation = element.FacingOrientation;
                    Autodesk.Revit.DB.XYZ beamOrientation = beam.FacingOrientation;

                    double rotationAngle = 0;

                    if (elementOrientation.X > 0)
                    {
                        // AngleTo gives an unsigned angle, so the rotation direction comes only
                        // from this rule. For example, a reference of (1,0,0) with a beam facing
                        // (1,0,0) gives 0 + π = π.
                        rotationAngle = beamOrientation.AngleTo(elementOrientation);
                        rotationAngle = rotationAngle + Math.PI;
                    }
                    else
                    {
                        // After the negation below this becomes (x, −y, 0), with Z dropped. For a
                        // reference of (0,1,0) the target is (0,−1,0), and for (−1,0,0) it stays
                        // (−1,0,0).
                        XYZ minus_elementOrientation = new XYZ(-elementOrientation.X, elementOrientation.Y, 0);
                        rotationAngle = beamOrientation.AngleTo(-minus_elementOrientation);
                    }
                    // Going down one unit from the pivot gives a vertical rotation axis.
                    Line axis = commandData.Application.Application.Create.NewLineBound(elementLocationPoint.Point, elementLocationPoint.Point - new XYZ(0, 0, 1));


                    PelreLia.Revit.BID.ExtentionsLC.Utilities.ElementTransformUtilities.RotateElement(
                            commandData.Application.ActiveUIDocument.Document,
                            beam.Id,
                            axis,
                            rotationAngle, true);
                }
        public static void RotateCurtainBeam(
                ExternalCommandData commandData,
                Wall curtainWall,               
                FamilyInstance beam) {
                    LocationPoint locationPoint = beam.Location as LocationPoint;
                    // The wall's location curve supplies the pivot; the beam's own location is not
                    // used for it.
                    LocationCurve beamLocationCurve = curtainWall.Location as LocationCurve;
                    Line beamCurveLocation = beamLocationCurve.Curve as Line;
                    // The pivot is the midpoint of the wall's location line; for a curved wall
                    // this cast yields null and the midpoint of the curve is used instead.
                    XYZ beamMiddlePoint = beamCurveLocation != null
                        ? MyGeometry._GetLineMiddle(beamCurveLocation)
                        : beamLocationCurve.Curve.Evaluate(0.5, true);
                    double rotationAngle = 0;
                    // Same angle rule as _RotateBeam, with the wall's Orientation as the
                    // reference.
                    if (curtainWall.Orientation.X > 0)
                    {
                        rotationAngle = beam.FacingOrientation.AngleTo(curtainWall.Orientation);
                        rotationAngle = rotationAngle + Math.PI;
                    }
                    else
                    {
                        XYZ minusWallOrientation = new XYZ(-curtainWall.Orientation.X, curtainWall.Orientation.Y, 0);
                        rotationAngle = beam.FacingOrientation.AngleTo(-minusWallOrientation);
                    }
                    Line axis = commandData.Application.Application.Create.NewLineBound(beamMiddlePoint, beamMiddlePoint - new XYZ(0, 0, 1));
                    PelreLia.Revit.BID.ExtentionsLC.Utilities.ElementTransformUtilities.RotateElement(
                            commandData.Application.ActiveUIDocument.Document,
                            beam.Id,                            
                            axis,
                            rotationAngle, true);
                }     
    }
}
