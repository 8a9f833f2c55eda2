/*
 * Lets the user pick a family type in a category browser dialog and adds that type's row to the
 * grid of the symbol browser given to Init. Init must run before the Add button is used, because
 * the click handler reads the document, command data and browser stored there. The dialog is built
 * on the first click and reused on later clicks. The chosen symbol becomes a one-row data table,
 * built from the browser's column and parameter collections, and those rows go into the browser's
 * own table and grid.
 */
using PelreLia.Revit.BID.ExtentionsLC.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SD = System.Drawing;

 

 
namespace PelreLia.Revit.BID.ExtentionsLC.InsertElements.ByCategory
{

  public partial class FamilySymbolManagementControl : UserControl
  {
    private ExternalCommandData _commandData;
    private Document _document;
    private ElementBrowser4Symbols _elementBrowser4Symbols;
    /// <summary>
    /// Cleared at the start of each Add click, so it stays null when the dialog is cancelled or the
    /// picked element is not a FamilySymbol.
    /// </summary>
    public FamilySymbol FamilySymbolElement = null;
    CategoryBrowserForm catBrowserForm;

    public FamilySymbolManagementControl()
    {
      InitializeComponent();
    }

    private void buttonAdd_Click(object sender, EventArgs e)
    {
      FamilySymbolElement = null;
      // Built only once, so later clicks reuse the same form and its state, and the category set
      // is not reloaded.
      if (catBrowserForm == null)
      {
        catBrowserForm = new CategoryBrowserForm(null);
        catBrowserForm.EnableDragDropWithSymbolPlace = true;
        catBrowserForm.ShowKeepOldDimensionsCheckBox(false);
        catBrowserForm.buttonEditFamilySetVisible(false);
        catBrowserForm.buttonCloseVisible(true);
        catBrowserForm.buttonOkVisible(true);
        catBrowserForm.SetReselectLeavesForWindowsCase(false);

        HashSet<ElementId> cats = new HashSet<ElementId>();
        // Fills cats through the ref argument with categories taken from the document.
        CategoryBrowserForm.FillCategories(_document, ref cats, null, null);
        catBrowserForm.Initialize(_commandData, cats);
        Ac.Gui.Forms.Progress.Hide();
        catBrowserForm.Text = Common.ConfigAppDomain.GetActiveFunction();
      }
      DialogResult result = catBrowserForm.ShowDialog();
      if (result == DialogResult.OK)
      {
        try
        {
          Element element = Common.ElementInfoCS.GetElement(_document, catBrowserForm.SelectedElementId);
          FamilySymbolElement = element as FamilySymbol;

          ElementsToDataTable4Symbols elementsToDataTable4Symbols = new ElementsToDataTable4Symbols(false);
          List<Common.ElementInfoCS> einfos = new List<Common.ElementInfoCS>();

          Common.ElementInfoCS einfo = new Common.ElementInfoCS(FamilySymbolElement, true) { ReadOnly = true };
          einfos.Add(einfo);
          List<Document> docs = new List<Document>(1);
          docs.Add(_document);

          // The browser's parameter collections are passed by ref, so building the table can
          // change them.
          System.Data.DataTable dataTable =
            elementsToDataTable4Symbols.BuildTable(
              einfos,
              _elementBrowser4Symbols.hiddenColumns,
              ref _elementBrowser4Symbols.allParameters,
              ref _elementBrowser4Symbols.commonParameters,
              _elementBrowser4Symbols._allDocuments,
              false,
              true,
              ref _elementBrowser4Symbols.groupingParameters);

          if (dataTable != null && dataTable.Rows.Count > 0)
          {
            foreach (System.Data.DataRow row in dataTable.Rows)
            {
              // When a row cannot be converted, a warning shows and the handler returns, skipping
              // the grid update while rows added earlier stay in _dataTable.
              System.Data.DataRow newRow =_elementBrowser4Symbols.SetRowData(row);
              if (newRow == null)
              {
                Utilities.MessageBoxUtilities.ShowMessage("messageNoRules", MessageBoxIcon.Warning);
                return;
              }
              _elementBrowser4Symbols._dataTable.Rows.Add(newRow);
            }
          }
          _elementBrowser4Symbols.AddNewDataRowsToGrid(dataTable);
        }
        catch (Exception ex)
        {
          Utilities.DebugUtilities.WriteLine(" aaaa  ", ex);
        }
      }
    }

    private void buttonLoad_Click(object sender, EventArgs e)
    {

    }

    private void buttonConfigure_Click(object sender, EventArgs e)
    {

    }
    /// <summary>
    /// Reads the active document through commandData, so an active UI document must exist when this
    /// is called.
    /// </summary>
    public void Init(ExternalCommandData commandData, ElementBrowser4Symbols elementBrowser4Symbols)
    {
      _commandData = commandData;
      _document = _commandData.Application.ActiveUIDocument.Document;
      _elementBrowser4Symbols = elementBrowser4Symbols;
    }
  }

}
