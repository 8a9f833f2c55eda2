/*
 * Holds shared, publicly writable static strings: the names of shared-parameter files and of a
 * parameter group, the category-name strings for spaces and rooms with their common "OST_" prefix,
 * and an HVAC identifier parameter name.
 */
namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataReader
{
    public class RoomSpaceGlobalParameters
    {
        public static string ProjectSharedParametersFile = "ProjectParametes.txt";
        public static string ProjectSharedParametersGroupName = "GeneralParameter";
        public static string tools4RevitSharedFile = "T4R_SharedParameters.txt";
        public static string wordMEPSpaces = "OST_MEPSpaces";
        public static string wordRooms = "OST_Rooms";
        public static string wordOST = "OST_";
        public static string parameterName_HVACId = "HVAC ID";
    }
}
