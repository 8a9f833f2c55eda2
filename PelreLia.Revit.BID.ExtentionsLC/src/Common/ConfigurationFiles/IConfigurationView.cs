using System;
using System.Collections.Generic;
namespace PelreLia.Revit.BID.ExtentionsLC.Common.ConfigurationFiles
{
    /// <summary>
    /// Interface for the configurations' view
    /// </summary>
    /// <typeparam name="T">Type of the configuration to be stored</typeparam>
    public interface IConfigurationView<T>
    {
        /// <summary>
        /// Gets or sets selected configuration
        /// </summary>
        T SelectedConfiguration { get; set; }

        /// <summary>
        /// Takes the whole set of configurations at once.
        /// </summary>
        void LoadConfigurations(IEnumerable<T> configurations);

        /// <summary>
        /// Takes a single configuration, unlike LoadConfigurations.
        /// </summary>
        void LoadConfiguration(T configuration);

        /// <summary>
        /// Takes one item of type T, the same type as SelectedConfiguration.
        /// </summary>
        void SetConfiguration(T item);

        /// <summary>
        /// Occurs on configuration changed event
        /// </summary>
        event EventHandler ConfigurationChanged;

        /// <summary>
        /// Occurs on new configuration event
        /// </summary>
        event EventHandler NewConfiguration;

        /// <summary>
        /// Occurs on save configuration event
        /// </summary>
        event EventHandler SaveConfiguration;

        /// <summary>
        /// Occurs on delete configuration event
        /// </summary>
        event EventHandler DeleteConfiguration;

        /// <summary>
        /// Occurs on rename configuration event
        /// </summary>
        event EventHandler RenameConfiguration;

        /// <summary>
        /// Occurs on set default configuration event
        /// </summary>
        event EventHandler SetDefaultConfiguration;
    }
}
