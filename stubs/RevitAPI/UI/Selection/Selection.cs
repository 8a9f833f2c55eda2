// Stand-in for the host's API (Revit), written from the add-in's calls: the document's selection and the picking prompts, answered from the preset picks given to the host program.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI.Selection
{
    public enum ObjectType
    {
        Nothing,
        Element,
        PointOnElement,
        Edge,
        Face,
        LinkedElement,
        Subelement
    }

    [Flags]
    public enum ObjectSnapTypes
    {
        None = 0,
        Endpoints = 1,
        Midpoints = 2,
        Nearest = 4,
        WorkPlaneGrid = 8,
        Intersections = 16,
        Centers = 32,
        Perpendicular = 64,
        Tangents = 128,
        Quadrants = 256,
        Points = 512
    }

    public interface ISelectionFilter
    {
        bool AllowElement(Element elem);
        bool AllowReference(Reference reference, XYZ position);
    }

    /// <summary>
    /// The elements selected in the UI (the 2012 API's live set: adding to it selects).
    /// </summary>
    public class SelElementSet : ElementSet
    {
        public static SelElementSet Create()
        {
            return new SelElementSet();
        }

        public void Add(Element element)
        {
            if (!Contains(element))
                Insert(element);
        }

        public void Remove(Element element)
        {
            Erase(element);
        }
    }

    public class Selection
    {
        private static readonly ConditionalWeakTable<Document, SelElementSet> _selections = new ConditionalWeakTable<Document, SelElementSet>();
        private static readonly Queue<string> _presetPicks = new Queue<string>();

        private readonly Document _document;

        internal Selection(Document document)
        {
            _document = document;
        }

        /// <summary>
        /// Queues the answer to a later prompt: an element id ("12", or "12@x,y,z" with the clicked point),
        /// several ids ("5,7" for PickObjects and rectangles) or a point ("3.0,4.0,0").
        /// </summary>
        internal static void QueuePick(string pick)
        {
            _presetPicks.Enqueue(pick);
        }

        internal static void ClearPicks()
        {
            _presetPicks.Clear();
        }

        public SelElementSet Elements
        {
            get { return _selections.GetValue(_document, d => new SelElementSet()); }
            set
            {
                SelElementSet current = Elements;
                if (ReferenceEquals(current, value))
                    return;
                List<Element> elements = new List<Element>();
                if (value != null)
                    foreach (Element element in value)
                        elements.Add(element);
                current.Clear();
                foreach (Element element in elements)
                    current.Add(element);
            }
        }

        public ICollection<ElementId> GetElementIds()
        {
            List<ElementId> ids = new List<ElementId>();
            foreach (Element element in Elements)
                ids.Add(element.Id);
            return ids;
        }

        public void SetElementIds(ICollection<ElementId> elementIds)
        {
            SelElementSet set = new SelElementSet();
            foreach (ElementId id in elementIds)
            {
                Element element = _document.GetElement(id);
                if (element != null)
                    set.Add(element);
            }
            Elements = set;
        }

        public Reference PickObject(ObjectType objectType)
        {
            return PickObject(objectType, null, null);
        }

        public Reference PickObject(ObjectType objectType, string statusPrompt)
        {
            return PickObject(objectType, null, statusPrompt);
        }

        public Reference PickObject(ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt)
        {
            while (true)
            {
                string pick = TakePick(statusPrompt);
                XYZ point;
                ElementId id = ParseElementPick(pick, out point);
                Element element = id != null ? _document.GetElement(id) : null;
                if (element != null)
                {
                    // The reference always names the whole element, whatever objectType asks for;
                    // in Revit an Edge, Face or PointOnElement pick gives a reference to that
                    // edge, face or point on the element.
                    Reference reference = new Reference(element.Id, point ?? PointOf(element));
                    if (selectionFilter == null || Allows(selectionFilter, objectType, element, reference))
                        return reference;
                }
                Console.Out.WriteLine("  (pick \"" + pick + "\" refused at this prompt)");
            }
        }

        public IList<Reference> PickObjects(ObjectType objectType, string statusPrompt)
        {
            return PickObjects(objectType, null, statusPrompt);
        }

        public IList<Reference> PickObjects(ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt)
        {
            List<Reference> references = new List<Reference>();
            foreach (Element element in PickElements(objectType, selectionFilter, statusPrompt))
                references.Add(new Reference(element.Id, PointOf(element)));
            return references;
        }

        public IList<Element> PickElementsByRectangle(string statusPrompt)
        {
            return PickElements(ObjectType.Element, null, statusPrompt);
        }

        public IList<Element> PickElementsByRectangle(ISelectionFilter selectionFilter, string statusPrompt)
        {
            return PickElements(ObjectType.Element, selectionFilter, statusPrompt);
        }

        public XYZ PickPoint(string statusPrompt)
        {
            return PickPoint(ObjectSnapTypes.None, statusPrompt);
        }

        /// <summary>
        /// snapSettings is ignored and no work plane is needed; Revit snaps the picked point by
        /// these settings and throws an InvalidOperationException when the active view has no work
        /// plane.
        /// </summary>
        public XYZ PickPoint(ObjectSnapTypes snapSettings, string statusPrompt)
        {
            while (true)
            {
                string pick = TakePick(statusPrompt);
                XYZ point = ParsePoint(pick);
                if (point != null)
                    return point;
                Console.Out.WriteLine("  (pick \"" + pick + "\" refused at this prompt)");
            }
        }

        /// <summary>
        /// Takes the next preset pick when it is a point; false (nothing taken) otherwise.
        /// </summary>
        internal static bool TryTakePoint(string statusPrompt, out XYZ point)
        {
            point = _presetPicks.Count > 0 ? ParsePoint(_presetPicks.Peek()) : null;
            if (point == null)
                return false;
            TakePick(statusPrompt);
            return true;
        }

        private List<Element> PickElements(ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt)
        {
            while (true)
            {
                string pick = TakePick(statusPrompt);
                List<Element> elements = new List<Element>();
                foreach (string part in pick.Split(','))
                {
                    int value;
                    if (!int.TryParse(part.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
                        continue;
                    Element element = _document.GetElement(new ElementId(value));
                    if (element == null)
                        continue;
                    if (selectionFilter == null || Allows(selectionFilter, objectType, element, new Reference(element.Id, PointOf(element))))
                        elements.Add(element);
                }
                if (elements.Count > 0)
                    return elements;
                Console.Out.WriteLine("  (pick \"" + pick + "\" refused at this prompt)");
            }
        }

        private static bool Allows(ISelectionFilter filter, ObjectType objectType, Element element, Reference reference)
        {
            if (!filter.AllowElement(element))
                return false;
            return objectType == ObjectType.Element || filter.AllowReference(reference, reference.GlobalPoint);
        }

        /// <summary>
        /// The next preset pick; with none left the user has pressed Esc.
        /// </summary>
        private static string TakePick(string statusPrompt)
        {
            if (_presetPicks.Count == 0)
            {
                Console.Out.WriteLine("Pick: " + statusPrompt + " -> cancelled");
                throw new Autodesk.Revit.Exceptions.OperationCanceledException("The user aborted the pick operation.");
            }
            string pick = _presetPicks.Dequeue();
            Console.Out.WriteLine("Pick: " + statusPrompt + " -> " + pick);
            return pick;
        }

        private static ElementId ParseElementPick(string pick, out XYZ point)
        {
            point = null;
            string idText = pick;
            int at = pick.IndexOf('@');
            if (at >= 0)
            {
                idText = pick.Substring(0, at);
                point = ParsePoint(pick.Substring(at + 1));
            }
            int value;
            if (!int.TryParse(idText.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
                return null;
            return new ElementId(value);
        }

        private static XYZ ParsePoint(string text)
        {
            string[] parts = text.Split(',');
            if (parts.Length != 3)
                return null;
            double[] values = new double[3];
            for (int i = 0; i < 3; i++)
                if (!double.TryParse(parts[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out values[i]))
                    return null;
            return new XYZ(values[0], values[1], values[2]);
        }

        /// <summary>
        /// Where a click on the element lands when no point was given: its location point or the middle of its location curve.
        /// </summary>
        private static XYZ PointOf(Element element)
        {
            LocationPoint locationPoint = element.Location as LocationPoint;
            if (locationPoint != null)
                return locationPoint.Point;
            LocationCurve locationCurve = element.Location as LocationCurve;
            if (locationCurve != null && locationCurve.Curve != null)
                return locationCurve.Curve.Evaluate(0.5, true);
            return null;
        }
    }
}
