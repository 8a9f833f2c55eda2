// Stand-in for the host's API (Revit), written from the add-in's calls: storage, parameter and unit kinds, the project's units and their conversion.

using System;
using System.Collections.Generic;
using System.Globalization;

namespace Autodesk.Revit.DB
{
    public enum StorageType { None, Integer, Double, String, ElementId }

    public enum ParameterType
    {
        Invalid, Text, Integer, Number, Length, Area, Volume, Angle, Material, YesNo,
        Temperature, HVACTemperature, HVACHeatingLoad
    }

    public enum BuiltInParameterGroup
    {
        INVALID = -1, PG_DATA = -5000100, PG_DIVISION_UNIFORMAT = -5000101, PG_FIRE_PROTECTION = -5000102, PG_GENERAL = -5000103,
        PG_GRAPHICS = -5000104, PG_IDENTITY_DATA = -5000105, PG_TEXT = -5000106, PG_VISIBILITY = -5000107
    }

    public enum DisplayUnit { IMPERIAL, METRIC }

    public enum UnitType
    {
        UT_Undefined = -2, UT_Custom = -1, UT_Length = 0, UT_Area, UT_Volume, UT_Angle, UT_Number,
        UT_SectionDimension, UT_Size, UT_HVAC_DuctSize, UT_HVAC_Velocity, UT_PipeSize, UT_Piping_Pressure,
        UT_HVAC_Temperature, UT_HVAC_Heating_Load
    }

    public enum DisplayUnitType
    {
        DUT_UNDEFINED = -2, DUT_CUSTOM = -1,
        DUT_GENERAL = 0, DUT_METERS, DUT_MILLIMETERS, DUT_DECIMAL_FEET, DUT_DECIMAL_INCHES, DUT_FRACTIONAL_INCHES,
        DUT_SQUARE_METERS, DUT_CUBIC_METERS, DUT_DECIMAL_DEGREES, DUT_DEGREES_AND_MINUTES,
        DUT_CELSIUS, DUT_KELVIN, DUT_WATTS, DUT_PASCALS, DUT_BAR, DUT_PA_S, DUT_KILONEWTONS,
        DUT_KILONEWTONS_PER_CUBIC_METER, DUT_KILOGRAMS_PER_CUBIC_METER,
        DUT_METERS_PER_SECOND, DUT_FEET_PER_SECOND, DUT_LITERS_PER_SECOND, DUT_CUBIC_METERS_PER_SECOND
    }

    /// <summary>How one unit type is shown.</summary>
    public class FormatOptions
    {
        public FormatOptions() { Units = DisplayUnitType.DUT_GENERAL; Rounding = 0.01; }
        public FormatOptions(DisplayUnitType units) { Units = units; Rounding = 0.01; }
        public DisplayUnitType Units { get; set; }
        public double Rounding { get; set; }
        public bool UseDigitGrouping { get; set; }
    }

    /// <summary>The units of a project (doc.ProjectUnit).</summary>
    public class ProjectUnit
    {
        private readonly Dictionary<UnitType, FormatOptions> _options = new Dictionary<UnitType, FormatOptions>();

