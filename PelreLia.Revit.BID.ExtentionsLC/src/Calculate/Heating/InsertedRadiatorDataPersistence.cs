/*
 * Keeps a stored list that links each inserted radiator to the window it belongs to, and moves
 * radiators back to their target point near that window. Each row holds the radiator's UniqueId in
 * Code, the link instance's UniqueId in Value when the window comes from a linked model, and the
 * window's UniqueId in LinkedElement. GetData turns a row back into elements, and
 * GetInsertedRadiatorData turns a window into a target point. CorrectRadiatorsPositions uses both
 * to move or delete radiators, then RefreshSerialization saves the trimmed table.
 * InsertedRadiatorDataPersistence2 adds a serialized RuleParameterSet per row and a working copy
 * that answers per-room lookups.
 */
using System;
using System.Collections.Generic;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using System.Data;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsLC.Common.Persistence;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using PelreLia.Revit.BID.ExtentionsLC.Common.Serializations.RuleParameters;


namespace PelreLia.Revit.BID.ExtentionsLC.Calculate.Heating
{
    /// <summary>
    /// Build instances through Init. LinkedDocumentInformationData must be set before GetData or
    /// GetInsertedRadiatorData run, because both use it to decide whether a window lives in a
    /// linked model.
    /// </summary>
    public class InsertedRadiatorDataPersistence : ProjectInfoPersistence
    {
        /// <summary>
        /// On a fresh table this column follows Code and Value, so the positional Rows.Add in
        /// AddInsertedRadiatorData puts the window UniqueId here.
        /// </summary>
        protected static string _linkedElement_FieldName = "LinkedElement";

        public List<LinkedDocumentInformation> LinkedDocumentInformationData;

        public static InsertedRadiatorDataPersistence Init(Document document,
                                                           List<LinkedDocumentInformation> linkedDocumentInformationData,
                                                           bool initNewOnFailure)
        {
            try
            {
                InsertedRadiatorDataPersistence result = new InsertedRadiatorDataPersistence();
                // InitData either loads the stored DataSet or builds an empty Main table with only
                // Code and Value. If loaded data has no Main table, _dataTable stays null and the
                // Columns call below throws into the catch.
                result.InitData(document, RadiatorParameters.InsertedRadiatorData1_SchemaName, new Guid(RadiatorParameters.InsertedRadiatorData1_GUID), RadiatorParameters.InsertedRadiatorData1_FieldName, RadiatorParameters.InsertedRadiatorData1_Documentation);

                if (!result._dataTable.Columns.Contains(_linkedElement_FieldName))
                {
                    result._dataTable.Columns.Add(_linkedElement_FieldName);
                }
                result.LinkedDocumentInformationData = linkedDocumentInformationData;

                return result;
            }

            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" Init(Document document, List<LinkedDocumentInformation> linkedDocumentInformationData, bool initNewOnFailure)  ", ex);
            }

