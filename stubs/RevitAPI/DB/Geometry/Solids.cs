// Stand-in for the host's API (Revit), written from the add-in's calls: Solid, faces (PlanarFace, CylindricalFace, RuledFace, RevolvedFace), Edge, Mesh, MeshTriangle, BoundingBoxUV and GeometryCreationUtilities (extrusions and revolutions), with real areas, volumes and centroids.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>A closed volume bounded by outward-facing faces.</summary>
    public class Solid : GeometryObject
    {
        private readonly List<Face> faces;

        internal Solid(IEnumerable<Face> faces)
        {
            this.faces = new List<Face>(faces);
        }

        public FaceArray Faces
        {
            get
            {
                var array = new FaceArray();
                foreach (Face face in faces)
                    array.Append(face);
                return array;
            }
        }

        /// <summary>The edges of all faces, each shared edge once.</summary>
        public EdgeArray Edges
        {
            get
            {
                var array = new EdgeArray();
                foreach (Face face in faces)
                    foreach (EdgeArray loop in face.EdgeLoops)
                        foreach (Edge edge in loop)
                            if (!array.Items.Any(e => e.SameAs(edge)))
                                array.Append(edge);
                return array;
            }
        }

        /// <summary>
        /// Each face's area here is summed from its triangles (the polygon formula for planar
        /// faces), so a cylindrical, ruled or revolved face gives the area of its faceted grid, not
        /// the exact surface area that Revit reports.
        /// </summary>
        public double SurfaceArea { get { return faces.Sum(f => f.Area); } }

        /// <summary>By the divergence theorem over the faces' oriented triangles.</summary>
        public double Volume
        {
            // Curved faces enter as their flat triangles, so a solid with cylindrical or revolved
            // sides gets the volume of that faceted shape rather than Revit's exact volume; the
            // same holds for the centroid below.
            get { return faces.SelectMany(f => f.SignedTriangles()).Sum(t => t[0].TripleProduct(t[1], t[2]) / 6); }
        }

        public XYZ ComputeCentroid()
        {
            double volume = 0;
            XYZ moment = XYZ.Zero;
            foreach (XYZ[] t in faces.SelectMany(f => f.SignedTriangles()))
            {
                double v = t[0].TripleProduct(t[1], t[2]) / 6;
                volume += v;
                moment = moment.Add(t[0].Add(t[1]).Add(t[2]).Multiply(v / 4));
            }
            return Math.Abs(volume) < 1e-15 ? XYZ.Zero : moment.Divide(volume);
        }

        /// <summary>The box around the solid (for filters of the stand-in).</summary>
        internal BoundingBoxXYZ GetBoundingBox() { return BoundingBoxXYZ.Of(GeometryElement.Points(this)); }

        /// <summary>True when the point lies inside the solid or on its surface (ray casting over the faces' triangles).</summary>
        internal bool Contains(XYZ point)
        {
            foreach (Face face in faces)
            {
                IntersectionResult r = face.Project(point);
                if (r != null && r.Distance < 1e-6)
                    return true;
            }
            XYZ direction = new XYZ(0.5773502691896258, 0.5773502691896258, 0.5773502691896258).Add(new XYZ(1e-3, 2e-3, 0));
            int crossings = faces.Sum(f => f.CountRayCrossings(point, direction));
            return crossings % 2 == 1;
        }

        internal override GeometryObject TransformedBy(Transform transform)
        {
            var result = new Solid(faces.Select(f => (Face)f.TransformedBy(transform)));
            result.OwnerId = OwnerId;
            return result;
        }

        internal override void SetOwner(ElementId ownerId)
        {
            base.SetOwner(ownerId);
            foreach (Face face in faces)
                face.SetOwner(ownerId);
        }
    }

    /// <summary>A bounded piece of a surface, parametrized by (u, v); its normal points out of the solid.</summary>
    public abstract class Face : GeometryObject
    {
        // grid of the triangulation: along u as fine as the curves' tessellation, so that the faces of a solid meet
        internal virtual int GridU { get { return 48; } }
        internal virtual int GridV { get { return 1; } }
        internal readonly List<List<Edge>> Loops = new List<List<Edge>>();

        internal Face()
        {
            MaterialElementId = ElementId.InvalidElementId;
        }

        internal abstract XYZ PointAt(double u, double v);

        /// <summary>The (u, v) range of the face.</summary>
        internal abstract double[] Range { get; }

        internal abstract Face Transformed(Transform transform);

        internal override GeometryObject TransformedBy(Transform transform)
        {
            Face face = Transformed(transform);
            face.MaterialElementId = MaterialElementId;
            face.OwnerId = OwnerId;
            return face;
        }

        internal override void SetOwner(ElementId ownerId)
        {
            base.SetOwner(ownerId);
            foreach (Edge edge in Loops.SelectMany(l => l))
                edge.SetOwner(ownerId);
        }

        internal void AddLoop(IEnumerable<Curve> curves)
        {
            Loops.Add(curves.Select(c => new Edge(c)).ToList());
        }

        public ElementId MaterialElementId { get; internal set; }

        /// <summary>
        /// In this stub every call gives a reference, whatever Options.ComputeReferences was. In
        /// Revit, a face's Reference is null unless the geometry was read with ComputeReferences
        /// set.
        /// </summary>
        public Reference Reference { get { return new Reference(this); } }

        public EdgeArrayArray EdgeLoops
        {
            get
            {
                var loops = new EdgeArrayArray();
                foreach (List<Edge> loop in Loops)
                {
                    var array = new EdgeArray();
                    foreach (Edge edge in loop)
                        array.Append(edge);
                    loops.Append(array);
                }
                return loops;
            }
        }

        /// <summary>
        /// Non-planar faces measure their area on the fixed triangulation grid, so the value is an
        /// approximation of the curved surface and not Revit's exact face area.
        /// </summary>
        public virtual double Area
        {
            get
            {
                double area = 0;
                foreach (XYZ[] t in SignedTriangles())
                    area += t[1].Subtract(t[0]).CrossProduct(t[2].Subtract(t[0])).GetLength() / 2;
                return area;
            }
        }

        public XYZ Evaluate(UV parameters) { return PointAt(parameters.U, parameters.V); }

        public virtual XYZ ComputeNormal(UV point)
        {
            const double h = 1e-6;
            XYZ du = PointAt(point.U + h, point.V).Subtract(PointAt(point.U - h, point.V));
            XYZ dv = PointAt(point.U, point.V + h).Subtract(PointAt(point.U, point.V - h));
            return du.CrossProduct(dv).Normalize();
        }

        public BoundingBoxUV GetBoundingBox()
        {
            double[] r = Range;
            return new BoundingBoxUV(r[0], r[2], r[1], r[3]);
        }

        public virtual bool IsInside(UV point)
        {
            double[] r = Range;
            return point.U >= r[0] - 1e-9 && point.U <= r[1] + 1e-9 && point.V >= r[2] - 1e-9 && point.V <= r[3] + 1e-9;
        }

        /// <summary>The nearest point of the face (null when the point's projection misses the face).</summary>
        public virtual IntersectionResult Project(XYZ point)
        {
            double[] r = Range;
            double bestU = r[0], bestV = r[2], best = double.MaxValue;
            int nu = 48, nv = 48;
            for (int i = 0; i <= nu; i++)
                for (int j = 0; j <= nv; j++)
                {
                    double u = r[0] + (r[1] - r[0]) * i / nu, v = r[2] + (r[3] - r[2]) * j / nv;
                    double d = PointAt(u, v).DistanceTo(point);
                    if (d < best)
                    {
                        best = d;
                        bestU = u;
                        bestV = v;
                    }
                }
            double su = (r[1] - r[0]) / nu, sv = (r[3] - r[2]) / nv;
            for (int k = 0; k < 40; k++)
            {
                su /= 2;
                sv /= 2;
                foreach (var c in new[] { new[] { bestU - su, bestV }, new[] { bestU + su, bestV }, new[] { bestU, bestV - sv }, new[] { bestU, bestV + sv } })
                {
                    if (!IsInside(new UV(c[0], c[1])))
                        continue;
                    double d = PointAt(c[0], c[1]).DistanceTo(point);
                    if (d < best)
                    {
                        best = d;
                        bestU = c[0];
                        bestV = c[1];
                    }
                }
            }
            XYZ nearest = PointAt(bestU, bestV);
            // a point whose nearest point is on the border and not along the normal is not over the face
            XYZ offset = point.Subtract(nearest);
            if (offset.GetLength() > 1e-6 && offset.Normalize().CrossProduct(ComputeNormal(new UV(bestU, bestV))).GetLength() > 1e-3)
                return null;
            return new IntersectionResult(nearest, new UV(bestU, bestV), best);
        }

        /// <summary>Triangles covering the face, each turned so that its normal points out of the solid.</summary>
        public virtual Mesh Triangulate()
        {
            // The mesh always has GridU by GridV cells (48 by 1 for ruled and cylindrical faces,
            // 48 by 48 for revolved ones), whatever the face's size or curvature. Revit instead
            // sets the density of its triangulation from a level of detail.
            double[] r = Range;
            var vertices = new List<XYZ>();
            var triangles = new List<int[]>();
            for (int j = 0; j <= GridV; j++)
                for (int i = 0; i <= GridU; i++)
                    vertices.Add(PointAt(r[0] + (r[1] - r[0]) * i / GridU, r[2] + (r[3] - r[2]) * j / GridV));
            for (int j = 0; j < GridV; j++)
                for (int i = 0; i < GridU; i++)
                {
                    int a = j * (GridU + 1) + i, b = a + 1, c = a + GridU + 1, d = c + 1;
                    triangles.Add(new[] { a, b, d });
                    triangles.Add(new[] { a, d, c });
                }
            return new Mesh(vertices, triangles);
        }

        /// <summary>Oriented triangles whose signed sums give the face's area, volume and moment contributions.</summary>
        internal virtual IEnumerable<XYZ[]> SignedTriangles()
        {
            Mesh mesh = Triangulate();
            for (int i = 0; i < mesh.NumTriangles; i++)
            {
                MeshTriangle t = mesh.get_Triangle(i);
                yield return new[] { t.get_Vertex(0), t.get_Vertex(1), t.get_Vertex(2) };
            }
        }

        public SetComparisonResult Intersect(Curve curve)
        {
            IntersectionResultArray results;
            return Intersect(curve, out results);
        }

        /// <summary>Where the curve crosses the face.</summary>
        public SetComparisonResult Intersect(Curve curve, out IntersectionResultArray results)
        {
            results = null;
            var found = new IntersectionResultArray();
            // an unbound line is taken as a long segment about its origin
            Line line = curve as Line;
            IList<XYZ> points = line != null && !line.IsBound
                ? new List<XYZ> { line.Origin.Subtract(line.Direction.Multiply(1e5)), line.Origin.Add(line.Direction.Multiply(1e5)) }
                : curve.Tessellate();
            for (int i = 1; i < points.Count; i++)
                foreach (XYZ point in SegmentHits(points[i - 1], points[i]))
                {
                    if (found.Items.Any(f => f.XYZPoint.IsAlmostEqualTo(point, 1e-6)))
                        continue;
                    IntersectionResult projected = Project(point);
                    found.Append(new IntersectionResult(point, projected != null ? projected.UVPoint : null, 0));
                }
            if (found.Size == 0)
                return SetComparisonResult.Disjoint;
            results = found;
            return SetComparisonResult.Overlap;
        }

        /// <summary>The points where the segment meets the face.</summary>
        internal virtual IEnumerable<XYZ> SegmentHits(XYZ a, XYZ b)
        {
            XYZ direction = b.Subtract(a);
            foreach (XYZ[] t in SignedTriangles())
            {
                double s;
                if (RayTriangle(a, direction, t, out s) && s >= -1e-9 && s <= 1 + 1e-9)
                    yield return a.Add(direction.Multiply(s));
            }
        }

        internal int CountRayCrossings(XYZ origin, XYZ direction)
        {
            int count = 0;
            foreach (XYZ[] t in Triangulate().Triangles())
            {
                double s;
                if (RayTriangle(origin, direction, t, out s) && s > 1e-9)
                    count++;
            }
            return count;
        }

        /// <summary>Moller-Trumbore: the ray origin + s * direction meets the triangle.</summary>
        internal static bool RayTriangle(XYZ origin, XYZ direction, XYZ[] t, out double s)
        {
            s = 0;
            XYZ e1 = t[1].Subtract(t[0]), e2 = t[2].Subtract(t[0]);
            XYZ p = direction.CrossProduct(e2);
            double det = e1.DotProduct(p);
            if (Math.Abs(det) < 1e-15)
                return false;
            XYZ q = origin.Subtract(t[0]);
            double u = q.DotProduct(p) / det;
            if (u < -1e-9 || u > 1 + 1e-9)
                return false;
            XYZ qe = q.CrossProduct(e1);
            double v = direction.DotProduct(qe) / det;
            if (v < -1e-9 || u + v > 1 + 1e-9)
                return false;
            s = e2.DotProduct(qe) / det;
            return true;
        }
    }

    /// <summary>A flat face bounded by closed curve loops (the first loop outside, the others holes).</summary>
    public class PlanarFace : Face
    {
        private readonly XYZ normal, origin, xVector, yVector;
        // each loop as a polygon in (u, v), outer counterclockwise, holes clockwise
        private readonly List<List<UV>> polygons = new List<List<UV>>();

        internal PlanarFace(XYZ normal, IList<CurveLoop> loops)
        {
            this.normal = normal.Normalize();
            List<XYZ> outer = loops[0].GetPolygon();
            origin = outer[0];
            XYZ helper = outer.Skip(1).Select(p => p.Subtract(origin)).FirstOrDefault(v => v.CrossProduct(this.normal).GetLength() > 1e-9) ?? XYZ.BasisX;
            xVector = helper.Subtract(this.normal.Multiply(helper.DotProduct(this.normal))).Normalize();
            yVector = this.normal.CrossProduct(xVector);
            for (int i = 0; i < loops.Count; i++)
            {
                CurveLoop loop = loops[i];
                bool counterclockwise = CurveLoop.NewellNormal(loop.GetPolygon()).DotProduct(this.normal) > 0;
                // outer loop counterclockwise about the normal, holes clockwise
                if (counterclockwise != (i == 0))
                    loop = Reverse(loop);
                AddLoop(loop);
                polygons.Add(loop.GetPolygon().Select(ToUV).ToList());
            }
        }

        private static CurveLoop Reverse(CurveLoop loop)
        {
            var curves = loop.Select(c => c.CreateReversed()).Reverse().ToList();
            return CurveLoop.Create(curves);
        }

        private UV ToUV(XYZ point)
        {
            XYZ d = point.Subtract(origin);
            return new UV(d.DotProduct(xVector), d.DotProduct(yVector));
        }

        public XYZ Normal { get { return normal; } }
        public XYZ Origin { get { return origin; } }

        internal override XYZ PointAt(double u, double v) { return origin.Add(xVector.Multiply(u)).Add(yVector.Multiply(v)); }

        internal override double[] Range
        {
            get
            {
                var all = polygons.SelectMany(p => p).ToList();
                return new[] { all.Min(p => p.U), all.Max(p => p.U), all.Min(p => p.V), all.Max(p => p.V) };
            }
        }

        public override XYZ ComputeNormal(UV point) { return normal; }

        /// <summary>Inside the outer loop and outside the holes (even-odd rule).</summary>
        public override bool IsInside(UV point)
        {
            bool inside = false;
            foreach (List<UV> polygon in polygons)
            {
                for (int i = 0, j = polygon.Count - 1; i < polygon.Count; j = i++)
                {
                    UV a = polygon[i], b = polygon[j];
                    if (OnSegment(point, a, b))
                        return true;
                    if ((a.V > point.V) != (b.V > point.V) && point.U < (b.U - a.U) * (point.V - a.V) / (b.V - a.V) + a.U)
                        inside = !inside;
                }
            }
            return inside;
        }

        private static bool OnSegment(UV p, UV a, UV b)
        {
            double length = a.DistanceTo(b);
            if (length < 1e-12)
                return p.DistanceTo(a) < 1e-9;
            double cross = (b.U - a.U) * (p.V - a.V) - (b.V - a.V) * (p.U - a.U);
            double dot = (p.U - a.U) * (b.U - a.U) + (p.V - a.V) * (b.V - a.V);
            return Math.Abs(cross) / length < 1e-9 && dot >= -1e-9 && dot <= length * length + 1e-9;
        }

        public override IntersectionResult Project(XYZ point)
        {
            UV uv = ToUV(point);
            if (!IsInside(uv))
                return null;
            return new IntersectionResult(PointAt(uv.U, uv.V), uv, Math.Abs(point.Subtract(origin).DotProduct(normal)));
        }

        public override double Area
        {
            get
            {
                double area = 0;
                foreach (List<UV> polygon in polygons)
                    for (int i = 0; i < polygon.Count; i++)
                    {
                        UV a = polygon[i], b = polygon[(i + 1) % polygon.Count];
                        area += a.U * b.V - b.U * a.V;
                    }
                return Math.Abs(area / 2);
            }
        }

        /// <summary>A fan from the origin over every loop: holes, turned the other way, take themselves off.</summary>
        internal override IEnumerable<XYZ[]> SignedTriangles()
        {
            foreach (List<UV> polygon in polygons)
                for (int i = 0; i < polygon.Count; i++)
                {
                    UV a = polygon[i], b = polygon[(i + 1) % polygon.Count];
                    yield return new[] { origin, PointAt(a.U, a.V), PointAt(b.U, b.V) };
                }
        }

        /// <summary>Ear clipping of the outer loop (holes are not cut out of the mesh).</summary>
        public override Mesh Triangulate()
        {
            // Revit's triangulation of a planar face leaves its openings empty. Here the mesh
            // covers the whole outer loop, so its triangles also lie over any holes.
            List<UV> outer = polygons[0];
            var vertices = outer.Select(p => PointAt(p.U, p.V)).ToList();
            var triangles = new List<int[]>();
            var remaining = Enumerable.Range(0, outer.Count).ToList();
            int guard = 0;
            while (remaining.Count > 3 && guard++ < 10000)
            {
                bool clipped = false;
                for (int k = 0; k < remaining.Count; k++)
                {
                    int ia = remaining[(k + remaining.Count - 1) % remaining.Count], ib = remaining[k], ic = remaining[(k + 1) % remaining.Count];
                    UV a = outer[ia], b = outer[ib], c = outer[ic];
                    double cross = (b.U - a.U) * (c.V - a.V) - (b.V - a.V) * (c.U - a.U);
                    if (cross <= 1e-12)
                        continue;
                    bool empty = remaining.Where(i => i != ia && i != ib && i != ic).All(i => !InTriangle(outer[i], a, b, c));
                    if (!empty)
                        continue;
                    triangles.Add(new[] { ia, ib, ic });
                    remaining.RemoveAt(k);
                    clipped = true;
                    break;
                }
                if (!clipped)
                    break;
            }
            if (remaining.Count == 3)
                triangles.Add(remaining.ToArray());
            return new Mesh(vertices, triangles);
        }

        private static bool InTriangle(UV p, UV a, UV b, UV c)
        {
            Func<UV, UV, UV, double> side = (x, y, z) => (y.U - x.U) * (z.V - x.V) - (y.V - x.V) * (z.U - x.U);
            return side(a, b, p) >= 0 && side(b, c, p) >= 0 && side(c, a, p) >= 0;
        }

        internal override IEnumerable<XYZ> SegmentHits(XYZ a, XYZ b)
        {
            double da = a.Subtract(origin).DotProduct(normal), db = b.Subtract(origin).DotProduct(normal);
            if (Math.Abs(da) < 1e-9 && Math.Abs(db) < 1e-9)
            {
                // the segment lies in the plane: its ends inside the face
                foreach (XYZ p in new[] { a, b })
                    if (IsInside(ToUV(p)))
                        yield return p;
                yield break;
            }
            if ((da > 1e-9 && db > 1e-9) || (da < -1e-9 && db < -1e-9))
                yield break;
            XYZ hit = a.Add(b.Subtract(a).Multiply(da / (da - db)));
            if (IsInside(ToUV(hit)))
                yield return hit;
        }

        internal override Face Transformed(Transform transform)
        {
            var loops = Loops.Select(l => CurveLoop.Create(l.Select(e => e.AsCurve().CreateTransformed(transform)).ToList())).ToList();
            return new PlanarFace(transform.OfVector(normal), loops);
        }
    }

    /// <summary>The face swept by a curve moved along a vector: (u, v) = (curve parameter, 0..1 of the vector).</summary>
    public class RuledFace : Face
    {
        protected readonly Curve curve;
        protected readonly XYZ sweep;

        internal RuledFace(Curve curve, XYZ sweep)
        {
            this.curve = curve;
            this.sweep = sweep;
            XYZ p0 = curve.GetEndPoint(0), p1 = curve.GetEndPoint(1);
            Curve moved = curve.CreateTransformed(Transform.CreateTranslation(sweep));
            var loop = new List<Curve> { curve };
            loop.Add(Line.CreateBound(p1, p1.Add(sweep)));
            loop.Add(moved.CreateReversed());
            loop.Add(Line.CreateBound(p0.Add(sweep), p0));
            AddLoop(loop);
        }

        internal override XYZ PointAt(double u, double v) { return curve.Evaluate(u, false).Add(sweep.Multiply(v)); }

        internal override double[] Range { get { return new[] { curve.GetEndParameter(0), curve.GetEndParameter(1), 0.0, 1.0 }; } }

        internal override Face Transformed(Transform transform)
        {
            return new RuledFace(curve.CreateTransformed(transform), transform.OfVector(sweep));
        }
    }

    /// <summary>The side of a cylinder: a circular arc swept along its axis.</summary>
    public class CylindricalFace : RuledFace
    {
        internal CylindricalFace(Arc arc, XYZ sweep) : base(arc, sweep) { }

        internal override Face Transformed(Transform transform)
        {
            return new CylindricalFace((Arc)curve.CreateTransformed(transform), transform.OfVector(sweep));
        }
    }

    /// <summary>The face swept by a profile curve turned about an axis: (u, v) = (curve parameter, angle).</summary>
    public class RevolvedFace : Face
    {
        private readonly Curve profile;
        private readonly XYZ axisOrigin, axis;
        private readonly double startAngle, endAngle;

        internal RevolvedFace(Curve profile, XYZ axisOrigin, XYZ axis, double startAngle, double endAngle)
        {
            this.profile = profile;
            this.axisOrigin = axisOrigin;
            this.axis = axis.Normalize();
            this.startAngle = startAngle;
            this.endAngle = endAngle;
            var loop = new List<Curve> { profile.CreateTransformed(Rotation(startAngle)) };
            foreach (int end in new[] { 1, 0 })
            {
                XYZ p = profile.GetEndPoint(end);
                XYZ foot = axisOrigin.Add(this.axis.Multiply(p.Subtract(axisOrigin).DotProduct(this.axis)));
                double radius = p.DistanceTo(foot);
                if (radius < 1e-9)
                    continue;
                XYZ x = p.Subtract(foot).Divide(radius);
                loop.Add(Arc.Create(foot, radius, startAngle, endAngle, x, this.axis.CrossProduct(x)));
            }
            loop.Add(profile.CreateTransformed(Rotation(endAngle)));
            AddLoop(loop);
        }

        private Transform Rotation(double angle) { return Transform.CreateRotationAtPoint(axis, angle, axisOrigin); }

        internal override XYZ PointAt(double u, double v) { return Rotation(v).OfPoint(profile.Evaluate(u, false)); }

        internal override double[] Range { get { return new[] { profile.GetEndParameter(0), profile.GetEndParameter(1), startAngle, endAngle }; } }

        internal override int GridV { get { return 48; } }

        internal override Face Transformed(Transform transform)
        {
            return new RevolvedFace(profile.CreateTransformed(transform), transform.OfPoint(axisOrigin), transform.OfVector(axis), startAngle, endAngle);
        }
    }

    /// <summary>A boundary curve of a face.</summary>
    public class Edge : GeometryObject
    {
        private readonly Curve curve;

        internal Edge(Curve curve) { this.curve = curve; }

        public Curve AsCurve() { return curve.Clone(); }

        public double ApproximateLength { get { return curve.Length; } }

        /// <summary>
        /// As with faces, this stub always gives an edge reference. Revit returns null here unless
        /// the geometry was read with Options.ComputeReferences set.
        /// </summary>
        public Reference Reference { get { return new Reference(this); } }

        /// <summary>The point at the normalized parameter (0..1).</summary>
        public XYZ Evaluate(double parameter) { return curve.Evaluate(parameter, true); }

        public IList<XYZ> Tessellate() { return curve.Tessellate(); }

        /// <summary>Same curve, run either way.</summary>
        internal bool SameAs(Edge other)
        {
            XYZ a0 = curve.GetEndPoint(0), a1 = curve.GetEndPoint(1), b0 = other.curve.GetEndPoint(0), b1 = other.curve.GetEndPoint(1);
            bool ends = (a0.IsAlmostEqualTo(b0, 1e-6) && a1.IsAlmostEqualTo(b1, 1e-6)) || (a0.IsAlmostEqualTo(b1, 1e-6) && a1.IsAlmostEqualTo(b0, 1e-6));
            return ends && curve.Evaluate(0.5, true).IsAlmostEqualTo(other.curve.Evaluate(0.5, true), 1e-6);
        }

        internal override GeometryObject TransformedBy(Transform transform)
        {
            return new Edge(curve.CreateTransformed(transform)) { OwnerId = OwnerId };
        }
    }

    /// <summary>Triangles over shared vertices.</summary>
    public class Mesh : GeometryObject
    {
        private readonly List<XYZ> vertices;
        private readonly List<int[]> triangles;

        internal Mesh(List<XYZ> vertices, List<int[]> triangles)
        {
            this.vertices = vertices;
            this.triangles = triangles;
        }

        public IList<XYZ> Vertices { get { return vertices; } }

        public int NumTriangles { get { return triangles.Count; } }

        public MeshTriangle get_Triangle(int index)
        {
            int[] t = triangles[index];
            return new MeshTriangle(vertices[t[0]], vertices[t[1]], vertices[t[2]]);
        }

        internal IEnumerable<XYZ[]> Triangles()
        {
            return triangles.Select(t => new[] { vertices[t[0]], vertices[t[1]], vertices[t[2]] });
        }

        internal override GeometryObject TransformedBy(Transform transform)
        {
            return new Mesh(vertices.Select(transform.OfPoint).ToList(), triangles) { OwnerId = OwnerId };
        }
    }

    public class MeshTriangle
    {
        private readonly XYZ[] vertices;

        internal MeshTriangle(XYZ a, XYZ b, XYZ c)
        {
            vertices = new[] { a, b, c };
        }

        public XYZ get_Vertex(int index) { return vertices[index]; }
    }

    /// <summary>A box in (u, v).</summary>
    public class BoundingBoxUV
    {
        public BoundingBoxUV(double minU, double minV, double maxU, double maxV)
        {
            Min = new UV(minU, minV);
            Max = new UV(maxU, maxV);
        }

        public UV Min { get; set; }
        public UV Max { get; set; }
    }

    /// <summary>Solids made by sweeping closed profiles.</summary>
    public static class GeometryCreationUtilities
    {
        /// <summary>The profile (first loop outside, others holes) moved along the direction by the distance.</summary>
        public static Solid CreateExtrusionGeometry(IList<CurveLoop> profileLoops, XYZ extrusionDir, double extrusionDist)
        {
            if (profileLoops == null || profileLoops.Count == 0 || extrusionDist <= 0)
                throw new ArgumentException("The profile is empty or the extrusion distance is not positive.");
            XYZ direction = extrusionDir.Normalize();
            XYZ sweep = direction.Multiply(extrusionDist);
            var faces = new List<Face>();
            faces.Add(new PlanarFace(direction.Negate(), profileLoops));
            var moved = profileLoops.Select(l =>
            {
                var copy = CurveLoop.Create(l.ToList());
                copy.Transform(Transform.CreateTranslation(sweep));
                return copy;
            }).ToList();
            faces.Add(new PlanarFace(direction, moved));
            for (int i = 0; i < profileLoops.Count; i++)
            {
                if (profileLoops[i].IsOpen())
                    throw new ArgumentException("The profile loops must be closed.");
                // outer loop counterclockwise about the direction, holes clockwise: the sides then face outward
                bool counterclockwise = CurveLoop.NewellNormal(profileLoops[i].GetPolygon()).DotProduct(direction) > 0;
                IEnumerable<Curve> curves = profileLoops[i];
                if (counterclockwise != (i == 0))
                    curves = curves.Select(c => c.CreateReversed()).Reverse();
                foreach (Curve curve in curves)
                {
                    Line line = curve as Line;
                    Arc arc = curve as Arc;
                    if (line != null)
                    {
                        XYZ p0 = line.GetEndPoint(0), p1 = line.GetEndPoint(1);
                        var side = CurveLoop.Create(new List<Curve>
                        {
                            line, Line.CreateBound(p1, p1.Add(sweep)), Line.CreateBound(p1.Add(sweep), p0.Add(sweep)), Line.CreateBound(p0.Add(sweep), p0)
                        });
                        faces.Add(new PlanarFace(line.Direction.CrossProduct(direction), new List<CurveLoop> { side }));
                    }
                    else if (arc != null && arc.Normal.CrossProduct(direction).GetLength() < 1e-9)
                        faces.Add(new CylindricalFace(arc, sweep));
                    else
                        faces.Add(new RuledFace(curve, sweep));
                }
            }
            return new Solid(faces);
        }

        /// <summary>The profile turned about the frame's Z axis from the start to the end angle.</summary>
        public static Solid CreateRevolvedGeometry(Frame coordinateFrame, IList<CurveLoop> profileLoops, double startAngle, double endAngle)
        {
            XYZ origin = coordinateFrame.Origin, axis = coordinateFrame.BasisZ.Normalize();
            var faces = new List<Face>();
            foreach (CurveLoop loop in profileLoops)
            {
                // the faces face outward when the loop turns counterclockwise about the direction of the turning
                List<XYZ> polygon = loop.GetPolygon();
                XYZ offAxis = polygon.OrderByDescending(p => p.Subtract(origin).CrossProduct(axis).GetLength()).First();
                bool outward = CurveLoop.NewellNormal(polygon).DotProduct(axis.CrossProduct(offAxis.Subtract(origin))) > 0;
                IEnumerable<Curve> curves = outward ? loop : loop.Select(c => c.CreateReversed()).Reverse();
                foreach (Curve curve in curves)
                {
                    // curves lying on the axis sweep nothing
                    bool onAxis = curve.Tessellate().All(p => p.Subtract(origin).CrossProduct(axis).GetLength() < 1e-9);
                    if (!onAxis)
                        faces.Add(new RevolvedFace(curve, origin, axis, startAngle, endAngle));
                }
            }
            if (Math.Abs(endAngle - startAngle) < 2 * Math.PI - 1e-9)
            {
                XYZ profileNormal = profileLoops[0].GetPlane().Normal;
                // the end caps: the profile at both angles, facing away from the swept volume
                Transform atStart = Transform.CreateRotationAtPoint(axis, startAngle, origin);
                Transform atEnd = Transform.CreateRotationAtPoint(axis, endAngle, origin);
                XYZ turning = axis.CrossProduct(profileLoops[0].GetPolygon().Select(p => p.Subtract(origin)).OrderByDescending(p => p.CrossProduct(axis).GetLength()).First());
                XYZ capNormal = profileNormal.DotProduct(turning) > 0 ? profileNormal : profileNormal.Negate();
                faces.Add(new PlanarFace(atStart.OfVector(capNormal).Negate(), profileLoops.Select(l => Moved(l, atStart)).ToList()));
                faces.Add(new PlanarFace(atEnd.OfVector(capNormal), profileLoops.Select(l => Moved(l, atEnd)).ToList()));
            }
            return new Solid(faces);
        }

        private static CurveLoop Moved(CurveLoop loop, Transform transform)
        {
            var copy = CurveLoop.Create(loop.ToList());
            copy.Transform(transform);
            return copy;
        }
    }
}
