/*
 * Declares one call that closes with a data refresh.
 */
namespace PelreLia.Revit.BID.ExtentionsLC.Common.Interfaces
{
    public interface IExitCodes
    {
        void CloseDataRefresh();
    }
}
