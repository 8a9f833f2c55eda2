// Stand-in for the host's API (Revit), written from the add-in's calls: Transform, Plane, Frame and ProjectPosition.
using System;

namespace Autodesk.Revit.DB
{
    /// <summary>An affine transform: origin plus three basis vectors (columns).</summary>
    public class Transform
    {
        private Transform(XYZ origin, XYZ basisX, XYZ basisY, XYZ basisZ)
        {
            Origin = origin;
            BasisX = basisX;
            BasisY = basisY;
            BasisZ = basisZ;
        }

        public static Transform Identity { get { return new Transform(XYZ.Zero, XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ); } }

        public XYZ Origin { get; set; }
        public XYZ BasisX { get; set; }
        public XYZ BasisY { get; set; }
        public XYZ BasisZ { get; set; }

        public XYZ get_Basis(int index) { return index == 0 ? BasisX : index == 1 ? BasisY : BasisZ; }

        public void set_Basis(int index, XYZ basis)
        {
            if (index == 0) BasisX = basis;
            else if (index == 1) BasisY = basis;
            else BasisZ = basis;
        }

        /// <summary>
        /// CreateTranslation is internal in this stub, while Revit's Transform.CreateTranslation is
        /// public.
        /// </summary>
        internal static Transform CreateTranslation(XYZ vector)
        {
            return new Transform(vector, XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ);
        }

        /// <summary>Rotation by the angle (radians, right hand) about the axis through the point.</summary>
        public static Transform CreateRotationAtPoint(XYZ axis, double angle, XYZ origin)
        {
            XYZ a = axis.Normalize();
            Func<XYZ, XYZ> rotate = v => v.Multiply(Math.Cos(angle))
                .Add(a.CrossProduct(v).Multiply(Math.Sin(angle)))
                .Add(a.Multiply(a.DotProduct(v) * (1 - Math.Cos(angle))));
            XYZ bx = rotate(XYZ.BasisX), by = rotate(XYZ.BasisY), bz = rotate(XYZ.BasisZ);
            XYZ shift = origin.Subtract(rotate(origin));
            return new Transform(shift, bx, by, bz);
        }

        public XYZ OfVector(XYZ vector)
        {
            return BasisX.Multiply(vector.X).Add(BasisY.Multiply(vector.Y)).Add(BasisZ.Multiply(vector.Z));
        }

        public XYZ OfPoint(XYZ point) { return Origin.Add(OfVector(point)); }

        /// <summary>
        /// Multiply is internal in this stub, unlike Revit, where Transform.Multiply is public.
        /// </summary>
        internal Transform Multiply(Transform right)
        {
            return new Transform(OfPoint(right.Origin), OfVector(right.BasisX), OfVector(right.BasisY), OfVector(right.BasisZ));
        }

        /// <summary>
        /// Determinant is internal in this stub, while Revit exposes Transform.Determinant as a
        /// public property.
        /// </summary>
        internal double Determinant { get { return BasisX.TripleProduct(BasisY, BasisZ); } }

        public Transform Inverse
        {
            get
            {
                double det = Determinant;
                // rows of the inverse matrix are the cross products of the columns
                XYZ r0 = BasisY.CrossProduct(BasisZ).Divide(det);
                XYZ r1 = BasisZ.CrossProduct(BasisX).Divide(det);
                XYZ r2 = BasisX.CrossProduct(BasisY).Divide(det);
                XYZ bx = new XYZ(r0.X, r1.X, r2.X);
                XYZ by = new XYZ(r0.Y, r1.Y, r2.Y);
                XYZ bz = new XYZ(r0.Z, r1.Z, r2.Z);
                var inverse = new Transform(XYZ.Zero, bx, by, bz);
                inverse.Origin = inverse.OfVector(Origin).Negate();
                return inverse;
            }
        }
    }

    public class Plane
    {
        public Plane(XYZ normal, XYZ origin)
        {
            Normal = normal.Normalize();
            Origin = origin;
            XYZ helper = Math.Abs(Normal.Z) < 0.9 ? XYZ.BasisZ : XYZ.BasisX;
            XVec = helper.CrossProduct(Normal).Normalize();
            YVec = Normal.CrossProduct(XVec);
        }

        public Plane(XYZ xVec, XYZ yVec, XYZ origin)
        {
            XVec = xVec.Normalize();
            YVec = yVec.Normalize();
            Normal = XVec.CrossProduct(YVec).Normalize();
            Origin = origin;
        }

        public XYZ Normal { get; private set; }
        public XYZ Origin { get; private set; }
        public XYZ XVec { get; private set; }
        public XYZ YVec { get; private set; }

        internal double SignedDistanceTo(XYZ point) { return point.Subtract(Origin).DotProduct(Normal); }
    }

    /// <summary>A coordinate system: origin and three axes.</summary>
    public class Frame
    {
        public Frame(XYZ origin, XYZ basisX, XYZ basisY, XYZ basisZ)
        {
            Origin = origin;
            BasisX = basisX;
            BasisY = basisY;
            BasisZ = basisZ;
        }

        public XYZ Origin { get; set; }
        public XYZ BasisX { get; set; }
        public XYZ BasisY { get; set; }
        public XYZ BasisZ { get; set; }
    }

    /// <summary>The shared coordinates of a project point.</summary>
    public class ProjectPosition
    {
        public ProjectPosition(double eastWest, double northSouth, double elevation, double angle)
        {
            EastWest = eastWest;
            NorthSouth = northSouth;
            Elevation = elevation;
            Angle = angle;
        }

        public double EastWest { get; set; }
        public double NorthSouth { get; set; }
        public double Elevation { get; set; }
        public double Angle { get; set; }
    }
}
