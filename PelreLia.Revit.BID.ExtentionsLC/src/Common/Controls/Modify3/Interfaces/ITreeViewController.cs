/*
 * Declares one call that rebuilds a tree from a list of grouping fields.
 */
namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify3.Interfaces
{
    using System.Collections.Generic;

    public interface ITreeViewController
    {
        void UpdateTree(List<string> groupFields);
    }
}
