/*
 * Copies sort-mark configuration files for one category from a source tree into a destination
 * tree, skipping configurations whose GUID the destination already records. The constructor
 * resolves both roots once, under each directory's "Configurations" folder: the region subfolder
 * if it exists in the source, otherwise "Common". LoadNeededFilesToDestination appends the
 * category name to both roots and reads SMConfig objects with their file info from the source. It
 * copies each new one without overwriting, then persists the updated GUID list to the destination.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Serialization;

using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.Config;
using System.Windows.Forms;

using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using PelreLia.Revit.BID.ExtentionsLC.Common.ConfigurationFiles;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.MultiConfig
{
    public class SMConfigFilesPreloader
    {
        private string _sourceDirectory;
        public string SourceDirectory
        {
            get { return _sourceDirectory; }
            set { _sourceDirectory = value; }
        }
        private string _destinationDirectory;
        public string DestinationDirectory
        {
            get { return _destinationDirectory; }
            set { _destinationDirectory = value; }
        }

        public SMConfigFilesPreloader(string sourceDirectory, string destinationDirectory)
        {
            var configSourceDir = Path.Combine(sourceDirectory, "Configurations");
            var configDestDir = Path.Combine(destinationDirectory, "Configurations");

            var regionName = RegionUtilities.GetRegionName("Common");
            // The choice is made by testing only the source folder; the destination gets the same
            // subfolder name whether or not it exists yet.
            if (Directory.Exists(Path.Combine(configSourceDir, regionName)))
            {
                _sourceDirectory = Path.Combine(configSourceDir, regionName);
                _destinationDirectory = Path.Combine(configDestDir, regionName);
            }
            else
            {
                _sourceDirectory = Path.Combine(configSourceDir, "Common");
                _destinationDirectory = Path.Combine(configDestDir, "Common");
            }
        }

        public void LoadNeededFilesToDestination(BuiltInCategory bic)
        {
            try
            {
                // The category folder is the enum name, so BuiltInCategory.OST_PipeFitting reads
                // from ".../Common/OST_PipeFitting".
                var sourceDirectory = Path.Combine(_sourceDirectory, bic.ToString());
                var destDirectory = Path.Combine(_destinationDirectory, bic.ToString());

                if (Directory.Exists(sourceDirectory))
                {
                    InputOutputUtilities.CreateDirectory(destDirectory);
                    // The GUIDs already in the destination are read before copying, so
                    // configurations present there are skipped.
                    var existingConfigs = ExistingConfigurationsInDir.GetFromDirectory(destDirectory);
                    var preloader = new SerializedTypeProvider(sourceDirectory);
                    var configurationsOnDir = preloader.GetObjectsAndFileInfoFromPath<SMConfig>();
                    if (configurationsOnDir != null)
                    {
                        foreach (var config in configurationsOnDir)
                        {
                            try
                            {
                                // Each copied GUID is added to the list, so a second source file
                                // with the same GUID is skipped too.
                                if (!existingConfigs.ConfigurationsGUIDS.Any(x => x == config.Item.ConfigurationGUID))
                                {
                                    // With overwrite false, a file of the same name in the
                                    // destination makes CopyTo throw; the inner catch then skips
                                    // that configuration without recording its GUID.
                                    var fileInfo = config.FileInformation.CopyTo(Path.Combine(destDirectory, config.FileInformation.Name), false);
                                    if (fileInfo != null)
                                        existingConfigs.ConfigurationsGUIDS.Add(config.Item.ConfigurationGUID);
                                }
                            }
                            catch { continue; }
                        }
                        // Runs once after the loop, and only when the source yielded a collection.
                        // Any exception before this point ends the load silently and nothing is
                        // persisted.
                        existingConfigs.Pesist(destDirectory);
                    }
                }
            }
            catch { }
        }
    }
}