        internal ProjectUnit(DisplayUnit system)
        {
            bool metric = system == DisplayUnit.METRIC;
            _options[UnitType.UT_Length] = new FormatOptions(metric ? DisplayUnitType.DUT_MILLIMETERS : DisplayUnitType.DUT_DECIMAL_FEET);
            _options[UnitType.UT_SectionDimension] = new FormatOptions(metric ? DisplayUnitType.DUT_MILLIMETERS : DisplayUnitType.DUT_DECIMAL_INCHES);
            _options[UnitType.UT_Size] = new FormatOptions(metric ? DisplayUnitType.DUT_MILLIMETERS : DisplayUnitType.DUT_DECIMAL_INCHES);
            _options[UnitType.UT_HVAC_DuctSize] = new FormatOptions(metric ? DisplayUnitType.DUT_MILLIMETERS : DisplayUnitType.DUT_DECIMAL_INCHES);
            _options[UnitType.UT_PipeSize] = new FormatOptions(metric ? DisplayUnitType.DUT_MILLIMETERS : DisplayUnitType.DUT_DECIMAL_INCHES);
            _options[UnitType.UT_Area] = new FormatOptions(metric ? DisplayUnitType.DUT_SQUARE_METERS : DisplayUnitType.DUT_GENERAL);
            _options[UnitType.UT_Volume] = new FormatOptions(metric ? DisplayUnitType.DUT_CUBIC_METERS : DisplayUnitType.DUT_GENERAL);
            _options[UnitType.UT_Angle] = new FormatOptions(DisplayUnitType.DUT_DECIMAL_DEGREES);
            _options[UnitType.UT_Number] = new FormatOptions(DisplayUnitType.DUT_GENERAL);
            _options[UnitType.UT_HVAC_Velocity] = new FormatOptions(metric ? DisplayUnitType.DUT_METERS_PER_SECOND : DisplayUnitType.DUT_FEET_PER_SECOND);
            _options[UnitType.UT_Piping_Pressure] = new FormatOptions(DisplayUnitType.DUT_PASCALS);
            _options[UnitType.UT_HVAC_Temperature] = new FormatOptions(DisplayUnitType.DUT_CELSIUS);
            _options[UnitType.UT_HVAC_Heating_Load] = new FormatOptions(DisplayUnitType.DUT_WATTS);
        }

        public FormatOptions get_FormatOptions(UnitType unitType)
        {
            FormatOptions options;
            if (!_options.TryGetValue(unitType, out options))
                _options[unitType] = options = new FormatOptions();
            return options;
        }

        public FormatOptions GetFormatOptions(UnitType unitType) { return get_FormatOptions(unitType); }

        public void set_FormatOptions(UnitType unitType, FormatOptions options) { _options[unitType] = options; }

        public void SetFormatOptions(UnitType unitType, FormatOptions options) { _options[unitType] = options; }
    }

    /// <summary>Conversion between the host's internal units (feet, square and cubic feet, radians, kelvin, SI otherwise) and display units.</summary>
    internal static class UnitConversion
    {
        private const double Foot = 0.3048;

        /// <summary>How many display units one internal unit is.</summary>
        internal static double Factor(DisplayUnitType dut)
        {
            switch (dut)
            {
                case DisplayUnitType.DUT_METERS: return Foot;
                case DisplayUnitType.DUT_MILLIMETERS: return Foot * 1000.0;
                case DisplayUnitType.DUT_DECIMAL_INCHES:
                case DisplayUnitType.DUT_FRACTIONAL_INCHES: return 12.0;
                case DisplayUnitType.DUT_SQUARE_METERS: return Foot * Foot;
                case DisplayUnitType.DUT_CUBIC_METERS: return Foot * Foot * Foot;
                case DisplayUnitType.DUT_DECIMAL_DEGREES:
                case DisplayUnitType.DUT_DEGREES_AND_MINUTES: return 180.0 / Math.PI;
                case DisplayUnitType.DUT_METERS_PER_SECOND: return Foot;
                case DisplayUnitType.DUT_LITERS_PER_SECOND: return Foot * Foot * Foot * 1000.0;
                case DisplayUnitType.DUT_CUBIC_METERS_PER_SECOND: return Foot * Foot * Foot;
                case DisplayUnitType.DUT_BAR: return 1e-5 / Foot;
                case DisplayUnitType.DUT_PASCALS: return 1.0 / Foot;
                case DisplayUnitType.DUT_WATTS: return Foot * Foot;
                default: return 1.0;
            }
        }

        internal static double ToDisplay(double internalValue, DisplayUnitType dut)
        {
            if (dut == DisplayUnitType.DUT_CELSIUS) return internalValue - 273.15;
            return internalValue * Factor(dut);
        }

