/*
 * Collects, for each listed space, the elements of chosen categories found inside it, and records
 * which space each element belongs to. Elements of "connected" categories are kept only when their
 * system classification matches one used by sprinkler-category family instances in the same space.
 * Elements of other categories are always kept. The three public category lists must be set before
 * the fill method is called. Nothing happens when no document is passed.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsLC.MEP.Utilities;
using PelreLia.Revit.BID.ExtentionsLC.Common.InterferenceCheck.WithTable;

namespace PelreLia.Revit.BID.ExtentionsLC.Utilities.InterferenceCheckUtilitiesSelectionMethods
{
	/// <summary>
	/// Category-based element filler that applies a sprinkler system-classification rule to
	/// connected categories.
	/// </summary>
	public class SystemInterferenceElementFillManager : I_InterferenceElementFillManager
	{
		public SystemInterferenceElementFillManager()
		{
		}
		
		/// <summary>
		/// Categories whose family instances define the classifications allowed in each space.
		/// </summary>
		public List<int> categoryIdSprinkler;
		
		/// <summary>
		/// Categories collected from each space.
		/// </summary>
		public List<int> categoryId;
		
		/// <summary>
		/// Categories whose elements must match a sprinkler classification of their space to be
		/// kept.
		/// </summary>
		public List<int> categoryIdConnected;

		/// <summary>
		/// Only the keys of spatialCategoryElements are used, as space ids, and each must exist in
		/// spatialElementsDictionary or the lookup throws. Results are appended to selectedElements
		/// and to elementSpaceDictionary (element id to space id).
		/// </summary>
		public void FillSpatialElementCategoriesList(Dictionary<int, Dictionary<int, List<Element>>> spatialCategoryElements, Dictionary<int, SpatialElement> spatialElementsDictionary, ref List<Element> selectedElements, ref Dictionary<int, int> elementSpaceDictionary, Document doc = null, bool searchOnlyForElementsWithSameType = false)
		{

			if (elementSpaceDictionary == null)
			{
				elementSpaceDictionary = new Dictionary<int, int>();
			}

			

			if (doc != null)
			{
				Dictionary<int, HashSet<string>> sprinklerSystemClasificationDictionary = new Dictionary<int, HashSet<string>>();
				// Computed once, before the main loop, so every space's allowed classifications
				// are known up front.
				GetSpaceSprinklerSystemClassifications(spatialCategoryElements, spatialElementsDictionary,
				                                       sprinklerSystemClasificationDictionary, categoryIdSprinkler);

				foreach (var pair in spatialCategoryElements)
				{
					var elementsInSpace = SpatialElementUtilities.GetAllElementsInSpatialElements(spatialElementsDictionary[pair.Key], this.categoryId, false);
					if (elementsInSpace != null && elementsInSpace.Count > 0)
					{
						foreach (var elementInSpace in elementsInSpace)
						{
							try
							{
								// For example, if space 101 has a sprinkler classified "A", then a
								// connected element in 101 classified "A" is kept. One classified
								// "B", or one with an empty classification, is rejected, and so is
								// any connected element in a space with no sprinkler entry.
								bool canBeAdded = true;
								//warunek klasyfikacja systemu sprinkleroweg - jezeli nie jest spelniony to nie moze byc dodany do list
								if (IsConnectedCategory(elementInSpace))
								{
									var systemClassificationInSpace = elementInSpace.get_Parameter(BuiltInParameter.RBS_SYSTEM_CLASSIFICATION_PARAM);
									if (systemClassificationInSpace != null)
									{
										if (sprinklerSystemClasificationDictionary.ContainsKey(pair.Key))
										{
											var classificationString = systemClassificationInSpace.AsString();
											if (string.IsNullOrEmpty(classificationString) ||
											    (!string.IsNullOrEmpty(classificationString) &&
											    !sprinklerSystemClasificationDictionary[pair.Key].Contains(classificationString)))
											{
												canBeAdded = false;
											}
										}
										else
										{
											canBeAdded = false;
										}
									}
									else
									{
										canBeAdded = false;
									}
								}

								if (canBeAdded)
								{
									selectedElements.Add(elementInSpace);
									// An element found in a second space makes Add throw. The
									// catch swallows it, so the map keeps the first space.
									elementSpaceDictionary.Add(elementInSpace.Id.IntegerValue, pair.Key);
								}

							}
							catch
							{
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Linear scan of categoryIdConnected. An element without a category throws, is logged, and
		/// counts as not connected, so it is kept.
		/// </summary>
		private bool IsConnectedCategory(Element elementInSpace)
		{
			try
			{
				var id = elementInSpace.Category.Id.IntegerValue;
				foreach (var catId in categoryIdConnected)
				{
					if (catId == id)
					{
						return true;
					}
				}
			}
			catch (System.Exception e)
			{
				DebugUtilities.WriteLine(" aaaa  ", e);
			}
			return false;
		}

		private static void GetSpaceSprinklerSystemClassifications(Dictionary<int, Dictionary<int, List<Element>>> spatialCategoryElements, Dictionary<int, SpatialElement> spatialElementsDictionary, Dictionary<int, HashSet<string>> sprinklerSystemClasificationDictionary, List<int> categoryIdSprinkler)
		{
			foreach (var pair in spatialCategoryElements)
			{
				// A space gets an entry as soon as any sprinkler-category element is found, even
				// if no classification is collected. Connected elements in such a space are then
				// all rejected.
				var elementsInSpace = SpatialElementUtilities.GetAllElementsInSpatialElements(spatialElementsDictionary[pair.Key], categoryIdSprinkler, false);
				if (elementsInSpace != null && elementsInSpace.Count > 0)
				{
					if (!sprinklerSystemClasificationDictionary.ContainsKey(pair.Key))
					{
						sprinklerSystemClasificationDictionary.Add(pair.Key, new HashSet<string>());
					}
					foreach (var elementInSpace in elementsInSpace)
					{
						// Only family instances with a non-empty classification contribute, and
						// the set keeps each classification string once.
						if (elementInSpace != null && elementInSpace is FamilyInstance)
						{
							var systemClassificationInSpace = elementInSpace.get_Parameter(BuiltInParameter.RBS_SYSTEM_CLASSIFICATION_PARAM);
							if (systemClassificationInSpace != null)
							{
								var classificationString = systemClassificationInSpace.AsString();
								if (!string.IsNullOrEmpty(classificationString) &&
								    !sprinklerSystemClasificationDictionary[pair.Key].Contains(classificationString))
								{
									sprinklerSystemClasificationDictionary[pair.Key].Add(classificationString);
								}
							}
						}
					}
				}
			}
		}
	}
}
