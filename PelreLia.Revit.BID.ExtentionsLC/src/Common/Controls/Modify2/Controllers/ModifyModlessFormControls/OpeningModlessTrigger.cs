/*
 * Defines a Revit updater that responds to changes in wall and window elements. It is identified
 * by a fixed GUID combined with the add-in id. The instance RegisterUpdater method registers an
 * updater and attaches addition, deletion and any-change triggers on _document. _document must be
 * set before that call. The static methods register or unregister by updater id, and Execute has
 * an empty body.
 */
using System;
using System.Collections.Generic;

using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2.Controllers.ModifyModlessFormControls
{
    public class OpeningModlessTrigger : IUpdater
    {
        public static bool m_updateActive = false;
        private AddInId addinID;
        private UpdaterId updaterID;

        public Document _document;
        public Autodesk.Revit.UI.ExternalCommandData _commandData;

        public ICollection<ElementId> elementIds;
        public EventHandler callbackRefresh;
        public MODIFY2_TEST modifyFormModless;

        private Autodesk.Revit.UI.UIDocument _uidoc;

        public OpeningModlessTrigger(AddInId id)
        {
            addinID = id;
            // Because the GUID is fixed, every instance built with the same add-in id has an equal
            // UpdaterId, which UnregisterUpdater relies on.
            updaterID = new UpdaterId(addinID, new Guid("1BA88564-2703-4E60-955C-6876740764B5"));
        }

        public string GetAdditionalInformation()
        {
            return "Monitors element changes for Cut Opening tool";
        }

        public ChangePriority GetChangePriority()
        {
            return ChangePriority.RoomsSpacesZones;
        }

        public UpdaterId GetUpdaterId()
        {
            return updaterID;
        }

        public string GetUpdaterName()
        {
            return "Cut Opening element Updater";
        }


        /// <summary>
        /// Registers the updater id of a new ModifyModlessTriger instance, and only when that id is
        /// not registered yet. No triggers are added here.
        /// </summary>
        public static void RegisterUpdater(AddInId addInId)
        {
            IUpdater updater = new ModifyModlessTriger(addInId);

            if (!UpdaterRegistry.IsUpdaterRegistered(updater.GetUpdaterId()))
                UpdaterRegistry.RegisterUpdater(updater, true);
        }

        /// <summary>
        /// Only the reference to the form is stored.
        /// </summary>
        public void SetModifyForm(ref MODIFY2_TEST modifyFormModless)
        {
            this.modifyFormModless = modifyFormModless;
        }

        /// <summary>
        /// Triggers are added only when this call performs the registration. If the id is already
        /// registered, nothing changes.
        /// </summary>
        public void RegisterUpdater(IUpdater updater)
        {
            if (!UpdaterRegistry.IsUpdaterRegistered(updater.GetUpdaterId()))
            {
                UpdaterRegistry.RegisterUpdater(updater, true);

                List<ElementId> ids = new List<ElementId>();
                ids.Add(new ElementId(BuiltInCategory.OST_Windows));
                ids.Add(new ElementId(BuiltInCategory.OST_Walls));


                // The false argument means the filter is not inverted, so elements in either
                // category pass.
                ElementFilter filter = new ElementMulticategoryFilter(ids, false);



                // Each trigger is tied to _document alone, so changes in other documents do not
                // fire it.
                UpdaterRegistry.AddTrigger(updater.GetUpdaterId(),
                                               _document,
                                               filter,
                                               Element.GetChangeTypeElementAddition());

                UpdaterRegistry.AddTrigger(updater.GetUpdaterId(),
                                               _document,
                                               filter,
                                               Element.GetChangeTypeElementDeletion());

                UpdaterRegistry.AddTrigger(updater.GetUpdaterId(),
                                               _document,
                                               filter,
                                               Element.GetChangeTypeAny());
            }
        }

        public static void UnregisterUpdater(AddInId addInId)
        {
            // A fresh instance is enough to rebuild the same id, because the id depends only on
            // the add-in id and the fixed GUID.
            IUpdater updater = new OpeningModlessTrigger(addInId);
            if (UpdaterRegistry.IsUpdaterRegistered(updater.GetUpdaterId()))
                UpdaterRegistry.UnregisterUpdater(updater.GetUpdaterId());
        }

        public void Execute(UpdaterData data)
        {
        }
    }
}
