/*
 * Defines a Revit dynamic model updater and the calls that add it to or remove it from Revit's
 * updater registry. Its identity is an UpdaterId built from an add-in id and a GUID. The static
 * register and unregister methods build a temporary instance only to derive that id, then act only
 * when the registry's current state differs. The instance overload taking command data also keeps
 * the active document, the command data and a modeless form before registering the instance
 * itself. Execute has an empty body.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using Ac.Mui;

namespace PelreLia.Revit.BID.ExtentionsLC.Common
{
    
    public class MyTriger : IUpdater
    {
          
        public static bool m_updateActive;
        private AddInId addinID;
        private UpdaterId updaterID;
        public Document _document;
        public ExternalCommandData _commandData;
        public ICollection<ElementId> elementIds;
        public EventHandler callbackRefresh;
        public Form modifyFormModless; 
        
        public MyTriger()
        { 

        }

        /// <summary>
        /// Builds the id from both inputs. The parameterless constructor leaves updaterID null
        /// until the command-data overload of RegisterUpdater assigns it.
        /// </summary>
        public MyTriger(AddInId id, Guid updaterIDGuid)
        {
            addinID = id;
            updaterID = new UpdaterId(addinID, updaterIDGuid);

        }
        #region IUpdater Members

        public String GetAdditionalInformation()
        {
            return Localization.GetString("messageElemetsStateUpdaterAdditionalInformation");
        }

        public ChangePriority GetChangePriority()
        {
            // Revit uses this priority group to order this updater against other updaters reacting
            // to the same change.
            return ChangePriority.MEPFixtures;
        }

        public UpdaterId GetUpdaterId()
        {
           return updaterID;
        }
        
        /// <summary>
        /// Display updater name for failure mode dialog(s).
        /// </summary>
        public String GetUpdaterName()
        {
            return Localization.GetString("globalCaptionElemetsStateUpdater");
        }
           
        #endregion
 
        /// <summary>
        /// Register updater.
        /// </summary>
        public static void RegisterUpdater(AddInId addInId, Guid updaterIDGuid)
        {
            IUpdater updater = new MyTriger(addInId,updaterIDGuid );

            // The check stops a second call with the same add-in id and GUID from registering
            // again. Passing true marks the updater optional, so documents can open without it.
            if (!UpdaterRegistry.IsUpdaterRegistered(updater.GetUpdaterId()))
            {
                UpdaterRegistry.RegisterUpdater(updater, true);
            }
       }
          
        public void SetModifyForm(ref Form modifyFormModless)
        {
            this.modifyFormModless = modifyFormModless;
        }

        /// <summary>
        /// Register updater.
        /// </summary>
        public void RegisterUpdater(IUpdater updater)
        {
            if (!UpdaterRegistry.IsUpdaterRegistered(updater.GetUpdaterId()))
            {
                UpdaterRegistry.RegisterUpdater(updater, true);
            }
        }

        #region UnregisterUpdater(AddInId addInId)
        /// <summary>
        /// Unregister updater.
        /// </summary>
        public static void UnregisterUpdater(AddInId addInId, Guid updaterIDGuid)
        {
            // Unregistering is best effort: any exception is logged, not rethrown.
            try
            {
                IUpdater updater = new MyTriger(addInId, updaterIDGuid);

                if (UpdaterRegistry.IsUpdaterRegistered(updater.GetUpdaterId()))
                {
                    UpdaterRegistry.UnregisterUpdater(updater.GetUpdaterId());
                }
            }
            catch (Exception ex)
             {
                DebugUtilities.WriteLine(" UnregisterUpdater(AddInId addInId)  ", ex);
             }
         }
        #endregion
        
        /// <summary>
        /// Revit calls this when a registered trigger fires; here nothing happens.
        /// </summary>
        public void Execute(UpdaterData data)
        {

        }

        #region Create Active Triger RegisterUpdater
        public void RegisterUpdater(ExternalCommandData commandData,Guid updaterIDGuid,Form formModless)
        {
            // With null command data, no field changes and nothing is registered.
            if (commandData != null )
            {
                try
                {
                    // Any exception in this block is swallowed, for example when no document is
                    // active. Fields assigned before it stay set, and the updater is not
                    // registered.
                    addinID = commandData.Application.ActiveAddInId;
                    updaterID = new UpdaterId(addinID, updaterIDGuid);
                    _document = commandData.Application.ActiveUIDocument.Document;
                    _commandData = commandData;
                    modifyFormModless = formModless;
                    RegisterUpdater(this);// register updater
                  
                }
                catch { }
            }
        }
        #endregion
    }
}
