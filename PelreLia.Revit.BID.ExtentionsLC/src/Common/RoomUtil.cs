/*
 * Finds the Room an element belongs to by trying sources in a fixed order and returning the first
 * that yields a room: the DTL_ROOM_LINK parameter, a family instance's room and from/to rooms, the
 * element itself when it is a Room, a point lookup for an Area with a location point, and finally
 * the members of the element's group. Null is returned when every source fails.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI.Events;
using PelreLia.Revit.BID.ExtentionsLC.Common.Serializations;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;

namespace PelreLia.Revit.BID.ExtentionsLC.Common
{
    public static class RoomUtil
    {
       
        public static Room GetRoom(Element element, bool checkGroup)
        {
            Room room = null;

            Parameter roomParameter = element.get_Parameter(BuiltInParameter.DTL_ROOM_LINK);
            // -1 is the invalid element id, so a link parameter that is present but unset falls
            // through to the other sources.
            if (null != roomParameter && roomParameter.AsElementId().IntegerValue != -1)
            {
                // Returns at once even when the linked element is not a Room, in which case the
                // result is null and no other source is tried.
                Element roomElement = ElementInfoCS.GetElement(element.Document, roomParameter.AsElementId());
                return roomElement as Room;
            }

            if(element is FamilyInstance)
            {
            FamilyInstance fi = element as FamilyInstance;

            try
            {
                // Uses the phase-specific room lookup when the creation phase is known, otherwise
                // the phase-less Room property.
                Phase phase = fi.PhaseCreated;
                if (null != phase)
                {
                    room = fi.get_Room(phase);
                }
                else
                {
                    room = fi.Room;
                }
                if(null != room)
                {
                    return room;
                }

                // For doors the phase-less checks run after the phased ones without else, so the
                // precedence is phase-less FromRoom, then phase-less ToRoom, then phased ToRoom,
                // then phased FromRoom; a door with phased ToRoom A and phase-less FromRoom B
                // returns B.
                if(fi.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors)
                {
                    if(null != phase)
                    {
                        if(null != fi.get_ToRoom(phase))
                        {
                            room = fi.get_ToRoom(phase);
                        }
                        else if(null != fi.get_FromRoom(phase))
                        {
                            room = fi.get_FromRoom(phase);
                        }
                    }
                    if(null != fi.ToRoom)
                    {
                        room = fi.ToRoom;
                    }
                    if(null != fi.FromRoom)
                    {
                        room = fi.FromRoom;
                    }
                }
                else
                {
                    // Non-door instances prefer FromRoom over ToRoom, using the phased lookups
                    // when a phase exists and the phase-less properties only when it does not.
                    if(null != phase)
                    {
                        if(null != fi.get_FromRoom(phase))
                        {
                            room = fi.get_FromRoom(phase);
                        }
                        else if(null != fi.get_ToRoom(phase))
                        {
                            room = fi.get_ToRoom(phase);
                        }
                    }
                    else
                    {
                        if(null != fi.FromRoom)
                        {
                            room = fi.FromRoom;
                        }
                        else if(null != fi.ToRoom)
                        {
                            room = fi.ToRoom;
                        }
                    }
                }
                if (null != room)
                {
                    return room;
                }
            }
            catch (Exception) { }
            }


            if (element is Room)
            {
                return element as Room;
            }

            // Areas are resolved by the room under their location point, in their creation phase
            // when one is set.
            if ((element is Area) && (element.Location is LocationPoint))
            {
                if (null != element.PhaseCreated)
                {
                    room = element.Document.GetRoomAtPoint(((LocationPoint)element.Location).Point, element.PhaseCreated);
                }
                else
                {
                    room = element.Document.GetRoomAtPoint(((LocationPoint)element.Location).Point);
                }
            }
            if (null != room) { return room; }

            // Each member calls GetRoom with checkGroup false, so the recursion stops after one
            // level. If the members resolve to more than one distinct room, the result is null.
            if (checkGroup && null != element.Group)
            {
                // GetRoom runs twice for each member, once in the filter and once in the select;
                // element types in the group are skipped.
                var g = from el in element.Group.Members.Cast<Element>().Where(el => !(el is ElementType))
                        where (null != GetRoom(el, false))
                        select GetRoom(el, false);
                // Take(2) is enough to tell whether exactly one distinct room was found.
                var distinctRooms = g.Distinct(ElementComparer<Room>.Instance).Take(2).ToList();
                room = distinctRooms.Count == 1 ? distinctRooms[0] : null;
            }

           return room;
        }
        public static void GetFloorsAndCeilingsOnRoomLocationPoint(Autodesk.Revit.DB.Architecture.Room room)
        {
            
        }
        #region Vars

        private static double _defaulHeight = 13.123359580052494;
        #endregion
    }
}
