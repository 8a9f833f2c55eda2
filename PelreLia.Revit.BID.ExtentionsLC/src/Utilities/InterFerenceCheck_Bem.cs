/*
 * Handles selection changes in the browser tree for interference checks. With the dynamic section
 * box on, the active view's section box is cropped to the levels of the elements listed in the
 * browser grid. With it off, the box is restored through ResetSectionBox and the view redrawn.
 * Every exception in the handler is swallowed.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

using System;
using System.Windows.Forms;
using Panel = System.Windows.Forms.Panel;

using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;




namespace PelreLia.Revit.BID.ExtentionsLC.Utilities
{
    public class InterFerenceCheck_Bem : InterFerenceCheck_BidBrowserElementManager
    {
        public InterFerenceCheck_Bem(BidBrowserModify2 formBidBrowser, string elementObjectColumnName, ExternalCommandData commandData, Panel panel, string transactionName)
            : base(formBidBrowser,  elementObjectColumnName, commandData, panel, transactionName)
        {
        }
        public override void _bidBrowser_TreeAfterSelect(object sender, EventArgs e)
        {
            try
            {
                if (_dynamicSectionBoxStatus)
                {
                    _dynamicSectionBox.BoxLevelsWithSelectedElements(_bidBrowser.dataGridView, _objectColumnName, _document);
                }
                else if (_dynamicSectionBox != null)
                {
                    _dynamicSectionBox.ResetSectionBox();
                    _uidoc.RefreshActiveView();
                }

            }
            catch
            {
            }
        }






    }
}
