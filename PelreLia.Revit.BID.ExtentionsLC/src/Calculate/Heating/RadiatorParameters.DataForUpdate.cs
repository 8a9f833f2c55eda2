/*
 * Plans radiator updates for a set of radiator instances by grouping them under the room number
 * found through their spatial element and handling one room at a time. For each room,
 * GetAdditionalHeatingElements supplies the room's radiators and a list of elements matched to
 * them by WindowsUid; when that list is empty, every radiator without a size lock gets a type
 * change with an equal share. Power from radiators included in the power calculation is subtracted
 * from the room load. The rest is split by window width or equally, and each share is matched to a
 * family symbol through FindRecalculatedPower.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
#endregion

namespace PelreLia.Revit.BID.ExtentionsLC.Calculate.Heating
{
    public partial class RadiatorParameters
    {
        /// <summary>
        /// Returns one InserRadiatorData for each radiator that got both a new symbol and a new
        /// power; a room or radiator that fails a check is skipped. The two flags are defaults for
        /// every room and are switched off for a room with no window elements. While it runs, the
        /// method also changes JustPower on this instance and regenerates the document.
        /// </summary>
        public List<InserRadiatorData> GetData4Update(List<FamilyInstance> allRadiators, bool filterByWidth75_4All = false,
            bool filterByWidth100_4All = false)
        {
            // Being a constant true, this makes the shares built in widdata the basis for
            // splitting each room's load.
            const bool calculateFlow = true;

            // Symbols at or below this length get a correction term of 50 and longer ones get 100,
            // each scaled by 40 divided by this value when effective power is computed below.
            const double MIN_RADIATOR_LENGTH = 440d; //  минимальная длина радиатора
            try
            {
                var result = new List<InserRadiatorData>();


                List<ElementInfoCS> allRadiatorsInfo = allRadiators.Select(f => new ElementInfoCS(f)).ToList();

               // Lazily built set of distinct room number strings; a radiator whose room lookup
               // returns null adds no room and is never processed. The query runs once, when the
               // room loop enumerates it.
               var roomNumbers = allRadiatorsInfo.Select(r =>
                        ElementInfoCS.FindRoomNumberViaSpatialElement("Помещение", r.Element, _document))
                    .Where(roomNumer => roomNumer != null)
                    .Select(roomNo => roomNo.AsString()).Distinct();


                var collector = new FilteredElementCollector(_document);


                // OfClass and WhereElementIsNotElementType narrow the collector itself, so the
                // loop below walks only non-type spatial elements; the list made here is not kept.
                collector.OfClass(typeof(SpatialElement)).WhereElementIsNotElementType().ToList();

                // Only MEP spaces are kept, so other spatial elements such as rooms are dropped;
                // this list feeds GetData_LoadAndTemperature.
                var spatials = new List<Space>();
                foreach (Element element in collector)
                {
                    if (element is Space sp)
                        spatials.Add(sp);
                }


                foreach (string roomNumber in roomNumbers)
                {
                    // These are per-room copies, so switching them off for one room leaves the
                    // defaults in place for the next room.
                    bool filterByWidth75 = filterByWidth75_4All;
                    bool filterByWidth100 = filterByWidth100_4All;
                    var calculateSubFlow = true;
                    var roomNumber1 = roomNumber;

                    // All radiators are wrapped again with the second constructor argument, and
                    // those whose room number string equals the current room are kept.
                    var radiatorsList = allRadiators.Select(r => new ElementInfoCS(r, true)).Where(r =>
                        ElementInfoCS.FindRoomNumberViaSpatialElement("Помещение", r.Element, _document)
                        ?.AsString() == roomNumber1).ToList();

                    int radiatorsCount = radiatorsList.Count();
                    if (radiatorsCount == 0) 
                        continue;
                    
                    // The first radiator stands for the whole room when its spatial element is
                    // fetched.
                    SpatialElement spatialElement = ElementInfoCS.GetSpatialElement(radiatorsList[0], false);
                    if (spatialElement is null)
                        continue;
                    FoundRadiatorsData foundRoomInfo = null;

                    List<ElementInfoCS> radiatorsMovedInfo = null;
                    double energyNop = 0;


                    // Fills radiatorsMovedInfo through the ref argument; the regeneration after it
                    // lets later parameter reads see any model changes the call made.
                    foundRoomInfo = GetAdditionalHeatingElements(spatialElement, ref radiatorsMovedInfo, true);
                    DocumentManager.RegenerateDocument(_document);
               
                    // With no window elements, width filtering and width-based shares are turned
                    // off. Every radiator whose size lock parameter is false is then marked to
                    // change type, and its own UniqueId becomes its RadiatorUid.
                    if (radiatorsMovedInfo.Count == 0)
                    {
                        filterByWidth75 = false;
                        filterByWidth100 = false;
                        calculateSubFlow = false;

                        foreach (FoundRadiator radiator in foundRoomInfo.Radiators)
                        {
                            bool sizeLock =
                                radiator.Radiator.Element.GetParameterValueAsBooleanNotNullable(SizeLock_ParameterName);
                            if (!sizeLock)
                            {
                                radiator.Action = RadiatorAction.ChangeType;
                                radiator.RadiatorUid = radiator.Radiator.Element.UniqueId;
                            }
                        }
                    }


                    List<FoundRadiator> result2 = foundRoomInfo.GetChangeTypeCalculation();
                    if (!(result2 is null))
                    {
                        if (filterByWidth75)
                            this.CorrectWidth75WindowsInRoom(ref radiatorsMovedInfo, ref result2);

                        // Уменьшение Nocalculate посчитать мощность com.
                        if (!(foundRoomInfo is null))
                        {
                            // Radiators included in the power calculation keep their symbol. Their
                            // recalculated power is summed into energyNop, which is later
                            // subtracted from the load of every radiator in result2.
                            List<FoundRadiator> includeInPowerCalculation =
                                foundRoomInfo.GetIncludeInPowerCalculation();
                            if (!(includeInPowerCalculation is null))
                            {
                                foreach (var radiator in includeInPowerCalculation)
                                {
                                    UpdateParameters(radiator.Radiator.Element as FamilyInstance);
                                    Utilities.Utilities.RegenerateDocument(_document);
                                    var info = radiator.Radiator;
                                    var fi = info.Element as FamilyInstance;
                                    FamilySymbol res_eSize = null;

                                    double available_e = 0;


                                    // Starts as 0 rather than null; FindRecalculatedPower may
                                    // overwrite it through ref, and whatever value it holds
                                    // afterwards is added to energyNop.
                                    double? effecпer2_null = 0;
                                    double? _effectiveHeatPowerPer2 = null;

                                    double extTemperature = 0;


                                    // Load and outside temperature come from the room's first
                                    // radiator, so every radiator in this loop uses the same
                                    // values.
                                    GetData_LoadAndTemperature(spatials, radiatorsList[0], ref _effectiveHeatPowerPer2,
                                        ref extTemperature);

                                    FindRecalculatedPower(fi.Symbol, ref res_eSize, extTemperature,
                                        info.Element.GetObjectTypeAsElement(null).GetParameterValueAsDoubleNotNullable(Power_ParameterName), ref effecпer2_null,
                                        ref available_e);

                                    if (effecпer2_null.HasValue)
                                        energyNop = energyNop + effecпer2_null.Value;
                                }
                            }

                            // Collects the positions of elements whose UniqueId matches the
                            // WindowsUid of a radiator included in the power calculation, so those
                            // windows get no share of the remaining load.
                            List<int> indexes = new List<int>();
                            foreach (FoundRadiator radiator in foundRoomInfo.Radiators)
                            {
                                for (int winNum = 0; winNum < radiatorsMovedInfo.Count; winNum++)
                                {
                                    if (radiatorsMovedInfo[winNum].Element.UniqueId == radiator.WindowsUid &&
                                        radiator.Action == RadiatorAction.IncludeInPowerCalculation)
                                    {
                                        indexes.Add(winNum);
                                    }
                                }
                            }

                            // Removing from the highest position down keeps the lower positions
                            // valid; ascending removal would shift later elements and delete the
                            // wrong ones.
                            var orderedIndexes = indexes.OrderByDescending(x => x);
                            foreach (var index in  orderedIndexes)
                            {
                                radiatorsMovedInfo.RemoveAt(index);
                            }
                        }


                        // Counts only the windows that are left after the removal above.
                        radiatorsCount = radiatorsMovedInfo.Count();
                        double sumWidthWin = 0;
                        int counter2 = -1;
                        List<WidthDtata> widdata = new List<WidthDtata>();
                        if (calculateFlow)
                        {
                            if (calculateSubFlow)
                            {
                                // Each factor is one window's width over the sum of all widths;
                                // widths of 1200 and 800 give factors of 0.6 and 0.4.
                                foreach (ElementInfoCS winfo in radiatorsMovedInfo)
                                {
                                    counter2++;
                                    double width = 0;
                                    double height = 0;

                                    InsertBeam.Util.GetWidthAndHeight(winfo.Element as FamilyInstance, ref width, ref height);
                                    sumWidthWin = sumWidthWin + width;
                                    widdata.Add(new WidthDtata(counter2, width));
                                }
                            }
                            else
                            {
                                // With no width basis, each entry of result2 gets weight 1, so
                                // with four radiators each factor is 0.25.
                                foreach (var r in result2)
                                {
                                    counter2++;
                                    double width = 1;
                                    sumWidthWin = sumWidthWin + width;
                                    widdata.Add(new WidthDtata(counter2, width));
                                }
                            }

                            foreach (WidthDtata wd in widdata)
                            {
                                wd.WidthFactor = wd.Width / sumWidthWin;
                            }
                        }

                        // Reset so that counter2 again tracks the position in result2. It is
                        // increased before any continue, so it stays aligned with widdata even for
                        // skipped radiators; if widdata has fewer entries, the exception is caught
                        // below and that radiator is skipped.
                        counter2 = -1;

                        foreach (FoundRadiator currElement in result2)
                        {
                            // Each radiator is handled in its own try; an exception skips only
                            // that radiator and is not logged.
                            try
                            {
                                // Radiators proper always get the temperature check below, while
                                // other heating elements follow UpdateJustPower. The value is
                                // stored both on this instance and on the element.
                                RadiatorParameters radiatorParameters = new RadiatorParameters(_document);
                                if (radiatorParameters.IsRadiator(currElement.Radiator.Element as FamilyInstance))
                                    this.JustPower = false;
                                else
                                    this.JustPower = this.UpdateJustPower;
                                currElement.JustPower = this.JustPower;
                        
                                    // пересчитаем мощьность осталось n окон
                                double extTemperature = 0.0;

                                counter2++;
                                double? requiredLengthNew_null = null;
                                double? new_power_null = null;
                                double? _effectiveHeatPowerPer2 = null;
                                ElementInfoCS roomInfo = null;
                                double? effecпer2_null = null;

                                // The element is looked up by RadiatorUid, which for the type
                                // changes set above is the radiator's own UniqueId; this element
                                // also becomes the element of the result entry.
                                roomInfo = new ElementInfoCS(ElementInfoCS.GetElement(_document, currElement.RadiatorUid),
                                    true);
                                GetData_LoadAndTemperature(spatials, roomInfo, ref _effectiveHeatPowerPer2,
                                    ref extTemperature);
                        
                                // A load within 0.001 of zero counts as absent, which skips the
                                // radiator a few lines below.
                                if (_effectiveHeatPowerPer2.HasValue)
                                {
                                   double  _effectiveHeatPowerPer2Value = _effectiveHeatPowerPer2.Value;
                                    if (Math.Abs(_effectiveHeatPowerPer2Value) > 0.001)
                                    {
                                        effecпer2_null = _effectiveHeatPowerPer2Value;
                                    }
                                }

                        
                            // Unless only power is updated, an outside temperature below 1 skips
                            // the radiator.
                            if (this.JustPower == false)
                            {
                                if (extTemperature < 1)
                                    continue;
                            }

                                // Рассчитаем мощность подогрева для  двух сценариев. Один равномерно по всем окнам распределенный. Второй по ширине окна. Если мощность не влзит. Применяем  другой размер. 

                                if (!effecпer2_null.HasValue)
                                    continue;


                                // This is 101 W converted to Revit internal units; a load below it
                                // skips the radiator.
                                double maxPowerPer2M = MyUnit.CovertToAPI(101d,DisplayUnitType.DUT_WATTS);

                                if (effecпer2_null.Value < maxPowerPer2M)
                                    continue;

                                
                                    // новая мощность =  мощность для подогрева - имеющаяся мощность
                                effecпer2_null = effecпer2_null - energyNop;

                                // The share is the load left after energyNop, times this
                                // radiator's factor; a load of 2000 W with energyNop of 500 W and
                                // a factor of 0.6 gives 900 W.
                                if (calculateFlow == false)
                                    requiredLengthNew_null = effecпer2_null / radiatorsCount;
                                else
                                    requiredLengthNew_null = effecпer2_null * widdata[counter2].WidthFactor;
                        
                                if (!requiredLengthNew_null.HasValue)
                                    continue;

                                FamilySymbol res_eSize = null;

                                double available_e = -1d;

                                FamilyInstance fi = currElement.Radiator.Element as FamilyInstance;
                                List<FamilySymbol> li_e = new List<FamilySymbol>();

                                // Every symbol of the radiator's family is a candidate.
                                foreach (FamilySymbol fs in fi.Symbol.Family.Symbols)
                                {
                                    li_e.Add(fs);
                                }


                                // Effective power adds a length correction to the power parameter.
                                // A symbol of length 400 with power 500 gets 500 + 50 / 440 * 40 ≈
                                // 504.5, and one of length 1000 with power 1200 gets 1200 + 100 /
                                // 440 * 40 ≈ 1209.1. Candidates are then sorted by that value,
                                // smallest first.
                                List<RadiatorSymbolInfo> allRadiatorSymbols =
                                    li_e.Select(fs => new {fs, length = fs.GetRevitParameterValueAsDouble("Длина")})
                                        .Select(fsL => new
                                            {fsL, min_with_korr = fsL.length <= MIN_RADIATOR_LENGTH ? 50d : 100d})
                                        .Select(function => new
                                            {function, effektive_power = function.fsL.fs.GetRevitParameterValueAsDouble(Power_ParameterName) + function.min_with_korr / MIN_RADIATOR_LENGTH * 40d})
                                        .OrderBy(function => function.effektive_power).Select(function =>
                                            new RadiatorSymbolInfo(function.function.fsL.fs, function.effektive_power,
                                                function.function.fsL.length)).ToList();

                                List<RadiatorSymbolInfo> filteredRadiatorSymbols = null;

                                // Width filtering needs the window, which is looked up in the
                                // linked document named by LinkedInstanceUID when there is one, or
                                // else in this document. If no window is found, the list stays
                                // null, no symbol is tried and the radiator is skipped.
                                if (filterByWidth75)
                                {
                                    Document document = this._document;
                                    if (!String.IsNullOrEmpty(currElement.LinkedInstanceUID))
                                    {
                                        var linkedDocumentInfo = DocumentManager.GetLinkedDocument(
                                            LinkedDocumentInformationData, currElement.LinkedInstanceUID);
                                        if (!(linkedDocumentInfo is null) && !(linkedDocumentInfo.document is null))
                                            document = linkedDocumentInfo.document;
                                    }

                                    Element window =
                                        ElementInfoCS.GetElement(document, currElement.WindowsUid);

                                    window = GetWindow(window);

                                    if (window != null)
                                    {
                                        double ww = 0;
                                        double hw = 0;
                                        InsertBeam.Util.GetWidthAndHeight(window as FamilyInstance, ref ww, ref hw);

                                        // For example, a window width of 1200 and a percent of
                                        // 0.75 give a minValue of 900; lengths 800, 1000, 1200 and
                                        // 1400 leave 1200, 1000 and 1400 in that order, with 1000
                                        // before 1400 on equal distance.
                                        double minValue = ww * this.MinimalRadiatorWidthPercent;
                                        // Sorts by the distance between size length and window
                                        // width, then by length. Only lengths of at least
                                        // MinimalRadiatorWidthPercent of the window width are
                                        // kept.
                                        filteredRadiatorSymbols = allRadiatorSymbols.Select(r => new {r, rl = r.Length})
                                           .Select(function => new {function, delta = Math.Abs(ww - function.rl)})
                                           .OrderBy(function => function.delta)
                                           .ThenBy(function => function.function.rl)
                                           .Where(function => function.function.rl >= minValue)
                                           .Select(function => function.function.r).ToList();

                                        // This also drops lengths wider than the window and orders
                                        // the rest by length, which in the example leaves 1000 and
                                        // 1200.
                                        if (filterByWidth100)
                                        {
                                            filteredRadiatorSymbols = filteredRadiatorSymbols.Where(x => x.Length <= ww)
                                               .OrderBy(r => r.Length).ToList();
                                        }
                                    }
                                }
                                else
                                {
                                    // Without width filtering, the candidates stay in order of
                                    // effective power.
                                    filteredRadiatorSymbols = allRadiatorSymbols;
                                }

                                if (filteredRadiatorSymbols != null)
                                {
                                    // The first symbol for which FindRecalculatedPower returns
                                    // true is kept, so list order decides which size is preferred;
                                    // res_eSize, new_power_null and available_e hold what the last
                                    // call left in them.
                                    foreach (RadiatorSymbolInfo symbol_withWidthFilter in filteredRadiatorSymbols)
                                    {
                                        if (this.FindRecalculatedPower(symbol_withWidthFilter.symbol, ref res_eSize,
                                            extTemperature, requiredLengthNew_null, ref new_power_null,
                                            ref available_e))
                                            break;
                                    }
                                }


                            // Without a new power or a chosen symbol, the radiator is left out of
                            // the result.
                            if (!new_power_null.HasValue)
                                continue;

                            if (res_eSize is null)
                                continue;
                            // calculateSubFlow records whether this room's shares came from window
                            // widths or were equal.
                            InserRadiatorData elementHeating = new InserRadiatorData(roomInfo.Element, res_eSize,
                                available_e, new_power_null.Value, foundRoomInfo, calculateSubFlow);
                            elementHeating.JustPower = JustPower;
                            result.Add(elementHeating);
                        }
                            catch (Exception) { }
                        }
                    }
                }

                return result;
            }
            catch (Exception error)
            {
                // An error outside the per-radiator try ends the whole run, so entries gathered
                // for earlier rooms are dropped.
                DebugUtilities.WriteLine(" GetData(List<FamilyInstance> allRadiators)  ", error);
            }

            // Reached only after the logged error, so callers get an empty list rather than null.
            return new List<InserRadiatorData>();
        }
    }
}
