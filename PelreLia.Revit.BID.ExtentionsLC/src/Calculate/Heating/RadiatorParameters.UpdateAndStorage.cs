/*
 * Refreshes the radiator family instances in the Revit document room by room. UpdateRadiators2
 * finds the spaces that hold mechanical equipment and reads each room's power parameter name and
 * reserve settings from the persistence object. It then gathers that room's radiators, builds
 * update records through GetData4Update and passes them to UpdateRadiators, which swaps each
 * radiator's type and rewrites its flow and pressure-drop parameters. The remaining members
 * resolve windows through nested window-centre subcomponents and store window and link references
 * on radiators in extensible storage under a lazily created schema. They also move radiators back
 * to stored points.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Calculate.Heating
{
    public partial class RadiatorParameters
    {
        #region Methods

        #region Update Radiator

        /// <summary>
        /// Updates rooms in turn, either the caller's list or one space per distinct room number
        /// found among mechanical equipment. changedElements collects every instance whose type was
        /// switched, across all rooms. Errors are logged per room, so one failing room does not
        /// stop the rest.
        /// </summary>
        public void UpdateRadiators2(ref ElementSet changedElements, List<Element> roomsElements = null, bool showProgress = false)
        {
            try
            {
                // For any other persistence type the cast yields null. The call below then throws,
                // the outer catch logs it, and no room is updated.
                InsertedRadiatorDataPersistence2 insertedRadiatorDataPersistence2 =
                    InsertedRadiatorDataPersistenceData as InsertedRadiatorDataPersistence2;

                // The progress window is shown in marquee mode here; UpdateRadiators later
                // switches it to a counted bar for each room.
                if (showProgress)
                {
                    ProgressUtilities.ShowByCode("globalCaptionProceedingData");
                    Ac.Gui.Forms.Progress.ProgressMargue();
                }

                // Called once, before the room list is built and before any radiator is read.
                insertedRadiatorDataPersistence2.CorrectRadiatorsPositions();

                // Without a caller list, rooms are derived from equipment: each element's spatial
                // element is resolved, and elements without a room number are dropped.
                if (roomsElements == null)
                {
                     roomsElements = new List<Element>();
                    FilteredElementCollector collector = new FilteredElementCollector(_document);
                    collector.OfCategory(BuiltInCategory.OST_MechanicalEquipment).WhereElementIsNotElementType();
                    // Each step wraps the previous anonymous object, which is why the final
                    // projection reaches back through n.n.n.n to get the instance. Entries whose
                    // space or number is null or empty are filtered out.
                    var list =                    collector.
                            Select(n => new { Element = n, FamilyInstance = n as FamilyInstance }).
                            Select(n => new { n, ElementInfo = new ElementInfoCS(n.Element, true) }).
                            Select(n => new { n, SpatialElement = ElementInfoCS.GetSpatialElement(n.ElementInfo, false) }).
                            Select(n => new { n, Name =
                                n.SpatialElement != null ? n.SpatialElement.Number : null }).
                                Where(n => !string.IsNullOrEmpty(n.Name)).
                            Select(n => new { n.n.n.n.FamilyInstance, n.n.SpatialElement, n.Name }).
                            ToList();
                    var listSorted = list;
                    // checking if there are deffirnt rooms with same number
                    var familyInstances = listSorted.Select(n => n.Name).Distinct();
                    // Keeps the first space found for each distinct number. For example, radiators
                    // A and B in "101" and C in "102" give two rooms: A's space and C's space. If
                    // two spaces share one number, only the first is kept, but the per-room query
                    // below matches by number, so it still gathers the radiators of both.
                    foreach (string roomNumber in familyInstances)
                    {
                        Element roomElement = listSorted.Where(n => n.Name == roomNumber).FirstOrDefault().
           SpatialElement;

                        roomsElements.Add(roomElement);
                    }
                }

                if (roomsElements != null)
                {
                    foreach (Element roomElement in roomsElements)
                    {
                        // A per-room try, so an exception in one room is logged and the loop moves
                        // on to the next room.
                        try
                        {
                            #region 1


                            #region 2

                            List<FamilyInstance> instancesRadiatorsInRoom = new List<FamilyInstance>();
                            #endregion 2
                            #region 3
                            // The number is resolved again from the passed element. For a
                            // caller-supplied element without a space this throws and skips the
                            // room.
                            ElementInfoCS roomElementInfo = new ElementInfoCS(roomElement, true);
                            SpatialElement spatialElement = ElementInfoCS.GetSpatialElement(roomElementInfo, false);
                            string roomNumber = spatialElement.Number;
                            #endregion 3
                            #region 4
                            #region GetMinimalRadiatorWidthPercent_Reserv
                            double Delta = 0;
                            double PercentReserv = 1;
                            // Returns the power parameter name for the room and fills Delta and
                            // PercentReserv by reference. The name is stored in a member and is
                            // overwritten for each room. An empty name skips the room, so none of
                            // its radiators change.
                            Power_ParameterName =
                            insertedRadiatorDataPersistence2.GetPower_ParameterName(roomNumber, ref Delta, ref PercentReserv);
                            if (string.IsNullOrEmpty(Power_ParameterName))
                                continue;
                            bool addLPParameters = true;
                            // A negative reserve acts as a flag. It selects a 0.75 width percent
                            // with no delta and turns off both flags passed to GetData4Update. For
                            // example, PercentReserv = -1 gives 0.75 and 0, while PercentReserv =
                            // 1.1 with Delta = 50 is stored as given.
                            if (PercentReserv < 0)
                            {
                                MinimalRadiatorWidthPercent = 0.75;
                                MinimalRadiatorWidthPercent_Delta = 0;
                                addLPParameters = false;
                            }
                            else
                            {
                                MinimalRadiatorWidthPercent = PercentReserv;
                                MinimalRadiatorWidthPercent_Delta = Delta;
                            }


                            #endregion
                            #endregion

                            #region 5
                            // Scans the whole equipment category again for each room and keeps
                            // only the instances whose space number equals this room's number and
                            // that pass IsRadiator.
                            FilteredElementCollector collector_1 = new FilteredElementCollector(_document);
                            collector_1.OfCategory(BuiltInCategory.OST_MechanicalEquipment).WhereElementIsNotElementType();
                            var ff2 =
                            collector_1.
                            Select(n => new { Element = n, ElementInfo = new ElementInfoCS(n, true) }).
                            Select(n => new { n, SpatialElement = ElementInfoCS.GetSpatialElement(n.ElementInfo, false) }).
                            Select(n => new { n, Number = n.SpatialElement != null ? n.SpatialElement.Number : null }).
                            Select(n => new { n, FamilyInstance = n.n.n.Element as FamilyInstance }).
                            Where(n => n.n.Number == roomNumber && IsRadiator(n.FamilyInstance)).
                            Select(n => n.FamilyInstance).
                            ToList();
                            #endregion 5
                            foreach (FamilyInstance it in ff2)
                            {
                                instancesRadiatorsInRoom.Add(it);
                            }
                                GC.Collect();
                        


                        #endregion 1


                            #region Get Windows and Adittional Elements
                            // Builds one update record per radiator, using the same flag for both
                            // options.
                            List<InserRadiatorData> list =
                                GetData4Update(instancesRadiatorsInRoom, addLPParameters, addLPParameters);
                            #endregion

                            #region Update
                            // changedElements is passed by reference, so it keeps growing across
                            // rooms.
                            UpdateRadiators(list, ref changedElements);
                            #endregion
                            GC.Collect();
                        }
                        catch (Exception exception)
                        {
                            DebugUtilities.WriteLine(" UpdateRadiators == 1 ", exception);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                DebugUtilities.WriteLine(" UpdateRadiators(ref ElementSet changedElements)  ", exception);
            }

        }
        
        /// <summary>
        /// Applies the update records in order: it resolves the radiator, switches it to
        /// item.FamilySymbol, regenerates, and rewrites the heating parameters unless the record is
        /// JustPower. The progress bar advances once per record, failed records included.
        /// </summary>
        private void UpdateRadiators(List<InserRadiatorData> list, ref ElementSet changedElements)
        {
            // Created on demand, so callers may pass null.
            if (changedElements == null)
                changedElements = new ElementSet();

            Ac.Gui.Forms.Progress.SetStatus(Ac.Mui.Localization.GetString("messgeUpdatingProject"));
            Ac.Gui.Forms.Progress.ProgressInit(list.Count);

            foreach (InserRadiatorData item in list)
            {
                try
                {
                    FamilyInstance familyInstance = null;
                    // In a room without windows, or when the related element is itself mechanical
                    // equipment, the radiator is the related element. Otherwise the UID already on
                    // the record is used. With no windows and a null related element this throws,
                    // and the record is logged and skipped.
                    if (!item.RoomWithWindows || (item.RelatedElement != null
                                                  && item.RelatedElement.Category != null && 
                                                  item.RelatedElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_MechanicalEquipment))
                    {
                        item.FoundRadiatorUid = item.RelatedElement.UniqueId;
                    }

                    // An empty UID means no type change; familyInstance stays null for the
                    // parameter step below.
                    if (!string.IsNullOrEmpty(item.FoundRadiatorUid))
                    {
                        familyInstance =
                            ElementInfoCS.GetElement(_document, item.FoundRadiatorUid) as FamilyInstance;
                        
                        
                        // A UID that no longer resolves gets no type change and no entry in
                        // changedElements, but the document is still regenerated.
                        if (familyInstance != null)
                        {
                            Element element = familyInstance;
                            ElementInfoCS.ChangeTypeId(ref element, item.FamilySymbol.Id);
                            changedElements.Insert(familyInstance);
                        }

                        // Regenerating after the type swap lets the values from the new type be
                        // read before flow is computed.
                        Utilities.Utilities.RegenerateDocument(_document);
                    }

                    // Failures here are swallowed without logging, so the record still counts as
                    // processed.
                    try
                    {
                        // JustPower records keep only the type change.
                        if (!item.JustPower)
                        {
                            UpdateRHeatingParameters(item, ref familyInstance);

                        }
                        Utilities.Utilities.RegenerateDocument(_document);
                    }
                    catch (Exception)
                    {
                    }
                }
                catch (Exception exception)
                {
                    DebugUtilities.WriteLine(" Update(List<RadiatorParameters.InserRadiatorData> list, ref ElementSet changedElements)  ", exception);
                }

                Ac.Gui.Forms.Progress.ProgressNext();
                }
            Ac.Gui.Forms.Progress.ProgressMargue();
        }

        /// <summary>
        /// Builds a RadiatorParameters view of the instance and computes flow once from
        /// item.RecalculatedPower. That flow feeds the flow and both pressure-drop parameters. Each
        /// write has its own try, so a missing parameter does not block the others.
        /// </summary>
        private void UpdateRHeatingParameters(InserRadiatorData item, ref FamilyInstance familyInstance)
        {
            try
            {
                RadiatorParameters radiatorParameters = new RadiatorParameters(familyInstance, true);
                double flow = radiatorParameters.GetFlow(item.RecalculatedPower);

            

                try
                {
                    ElementInfoCS.
                        SetParameterValue(familyInstance, FactorTC_ParameterName,
                                item.FactorTC);
                }
                catch (Exception exception)
                {
                }

                try
                {
                    ElementInfoCS.
                        SetParameterValue(familyInstance, Flow_ParameterName,
                                flow);

                    // Regenerating after the flow write makes the document current before the
                    // pressure drops are computed.
                    Utilities.Utilities.RegenerateDocument(_document);
                }
                catch (Exception exception)
                {
                }
                
                try
                {
                    // The pressure drop is computed from the local flow value, not from the
                    // parameter just written.
                    double pressureDropR = radiatorParameters.GetPressureDropR(flow);
                    ElementInfoCS.
                        SetParameterValue(familyInstance, PressureDropR_ParameterName,
                                pressureDropR);
                }
                catch (Exception exception)
                {
                }


                try
                {
                    double pressureDropV = radiatorParameters.GetPressureDropV(flow);

                    ElementInfoCS.
                       SetParameterValue(familyInstance, PressureDropV_ParameterName,
                               pressureDropV);
                }
                catch (Exception exception)
                {
                }

                
            }
            catch (Exception exception)
            {
                DebugUtilities.WriteLine(" aaaa  ", exception);
            }
        }
        /// <summary>
        /// Resets RadiatorsCount and then counts and updates each radiator instance. For example,
        /// five equipment instances of which three pass IsRadiator give RadiatorsCount = 3.
        /// </summary>
        public void UpdateParameters()
        {
            FilteredElementCollector collector = new FilteredElementCollector(_document);
            collector.OfCategory(BuiltInCategory.OST_MechanicalEquipment).WhereElementIsNotElementType();
            RadiatorsCount = 0;
            foreach (Element element in collector)
            {
                if (IsRadiator(element as FamilyInstance))
                {
                    RadiatorsCount++;
                    UpdateParameters(element as FamilyInstance);
                }
            }
        }

        /// <summary>
        /// Adds every subcomponent named WindowCenter_FamilyName, or the instance itself when there
        /// is none. For example, a window with one centre subcomponent adds that subcomponent, and
        /// one with two adds both. A null instance, such as a non-family element cast by the
        /// callers below, throws when SubComponents is read.
        /// </summary>
        public static void AddWindow(ref List<Element> relatedElements, FamilyInstance familyInstance)
        {
            if (familyInstance.SubComponents != null && familyInstance.SubComponents.Size > 0)
            {
                bool isAdded = false;

                foreach (FamilyInstance subComponent in familyInstance.SubComponents)
                {
                    if (subComponent.Name == WindowCenter_FamilyName)
                    {
                        relatedElements.Add(subComponent);
                        isAdded = true;
                    }
                }
                if (isAdded)
                {
                    return;
                }
            }

            relatedElements.Add(familyInstance);
        }

        public static void AddWindow(ref List<ElementInfoCS> _windowsInRoom, Element element)
        {
            List<Element> relatedElements = new List<Element>();
            AddWindow(ref relatedElements, element as FamilyInstance);
            // Only an unambiguous single result is wrapped; a window with two centre subcomponents
            // adds nothing.
            if (relatedElements != null && relatedElements.Count == 1)
            {
                _windowsInRoom.Add(new ElementInfoCS(relatedElements[0], true));
            }
        }

        /// <summary>
        /// Returns the single centre subcomponent or the element itself, and null when there are
        /// several.
        /// </summary>
        public static Element GetWindow(Element element)
        {
            List<Element> relatedElements = new List<Element>();
            AddWindow(ref relatedElements, element as FamilyInstance);
            if (relatedElements != null && relatedElements.Count == 1)
            {
                return relatedElements[0];
            }

            return null;
        }


        /// <summary>
        /// Goes the other way from GetWindow: a window-category instance is returned as is, and a
        /// centre subcomponent whose parent is a window returns that parent. Any other element
        /// gives null.
        /// </summary>
        public static Element GetWindowReal(Element element)
        {
            FamilyInstance familyInstance = element as FamilyInstance;

            if (familyInstance == null)
                return null;

            if (familyInstance.Category == null)
                return null;

            if (familyInstance.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
                return familyInstance;

            if (
                familyInstance.Name == WindowCenter_FamilyName &&
                familyInstance.SuperComponent != null &&
                familyInstance.SuperComponent.Category != null &&
                familyInstance.SuperComponent.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
                return familyInstance.SuperComponent;

            return null;
        }

        public void _old_SerializeInsertedRadiatorData(Element relatedElement,
                                       List<LinkedDocumentInformation> documentsInfo)
        {
            Schema schema = GetSchema(true);
            if (schema != null)
            {
                string linkedInstanceUID = null;
                LinkedDocumentInformation linkedDocument =
                  DocumentManager.GetLinkedDocument(documentsInfo, relatedElement);
                // The link instance UID stays null when the element belongs to the host document
                // rather than a linked model.
                if (linkedDocument != null && linkedDocument.instance != null)
                {
                    linkedInstanceUID = linkedDocument.instance.UniqueId;
                }

                InsertedRadiatorData insertedRadiatorData = new InsertedRadiatorData()
                {
                    WindowUID = relatedElement.UniqueId,
                    LinkedInstanceUID = linkedInstanceUID
                };
                Serializer.SerializeXml(insertedRadiatorData);
                DocumentManager.RegenerateDocument(_document);
            }
        }

        /// <summary>
        /// Passes false for the persistence call's flag and forwards the optional serialized rule
        /// set unchanged.
        /// </summary>
        public void AddInsertedRadiatorData(Element radiator, Element relatedElement, string ruleParametersSet_Serialized = null)
        {
            InsertedRadiatorDataPersistenceData.AddInsertedRadiatorData(radiator,
                                                    relatedElement, false, ruleParametersSet_Serialized);
        }

        /// <summary>
        /// Records the window's UID, plus the link instance UID when the window comes from a linked
        /// document. The record is stored as XML in an entity on the radiator. Nothing is written
        /// when no schema is available.
        /// </summary>
        public void SerializeInsertedRadiatorData(Element radiator, Element window, List<LinkedDocumentInformation> documentsInfo)
        {
            Schema schema = GetSchema(true);
            if (schema != null)
            {
                string linkedInstanceUID = null;
                LinkedDocumentInformation linkedDocument =
                  DocumentManager.GetLinkedDocument(documentsInfo, window);
                if (linkedDocument != null && linkedDocument.instance != null)
                {
                    linkedInstanceUID = linkedDocument.instance.UniqueId;
                }

                InsertedRadiatorData insertedRadiatorData = new InsertedRadiatorData()
                {
                    WindowUID = window.UniqueId,
                    LinkedInstanceUID = linkedInstanceUID
                };
                MySchema.SetSchemaEntity(schema, radiator, InsertedRadiatorData1_FieldName, Serializer.SerializeXml(insertedRadiatorData));
                DocumentManager.RegenerateDocument(_document);
            }
        }

        /// <summary>
        /// Caches the schema in _schema. Once it is set, every call returns it whatever the
        /// argument; before that, false returns null without any lookup.
        /// </summary>
        public Schema GetSchema(bool createIfNotExist)
        {
            if (_schema != null) return _schema;
            if (createIfNotExist)
            {
                _schema =
                MySchema.GetOrCreateSchema(
                    InsertedRadiatorData1_SchemaName,
                    new Guid(InsertedRadiatorData1_GUID),
                    InsertedRadiatorData1_FieldName,
                    InsertedRadiatorData1_Documentation);
            }
            return _schema;
        }


        /// <summary>
        /// For each found radiator, compares the stored check point with its current LP point. When
        /// they differ by more than 0.001 in internal units, it moves the radiator by the
        /// difference. For example, a check point at (10,5,0) and LP at (9.5,5,0) give a distance
        /// of 0.5 and a move of (0.5,0,0). Any move triggers a rebuild of both ref arguments.
        /// </summary>
        void CorrectRadiatorsPositions1(ref FoundRadiatorsData addtitionalRadiators,
                                              ref List<ElementInfoCS> windowsInRoom,
                                              SpatialElement spatialElement)
        {
            bool correctionToAdittionalPlacementMade = false;
            foreach (FoundRadiator foundRadiator in addtitionalRadiators.Radiators)
            {
                #region Get Existing Positions
            XYZ checkPoint = null;
            XYZ lpRadiator = null;
                GetInsertedRadiatorData(spatialElement, foundRadiator.Radiator.Element, out checkPoint, out lpRadiator);
            #endregion
            if (lpRadiator != null)
                {
                // Assumes the check point is set whenever the LP point is set.
                double distanceBetween = checkPoint.DistanceTo(lpRadiator);
                if (distanceBetween > 0.001) // you can put very small number
                    {
                    XYZ vector = checkPoint - lpRadiator;
                        ElementTransformUtilities.MoveElement(
                        foundRadiator.Radiator.Element, vector, true);
                    correctionToAdittionalPlacementMade = true;
                }
                }
            }
        if (correctionToAdittionalPlacementMade)
            {
            // Cleared before the rebuild so GetAdditionalHeatingElements refills the caller's
            // window list.
            windowsInRoom = null;
                addtitionalRadiators =
                    GetAdditionalHeatingElements(spatialElement, ref windowsInRoom, true);
            }
        }

        /// <summary>
        /// Returns only the check point and LP point, discarding the instance and linked number
        /// from the full overload. Both outputs start as null, so they stay null unless that
        /// overload sets them.
        /// </summary>
        public void GetInsertedRadiatorData(SpatialElement spatialElement,
                                                  Element radiator,
                                                      out XYZ checkPoint,
                                                  out XYZ lpRadiator)
        {
            FamilyInstance potentialHeatingElementFamyInstance_New = null;
            string LinkedNumber_New = null;
            checkPoint = null;
            lpRadiator = null;
            GetInsertedRadiatorData(spatialElement, radiator,
                                ref checkPoint, ref lpRadiator,
                                ref  potentialHeatingElementFamyInstance_New,
                                ref   LinkedNumber_New);
        }

        #endregion
        #endregion Methods
    }
}
