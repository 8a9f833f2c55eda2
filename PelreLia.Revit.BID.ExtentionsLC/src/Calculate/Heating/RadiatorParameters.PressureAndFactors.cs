/*
 * Computes heating values for radiator family instances in a Revit document and writes them back
 * to instance parameters. UpdateParameters1 collects Mechanical Equipment instances and filters
 * them with IsRadiator1. For each one, UpdateParameters builds a fresh RadiatorParameters, gets
 * the temperature factor and power from GetFactorTC, derives flow from that power, and derives
 * both pressure drops from that flow, writing and regenerating between steps. UpdateRadiators
 * picks width settings from LayoutValue, gathers instances from the whole document or from given
 * rooms, and passes them through GetData4Update to the data-driven overload. The IsRadiator checks
 * decide whether an instance or type carries the parameters these calculations need.
 */
using System.Xml.Linq;

namespace PelreLia.Revit.BID.ExtentionsLC.Calculate.Heating
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Architecture;
    using Autodesk.Revit.DB.Mechanical;

    using PelreLia.Revit.BID.ExtentionsLC.Common;
    using PelreLia.Revit.BID.ExtentionsLC.Utilities;

    using System.Runtime.Serialization.Json;

    using Autodesk.Revit.DB.Structure;



    using Ac.Gui.Forms;

    public partial class RadiatorParameters
    {
        /// <summary>
        /// Returns the pressure drop in Revit internal units for a flow given in internal units.
        /// Any failed read, cast or conversion is logged and gives 0.
        /// </summary>
        public double GetPressureDropR(double Flow)
        {
            try
            {
                // Each GetValue result is unboxed to double, so a missing (null) or non-double
                // value throws, and the method falls through to return 0.
                var ms_kv = (double) GetValue("kv");
                var ms_K = (double) GetValue("K Coefficient");
                var ms_PressureLossFactor_a = (double) GetValue("Factor a");
                var ms_PressureLossFactor_b = (double) GetValue("Factor b");
                var NominalDiameter = (double) GetValue("Nominal Diameter");
                var helpFlow = (double) GetValue("helpFlow");
                var helpLength = (double) GetValue("helpLength");
                var helpPressure = (double) GetValue("helpPressure");

                // Flow is converted to litres per second and the diameter to metres, so both
                // formulas below work in these units.
                var NominalFlow = MyUnit.CovertFromAPI(DisplayUnitType.DUT_LITERS_PER_SECOND, Flow);
                var Diameter = MyUnit.CovertFromAPI(DisplayUnitType.DUT_METERS, NominalDiameter);
                var PressureDropR = 0.0;
                // The power-law characteristic is used whenever kv is positive or K is not
                // positive. The K-based formula runs only when K > 0 and kv <= 0.
                if (ms_K <= 0 || ms_kv > 0)
                {
                    // R = 10^(a*log10(Q*3600) + b), where Q*3600 is the flow in litres per hour.
                    // Example: a=2, b=-1, Q=0.01 l/s gives 36 l/h, 2*1.556-1 = 2.113, so R ≈ 129.6
                    // Pa.
                    PressureDropR =
                        Math.Pow(10, ms_PressureLossFactor_a*Math.Log10(NominalFlow*3600) + ms_PressureLossFactor_b);
                }
                else
                {
                    // K*Q²/2*0.98 divided by the cross-section area 3.14*d²/4. Example: Q=0.1,
                    // K=2, d=0.02 gives 0.0098 / 0.000314 ≈ 31.2 Pa.
                    PressureDropR = (Math.Pow(NominalFlow, 2)*ms_K/2)*0.98
                                    /(3.14*Math.Pow(Diameter, 2)/4)*1;
                }
                // The result is treated as Pascals and converted back to internal units before it
                // is returned.
                return MyUnit.CovertToAPI(PressureDropR, DisplayUnitType.DUT_PASCALS);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(@" GetPressureDropR  ", ex);
            }
            return 0;
        }

        /// <summary>
        /// True only for a FamilyInstance in the Mechanical Equipment category whose type has a
        /// family-name parameter of "Radiators" or has no such parameter at all. Any other element
        /// gives false.
        /// </summary>
        public static bool IsRadiator1(Element el)
        {

            FamilyInstance fi = el as FamilyInstance;

            if (fi != null && fi.Category != null && fi.Category.Id.IntegerValue == (int)BuiltInCategory.OST_MechanicalEquipment)
            {
                Parameter p = fi.Symbol.get_Parameter(BuiltInParameter.ALL_MODEL_FAMILY_NAME);
                // A missing family-name parameter counts as a radiator, so the name filter only
                // rejects families that have a different name.
                if (p == null || p.AsString() == "Radiators")
                {
                    return true;
                }   
           }
            return false;
        }
        public void UpdateParameters1()
        {
            // Only instances are collected, not types. IsRadiator1 then narrows them down to
            // radiators.
            FilteredElementCollector allRadiators =
                new FilteredElementCollector(_document).OfCategory(BuiltInCategory.OST_MechanicalEquipment)
                    .WhereElementIsNotElementType();
            foreach (Element elRadiator in allRadiators)
            {
                if (IsRadiator1(elRadiator))
                {
                    UpdateParameters(elRadiator as FamilyInstance);
                }
            }
        }

        /// <summary>
        /// The order matters. GetFactorTC fills power, GetFlow needs that power, and both pressure
        /// drops need the flow. Each write has its own try, so one failed parameter write does not
        /// stop the later steps. Every failure is swallowed without logging.
        /// </summary>
        private void UpdateParameters(FamilyInstance familyInstance)
        {


            try
            {
                // A separate RadiatorParameters is built for this instance, so the calculations
                // read this instance's values rather than this object's radiatorElement.
                var p = new RadiatorParameters(familyInstance);
                double power = 0;
                // power starts at 0 and is set through ref to the basic power times the factor. If
                // the space temperature is below 1, GetFactorTC returns 0 early and power stays 0.
                var factorTC = p.GetFactorTC(familyInstance.Symbol, ref power);

     
                
                try
                {
                    ElementInfoCS.SetParameterValue(familyInstance, FactorTC_ParameterName, factorTC);

                    try
                    {
                        _document.Regenerate();
                    }
                    catch (Exception) { }
                }
                catch (Exception) { }

                
               
                // Flow is computed from the local power even when writing the factor failed.
                var flow = p.GetFlow(power);


                try
                {
                    ElementInfoCS.SetParameterValue(familyInstance, Flow_ParameterName, flow);

                    try
                    {
                        _document.Regenerate();
                    }
                    catch (Exception) { }
                }
                catch (Exception) { }


                try
                {
                    // Uses the local flow value, not a re-read of the Flow parameter.
                    var pressureDropR = p.GetPressureDropR(flow);
                    ElementInfoCS.SetParameterValue(familyInstance, PressureDropR_ParameterName, pressureDropR);
                }
                catch (Exception) { }
                try
                {
                    var pressureDropV = p.GetPressureDropV(flow);
                    ElementInfoCS.SetParameterValue(familyInstance, PressureDropV_ParameterName, pressureDropV);
                }
                catch (Exception) { }
                try
                {
                    _document.Regenerate();
                }
                catch (Exception) { }
            }
            catch (Exception) { }

        }

        /// <summary>
        /// Returns the unitary temperature of the zone that holds the space containing
        /// radiatorElement. It gives 0 when there is no space or the space has no zone.
        /// </summary>
        public double GetZoneTemperature1()
        {
            Double ZoneTemperature = 0;
            ElementInfoCS elementInfo = new ElementInfoCS(radiatorElement);
            Autodesk.Revit.DB.Mechanical.Space roomSpace = elementInfo.Space;
            Autodesk.Revit.DB.Mechanical.Zone zo = null;
            if (roomSpace != null && roomSpace.Zone != null)
            {
                zo = roomSpace.Zone;
                ZoneTemperature = ElementInfoCS.GetParameterValueAsDoubleNotNullable(zo,
                    BuiltInParameter.ZONE_UNITARY_TEMP);
            }

            return ZoneTemperature;
        }

        /// <summary>
        /// Returns the temperature correction factor and sets power to the basic Power parameter
        /// times that factor. A missing or non-double Power value throws here without being caught.
        /// In UpdateParameters that skips every write for the instance.
        /// </summary>
        public double GetFactorTC(FamilySymbol symbol, ref double power)
        {

            double result = 0;
            // 1. spaceTemperature

            double spaceTemperature = GetRoomSpaceZoneTemperature();
            
            // GetRoomSpaceZoneTemperature returns 0 when nothing is found, so values below 1 mean
            // no temperature. In that case 0 is returned and power is left untouched.
            if (spaceTemperature < 1)
            {
                return 0;
            }

            double powerBasic = (double) GetValue(Power_ParameterName);

            // 2. factor TC
            // 2.1. ako je odgovara temperaturi uzmi je iz familije
            // 2.2: inace računaj iz family parametra (power)

            // 2.1. ako je odgovara temperaturi uzmi je iz familije

            double t = GetTroom();
            // The reference room temperature from GetTroom is in Celsius. It is converted to
            // internal units so it can be compared with the space temperature within 0.001. On a
            // match, the factor stored on the type is used. Otherwise the overload
            // GetFactorTC(double) computes one. Example: a factor of 0.8 on a basic power of 1000
            // gives power 800.
            double tem = MyUnit.CovertToAPI(t, DisplayUnitType.DUT_CELSIUS);
            if (Math.Abs(tem - spaceTemperature) < 0.001)
            {
                result = ElementInfoCS.GetParameterValueAsDoubleNotNullable(symbol, Factor_ParameterName);

                power = powerBasic*result;

            }
            // 2.2: inace računaj iz family parametra (power)
            else
            {
                result = GetFactorTC(spaceTemperature);

                power = powerBasic*result;
            }
            return result;
        }

        /// <summary>
        /// Finds the spatial element around radiatorElement and hands it to the two-argument
        /// overload with no space list. It returns 0 when that overload yields null or anything
        /// throws.
        /// </summary>
        double GetRoomSpaceZoneTemperature()
        {
            try
            {
                ElementInfoCS elementInfo = new ElementInfoCS(radiatorElement);

                Autodesk.Revit.DB.SpatialElement roomSpace = ElementInfoCS.GetSpatialElement(elementInfo, false);
                var result = GetRoomSpaceZoneTemperature(roomSpace, null);
                if (result != null)
                {
                    return result.Value;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(@" aaaa  ", ex);
            }
            return 0;
        }

        /// <summary>
        /// Resolves the heating load and temperature for a radiator's room. The Room's design
        /// heating load parameter is used first, but only if it has a value and an HVAC
        /// heating-load type. The space's design heating load comes second. A value counts only if
        /// it is above 1.
        /// </summary>
        private void GetData_LoadAndTemperature(List<Space> allSpaces, ElementInfoCS elementInfo, ref double? designHeatingLoad, ref double spaceTemperature)
        {
            // Outputs are reset first, so a caller gets temperature 0 and a null load when nothing
            // is found.
            spaceTemperature = 0;
            designHeatingLoad = null;

            double designHeatingLoad_ = 0;
            var roomSpace = ElementInfoCS.GetSpatialElement(elementInfo, false);
            var room = roomSpace as Room;

            // 1. designHeatingLoad
            // ima parametar Design Heating Load i da nije 0, uzmi taj parametar za opterećenje za ovu prostoriju
            //  inace: 

            if (room != null)
            {
                var paramDesignHeatingLoad = ElementInfoCS.GetParameter(room, DesignHeatingLoad_ParameterName);
                if (paramDesignHeatingLoad != null && paramDesignHeatingLoad.HasValue && paramDesignHeatingLoad.Definition.ParameterType == ParameterType.HVACHeatingLoad)
                {
                    designHeatingLoad_ = ElementInfoCS.GetParameterValueAsDoubleNotNullable(room, DesignHeatingLoad_ParameterName);
                }
            }

            // Loads of 1 or less are treated as absent, which moves the lookup on to the space.
            if (designHeatingLoad_ > 1)
            {
                designHeatingLoad = designHeatingLoad_;
            }

            if (!designHeatingLoad.HasValue)
            {
                var space = elementInfo.Space;
                designHeatingLoad_ = ElementInfoCS.GetParameterValueAsDoubleNotNullable(space, BuiltInParameter.ROOM_DESIGN_HEATING_LOAD_PARAM);
                if (designHeatingLoad_ > 1)
                {
                    designHeatingLoad = designHeatingLoad_;
                }

                // 1.3. nije uspio da nadele iz roon elementa nego iz space elementa
                if (designHeatingLoad.HasValue)
                {
                    var valueTemp = designHeatingLoad.Value;
                    if (Math.Abs(valueTemp) < 0.001)
                    {// try to get from Space placed instead place or subTypes
                        designHeatingLoad = ElementInfoCS.GetParameterValueAsDoubleNullable(space, BuiltInParameter.ROOM_HEATING_LOAD);
                    }
                }

            }

            // The temperature is resolved separately from the load, using the supplied space list.
            var spaceTemperature_ = GetRoomSpaceZoneTemperature(roomSpace, allSpaces);
            if (spaceTemperature_ != null)
            {
                spaceTemperature = spaceTemperature_.Value;
            }

            if (designHeatingLoad.HasValue)
            {
                // Only loads strictly above the threshold are reduced. A load equal to the
                // threshold is kept as it is.
                if (designHeatingLoad > DesignHeatingLoad_MinimumReductionThreshold)
                {
                    designHeatingLoad -= DesignHeatingLoad_ReductionPerRoom;
                }
            }
        }

        /// <summary>
        /// Tests a type by placing a temporary instance, checking it with
        /// IsRadiator(FamilyInstance) and deleting it. This changes the document, so it must run
        /// inside an open Revit transaction. A hosting behaviour other than None or Wall leaves
        /// inst null, so the result is false.
        /// </summary>
        public bool IsRadiator(FamilySymbol fs, FamilyInstance relatedElemnt)
        {
            try
            {
                var behavior = ElementInfoCS.GetFamilyHostingBehavior(fs);


                FamilyInstance inst = null;
                switch (behavior)
                {
                    case FamilyHostingBehavior.None:
                        {
                            // A non-hosted type is placed at the origin, because only its
                            // parameters matter for the check.
                            inst = fs.Document.Create.NewFamilyInstance(new XYZ(0, 0, 0), fs,
                                                                        StructuralType.NonStructural);
                            DocumentManager.RegenerateDocument(fs.Document);
                        }
                        break;
                    case FamilyHostingBehavior.Wall:
                        {
                            // A wall-hosted type is placed on the related element's wall, 0.1
                            // internal units below its location point.
                            var p = MyGeometry.GetLocationPointPoint(relatedElemnt);
                            Wall w = null;
                            if (relatedElemnt.Host == null)
                            {
                                // When the related element has no host, it is treated as nested
                                // and its parent's host wall is used. A null parent throws, which
                                // the catch turns into false.
                                w = (relatedElemnt.SuperComponent as FamilyInstance).Host as Wall;
                            }
                            else
                            {
                                w = relatedElemnt.Host as Wall;
                            }

                            inst = fs.Document.Create.NewFamilyInstance(new XYZ(p.X, p.Y, p.Z - 0.1), fs, w,
                                                                        StructuralType.NonStructural);
                            DocumentManager.RegenerateDocument(fs.Document);
                        }
                        break;
                }
                var result = IsRadiator(inst);

                // The temporary instance is deleted and the document regenerated before the result
                // is returned.
                ElementInfoCS.DeleteElement(inst);
                DocumentManager.RegenerateDocument(fs.Document);

                return result;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(@" aaaa  ", ex);
            }
            return false;
        }

        /// <summary>
        /// Returns true only if the type has the Power parameter. When JustPower is false, the type
        /// also needs Factor and Temperature values. The instance then needs FactorTC, SizeLock,
        /// Flow and both pressure-drop parameters, and PowerCalculated on either the instance or
        /// its type. The first missing one gives false.
        /// </summary>
        public bool IsRadiator(FamilyInstance radiator)
        {
            try
            {

                if (radiator == null)
                {
                    return false;
                }

                var elementTypeRadiator = ElementInfoCS.GetObjectTypeAsElementType(radiator);

                var parameter = ElementInfoCS.GetParameter(elementTypeRadiator, this.Power_ParameterName);
                if (parameter == null)
                {
                    return false;
                }

                if (!JustPower)
                {
                    parameter = ElementInfoCS.GetParameter(elementTypeRadiator, Factor_ParameterName);
                    if (parameter == null)
                    {
                        return false;
                    }

                    parameter = ElementInfoCS.GetParameter(elementTypeRadiator, Temperature_Values_ParameterName);
                    if (parameter == null)
                    {
                        return false;
                    }

                    parameter = ElementInfoCS.GetParameter(radiator, FactorTC_ParameterName);
                    if (parameter == null)
                    {
                        return false;
                    }

                    parameter = ElementInfoCS.GetParameter(radiator, SizeLock_ParameterName);
                    if (parameter == null)
                    {
                        return false;
                    }

                    parameter = ElementInfoCS.GetParameter(radiator, Flow_ParameterName);
                    if (parameter == null)
                    {
                        return false;
                    }

                    parameter = ElementInfoCS.GetParameter(radiator, PowerCalculated_ParameterName);
                    if (parameter == null)
                    {
                        // PowerCalculated may be a type parameter, so the type element is checked
                        // before rejecting the instance.
                        parameter = ElementInfoCS.GetParameter(ElementInfoCS.GetObjectTypeAsElement(radiator), PowerCalculated_ParameterName);
                        if (parameter == null)
                        {
                            return false;
                        }
                    }

                    parameter = ElementInfoCS.GetParameter(radiator, PressureDropR_ParameterName);
                    if (parameter == null)
                    {
                        return false;
                    }

                    parameter = ElementInfoCS.GetParameter(radiator, PressureDropV_ParameterName);
                    if (parameter == null)
                    {
                        return false;
                    }
                } 	

                return true;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(@" IsRadiator(FamilyInstance radiator)  ", ex);
            }
            return false;
        }

        /// <summary>
        /// Passing null rooms makes the main overload process every Mechanical Equipment instance
        /// in the document.
        /// </summary>
        public void UpdateRadiators(ref ElementSet changedElements)
        {
            UpdateRadiators(ref changedElements, null);
        }
        
        /// <summary>
        /// LayoutValue "2" and "5" turn on width adjustment without auto3DHS, while "3" and "4"
        /// turn on both. "2" and "3" set the minimum width to 75 %, and "4" and "5" set it to 65 %.
        /// Any other value leaves MinimalRadiatorWidthPercent unchanged and both flags off.
        /// </summary>
        public void UpdateRadiators(ref ElementSet changedElements, List<Element> roomsElements, bool showProgress = true)
        {
            bool adjustRadiatorWidth = false;
            
            bool auto3DHS;

            if (LayoutValue == "2")
            {
                MinimalRadiatorWidthPercent = 0.75d;
                adjustRadiatorWidth = true;
                auto3DHS = false;
            }
            else if (LayoutValue == "3")
            {
                MinimalRadiatorWidthPercent = 0.75d;
                adjustRadiatorWidth = true;
                auto3DHS = true;
            }
            else if (LayoutValue == "4")
            {
                MinimalRadiatorWidthPercent = 0.65d;
                adjustRadiatorWidth = true;
                auto3DHS = true;
            }
            else if (LayoutValue == "5")
            {
                MinimalRadiatorWidthPercent = 0.65d;
                adjustRadiatorWidth = true;
                auto3DHS = false;
            }
            else
            {
                auto3DHS = false;
            }

            try
            {
                // The progress marquee appears only when showProgress is true. Nothing in this
                // method hides it again.
                if (showProgress)
                {
                    ProgressUtilities.ShowByCode("globalCaptionProceedingData");
                    Ac.Gui.Forms.Progress.ProgressMargue();
                }

                // ispravi poziciju radijatora ukoliko je izmjeren zid
                InsertedRadiatorDataPersistenceData.CorrectRadiatorsPositions();

                List<FamilyInstance> allRadiators;

                if (roomsElements == null)
                {
                    // In the whole-document case, every FamilyInstance in the category is taken,
                    // hosted or not, with no radiator check.
                    allRadiators =
                        new FilteredElementCollector(_document).OfCategory(BuiltInCategory.OST_MechanicalEquipment)
                                                               .WhereElementIsNotElementType().ToList().Select(z => new { ElValue = z, InstanceValue = z as FamilyInstance }).
                                Where(z => z.InstanceValue != null).Select(z => z.InstanceValue).ToList();
                }
                else
                {
                    allRadiators = new List<FamilyInstance>();

                    // Radiators are matched to each given room by spatial element number, not by
                    // id, and only unhosted instances are taken. If two given rooms share a
                    // number, the same instances are added once for each room.
                    foreach (var roomEl in roomsElements)
                    {

                        // A failure for one room, such as one with no spatial element, is logged
                        // and skipped. The other rooms are still processed.
                        try
                        {
                            ElementInfoCS _elementInfoCS = new ElementInfoCS(roomEl);
                            var room_ = ElementInfoCS.GetSpatialElement(_elementInfoCS.Element, false);
                            var roomNumber = room_.Number;


                            // The whole category is scanned again for every room, so the cost
                            // grows with rooms times instances.
                            var allRadiators1 =
                                (from z in new FilteredElementCollector(_document).OfCategory(BuiltInCategory.OST_MechanicalEquipment)
                                     .WhereElementIsNotElementType()
                                 let elementInfoElValue = new ElementInfoCS(z)
                                 let spatialElement = ElementInfoCS.GetSpatialElement(elementInfoElValue.Element, false)
                                 let spatialNumber = spatialElement != null ? spatialElement.Number : null
                                 let instanceValue = z as FamilyInstance
                                 where instanceValue != null
                                       && instanceValue.Host == null
                                       && spatialNumber != null && spatialNumber == roomNumber
                                 select instanceValue).ToList();

                            foreach (var allRadiator in allRadiators1)
                            {
                                allRadiators.Add(allRadiator);
                            }
                        }
                        catch (Exception ex)
                        {
                            DebugUtilities.WriteLine(@" UpdateRadiators == 1 ", ex);

                        }





                    }
                }

                GC.Collect();
                // The gathered instances and layout flags go to GetData4Update. Its result is
                // passed, together with changedElements, to the overload that applies the updates.
                var data = GetData4Update(allRadiators, adjustRadiatorWidth, auto3DHS);
                UpdateRadiators(data, ref changedElements);
                GC.Collect();
            }
            catch (Exception ex)
            {
                // Any failure here is logged and not rethrown, so callers get no signal that the
                // update stopped.
                DebugUtilities.WriteLine(@" UpdateRadiators(ref ElementSet changedElements)  ", ex);
            }
        }
    }
}
