/*
 * Places beam family instances above existing elements in the active document: one above a family
 * instance, offset by its height, and one above the midpoint of a curtain wall, offset by its
 * unconnected height and base offset. Both raise the point by the beam's height from Util.GetBeamH
 * and subtract the host level's elevation before calling NewFamilyInstance with that level.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace PelreLia.Revit.BID.ExtentionsLC.InsertBeam
{
    class CreateBeam
    {

        public static FamilyInstance _CreateBeam(ExternalCommandData commandData,FamilyInstance element,FamilySymbol optimalBeam)
        {
            double width = 0.0;
            double height = 0.0;

            Util.GetWidthAndHeight(element, ref width, ref height);

            LocationPoint lp =element.Location as LocationPoint;

            // Z is the instance point plus its height plus the beam height minus the level
            // elevation; for point Z 10, height 7, beam height 1 and level elevation 10 the result
            // is 8.
            XYZ xyz2 = new XYZ(lp.Point.X, lp.Point.Y, lp.Point.Z + height + Util.GetBeamH(optimalBeam)- element.Level.Elevation);

            return commandData.Application.ActiveUIDocument.Document.Create.NewFamilyInstance(xyz2, optimalBeam, element.Level, StructuralType.Beam);

        }

       public static FamilyInstance CreateCurtainBeam(ExternalCommandData commandData, Wall curtainWall, FamilySymbol optimalCurtainBeam)
        {
            double width = 0.0;
            double h0 = 0.0;
            double length = 0.0;

            width = curtainWall.Width;
            length = curtainWall.get_Parameter("Length").AsDouble();
            h0 = curtainWall.get_Parameter("Unconnected Height").AsDouble();
            double offset = curtainWall.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET).AsDouble();


            LocationCurve lc = curtainWall.Location as LocationCurve;
            Autodesk.Revit.DB.Line l = lc.Curve as Autodesk.Revit.DB.Line;
            // Straight walls use the line-midpoint helper; other curves are evaluated at
            // normalized parameter 0.5.
            XYZ middlepnt = l != null ? Common.MyGeometry._GetLineMiddle(l) : lc.Curve.Evaluate(0.5, true);

            // For midpoint Z 0, unconnected height 10, beam height 1, base offset 2 and level
            // elevation 0, the beam point's Z is 13.
            middlepnt = new XYZ(middlepnt.X, middlepnt.Y, middlepnt.Z + h0 + Util.GetBeamH(optimalCurtainBeam) + offset- curtainWall.Level.Elevation);

            return commandData.Application.ActiveUIDocument.Document.Create.NewFamilyInstance(middlepnt, optimalCurtainBeam, curtainWall.Level, StructuralType.Beam);
        }
    }

}
