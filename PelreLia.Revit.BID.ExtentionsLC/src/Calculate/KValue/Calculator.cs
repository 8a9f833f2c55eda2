/*
 * Computes two layer sums for the compound structure of a host element type, one walked in from
 * each face of the layer list, and appends a trace of the arithmetic to the type's "Type Comments"
 * parameter. CalculateType converts the structure width to meters, picks a search depth and passes
 * it to GetInternalKValue and then GetExternalKValue. Each walker steps through layers from its
 * own end, adding Csph times scaled density times thickness until the depth is used up, an
 * insulation layer is met or data is missing. All three methods build one debug string passed by
 * ref, so the call order decides the trace text.
 */
using PelreLia.Revit.BID.ExtentionsLC.Common;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;

namespace PelreLia.Revit.BID.ExtentionsLC.Calculate.KValue
{
    public class Calculator
    {
        /// <summary>
        /// Returns false, with both outputs 0, when the type is not a HostObjAttributes or has no
        /// compound structure. Otherwise it always returns true, even if a layer walk stopped
        /// early, because the walkers' return values are ignored and their outputs then hold only
        /// the partial sum reached.
        /// </summary>
        public static bool CalculateType(ElementType elementType, out double Cexternal, out double Cinternal, Document document)
        {
            Cinternal = 0;
            Cexternal = 0;
            string debugCout = "";
            if (elementType is HostObjAttributes == false) return false;
            HostObjAttributes hostObjAttributes = elementType as HostObjAttributes;
            if (hostObjAttributes == null) return false;
            CompoundStructure cs = hostObjAttributes.GetCompoundStructure();
            if (cs == null) return false;
            double width = cs.GetWidth();

            width = MyUnit.CovertFromAPI(DisplayUnitType.DUT_METERS, width);

            // Depth in meters searched from each face is 0.1 when the structure is wider than 0.2,
            // and otherwise half the width, so the two walks never overlap. Example: width 0.3
            // gives 0.1 per side, and width 0.15 gives 0.075 per side.
            double defaultDepth = 0.1;
            if (width > 2 * defaultDepth)
            {
                GetInternalKValue(cs, defaultDepth, document, ref debugCout, out Cinternal);
                debugCout += " = " + Cinternal;
                GetExternalKValue(cs, defaultDepth, document, ref debugCout, out Cexternal);
                debugCout += " = " + Cexternal;
            }
            else
            {
                double halfwidth = width / 2;
                GetInternalKValue(cs, halfwidth, document, ref debugCout, out Cinternal);
                debugCout += " = " + Cinternal;
                GetExternalKValue(cs, halfwidth, document, ref debugCout, out Cexternal);
                debugCout += " = " + Cexternal;
            }
            // The trace is appended to the existing Type Comments text, so repeated runs keep
            // lengthening it. Any exception from reading or setting the parameter is swallowed and
            // the method still returns true.
            Parameter simpleDescription = elementType.get_Parameter("Type Comments");
            if (simpleDescription != null)
            {
                try
                {
                    string oldSimpleDescription = simpleDescription.AsString();
                    simpleDescription.Set(oldSimpleDescription + debugCout);
                }
                catch (System.Exception) { }
            }
            return true;
        }



        //Ci расчет ведем от внутренней поверхности до глубины searchDepth или до слоя изоляции
        private static bool GetInternalKValue(CompoundStructure oStructure, double searchDepth, Document document, ref string debug, out double C)
        {
            debug += "\n Search Depth = " + debugDouble(searchDepth) + " ki = ( ";

            double passedToDepth = 0;
            C = 0;
            if (oStructure == null) { debug += " [no compound structure - exit]; "; return false; }

            IList<CompoundStructureLayer> layerArray = oStructure.GetLayers();

            // Layers are walked from the last index toward 0. The walk ends with true at the first
            // insulation layer or when the depth is used up. It ends with false at a layer whose
            // material, Csph or density is missing, and C then holds the sum gathered so far.
            for (int layer = layerArray.Count - 1; layer >= 0; layer--)
            {
                CompoundStructureLayer curLayer = layerArray[layer];
                if (curLayer.MaterialId == null) { debug += " [no material - exit]; "; return false; }
                if (curLayer.Function == MaterialFunctionAssignment.Insulation) { debug += " )"; return true; }


                double thickness = MyUnit.CovertFromAPI(DisplayUnitType.DUT_METERS, curLayer.Width);
                double P = 0;
                double TermalConductivity = 0;


                Material mat = ElementInfoCS.GetElement(document, curLayer.MaterialId) as Material;
                if (mat == null) { debug += " [no such material - exit]; "; return false; }

                Parameter pTermalConductivity = mat.get_Parameter("Csph");
                if (pTermalConductivity == null) { debug += " [no Csph - exit]; "; return false; }

                Parameter pDensity = mat.get_Parameter(BuiltInParameter.STRUCTURAL_MATERIAL_PARAM_DENSITY);
                if (pDensity == null) { debug += " [no density - exit]; "; return false; }

                // Density is converted from the API value to kg/m³ and then divided by 0.01, which
                // multiplies it by 100. A density not stored as a double with a value leaves P at
                // 0, so the layer adds nothing to C.
                if (pDensity != null && pDensity.StorageType == StorageType.Double && pDensity.HasValue)
                {
                    P = pDensity.AsDouble();
                    P = MyUnit.CovertFromAPI(DisplayUnitType.DUT_KILOGRAMS_PER_CUBIC_METER, P);
                    P = P / 0.01;
                }

                // Csph is read as its raw stored double with no unit conversion. Without a double
                // value, TermalConductivity stays 0.
                if (pTermalConductivity != null && pTermalConductivity.StorageType == StorageType.Double && pTermalConductivity.HasValue)
                {
                    TermalConductivity = pTermalConductivity.AsDouble();
                }


                // A layer that fits in the remaining depth counts its full thickness. The first
                // one that does not fit counts only the remainder and ends the walk. Example:
                // depth 0.1 with layers 0.06 then 0.08 adds 0.06 of the first and 0.04 of the
                // second.
                if (thickness + passedToDepth <= searchDepth)
                {
                    passedToDepth += thickness;
                    C += TermalConductivity * P * thickness;
                    debug += "(" + debugDouble(TermalConductivity) + " * " + debugDouble(P) + "*" + debugDouble(thickness) + ") + ";
                }
                else
                {
                    double toNextDepth = searchDepth - passedToDepth;
                    C += TermalConductivity * P * toNextDepth;
                    debug += "(" + debugDouble(TermalConductivity) + " * " + debugDouble(P) + "*" + debugDouble(toNextDepth) + ") )";
                    return true;
                }
            }


            // Reached when every layer fits inside the depth and none is insulation, so C covers
            // the whole structure.
            return true;
        }



