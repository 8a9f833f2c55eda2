/*
 * Sums the HOST_VOLUME_COMPUTED parameter over family instances, including every level of nested
 * sub-components. Each public entry point reads the element's own value and then calls
 * CalculateStudVolumeSubComponents, which recurses through SubComponents. For example, a stud of
 * 0.5 with one nested part of 0.2 that holds a part of 0.1 gives 0.8.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Plumbing;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using System.Collections.Generic;

namespace PelreLia.Revit.BID.ExtentionsLC.Utilities
{
    public static class VolumeUtilities
    {

        /// <summary>
        /// Null entries are skipped. Any exception is swallowed, and the total accumulated up to
        /// that element is returned.
        /// </summary>
        public static double CalculateElementsVolume(List<FamilyInstance> elements)
        {
            double volume = 0;
            try
            {
                foreach (FamilyInstance element in elements)
                {
                    if (element != null)
                    {
                        double studVolume = ElementInfoCS.GetParameterValueAsDoubleNotNullable(element, BuiltInParameter.HOST_VOLUME_COMPUTED);
                        volume += studVolume;
                        if (element.SubComponents != null)
                        {
                            volume += CalculateStudVolumeSubComponents(element.SubComponents);
                        }
                    }
                }
            }
            catch
            {

            }
            return volume;
        }

        /// <summary>
        /// Accepts any Element, but only FamilyInstances are walked into for sub-components. On an
        /// exception the partial total is returned.
        /// </summary>
        public static double CalculateElementsVolume(List<Element> elements)
        {
            double volume = 0;
            try
            {
                foreach (Element element in elements)
                {
                        double studVolume = ElementInfoCS.GetParameterValueAsDoubleNotNullable(element, BuiltInParameter.HOST_VOLUME_COMPUTED);
                        volume += studVolume;
                        if (element is FamilyInstance)
                        {
                            FamilyInstance fi = element as FamilyInstance;
                            if (fi.SubComponents != null)
                            {
                                volume += CalculateStudVolumeSubComponents(fi.SubComponents);
                            }
                        }
                  
                }
            }
            catch
            {

            }
            return volume;
        }
        /// <summary>
        /// A null stud gives 0.
        /// </summary>
        public static double CalculateStudVolume(FamilyInstance stud)
        {
            double volume = 0;
            if (stud != null)
            {
                volume = ElementInfoCS.GetParameterValueAsDoubleNotNullable(stud, BuiltInParameter.HOST_VOLUME_COMPUTED);
                if (stud.SubComponents != null)
                {
                    volume += CalculateStudVolumeSubComponents(stud.SubComponents);
                }
            }
            return volume;
        }

        /// <summary>
        /// Each member of the set is cast to FamilyInstance. Recursion continues until a component
        /// has no SubComponents. A null set gives 0.
        /// </summary>
        public static double CalculateStudVolumeSubComponents(ElementSet subComponents)
        {
            double volume = 0;
            if (subComponents != null)
            {
                foreach (FamilyInstance subStud in subComponents)
                {
                    double studVolume = ElementInfoCS.GetParameterValueAsDoubleNotNullable(subStud, BuiltInParameter.HOST_VOLUME_COMPUTED);
                    volume += studVolume;
                    if (subStud.SubComponents != null)
                    {
                        volume += CalculateStudVolumeSubComponents(subStud.SubComponents);
                    }
                }
            }
            return volume;
        }
    }
}
