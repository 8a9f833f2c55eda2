/*
 * Holds shared string constants for the data reader: two XML data file names, the "other"
 * parameter-type marker, and grid column and header names. The fields are static but not readonly,
 * so any assignment changes them for the whole process.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataReader
{
    public class GlobalParametersDataReader
    {
        public static string XML_ReadDataConfigureFilter_DataFile = "_ReadDataConfigureFilter.xml";
        public static string XML_DataReaderSelectedParameters_DataFile = "DataReaderSelectedParameters.xml";
        public static string parameterTypeOther = "other";

    }
    public class DataReaderGlobalParameters
    {
        public static string columnName_Name = "Name";
        public static string columnName_Type = "Type";
        public static string columnName_Guid = "guid";
        public static string header_ID = "ID";

    }
}
