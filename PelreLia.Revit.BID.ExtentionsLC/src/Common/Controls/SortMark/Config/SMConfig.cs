/*
 * Holds one sort-mark configuration for a Revit category and sort-mark parameter, and moves it to
 * and from XML. Load reads the per-user file named by GetName and can first copy a per-category
 * default file into place; Save and Serialize write it back. The AvailableParametersFor* methods
 * build the parameter lists offered for grouping, numbering, sorting and marking, and
 * FixAndRemoveNonAvailableParams trims the stored lists to match them. SetData must run before the
 * Revit-facing methods, because PickSortCurves, GetElementFromRvt and the tolerance methods use
 * the stored ExternalCommandData. PickSortCurves fills SortCurves, which
 * GetPickSortCurvesDataMark, GetPickSortCurvesDataItem and CorrectTableData then read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml.Serialization;
using Ac.Gui.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.Controls;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.Config
{
    [Serializable]
    public class SMConfig
    {
        /// <summary>
        /// Default display name, kept until a configuration name is assigned.
        /// </summary>
        private string _configurationName = "WEEE";
        /// <summary>
        /// Replaced in every constructor call by a new GUID; XmlSerializer runs the parameterless
        /// constructor first, so a GUID stored in the XML then overwrites it.
        /// </summary>
        private string _configurationGUID = "";
        [XmlIgnore] public static string ElementDataParameterName = "BID_SortMark_Data";

        public string ConfigurationGUID
        {
            get { return _configurationGUID; }
            set { _configurationGUID = value; }
        }

        public string ConfigurationName
        {
            get { return _configurationName; }
            set { _configurationName = value; }
        }

        [XmlIgnore] private ExternalCommandData _commandData;
        [XmlIgnore] private bool _setSortByLines = false;

        /// <summary>
        /// These four lists are serialized and trimmed by FixAndRemoveNonAvailableParams against
        /// the lists built by the AvailableParametersFor* methods.
        /// </summary>
        public SMParameters ParamsGroupBy = new SMParameters();
        public SMParameters ParamsNumberBy = new SMParameters();
        public SMParameters ParamsSubNumberBy = new SMParameters();
        public SMParameters ParamsSortBy = new SMParameters();

        public string CategoryName = "Unknown";
        /// <summary>
        /// Integer value of the category's ElementId, or INVALID until the category constructor
        /// sets it.
        /// </summary>
        public int CategoryId = (int) BuiltInCategory.INVALID;
        public SMEnums Enums = new SMEnums();

        public bool DoNotSubNumberTheOnlyItemInGroup = true;
        /// <summary>
        /// Not serialized, so the sort-mark parameter name stored here has to be supplied again by
        /// DeSerialize and Load after reading XML.
        /// </summary>
        [XmlIgnore] public SMPredefinedParameters PredefinedParameters = new SMPredefinedParameters();
        public SMConfig()
        {
            // Replaces the SMEnums from the field initializer with one built around this
            // configuration.
            Enums = new SMEnums(this);
            Mark = new SMMark();
            _configurationGUID = Guid.NewGuid().ToString();
        }


        /// <summary>
        /// Chains to the parameterless constructor so Enums, Mark and the GUID are set before the
        /// category and parameter are filled in.
        /// </summary>
        public SMConfig(Category category, string parameterName) : this()
        {
            PredefinedParameters.ParameterSortMark.InternalName = parameterName;
            CategoryName = category.Name;
            CategoryId = category.Id.IntegerValue;
        }

        [XmlIgnore] public bool EnableSubNumbering = true;
        [XmlIgnore] public bool EnableEnums = true;
        public SMMark Mark;

        public bool DoNotNumberTheOnlyItemInGroup = false;
        public bool NonCompactSorting = false;

        /// <summary>
        /// Largest allowed distance, in API units, between an element and its projection onto a
        /// picked curve; SetData raises it to at least 10 mm.
        /// </summary>
        public double Toleration = 0;

        /// <summary>
        /// Stays null until PickSortCurves runs; CorrectTableData does nothing while it is null.
        /// </summary>
        [XmlIgnore] public List<SortCurvesData> SortCurves = null;


        public string GetName()
        {
            return GetName(CategoryName, PredefinedParameters.ParameterSortMark.InternalName);
        }

        /// <summary>
        /// Builds the per-user file name that Load and Save use, e.g. category "Doors" and
        /// parameter "Mark" give "PelreLia.Revit.BID.SortMark.Config.SMConfig-Doors-Mark.xml".
        /// </summary>
        public static string GetName(string categoryName, string parameterName)
        {
            return "PelreLia.Revit.BID.SortMark.Config.SMConfig-" + categoryName + "-" + parameterName + ".xml";
        }


        public string GetConfigurationFileName()
        {
            return GetConfigurationFileName(ConfigurationName);
        }

        /// <summary>
        /// Appends only the extension, e.g. "Default" becomes "Default.xml".
        /// </summary>
        public string GetConfigurationFileName(string configName)
        {
            return configName + ".xml";
        }


        /// <summary>
        /// Returns the ParameterName group of the first regex match, or an empty string when
        /// nothing matches or the regex throws. Since the Category group is greedy, the last dash
        /// divides the two parts: "CCS.A.SortMark.Config.SMConfig-Doors-Sort-Mark.xml" gives
        /// Category "Doors-Sort" and ParameterName "Mark".
        /// </summary>
        public static string GetParameterNameFormFileName(string fileName)
        {
            string res = "";

            try
            {
                var r = new Regex(
                    @"CCS.(?<CompactMode>.*).SortMark.Config.SMConfig-(?<Category>.*)-(?<ParameterName>.*)\.xml");
                MatchCollection mc = r.Matches(fileName);
                foreach (Match m in mc)
                {
                    return m.Groups["ParameterName"].Value;
                }
            }
            catch
            {
            }
            return res;
        }

        /// <summary>
        /// Uses the same pattern as GetParameterNameFormFileName, but returns the CompactMode
        /// group, or an empty string.
        /// </summary>
        public static string GetCompactModeFromFileName(string fileName)
        {
            string res = "";

            try
            {
                var r = new Regex(
                    @"CCS.(?<CompactMode>.*).SortMark.Config.SMConfig-(?<Category>.*)-(?<ParameterName>.*)\.xml");
                MatchCollection mc = r.Matches(fileName);
                foreach (Match m in mc)
                {
                    return m.Groups["CompactMode"].Value;
                }
            }
            catch
            {
            }
            return res;
        }


        /// <summary>
        /// The parameter name is not part of the XML, so the caller passes it in and it is set
        /// again after deserializing.
        /// </summary>
        public static SMConfig DeSerialize(string content, string parameterName)
        {
            SMConfig res = null;
            var serializer = new XmlSerializer(typeof (SMConfig));
            var stringReader = new StringReader(content);
            res = serializer.Deserialize(stringReader) as SMConfig;
            res.PredefinedParameters.ParameterSortMark.InternalName = parameterName;
            return res;
        }

        public string Serialize()
        {
            string res = null;
            // Registering the empty prefix keeps XmlSerializer from adding its default xsi and xsd
            // namespace declarations to the root element.
            var ns = new XmlSerializerNamespaces();
            ns.Add("", "");
            var serializer = new XmlSerializer(typeof (SMConfig));
            var stringWriter = new StringWriter();
            serializer.Serialize(stringWriter, this, ns);
            res = stringWriter.ToString();
            return res;
        }


        /// <summary>
        /// Reads the stored configuration; returns null when nothing could be read or any step
        /// throws, because the catch below is empty.
        /// </summary>
        public static SMConfig Load(string categoryName, string parameterName, string defaultConfigurationPath = null,
            BuiltInCategory builtInCategory = BuiltInCategory.INVALID)
        {
            SMConfig res = null;

            try
            {
                bool b = false;
                String name = GetName(categoryName, parameterName);

                // First pass reads the per-user file. If that gives null and a default path is
                // given, Check4Default copies the category default into place and the loop reads
                // once more; b ensures at most one retry.
                do
                {
                    res = ApplicationData.DeserializeXml(typeof (SMConfig), name) as SMConfig;

                    if (res != null) break;

                    if (string.IsNullOrEmpty(defaultConfigurationPath) || b) break;

                    b = true;
                } while (Check4Default(defaultConfigurationPath, name, builtInCategory));

                // Restores the parameter name, which the XML does not carry.
                res.PredefinedParameters.ParameterSortMark.InternalName = parameterName;
            }
            catch (Exception)
            {
            }
            return res;
        }

        /// <summary>
        /// Copies "&lt;defaultConfigurationPath&gt;\&lt;BuiltInCategory name&gt;.xml" to the
        /// per-user file path and returns true only if the copy happened. An INVALID category, a
        /// missing source or any exception gives false.
        /// </summary>
        private static bool Check4Default(string defaultConfigurationPath, string name, BuiltInCategory builtInCategory)
        {
            try
            {
                if (builtInCategory == BuiltInCategory.INVALID)
                    return false;

                string cat = builtInCategory.ToString();

                string configPath = Path.Combine(defaultConfigurationPath, cat) + ".xml";

                if (!File.Exists(configPath))
                    return false;

                string trg = ApplicationData.GetFileName(name, true);

                // File.Copy without overwrite throws if the target exists; that exception is
                // logged and the method returns false.
                File.Copy(configPath, trg);

                return true;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return false;
        }

        public void Save()
        {
            string fileName = ApplicationData.GetFileName(GetName(), true);
            Save(fileName);
        }


        /// <summary>
        /// FileMode.Create creates the file or empties an existing one before writing.
        /// </summary>
        public void Save(string fullPath)
        {
            var ns = new XmlSerializerNamespaces();
            ns.Add("", "");
            var serializer = new XmlSerializer(typeof (SMConfig));
            var fs = new FileStream(fullPath, FileMode.Create);
            serializer.Serialize(fs, this, ns);
            fs.Close();
        }


        public void FixAndRemoveNonAvailableParams(SMParameters @params)
        {
            // Group-by and number-by are both checked against the number-by list; the group-by
            // builder returns the same entries.
            ParamsGroupBy.FixAndRemoveNonAvailable(AvailableParametersForNumberBy(@params));
            ParamsNumberBy.FixAndRemoveNonAvailable(AvailableParametersForNumberBy(@params));
            ParamsSubNumberBy.FixAndRemoveNonAvailable(AvailableParametersForNumberBy(@params));
            ParamsSortBy.FixAndRemoveNonAvailable(AvailableParametersForSortBy(@params));
            // Passing false gives the full candidate list rather than only the parameters already
            // in use.
            Mark.FixAndRemoveNonAvailable(AvailableParametersForMark(@params, false));
        }


        public SMParameters AvailableParametersForGroupBy(SMParameters elementParams)
        {
            var res = new SMParameters();
            res.AddRange(elementParams);
            res.Add(PredefinedParameters.ParameterLevelName);
            res.Add(PredefinedParameters.ParameterLevelNumber);
            res.Add(PredefinedParameters.ParameterLevelElevation);
            return res;
        }

        public SMParameters AvailableParametersForNumberBy(SMParameters elementParams)
        {
            var res = new SMParameters();
            res.AddRange(elementParams);
            res.Add(PredefinedParameters.ParameterLevelName);
            res.Add(PredefinedParameters.ParameterLevelNumber);
            res.Add(PredefinedParameters.ParameterLevelElevation);
            return res;
        }

        public SMParameters AvailableParametersForSortBy(SMParameters elementParams)
        {
            var res = new SMParameters();
            res.AddRange(elementParams);
            res.Add(PredefinedParameters.ParameterLevelName);
            res.Add(PredefinedParameters.ParameterLevelNumber);
            res.Add(PredefinedParameters.ParameterLevelElevation);
            res.Add(PredefinedParameters.ParameterPositionX);
            res.Add(PredefinedParameters.ParameterPositionMinusX);
            res.Add(PredefinedParameters.ParameterPositionY);
            res.Add(PredefinedParameters.ParameterPositionMinusY);
            res.Add(PredefinedParameters.ParameterPositionZ);
            res.Add(PredefinedParameters.ParameterPositionMinusZ);

            if (_setSortByLines)
                res.Add(PredefinedParameters.ParameterByModelLines);

            return res;
        }

        /// <summary>
        /// When onlyUsedParams is true, the list holds the sort-mark number, the sub-number if
        /// sub-numbering is enabled, and then every parameter used in the four stored lists, each
        /// added once. Otherwise it holds the element parameters plus the level and mark entries.
        /// </summary>
        public SMParameters AvailableParametersForMark(SMParameters elementParams, bool onlyUsedParams)
        {
            if (onlyUsedParams)
            {
                var used = new SMParameters();
                used.AddRangeIfNotContains(ParamsGroupBy);
                used.AddRangeIfNotContains(ParamsNumberBy);
                used.AddRangeIfNotContains(ParamsSubNumberBy);
                used.AddRangeIfNotContains(ParamsSortBy);

                var marks = new SMParameters();
                marks.Add(PredefinedParameters.ParameterSortMarkNumber);
                if (EnableSubNumbering)
                    marks.Add(PredefinedParameters.ParameterSortMarkSubNumber);
                marks.AddRangeIfNotContains(used);
                return marks;
            }

            var res = new SMParameters();
            res.AddRange(elementParams);
            res.Add(PredefinedParameters.ParameterLevelName);
            res.Add(PredefinedParameters.ParameterLevelNumber);
            res.Add(PredefinedParameters.ParameterLevelElevation);
            res.Add(PredefinedParameters.ParameterSortMarkNumber);
            if (EnableSubNumbering)
                res.Add(PredefinedParameters.ParameterSortMarkSubNumber);
            return res;
        }


        /// <summary>
        /// A parameter counts as configurable only when Enums has an entry keyed by its ID.
        /// </summary>
        public bool IsConfigurableParameter(SMParameter param)
        {
            return Enums.ContainsKey(param.ID());
        }

        public SMParameters GetBuildInParameters()
        {
            var res = new SMParameters();
            // The enum-valued structural parameters are offered only while EnableEnums is set.
            if (EnableEnums)
            {
                res.Add(PredefinedParameters.ParameterStructuralMaterialType);
                res.Add(PredefinedParameters.ParameterStructuralUsage);
            }

            res.Add(PredefinedParameters.ParameterFamilyName);
            res.Add(PredefinedParameters.ParameterTypeName);
            res.Add(PredefinedParameters.ParameterElementId);
            res.Add(PredefinedParameters.ParameterElementUniqueId);
            
            res.Add(PredefinedParameters.ParameterHostFamilyName);
            res.Add(PredefinedParameters.ParameterHostTypeName);
            res.Add(PredefinedParameters.ParameterHostMark);
            res.Add(PredefinedParameters.ParameterHostElementId);

            res.Add(PredefinedParameters.ParameterSpaceName);
            res.Add(PredefinedParameters.ParameterSpaceNumber);
            res.Add(PredefinedParameters.ParameterSpaceZoneName);
            return res;
        }

        /// <summary>
        /// Prompts the user for model curves one at a time until a selection returns null, then
        /// collects the elements lying along each new curve. Curves that were already picked are
        /// skipped by UniqueId, and the progress display is hidden while the prompts run.
        /// </summary>
        public void PickSortCurves(List<Element> _elements)
        {
            Progress.Hide();
            SortCurves = new List<SortCurvesData>();
            while (true)
            {
                var curveElement = GetElementFromRvt() as ModelCurve;
                if (curveElement == null) break;

                IEnumerable<SortCurvesData> eles =
                    SortCurves.Where(item => item.Curve.UniqueId == curveElement.UniqueId);
                if (eles.Count() == 0)
                {
                    var curve = new SortCurvesData();
                    SortCurves.Add(curve);
                    // The new entry was just appended, so its index equals the number of curves
                    // picked before it, and that index becomes the first part of each mark.
                    int startIndex = SortCurves.IndexOf(curve);

                    curve.Curve = curveElement;
                    curve.Elements = new List<ElementData>();


                    Curve lc = MyGeometry.GetLocationCurveCurve(curveElement);

                    var startPoint = MyGeometry.GetEndPoint(lc, 0);
                    // An element is kept when its distance to its projection on the curve is
                    // within Toleration, and elements are ordered by the distance from the curve's
                    // start point to that projection. A missing point or projection gets
                    // Toleration*2, which is outside the limit only when Toleration is positive;
                    // SetData keeps it positive.
                    IEnumerable<Element> elems = from candidateElement in _elements
                        let point = MyGeometry.GetLocationPointPoint(candidateElement)
                        let pp = MyGeometry.GetPointProjected(lc, point)
                        let dist = (point != null && pp != null) ? point.DistanceTo(pp) : Toleration*2
                        let distFromStart = (startPoint != null && pp != null)
                            ? (startPoint.DistanceTo(pp))
                            : Toleration*2
                        orderby distFromStart
                        where dist <= Toleration
                        select candidateElement;

                    int iElement = -1;
                    foreach (Element element in elems)
                    {
                        iElement++;
                        // Marks are zero-padded so they sort as text; for example the fifth
                        // element on the third picked curve gets "00002-00004".
                        string smMark = startIndex.ToString("00000") + "-" + iElement.ToString("00000");

                        var itemData = new ElementData();
                        itemData.Element = element;
                        itemData.ElementUID = element.UniqueId;
                        itemData.SMmark = smMark;
                        curve.Elements.Add(itemData);
                    }

                }
            }
            Progress.Show(false);
        }
        

        /// <summary>
        /// Uses _commandData, so SetData must have run. Curves already picked are selected again
        /// and the view refreshed so the user can see them before the next prompt. Any exception,
        /// or a pick that is not a ModelCurve, returns null, and that ends the PickSortCurves loop.
        /// </summary>
        public Element GetElementFromRvt()
        {
            try
            {

                _commandData.Application.ActiveUIDocument.Selection.Elements.Clear();
                if (SortCurves != null)
                {
                    foreach (SortCurvesData curve in SortCurves)
                    {
                        _commandData.Application.ActiveUIDocument.Selection.Elements.Add(curve.Curve);
                    }
                }

                DocumentManager.RegenerateWithRefreshActiveView(_commandData.Application.ActiveUIDocument);

                Element element = SelectionUtils.PromptUserToSelectInModel(_commandData, ObjectType.Element,
                    new SMModelCurvesFilter(this), "Select Model Curve. <Esc> for end selection.", false);
                if (element != null && element is ModelCurve)
                    return element;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }


        /// <summary>
        /// Stores the command data used by the selection and unit-conversion methods, and raises
        /// Toleration to at least 10 mm in API units.
        /// </summary>
        public void SetData(ExternalCommandData commandData)
        {
            _commandData = commandData;

            double convert = MyUnit.CovertToAPI(10, DisplayUnitType.DUT_MILLIMETERS);

            if ((Toleration <= convert))
                Toleration = convert;
        }

        /// <summary>
        /// Returns the mark from the first curve, in pick order, whose collected elements include
        /// this element's UniqueId. Returns null if there is none, or if SortCurves is null, since
        /// the query then throws and is caught.
        /// </summary>
        public string GetPickSortCurvesDataMark(Element element)
        {
            try
            {
                IEnumerable<ElementData> eles =
                    from item in SortCurves
                    from elementData in item.Elements
                    where elementData.ElementUID == element.UniqueId
                    select elementData;

                ElementData itemElement = eles.FirstOrDefault();
                if (itemElement != null) return itemElement.SMmark;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;

        }

        /// <summary>
        /// Finds the stored SortCurvesData whose curve has the same UniqueId as the given element,
        /// or returns null.
        /// </summary>
        public SortCurvesData GetPickSortCurvesDataItem(Element modelCurve)
        {
            try
            {
                IEnumerable<SortCurvesData> eles =
                    from item in SortCurves
                    where item.Curve.UniqueId == modelCurve.UniqueId
                    select item;

                SortCurvesData itemElement = eles.FirstOrDefault();
                if (itemElement != null) return itemElement;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }


        /// <summary>
        /// Only when sort curves exist and exactly one parameter is given, removes rows whose value
        /// in that parameter's column is null.
        /// </summary>
        public void CorrectTableData(ref DataTable table, SMParameters smParameters)
        {
            try
            {

                if (SortCurves != null)
                    if (smParameters.Count == 1)
                    {
                        string strCol = "[" + smParameters[0].ID().Value + "] IS NULL";
                        var dv = new DataView(table, strCol, "", DataViewRowState.CurrentRows);
                        int cnt = dv.Count;
                        // The count is taken once, and index 0 is deleted each time because a
                        // deleted row leaves the CurrentRows view, which moves the next match to
                        // the front.
                        for (int i = 0; i < cnt; i++)
                        {
                            dv.Delete(0);
                        }
                        // Commits the deletions so the removed rows leave the table.
                        table.AcceptChanges();
                    }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
        }


        /// <summary>
        /// Shows Toleration in the document's length display units, rounded to three decimals.
        /// </summary>
        public void SetTolerationText(ref SMParameterCollector smParameterCollector)
        {
            try
            {
                double convert = MyUnit.CovertFromAPI(_commandData.Application.ActiveUIDocument.Document, UnitType.UT_Length, Toleration);
                smParameterCollector.tbTolerance.Text = Math.Round(convert, 3).ToString();
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }

        }
        /// <summary>
        /// Parses the box text and stores it in API units. Text that does not parse throws, which
        /// is logged, and Toleration keeps its old value.
        /// </summary>
        public void SetToleration(TextBox ctrl)
        {
            try
            {
                double convert = Convert.ToDouble(ctrl.Text);
                Toleration = MyUnit.CovertToAPI(convert, _commandData.Application.ActiveUIDocument.Document, UnitType.UT_Length);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }

        }

        /// <summary>
        /// Controls whether AvailableParametersForSortBy also offers the by-model-lines parameter.
        /// </summary>
        public void SetSortByLines(bool setSortByLines)
        {
            _setSortByLines = setSortByLines;
        }
    }
}
