using System;
using System.Collections.Generic;
using System.Globalization;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.Common
{
    /// <summary>
    /// Converts values between the host's internal units (feet, square and cubic feet, kelvin,
    /// kg/(ft·s²) for pressure, ...) and display units, and rounds them as the document's
    /// project units do.
    /// </summary>
    public static class MyUnit
    {
        /// <summary>
        /// Display value = internal value * factor + offset.
        /// </summary>
        private static readonly Dictionary<DisplayUnitType, double[]> _conversions = new Dictionary<DisplayUnitType, double[]>
        {
            { DisplayUnitType.DUT_GENERAL, new[] { 1.0, 0.0 } },
            // length (ft)
            { DisplayUnitType.DUT_MILLIMETERS, new[] { 304.8, 0.0 } },
            { DisplayUnitType.DUT_METERS, new[] { 0.3048, 0.0 } },
            { DisplayUnitType.DUT_DECIMAL_FEET, new[] { 1.0, 0.0 } },
            { DisplayUnitType.DUT_DECIMAL_INCHES, new[] { 12.0, 0.0 } },
            { DisplayUnitType.DUT_FRACTIONAL_INCHES, new[] { 12.0, 0.0 } },
            // area (ft²) and volume (ft³)
            { DisplayUnitType.DUT_SQUARE_METERS, new[] { 0.09290304, 0.0 } },
            { DisplayUnitType.DUT_CUBIC_METERS, new[] { 0.028316846592, 0.0 } },
            // angle (rad)
            { DisplayUnitType.DUT_DEGREES_AND_MINUTES, new[] { 180.0 / Math.PI, 0.0 } },
            // temperature (K)
            { DisplayUnitType.DUT_CELSIUS, new[] { 1.0, -273.15 } },
            // pressure (kg/(ft·s²))
            { DisplayUnitType.DUT_PASCALS, new[] { 1.0 / 0.3048, 0.0 } },
            { DisplayUnitType.DUT_BAR, new[] { 1.0 / 0.3048 / 100000.0, 0.0 } },
            // power (kg·ft²/s³)
            { DisplayUnitType.DUT_WATTS, new[] { 0.09290304, 0.0 } },
            // flow (ft³/s) and velocity (ft/s)
            { DisplayUnitType.DUT_CUBIC_METERS_PER_SECOND, new[] { 0.028316846592, 0.0 } },
            { DisplayUnitType.DUT_LITERS_PER_SECOND, new[] { 28.316846592, 0.0 } },
            { DisplayUnitType.DUT_METERS_PER_SECOND, new[] { 0.3048, 0.0 } },
            { DisplayUnitType.DUT_FEET_PER_SECOND, new[] { 1.0, 0.0 } },
            // density (kg/ft³), force (kg·ft/s²), unit weight (kg/(ft²·s²)), viscosity (kg/(ft·s))
            { DisplayUnitType.DUT_KILOGRAMS_PER_CUBIC_METER, new[] { 1.0 / 0.028316846592, 0.0 } },
            { DisplayUnitType.DUT_KILONEWTONS, new[] { 0.3048 / 1000.0, 0.0 } },
            { DisplayUnitType.DUT_KILONEWTONS_PER_CUBIC_METER, new[] { 1.0 / 92.90304, 0.0 } },
            { DisplayUnitType.DUT_PA_S, new[] { 1.0 / 0.3048, 0.0 } },
        };

        #region Internal -> display

        public static double CovertFromAPI(DisplayUnitType displayUnitType, double value)
        {
            double[] conversion;
            if (_conversions.TryGetValue(displayUnitType, out conversion))
            {
                return value * conversion[0] + conversion[1];
            }
            return value;
        }

        /// <summary>
        /// Converts to the unit the document displays for the unit type.
        /// </summary>
        public static double CovertFromAPI(Document document, UnitType unitType, double value)
        {
            return CovertFromAPI(GetDisplayUnitType(document, unitType), value);
        }

        public static double CovertFromAPI(Document document, UnitType unitType, double value, int decimals)
        {
            return Math.Round(CovertFromAPI(document, unitType, value), decimals);
        }

        /// <summary>
        /// The parameter's value in its display unit, rounded as the document rounds that unit.
        /// </summary>
        public static double CovertFromApiWithRounding(Parameter parameter)
        {
            DisplayUnitType displayUnitType = parameter.DisplayUnitType;
            double value = CovertFromAPI(displayUnitType, parameter.AsDouble());
            Document document = parameter.Element != null ? parameter.Element.Document : null;
            double step = 0;
            if (document != null)
            {
                foreach (UnitType unitType in Enum.GetValues(typeof(UnitType)))
                {
                    FormatOptions formatOptions = GetFormatOptions(document, unitType);
                    if (formatOptions != null && formatOptions.Units == displayUnitType)
                    {
                        step = formatOptions.Rounding;
                        break;
                    }
                }
            }
            return step > 0 ? RoundToStep(value, step, false, false) : value;
        }

        /// <summary>
        /// Converts to the display unit and rounds to the document's rounding step for the unit
        /// type: to the nearest step, or up or down to a step.
        /// </summary>
        public static double ConvertFromApiWithRounding(double value, DisplayUnitType displayUnitType, UnitType unitType, Document document, bool roundUp, bool roundDown)
        {
            double result = CovertFromAPI(displayUnitType, value);
            FormatOptions formatOptions = GetFormatOptions(document, unitType);
            if (formatOptions != null && formatOptions.Rounding > 0)
            {
                result = RoundToStep(result, formatOptions.Rounding, roundUp, roundDown);
            }
            return result;
        }

        /// <summary>
        /// The value in the document's display unit as text; inch lengths are written with
        /// fractions (1 1/2") when asked, other units with the given number of decimals.
        /// </summary>
        public static string CovertFromAPI_Fractional(Document document, UnitType unitType, double value, bool useFractions, int decimals)
        {
            DisplayUnitType displayUnitType = GetDisplayUnitType(document, unitType);
            double displayValue = CovertFromAPI(displayUnitType, value);
            if (useFractions && displayUnitType == DisplayUnitType.DUT_FRACTIONAL_INCHES)
            {
                return ToFraction(displayValue, 64) + "\"";
            }
            return Math.Round(displayValue, decimals).ToString(CultureInfo.CurrentCulture);
        }

        #endregion

        #region Display -> internal

        public static double CovertToAPI(double value, DisplayUnitType displayUnitType)
        {
            double[] conversion;
            if (_conversions.TryGetValue(displayUnitType, out conversion))
            {
                return (value - conversion[1]) / conversion[0];
            }
            return value;
        }

        /// <summary>
        /// Converts from the unit the document displays for the unit type.
        /// </summary>
        public static double CovertToAPI(double value, Document document, UnitType unitType)
        {
            return CovertToAPI(value, GetDisplayUnitType(document, unitType));
        }

        #endregion

        #region Rounding

        /// <summary>
        /// Number of decimals the document shows for the unit type (rounding 0.01 gives 2).
        /// </summary>
        public static int GetDispalyUnitRounding(UnitType unitType, Document document)
        {
            FormatOptions formatOptions = GetFormatOptions(document, unitType);
            return formatOptions != null ? DecimalsOfStep(formatOptions.Rounding) : 0;
        }

        /// <summary>
        /// Number of decimals the document shows for the unit type, when it displays it in the
        /// given unit; in another unit the rounding step is converted to the given unit first.
        /// </summary>
        public static int GetDispalyUnitRounding(DisplayUnitType displayUnitType, UnitType unitType, Document document)
        {
            FormatOptions formatOptions = GetFormatOptions(document, unitType);
            if (formatOptions == null)
            {
                return 0;
            }
            double step = formatOptions.Rounding;
            if (formatOptions.Units != displayUnitType)
            {
                step = CovertFromAPI(displayUnitType, CovertToAPI(step, formatOptions.Units));
            }
            return DecimalsOfStep(step);
        }

        #endregion

        /// <summary>
        /// True for a plain number ("12.5", "-3") or a number with a fraction ("3/4", "1 1/2",
        /// "1-1/2"), as typed for inch values.
        /// </summary>
        public static bool CheckStringForFractions(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return false;
            }
            string s = text.Trim().TrimEnd('"').Trim();
            double number;
            if (double.TryParse(s, NumberStyles.Float, CultureInfo.CurrentCulture, out number)
                || double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                return true;
            }
            string[] parts = s.Replace('-', ' ').Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0 || parts.Length > 2)
            {
                return false;
            }
            int whole;
            if (parts.Length == 2 && !int.TryParse(parts[0], out whole))
            {
                return false;
            }
            string[] fraction = parts[parts.Length - 1].Split('/');
            int numerator, denominator;
            return fraction.Length == 2 && int.TryParse(fraction[0], out numerator) && int.TryParse(fraction[1], out denominator) && denominator != 0;
        }

        private static FormatOptions GetFormatOptions(Document document, UnitType unitType)
        {
            if (document == null)
            {
                return null;
            }
            try
            {
                return document.ProjectUnit.GetFormatOptions(unitType);
            }
            catch (Exception)
            {
                // A unit type the project units do not hold.
                return null;
            }
        }

        private static DisplayUnitType GetDisplayUnitType(Document document, UnitType unitType)
        {
            FormatOptions formatOptions = GetFormatOptions(document, unitType);
            return formatOptions != null ? formatOptions.Units : DisplayUnitType.DUT_GENERAL;
        }

        private static double RoundToStep(double value, double step, bool roundUp, bool roundDown)
        {
            double steps = value / step;
            if (roundUp)
            {
                steps = Math.Ceiling(steps - 1e-9);
            }
            else if (roundDown)
            {
                steps = Math.Floor(steps + 1e-9);
            }
            else
            {
                steps = Math.Round(steps, MidpointRounding.AwayFromZero);
            }
            return Math.Round(steps * step, DecimalsOfStep(step) + 1);
        }

        private static int DecimalsOfStep(double step)
        {
            if (step <= 0 || step >= 1)
            {
                return 0;
            }
            return Math.Min(15, (int)Math.Ceiling(-Math.Log10(step) - 1e-9));
        }

        private static string ToFraction(double value, int denominator)
        {
            bool negative = value < 0;
            long units = (long)Math.Round(Math.Abs(value) * denominator);
            long whole = units / denominator;
            long numerator = units % denominator;
            long d = denominator;
            while (numerator != 0 && numerator % 2 == 0 && d % 2 == 0)
            {
                numerator /= 2;
                d /= 2;
            }
            string result = numerator == 0 ? whole.ToString() : (whole == 0 ? numerator + "/" + d : whole + " " + numerator + "/" + d);
            return negative ? "-" + result : result;
        }
    }
}
