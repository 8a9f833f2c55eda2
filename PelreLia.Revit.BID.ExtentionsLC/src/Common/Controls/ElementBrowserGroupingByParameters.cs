/*
 * Declares a browser control derived from ElementBrowser whose empty parameterless constructor
 * adds nothing to what the base class sets up.
 */
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using UI = Autodesk.Revit.UI;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
    public class ElementBrowserGroupingByParameters : ElementBrowser
    {
        public ElementBrowserGroupingByParameters()
        {

        }
    }
}
