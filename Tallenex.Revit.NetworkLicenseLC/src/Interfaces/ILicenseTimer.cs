/*
 * Contract for a license timer that can be reset.
 */
namespace Tallenex.Revit.NetworkLicenseLC.Interfaces
{
    public interface ILicenseTimer
    {
        void ResetTimer();
    }
}
