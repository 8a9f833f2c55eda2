/*
 * String names of parameters and two width limits for the K-value calculation.
 */
using System;

namespace PelreLia.Revit.BID.ExtentionsLC.Calculate.KValue
{
    public class Constants
    {
        /// <summary>
        /// Written as fractions of 1000, these evaluate to 0.2 and 0.1.
        /// </summary>
        public const double element_width_for_both_side_counting = 200.0 / 1000;
        public const double element_max_width_to_search = 100.0 / 1000;
        public const string SpecificHeat_ParameterName = "Csph";
        public const string KValue_Internal_ParameterName = "ki";
        public const string KValue_External_ParameterName = "ke";
        public const string Type_Comments_ParameterName = "Type Comments";
        public const string Rsi_ParameterName = "Rsi";
        public const string Rse_ParameterName = "Rse";
        public const string UCorected_ParameterName = "Uc-Value";
    }
}
