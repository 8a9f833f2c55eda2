/*
 * Declares AttachKeynote as an empty class with no members or behavior.
 */
using System.Windows.Forms;
using Autodesk.Revit.DB;

using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2MenuCommands
{
    public class AttachKeynote
    {
    }
}
