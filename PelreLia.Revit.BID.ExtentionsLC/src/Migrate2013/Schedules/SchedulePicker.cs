/*
 * Declares an internal class whose only member is an empty parameterless constructor, so it holds
 * no state and does no work.
 */
using System.Windows.Forms;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsLC.Common;

namespace PelreLia.Revit.BID.ExtentionsLC.Migrate2013.Schedules
{
    class SchedulePicker
    {
        #region Constructor

        public SchedulePicker()
        {


        }
        #endregion

    }
}
