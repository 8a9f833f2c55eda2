/*
 * Records the identifiers that tie an opening to the element it was formed from, its linked
 * instances, its cuts and a new opening, plus an optional snapshot of the opening's size, host,
 * type and location. The constructors only copy identifiers. FillOpeningInfo must be called
 * separately to build extendedInfo from a Revit element, and until then extendedInfo stays null.
 */
using System.Xml.Serialization;
using PelreLia.Revit.BID.ExtentionsLC.Properties;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using PelreLia.Revit.BID.ExtentionsLC.Common.Openings.Serialization;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Openings
{
    public class OpeningInfo
    {
        public string openingUID;
        public string formOpeningFromUID;
        public string linkedInstancesUID;
        public string openingCutsUID;
        public string newOpeningUID;
        public int openingID;
        public bool HasWHParam;

        public ExtendedOpeningInfo extendedInfo;

        /// <summary>
        /// Leaves every identifier null, openingID at 0 and HasWHParam false.
        /// </summary>
        public OpeningInfo() { }

        /// <summary>
        /// Always replaces extendedInfo with a new instance, even for a null element. In that case
        /// the size and ids stay 0 and Position stays null.
        /// </summary>
        public void FillOpeningInfo(Element opening)
        {
            extendedInfo = new ExtendedOpeningInfo();
            if (opening != null)
            {
                double w = 0;
                double h = 0;
                // Width and height come back through the ref arguments in Revit's internal API
                // units, and stay 0 if the call does not set them.
                CommonOpening.GetDimensionsApiUnits(opening, ref w, ref h, opening.Document);
                extendedInfo.Width = w;
                extendedInfo.Heigth = h;
                ElementInfoCS eics = ElementInfoCS.GetHostData(opening);
                // Without host data, HostId stays 0 and HostUID stays null.
                if (eics != null && eics.HostElement != null)
                {
                    extendedInfo.HostId = eics.HostElement.Id.IntegerValue;
                    extendedInfo.HostUID = eics.HostElement.UniqueId;
                }
                extendedInfo.Position = new PelreLiaCutPoint(MyGeometry.GetLocationPointPoint(opening));
                extendedInfo.TypeID = opening.GetTypeId().IntegerValue;
            }
        }

        /// <summary>
        /// The elementUID argument is stored in formOpeningFromUID.
        /// </summary>
        public OpeningInfo(string openingUID, string elementUID, string linkedInstancesUID, string openingCutsUID,
            string newOpeningUID, int openingID, bool hasBuiltinWHParams)
        {
            HasWHParam = hasBuiltinWHParams;
            this.openingUID = openingUID;
            this.formOpeningFromUID = elementUID;
            this.linkedInstancesUID = linkedInstancesUID;
            this.openingCutsUID = openingCutsUID;
            this.newOpeningUID = newOpeningUID;
            this.openingID = openingID;
        }
        /// <summary>
        /// The shorter overloads leave newOpeningUID null, openingID 0 and HasWHParam false. The
        /// three-argument overload also leaves openingCutsUID null.
        /// </summary>
        public OpeningInfo(string openingUID, string elementUID, string linkedInstancesUID, string openingCutsUID)
        {
            this.openingUID = openingUID;
            this.formOpeningFromUID = elementUID;
            this.linkedInstancesUID = linkedInstancesUID;
            this.openingCutsUID = openingCutsUID;
        }

        public OpeningInfo(string openingUID, string elementUID, string linkedInstancesUID)
        {
            this.openingUID = openingUID;
            this.formOpeningFromUID = elementUID;
            this.linkedInstancesUID = linkedInstancesUID;
        }
    }
}