            // Any failure ends here. With initNewOnFailure the caller gets an instance with no
            // document, schema or table set; otherwise it gets null.
            if (initNewOnFailure) return new InsertedRadiatorDataPersistence();
            return null;
        }

        public void AddInsertedRadiatorData(Element radiator, Element window, bool serialize = false, string ruleParametersSet_Serialized = null)
        {
            DataRow dr = null;
            // Convenience form that discards the added row.
            AddInsertedRadiatorData(ref dr, radiator, window, serialize, ruleParametersSet_Serialized);
        }

        /// <summary>
        /// A row is added only when no current row already has this radiator's Code, so repeated
        /// calls for one radiator keep the first window. dataRow is assigned only in that case and
        /// otherwise keeps what the caller passed. ruleParametersSet_Serialized is not used at this
        /// level.
        /// </summary>
        public virtual void AddInsertedRadiatorData(ref DataRow dataRow, Element radiator, Element window, bool serialize = false, string ruleParametersSet_Serialized = null)
        {
            try
            {
                if (_dataTable == null) return;
                string uid = null;
                // uid stays null when the window is in the host document; otherwise it is the
                // UniqueId of the link instance that holds the window.
                LinkedDocumentInformation ldi = DocumentManager.GetLinkedDocument(LinkedDocumentInformationData, window);
                if (ldi != null && ldi.instance != null)
                    uid = ldi.instance.UniqueId;

                DataView dv = GetDataView(radiator.UniqueId);
                if (dv == null) return;

                // Values are positional: Code, Value, then the third column, which Init makes
                // LinkedElement on a fresh table. Any further columns stay null.
                if (dv.Count == 0)
                    dataRow = _dataTable.Rows.Add(radiator.UniqueId, uid, window.UniqueId);

                if (serialize)
                {
                    this.Serialize();
                }
            }

            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
        }

        /// <summary>
        /// The radiator and the link instance are resolved in the host document. The window is
        /// resolved in the linked document found through that instance, or in the host document
        /// when no link matches. ClearData and CorrectRadiatorsPositions treat a null radiator or
        /// window as a deleted element.
        /// </summary>
        public void GetData(DataRow dr, out Element radiator, out Instance instance, out Element window)
        {
            radiator = ElementInfoCS.GetElement(_document, dr[Code_FieldName].ToString());
            instance = ElementInfoCS.GetElement(_document, dr[Value_FieldName].ToString()) as Instance;
            Document doc = _document;
            String uniqueId = null;
            if (instance != null)
            {
                uniqueId = instance.UniqueId;
            }
            // A window UniqueId only resolves in the document it was stored from, so the link
            // instance decides which document is searched.
            LinkedDocumentInformation ldi = DocumentManager.GetLinkedDocument(LinkedDocumentInformationData, uniqueId);
            if (ldi != null)
                doc = ldi.document;

            window = ElementInfoCS.GetElement(doc, dr[_linkedElement_FieldName].ToString());
        }

        /// <summary>
        /// Same resolution as GetData(DataRow), but starting from a radiator. Both outputs stay
        /// null unless exactly one current row has the radiator's UniqueId.
        /// </summary>
        public void GetData(Element radiator, out Instance instance, out Element window)
        {
            instance = null;
            window = null;
            DataView dv = GetDataView(radiator.UniqueId);
            if (dv.Count == 1)
            {
                DataRow dr = dv[0].Row;
                radiator = ElementInfoCS.GetElement(_document, dr[Code_FieldName].ToString());
                instance = ElementInfoCS.GetElement(_document, dr[Value_FieldName].ToString()) as Instance;
                Document doc = _document;
                String uniqueId = null;
                if (instance != null)
                {
                    uniqueId = instance.UniqueId;
                }
                LinkedDocumentInformation ldi = DocumentManager.GetLinkedDocument(LinkedDocumentInformationData, uniqueId);
                if (ldi != null)
                    doc = ldi.document;

                window = ElementInfoCS.GetElement(doc, dr[_linkedElement_FieldName].ToString());
            }
        }

        /// <summary>
        /// Drops rows whose radiator or window no longer resolves, working on the live table
        /// without serializing. Removing a row inside foreach would break the enumeration, so each
        /// pass removes at most one row and breaks out. The while loop repeats until a full pass
        /// removes nothing, so three stale rows take four passes. A row whose GetData throws is
        /// kept.
        /// </summary>
        protected static void ClearData(InsertedRadiatorDataPersistence2 result)
        {
            try
            {
                bool removed = true;
                while (removed)
                {
                    removed = false;
                    foreach (DataRow dr in result._dataTable.Rows)
                    {
                        try
                        {
                            Element radiator = null;
                            Instance instance = null;
                            Element window = null;
                            result.GetData(dr, out radiator, out instance, out window);
                            if (window == null || radiator == null)
                            {
                                result._dataTable.Rows.Remove(dr);
                                removed = true;
                                break;
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// A missing radiator only queues its Code. A radiator whose window is gone is deleted from
        /// the model and queued. Otherwise the radiator is moved onto the window's target point,
        /// unless its size-lock parameter is true. RefreshSerialization later removes the queued
        /// ids from storage.
        /// </summary>
        public virtual void CorrectRadiatorsPositions(DataRow dr, ref List<string> deletedUids)
        {
            try
            {
                Element radiator = null;
                Instance instance = null;
                Element window = null;
                GetData(dr, out radiator, out instance, out window);
                if ((window == null) || (radiator == null))
                {
                    if (radiator == null)
                    {
                        deletedUids.Add(dr[Code_FieldName].ToString());
                    }
                    else
                    {
                        this.DeleteElement(radiator, ref deletedUids);
                    }
                }
                else
                {
                    XYZ lpRad = null;

                    XYZ checkPointWind = null;

                    this.GetInsertedRadiatorData(window, radiator, ref checkPointWind, ref lpRad);
                    if (lpRad != null)
                    {
                        if (ElementInfoCS.GetParameterValueAsBooleanNotNullable(radiator, RadiatorParameters.SizeLock_ParameterName))
                        {
                            return;
                        }
                        // Distances are in the document's internal length units. A gap of 0.001 or
                        // less counts as already in place, so a radiator sitting on its point is
                        // not moved again.
                        double num = checkPointWind.DistanceTo(lpRad);
                        if (num > 0.001)
                        {
                            // The vector runs from the radiator to the target: a target at
                            // (10,5,1) and a radiator at (9,5,1) give a shift of (1,0,0).
                            XYZ vector = checkPointWind - lpRad;
                            ElementTransformUtilities.MoveElement(radiator, vector, true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" CorrectRadiatorsPositions(DataRow dr, ref List<string> deletedUids)  ", ex);
            }
        }

        public void GetInsertedRadiatorData(Element window, Element radiator, ref XYZ checkPoint, ref XYZ lpRadiator)
        {
            SpatialElement spatialElement = null;
            XYZ wallOrientation = null;
            GetInsertedRadiatorData(window, radiator, ref checkPoint, ref lpRadiator, out spatialElement, out wallOrientation);
        }

        /// <summary>
        /// The target is the point on the spatial element's finish boundary nearest the window, at
        /// the radiator's current height. The method also returns the spatial element and the host
        /// wall's orientation, in host coordinates. On failure the exception is logged and the
        /// outputs keep whatever was set before it.
        /// </summary>
        public void GetInsertedRadiatorData(Element window, Element radiator, ref XYZ checkPoint, ref XYZ lpRadiator, out SpatialElement spatialElement, out XYZ wallOrientation)
        {
            spatialElement = null;
            wallOrientation = null;
            try
            {
                ElementInfoCS eiW = new ElementInfoCS(window, null, true, LinkedDocumentInformationData);
                Wall wall = eiW.HostElement as Wall;
                // When the window has no wall host of its own, as for a nested family, the wall is
                // taken from the parent component's host.
                if (wall == null)
                {
                    FamilyInstance fi = eiW.Element as FamilyInstance;
                    if (fi != null)
                    {
                        wall = ((fi.SuperComponent as FamilyInstance).Host as Wall);
                    }
                }
                spatialElement = ElementInfoCS.GetSpatialElement(eiW, false);
                SpatialElementBoundaryOptions seOptions = new SpatialElementBoundaryOptions();
                // Finish places the boundary on the finished wall faces, so the target lies on the
                // inner face rather than on the wall core.
                seOptions.SpatialElementBoundaryLocation = SpatialElementBoundaryLocation.Finish;
                List<Curve> curveList = MEP.Utilities.SpatialElementUtilities.GetBoundaryCurveList(spatialElement, seOptions);
                XYZ pntW = null;
                lpRadiator = MyGeometry.GetLocationPointPoint(radiator);
                LinkedDocumentInformation ldi = DocumentManager.GetLinkedDocument(LinkedDocumentInformationData, window);
                // A linked window's point and wall orientation are in the linked model's
                // coordinates. They are mapped through the link instance's transform so they can
                // be compared with host boundaries.
                if (ldi != null)
                {
                    XYZ pntT = MyGeometry.GetLocationPointPoint(window);
                    pntW = ldi.instance.GetTransform().OfPoint(pntT);
                    if (wall != null)
                    {
                        wallOrientation = ldi.instance.GetTransform().OfVector(wall.Orientation);
                    }
                }
                if (pntW == null)
                {
                    pntW = MyGeometry.GetLocationPointPoint(window);
                }
                // Host-document windows use the wall orientation directly. When no wall was found,
                // this throws inside the empty catch and wallOrientation stays null.
                if (wallOrientation == null)
                {
                    try
                    {
                        wallOrientation = wall.Orientation;
                    }
                    catch
                    {
                    }
                }
                XYZ nP = null;
                MyGeometry.GetNearestCurve(curveList, pntW, ref nP);
                // Only X and Y come from the boundary, which keeps the later move horizontal. For
                // example, a nearest point of (4,2,0) with the radiator at Z 1.2 gives (4,2,1.2).
                checkPoint = new XYZ(nP.X, nP.Y, lpRadiator.Z);

            }

            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
        }

        /// <summary>
        /// Runs the per-row correction over the live Main table, then removes the queued ids from
        /// storage and regenerates. The per-row call deletes only elements, never table rows, so
        /// the foreach stays valid.
        /// </summary>
        public virtual void CorrectRadiatorsPositions()
        {
            try
            {
                List<string> deletedUids = new List<string>();
                DataTable dtAll = GetDataTableMain();

                foreach (DataRow dr in dtAll.Rows)
                {
                    CorrectRadiatorsPositions(dr, ref deletedUids);
                }
                if (deletedUids.Count > 0)
                    RefreshSerialization(deletedUids);
                DocumentManager.RegenerateDocument(_document);
            }

            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
        }
    }

    /// <summary>
    /// Adds a serialized RuleParameterSet column to each row. It also keeps _extendetData, a copy
    /// of Main with parsed rule values and per-row spatial element data, used by
    /// CorrectRadiatorsPositions and GetPower_ParameterName.
    /// </summary>
    public class InsertedRadiatorDataPersistence2 : InsertedRadiatorDataPersistence
    {
        protected static string _rss_FieldName = "RuleParameterSet";
        protected static string _rss_Object_FieldName = "RuleParameterSet_Object";

        protected static string PowerParameter_FieldName = "PowerParameter";
        protected static string SpatialElementNumber_FieldName = "SpatialElementNumber";
        protected static string SpatialElement_FieldName = "SpatialElement";
        protected static string SEExtension_FieldName = "SEExtension";
        protected static string MinimalWidth_FieldName = "MinimalWidth";


        /// <summary>
        /// Built only by InitExtendetData, which Init calls only when the stored data already had a
        /// LinkedElement column. Rows added later go to _dataTable and appear here only after the
        /// next Init.
        /// </summary>
        private DataTable _extendetData;

        public static InsertedRadiatorDataPersistence2 Init(Document document,
                                                            List<LinkedDocumentInformation> linkedDocumentInformationData,
                                                            bool initNewOnFailure)
        {
            try
            {
                InsertedRadiatorDataPersistence2 result = new InsertedRadiatorDataPersistence2();
                // Set before InitData because ClearData below resolves windows through the linked
                // document information.
                result.LinkedDocumentInformationData = linkedDocumentInformationData;
                result.InitData(document, RadiatorParameters.InsertedRadiatorData2_SchemaName,
                    new Guid(RadiatorParameters.InsertedRadiatorData2_GUID),
                    RadiatorParameters.InsertedRadiatorData2_FieldName,
                    RadiatorParameters.InsertedRadiatorData2_Documentation);

                // A missing LinkedElement column means fresh or old-format data, so both columns
                // are added and no cleanup or working copy is built. If RuleParameterSet exists
                // without LinkedElement, the stored string is overwritten with an empty one (null
                // table plus forceNullSerialization), and the next InitData starts empty.
                if (!result._dataTable.Columns.Contains(_linkedElement_FieldName))
                {
                    result._dataTable.Columns.Add(_linkedElement_FieldName);

                    if (!result._dataTable.Columns.Contains(_rss_FieldName))
                    {
                        result._dataTable.Columns.Add(_rss_FieldName);
                    }
                    else
                    {
                        result._dataTable = null;

                        result.Serialize(true);

                        if (initNewOnFailure) return new InsertedRadiatorDataPersistence2();
                        return null;
                    }
                }
                else
                {
                    // Unresolvable rows are dropped first, so the copy built next holds only rows
                    // whose radiator and window still exist.
                    ClearData(result);
                    result.InitExtendetData();
                }

                return result;
            }

            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" Init(Document document, List<LinkedDocumentInformation> linkedDocumentInformationData, bool initNewOnFailure)  ", ex);
            }

            if (initNewOnFailure) return new InsertedRadiatorDataPersistence2();
            return null;
        }

        private bool InitExtendetData()
        {
            try
            {
                // Copy gives a separate table with the same columns and rows, so the typed columns
                // added here are never written by Serialize.
                _extendetData = _dataSet.Tables[Main_TableName].Copy();
                _extendetData.Columns.Add(_rss_Object_FieldName, typeof(RuleParameterSet));
                _extendetData.Columns.Add(PowerParameter_FieldName);
                _extendetData.Columns.Add(SpatialElementNumber_FieldName);
                
                _extendetData.Columns.Add(SpatialElement_FieldName, typeof(SpatialElement));
                _extendetData.Columns.Add(SEExtension_FieldName, typeof(double));
                _extendetData.Columns.Add(MinimalWidth_FieldName, typeof(double));

                foreach (DataRow dr in _extendetData.Rows)
                {
                    try
                    {
                        // Each row's RuleParameterSet is parsed once here. A row that fails keeps
                        // DBNull in any extra column not yet filled.
                        RuleParameterSet rss = Serializer.DeserializeXml(dr[_rss_FieldName].ToString(), typeof(RuleParameterSet)) as RuleParameterSet;
                        dr[_rss_Object_FieldName] = rss;

                        dr[PowerParameter_FieldName] = rss.GetValueString(PowerParameter_FieldName);

                        double seExtension_mm = rss.GetValueDouble(SEExtension_FieldName, 0);
                        // Stored converted, then doubled and negated: a converted extension of
                        // 0.05 becomes -0.1.
                        dr[SEExtension_FieldName] = MyUnit.CovertToAPI(seExtension_mm, _document, UnitType.UT_Length) * 2 * -1;

                        // Defaults to 1.5 and is stored without unit conversion, unlike
                        // SEExtension.
                        double minimalWidth_m = rss.GetValueDouble(MinimalWidth_FieldName, 1.5);
                        dr[MinimalWidth_FieldName] = minimalWidth_m;
                    }
                    catch
                    {
                    }
                }

                return true;
            }

            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return false;
        }

        /// <summary>
        /// The base call runs with serialize false, so the RuleParameterSet string reaches the row
        /// before anything is saved. The string is written only when dataRow is non-null after that
        /// call; through the one-row overload, that means a new row was added.
        /// </summary>
        public override void AddInsertedRadiatorData(ref DataRow dataRow, Element radiator, Element window, bool serialize = false, string ruleParametersSet_Serialized = null)
        {
            base.AddInsertedRadiatorData(ref dataRow, radiator, window, false, ruleParametersSet_Serialized);
            if (ruleParametersSet_Serialized != null && dataRow != null)
            {
                dataRow[_rss_FieldName] = ruleParametersSet_Serialized;
            }
            if (serialize && _dataTable != null)
            {
                this.Serialize();
            }
        }

        /// <summary>
        /// Same flow as the base version, but it iterates _extendetData so spatial element data is
        /// recorded on the working copy. RefreshSerialization still removes rows by Code from the
        /// persisted table.
        /// </summary>
        public override void CorrectRadiatorsPositions()
        {
            try
            {
                List<string> deletedUids = new List<string>();
                DataTable dtAll = _extendetData;

                foreach (DataRow dr in dtAll.Rows)
                {
                    CorrectRadiatorsPositions(dr, ref deletedUids);
                }
                if (deletedUids.Count > 0)
                    RefreshSerialization(deletedUids);
                DocumentManager.RegenerateDocument(_document);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
        }

        /// <summary>
        /// Unlike the base version, a missing radiator returns right after its Code is queued.
        /// Before the move, the target point is shifted by the row's Offset rule value along the
        /// vector returned by GetVector2SpaceElement.
        /// </summary>
        public override void CorrectRadiatorsPositions(DataRow dr, ref List<string> deletedUids)
        {
            try
            {
                Element radiator = null;
                Instance instance = null;
                Element window = null;
                GetData(dr, out radiator, out instance, out window);
                if ((window == null) || (radiator == null))
                {
                    if (radiator == null)
                    {
                        deletedUids.Add(dr[Code_FieldName].ToString());
                        return;
                    }
                    else
                    {
                        this.DeleteElement(radiator, ref deletedUids);
                    }
                }
                else
                {
                    XYZ lpRad = null;
                    XYZ checkPointWind = null;
                    SpatialElement spatialElement = null;
                    XYZ wallOrientation = null;
                    this.GetInsertedRadiatorData(window, radiator, ref checkPointWind, ref lpRad, out spatialElement, out wallOrientation);

                    // Written before the size-lock check, so locked radiators still get their
                    // spatial element number recorded for GetPower_ParameterName.
                    dr[SpatialElement_FieldName] = spatialElement;
                    dr[SpatialElementNumber_FieldName] = spatialElement.Number;
                    RuleParameterSet rps = dr[_rss_Object_FieldName] as RuleParameterSet;
                    double offset_mm = rps != null ? rps.GetValueDouble("Offset", 0) : 0;
                    // Offsets within 0.001 of zero count as none. Otherwise, for example, an
                    // Offset of 100 is converted to API length and the point moves that far along
                    // the returned vector.
                    if (Math.Abs(offset_mm) > 0.001)
                    {
                        double offset_m = MyUnit.CovertToAPI(offset_mm, _document, UnitType.UT_Length);
                        XYZ vector = MyGeometry.GetVector2SpaceElement(spatialElement, checkPointWind, wallOrientation);
                        checkPointWind += (vector * offset_m);
                    }

                    if (lpRad != null)
                    {
                        if (ElementInfoCS.GetParameterValueAsBooleanNotNullable(radiator, RadiatorParameters.SizeLock_ParameterName))
                        {
                            return;
                        }
                        double lengthOffset = checkPointWind.DistanceTo(lpRad);
                        if (lengthOffset > 0.001)
                        {
                            XYZ vector = checkPointWind - lpRad;
                            ElementTransformUtilities.MoveElement(radiator, vector, true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
        }
        
        /// <summary>
        /// Returns a room's power parameter name only when all matching rows agree on one.
        /// ToTable(true, ...) keeps distinct pairs: two rows in 101 both naming P give P, while P
        /// and Q give null, as does no match. seExtention and minimalWidth come from the first
        /// matching row; a DBNull cast fails and leaves the caller's value unchanged. Only rows
        /// already processed by CorrectRadiatorsPositions carry a room number.
        /// </summary>
        public string GetPower_ParameterName(string roomNumber, ref double seExtention, ref double minimalWidth)
        {
            try
            {
                DataView dv = new DataView(_extendetData, SpatialElementNumber_FieldName + "='" + DataSetUtilities.SqlEncode(roomNumber) + "'", "", DataViewRowState.CurrentRows);
                DataTable dt = dv.ToTable(true, SpatialElementNumber_FieldName, PowerParameter_FieldName);
                if (dt.Rows.Count == 1)
                {
                    try
                    {
                        seExtention = (double)dv[0][SEExtension_FieldName];
                    }
                    catch
                    {
                    }

                    try
                    {
                        minimalWidth = (double)dv[0][MinimalWidth_FieldName];
                    }
                    catch
                    {
                    }

                    return dt.Rows[0][PowerParameter_FieldName].ToString();
                }
            }

            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }

            return null;
        }
    }
}
