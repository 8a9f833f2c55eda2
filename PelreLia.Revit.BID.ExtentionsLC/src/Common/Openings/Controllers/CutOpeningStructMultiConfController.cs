/*
 * Adapts the modeless configuration controller for opening cutting. It keeps
 * SortFilterController.FromSelection false at construction and on each refresh, and replaces the
 * base refresh of the browser configuration with an optional caller-supplied callback.
 */
using System;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataSerializations;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2.Controllers.ModifyModlessFormControls;


namespace PelreLia.Revit.BID.ExtentionsLC.Common.Openings.Controllers
{
    class CutOpeningStructMultiConfController : Modless_MulticonfigurationController
    {

        /// <summary>
        /// Called on refresh with an empty string. Its return value is ignored.
        /// </summary>
        public Func<string, bool> refreshCallback;


        public CutOpeningStructMultiConfController(string ConfigurationFolder)
            : base(ConfigurationFolder)
        {


            // Any exception here, for example a null SortFilterController, is swallowed so
            // construction still succeeds.
            try
            {
                this.SortFilterController.FromSelection = false;
            }
            catch
            {


            }
        }


        /// <summary>
        /// Unlike the base version, this does not call _elementBrowser.RefreshConfiguration. It
        /// runs refreshCallback and then reapplies the sort filter when the controllers exist,
        /// swallowing any exception.
        /// </summary>
        public override void CloseDataRefresh()
        {
            if (this.SortFilterController != null)
            {
                this.SortFilterController.FromSelection = false;
            }
            try
            {
                if (refreshCallback != null)
                {
                    refreshCallback("");
                }
                if (_elementBrowser.FormMultiConfigurationController != null)
                {
                    if (_elementBrowser.FormMultiConfigurationController.SortFilterController != null)
                    {
                        _elementBrowser.FormMultiConfigurationController.SetSortFilter();
                    }
                }
            }
            catch
            {


            }
        }


    }
}
