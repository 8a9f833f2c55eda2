/*
 * Holds shared string constants for the element filter: a placeholder for empty values, two XML
 * file name endings and a set of labels such as Name, Category, Level, Room and Space.
 */
namespace PelreLia.Revit.BID.ExtentionsLC.ElementsFilter {
	public class GlobalConstants {

		public static string emptyDataString = "<Empty>";

		/// <summary>
		/// Both values begin with an underscore and end in .xml, so they read as endings joined to
		/// another name to form a file name.
		/// </summary>
		public static string File_FilterFile = "_elementFilter.xml";
		public static string File_ChosedCats = "_ChoosedCategories.xml";

		public static string Global_AllElements = "All elements";

		public static string Global_Name = "Name";

		public static string Global_Categories = "Categories";

		public static string Global_Document = "Document";

		public static string Global_Functionality = "Functionality";

		public static string Global_HostFamily = "HostFamily";

		public static string Global_HostType = "HostType";

		public static string Global_Category = "Category";

		public static string Global_Level = "Level";

		public static string Global_Family = "Family";

		public static string Global_Type = "Type";

		public static string Global_RoomName = "RoomName";

		public static string Global_RoomNumber = "RoomNumber";

		public static string Global_Department = "Department";

		public static string Global_ZoneName = "ZoneName";

		public static string Global_SpaceName = "SpaceName";

		public static string Global_SpaceNumber = "SpaceNumber";

		public static string Global_Phase = "Phase";

		public static string Global_Id = "Id";

	}
}
