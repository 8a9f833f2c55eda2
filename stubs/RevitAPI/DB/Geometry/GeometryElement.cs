// Stand-in for the host's API (Revit), written from the add-in's calls: GeometryObject, GeometryElement, GeometryInstance, Options, Reference and ReferenceWithContext.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public abstract class GeometryObject
    {
        internal GeometryObject() { }

        /// <summary>The element whose geometry holds this object (set by GeometryElement.Of).</summary>
        internal ElementId OwnerId { get; set; }

        /// <summary>A copy moved by the transform.</summary>
        internal abstract GeometryObject TransformedBy(Transform transform);

        /// <summary>Gives this object (and what it holds) to the element.</summary>
        internal virtual void SetOwner(ElementId ownerId) { OwnerId = ownerId; }
    }

    /// <summary>An element's geometry: solids, curves and instances of symbol geometry.</summary>
    public class GeometryElement : GeometryObject, IEnumerable<GeometryObject>
    {
        private readonly List<GeometryObject> objects;

        internal GeometryElement(IEnumerable<GeometryObject> objects)
        {
            this.objects = new List<GeometryObject>(objects);
        }

        /// <summary>The geometry of an element: its objects' references point at the element.</summary>
        internal static GeometryElement Of(Element owner, IEnumerable<GeometryObject> objects)
        {
            var geometry = new GeometryElement(objects);
            geometry.SetOwner(owner.Id);
            return geometry;
        }

        internal override void SetOwner(ElementId ownerId)
        {
            base.SetOwner(ownerId);
            foreach (GeometryObject o in objects)
                o.SetOwner(ownerId);
        }

        /// <summary>The objects (2012 API).</summary>
        public GeometryObjectArray Objects
        {
            get
            {
                var array = new GeometryObjectArray();
                foreach (GeometryObject o in objects)
                    array.Append(o);
                return array;
            }
        }

        internal GeometryElement GetTransformed(Transform transform)
        {
            return (GeometryElement)TransformedBy(transform);
        }

        internal override GeometryObject TransformedBy(Transform transform)
        {
            var result = new GeometryElement(objects.Select(o => o.TransformedBy(transform)));
            result.OwnerId = OwnerId;
            return result;
        }

        /// <summary>The box around all points of the geometry.</summary>
        internal BoundingBoxXYZ GetBoundingBox() { return BoundingBoxXYZ.Of(Points(this)); }

        internal static IEnumerable<XYZ> Points(GeometryObject o)
        {
            var element = o as GeometryElement;
            if (element != null)
                return element.objects.SelectMany(Points);
            var instance = o as GeometryInstance;
            if (instance != null)
                return Points(instance.GetInstanceGeometry());
            var solid = o as Solid;
            if (solid != null)
                return solid.Faces.Cast<Face>().SelectMany(f => f.Triangulate().Vertices);
            var curve = o as Curve;
            if (curve != null && curve.IsBound)
                return curve.Tessellate();
            var mesh = o as Mesh;
            if (mesh != null)
                return mesh.Vertices;
            return Enumerable.Empty<XYZ>();
        }

        public IEnumerator<GeometryObject> GetEnumerator() { return objects.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>A family symbol's geometry placed by a transform.</summary>
    public class GeometryInstance : GeometryObject
    {
        private readonly GeometryElement symbolGeometry;

        internal GeometryInstance(GeometryElement symbolGeometry, Transform transform)
        {
            this.symbolGeometry = symbolGeometry;
            Transform = transform;
        }

        public Transform Transform { get; private set; }

        /// <summary>The symbol's geometry in its own coordinates (2012 API).</summary>
        public GeometryElement SymbolGeometry { get { return symbolGeometry; } }

        public GeometryElement GetSymbolGeometry() { return symbolGeometry; }

        /// <summary>The symbol's geometry placed in the model.</summary>
        public GeometryElement GetInstanceGeometry() { return symbolGeometry.GetTransformed(Transform); }

        internal override void SetOwner(ElementId ownerId)
        {
            base.SetOwner(ownerId);
            symbolGeometry.SetOwner(ownerId);
        }

        internal override GeometryObject TransformedBy(Transform transform)
        {
            var result = new GeometryInstance(symbolGeometry, transform.Multiply(Transform));
            result.OwnerId = OwnerId;
            return result;
        }
    }

    /// <summary>What an element's geometry is to hold.</summary>
    public class Options
    {
        public Options()
        {
            DetailLevel = DetailLevels.Medium;
        }

        public bool ComputeReferences { get; set; }
        public DetailLevels DetailLevel { get; set; }
        public bool IncludeNonVisibleObjects { get; set; }
    }

    /// <summary>A reference to an element, or to a geometry object (face, edge, curve) of it.</summary>
    public class Reference
    {
        public Reference(Element element)
        {
            ElementId = element.Id;
        }

        internal Reference(ElementId elementId, XYZ globalPoint)
        {
            ElementId = elementId;
            GlobalPoint = globalPoint;
        }

        internal Reference(GeometryObject geometryObject)
        {
            GeometryObject = geometryObject;
        }

        /// <summary>The element: for a geometry object, the element its geometry belongs to.</summary>
        public ElementId ElementId
        {
            get { return elementId ?? (GeometryObject != null ? GeometryObject.OwnerId : null) ?? ElementId.InvalidElementId; }
            private set { elementId = value; }
        }

        private ElementId elementId;

        /// <summary>The picked point, when the reference came from a pick.</summary>
        public XYZ GlobalPoint { get; internal set; }

        /// <summary>The referenced face, edge or curve (null for an element reference).</summary>
        internal GeometryObject GeometryObject { get; private set; }
    }

    /// <summary>A reference found by a ray, with its distance from the ray's origin.</summary>
    public class ReferenceWithContext
    {
        private readonly Reference reference;

        internal ReferenceWithContext(Reference reference, double proximity)
        {
            this.reference = reference;
            Proximity = proximity;
        }

        public double Proximity { get; private set; }

        public Reference GetReference() { return reference; }
    }
}
