/*
 * Specializes the grid element manager for quantity analysis. The constructor hands the panel to
 * the base class, and GenerateMenuDl only sets the loaded flag that the base selection handlers
 * check.
 */
using System;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using Panel = System.Windows.Forms.Panel;

namespace PelreLia.Revit.BID.ExtentionsLC.BID.AnalyzeQuantities
{
    internal class BidBrowserElementManagerAQ1 : BidBrowserElementManager
    {
        public BidBrowserElementManagerAQ1(BidBrowser formBidBrowser, string elementObjectColumnName, ExternalCommandData commandData, Panel panel)
            : base(formBidBrowser, elementObjectColumnName, commandData, panel)
        { 

        }

        private void miShowElementById_Click(object sender, EventArgs e)
        { }

        /// <summary>
        /// Marks the manager as loaded
        /// </summary>
        public void GenerateMenuDl()
        {
            // Unlike GenerateElementSelectionFunction, this creates no checkbox, menu items or
            // grid event handlers. It only sets the flag.
            _isLoaded = true;
        }
    }
}
