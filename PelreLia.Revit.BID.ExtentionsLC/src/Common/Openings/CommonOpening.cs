/*
 * Provides shared helpers for sizing, matching and placing openings for windows and doors,
 * including ones read from linked documents. The dimension readers take GENERIC_WIDTH and
 * GENERIC_HEIGHT from an instance and fall back to its type when both instance values are zero,
 * either as raw API values or converted and rounded to project units. The matching and type-lookup
 * methods compare those project-unit values to find an existing opening or family type of the same
 * size, and CreateNewType duplicates a type and sizes it when none is found. The wall helpers pick
 * the walls a linked or local window sits against by comparing wall orientation with the window's
 * facing and its distance to each wall's location curve. The remaining methods collect linked
 * windows and doors, drop nested or already-processed ones, run a ray cast against a host element,
 * and pick the longest parameter list among cut-outs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Ac.Mui;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;
using PelreLia.Revit.BID.ExtentionsLC.Common.Openings.Serialization;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Openings
{
	public class CommonOpening
	{
		/// <summary>
		/// Makes the instance face along the wall orientation when the wall is flipped, and away
		/// from it when it is not; a null wall leaves the instance untouched. Flipping facing and
		/// hand together turns the instance around rather than mirroring it on one axis. Example:
		/// an unflipped wall with orientation (0,1,0) and facing (0,1,0) gets flipped to (0,-1,0),
		/// while facing (1,0,0) is left as is.
		/// </summary>
		public static void FlipFacingIfNeeded(FamilyInstance fi, Wall wallObj)
		{
			if (wallObj != null && wallObj.Flipped)
			{
				if (!fi.FacingOrientation.IsAlmostEqualTo(wallObj.Orientation))
				{
					fi.flipFacing();
					fi.flipHand();
				}
			}
			else
			{
				if (wallObj != null && !wallObj.Flipped && fi.FacingOrientation.IsAlmostEqualTo(wallObj.Orientation))
				{
					fi.flipFacing();
					fi.flipHand();
				}
			}
		}

		/// <summary>
		/// A wall passes only when it is non-null and its structural flag reads true, so
		/// non-structural walls are rejected.
		/// </summary>
		public static bool IsWallValid(Wall wall)
		{
			if (wall != null)
			{
				if (IsWallStructural(wall))
				{
					return true;
				}
			}
			return false;
		}

		public static bool IsWallStructural(Wall wall)
		{
			bool result;
			if (wall != null)
			{
				result = wall.GetParameterValueAsBooleanNotNullable(BuiltInParameter.WALL_STRUCTURAL_SIGNIFICANT);
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Returns true when width and height both exist, are writable, have values and exceed 0.01
		/// in API units on the instance. Otherwise the element's type is tested the same way. The
		/// instance test is all or nothing: a writable instance width with a read-only height still
		/// falls through to the type. Any exception yields false.
		/// </summary>
		public static bool HasValidBuiltinWidthAndHeigthParameters(Element el)
		{
			bool result = false;
			try
			{
				if (el != null)
				{
					Parameter widthParameter = el.GetParameter(BuiltInParameter.GENERIC_WIDTH);
					Parameter heightParameter = el.GetParameter(BuiltInParameter.GENERIC_HEIGHT);
					if (widthParameter != null && heightParameter != null && !widthParameter.IsReadOnly && !heightParameter.IsReadOnly && widthParameter.HasValue && heightParameter.HasValue && widthParameter.AsDouble() > 0.01 && heightParameter.AsDouble() > 0.01)
					{
						result = true;
					}
					else
					{
						Element objectTypeAsElement = el.GetObjectTypeAsElement(null);
						if (objectTypeAsElement != null)
						{
							Parameter typeWidthParameter = objectTypeAsElement.GetParameter(BuiltInParameter.GENERIC_WIDTH);
							Parameter typeHeightParameter = objectTypeAsElement.GetParameter(BuiltInParameter.GENERIC_HEIGHT);
							if (typeWidthParameter != null && typeHeightParameter != null && !typeWidthParameter.IsReadOnly && !typeHeightParameter.IsReadOnly && typeWidthParameter.HasValue && typeHeightParameter.HasValue && typeWidthParameter.AsDouble() > 0.01 && typeHeightParameter.AsDouble() > 0.01)
							{
								result = true;
							}
						}
					}
				}
			}
			catch
			{
			}
			return result;
		}

		/// <summary>
		/// Fills Width and Height in project units, rounded as in GetWidthAndHeightAsProjectUnits.
		/// Instance values win unless both convert to zero, in which case the type's values are
		/// used. Example: instance 0 x 0 gives the type's size, but instance 900 x 0 returns 900
		/// and 0. For elements that are neither instances nor symbols, the ref arguments are left
		/// unchanged.
		/// </summary>
		public static void GetDimensions(Element el, ref double Width, ref double Height, Document doc)
		{
			if (el is FamilyInstance)
			{
				FamilyInstance familyInstance = (FamilyInstance)el;
				FamilySymbol symbol = familyInstance.Symbol;
				try
				{
					object widthValue = el.GetParameterValue(BuiltInParameter.GENERIC_WIDTH);
					object heightValue = el.GetParameterValue(BuiltInParameter.GENERIC_HEIGHT);
					double width = 0.0;
					double height = 0.0;
					// When the instance carries both values, this call sets both to converted,
					// rounded project-unit values; otherwise both stay 0.
					if (widthValue != null && heightValue != null)
					{
						GetWidthAndHeightAsProjectUnits(el, out width, out height, doc);
					}
					// Unboxing a missing type value throws here, and the catch then reports 0 x 0,
					// even when the instance has its own values.
					double typeWidth = (double)symbol.GetParameterValue(BuiltInParameter.GENERIC_WIDTH);
					double typeHeight = (double)symbol.GetParameterValue(BuiltInParameter.GENERIC_HEIGHT);
					GetWidthAndHeightAsProjectUnits(symbol, out typeWidth, out typeHeight, doc);
					if (width == 0.0 && height == 0.0)
					{
						Width = typeWidth;
						Height = typeHeight;
					}
					else
					{
						Width = width;
						Height = height;
					}
				}
				catch (Exception exception)
				{
					DebugUtilities.WriteLine(exception);
					Width = 0.0;
					Height = 0.0;
				}
			}
			else if (el is FamilySymbol)
			{
				FamilySymbol familySymbol = (FamilySymbol)el;
				// This branch has no try, so a missing parameter or conversion error propagates to
				// the caller.
				Width = (double)familySymbol.GetParameterValue(BuiltInParameter.GENERIC_WIDTH);
				Height = (double)familySymbol.GetParameterValue(BuiltInParameter.GENERIC_HEIGHT);
				GetWidthAndHeightAsProjectUnits(familySymbol, out Width, out Height, doc);
			}
		}

		/// <summary>
		/// Same instance-then-type fallback as GetDimensions, but the values stay in API units and
		/// are not rounded. Here each missing instance or type value simply counts as zero, so
		/// absent parameters do not throw in the instance branch.
		/// </summary>
		public static void GetDimensionsApiUnits(Element el, ref double Width, ref double Height, Document doc)
		{
			if (el is FamilyInstance)
			{
				FamilyInstance familyInstance = (FamilyInstance)el;
				FamilySymbol symbol = familyInstance.Symbol;
				try
				{
					object widthValue = el.GetParameterValue(BuiltInParameter.GENERIC_WIDTH);
					object heightValue = el.GetParameterValue(BuiltInParameter.GENERIC_HEIGHT);
					double width = 0.0;
					double height = 0.0;
					if (widthValue != null)
					{
						width = (double)widthValue;
					}
					if (heightValue != null)
					{
						height = (double)heightValue;
					}
					object typeWidthValue = symbol.GetParameterValue(BuiltInParameter.GENERIC_WIDTH);
					object typeHeightValue = symbol.GetParameterValue(BuiltInParameter.GENERIC_HEIGHT);
					double typeWidth = 0.0;
					double typeHeight = 0.0;
					if (typeWidthValue != null)
					{
						typeWidth = (double)typeWidthValue;
					}
					if (typeHeightValue != null)
					{
						typeHeight = (double)typeHeightValue;
					}
					if (width == 0.0 && height == 0.0)
					{
						Width = typeWidth;
						Height = typeHeight;
					}
					else
					{
						Width = width;
						Height = height;
					}
				}
				catch (Exception exception)
				{
					DebugUtilities.WriteLine(exception);
					Width = 0.0;
					Height = 0.0;
				}
			}
			else if (el is FamilySymbol)
			{
				FamilySymbol familySymbol = (FamilySymbol)el;
				Width = (double)familySymbol.GetParameterValue(BuiltInParameter.GENERIC_WIDTH);
				Height = (double)familySymbol.GetParameterValue(BuiltInParameter.GENERIC_HEIGHT);
			}
		}

		/// <summary>
		/// Converts both API values to the project's length units and rounds them to 2 decimals. In
		/// millimetre projects it then drops the fraction. Rounding before flooring matters:
		/// 1219.996 mm rounds to 1220.00 and floors to 1220, where flooring alone would give 1219.
		/// For 914.356 mm the steps give 914.36, then 914. Unboxing throws if either parameter is
		/// missing.
		/// </summary>
		private static void GetWidthAndHeightAsProjectUnits(Element el, out double width, out double height, Document doc)
		{
			double apiWidth = (double)el.GetParameterValue(BuiltInParameter.GENERIC_WIDTH);
			double apiHeight = (double)el.GetParameterValue(BuiltInParameter.GENERIC_HEIGHT);
			width = MyUnit.CovertFromAPI(doc, UnitType.UT_Length, apiWidth);
			height = MyUnit.CovertFromAPI(doc, UnitType.UT_Length, apiHeight);
			double roundedWidth = Math.Round(width, 2);
			double roundedHeight = Math.Round(height, 2);
			if (doc.ProjectUnit.get_FormatOptions(UnitType.UT_Length).Units == DisplayUnitType.DUT_MILLIMETERS)
			{
				width = Math.Floor(roundedWidth);
				height = Math.Floor(roundedHeight);
			}
			else
			{
				width = roundedWidth;
				height = roundedHeight;
			}
		}

		/// <summary>
		/// Values are in API units. For an instance whose type holds both dimensions
		/// (IsDimensionsTypeParam), the type is written, so every instance of that type changes
		/// size; otherwise the instance itself is written. Any failure is swallowed, so callers
		/// cannot tell whether the size was applied.
		/// </summary>
		public static void SetDimensions(Element el, double apiWidth, double apiHeigth)
		{
			try
			{
				if (el is FamilyInstance)
				{
					FamilySymbol symbol = (el as FamilyInstance).Symbol;
					if (symbol != null)
					{
						if (IsDimensionsTypeParam(symbol))
						{
							symbol.SetParameterValue(BuiltInParameter.GENERIC_HEIGHT, apiHeigth);
							symbol.SetParameterValue(BuiltInParameter.GENERIC_WIDTH, apiWidth);
						}
						else
						{
							el.SetParameterValue(BuiltInParameter.GENERIC_HEIGHT, apiHeigth);
							el.SetParameterValue(BuiltInParameter.GENERIC_WIDTH, apiWidth);
						}
					}
				}
				else if (el is FamilySymbol)
				{
					FamilySymbol familySymbol = el as FamilySymbol;
					if (familySymbol != null)
					{
						familySymbol.SetParameterValue(BuiltInParameter.GENERIC_HEIGHT, apiHeigth);
						familySymbol.SetParameterValue(BuiltInParameter.GENERIC_WIDTH, apiWidth);
					}
				}
				else
				{
					el.SetParameterValue(BuiltInParameter.GENERIC_HEIGHT, apiHeigth);
					el.SetParameterValue(BuiltInParameter.GENERIC_WIDTH, apiWidth);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Keeps only top-level family instances, preserving input order; instances nested inside
		/// another family (SuperComponent set) and non-instances are dropped.
		/// </summary>
		public static List<Element> FilterOutNestedWindows(List<Element> allLinkedWindowsRaw)
		{
			List<Element> list = new List<Element>();
			foreach (Element current in allLinkedWindowsRaw)
			{
				if (current != null && current is FamilyInstance)
				{
					FamilyInstance familyInstance = current as FamilyInstance;
					if (familyInstance != null && familyInstance.SuperComponent == null)
					{
						list.Add(current);
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Compares project-unit sizes, each element converted with its own document's units.
		/// Returns true at the first opener whose width and height both match according to
		/// DoubleUtilities.IsDoublesEqual. An empty opener list returns false without reading the
		/// window.
		/// </summary>
		public static bool CheckIfExistsGoodOpening(Element linkedWindow, IList<Element> existingOpeners)
		{
			if (existingOpeners.Count > 0)
			{
				double linkedWidth = 0.0;
				double linkedHeight = 0.0;
				GetDimensions(linkedWindow, ref linkedWidth, ref linkedHeight, linkedWindow.Document);
				using (IEnumerator<Element> enumerator = existingOpeners.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						Element current = enumerator.Current;
						double openerWidth = 0.0;
						double openerHeight = 0.0;
						GetDimensions(current, ref openerWidth, ref openerHeight, current.Document);
						if (DoubleUtilities.IsDoublesEqual(linkedWidth, openerWidth) && DoubleUtilities.IsDoublesEqual(openerHeight, linkedHeight))
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Like the overload above, but only openers hosted by hostElement, matched by Id, are
		/// considered; a null hostElement makes every candidate fail and the result false.
		/// </summary>
		public static bool CheckIfExistsGoodOpening(Element linkedWindow, Element hostElement, IList<Element> existingOpeners)
		{
			if (existingOpeners.Count > 0)
			{
				double linkedWidth = 0.0;
				double linkedHeight = 0.0;
				GetDimensions(linkedWindow, ref linkedWidth, ref linkedHeight, linkedWindow.Document);
				using (IEnumerator<Element> enumerator = existingOpeners.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						Element current = enumerator.Current;
						FamilyInstance familyInstance = current as FamilyInstance;
						if (familyInstance != null && hostElement != null && familyInstance.Host != null && familyInstance.Host.Id == hostElement.Id)
						{
							double openerWidth = 0.0;
							double openerHeight = 0.0;
							GetDimensions(current, ref openerWidth, ref openerHeight, current.Document);
							if (DoubleUtilities.IsDoublesEqual(linkedWidth, openerWidth) && DoubleUtilities.IsDoublesEqual(openerHeight, linkedHeight))
							{
								return true;
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Does nothing when foundType is already set. It duplicates openingFs inside a
		/// SubTransaction, which needs an outer Transaction already open on currentDocument. The
		/// size writes after the commit also run in that outer transaction. Width and heigth are in
		/// project units and are converted to API units before being written.
		/// </summary>
		public static void CreateNewType(Document currentDocument, FamilySymbol openingFs, PelreLia.Revit.BID.ExtentionsLC.Forms.NewTypeNaming ntn, ref string lastSymbol, Element linkedWindow, double width, double heigth, ref FamilySymbol foundType)
		{
			if (foundType == null)
			{
				SubTransaction subTransaction = new SubTransaction(currentDocument);
				subTransaction.Start();
				string text = "";
				if (ntn == null)
				{
					text = PelreLia.Revit.BID.ExtentionsLC.Forms.CategoryBrowserController.FormatDefaultName(openingFs, linkedWindow, openingFs.Family, currentDocument);
				}
				else
				{
					// Skips symbols that are not valid for this family, builds Name + Separator +
					// symbol, then advances lastSymbol so the next call starts past the one just
					// used.
					while (!StringUtilities.isValidSymbol(ntn.Separator, lastSymbol, openingFs.Family))
					{
						lastSymbol = StringUtilities.getNextSymbolFromSymbol(lastSymbol);
					}
					text = ntn.Name + ntn.Separator + lastSymbol;
					lastSymbol = StringUtilities.getNextSymbolFromSymbol(lastSymbol);
				}
				if (FamilySymbolUtilities.IsFamilyTypeNameValid(text, openingFs.Family))
				{
					foundType = (FamilySymbol)openingFs.Duplicate(text);
				}
				else
				{
					// Appends " 1", " 2", and so on until the family accepts the name. For
					// example, if "Opening A" is taken, "Opening A 1" is tried next, then "Opening
					// A 2".
					int suffix = 1;
					string candidateName = text;
					candidateName = candidateName + " " + suffix.ToString();
					while (!FamilySymbolUtilities.IsFamilyTypeNameValid(candidateName, openingFs.Family))
					{
						candidateName = text;
						suffix++;
						candidateName = candidateName + " " + suffix.ToString();
					}
					foundType = (FamilySymbol)openingFs.Duplicate(candidateName);
				}
				try
				{
					subTransaction.Commit();
				}
				catch
				{
				}
				double apiWidth = MyUnit.CovertToAPI(width, currentDocument, UnitType.UT_Length);
				double apiHeight = MyUnit.CovertToAPI(heigth, currentDocument, UnitType.UT_Length);
				foundType.SetParameterValue(BuiltInParameter.GENERIC_HEIGHT, apiHeight);
				foundType.SetParameterValue(BuiltInParameter.GENERIC_WIDTH, apiWidth);
			}
		}

		/// <summary>
		/// Collects non-type window and door elements from every linked document, then drops nested
		/// instances. The elements keep their link-document coordinates.
		/// </summary>
		public static List<Element> GetAllLinkedWindowsAndDoors(List<LinkedDocumentInformation> LinkedDocumentInformationData)
		{
			List<Element> list = new List<Element>();
			foreach (LinkedDocumentInformation current in LinkedDocumentInformationData)
			{
				FilteredElementCollector source = new FilteredElementCollector(current.document);
				List<BuiltInCategory> categories = new List<BuiltInCategory>();
				categories.Add(BuiltInCategory.OST_Windows);
				categories.Add(BuiltInCategory.OST_Doors);
				ElementMulticategoryFilter filter = new ElementMulticategoryFilter(categories);
				IList<Element> collection = source.WherePasses(filter).WhereElementIsNotElementType().ToList<Element>();
				list.AddRange(collection);
			}
			return FilterOutNestedWindows(list);
		}

		/// <summary>
		/// Reads window and door elements from the current selection by passing their category ids
		/// to SelectionUtils. If none are found, it prompts for one element, adds it to the
		/// selection and reads the selection again. If the prompt yields nothing, the out list
		/// stays as first read.
		/// </summary>
		private void GetWindowsDoors(UIDocument uiDocument, out List<Element> selectedWindowsDoors)
		{
			UIDocument uidoc = uiDocument;
			List<int> invalidCategories = new List<int>
			{
				(int)BuiltInCategory.OST_Windows,
				(int)BuiltInCategory.OST_Doors
			};
			selectedWindowsDoors = SelectionUtils.GetElementsFromSelection(uidoc, invalidCategories);
			if (selectedWindowsDoors.Count == 0)
			{
				ISelectionFilter selectionFilter = new SelectionFilter.ElementCategoryFilter(new BuiltInCategory[]
				{
					BuiltInCategory.OST_Windows,
					BuiltInCategory.OST_Doors
				}, false);
				Element element = SelectionUtils.PromptUserToSelectInModel(uiDocument, ObjectType.Element, selectionFilter, Localization.GetString("messageSelectFileOrElements"));
				if (element != null)
				{
					uiDocument.Selection.Elements.Add(element);
					UIDocument uidoc2 = uiDocument;
					List<int> invalidCategories2 = new List<int>
					{
						(int)BuiltInCategory.OST_Windows,
						(int)BuiltInCategory.OST_Doors
					};
					selectedWindowsDoors = SelectionUtils.GetElementsFromSelection(uidoc2, invalidCategories2);
				}
			}
		}

		/// <summary>
		/// True when the type has both dimensions with values; unlike
		/// HasValidBuiltinWidthAndHeigthParameters, read-only status is not checked. SetDimensions
		/// uses this to decide whether to write the type or the instance.
		/// </summary>
		public static bool IsDimensionsTypeParam(FamilySymbol openingFs)
		{
			if (openingFs != null)
			{
				Parameter parameter = openingFs.GetParameter(BuiltInParameter.GENERIC_WIDTH);
				Parameter parameter2 = openingFs.GetParameter(BuiltInParameter.GENERIC_HEIGHT);
				if (parameter != null && parameter2 != null && parameter.HasValue && parameter2.HasValue)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Compares in rounded project units with a 0.0001 tolerance, so the required sizes must be
		/// in that same form. Example: in a millimetre project, a required 900 matches a type of
		/// 899.996 mm, which becomes 900.00 and then 900. The first match in the family's symbol
		/// order is returned, or null. A type lacking the parameters throws out of this method.
		/// </summary>
		public static FamilySymbol FindFamilySymbolInFamily(Family assemblyFamily, double requiredWidth, double requiredHeight, Document doc)
		{
			FamilySymbol foundSymbol = null;
			foreach (FamilySymbol familySymbol in assemblyFamily.Symbols)
			{
				double width = (double)familySymbol.GetParameterValue(BuiltInParameter.GENERIC_WIDTH);
				double height = (double)familySymbol.GetParameterValue(BuiltInParameter.GENERIC_HEIGHT);
				GetWidthAndHeightAsProjectUnits(familySymbol, out width, out height, doc);
				if (Math.Abs(requiredWidth - width) <= 0.0001 && Math.Abs(requiredHeight - height) <= 0.0001)
				{
					foundSymbol = familySymbol;
					break;
				}
			}
			if (foundSymbol != null)
			{
				return foundSymbol;
			}
			return null;
		}

		/// <summary>
		/// Maps the linked window's location point and facing through the link instance transform
		/// into host coordinates. Keeps each wall whose orientation is parallel or opposite to that
		/// facing and whose location curve, projected from the point, lies less than 5.0 API length
		/// units away horizontally (both Z values set to 0). The window is cast to FamilyInstance,
		/// so other element kinds throw. Null or empty input returns an empty list.
		/// </summary>
		public static List<Wall> GetValidWallsForLinkedWindow(IList<Wall> walls, Instance instance, Element linkedWindow)
		{
			List<Wall> list = new List<Wall>();
			if (walls != null && walls.Count > 0 && instance != null && linkedWindow != null)
			{
				XYZ locationPointPoint = MyGeometry.GetLocationPointPoint(linkedWindow);
				XYZ xyz = instance.GetTransform().OfPoint(locationPointPoint);
				XYZ normal = instance.GetTransform().OfVector(((FamilyInstance)linkedWindow).FacingOrientation).Normalize();
				using (IEnumerator<Wall> enumerator = walls.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						Wall wall = enumerator.Current;
						Curve locationCurveCurve = MyGeometry.GetLocationCurveCurve(wall);
						if (locationCurveCurve != null)
						{
							XYZ pointProjected = MyGeometry.GetPointProjected(locationCurveCurve, xyz);
							if (pointProjected != null && normal != null && 
								(wall.Orientation.IsAlmostEqualTo(normal) || wall.Orientation.IsAlmostEqualTo(normal.Negate())) && 
								MyGeometry.GetXYZWithZ(pointProjected, 0.0).DistanceTo(MyGeometry.GetXYZWithZ(xyz, 0.0)) < 5.0
							   )
							{
								list.Add(wall);
							}
						}
					}
					return list;
				}
			}
			return list;
		}

		/// <summary>
		/// Keeps walls where the vector from the window point to its projection on the wall curve,
		/// taken at the window's Z, is zero or along the facing in either direction. The window's
		/// own host wall is then removed. Non-structural walls are removed only while more than one
		/// remains, and if several are still left, the nearest single wall is chosen.
		/// </summary>
		public static List<Wall> GetValidWallsForLocalWindow(IList<Wall> walls, Element localWindow)
		{
			List<Wall> list = new List<Wall>();
			if (walls != null && walls.Count > 0 && localWindow != null)
			{
				XYZ lpWindow = MyGeometry.GetLocationPointPoint(localWindow);
				XYZ facingWindow = ((FamilyInstance)localWindow).FacingOrientation;
				foreach (Wall current in walls)
				{
					Curve locationCurveCurve = MyGeometry.GetLocationCurveCurve(current);
					if (locationCurveCurve != null)
					{
						XYZ pointProjected = MyGeometry.GetPointProjected(locationCurveCurve, lpWindow);
						if (pointProjected != null)
						{
							XYZ xyz = new XYZ(pointProjected.X, pointProjected.Y, lpWindow.Z);
							XYZ vector = MyGeometry.GetVector(lpWindow, xyz);
							if (vector != null)
							{
								if (vector.IsZeroLength() || facingWindow.IsAlmostEqualTo(vector) || facingWindow.IsAlmostEqualTo(vector.Negate()))
								{
									list.Add(current);
								}
							}
						}
					}
				}
				Element hostLocalWindow = localWindow.GetHostElement();
				if (hostLocalWindow != null)
				{
					try
					{
						list.RemoveAll((Wall x) => x.Id == hostLocalWindow.Id);
					}
					catch
					{
					}
				}
				if (list.Count > 1)
				{
					try
					{
						list.RemoveAll((Wall x) => !IsWallValid(x));
					}
					catch
					{
					}
				}
				if (list.Count > 1)
				{
					try
					{
						// Zero-length vectors fail the direction test here, so a wall through the
						// window point drops out of this nearest-wall query. If no wall survives,
						// the multi-wall list is returned unchanged.
						IEnumerable<Wall> enumerable = from wall in list
						let projectedPoint = MyGeometry.GetPointProjected(MyGeometry.GetLocationCurveCurve(wall), lpWindow)
						let projectedPointReset = new XYZ(projectedPoint.X, projectedPoint.Y, lpWindow.Z)
						let vector = MyGeometry.GetVector(lpWindow, projectedPointReset)
						where vector.IsAlmostEqualTo(facingWindow) || vector.IsAlmostEqualTo(facingWindow.Negate())
						let distance = lpWindow.DistanceTo(projectedPointReset)
						orderby distance
						select wall;
						if (enumerable != null && enumerable.Count<Wall>() > 0)
						{
							Wall item = enumerable.First<Wall>();
							return new List<Wall>
							{
								item
							};
						}
					}
					catch
					{
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Keeps windows and doors whose UniqueId appears in no OpeningInfo as either openingUID or
		/// formOpeningFromUID. Elements of other categories, and null entries, are dropped.
		/// </summary>
		public static List<Element> FilterOutOpeningInfo(List<Element> localFileWindowsDoors, List<OpeningInfo> allOpenings)
		{
			List<Element> list = new List<Element>();
			foreach (Element el in localFileWindowsDoors)
			{
				if (el != null && el.Category != null && (el.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows || el.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors))
				{
					if (!(from x in allOpenings
					where x.openingUID == el.UniqueId
					select x).Any<OpeningInfo>())
					{
						if (!(from x in allOpenings
						where x.formOpeningFromUID == el.UniqueId
						select x).Any<OpeningInfo>())
						{
							list.Add(el);
						}
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Creates a temporary 3D view inside a transaction, because the ray cast needs a view. It
		/// then collects hit points on the element with hostElementId. The finally rolls the
		/// transaction back, so the view is discarded even when a point is returned from inside the
		/// try. Two hits return their midpoint, e.g. x=0 and x=0.5 give x=0.25. One hit is returned
		/// as is. Zero or more than two hits return null. Any exception, such as Start failing
		/// while another transaction is open, also returns null.
		/// </summary>
		public static XYZ FindIntersections(Document doc, int hostElementId, XYZ startPoint, XYZ dirVec)
		{
			try
			{
				XYZ plane = new XYZ(1.0, 0.0, 0.0);
				using (Transaction transaction = new Transaction(doc, "name"))
				{
					try
					{
						transaction.Start();
						View3D view3D = doc.Create.NewView3D(plane);
						IList<ReferenceWithContext> list = doc.FindReferencesWithContextByDirection(startPoint, dirVec, view3D);
						List<XYZ> points = new List<XYZ>();
						using (IEnumerator<ReferenceWithContext> enumerator = list.GetEnumerator())
						{
							while (enumerator.MoveNext())
							{
								ReferenceWithContext current = enumerator.Current;
								Reference reference = current.GetReference();
								if (reference != null && reference.ElementId != null && reference.ElementId.IntegerValue == hostElementId && reference.GlobalPoint != null)
								{
									points.Add(reference.GlobalPoint);
								}
							}
						}
						if (points.Count == 2)
						{
							return (points[0] + points[1]) / 2.0;
						}
						if (points.Count == 1)
						{
							return points[0];
						}
					}
					finally
					{
						transaction.RollBack();
					}
				}
			}
			catch
			{
			}
			return null;
		}

		/// <summary>
		/// Returns the Parameters list of the cut-out with the most entries, keeping the first on
		/// ties. It returns that list itself, not a copy. A null or empty input, or no non-empty
		/// lists, gives a new empty list.
		/// </summary>
		public static List<CORvtSelectedGroupParameters> GetLongestParameterList(List<PelreLia_CutOut> list)
		{
			List<CORvtSelectedGroupParameters> longestList = new List<CORvtSelectedGroupParameters>();
			if (list != null && list.Count > 0)
			{
				int maxCount = 0;
				using (List<PelreLia_CutOut>.Enumerator enumerator = list.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						PelreLia_CutOut current = enumerator.Current;
						if (current != null && current.ElementPair.Main.Parameters != null && current.ElementPair.Main.Parameters.Count > maxCount)
						{
							maxCount = current.ElementPair.Main.Parameters.Count;
							longestList = current.ElementPair.Main.Parameters;
						}
					}
					return longestList;
				}
			}
			return longestList;
		}

		/// <summary>
		/// Same selection as GetLongestParameterList, applied to ExportParameters.
		/// </summary>
		public static List<ParameterInfo> GetLongestParameterListParameterInfo(List<PelreLia_CutOut> list)
		{
			List<ParameterInfo> longestList = new List<ParameterInfo>();
			if (list != null && list.Count > 0)
			{
				int maxCount = 0;
				using (List<PelreLia_CutOut>.Enumerator enumerator = list.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						PelreLia_CutOut current = enumerator.Current;
						if (current != null && current.ElementPair.Main.ExportParameters != null && current.ElementPair.Main.ExportParameters.Count > maxCount)
						{
							maxCount = current.ElementPair.Main.ExportParameters.Count;
							longestList = current.ElementPair.Main.ExportParameters;
						}
					}
					return longestList;
				}
			}
			return longestList;
		}

		/// <summary>
		/// Compares raw API sizes, with the instance-to-type fallback of GetDimensionsApiUnits. The
		/// -1 sentinel survives only when an element is neither an instance nor a symbol, and the
		/// firstWidth check stops two such elements from counting as equal. Example: two walls both
		/// stay at -1 and return false.
		/// </summary>
		public static bool IsDimensionsEqual(Element first, Element second)
		{
			try
			{
				if (first != null && second != null)
				{
					double firstWidth = -1.0;
					double firstHeight = -1.0;
					GetDimensionsApiUnits(first, ref firstWidth, ref firstHeight, first.Document);
					double secondWidth = -1.0;
					double secondHeight = -1.0;
					GetDimensionsApiUnits(second, ref secondWidth, ref secondHeight, second.Document);
					if (DoubleUtilities.IsDoublesEqual(firstWidth, secondWidth) && DoubleUtilities.IsDoublesEqual(firstHeight, secondHeight) && firstWidth != -1.0)
					{
						return true;
					}
				}
			}
			catch
			{
			}
			return false;
		}
	}
}
