/*
 * Chooses beam family types (FamilySymbol) from a candidate list for a wall or a wall-hosted
 * family instance. Each candidate is scored by two numbers. The length gap is its "Length" minus
 * the span minus twice its "MinSupport", and only types with a gap of zero or more fit. The width
 * gap is the thickness of the host wall's first Structure layer minus the type's "b" value.
 * FindOptimalBeamSet looks for a matched pair of types whose "b" values together fill that layer,
 * and falls back to _FindOptimalBeam for a single type when no pair is found. SortOptimization "W"
 * favours the width gap and "L" the length gap.
 */
using System;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI;

namespace PelreLia.Revit.BID.ExtentionsLC.InsertBeam
{
    class FindOptimalBeam
    {
        /// <summary>
        /// Returns the type with the smallest length gap measured against the wall's own "Length"
        /// parameter, or null when none fits. Example: a wall Length of 3.0 and a type with Length
        /// 3.6 and MinSupport 0.25 give 3.6 − 3.0 − 0.5 = 0.1. Strict &lt; keeps the first of
        /// equally short types. Every type must carry both parameters, read by AsDouble in Revit
        /// internal units.
        /// </summary>
        public static FamilySymbol FindCurtainOptimalBeam(ExternalCommandData commandData, Wall curtainWall, List<FamilySymbol> list, string SortOptimization)
        {
            FamilySymbol optimalSymbol = null;
            double WinWidth = 0;
            double WinHeigth = curtainWall.Width;
            WinWidth = curtainWall.get_Parameter("Length").AsDouble();
            double optimal = double.MaxValue;
            foreach (FamilySymbol symbol in list)
            {
                double BirfWidth = symbol.get_Parameter("Length").AsDouble();
                double BirfMinSupport = symbol.get_Parameter("MinSupport").AsDouble();
                double AOK = BirfWidth - WinWidth - 2 * BirfMinSupport;
                if (AOK >= 0 && AOK < optimal)
                {
                    optimal = AOK;
                    optimalSymbol = symbol;
                }
            }
            return optimalSymbol;
        }


        public static FamilySymbol _FindOptimalBeam(ExternalCommandData commandData, FamilyInstance element, List<FamilySymbol> list, string SortOptimization)
        {
            Wall wall = element.Host as Wall;
            // Stays 0 when the host is not a Wall, its type has no compound structure, or no layer
            // has the Structure function, and widths are then compared against 0.
            double wallCompoundStructureWidth = 0;
            if (wall != null)
            {
                CompoundStructure cs = wall.WallType.GetCompoundStructure();
                if (cs != null)
                {
                    IList<CompoundStructureLayer> lays = cs.GetLayers();
                    if (lays != null)
                    {
                        foreach (CompoundStructureLayer lay in lays)
                        {
                            if (lay.Function == MaterialFunctionAssignment.Structure)
                            {

                                wallCompoundStructureWidth = lay.Width;
                                break;
                            }
                        }
                    }
                }
            }

            double winWidth = 0;
            double winHeigth = 0;
            // Util.GetWidthAndHeight fills winWidth and winHeigth through ref, and winWidth is the
            // span every type's Length must cover.
            Util.GetWidthAndHeight(element, ref winWidth, ref winHeigth);//重置柱子宽高
            double optimal = double.MaxValue;
            double minIOK = double.MaxValue;

            FamilySymbol optimalSymbol = null;

            foreach (FamilySymbol symbol in list)
            {
                double symbolWidth = symbol.get_Parameter("b").AsDouble();
                double symbolLength = symbol.get_Parameter("Length").AsDouble();
                double minSupport = symbol.get_Parameter("MinSupport").AsDouble();
                double AOK = symbolLength - winWidth - 2 * minSupport;
                // The absolute value is used, so a type 0.1 too wide ranks like one 0.1 too
                // narrow. Example with a layer of 0.8: b 0.6 scores 0.2 and b 0.9 scores 0.1, so
                // under "W" the 0.9 type wins if both fit in length.
                double IOK = wallCompoundStructureWidth - symbolWidth;
                if (SortOptimization == "W")
                {
                    // Only fitting types are weighed. A later type with an equally close width
                    // still replaces the current pick when it is shorter.
                    if (AOK >= 0 && (Math.Abs(IOK) < minIOK || (Math.Abs(IOK) == minIOK && AOK < optimal)))
                    {
                        minIOK = Math.Abs(IOK);
                        optimal = AOK;
                        optimalSymbol = symbol;
                    }
                }
                else if (SortOptimization == "L")
                {
                    // A type that ties on the shortest length replaces the pick only when its
                    // width is closer.
                    if (AOK >= 0 && (AOK < optimal || (AOK == optimal && Math.Abs(IOK) < minIOK)))
                    {
                        optimal = AOK;
                        minIOK = Math.Abs(IOK);
                        optimalSymbol = symbol;
                    }
                }
            }



            // Null when no type has AOK ≥ 0 or when SortOptimization is neither "W" nor "L".
            return optimalSymbol;
        }


