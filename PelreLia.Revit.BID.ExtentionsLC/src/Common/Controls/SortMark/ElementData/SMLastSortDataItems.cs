/*
 * Acts as a serializable list of key/value items that is searched like a dictionary, without
 * enforcing unique keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.ElementData
{
    [Serializable]
    public class SMLastSortDataItems : List<SMLastSortDataItem>
    {
        


        public SMLastSortDataItems()
        { }


        /// <summary>
        /// When several items share the key, the first match wins; it returns null when none match.
        /// </summary>
        public string GetValue(string key)
        {
            return this.Where(i => i.Key == key).Select(i => i.Value).FirstOrDefault();
        } 

        /// <summary>
        /// Counts every match instead of stopping at the first one.
        /// </summary>
        public bool ContainsKey(string key)
        {
            return this.Where(i => i.Key == key).Select(i => i.Value).Count() > 0;
            
        }
    }
}
