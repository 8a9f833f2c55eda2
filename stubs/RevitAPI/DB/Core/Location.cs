// Stand-in for the host's API (Revit), written from the add-in's calls: element locations (a point or a curve) and ElementTransformUtils (move, copy, rotate, mirror).

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Location
    {
        internal Location() { }

        internal Element Owner { get; set; }

        public virtual bool Move(XYZ translation) { return Transform(DB.Transform.CreateTranslation(translation)); }

        public virtual bool Rotate(Line axis, double angle)
        {
            return Transform(DB.Transform.CreateRotationAtPoint(axis.Direction, angle, axis.Origin));
        }

        internal virtual bool Transform(Transform transform) { return false; }

        internal virtual Location Copy() { return new Location(); }

        internal static string Text(XYZ p)
        {
            return p == null ? "" : string.Format(CultureInfo.InvariantCulture, "{0:R},{1:R},{2:R}", p.X, p.Y, p.Z);
        }

        internal void NoteChange(string oldText, string newText, Action undo)
        {
            if (Owner != null && Owner.Document != null)
                Owner.Document.NoteModified(Owner, "Location", oldText, newText, undo);
        }
    }

    public class LocationPoint : Location
    {
        private XYZ _point;
        private double _rotation;

        internal LocationPoint(XYZ point) : this(point, 0) { }

        internal LocationPoint(XYZ point, double rotation) { _point = point; _rotation = rotation; }

        public bool IsReadOnly { get { return false; } }

        public XYZ Point
        {
            get { return _point; }
            set { Set(value, _rotation); }
        }

        /// <summary>The rotation about the Z axis through the point, in radians.</summary>
        public double Rotation { get { return _rotation; } internal set { Set(_point, value); } }

        private void Set(XYZ point, double rotation)
        {
            XYZ oldPoint = _point;
            double oldRotation = _rotation;
            _point = point;
            _rotation = rotation;
            NoteChange(Text(oldPoint), Text(point), () => { _point = oldPoint; _rotation = oldRotation; });
            if (Owner != null) Owner.AfterMove();
        }

        internal override bool Transform(Transform transform)
        {
            XYZ x = transform.OfVector(XYZ.BasisX);
            double turn = Math.Atan2(x.Y, x.X);
            Set(transform.OfPoint(_point), _rotation + turn);
            return true;
        }

        internal override Location Copy() { return new LocationPoint(_point, _rotation); }
    }

    public class LocationCurve : Location
    {
        private Curve _curve;

        internal LocationCurve(Curve curve) { _curve = curve; }

        public Curve Curve
        {
            get { return _curve; }
            set
            {
                Curve old = _curve;
                _curve = value;
                NoteChange(CurveText(old), CurveText(value), () => _curve = old);
            }
        }

        internal override bool Transform(Transform transform)
        {
            Curve = _curve.CreateTransformed(transform);
            return true;
        }

        internal override Location Copy() { return new LocationCurve(_curve); }

        /// <summary>The other curve-driven elements of the same kind that meet this one's end (0 start, 1 end), where joins are allowed.</summary>
        public ElementArray get_ElementsAtJoin(int end)
        {
            ElementArray result = new ElementArray();
            if (Owner == null || Owner.Document == null || _curve == null) return result;
            Wall wall = Owner as Wall;
            if (wall != null && !wall.JoinAllowed[end]) return result;
            XYZ point = _curve.GetEndPoint(end);
            foreach (Element other in Owner.Document.AllElements)
            {
                if (other == Owner || other.GetType() != Owner.GetType()) continue;
                LocationCurve lc = other.Location as LocationCurve;
                if (lc == null || lc.Curve == null) continue;
                Wall otherWall = other as Wall;
                for (int otherEnd = 0; otherEnd < 2; otherEnd++)
                {
                    bool touches = lc.Curve.GetEndPoint(otherEnd).DistanceTo(point) < JoinTolerance;
                    if (touches && (otherWall == null || otherWall.JoinAllowed[otherEnd])) { result.Append(other); break; }
                    if (otherEnd == 1 && !touches && lc.Curve.Distance(point) < JoinTolerance) result.Append(other);
                }
            }
            return result;
        }

        private const double JoinTolerance = 1e-3;

        internal static string CurveText(Curve c)
        {
            return c == null ? "" : Text(c.GetEndPoint(0)) + ";" + Text(c.GetEndPoint(1));
        }
    }

    public static class ElementTransformUtils
    {
        public static void MoveElement(Document document, ElementId elementToMove, XYZ translation)
        {
            Get(document, elementToMove).Location.Move(translation);
        }

        public static void MoveElements(Document document, ICollection<ElementId> elementsToMove, XYZ translation)
        {
            foreach (ElementId id in elementsToMove) MoveElement(document, id, translation);
        }

        public static void RotateElement(Document document, ElementId elementToRotate, Line axis, double angle)
        {
            Get(document, elementToRotate).Location.Rotate(axis, angle);
        }

        public static void RotateElements(Document document, ICollection<ElementId> elementsToRotate, Line axis, double angle)
        {
            foreach (ElementId id in elementsToRotate) RotateElement(document, id, axis, angle);
        }

        public static ICollection<ElementId> CopyElement(Document document, ElementId elementToCopy, XYZ translation)
        {
            return CopyElements(document, new List<ElementId> { elementToCopy }, translation);
        }

        /// <summary>Copies the elements (own parameters and location) into the document, moved by the translation.</summary>
        public static ICollection<ElementId> CopyElements(Document document, ICollection<ElementId> elementsToCopy, XYZ translation)
        {
            List<ElementId> copies = new List<ElementId>();
            foreach (ElementId id in elementsToCopy)
            {
                Element copy = Get(document, id).CopyElement();
                document.AddElement(copy);
                if (copy.Location != null && translation != null && !translation.IsZeroLength()) copy.Location.Move(translation);
                copies.Add(copy.Id);
            }
            return copies;
        }

        /// <summary>Creates a mirrored copy of the element about the plane.</summary>
        public static void MirrorElement(Document document, ElementId elementToMirror, Plane plane)
        {
            Element copy = Get(document, elementToMirror).CopyElement();
            document.AddElement(copy);
            copy.Location.Transform(Reflection(plane));
        }

        public static void MirrorElements(Document document, ICollection<ElementId> elementsToMirror, Plane plane)
        {
            foreach (ElementId id in elementsToMirror) MirrorElement(document, id, plane);
        }

        private static Transform Reflection(Plane plane)
        {
            XYZ n = plane.Normal.Normalize();
            Func<XYZ, XYZ> reflect = v => v.Subtract(n.Multiply(2 * v.DotProduct(n)));
            Transform t = DB.Transform.Identity;
            t.BasisX = reflect(XYZ.BasisX);
            t.BasisY = reflect(XYZ.BasisY);
            t.BasisZ = reflect(XYZ.BasisZ);
            t.Origin = n.Multiply(2 * plane.Origin.DotProduct(n));
            return t;
        }

        private static Element Get(Document document, ElementId id)
        {
            Element element = document.GetElement(id);
            if (element == null) throw new Autodesk.Revit.Exceptions.ArgumentException("The element " + id + " does not exist in the document.");
            if (element.Location == null) throw new Autodesk.Revit.Exceptions.InvalidOperationException("The element " + id + " has no location to transform.");
            return element;
        }
    }
}
