/*
 * Declares one step that prepares a DataTable for the browser and may replace the parameter
 * dictionary, which is passed by ref.
 */
namespace PelreLia.Revit.BID.ExtentionsLC.Common.Interfaces
{
    using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;
    using System.Collections.Generic;
    using System.Data;

    public interface IBidBrowserDataProceeder
    {
        void PrepareBidBrowserData(DataTable dt, ref Dictionary<string, ParameterInfo> allParameters);
    }
}
