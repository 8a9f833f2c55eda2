/*
 * Declares interference checks for one element that gather the intersecting elements into a list
 * passed by ref, using an element-to-space dictionary and a space-to-element-ids dictionary.
 */
namespace PelreLia.Revit.BID.ExtentionsLC.Common.InterferenceCheck.WithTable
{
    using System.Collections.Generic;
    using Autodesk.Revit.DB;

    public interface I_InterferenceRun
    {
        /// <summary>
        /// Sprinkler variant; its signature differs from RunInterferenceCheckForElement only by
        /// defaultRadius.
        /// </summary>
        void RunInterferenceCheckForSelectedSprinkler(Element element, ref List<Element> intersectingElements,
                                                                 double defaultRadius,
                                                                 Dictionary<int, int> elementSpaceDictionary,
                                                                 Dictionary<int, List<ElementId>> spaceElementsDictionary);

        void RunInterferenceCheckForElement(Element element, ref List<Element> intersectingElements,
                                                                 Dictionary<int, int> elementSpaceDictionary,
                                                                 Dictionary<int, List<ElementId>> spaceElementsDictionary);
    }
}
