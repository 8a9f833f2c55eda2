/*
 * Declares one initialization call that receives the ElementBrowser by ref, so an implementation
 * may replace the caller's instance.
 */
namespace PelreLia.Revit.BID.ExtentionsLC.Common.Interfaces
{
    using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;
    using PelreLia.Revit.BID.ExtentionsLC.Common.FormulaCalculator;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;

    public interface IFormModifyElementsGroupingByParametersController
    {
        void InitController(ref ElementBrowser elementBrowser);
    }
}
