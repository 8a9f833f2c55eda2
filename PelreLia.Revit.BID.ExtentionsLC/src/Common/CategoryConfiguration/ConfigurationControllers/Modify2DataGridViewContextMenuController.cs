/*
 * A context-menu controller for the Modify2 data grid that adds nothing to its base: the
 * constructor is empty and the menu setup only calls the base version.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2.Controllers;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2MenuCommands;


namespace PelreLia.Revit.BID.ExtentionsLC.Common.CategoryConfiguration.ConfigurationControllers
{
    public class Modify2DataGridViewContextMenuController : Modify2CommonCommandsCntroller
    {
        //------- CONSTRUCTORS -------
        #region CONSTRUCTORS

        public Modify2DataGridViewContextMenuController()
        { 
            
        }
        #endregion

        //------- METHODS -------
        #region METHODS

        public override void InitalizeMenuCommands()
        {
            // Because the override only calls the base, the menu commands are the same as in
            // Modify2CommonCommandsCntroller.
            base.InitalizeMenuCommands();
        }


        #endregion
    }
}
