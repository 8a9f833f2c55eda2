/*
 * Builds the element table for family symbols by reusing the base ElementsToDataTable build and
 * then appending two more columns. Their names come from FamilySymbolController constants for host
 * type and insert rule. The base class fills the table's contents, and this class only extends the
 * schema.
 */
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;

using PelreLia.Revit.BID.ExtentionsLC.Common;

namespace PelreLia.Revit.BID.ExtentionsLC.InsertElements.ByCategory
{
    public class ElementsToDataTable4Symbols : ElementsToDataTable
    {
        #region ctor
        public ElementsToDataTable4Symbols(bool showProgressBar) : base(showProgressBar) { }
        #endregion ctor

        public override DataTable BuildTable(List<ElementInfoCS> elements, HashSet<string> hiddenColumns, 
            ref Dictionary<string, ParameterInfo> allParameters, ref Dictionary<string, ParameterInfo> commonParameters,
            List<Document> allDocuments, bool addBidGouping, bool temp, ref Dictionary<string, ParameterInfo> groupingFields)
        {
            // The base build runs first with every argument passed through, so the ref
            // dictionaries come back filled exactly as the base leaves them.
            DataTable toReturn = base.BuildTable(elements, hiddenColumns, ref allParameters, ref commonParameters, allDocuments, addBidGouping, temp, ref groupingFields);
            // Added after the rows exist, so these string columns sit last and every existing row
            // holds DBNull in them. A column of the same name already in the table would make Add
            // throw.
            toReturn.Columns.Add(FamilySymbolController.HostType_ParameterName);
            toReturn.Columns.Add(FamilySymbolController.InsertRule_ParameterName);
            return toReturn;
        }
    }
} // end namespace
