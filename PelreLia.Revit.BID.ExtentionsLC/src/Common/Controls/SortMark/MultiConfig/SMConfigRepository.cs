/*
 * Keeps the sort-mark configurations of one Revit category in a folder named after its built-in
 * category under the given directory. ReLoad rebuilds the list with a fresh built-in configuration
 * at index 0, followed by every configuration read from that folder. New, Rename and Delete reload
 * afterwards, which replaces the item objects, so callers must look items up again in
 * Configurations. The built-in configuration, marked by the GUID "-1", is refused by Save, Delete
 * and Rename, and GetDefaultConfig falls back to it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsLC.Common.ConfigurationFiles;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.Config;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.MultiConfig
{
    /// <summary>
    /// The saved sort-mark configurations of one category: one XML file each in the category's
    /// folder under the configurations directory, plus a built-in configuration (GUID "-1") that
    /// is never written.
    /// </summary>
    public class SMConfigRepository : IConfigurationFilesRepository<SMConfig>
    {
        private readonly string _directory;
        private readonly Category _category;
        private readonly string _parameterName;
        private List<DeserializedObjectFromFile<SMConfig>> _configurations = new List<DeserializedObjectFromFile<SMConfig>>();

        public SMConfigRepository(string configurationsDirectory, Category category, string parameterName)
        {
            _category = category;
            _parameterName = parameterName;
            // The folder name is the BuiltInCategory enum name of the category id; for example,
            // the doors category uses a folder named OST_Doors. An id with no enum member gives
            // its number as text.
            _directory = Path.Combine(configurationsDirectory, ((BuiltInCategory)category.Id.IntegerValue).ToString());
            ReLoad();
        }

        public IEnumerable<DeserializedObjectFromFile<SMConfig>> Configurations
        {
            get { return _configurations; }
        }

        public void ReLoad()
        {
            _configurations = new List<DeserializedObjectFromFile<SMConfig>>();

            // Rebuilt on each reload, so any in-memory edits to the built-in item are dropped.
            var builtIn = new SMConfig(_category, _parameterName);
            builtIn.ConfigurationGUID = "-1";
            builtIn.ConfigurationName = "Default";
            // Its path is computed but nothing is written there, since Save skips the "-1" GUID.
            _configurations.Add(new DeserializedObjectFromFile<SMConfig>(builtIn, Path.Combine(_directory, builtIn.GetConfigurationFileName())));

            if (!Directory.Exists(_directory))
                return;
            // A null result leaves only the built-in item in the list.
            var loaded = new SerializedTypeProvider(_directory).GetObjectsAndFileInfoFromPath<SMConfig>();
            if (loaded == null)
                return;
            foreach (var item in loaded)
            {
                // The target parameter and category are not stored in the file.
                item.Item.PredefinedParameters.ParameterSortMark.InternalName = _parameterName;
                item.Item.CategoryName = _category.Name;
                item.Item.CategoryId = _category.Id.IntegerValue;
                _configurations.Add(item);
            }
        }

        public void Save(DeserializedObjectFromFile<SMConfig> item)
        {
            // Writes to the path the item was loaded or created with; the list is not reloaded.
            if (item == null || item.Item.ConfigurationGUID == "-1")
                return;
            Directory.CreateDirectory(_directory);
            item.Item.Save(item.FileInformation.FullName);
        }

        public void Delete(DeserializedObjectFromFile<SMConfig> item)
        {
            if (item == null || item.Item.ConfigurationGUID == "-1")
                return;
            if (item.FileInformation.Exists)
                item.FileInformation.Delete();
            ReLoad();
        }

        public void Rename(DeserializedObjectFromFile<SMConfig> item, string newName)
        {
            if (item == null || item.Item.ConfigurationGUID == "-1" || string.IsNullOrEmpty(newName))
                return;
            // The old file is removed before saving because the new file name is taken from the
            // configuration, which now carries the new name.
            if (item.FileInformation.Exists)
                item.FileInformation.Delete();
            item.Item.ConfigurationName = newName;
            Directory.CreateDirectory(_directory);
            item.Item.Save(Path.Combine(_directory, item.Item.GetConfigurationFileName()));
            ReLoad();
        }

        public DeserializedObjectFromFile<SMConfig> New(DeserializedObjectFromFile<SMConfig> itemFrom, string configurationName)
        {
            // Round-tripping the source through its serialized text gives a new object to modify.
            // Without a source, a blank configuration for this category is made.
            SMConfig config = itemFrom != null
                ? SMConfig.DeSerialize(itemFrom.Item.Serialize(), _parameterName)
                : new SMConfig(_category, _parameterName);
            config.ConfigurationGUID = Guid.NewGuid().ToString();
            config.ConfigurationName = configurationName;
            Directory.CreateDirectory(_directory);
            string path = Path.Combine(_directory, config.GetConfigurationFileName());
            config.Save(path);
            ReLoad();
            // Looked up by GUID in the reloaded list, since ReLoad replaced every item object; the
            // result is null if the saved file is not read back.
            return _configurations.FirstOrDefault(x => x.Item.ConfigurationGUID == config.ConfigurationGUID);
        }

        /// <summary>
        /// The configuration last set as default, or the built-in one.
        /// </summary>
        public DeserializedObjectFromFile<SMConfig> GetDefaultConfig()
        {
            // Matched by name, not GUID. With two configurations of the same name the first one
            // wins, and a name with no match falls back to the built-in item at index 0.
            string name = DefaultConfigurationNameProvider.GetDefaultConfigInfo(_directory).ConfigurationName;
            return _configurations.FirstOrDefault(x => x.Item.ConfigurationName == name) ?? _configurations[0];
        }

        public void SetDefaultConfig(DeserializedObjectFromFile<SMConfig> item)
        {
            if (item == null)
                return;
            // The folder is created first so the default setting can be written even before any
            // configuration file exists.
            Directory.CreateDirectory(_directory);
            var provider = DefaultConfigurationNameProvider.GetDefaultConfigInfo(_directory);
            provider.ConfigurationName = item.Item.ConfigurationName;
            provider.Persist();
        }
    }
}
