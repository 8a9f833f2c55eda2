/*
 * Carries a search request as strings; MSearchManager reads SearchText, SearchType and
 * SearchCondition, comparing the last two against localized display texts, so they must hold those
 * exact texts.
 */
using Autodesk.Revit.DB;
using Application = Autodesk.Revit.ApplicationServices.Application;
using Forms = System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsLC.Forms
{
	public class MSearchRequestManager
	{
		public string SearchText { get; set; }
		public string SearchType { get; set; }
		public string SearchCondition { get; set; }
		public string SearchTextAnd { get; set; }
		public string SearchTypeAnd { get; set; }
		public string SearchConditionAnd { get; set; }

		public MSearchRequestManager()
		{
			
		}
		
	}
}
