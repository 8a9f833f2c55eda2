/*
 * Loads a space function classification, either from an XML file in the library folder or from a
 * web service, and turns it into a three-level tree of CCSSEntry objects: classes, their
 * subclasses, and the subclasses' synonyms. Shown picks the source and then calls InitializeData.
 * InitializeData flattens the tree into a DataTable with one row per entry and hands both the tree
 * and the table to the embedded browser control. The OK button stores the one row the user picked
 * in selectedRow and closes with DialogResult.OK. Two static fields carry the window size from one
 * closed instance to the next opened one.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using System.Net;
using System.Xml.Linq;
using Ac.Mui;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.UniformatClasificationReader.CCSSpaceFunctionClassification;
using PelreLia.Revit.BID.ExtentionsLC.UniformatClasificationReader.CunecoCCSSpaceFunctionClassification;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;

namespace PelreLia.Revit.BID.ExtentionsLC.UniformatClasificationReader.Forms
{
    public partial class FormCCSSpaceFunctionClassification : Form
    {

        /// <summary>
        /// Passed on to bidBrowser.Init. On the file route, if this is null while the library path
        /// is set, Shown neither reads a file nor closes, so the grid stays empty.
        /// </summary>
        private ExternalCommandData _commandData;
        /// <summary>
        /// Combined with _fileName on the file route. On the web route it is combined with the
        /// classification file name to give the place where the downloaded copy is kept.
        /// </summary>
        private string _libraryLocationPath;
        private string _fileName;
        /// <summary>
        /// The table most recently built by InitializeData, or null if building it threw.
        /// </summary>
        private DataTable _dt;
        private bool _isLoaded;
        /// <summary>
        /// Chooses the data source in Shown, so the caller must set it before the form is shown.
        /// </summary>
        public bool FromWeb { get; set; }
        /// <summary>
        /// Replaced by a new list only when a source holds at least one class, so an empty or
        /// unreadable source keeps whatever list was already here.
        /// </summary>
        private List<CCSSEntry> uniformatEntries = new List<CCSSEntry>();
        public List<CCSSEntry> UniformatEntries {
            get 
            {
                return uniformatEntries;
            }
            set
            {
                uniformatEntries = value;
            }
        }

        /// <summary>
        /// Set by the OK handler and read by the caller after the dialog closes. It stays null
        /// unless exactly one row or exactly one cell was selected.
        /// </summary>
        public DataGridViewRow selectedRow;
        /// <summary>
        /// When false, InitializeData still builds _dt but does not initialise the browser with it.
        /// </summary>
        public bool InitBidBrowser = true;

        /// <summary>
        /// Static, so the values outlive the instance. Zero means no form of this type has closed
        /// yet, and SetPosition then keeps the designer size.
        /// </summary>
        private static int height;
        private static int width;

        public FormCCSSpaceFunctionClassification()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chaining to this() runs InitializeComponent before the fields are set.
        /// </summary>
        public FormCCSSpaceFunctionClassification(ExternalCommandData commandData, string libraryLocationPath, string fileName):
            this()
        {
            _commandData = commandData;
            _libraryLocationPath = libraryLocationPath;
            _fileName = fileName;
        }

        /// <summary>
        /// Hides the browser's change-value and delete-rows menu items and two of its separators,
        /// then positions the form and localises control texts. SetPosition runs last, so a size
        /// remembered from a previous close replaces the designer size.
        /// </summary>
        private void FormCCSSpaceFunctionClassification_Load(object sender, EventArgs e)
        {
            bidBrowser.menuItemChangeValue.Visible = false;
            bidBrowser.menuItemDeleteRows.Visible = false;
            bidBrowser.toolStripSeparator1.Visible = false;
            bidBrowser.toolStripSeparator3.Visible = false;
            MyGUI.SetFormLocationByMouse(this);
            Localization.SetControlsText(this);

            SetPosition();
        }

        /// <summary>
        /// Runs after the window is visible, so warnings appear over a shown form. On the file
        /// route there are three cases: a library path and command data with an existing file load
        /// it; a missing file warns with the full path and closes; an empty library path warns with
        /// the bare file name and closes.
        /// </summary>
        private void FormCCSSpaceFunctionClassification_Shown(object sender, EventArgs e)
        {
            if (!FromWeb)
            {
                if (_commandData != null && !string.IsNullOrEmpty(_libraryLocationPath))
                {
                    string Path = System.IO.Path.Combine(_libraryLocationPath, _fileName);
                    if (File.Exists(Path))
                    {
                        ReadFile(Path);
                        InitializeData();
                    }
                    else
                    {
                        MessageBox.Show(String.Format(Localization.GetString("messageFileNotFoud"), Path),
                            ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        this.Close();
                    }
                }
                else if (string.IsNullOrEmpty(_libraryLocationPath))
                {
                    MessageBox.Show(String.Format(Localization.GetString("messageFileNotFoud"), _fileName),
                        ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    this.Close();
                }
            }
            else
            {
                RetrieveDataFromWeb();
                // Without at least one entry the browser is never initialised, and the grid stays
                // empty without a message.
                if (UniformatEntries != null && UniformatEntries.Count > 0)
                {
                    InitializeData();
                }
            }
        }

        /// <summary>
        /// Downloads the classification as XML and saves it into the library folder, or into a
        /// temporary file if that save throws. It then deserialises the saved file. If any of this
        /// fails, it falls back to deserialising the file at filePath. Since filePath may already
        /// have been switched to the temporary name, that fallback can read the temporary copy.
        /// </summary>
        public void RetrieveDataFromWeb()
        {
            CunecoCCSSpaceFunctionClassification.CCSSpaceFunctionClassification cunecoCssClassification = new CunecoCCSSpaceFunctionClassification.CCSSpaceFunctionClassification();

            string filePath = Path.Combine(_libraryLocationPath, GlobalParameters.File_CunecoClassificationFileName);
            string filePathTMP = ApplicationData.GetFileName(GlobalParameters.File_CunecoClassificationFileNameTMP, ApplicationData.FileExistsAction.Delete);

            // Becomes true only when the download, the save and the deserialisation all succeed.
            bool webGood = false;

            try
            {
                // The address is a setting (appSettings key "CunecoClassificationServiceAddress" of
                // the host's configuration file), by default the Cuneco web service.
                string requestUri = System.Configuration.ConfigurationManager.AppSettings["CunecoClassificationServiceAddress"]
                    ?? @"http://cunecoclassification.dk/getData.asp?TableName=Rumklasser&SystemName=Revit&UserName=YOUR_USERNAME&Pwd=YOUR_PASSWORD&ClassSearch=";

                HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(requestUri);
                // The Accept-Encoding header together with AutomaticDecompression makes the
                // response stream arrive decompressed before XmlReader parses it.
                webRequest.Headers.Add(HttpRequestHeader.AcceptEncoding, "gzip,deflate");
                webRequest.AutomaticDecompression = DecompressionMethods.GZip
                            | DecompressionMethods.Deflate;
                webRequest.Method = "GET";
                webRequest.ContentType = "text/html";

                // GetResponse throws a WebException on connection failures and error status codes.
                // That lands in the outer catch, which shows a message and leaves webGood false.
                HttpWebResponse webResponse = (HttpWebResponse)webRequest.GetResponse();
                Stream stream = webResponse.GetResponseStream();

                XmlReader reader = XmlReader.Create(stream);
                // The whole document is held in memory so it can be written to disk first and then
                // deserialised from that file.
                XDocument xDoc = XDocument.Load(reader);

                try
                {
                    // A successful save refreshes the library copy, which the fallback below reads
                    // whenever a later download fails.
                    xDoc.Save(filePath);
                }
                catch
                {
                    // If the second save also throws, control goes to the outer catch.
                    filePath = filePathTMP;
                    xDoc.Save(filePath);
                }

                cunecoCssClassification = new CunecoCCSSpaceFunctionClassification.CCSSpaceFunctionClassification();
                try
                {
                    // A deserialisation failure yields null rather than an exception, which leaves
                    // webGood false.
                    cunecoCssClassification = (CunecoCCSSpaceFunctionClassification.CCSSpaceFunctionClassification)ApplicationData.DeserializeXmlFromPath(cunecoCssClassification.GetType(), filePath);
                }
                catch
                {
                    cunecoCssClassification = null;
                }

                webResponse.Close();
                if (cunecoCssClassification != null)
                {
                    webGood = true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(String.Format("Connection to Cuneco web service failed.\n{0}\n" +
                ". File from library will be opened.", ex.Message), ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }

            // The fallback reads the library copy, or the temporary one if filePath was switched
            // above. A missing file is reported, and a corrupt one is silently ignored.
            if (!webGood)
            {
                // read from file from library
                if (File.Exists(filePath))
                {
                    cunecoCssClassification = new CunecoCCSSpaceFunctionClassification.CCSSpaceFunctionClassification();
                    try
                    {
                        cunecoCssClassification = (CunecoCCSSpaceFunctionClassification.CCSSpaceFunctionClassification)ApplicationData.DeserializeXmlFromPath(cunecoCssClassification.GetType(), filePath);
                    }
                    catch
                    {
                        cunecoCssClassification = null;
                    }
                }
                else
                {
                    MessageBox.Show(String.Format("Cuneco classification file '{0}' was not found", filePath), ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }

            // This is null when both routes failed. UniformatEntries is then left untouched, and
            // the caller's count check decides whether anything is shown.
            if (cunecoCssClassification != null)
            {
                InvokeDataReading(cunecoCssClassification);
            }
            // The temporary copy is deleted at the end, whether or not it was used.
            InputOutputUtilities.DeleteFile(filePathTMP);
        }

        private void InvokeDataReading(CunecoCCSSpaceFunctionClassification.CCSSpaceFunctionClassification cunecoCssClassification)
        {
            if (cunecoCssClassification != null)
            {
                FillUniformatEntries(cunecoCssClassification);
            }
        }

        /// <summary>
        /// Web schema: ClassPrimary, then ObjectClass, then Synonym. Every entry gets a freshly
        /// generated GUID string, and IFDGUID is copied when present. For example, one primary
        /// class with two object classes of one synonym each gives one root with two children, each
        /// with one child; the table later gets five rows.
        /// </summary>
        private void FillUniformatEntries(CunecoCCSSpaceFunctionClassification.CCSSpaceFunctionClassification classification)
        {
            if (classification != null && classification.ClassPrimary != null && classification.ClassPrimary.Count() > 0)
            {
                UniformatEntries = new List<CCSSEntry>();
                foreach (CCSSpaceFunctionClassificationClassPrimary mainClass in classification.ClassPrimary)
                {
                    if (mainClass != null)
                    { 
                        Guid id = Guid.NewGuid();
                        // A null parent marks a root entry.
                        CCSSEntry entry = new CCSSEntry(id.ToString(), mainClass.ID, mainClass.Code, mainClass.DescriptionDK, Definition.CLASS, null);
                        if (mainClass.IFDGUID != null)
                        {
                            entry.IFDGUID = mainClass.IFDGUID;
                        }
                        if (mainClass.ObjectClass != null && mainClass.ObjectClass.Count() > 0)
                        {
                            entry.Childs = new List<CCSSEntry>();
                            FillSubClasses(ref entry, mainClass.ObjectClass);
                        }
                        UniformatEntries.Add(entry);
                    }
                }
            }
        }

        private void FillSubClasses(ref CCSSEntry classEntry, CCSSpaceFunctionClassificationClassPrimaryObjectClass[] cCSSpaceFunctionClassificationClassSubclass)
        {
            foreach (CCSSpaceFunctionClassificationClassPrimaryObjectClass subClass in cCSSpaceFunctionClassificationClassSubclass)
            {
                if (subClass != null)
                {
                    Guid id = Guid.NewGuid();
                    // Passing classEntry as the parent links each subclass back to its class.
                    CCSSEntry entry = new CCSSEntry(id.ToString(), subClass.ID, subClass.Code, subClass.DescriptionDK, Definition.SUBCLASS, classEntry);
                    if (subClass.IFDGUID != null)
                    {
                        entry.IFDGUID = subClass.IFDGUID;
                    }
                    if (subClass.Synonym != null && subClass.Synonym.Count() > 0)
                    {
                        entry.Childs = new List<CCSSEntry>();
                        FillSynonimsAsChildOfSubClass(ref entry, subClass.Code, subClass.Synonym);
                    }

                    classEntry.Childs.Add(entry);
                }
            }
        }

        /// <summary>
        /// Synonym entries get an empty ID and code and inherit the subclass's IFDGUID. When the
        /// table is built, the code and ID for their rows come from the subclass.
        /// </summary>
        private void FillSynonimsAsChildOfSubClass(ref CCSSEntry subEntry, string code, CCSSpaceFunctionClassificationClassPrimaryObjectClassSynonymConcept[] cCSSpaceFunctionClassificationClassSubclassSynonym)
        {
            foreach (CCSSpaceFunctionClassificationClassPrimaryObjectClassSynonymConcept synonym in cCSSpaceFunctionClassificationClassSubclassSynonym)
            {
                if (synonym != null)
                {
                    Guid id = Guid.NewGuid();
                    CCSSEntry entry = new CCSSEntry(id.ToString(), "", "", synonym.Description, Definition.SYNONIM, subEntry);
                    if (subEntry.IFDGUID != null)
                    {
                        entry.IFDGUID = subEntry.IFDGUID;
                    }
                    subEntry.Childs.Add(entry);
                }
            }
        }

        /// <summary>
        /// Accepts either exactly one fully selected row or exactly one selected cell, and uses
        /// that cell's row. Two cells in the same row give a cell count of 2, so the user is
        /// prompted. Answering OK to the prompt returns with the dialog still open so the user can
        /// choose again. Answering Cancel closes the dialog as cancelled.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            selectedRow = null;
            if (bidBrowser.dataGridView.SelectedRows.Count == 1)
            {
                selectedRow = bidBrowser.dataGridView.SelectedRows[0];
            }
            else if (bidBrowser.dataGridView.SelectedCells.Count == 1)
            {
                selectedRow = bidBrowser.dataGridView.SelectedCells[0].OwningRow;
            }
            else
            {
                if (MessageBox.Show(Localization.GetString("messagePleaseSelectOnlyOneRow"), ConfigAppDomain.GetComponentName(), MessageBoxButtons.OKCancel, MessageBoxIcon.Information) == DialogResult.OK)
                {
                    return;
                }
                else
                {
                    this.DialogResult = DialogResult.Cancel;
                }
            }

            // Assigning DialogResult on a modal form closes it.
            if (selectedRow != null)
            {
                this.DialogResult = DialogResult.OK;
            }
        }

        /// <summary>
        /// Closes the dialog. selectedRow keeps whatever value it already had.
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Library schema route. A deserialisation failure is swallowed, so UniformatEntries is
        /// unchanged and InitializeData then finds nothing to show.
        /// </summary>
        private void ReadFile(string s)
        {
            CCSSpaceFunctionClassification.CCSSpaceFunctionClassification data = new CCSSpaceFunctionClassification.CCSSpaceFunctionClassification();

            try
            {
                data = (CCSSpaceFunctionClassification.CCSSpaceFunctionClassification)ApplicationData.DeserializeXmlFromPath(data.GetType(), s);
            }
            catch
            {
                data = null;
            }

            if (data != null)
            {
                FillUniformatEntries(data);
            }
        }

        /// <summary>
        /// Builds the table from the current tree. The browser receives the tree, the shared search
        /// box and the table. Its code column is pointed at the GUID column, the one value that
        /// differs between every row.
        /// </summary>
        public void InitializeData()
        {
            if (UniformatEntries != null && UniformatEntries.Count > 0)
            {
                _dt = FormDataTableFromEntries(uniformatEntries);

                if (_dt != null && InitBidBrowser)
                {
                    bidBrowser.CCSSEntries = uniformatEntries;
                    bidBrowser.treeSearch = treeSearch;
                    bidBrowser.UniformatReader = true;
                    bidBrowser.Column_Code = GlobalParameters.column_GUID;
                    bidBrowser.Init(_commandData, _dt, new BidBrowserControler());
                }
            }
        }

        /// <summary>
        /// Columns are added in a fixed order that must match the order of the values in every
        /// Rows.Add call here and in both helpers. Class rows are written first, each followed by
        /// its subclass and synonym rows. Any exception discards the partly built table and returns
        /// null.
        /// </summary>
        public DataTable FormDataTableFromEntries(List<CCSSEntry> uniformatEntries)
        {
            DataTable dt = new DataTable();
            try
            {
                dt.Columns.Add(GlobalParameters.column_CCSMainClassCode, typeof(string));
                dt.Columns.Add(GlobalParameters.column_CCSSpaceClassCode, typeof(string));
                dt.Columns.Add(GlobalParameters.column_CCSSpaceMainClassDescription, typeof(string));
                dt.Columns.Add(GlobalParameters.column_CCSSpaceClassDescription, typeof(string));
                dt.Columns.Add(GlobalParameters.column_CCSClassCodeAndDescription, typeof(string));
                dt.Columns.Add(GlobalParameters.column_CCSSubClassCodeAndDescription, typeof(string));
                dt.Columns.Add(GlobalParameters.column_ID, typeof(string));
                dt.Columns.Add(GlobalParameters.column_GUID, typeof(string));

                foreach (CCSSEntry entry in UniformatEntries)
                {
                    if (entry != null)
                    {
                        // Class row example: code A and description Room give A, A, Room, Room, "A
                        // - Room", "A - Room", ID, GUID. The class columns and the subclass
                        // columns repeat each other.
                        dt.Rows.Add(
                            entry.Code,
                            entry.Code,
                             entry.Description,
                             entry.Description,
                            entry.Code + " - " + entry.Description,
                            entry.Code + " - " + entry.Description,
                            entry.ID,
                            entry.GUID);
                        if (entry.Childs != null && entry.Childs.Count > 0)
                        {
                            AddSubClasesData(ref dt, entry.Childs, entry);
                        }
                    }
                }
            }
            catch
            {
                dt = null;
            }
            return dt;
        }

        /// <summary>
        /// Subclass rows take the class columns from the parent c. Example: subclass A1 "Office"
        /// under A "Room" gives A, A1, Room, Office, "A - Room", "A1 - Office".
        /// </summary>
        private void AddSubClasesData(ref DataTable dt, List<CCSSEntry> subclasses, CCSSEntry c)
        {
            foreach (CCSSEntry entry in subclasses)
            {
                if (entry != null)
                {
                    dt.Rows.Add(
                        c.Code,
                        entry.Code,
                         c.Description,
                            entry.Description,
                        c.Code + " - " + c.Description,
                        entry.Code + " - " + entry.Description,
                        entry.ID,
                        entry.GUID);

                    if (entry.Childs != null && entry.Childs.Count > 0)
                    {
                        AddSynonimData(ref dt, entry.Childs, entry, c);
                    }
                }
            }
        }

        /// <summary>
        /// Synonym rows reuse the subclass code and ID and keep only their own description and
        /// GUID. Example: "Workroom" under A1 gives A, A1, Room, Workroom, "A - Room", "A1 -
        /// Workroom", the subclass ID, and the synonym GUID.
        /// </summary>
        private void AddSynonimData(ref DataTable dt, List<CCSSEntry> synonimes, CCSSEntry sub, CCSSEntry c)
        {
            foreach (CCSSEntry synonim in synonimes)
            {
                if (synonim != null)
                {
                    dt.Rows.Add(
                        c.Code,
                        sub.Code,
                        c.Description,
                       synonim.Description,
                        c.Code + " - " + c.Description,
                        sub.Code + " - " + synonim.Description,
                        sub.ID,
                        synonim.GUID);
                }
            }
        }

        /// <summary>
        /// File schema: Class, then Subclass, then Synonym. No IFDGUID is copied on this route.
        /// </summary>
        private void FillUniformatEntries(CCSSpaceFunctionClassification.CCSSpaceFunctionClassification classification)
        {
            if (classification != null && classification.Class != null && classification.Class.Count() > 0)
            {
                UniformatEntries = new List<CCSSEntry>();
                foreach (CCSSpaceFunctionClassificationClass mainClass in classification.Class)
                {
                    if (mainClass != null)
                    {
                        Guid id = Guid.NewGuid();
                        CCSSEntry entry = new CCSSEntry(id.ToString(), mainClass.ID, mainClass.Code, mainClass.Description, Definition.CLASS, null);
                        if (mainClass.Subclass != null && mainClass.Subclass.Count() > 0)
                        {
                            entry.Childs = new List<CCSSEntry>();
                            FillSubClasses(ref entry, mainClass.Subclass);
                        }
                        UniformatEntries.Add(entry);
                    }
                }
            }
        }

        private void FillSubClasses(ref CCSSEntry classEntry, CCSSpaceFunctionClassificationClassSubclass[] cCSSpaceFunctionClassificationClassSubclass)
        {
            foreach (CCSSpaceFunctionClassificationClassSubclass subClass in cCSSpaceFunctionClassificationClassSubclass)
            {
                if (subClass != null)
                {
                    Guid id = Guid.NewGuid();
                    CCSSEntry entry = new CCSSEntry(id.ToString(), subClass.ID, subClass.Code, subClass.Description, Definition.SUBCLASS, classEntry);
                    if (subClass.Synonym != null && subClass.Synonym.Count() > 0)
                    {
                        entry.Childs = new List<CCSSEntry>();
                        FillSynonimsAsChildOfSubClass(ref entry, subClass.Code, subClass.Synonym);
                    }

                    classEntry.Childs.Add(entry);
                }
            }
        }

        private void FillSynonimsAsChildOfSubClass(ref CCSSEntry subEntry, string code, CCSSpaceFunctionClassificationClassSubclassSynonym[] cCSSpaceFunctionClassificationClassSubclassSynonym)
        {
            foreach (CCSSpaceFunctionClassificationClassSubclassSynonym synonym in cCSSpaceFunctionClassificationClassSubclassSynonym)
            {
                if (synonym != null)
                {
                    Guid id = Guid.NewGuid();
                    // The synonym's Concept becomes the entry's description.
                    CCSSEntry entry = new CCSSEntry(id.ToString(), "", "", synonym.Concept, Definition.SYNONIM, subEntry);
                    subEntry.Childs.Add(entry);
                }
            }
        }

        /// <summary>
        /// Runs on every close, including Cancel, so the next instance opens at this size.
        /// </summary>
        private void FormCCSSpaceFunctionClassification_FormClosing(object sender, FormClosingEventArgs e)
        {
            height = this.Height;
            width = this.Width;
        }

        private void SetPosition()
        {
            // Both values must be non-zero. Before any form has closed, the designer size stays.
            if (width != 0 && height != 0)
            {
                this.Size = new System.Drawing.Size(width, height);
            }
        }
    }
}
