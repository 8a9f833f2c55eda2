/*
 * Declares an AssignSpace class whose only member is an empty parameterless constructor.
 */
using System.Windows.Forms;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.AssignSpaceToZone
{
    public class AssignSpace
    {
        public AssignSpace()
        {
        }
    }
}
