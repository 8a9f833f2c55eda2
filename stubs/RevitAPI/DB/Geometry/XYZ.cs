// Stand-in for the host's API (Revit), written from the add-in's calls: XYZ (a point or vector in feet) and UV.
using System;

namespace Autodesk.Revit.DB
{
    public class XYZ
    {
        private readonly double x, y, z;

        public XYZ() { }

        public XYZ(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static XYZ Zero { get { return new XYZ(0, 0, 0); } }
        public static XYZ BasisX { get { return new XYZ(1, 0, 0); } }
        public static XYZ BasisY { get { return new XYZ(0, 1, 0); } }
        public static XYZ BasisZ { get { return new XYZ(0, 0, 1); } }

        public double X { get { return x; } }
        public double Y { get { return y; } }
        public double Z { get { return z; } }

        public XYZ Add(XYZ source) { return new XYZ(x + source.x, y + source.y, z + source.z); }
        public XYZ Subtract(XYZ source) { return new XYZ(x - source.x, y - source.y, z - source.z); }
        public XYZ Multiply(double value) { return new XYZ(x * value, y * value, z * value); }
        public XYZ Divide(double value) { return new XYZ(x / value, y / value, z / value); }
        public XYZ Negate() { return new XYZ(-x, -y, -z); }

        public double DotProduct(XYZ source) { return x * source.x + y * source.y + z * source.z; }

        public XYZ CrossProduct(XYZ source)
        {
            return new XYZ(y * source.z - z * source.y, z * source.x - x * source.z, x * source.y - y * source.x);
        }

        /// <summary>
        /// TripleProduct is internal in this stub, unlike Revit, where XYZ.TripleProduct is public.
        /// </summary>
        internal double TripleProduct(XYZ middle, XYZ right) { return DotProduct(middle.CrossProduct(right)); }

        public double GetLength() { return Math.Sqrt(x * x + y * y + z * z); }

        public double DistanceTo(XYZ source) { return Subtract(source).GetLength(); }

        public XYZ Normalize()
        {
            double length = GetLength();
            return length < 1e-12 ? new XYZ(0, 0, 0) : Divide(length);
        }

        public bool IsZeroLength() { return GetLength() < 1e-9; }

        public bool IsAlmostEqualTo(XYZ source) { return IsAlmostEqualTo(source, 1e-9); }

        public bool IsAlmostEqualTo(XYZ source, double tolerance)
        {
            return Math.Abs(x - source.x) <= tolerance && Math.Abs(y - source.y) <= tolerance && Math.Abs(z - source.z) <= tolerance;
        }

        /// <summary>Angle between the two vectors, 0..pi.</summary>
        public double AngleTo(XYZ source)
        {
            double lengths = GetLength() * source.GetLength();
            if (lengths < 1e-18)
                return 0;
            double cos = Math.Max(-1, Math.Min(1, DotProduct(source) / lengths));
            return Math.Acos(cos);
        }

        /// <summary>Angle from this vector to the other one, both projected on the plane of the normal, 0..2pi counterclockwise about the normal.</summary>
        public double AngleOnPlaneTo(XYZ right, XYZ normal)
        {
            XYZ n = normal.Normalize();
            XYZ a = Subtract(n.Multiply(DotProduct(n)));
            XYZ b = right.Subtract(n.Multiply(right.DotProduct(n)));
            double angle = Math.Atan2(n.DotProduct(a.CrossProduct(b)), a.DotProduct(b));
            return angle < 0 ? angle + 2 * Math.PI : angle;
        }

        public static XYZ operator +(XYZ left, XYZ right) { return left.Add(right); }
        public static XYZ operator -(XYZ left, XYZ right) { return left.Subtract(right); }
        public static XYZ operator -(XYZ source) { return source.Negate(); }
        public static XYZ operator *(XYZ left, double value) { return left.Multiply(value); }
        public static XYZ operator *(double value, XYZ right) { return right.Multiply(value); }
        public static XYZ operator /(XYZ left, double value) { return left.Divide(value); }

        public override string ToString()
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:0.000000000}, {1:0.000000000}, {2:0.000000000})", x, y, z);
        }
    }

    public class UV
    {
        private readonly double u, v;

        public UV() { }

        public UV(double u, double v)
        {
            this.u = u;
            this.v = v;
        }

        public double U { get { return u; } }
        public double V { get { return v; } }

        /// <summary>
        /// DistanceTo is internal in this stub, while Revit's UV.DistanceTo is public.
        /// </summary>
        internal double DistanceTo(UV source) { return Math.Sqrt((u - source.u) * (u - source.u) + (v - source.v) * (v - source.v)); }

        public override string ToString()
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:0.000000000}, {1:0.000000000})", u, v);
        }
    }
}
