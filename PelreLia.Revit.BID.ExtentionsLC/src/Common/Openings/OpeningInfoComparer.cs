/*
 * Compares a live Revit element with the stored extendedInfo of an OpeningInfo on three points:
 * dimensions, location point and host element. Each check returns true only when it finds a
 * difference. It returns false when the element, the OpeningInfo or its extendedInfo is null, and
 * when any exception is thrown.
 */
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Openings
{
    public static class OpeningInfoComparer
    {
        /// <summary>
        /// The width and height are read in API units from the element's own document. Each is
        /// compared with the stored values through the tolerance check in DoubleUtilities, and a
        /// mismatch in either one is enough to report a change.
        /// </summary>
        public static bool CheckDimensions(Autodesk.Revit.DB.Element linkedWindow, OpeningInfo openingInfo)
        {
            try
            {
                if (linkedWindow != null && openingInfo != null && openingInfo.extendedInfo != null)
                {
                    double width = 0;
                    double heigth = 0;
                    CommonOpening.GetDimensionsApiUnits(linkedWindow, ref width, ref heigth, linkedWindow.Document);
                    if (!PelreLia.Revit.BID.ExtentionsLC.Utilities.DoubleUtilities.IsDoublesEqual(openingInfo.extendedInfo.Width, width) ||
                        !PelreLia.Revit.BID.ExtentionsLC.Utilities.DoubleUtilities.IsDoublesEqual(openingInfo.extendedInfo.Heigth, heigth))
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

        public static bool CheckPosition(Autodesk.Revit.DB.Element opening, OpeningInfo openingInfo)
        {
            try
            {
                if (opening != null && openingInfo != null && openingInfo.extendedInfo != null)
                {
                    // IsAlmostEqualTo compares within Revit's default tolerance, so tiny floating
                    // drift is not reported as movement.
                    Autodesk.Revit.DB.XYZ point = MyGeometry.GetLocationPointPoint(opening);
                    if (!point.IsAlmostEqualTo(openingInfo.extendedInfo.Position.GetXYZ()))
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

        public static bool CheckHost(Autodesk.Revit.DB.Element opening, OpeningInfo openingInfo)
        {
            try
            {
                if (opening != null && openingInfo != null && openingInfo.extendedInfo != null)
                {
                    // An element with no host data or no host element counts as unchanged. Only a
                    // host whose integer id differs from the stored HostId is reported.
                    var hostdata = ElementInfoCS.GetHostData(opening);
                    if (hostdata != null && hostdata.HostElement != null &&
                        hostdata.HostElement.Id.IntegerValue != openingInfo.extendedInfo.HostId)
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
    }
}
