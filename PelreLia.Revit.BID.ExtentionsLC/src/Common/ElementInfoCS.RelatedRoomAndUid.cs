namespace PelreLia.Revit.BID.ExtentionsLC.Common
{
    using Autodesk.Revit.DB;
    using System;

    public partial class ElementInfoCS
    {
        /// <summary>
        /// The element info of a device (a radiator, a terminal) with the room and the space it
        /// stands in, as GetSpatialElement reads them.
        /// </summary>
        public static ElementInfoCS GetDeviceRelatedElementInfo(Element device)
        {
            ElementInfoCS elementInfo = new ElementInfoCS(device);
            elementInfo.Room = GetRoom(device);
            elementInfo.Space = GetSpace(device);
            return elementInfo;
        }

        /// <summary>
        /// The element's parameter of that name when it holds a room number; otherwise the number
        /// parameter of the room (or else the space) of the document at the element's location.
        /// Null when neither is found.
        /// </summary>
        public static Parameter FindRoomNumberViaSpatialElement(string parameterName, Element element, Document document)
        {
            try
            {
                Parameter parameter = GetParameter(element, parameterName);
                if (parameter != null && !string.IsNullOrEmpty(parameter.AsString()))
                {
                    return parameter;
                }
                XYZ point = MyGeometry.GetLocationPointPoint(element);
                if (point == null)
                {
                    return null;
                }
                SpatialElement spatialElement = document.GetRoomAtPoint(point);
                if (spatialElement == null)
                {
                    spatialElement = document.GetSpaceAtPoint(point);
                }
                return spatialElement != null ? spatialElement.get_Parameter(BuiltInParameter.ROOM_NUMBER) : null;
            }
            catch (Exception ex)
            {
                Utilities.DebugUtilities.WriteLine(" FindRoomNumberViaSpatialElement(string parameterName, Element element, Document document)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// The unique id a parameter refers to: its text, or the unique id of the element it
        /// points at. Null when the parameter is missing or empty.
        /// </summary>
        public static string GetParameterValueAsUidNullable(Parameter parameter)
        {
            if (parameter == null)
            {
                return null;
            }
            string uid = null;
            if (parameter.StorageType == StorageType.String)
            {
                uid = parameter.AsString();
            }
            else if (parameter.StorageType == StorageType.ElementId)
            {
                Element element = parameter.Element != null ? parameter.Element.Document.GetElement(parameter.AsElementId()) : null;
                uid = element != null ? element.UniqueId : null;
            }
            return string.IsNullOrEmpty(uid) ? null : uid;
        }
    }
}
