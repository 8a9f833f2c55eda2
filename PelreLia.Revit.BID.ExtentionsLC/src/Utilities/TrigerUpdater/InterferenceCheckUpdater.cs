/*
 * Revit dynamic model updater that passes each triggered change to a callback. The static
 * RegisterUpdater and UnregisterUpdater create a throwaway instance only to get the fixed updater
 * id. The instance RegisterUpdater also adds triggers for geometry changes and deletions of
 * elementIds in _document, and for any added element or type. Execute passes the UpdaterData to
 * callbackRefresh, so _document, elementIds and callbackRefresh must be set before registering.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using Autodesk.Revit.UI;


namespace PelreLia.Revit.BID.ExtentionsLC.Utilities.TrigerUpdater
{
    /// <summary>
    /// IUpdater для запуска процесса
    /// </summary>
    public class InterferenceCheckUpdater : IUpdater
    {


        private AddInId addinID = null;
        private UpdaterId updaterID = null;
        public Document _document;
        public ICollection<ElementId> elementIds;
        public  EventHandler callbackRefresh;
        private UIDocument _uidoc = null;

        public static bool m_updateActive = false;

        // constructor takes the AddInId for the add-in associated with this updater

        public InterferenceCheckUpdater(AddInId id)
        {
            this.addinID = id;
            // The id combines the add-in id with a fixed GUID, so every instance built from the
            // same add-in shares it, and registry checks find an updater registered by any
            // instance.
            this.updaterID= new UpdaterId(this.addinID, new Guid("2b47e3e5-b4d5-4cf8-bd9d-572ec1c4e80f"));
        }

        public string GetAdditionalInformation()
        {
            return "Automatically call interference check update";
        }

        public ChangePriority GetChangePriority()
        {
            return ChangePriority.FreeStandingComponents;
        }

        public UpdaterId GetUpdaterId()
        {

            return this.updaterID;
        }

        public string GetUpdaterName()
        {
            return "Interference Check Updater";
        }

        /// <summary>
        /// Method to register the updater
        /// </summary>
        public static void RegisterUpdater(AddInId addInId)
        {

            IUpdater updater = new InterferenceCheckUpdater(addInId);
            if (!UpdaterRegistry.IsUpdaterRegistered(updater.GetUpdaterId()))
            {

                // Registers as optional and with no triggers, so Execute does not run from this
                // path alone.
                UpdaterRegistry.RegisterUpdater(updater, true);
            }
        }
        /// <summary>
        /// Method to register the updater
        /// </summary>
        public void RegisterUpdater(IUpdater updater)
        {
            // Nothing happens if the id is already registered, so a second call neither adds
            // triggers nor picks up new elementIds.
            if (!UpdaterRegistry.IsUpdaterRegistered(updater.GetUpdaterId()))
            {

                UpdaterRegistry.RegisterUpdater(updater, true);

                UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), _document, elementIds, Element.GetChangeTypeGeometry());
                UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), _document, elementIds, Element.GetChangeTypeElementDeletion());
                // The OR of the non-type and type filters matches every element, so any addition
                // in _document fires the updater.
                UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), _document,
                                                   new LogicalOrFilter(new ElementIsElementTypeFilter(false), new ElementIsElementTypeFilter(true)),
                                                   Element.GetChangeTypeElementAddition());
            }
        }


        /// <summary>
        /// Method to unregister the updater
        /// </summary>
        public static void UnregisterUpdater(AddInId addInId)
        {

            IUpdater updater = new InterferenceCheckUpdater(addInId);
            if (UpdaterRegistry.IsUpdaterRegistered(updater.GetUpdaterId()))
            {
                UpdaterRegistry.UnregisterUpdater(updater.GetUpdaterId());
            }
        }

        /// <summary>
        /// Метод для выполнения обновления
        /// </summary>
        /// <param name="data"></param>
        public void Execute(UpdaterData data)
        {
            try
            {
                // The UpdaterData is passed as the sender with null event args. Exceptions from
                // the callback, including a null callback, are swallowed.
                callbackRefresh(data, null);
                
            }
            catch  
            {

            }

        }



    }
}
