/*
 * Declares one setup call taking the form, Revit command data, documents, elements and the
 * selected set; it may replace the ref ElementBrowser and returns a bool.
 */
namespace PelreLia.Revit.BID.ExtentionsLC.Common.Interfaces
{
    using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;
    using System.Collections.Generic;
    using System.Windows.Forms;

    public interface IElementBrowserDataProceeder
    {
        bool InitElementBrowserData(Form form, ExternalCommandData commandData, List<Document> allDocuments,
                                        List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements,
                                        ref ElementBrowser elementBrowser);
    }
}
