// Stand-in for the host's API (Revit), written from the add-in's calls: Creation.Application, the 2012 factory of geometry objects and parameter bindings.
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.Creation
{
    public class Application
    {
        internal Application() { }

        public XYZ NewXYZ(double x, double y, double z) { return new XYZ(x, y, z); }

        public Line NewLineBound(XYZ start, XYZ end) { return Line.CreateBound(start, end); }

        public Line NewLineUnbound(XYZ origin, XYZ direction) { return Line.CreateUnbound(origin, direction); }

        /// <summary>A bound line between the points, or the unbound line through them.</summary>
        public Line NewLine(XYZ start, XYZ end, bool bound)
        {
            return bound ? Line.CreateBound(start, end) : Line.CreateUnbound(start, end.Subtract(start));
        }

        /// <summary>The arc through the two ends and a point on it.</summary>
        public Arc NewArc(XYZ end0, XYZ end1, XYZ pointOnArc) { return Arc.Create(end0, end1, pointOnArc); }

        public Arc NewArc(Plane plane, double radius, double startAngle, double endAngle)
        {
            return Arc.Create(plane, radius, startAngle, endAngle);
        }

        public Arc NewArc(XYZ center, double radius, double startAngle, double endAngle, XYZ xAxis, XYZ yAxis)
        {
            return Arc.Create(center, radius, startAngle, endAngle, xAxis, yAxis);
        }

        public HermiteSpline NewHermiteSpline(IList<XYZ> controlPoints, bool periodic)
        {
            return HermiteSpline.Create(controlPoints, periodic);
        }

        public Plane NewPlane(XYZ normal, XYZ origin) { return new Plane(normal, origin); }

        public Plane NewPlane(XYZ xVec, XYZ yVec, XYZ origin) { return new Plane(xVec, yVec, origin); }

        public CurveArray NewCurveArray() { return new CurveArray(); }

        public Options NewGeometryOptions() { return new Options(); }

        public CategorySet NewCategorySet() { return new CategorySet(); }

        public InstanceBinding NewInstanceBinding(CategorySet categorySet) { return new InstanceBinding(categorySet); }

        public TypeBinding NewTypeBinding(CategorySet categorySet) { return new TypeBinding(categorySet); }
    }
}
