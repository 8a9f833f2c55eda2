/*
 * Defines the general license status values; NoFree, with the explicit value 1, is the only one
 * declared.
 */
using Tallenex.Revit.NetworkLicenseLC.SerializableObjects;
using Tallenex.Revit.NetworkLicenseLC.Forms;
using Tallenex.Revit.NetworkLicenseLC.Classes;
using Tallenex.Revit.NetworkLicenseLC.Interfaces;
using Tallenex.Revit.NetworkLicenseLC.Classes.Util;

namespace Tallenex.Revit.NetworkLicenseLC.Classes
{
    public enum GeneralLicenseStatus
    {
        NoFree = 1,
    }
}
