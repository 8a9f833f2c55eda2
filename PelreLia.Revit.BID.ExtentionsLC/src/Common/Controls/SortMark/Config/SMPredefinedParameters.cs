/*
 * Builds the fixed set of sort-mark parameters as instance fields, each a new SMParameter made by
 * one of two factories or built directly. Custom makes values the tool computes, all with Instance
 * source, while BuiltIn makes named built-in parameters read from the element, its type, its host,
 * its host's type or its space. Field initializers run before the constructor body, so every field
 * already exists when the constructor marks the computed values as existing. Each instance builds
 * its own objects, so changing one instance's parameters leaves another instance untouched.
 */
using System;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.Config
{
    /// <summary>
    /// The parameters the sort-mark tool always knows: the target mark parameter, the computed
    /// number and sub-number, level, position, room and host values, and a few built-in ones.
    /// </summary>
    public class SMPredefinedParameters
    {
        /// <summary>
        /// Built directly rather than through Custom or BuiltIn, because neither factory produces
        /// ParameterType.Parameter.
        /// </summary>
        public SMParameter ParameterSortMark = new SMParameter(SMParameter.ParameterType.Parameter, SMParameter.ParameterSource.Instance, "", "Sort Mark", SMParameter.ParameterStorageType.String);
        /// <summary>
        /// Number and sub-number are stored as integers and are among the values the constructor
        /// marks as existing.
        /// </summary>
        public SMParameter ParameterSortMarkNumber = Custom("SortMarkNumber", "Number", SMParameter.ParameterStorageType.Integer);
        public SMParameter ParameterSortMarkSubNumber = Custom("SortMarkSubNumber", "Sub-number", SMParameter.ParameterStorageType.Integer);

        /// <summary>
        /// The six room values are custom and stored as strings, but they are left out of the
        /// constructor's list, so their Exists is not set here.
        /// </summary>
        public SMParameter ParameterRoomNumber = Custom("RoomNumber", "Room: Number", SMParameter.ParameterStorageType.String);
        public SMParameter ParameterRoomName = Custom("RoomName", "Room: Name", SMParameter.ParameterStorageType.String);
        public SMParameter ParameterFromRoomNumber = Custom("FromRoomNumber", "From Room: Number", SMParameter.ParameterStorageType.String);
        public SMParameter ParameterFromRoomName = Custom("FromRoomName", "From Room: Name", SMParameter.ParameterStorageType.String);
        public SMParameter ParameterToRoomNumber = Custom("ToRoomNumber", "To Room: Number", SMParameter.ParameterStorageType.String);
        public SMParameter ParameterToRoomName = Custom("ToRoomName", "To Room: Name", SMParameter.ParameterStorageType.String);

        public SMParameter ParameterLevelName = Custom("LevelName", "Level: Name", SMParameter.ParameterStorageType.String);
        public SMParameter ParameterLevelNumber = Custom("LevelNumber", "Level: Number", SMParameter.ParameterStorageType.Integer);
        public SMParameter ParameterLevelElevation = Custom("LevelElevation", "Level: Elevation", SMParameter.ParameterStorageType.Double);

        /// <summary>
        /// Each axis has a plain entry and a minus entry, six in all, each stored as a double and
        /// marked existing by the constructor.
        /// </summary>
        public SMParameter ParameterPositionX = Custom("PositionX", "Position: X", SMParameter.ParameterStorageType.Double);
        public SMParameter ParameterPositionMinusX = Custom("PositionMinusX", "Position: -X", SMParameter.ParameterStorageType.Double);
        public SMParameter ParameterPositionY = Custom("PositionY", "Position: Y", SMParameter.ParameterStorageType.Double);
        public SMParameter ParameterPositionMinusY = Custom("PositionMinusY", "Position: -Y", SMParameter.ParameterStorageType.Double);
        public SMParameter ParameterPositionZ = Custom("PositionZ", "Position: Z", SMParameter.ParameterStorageType.Double);
        public SMParameter ParameterPositionMinusZ = Custom("PositionMinusZ", "Position: -Z", SMParameter.ParameterStorageType.Double);
        /// <summary>
        /// ByModelLines and ElementUniqueId are string values that the constructor also marks as
        /// existing.
        /// </summary>
        public SMParameter ParameterByModelLines = Custom("ByModelLines", "By Model Lines", SMParameter.ParameterStorageType.String);
        public SMParameter ParameterElementUniqueId = Custom("ElementUniqueId", "Element: Unique Id", SMParameter.ParameterStorageType.String);

        /// <summary>
        /// Built-in entries name their parameter by string, and the source picks where it is read:
        /// Type for the element's type, Instance for the element itself.
        /// </summary>
        public SMParameter ParameterStructuralMaterialType = BuiltIn(SMParameter.ParameterSource.Type, "STRUCTURAL_MATERIAL_TYPE", "Structural Material", SMParameter.ParameterStorageType.Integer);
        public SMParameter ParameterStructuralUsage = BuiltIn(SMParameter.ParameterSource.Instance, "INSTANCE_STRUCT_USAGE_PARAM", "Structural Usage", SMParameter.ParameterStorageType.Integer);
        public SMParameter ParameterFamilyName = BuiltIn(SMParameter.ParameterSource.Type, "SYMBOL_FAMILY_NAME_PARAM", "Family", SMParameter.ParameterStorageType.String);
        public SMParameter ParameterTypeName = BuiltIn(SMParameter.ParameterSource.Type, "SYMBOL_NAME_PARAM", "Type", SMParameter.ParameterStorageType.String);
        /// <summary>
        /// The id is stored as ElementId but displayed as Integer, so BuiltIn overrides DisplayType
        /// here and for ParameterHostElementId, and for no other entry.
        /// </summary>
        public SMParameter ParameterElementId = BuiltIn(SMParameter.ParameterSource.Instance, "ID_PARAM", "Element Id", SMParameter.ParameterStorageType.ElementId, SMParameter.ParameterStorageType.Integer);
        /// <summary>
        /// Host family, type and element id reuse the built-in names used above and differ from
        /// those entries only in source and display name.
        /// </summary>
        public SMParameter ParameterHostFamilyName = BuiltIn(SMParameter.ParameterSource.FromHostType, "SYMBOL_FAMILY_NAME_PARAM", "Host: Family", SMParameter.ParameterStorageType.String);
        public SMParameter ParameterHostTypeName = BuiltIn(SMParameter.ParameterSource.FromHostType, "SYMBOL_NAME_PARAM", "Host: Type", SMParameter.ParameterStorageType.String);
        public SMParameter ParameterHostMark = BuiltIn(SMParameter.ParameterSource.FromHost, "ALL_MODEL_MARK", "Host: Mark", SMParameter.ParameterStorageType.String);
        public SMParameter ParameterHostElementId = BuiltIn(SMParameter.ParameterSource.FromHost, "ID_PARAM", "Host: Element Id", SMParameter.ParameterStorageType.ElementId, SMParameter.ParameterStorageType.Integer);
        public SMParameter ParameterSpaceName = BuiltIn(SMParameter.ParameterSource.FromSpace, "ROOM_NAME", "Space: Name", SMParameter.ParameterStorageType.String);
        public SMParameter ParameterSpaceNumber = BuiltIn(SMParameter.ParameterSource.FromSpace, "ROOM_NUMBER", "Space: Number", SMParameter.ParameterStorageType.String);
        /// <summary>
        /// Zone is built directly, so it gets ParameterType.Parameter with FromSpace source instead
        /// of the BuildInParameter type that BuiltIn would give it.
        /// </summary>
        public SMParameter ParameterSpaceZoneName = new SMParameter(SMParameter.ParameterType.Parameter, SMParameter.ParameterSource.FromSpace, "Zone", "Space: Zone", SMParameter.ParameterStorageType.String);

        /// <summary>
        /// Sets Exists on the 13 custom values listed; the room values and all built-in and
        /// directly built entries keep what the SMParameter constructor gave them.
        /// </summary>
        public SMPredefinedParameters()
        {
            // The values computed by the tool itself are there for every element.
            foreach (var p in new[] { ParameterSortMarkNumber, ParameterSortMarkSubNumber, ParameterLevelName, ParameterLevelNumber, ParameterLevelElevation,
                ParameterPositionX, ParameterPositionMinusX, ParameterPositionY, ParameterPositionMinusY, ParameterPositionZ, ParameterPositionMinusZ,
                ParameterByModelLines, ParameterElementUniqueId })
                p.Exists = true;
        }

        /// <summary>
        /// Produces a computed value: type Custom, Instance source, and the given name, display
        /// name and storage type.
        /// </summary>
        private static SMParameter Custom(string name, string displayName, SMParameter.ParameterStorageType storageType)
        {
            return new SMParameter(SMParameter.ParameterType.Custom, SMParameter.ParameterSource.Instance, name, displayName, storageType);
        }

        /// <summary>
        /// DisplayType is written only when displayType is given; otherwise it keeps whatever the
        /// SMParameter constructor set.
        /// </summary>
        private static SMParameter BuiltIn(SMParameter.ParameterSource source, string name, string displayName, SMParameter.ParameterStorageType storageType, SMParameter.ParameterStorageType? displayType = null)
        {
            var p = new SMParameter(SMParameter.ParameterType.BuildInParameter, source, name, displayName, storageType);
            if (displayType.HasValue)
                p.DisplayType = displayType.Value;
            return p;
        }
    }
}
