/*
 * Keeps opening and cut-out records as XML strings in a DataTable managed by the
 * ProjectInfoPersistence base, tied to an extensible-storage schema whose field sits on the
 * project information element. Init sets up the base data, adds the OpeningInfo and CutOut string
 * columns and resolves the Revit link instances of the document; InitIfExists runs Init only when
 * that field already holds text. Each row is keyed by a UID in the base code column and can hold a
 * serialized OpeningInfo, a serialized PelreLia_CutOut, or both. Readers deserialize row by row
 * and skip rows that fail to parse, while GetElements maps a record's UIDs back to elements in the
 * host or a linked model.
 */
using PelreLia.Revit.BID.ExtentionsLC.Common.Openings.Serialization;
using PelreLia.Revit.BID.ExtentionsLC.Common.Persistence;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Openings
{
    /// <summary>
    /// The instance methods rely on _dataTable and _document from the base and on
    /// LinkedDocumentInformationData, all prepared by Init; the bare instance Init can return on
    /// failure has had none of that setup.
    /// </summary>
    public class OpeningsProjectInfoPersistence : ProjectInfoPersistence
    {
        /// <summary>
        /// Link information captured at Init time; GetElements uses it to pick the document in
        /// which the window is looked up. It stays null unless Init completed.
        /// </summary>
        public List<LinkedDocumentInformation> LinkedDocumentInformationData;

        /// <summary>
        /// Passed with the GUID both to InitData and to the schema lookup in InitIfExists.
        /// </summary>
        public static string GroupProjectInfoPersistence_SchemaName = "OpeningsProjectInfoDataSchema";
        public static string GroupProjectInfoPersistence_FieldName = "OpeningInfoDataField";
        public static string GroupProjectInfoPersistence_Documentation = "Schema for Openings and accosiated Element Support";
        // NOTE: please keep the GUID stable.
        public static string GroupProjectInfoPersistence_GUID = "72729F59-0282-48AE-9B29-3E5B56D9BE06";

        /// <summary>
        /// Column names added by Init; each cell holds the XML of one OpeningInfo or
        /// PelreLia_CutOut for the row's UID.
        /// </summary>
        private static string _openings_FieldName = "OpeningInfo";
        private static string _cutOut_FieldName = "CutOut";


        /// <summary>
        /// Returns a fully set up instance; after any logged exception it returns either a new
        /// instance without that setup or null, as initNewOnFailure chooses.
        /// </summary>
        public static OpeningsProjectInfoPersistence Init(Document document, bool initNewOnFailure)
        {
            try
            {
                var project = new OpeningsProjectInfoPersistence();

                project.InitData(
                    document,
                     GroupProjectInfoPersistence_SchemaName,
                    new Guid(GroupProjectInfoPersistence_GUID),
                     GroupProjectInfoPersistence_FieldName,
                     GroupProjectInfoPersistence_Documentation);

                if (!project._dataTable.Columns.Contains(_openings_FieldName))
                        project._dataTable.Columns.Add(_openings_FieldName, typeof(string));

                if (!project._dataTable.Columns.Contains(_cutOut_FieldName))
                    project._dataTable.Columns.Add(_cutOut_FieldName, typeof(string));

                // Link instances are Instance elements in the OST_RvtLinks category; their
                // documents are resolved once here, so links added later are not seen by this
                // instance.
                FilteredElementCollector col = new FilteredElementCollector(document);
                var links = col.OfCategory(BuiltInCategory.OST_RvtLinks)
                    .OfClass(typeof(Instance))
                    .ToElements();

                project.LinkedDocumentInformationData = DocumentManager.GetLinkedDocumentsInformation(document, DocumentManager.GetLinkedDocumentsFromLinkElements(links, document));

                return project;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" aaaa  ", e);
            }
           
            if(initNewOnFailure)
                return new OpeningsProjectInfoPersistence();

            return null;
        }
		
        /// <summary>
        /// Returns null when the schema field on the project information is blank or any step
        /// throws; a found value leads to Init with initNewOnFailure false, so a failure there also
        /// gives null.
        /// </summary>
        public static OpeningsProjectInfoPersistence InitIfExists(Document document)
        {
            try
            {
                Schema schemaExisting = MySchema.GetOrCreateSchema(
                    GroupProjectInfoPersistence_SchemaName,
                    new Guid(GroupProjectInfoPersistence_GUID), GroupProjectInfoPersistence_FieldName, GroupProjectInfoPersistence_Documentation);

                if (schemaExisting == null)
                    return null;

                string res = MySchema.GetEntityValueString(schemaExisting, document.ProjectInformation, GroupProjectInfoPersistence_FieldName);

                if (!string.IsNullOrWhiteSpace(res))
                    return Init(document, false);
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" aaaa  ", e);
            }
            return null;
        }

		/// <summary>
		/// With no row for openingUID a row is added positionally as (UID, empty string, XML), so
		/// the third column must be the OpeningInfo one; with exactly one row only its OpeningInfo
		/// cell is replaced, keeping any cut-out XML. Two or more matches, or a null table or view,
		/// change nothing.
		/// </summary>
		public void SetOpeningInfo(string openingUID, OpeningInfo openingInfo)
        {
            if (_dataTable == null)
                return;

            DataView dv = GetDataView(openingUID);
            if (dv == null)
                return;

            if (dv.Count == 0)
                _dataTable.Rows.Add(openingUID, "", Serializer.SerializeXml(openingInfo));
            else
                if (dv.Count == 1)
                    dv[0][_openings_FieldName] = Serializer.SerializeXml(openingInfo);
        }

        /// <summary>
        /// Stops at the first row whose code equals openingUID exactly (case-sensitive) and returns
        /// null if that row's OpeningInfo is blank or fails to deserialize, without looking at
        /// later rows.
        /// </summary>
        public OpeningInfo GetOpeningInfo(string openingUID)
        {
            DataTable dt = GetDataTableMain();

            foreach (DataRow row in dt.Rows)
            {
                if (row[Code_FieldName].ToString() == openingUID)
                {
                    OpeningInfo res = null;
                    try
                    {
                        if (!string.IsNullOrWhiteSpace(row[_openings_FieldName].ToString()))
                            res = Serializer.DeserializeXml(row[_openings_FieldName].ToString(), typeof(OpeningInfo)) as OpeningInfo;
                    }
                    catch { }
                    return res;
                }
            }

            return null;
        }

		/// <summary>
		/// Deserializes rows in order and returns the first info whose openingID equals the
		/// argument; -1 is never matched, so asking for -1 always gives null.
		/// </summary>
		public OpeningInfo GetOpeningInfo(int openingID)
        {
            DataTable dt = GetDataTableMain();

            if (dt != null)
                {
                   
                try
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        OpeningInfo res = null;

                        try
                        {
                            if (!string.IsNullOrWhiteSpace(row[_openings_FieldName].ToString()))
                                res = Serializer.DeserializeXml(row[_openings_FieldName].ToString(), typeof(OpeningInfo)) as OpeningInfo;
                        }
                        catch { }

                        if (res != null && res.openingID != -1 && res.openingID == openingID)
                            return res;
                    }
                    }
                catch { }
                }

            return null;
        }
        /// <summary>
        /// Rows holding only cut-out XML or unreadable text are skipped; with no table the result
        /// is an empty list, not null.
        /// </summary>
        public List<OpeningInfo> GetAllOpeningInfo()
        {
            DataTable dt = GetDataTableMain();

            List<OpeningInfo> openingInfo = new List<OpeningInfo>();

            if (dt != null)
            {
                try
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        OpeningInfo res = null;

                        try
                        {
                            if (!string.IsNullOrWhiteSpace(row[_openings_FieldName].ToString()))
                                res = Serializer.DeserializeXml(row[_openings_FieldName].ToString(), typeof(OpeningInfo)) as OpeningInfo;
                        }
                        catch { }

                        if (res != null)
                            openingInfo.Add(res);
                    }
                }
                catch { }
            }

            return openingInfo;
        }

        /// <summary>
        /// Keeps only infos whose linkedInstancesUID equals, ignoring case via ToUpper, the
        /// UniqueId of an instance in the given list, which is the parameter and not the field of
        /// the same name.
        /// </summary>
        public List<OpeningInfo> GetAllOpeningInfo(List<LinkedDocumentInformation> LinkedDocumentInformationData)
        {
            DataTable dt = GetDataTableMain();

            List<OpeningInfo> openingInfo = new List<OpeningInfo>();

            if (dt != null)
            {
                try
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        OpeningInfo res = null;

                        try
                        {
                            if (!string.IsNullOrWhiteSpace(row[_openings_FieldName].ToString()))
                                res = Serializer.DeserializeXml(row[_openings_FieldName].ToString(), typeof(OpeningInfo)) as OpeningInfo;
                        }
                        catch { }

                        // An exception thrown by this filter reaches the outer catch, which ends
                        // the scan and returns the infos gathered so far.
                        if (res != null && LinkedDocumentInformationData.Any(x=> x != null && x.instance != null && x.instance.UniqueId.ToUpper() == res.linkedInstancesUID.ToUpper()))
                            openingInfo.Add(res);
                    }
                }
                catch { }
            }

            return openingInfo;
        }
        /// <summary>
        /// Filters on formOpeningFromUID against the UniqueIds of the given elements, ignoring case
        /// and null entries.
        /// </summary>
        public List<OpeningInfo> GetAllOpeningInfo(List<Element> elements)
        {
            DataTable dt = GetDataTableMain();

            List<OpeningInfo> openingInfo = new List<OpeningInfo>();

            if (dt != null)
            {
                try
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        OpeningInfo res = null;

                        try
                        {
                            if (!string.IsNullOrWhiteSpace(row[_openings_FieldName].ToString()))
                                res = Serializer.DeserializeXml(row[_openings_FieldName].ToString(), typeof(OpeningInfo)) as OpeningInfo;
                        }
                        catch { }

                        if (res != null && elements.Any(x => x != null && x.UniqueId.ToUpper() == res.formOpeningFromUID.ToUpper()))
                            openingInfo.Add(res);
                    }
                }
                catch { }
            }

            return openingInfo;
        }
        /// <summary>
        /// Keeps infos whose linkedInstancesUID is exactly the string "-1".
        /// </summary>
        public List<OpeningInfo> GetAllOpeningInfoWithLocalWindow()
        {
            DataTable dt = GetDataTableMain();

            List<OpeningInfo> openingInfo = new List<OpeningInfo>();

            if (dt != null)
            {
                try
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        OpeningInfo res = null;

                        try
                        {
                            if (!string.IsNullOrWhiteSpace(row[_openings_FieldName].ToString()))
                                res = Serializer.DeserializeXml(row[_openings_FieldName].ToString(), typeof(OpeningInfo)) as OpeningInfo;
                        }
                        catch { }

                        if (res != null && !string.IsNullOrWhiteSpace(res.linkedInstancesUID) && res.linkedInstancesUID == "-1")
                            openingInfo.Add(res);
                    }
                }
                catch { }
            }

            return openingInfo;
        }

        /// <summary>
        /// Opening and link instance are looked up in the host document; the window is looked up in
        /// the linked document when link information is found for the instance's UniqueId,
        /// otherwise in the host. A null openingInfo sets every output to null.
        /// </summary>
        public void GetElements(OpeningInfo openingInfo, out Element  window , out Element opening, out Instance instance)
        {
            if (openingInfo != null)
            {
                window = null;

                opening = ElementInfoCS.GetElement(_document,openingInfo.openingUID);

                instance = ElementInfoCS.GetElement(_document, openingInfo.linkedInstancesUID) as Instance;

                Document doc = _document;

                string instanceUID = null;

                if (instance != null)
                    instanceUID = instance.UniqueId;

                LinkedDocumentInformation linkedDocumentInformation = DocumentManager.GetLinkedDocument(LinkedDocumentInformationData, instanceUID);

                if (linkedDocumentInformation != null)
                    doc = linkedDocumentInformation.document;

                window = ElementInfoCS.GetElement(doc, openingInfo.formOpeningFromUID);

            }
            else
            {
                window = null ;
                opening = null;
                instance = null;
            }
        }
        /// <summary>
        /// Same lookup as the three-output overload, plus the wall from openingCutsUID, which is
        /// always searched in the host document.
        /// </summary>
        public void GetElements(OpeningInfo openingInfo,out Element wall, out Element window, out Element opening, out Instance instance)
        {
            if (openingInfo != null)
            {
                wall = null;
                window = null;
                opening = ElementInfoCS.GetElement(_document, openingInfo.openingUID);

                instance = ElementInfoCS.GetElement(_document, openingInfo.linkedInstancesUID) as Instance;

                Document doc = _document;

                string instanceUID = null;

                if(instance != null)
                    instanceUID = instance.UniqueId;

                LinkedDocumentInformation linkedDocumentInformation = DocumentManager.GetLinkedDocument(LinkedDocumentInformationData, instanceUID);


                if (linkedDocumentInformation != null)
                    doc = linkedDocumentInformation.document;

                window = ElementInfoCS.GetElement(doc, openingInfo.formOpeningFromUID);
                wall = ElementInfoCS.GetElement(_document, openingInfo.openingCutsUID);
            }
            else
            {
                window = null;
                opening = null;
                instance = null;
                wall = null;
            }
        }

        /// <summary>
        /// The UID is added to deletedUids only when the deletion did not throw; exceptions are
        /// logged and swallowed.
        /// </summary>
        public void DeleteElement(Element opening , ref List<string> deletedUids)
        {
            try
            {
                // Read before deleting because a deleted Revit element can no longer be queried.
                string UID = opening.UniqueId;
                ElementInfoCS.DeleteElement(opening);// Deletes the opening
                deletedUids.Add(UID);
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" aaaa  ", e);
            }


        }

        /// <summary>
        /// Removes the first row whose code equals openingUID, including any cut-out XML in that
        /// row.
        /// </summary>
        internal void RemoveOpeningInfo(OpeningInfo openingInfo)
        {
            DataTable dt = GetDataTableMain();

            if (dt != null)
            {
                foreach (DataRow row in dt.Rows)
                {
                    try
                    {
                        if (row[Code_FieldName].ToString() == openingInfo.openingUID)
                        {
                            dt.Rows.Remove(row);
                            // Leaving right after Remove is required, since changing Rows
                            // invalidates the foreach enumerator.
                            break;
                        }
                    }
                    catch { }
                }
            }
        }
		
        /// <summary>
        /// The returned list is never null; each row whose CutOut cell deserializes adds one cut
        /// with changedInSession reset to false because it was just loaded.
        /// </summary>
        public PelreLia_CutOuts GetCutOuts()
        {
            DataTable dt = GetDataTableMain();

            PelreLia_CutOuts cuts = new PelreLia_CutOuts();
            cuts.CutOuts = new List<PelreLia_CutOut>();

            if (dt != null)
            {
                foreach (DataRow row in dt.Rows)
                {
                    try
                    {
                        PelreLia_CutOut res = null;

                        try
                        {
                            res = Serializer.DeserializeXml(row[_cutOut_FieldName].ToString(), typeof(PelreLia_CutOut)) as PelreLia_CutOut;
                        }
                        catch { }

                        if (res != null)
                        {
                            res.changedInSession = false;
                            cuts.CutOuts.Add(res);
                        }
                    }
                    catch { }
                }
            }

            return cuts;
        }

        /// <summary>
        /// Mirrors SetOpeningInfo for the CutOut column: a new row is (UID, empty string, null,
        /// XML), and a single existing row gets only its CutOut cell replaced; any exception is
        /// swallowed.
        /// </summary>
        public void SetCutOut(string cutOutUID, PelreLia_CutOut cut)
        {
            try
            {
                if (_dataTable == null)
                    return;

                DataView dv = GetDataView(cutOutUID);
                if (dv == null)
                    return;

                if (dv.Count == 0)
                    _dataTable.Rows.Add(cutOutUID, "", null, Serializer.SerializeXml(cut));
                else
                    if (dv.Count == 1)
                    dv[0][_cutOut_FieldName] = Serializer.SerializeXml(cut);
            }
            catch { }
        }

        /// <summary>
        /// Removes the first row whose code equals cut.UID, dropping any opening XML in it too; the
        /// break again ends enumeration right after the change.
        /// </summary>
        internal void RemoveCutOut(PelreLia_CutOut cut)
        {
            DataTable dt = GetDataTableMain();

            if (dt != null)
            {
                foreach (DataRow row in dt.Rows)
                {
                    if (row[Code_FieldName].ToString() == cut.UID)
                    {
                        try
                        {
                            dt.Rows.Remove(row);
                            break;
                        }
                        catch { }
                    }
                }
            }
        }

        
    }
}
