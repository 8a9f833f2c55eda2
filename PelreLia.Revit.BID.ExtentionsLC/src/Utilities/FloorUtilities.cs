/*
 * Reads thickness and top or bottom faces of host elements such as floors and ceilings. Floor
 * thickness sums the widths of the type's compound structure layers as returned by
 * CompoundStructureLayerUtilities. Ceiling thickness sums the layers of the element's type, but
 * only for the ceilings category. Face lookup maps the LayerType choice to HostObjectUtils and
 * then turns the references into planar faces. Missing input gives 0 or null rather than an
 * exception.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsLC.Common;

namespace PelreLia.Revit.BID.ExtentionsLC.Utilities
{
    public static class FloorUtilities
    {
        /// <summary>
        /// The floor itself must not be null; a null floor type gives 0.
        /// </summary>
        public static double GetFloorThickness(Floor floor)
        {
            return GetFloorThickness(floor.FloorType);
        }

        public static double GetFloorThickness(FloorType floor)
        {
            double r =0;
            if(floor!=null)
            {
                foreach (CompoundStructureLayer csl in CompoundStructureLayerUtilities.GetCompoundStructureLayers(floor))
                {

                    // Widths are in Revit internal units; for example, layers of 0.1 and 0.5 give
                    // 0.6.
                    r += csl.Width;
                }

            }
            return r;
        }

        public static double GetCeilingThickness(Element element)
        {

            // Elements that are not ceilings, or have no usable type, give 0.
            double thick = 0.0;
            if (element != null)
                if (element.Category != null && element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Ceilings)
                {
                    ElementId idType = element.GetTypeId();
                    if (idType != null)
                    {
                        ElementType ceilingType = ElementInfoCS.GetElement(element.Document, idType) as ElementType;
                        if (ceilingType != null)
                        {
                            HostObjAttributes roofType = ceilingType as HostObjAttributes;
                            // Types that are not host object types, or that have no compound
                            // structure, leave the thickness at 0.
                            if (roofType != null && roofType.GetCompoundStructure() != null && (roofType.GetCompoundStructure().GetLayers() != null))
                            {
                                foreach (CompoundStructureLayer csl in roofType.GetCompoundStructure().GetLayers())
                                {
                                    if (csl != null)
                                    {
                                        thick += csl.Width;
                                    }
                                }
                            }
                        }
                    }
                }

            return thick;
        }

        public enum LayerType { Top, Bottom }



        /// <summary>
        /// Получить плоские грани потолка или пола
        /// </summary>
        /// <param name="ho">Элемент</param>
        /// <param name="layerType">Перечисление с типом слоя - Верхний или Нижний</param>
        /// <returns></returns>
        public static List<PlanarFace> GetPlanarFaces(HostObject ho, LayerType layerType)
        {
            //all references

            List<PlanarFace> planarFaces = null;

            try
            {
                // A null reference list from a failed lookup makes the result null rather than
                // empty, so callers must handle both null and empty.
                IList<Reference> topFaceReferenceLst = GetFaceReferences(ho, layerType);
                if (topFaceReferenceLst != null)
                {
                    planarFaces = new List<PlanarFace>();
                    foreach (Reference r in topFaceReferenceLst)
                    {
                        GeometryObject obj = ho.GetGeometryObjectFromReference(r);
                        // Curved faces are skipped, so the list can be empty even when references
                        // exist.
                        if (obj is PlanarFace)
                        {
                            planarFaces.Add(obj as PlanarFace);
                        }
                    }

                }
            }
            catch
            {
                // Any failure while resolving geometry discards the faces already collected.
                planarFaces = null;
            }
            return planarFaces;
        }


        public static IList<Reference> GetFaceReferences(HostObject ho, LayerType layerType)
        {
            IList<Reference> refList = null;
            try
            {
                // HostObjectUtils returns references to the host's top or bottom faces; an
                // exception leaves the result null.
                switch (layerType)
                {
                    case LayerType.Top:
                        refList = HostObjectUtils.GetTopFaces(ho);
                        break;
                    case LayerType.Bottom:
                        refList = HostObjectUtils.GetBottomFaces(ho);
                        break;
                }
            }
            catch  
            {
               //exceptions
            }
            return refList;
        }
    }
}
