/*
 * Searches a set of element ids for element types whose family name or type name meets one text
 * condition chosen in the search UI. The constructor takes the candidate ids, the request settings
 * (mode, text, condition) and the document. Search resolves each id to an element, keeps only
 * ElementType instances and tests the chosen name with CompareType. CompareType picks a comparison
 * by matching the condition against localized display strings. Matches go into one of two result
 * sets, and Search returns whichever is non-empty, or null.
 */
using System;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using Autodesk.Revit.UI;
using System.Linq;
using System.Globalization;
using Ac.Mui;
using PelreLia.Revit.BID.ExtentionsLC.Common;

namespace PelreLia.Revit.BID.ExtentionsLC.Forms
{
    public class MElementTypeSearchManager
    {
        HashSet<ElementId> Families { get; set; }
        MSearchRequestManager SearchSettings { get; set; }
        /// <summary>
        /// FoundFamilies and FoundTypes are created once in the constructor and never cleared, so
        /// calling Search again on the same instance adds to the earlier results.
        /// </summary>
        HashSet<ElementId> FoundFamilies { get; set; }
        HashSet<ElementId> FoundTypes { get; set; }

        ExternalCommandData _commandData;
        Document doc;

        public MElementTypeSearchManager(HashSet<ElementId> families, MSearchRequestManager searchSettings, ExternalCommandData commandData, Document document)
        {
            this.FoundFamilies = new HashSet<ElementId>();
            this.FoundTypes = new HashSet<ElementId>();
            Families = families;
            SearchSettings = searchSettings;
            _commandData = commandData;
            doc = document;
        }

        public HashSet<ElementId> Search()
        {
            var count = this.Families.Count;

            var tttt = Localization.GetString("comboBoxItemSearchControlSearchFamilyName");

            // Null ids in Families are skipped without error.
            foreach (ElementId element in Families)
            {
                if (element != null)
                {
                    // The mode is chosen by comparing SearchType with localized display text, so
                    // it must hold the exact string from the current language's resources; any
                    // other value matches neither branch and nothing is found.
                    if (SearchSettings.SearchType == Localization.GetString("comboBoxItemSearchControlSearchFamilyName"))
                    {
                        var filterElement = ElementInfoCS.GetElement(doc, element);
                        // Ids that resolve to null or to an element that is not an ElementType are
                        // ignored in both modes.
                        if (filterElement != null && filterElement is ElementType)
                        {
                            var s = filterElement as ElementType;
                            // This branch compares the ElementType's FamilyName; the type-name
                            // branch below compares its own Name.
                            if (CompareType(SearchSettings.SearchText, s.FamilyName, false, SearchSettings.SearchCondition))
                            {
                                FoundFamilies.Add(element);
                            }
                        }
                    }
                    else if (SearchSettings.SearchType == Localization.GetString("comboBoxItemSearchControlSearchFamilyTypeName"))
                    {
                        var filterElement = ElementInfoCS.GetElement(doc, element);
                        if (filterElement != null && filterElement is ElementType)
                        {
                            var s = filterElement as ElementType;
                            if (CompareType(SearchSettings.SearchText, s.Name, false, SearchSettings.SearchCondition))
                            {
                                FoundTypes.Add(s.Id);
                            }
                        }
                    }
                }
            }

            // Only one mode branch runs in a call, so normally only one set gets entries; family
            // matches win if both have some, and an empty search returns null rather than an empty
            // set, which callers must check.
            if (FoundFamilies.Count > 0)
            {
                return FoundFamilies;
            }
            else if (FoundTypes.Count > 0)
            {
                return FoundTypes;
            }
            else
                return null;
        }

