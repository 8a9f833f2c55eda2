/*
 * Builds the list of parameters an element-info control shows and the fields it groups by, and
 * keeps both as XML files through ApplicationData. Each constructor that takes file names calls
 * Init, which runs GetFilter once; when no saved parameter list exists, that call writes both
 * files. GetFilter loads the saved parameters or derives defaults from an element list or a
 * DataTable column, then turns each parameter into a Field on a new ElementFilter. The grouping
 * comes from building defaults, from the saved selection, or, failing both, from the default
 * grouping, which is also written out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataSerializations;
using System.Xml.Serialization;
using System.Data;
using ElementFilter = PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataSerializations.ElementFilter;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
    public class ElementInfoControler4SelectedParameters : ElementInfoControler
    {
        /// <summary>
        /// Overwritten by Init; the parameterless constructor keeps this value, and
        /// SerializeSelected depends on that.
        /// </summary>
        public string ParametersFileName = @"_ElementInfoControler4SelectedParameters_SelectedParameters.xml";
        public string FilterSerializationName = @"_ElementInfoControler4SelectedParameters_Grouping.xml";

        /// <summary>
        /// Holds the result of the latest GetFilter call and stays null until that call.
        /// </summary>
        private List<ParameterInfo> _listParameters;
        /// <summary>
        /// When null, the fallback parameters are Category, Family and the type parameter info.
        /// </summary>
        private BuiltInParameter[] _defaultParameters;
        /// <summary>
        /// When null, the grouping defaults to Category, Family and Type; otherwise it uses each
        /// entry's Revit label.
        /// </summary>
        private BuiltInParameter[] _defaultGrouping;
        /// <summary>
        /// Checked before _dataTable, so it wins when both are set.
        /// </summary>
        private List<ElementInfoCS> _allElementsInfo;
        private DataTable _dataTable;
        private string _elementColumnName;

        /// <summary>
        /// Skips Init, so the default file names stay and nothing is read until GetFilter is
        /// called.
        /// </summary>
        public ElementInfoControler4SelectedParameters()
        { }

        /// <summary>
        /// The fields are set before Init because Init reads them through GetFilter.
        /// </summary>
        public ElementInfoControler4SelectedParameters(string ParametersFileName, string GroupingsFileName, BuiltInParameter[] defaultParameters, BuiltInParameter[] defaultGrouping, List<ElementInfoCS> allElements)
        {
            _defaultParameters = defaultParameters;
            _allElementsInfo = allElements;
            _defaultGrouping = defaultGrouping;
            this.Init(ParametersFileName, GroupingsFileName);
        }
        /// <summary>
        /// Each row's cell in elementColumnName is expected to hold a Revit Element.
        /// </summary>
        public ElementInfoControler4SelectedParameters(string ParametersFileName, string GroupingsFileName
            , BuiltInParameter[] defaultParameters, BuiltInParameter[] defaultGrouping
            , DataTable dataTable, string elementColumnName)
        {
            _defaultParameters = defaultParameters;
            _dataTable = dataTable;
            _elementColumnName = elementColumnName;
            _defaultGrouping = defaultGrouping;
            this.Init(ParametersFileName, GroupingsFileName);
        }
        /// <summary>
        /// With no defaults given, both the parameter list and the grouping use their hard-coded
        /// fallbacks.
        /// </summary>
        public ElementInfoControler4SelectedParameters(string ParametersFileName, string GroupingsFileName)
        {
            this.Init(ParametersFileName, GroupingsFileName);
        }
        private void Init(string ParametersFileName, string GroupingsFileName)
        {
            this.ParametersFileName = ParametersFileName;
            this.FilterSerializationName = GroupingsFileName;

            // The out values are discarded; the call runs for its file side effects and to fill
            // _listParameters.
            ElementFilter f;
            ElementFilterSelected fs;
            this.GetFilter(out f, out fs);
        }

        public void GetFilter(out ElementFilter filter, out ElementFilterSelected filterSelected, out List<ParameterInfo> listParameters)
        {
            this.GetFilter(out filter, out filterSelected);
            listParameters = _listParameters;
        }
        /// <summary>
        /// filterSelected starts as null. GetSelectedParameters sets it only when it builds default
        /// parameters, so after that call a null value means the saved parameters were used and the
        /// grouping must be read from its file.
        /// </summary>
        public override void GetFilter(out ElementFilter filter, out ElementFilterSelected filterSelected)
        {
            filter = new ElementFilter();
            filter.Fields = new List<Field>();
            filter.SerializationName = FilterSerializationName;
            filterSelected = null;

            _listParameters = GetSelectedParameters(ref filter, ref filterSelected);
            foreach (ParameterInfo p in _listParameters)
            {
                Field f = new Field();
                f.Name = p.Name;
                f.mlCode = p.mlCode;
                filter.Fields.Add(f);
            }

            if (filterSelected == null)
            {
                filterSelected = filter.DeserializeSelected();
                if (filterSelected == null)
                {
                    // Runs only when the grouping file is missing or unreadable, and writes the
                    // default grouping back.
                    SetDefaultFilterSelected(ref filter, ref filterSelected);
                }
            }
        }

        /// <summary>
        /// Works on a parameterless instance, so it reads and writes the default file names and
        /// uses the hard-coded defaults. The given fields replace any loaded grouping.
        /// </summary>
        public static void SerializeSelected(List<string> groupingFields)
        {
            ElementInfoControler4SelectedParameters eic = new ElementInfoControler4SelectedParameters();
            ElementFilter f = null;
            ElementFilterSelected fs = null;
            eic.GetFilter(out f, out fs);
            if (fs == null)
            {
                fs = new ElementFilterSelected();
            }
            fs.Fields = groupingFields;
            f.SerializeSelected(fs);
        }

        /// <summary>
        /// Removes only the parameter file; the grouping file stays.
        /// </summary>
        public void DeleteFile()
        {
            ApplicationData.DeleteFile(ParametersFileName);
        }

        private List<ParameterInfo> GetSelectedParameters(ref ElementFilter filter, ref ElementFilterSelected filterSelected)
        {
            List<ParameterInfo> selectedParameters;
            // A non-empty saved list wins; an empty list is treated the same as a missing file.
            selectedParameters = (List<ParameterInfo>)ApplicationData.DeserializeXml(typeof(List<ParameterInfo>), ParametersFileName);
            if (selectedParameters != null && selectedParameters.Count > 0)
            {
                return selectedParameters;
            }

            selectedParameters = new List<ParameterInfo>();

            if (_defaultParameters == null)
            {
                selectedParameters.Add(new ParameterInfo("Category", StorageType.String, "globalCaptionCategory"));
                selectedParameters.Add(new ParameterInfo("Family", StorageType.String, "globalCaptionFamily"));
                selectedParameters.Add(GlobalValuesBID.GetTypeParameterInfo());
            }
            else
            {
                if (_allElementsInfo != null)
                {
                    // Takes the first element that has every default parameter. Example: with
                    // defaults [A, B], an element having only A is skipped, and the next one
                    // having both adds two entries and ends the loop. An element that throws is
                    // skipped.
                    foreach (ElementInfoCS eic in _allElementsInfo)
                    {
                        try
                        {
                            List<Parameter> listParameters = new List<Parameter>();
                            foreach (BuiltInParameter p in _defaultParameters)
                            {
                                Parameter p1 = ElementInfoCS.GetParameter(eic.Element, p);
                                if (p1 != null)
                                {
                                    listParameters.Add(p1);
                                }
                            }
                            // The count matches only if no default parameter lookup returned null.
                            if (listParameters.Count == _defaultParameters.Count())
                            {
                                foreach (Parameter p in listParameters)
                                {
                                    selectedParameters.Add(new ParameterInfo(p, true));
                                }
                                break;
                            }
                        }
                        catch
                        { }
                    }
                }
                else if (_dataTable != null && _elementColumnName != null)
                {
                    foreach (DataRow dr in _dataTable.Rows)
                    {
                        try
                        {
                            // The cast gives null for a cell that is not an Element, and a failure
                            // on that row only skips the row.
                            Element e = dr[_elementColumnName] as Element;
                            List<Parameter> listParameters = new List<Parameter>();
                            foreach (BuiltInParameter p in _defaultParameters)
                            {
                                Parameter p1 = ElementInfoCS.GetParameter(e, p);
                                if (p1 != null)
                                {
                                    listParameters.Add(p1);
                                }
                            }
                            if (listParameters.Count == _defaultParameters.Count())
                            {
                                foreach (Parameter p in listParameters)
                                {
                                    selectedParameters.Add(new ParameterInfo(p, true));
                                }
                                break;
                            }
                        }
                        catch
                        { }
                    }
                }
            }

            // Saved even when empty, for example when no element had all defaults; the next load
            // treats the empty file as missing and builds the defaults again.
            SaveSelectedParameters(selectedParameters);
            // Building new parameters always resets the grouping as well, so an older grouping
            // file is overwritten.
            SetDefaultFilterSelected(ref filter, ref filterSelected);
            return selectedParameters;
        }
        private void SaveSelectedParameters(List<ParameterInfo> selectedParameters)
        {
            ApplicationData.SerializeXml(selectedParameters, ParametersFileName);
        }

        private void SetDefaultFilterSelected(ref ElementFilter filter, ref ElementFilterSelected filterSelected)
        {
            filterSelected = new ElementFilterSelected();
            filterSelected.Fields = new List<String>();
            if (_defaultGrouping == null)
            {
                filterSelected.Fields.Add("Category");
                filterSelected.Fields.Add("Family");
                filterSelected.Fields.Add("Type");
            }
            else
            {
                foreach (BuiltInParameter p in _defaultGrouping)
                {
                    // The labels have to match Field names for grouping, which works when
                    // ParameterInfo names come from the same labels.
                    String labelname = LabelUtils.GetLabelFor(p);
                    filterSelected.Fields.Add(labelname);
                }
            }
            // Written at once, so later GetFilter calls read this selection from its file.
            filter.SerializeSelected(filterSelected);
        }
    }
}
