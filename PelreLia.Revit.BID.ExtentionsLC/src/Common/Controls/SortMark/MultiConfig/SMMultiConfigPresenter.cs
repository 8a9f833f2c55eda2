/*
 * Connects a configuration view to a configuration repository. The constructor subscribes to the
 * six view events and then shows the repository's default configuration. Each handler reads the
 * view's current selection and calls the matching repository method. New, delete and rename then
 * show the list again, because those repository calls reload and replace the item objects the view
 * holds. Save and set-default leave the shown list as it is.
 */
using System;
using System.Linq;
using PelreLia.Revit.BID.ExtentionsLC.Common.ConfigurationFiles;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.Config;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.MultiConfig
{
    /// <summary>
    /// Connects the sort-mark form to the saved configurations: fills its list, opens the default
    /// one, and carries out its save, save-as, rename, delete and set-default requests.
    /// </summary>
    public class SMMultiConfigPresenter
    {
        private readonly IConfigurationView<DeserializedObjectFromFile<SMConfig>> _view;
        private readonly IConfigurationFilesRepository<SMConfig> _repository;

        public SMMultiConfigPresenter(IConfigurationView<DeserializedObjectFromFile<SMConfig>> view, IConfigurationFilesRepository<SMConfig> repository)
        {
            _view = view;
            _repository = repository;

            _view.ConfigurationChanged += View_ConfigurationChanged;
            _view.NewConfiguration += View_NewConfiguration;
            _view.SaveConfiguration += View_SaveConfiguration;
            _view.DeleteConfiguration += View_DeleteConfiguration;
            _view.RenameConfiguration += View_RenameConfiguration;
            _view.SetDefaultConfiguration += View_SetDefaultConfiguration;

            ShowConfigurations(_repository.GetDefaultConfig());
        }

        /// <summary>
        /// The selection is set in the freshly loaded list before its content is loaded. If the
        /// view reports no selection, the requested item is loaded instead.
        /// </summary>
        private void ShowConfigurations(DeserializedObjectFromFile<SMConfig> selected)
        {
            _view.LoadConfigurations(_repository.Configurations);
            _view.SetConfiguration(selected);
            _view.LoadConfiguration(_view.SelectedConfiguration ?? selected);
        }

        private static string AskName(string defaultName)
        {
            // A cancelled input box returns an empty string. Callers treat that, or a name of only
            // spaces once trimmed, as a cancel.
            return Microsoft.VisualBasic.Interaction.InputBox("Configuration name:", "Sort Mark", defaultName).Trim();
        }

        private void View_ConfigurationChanged(object sender, EventArgs e)
        {
            var selected = _view.SelectedConfiguration;
            if (selected != null)
                _view.LoadConfiguration(selected);
        }

        private void View_NewConfiguration(object sender, EventArgs e)
        {
            var selected = _view.SelectedConfiguration;
            string name = AskName(selected != null ? selected.Item.ConfigurationName : "");
            if (string.IsNullOrEmpty(name))
                return;
            // The selected configuration serves as the template; with nothing selected, the
            // repository makes a blank one.
            var created = _repository.New(selected, name);
            ShowConfigurations(created);
        }

        private void View_SaveConfiguration(object sender, EventArgs e)
        {
            _repository.Save(_view.SelectedConfiguration);
        }

        private void View_DeleteConfiguration(object sender, EventArgs e)
        {
            var selected = _view.SelectedConfiguration;
            // Checked here as well as in the repository, so deleting the built-in item neither
            // reloads nor redraws the list.
            if (selected == null || selected.Item.ConfigurationGUID == "-1")
                return;
            _repository.Delete(selected);
            // After deletion the first item, which is the built-in one, is shown.
            ShowConfigurations(_repository.Configurations.First());
        }

        private void View_RenameConfiguration(object sender, EventArgs e)
        {
            var selected = _view.SelectedConfiguration;
            if (selected == null || selected.Item.ConfigurationGUID == "-1")
                return;
            string name = AskName(selected.Item.ConfigurationName);
            if (string.IsNullOrEmpty(name))
                return;
            // The GUID is taken beforehand because the rename reloads the list; the renamed item
            // is found again by it and shown.
            string guid = selected.Item.ConfigurationGUID;
            _repository.Rename(selected, name);
            ShowConfigurations(_repository.Configurations.FirstOrDefault(x => x.Item.ConfigurationGUID == guid));
        }

        private void View_SetDefaultConfiguration(object sender, EventArgs e)
        {
            _repository.SetDefaultConfig(_view.SelectedConfiguration);
        }
    }
}
