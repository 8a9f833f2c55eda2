/*
 * Declares a check of a virtual grid manager's bindings that returns a list of InsertedElement.
 */
namespace PelreLia.Revit.BID.ExtentionsLC.InsertElements
{
    using PelreLia.Revit.BID.ExtentionsLC.InsertElements.VirtualGrid;
    using System.Collections.Generic;

    public interface IVirtualGridBindingController
    {
        List<InsertedElement> CheckBinding(IVirtualGridManager vgManger);
    }
}