        //Ce расчет ведем от внешней поверхности до глубины searchDepth или до слоя изоляции
        private static bool GetExternalKValue(CompoundStructure oStructure, double searchDepth, Document document, ref string debug, out double C)
        {
            debug += "\n Search Depth = " + debugDouble(searchDepth) + " ke = ( ";

            double passedToDepth = 0;
            C = 0;

            if (oStructure == null) { debug += " [no compound structure - exit]; "; return false; }

            IList<CompoundStructureLayer> layerArray = oStructure.GetLayers();

            // Mirrors GetInternalKValue but walks from index 0 upward, starting at the opposite
            // face of the same layer list; the stopping rules and the sum are the same.
            for (int layer = 0; layer < layerArray.Count; layer++)
            {
                CompoundStructureLayer curLayer = layerArray[layer];
                if (curLayer.MaterialId == null) { debug += " [no material - exit]; "; return false; }
                if (curLayer.Function == MaterialFunctionAssignment.Insulation) { debug += " )"; return true; }


                double thickness = MyUnit.CovertFromAPI(DisplayUnitType.DUT_METERS, curLayer.Width);
                double P = 0;
                double TermalConductivity = 0;


                Material mat = ElementInfoCS.GetElement(document, curLayer.MaterialId) as Material;
                if (mat == null) { debug += " [no such material - exit]; "; return false; }

                Parameter pTermalConductivity = mat.get_Parameter("Csph");
                if (pTermalConductivity == null) { debug += " [no Csph - exit]; "; return false; }
                Parameter pDensity = mat.get_Parameter(BuiltInParameter.STRUCTURAL_MATERIAL_PARAM_DENSITY);
                if (pDensity == null) { debug += " [no density - exit]; "; return false; }

                if (pDensity != null && pDensity.StorageType == StorageType.Double && pDensity.HasValue)
                {
                    P = pDensity.AsDouble();
                    P = MyUnit.CovertFromAPI(DisplayUnitType.DUT_KILOGRAMS_PER_CUBIC_METER, P);
                    P = P / 0.01;
                }

                if (pTermalConductivity != null && pTermalConductivity.StorageType == StorageType.Double && pTermalConductivity.HasValue)
                {
                    TermalConductivity = pTermalConductivity.AsDouble();
                }


                if (thickness + passedToDepth <= searchDepth)
                {
                    passedToDepth += thickness;
                    C += TermalConductivity * P * thickness;
                    debug += "(" + debugDouble(TermalConductivity) + " * " + debugDouble(P) + "*" + debugDouble(thickness) + ") + ";
                }
                else
                {
                    double toNextDepth = searchDepth - passedToDepth;
                    C += TermalConductivity * P * toNextDepth;
                    debug += "(" + debugDouble(TermalConductivity) + " * " + debugDouble(P) + "*" + debugDouble(toNextDepth) + ") )";
                    return true;
                }
            }

            return true;
        }


        /// <summary>
        /// Rounds to 10 decimal places and formats the value as a decimal, so small values print as
        /// plain positional digits instead of the exponent form a double can produce.
        /// </summary>
        public static string debugDouble(double dbl)
        {
            decimal result = (decimal)Math.Round(dbl, 10);
            return result.ToString();
        }



    }
}
