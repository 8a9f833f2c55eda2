/*
 * Declares a subclass of ElementBrowserModify2 whose only member is an empty parameterless
 * constructor, so it behaves exactly like the base control and inherits its menus and handlers.
 */
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.CategoryConfiguration
{
    public class CategoryConfiguration_EB2Inherited : ElementBrowserModify2
    {
        public CategoryConfiguration_EB2Inherited()
        {
        }
    }
}
