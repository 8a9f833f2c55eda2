// Stand-in for the host's API (Revit), written from the add-in's calls: energy analysis model (openings of hosted doors/windows) and IFC exporter utilities.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>An element id as seen from the host document (and a link, when there is one).</summary>
    public class LinkElementId
    {
        public LinkElementId(ElementId hostElementId)
        {
            HostElementId = hostElementId;
            LinkInstanceId = ElementId.InvalidElementId;
            LinkedElementId = ElementId.InvalidElementId;
        }

        public ElementId HostElementId { get; private set; }
        public ElementId LinkInstanceId { get; private set; }
        public ElementId LinkedElementId { get; private set; }
    }
}

namespace Autodesk.Revit.DB.Analysis
{
    public class EnergyAnalysisDetailModelOptions
    {
        public bool SimplifyCurtainSystems { get; set; }
        public bool IncludeShadingSurfaces { get; set; }
    }

    /// <summary>An opening of the energy model: the rectangle of a hosted door or window.</summary>
    public class EnergyAnalysisOpening
    {
        private readonly Polyloop _loop;

        internal EnergyAnalysisOpening(ElementId originatingElementId, Polyloop loop)
        {
            OriginatingElementId = new LinkElementId(originatingElementId);
            _loop = loop;
        }

        public LinkElementId OriginatingElementId { get; private set; }

        public Polyloop GetPolyloop() { return _loop; }
    }

    /// <summary>The energy model of a document: here its openings, one per hosted family instance with a width and height.</summary>
    public class EnergyAnalysisDetailModel : IDisposable
    {
        private readonly List<EnergyAnalysisOpening> _openings = new List<EnergyAnalysisOpening>();

        private EnergyAnalysisDetailModel() { }

        public static EnergyAnalysisDetailModel Create(Document document, EnergyAnalysisDetailModelOptions options)
        {
            EnergyAnalysisDetailModel model = new EnergyAnalysisDetailModel();
            foreach (FamilyInstance fi in document.AllElements.OfType<FamilyInstance>())
            {
                if (!(fi.Host is HostObject))
                {
                    continue;
                }
                LocationPoint lp = fi.Location as LocationPoint;
                double w = Size(fi, BuiltInParameter.FAMILY_WIDTH_PARAM, BuiltInParameter.WINDOW_WIDTH);
                double h = Size(fi, BuiltInParameter.FAMILY_HEIGHT_PARAM, BuiltInParameter.WINDOW_HEIGHT);
                if (lp == null || w <= 0 || h <= 0)
                {
                    continue;
                }
                XYZ along = fi.HandOrientation * (w / 2.0);
                XYZ up = XYZ.BasisZ * h;
                XYZ p = lp.Point;
                model._openings.Add(new EnergyAnalysisOpening(fi.Id, new Polyloop(new[] { p - along, p + along, p + along + up, p - along + up })));
            }
            return model;
        }

        public IList<EnergyAnalysisOpening> GetAnalyticalOpenings()
        {
            return _openings.ToList();
        }

        public void Dispose()
        {
            _openings.Clear();
        }

        private static double Size(FamilyInstance fi, BuiltInParameter first, BuiltInParameter second)
        {
            foreach (Element e in new Element[] { fi, fi.Symbol })
            {
                if (e == null)
                {
                    continue;
                }
                Parameter p = e.get_Parameter(first) ?? e.get_Parameter(second);
                if (p != null && p.AsDouble() > 0)
                {
                    return p.AsDouble();
                }
            }
            return 0.0;
        }
    }
}

namespace Autodesk.Revit.DB.IFC
{
    public static class ExporterIFCUtils
    {
        /// <summary>Area inside the first loop less the area of the others (each measured in its own plane).</summary>
        public static double ComputeAreaOfCurveLoops(IList<CurveLoop> curveLoops)
        {
            double area = 0.0;
            for (int i = 0; i < curveLoops.Count; i++)
            {
                List<XYZ> pts = curveLoops[i].GetPolygon();
                XYZ sum = XYZ.Zero;
                for (int k = 0; k < pts.Count; k++)
                {
                    sum = sum + pts[k].CrossProduct(pts[(k + 1) % pts.Count]);
                }
                double a = sum.GetLength() / 2.0;
                area += i == 0 ? a : -a;
            }
            return area;
        }
    }
}
