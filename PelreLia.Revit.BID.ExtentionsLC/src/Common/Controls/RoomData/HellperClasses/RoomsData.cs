using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.RoomData.HellperClasses
{
    /// <summary>
    /// Options of the room data tool, kept in a file of the application data folder, and the
    /// check that decides when its menu item is shown.
    /// </summary>
    [Serializable]
    public class RoomsData
    {
        /// <summary>
        /// Curtain walls count as windows (their area is an opening in the room's walls).
        /// </summary>
        public bool CurtainWallAsWindow = false;

        public RoomsData()
        {
        }

        /// <summary>
        /// The options saved in the file; when there are none, defaults (written to the file when
        /// createIfMissing is set).
        /// </summary>
        public static RoomsData init(bool createIfMissing, string fileName)
        {
            RoomsData data = null;
            try
            {
                data = ApplicationData.DeserializeXml(typeof(RoomsData), fileName) as RoomsData;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" RoomsData.init ", ex);
            }
            if (data == null && createIfMissing)
            {
                data = new RoomsData();
                try
                {
                    ApplicationData.SerializeXml(data, fileName);
                }
                catch (Exception ex)
                {
                    DebugUtilities.WriteLine(" RoomsData.init ", ex);
                }
            }
            return data;
        }

        /// <summary>
        /// The value of the option of that name; false for an unknown name.
        /// </summary>
        public bool GetPropertyValue(string name)
        {
            FieldInfo field = GetType().GetField(name);
            if (field != null && field.FieldType == typeof(bool))
                return (bool)field.GetValue(this);
            return false;
        }

        /// <summary>
        /// The room data menu item is shown when rooms of the active document are selected.
        /// </summary>
        public static bool SetShowRoomDataMenu(List<Element> selectedElements, ExternalCommandData commandData)
        {
            if (selectedElements == null || selectedElements.Count == 0)
                return false;
            Document activeDocument = commandData.Application.ActiveUIDocument.Document;
            return selectedElements.Any(e => e is Room && e.Document == activeDocument);
        }
    }
}
