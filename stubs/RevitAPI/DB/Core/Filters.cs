// Stand-in for the host's API (Revit), written from the add-in's calls: element filters (by class, category, type-ness, view, bounding box, solid, parameter rule; logical and/or), each a real test of an element.

using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public abstract class ElementFilter : IDisposable
    {
        internal ElementFilter(bool inverted) { Inverted = inverted; }

        public bool Inverted { get; private set; }

        /// <summary>The test itself, before inversion.</summary>
        internal abstract bool Matches(Element element);

        public virtual bool PassesFilter(Element element)
        {
            return element != null && Matches(element) != Inverted;
        }

        public bool PassesFilter(Document document, ElementId id)
        {
            return PassesFilter(document.GetElement(id));
        }

        /// <summary>
        /// Disposing does nothing here; in Revit it frees the filter's native object.
        /// </summary>
        public void Dispose() { }
    }

    /// <summary>
    /// Quick and slow filters run the same way in this stub, by testing each element in memory. In
    /// Revit, only quick filters can reject an element without expanding it from the model
    /// database.
    /// </summary>
    public abstract class ElementQuickFilter : ElementFilter
    {
        internal ElementQuickFilter(bool inverted) : base(inverted) { }
    }

    public abstract class ElementSlowFilter : ElementFilter
    {
        internal ElementSlowFilter(bool inverted) : base(inverted) { }
    }

    public abstract class ElementLogicalFilter : ElementFilter
    {
        protected readonly List<ElementFilter> Filters;

        internal ElementLogicalFilter(IEnumerable<ElementFilter> filters) : base(false)
        {
            Filters = filters.ToList();
        }

        public IList<ElementFilter> GetFilters() { return Filters.ToList(); }
    }

    public class LogicalAndFilter : ElementLogicalFilter
    {
        public LogicalAndFilter(ElementFilter filter1, ElementFilter filter2) : base(new[] { filter1, filter2 }) { }
        public LogicalAndFilter(IList<ElementFilter> filters) : base(filters) { }

        internal override bool Matches(Element element) { return Filters.All(f => f.PassesFilter(element)); }
    }

    public class LogicalOrFilter : ElementLogicalFilter
    {
        public LogicalOrFilter(ElementFilter filter1, ElementFilter filter2) : base(new[] { filter1, filter2 }) { }
        public LogicalOrFilter(IList<ElementFilter> filters) : base(filters) { }

        internal override bool Matches(Element element) { return Filters.Any(f => f.PassesFilter(element)); }
    }

    /// <summary>Elements of the class or of a class derived from it.</summary>
    public class ElementClassFilter : ElementQuickFilter
    {
        public ElementClassFilter(Type type) : this(type, false) { }
        public ElementClassFilter(Type type, bool inverted) : base(inverted) { ElementClass = type; }

        public Type ElementClass { get; private set; }

        internal override bool Matches(Element element) { return ElementClass.IsInstanceOfType(element); }
    }

    public class ElementCategoryFilter : ElementQuickFilter
    {
        public ElementCategoryFilter(BuiltInCategory category) : this(new ElementId(category), false) { }
        public ElementCategoryFilter(BuiltInCategory category, bool inverted) : this(new ElementId(category), inverted) { }
        public ElementCategoryFilter(ElementId categoryId) : this(categoryId, false) { }
        public ElementCategoryFilter(ElementId categoryId, bool inverted) : base(inverted) { CategoryId = categoryId; }

        public ElementId CategoryId { get; private set; }

        internal override bool Matches(Element element)
        {
            // Only the element's built-in category is compared, so an element whose category is
            // not a built-in one never passes, even when CategoryId names that category. Revit
            // compares the element's category id itself.
            return element.BuiltInCategory != BuiltInCategory.INVALID && (int)element.BuiltInCategory == CategoryId.IntegerValue;
        }
    }

    public class ElementMulticategoryFilter : ElementQuickFilter
    {
        private readonly HashSet<int> _categories;

        public ElementMulticategoryFilter(ICollection<BuiltInCategory> categories) : this(categories, false) { }
        public ElementMulticategoryFilter(ICollection<BuiltInCategory> categories, bool inverted) : base(inverted)
        {
            _categories = new HashSet<int>(categories.Select(c => (int)c));
        }
        public ElementMulticategoryFilter(ICollection<ElementId> categoryIds) : this(categoryIds, false) { }
        public ElementMulticategoryFilter(ICollection<ElementId> categoryIds, bool inverted) : base(inverted)
        {
            _categories = new HashSet<int>(categoryIds.Select(c => c.IntegerValue));
        }

        internal override bool Matches(Element element)
        {
            return element.BuiltInCategory != BuiltInCategory.INVALID && _categories.Contains((int)element.BuiltInCategory);
        }
    }

    public class ElementIsElementTypeFilter : ElementQuickFilter
    {
        public ElementIsElementTypeFilter() : base(false) { }
        public ElementIsElementTypeFilter(bool inverted) : base(inverted) { }

        internal override bool Matches(Element element) { return element is ElementType; }
    }

    public class ElementOwnerViewFilter : ElementQuickFilter
    {
        private readonly ElementId _viewId;

        public ElementOwnerViewFilter(ElementId viewId) : this(viewId, false) { }
        public ElementOwnerViewFilter(ElementId viewId, bool inverted) : base(inverted) { _viewId = viewId; }

        internal override bool Matches(Element element) { return element.OwnerViewId == _viewId; }
    }

    public class ElementIsCurveDrivenFilter : ElementQuickFilter
    {
        public ElementIsCurveDrivenFilter() : base(false) { }
        public ElementIsCurveDrivenFilter(bool inverted) : base(inverted) { }

        internal override bool Matches(Element element) { return element.Location is LocationCurve; }
    }

    public class FamilyInstanceFilter : ElementSlowFilter
    {
        private readonly ElementId _symbolId;

        /// <summary>
        /// The document argument is ignored and the symbol id is not checked here, unlike Revit,
        /// which throws an ArgumentException when the id is not a family symbol.
        /// </summary>
        public FamilyInstanceFilter(Document document, ElementId familySymbolId) : base(false) { _symbolId = familySymbolId; }

        internal override bool Matches(Element element) { return element is FamilyInstance && element.GetTypeId() == _symbolId; }
    }

    /// <summary>Elements whose bounding box meets the outline (within the tolerance).</summary>
    public class BoundingBoxIntersectsFilter : ElementQuickFilter
    {
        private readonly Outline _outline;

        public BoundingBoxIntersectsFilter(Outline outline) : this(outline, 0.0, false) { }
        public BoundingBoxIntersectsFilter(Outline outline, bool inverted) : this(outline, 0.0, inverted) { }
        public BoundingBoxIntersectsFilter(Outline outline, double tolerance) : this(outline, tolerance, false) { }
        public BoundingBoxIntersectsFilter(Outline outline, double tolerance, bool inverted) : base(inverted)
        {
            _outline = outline;
            Tolerance = tolerance;
        }

        public double Tolerance { get; set; }

        internal override bool Matches(Element element)
        {
            Outline box = FilterGeometry.OutlineOf(element);
            return box != null && box.Intersects(_outline, Tolerance);
        }
    }

    public class BoundingBoxContainsPointFilter : ElementQuickFilter
    {
        private readonly XYZ _point;

        public BoundingBoxContainsPointFilter(XYZ point) : this(point, 0.0, false) { }
        public BoundingBoxContainsPointFilter(XYZ point, bool inverted) : this(point, 0.0, inverted) { }
        public BoundingBoxContainsPointFilter(XYZ point, double tolerance) : this(point, tolerance, false) { }
        public BoundingBoxContainsPointFilter(XYZ point, double tolerance, bool inverted) : base(inverted)
        {
            _point = point;
            Tolerance = tolerance;
        }

        public double Tolerance { get; set; }

        internal override bool Matches(Element element)
        {
            Outline box = FilterGeometry.OutlineOf(element);
            return box != null && box.Contains(_point, Tolerance);
        }
    }

    /// <summary>Elements whose solid geometry meets the solid: a point of one lies inside the other.</summary>
    public class ElementIntersectsSolidFilter : ElementSlowFilter
    {
        private readonly Solid _solid;

        public ElementIntersectsSolidFilter(Solid solid) : this(solid, false) { }
        public ElementIntersectsSolidFilter(Solid solid, bool inverted) : base(inverted) { _solid = solid; }

        public Solid GetSolid() { return _solid; }

        /// <summary>
        /// Revit tests the element's real geometry against the solid exactly. This stub first needs
        /// the bounding boxes to meet, then decides by sample points lying inside the other solid
        /// or by edges crossing its faces, so its answer depends on how well those samples cover
        /// the shapes.
        /// </summary>
        internal override bool Matches(Element element)
        {
            BoundingBoxXYZ solidBox = _solid.GetBoundingBox();
            Outline box = FilterGeometry.OutlineOf(element);
            if (solidBox == null || box == null || !box.Intersects(new Outline(solidBox.Min, solidBox.Max), 0.0)) return false;
            List<Solid> solids = FilterGeometry.SolidsOf(element.get_Geometry(new Options())).Where(s => s.Volume > 0).ToList();
            foreach (Solid s in solids)
            {
                if (FilterGeometry.SamplePoints(s).Any(p => _solid.Contains(p))) return true;
                if (FilterGeometry.SamplePoints(_solid).Any(p => s.Contains(p))) return true;
                if (FilterGeometry.EdgesCross(s, _solid) || FilterGeometry.EdgesCross(_solid, s)) return true;
            }
            return false;
        }
    }

    internal static class FilterGeometry
    {
        internal static Outline OutlineOf(Element element)
        {
            BoundingBoxXYZ box = element.get_BoundingBox(null);
            if (box == null || box.Min == null || box.Max == null) return null;
            if (box.Transform == null) return new Outline(box.Min, box.Max);
            Outline outline = new Outline(box.Transform.OfPoint(box.Min), box.Transform.OfPoint(box.Min));
            foreach (double x in new[] { box.Min.X, box.Max.X })
                foreach (double y in new[] { box.Min.Y, box.Max.Y })
                    foreach (double z in new[] { box.Min.Z, box.Max.Z })
                        outline.AddPoint(box.Transform.OfPoint(new XYZ(x, y, z)));
            return outline;
        }

        internal static IEnumerable<Solid> SolidsOf(IEnumerable<GeometryObject> objects)
        {
            if (objects == null) yield break;
            foreach (GeometryObject o in objects)
            {
                Solid solid = o as Solid;
                if (solid != null) { yield return solid; continue; }
                GeometryInstance instance = o as GeometryInstance;
                if (instance != null)
                    foreach (Solid s in SolidsOf(instance.GetInstanceGeometry())) yield return s;
                GeometryElement nested = o as GeometryElement;
                if (nested != null)
                    foreach (Solid s in SolidsOf(nested)) yield return s;
            }
        }

        /// <summary>True when an edge of a passes through a face of b (as a pipe through a clearance whose corners all lie outside it); an edge ending on a face doesn't count.</summary>
        internal static bool EdgesCross(Solid a, Solid b)
        {
            foreach (Edge edge in a.Edges)
            {
                Curve curve = edge.AsCurve();
                XYZ start = curve.GetEndPoint(0), end = curve.GetEndPoint(1);
                foreach (Face face in b.Faces)
                {
                    IntersectionResultArray results;
                    if (face.Intersect(curve, out results) == SetComparisonResult.Overlap
                        && results.Cast<IntersectionResult>().Any(r => !r.XYZPoint.IsAlmostEqualTo(start, 1e-6) && !r.XYZPoint.IsAlmostEqualTo(end, 1e-6)))
                        return true;
                }
            }
            return false;
        }

        /// <summary>The solid's vertices, edge midpoints and centroid, nudged a hair inwards so that touching faces don't count.</summary>
        internal static IEnumerable<XYZ> SamplePoints(Solid solid)
        {
            XYZ centre = solid.ComputeCentroid();
            List<XYZ> points = new List<XYZ> { centre };
            foreach (Edge edge in solid.Edges)
            {
                IList<XYZ> t = edge.Tessellate();
                points.AddRange(t);
                points.Add(edge.Evaluate(0.5));
            }
            foreach (XYZ p in points)
            {
                XYZ towards = centre.Subtract(p);
                double length = towards.GetLength();
                yield return length < 1e-9 ? p : p.Add(towards.Multiply(Math.Min(1e-4, length / 2) / length));
            }
        }
    }

    // ---- parameter rules ----

    public class ElementParameterFilter : ElementSlowFilter
    {
        private readonly List<FilterRule> _rules;

        public ElementParameterFilter(FilterRule rule) : this(new List<FilterRule> { rule }, false) { }
        public ElementParameterFilter(FilterRule rule, bool inverted) : this(new List<FilterRule> { rule }, inverted) { }
        public ElementParameterFilter(IList<FilterRule> rules) : this(rules, false) { }
        public ElementParameterFilter(IList<FilterRule> rules, bool inverted) : base(inverted) { _rules = rules.ToList(); }

        public IList<FilterRule> GetRules() { return _rules.ToList(); }

        internal override bool Matches(Element element) { return _rules.All(r => r.ElementPasses(element)); }
    }

    public abstract class FilterRule
    {
        internal FilterRule() { }

        public bool ElementPasses(Element element) { return Passes(element); }

        internal abstract bool Passes(Element element);
    }

    /// <summary>Gives a rule the element's value of one parameter, by the parameter's id.</summary>
    public class ParameterValueProvider
    {
        public ParameterValueProvider(ElementId parameter) { Parameter = parameter; }

        public ElementId Parameter { get; set; }

        internal Parameter Find(Element element)
        {
            return element.ParameterList.FirstOrDefault(p => p.Id == Parameter);
        }

        public bool IsStringValueSupported(Element element)
        {
            Parameter p = Find(element);
            return p != null && p.StorageType == StorageType.String;
        }
    }

    public abstract class FilterStringRuleEvaluator
    {
        internal FilterStringRuleEvaluator() { }

        internal abstract bool Evaluate(string value, string ruleString, bool caseSensitive);
    }

    public class FilterStringEquals : FilterStringRuleEvaluator
    {
        public FilterStringEquals() { }

        internal override bool Evaluate(string value, string ruleString, bool caseSensitive)
        {
            return string.Equals(value, ruleString, caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
        }
    }

    public class FilterStringRule : FilterRule
    {
        private readonly ParameterValueProvider _provider;
        private readonly FilterStringRuleEvaluator _evaluator;
        private readonly bool _caseSensitive;

        public FilterStringRule(ParameterValueProvider valueProvider, FilterStringRuleEvaluator evaluator, string ruleString, bool caseSensitive)
        {
            _provider = valueProvider;
            _evaluator = evaluator;
            RuleString = ruleString;
            _caseSensitive = caseSensitive;
        }

        public string RuleString { get; set; }

        internal override bool Passes(Element element)
        {
            Parameter p = _provider.Find(element);
            return p != null && p.StorageType == StorageType.String && _evaluator.Evaluate(p.AsString(), RuleString, _caseSensitive);
        }
    }
}
