/*
 * Finds a check point for a radiator on the boundary of the room or space around a window. The
 * window-based overload gets that spatial element's boundary curves at the finish face and takes
 * the window's location, moved into the host model's coordinates when the window sits in a linked
 * model. It then finds the nearest boundary curve to that location. The result keeps the curve
 * point's plan position but the radiator's height.
 */
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.Calculate.Heating
{
    public partial class RadiatorParameters
    {
        public FamilyInstance GetInsertedRadiatorDataWindow(SpatialElement spatialElement, Element radiator)
        {
            XYZ checkPoint = null;
            XYZ lpRadiator = null;
            FamilyInstance window = null;
            string linkedInstanceUID = null;
            GetInsertedRadiatorData(spatialElement, radiator, ref checkPoint, ref lpRadiator, ref window, ref linkedInstanceUID);
            return window;
        }

        public void GetInsertedRadiatorData(SpatialElement spatialElement, Element radiator,
            ref XYZ checkPoint, ref XYZ lpRadiator, ref FamilyInstance wind, ref string linkedInstanceUID)
        {
            var schema = GetSchema(false);
            if (schema != null)
            {
                var options = new SpatialElementBoundaryOptions
                {
                    SpatialElementBoundaryLocation = SpatialElementBoundaryLocation.Finish
                };
                MEP.Utilities.SpatialElementUtilities.GetBoundaryCurveList(spatialElement, options);
            }
        }

        public void GetInsertedRadiatorData(Element window, Element radiator,
            ref XYZ checkPoint, ref XYZ lpRadiator)
        {
            var elementInfo = new Common.ElementInfoCS(window, null, true, LinkedDocumentInformationData);
            var spatialElement = Common.ElementInfoCS.GetSpatialElement(elementInfo, false);
            // Finish makes the boundary curves follow the finish face of the bounding walls rather
            // than their centerline or core.
            var options = new SpatialElementBoundaryOptions
            {
                SpatialElementBoundaryLocation = SpatialElementBoundaryLocation.Finish
            };
            var listCurves = MEP.Utilities.SpatialElementUtilities.GetBoundaryCurveList(spatialElement, options);
            XYZ tempCheckPoint = null;
            lpRadiator = Common.MyGeometry.GetLocationPointPoint(radiator);
            // A non-null result means the window belongs to a linked model, so its location is
            // mapped through the link instance transform into host coordinates.
            var linkedDocumentInformation = Common.DocumentManager.GetLinkedDocument(LinkedDocumentInformationData, window);
            if (linkedDocumentInformation != null)
            {
                var locationPoint = Common.MyGeometry.GetLocationPointPoint(window);
                tempCheckPoint = linkedDocumentInformation.instance.GetTransform().OfPoint(locationPoint);
            }

            // Fallback when the window is not linked: its own location point is used unchanged.
            if (tempCheckPoint == null)
            {
                tempCheckPoint = Common.MyGeometry.GetLocationPointPoint(window);
            }

            XYZ curvePoint = null;
            // GetNearestCurve fills curvePoint through the ref argument from the curves nearest to
            // tempCheckPoint.
            Common.MyGeometry.GetNearestCurve(listCurves, tempCheckPoint, ref curvePoint);
            // Keeps X and Y from the curve point and Z from the radiator, e.g. curve point (10, 4,
            // 0) with radiator Z 0.3 gives (10, 4, 0.3).
            checkPoint = new XYZ(curvePoint.X, curvePoint.Y, lpRadiator.Z);
        }
    }
}
