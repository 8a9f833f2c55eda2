// Stand-in for the host's API (Revit), written from the add-in's calls: pipe size settings (material -> connection -> schedule -> sizes) and plumbing utilities.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.Revit.DB.Plumbing
{
    public class PipeConnectionType : Autodesk.Revit.DB.Element
    {
        protected internal PipeConnectionType() { }
    }

    public class PipeMaterialType : Autodesk.Revit.DB.Element
    {
        protected internal PipeMaterialType() { }
    }

    /// <summary>A pipe schedule (class). Its sizes are kept per material and connection: &lt;Size material="id" connection="id" nominal="" inner="" outer=""/&gt;.</summary>
    public class PipeScheduleType : Autodesk.Revit.DB.Element
    {
        internal readonly List<KeyValuePair<KeyValuePair<int, int>, MEPSize>> Sizes = new List<KeyValuePair<KeyValuePair<int, int>, MEPSize>>();

        protected internal PipeScheduleType() { }

        protected internal override void ReadXml(XElement e)
        {
            base.ReadXml(e);
            foreach (XElement s in e.Elements("Size"))
            {
                // Each size is marked as used in size lists and in sizing, because the file stores
                // no such flags; in Revit either flag can be false.
                Sizes.Add(new KeyValuePair<KeyValuePair<int, int>, MEPSize>(
                    new KeyValuePair<int, int>((int?)s.Attribute("material") ?? -1, (int?)s.Attribute("connection") ?? -1),
                    new MEPSize(KindXml.Double(s, "nominal"), KindXml.Double(s, "inner"), KindXml.Double(s, "outer"), true, true)));
            }
        }

        protected internal override void WriteXml(XElement e)
        {
            base.WriteXml(e);
            foreach (var s in Sizes)
            {
                e.Add(new XElement("Size", new XAttribute("material", s.Key.Key), new XAttribute("connection", s.Key.Value),
                    new XAttribute("nominal", KindXml.Format(s.Value.NominalDiameter)), new XAttribute("inner", KindXml.Format(s.Value.InnerDiameter)),
                    new XAttribute("outer", KindXml.Format(s.Value.OuterDiameter))));
            }
        }
    }

    /// <summary>The document's pipe sizes, gathered from its schedule types.</summary>
    public class PipeSizeSettings
    {
        private readonly List<KeyValuePair<ElementId, PipeConnections>> _materials;

        private PipeSizeSettings(List<KeyValuePair<ElementId, PipeConnections>> materials)
        {
            _materials = materials;
        }

        public static PipeSizeSettings GetPipeSizeSettings(Document document)
        {
            var entries = document.AllElements.OfType<PipeScheduleType>()
                .SelectMany(s => s.Sizes.Select(x => new { Material = x.Key.Key, Connection = x.Key.Value, Schedule = s.Id.IntegerValue, Size = x.Value }))
                .ToList();
            var materials = entries.GroupBy(x => x.Material).Select(m => new KeyValuePair<ElementId, PipeConnections>(new ElementId(m.Key),
                new PipeConnections(m.GroupBy(x => x.Connection).Select(c => new KeyValuePair<ElementId, PipeSchedules>(new ElementId(c.Key),
                    new PipeSchedules(c.GroupBy(x => x.Schedule).Select(s => new KeyValuePair<ElementId, PipeSizes>(new ElementId(s.Key),
                        new PipeSizes(s.Select(x => x.Size).ToList()))).ToList()))).ToList()))).ToList();
            return new PipeSizeSettings(materials);
        }

        public PipeSizeSettingIterator GetPipeSizeSettingIterator()
        {
            return new PipeSizeSettingIterator(_materials);
        }
    }

    /// <summary>Forward iterator over a list (shared by the pipe-size iterators).</summary>
    public abstract class PipeIteratorBase<T>
    {
        private readonly IList<T> _items;
        private int _index = -1;

        internal PipeIteratorBase(IList<T> items)
        {
            _items = items;
        }

        public T Current { get { return _items[_index]; } }

        public bool MoveNext()
        {
            _index++;
            return _index < _items.Count;
        }

        public void Reset()
        {
            _index = -1;
        }
    }

    public class PipeSizeSettingIterator : PipeIteratorBase<KeyValuePair<ElementId, PipeConnections>>
    {
        internal PipeSizeSettingIterator(IList<KeyValuePair<ElementId, PipeConnections>> items) : base(items) { }
    }

    public class PipeConnections
    {
        private readonly IList<KeyValuePair<ElementId, PipeSchedules>> _items;

        internal PipeConnections(IList<KeyValuePair<ElementId, PipeSchedules>> items)
        {
            _items = items;
        }

        public PipeConnectionIterator GetPipeConnectionIterator()
        {
            return new PipeConnectionIterator(_items);
        }
    }

    public class PipeConnectionIterator : PipeIteratorBase<KeyValuePair<ElementId, PipeSchedules>>
    {
        internal PipeConnectionIterator(IList<KeyValuePair<ElementId, PipeSchedules>> items) : base(items) { }
    }

    public class PipeSchedules
    {
        private readonly IList<KeyValuePair<ElementId, PipeSizes>> _items;

        internal PipeSchedules(IList<KeyValuePair<ElementId, PipeSizes>> items)
        {
            _items = items;
        }

        public PipeScheduleIterator GetPipeScheduleIterator()
        {
            return new PipeScheduleIterator(_items);
        }
    }

    public class PipeScheduleIterator : PipeIteratorBase<KeyValuePair<ElementId, PipeSizes>>
    {
        internal PipeScheduleIterator(IList<KeyValuePair<ElementId, PipeSizes>> items) : base(items) { }
    }

    public class PipeSizes
    {
        private readonly IList<MEPSize> _items;

        internal PipeSizes(IList<MEPSize> items)
        {
            _items = items;
        }

        public PipeSizeIterator GetPipeSizeIterator()
        {
            return new PipeSizeIterator(_items);
        }
    }

    public class PipeSizeIterator : PipeIteratorBase<MEPSize>
    {
        internal PipeSizeIterator(IList<MEPSize> items) : base(items) { }
    }

    /// <summary>Joins placeholder pipes: the connectors meeting at one point are connected to each other.</summary>
    public static class PlumbingUtils
    {
        /// <summary>
        /// The document is ignored, and the connectors are only joined to each other in pairs. No
        /// check is made that they are ends of placeholder pipes, which Revit requires.
        /// </summary>
        public static bool ConnectPipePlaceholdersAtTee(Document document, Connector connector1, Connector connector2, Connector connector3)
        {
            return Join(connector1, connector2, connector3);
        }

        public static bool ConnectPipePlaceholdersAtCross(Document document, Connector connector1, Connector connector2, Connector connector3, Connector connector4)
        {
            return Join(connector1, connector2, connector3, connector4);
        }

        public static bool ConnectPipePlaceholdersAtCross(Document document, ElementId placeholder1Id, ElementId placeholder2Id)
        {
            return JoinAtCommonPoint(document, placeholder1Id, placeholder2Id);
        }

        public static bool ConnectPipePlaceholdersAtCross(Document document, ElementId placeholder1Id, ElementId placeholder2Id, ElementId placeholder3Id)
        {
            return JoinAtCommonPoint(document, placeholder1Id, placeholder2Id, placeholder3Id);
        }

        private static bool Join(params Connector[] connectors)
        {
            if (connectors.Any(c => c == null))
            {
                return false;
            }
            for (int i = 0; i < connectors.Length; i++)
            {
                for (int j = i + 1; j < connectors.Length; j++)
                {
                    connectors[i].ConnectTo(connectors[j]);
                }
            }
            return true;
        }

        /// <summary>Connects the end connectors of the pipes that lie at the same point; the pipes crossing there have none and are left as they are.</summary>
        private static bool JoinAtCommonPoint(Document document, params ElementId[] ids)
        {
            List<Connector> ends = ids.Select(id => document.GetElement(id) as Pipe).Where(p => p != null)
                .SelectMany(p => p.EndConnectors).ToList();
            foreach (Connector c in ends)
            {
                List<Connector> same = ends.Where(o => o.Owner.Id != c.Owner.Id && o.Origin.IsAlmostEqualTo(c.Origin)).ToList();
                if (same.Count > 0)
                {
                    Join(new[] { c }.Concat(same).ToArray());
                    return true;
                }
            }
            return false;
        }
    }
}
