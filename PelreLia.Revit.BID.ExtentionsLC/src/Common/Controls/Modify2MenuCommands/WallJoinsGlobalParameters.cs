/*
 * Holds the fixed identifiers of a stored schema for wall join information: a GUID string, the
 * schema name and its single field name.
 */
using Autodesk.Revit.DB;
using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2MenuCommands
{
    public class WallJoinsGlobalParameters
    {
		public static string SchemaGuid = "2842CC65-885D-454D-91F5-79B5AACCC518";

		public const string SchemaName = "WallJoinsSchema";

		public const string SchemaField = "WallJoinsInformation";

        public WallJoinsGlobalParameters()
        {
        }
    }
}
