/*
 * Exposes a configuration's name, a rename that reports success as a bool, its library location,
 * serialization name and a default-configuration controller.
 */
namespace PelreLia.Revit.BID.ExtentionsLC.Common.Interfaces
{
    public interface IMulticonfigurationController
    {
        string GetConfigurationName();

        bool ChangeConfigurationName(string newName);

        string GetLibraryLocation();

        string GetSerializationName();

        IDefaultConfigurationControler DefaultConfiguration { get; set; }
    }
}
