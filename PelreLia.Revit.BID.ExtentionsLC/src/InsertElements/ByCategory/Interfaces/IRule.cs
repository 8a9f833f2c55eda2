/*
 * Init takes an element and related elements and returns an IRule, so Init(...).Execute() can be
 * chained.
 */
namespace PelreLia.Revit.BID.ExtentionsLC.InsertElements.ByCategory.Interfaces
{
    using PelreLia.Revit.BID.ExtentionsLC.Common;
    using System.Collections.Generic;

    public interface IRule
    {
        IRule Init(ElementInfoCS elementInfo4Symbol, List<ElementInfoCS> relatedElements);

        bool Execute();
    }
}
