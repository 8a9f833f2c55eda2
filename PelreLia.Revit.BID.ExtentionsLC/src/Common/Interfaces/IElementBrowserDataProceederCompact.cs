/*
 * Same setup shape as IElementBrowserDataProceeder, but the ref argument is an
 * ElementBrowserCompact, so implementations work with the compact browser instead.
 */
namespace PelreLia.Revit.BID.ExtentionsLC.Common.Interfaces
{
    using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;
    using System.Collections.Generic;
    using System.Windows.Forms;

    public interface IElementBrowserDataProceederCompact
    {
        bool InitElementBrowserData(Form form, ExternalCommandData commandData, List<Document> allDocuments,
                                        List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements,
                                        ref ElementBrowserCompact elementBrowser);
    }
}
