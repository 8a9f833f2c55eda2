/*
 * Filters a set of family element ids by name, matching either the family names or the names of
 * each family's types. The choice of names and the comparison come from a request whose values are
 * compared against localized display strings. Search resolves each id through ElementInfoCS, tests
 * names with CompareType and collects hits in two instance sets. It returns whichever set is
 * non-empty, families first, or null when nothing matched.
 */
using System;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Autodesk.Revit.UI;
using Ac.Mui;
using Application = Autodesk.Revit.ApplicationServices.Application;

namespace PelreLia.Revit.BID.ExtentionsLC.Forms
{
	public class MSearchManager
	{
		HashSet<ElementId> Families { get; set; }
		MSearchRequestManager SearchSettings { get; set; }
		/// <summary>
		/// Search does not clear these sets, so a second call on the same instance adds to the
		/// earlier hits.
		/// </summary>
		private HashSet<ElementId> FoundFamilies { get; set; }
		private HashSet<ElementId> FoundTypes { get; set; }
		private ExternalCommandData _commandData;
		private Document doc;

		public MSearchManager(HashSet<ElementId> families, MSearchRequestManager searchSettings, ExternalCommandData commandData, Document document)
		{

			FoundFamilies = new HashSet<ElementId>();
			FoundTypes = new HashSet<ElementId>();

			Families = families;
			SearchSettings = searchSettings;

			_commandData = commandData;
			doc = document;
		}

		public HashSet<ElementId> Search()
		{
			var f1 = Families.Count;
			string searchFamilyName = Localization.GetString("comboBoxItemSearchControlSearchFamilyName");
			
			foreach (var familyId in Families)
			{
				if (familyId != null)
				{
					// SearchType must equal the localized display text exactly; any other value
					// matches neither branch, and Search then returns null.
					if (SearchSettings.SearchType == Localization.GetString("comboBoxItemSearchControlSearchFamilyName"))
					{
						var elem = ElementInfoCS.GetElement(doc, familyId);

						// Ids that resolve to anything other than a Family are skipped.
						if (elem != null && elem is Family)
						{
							var family = elem as Family;

							if (CompareType(SearchSettings.SearchText, family.Name, false, SearchSettings.SearchCondition))
							{
								FoundFamilies.Add(familyId);
							}
						}
					}

					else if (SearchSettings.SearchType == Localization.GetString("comboBoxItemSearchControlSearchFamilyTypeName"))
					{
						var elem = ElementInfoCS.GetElement(doc, familyId);

						if (elem != null && elem is Family)
						{
							var family = elem as Family;

							// In type mode the returned ids are those of the matching
							// FamilySymbols, not of their families.
							foreach (FamilySymbol familySymbol in family.Symbols)
							{
								if (CompareType(SearchSettings.SearchText, familySymbol.Name, false, SearchSettings.SearchCondition))
								{
									FoundTypes.Add(familySymbol.Id);
								}
							}
						}

					}
				}
			}

			// A request selects one mode, so on a fresh instance at most one set is filled;
			// callers must handle null when no name matched.
			if (FoundFamilies.Count > 0)
			{
				return FoundFamilies;
			}
			else if (FoundTypes.Count > 0)
			{
				return FoundTypes;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Returns true when fromS satisfies the condition against searchS; the condition is one of
		/// the localized display strings, and an unrecognized one yields false. Search passes
		/// isDouble false, so names are compared as strings.
		/// </summary>
		private Boolean CompareType(string searchS, string fromS, bool isDouble, string condition)
		{
			bool isCorrect = false;
			double searchVar = 0d;
			bool searchNummber = false;

			double fromVar = 0d;

			if (isDouble)
			{
				if (searchS.Contains("."))
				{
					searchS.Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
				}
				else if (searchS.Contains(","))
				{
					searchS.Replace(",", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
				}

				if (fromS.Contains("."))
				{
					fromS.Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
				}
				else
				{
					fromS.Replace(",", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
				}
			}

			if (isDouble)
			{
				if (double.TryParse(searchS, out searchVar))
				{
					searchNummber = true;
				}
				if (double.TryParse(fromS, out fromVar) && searchNummber)
				{
					searchNummber = true;
				}
			}

			//Equals All.
			if (condition == Localization.GetString("comboBoxItemSearchEquals"))
			{
				// Equals is case-sensitive: searching "door" does not match "Door", while the
				// Contains branch below lowercases both and would match.
				if (!isDouble)
				{
					if (fromS == searchS)
					{
						isCorrect = true;
					}
				}
				else
				{
					// Numeric equality allows a difference of up to 0.001, so 2.0004 counts as
					// equal to 2.
					if (Math.Abs(fromVar - searchVar) <= 0.001)
					{
						isCorrect = true;
					}
				}
			}

			//Does not equal All.
			if (condition == Localization.GetString("comboBoxItemSearchDoesNotEqual"))
			{
				if (!isDouble)
				{
					if (fromS != searchS)
					{
						isCorrect = true;
					}
				}
				else
				{
					if (fromVar != searchVar)
					{
						isCorrect = true;
					}
				}
			}

			// Contains.
			if (condition == Localization.GetString("comboBoxItemSearchContains"))
			{
				if (!isDouble)
				{
					// Lowercasing uses the current culture. An empty search text is contained in
					// every name, so Contains matches every name and Does not contain matches
					// none.
					if (fromS.ToLower().Contains(searchS.ToLower()))
					{
						isCorrect = true;
					}
				}
			}

			//Does not contain.
			if (condition == Localization.GetString("comboBoxItemSearchDoesNotContain"))
			{
				if (!isDouble)
				{
					if (!fromS.ToLower().Contains(searchS.ToLower()))
					{
						isCorrect = true;
					}
				}
			}

			//Begins with.
			if (condition == Localization.GetString("comboBoxItemSearchBeginsWith"))
			{
				if (!isDouble)
				{
					if (fromS.ToLower().StartsWith(searchS.ToLower()))
					{
						isCorrect = true;
					}
				}
			}

			//Does not begin with.
			if (condition == Localization.GetString("comboBoxItemSearchDoesNotBeginWith"))
			{
				if (!isDouble)
				{
					if (!fromS.ToLower().StartsWith(searchS.ToLower()))
					{
						isCorrect = true;
					}
				}
			}

			//Ends with.
			if (condition == Localization.GetString("comboBoxItemSearchEndsWith"))
			{
				if (!isDouble)
				{
					if (fromS.ToLower().EndsWith(searchS.ToLower()))
					{
						isCorrect = true;
					}
				}
			}

			//Does not end with.
			if (condition == Localization.GetString("comboBoxItemSearchDoesNotEndWith"))
			{
				if (!isDouble)
				{
					if (!fromS.ToLower().EndsWith(searchS.ToLower()))
					{
						isCorrect = true;
					}
				}
			}
			return isCorrect;
		}
	}
}