        internal static double FromDisplay(double displayValue, DisplayUnitType dut)
        {
            if (dut == DisplayUnitType.DUT_CELSIUS) return displayValue + 273.15;
            return displayValue / Factor(dut);
        }

        internal static string Symbol(DisplayUnitType dut)
        {
            switch (dut)
            {
                case DisplayUnitType.DUT_METERS: return " m";
                case DisplayUnitType.DUT_MILLIMETERS: return " mm";
                case DisplayUnitType.DUT_DECIMAL_FEET: return "'";
                case DisplayUnitType.DUT_DECIMAL_INCHES:
                case DisplayUnitType.DUT_FRACTIONAL_INCHES: return "\"";
                case DisplayUnitType.DUT_SQUARE_METERS: return " m²";
                case DisplayUnitType.DUT_CUBIC_METERS: return " m³";
                case DisplayUnitType.DUT_DECIMAL_DEGREES:
                case DisplayUnitType.DUT_DEGREES_AND_MINUTES: return "°";
                case DisplayUnitType.DUT_CELSIUS: return " °C";
                case DisplayUnitType.DUT_WATTS: return " W";
                case DisplayUnitType.DUT_PASCALS: return " Pa";
                case DisplayUnitType.DUT_BAR: return " bar";
                case DisplayUnitType.DUT_METERS_PER_SECOND: return " m/s";
                case DisplayUnitType.DUT_FEET_PER_SECOND: return " FPS";
                case DisplayUnitType.DUT_LITERS_PER_SECOND: return " L/s";
                case DisplayUnitType.DUT_CUBIC_METERS_PER_SECOND: return " m³/s";
                default: return "";
            }
        }

        internal static UnitType UnitTypeOf(ParameterType type)
        {
            switch (type)
            {
                case ParameterType.Length: return UnitType.UT_Length;
                case ParameterType.Area: return UnitType.UT_Area;
                case ParameterType.Volume: return UnitType.UT_Volume;
                case ParameterType.Angle: return UnitType.UT_Angle;
                case ParameterType.Number: return UnitType.UT_Number;
                case ParameterType.HVACTemperature:
                case ParameterType.Temperature: return UnitType.UT_HVAC_Temperature;
                case ParameterType.HVACHeatingLoad: return UnitType.UT_HVAC_Heating_Load;
                default: return UnitType.UT_Undefined;
            }
        }

        /// <summary>A value as the host shows it by default: lengths without their unit symbol, other units with it.</summary>
        internal static string Format(double internalValue, DisplayUnitType dut)
        {
            double shown = ToDisplay(internalValue, dut);
            int digits = dut == DisplayUnitType.DUT_MILLIMETERS ? 0 : 2;
            bool length = dut == DisplayUnitType.DUT_METERS || dut == DisplayUnitType.DUT_MILLIMETERS || dut == DisplayUnitType.DUT_DECIMAL_FEET
                || dut == DisplayUnitType.DUT_DECIMAL_INCHES || dut == DisplayUnitType.DUT_FRACTIONAL_INCHES;
            return Math.Round(shown, digits).ToString("0." + new string('#', Math.Max(digits, 1)), CultureInfo.InvariantCulture)
                .TrimEnd('.') + (length ? "" : Symbol(dut));
        }

        /// <summary>Reads a number typed in display units (the unit symbol may follow); false when it is no number.</summary>
        internal static bool TryParse(string text, DisplayUnitType dut, out double internalValue)
        {
            internalValue = 0;
            if (text == null) return false;
            string t = text.Trim();
            string symbol = Symbol(dut).Trim();
            if (symbol.Length > 0 && t.EndsWith(symbol)) t = t.Substring(0, t.Length - symbol.Length).Trim();
            double shown;
            if (!double.TryParse(t.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out shown)) return false;
            internalValue = FromDisplay(shown, dut);
            return true;
        }
    }
}
