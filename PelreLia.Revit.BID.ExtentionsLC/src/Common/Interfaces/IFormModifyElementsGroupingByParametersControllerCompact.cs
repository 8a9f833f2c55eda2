/*
 * Same initialization call, taking an ElementBrowserCompact by ref.
 */
namespace PelreLia.Revit.BID.ExtentionsLC.Common.Interfaces
{
    using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;

    public interface IFormModifyElementsGroupingByParametersControllerCompact
    {
        void InitController(ref ElementBrowserCompact elementBrowser);
    }
}
