/*
 * Selection filter that admits only sprinkler family instances that already carry a group: a group
 * id other than "--INVALID--" or, failing that, a group other than "-INVALID_GROUP-". Elements
 * with no category, other categories, non-instances and any exception from RvtGroup are rejected,
 * and references are refused.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using PelreLia.Revit.BID.ExtentionsLC.InsertElements.Grouping;

namespace PelreLia.Revit.BID.ExtentionsLC.InsertElements.Sprinklers
{
	public class SprinklerHiddenGroupElementSelectionFilter : ISelectionFilter
	{
		public bool AllowElement(Element element)
		{
			if (element != null)
			{
				if (element.Category == null)
				{
					return false;
				}
				if (element.Category.Id.IntegerValue != (int)BuiltInCategory.OST_Sprinklers)
				{
					return false;
				}
				if (element is FamilyInstance)
				{
					FamilyInstance instance = element as FamilyInstance;
					if (instance != null)
					{
						try
						{
							if (RvtGroup.GetGroupID(instance) != "--INVALID--")
							{
								return true;
							}

							if (RvtGroup.GetGroup(instance) != "-INVALID_GROUP-")
							{
								return true;
							}
						}
						catch
						{

						}
						return false;
					}
				}
				return false;
			}
			return false;
		}

		public bool AllowReference(Reference refer, XYZ point)
		{
			return false;
		}
	}
}
