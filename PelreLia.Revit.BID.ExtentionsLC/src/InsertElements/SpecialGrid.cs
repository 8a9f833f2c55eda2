/*
 * Static helpers place families on a grid of points inside a room or space. GetCeilingOrDefault
 * finds a ceiling in the space and returns the lower hit of a vertical line through it. If that
 * fails, it takes a default offset that depends on the units, which GetElevationInSpace turns into
 * an absolute Z capped by the room height or the bounding box. PlaceOnCoords walks a 2D point
 * array and sends each point to the insertion-manager method that matches the family's hosting
 * behaviour, collecting whatever each call adds. The remaining members find generic model family
 * symbols by family name and write offset, elevation and X/Y count parameters on a grid instance
 * inside a GlobalTransaction.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;
using PelreLia.Revit.BID.ExtentionsLC.InsertElements.VirtualGrid;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.InsertElements
{
	public class SpecialGrid
	{
		/// <summary>
		/// Relative Z offset used when the document displays metric units; GetCeilingOrDefault
		/// starts from the imperial value and switches to this one.
		/// </summary>
		public static double gridInsertOffsetMETRIC = 8.202099737525;

		public static double gridInsertOffsetIMPERIAL = 9;

		/// <summary>
		/// Parameter names that are looked up by name on the grid family instance.
		/// </summary>
		public static string GridWidthParameter = @"Width";

		public static string GridLengthParameter = @"Length";

		public static string GridOffsetParameter = @"Offset";

		public static string GridPredefinedNumberParameter = @"Use Predefined Number";

		public static string GridXCountName = "Number X";

		public static string GridYCountName = "Number Y";

		/// <summary>
		/// Получить отметку проста Этажа
		/// </summary>
		/// <returns></returns>
		public static XYZ GetCeilingOrDefault(Document doc, SpatialElement spatialElements)
		{
			// The single space is wrapped in a list so the multi-space collector can be reused,
			// asking only for ceilings.
			List<SpatialElement> SpatialElementsList = new List<SpatialElement>() { spatialElements };
			List<int> categoryIds = new List<int>() { (int)BuiltInCategory.OST_Ceilings };
			List<Element> allElementsInSpatialElements = GetAllElementsInSpatialElements(SpatialElementsList, categoryIds);
			if (allElementsInSpatialElements.Count > 0)
			{
				// Only the first ceiling found in the space is intersected.
				Element floor = allElementsInSpatialElements[0];
				List<Face> traversedFaces = null;
				XYZ midPoint = MyGeometry.GetBoundingBoxMidPoint(spatialElements.get_BoundingBox(null));


				// An unbound vertical line through the centre of the space's bounding box, which
				// is then intersected with the ceiling geometry.
				Line myLine = doc.Application.Create.NewLineUnbound(midPoint, XYZ.BasisZ);

				List<XYZ> floorIntersections = MyGeometry.FindIntersectionsMethod(myLine, floor, ref traversedFaces, doc.Application);
				// With exactly two hits the lower one is returned as a full point; for example,
				// hits at Z 9.1 and 9.0 return the 9.0 point. Any other count, or having no
				// ceiling, falls through to the default below.
				if (floorIntersections.Count == 2)
				{
					XYZ lowerIntersection = floorIntersections[0];
					if (floorIntersections[1].Z < floorIntersections[0].Z)
					{
						lowerIntersection = floorIntersections[1];
					}
					return lowerIntersection;
				}
			}
			// The default carries only a Z offset with X and Y at zero, and is relative to the
			// space base until GetElevationInSpace adds that base.
			XYZ returnPoint = new XYZ(0.0, 0.0, SpecialGrid.gridInsertOffsetIMPERIAL);

			// If reading the display unit system throws, the imperial offset stays in place.
			try
			{
				if (doc.DisplayUnitSystem == Autodesk.Revit.DB.DisplayUnit.METRIC)
				{
					returnPoint = new XYZ(0.0, 0.0, SpecialGrid.gridInsertOffsetMETRIC);
				}
			}
			catch
			{
			}

			// On any exception the relative offset is returned as it is, not as an absolute
			// elevation.
			try
			{
				returnPoint = GetElevationInSpace(spatialElements, returnPoint);
			}
			catch
			{
				//some strange exception can appear
			}
			return returnPoint;


		}

		/// <summary>
		/// Turns a relative Z offset into an absolute Z that is capped at the top of the room or
		/// space. For a Room with a positive bounded height, the base is its location point Z: with
		/// location Z 0 and height 8, an offset of 9 gives 8 (through RoundTruncate) and an offset
		/// of 6 gives 6. In every other case the base and cap are the bounding box Min.Z and Max.Z.
		/// A null element or a missing box returns the input unchanged.
		/// </summary>
		public static XYZ GetElevationInSpace(SpatialElement spatialElements, XYZ defaultResult)
		{
			if (spatialElements != null)
			{
				BoundingBoxXYZ boundngBox = spatialElements.get_BoundingBox(null);
				if (boundngBox != null)
				{
					bool normalMethodSolution = true;
					if (spatialElements is Room)
					{
						Room room = spatialElements as Room;
						double roomHeigth = room.CalculateRoomHeigth();
						roomHeigth = room.GetBoundedSpatialElementHeight();
						XYZ roomLoaction = room.GetLocationPointPoint();
						// A height of -1 or any other value that is not positive sends the room to
						// the bounding-box method.
						if (roomHeigth != -1 && roomHeigth > 0)
						{
							if (roomLoaction.Z + defaultResult.Z > (roomLoaction.Z + roomHeigth))
							{
								defaultResult = new XYZ(0.0, 0.0, (roomLoaction.Z + roomHeigth).RoundTruncate());
							}
							else
							{
								defaultResult = new XYZ(0.0, 0.0, roomLoaction.Z + defaultResult.Z);
							}
							normalMethodSolution = false;
						}
					}
					if (normalMethodSolution)
					{
						if ((boundngBox.Min.Z + defaultResult.Z) > boundngBox.Max.Z)
						{
							defaultResult = new XYZ(0.0, 0.0, boundngBox.Max.Z.RoundTruncate());
						}
						else
						{
							defaultResult = new XYZ(0.0, 0.0, boundngBox.Min.Z + defaultResult.Z);
						}
					}
				}
			}
			return defaultResult;
		}

		/// <summary>
		/// Visits coords row by row (i, then j), skips null cells and passes 1-based indices i+1
		/// and j+1 so each placement knows its cell. Results are appended in the order they are
		/// visited; a hosting behaviour with no case adds nothing.
		/// </summary>
		public static List<InsertedElement> PlaceOnCoords(IElementInsertion insertManager, Document doc, XYZ[,] coords, FamilySymbol fs, SpatialElement spatialElement, Level l = null)
		{
			List<InsertedElement> insertedElements = new List<InsertedElement>();


			// The space's bounding box as an Outline, passed to floor, ceiling and roof placement
			// and used to size the face-based ceiling search; it stays null when there is no space
			// or box.
			Outline outline = null;
			if (spatialElement != null)
			{
				BoundingBoxXYZ boundngBox = spatialElement.get_BoundingBox(null);
				if (boundngBox != null)
				{
					outline = boundngBox.GetOutline();
				}
			}

			FamilyHostingBehavior familyType = fs.GetFamilyHostingBehavior();
			for (int i = 0; i < coords.GetLength(0); i++)
			{
				for (int j = 0; j < coords.GetLength(1); j++)
				{
					if (coords[i, j] != null)
					{
						// Hosted placements get this point, one foot below the grid point in Revit
						// internal units, as well as the grid point itself.
						XYZ thisPoint = new XYZ(coords[i, j].X, coords[i, j].Y, coords[i, j].Z - 1);
						if (thisPoint != null)
						{
							List<InsertedElement> tempInsert = new List<InsertedElement>();
							bool singleMark = true;

							switch (familyType)
							{
								case FamilyHostingBehavior.None:
									Level thisLevel = null;
									if (spatialElement != null)
									{
										thisLevel = spatialElement.GetLevel();
									}
									// Unhosted families go at the grid point itself, on the
									// space's level when there is a space; the level argument l is
									// not used here.
									thisPoint = new XYZ(coords[i, j].X, coords[i, j].Y, coords[i, j].Z);
									InsertedElement del = insertManager.AddNoneSingle(doc, thisPoint, fs, i + 1, j + 1, thisLevel);
									if (del != null)
									{
										tempInsert.Add(del);
									}
									break;
								case FamilyHostingBehavior.WallBased:

									// Wall-based families are placed only when the manager is in
									// wall mode, onto its Host wall; otherwise the point yields
									// nothing.
									if (insertManager.WallBased)
									{
										XYZ midPoint = spatialElement.GetBoundingBoxMidPoint();
										insertManager.AddWallSingle(doc, fs, tempInsert, singleMark, doc, coords[i, j], thisPoint, i + 1, j + 1,
											insertManager.Host as Wall, midPoint, l, null);
									}
									break;
								case FamilyHostingBehavior.FloorBased:
									insertManager.AddFloorSingle(doc, fs, tempInsert, singleMark, doc, coords[i, j], thisPoint, i + 1, j + 1, l, outline);
									break;
								case FamilyHostingBehavior.CeilingBased:
									insertManager.AddCeilingSingle(doc, fs, tempInsert, singleMark, doc, coords[i, j], thisPoint, i + 1, j + 1, l, outline);
									break;
								case FamilyHostingBehavior.RoofBased:
									insertManager.AddRoofSingle(doc, fs, tempInsert, singleMark, doc, coords[i, j], thisPoint, i + 1, j + 1, l, outline);
									break;
								case FamilyHostingBehavior.FaceBased:
									// Face-based families search for ceilings around the lowered
									// point unless the manager is in wall mode, in which case they
									// go to the host wall just as wall-based ones do.
									if (!insertManager.WallBased)
									{
										// The search length defaults to 2; with an outline it runs
										// from the lowered point to the top of the space plus 1,
										// so a top at Z 10 and a point at Z 8 give 3.
										double length = 2.0000000000;
										if (outline != null)
										{
											length = outline.MaximumPoint.Z - thisPoint.Z;
											length = length + 1;
										}
										var ceilingCollector = FilteredElementCollectorUtilities.GetFilteredElementCollectorByPoint(doc, thisPoint, length);
										ceilingCollector = ceilingCollector.OfCategory(BuiltInCategory.OST_Ceilings).WhereElementIsNotElementType();
										insertManager.AddFaceSingle(doc, fs, tempInsert, singleMark, doc, coords[i, j], thisPoint, i + 1, j + 1, l, ceilingCollector);
									}
									else
									{
										XYZ midPoint = spatialElement.GetBoundingBoxMidPoint();

										insertManager.AddWallSingle(doc, fs, tempInsert, singleMark, doc, coords[i, j], thisPoint, i + 1, j + 1,
											insertManager.Host as Wall, midPoint, l, null);

									}
									break;
							}
							insertedElements.AddRange(tempInsert);
						}
					}
				}
			}
			return insertedElements;
		}

		/// <summary>
		/// For each space, collects instances of the given categories that its bounding box
		/// collector returns, keeping only those whose resolved Space has the same UniqueId. A
		/// space whose collector is null is skipped, and results are grouped in the order the
		/// spaces are given.
		/// </summary>
		public static List<Element> GetAllElementsInSpatialElements(List<SpatialElement> spatialElements, ICollection<int> categoryIds)
		{
			ElementFilter categoryFilter = GetCategorysFilter(categoryIds);


			List<Element> sprinklers = new List<Element>();
			foreach (SpatialElement spaceObj in spatialElements)
			{
				string uniqueId = spaceObj.UniqueId;
				FilteredElementCollector filteredElementCollector = FilteredElementCollectorUtilities.GetFilteredElementCollectorByBoundingBoxXYZ(spaceObj, false);
				if (filteredElementCollector != null)
				{
					filteredElementCollector = filteredElementCollector.WhereElementIsNotElementType().WherePasses(categoryFilter);
					foreach (Element i in filteredElementCollector)
					{

						if (i != null)
						{
							Space getSpace = ElementInfoCS.GetSpace(i);
							if ((getSpace != null) && (getSpace.UniqueId == uniqueId))
							{
								sprinklers.Add(i);
							}
						}
					}
				}
			}
			return sprinklers;
		}

		/// <summary>
		/// Combines one filter per category id with OR, so an element of any listed category
		/// passes.
		/// </summary>
		public static ElementFilter GetCategorysFilter(ICollection<int> categoryIds)
		{
			List<ElementFilter> filterList = categoryIds.GetCategoryFilter();
			return new LogicalOrFilter(filterList);
		}

		/// <summary>
		/// Returns the first generic model family symbol whose family name matches exactly, in the
		/// collector's order, or null if none matches.
		/// </summary>
		public static Element GetSpecialGridFamilySymbol(Document doc, string familyName)
		{
			FilteredElementCollector famSymbolCol = new FilteredElementCollector(doc);
			var elementTypes = famSymbolCol.OfCategory(BuiltInCategory.OST_GenericModel).WherePasses(new ElementIsElementTypeFilter()).ToElements();
			foreach (Element i in elementTypes)
			{
				if (i is FamilySymbol)
				{
					FamilySymbol fs = i as FamilySymbol;
					if (fs != null && fs.Family.Name == familyName)
					{
						return i;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Same search, but accepts any name in the list; the first symbol found wins, not the
		/// first name listed.
		/// </summary>
		public static Element GetSpecialGridFamilySymbol(Document doc, List<string> familyNames)
		{
			FilteredElementCollector famSymbolCol = new FilteredElementCollector(doc);
			var elementTypes = famSymbolCol.OfCategory(BuiltInCategory.OST_GenericModel).WherePasses(new ElementIsElementTypeFilter()).ToElements();
			foreach (Element i in elementTypes)
			{
				if (i is FamilySymbol)
				{
					FamilySymbol fs = i as FamilySymbol;
					if (fs != null && familyNames.Contains(fs.Family.Name))
					{
						return i;
					}
				}
			}
			return null;
		}


		/// <summary>
		/// Runs in one GlobalTransaction: it optionally zeroes Offset, copies the current Offset
		/// into Diffuser Elevation, sets Use Predefined Number to 1 and then writes the X and Y
		/// counts. With setOffset false, the existing Offset is copied.
		/// </summary>
		public static void InitalizeGrid(FamilyInstance specialGrid, bool setOffset = true)
		{
			GlobalTransaction.StartTransaction();
			if (setOffset)
			{
				ParameterSetter.WriteDoubleParameterToFamilyInstance(specialGrid, SpecialGrid.GridOffsetParameter, DisplayUnitType.DUT_DECIMAL_FEET, 0.00000000, false);
			}
			ParameterSetter.WriteDoubleParameterToFamilyInstance(specialGrid, @"Diffuser Elevation", DisplayUnitType.DUT_DECIMAL_FEET, specialGrid.get_Parameter(SpecialGrid.GridOffsetParameter).AsDouble(), false);



			specialGrid.get_Parameter(SpecialGrid.GridPredefinedNumberParameter).Set(1);

			//Number of X and Y can be set up only with sizes from Predefined Sizes Table
			//Requirements specified 2+2 Square 
			SetXItemCount(specialGrid, 2);
			SetYItemCount(specialGrid, 2);
			GlobalTransaction.CommitTransaction();
		}

		/// <summary>
		/// Any failure, including a parameter the family lacks, is swallowed so the surrounding
		/// transaction can still commit.
		/// </summary>
		internal static void SetXItemCount(FamilyInstance specialGrid, int XItemsCount)
		{
			try
			{
				specialGrid.get_Parameter(SpecialGrid.GridXCountName).Set(XItemsCount);
			}
			catch
			{
			}
		}

		internal static void SetYItemCount(FamilyInstance specialGrid, int YItemsCount)
		{
			try
			{
				specialGrid.get_Parameter(SpecialGrid.GridYCountName).Set(YItemsCount);
			}
			catch
			{
			}
		}
	}
}
