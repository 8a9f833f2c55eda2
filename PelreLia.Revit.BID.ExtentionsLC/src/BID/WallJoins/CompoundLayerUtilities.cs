/*
 * Sums the thickness of a wall type's compound layers in two ways. GetCoreLayerWidth counts layers
 * whose function is Structure, and GetCoreLayerWidth2 counts the layers the compound structure
 * reports as core layers. Both return 0 for a null wall, a type without a compound structure, or a
 * null layer list.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;


namespace PelreLia.Revit.BID.ExtentionsLC.BID.WallJoins
{
    public static class CompoundLayerUtilities
    {

        /// <summary>
        /// For example, layers of 0.05 finish, 0.6 structure and 0.3 structure give 0.9. Widths are
        /// in Revit internal length units.
        /// </summary>
        public static double GetCoreLayerWidth(Wall wall)
        {
            double sum_Width = 0;

            if (wall != null)
            {
                CompoundStructure cs = wall.WallType.GetCompoundStructure();
                if (cs != null)
                {
                    // Get a list of the layers within the compound structure.
                    IList<CompoundStructureLayer> layers = cs.GetLayers();
                    if (layers != null)
                    {
                        foreach (CompoundStructureLayer nextLayer in layers)
                        {
                            // Only a layer's function matters here, not whether it lies inside the
                            // core boundaries.
                            if (nextLayer.Function == MaterialFunctionAssignment.Structure)
                                sum_Width = sum_Width + nextLayer.Width;
                        }
                    }
                }
            }

            return sum_Width;
        }


        /// <summary>
        /// Selects layers by their position inside the core rather than by function. A
        /// non-structure layer inside the core is counted here but not by GetCoreLayerWidth.
        /// </summary>
        public static double GetCoreLayerWidth2(Wall wall)
        {
            double sum_Width = 0;

            if (wall != null)
            {
                CompoundStructure cs = wall.WallType.GetCompoundStructure();
                if (cs != null)
                {
                    // Get a list of the layers within the compound structure.
                    IList<CompoundStructureLayer> layers = cs.GetLayers();
                    if (layers != null)
                    {
                        foreach (CompoundStructureLayer nextLayer in layers)
                        {
                            // The layer's LayerId is checked against the same compound structure
                            // it was read from.
                            if (cs.IsCoreLayer(nextLayer.LayerId))
                                sum_Width = sum_Width + nextLayer.Width;
                        }
                    }
                }
            }

            return sum_Width;
        }
        
    }
}
