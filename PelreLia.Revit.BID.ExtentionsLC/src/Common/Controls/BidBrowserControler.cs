/*
 * Builds the sort order for a browser grid from the saved field selection. GetFilterSelectedFields
 * gets the filter and its selected fields from the overridable GetFilter. It drops fields that the
 * given table has no column for, writes the pruned selection back through the filter, and returns
 * the remaining fields with a bracketed, comma-separated sort string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Windows.Forms;

using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataSerializations;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
    public class BidBrowserControler
    {
        /// <summary>
        /// The base version returns new, empty filter objects; the method is virtual so a derived
        /// controller can supply others.
        /// </summary>
        public virtual void GetFilter(out  ElementFilter filter, out ElementFilterSelected filterSelected)
        {
            
           filter = new ElementFilter();
           filterSelected = new ElementFilterSelected();

        }

        public string[] GetFilterSelectedFields (out string sortString, DataTable dataTable = null)
        {
            sortString = "";
            try
            {
                ElementFilter filter = null;
                ElementFilterSelected filterSelected = null;
                this.GetFilter(out filter, out filterSelected);
                bool isRecalculate = false;

                bool isRecalculate2;
                // After each removal the enumeration stops and starts again, so the collection is
                // never changed while it is being walked. The loop ends on a pass with no removal,
                // and nothing is removed when no table is given.
                do
                {
                    isRecalculate2 = false;
                    foreach (var field in filterSelected.Fields)
                    {
                        if (dataTable != null)
                        {
                            if (!dataTable.Columns.Contains(field))
                            {
                                filterSelected.Fields.Remove(field);
                                isRecalculate = true;
                                isRecalculate2 = true;
                                break;
                            }
                        }

                    }
                } while (isRecalculate2);

                // The selection is written back only when at least one field was dropped.
                if (isRecalculate)
                {
                    filter.SerializeSelected(filterSelected);
                }

                foreach (var field in filterSelected.Fields)
                {
                    sortString += ", [" + field + "]";
                }
                // Strips the leading ", " so fields a and b give "[a], [b]". With no fields this
                // throws on the empty string, and the catch returns null with sortString left as
                // "".
                sortString = sortString.Substring(2);
                return filterSelected.Fields.ToArray();
            }
            catch { }
            return null;

        }

    }
}
