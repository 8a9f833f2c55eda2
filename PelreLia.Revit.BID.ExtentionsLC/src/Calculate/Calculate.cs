/*
 * Computes element mass, structural mass and structural volume from the layers of an element's
 * compound-structure type and writes each result into a named double parameter. GetMass walks the
 * layers of the element's HostObjAttributes type. It weights each material's volume by LayerShare
 * and by the material's unit weight, then converts the total to a mass. The Get* methods loop over
 * elements, start each from zero and write the result only when the parameter exists, stores a
 * double and is writable; otherwise the element is skipped without notice.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using System.Windows.Forms;


namespace PelreLia.Revit.BID.ExtentionsLC.Calculate
{
    public class Calculate
    {
        public void GetTotalMass(
            List<Element> elements, 
            string parameterName)
        {
            foreach (Element e in elements)
            {
                // The totals must start at zero because GetMass adds to them and then converts the
                // whole accumulated value.
                double totalMass = 0;
                double structualMass = 0;

                GetMass(e, ref totalMass, ref structualMass);

                Parameter parameter = e.get_Parameter(parameterName);
                if (parameter != null && parameter.StorageType == StorageType.Double && !parameter.IsReadOnly)
                {
                    // An element whose type has no compound structure still receives 0 here.
                    parameter.Set(totalMass);
                }
            }
        }

        public void GetStructureMass(
            List<Element> elements,
            string parameterName)
        {
            foreach (Element e in elements)
            {
                double totalMass = 0;
                double structualMass = 0;

                GetMass(e, ref totalMass, ref structualMass);

                Parameter parameter = e.get_Parameter(parameterName);
                if (parameter != null && parameter.StorageType == StorageType.Double && !parameter.IsReadOnly)
                {
                    parameter.Set(structualMass);
                }
            }
        }

        public void GetStructureVolume(
            List<Element> elements,
            string parameterName)
        {
            foreach (Element e in elements)
            {
                double totalVolume = 0;

                // Only layers whose function is Structure count toward the volume.
                HostObjAttributes wallAttributes = ElementUtil.GetObjectType(e) as HostObjAttributes;
                if (wallAttributes != null)
                {
                    CompoundStructure cs = wallAttributes.GetCompoundStructure();
                    if (cs != null)
                    {
                        IList<CompoundStructureLayer> compoundStructureLayers = cs.GetLayers();
                        if (compoundStructureLayers != null)
                        {
                            foreach (CompoundStructureLayer csLayer in compoundStructureLayers)
                            {
                                MaterialGeneric mat = ElementInfoCS.GetElement(e.Document, csLayer.MaterialId) as MaterialGeneric;
                                if (mat != null && csLayer.Function == MaterialFunctionAssignment.Structure)
                                {
                                    // The element reports volume per material, so LayerShare
                                    // splits it among layers that share that material.
                                    totalVolume += e.GetMaterialVolume(mat) * LayerShare(compoundStructureLayers, csLayer);
                                }
                            }
                        }
                    }
                }

                // The result is converted from internal API units to cubic metres before it is
                // written.
                totalVolume = MyUnit.CovertFromAPI(DisplayUnitType.DUT_CUBIC_METERS, totalVolume);

                Parameter parameter = e.get_Parameter(parameterName);
                if (parameter != null && parameter.StorageType == StorageType.Double && !parameter.IsReadOnly)
                {
                    parameter.Set(totalVolume);
                }
            }
        }

        /// <summary>
        /// totalMass and structureMass are added to, not replaced, and then converted as a whole,
        /// so callers must pass zeros. Non-structural layers count only toward totalMass;
        /// structural ones count toward both.
        /// </summary>
        public void GetMass(
            Element e,
            ref double totalMass,
            ref double structureMass)
        {
            double volume;

            HostObjAttributes wallAttributes = ElementUtil.GetObjectType(e) as HostObjAttributes;
            if (wallAttributes != null)
            {
                CompoundStructure cs = wallAttributes.GetCompoundStructure();
                if (cs != null)
                {
                    IList<CompoundStructureLayer> ccsl = cs.GetLayers();
                    if (ccsl != null)
                    {
                        foreach (CompoundStructureLayer csLayer in ccsl)
                        {
                            MaterialGeneric mat = ElementInfoCS.GetElement(e.Document, csLayer.MaterialId) as MaterialGeneric;
                            if (mat != null)
                            {
                                // Each layer's volume is multiplied by the material's unit weight,
                                // which gives a weight, not yet a mass.
                                volume = e.GetMaterialVolume(mat) * LayerShare(ccsl, csLayer) * mat.UnitWeight;

                                if (csLayer.Function == MaterialFunctionAssignment.Structure)
                                {
                                    structureMass += volume;
                                }

                                totalMass += volume;
                            }
                        }
                    }
                }
            }
            // The weight is converted to kilonewtons and divided by standard gravity, 9.80665. For
            // example, 98.0665 kN gives 10, a mass in tonnes.
            totalMass = MyUnit.CovertFromAPI(DisplayUnitType.DUT_KILONEWTONS, totalMass) / 9.80665;
            structureMass = MyUnit.CovertFromAPI(DisplayUnitType.DUT_KILONEWTONS, structureMass) / 9.80665;
        }

        /// <summary>
        /// Gives the fraction of a material's volume that belongs to this layer: its width over the
        /// summed width of all layers with the same material. For layers A 0.1, B 0.2 and A 0.3,
        /// the first A gets 0.1/0.4 = 0.25 and the second A gets 0.75. If those widths add to zero,
        /// the volume is split evenly, 1/count. count is at least 1 when the layer comes from the
        /// same list.
        /// </summary>
        private static double LayerShare(IList<CompoundStructureLayer> layers, CompoundStructureLayer layer)
        {
            double width = 0;
            int count = 0;
            foreach (CompoundStructureLayer l in layers)
            {
                if (l.MaterialId.Equals(layer.MaterialId))
                {
                    width += l.Width;
                    count++;
                }
            }
            return width > 0 ? layer.Width / width : 1.0 / count;
        }
    }
}
