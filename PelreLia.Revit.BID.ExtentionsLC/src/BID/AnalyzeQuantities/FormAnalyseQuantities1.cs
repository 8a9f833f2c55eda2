using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2.Controllers;

namespace PelreLia.Revit.BID.ExtentionsLC.BID.AnalyzeQuantities
{
    /// <summary>
    /// Dialog of the quantity analysis: hosts the aggregating browser. AnalyseQuantities1 reads
    /// ExitCode after each showing to reload the data or to let the user pick.
    /// </summary>
    public partial class FormAnalyseQuantities1 : Form
    {
        public enum ExitCodes
        {
            Undefined = 0,
            Pick,
            Reload,
            // The browser closes the form with RefreshData after new categories were chosen; the
            // caller reloads on it.
            RefreshData = Reload
        }

        public ExitCodes ExitCode = ExitCodes.Undefined;

        public MultiConfigurationController2 FormMultiConfigurationController;

        /// <summary>
        /// Shows the browser's select categories button.
        /// </summary>
        public bool ShowSelectCategories;

        public bool CheckForScheduleColumns;

        private ExternalCommandData _commandData;
        private AnalyseQuantities1 _analyseQuantities;
        private string _categorySelectedParametersXmlFile;

        public FormAnalyseQuantities1(ExternalCommandData commandData, AnalyseQuantities1 analyseQuantities, string categorySelectedParametersXmlFile)
        {
            InitializeComponent();
            _commandData = commandData;
            _analyseQuantities = analyseQuantities;
            _categorySelectedParametersXmlFile = categorySelectedParametersXmlFile;
            Ac.Mui.Localization.SetControlsText(this);
        }

        /// <summary>
        /// Fills the browser with the elements and shows the dialog. Returns Cancel without showing
        /// it when the browser cannot be filled.
        /// </summary>
        public DialogResult ShowDialog(List<Document> allDocuments, List<ElementInfoCS> allElements, HashSet<ElementInfoCS> selectedElements, string categorySelectedParametersXmlFile, ElementInfoControler controller)
        {
            _categorySelectedParametersXmlFile = categorySelectedParametersXmlFile;
            elementBrowser.Init(categorySelectedParametersXmlFile);
            if (controller != null)
                elementBrowser.controler = controller;
            elementBrowser.bidBrowser.GenericButton1.Visible = ShowSelectCategories;

            bool filled = elementBrowser.Init(_commandData, allDocuments, allElements, selectedElements);
            // The progress window the browser shows while it fills is hidden either way.
            if (Ac.Gui.Forms.Progress.IsShown)
                Ac.Gui.Forms.Progress.Hide();
            if (!filled)
                return DialogResult.Cancel;

            if (FormMultiConfigurationController != null)
            {
                ElementBrowserModify2 browser = elementBrowser;
                FormMultiConfigurationController.InitController(ref browser, true);
            }
            return base.ShowDialog();
        }

        /// <summary>
        /// Shows the dialog again with the data it holds (after a pick in the model).
        /// </summary>
        public DialogResult ShowDialog(bool refreshData)
        {
            if (refreshData)
                elementBrowser.RefreshConfiguration();
            return base.ShowDialog();
        }
    }
}
