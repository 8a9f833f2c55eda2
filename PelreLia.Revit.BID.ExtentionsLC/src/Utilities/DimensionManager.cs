/*
 * Implements IDimensionManager for beam-like elements by forwarding each width or height read or
 * write to the matching Util helper. This lets the family-symbol utilities compare and resize
 * types through the interface alone.
 */
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.Utilities
{
    using PelreLia.Revit.BID.ExtentionsLC.InsertBeam;

    public class DimensionManager : IDimensionManager
    {
        public double GetWidthAPI(Element element)
        {
            return Util.GetBeamB(element);
        }

        public double GetHeightAPI(Element element)
        {
            return Util.GetBeamH(element);
        }

        public void SetWidthAPI(Element element, double valueAPI)
        {
            Util.SetBeamB(element, valueAPI);
        }

        public void SetHeightAPI(Element element, double valueAPI)
        {
            Util.SetBeamH(element, valueAPI);
        }
    }
}
