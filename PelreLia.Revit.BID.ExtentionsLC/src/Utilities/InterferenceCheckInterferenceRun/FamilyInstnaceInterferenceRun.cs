using System.Collections.Generic;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsLC.Common.InterferenceCheck.WithTable;

namespace PelreLia.Revit.BID.ExtentionsLC.Utilities.InterferenceCheckInterferenceRun
{
    /// <summary>
    /// The default interference run: any family instance is checked with the solids of its own
    /// geometry against the elements of its space (its host and itself excluded). No cylinder is
    /// built, so the default radius of the sprinkler variant is not used.
    /// </summary>
    public class FamilyInstnaceInterferenceRun : I_InterferenceRun
    {
        private readonly SprinklerInterferenceRun _solidsRun = new SprinklerInterferenceRun();

        public void RunInterferenceCheckForSelectedSprinkler(Element element, ref List<Element> intersectingElements,
                                                             double defaultRadius,
                                                             Dictionary<int, int> elementSpaceDictionary,
                                                             Dictionary<int, List<ElementId>> spaceElementsDictionary)
        {
            _solidsRun.RunInterferenceCheckForElement(element, ref intersectingElements, elementSpaceDictionary, spaceElementsDictionary);
        }

        public void RunInterferenceCheckForElement(Element element, ref List<Element> intersectingElements,
                                                   Dictionary<int, int> elementSpaceDictionary,
                                                   Dictionary<int, List<ElementId>> spaceElementsDictionary)
        {
            _solidsRun.RunInterferenceCheckForElement(element, ref intersectingElements, elementSpaceDictionary, spaceElementsDictionary);
        }
    }
}
