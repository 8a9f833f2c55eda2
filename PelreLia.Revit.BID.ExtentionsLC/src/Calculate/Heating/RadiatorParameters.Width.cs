using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.Calculate.Heating
{
    public partial class RadiatorParameters
    {
        /// <summary>
        /// The width of a radiator type (its Width parameter, as InsertBeam.Util reads it from a
        /// placed radiator); 0 when the type has none.
        /// </summary>
        private static double GetWidth(FamilySymbol symbol)
        {
            Parameter parameter = symbol.get_Parameter(BuiltInParameter.GENERIC_WIDTH);
            if (parameter != null && parameter.StorageType == StorageType.Double)
                return parameter.AsDouble();
            return 0;
        }

        private static double GetWidth(RadiatorSymbolInfo symbolInfo)
        {
            return GetWidth(symbolInfo.symbol);
        }
    }
}
