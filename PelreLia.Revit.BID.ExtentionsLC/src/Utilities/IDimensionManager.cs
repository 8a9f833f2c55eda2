using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.Utilities
{
    /// <summary>
    /// Reads and writes the width and height of an element (a family type), in internal units.
    /// </summary>
    public interface IDimensionManager
    {
        double GetWidthAPI(Element element);
        double GetHeightAPI(Element element);
        void SetWidthAPI(Element element, double valueAPI);
        void SetHeightAPI(Element element, double valueAPI);
    }
}
