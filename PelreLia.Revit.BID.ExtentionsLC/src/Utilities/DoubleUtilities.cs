/*
 * Truncation, rounding and tolerance-comparison helpers for doubles.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace PelreLia.Revit.BID.ExtentionsLC.Utilities
{
    public static class DoubleUtilities
    {
        /// <summary>
        /// Truncates toward zero to three decimals: 2.3459 gives 2.345 and -1.2349 gives -1.234.
        /// </summary>
        public static double RoundTruncate(this double value)
        {
            return (int)(value * 1000) / 1000.0;
        }
        /// <summary>
        /// decimals is a scale factor, not a count of digits: 100 turns 2.349 into 2.34.
        /// </summary>
        public static double RoundTruncate(double value, double decimals)
        {
            return (int) (value*decimals)/decimals;
        }

        /// <summary>
        /// Rounds to the nearest multiple of decimals: value 17 with decimals 5 gives Round(3.4)=3,
        /// so 15.
        /// </summary>
        public static double RoundOff(double value, double decimals)
        {
            var tempValue = (int) Math.Round((value/decimals))*((int) decimals);

            return Convert.ToDouble(tempValue);
        }


        /// <summary>
        /// Strict tolerance of 0.0001.
        /// </summary>
        public static bool IsDoublesEqual(double d1, double d2)
        {
            if (Math.Abs(d1 - d2) < 0.0001)
            {
                return true;
            }


            return false;
        }
    }
}
