/*
 * Holds, as static strings, the Lithuanian names of parameters used for energy-related room and
 * building data. It also declares an enum of conductivity measures whose values are distinct bits.
 */
using Autodesk.Revit.DB;

using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Common
{
    public class EnergyParametersConstants
    {
        private string _buildingType = string.Empty;

        /// <summary>
        /// These are public static fields rather than constants, so any code can reassign them at
        /// run time.
        /// </summary>
        public static string MechaninisVedinimas_ParameterName = "Mechaninis vėdinimas";
        public static string IsPagalbine_ParameterName = "Pagalbinė patalpa";

        private static string BuildingFunctionParamName = "Pastato paskirtis";
        public static string RoomTypeParamName = "Patalpos Tipas";
        public static string Rekuperacija_ParameterName = "Rekuperacija";
        public static string IsHeated1_ParameterName = "Šildoma Patalpa";
        public static string IsHeated_ParameterName = "Šilta patalpa";
        private static string internalTemperatureWinter = "Teta_i_w";
        public static string Teta_it_ParameterName = "θit";

        /// <summary>
        /// Each value is a separate bit, so measures can be combined bitwise. For example, Area |
        /// Height is 9, and testing (value &amp; Perimeter) != 0 checks for Perimeter.
        /// </summary>
        public enum ConductivityType2
        {
            Area = 1,
            Perimeter = 2,
            Length = 4,
            Height = 8
        }
    }
}
