using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace PelreLia.Revit.BID.ExtentionsLC.InsertBeam
{
    /// <summary>
    /// Shifts a beam placed over an opening across the host wall, so that paired lintels sit side
    /// by side in the wall's thickness.
    /// </summary>
    class MoveBeam
    {
        /// <summary>
        /// Moves the beam by offset (feet) along the opening's facing direction, taken in plan;
        /// 0 leaves it centred over the opening. The caller's transaction must be open.
        /// </summary>
        public static void _MoveBeam(
                ExternalCommandData commandData,
                FamilyInstance element,
                FamilyInstance beam,
                double offset)
        {
            if (offset == 0)
                return;
            XYZ facing = element.FacingOrientation;
            XYZ direction = new XYZ(facing.X, facing.Y, 0);
            if (direction.IsZeroLength())
                return;
            PelreLia.Revit.BID.ExtentionsLC.Utilities.ElementTransformUtilities.MoveElement(beam, direction.Normalize() * offset, true);
        }
    }
}
