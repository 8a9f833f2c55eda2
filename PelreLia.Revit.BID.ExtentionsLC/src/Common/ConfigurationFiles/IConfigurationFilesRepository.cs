using System.Collections.Generic;
namespace PelreLia.Revit.BID.ExtentionsLC.Common.ConfigurationFiles
{
    /// <summary>
    /// Interface of repository which stores .XML files
    /// </summary>
    /// <typeparam name="T">type of saved object in .XML file</typeparam>
    public interface IConfigurationFilesRepository<T>
    {
        /// <summary>
        /// Gets loaded configurations
        /// </summary>
        IEnumerable<DeserializedObjectFromFile<T>> Configurations { get; }

        /// <summary>
        /// Saves specified item
        /// </summary>
        /// <param name="item">specified item to be saved</param>
        void Save(DeserializedObjectFromFile<T> item);

        /// <summary>
        /// Deletes specified item
        /// </summary>
        /// <param name="item">specified item to be deleted</param>
        void Delete(DeserializedObjectFromFile<T> item);

        /// <summary>
        /// Renames specified item
        /// </summary>
        /// <param name="item">item to be renamed</param>
        /// <param name="newName">new item's name</param>
        void Rename(DeserializedObjectFromFile<T> item, string newName);

        /// <summary>
        /// Creates new item with the values of specified item and new name
        /// </summary>
        /// <param name="itemFrom">item for values for new item</param>
        /// <param name="configurationName">new item's name</param>
        /// <returns>new item</returns>
        DeserializedObjectFromFile<T> New(DeserializedObjectFromFile<T> itemFrom, string configurationName);

        /// <summary>
        /// Gets item which name is specified as default one
        /// </summary>
        /// <returns>item specified as default one</returns>
        DeserializedObjectFromFile<T> GetDefaultConfig();

        /// <summary>
        /// Sets specified value as default one
        /// </summary>
        /// <param name="item">item specified as default one</param>
        void SetDefaultConfig(DeserializedObjectFromFile<T> item);

        /// <summary>
        /// Reloads configuration files
        /// </summary>
        void ReLoad();
    }
}
