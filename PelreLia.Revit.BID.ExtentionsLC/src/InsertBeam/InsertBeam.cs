/*
 * Places beam family instances over windows, doors and generic models, and along curtain walls,
 * choosing the beam types from a candidate symbol list. Insert first builds that list, either from
 * the given symbols or from every symbol of their families. It then walks the related elements.
 * For a hosted opening it asks FindOptimalBeam for one or two symbols, creates the instances with
 * CreateBeam, stamps the host id, and then calls RotateBeam and MoveBeam in that order. A curtain
 * wall gets one beam from the curtain variants of the same helpers.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.Serialization.Formatters.Binary;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

#endregion
namespace PelreLia.Revit.BID.ExtentionsLC.InsertBeam
{
    public class InsertBeam
    {
        /// <summary>
        /// quantity is parsed as a number and decides whether one or two beams go over each
        /// opening. SortOptimization is handed unchanged to every FindOptimalBeam call. fixType
        /// chooses between the exact symbols given and all types of their families.
        /// </summary>
        public void Insert(ExternalCommandData commandData, HashSet<Element> relatedElements, HashSet<FamilySymbol> family, String quantity, String SortOptimization, bool fixType)
        {
            List<FamilySymbol> listSymbol = new List<FamilySymbol>();
            // Convert.ToInt16 throws on text that is not a number or is outside the Int16 range,
            // so the method stops before anything is created. A null string gives 0, and with 0 no
            // opening gets a beam.
            int intquantity = Convert.ToInt16(quantity);
            if (fixType)
            {
                foreach (FamilySymbol itemFamily in family)
                {
                    FamilySymbol FamilySimbol = itemFamily;
                    listSymbol.Add(FamilySimbol);
                }
            }
            else
            {
                // Each given symbol is expanded to every type of its own family. If two given
                // symbols come from the same family, that family's types are added to the list
                // twice.
                foreach (FamilySymbol itemFamily in family)
                {
                    Family FamilySimbol = itemFamily.Family;
                    FamilySymbolSetIterator iter = FamilySimbol.Symbols.ForwardIterator();
                    while (iter.MoveNext())
                    {
                        FamilySymbol symbol = iter.Current as FamilySymbol;
                        listSymbol.Add(symbol);
                    }
                }
            }
                // Openings are handled first and end with continue. Only elements that do not pass
                // the opening test reach the curtain-wall check further down.
                foreach (Element item in relatedElements)
            {
                // The category filter alone does not decide the path. A window, door or generic
                // model that is not a FamilyInstance falls through to the curtain-wall test, and
                // since it is not a Wall it is skipped.
                if (item.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows || item.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors || item.Category.Id.IntegerValue == (int)BuiltInCategory.OST_GenericModel)
                {
                    if (item is FamilyInstance)
                    {
                        #region
                        FamilyInstance FamilyInstanceItem = item as FamilyInstance;
                        FamilySymbol optimalBeam = null;
                        // Holds the symbol pair for the two-beam case. The second slot is null
                        // when only one symbol was chosen, and the code checks for that before
                        // placing the beams.
                        FamilySymbol[] optimalBeams = new FamilySymbol[2];
                        if (intquantity == 1)
                        {
                            optimalBeam = FindOptimalBeam._FindOptimalBeam(commandData, FamilyInstanceItem, listSymbol, SortOptimization);
                        }
                        else if (intquantity == 2)
                        {
                            optimalBeams = FindOptimalBeam.FindOptimalBeamSet(commandData, FamilyInstanceItem, listSymbol, SortOptimization);
                        }
                        // In the one-beam case each beam gets a zero offset in MoveBeam, after
                        // rotation. Rotate must come before move for every beam in this method.
                        if (intquantity == 1)
                        {
                            #region
                            FamilyInstance NewBeam = CreateBeam._CreateBeam(commandData, FamilyInstanceItem, optimalBeam);
                            int HostID = FamilyInstanceItem.Id.IntegerValue;
                            // The HostID parameter is optional on the beam family. When the family
                            // lacks it the beam is still placed, but no host link is stored.
                            Parameter param = NewBeam.get_Parameter(GlobalConstantsBid.HostID);
                            if (param != null)
                            {
                                param.Set(HostID);
                            }
                            RotateBeam._RotateBeam(commandData, FamilyInstanceItem, NewBeam);
                            MoveBeam._MoveBeam(commandData, FamilyInstanceItem, NewBeam, 0);
                            #endregion
                        }
                        else if (intquantity == 2)
                        {
                            #region
                            // When the pair search returns a single symbol, the code places one
                            // beam exactly as in the one-beam case.
                            if (optimalBeams[1] == null)
                            {
                                #region
                                FamilyInstance NewBeam = CreateBeam._CreateBeam(commandData, FamilyInstanceItem, optimalBeams[0]);
                                int HostID = FamilyInstanceItem.Id.IntegerValue;
                                Parameter param = NewBeam.get_Parameter(GlobalConstantsBid.HostID);
                                if (param != null)
                                {
                                    param.Set(HostID);
                                }
                                RotateBeam._RotateBeam(commandData, FamilyInstanceItem, NewBeam);
                                MoveBeam._MoveBeam(commandData, FamilyInstanceItem, NewBeam, 0);
                                #endregion
                            }
                            else
                            {
                                #region
                                // Two different beams need the width of the host wall's structural
                                // layer. An opening not hosted by a wall, a wall type without a
                                // compound structure, or one with no layer list is skipped, and no
                                // beams are created for it.
                                Wall host = FamilyInstanceItem.Host as Wall;
                                double width = 0;
                                if (host == null)
                                {
                                    continue;
                                }
                                CompoundStructure Compoundhost = host.WallType.GetCompoundStructure();
                                if (Compoundhost == null)
                                {
                                    continue;
                                }
                                IList<CompoundStructureLayer> layers = Compoundhost.GetLayers();
                                if (layers == null)
                                {
                                    continue;
                                }
                                // Only the first layer with the Structure function counts. If the
                                // wall has no such layer, width stays 0 and ZZ below becomes minus
                                // the sum of the two beam widths.
                                foreach (CompoundStructureLayer layer in layers)
                                {
                                    if (layer.Function == MaterialFunctionAssignment.Structure)
                                    {
                                        width = layer.Width;
                                        break;
                                    }
                                }

                                FamilyInstance NewBeam1 = CreateBeam._CreateBeam(commandData, FamilyInstanceItem, optimalBeams[0]);
                                FamilyInstance NewBeam2 = CreateBeam._CreateBeam(commandData, FamilyInstanceItem, optimalBeams[1]);
                                int HostID = FamilyInstanceItem.Id.IntegerValue;
                                Parameter param1 = NewBeam1.get_Parameter(GlobalConstantsBid.HostID);
                                Parameter param2 = NewBeam2.get_Parameter(GlobalConstantsBid.HostID);
                                if (param1 != null)
                                {
                                    param1.Set(HostID);
                                }
                                if (param2 != null)
                                {
                                    param2.Set(HostID);
                                }
                                RotateBeam._RotateBeam(commandData, FamilyInstanceItem, NewBeam1);
                                RotateBeam._RotateBeam(commandData, FamilyInstanceItem, NewBeam2);
                                // Both candidate symbols must carry a parameter named "b". If
                                // either lacks it, AsDouble is called on null and the loop stops
                                // with an exception after both beams have already been created and
                                // rotated.
                                double width1 = optimalBeams[0].get_Parameter("b").AsDouble();
                                double width2 = optimalBeams[1].get_Parameter("b").AsDouble();
                                double Sum = width1 + width2;
                                // ZZ is the structural width left over after both beams. For
                                // example, width 1.0 with beam widths 0.3 and 0.5 gives Sum 0.8
                                // and ZZ 0.2.
                                double ZZ = width - Sum;

                                // With equal widths the beams are shifted symmetrically by half a
                                // beam width. For example, widths of 0.4 give offsets +0.2 and
                                // −0.2, and the wall width is not used.
                                if (width1 == width2)                                
                                {
                                    MoveBeam._MoveBeam(commandData, FamilyInstanceItem, NewBeam1, width1 / 2);
                                    MoveBeam._MoveBeam(commandData, FamilyInstanceItem, NewBeam2, -width1 / 2);
                                }
                                else
                                {
                                    // Example with width 1.0, width1 0.3, width2 0.5 and ZZ 0.2:
                                    // the first beam gets 0.5 + 0.15 − 0.2 = 0.45, and the second
                                    // gets 0.5 − 0.25 − 0.2 = 0.05.
                                    if (width1 < width2)
                                    {                                        
                                        MoveBeam._MoveBeam(commandData, FamilyInstanceItem, NewBeam1, width / 2 + width1 / 2 - ZZ);
                                        MoveBeam._MoveBeam(commandData, FamilyInstanceItem, NewBeam2, width / 2 - width2 / 2 - ZZ);
                                    }
                                    else
                                    {
                                        if(width1 > width2) 
                                        {
                                            // The mirror of the case above. Width 1.0, width1 0.5,
                                            // width2 0.3 and ZZ 0.2 give 0.5 − 0.25 − 0.2 = 0.05
                                            // for the first beam and 0.5 + 0.15 − 0.2 = 0.45 for
                                            // the second.
                                            MoveBeam._MoveBeam(commandData, FamilyInstanceItem, NewBeam1, width / 2 - width1 / 2 - ZZ);
                                            MoveBeam._MoveBeam(commandData, FamilyInstanceItem, NewBeam2, width / 2 + width2 / 2 - ZZ);
                                        }
                                    }
                                }
                                #endregion
                            }
                            #endregion
                        }
                        #endregion
                        // Every FamilyInstance in the three opening categories ends here, whatever
                        // its quantity path did, so none of them reaches the curtain-wall code.
                        continue;
                    }
                }
                FamilySymbol optimalCurtainBeam = null;
                Wall wall = item as Wall;
                // The wall kind is compared through its enum name text, so only walls whose kind
                // is Curtain get a beam. Curtain beams are rotated but never passed to MoveBeam
                // and never get a HostID.
                if (wall != null && wall.WallType.Kind.ToString() == WallKind.Curtain.ToString())
                {
                    #region
 
                    optimalCurtainBeam = FindOptimalBeam.FindCurtainOptimalBeam(commandData, wall, listSymbol, SortOptimization);
                    FamilyInstance NewBeam = CreateBeam.CreateCurtainBeam(commandData, wall, optimalCurtainBeam);
                    RotateBeam.RotateCurtainBeam(commandData, wall, NewBeam);
                    #endregion
                }
             }
            }
        }
}
