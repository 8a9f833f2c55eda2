/*
 * Declares an internal class whose only member is an empty parameterless constructor.
 */
namespace PelreLia.Revit.BID.ExtentionsLC.IFC
{
    class IfcStepLines
    {
        public IfcStepLines()
        {
        }
    }
}
