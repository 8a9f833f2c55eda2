/*
 * Carries a saved sort and row-filter setup, made of sort keys plus two key/value filter lists,
 * and tests elements against it. CheckElement passes an element only when every RowFilter key
 * yields a string exactly equal to its value, so an empty RowFilter passes every element; Sort and
 * RowFilterGrid play no part in the test.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Common.Serializations;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataReader;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2.Controllers
{
    public class SortFilterSerialization2
    {
        public List<string> Sort;
        public List<KeyValue> RowFilter;
        public List<KeyValue> RowFilterGrid;

        // FILTER Function to CHECK
        public bool CheckElement(ElementInfoCS elementInfoA) 
        {
            try  
            { 
                // CHECK ROWFILTER
                foreach (KeyValue row in RowFilter)
                {
                    string s = ElementInfoCS.GetValueString(elementInfoA, row.Key);
                    if (s != row.Value) // ENSURE Exactness. s.StartsWith(row.Value) would be the method if startswith was acceptable.
                        return false;
                }
                return true;
            }
            catch (Exception ex1) { DebugUtilities.WriteLine(" aaaa  ", ex1); }
            // Any exception, including one from a null RowFilter, is logged and counts as a failed
            // match.
            return false;
        }

    }
}
