using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.InterferenceCheck.WithTable
{
    public interface I_InterferenceElementFillManager
    {
        /// <summary>
        /// selectedElements and elementSpaceDictionary are passed by ref and may be replaced. The
        /// two dictionaries before them are passed by value, but they can still be filled in place.
        /// doc defaults to null. searchOnlyForElementsWithSameType asks an implementation to look
        /// only for elements of the selected elements' type.
        /// </summary>
        void FillSpatialElementCategoriesList(Dictionary<int, Dictionary<int, List<Element>>> spatialCategoryElements,
                                                                Dictionary<int, SpatialElement> spatialElementsDictionary,
                                                                ref List<Element> selectedElements,
                                                                ref Dictionary<int, int> elementSpaceDictionary,
                                                                Document doc = null,
                                                                bool searchOnlyForElementsWithSameType = false);
    }
}
