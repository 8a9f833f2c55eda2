/*
 * Holds one report line: a keynote text, a numeric amount and a mark, kept as plain public fields.
 */
#region Namespaces
using System.Windows.Forms;
using System.Runtime.Serialization.Formatters.Binary;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
#endregion

namespace PelreLia.Revit.BID.ExtentionsLC.Export
{
    public class ReportLine
    {
        public string Keynote;
        public double Amount;
        public string Mark;
    }
}
