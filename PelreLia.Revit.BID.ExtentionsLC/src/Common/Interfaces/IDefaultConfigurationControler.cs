/*
 * Declares setting a default, an event for outside handlers, and adding default configurations to
 * a ref DataTable.
 */
namespace PelreLia.Revit.BID.ExtentionsLC.Common.Interfaces
{
    using System;
    using System.Data;

    public interface IDefaultConfigurationControler
    {

        void SetDefault();
        event EventHandler ExternalEventHandler;


        void AddDefaultConfigurations(ref DataTable dt);
    }
}
