// Stand-in for the host's API (Revit), written from the add-in's calls: CurveLoop (a chain of joined curves) and the energy model's Polyloop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class CurveLoop : IEnumerable<Curve>
    {
        internal const double JoinTolerance = 1e-6;
        private readonly List<Curve> curves = new List<Curve>();

        public CurveLoop() { }

        /// <summary>Throws when a curve does not start where the one before it ends.</summary>
        public static CurveLoop Create(IList<Curve> curves)
        {
            var loop = new CurveLoop();
            foreach (Curve curve in curves)
                loop.Append(curve);
            return loop;
        }

        /// <summary>The closed loop of lines through the corners in turn.</summary>
        internal static CurveLoop Polygon(params XYZ[] corners)
        {
            var loop = new CurveLoop();
            for (int i = 0; i < corners.Length; i++)
                loop.Append(Line.CreateBound(corners[i], corners[(i + 1) % corners.Length]));
            return loop;
        }

        /// <summary>The circle of that radius around centre in the plane of x and y, as two half arcs.</summary>
        internal static CurveLoop Circle(XYZ centre, double radius, XYZ x, XYZ y)
        {
            var loop = new CurveLoop();
            loop.Append(Arc.Create(centre, radius, 0.0, Math.PI, x, y));
            loop.Append(Arc.Create(centre, radius, Math.PI, 2.0 * Math.PI, x, y));
            return loop;
        }

        public void Append(Curve curve)
        {
            if (curve == null || !curve.IsBound)
                throw new ArgumentException("The curve is null or unbound.");
            if (curves.Count > 0 && !curves[curves.Count - 1].GetEndPoint(1).IsAlmostEqualTo(curve.GetEndPoint(0), JoinTolerance))
                throw new ArgumentException("The curve does not start at the end of the previous curve of the loop.");
            curves.Add(curve.Clone());
        }

        internal bool IsOpen()
        {
            return curves.Count == 0 || !curves[curves.Count - 1].GetEndPoint(1).IsAlmostEqualTo(curves[0].GetEndPoint(0), JoinTolerance);
        }

        public double GetExactLength() { return curves.Sum(c => c.Length); }

        /// <summary>Points along the loop (each curve's tessellation without its last point).</summary>
        internal List<XYZ> GetPolygon()
        {
            var points = new List<XYZ>();
            foreach (Curve curve in curves)
            {
                IList<XYZ> tessellated = curve.Tessellate();
                for (int i = 0; i < tessellated.Count - 1; i++)
                    points.Add(tessellated[i]);
            }
            if (IsOpen() && curves.Count > 0)
                points.Add(curves[curves.Count - 1].GetEndPoint(1));
            return points;
        }

        /// <summary>The loop's plane, its normal following the loop's turning sense (Newell's method); throws when the loop is not planar.</summary>
        public Plane GetPlane()
        {
            List<XYZ> points = GetPolygon();
            XYZ normal = NewellNormal(points);
            if (normal.GetLength() < 1e-12)
            {
                // straight chain or arc only: take the curves' own planes
                Arc arc = curves.OfType<Arc>().FirstOrDefault();
                if (arc == null)
                    throw new ArgumentException("The curve loop does not lie on a plane.");
                normal = arc.Normal;
            }
            normal = normal.Normalize();
            XYZ origin = points[0];
            if (points.Any(p => Math.Abs(p.Subtract(origin).DotProduct(normal)) > JoinTolerance))
                throw new ArgumentException("The curve loop does not lie on a plane.");
            XYZ xVec = curves[0].GetEndPoint(1).Subtract(curves[0].GetEndPoint(0));
            xVec = xVec.Subtract(normal.Multiply(xVec.DotProduct(normal)));
            if (xVec.GetLength() < 1e-12)
                return new Plane(normal, origin);
            return new Plane(xVec, normal.CrossProduct(xVec.Normalize()), origin);
        }

        internal static XYZ NewellNormal(IList<XYZ> points)
        {
            double x = 0, y = 0, z = 0;
            for (int i = 0; i < points.Count; i++)
            {
                XYZ a = points[i], b = points[(i + 1) % points.Count];
                x += (a.Y - b.Y) * (a.Z + b.Z);
                y += (a.Z - b.Z) * (a.X + b.X);
                z += (a.X - b.X) * (a.Y + b.Y);
            }
            return new XYZ(x, y, z);
        }

        /// <summary>True for a closed loop of four lines in the plane, at right angles to each other.</summary>
        public bool IsRectangular(Plane plane)
        {
            if (curves.Count != 4 || IsOpen() || curves.Any(c => !(c is Line)))
                return false;
            foreach (Curve curve in curves)
            {
                for (int end = 0; end < 2; end++)
                    if (Math.Abs(plane.SignedDistanceTo(curve.GetEndPoint(end))) > JoinTolerance)
                        return false;
            }
            for (int i = 0; i < 4; i++)
            {
                XYZ a = ((Line)curves[i]).Direction, b = ((Line)curves[(i + 1) % 4]).Direction;
                if (Math.Abs(a.DotProduct(b)) > 1e-9)
                    return false;
            }
            return true;
        }

        internal void Transform(Transform transform)
        {
            for (int i = 0; i < curves.Count; i++)
                curves[i] = curves[i].CreateTransformed(transform);
        }

        public IEnumerator<Curve> GetEnumerator() { return curves.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}

namespace Autodesk.Revit.DB.Analysis
{
    /// <summary>A closed polygon of an energy analysis surface or opening.</summary>
    public class Polyloop
    {
        private readonly List<XYZ> points;

        internal Polyloop(IEnumerable<XYZ> points) { this.points = new List<XYZ>(points); }

        public IList<XYZ> GetPoints() { return new List<XYZ>(points); }

        /// <summary>The area of the planar polygon (half the length of the sum of the cross products of its edges).</summary>
        public double ComputeArea()
        {
            XYZ sum = XYZ.Zero;
            for (int i = 0; i < points.Count; i++)
            {
                sum = sum + points[i].CrossProduct(points[(i + 1) % points.Count]);
            }
            return sum.GetLength() / 2.0;
        }
    }
}
