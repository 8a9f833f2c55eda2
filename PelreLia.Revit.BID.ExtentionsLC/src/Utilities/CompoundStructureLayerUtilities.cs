/*
 * Reads the layer list from a host type's compound structure and returns null instead of throwing
 * when the type is null, has no compound structure, or the read fails.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelreLia.Revit.BID.ExtentionsLC.Utilities
{
    public class CompoundStructureLayerUtilities
    {
        /// <summary>
        /// Тип Element из которого берется CompoundStructure для получения слоев
        /// </summary>
        public static List<CompoundStructureLayer> GetCompoundStructureLayers(HostObjAttributes elementType)
        {
            try
            {
                if (elementType != null)
                {
                    var compoundStructure = elementType.GetCompoundStructure();

                    if (compoundStructure != null)
                    {
                        return compoundStructure.GetLayers().ToList();
                    }
                }
            }
            catch (Exception exception)
            {
                DebugUtilities.WriteLine(" aaaa  ", exception);
            }
            // Null is returned on all three failure paths, so a caller can't tell a missing
            // structure from an exception and must check for null before using the list.
            return null;
        }
    }
}
