// Stand-in for the host's API (Revit), written from the add-in's calls: BoundingBoxXYZ and Outline.
using System;

namespace Autodesk.Revit.DB
{
    /// <summary>An axis-aligned box in the coordinates of its Transform.</summary>
    public class BoundingBoxXYZ
    {
        public BoundingBoxXYZ()
        {
            Min = new XYZ(-100, -100, -100);
            Max = new XYZ(100, 100, 100);
            Transform = Transform.Identity;
            Enabled = true;
        }

        public XYZ Min { get; set; }
        public XYZ Max { get; set; }
        public Transform Transform { get; set; }
        public bool Enabled { get; set; }


        internal static BoundingBoxXYZ Of(System.Collections.Generic.IEnumerable<XYZ> points)
        {
            Outline outline = null;
            foreach (XYZ point in points)
            {
                if (outline == null)
                    outline = new Outline(point, point);
                else
                    outline.AddPoint(point);
            }
            if (outline == null)
                return null;
            return new BoundingBoxXYZ { Min = outline.MinimumPoint, Max = outline.MaximumPoint };
        }
    }

    /// <summary>An axis-aligned box given by its two corners.</summary>
    public class Outline
    {
        public Outline(XYZ minimumPoint, XYZ maximumPoint)
        {
            MinimumPoint = minimumPoint;
            MaximumPoint = maximumPoint;
        }

        public XYZ MinimumPoint { get; set; }
        public XYZ MaximumPoint { get; set; }

        public bool IsEmpty
        {
            get { return MinimumPoint.X > MaximumPoint.X || MinimumPoint.Y > MaximumPoint.Y || MinimumPoint.Z > MaximumPoint.Z; }
        }

        public void AddPoint(XYZ point)
        {
            MinimumPoint = new XYZ(Math.Min(MinimumPoint.X, point.X), Math.Min(MinimumPoint.Y, point.Y), Math.Min(MinimumPoint.Z, point.Z));
            MaximumPoint = new XYZ(Math.Max(MaximumPoint.X, point.X), Math.Max(MaximumPoint.Y, point.Y), Math.Max(MaximumPoint.Z, point.Z));
        }

        public bool Contains(XYZ point, double tolerance)
        {
            return point.X >= MinimumPoint.X - tolerance && point.X <= MaximumPoint.X + tolerance
                && point.Y >= MinimumPoint.Y - tolerance && point.Y <= MaximumPoint.Y + tolerance
                && point.Z >= MinimumPoint.Z - tolerance && point.Z <= MaximumPoint.Z + tolerance;
        }

        public bool Intersects(Outline other, double tolerance)
        {
            return MinimumPoint.X <= other.MaximumPoint.X + tolerance && other.MinimumPoint.X <= MaximumPoint.X + tolerance
                && MinimumPoint.Y <= other.MaximumPoint.Y + tolerance && other.MinimumPoint.Y <= MaximumPoint.Y + tolerance
                && MinimumPoint.Z <= other.MaximumPoint.Z + tolerance && other.MinimumPoint.Z <= MaximumPoint.Z + tolerance;
        }
    }
}
