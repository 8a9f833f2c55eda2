/*
 * Reads the value used for sorting and marking from a Revit element for one SMParameter.
 * GetParameterValueAsDBValue is the entry point. GetParameterValue first picks the element to read
 * from according to param.Source, and then does one of three things: maps an integer through the
 * config's enum marks for configurable parameters, reads the Revit parameter by its storage type,
 * or computes a custom value such as position, level, unique id, room or from/to room. A value
 * that cannot be found comes back as null and is turned into DBNull.Value. The element list given
 * to the constructor is used only to pick sort curves.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.Config;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.Controllers
{
    public class SMParameterReader
    {
        /// <summary>
        /// The whole element set is kept so that model-line sort curves are picked from all
        /// elements, not only from the one being read.
        /// </summary>
        public SMParameterReader(List<Element> elements)
        {
            _elements = elements;
        }

        private List<Element> _elements;

        /// <summary>
        /// Maps a null result to DBNull.Value; SMParameterWriter checks for DBNull and then writes
        /// a null string.
        /// </summary>
        public object GetParameterValueAsDBValue(Element element, SMParameter param, SMConfig config, List<Document> linkedDocuments)
        {
            var value = GetParameterValue(element, param, config, linkedDocuments);
            if (value != null) return value;
            else return DBNull.Value;
        }

        /// <summary>
        /// Returns null whenever the source element, the parameter or the custom value is missing.
        /// Inside the switches, each break leaves the case and falls through to the final return
        /// null.
        /// </summary>
        private object GetParameterValue(Element element, SMParameter param, SMConfig config, List<Document> linkedDocuments)
        {
            Element element1 = null;
            // Uses the same source resolution as CollectCheckPredefinedParams in
            // SMParameterAnalizer: the instance, its type, the family of a FamilyInstance's
            // symbol, its host, the host's type, or the space found by ElementInfoCS.
            switch (param.Source)
            {
                case SMParameter.ParameterSource.Instance:
                    element1 = element;
                    break;
                case SMParameter.ParameterSource.Type:
                    element1 = ElementInfoCS.GetObjectTypeAsElement(element);
                    break;
                case SMParameter.ParameterSource.Family:
                    if (element is FamilyInstance)
                    {
                        var instance = element as FamilyInstance;
                        if (instance.Symbol != null)
                        {
                            element1 = instance.Symbol.Family;
                        }
                    }
                    break;
                case SMParameter.ParameterSource.FromHost:
                    var hostInfo = ElementInfoCS.GetHostData(element);
                    element1 = hostInfo.HostElement;
                    break;
                case SMParameter.ParameterSource.FromHostType:
                    var hostInfo2 = ElementInfoCS.GetHostData(element);
                    if (hostInfo2.HostElement != null)
                    {
                        element1 = ElementInfoCS.GetObjectTypeAsElement(hostInfo2.HostElement);
                    }
                    break;
                case SMParameter.ParameterSource.FromSpace:
                    ElementInfoCS spaceInfo = new ElementInfoCS(element, true);
                    element1 = spaceInfo.Space;
                    break;
            }
            // A source that cannot be resolved, such as Family on an element that is not a
            // FamilyInstance, yields null.
            if (element1 == null) return null;
            // Predefined
            if (config.IsConfigurableParameter(param))
            {
                // Configurable parameters hold an integer index rather than the text, and the
                // index is looked up in config.Enums under param.ID(). Example: AsInteger()
                // returns 2, so the value is Marks[2]. Custom-type configurable parameters fall
                // through to null.
                switch (param.Type)
                {
                    case SMParameter.ParameterType.Parameter:
                    case SMParameter.ParameterType.BuildInParameter:
                        Parameter parameter = null;
                        switch (param.Type)
                        {
                            case SMParameter.ParameterType.Parameter:
                                parameter = element1.get_Parameter(param.InternalName);
                                break;
                            case SMParameter.ParameterType.BuildInParameter:
                                // Enum.Parse throws when InternalName is not a BuiltInParameter
                                // name.
                                var buildInParameter = (BuiltInParameter)(Enum.Parse(typeof(BuiltInParameter), param.InternalName));
                                parameter = element1.get_Parameter(buildInParameter);
                                break;
                        }
                        if (parameter == null) return null;
                        // Search index
                        int index = 0;
                        // Only Integer storage can serve as an index; any other storage type
                        // returns null.
                        switch (param.StorageType)
                        {
                            case SMParameter.ParameterStorageType.Integer:
                                index = parameter.AsInteger();
                                break;
                            default:
                                return null;
                        }
                        // The raw integer is used directly as the list position, so it must lie
                        // within the range of Marks.
                        return config.Enums[param.ID()].Marks[Convert.ToInt32(index)];
                }
            }
            else
            {
                // Ordinary parameters return a value according to their configured storage type,
                // read from the Revit parameter on the resolved source element.
                switch (param.Type)
                {
                    case SMParameter.ParameterType.Parameter:
                    case SMParameter.ParameterType.BuildInParameter:
                        Parameter parameter = null;
                        switch (param.Type)
                        {
                            case SMParameter.ParameterType.Parameter:
                                parameter = element1.get_Parameter(param.InternalName);
                                break;
                            case SMParameter.ParameterType.BuildInParameter:
                                var buildInParameter = (BuiltInParameter)(Enum.Parse(typeof(BuiltInParameter), param.InternalName));
                                parameter = element1.get_Parameter(buildInParameter);
                                break;
                        }
                        if (parameter == null) return null;
                        switch (param.StorageType)
                        {
                            case SMParameter.ParameterStorageType.Integer:
                                return parameter.AsInteger();
                            case SMParameter.ParameterStorageType.Double:
                                // Converted from Revit's internal value by MyUnit.CovertFromAPI
                                // using the parameter's DisplayUnitType, then rounded to 2
                                // decimals; e.g. 12.3456 becomes 12.35.
                                return Math.Round(MyUnit.CovertFromAPI(parameter.DisplayUnitType, parameter.AsDouble()), 2);
                            case SMParameter.ParameterStorageType.String:
                                return parameter.AsString();
                            case SMParameter.ParameterStorageType.ElementId:
                                // ElementId values follow DisplayType: Integer gives the raw id
                                // number, String gives the referenced element's name or an empty
                                // string when it is not found, and Double gives null.
                                switch (param.DisplayType)
                                {
                                    case SMParameter.ParameterStorageType.Integer:
                                        return parameter.AsElementId().IntegerValue;
                                    case SMParameter.ParameterStorageType.Double: // is not need
                                        break;
                                    case SMParameter.ParameterStorageType.String:
                                        // The referenced element is looked up in the document of
                                        // the original element, not in element1's.
                                        var elementOfParameter = ElementInfoCS.GetElement(element.Document, parameter.AsElementId());
                                        if (elementOfParameter != null) return elementOfParameter.Name;
                                        else return "";
                                }
                                break;
                        }
                        break;
                    case SMParameter.ParameterType.Custom:
                        // Position parameters read the element's location point or curve point.
                        // The Minus variants negate the coordinate, so ascending order on them
                        // runs from high to low. Values are rounded to 5 decimals, e.g. X =
                        // 10.1234567 gives 10.12346 and MinusX gives -10.12346.
                        if (param == config.PredefinedParameters.ParameterPositionMinusZ || param == config.PredefinedParameters.ParameterPositionX || param == config.PredefinedParameters.ParameterPositionMinusX || param == config.PredefinedParameters.ParameterPositionY || param == config.PredefinedParameters.ParameterPositionMinusY || param == config.PredefinedParameters.ParameterPositionZ)
                        {
                            var point = GetElementLocationPoint(element);
                            if (point == null) return null;
                            if (param == config.PredefinedParameters.ParameterPositionX) return Math.Round(point.X ,5);
                            else if (param == config.PredefinedParameters.ParameterPositionMinusX) return Math.Round(-point.X, 5);
                            else if (param == config.PredefinedParameters.ParameterPositionY) return Math.Round(point.Y, 5);
                            else if (param == config.PredefinedParameters.ParameterPositionMinusY) return Math.Round(-point.Y, 5);
                            else if (param == config.PredefinedParameters.ParameterPositionZ) return Math.Round(point.Z, 5);
                            else if (param == config.PredefinedParameters.ParameterPositionMinusZ) return Math.Round(-point.Z, 5);
                        }
                        else if (param == config.PredefinedParameters.ParameterByModelLines)
                        {
                            // Sort curves are picked only while config.SortCurves is null, using
                            // every element given to the constructor; the mark for this element
                            // then comes from config.GetPickSortCurvesDataMark.
                            var curves = config.SortCurves;
                            if (curves == null) config.PickSortCurves(_elements);

                            return config.GetPickSortCurvesDataMark(element);
                        }
                        else if (param == config.PredefinedParameters.ParameterLevelName)
                        {
                            // Level lookups can throw; an exception gives null instead of stopping
                            // the read.
                            try
                            {
                                return LevelUtil.GetLevelName(element);
                            }
                            catch (Exception)
                            {
                                break;
                            }
                        }
                        else if (param == config.PredefinedParameters.ParameterLevelNumber)
                        {
                            try
                            {
                                // Takes the last run of digits and minus signs in the level name.
                                // Scanning backwards, characters are prepended until a non-number
                                // follows a run. Example: "L-1 Floor" skips "Floor" and the space,
                                // collects "1" then "-", stops at "L" and returns -1. "Level 02"
                                // returns 2. A name with no digits, or a run such as "2-3" that
                                // int.TryParse rejects, returns null.
                                var levelName = LevelUtil.GetLevelName(element);
                                if (levelName != null)
                                {
                                    var levelNumber = "";
                                    var inNumber = false;
                                    for (int i = levelName.Length - 1; i >= 0; i--)
                                    {
                                        var chr = levelName[i];
                                        if (char.IsNumber(chr) | chr == '-')
                                        {
                                            levelNumber = chr + levelNumber;
                                            inNumber = true;
                                        }
                                        else if (inNumber)
                                        {
                                            break;
                                        }
                                    }
                                    var number = 0;
                                    if (int.TryParse(levelNumber, out number))
                                    {
                                        return number;
                                    }
                                    else
                                    {
                                        return null;
                                    }
                                }
                                else
                                {
                                    break;
                                }
                            }
                            catch (Exception)
                            {
                                break;
                            }
                        }
                        else if (param == config.PredefinedParameters.ParameterElementUniqueId)
                        {
                            try
                            {
                                return element.UniqueId;
                            }
                            catch (Exception)
                            {
                                break;
                            }
                        }
                        else if (param == config.PredefinedParameters.ParameterLevelElevation)
                        {
                            try
                            {
                                var level = ElementInfoCS.GetLevel(element);
                                if (level != null)
                                {
                                    // Elevation is converted as a length in the level's document
                                    // and rounded to 2 decimals.
                                    return Math.Round(MyUnit.CovertFromAPI(level.Document, UnitType.UT_Length, level.Elevation), 2);
                                }
                                else
                                {
                                    break;
                                }
                            }
                            catch (Exception)
                            {
                                break;
                            }
                        }
                        else if (param == config.PredefinedParameters.ParameterRoomName || param == config.PredefinedParameters.ParameterRoomNumber)
                        {
                            try
                            {
                                // Collects a space in one of three cases: the element is itself a
                                // Space, a FamilyInstance reports its Space (errors are ignored),
                                // or an Area with a point location is matched to the space at that
                                // point, in its creation phase when it has one.
                                Space space = null;
                                // Instance.Space
                                if (element is Space) space = element as Space;
                                if (element is FamilyInstance)
                                {
                                    var instance = element as FamilyInstance;
                                    try
                                    {
                                        if (instance.Space != null) space = instance.Space;
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                                if (element is Area && element.Location is LocationPoint)
                                {
                                    if (element.PhaseCreated != null)
                                    {
                                        space = element.Document.GetSpaceAtPoint((element.Location as LocationPoint).Point, element.PhaseCreated);
                                    }
                                    else
                                    {
                                        space = element.Document.GetSpaceAtPoint((element.Location as LocationPoint).Point);
                                    }
                                }
                                
                                // The room found by ElementInfoCS, which also receives the linked
                                // documents, takes precedence, and the space is consulted only
                                // when no room is found. A space without a room falls back to the
                                // space's associated room number or name parameter.
                                var room = ElementInfoCS.GetRoom(element, linkedDocuments);
                                if (room == null && space != null)
                                {
                                    if (space.Room != null) room = space.Room;
                                    else
                                    {
                                        if (param == config.PredefinedParameters.ParameterRoomNumber)
                                        {
                                            Autodesk.Revit.DB.Parameter roomNumberParameter = space.get_Parameter(BuiltInParameter.SPACE_ASSOC_ROOM_NUMBER);
                                            if (roomNumberParameter != null)
                                            {
                                                return roomNumberParameter.AsString();
                                            }
                                            else
                                            {
                                                break;
                                            }
                                        }
                                        else if (param == config.PredefinedParameters.ParameterRoomName)
                                        {
                                            Autodesk.Revit.DB.Parameter roomNameParameter = space.get_Parameter(BuiltInParameter.SPACE_ASSOC_ROOM_NAME);
                                            if (roomNameParameter != null)
                                            {
                                                return roomNameParameter.AsString();
                                            }
                                            else
                                            {
                                                break;
                                            }
                                        }
                                    }
                                }
                                // Room number and name come from the ROOM_NUMBER and ROOM_NAME
                                // built-in parameters; a missing parameter or a missing room gives
                                // null.
                                if (room != null)
                                {
                                    if (param == config.PredefinedParameters.ParameterRoomNumber)
                                    {
                                        Autodesk.Revit.DB.Parameter roomNumberParameter = room.get_Parameter(BuiltInParameter.ROOM_NUMBER);
                                        if (roomNumberParameter != null)
                                        {
                                            return roomNumberParameter.AsString();
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }
                                    else if (param == config.PredefinedParameters.ParameterRoomName)
                                    {
                                        Autodesk.Revit.DB.Parameter roomNameParameter = room.get_Parameter(BuiltInParameter.ROOM_NAME);
                                        if (roomNameParameter != null)
                                        {
                                            return roomNameParameter.AsString();
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                                else
                                {
                                    break;
                                }
                            }
                            catch (Exception)
                            {
                                break;
                            }
                        }
                        // FromRoom and ToRoom by element
                        else if (param == config.PredefinedParameters.ParameterToRoomName || param == config.PredefinedParameters.ParameterFromRoomNumber || param == config.PredefinedParameters.ParameterFromRoomName || param == config.PredefinedParameters.ParameterToRoomNumber)
                        {
                            // From/to room values exist only for FamilyInstance elements and are
                            // queried in the instance's creation phase: the From parameters use
                            // get_FromRoom and the To parameters use get_ToRoom. Other elements,
                            // missing rooms and exceptions all end in null.
                            try
                            {
                                if (element is Autodesk.Revit.DB.FamilyInstance)
                                {
                                    var instance = (element as Autodesk.Revit.DB.FamilyInstance);
                                    var room = default(Autodesk.Revit.DB.Architecture.Room);

                                    var phase = instance.PhaseCreated;
                                    if (param == config.PredefinedParameters.ParameterFromRoomNumber | param == config.PredefinedParameters.ParameterFromRoomName)
                                    {
                                        room = instance.get_FromRoom(phase);
                                    }
                                    if (param == config.PredefinedParameters.ParameterToRoomNumber | param == config.PredefinedParameters.ParameterToRoomName)
                                    {
                                        room = instance.get_ToRoom(phase);
                                    }

                                    if (room != null)
                                    {
                                        if (param == config.PredefinedParameters.ParameterFromRoomNumber | param == config.PredefinedParameters.ParameterToRoomNumber)
                                        {
                                            var roomNumberParameter = room.get_Parameter(BuiltInParameter.ROOM_NUMBER);
                                            if (roomNumberParameter != null)
                                            {
                                                return roomNumberParameter.AsString();
                                            }
                                            else
                                            {
                                                break;
                                            }
                                        }
                                        else if (param == config.PredefinedParameters.ParameterFromRoomName | param == config.PredefinedParameters.ParameterToRoomName)
                                        {
                                            var roomNameParameter = room.get_Parameter(BuiltInParameter.ROOM_NAME);
                                            if (roomNameParameter != null)
                                            {
                                                return roomNameParameter.AsString();
                                            }
                                            else
                                            {
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                            }
                            catch (Exception) { }
                        }
                        // Ends the Custom case for any parameter not matched above, which leads to
                        // null.
                        break;
                }
            }


            return null;
        }

        /// <summary>
        /// Returns the point of a LocationPoint, the end point at index 0 of a LocationCurve's
        /// curve, or null for elements with no location or another kind of location.
        /// </summary>
        private static XYZ GetElementLocationPoint(Element element)
        {
            XYZ point = null;
            if (element.Location != null)
            {
                if (element.Location is LocationPoint)
                {
                    var lPoint = (LocationPoint)element.Location;
                    point = lPoint.Point;
                }
                else if (element.Location is LocationCurve)
                {
                    var lCurve = (LocationCurve)element.Location;
                    var curve = lCurve.Curve;

                    point = MyGeometry.GetEndPoint(curve, 0);
                }
            }
            return point;
        }
    }
}
