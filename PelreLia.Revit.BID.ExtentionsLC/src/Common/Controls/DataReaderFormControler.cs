/*
 * Builds the element filter for the data reader form from a list of field names and loads the
 * saved selection for it, or creates and saves a default selection when none can be read. The two
 * settings that shape both results are the field count held back from the filter and the flag that
 * turns that limit on. With no field names, the filter falls back to a single type column.
 */
using System.Collections.Generic;

using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataReader;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataSerializations;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
    class DataReaderFormControler : BidBrowserControler
    {
        /// <summary>
        /// Field names that become filter fields. When null or empty, GetFilter uses the single
        /// type column instead.
        /// </summary>
        private List<string> _controlerFields;
        /// <summary>
        /// Number of trailing entries in _controlerFields to leave out. Zero or negative means
        /// nothing is left out.
        /// </summary>
        private int _fieldsNumberNotInGroup;
        /// <summary>
        /// Only when true does _fieldsNumberNotInGroup limit the fields put into the filter.
        /// </summary>
        public bool InsertToConfigureOnlyYellowFields { get; set; }
        public DataReaderFormControler()
        {

        }

        public DataReaderFormControler(List<string> controlerFields)
        {
            _controlerFields = controlerFields;
        }

        public DataReaderFormControler(List<string> controlerFields, int fieldsNumberNotInGroup)
        {
            _controlerFields = controlerFields;
            _fieldsNumberNotInGroup = fieldsNumberNotInGroup;
        }

        /// <summary>
        /// Both outputs start as null, and any exception is swallowed. If something fails partway,
        /// the caller gets whatever was assigned before the failure.
        /// </summary>
        public override void GetFilter(out ElementFilter filter, out ElementFilterSelected filterSelected)
        {
            filter = null;
            filterSelected = null;
            if ((_controlerFields != null) && (_controlerFields.Count > 0))
            {
                try
                {
                    ElementFilter filter2 = new ElementFilter();
                    filter2.Fields = new List<Field>();
                    filter2.Groups = new List<Group>();
                    filter2.SerializationName = GlobalParametersDataReader.XML_ReadDataConfigureFilter_DataFile;
                    if (!InsertToConfigureOnlyYellowFields)
                    {
                        foreach (string str in _controlerFields)
                        {
                            Field item = new Field();
                            item.Name = str;
                            item.mlCode = str;
                            filter2.Fields.Add(item);
                        }
                    }
                    else if ((_fieldsNumberNotInGroup == 0) || (_fieldsNumberNotInGroup < 0))
                    {
                        foreach (string str2 in _controlerFields)
                        {
                            Field field2 = new Field();
                            field2.Name = str2;
                            field2.mlCode = str2;
                            filter2.Fields.Add(field2);
                        }
                    }
                    else
                    {
                        // With 5 names and 2 held back, indexes 0 to 2 are added. If the count is
                        // larger than the list, Count minus the count is negative and no field is
                        // added.
                        for (int i = 0; i < (_controlerFields.Count - _fieldsNumberNotInGroup); i++)
                        {
                            Field field3 = new Field();
                            field3.Name = _controlerFields[i];
                            field3.mlCode = _controlerFields[i];
                            filter2.Fields.Add(field3);
                        }
                    }
                    // The filter is assigned before the selection is read, because
                    // DeserializeSelected and SerializeSelected are called on this same instance.
                    filter = filter2;
                    try
                    {
                        filterSelected = filter.DeserializeSelected();
                    }
                    catch
                    {
                        filterSelected = null;
                    }
                    // A missing selection and one that threw while being read are handled the same
                    // way. A default selection is built and written back so the next call can read
                    // it.
                    if (filterSelected == null)
                    {
                        filterSelected = new ElementFilterSelected();
                        filterSelected.Fields = new List<string>();
                        filterSelected.Groups = new List<string>();
                        // This default ignores InsertToConfigureOnlyYellowFields. With no positive
                        // count, only the first name is selected; otherwise the same leading names
                        // as the limited filter are selected.
                        if ((_fieldsNumberNotInGroup == 0) || (_fieldsNumberNotInGroup < 0))
                        {
                            filterSelected.Fields.Add(_controlerFields[0]);
                        }
                        else
                        {
                            for (int j = 0; j < (_controlerFields.Count - _fieldsNumberNotInGroup); j++)
                            {
                                filterSelected.Fields.Add(_controlerFields[j]);
                            }
                        }
                        filter.SerializeSelected(filterSelected);
                    }
                }
                catch
                {
                }
                return;
            }
            // Reached only when there are no field names. The filter then holds one field for the
            // type column, under the fixed code "globalCaptionType".
            try
            {
                ElementFilter filter3 = new ElementFilter();
                filter3.Fields = new List<Field>();
                filter3.Groups = new List<Group>();
                filter3.SerializationName = GlobalParametersDataReader.XML_ReadDataConfigureFilter_DataFile;

                Field field = new Field();
                field.Name = DataReaderGlobalParameters.columnName_Type;
                field.mlCode = "globalCaptionType";
                filter3.Fields.Add(field);

                filter = filter3;
                try
                {
                    filterSelected = filter.DeserializeSelected();
                }
                catch
                {
                    filterSelected = null;
                }
                if (filterSelected == null)
                {
                    filterSelected = new ElementFilterSelected();
                    filterSelected.Fields = new List<string>();
                    filterSelected.Groups = new List<string>();

                    filterSelected.Fields.Add(DataReaderGlobalParameters.columnName_Type);
                    filter.SerializeSelected(filterSelected);
                }

            }
            catch
            {
                
            }
        }
    }
}
