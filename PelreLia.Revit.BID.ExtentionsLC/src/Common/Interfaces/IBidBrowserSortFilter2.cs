/*
 * Lets a browser expose or replace its SortFilterController2.
 */
namespace PelreLia.Revit.BID.ExtentionsLC.Common.Interfaces
{
    using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2.Controllers;

    public interface IBidBrowserSortFilter2
    {
        SortFilterController2 SortFilterController { get; set; }
    }
}
