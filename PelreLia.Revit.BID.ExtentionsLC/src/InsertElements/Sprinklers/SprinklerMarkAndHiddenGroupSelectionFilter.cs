/*
 * Lets Revit's interactive selection accept only elements and references that pass both the
 * sprinkler virtual grid element filter and the hidden group element filter, by forwarding each
 * check to a logical AND of the two.
 */
using System.Collections.Generic;
using static PelreLia.Revit.BID.ExtentionsLC.Common.SelectionFilter;
using PelreLia.Revit.BID.ExtentionsLC.InsertElements.VirtualGrid;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace PelreLia.Revit.BID.ExtentionsLC.InsertElements.Sprinklers
{
  public class SprinklerMarkAndHiddenGroupSelectionFilter : ISelectionFilter
  {
    private LogicalAndSelectionFilter filter;

    public SprinklerMarkAndHiddenGroupSelectionFilter()
    {
      List<ISelectionFilter> filters = new List<ISelectionFilter>();

      filters.Add(new SprinklerVirtualGridElementSelectionFilter());
      filters.Add(new HiddenGroupElementSelectionFilter());

      filter = new LogicalAndSelectionFilter(filters);
    }

    public bool AllowElement(Element elem)
    {
      return filter.AllowElement(elem);
    }

    public bool AllowReference(Reference reference, XYZ position)
    {
      return filter.AllowReference(reference, position);
    }
  }
}
