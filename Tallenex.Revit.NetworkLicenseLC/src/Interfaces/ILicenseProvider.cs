/*
 * Contract for obtaining, releasing and checking a license for a package and component.
 * CheckLicense also hands back a message through its out parameter.
 */
namespace Tallenex.Revit.NetworkLicenseLC.Interfaces
{
    public interface ILicenseProvider
    {
        bool GetLicense(Tallenex.Products.Package package, Tallenex.Products.Component component);
        void ReleaseLicense(bool fromIdle, Tallenex.Products.Package package, Tallenex.Products.Component component, bool showReleasingMessage = true, bool showMessage = true);
        bool CheckLicense(Tallenex.Products.Package package, Tallenex.Products.Component component, out string message);
    }
}
