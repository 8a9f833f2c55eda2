/*
 * Declares a controller variant of Modify2CommonCommandsCntroller whose setup step is replaced by
 * an empty one.
 */
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using System.Windows.Forms;
using System.Xml.Serialization;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataReader.DataReaderForRooms;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2.Controllers
{
    public class Modify2CommonCommandsCntrollerModlessBimView
    : Modify2CommonCommandsCntroller
    {
        /// <summary>
        /// The empty override never calls base.InitController, so no base setup runs for this
        /// variant.
        /// </summary>
        public override void InitController(ref ElementBrowserModify2 elementBrowser)
        {
        }
    }
}
