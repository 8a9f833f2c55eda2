/*
 * Lets a browser expose or replace its SortFilterController3.
 */
namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify3.Interfaces
{
    using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify3.Controllers;

    public interface IBidBrowserSortFilter3
    {
        SortFilterController3 SortFilterController { get; set; }
    }
}
