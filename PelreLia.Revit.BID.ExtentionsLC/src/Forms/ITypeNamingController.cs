/*
 * Declares showing a form for a family symbol and returning a NewTypeNaming.
 */
namespace PelreLia.Revit.BID.ExtentionsLC.Forms
{
    using Autodesk.Revit.DB;

    public interface ITypeNamingController
    {
        NewTypeNaming ShowForm(FamilySymbol fs);
    }
}
