/*
 * Looks up an element's type and works out its volume. The volume comes from Revit's
 * computed-volume parameter when the element has one; otherwise it adds up the solids in the
 * element's geometry.
 */
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.Common
{
    public class ElementUtil
    {
        public static ElementType GetObjectType(Element element)
        {
            ElementType eltype;

            try
            {
                ElementId teid = element.GetTypeId();

                // Any failure during the type lookup or the cast ends in null instead of an
                // exception.
                eltype = (ElementType)ElementInfoCS.GetElement(element.Document, teid);
            }
            catch
            {
                eltype = null;
            }

            return eltype;
        }

        public static double GetVolume(Element e)
        {
            double result = 0;
            // varanta 1
            Parameter volParam = e.get_Parameter(BuiltInParameter.HOST_VOLUME_COMPUTED);
            // A present parameter is returned as is, even if zero, and the geometry is never
            // examined. The value is in Revit's internal cubic feet.
            if (volParam != null)
            {
                result = volParam.AsDouble();
                return result;
            }

            // varianta 2
            Options option = e.Document.Application.Create.NewGeometryOptions();
            option.ComputeReferences = true;
            option.DetailLevel = DetailLevels.Fine;
            GeometryElement geometryElement = e.get_Geometry(option);
            if (geometryElement != null && geometryElement.Objects != null)
            {
                // First pass: solids lying directly in the element's geometry.
                foreach (GeometryObject geometryObject in geometryElement.Objects)
                {
                    Solid solid = geometryObject as Solid;
                    if (solid != null)
                    {
                        result += solid.Volume;
                    }
                }

                // Second pass: solids one level down, inside each instance's symbol geometry.
                // Deeper nesting is not visited. An element with no solids gives 0.
                foreach (GeometryObject geometryObject in geometryElement.Objects)
                {
                    GeometryInstance geometryInstance = geometryObject as GeometryInstance;
                    if (geometryInstance != null && geometryInstance.SymbolGeometry != null && geometryInstance.SymbolGeometry.Objects != null)
                    {

                        foreach (GeometryObject g_object in geometryInstance.SymbolGeometry.Objects)
                        {
                            Solid solid = g_object as Solid;
                            if (solid != null)
                            {
                                result += solid.Volume;
                            }
                        }
                    }
                }
            }

            return result;
        }
    }
}