        /// <summary>
        /// Slots 0 and 1 hold the two types of a pair, or slot 0 alone holds a single fallback
        /// type, or both stay null. Pairs are ordered, and one type may be paired with itself.
        /// </summary>
        public static FamilySymbol[] FindOptimalBeamSet(ExternalCommandData commandData, FamilyInstance element, List<FamilySymbol> list, string SortOptimization)
        {
            Wall wall = element.Host as Wall;
            double wallCompoundStructureWidth = 0;
            FamilySymbol[] FamilySymbolSet = new FamilySymbol[2];
            // These early returns give two nulls without reaching the single-type fallback at the
            // end.
            if (wall == null)
                return FamilySymbolSet;
            CompoundStructure cs = wall.WallType.GetCompoundStructure();
            if (cs == null)
                return FamilySymbolSet;
            IList<CompoundStructureLayer> lays = cs.GetLayers();
            if (lays == null)
                return FamilySymbolSet;
            foreach (CompoundStructureLayer lay in lays)
            {
                if (lay.Function == MaterialFunctionAssignment.Structure)
                {

                    wallCompoundStructureWidth = lay.Width;
                    break;
                }
            }

            double winWidth = 0;
            double winHeigth = 0;
            Util.GetWidthAndHeight(element, ref winWidth, ref winHeigth);//重置柱子宽高

            FamilySymbol optimalSymbolX = null;
            FamilySymbol optimalSymbolZ = null;

            HashSet<double> SymbolWidthIOKSet = new HashSet<double>();
            HashSet<double> SymbolHeightIOKSet = new HashSet<double>();
            HashSet<double> SymbolWidthHeightIOKSumSet = new HashSet<double>();

            //optimalSymbolX XY方向尺寸
            //optimalSymbolZ  Z方向尺寸
            
            double optimal = double.MaxValue;

            double optimalXYLength = 0;
            double optimalZLength = 0;
            if (SortOptimization == "L")
            {
                #region Find Optimal Beam by Length
                foreach (FamilySymbol symbol in list)
                {
                    double symbolLength = symbol.get_Parameter("Length").AsDouble();
                    double minSupport = symbol.get_Parameter("MinSupport").AsDouble();
                    double AOK = symbolLength - winWidth - 2 * minSupport;
                    // Only the Length of the shortest fitting type is kept, so every type with
                    // exactly that Length qualifies for the pairing below.
                    if (AOK >= 0 && AOK < optimal)
                    {
                        optimal = AOK;
                        optimalXYLength = symbolLength;
                    }
                }

                for (int i = 0; i < (list.Count()); i++)
                {
                    double symbolWidthX = list.ElementAt(i).get_Parameter("b").AsDouble();
                    double symbolDepthX = list.ElementAt(i).get_Parameter("d").AsDouble();
                    double symbolLengthX = list.ElementAt(i).get_Parameter("Length").AsDouble();
                    double minSupportX = list.ElementAt(i).get_Parameter("MinSupport").AsDouble();
                    if (symbolLengthX == optimalXYLength)
                    {
                        for (int j = 0; j < (list.Count()); j++)
                        {
                            double symbolWidthZ = list.ElementAt(j).get_Parameter("b").AsDouble();
                            double symbolDepthZ = list.ElementAt(j).get_Parameter("d").AsDouble();
                            double symbolLengthZ = list.ElementAt(j).get_Parameter("Length").AsDouble();
                            double minSupportZ = list.ElementAt(j).get_Parameter("MinSupport").AsDouble();
                            if (symbolLengthZ == optimalXYLength)
                            {
                                // This is the room the two "b" values leave in the structure
                                // layer, and pairs wider than the layer are skipped. Example with
                                // a layer of 0.8: b 0.3 with b 0.5 gives 0, which beats 0.3 with
                                // 0.3 at 0.2.
                                double IOK = wallCompoundStructureWidth - symbolWidthX - symbolWidthZ;
                                if (IOK >= 0)
                                {
                                    SymbolWidthIOKSet.Add(Math.Abs(IOK)); //防止出现一方面得数是负数，绝对值造成误判

                                    // IOK was just added, so Min() ≥ IOK holds only when IOK
                                    // equals the smallest gap so far, and a later pair with an
                                    // equal gap replaces the earlier one. The set also holds gaps
                                    // of pairs that fail the MinSupport and "d" test. A matching
                                    // pair is therefore taken only if no earlier pair of any kind
                                    // left a smaller gap.
                                    if (minSupportX == minSupportZ
                                        && symbolDepthX == symbolDepthZ
                                        && SymbolWidthIOKSet.Min() >= IOK)
                                    {
                                        optimalSymbolX = list.ElementAt(i);
                                        optimalSymbolZ = list.ElementAt(j);
                                        FamilySymbolSet[0] = optimalSymbolX;
                                        FamilySymbolSet[1] = optimalSymbolZ;
                                    }
                                }
                            }
                        }
                    }
                }

                #endregion
            }
            else if (SortOptimization == "W")
            {

                #region Find Optimal Beam by same width
                // This first pass sets optimalZLength to the summed "b" of the ordered pair
                // closest to the layer thickness, above or below, with later ties overwriting.
                // Example with a layer of 0.8 and b values 0.3 and 0.5: the sums 0.6, 0.8, 0.8 and
                // 1.0 are off by 0.2, 0, 0 and 0.2, so optimalZLength becomes 0.8.
                for (int i = 0; i < (list.Count()); i++)
                {
                    double symbolWidthX = list.ElementAt(i).get_Parameter("b").AsDouble();
                    for (int j = 0; j < (list.Count()); j++)
                    {
                        double symbolWidthZ = list.ElementAt(j).get_Parameter("b").AsDouble();
                        double IOK = wallCompoundStructureWidth - symbolWidthX - symbolWidthZ;
                        SymbolWidthIOKSet.Add(Math.Abs(IOK));
                        if (SymbolWidthIOKSet.Min() >= Math.Abs(IOK))
                        {
                            optimalZLength = symbolWidthX + symbolWidthZ;

                        }
                    }
                }

                // This second pass keeps pairs with that exact summed "b" and equal Length,
                // MinSupport and "d". It picks the pair with the smallest nonnegative AOK of its
                // first type, and strict < keeps the first of equal pairs.
                for (int i = 0; i < (list.Count()); i++)
                {
                    double symbolWidthX = list.ElementAt(i).get_Parameter("b").AsDouble();
                    double symbolDepthX = list.ElementAt(i).get_Parameter("d").AsDouble();
                    double symbolLengthX = list.ElementAt(i).get_Parameter("Length").AsDouble();
                    double minSupportX = list.ElementAt(i).get_Parameter("MinSupport").AsDouble();
                    for (int x = 0; x < (list.Count()); x++)
                    {
                        double symbolWidthY = list.ElementAt(x).get_Parameter("b").AsDouble();
                        double symbolDepthY = list.ElementAt(x).get_Parameter("d").AsDouble();
                        double symbolLengthY = list.ElementAt(x).get_Parameter("Length").AsDouble();
                        double minSupportY = list.ElementAt(x).get_Parameter("MinSupport").AsDouble();

                        if (symbolWidthX + symbolWidthY == optimalZLength
                            &&symbolLengthX == symbolLengthY
                            && minSupportX ==minSupportY
                            &&symbolDepthX==symbolDepthY)
                        {
                            double AOK = symbolLengthX - winWidth - 2 * minSupportX;
                            if (AOK >= 0 && AOK < optimal)
                            {
                                optimal = AOK;
                                optimalSymbolX = list.ElementAt(i);
                                optimalSymbolZ = list.ElementAt(x);
                                FamilySymbolSet[0] = optimalSymbolX;
                                FamilySymbolSet[1] = optimalSymbolZ;
                            }

                        }

                    }
                }


                #endregion
            }
            // Both branches set the two variables together, so this runs when no pair was found or
            // SortOptimization is neither "W" nor "L". The possibly null single type goes to slot
            // 0, and slot 1 stays null.
            if (optimalSymbolX == null && optimalSymbolZ == null)
            {
                optimalSymbolX = _FindOptimalBeam(commandData, element, list, SortOptimization);
                FamilySymbolSet[0] = optimalSymbolX;
            }

            return FamilySymbolSet;
        }
    }
}
