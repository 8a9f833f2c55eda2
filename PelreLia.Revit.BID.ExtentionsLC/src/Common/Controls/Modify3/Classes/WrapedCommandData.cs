/*
 * Wraps a Revit ExternalCommandData in one public field.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify3.Classes
{
    public class WrapedCommandData
    {
        public ExternalCommandData commandData;

    }
}
