/*
 * Classifies a grid family symbol by comparing its type parameter values with those in
 * GlobalParametersVG, falling back to Return.
 */
using Autodesk.Revit.DB;
namespace PelreLia.Revit.BID.ExtentionsLC.InsertElements.VirtualGrid
{
    public static class VirtualGridTypeUtilities
    {
        /// <summary>
        /// Проверяет узел на принадлежность к тому или иному типу
        /// </summary>
        public static VirtualGridType GetGridType(FamilySymbol gridFs)
        {
            if (gridFs != null)
            {
                // Each check has its own try, so a missing parameter, where get_Parameter gives
                // null and AsString throws, only skips that check.
                try
                {
                    string typeValueSupply = gridFs.get_Parameter(GlobalParametersVG.VirtualGridClassificationTypeParameter).AsString();
                    if (typeValueSupply == GlobalParametersVG.VirtualGridSubComponentParameterValueSupply)
                    {
                        return VirtualGridType.Supply;
                    }
                }
                catch
                {
                }
                try
                {
                    string typeValueReturn = gridFs.get_Parameter(GlobalParametersVG.VirtualGridClassificationTypeParameter).AsString();
                    if (typeValueReturn == GlobalParametersVG.VirtualGridSubComponentParameterValueReturn)
                    {
                        return VirtualGridType.Return;
                    }
                }
                catch
                {
                }
                // Sprinkler is read from a different parameter and tested only after Supply and
                // Return fail.
                try
                {
                    string typeValueSprinkler = gridFs.get_Parameter(GlobalParametersVG.VirtualGridSubComponentParameter).AsString();
                    if (typeValueSprinkler == GlobalParametersVG.VirtualGridSubComponentParameterValueSprinkler)
                    {
                        return VirtualGridType.Sprinkler;
                    }
                }
                catch
                {
                }
            }
            // Reached for null, unmatched or unreadable symbols, which are thus reported like a
            // Return match.
            return VirtualGridType.Return;
        }
    }
}
