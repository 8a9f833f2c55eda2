/*
 * Reuses the documents box and type browser of MCategoryBrowserForm and adds a search panel whose
 * results narrow the browser. InitializeForSpecifiedFamilies stores the command data and active
 * document, fills the documents table and hands the given types to ShowElementTypes. Picking
 * another document goes through the ShowDocument override, which collects that document's
 * non-family types and calls the same method. Finished searches report back through SearchDone.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Forms
{
    /// <summary>
    /// The modeless browser of system (non-family) types, with a search panel above the tree.
    /// </summary>
    public partial class MElementTypeBrowserForm : MCategoryBrowserForm
    {
        public MElementTypeBrowserForm()
        {
            InitializeComponent();
            if (!this.DesignMode) Ac.Mui.Localization.SetControlsText(this);
            // Every finished search calls SearchDone with the found type ids, the request and
            // whether to report an empty result.
            searchControl.SetSearchCallback(new System.Action<HashSet<ElementId>, MSearchRequestManager, bool>(SearchDone));
        }

        /// <summary>
        /// Shows the given element types of the active document under the given categories.
        /// </summary>
        public void InitializeForSpecifiedFamilies(ExternalCommandData commandData, HashSet<ElementId> elementTypes, HashSet<ElementId> categories)
        {
            _commandData = commandData;
            _document = commandData.Application.ActiveUIDocument.Document;
            FillDocumentsTable();
            ShowElementTypes(elementTypes, categories);
        }

        private void ShowElementTypes(HashSet<ElementId> elementTypes, HashSet<ElementId> categories)
        {
            // The whole sequence runs each time a document is shown, so the search panel is reset
            // to the new document and its types along with the browser.
            searchControl.SetCommandData(_commandData);
            searchControl.SetDocument(_document);
            searchControl.SetFamilyIdHash(elementTypes);
            searchControl.InitializeDefaultSearchTypes();
            searchControl.InitializeDefaultSearchCondition();
            elementTypeBrowserControl.Init(_commandData, _document, categories, elementTypes, true);
        }

        /// <summary>
        /// Shows the system types (element types other than family types) of the chosen document.
        /// </summary>
        protected override void ShowDocument(int hashCode)
        {
            foreach (Document doc in _commandData.Application.Application.Documents)
            {
                if (doc.GetHashCode() != hashCode)
                    continue;
                _document = doc;
                HashSet<ElementId> categories = new HashSet<ElementId>();
                HashSet<ElementId> elementTypes = new HashSet<ElementId>();
                // Only types that have a category and are not FamilySymbol are kept. For example,
                // a document with two wall types and one door type yields the two wall type ids
                // and only the Walls category id.
                foreach (Element el in new FilteredElementCollector(doc).OfClass(typeof(ElementType)).ToElements())
                {
                    if (el.Category != null && !(el is FamilySymbol))
                    {
                        categories.Add(el.Category.Id);
                        elementTypes.Add(el.Id);
                    }
                }
                ShowElementTypes(elementTypes, categories);
                return;
            }
        }

        private void SearchDone(HashSet<ElementId> foundTypes, MSearchRequestManager searchRequest, bool showMessage)
        {
            elementTypeBrowserControl.SetFilteredElementTypes(foundTypes);
            // An empty result leaves the browser filtered to nothing; the message appears only
            // when the search asked for it.
            if (foundTypes.Count == 0 && showMessage)
                MessageBoxUtilities.ShowMessage("messageNothingFound", MessageBoxIcon.Information);
        }
    }
}
