/*
 * Reconciles recorded openings, each kept as an OpeningInfo in a persistence object loaded once in
 * the constructor, with the window, door, wall and opening elements found in the current Revit
 * document or in the selected linked documents. CollectInitailDataComareWithReal runs first. It
 * builds browser rows that mark each recorded opening as unchanged, deleted, resized, moved or
 * rehosted, and each newly needed opening as an addition, along with opening-to-wall relation rows
 * and an extra-info table. The three Proccess methods then act on a list of OpeningInfo records:
 * one repairs openings to match their windows, one accepts the model's current state into the
 * records, and one pushes the recorded size, position and host back onto the model. Each writes
 * its changes to the shared store, refreshes the element browser's tables for any opening it
 * recreates, and serializes the store.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ac.Gui.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Ac.Mui;
using System.Windows;
using System.Data;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;
using PelreLia.Revit.BID.ExtentionsLC.Common.Openings.Controllers;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Openings
{
    /// <summary>
    /// Fasada za rukovanje otvorima prozora i vrata nad wall elementima
    /// </summary>
    public class OpeningsManagerWALL
    {
        #region Variable

        /// <summary>
        /// The single store of recorded OpeningInfo for every method here: each method reads
        /// records from it, stores or removes them, and the processing methods serialize it after
        /// their work.
        /// </summary>
        private OpeningsProjectInfoPersistence _openingsPersistance;

        /// <summary>
        /// Used for the wall collectors, unit conversions and path comparisons. The Proccess
        /// methods create instances and transactions in their own document argument but search for
        /// walls in this one.
        /// </summary>
        private Document _currentDocument;

        /// <summary>
        /// No method reloads the store from the document, so a store set here is what every later
        /// call reads and writes.
        /// </summary>
        public OpeningsProjectInfoPersistence OpeningsPersistance
        {
            get { return _openingsPersistance; }
            set { _openingsPersistance = value; }
        }

        #endregion


        /// <summary>
        /// Konstruktor koji inicijalizuje informacije o otvorima i prozorima.
        /// </summary>
        /// <param name="currentDocument">Trenutni dokument.</param>
        public OpeningsManagerWALL(Document currentDocument)
        {
            // The store is loaded before anything else, so any public method can be called
            // straight after construction.
            _openingsPersistance = OpeningsProjectInfoPersistence.Init(currentDocument, true);
            _currentDocument = currentDocument;
        }

        /// <summary>
        /// Metoda koja prikuplja podatke za poredjenje sa vase u AIW
        /// </summary>
        /// <returns></returns>
        public List<Tuple<ElementInfoCS, DataRow>> CollectInitailDataComareWithReal(List<LinkedDocumentInformation> SelectedLinkedDocumentInformationData,
            out List<OpeningInfo> allChangedOpenings, out DataTable ElementRelations, out DataTable AditionalInfo)
        {

            // Gets one row for each existing opening that gets through all its checks and one
            // virtual row for each newly needed opening. It is created before the guarded block,
            // so the caller always receives it, even after a failure cuts the run short.
            AditionalInfo = new DataTable();
            AditionalInfo.Columns.Add("ElementID");
            AditionalInfo.Columns.Add("JoinsToElementID");
            AditionalInfo.Columns.Add("OpeningInfo", typeof(OpeningInfo));
            AditionalInfo.Columns.Add(GlobalParametersOpenings.ChangeTypeOpeningFiledName, typeof(ElementChangeType));
            AditionalInfo.Columns.Add("UNIQUE_ID", typeof(string));
            AditionalInfo.Columns.Add("IS_VIRTUAL_ROW", typeof(bool));

            // Each row pairs an opening UID with the UniqueId of its wall. New openings add a row
            // only when their wall was resolved.
            ElementRelations = new DataTable();
            ElementRelations.Columns.Add("ElementID");
            ElementRelations.Columns.Add("JoinsToElementID");

            List<OpeningInfo> allOpenings = new List<OpeningInfo>();
            List<Tuple<ElementInfoCS, DataRow>> result = new List<Tuple<ElementInfoCS, DataRow>>();

            // Rows are made from this table with NewRow so that they share its columns, but none
            // of them is added to it. Each row reaches the caller inside a result tuple, paired
            // with the element it describes.
            DataTable TblOpeningsCollector = new DataTable();
            allChangedOpenings = new List<OpeningInfo>();
            try
            {
                // The column names are the keys the caller reads. ElementUID names what a row
                // stands for: the opening UID, the wall-side UID, or the "New Window Opening"
                // label for rows that have no element yet. The visibility flag separates the shown
                // row for each opening from its hidden wall-side row.
                TblOpeningsCollector.Columns.Add("OpeningInfo", typeof(OpeningInfo));
                TblOpeningsCollector.Columns.Add("ElementUID", typeof(string));
                TblOpeningsCollector.Columns.Add("WindowUID", typeof(string));
                TblOpeningsCollector.Columns.Add("OpeningUID", typeof(string));
                TblOpeningsCollector.Columns.Add("OpeningCutsUID", typeof(string));
                TblOpeningsCollector.Columns.Add(GlobalParametersOpenings.ChangeTypeOpeningFiledName, typeof(ElementChangeType));
                TblOpeningsCollector.Columns.Add("ChangeTypeWindow", typeof(ElementChangeType));
                TblOpeningsCollector.Columns.Add("UNIQUE_ID", typeof(string));
                TblOpeningsCollector.Columns.Add("IS_VIRTUAL_ROW", typeof(bool));
                TblOpeningsCollector.Columns.Add("PelreLiaHasWHParam", typeof(bool));
                TblOpeningsCollector.Columns.Add(GlobalConstantsBid.ZALTEZARowVisible_ParameterName, typeof(bool));

                List<string> insertedOpeningsUids = new List<string>();
                List<string> insertedOpeningHostUids = new List<string>();

                #region Local Opening

                List<Element> localOpenings = new List<Element>();

                // Collects every placed window and door in the current document, leaving out
                // types. After filtering, these are both the source of local records and the
                // candidates that may still need an opening.
                FilteredElementCollector allOpeningCollector = new FilteredElementCollector(_currentDocument);

                var filter = new ElementMulticategoryFilter(new List<BuiltInCategory>()
                    { BuiltInCategory.OST_Windows,
                        BuiltInCategory.OST_Doors });

                List<Element> localOpeningsFromUnloadLinkModel = allOpeningCollector.WherePasses(filter).WhereElementIsNotElementType().ToList();
                localOpenings.AddRange(localOpeningsFromUnloadLinkModel);

                localOpenings = CommonOpening.FilterOutNestedWindows(localOpenings);

                #endregion

                // With linked documents selected, records come from those documents. Otherwise
                // they come from the local windows and doors, and the records for local windows
                // are merged in: a record is added only when no record with the same openingUID is
                // present. For example, lists with UIDs {A, B} and {B, C} give {A, B, C}.
                if (SelectedLinkedDocumentInformationData != null)
                {
                    allOpenings = _openingsPersistance.GetAllOpeningInfo(SelectedLinkedDocumentInformationData);
                }
                else
                {
                    allOpenings = _openingsPersistance.GetAllOpeningInfo(localOpenings);

                    List<OpeningInfo> allOpeningsFromList = _openingsPersistance.GetAllOpeningInfoWithLocalWindow();
                    foreach (OpeningInfo opInfo in allOpeningsFromList)
                    {
                        if (!allOpenings.Any(x => x.openingUID == opInfo.openingUID))
                        {
                            allOpenings.Add(opInfo);
                        }
                    }
                }

                // Holds windows whose record points at an opening that no longer resolves. The
                // insert step below treats them as still needing an opening.
                List<Element> extraOpenings = new List<Element>();

                foreach (var openingInfo in allOpenings)
                {
                    #region Lokali otvori se bukvalno hendluju ovde

                    Element wall = null;
                    Element window = null;
                    Element opening = null;
                    Instance localWindowInstance = null;

                    // Resolves the record into its wall, source window, opening and an instance.
                    // When an instance is returned, its transform is applied to the window's point
                    // and box below.
                    _openingsPersistance.GetElements(openingInfo, out wall, out window, out opening, out localWindowInstance);

                    DataRow rowItem = TblOpeningsCollector.NewRow();
                    DataRow rowItemWall = TblOpeningsCollector.NewRow();
                    rowItem["OpeningInfo"] = openingInfo;
                    rowItem["ElementUID"] = openingInfo.openingUID;
                    rowItem["WindowUID"] = openingInfo.formOpeningFromUID;
                    rowItem["OpeningUID"] = openingInfo.openingUID;
                    rowItem["OpeningCutsUID"] = openingInfo.openingCutsUID;
                    rowItem[GlobalParametersOpenings.ChangeTypeOpeningFiledName] = ElementChangeType.None;
                    rowItem["ChangeTypeWindow"] = ElementChangeType.None;

                    rowItemWall["OpeningInfo"] = openingInfo;
                    rowItemWall["ElementUID"] = openingInfo.formOpeningFromUID;
                    rowItemWall["WindowUID"] = openingInfo.formOpeningFromUID;
                    rowItemWall["OpeningUID"] = openingInfo.openingUID;
                    rowItemWall["OpeningCutsUID"] = openingInfo.openingCutsUID;
                    rowItemWall[GlobalParametersOpenings.ChangeTypeOpeningFiledName] = ElementChangeType.None;
                    rowItemWall["ChangeTypeWindow"] = ElementChangeType.None;
                    rowItemWall[GlobalConstantsBid.ZALTEZARowVisible_ParameterName] = false;

                    ElementChangeType openingChangeStatus = ElementChangeType.None;
                    ElementChangeType hostChangeStatus = ElementChangeType.None;

                    #region Check Deleted

                    // No opening element: the record is skipped here, and its window, if any, goes
                    // to extraOpenings. Opening present but window gone: the record is marked
                    // Delete and still listed, so the user sees it. Both present: the record goes
                    // through the checks below.
                    if (window == null || opening == null)
                    {
                        if (opening == null)
                        {
                            if (window != null && opening == null)
                            {
                                extraOpenings.Add(window);
                            }
                            insertedOpeningsUids.Add(openingInfo.openingUID);
                            continue;
                        }
                        else
                        {
                            openingChangeStatus = ElementChangeType.Delete;
                            hostChangeStatus = ElementChangeType.None;
                            insertedOpeningHostUids.Add(openingInfo.formOpeningFromUID);
                        }
                    }

                    #endregion

                    ElementInfoCS openingInfoCS = new ElementInfoCS(opening, true);
                    ElementInfoCS wallInfoCS = new ElementInfoCS(wall, true);

                    #region Window / Opening

                    try
                    {
                        // This is the visible row for the opening itself. It starts with None or
                        // Delete, and the checks below may overwrite that status.
                        rowItem = TblOpeningsCollector.NewRow();
                        rowItem["OpeningInfo"] = openingInfo;
                        rowItem["ElementUID"] = openingInfo.openingUID;
                        rowItem["WindowUID"] = openingInfo.formOpeningFromUID;
                        rowItem["OpeningUID"] = openingInfo.openingUID;
                        rowItem["OpeningCutsUID"] = openingInfo.openingCutsUID;

                        rowItem[GlobalParametersOpenings.ChangeTypeOpeningFiledName] = openingChangeStatus;
                        rowItem["ChangeTypeWindow"] = hostChangeStatus;
                        rowItem[GlobalConstantsBid.ZALTEZARowVisible_ParameterName] = true;
                        rowItem[GlobalConstantsBid.VIRTUAL_ROW] = false;
                    }
                    catch
                    {
                    }

                    #endregion

                    #region Calculate virtual
                    
                    try
                    {
                        // The wall-side row is hidden, keyed by openingCutsUID, and emitted only
                        // if its wall is not yet in the result.
                        rowItemWall = TblOpeningsCollector.NewRow();
                        rowItemWall["OpeningInfo"] = openingInfo;
                        rowItemWall["ElementUID"] = openingInfo.openingCutsUID;
                        rowItemWall["WindowUID"] = openingInfo.formOpeningFromUID;
                        rowItemWall["OpeningUID"] = openingInfo.openingUID;
                        rowItemWall["OpeningCutsUID"] = openingInfo.openingCutsUID;

                        rowItemWall[GlobalParametersOpenings.ChangeTypeOpeningFiledName] = openingChangeStatus;
                        rowItemWall["ChangeTypeWindow"] = hostChangeStatus;
                        rowItemWall[GlobalConstantsBid.ZALTEZARowVisible_ParameterName] = false;
                    }
                    catch
                    {
                    }

                    #endregion

                    #region Check Change

                    try
                    {
                        // The checks run in a fixed order and each one overwrites the status, so
                        // the last failing check wins: ChangeHost beats ChangePosition, which
                        // beats ChangeDimension. For example, a window that was resized and moved
                        // onto another wall ends as ChangeHost. Openings whose window is gone skip
                        // every check and keep Delete.
                        if (window != null)
                        {
                            // SIZE
                            bool isValidSize = CommonOpening.CheckIfExistsGoodOpening(window, new List<Element>() { opening });
                            if (!isValidSize)
                            {
                                rowItem[GlobalParametersOpenings.ChangeTypeOpeningFiledName] = ElementChangeType.ChangeDimension;
                            }

                            // POSITION
                            XYZ lpWindow = MyGeometry.GetLocationPointPoint(window);
                            // The window's point and box are in the window's own document. When an
                            // instance is returned, its transform carries them into this
                            // document's coordinates, which is the frame the wall queries here
                            // work in.
                            XYZ lpWindowT = lpWindow;
                            if (localWindowInstance != null)
                                lpWindowT = localWindowInstance.GetTransform().OfPoint(lpWindow);

                            BoundingBoxXYZ bb = window.get_BoundingBox(null);
                            XYZ minBox = bb.Min;
                            XYZ maxBox = bb.Max;

                            XYZ facingOrientationWindow = (window as FamilyInstance).FacingOrientation;

                            if (localWindowInstance != null)
                            {
                                // Transforming the two corners can swap components; under a 180°
                                // rotation, for example, the old minimum X becomes the larger
                                // value. So both corners go through FixBBoxMinMax before an
                                // Outline is built from them.
                                minBox = localWindowInstance.GetTransform().OfPoint(bb.Min);
                                maxBox = localWindowInstance.GetTransform().OfPoint(bb.Max);

                                BoundingBoxUtilities.FixBBoxMinMax(ref minBox, ref maxBox);
                            }

                            // With no recorded wall, walls near the window are searched. The box
                            // is expanded with the window's reversed facing direction,
                            // intersecting walls are collected, and the list is narrowed by the
                            // linked or local validity helper. Each candidate onto which the
                            // window projects away from the opening marks the row ChangePosition
                            // and writes that wall's UniqueId into OpeningCutsUID. With several
                            // such walls, the last one wins.
                            if (wall == null)
                            {
                                // Get Wall
                                facingOrientationWindow = (window as FamilyInstance).FacingOrientation;
                                Outline myOutlineHost = new Outline(minBox, maxBox);
                                BoundingBoxUtilities.ExpandBBoxTwoTimes(ref myOutlineHost, facingOrientationWindow.Negate(), localWindowInstance);

                                BoundingBoxIntersectsFilter myBoundBoxMinMax = new BoundingBoxIntersectsFilter(myOutlineHost);
                                FilteredElementCollector collBound = new FilteredElementCollector(_currentDocument);

                                IList<Wall> walls = collBound.OfCategory(BuiltInCategory.OST_Walls).WhereElementIsNotElementType().WherePasses(myBoundBoxMinMax).Cast<Wall>().ToList();
                                if (SelectedLinkedDocumentInformationData != null)
                                {
                                    walls = CommonOpening.GetValidWallsForLinkedWindow(walls, localWindowInstance, window);
                                }
                                else
                                {
                                    walls = CommonOpening.GetValidWallsForLocalWindow(walls, window);
                                }


                                foreach (var wallItem in walls)
                                {
                                    XYZ translate;
                                    if (!IsValidPosition(opening, lpWindowT, wallItem, out translate))
                                    {
                                        rowItem[GlobalParametersOpenings.ChangeTypeOpeningFiledName] = ElementChangeType.ChangePosition;
                                        rowItem["OpeningCutsUID"] = wallItem.UniqueId;
                                    }
                                }
                            }
                            else
                            {
                                try
                                {
                                     // With a recorded wall, the opening element is dropped from
                                     // the local candidate list, so the insert step does not offer
                                     // it again. A failure here is ignored.
                                     localOpenings.RemoveAll(x => x.Id == opening.Id);
                                }
                                catch
                                {
                                }

                                XYZ translate;
                                // Position is judged against the recorded wall only. The
                                // translation is not used because this pass only reports.
                                if (!IsValidPosition(opening, lpWindowT, wall as Wall, out translate))
                                {
                                    rowItem[GlobalParametersOpenings.ChangeTypeOpeningFiledName] = ElementChangeType.ChangePosition;
                                    rowItem["OpeningCutsUID"] = wall.UniqueId;
                                }
                            }

                            // HOST
                            ElementInfoCS hostData = ElementInfoCS.GetHostData(opening);
                            // The comparison needs host data, a host element and a recorded wall.
                            // If the opening sits in a wall whose integer id differs from the
                            // recorded wall's, the status becomes ChangeHost.
                            if (hostData != null && hostData.HostElement != null && wall!=null)
                            {
                                if (hostData.HostElement.Id.IntegerValue != wall.Id.IntegerValue)
                                {
                                    rowItem[GlobalParametersOpenings.ChangeTypeOpeningFiledName] = ElementChangeType.ChangeHost;
                                }
                            }

                            // Change Host
                            facingOrientationWindow = (window as FamilyInstance).FacingOrientation;
                            // This is a second, independent host test: the recorded wall must
                            // still be among the walls found around the window's expanded box. If
                            // it is not there, or no wall is recorded, the row becomes ChangeHost,
                            // replacing any earlier status.
                            Outline myOutline = new Outline(minBox, maxBox);
                            BoundingBoxUtilities.ExpandBBoxTwoTimes(ref myOutline, facingOrientationWindow.Negate(), localWindowInstance);

                            BoundingBoxIntersectsFilter myBoundBox = new BoundingBoxIntersectsFilter(myOutline);
                            FilteredElementCollector collectorIntersectsWall = new FilteredElementCollector(_currentDocument);

                            IList<Wall> wallsIntersects = collectorIntersectsWall.OfCategory(BuiltInCategory.OST_Walls).WhereElementIsNotElementType().WherePasses(myBoundBox).Cast<Wall>().ToList();
                            if (SelectedLinkedDocumentInformationData != null)
                            {
                                wallsIntersects = CommonOpening.GetValidWallsForLinkedWindow(wallsIntersects, localWindowInstance, window);
                            }
                            else
                            {
                                wallsIntersects = CommonOpening.GetValidWallsForLocalWindow(wallsIntersects, window);
                            }
                            bool changeHost = true;

                            foreach (var wallItem in wallsIntersects)
                            {
                                if (wallItem != null && wall != null && wallItem.Id == wall.Id)
                                {
                                    changeHost = false;
                                    break;
                                }
                            }
                            if (changeHost)
                            {
                                rowItem[GlobalParametersOpenings.ChangeTypeOpeningFiledName] = ElementChangeType.ChangeHost;
                            }
                        }

                        // Reached only when every check finished without an exception. An
                        // exception anywhere in this block leaves the opening out of the result,
                        // allChangedOpenings and the extra-info table.
                        allChangedOpenings.Add(openingInfo);
                        rowItem["UNIQUE_ID"] = opening.UniqueId;
                        DataRow rowItemVer2 = AditionalInfo.NewRow();
                        rowItemVer2["ElementID"] = opening.UniqueId;
                        rowItemVer2["OpeningInfo"] = openingInfo;
                        // The extra-info row copies the final status from the visible row, so the
                        // two stay in agreement.
                        rowItemVer2[GlobalParametersOpenings.ChangeTypeOpeningFiledName] = rowItem[GlobalParametersOpenings.ChangeTypeOpeningFiledName];
                        rowItemVer2["UNIQUE_ID"] = opening.UniqueId;
                        rowItemVer2["IS_VIRTUAL_ROW"] = false;

                        AditionalInfo.Rows.Add(rowItemVer2);

                        // Records whether the opening itself has usable width and height, using
                        // the same test that the processing step applies to windows before
                        // inserting.
                        rowItem["PelreLiaHasWHParam"] = HasCorrectSizeInfo(opening);

                        result.Add(new Tuple<ElementInfoCS, DataRow>(openingInfoCS, rowItem));

                        // A wall appears at most once in the result, even when it hosts several
                        // openings, while a relation row is added for every opening. For example,
                        // two openings in one wall give two relation rows but a single wall row.
                        if (wallInfoCS != null && wallInfoCS.Element != null)
                        {
                            ElementRelations.Rows.Add(openingInfo.openingUID, wall.UniqueId);

                            if (!result.Any(x => x.Item1.Element.UniqueId == wall.UniqueId))
                            {
                                rowItemWall["UNIQUE_ID"] = wallInfoCS.Element.UniqueId;
                                result.Add(new Tuple<ElementInfoCS, DataRow>(wallInfoCS, rowItemWall));
                            }
                        }



                    }
                    catch
                    {
                    }
                    #endregion

                    #endregion
                }
                #region Insert new

                // In the linked case the candidates for new openings are all linked windows and
                // doors. Locally, they are the collected windows and doors left after
                // FilterOutOpeningInfo against allOpenings, plus the windows whose recorded
                // opening vanished.
                List<Element> localOpeningsPlace = null;
                if (SelectedLinkedDocumentInformationData != null)
                {
                    localOpeningsPlace = CommonOpening.GetAllLinkedWindowsAndDoors(SelectedLinkedDocumentInformationData);
                }
                else
                {
                    localOpeningsPlace = localOpenings;
                    localOpeningsPlace = CommonOpening.FilterOutOpeningInfo(localOpeningsPlace, allOpenings);
                    localOpeningsPlace.AddRange(extraOpenings);
                }

                // The shared helper decides which candidates need an opening. Each OpeningInfo it
                // returns yields a host-side row and a virtual row.
                List<OpeningInfo> newOpenings = OpeningWinodwsSharedFile.FindNewNeededOpeningsInCurrentDoc(allOpenings, _currentDocument, SelectedLinkedDocumentInformationData, localOpeningsPlace);
                foreach (OpeningInfo newOpening in newOpenings)
                {
                    // The host-side row has no OpeningInfo, has status Add and carries the "New
                    // Window Opening" label. It is keyed to the wall's UniqueId when a wall is
                    // resolved.
                    DataRow rowItem = TblOpeningsCollector.NewRow();
                    rowItem["OpeningInfo"] = null;
                    rowItem["ElementUID"] = "New Window Opening";
                    rowItem["WindowUID"] = newOpening.formOpeningFromUID;
                    rowItem["OpeningUID"] = "New Window Opening";
                    rowItem[GlobalParametersOpenings.ChangeTypeOpeningFiledName] = ElementChangeType.Add;
                    rowItem["ChangeTypeWindow"] = ElementChangeType.None;
                    rowItem["OpeningCutsUID"] = newOpening.openingCutsUID;
                    rowItem[GlobalConstantsBid.ZALTEZARowVisible_ParameterName] = false;

                    Element wallElement = null;
                    Element windowElement = null;
                    Element openingElement = null;
                    Instance newWindowInstance = null;
                    _openingsPersistance.GetElements(newOpening, out wallElement, out windowElement, out openingElement, out newWindowInstance);

                    if (wallElement != null)
                    {
                        rowItem["UNIQUE_ID"] = wallElement.UniqueId;
                    }

                    try
                    {
                        // The wall row is added only when that wall is not already in the result,
                        // so a wall hosting both an existing and a new opening appears once. Any
                        // exception here just leaves the row out.
                        bool addToList = true;
                        foreach (var item in result)
                        {
                            if (item != null && item.Item1 != null && item.Item1.Element!=null && item.Item1.Element.UniqueId == wallElement.UniqueId)
                            {
                                addToList = false;
                            }
                        }
                        if (addToList)
                        {
                            result.Add(new Tuple<ElementInfoCS, DataRow>(new ElementInfoCS(wallElement, true), rowItem));
                        }
                    }
                    catch
                    {
                    }

                    // The virtual row stands for the opening still to be created. It carries the
                    // new record, is visible, is flagged virtual, and takes its size flag from the
                    // record rather than from an element.
                    DataRow rowItemWall = TblOpeningsCollector.NewRow();
                    rowItemWall["UNIQUE_ID"] = newOpening.openingUID;
                    rowItemWall["OpeningInfo"] = newOpening;
                    rowItemWall["ElementUID"] = "New Window Opening";
                    rowItemWall["WindowUID"] = newOpening.formOpeningFromUID;
                    rowItemWall["OpeningUID"] = newOpening.openingUID;

                    rowItemWall[GlobalParametersOpenings.ChangeTypeOpeningFiledName] = ElementChangeType.Add;
                    rowItemWall["ChangeTypeWindow"] = ElementChangeType.None;
                    if (wallElement != null)
                        rowItemWall["OpeningCutsUID"] = wallElement.UniqueId;
                    rowItemWall[GlobalConstantsBid.ZALTEZARowVisible_ParameterName] = true;
                    rowItemWall[GlobalConstantsBid.VIRTUAL_ROW] = true;
                    rowItemWall["PelreLiaHasWHParam"] = newOpening.HasWHParam;

                    if (windowElement != null)
                    {
                        ElementInfoCS element = new ElementInfoCS(windowElement, true);
                        try
                        {
                            // A window whose document path differs from the current document's is
                            // wrapped as read-only; that is the case for windows coming from
                            // linked files. A failure to read the paths leaves the wrapper as
                            // created.
                            if (windowElement.Document.PathName != _currentDocument.PathName)
                            {
                                element.ReadOnly = true;
                            }
                        }
                        catch
                        {
                        }
                        result.Add(new Tuple<ElementInfoCS, DataRow>(element, rowItemWall));
                    }
                    else
                    {
                        // Without a resolved window the virtual row is still returned, with a null
                        // element, so consumers of the result meet a null Item1 here.
                        result.Add(new Tuple<ElementInfoCS, DataRow>(null, rowItemWall));
                    }

                    DataRow rowItemVer2 = AditionalInfo.NewRow();
                    rowItemVer2["ElementID"] = newOpening.openingUID;
                    rowItemVer2["OpeningInfo"] = newOpening;
                    rowItemVer2[GlobalParametersOpenings.ChangeTypeOpeningFiledName] = ElementChangeType.Add;
                    rowItemVer2["UNIQUE_ID"] = newOpening.openingUID;
                    rowItemVer2["IS_VIRTUAL_ROW"] = true;

                    AditionalInfo.Rows.Add(rowItemVer2);
                    if (wallElement != null)
                        ElementRelations.Rows.Add(newOpening.openingUID, wallElement.UniqueId);
                }
                #endregion

                // New records follow the checked ones, so allChangedOpenings lists existing
                // openings first and openings to add after them. Any exception in the block is
                // swallowed and the partial result is returned.
                allChangedOpenings.AddRange(newOpenings);
            }
            catch
            {
            }

            return result;
        }

        /// <summary>
        /// Metoda za obradu podataka i application agree
        /// </summary>
        /// <param name="currentDoc"></param>
        /// <param name="allOpenings"></param>
        /// <param name="selectedLinkedDocumentInformationData"></param>
        /// <param name="openingFs"></param>
        /// <param name="elementBrowser"></param>
        /// <returns></returns>
        public int ProccessOpeningsAndAddNew(Document currentDoc, List<OpeningInfo> allOpenings,
            List<LinkedDocumentInformation> selectedLinkedDocumentInformationData,
            FamilySymbol openingFs, ElementBrowserModify2 elementBrowser)
        {
            // Counts records whose opening could not be inserted because the window lacks valid
            // width and height. This count is the return value.
            int missingWidthCounter = 0;

            Progress.Show(Localization.GetString("menuItemProccessTree"), true);
            Ac.Gui.Forms.Progress.SetStatus("Updating Openings..");
            // The progress total is the record count. It advances once at the top of each
            // iteration, including for records that are skipped or fail.
            Progress.ProgressInit(allOpenings.Count);

            foreach (var openingInfo in allOpenings)
            {
                Progress.ProgressNext();

                try
                {
                    #region IlegalBody

                    // A foreach variable is read-only and cannot be passed by ref, so this local
                    // copy is what InsertOpening and the UID updates below work on.
                    OpeningInfo openingInfo2 = openingInfo;
                    Element opening = null;
                    Instance localWindowInstance = null;
                    Element window = null;
                    Element wall = null;
                    _openingsPersistance.GetElements(openingInfo2, out wall, out window, out opening, out localWindowInstance);

                    // Same outcomes as in the collection step. No opening but a window: an opening
                    // is inserted if the window passes the size check. Opening without a window:
                    // the opening and its record are removed. Both present: the record goes
                    // through the repair steps below.
                    if (window == null || opening == null)
                    {
                        if (opening == null)
                        {
                            #region Window is missing but visible, routine -insert new window host

                            if (window != null)
                            {
                                string msg = "";

                                // PROVERI DA LI JE PROZOR PO SADASNJIM ZAHTEVIMA VALIDAN
                                if (HasCorrectSizeInfo(window))
                                {
                                    // InsertOpening takes the record by ref and can set
                                    // newOpeningUID. The browser refresh uses that UID to drop
                                    // stale rows, then adds the new opening, its host and the
                                    // relation between them.
                                    FamilyInstance newOpening = OpeningWinodwsSharedFile.InsertOpening(currentDoc, selectedLinkedDocumentInformationData, openingFs, null, ref msg, _openingsPersistance, window, ref openingInfo2);

                                    if (newOpening != null)
                                    {
                                        //REAFRESH ELEMENTS TO BROWSER
                                        elementBrowser.bidBrowser.MAIN_DATATABLE_DeleteByID(openingInfo2.newOpeningUID);
                                        elementBrowser.bidBrowser.RELATED_ELEMENT_DeleteByID(openingInfo2.newOpeningUID);
                                        elementBrowser.bidBrowser.ADDITIONAL_INFO_DeleteByID(openingInfo2.newOpeningUID);

                                        elementBrowser.MAIN_DATATABLE_Add(newOpening);

                                        if (newOpening.Host != null)
                                        {
                                            elementBrowser.MAIN_DATATABLE_Add(newOpening.Host);
                                            elementBrowser.bidBrowser.RELATED_ELEMENT_Add(newOpening.UniqueId, newOpening.Host.UniqueId);
                                        }

                                        elementBrowser.bidBrowser.ADDITIONAL_INFO_Add(newOpening.UniqueId, openingInfo2);
                                    }
                                }
                                else
                                {
                                    // Windows without width and height above 0.01 are counted and
                                    // left without an opening.
                                    missingWidthCounter++;
                                }
                            }

                            #endregion

                            continue;
                        }
                        else
                        {
                            if (window == null)
                            {
                                // The model element is deleted first, then the store's
                                // DeleteElement drops the persisted entry, and the loop moves to
                                // the next record.
                                ElementInfoCS.DeleteElement(opening.Document, opening);
                            }

                            List<string> warnings = new List<string>();
                            _openingsPersistance.DeleteElement(opening, ref warnings);
                            continue;
                        }
                    }

                    // GET ENTRY DATA
                    XYZ lpWindow = MyGeometry.GetLocationPointPoint(window);
                    XYZ lpWindowT = lpWindow;
                    if (localWindowInstance != null)
                        lpWindowT = localWindowInstance.GetTransform().OfPoint(lpWindow);

                    BoundingBoxXYZ bb = window.get_BoundingBox(null);
                    XYZ minBoxWin = bb.Min;
                    XYZ maxBoxWin = bb.Max;

                    if (localWindowInstance != null)
                    {
                        minBoxWin = localWindowInstance.GetTransform().OfPoint(bb.Min);
                        maxBoxWin = localWindowInstance.GetTransform().OfPoint(bb.Max);

                        BoundingBoxUtilities.FixBBoxMinMax(ref minBoxWin, ref maxBoxWin);
                    }

                    // DOBAVLJANJE ZIDA
                    IList<Wall> walls = null;
                    // With no recorded wall, walls intersecting the window's box become
                    // candidates, narrowed by the linked or local helper. With a recorded wall,
                    // that wall alone is the candidate.
                    if (wall == null)
                    {
                        Outline myOutlineHost = new Outline(minBoxWin, maxBoxWin);
                        BoundingBoxUtilities.ExpandBBoxTwoTimes(ref myOutlineHost, (window as FamilyInstance).FacingOrientation.Negate(), localWindowInstance);

                        BoundingBoxIntersectsFilter myBoundBoxMinMax = new BoundingBoxIntersectsFilter(new Outline(minBoxWin, maxBoxWin));
                        FilteredElementCollector collBound = new FilteredElementCollector(_currentDocument);

                        walls = collBound.OfCategory(BuiltInCategory.OST_Walls).WhereElementIsNotElementType().WherePasses(myBoundBoxMinMax).Cast<Wall>().ToList();
                        if (selectedLinkedDocumentInformationData != null)
                        {
                            walls = CommonOpening.GetValidWallsForLinkedWindow(walls, localWindowInstance, window);
                        }
                        else
                        {
                            walls = CommonOpening.GetValidWallsForLocalWindow(walls, window);
                        }
                    }
                    else
                    {
                        walls = new List<Wall>();
                        walls.Add(wall as Wall);
                    }

                    #region Change Host

                    // Host repair runs only when there is exactly one candidate wall. With zero or
                    // several candidates the host is left as it is and processing goes straight to
                    // the size and position fixes. For example, if the search returns two walls,
                    // the opening is not rehosted.
                    if (walls.Count == 1)
                    {
                        try
                        {
                            #region Move to good host

                            ////////////////////////////
                            // CHECK + CHANGE HOST
                            ////////////////////////////
                            bool changeHost = false;

                            // changeHost becomes true when the opening's current host differs from
                            // the single candidate. The expanded-box search below can also set it.
                            ElementInfoCS hostData = ElementInfoCS.GetHostData(opening);
                            if (hostData != null && hostData.HostElement != null)
                            {
                                Element newHost = walls[0];
                                if (hostData.HostElement.Id.IntegerValue != walls[0].Id.IntegerValue)
                                    changeHost = true;

                                XYZ facingOrientationWindow = (window as FamilyInstance).FacingOrientation;
                                Outline myOutlineHost = new Outline(minBoxWin, maxBoxWin);
                                BoundingBoxUtilities.ExpandBBoxTwoTimes(ref myOutlineHost, facingOrientationWindow.Negate(), localWindowInstance);

                                BoundingBoxIntersectsFilter myBoundBoxMinMax = new BoundingBoxIntersectsFilter(myOutlineHost);
                                FilteredElementCollector collBound = new FilteredElementCollector(_currentDocument);

                                IList<Wall> wallsForHost = collBound.OfCategory(BuiltInCategory.OST_Walls).WhereElementIsNotElementType().WherePasses(myBoundBoxMinMax).Cast<Wall>().ToList();
                                if (selectedLinkedDocumentInformationData != null)
                                {
                                    wallsForHost = CommonOpening.GetValidWallsForLinkedWindow(wallsForHost, localWindowInstance, window);
                                }
                                else
                                {
                                    wallsForHost = CommonOpening.GetValidWallsForLocalWindow(wallsForHost, window);
                                }

                                bool changeHostLog = true;

                                // If the recorded wall is still among the candidates, the host is
                                // kept. Otherwise newHost becomes the last candidate checked, and
                                // the host is changed. A record naming no wall keeps the wall found.
                                foreach (var wallItem in wallsForHost)
                                {
                                    if (wallItem != null)
                                    {
                                        if (wall == null || wallItem.Id == wall.Id)
                                        {
                                            changeHostLog = false;
                                            break;
                                        }
                                        newHost = wallItem;
                                    }

                                }
                                if (changeHostLog)
                                {
                                    changeHost = true;
                                }

                                if (changeHost)
                                {
                                    // Rehosting deletes the opening and creates a new instance of
                                    // the same type on newHost, at newHost's level, inside a
                                    // transaction of its own.
                                    FamilySymbol fs = (opening as FamilyInstance).Symbol;

                                    if (newHost != null)
                                    {
                                        Transaction transaction = new Transaction(currentDoc, "a");
                                        transaction.Start();
                                        try
                                        {
                                            ElementInfoCS.DeleteElement(opening);

                                            // The recorded position is the fallback. When the
                                            // window point projects onto the new wall's location
                                            // curve, the projected X and Y are used with the
                                            // window's Z. For example, a window at (5,3,1) and a
                                            // wall along the X axis through y=0 give (5,0,1).
                                            XYZ position = openingInfo.extendedInfo.Position.GetXYZ();

                                            // PROJECT TO WALL CURVE IF POSSIBLE
                                            try
                                            {
                                                LocationCurve lc = MyGeometry.GetLocationCurve(newHost);
                                                IntersectionResult res = lc.Curve.Project(lpWindowT);
                                                if (res != null && res.XYZPoint != null)
                                                {
                                                    position = new XYZ(res.XYZPoint.X, res.XYZPoint.Y, lpWindowT.Z);
                                                }
                                            }
                                            catch
                                            {
                                            }

                                            FamilyInstance newOpening = currentDoc.Create.NewFamilyInstance(position,
                                                fs, newHost, newHost.Level, StructuralType.NonStructural);


                                            if (newOpening != null)
                                            {
                                                try
                                                {
                                                    // FLIP FACING 2 PUT TIMES AS REVIT BUG
                                                    newOpening.flipFacing();
                                                    newOpening.flipFacing();

                                                    // FLIP FACING NEEDED??
                                                    CommonOpening.FlipFacingIfNeeded(newOpening, newHost as Wall);
                                                }
                                                catch
                                                {
                                                }
                                                try
                                                {
                                                    //PODESI POZICIJU NA TACAN CENTAR
                                                    ElementTransformUtilities.MoveElement(newOpening, XYZ.Zero, true);
                                                }
                                                catch
                                                {
                                                }

                                                // The record is removed under its old UID and stored
                                                // again under the new instance's UniqueId, with the
                                                // cut UID and integer id updated, so later lookups
                                                // find the new element. The old UID is kept for
                                                // clearing the browser rows.
                                                _openingsPersistance.RemoveOpeningInfo(openingInfo2);
                                                string oldOpeningUID = openingInfo2.openingUID;
                                                openingInfo2.openingUID = newOpening.UniqueId;
                                                openingInfo2.openingCutsUID = newHost.UniqueId;
                                                openingInfo2.openingID = newOpening.Id.IntegerValue;
                                                _openingsPersistance.SetOpeningInfo(newOpening.UniqueId, openingInfo2);
                                                // The rest of this iteration works on the new
                                                // instance and the new wall.
                                                opening = newOpening;
                                                walls = new List<Wall> { newHost as Wall };

                                                // REFRESH ELEMENT BROWSER
                                                try
                                                {
                                                    elementBrowser.bidBrowser.MAIN_DATATABLE_DeleteByID(oldOpeningUID);
                                                    elementBrowser.bidBrowser.RELATED_ELEMENT_DeleteByID(oldOpeningUID);
                                                    elementBrowser.bidBrowser.ADDITIONAL_INFO_DeleteByID(oldOpeningUID);

                                                    elementBrowser.MAIN_DATATABLE_Add(newOpening);

                                                    if (newOpening.Host != null)
                                                    {
                                                        elementBrowser.MAIN_DATATABLE_Add(newOpening.Host);
                                                        elementBrowser.bidBrowser.RELATED_ELEMENT_Add(newOpening.UniqueId, newOpening.Host.UniqueId);
                                                    }

                                                    elementBrowser.bidBrowser.ADDITIONAL_INFO_Add(newOpening.UniqueId, openingInfo2);
                                                }
                                                catch
                                                {
                                                }
                                            }
                                        }
                                        catch
                                        {
                                            transaction.RollBack();
                                            // The rollback undoes both the deletion and the
                                            // creation. The rethrow is caught by the enclosing
                                            // handler, so the size and position fixes below still
                                            // run on the original opening.
                                            throw;
                                        }
                                        finally
                                        {
                                            // Commit keeps the changes only when no exception was
                                            // thrown; otherwise the transaction was rolled back.
                                            try
                                            {
                                                transaction.Commit();
                                            }
                                            catch
                                            {
                                            }
                                        }
                                    }
                                }
                            }

                            #endregion Move to good host
                        }
                        catch
                        {

                        }
                    }

                    #endregion Change Host

                    // CHECK + CHANGE DIMENSION
                    // SAVES DIMENSION TOO
                    bool isValid = CommonOpening.CheckIfExistsGoodOpening(window, new List<Element>() { opening });
                    // Validity is judged before the transaction starts. When the check fails,
                    // FixDimension changes the opening's size or its type inside this transaction.
                    Transaction t = new Transaction(currentDoc, "a");
                    t.Start();
                    try
                    {
                        if (!isValid)
                        {
                            // Once the opening is resized, this opening's extra-info row in the
                            // browser is reset to None.
                            FixDimension(opening, window);

                            DataRow updateDatarow = elementBrowser.bidBrowser.GetAditionalInfoDataRowUniqueID(elementBrowser.bidBrowser.AdditionalInfo, openingInfo2.openingUID);

                            updateDatarow[GlobalParametersOpenings.ChangeTypeOpeningFiledName] = ElementChangeType.None;
                        }

                        // SNAP TO FIXED WINDOW HOST
                        foreach (var w in walls)
                        {
                            // Every candidate wall is checked. When the window projects elsewhere,
                            // the opening is moved by the returned translation and its status is
                            // cleared. When it is already in place, only a ChangePosition status
                            // is cleared, so any other pending status is kept.
                            if (!IsValidPosition(opening, lpWindowT, w, out XYZ translate))
                            {
                                ElementTransformUtilities.MoveElement(opening, translate, true);

                                DataRow updateDatarow = elementBrowser.bidBrowser.GetAditionalInfoDataRowUniqueID(elementBrowser.bidBrowser.AdditionalInfo, openingInfo2.openingUID);
                                updateDatarow[GlobalParametersOpenings.ChangeTypeOpeningFiledName] = ElementChangeType.None;
                            }
                            else
                            {
                                try
                                {
                                    DataRow updateDatarow = elementBrowser.bidBrowser.GetAditionalInfoDataRowUniqueID(elementBrowser.bidBrowser.AdditionalInfo, openingInfo2.openingUID);
                                    if ((ElementChangeType)updateDatarow[GlobalParametersOpenings.ChangeTypeOpeningFiledName] == ElementChangeType.ChangePosition)
                                        updateDatarow[GlobalParametersOpenings.ChangeTypeOpeningFiledName] = ElementChangeType.None;
                                }
                                catch
                                {

                                }
                            }
                        }

                        #region Save

                        // The record is refreshed from the opening's current state and saved under
                        // its UID within the same transaction.
                        openingInfo.FillOpeningInfo(opening);
                        _openingsPersistance.SetOpeningInfo(openingInfo.openingUID, openingInfo);

                        #endregion
                    }
                    finally
                    {
                        try
                        {
                            // The commit is tried whether or not the body threw, and a failed
                            // commit is ignored. An exception from the body still reaches the
                            // outer handler, which moves on to the next record.
                            t.Commit();
                        }
                        catch
                        {
                        }
                    }

                    #endregion
                }
                catch
                {
                }
            }

            // Progress closes before the store is written. The store is serialized once for the
            // whole batch. The RefreshChanges callback runs only when the controller is a
            // MenuCommandsController and the callback is set.
            Progress.Hide();
            try
            {
                _openingsPersistance.Serialize(false);

                if (elementBrowser.controler is MenuCommandsController)
                {
                    if (((MenuCommandsController)elementBrowser.controler).RefreshChanges != null)
                    {
                        ((MenuCommandsController)elementBrowser.controler).RefreshChanges(true);
                    }
                }
            }
            catch
            {
            }

            // For example, with ten records of which two lack an opening and have windows of zero
            // width, the method returns 2.
            return missingWidthCounter;
        }

        /// <summary>
        /// Returns true only when the element has valid built-in width and height parameters and
        /// both dimensions exceed 0.01. Null input or any exception gives false. For example, a
        /// width of 0.5 and a height of 0.005 give false.
        /// </summary>
        private bool HasCorrectSizeInfo(Element window)
        {
            try
            {
                if (window != null)
                {
                    bool validParameterData = CommonOpening.HasValidBuiltinWidthAndHeigthParameters(window);

                    if (validParameterData)
                    {
                        double width = 0;
                        double heigth = 0;
                        CommonOpening.GetDimensions(window, ref width, ref heigth, window.Document);

                        if (width > 0.01 &&
                            heigth > 0.01)
                        {
                            return true;
                        }
                    }
                }
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Obrada u agree
        /// </summary>
        /// <param name="currentDoc"></param>
        /// <param name="allOpenings"></param>
        /// <param name="selectedLinkedDocumentInformationData"></param>
        /// <param name="openingFs"></param>
        /// <param name="elementBrowser"></param>
        public void ProccessOpeningsAndAddNewAgree(Document currentDoc, List<OpeningInfo> allOpenings,
            List<LinkedDocumentInformation> selectedLinkedDocumentInformationData,
            FamilySymbol openingFs, ElementBrowserModify2 elementBrowser)
        {

            // Accepts the model as it stands into the records. It opens no transaction of its own,
            // and it uses the GetElements overload that returns a wall, an opening and an
            // instance, with no window.
            foreach (var openingInfo in allOpenings)
            {
                #region IlegalBody

                OpeningInfo openingInfo2 = openingInfo;
                Element opening = null;
                Instance localWindowInstance = null;

                Element wall = null;
                _openingsPersistance.GetElements(openingInfo2, out wall, out opening, out localWindowInstance);

                // The outcomes match the other methods but depend on the wall. No opening but a
                // wall: InsertOpening is called with the wall as the source. Opening without a
                // wall: the opening and its record are removed.
                if (wall == null || opening == null)
                {
                    if (opening == null)
                    {
                        #region Window is missing but visible, routine -insert new window host

                        if (wall != null)
                        {
                            string msg = "";
                            FamilyInstance newOpening = OpeningWinodwsSharedFile.InsertOpening(currentDoc, selectedLinkedDocumentInformationData, openingFs, null, ref msg, _openingsPersistance, wall, ref openingInfo2);

                            if (newOpening != null)
                            {
                                //REAFRESH ELEMENTS TO BROWSER
                                elementBrowser.bidBrowser.MAIN_DATATABLE_DeleteByID(openingInfo2.newOpeningUID);
                                elementBrowser.bidBrowser.RELATED_ELEMENT_DeleteByID(openingInfo2.newOpeningUID);
                                elementBrowser.bidBrowser.ADDITIONAL_INFO_DeleteByID(openingInfo2.newOpeningUID);

                                elementBrowser.MAIN_DATATABLE_Add(newOpening);

                                if (newOpening.Host != null)
                                {
                                    elementBrowser.MAIN_DATATABLE_Add(newOpening.Host);
                                    elementBrowser.bidBrowser.RELATED_ELEMENT_Add(newOpening.UniqueId, newOpening.Host.UniqueId);
                                }

                                elementBrowser.bidBrowser.ADDITIONAL_INFO_Add(newOpening.UniqueId, openingInfo2);
                            }
                        }

                        #endregion

                        continue;
                    }
                    else
                    {
                        if (wall == null)
                        {
                            ElementInfoCS.DeleteElement(opening.Document, opening);
                        }

                        List<string> warnings = new List<string>();
                        _openingsPersistance.DeleteElement(opening, ref warnings);
                        continue;
                    }
                }

                // Only records with extended info are refreshed from the opening and cleared in
                // the browser. Every record that reaches this point is stored back under its UID.
                if (openingInfo.extendedInfo != null)
                {
                    // PRIZMI STVARNE PODATKE OTVORA I UPISI
                    openingInfo.FillOpeningInfo(opening);

                    DataRow updateDatarow = elementBrowser.bidBrowser.GetAditionalInfoDataRowUniqueID(elementBrowser.bidBrowser.AdditionalInfo, openingInfo2.openingUID);
                    updateDatarow[GlobalParametersOpenings.ChangeTypeOpeningFiledName] = ElementChangeType.None;
                }

                _openingsPersistance.SetOpeningInfo(openingInfo.openingUID, openingInfo);

                #endregion
            }

            // The store is serialized once, after all records. There is no exception handling
            // here, so a failure on any record skips this write.
            _openingsPersistance.Serialize(false);
        }

        /// <summary>
        /// Obrada u Undo bloku
        /// </summary>
        /// <param name="currentDoc"></param>
        /// <param name="allOpenings"></param>
        /// <param name="selectedLinkedDocumentInformationData"></param>
        /// <param name="openingFs"></param>
        /// <param name="elementBrowser"></param>
        public void ProccessOpeningsAndAddNewUndo(Document currentDoc, List<OpeningInfo> allOpenings,
            List<LinkedDocumentInformation> selectedLinkedDocumentInformationData,
            FamilySymbol openingFs, ElementBrowserModify2 elementBrowser)
        {
            // Restores each opening to its recorded host, size and position. It opens no
            // transaction of its own and has no exception handling around the loop body.
            foreach (var openingInfo in allOpenings)
            {
                #region IlegalBody

                OpeningInfo openingInfo2 = openingInfo;
                Element opening = null;
                Instance localWindowInstance = null;

                Element wall = null;
                _openingsPersistance.GetElements(openingInfo2, out wall, out opening, out localWindowInstance);

                if (wall == null || opening == null)
                {
                    if (opening == null)
                    {
                        #region Window is missing but visible, routine -insert new window host

                        if (wall != null)
                        {
                            string msg = "";
                            FamilyInstance newOpening = OpeningWinodwsSharedFile.InsertOpening(currentDoc, selectedLinkedDocumentInformationData, openingFs, null, ref msg, _openingsPersistance, wall, ref openingInfo2);

                            if (newOpening != null)
                            {
                                //REAFRESH ELEMENTS TO BROWSER
                                elementBrowser.bidBrowser.MAIN_DATATABLE_DeleteByID(openingInfo2.newOpeningUID);
                                elementBrowser.bidBrowser.RELATED_ELEMENT_DeleteByID(openingInfo2.newOpeningUID);
                                elementBrowser.bidBrowser.ADDITIONAL_INFO_DeleteByID(openingInfo2.newOpeningUID);

                                elementBrowser.MAIN_DATATABLE_Add(newOpening);

                                if (newOpening.Host != null)
                                {
                                    elementBrowser.MAIN_DATATABLE_Add(newOpening.Host);
                                    elementBrowser.bidBrowser.RELATED_ELEMENT_Add(newOpening.UniqueId, newOpening.Host.UniqueId);
                                }

                                elementBrowser.bidBrowser.ADDITIONAL_INFO_Add(newOpening.UniqueId, openingInfo2);
                            }
                        }

                        #endregion

                        continue;
                    }
                    else
                    {
                        if (wall == null)
                        {
                            ElementInfoCS.DeleteElement(opening.Document, opening);
                        }

                        List<string> warnings = new List<string>();
                        _openingsPersistance.DeleteElement(opening, ref warnings);
                        continue;
                    }
                }

                // Records without extended info are left as they are in the model, and the store
                // is only serialized for them.
                if (opening != null && openingInfo.extendedInfo != null)
                {
                    #region CHANGE HOST

                    bool changeHost = false;

                    // The current host is compared by integer id with the recorded HostId. On a
                    // mismatch the opening is recreated on the recorded host at the recorded
                    // position, with no projection onto the wall.
                    ElementInfoCS hostData = ElementInfoCS.GetHostData(opening);
                    if (hostData != null && hostData.HostElement != null)
                    {
                        if (hostData.HostElement.Id.IntegerValue != openingInfo.extendedInfo.HostId)
                        {
                            changeHost = true;
                        }
                    }

                    if (changeHost)
                    {
                        FamilySymbol fs = (opening as FamilyInstance).Symbol;

                        // If the recorded host no longer resolves, the opening stays where it is
                        // and only its size and position are restored below.
                        Element newHost = ElementInfoCS.GetElement(currentDoc, openingInfo.extendedInfo.HostId);
                        if (newHost != null)
                        {
                            ElementInfoCS.DeleteElement(opening);
                            FamilyInstance newOpening = currentDoc.Create.NewFamilyInstance(openingInfo.extendedInfo.Position.GetXYZ(),
                                fs, newHost, newHost.Level, StructuralType.NonStructural);
                            if (newOpening != null)
                            {
                                try
                                {
                                    // FLIP FACING 2 PUT TIMES AS REVIT BUG
                                    newOpening.flipFacing();
                                    newOpening.flipFacing();

                                    // FLIP FACING NEEDED??
                                    CommonOpening.FlipFacingIfNeeded(newOpening, newHost as Wall);
                                }
                                catch
                                {
                                }

                                // The record is re-keyed as in the repair path, under the new
                                // instance's UniqueId, so later lookups and the browser use the
                                // new opening.
                                _openingsPersistance.RemoveOpeningInfo(openingInfo2);

                                string oldOpeningUID = openingInfo2.openingUID;

                                openingInfo2.openingUID = newOpening.UniqueId;
                                openingInfo2.openingCutsUID = newHost.UniqueId;
                                openingInfo2.openingID = newOpening.Id.IntegerValue;

                                _openingsPersistance.SetOpeningInfo(newOpening.UniqueId, openingInfo2);
                                opening = newOpening;

                                // REFRESH ELEMENT BROWSER
                                try
                                {
                                    elementBrowser.bidBrowser.MAIN_DATATABLE_DeleteByID(oldOpeningUID);
                                    elementBrowser.bidBrowser.RELATED_ELEMENT_DeleteByID(oldOpeningUID);
                                    elementBrowser.bidBrowser.ADDITIONAL_INFO_DeleteByID(oldOpeningUID);

                                    elementBrowser.MAIN_DATATABLE_Add(newOpening);

                                    if (newOpening.Host != null)
                                    {
                                        elementBrowser.MAIN_DATATABLE_Add(newOpening.Host);
                                        elementBrowser.bidBrowser.RELATED_ELEMENT_Add(newOpening.UniqueId, newOpening.Host.UniqueId);
                                    }

                                    elementBrowser.bidBrowser.ADDITIONAL_INFO_Add(newOpening.UniqueId, openingInfo2);
                                }
                                catch
                                {
                                }
                            }
                        }
                    }

                    #endregion

                    //SET SIZE + POSITION
                    if (opening != null)
                    {
                        // Size is set first, then the location point takes the recorded position.
                        // The assignment is bracketed by zero-length moves through the same helper
                        // the repair path uses after creating an instance.
                        CommonOpening.SetDimensions(opening, openingInfo.extendedInfo.Width, openingInfo.extendedInfo.Heigth);
                        ElementTransformUtilities.MoveElement(opening, XYZ.Zero, true);
                        (opening.Location as LocationPoint).Point = openingInfo.extendedInfo.Position.GetXYZ();
                        ElementTransformUtilities.MoveElement(opening, XYZ.Zero, true);

                        // This lookup is outside the try, so a failure here ends the whole method.
                        // Only the status assignment is guarded.
                        DataRow updateDatarow = elementBrowser.bidBrowser.GetAditionalInfoDataRowUniqueID(elementBrowser.bidBrowser.AdditionalInfo, openingInfo2.openingUID);
                        // SET PRPERTY
                        try
                        {
                            updateDatarow[GlobalParametersOpenings.ChangeTypeOpeningFiledName] = ElementChangeType.None;
                        }
                        catch
                        {
                        }
                    }
                }

                // The store is serialized after every record, so records processed before a later
                // failure are already written.
                _openingsPersistance.Serialize(false);

                #endregion
            }
        }

        /// <summary>
        /// Metoda provere pozicije na hosta
        /// </summary>
        /// <param name="opening"></param>
        /// <param name="lpWindow"></param>
        /// <param name="wall"></param>
        /// <param name="translation"></param>
        /// <returns></returns>
        public static bool IsValidPosition(Element opening, XYZ lpWindow, Wall wall, out XYZ translation)
        {
            // Returns false with a translation only when the window point, projected onto the
            // wall's location curve with its own Z kept, lies more than 0.001 from the opening's
            // location point. Invalid walls, failed projections and near matches return true with
            // a zero translation. The point must be in this document's coordinates. For example, a
            // projection at (4,0,1) with the opening at (3.5,0,1) gives (0.5,0,0) and false.
            translation = XYZ.Zero;
            if (CommonOpening.IsWallValid(wall))
            {
                LocationCurve lc = MyGeometry.GetLocationCurve(wall);
                IntersectionResult res = lc.Curve.Project(lpWindow);
                if (res != null && res.XYZPoint != null)
                {
                    XYZ newLp = new XYZ(res.XYZPoint.X, res.XYZPoint.Y, lpWindow.Z);
                    XYZ oldLp = MyGeometry.GetLocationPointPoint(opening);

                    if (!newLp.IsAlmostEqualTo(oldLp))
                    {
                        double dist = newLp.DistanceTo(oldLp);
                        if (dist > 0.001)
                        {
                            translation = newLp - oldLp;
                            return false;
                        }

                        IsHostValid(opening as FamilyInstance, wall);
                    }
                    else
                    {
                        return true;
                    }
                }
            }

            return true;
        }

        #region Check Good Host

        #region Looks for valid wall

        /// <summary>
        /// True only when the instance has a host with the same id as the given element. A null
        /// host, a null argument or any exception gives false.
        /// </summary>
        private static bool IsHostValid(FamilyInstance element, Element host)
        {
            try
            {
                if (element.Host != null && element.Host.Id == host.Id)
                    return true;
            }
            catch
            {

            }

            return false;
        }

        #endregion

        #endregion

        #region Fix Dimension

        /// <summary>
        /// Method that fixes dimension of opening to match with host
        /// </summary>
        /// <param name="opening"></param>
        /// <param name="window"></param>
        private void FixDimension(Element opening, Element window)
        {
            // Both sizes are read in this document's context, even when the window belongs to a
            // linked file.
            double wWidth = 0;
            double wHeigth = 0;
            CommonOpening.GetDimensions(window, ref wWidth, ref wHeigth, _currentDocument);

            double oWidth = 0;
            double oHeigth = 0;
            CommonOpening.GetDimensions(opening, ref oWidth, ref oHeigth, _currentDocument);

            FamilySymbol newType = null;
            // When CommonOpening.IsDimensionsTypeParam rejects the opening's type, the window's
            // size is converted to API units and written to the opening's WINDOW_WIDTH and
            // WINDOW_HEIGHT, and the type is not changed.
            if (!CommonOpening.IsDimensionsTypeParam((opening as FamilyInstance).Symbol))
            {
                newType = (opening as FamilyInstance).Symbol;
                double width = MyUnit.CovertToAPI(wWidth, _currentDocument, UnitType.UT_Length);
                double heigth = MyUnit.CovertToAPI(wHeigth, _currentDocument, UnitType.UT_Length);

                ElementInfoCS.SetParameterValue(opening, BuiltInParameter.WINDOW_HEIGHT, heigth);
                ElementInfoCS.SetParameterValue(opening, BuiltInParameter.WINDOW_WIDTH, width);
                return;
            }
            else
            {
                // For type-driven sizes nothing is done when both dimensions already match within
                // DoubleUtilities' comparison.
                if (DoubleUtilities.IsDoublesEqual(wWidth, oWidth) && DoubleUtilities.IsDoublesEqual(wHeigth, oHeigth))
                {
                    return;
                }

                // Where the opening holds its own size (read before its type's), it takes the
                // window's size too.
                if ((opening.GetParameterValue(BuiltInParameter.GENERIC_WIDTH) as double? ?? 0.0) != 0.0 || (opening.GetParameterValue(BuiltInParameter.GENERIC_HEIGHT) as double? ?? 0.0) != 0.0)
                {
                    ElementInfoCS.SetParameterValue(opening, BuiltInParameter.GENERIC_WIDTH, MyUnit.CovertToAPI(wWidth, _currentDocument, UnitType.UT_Length));
                    ElementInfoCS.SetParameterValue(opening, BuiltInParameter.GENERIC_HEIGHT, MyUnit.CovertToAPI(wHeigth, _currentDocument, UnitType.UT_Length));
                }

                // A type in the same family with the window's size is reused; otherwise
                // CreateNewType is asked for one. If neither yields a type, the opening keeps its
                // current type.
                newType = CommonOpening.FindFamilySymbolInFamily((opening as FamilyInstance).Symbol.Family, wWidth, wHeigth, _currentDocument);
                if (newType == null)
                {
                    string warning = "";
                    CommonOpening.CreateNewType(_currentDocument, (opening as FamilyInstance).Symbol, null, ref warning, window, wWidth, wHeigth, ref newType);
                }
            }

            if (newType != null)
            {
                try
                {
                    // REGENERISI POTREBNO UPDATUJE KOMPONENTU
                    opening.Document.Regenerate();
                    opening.ChangeTypeId(newType.Id);
                }
                catch
                {
                }
            }
        }

        #endregion
    }
}
