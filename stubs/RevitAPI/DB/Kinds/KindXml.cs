// Stand-in for the host's API (Revit), written from the add-in's calls: small helpers the element kinds use to read and write their extra model-file data.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.Revit.DB
{
    internal static class KindXml
    {
        internal static double Double(XElement e, string name)
        {
            string s = (string)e.Attribute(name);
            return string.IsNullOrEmpty(s) ? 0.0 : double.Parse(s, CultureInfo.InvariantCulture);
        }

        internal static string Format(double d)
        {
            return d.ToString("R", CultureInfo.InvariantCulture);
        }

        internal static XYZ Point(string s)
        {
            double[] v = s.Split(',').Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToArray();
            return new XYZ(v[0], v[1], v[2]);
        }

        internal static string Format(XYZ p)
        {
            return Format(p.X) + "," + Format(p.Y) + "," + Format(p.Z);
        }

        /// <summary>The straight segments of a sketch (&lt;Segment curve="x,y,z;x,y,z"/&gt;...).</summary>
        internal static List<Curve> Segments(XElement sketch)
        {
            return sketch.Elements("Segment").Select(s => ((string)s.Attribute("curve")).Split(';'))
                .Select(pts => (Curve)Line.CreateBound(Point(pts[0]), Point(pts[1]))).ToList();
        }

        internal static XElement Sketch(string name, IEnumerable<Curve> segments)
        {
            return new XElement(name, segments.Select(c => new XElement("Segment",
                new XAttribute("curve", Format(c.GetEndPoint(0)) + ";" + Format(c.GetEndPoint(1))))));
        }
    }
}
