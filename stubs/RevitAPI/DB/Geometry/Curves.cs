// Stand-in for the host's API (Revit), written from the add-in's calls: curves (Curve, Line, Arc, Ellipse, HermiteSpline) with real evaluation, projection and intersection.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum SetComparisonResult
    {
        LeftEmpty = 2,
        RightEmpty = 4,
        BothEmpty = 6,
        Disjoint = 8,
        Overlap = 16,
        Subset = 32,
        Superset = 64,
        Equal = 128
    }

    /// <summary>A curve over a raw parameter range; bound curves run from GetEndPoint(0) to GetEndPoint(1).</summary>
    public abstract class Curve : GeometryObject
    {
        internal const double Tolerance = 1e-9;
        private double start, end;
        private bool bound;

        internal Curve(double start, double end, bool bound)
        {
            this.start = start;
            this.end = end;
            this.bound = bound;
        }

        /// <summary>The point at the raw parameter.</summary>
        internal abstract XYZ PointAt(double parameter);

        /// <summary>The first derivative at the raw parameter.</summary>
        internal abstract XYZ TangentAt(double parameter);

        /// <summary>The raw parameter of the point of this curve's unbounded form nearest to the given point.</summary>
        internal abstract double ClosestParameter(XYZ point);

        internal abstract Curve Copy();

        internal abstract Curve Transformed(Transform transform);

        internal override GeometryObject TransformedBy(Transform transform) { return Transformed(transform); }

        public bool IsBound { get { return bound; } }

        public virtual bool IsCyclic { get { return false; } }

        /// <summary>
        /// This stub returns a new Reference to the curve on every read, unlike Revit, which gives
        /// null for a curve that was not taken from an element's geometry.
        /// </summary>
        public Reference Reference { get { return new Reference(this); } }

        internal double GetEndParameter(int index) { return index == 0 ? start : end; }

        public XYZ GetEndPoint(int index)
        {
            if (!bound)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The curve is unbound.");
            return PointAt(GetEndParameter(index));
        }

        public XYZ get_EndPoint(int index) { return GetEndPoint(index); }

        /// <summary>
        /// For bound curves other than lines and arcs, this sums the chords of the 48-segment
        /// tessellation. So an ellipse or spline comes out slightly shorter than the exact length
        /// Revit returns.
        /// </summary>
        public virtual double Length
        {
            get
            {
                if (!bound)
                    return double.PositiveInfinity;
                double length = 0;
                IList<XYZ> points = Tessellate();
                for (int i = 1; i < points.Count; i++)
                    length += points[i - 1].DistanceTo(points[i]);
                return length;
            }
        }

        public double ApproximateLength { get { return Length; } }

        public void MakeUnbound() { bound = false; }

        public Curve Clone() { return Copy(); }

        /// <summary>
        /// Revit's CreateTransformed and CreateReversed are both public, and CreateReversed works
        /// for every kind of curve. In this stub both are internal, and only Line and Arc override
        /// CreateReversed; other curves throw NotSupportedException.
        /// </summary>
        internal Curve CreateTransformed(Transform transform) { return Transformed(transform); }

        /// <summary>The same curve run the other way (lines and arcs).</summary>
        internal virtual Curve CreateReversed() { throw new NotSupportedException("Only lines and arcs can be reversed in the stand-in."); }

        public XYZ Evaluate(double parameter, bool normalized)
        {
            return PointAt(normalized ? ComputeRawParameter(parameter) : parameter);
        }

        internal double ComputeRawParameter(double normalizedParameter) { return start + (end - start) * normalizedParameter; }

        internal bool IsInside(double parameter)
        {
            if (!bound)
                return true;
            return parameter >= Math.Min(start, end) - Tolerance && parameter <= Math.Max(start, end) + Tolerance;
        }

        /// <summary>The raw parameter of the nearest point of this curve (clamped to its ends when bound).</summary>
        internal double NearestParameter(XYZ point)
        {
            double parameter = ClosestParameter(point);
            if (!bound || IsInside(parameter))
                return parameter;
            double d0 = PointAt(start).DistanceTo(point);
            double d1 = PointAt(end).DistanceTo(point);
            return d0 <= d1 ? start : end;
        }

        public IntersectionResult Project(XYZ point)
        {
            double parameter = NearestParameter(point);
            XYZ nearest = PointAt(parameter);
            return new IntersectionResult(nearest, parameter, nearest.DistanceTo(point));
        }

        public double Distance(XYZ point) { return Project(point).Distance; }

        /// <summary>Points along the curve; lines give their two ends.</summary>
        public virtual IList<XYZ> Tessellate()
        {
            // Every curve except a line gets a fixed 48 equal parameter steps (49 points), so a
            // half arc is split into steps of π/48 whatever its radius. Revit's tessellation
            // adapts to the curve's shape instead.
            int segments = 48;
            var points = new List<XYZ>(segments + 1);
            for (int i = 0; i <= segments; i++)
                points.Add(PointAt(start + (end - start) * i / segments));
            return points;
        }

        public SetComparisonResult Intersect(Curve curve)
        {
            IntersectionResultArray results;
            return Intersect(curve, out results);
        }

        public SetComparisonResult Intersect(Curve curve, out IntersectionResultArray resultArray)
        {
            resultArray = null;
            var results = new IntersectionResultArray();
            SetComparisonResult comparison = CurveIntersection.Compute(this, curve, results);
            if (results.Size > 0)
                resultArray = results;
            return comparison;
        }

        internal double StartParameter { get { return start; } }
        internal double EndParameter { get { return end; } }
    }

    public class Line : Curve
    {
        private readonly XYZ origin;
        private readonly XYZ direction;

        internal Line(XYZ origin, XYZ direction, double start, double end, bool bound)
            : base(start, end, bound)
        {
            this.origin = origin;
            this.direction = direction.Normalize();
        }

        public static Line CreateBound(XYZ endpoint1, XYZ endpoint2)
        {
            // This stub rejects only ends within 1e-6 of each other. Revit throws for any line
            // shorter than Application.ShortCurveTolerance, a far larger length, so short lines
            // that Revit refuses are accepted here.
            if (endpoint1.IsAlmostEqualTo(endpoint2, 1e-6))
                throw new ArgumentException("Curve length is too small for Revit's tolerance (as identified by Application.ShortCurveTolerance).");
            return new Line(endpoint1, endpoint2.Subtract(endpoint1), 0, endpoint1.DistanceTo(endpoint2), true);
        }

        public static Line CreateUnbound(XYZ origin, XYZ direction)
        {
            return new Line(origin, direction, 0, 0, false);
        }

        /// <summary>The start point of a bound line, the given origin of an unbound one.</summary>
        public XYZ Origin { get { return IsBound ? PointAt(StartParameter) : origin; } }

        public XYZ Direction { get { return direction; } }

        internal override XYZ PointAt(double parameter) { return origin.Add(direction.Multiply(parameter)); }

        internal override XYZ TangentAt(double parameter) { return direction; }

        internal override double ClosestParameter(XYZ point) { return point.Subtract(origin).DotProduct(direction); }

        internal override Curve Copy()
        {
            return new Line(origin, direction, StartParameter, EndParameter, IsBound);
        }

        internal override Curve Transformed(Transform transform)
        {
            return new Line(transform.OfPoint(origin), transform.OfVector(direction), StartParameter, EndParameter, IsBound);
        }

        internal override Curve CreateReversed() { return CreateBound(GetEndPoint(1), GetEndPoint(0)); }

        public override double Length
        {
            get { return IsBound ? Math.Abs(EndParameter - StartParameter) : double.PositiveInfinity; }
        }

        public override IList<XYZ> Tessellate()
        {
            return new List<XYZ> { GetEndPoint(0), GetEndPoint(1) };
        }
    }

    public class Arc : Curve
    {
        private readonly XYZ center;
        private readonly double radius;
        private readonly XYZ xDirection, yDirection;

        internal Arc(XYZ center, double radius, double startAngle, double endAngle, XYZ xAxis, XYZ yAxis, bool bound)
            : base(startAngle, endAngle, bound)
        {
            this.center = center;
            this.radius = radius;
            xDirection = xAxis.Normalize();
            // keep the axes orthonormal
            yDirection = yAxis.Subtract(xDirection.Multiply(yAxis.DotProduct(xDirection))).Normalize();
        }

        /// <summary>
        /// Revit rejects a non-positive radius, an end angle not greater than the start angle, and
        /// axes that are not perpendicular. This stub checks none of these; its constructor simply
        /// removes yAxis's component along xAxis.
        /// </summary>
        public static Arc Create(XYZ center, double radius, double startAngle, double endAngle, XYZ xAxis, XYZ yAxis)
        {
            return new Arc(center, radius, startAngle, endAngle, xAxis, yAxis, true);
        }

        public static Arc Create(Plane plane, double radius, double startAngle, double endAngle)
        {
            return Create(plane.Origin, radius, startAngle, endAngle, plane.XVec, plane.YVec);
        }

        /// <summary>The arc through the two ends and a point on it.</summary>
        public static Arc Create(XYZ end0, XYZ end1, XYZ pointOnArc)
        {
            XYZ a = end0.Subtract(pointOnArc), b = end1.Subtract(pointOnArc);
            XYZ normal = a.CrossProduct(b);
            if (normal.GetLength() < 1e-12)
                throw new ArgumentException("The points are collinear.");
            // circumcenter of the three points
            XYZ center = pointOnArc.Add(
                b.Multiply(a.DotProduct(a)).Subtract(a.Multiply(b.DotProduct(b))).CrossProduct(normal)
                    .Divide(2 * normal.DotProduct(normal)));
            double radius = center.DistanceTo(end0);
            XYZ n = normal.Normalize();
            XYZ xAxis = end0.Subtract(center).Normalize();
            // orient so that the arc runs from end0 through pointOnArc to end1 counterclockwise about n
            XYZ yAxis = n.CrossProduct(xAxis);
            double mid = AngleOf(pointOnArc, center, xAxis, yAxis);
            double endAngle = AngleOf(end1, center, xAxis, yAxis);
            if (mid > endAngle)
            {
                n = n.Negate();
                yAxis = yAxis.Negate();
                endAngle = AngleOf(end1, center, xAxis, yAxis);
            }
            return Create(center, radius, 0, endAngle, xAxis, yAxis);
        }

        private static double AngleOf(XYZ point, XYZ center, XYZ xAxis, XYZ yAxis)
        {
            XYZ v = point.Subtract(center);
            double angle = Math.Atan2(v.DotProduct(yAxis), v.DotProduct(xAxis));
            return angle < 0 ? angle + 2 * Math.PI : angle;
        }

        public XYZ Center { get { return center; } }
        public double Radius { get { return radius; } }
        public XYZ XDirection { get { return xDirection; } }
        public XYZ YDirection { get { return yDirection; } }
        public XYZ Normal { get { return xDirection.CrossProduct(yDirection); } }

        public override bool IsCyclic { get { return true; } }

        internal override XYZ PointAt(double parameter)
        {
            return center.Add(xDirection.Multiply(radius * Math.Cos(parameter))).Add(yDirection.Multiply(radius * Math.Sin(parameter)));
        }

        internal override XYZ TangentAt(double parameter)
        {
            return xDirection.Multiply(-radius * Math.Sin(parameter)).Add(yDirection.Multiply(radius * Math.Cos(parameter)));
        }

        internal override double ClosestParameter(XYZ point)
        {
            double angle = AngleOf(point, center, xDirection, yDirection);
            // bring the angle into the arc's range where possible
            while (angle < StartParameter - Tolerance)
                angle += 2 * Math.PI;
            if (IsBound && angle > EndParameter + Tolerance)
            {
                double below = angle - 2 * Math.PI;
                // outside the arc: the nearer end decides later; pick the angle nearer to the range
                if (StartParameter - below < angle - EndParameter)
                    angle = below;
            }
            return angle;
        }

        internal override Curve Copy() { return new Arc(center, radius, StartParameter, EndParameter, xDirection, yDirection, IsBound); }

        internal override Curve Transformed(Transform transform)
        {
            XYZ x = transform.OfVector(xDirection);
            return new Arc(transform.OfPoint(center), radius * x.GetLength(), StartParameter, EndParameter, x, transform.OfVector(yDirection), IsBound);
        }

        internal override Curve CreateReversed()
        {
            return new Arc(center, radius, -EndParameter, -StartParameter, xDirection, yDirection.Negate(), true);
        }

        public override double Length
        {
            get { return IsBound ? radius * Math.Abs(EndParameter - StartParameter) : 2 * Math.PI * radius; }
        }
    }

    public class Ellipse : Curve
    {
        private readonly XYZ center, xDirection, yDirection;
        private readonly double radiusX, radiusY;

        internal Ellipse(XYZ center, double radiusX, double radiusY, XYZ xDirection, XYZ yDirection, double start, double end, bool bound)
            : base(start, end, bound)
        {
            this.center = center;
            this.radiusX = radiusX;
            this.radiusY = radiusY;
            this.xDirection = xDirection.Normalize();
            this.yDirection = yDirection.Normalize();
        }

        public override bool IsCyclic { get { return true; } }

        internal override XYZ PointAt(double parameter)
        {
            return center.Add(xDirection.Multiply(radiusX * Math.Cos(parameter))).Add(yDirection.Multiply(radiusY * Math.Sin(parameter)));
        }

        internal override XYZ TangentAt(double parameter)
        {
            return xDirection.Multiply(-radiusX * Math.Sin(parameter)).Add(yDirection.Multiply(radiusY * Math.Cos(parameter)));
        }

        /// <summary>
        /// Revit projects onto an ellipse exactly, but this stub samples 65 parameters and then
        /// narrows around the best one. A point almost equally near two parts of the ellipse can
        /// therefore settle on the wrong part.
        /// </summary>
        internal override double ClosestParameter(XYZ point) { return CurveIntersection.ClosestBySampling(this, point); }

        internal override Curve Copy() { return new Ellipse(center, radiusX, radiusY, xDirection, yDirection, StartParameter, EndParameter, IsBound); }

        internal override Curve Transformed(Transform transform)
        {
            XYZ x = transform.OfVector(xDirection), y = transform.OfVector(yDirection);
            return new Ellipse(transform.OfPoint(center), radiusX * x.GetLength(), radiusY * y.GetLength(), x, y, StartParameter, EndParameter, IsBound);
        }
    }

    /// <summary>A cubic Hermite spline through its control points (parameter 0..1).</summary>
    public class HermiteSpline : Curve
    {
        // the control points, the first repeated at the end when periodic
        private readonly List<XYZ> controlPoints;
        private readonly List<XYZ> tangents;
        private readonly bool periodic;

        internal HermiteSpline(IList<XYZ> controlPoints, bool periodic)
            : base(0, 1, true)
        {
            this.controlPoints = new List<XYZ>(controlPoints);
            this.periodic = periodic;
            if (periodic && controlPoints.Count > 1)
                this.controlPoints.Add(controlPoints[0]);
            tangents = new List<XYZ>();
            int n = this.controlPoints.Count;
            for (int i = 0; i < n; i++)
            {
                XYZ previous = this.controlPoints[Math.Max(i - 1, 0)];
                XYZ next = this.controlPoints[Math.Min(i + 1, n - 1)];
                int span = Math.Min(i + 1, n - 1) - Math.Max(i - 1, 0);
                tangents.Add(span == 0 ? XYZ.Zero : next.Subtract(previous).Divide(span));
            }
        }

        public static HermiteSpline Create(IList<XYZ> controlPoints, bool periodic)
        {
            return new HermiteSpline(controlPoints, periodic);
        }

        public IList<XYZ> ControlPoints { get { return periodic ? controlPoints.Take(controlPoints.Count - 1).ToList() : new List<XYZ>(controlPoints); } }
        public bool IsPeriodic { get { return periodic; } }

        private void Locate(double parameter, out int segment, out double t)
        {
            int segments = Math.Max(controlPoints.Count - 1, 1);
            double s = Math.Max(0, Math.Min(1, parameter)) * segments;
            segment = Math.Min((int)Math.Floor(s), segments - 1);
            t = s - segment;
        }

        internal override XYZ PointAt(double parameter)
        {
            if (controlPoints.Count == 1)
                return controlPoints[0];
            int i;
            double t;
            Locate(parameter, out i, out t);
            double t2 = t * t, t3 = t2 * t;
            return controlPoints[i].Multiply(2 * t3 - 3 * t2 + 1)
                .Add(tangents[i].Multiply(t3 - 2 * t2 + t))
                .Add(controlPoints[i + 1].Multiply(-2 * t3 + 3 * t2))
                .Add(tangents[i + 1].Multiply(t3 - t2));
        }

        internal override XYZ TangentAt(double parameter)
        {
            if (controlPoints.Count == 1)
                return XYZ.Zero;
            int i;
            double t;
            Locate(parameter, out i, out t);
            double t2 = t * t;
            int segments = controlPoints.Count - 1;
            return controlPoints[i].Multiply(6 * t2 - 6 * t)
                .Add(tangents[i].Multiply(3 * t2 - 4 * t + 1))
                .Add(controlPoints[i + 1].Multiply(-6 * t2 + 6 * t))
                .Add(tangents[i + 1].Multiply(3 * t2 - 2 * t))
                .Multiply(segments);
        }

        internal override double ClosestParameter(XYZ point) { return CurveIntersection.ClosestBySampling(this, point); }

        internal override Curve Copy() { return new HermiteSpline(ControlPoints, periodic); }

        internal override Curve Transformed(Transform transform)
        {
            return new HermiteSpline(ControlPoints.Select(transform.OfPoint).ToList(), periodic);
        }
    }

    /// <summary>Curve/curve intersection: exact for lines and circular arcs, by tessellation otherwise.</summary>
    internal static class CurveIntersection
    {
        private const double Eps = 1e-9;

        internal static double ClosestBySampling(Curve curve, XYZ point)
        {
            double start = curve.StartParameter, end = curve.EndParameter;
            if (!curve.IsBound && curve.IsCyclic)
            {
                start = 0;
                end = 2 * Math.PI;
            }
            int samples = 64;
            double best = start, bestDistance = double.MaxValue;
            for (int i = 0; i <= samples; i++)
            {
                double p = start + (end - start) * i / samples;
                double d = curve.PointAt(p).DistanceTo(point);
                if (d < bestDistance)
                {
                    bestDistance = d;
                    best = p;
                }
            }
            // refine by bisection of the neighbourhood
            double step = (end - start) / samples;
            for (int k = 0; k < 40; k++)
            {
                step /= 2;
                foreach (double p in new[] { best - step, best + step })
                {
                    double d = curve.PointAt(p).DistanceTo(point);
                    if (d < bestDistance)
                    {
                        bestDistance = d;
                        best = p;
                    }
                }
            }
            return best;
        }

        internal static SetComparisonResult Compute(Curve a, Curve b, IntersectionResultArray results)
        {
            var la = a as Line;
            var lb = b as Line;
            if (la != null && lb != null)
                return LineLine(la, lb, results);
            var aa = a as Arc;
            var ab = b as Arc;
            if (la != null && ab != null)
                return LineArc(la, ab, results);
            if (aa != null && lb != null)
                return LineArc(lb, aa, results);
            if (aa != null && ab != null)
                return ArcArc(aa, ab, results);
            return Sampled(a, b, results);
        }

        private static void AddPoint(IntersectionResultArray results, Curve a, XYZ point)
        {
            foreach (IntersectionResult existing in results)
                if (existing.XYZPoint.IsAlmostEqualTo(point, 1e-6))
                    return;
            // Each result carries only the raw parameter on curve a and a distance of 0. Revit's
            // curve-curve results also give the parameters on both curves through UVPoint, which
            // stays unset here.
            results.Append(new IntersectionResult(point, a.NearestParameter(point), 0));
        }

        private static bool OnCurve(Curve curve, XYZ point)
        {
            return curve.Project(point).Distance < 1e-6;
        }

        private static SetComparisonResult LineLine(Line a, Line b, IntersectionResultArray results)
        {
            XYZ da = a.Direction, db = b.Direction;
            XYZ pa = a.IsBound ? a.GetEndPoint(0) : a.Origin;
            XYZ pb = b.IsBound ? b.GetEndPoint(0) : b.Origin;
            XYZ cross = da.CrossProduct(db);
            if (cross.GetLength() < 1e-9)
            {
                // parallel: collinear or disjoint
                XYZ offset = pb.Subtract(pa);
                if (offset.Subtract(da.Multiply(offset.DotProduct(da))).GetLength() > 1e-6)
                    return SetComparisonResult.Disjoint;
                return Collinear(a, b, results);
            }
            XYZ w = pb.Subtract(pa);
            if (Math.Abs(w.DotProduct(cross)) > 1e-6 * cross.GetLength())
                return SetComparisonResult.Disjoint; // skew lines
            double t = w.CrossProduct(db).DotProduct(cross) / cross.DotProduct(cross);
            XYZ point = pa.Add(da.Multiply(t));
            if (!OnCurve(a, point) || !OnCurve(b, point))
                return SetComparisonResult.Disjoint;
            AddPoint(results, a, point);
            return SetComparisonResult.Overlap;
        }

        private static SetComparisonResult Collinear(Line a, Line b, IntersectionResultArray results)
        {
            if (!a.IsBound && !b.IsBound)
                return SetComparisonResult.Equal;
            if (!a.IsBound)
                return SetComparisonResult.Superset;
            if (!b.IsBound)
                return SetComparisonResult.Subset;
            XYZ dir = a.Direction, origin = a.GetEndPoint(0);
            double a0 = 0, a1 = a.Length;
            double b0 = b.GetEndPoint(0).Subtract(origin).DotProduct(dir);
            double b1 = b.GetEndPoint(1).Subtract(origin).DotProduct(dir);
            if (b0 > b1)
            {
                double swap = b0;
                b0 = b1;
                b1 = swap;
            }
            double lo = Math.Max(a0, b0), hi = Math.Min(a1, b1);
            const double tol = 1e-6;
            if (lo > hi + tol)
                return SetComparisonResult.Disjoint;
            if (Math.Abs(lo - hi) <= tol)
            {
                // touching at one end
                AddPoint(results, a, origin.Add(dir.Multiply(lo)));
                return SetComparisonResult.Overlap;
            }
            bool aInB = a0 >= b0 - tol && a1 <= b1 + tol;
            bool bInA = b0 >= a0 - tol && b1 <= a1 + tol;
            if (aInB && bInA)
                return SetComparisonResult.Equal;
            if (aInB)
                return SetComparisonResult.Subset;
            if (bInA)
                return SetComparisonResult.Superset;
            AddPoint(results, a, origin.Add(dir.Multiply(lo)));
            AddPoint(results, a, origin.Add(dir.Multiply(hi)));
            return SetComparisonResult.Overlap;
        }

        private static SetComparisonResult LineArc(Line line, Arc arc, IntersectionResultArray results)
        {
            XYZ n = arc.Normal;
            XYZ p = line.IsBound ? line.GetEndPoint(0) : line.Origin;
            XYZ d = line.Direction;
            var candidates = new List<XYZ>();
            double dn = d.DotProduct(n);
            double offset = p.Subtract(arc.Center).DotProduct(n);
            if (Math.Abs(dn) > 1e-9)
            {
                // the line crosses the arc's plane at one point
                XYZ point = p.Subtract(d.Multiply(offset / dn));
                if (Math.Abs(point.DistanceTo(arc.Center) - arc.Radius) < 1e-6)
                    candidates.Add(point);
            }
            else if (Math.Abs(offset) < 1e-6)
            {
                // in the plane: solve |p + t d - c| = r
                XYZ w = p.Subtract(arc.Center);
                double bq = w.DotProduct(d);
                double cq = w.DotProduct(w) - arc.Radius * arc.Radius;
                double disc = bq * bq - cq;
                if (disc > -1e-9)
                {
                    double root = Math.Sqrt(Math.Max(0, disc));
                    candidates.Add(p.Add(d.Multiply(-bq - root)));
                    if (root > 1e-9)
                        candidates.Add(p.Add(d.Multiply(-bq + root)));
                }
            }
            foreach (XYZ point in candidates)
                if (OnCurve(line, point) && OnCurve(arc, point))
                    AddPoint(results, line, point);
            return results.Size > 0 ? SetComparisonResult.Overlap : SetComparisonResult.Disjoint;
        }

        private static SetComparisonResult ArcArc(Arc a, Arc b, IntersectionResultArray results)
        {
            XYZ n = a.Normal;
            bool coplanar = n.CrossProduct(b.Normal).GetLength() < 1e-9 && Math.Abs(b.Center.Subtract(a.Center).DotProduct(n)) < 1e-6;
            if (!coplanar)
                return Sampled(a, b, results);
            XYZ between = b.Center.Subtract(a.Center);
            double d = between.GetLength();
            if (d < 1e-9)
            {
                if (Math.Abs(a.Radius - b.Radius) > 1e-6)
                    return SetComparisonResult.Disjoint;
                bool aOnB = OnCurve(b, a.Evaluate(0, true)) && OnCurve(b, a.Evaluate(1, true)) && OnCurve(b, a.Evaluate(0.5, true));
                bool bOnA = OnCurve(a, b.Evaluate(0, true)) && OnCurve(a, b.Evaluate(1, true)) && OnCurve(a, b.Evaluate(0.5, true));
                if (aOnB && bOnA)
                    return SetComparisonResult.Equal;
                if (aOnB)
                    return SetComparisonResult.Subset;
                if (bOnA)
                    return SetComparisonResult.Superset;
                foreach (XYZ point in new[] { a.Evaluate(0, true), a.Evaluate(1, true), b.Evaluate(0, true), b.Evaluate(1, true) })
                    if (OnCurve(a, point) && OnCurve(b, point))
                        AddPoint(results, a, point);
                return results.Size > 0 ? SetComparisonResult.Overlap : SetComparisonResult.Disjoint;
            }
            double ra = a.Radius, rb = b.Radius;
            if (d > ra + rb + 1e-6 || d < Math.Abs(ra - rb) - 1e-6)
                return SetComparisonResult.Disjoint;
            double along = (d * d + ra * ra - rb * rb) / (2 * d);
            double h = Math.Sqrt(Math.Max(0, ra * ra - along * along));
            XYZ u = between.Divide(d);
            XYZ v = n.CrossProduct(u);
            XYZ foot = a.Center.Add(u.Multiply(along));
            foreach (XYZ point in new[] { foot.Add(v.Multiply(h)), foot.Subtract(v.Multiply(h)) })
                if (OnCurve(a, point) && OnCurve(b, point))
                    AddPoint(results, a, point);
            return results.Size > 0 ? SetComparisonResult.Overlap : SetComparisonResult.Disjoint;
        }

        /// <summary>Intersection of the two tessellations, segment by segment.</summary>
        private static SetComparisonResult Sampled(Curve a, Curve b, IntersectionResultArray results)
        {
            // If either curve is unbound, this gives Disjoint. Points found here lie on the
            // tessellation chords rather than on the curves, so they can be off by the chords'
            // sag, whereas Revit intersects the true curves.
            IList<XYZ> pa = a.IsBound ? a.Tessellate() : null;
            IList<XYZ> pb = b.IsBound ? b.Tessellate() : null;
            if (pa == null || pb == null)
                return SetComparisonResult.Disjoint;
            for (int i = 1; i < pa.Count; i++)
                for (int j = 1; j < pb.Count; j++)
                {
                    if (pa[i - 1].IsAlmostEqualTo(pa[i]) || pb[j - 1].IsAlmostEqualTo(pb[j]))
                        continue;
                    var sa = Line.CreateBound(pa[i - 1], pa[i]);
                    var sb = Line.CreateBound(pb[j - 1], pb[j]);
                    var segmentResults = new IntersectionResultArray();
                    if (LineLine(sa, sb, segmentResults) == SetComparisonResult.Overlap)
                        foreach (IntersectionResult r in segmentResults)
                            AddPoint(results, a, r.XYZPoint);
                }
            return results.Size > 0 ? SetComparisonResult.Overlap : SetComparisonResult.Disjoint;
        }
    }
}
