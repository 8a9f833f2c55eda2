/*
 * Reads a data file into a DataTable for the active Revit document. The file path is fixed at
 * construction, either as a library folder plus a file name or as a full path. Init reads the file
 * through DataReaderData and fills the public dataReader and dataTable fields. It returns false
 * after logging any exception, so those fields are reliable only after Init has returned true.
 */
using System;
using System.Data;
using System.Xml.Serialization;
using System.IO;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;

using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataReader
{
    public class TableDataManager
    {

        public DataTable dataTable;
        public DataReaderData dataReader;


        protected ExternalCommandData _commandData;

        protected string _fullFileName;

        public TableDataManager(ExternalCommandData commandData, string libraryLocation, string fileName)
        {
            _commandData = commandData;
            // Path.Combine ignores libraryLocation when fileName is itself a rooted path.
            _fullFileName = System.IO.Path.Combine(libraryLocation, fileName);
        }


        public TableDataManager(ExternalCommandData commandData, string fileNameFull)
        {
            _commandData = commandData;
            _fullFileName = fileNameFull;
        }

        public virtual bool Init()
        {
            try
            {

                dataReader = new DataReaderData(_fullFileName);
                // The conversion uses the active document. If it throws, dataReader is already set
                // while dataTable keeps its earlier value.
                dataTable = dataReader.ToDataTable(_commandData.Application.ActiveUIDocument.Document);

                return true;

            }catch(Exception ex)
            {
                // The exception is swallowed after logging, so callers learn of a failure only
                // from the false return.
                ExtentionsLC.Utilities.DebugUtilities.WriteLine(" aaaaaa  " , ex , this);
            }
            return false;
        }

        public string GetFullFileName()
        {
            return _fullFileName;
        }

    }
}
