/*
 * Builds the grouping filter for a quantity analysis from a parameter list kept as XML in
 * application data, and seeds that list with Category, Family and Type when the file gives nothing
 * back. GetFilter loads the list through GetSelectedParameters and turns every parameter except
 * res_Quantity into a Field. It then takes the selected grouping fields from the filter's own
 * saved selection, or creates and saves the Category/Family/Type default. The four-argument
 * GetFilter also returns the list that this call cached in _listParameters. SerializeSelected
 * makes a new controller only to get a filter with its serialization name set, then overwrites
 * that filter's saved selection.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.Creation;


using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;
using PelreLia.Revit.BID.ExtentionsLC.Common.Openings;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataSerializations;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using ElementFilter = PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataSerializations.ElementFilter;

namespace PelreLia.Revit.BID.ExtentionsLC.BID.AnalyzeQuantities
{
    public class ElementInfoControlerAQ1 : ElementInfoControler
    {
        /// <summary>
        /// DeleteFile removes this file, so the next GetFilter call rebuilds and saves the three
        /// default parameters.
        /// </summary>
        public static string ParametersFileName = @"ElementInfoControlerAQ1_SelectedParameters.xml";

        //------- ATTRIBUTES -------
        private List<ParameterInfo> _listParameters;


        //------- METHODS ------------------------------------------------
        #region METHODS

        public void GetFilter(out ElementFilter filter, out ElementFilterSelected filterSelected, out List<ParameterInfo> listParameters)
        {
            // This must run first because it fills _listParameters, which is handed back on the
            // next line.
            GetFilter(out filter, out filterSelected);
            listParameters = _listParameters;
        }

        //-------
        public override void GetFilter(out ElementFilter filter, out ElementFilterSelected filterSelected) 
        {
            filter = new ElementFilter();
            filter.Fields = new List<Field>();
            // This name is separate from ParametersFileName and is set before any serialize or
            // deserialize call on this filter.
            filter.SerializationName = @"_ElementInfoControlerAQ1.xml";
            // Starting from null lets the check below tell whether GetSelectedParameters has
            // already created a default selection.
            filterSelected = null;

            // When the parameter file yields nothing, this also sets filterSelected to the saved
            // Category/Family/Type default, so the deserialize step below is skipped.
            _listParameters = GetSelectedParameters(ref filter, ref filterSelected);

            //===============================================================
            // Grupiranje ...
            foreach (var p in _listParameters)
            {
                bool add = true;

                // res_Quantity stays in _listParameters but gets no Field, so it can never be
                // offered as a grouping field.
                if (p.Name == "res_Quantity")  add = false; // to connect Quantity with material

                if (add)
                {
                    Field field;
                    field = new Field();
                    field.Name = p.Name;
                    field.mlCode = p.mlCode;
                    filter.Fields.Add(field); // returns filter (selected)
                }
            }

            //===============================================================
            // Predefiniranje ...
            if (filterSelected == null)
            {
                // Reuses the selection saved under the filter's serialization name; if it reads
                // back null, the defaults are created and saved.
                filterSelected = filter.DeserializeSelected();
                if (filterSelected == null)
                {
                    SetDefaultFilterSelected(ref filter, ref filterSelected); // ta funkcija filter preko reference ulaznega parameterja
                }
            }
        }

        /// <summary>
        /// Any existing selection object is kept, but its Fields list is replaced as a whole by
        /// groupingFields. On first use, the GetFilter call also creates and saves both default
        /// files.
        /// </summary>
        public static void SerializeSelected(List<string> groupingFields)
        {
            ElementInfoControlerAQ1 elementInfoControler = new ElementInfoControlerAQ1();
            ElementFilter newFilter = null;
            ElementFilterSelected newFilterSelectd = null;
            elementInfoControler.GetFilter(out newFilter, out newFilterSelectd);

            if (newFilterSelectd == null)
            {
                newFilterSelectd = new ElementFilterSelected();
            }

            newFilterSelectd.Fields = groupingFields;
            newFilter.SerializeSelected(newFilterSelectd);
        }


        //-------
        public void DeleteFile()
        {
            // Only the parameter list is deleted; the saved grouping selection stays on disk.
            ApplicationData.DeleteFile(ParametersFileName);
        }

        //-------
        private List<ParameterInfo> GetSelectedParameters(ref ElementFilter filter, ref ElementFilterSelected filterSelected)
        {
            // uzamemo vse ... 
            List<ParameterInfo> selectedParameters = ApplicationData.DeserializeXml(typeof(List<ParameterInfo>), ParametersFileName) as List<ParameterInfo>;
            // A null result, including one from a wrong-type cast, and an empty list both fall
            // through to the defaults below.
            if (selectedParameters != null && selectedParameters.Count > 0)
            {
                return selectedParameters;
            }

            selectedParameters = new List<ParameterInfo>();
            selectedParameters.Add(new ParameterInfo("Category", StorageType.String, "globalCaptionCategory"));
            selectedParameters.Add(new ParameterInfo("Family", StorageType.String, "globalCaptionFamily"));
            selectedParameters.Add(GlobalValuesBID.GetTypeParameterInfo());

            // Saving the defaults means later calls take the early return above instead of
            // rebuilding the list.
            SaveSelectedParameters(selectedParameters);
            SetDefaultFilterSelected(ref filter, ref filterSelected);
            return selectedParameters;
        }

        private void SaveSelectedParameters(List<ParameterInfo> selectedParameters)
        {
            ApplicationData.SerializeXml(selectedParameters, ParametersFileName);
        }

        /// <summary>
        /// Groups by Category, Family and Type in that order and saves the selection at once. For
        /// that reason the filter must already carry its SerializationName.
        /// </summary>
        private void SetDefaultFilterSelected(ref ElementFilter filter, ref ElementFilterSelected filterSelected)
        {
            filterSelected = new ElementFilterSelected();
            filterSelected.Fields = new List<string>();
            filterSelected.Fields.Add("Category");
            filterSelected.Fields.Add("Family");
            filterSelected.Fields.Add("Type");

            filter.SerializeSelected(filterSelected);
        }

        #endregion


    }
}
