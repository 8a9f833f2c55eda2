// Stand-in for the host's API (Revit), written from the add-in's calls: the geometry collections (CurveArray, FaceArray, EdgeArray, EdgeArrayArray, GeometryObjectArray, IntersectionResultArray) and their iterators.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    /// <summary>Common body of the host's indexed geometry arrays.</summary>
    public abstract class GeometryArray<T> : IEnumerable where T : class
    {
        internal readonly List<T> Items = new List<T>();

        public int Size { get { return Items.Count; } }
        public bool IsEmpty { get { return Items.Count == 0; } }

        [System.Runtime.CompilerServices.IndexerName("Item_")]
        public T this[int index]
        {
            get { return Items[index]; }
            set { Items[index] = value; }
        }

        public T get_Item(int index) { return Items[index]; }
        public void set_Item(int index, T item) { Items[index] = item; }

        public void Append(T item) { Items.Add(item); }
        public void Insert(T item, int index) { Items.Insert(index, item); }
        public void Clear() { Items.Clear(); }

        public IEnumerator GetEnumerator() { return Items.GetEnumerator(); }
    }

    /// <summary>Common body of the host's array and set iterators.</summary>
    public abstract class ListIterator : IEnumerator
    {
        private readonly IList items;
        private int position = -1;

        internal ListIterator(IList items) { this.items = items; }

        public object Current { get { return items[position]; } }
        public bool MoveNext() { return ++position < items.Count; }
        public void Reset() { position = -1; }
    }

    public class CurveArray : GeometryArray<Curve>
    {
        public CurveArray() { }

        public CurveArrayIterator ForwardIterator() { return new CurveArrayIterator(Items); }
    }

    public class CurveArrayIterator : ListIterator
    {
        internal CurveArrayIterator(IList items) : base(items) { }
    }

    public class FaceArray : GeometryArray<Face>
    {
        public FaceArray() { }

        public FaceArrayIterator ForwardIterator() { return new FaceArrayIterator(Items); }
    }

    public class FaceArrayIterator : ListIterator
    {
        internal FaceArrayIterator(IList items) : base(items) { }
    }

    public class EdgeArray : GeometryArray<Edge>
    {
        public EdgeArray() { }

        public EdgeArrayIterator ForwardIterator() { return new EdgeArrayIterator(Items); }
    }

    public class EdgeArrayIterator : ListIterator
    {
        internal EdgeArrayIterator(IList items) : base(items) { }
    }

    public class EdgeArrayArray : GeometryArray<EdgeArray>
    {
        public EdgeArrayArray() { }

        public EdgeArrayArrayIterator ForwardIterator() { return new EdgeArrayArrayIterator(Items); }
    }

    public class EdgeArrayArrayIterator : ListIterator
    {
        internal EdgeArrayArrayIterator(IList items) : base(items) { }
    }

    public class GeometryObjectArray : GeometryArray<GeometryObject>
    {
        public GeometryObjectArray() { }

        public GeometryObjectArrayIterator ForwardIterator() { return new GeometryObjectArrayIterator(Items); }
    }

    public class GeometryObjectArrayIterator : ListIterator
    {
        internal GeometryObjectArrayIterator(IList items) : base(items) { }
    }

    public class IntersectionResultArray : GeometryArray<IntersectionResult>
    {
        public IntersectionResultArray() { }
    }

    /// <summary>The result of a projection or intersection.</summary>
    public class IntersectionResult
    {
        internal IntersectionResult(XYZ point, double parameter, double distance)
        {
            XYZPoint = point;
            Parameter = parameter;
            Distance = distance;
        }

        internal IntersectionResult(XYZ point, UV uvPoint, double distance)
        {
            XYZPoint = point;
            UVPoint = uvPoint;
            Distance = distance;
        }

        public XYZ XYZPoint { get; private set; }
        /// <summary>
        /// Revit's IntersectionResult exposes UVPoint publicly, but this stub makes it internal, so
        /// add-in code built against the stub cannot read it.
        /// </summary>
        internal UV UVPoint { get; private set; }
        public double Parameter { get; private set; }
        public double Distance { get; private set; }
    }
}
