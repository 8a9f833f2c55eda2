/*
 * Chooses a radiator type for each device related to a room so that the chosen type covers that
 * device's share of the room heat load. Related elements are grouped by the number of their
 * spatial element. For each room, the power of additional heating devices marked for inclusion is
 * summed and subtracted from the load, and the elements hosting those devices are dropped from the
 * group. The remaining load is split among the other elements in proportion to their widths, and
 * the family's types are tried in a set order until FindRecalculatedPower accepts one. A failure
 * for one device skips it, while a failure outside that loop returns an empty list.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Structure;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using PelreLia.Revit.BID.ExtentionsLC.InsertBeam;

namespace PelreLia.Revit.BID.ExtentionsLC.Calculate.Heating
{
	/// <summary>
	/// Класс для обработки параметров радиаторов отпления (обогревателей).
	/// </summary>
	public partial class RadiatorParameters
	{
		/// <summary>
		/// Returns one InserRadiatorData per related element for which a type was found; elements
		/// in rooms under the load threshold, without a load, or with no fitting type get no entry.
		/// filterByWidth100 has effect only together with filterByWidth75.
		/// </summary>
		public List<InserRadiatorData> GetData(FamilySymbol familySymbol, List<Element> relatedElements, bool filterByWidth75 = false, bool filterByWidth100 = false)
		{
			var retInserRadiatorDataList = new List<InserRadiatorData>();
			try
			{
				// Stays true here, so the load below is shared by width rather than divided by
				// count.
				bool byWidth = true;
				Family familist = null;
				var symParam = familySymbol.Family;
				if (symParam != null)
				{
					familist = symParam;
				}

				if (familist == null)
					return retInserRadiatorDataList;


				// Every type of the family is a candidate, not only the passed one; types without
				// a power value sort first with power 0.
				List<FamilySymbol> symbolsList = new List<FamilySymbol>();
				foreach (FamilySymbol fs in familist.Symbols)
				{
					symbolsList.Add(fs);
				}

				//Отсортируем типоразмеры радиаторов по тепловой мощности от меньшей к большей
				List<RadiatorSymbolInfo> radiatorSymbols = symbolsList
					.Select(s => new { symbol = s, thermalPower = PelreLia.Revit.BID.ExtentionsLC.Common.ElementInfoCS.GetObjectTypeAsElement(s).GetParameterValueAsDouble(Power_ParameterName) })
					.Select(v => new { symbol = v.symbol, thermalPower = v.thermalPower ?? 0 })
					.OrderBy(o => o.thermalPower)
					.Select(v => new RadiatorSymbolInfo(v.symbol, v.thermalPower, GetWidth(v.symbol))).ToList();


				// Distinct room numbers act as group keys; elements whose spatial element cannot
				// be resolved are left out of every group.
				var roomNumberList = relatedElements
				.Select(v => new { elementInfo = ElementInfoCS.GetDeviceRelatedElementInfo(v), element = v })
				.Select(v => new { SpatialElement = ElementInfoCS.GetSpatialElement(v.elementInfo, true), v.element })
				.Where(v => v.SpatialElement != null)
				.Select(v => v.SpatialElement.Number)
				.Distinct();


				// MEP spaces of the whole document are passed to GetData_LoadAndTemperature as the
				// source of load and temperature.
				FilteredElementCollector collector = new FilteredElementCollector(familySymbol.Document);
				List<Element> elements = collector.OfClass(typeof(SpatialElement)).WhereElementIsNotElementType().ToList();

				List<Autodesk.Revit.DB.Mechanical.Space> spacesFS = new List<Autodesk.Revit.DB.Mechanical.Space>();

				foreach (Element elem in collector)
				{
					Autodesk.Revit.DB.Mechanical.Space spaceElem = elem as Autodesk.Revit.DB.Mechanical.Space;
					if (spaceElem != null)
						spacesFS.Add(spaceElem);
				}


				foreach (string roomNumber1 in roomNumberList)
				{
					var elementInfos = relatedElements.Select(v => new { elementInfo = ElementInfoCS.GetDeviceRelatedElementInfo(v), element = v })
						.Select(v => new { SpatialElement = ElementInfoCS.GetSpatialElement(v.elementInfo, true), v.elementInfo, v.element })
						.Where(v => v.SpatialElement != null && v.SpatialElement.Number == roomNumber1).ToList();
					var count = elementInfos.Count();
					if (count == 0)
						continue;
					// All elements in the group share this room, so the first one stands for it.
					var spatialElement = ElementInfoCS.GetSpatialElement(elementInfos[0].elementInfo, true);
					if (spatialElement == null)
						continue;

					List<ElementInfoCS> elements2 = new List<ElementInfoCS>();
					foreach (var e in elementInfos)
						elements2.Add(e.elementInfo);

					// Power already supplied by additional devices in this room, to be deducted
					// from the room load.
					double powerCard = 0;

					// Получим данные о дополнительных приборах отопления
					var addData = GetAdditionalHeatingElements(spatialElement, ref elements2,false);
					addData?.CheckBehavior(familist);


					if (addData != null)
					{
						// Only devices marked IncludeInPowerCalculation contribute; their type
						// power is recalculated for the room temperature, and the result is added
						// when one is produced.
						var a1 = addData.GetIncludeInPowerCalculation();

						if (a1 != null)
						{
							foreach (var v in a1)
							{
								var e1 = v.Radiator;
								var fi1 = e1.Element as FamilyInstance;
								var fs = (FamilySymbol)null;
								var thermalPower = 0.0d;


								var a5 = e1.Element.GetObjectTypeAsElement().GetParameterValueAsDoubleNotNullable(Power_ParameterName);
								var tStartPipe = (double?)null;
								var tEndPipe = 0.0d;


								double? recPower = null;
								// The temperature is taken from the room's first element and is
								// used for every additional device in the room.
								GetData_LoadAndTemperature(spacesFS, elementInfos[0].elementInfo, ref tStartPipe, ref tEndPipe);
								FindRecalculatedPower(fi1.Symbol, ref fs, tEndPipe, a5, ref recPower, ref thermalPower);
								if (recPower != null)
									powerCard += recPower.Value;
							}
						}

						// Collects indices of elements hosting included devices; removing them in
						// descending order keeps lower indices valid, e.g. removing 3 then 1
						// rather than 1 then 3.
						var a2 = new List<int>();
						foreach (var v in addData.Radiators)
						{
							for (int ind = 0; ind < elementInfos.Count; ind++)
							{
								if ((elementInfos[ind].elementInfo.Element.UniqueId == v.WindowsUid) && (v.Action == RadiatorAction.IncludeInPowerCalculation))
									a2.Add(ind);
							}
							count = elementInfos.Count();
						}
						var sortedElementInfo = a2.OrderByDescending(v => v);
						foreach (var v in sortedElementInfo)
						{
							elementInfos.RemoveAt(v);
						}
					}



					double wallsLen = 0;
					int ei = -1;

					// Each remaining element gets the share width / total width, e.g. widths 1.2
					// and 0.8 give factors 0.6 and 0.4; ei links each share back to its element's
					// position.
					var listWidth = new List<WidthDtata>();
					if (byWidth)
					{
						foreach (var ei1 in elementInfos)
						{
							ei += 1;


							double radiatorWidth = 0;
							double height = 0;
							FamilyInstance famInst = ei1.element as FamilyInstance;
							InsertBeam.Util.GetWidthAndHeight(famInst, ref radiatorWidth, ref height);


							wallsLen += radiatorWidth;
							listWidth.Add(new WidthDtata(ei, radiatorWidth));
						}
						foreach (var v in listWidth)
						{
							v.WidthFactor = v.Width / wallsLen;
						}
					}
					ei = -1;

					foreach (var ei1 in elementInfos)
					{
						try
						{
							double t1 = 0;
							ei += 1;

							double? tose = null;
							double? tSD = null;
							// tSD receives the load and t1 the temperature; a load within 0.001 of
							// zero counts as missing.
							GetData_LoadAndTemperature(spacesFS, ei1.elementInfo, ref tSD, ref t1);
							if (tSD != null)
							{
								var v1 = tSD.Value;
								var absV1 = Math.Abs(v1);
								if (absV1 > 0.001)
								{
									tose = tSD.Value;
								}
							}


							// Unless JustPower is set, a temperature below 1 skips the element.
							if ((!JustPower) && (t1 < 1))
								continue;

							if (tose == null)
								continue;

							// Rooms with a load below 101 W, converted to internal units, get no
							// radiator.
							var a2 = PelreLia.Revit.BID.ExtentionsLC.Common.MyUnit.CovertToAPI(101d, DisplayUnitType.DUT_WATTS);

							if ((tose < a2))
								continue;


							// Example: a 1500 W room with 300 W from additional devices leaves
							// 1200 W; with a factor of 0.6 this element must cover 720 W.
							tose = tose - powerCard;


							double? residualHeatNeeded;
							if (!byWidth)
								residualHeatNeeded = tose / count;
							else
								residualHeatNeeded = tose * listWidth[ei].WidthFactor;

							if (residualHeatNeeded == null)
								continue;

							double? recalculatedThermalPower = null;
							FamilySymbol radiatorFamilySymbol = null;
							var thermalPower = -1.0d;

							// With the width filter, only types no wider than this element are
							// tried, nearest width first and, on an equal width difference, lower
							// power first; Where after OrderBy keeps that order.
							if (filterByWidth75)
							{
								var minimalWidth = 0.0d;
								var radiatorWidth = 0.0d;
								var height = 0.0d;

								var famInst = ei1.elementInfo.Element as FamilyInstance;
								InsertBeam.Util.GetWidthAndHeight(famInst, ref radiatorWidth, ref height);

								// MinimalRadiatorWidthPercent sets the lower width bound for the
								// second filter.
								minimalWidth = radiatorWidth * MinimalRadiatorWidthPercent;

								var filteredSymbol = radiatorSymbols.Select(v => new { symbol = v, delta = Math.Abs(radiatorWidth - GetWidth(v.symbol)) })
									.OrderBy(v => v.delta).ThenBy(v1 => v1.symbol.Power).Where(v1 => GetWidth(v1.symbol) <= radiatorWidth).ToList().Select(v => v.symbol).ToList();

								var filteredSymbol1 = filteredSymbol;
								// The second filter also drops types narrower than that bound and
								// tries the rest from narrowest to widest.
								if (filterByWidth100)
									filteredSymbol1 = filteredSymbol.Where(v => GetWidth(v.symbol) >= minimalWidth).OrderBy(v => GetWidth(v.symbol)).ToList();



								foreach (var symbol in filteredSymbol1)
								{
									if (FindRecalculatedPower(symbol.symbol, ref radiatorFamilySymbol, t1, residualHeatNeeded, ref recalculatedThermalPower, ref thermalPower))
										break;
								}


							} //if(filterByWidth75)
							else
							{
								// Without the width filter, types are tried in ascending power
								// order, and the first one that FindRecalculatedPower accepts is
								// kept.
								foreach (var symbol in radiatorSymbols)
								{
									if (FindRecalculatedPower(symbol.symbol, ref radiatorFamilySymbol, t1, residualHeatNeeded, ref recalculatedThermalPower, ref thermalPower))
										break;
								}
							}


							// Both the recalculated power and the chosen type must be set for a
							// result.
							if (recalculatedThermalPower == null)
								continue;

							if (radiatorFamilySymbol == null)
								continue;


							retInserRadiatorDataList.Add(new InserRadiatorData(ei1.element, radiatorFamilySymbol, thermalPower, recalculatedThermalPower.Value, addData, true));

						}
						catch (Exception excS)
						{
							// A failure for one element skips only that element.
							continue;
						}

					}
				}
			}
			catch (Exception exc)
			{
				// An error outside the per-element loop discards the results already collected.
				return new List<InserRadiatorData>();
			}

			return retInserRadiatorDataList;
		}//public List<InserRadiatorData> GetData(FamilySymbol familySymbol, List<Element> relatedElements, bool filterByWidth75 = false, bool filterByWidth100 = false)
	}//public class RadiatorParameters
}
