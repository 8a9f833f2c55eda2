/*
 * Holds two process-wide, settable XML settings file names, one for the family search control and
 * one for the family assembly search control, each with a fixed default.
 */
using PelreLia.Revit.BID.ExtentionsLC.Common;
using System.Windows.Forms;
using System.Xml.Serialization;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Forms = System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsLC.Forms
{
	public static class XMLFamilySearchContolFileName
	{
		static string _xmlFileName = "FamilySearchContolSettings.xml";

		/// <summary>
		/// The backing field is static, so assigning here changes the name for every later reader.
		/// </summary>
		public static string XmlFileName
		{
			get { return _xmlFileName; }
			set { _xmlFileName = value; }
		}
	}

	public static class XMLFamilyAssemblySearchContolFileName
	{
		static string _xmlFileName = "FamilySearchAssemblyContolSettings.xml";

		public static string XmlFileName
		{
			get { return _xmlFileName; }
			set { _xmlFileName = value; }
		}
	}
	
}
