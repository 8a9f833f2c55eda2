/*
 * Plain data holder for an opening's size, host element identity, type id and position. Each
 * property only reads or writes its backing field with no checks, so zero, negative or null values
 * pass through unchanged.
 */
using PelreLia.Revit.BID.ExtentionsLC.Common.Openings.Serialization;
using System.Xml.Serialization;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Openings
{
    public class ExtendedOpeningInfo
    {
        private double width;
        private double heigth;
        private int hostId;
        private string hostUID;
        private int typeID;
        private PelreLiaCutPoint position;
        public double Width
        {
            get
            {
                return width;
            }
            set
            {
                width = value;
            }
        }
        public double Heigth
        {
            get
            {
                return heigth;
            }
            set
            {
                heigth = value;
            }
        }
        /// <summary>
        /// HostId and HostUID identify the same host element. OpeningInfo.FillOpeningInfo sets both
        /// together and leaves them at 0 and null when it finds no host.
        /// </summary>
        public int HostId
        {
            get
            {
                return hostId;
            }
            set
            {
                hostId = value;
            }
        }
        public string HostUID
        {
            get
            {
                return hostUID;
            }
            set
            {
                hostUID = value;
            }
        }
        public int TypeID
        {
            get
            {
                return typeID;
            }
            set
            {
                typeID = value;
            }
        }
        public PelreLiaCutPoint Position
        {
            get
            {
                return position;
            }
            set
            {
                position = value;
            }
        }
    }
}
