/*
 * Maps a wall-decomposition configuration value to its localized caption through
 * Localization.GetString. Only the two opening placements have captions, and any other value
 * returns an empty string.
 */
using System.Text;
using Ac.Mui;

namespace PelreLia.Revit.BID.ExtentionsLC.ExplodeWall
{
   public static  class DecomposeWallConfigurationTypeUtilities
   {
       public static string GetEnumName(DecomposeWallConfigurationType confType)
       {
           string ret = "";
           switch (confType)
           {
               case DecomposeWallConfigurationType.PutOpeningsToStructuralLayer:
                   return Localization.GetString("globalCaptionOpeningsToStructuralLayer");
              

               case DecomposeWallConfigurationType.PutOpeningsToExternalLayer:
                   return Localization.GetString("globalCaptionOpeningsToExternalLayer");

               default:
                   break;
           }
           return ret;
      }
   }
}
