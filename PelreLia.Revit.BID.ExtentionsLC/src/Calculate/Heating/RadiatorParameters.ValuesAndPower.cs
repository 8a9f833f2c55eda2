/*
 * Stores radiator data as a dictionary of values keyed by parameter name, with a parallel flag per
 * key that says whether every merged value was equal. The dictionary is filled either from one
 * element's instance and type parameters or by merging several radiators through SetValueFromList.
 * Recalculate derives Factor, Power Calculated, Flow and the pressure drops in a fixed chain, each
 * step reading keys the previous one wrote and skipping when any input is mixed. The other helpers
 * find a space's design temperature, collect the radiators inside a room or space, move
 * radiator-to-window links onto window centre subcomponents, and test a radiator type's corrected
 * power against a required load.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Mechanical;
using PelreLia.Revit.BID.ExtentionsLC.Common;

namespace PelreLia.Revit.BID.ExtentionsLC.Calculate.Heating
{
    public partial class RadiatorParameters
    {
        /// <summary>
        /// Name of the type parameter that FindRecalculatedPower reads as the radiator's nominal
        /// power.
        /// </summary>
        public string Power_ParameterName = "Power";

        /// <summary>
        /// Both thresholds are given in watts and stored in internal API units, so any comparison
        /// must use values in the same internal units.
        /// </summary>
        public double DesignHeatingLoad_MinimumReductionThreshold = MyUnit.CovertToAPI(700, DisplayUnitType.DUT_WATTS);
        public double DesignHeatingLoad_ReductionPerRoom = MyUnit.CovertToAPI(60, DisplayUnitType.DUT_WATTS);

        public double MinimalRadiatorWidthPercent = 0.75;

        public string Caption = "";

        /// <summary>
        /// Divisor in UpdatePowerCalculated, so FSL is scaled per 1000 units of Length.
        /// </summary>
        double helpLength = 1000;

        /// <summary>
        /// Both dictionaries must exist before any SetValue or SetValueFromList call, which is why
        /// every other constructor chains to this one.
        /// </summary>
        public RadiatorParameters()
        {
            values = new Dictionary<string, Object>();
            isValueTheSame = new Dictionary<string, bool>();
        }

        public RadiatorParameters(Document document): this()
        {
            _document = document;
        }

        public RadiatorParameters(Element element): this(element, false)
        {
        }
        /// <summary>
        /// Copies every instance parameter value by definition name; SetValue overwrites, so a
        /// later parameter with a repeated name wins and its flag is reset to true.
        /// </summary>
        public RadiatorParameters(Element element, bool initInstance): this()
        {
            foreach (Parameter parameter in element.Parameters)
            {
                SetValue(parameter.Definition.Name, ElementInfoCS.GetParameterValue(parameter));
            }

            // With initInstance, type parameters are copied over instance ones of the same name,
            // and a parameter whose value cannot be read is skipped silently. Without it,
            // radiatorElement stays null and UpdateFlow takes its unit-free branch.
            if (initInstance) 
            {
                Element familySymbol = MyElement.GetObjectTypeAsElement(element);
                foreach (Parameter parameter in familySymbol.Parameters)
                {
                    try
                    {
                        SetValue(parameter.Definition.Name, ElementInfoCS.GetParameterValue(parameter));
                    }
                    catch { }
                }

                // radiatorElement and radiatorInstance must be set before RetrieveParameters,
                // which returns early when radiatorElement is null.
                radiatorElement = element;
                radiatorInstance = element as FamilyInstance;
                _document = element.Document;

                RetrieveParameters();
            }
        }

        private void RetrieveParameters()
        {
            if (radiatorElement != null)
            {
                // For a FamilyInstance with a symbol, the type's parameter replaces the instance
                // lookup even when the type does not have that parameter.
                powerCalculatedP = radiatorElement.get_Parameter(PowerCalculated_ParameterName);
                if (radiatorInstance != null && radiatorInstance.Symbol != null) powerCalculatedP = radiatorInstance.Symbol.get_Parameter(PowerCalculated_ParameterName);
                flowP = radiatorElement.get_Parameter(Flow_ParameterName);
                if (radiatorInstance != null && radiatorInstance.Symbol != null) flowP = radiatorInstance.Symbol.get_Parameter(Flow_ParameterName);
            }
        }

        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException for a key that was never set, so
        /// every getter that calls this requires the key to exist.
        /// </summary>
        public bool IsValueTheSame(string parameter)
        {
            return isValueTheSame[parameter];
        }

        public Object GetValue(string parameter)
        {
            return values[parameter];
        }

        /// <summary>
        /// Merges one radiator's value into the set: the first value for a key is kept and never
        /// overwritten, and the flag turns false as soon as a later value is not Equal to it. For
        /// example, lengths 600, 600 and 800 leave 600 stored with the flag false, so GetLength
        /// returns 0.
        /// </summary>
        public void SetValueFromList(string parameter, Object value)
        {
            if (!values.ContainsKey(parameter)) 
            {
                values.Add(parameter, value);
                isValueTheSame.Add(parameter, true);
            }

            if (!values[parameter].Equals(value))
            {
                isValueTheSame[parameter] = false;
            }
        }

        /// <summary>
        /// Unlike SetValueFromList, this replaces the stored value and marks it uniform again, so
        /// computed results always count as usable.
        /// </summary>
        public void SetValue(string parameter, Object value)
        {
            if (!values.ContainsKey(parameter))
            {
                values.Add(parameter, value);
                isValueTheSame.Add(parameter, true);
            }

            values[parameter] = value;
            isValueTheSame[parameter] = true;
        }

        /// <summary>
        /// "Temperature-Values" holds three ';'-separated numbers in the order Ts;Tr;Troom, so
        /// "75;65;20" gives Ts 75, Tr 65 and Troom 20. double.Parse follows the current culture.
        /// </summary>
        public double GetTs()
        {
            if (IsValueTheSame("Temperature-Values"))
            {
                string[] TemeratureValues = GetValue("Temperature-Values").ToString().Split(';');
                return double.Parse(TemeratureValues[0]);
            }
            return 0;
        }

        public double GetTr()
        {
            if (IsValueTheSame("Temperature-Values"))
            {
                string[] TemeratureValues = GetValue("Temperature-Values").ToString().Split(';');
                return double.Parse(TemeratureValues[1]);
            }
            return 0;
        }

        public double GetTroom()
        {
            if (IsValueTheSame("Temperature-Values"))
            {
                string[] TemeratureValues = GetValue("Temperature-Values").ToString().Split(';');
                return double.Parse(TemeratureValues[2]);
            }
            return 0;
        }

        /// <summary>
        /// Static variant for a raw string: a parse failure or a string with fewer than three parts
        /// is logged and returns 0 instead of throwing.
        /// </summary>
        public static double GetTroom(string temperatureValues)
        {
            try
            {
                string[] TemeratureValues = temperatureValues.Split(';');
                return double.Parse(TemeratureValues[2]);
            }
            catch (Exception e) 
            {
                DebugUtilities.WriteLine(" GetTroom(string temperatureValues)  ", e);
            }

            return 0;
        }

        public double GetFSL()
        {
            if (IsValueTheSame("FSL"))
            {
                return (double)GetValue("FSL");
            }
            return 0;
        }
        public double GetLength()
        {
            if (IsValueTheSame("Length"))
            {
                return (double)GetValue("Length");
            }
            return 0;
        }
        public double GetPowerCalculated()
        {
            if (IsValueTheSame("Power Calculated"))
            {
                return (double)GetValue("Power Calculated");
            }
            return 0;
        }

        /// <summary>
        /// Unlike the other getters, this checks ContainsKey first, so a missing "Pressure Drop B"
        /// counts as 0 rather than throwing.
        /// </summary>
        public double GetPressureDropB()
        {
            if (values.ContainsKey("Pressure Drop B") && IsValueTheSame("Pressure Drop B"))
            {
                return (double)GetValue("Pressure Drop B");
            }
            return 0;
        }

        /// <summary>
        /// Takes the log-mean temperature difference (Ts−Tr)/ln((Ts−Troom)/(Tr−Troom)), divides it
        /// by "Factor FSL" and raises the result to the exponent "n". For example, 75/65/20 gives
        /// 10/ln(55/45) ≈ 49.83, and with Factor FSL 50 and n 1.3 the result is about 0.9956.
        /// "Factor FSL" is read without a uniformity check.
        /// </summary>
        public double GetFactorTC()
        {
            if (IsValueTheSame("Temperature-Values") && IsValueTheSame("n"))
            {
                double returnValue = Math.Pow((GetTs() - GetTr()) / Math.Log((GetTs() - GetTroom()) / (GetTr() - GetTroom())) / (double)GetValue("Factor FSL"), (double)GetValue("n"));

                return returnValue;
            }
            return 0;
        }

        /// <summary>
        /// Same formula, but zoneTemp arrives in internal units and is converted to Celsius to
        /// replace Troom, so one type can be rated at a given space temperature.
        /// </summary>
        public double GetFactorTC(double zoneTemp)
        {
            if (IsValueTheSame("Temperature-Values") && IsValueTheSame("n"))
            {
                double zoneRoomTemperature = MyUnit.CovertFromAPI(DisplayUnitType.DUT_CELSIUS, zoneTemp);

                double returnValue = Math.Pow((GetTs() - GetTr()) / Math.Log((GetTs() - zoneRoomTemperature) / (GetTr() - zoneRoomTemperature)) / (double)GetValue("Factor FSL"), (double)GetValue("n"));

                return returnValue;
            }
            return 0;
        }

        public double GetFlow(double powerFinal)
        {
            if (IsValueTheSame("Temperature-Values") && IsValueTheSame("n"))
            {
                double Flow = 0;
                // powerFinal arrives in internal units and is turned into watts for the formula
                // below; the l/s result is converted back to internal units.
                double powerFinalLocal = MyUnit.CovertFromAPI(DisplayUnitType.DUT_WATTS, powerFinal);
                // Flow = P / (1.163·ΔT) / 3600 with P in watts. 1.163 Wh/(kg·K) is the specific
                // heat of water, so P/(1.163·ΔT) is in kg/h, and dividing by 3600 gives per
                // second: kg/s of water, i.e. litres per second. For example, 1163 W at ΔT=10 gives
                // 100/3600 ≈ 0.0278 l/s. When Ts equals Tr the division gives infinity or NaN.
                double flowInmPerS = powerFinalLocal / (1.163 * (GetTs() - GetTr())) / 3600;

                Flow = MyUnit.CovertToAPI(flowInmPerS, DisplayUnitType.DUT_LITERS_PER_SECOND);

                return Flow;
            }
            return 0;
        }

        /// <summary>
        /// Stores the same value that GetFactorTC() returns under "Factor", which
        /// UpdatePowerCalculated then reads.
        /// </summary>
        public void UpdateFactor()
        {
            if (IsValueTheSame("Temperature-Values") && IsValueTheSame("n"))
            {
                double returnValue = Math.Pow((GetTs() - GetTr()) / Math.Log((GetTs() - GetTroom()) / (GetTr() - GetTroom())) / (double)GetValue("Factor FSL"), (double)GetValue("n"));
                SetValue("Factor", returnValue);
            }
        }

        /// <summary>
        /// Power Calculated = FSL × Length / helpLength × Factor. For example, FSL 1500, Length 600
        /// and Factor 0.8 give 900 × 0.8 = 720.
        /// </summary>
        public void UpdatePowerCalculated()
        {
            if (IsValueTheSame("Factor") && IsValueTheSame("Length") && IsValueTheSame("FSL"))
            {
                double Factor = (double)GetValue("Factor");
                double powerR = ((GetFSL() * GetLength())) / helpLength;
                SetValue("Power Calculated", powerR * Factor);
            }
        }

        /// <summary>
        /// All six inputs must be uniform; otherwise the previous "Pressure Drop R" is left
        /// unchanged.
        /// </summary>
        public void UpdatePressureDropR()
        {
            if (IsValueTheSame("Flow") && IsValueTheSame("Factor a") && IsValueTheSame("Factor b") && IsValueTheSame("kv")
                 && IsValueTheSame("K Coefficient") && IsValueTheSame("Nominal Diameter"))
            {
                double pressureDrop;

                double kCoefficient = (double)GetValue("K Coefficient");
                double Kv = (double)GetValue("kv");
                double flow = (double)GetValue("Flow");
                double dNDiameter = (double)GetValue("Nominal Diameter");

                if (Math.Abs(Kv) < 0.00001 && Math.Abs(kCoefficient) > 0.00001) //Kv const is 0000000
                {
                    // Squares flow/1000 over the circular cross-section area 3.14·d²/4, with d
                    // scaled from "Nominal Diameter" by 0.001, then multiplies by the K
                    // coefficient and the fixed constants shown.
                    pressureDrop = Math.Pow(flow / 1000, 2) * kCoefficient / 2 * 0.98 / Math.Pow(3.14 * Math.Pow(dNDiameter * 0.001, 2) / 4, 2) * 1000 / 9.8;
                }
                else
                {
                    // Power-law fit Δp = 10^(a·log10(Q·3600) + b) = 10^b·(Q·3600)^a. For example,
                    // a 2, b 0 and flow 0.01 give 36² = 1296. Zero flow gives log10 of 0, which is
                    // negative infinity.
                    double flowInM3PerH = (double)GetValue("Flow") * 3600;
                    pressureDrop = Math.Pow(10, (double)GetValue("Factor a") * Math.Log10(flowInM3PerH) + (double)GetValue("Factor b"));
                }

                SetValue("Pressure Drop R", pressureDrop);
            }
        }

        public void UpdatePressureDropV()
        {
            if (IsValueTheSame("Flow") && IsValueTheSame("kv"))
            {
                double Kv = (double)GetValue("kv");
                if (Math.Abs(Kv) > 0.00001)
                {
                    // Δp = (Q·3600/Kv/1000)² × 100000. For example, flow 0.05 and Kv 1 give 0.18²
                    // × 100000 = 3240. A Kv within 0.00001 of zero stores 0 instead of dividing.
                    double pressureDrop = Math.Pow((double)GetValue("Flow") * 3600 / Kv / 1000, 2) * 100000;
                    SetValue("Pressure Drop V", pressureDrop);
                }
                else 
                {
                    SetValue("Pressure Drop V", 0d);
                }
            }
        }

        public void UpdatePressureDrop()
        {
            if (IsValueTheSame("Pressure Drop R") && IsValueTheSame("Pressure Drop V"))
            {
                double pressureDrop = 0;

                // "Pressure Drop B" is optional: GetPressureDropB supplies 0 when it is missing or
                // mixed, while R and V must both be uniform.
                pressureDrop = GetPressureDropB() + (double)GetValue("Pressure Drop R") + (double)GetValue("Pressure Drop V");
                SetValue("Pressure Drop", pressureDrop);
            }
        }

        /// <summary>
        /// Rounds only uniform results, to 6 decimals for Factor, 3 for Flow and 2 for the rest.
        /// Each key checked here must already exist, or IsValueTheSame throws.
        /// </summary>
        public void Round()
        {
            if (IsValueTheSame("Factor")) SetValue("Factor", Math.Round((double)GetValue("Factor"), 6));
            if (IsValueTheSame("Power Calculated")) SetValue("Power Calculated", Math.Round(GetPowerCalculated(), 2));
            if (IsValueTheSame("Flow")) SetValue("Flow", Math.Round((double)GetValue("Flow"), 3));
            if (IsValueTheSame("Pressure Drop R")) SetValue("Pressure Drop R", Math.Round((double)GetValue("Pressure Drop R"), 2));
            if (IsValueTheSame("Pressure Drop V")) SetValue("Pressure Drop V", Math.Round((double)GetValue("Pressure Drop V"), 2));
            if (IsValueTheSame("Pressure Drop")) SetValue("Pressure Drop", Math.Round((double)GetValue("Pressure Drop"), 2));
        }

        /// <summary>
        /// The order matters: each step reads the key written by the one before it (Factor, Power
        /// Calculated, Flow, then R and V, then their sum). Rounding runs last so the intermediate
        /// steps use full precision.
        /// </summary>
        public void Recalculate()
        {
            UpdateFactor();
            UpdatePowerCalculated();
            UpdateFlow();
            UpdatePressureDropR();
            UpdatePressureDropV();
            UpdatePressureDrop();

            Round();
        }

        /// <summary>
        /// Rebuilds windowsInRoom. A window with a subcomponent named WindowCenter_FamilyName that
        /// lies on a linked radiator's axis is replaced by that subcomponent, and the radiator's
        /// WindowsUid is retargeted to it. Windows with no match are kept as they were.
        /// </summary>
        private void CorrectWidth75WindowsInRoom(ref List<ElementInfoCS> windowsInRoom, ref List<FoundRadiator> radiators)
        {
            List<ElementInfoCS> windowsInRoomDraft = windowsInRoom;
            windowsInRoom = new List<ElementInfoCS>();


            foreach (var windowsInRoomItem in windowsInRoomDraft)
            {
                bool found = false;

                FamilyInstance windowsInRoomItemFamilyInstance = windowsInRoomItem.Element as FamilyInstance;

                if (windowsInRoomItemFamilyInstance.SubComponents != null && windowsInRoomItemFamilyInstance.SubComponents.Size > 0)
                {
                    found = false;

                    foreach (FamilyInstance subElement in windowsInRoomItemFamilyInstance.SubComponents)
                    {
                        if (subElement.Name == WindowCenter_FamilyName)
                        {
                            XYZ subElementLocationPoint = MyGeometry.GetLocationPointPoint(subElement);
                            // The query is lazy and runs again for each subcomponent, so a
                            // radiator already retargeted to an earlier centre subcomponent no
                            // longer matches this window.
                            var foundRadiators = radiators.Select(f => new {temp = f, windowsUID = f.WindowsUid }).Where(t => t.windowsUID == windowsInRoomItemFamilyInstance.UniqueId)
                                .Select(v => v.temp);

                            foreach (var foundRadiator in foundRadiators)
                            {
                                FamilyInstance fridiatorFamilyInstance = foundRadiator.Radiator.Element as FamilyInstance;
                                XYZ FridiatorFamilyInstanceLocationPoint = MyGeometry.GetLocationPointPoint(fridiatorFamilyInstance);
                                // Projects the centre point onto the radiator's unbounded
                                // HandOrientation line. A projection distance under 0.001 from the
                                // radiator's location means the centre lies level with the
                                // radiator along that axis.
                                Line fridiatorFamilyInstanceLine = _document.Application.Create.NewLineUnbound(FridiatorFamilyInstanceLocationPoint, fridiatorFamilyInstance.HandOrientation);
                                XYZ projectedOnLine = MyGeometry.GetPointProjected(fridiatorFamilyInstanceLine, subElementLocationPoint);

                                double distance = FridiatorFamilyInstanceLocationPoint.DistanceTo(projectedOnLine);


                                if (distance < 0.001)
                                {
                                    ElementInfoCS newWindowInfo = new ElementInfoCS(subElement, true);

                                    windowsInRoom.Add(newWindowInfo);

                                    foundRadiator.WindowsUid = subElement.UniqueId;
                                    found = true;
                                }
                            }
                        }
                    }

                    // The original window is dropped only when at least one centre subcomponent
                    // matched; otherwise it falls through and is added unchanged.
                    if (found) continue;
                }

                windowsInRoom.Add(windowsInRoomItem);
                
            }
        }

        /// <summary>
        /// Rates a radiator type at spaceTemperature and records it in prevSymbol and prevPower.
        /// The return is false when ph exceeds the rated power, and true when the type covers ph or
        /// ph is null. factorTC stays -1 when JustPower skips rating.
        /// </summary>
        private bool FindRecalculatedPower(FamilySymbol symbol, ref FamilySymbol prevSymbol, double spaceTemperature, double? ph, ref double? prevPower, ref double factorTC)
        {
            bool findNextBigger = false;

            factorTC = -1;

            double power = ElementInfoCS.GetParameterValueAsDoubleNotNullable(symbol, Power_ParameterName);

            double powerFinal = power;

            if (!JustPower) 
            {
                // Built without initInstance, so only the type's own parameters are loaded and no
                // element-based unit conversion happens.
                RadiatorParameters radiatorParametersData = new RadiatorParameters(symbol);

                var roomTemperature = MyUnit.CovertToAPI(radiatorParametersData.GetTroom(), DisplayUnitType.DUT_CELSIUS);
                powerFinal = 0;

                // When the space matches the catalogue room temperature within 0.001, the stored
                // Factor parameter is used; otherwise the factor is recomputed for the space
                // temperature.
                if (Math.Abs(roomTemperature - spaceTemperature) < 0.001)
                {
                    factorTC = ElementInfoCS.GetParameterValueAsDoubleNotNullable(symbol, Factor_ParameterName);
                    powerFinal = power * factorTC;
                }
                else
                {
                    factorTC = radiatorParametersData.GetFactorTC(spaceTemperature);
                    powerFinal = power * factorTC;
                }
            }

            if (ph > powerFinal)
            {
                prevPower = powerFinal;
                prevSymbol = symbol;
                findNextBigger = false;
            }
            else
            {
                prevPower = powerFinal;
                prevSymbol = symbol;

                findNextBigger = true;
            }

            return findNextBigger;
        }

        /// <summary>
        /// Returns null both when no bounding-box collector is available and when any exception
        /// occurs, so callers must handle null.
        /// </summary>
        private FoundRadiatorsData GetAdditionalHeatingElements(SpatialElement spatialElement, ref List<ElementInfoCS> windowsInRoom, bool initNew = false)
        {
            try
            {
                FoundRadiatorsData foundRadiators = new FoundRadiatorsData(windowsInRoom, LinkedDocumentInformationData, this, initNew);


                var collector = FilteredElementCollectorUtilities.GetFilteredElementCollectorByBoundingBoxXYZ(spatialElement, false);

                if (collector == null) return null;

                collector.OfCategory(BuiltInCategory.OST_MechanicalEquipment).WhereElementIsNotElementType();

                foreach (Element element in collector)
                {
                    ElementInfoCS foundElementInfoCS = new ElementInfoCS(element, true);
                    var foundElementInfoCSSpatialElement = ElementInfoCS.GetSpatialElement(foundElementInfoCS, false);

                    // The bounding box can take in equipment from neighbouring spaces, so each
                    // element's own spatial element must match by UniqueId and pass IsRadiator.
                    if (foundElementInfoCSSpatialElement != null
                        && foundElementInfoCSSpatialElement.UniqueId == spatialElement.UniqueId
                        && IsRadiator(element as FamilyInstance))
                    {
                        foundRadiators.AddRadiator(foundElementInfoCS, spatialElement);
                    }
                }

                // Passed by ref, so the found-radiator data can replace the caller's window list.
                foundRadiators.SetWindowsInRoom(ref windowsInRoom);

                return foundRadiators;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" GetAdditionalHeatingElements(Autodesk.Revit.DB.Architecture.Room room, ref List<ElementInfoCS> windowsInRoom, bool initNew = false)  ", e);
            }

            return null;
        }

        /// <summary>
        /// Looks for a design temperature in order: the room's Teta_it parameter, then the Teta_it
        /// of the space linked to the room, then that space's zone ROOM_TEMPERATURE. A value below
        /// 1 counts as unset, so a zero default moves on to the next source. Any exception is
        /// logged and returns null.
        /// </summary>
        private static double? GetRoomSpaceZoneTemperature(SpatialElement se, List<Space> allSpaces) 
        {
            double? temperature = null;

            try
            {
                Room room = se as Room;
                Space space = se as Space;
                if (room != null)
                {
                    Parameter tetaItP = ElementInfoCS.GetParameter(room, EnergyParametersConstants.Teta_it_ParameterName);
                    if (tetaItP != null && tetaItP.HasValue && tetaItP.Definition.ParameterType == ParameterType.Temperature)
                    {
                        temperature = ElementInfoCS.GetParameterValueAsDoubleNullable(tetaItP);
                    }

                    if (!temperature.HasValue || temperature < 1)
                    {
                        var findRoomUID = room.UniqueId;

                        // Spaces are gathered from the room's bounding box when no list is given.
                        // allSpaces is not passed back, so a null argument collects again on every
                        // call.
                        if (allSpaces == null && room != null)
                        {
                            var collector = FilteredElementCollectorUtilities.GetFilteredElementCollectorByBoundingBoxXYZ(room, false);
                            collector.OfClass(typeof(SpatialElement)).WhereElementIsNotElementType();
                            allSpaces = new List<Space>();

                            foreach (Element element in collector)
                            {
                                Space spaceLocal = element as Space;

                                if (spaceLocal != null)
                                {
                                    allSpaces.Add(spaceLocal);
                                }
                            }
                        }

                        // A space is linked to the room when its relationship parameter holds the
                        // room's UniqueId; the first match is taken.
                        var spaceTemp = allSpaces.Select(f => new { temper = f, phRoomUid = f.get_Parameter(SystemConstants.Parameter_Name_To_Check_Relationship) })
                            .Select(s => new { s, phRoomUidValue = ElementInfoCS.GetParameterValueAsUidNullable(s.phRoomUid) }).Where(sh => sh.phRoomUidValue == findRoomUID).Select(q => q.s.temper);

                        space = spaceTemp.FirstOrDefault();
                    }
                }

                if (!temperature.HasValue || temperature < 1)
                {
                    if (space == null) space = se as Space;

                    // With no linked space, and se not a Space, there is nowhere else to look, so
                    // null is returned.
                    if (space == null)
                    {
                        return null;
                    }

                    Parameter tetaItP2 = null;

                    tetaItP2 = ElementInfoCS.GetParameter(space, EnergyParametersConstants.Teta_it_ParameterName);

                    if (tetaItP2 != null && tetaItP2.HasValue && tetaItP2.Definition.ParameterType == ParameterType.Temperature)
                    {
                        temperature = ElementInfoCS.GetParameterValueAsDoubleNullable(tetaItP2);
                    }
                }

                if (!temperature.HasValue || temperature < 1)
                {
                    Zone zoneLocal = null;

                    // Without a zone, the temperature found so far is returned even if it is below
                    // 1 or null.
                    if (space.Zone != null)
                    {
                        zoneLocal = space.Zone;

                        temperature = ElementInfoCS.GetParameterValueAsDoubleNullable(zoneLocal, BuiltInParameter.ROOM_TEMPERATURE);
                    }
                }

                return temperature;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" GetRoomSpaceZoneTemperature(Autodesk.Revit.DB.SpatialElement se, List<Autodesk.Revit.DB.Mechanical.Space> allSpaces)  ", e);
            }

            return null;
        }

        /// <summary>
        /// Without an element, the flow formula uses the stored power and stores l/s directly. With
        /// an element, power is read in the Power Calculated parameter's display unit and the
        /// result is converted into the flow parameter's display unit. If either parameter is
        /// missing, Flow becomes 0.
        /// </summary>
        public void UpdateFlow()
        {
            if (IsValueTheSame("Temperature-Values") && IsValueTheSame("Power Calculated"))
            {
                if (radiatorElement == null)
                {
                    double flow = GetPowerCalculated() / (1.163 * (GetTs() - GetTr())) / 3600;
                    SetValue("Flow", flow);
                }
                else
                {
                    double flow = 0;
                    if (powerCalculatedP != null && flowP != null)
                    {
                        double powerR = GetPowerCalculated();
                        powerR = ConvertToUnits(powerCalculatedP, powerR, DisplayUnitType.DUT_WATTS);
                        flow = powerR / (1.163 * (GetTs() - GetTr())) / 3600;
                        flow = ConvertFromUnits(flowP, flow, DisplayUnitType.DUT_LITERS_PER_SECOND);
                    }

                    SetValue("Flow", flow);
                }
            }
        }

        /// <summary>
        /// Treats value as being in the parameter's display unit, goes through internal units to
        /// displayUnitTypeTo, and returns 0 when the parameter is null or a conversion throws.
        /// </summary>
        private double ConvertToUnits(Parameter parameter, double value, DisplayUnitType displayUnitTypeTo)
        {
            double returnValue = 0;

            if (parameter != null)
            {
                try
                {
                    returnValue = MyUnit.CovertToAPI(value, parameter.DisplayUnitType);
                    returnValue = MyUnit.CovertFromAPI(displayUnitTypeTo, returnValue);
                }
                catch (Exception)
                {
                    return 0;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Converts a value given in displayUnitTypeFrom, through internal units, into the display
        /// unit of flowP. It returns 0 when parameter is null or a conversion throws.
        /// </summary>
        private double ConvertFromUnits(Parameter parameter, double value, DisplayUnitType displayUnitTypeFrom)
        {
            double returnValue = 0;

            if (parameter != null)
            {
                try
                {
                    returnValue = MyUnit.CovertToAPI(value, displayUnitTypeFrom);
                    returnValue = MyUnit.CovertFromAPI(flowP.DisplayUnitType, returnValue);
                }
                catch (Exception)
                {
                    return 0;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Takes flow in internal units and returns internal pressure units. The Kv cutoff here is
        /// 0.001 rather than 0.00001, and a missing "kv" key is logged and returns 0.
        /// </summary>
        public double GetPressureDropV(double Flow)
        {
            try
            {
                var flow = MyUnit.CovertFromAPI(DisplayUnitType.DUT_LITERS_PER_SECOND, Flow);

                double Kv = (double)GetValue("kv");
                if (Math.Abs(Kv) > 0.001)
                {
                    // Same Δp formula as UpdatePressureDropV, with the input and output converted
                    // through the API units (l/s in, Pa out).
                    double pressureDrop = Math.Pow((flow) * 3600 / Kv / 1000, 2) * 100000;

                    return MyUnit.CovertToAPI(pressureDrop, DisplayUnitType.DUT_PASCALS);
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" GetPressureDropV  ", e);
            }
            return 0;
        }
    }
}