        /// <summary>
        /// Returns whether fromS meets condition against searchS; with isDouble false, as Search
        /// passes it, the strings are compared as text. Condition is again matched against
        /// localized strings, and an unrecognized condition leaves the result false.
        /// </summary>
        private bool CompareType(string searchS, string fromS, bool isDouble, string condition)
        {
            bool FindSuccess = false;
            double d_searchS = 0;
            bool isTryParseSearch = false;
            double d_fromS = 0;
            if (isDouble)
            {
                if (searchS.Contains('.'))
                {
                    searchS.Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                }
                else if (searchS.Contains(","))
                {
                    searchS.Replace(",", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                }
                if (fromS.Contains('.'))
                {
                    fromS.Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                }
                else
                {
                    fromS.Replace(",", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                }
            }

            if (isDouble)
            {

                if (Double.TryParse(searchS, out d_searchS)) isTryParseSearch = true;
                if (Double.TryParse(fromS, out d_fromS) && isTryParseSearch) isTryParseSearch = true;
            }

            // Each condition is tested in its own if, not else-if; since condition equals at most
            // one distinct localized string, at most one test sets FindSuccess.
            if (condition == Localization.GetString("comboBoxItemSearchEquals"))
            {
                if (!isDouble)
                {
                    // Text equality is exact and case-sensitive, so "Door" does not equal "door".
                    if (fromS == searchS)
                    {
                        FindSuccess = true;
                    }
                }
                else
                {
                    // Numeric equality allows a difference up to 0.001, so 2.0 and 2.0008 match
                    // but 2.0 and 2.002 do not.
                    if (Math.Abs(d_fromS - d_searchS) <= 0.001)
                    {
                        FindSuccess = true;
                    }
                }
            }
            if (condition == Localization.GetString("comboBoxItemSearchDoesNotEqual"))
            {
                if (!isDouble)
                {
                    if (fromS != searchS)
                    {
                        FindSuccess = true;
                    }
                }
                else
                {
                    // Numeric inequality, unlike equality, has no tolerance, so 2.0 and 2.0008
                    // count as not equal.
                    if (d_fromS != d_searchS)
                    {
                        FindSuccess = true;
                    }
                }
            }
            if (condition == Localization.GetString("comboBoxItemSearchContains"))
            {
                if (!isDouble)
                {
                    // Contains, BeginsWith and EndsWith lower-case both strings with the current
                    // culture, so they ignore case: "Door - Single" contains "door" and begins
                    // with "DOOR". An empty search text matches every name.
                    if (fromS.ToLower().Contains(searchS.ToLower()))
                    {
                        FindSuccess = true;
                    }
                }
            }
            if (condition == Localization.GetString("comboBoxItemSearchDoesNotContain"))
            {
                if (!isDouble)
                {
                    // The negated conditions simply invert their positive forms, so an empty
                    // search text makes each of them false for every name.
                    if (!fromS.ToLower().Contains(searchS.ToLower()))
                    {
                        FindSuccess = true;
                    }
                }
            }
            if (condition == Localization.GetString("comboBoxItemSearchBeginsWith"))
            {
                if (!isDouble)
                {
                    if (fromS.ToLower().StartsWith(searchS.ToLower()))
                    {
                        FindSuccess = true;
                    }
                }
            }

            if (condition == Localization.GetString("comboBoxItemSearchDoesNotBeginWith"))
            {
                if (!isDouble)
                {
                    // The numeric path sets no result for the text-pattern conditions, so with
                    // isDouble true they always return false.
                    if (!fromS.ToLower().StartsWith(searchS.ToLower()))
                    {
                        FindSuccess = true;
                    }
                }
            }
            if (condition == Localization.GetString("comboBoxItemSearchEndsWith"))
            {
                if (!isDouble)
                {
                    if (fromS.ToLower().EndsWith(searchS.ToLower()))
                    {
                        FindSuccess = true;
                    }
                }
            }
            if (condition == Localization.GetString("comboBoxItemSearchDoesNotEndWith"))
            {
                if (!isDouble)
                {
                    if (!fromS.ToLower().EndsWith(searchS.ToLower()))
                    {
                        FindSuccess = true;
                    }
                }
            }
            return FindSuccess;
        }
    }
}
