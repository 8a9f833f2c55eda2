/*
 * Holds the state for one part of the partial RadiatorParameters class: public option flags, a
 * width delta, linked-document and persistence data and a count, plus private Revit document,
 * schema, element and parameter handles and two string-keyed dictionaries.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using PelreLia.Revit.BID.ExtentionsLC.Common;

namespace PelreLia.Revit.BID.ExtentionsLC.Calculate.Heating
{
    public partial class RadiatorParameters
    {
        #region FoundRadiator
        public bool JustPower;
        public bool UpdateJustPower;
        public double MinimalRadiatorWidthPercent_Delta;
        /// <summary>
        /// Not initialized here, so this list and the other reference fields start as null until
        /// assigned, unlike the two dictionaries below.
        /// </summary>
        public List<LinkedDocumentInformation> LinkedDocumentInformationData;
        public InsertedRadiatorDataPersistence InsertedRadiatorDataPersistenceData;
        public int RadiatorsCount;
        private Parameter powerCalculatedP;
        private Parameter flowP;
        private Element radiatorElement;
        private Document _document;
        private Schema _schema;
        private FamilyInstance radiatorInstance;
        /// <summary>
        /// Created empty with each instance, so entries can be added without a null check; string
        /// keys use the default case-sensitive comparison.
        /// </summary>
        private Dictionary<string, object> values = new Dictionary<string, object>();
        private Dictionary<string, bool> isValueTheSame = new Dictionary<string, bool>();
        #endregion

    }
}
