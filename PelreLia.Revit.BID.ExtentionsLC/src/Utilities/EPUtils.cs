using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.Utilities
{
    public static class EPUtils
    {
        /// <summary>
        /// The integer ids of the elements, in order; null entries are skipped.
        /// </summary>
        public static List<int> GetElementIds(IEnumerable<Element> elements)
        {
            List<int> ids = new List<int>();
            foreach (Element element in elements)
            {
                if (element != null)
                    ids.Add(element.Id.IntegerValue);
            }
            return ids;
        }
    }
}
