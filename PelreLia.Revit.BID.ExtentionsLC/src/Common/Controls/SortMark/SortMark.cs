/*
 * Numbers the Sort Mark parameter of Revit elements in one category, using a configuration the
 * user picks in a modal dialog. The caller passes a category, the parameter name, an optional
 * element list and a default configuration folder. The method gathers every element of the
 * category and builds an SMConfig from their parameters. It then opens FormSortMark with a
 * multi-configuration presenter over files loaded for the category. When the user confirms,
 * SMNumbering writes the marks and returns the elements in sorted order. It returns false without
 * numbering if no elements exist, the Sort Mark parameter is missing or the dialog is not
 * confirmed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.Config;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.Controllers;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.Forms;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark
{

    public class SortMark
    {
        /// <summary>
        /// Convenience overload for callers that do not need the sorted list; the out list from the
        /// full overload is discarded.
        /// </summary>
        public static bool Sort(Autodesk.Revit.UI.ExternalCommandData commandData, Category category, string parameterName, ref List<Element> sortElements, string defaultConfigurationPath, bool setFormLocationByMouse = false, bool setSortByLines = true)
        {
            List<Element> _temp; ;
            return Sort(commandData, category, parameterName, ref sortElements, out _temp, defaultConfigurationPath, setFormLocationByMouse, setSortByLines);
        }

        public static bool Sort(Autodesk.Revit.UI.ExternalCommandData commandData, Category category, string parameterName, ref List<Element> sortElements, out List<Element> sortedElements, string defaultConfigurationPath, bool setFormLocationByMouse = false, bool setSortByLines = true)
        {
            sortedElements = new List<Element>();

            // All elements of the category in the active document are collected, even when the
            // caller passes a narrower sortElements list; parameter discovery and the "all
            // selected" flag below both depend on this full set.
            List<Element> _sortAllElements = SortMarkCommon.GetElementsByCategory(commandData.Application.ActiveUIDocument.Document, category);
            if (_sortAllElements.Count == 0)
            {
                Microsoft.VisualBasic.Interaction.MsgBox("Elements not found.", Microsoft.VisualBasic.MsgBoxStyle.OkOnly, null);
                return false;
            }
            SMConfig _config = null;
            // The category's BuiltInCategory is kept to choose which configuration files the
            // preloader makes available further down.
            var _bic = (BuiltInCategory)category.Id.IntegerValue;
            if (_config == null)
            {
                _config = new SMConfig(category, parameterName);
            }

            // Sub-numbering and enums are switched on only for structural framing and structural
            // columns, and off for every other category; the form receives these flags a few lines
            // later.
            if (category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFraming | category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralColumns)
            {
                _config.EnableSubNumbering = true;
                _config.EnableEnums = true;
            }
            else
            {
                _config.EnableSubNumbering = false;
                _config.EnableEnums = false;
            }


            // Parameters are read from every element of the category, so the form can offer any
            // parameter found in the category, not only those on the elements being numbered.
            var _paramGetter = SMParameterAnalizer.CollectParameters(_config, _sortAllElements);

            _config.SetSortByLines(setSortByLines);

            // Runs after parameter collection, so the configuration is checked against parameters
            // that really occur on the elements.
            _config.FixAndRemoveNonAvailableParams(_paramGetter);

            // Without the Sort Mark parameter nothing can be written, so the method stops before
            // any dialog is shown.
            if (!_config.PredefinedParameters.ParameterSortMark.Exists)
            {
                Microsoft.VisualBasic.Interaction.MsgBox("SortMark parameter '" +_config.PredefinedParameters.ParameterSortMark.InternalName + "' does not exists!", Microsoft.VisualBasic.MsgBoxStyle.OkOnly, null);
                return false;
            }
            // A null list means "number everything"; because sortElements is passed by ref, the
            // caller's variable then holds the full category list.
            if (sortElements == null)
            {
                sortElements = _sortAllElements;
            }

            _config.SetData(commandData);

            // The third argument is true when the caller's list covers the whole category, for
            // example 12 of 12 elements; with 5 of 12 it is false, and the count of 5 is passed on
            // as well.
            FormSortMark _formSortMark = new FormSortMark(_paramGetter, ref _config, sortElements.Count == _sortAllElements.Count, sortElements.Count);
            _formSortMark.SetFormLocationByMouse = setFormLocationByMouse;
            _formSortMark._commandData = commandData;
            _formSortMark.EnableSubNumbering = _config.EnableSubNumbering;
            _formSortMark.EnableEnums = _config.EnableEnums;
            _formSortMark.PredefinedParameters = _config.PredefinedParameters;
            _formSortMark.setSortByLines = setSortByLines;

            var _preloader = new PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.MultiConfig.SMConfigFilesPreloader(defaultConfigurationPath, PelreLia.Revit.BID.ExtentionsLC.Utilities.ApplicationData.GetApplicationDataAndToolFolder());
            _preloader.LoadNeededFilesToDestination(_bic);

            // The repository reads configurations from the preloader's destination folder, so
            // LoadNeededFilesToDestination must run before it is created.
            var _repository = new PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.MultiConfig.SMConfigRepository(_preloader.DestinationDirectory, category, parameterName);
            // The presenter is attached to the form before ShowDialog, so the saved configurations
            // are in place when the modal dialog opens.
            var _presenter = new PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.MultiConfig.SMMultiConfigPresenter(_formSortMark, _repository);

            _formSortMark.ShowDialog();

            if (_formSortMark.DialogResult != DialogResult.OK)
                return false;

            // The configuration chosen in the dialog replaces the one built above, so any edits
            // made in the form are what drives the numbering.
            _config = _formSortMark.SelectedConfiguration.Item;

            _formSortMark.Close();

            // we need to place again Configuration data after the form is closed...
            _config.SetData(commandData);

            // A progress display stays up while SMNumbering writes the marks into sortedElements
            // and is hidden again before returning true.
            ProgressUtilities.Show(Ac.Mui.Localization.GetString("messgeUpdatingProject"));
            SMNumbering.SortMarkElements(sortElements, _config, out sortedElements);
            Ac.Gui.Forms.Progress.Hide();
            return true;
        }
    }
}
