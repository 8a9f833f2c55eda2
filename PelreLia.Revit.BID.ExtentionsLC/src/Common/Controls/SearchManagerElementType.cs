/*
 * Filters a set of element ids down to the ElementTypes whose family name or type name meets a
 * text condition chosen in the search settings. The constructor stores the ids and settings and
 * takes the active document from the command data. Search loads each element, picks the name to
 * test from the localized SearchType label, and passes it to CompareType with the localized
 * SearchCondition label. Matches collect in two sets held by the instance.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Ac.Mui;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
    public class SearchManagerElementType
    {
        ExternalCommandData _commandData = null;
        Document doc = null;

        HashSet<ElementId> Families { get; set; }
        SearchRequestManager SearchSettings { get; set; }

        /// <summary>
        /// Filled by Search and never cleared, so repeated Search calls on one instance add to the
        /// earlier results.
        /// </summary>
        HashSet<ElementId> FoundFamilies { get; set; }
        HashSet<ElementId> FoundTypes { get; set; }

        public SearchManagerElementType(HashSet<ElementId> families, SearchRequestManager searchSettings, ExternalCommandData commandData)
        {
            FoundFamilies = new HashSet<ElementId>();
            FoundTypes = new HashSet<ElementId>();

            Families = families;
            SearchSettings = searchSettings;

            _commandData = commandData;
            // The document is fixed at construction, and every id in Families is resolved against
            // it.
            doc = _commandData.Application.ActiveUIDocument.Document;
        }

        /// <summary>
        /// Returns the family-name matches if there are any, else the type-name matches, else null
        /// rather than an empty set. If SearchType matches neither localized label, nothing is
        /// compared and the result is null.
        /// </summary>
        public HashSet<ElementId> Search()
        {
            string strSerachFamilyName = Localization.GetString("comboBoxItemSearchControlSearchFamilyName");

            foreach (ElementId item in Families)
            {
                if (item != null)
                {
                    // The first branch matches on the family name of the ElementType, the second
                    // on the ElementType name; each fills its own result set.
                    if (SearchSettings.SearchType == strSerachFamilyName)
                    {
                        Element elem = ElementInfoCS.GetElement(doc, item);

                        if (elem != null && elem is ElementType)
                        {
                            ElementType familyElem = elem as ElementType;
                            if (CompareType(SearchSettings.SearchText,
                                familyElem.FamilyName, false, SearchSettings.SearchCondition))
                            {
                                FoundFamilies.Add(item);
                            }
                        }
                    }
                    else if (SearchSettings.SearchType == Localization.GetString("comboBoxItemSearchControlSearchFamilyTypeName"))
                    {
                        Element elem = ElementInfoCS.GetElement(doc, item);
                        if (elem != null && elem is ElementType)
                        {
                            ElementType typeElem = elem as ElementType;
                            if (CompareType(SearchSettings.SearchText,
                                typeElem.Name, false, SearchSettings.SearchCondition))
                            {
                                FoundTypes.Add(typeElem.Id);
                            }
                        }
                    }
                }
            }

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
        /// Tests fromS against searchS under one localized condition label. Each label is checked
        /// by its own if, and an unrecognized label leaves the result false. In the shown calls
        /// isDouble is false, so only string tests apply: Equals and DoesNotEqual are exact and
        /// case-sensitive, while the contains, begins-with and ends-with tests lower-case both
        /// sides. For example, "Wall" contains "AL" but does not equal "wall".
        /// </summary>
        bool CompareType(string searchS, string fromS, bool isDouble, string condition)
        {
            bool result = false;
            double searchD = 0;
            bool result2 = false;
            double fromD = 0;

            if (isDouble)
            {
                if (searchS.Contains('.'))
                {
                    searchS.Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                }
                else if (searchS.Contains(','))
                {
                    searchS.Replace(",", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                }

                if (fromS.Contains('.'))
                {
                    fromS.Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                }
                else
                {
                    fromS.Replace(",", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                }
            }

            // A failed parse leaves the value at 0, so on the numeric path two unparsable strings
            // compare as equal numbers.
            if (isDouble)
            {
                if (double.TryParse(searchS, out searchD))
                {
                    result2 = true;
                }

                if (double.TryParse(fromS, out fromD) && result2)
                {
                    result2 = true;
                }
            }

            if (condition == Localization.GetString("comboBoxItemSearchEquals"))
            {
                if (!isDouble)
                {
                    if (fromS == searchS)
                    {
                        result = true;
                    }
                }
                else
                {
                    // Numeric equality allows a tolerance of 0.001, so 2.0005 equals 2.0 but 2.002
                    // does not. The not-equal test below uses exact inequality instead.
                    if (Math.Abs(fromD - searchD) <= 0.001)
                    {
                        result = true;
                    }
                }
            }

            if (condition == Localization.GetString("comboBoxItemSearchDoesNotEqual"))
            {
                if (!isDouble)
                {
                    if (fromS != searchS)
                    {
                        result = true;
                    }
                }
                else
                {
                    if (fromD != searchD)
                    {
                        result = true;
                    }
                }
            }

            if (condition == Localization.GetString("comboBoxItemSearchContains"))
            {
                if (!isDouble && fromS.ToLower().Contains(searchS.ToLower()))
                {
                    result = true;
                }
            }

            if (condition == Localization.GetString("comboBoxItemSearchDoesNotContain"))
            {
                if (!isDouble && !fromS.ToLower().Contains(searchS.ToLower()))
                {
                    result = true;
                }
            }

            if (condition == Localization.GetString("comboBoxItemSearchBeginsWith"))
            {
                if (!isDouble && fromS.ToLower().StartsWith(searchS.ToLower()))
                {
                    result = true;
                }
            }

            if (condition == Localization.GetString("comboBoxItemSearchDoesNotBeginWith"))
            {
                if (!isDouble && !fromS.ToLower().StartsWith(searchS.ToLower()))
                {
                    result = true;
                }
            }

            if (condition == Localization.GetString("comboBoxItemSearchEndsWith"))
            {
                if (!isDouble && fromS.ToLower().EndsWith(searchS.ToLower()))
                {
                    result = true;
                }
            }

            if (condition == Localization.GetString("comboBoxItemSearchDoesNotEndWith"))
            {
                if (!isDouble && !fromS.ToLower().EndsWith(searchS.ToLower()))
                {
                    result = true;
                }
            }

            return result;
        }
    }
}
