/*
 * Declares ScheduleRowRawInfo as an empty class, with no data or behavior.
 */
using System.Xml.Serialization;
using System.Windows.Forms;

using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using PelreLia.Revit.BID.ExtentionsLC;

using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataSerializations;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Migrate2013.Schedules
{
    /// <summary>
    /// Has no access modifier, so it is internal to its assembly.
    /// </summary>
    class ScheduleRowRawInfo
    {
       
    }
}
