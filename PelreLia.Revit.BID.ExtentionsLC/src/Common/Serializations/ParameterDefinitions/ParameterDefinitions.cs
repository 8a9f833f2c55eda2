/*
 * Loads a list of parameter definitions from an XML file, found by joining a library folder with a
 * file name, and creates them as shared parameters in the active Revit document. It can also
 * create them from "SP_A_" normative files through an auto-running form, or add a single parameter
 * and fill in a default value. It can report which definitions are not bound, or lack some of
 * their categories, in the document's parameter bindings. The paths, shared parameter file, group
 * and document are private state. They are set by InitFolders and InitCommandData, and
 * CreateParameter, CheckParameters and the XML loading depend on that state being set first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataReader;
using static PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataReaderData;
using PelreLia.Revit.BID.ExtentionsLC.Common.Normatives;
using PelreLia.Revit.BID.ExtentionsLC.Export;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using Microsoft.VisualBasic;
using Ac.Mui;
using Ac.Gui.Forms;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Serializations.ParameterDefinitions
{
    public class ParameterDefinitions
    {
        /// <summary>
        /// Definitions read from the XML file. ToDataTable, GetParameter and Export2Excel loop over
        /// it directly; CheckParameters first tests it for null.
        /// </summary>
        public List<ParameterDefinition> Parameters;

        /// <summary>
        /// File name of the XML definitions file; it is joined with _libraryLocation to form
        /// _normativePath.
        /// </summary>
        private string _builtInParametersFileName;
        /// <summary>
        /// Shared parameter file handed to SharedParameters.CreateSharedParametersNew whenever
        /// parameters are created.
        /// </summary>
        private string _fileName;
        private string _libraryLocation;
        /// <summary>
        /// Full path of the XML definitions file. It is set only when both the library folder and
        /// the file name are non-empty; otherwise it stays null and DeserializeXml is given a null
        /// path.
        /// </summary>
        private string _normativePath;
        private ExternalCommandData _commandData;
        /// <summary>
        /// Target document for creation, element collection and binding checks. Only
        /// InitCommandData and CreateParameters4BuildingEnergy assign it.
        /// </summary>
        private Autodesk.Revit.DB.Document _document;
        /// <summary>
        /// Group inside the shared parameter file that receives new definitions. Only the
        /// four-string constructor replaces "Default".
        /// </summary>
        private string _parametersGroup = "Default";

        public ParameterDefinitions()
        {
        }

        public ParameterDefinitions(string libraryLocation, string builtInParametersFileName,
            string sharedParametersFileName, string parametersGroup)
        {
            InitFolders(libraryLocation, builtInParametersFileName, sharedParametersFileName);
            _parametersGroup = parametersGroup;
        }

        /// <summary>
        /// Chains to the folder constructor with the "Default" group, then takes the document from
        /// the active UI document, so it needs a project open in the UI.
        /// </summary>
        public ParameterDefinitions(ExternalCommandData commandData, string libraryLocation,
            string builtInParametersFileName, string sharedParametersFileName)
            : this(libraryLocation, builtInParametersFileName, sharedParametersFileName, "Default")
        {
            InitCommandData(commandData);
        }

        private void InitCommandData(ExternalCommandData commandData)
        {
            _commandData = commandData;
            // Every later call that uses _document works on whichever document was active at this
            // moment, until another InitCommandData call changes it.
            _document = _commandData.Application.ActiveUIDocument.Document;
        }

        private void InitFolders(string libraryLocation, string builtInParametersFileName, string sharedParametersFileName
            )
        {
            _builtInParametersFileName = builtInParametersFileName;
            _fileName = sharedParametersFileName;
            _libraryLocation = libraryLocation;
            // Both parts are needed, because Path.Combine of an empty folder would give just the
            // bare file name.
            if (!string.IsNullOrEmpty(_libraryLocation) && !string.IsNullOrEmpty(_builtInParametersFileName))
            {
                _normativePath = global::System.IO.Path.Combine(_libraryLocation, _builtInParametersFileName);
            }
        }

        /// <summary>
        /// Reads the definitions, then returns a ready-to-use instance, or null when reading fails.
        /// </summary>
        public static ParameterDefinitions DeserializeXml(ExternalCommandData commandData, string libraryLocation,
            string builtInParametersFileName, string sharedParametersFileName)
        {
            ParameterDefinitions parameterDefinitions = new ParameterDefinitions(commandData, libraryLocation,
                builtInParametersFileName, sharedParametersFileName);
            parameterDefinitions.InitFolders(libraryLocation, builtInParametersFileName, sharedParametersFileName);
            parameterDefinitions.InitCommandData(commandData);
            // The instance returned here comes from the serializer, not from the constructor, so
            // it does not carry the loader's paths or document.
            ParameterDefinitions ret = parameterDefinitions.DeserializeXml();
            if (ret == null)
            {
                return null;
            }

            // Gives the deserialized instance the same paths and document as the loader, so
            // CheckParameters and CreateParameter work on it.
            ret.InitFolders(libraryLocation, builtInParametersFileName, sharedParametersFileName);
            ret.InitCommandData(commandData);
            return ret;
        }

        #region "создание параметров из файлов"

        /// <summary>
        /// Runs three steps in order: all definitions from the XML, then every "SP_A_" text file
        /// with its elements preloaded, then one temperature parameter on MEP spaces. _document is
        /// refreshed first, so every step targets the active document.
        /// </summary>
        public void CreateParameters4BuildingEnergy(ExternalCommandData commandData)
        {
            _document = commandData.Application.ActiveUIDocument.Document;
            CreateParametersFromXml(commandData);
            CreateParametersFromTxt(commandData, initElements: true);
            // The default is 0 °C, converted into Revit's internal temperature units before it is
            // stored.
            var DefaultTemp = MyUnit.CovertToAPI(0, DisplayUnitType.DUT_CELSIUS);
            CreateParametersSpecial(BuiltInCategory.OST_MEPSpaces, EnergyParametersConstants.Teta_it_ParameterName,
                ParameterType.HVACTemperature, (BuiltInParameterGroup)(-5000129), DefaultTemp, regenerate: false);
        }

        /// <summary>
        /// Makes sure every element of the category has the parameter, and writes value only where
        /// the parameter has no value yet, so existing values are kept. The parameter is created at
        /// most once per call.
        /// </summary>
        public void CreateParametersSpecial(BuiltInCategory category, string parameterName, ParameterType pt,
            BuiltInParameterGroup pg, object value, bool regenerate = false)
        {
            List<Element> elements = FilteredElementCollectorUtilities.GetElementsOfCategory(_document, category);
            if (elements == null)
            {
            }
            else
            {
                if (elements.Count == 0)
                {
                }
                else
                {
                    // Records that creation has already been attempted, so the while loop below
                    // runs at most twice for one element and never creates the parameter twice.
                    bool shpCreated = false;
                    foreach (Element oElement in elements)
                    {
                        Parameter oParameter;
                        // Example with three spaces and no parameter: the first space reads null,
                        // so the parameter is created and the document regenerated, then the
                        // second read finds it. The two later spaces find it on the first read.
                        while (true)
                        {
                            oParameter = ElementInfoCS.GetParameter(oElement, parameterName);
                            if (shpCreated || oParameter != null) break;
                            CreateParameter(parameterName, category, pt, pg);
                            DocumentManager.RegenerateDocument(_document);
                            shpCreated = true;
                        }

                        // A parameter still missing after the creation attempt stops the whole
                        // element loop, so no further elements get a value.
                        if (oParameter == null)
                        {
                            break;
                        }

                        if (!oParameter.HasValue)
                        {
                            ElementInfoCS.SetParameterValue(oParameter, value);
                        }
                    }

                    // Regeneration here is optional because creation already regenerated the
                    // document. Values written by SetParameterValue are only regenerated when the
                    // caller asks.
                    if (regenerate)
                    {
                        DocumentManager.RegenerateDocument(_document);
                    }
                }
            }
        }

        /// <summary>
        /// Creates one shared parameter bound to a single category. It goes into the shared
        /// parameter file _fileName under _parametersGroup, and the document is regenerated
        /// afterwards.
        /// </summary>
        public void CreateParameter(string name, BuiltInCategory cat, ParameterType parameterType,
            BuiltInParameterGroup builtInParameterGroup)
        {
            Categories doccats = _document.Settings.Categories;
            // The creation helper takes a dictionary keyed by parameter name, so a single
            // definition is wrapped in a one-entry dictionary.
            Dictionary<string, SharedParameters.Definition> parameterName =
                new Dictionary<string, SharedParameters.Definition>();
            CategorySet catset = _document.Application.Create.NewCategorySet();
            catset.Insert(doccats.get_Item(cat));
            var parameterDefinition = new SharedParameters.Definition(name, parameterType, catset, builtInParameterGroup);
            parameterName.Add(parameterDefinition.Name, parameterDefinition);
            SharedParameters.CreateSharedParametersNew(_document, _fileName, _parametersGroup, parameterName, false, true,
                false);
            Utilities.Utilities.RegenerateDocument(_document);
        }

        #endregion

        private void ProceedDebugInfo()
        {
            ParameterDefinitions oParameterDefinitions = DeserializeXml();
            List<string> debugInfo = AppDomain.CurrentDomain.GetData("vzDebug") as List<string>;
            foreach (string vzDebug in debugInfo)
            {
                foreach (ParameterDefinition oParameterDefinition in oParameterDefinitions.Parameters)
                {
                    if (oParameterDefinition.Name == vzDebug)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes _document and _commandData from the command data before delegating to the
        /// UIDocument overload.
        /// </summary>
        public void CreateParametersFromXml(ExternalCommandData commandData)
        {
            InitCommandData(commandData);
            CreateParametersFromXml(commandData.Application.ActiveUIDocument);
        }

        /// <summary>
        /// Processes each "SP_A_" normative file under the library folder through an auto-running
        /// parameter creator form, advancing the progress bar once per file.
        /// </summary>
        public void CreateParametersFromTxt(ExternalCommandData commandData, bool initElements)
        {
            ProgressUtilities.Show(Localization.GetString("globalCaptionProceedingData"));
            try
            {
                InitCommandData(commandData);
                NormativeData normativeData = new NormativeData(_commandData, _libraryLocation, null);
                // Each returned row describes one file; only its "FullPath" column is used below.
                DataTable normativeFilesDataTable = normativeData.GetNormativeFilesDataTable(_libraryLocation, "SP_A_");
                Progress.ProgressInit(normativeFilesDataTable.Rows.Count);
                foreach (DataRow row in normativeFilesDataTable.Rows)
                {
                    try
                    {
                        Progress.ProgressNext();
                        string filePath = row["FullPath"].ToString();

                        // A file name that FileNameInfoData cannot parse gives null, and that file
                        // is skipped.
                        FileNameInfoData fin = FileNameInfoData.Init(filePath);
                        if (fin == null)
                        {
                            continue;
                        }

                        List<Element> oElements = null;
                        if (initElements)
                        {
                            try
                            {
                                // Project information gets no element list, so the form runs with
                                // its own default elements.
                                if (fin.Category == BuiltInCategory.OST_ProjectInformation)
                                {
                                }
                                else
                                {
                                    FilteredElementCollector collector = new FilteredElementCollector(_document);
                                    oElements = collector.OfCategory(fin.Category).WhereElementIsNotElementType()
                                        .ToList();
                                }
                            }
                            catch
                            {
                            }
                        }

                        // The form is set up to run on its own with its buttons disabled.
                        // ShowDialog blocks until that run finishes, so files are handled one at a
                        // time.
                        GeneralParameterCreatorForm oParameterCreatorForm =
                            new GeneralParameterCreatorForm(commandData, "", true, 0d);

                        oParameterCreatorForm.DisableButtons = true;
                        oParameterCreatorForm.InsertOnlyYellowFieldsToConfigure = true;
                        oParameterCreatorForm.dataReader.UseProjectInfoFilter = true;
                        oParameterCreatorForm.CreateParametersToolTips = true;
                        oParameterCreatorForm.AutoRun = true;
                        if (oElements != null)
                        {
                            oParameterCreatorForm._elementsList = oElements;
                        }

                        oParameterCreatorForm.dataReader.OpenFileFromString(filePath);

                        oParameterCreatorForm.ShowDialog();
                        oParameterCreatorForm.Dispose();
                        oParameterCreatorForm = null;
                        // Regenerating after each file lets the next file see the parameters the
                        // previous one created.
                        Utilities.Utilities.RegenerateDocument(_document);
                        GC.Collect();
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception oEx)
            {
                DebugUtilities.WriteLine(" aaaa  ", oEx);
            }

            // These steps come after the outer catch, so the progress display is closed whether or
            // not an exception was logged.
            Ac.Gui.Forms.Progress.ProgressMargue();
            Ac.Gui.Forms.Progress.Hide();
        }

        /// <summary>
        /// Reads the XML file again instead of using Parameters. All readable definitions are then
        /// created in one call, and the document is regenerated once.
        /// </summary>
        public void CreateParametersFromXml(UIDocument document)
        {
            ParameterDefinitions oParameterDefinitions = DeserializeXml();
            if (oParameterDefinitions == null)
            {
            }
            else
            {
                Categories doccats = document.Document.Settings.Categories;
                Dictionary<string, SharedParameters.Definition> parameterName =
                    new Dictionary<string, SharedParameters.Definition>();
                // A duplicate name makes Dictionary.Add throw. The catch then skips that
                // definition, so the first definition with that name wins; a category the document
                // cannot resolve is skipped the same way.
                foreach (ParameterDefinition oParameterDefinition in oParameterDefinitions.Parameters)
                {
                    try
                    {
                        CategorySet catset = document.Document.Application.Create.NewCategorySet();
                        foreach (Category category in oParameterDefinition.Categories)
                        {
                            catset.Insert(doccats.get_Item(category.Id));
                        }

                        var parameterDefinition = new SharedParameters.Definition(oParameterDefinition.Name,
                            oParameterDefinition.ParameterType, catset, oParameterDefinition.ParameterGroup);
                        parameterName.Add(parameterDefinition.Name, parameterDefinition);
                    }
                    catch (Exception)
                    {
                    }
                }

                // This call happens even when every definition failed, in which case the
                // dictionary is empty.
                SharedParameters.CreateSharedParametersNew(document.Document, _fileName, _parametersGroup,
                    parameterName, false, true, false);
                Utilities.Utilities.RegenerateDocument(document.Document);
            }
        }

        /// <summary>
        /// Builds a two-column sheet in which each parameter name has its own row, followed by one
        /// row per category with an empty name. A parameter with two categories yields three rows:
        /// name, "", "" then "", category1 and "", category2.
        /// </summary>
        private void Export2Excel(ParameterDefinitions oParameterDefinitions)
        {
            DataTable oDataTable = new DataTable();
            oDataTable.Columns.Add("ParamName");
            oDataTable.Columns.Add("Category");
            foreach (ParameterDefinition oParameterDefinition in oParameterDefinitions.Parameters)
            {
                oDataTable.Rows.Add(oParameterDefinition.Name);
                foreach (Category oCategory in oParameterDefinition.Categories)
                {
                    oDataTable.Rows.Add("", oCategory.Id.ToString());
                }
            }

            Excel.ExportToExcel(oDataTable);
        }

        /// <summary>
        /// Writes each definition's Value into every non-type element of every category it lists,
        /// going one category at a time.
        /// </summary>
        private void UpdateParametersValue(Document document, ParameterDefinitions oParameterDefinitions)
        {
            // Distinct categories across all definitions, so each category's elements are
            // collected only once.
            List<BuiltInCategory> lBuiltInCategory =
                (from p in oParameterDefinitions.Parameters from c in p.Categories select c.Id).Distinct().ToList();
            foreach (BuiltInCategory id in lBuiltInCategory)
            {
                FilteredElementCollector oFilteredElementCollector = new FilteredElementCollector(document);
                oFilteredElementCollector.OfCategory(id).WhereElementIsNotElementType();
                // The definitions that include the current category. Each is paired with that
                // category, and only the definition is used below.
                var lResult = (from p in oParameterDefinitions.Parameters
                    from c in p.Categories
                    where c.Id == id
                    select new { p.Name, Parameter = p, Category = c }).ToList();
                foreach (Element oElement in oFilteredElementCollector)
                {
                    foreach (var item in lResult)
                    {
                        try
                        {
                            Parameter oParameter = ElementInfoCS.GetParameter(oElement, item.Parameter.Name);
                            // Integer parameters get the value as is, while doubles are converted
                            // from the definition's display unit into internal units. Other
                            // storage types are left unchanged.
                            switch (oParameter.StorageType)
                            {
                                case StorageType.Integer:
                                    int integerValue = Convert.ToInt32(item.Parameter.Value);
                                    oParameter.Set(integerValue);

                                    break;
                                case StorageType.Double:
                                    double value = Convert.ToDouble(item.Parameter.Value);
                                    double doubleValue = MyUnit.CovertToAPI(value, item.Parameter.ValueDUT);
                                    oParameter.Set(doubleValue);
                                    break;
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads a new instance from _normativePath. Any exception is logged and null is returned,
        /// and callers treat null as nothing to do.
        /// </summary>
        private ParameterDefinitions DeserializeXml()
        {
            try
            {
                ParameterDefinitions parameterDefinitions = new ParameterDefinitions();
                parameterDefinitions =
                    Serializer.DeserializeXml(parameterDefinitions.GetType(), _normativePath) as ParameterDefinitions;
                return parameterDefinitions;
            }
            catch (Exception oEx)
            {
                DebugUtilities.WriteLine(" DeserializeXml()  ", oEx);
            }

            return null;
        }

        /// <summary>
        /// One row per definition. Categories are joined into a string with a trailing semicolon,
        /// so spaces plus rooms gives "OST_MEPSpaces;OST_Rooms;". An exception, for example when
        /// Parameters is null, is logged and null is returned.
        /// </summary>
        public DataTable ToDataTable(bool addParameterDefinitionObject)
        {
            try
            {
                DataTable oDataTable = new DataTable();
                oDataTable.Columns.Add("Name");
                oDataTable.Columns.Add("Categories");
                if (addParameterDefinitionObject)
                {
                    // The optional column keeps the definition object itself, so callers can get
                    // back from a row to its definition.
                    oDataTable.Columns.Add("ParameterDefinition", typeof(ParameterDefinition));
                }

                foreach (ParameterDefinition parameter in Parameters)
                {
                    DataRow dr = oDataTable.NewRow();
                    dr["Name"] = parameter.Name;
                    if (addParameterDefinitionObject)
                    {
                        dr["ParameterDefinition"] = parameter;
                    }

                    string categories = "";
                    foreach (Category category in parameter.Categories)
                    {
                        categories = categories + category.Id + ";";
                    }

                    dr["Categories"] = categories;
                    oDataTable.Rows.Add(dr);
                }

                return oDataTable;
            }
            catch (Exception oEx)
            {
                DebugUtilities.WriteLine(" ToDataTable()  ", oEx);
            }

            return null;
        }

        /// <summary>
        /// Returns true only when every definition is bound in _document with all of its
        /// categories. Otherwise it returns false and notFoundData lists the problems. A null
        /// Parameters also gives false, with an empty table.
        /// </summary>
        public bool CheckParameters(out DataTable notFoundData, ref string message)
        {
            // message is cleared first, so callers only see text set by this run.
            message = null;
            notFoundData = null;
            try
            {
                notFoundData = new DataTable();
                notFoundData.Columns.Add("ParameterDefinition", typeof(ParameterDefinition));
                notFoundData.Columns.Add("Name");
                notFoundData.Columns.Add("Categories");
                notFoundData.Columns.Add("NotFoundType");
                notFoundData.Columns.Add("Comments");
                if (Parameters != null)
                {
                    BindingMap parameterBindings = _document.ParameterBindings;
                    foreach (ParameterDefinition oParameterDefinition in Parameters)
                    {
                        CategorySet categorySet = null;
                        // categorySet receives the categories the existing binding covers, and is
                        // used below to find the categories still missing.
                        Definition sharedParameterSpecific =
                            SharedParameters.GetParametersDefinition(parameterBindings, oParameterDefinition.Name,
                                out categorySet);
                        if (sharedParameterSpecific == null)
                        {
                            string categories2 = "";
                            foreach (Category category in oParameterDefinition.Categories)
                            {
                                categories2 = categories2 + category.Id + ";";
                            }

                            // An unbound definition is listed with all of its categories.
                            AddRow(ref notFoundData, oParameterDefinition, categories2, "0_NotCreated");
                        }
                        else
                        {
                            string categories = "";
                            foreach (Category category in oParameterDefinition.Categories)
                            {
                                if (!HaveCategory(category, categorySet))
                                {
                                    categories = categories + category.Id + ";";
                                }
                            }

                            // A bound definition is listed only when at least one of its
                            // categories is not in the binding, and only those missing categories
                            // are written.
                            if (!string.IsNullOrEmpty(categories))
                            {
                                AddRow(ref notFoundData, oParameterDefinition, categories, "1_HaveNotCategories");
                            }
                        }
                    }

                    // No rows means every definition is fully bound; this is the only path that
                    // returns true.
                    if (notFoundData.Rows.Count == 0)
                    {
                        return true;
                    }

                    DataView dataViewNotCreated =
                        new DataView(notFoundData, "NotFoundType = '0_NotCreated'", "", DataViewRowState.CurrentRows);
                    foreach (DataRowView drv in dataViewNotCreated)
                    {
                        drv["Comments"] = Localization.GetString("messageParameterNotCreated");
                    }

                    DataView dataViewHaveCategories1 = new DataView(notFoundData, "NotFoundType = '1_HaveNotCategories'",
                        "", DataViewRowState.CurrentRows);
                    // Each partially bound definition gets a comment saying whether it is a
                    // project or a shared parameter, or that the check could not be made.
                    foreach (DataRowView drvX in dataViewHaveCategories1)
                    {
                        ParameterDefinition oParameterDefinition = drvX["ParameterDefinition"] as ParameterDefinition;
                        TriState IsProjectParameter =
                            oParameterDefinition.IsProjectParameter(_document, oParameterDefinition.Name);
                        drvX["Comments"] = IsProjectParameter.ToString();
                        if (IsProjectParameter == TriState.True)
                        {
                            drvX["Comments"] = Localization.GetString("globalCaptionProjectParameter");
                        }
                        else if (IsProjectParameter == TriState.False)
                        {
                            drvX["Comments"] = Localization.GetString("globalCaptionSharedParameter");
                        }
                        else
                        {
                            drvX["Comments"] = Localization.GetString("messageCannotCheck");
                        }

                        // message001 is set for a project parameter, but message002 below replaces
                        // it whenever any definition is not created at all.
                        if (IsProjectParameter == TriState.True)
                        {
                            message = Localization.GetString("message001");
                        }
                    }

                    if (dataViewNotCreated.Count == 0)
                    {
                        dataViewNotCreated = null;
                        GC.Collect();
                    }
                    else
                    {
                        message = Localization.GetString("message002");
                    }
                }
            }
            catch (Exception oEx)
            {
                DebugUtilities.WriteLine(" CheckParameters()  ", oEx);
            }

            return false;
        }

        private void AddRow(ref DataTable notFoundData, ParameterDefinition pd, string categories1, string NotFoundType)
        {
            DataRow dr = notFoundData.NewRow();
            dr["ParameterDefinition"] = pd;
            dr["Name"] = pd.Name;
            dr["Categories"] = categories1;
            dr["NotFoundType"] = NotFoundType;
            notFoundData.Rows.Add(dr);
        }

        /// <summary>
        /// Compares by integer value, because a BuiltInCategory value equals the integer id of its
        /// Revit category.
        /// </summary>
        private bool HaveCategory(Category category, CategorySet categories)
        {
            foreach (Autodesk.Revit.DB.Category cat in categories)
            {
                if (cat.Id.IntegerValue == (int)category.Id)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the first definition whose name matches exactly, with case counting. It returns
        /// null when there is no match or when Parameters is null, because that exception is
        /// caught.
        /// </summary>
        public ParameterDefinition GetParameter(string name)
        {
            try
            {
                foreach (ParameterDefinition parameter in Parameters)
                {
                    if (parameter.Name == name)
                    {
                        return parameter;
                    }
                }
            }
            catch (Exception oEx)
            {
                DebugUtilities.WriteLine(" GetParameter(string name)  ", oEx);
            }

            return null;
        }
    }
}
