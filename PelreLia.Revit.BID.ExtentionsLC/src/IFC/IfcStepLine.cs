/*
 * Parses one line of an IFC STEP file: for example, "#12=IFCWALL('a')" gives Number 12,
 * LineCommand "IFCWALL('a')" and CommandName "IFCWALL".
 */
using System;

namespace PelreLia.Revit.BID.ExtentionsLC.IFC
{
    public class IfcStepLine
    {
        public string LineFull;
        public Int64 Number;
        public string LineCommand;
        public string CommandName;

        public IfcStepLine(string line)
        {
            LineFull = line;
            // Drops the first character, the '#'. A line without '=' throws when arrayss[1] is
            // read.
            string restPartString = LineFull.Substring(1);
            string[] arrayss = restPartString.Split('=');

            Number = Convert.ToInt64(arrayss[0]);
            LineCommand = arrayss[1];
            CommandName = LineCommand.Split('(')[0];

        }
    }
}
