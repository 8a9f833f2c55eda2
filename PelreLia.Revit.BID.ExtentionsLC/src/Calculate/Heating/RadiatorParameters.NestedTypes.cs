/*
 * Finds radiators in a space, decides for each whether its type may be changed or whether it only
 * adds to the power total, and holds the schema identifiers and parameter names that this work
 * reads and writes. FoundRadiatorsData.AddRadiator runs SetAction for every radiator. SetAction
 * looks for a window beside the radiator, first in the host document and then in each linked
 * document. When it finds one, it records the window and radiator UniqueIds together with a
 * ChangeType or IncludeInPowerCalculation decision. GetChangeTypeCalculation and
 * GetIncludeInPowerCalculation then hand the sorted radiators to callers such as the
 * InserRadiatorData constructor, and CheckBehavior can later turn a ChangeType decision back. In
 * initNew mode the windows found are gathered into a new list, which SetWindowsInRoom returns to
 * the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using Autodesk.Revit.DB.Electrical;

namespace PelreLia.Revit.BID.ExtentionsLC.Calculate.Heating
{
    using Document = Autodesk.Revit.DB.Document;
    using Element = Autodesk.Revit.DB.Element;

    public partial class RadiatorParameters
    {
        /// <summary>
        /// Undefined is the default value of the enum, so a FoundRadiator keeps it only if it is
        /// built directly and never passes through SetAction.
        /// </summary>
        public enum RadiatorAction { Undefined, ChangeType, IncludeInPowerCalculation }

        /// <summary>
        /// Holds the mechanical-equipment category as the integer from GetHashCode, computed once
        /// for the class; for an int-backed enum this is its numeric value.
        /// </summary>
        private static int iMechanicalEquipmentBuiltInCategory =  BuiltInCategory.OST_MechanicalEquipment.GetHashCode();

        /// <summary>
        /// Name, field name, documentation text and GUID string of the first stored-data schema;
        /// the InsertedRadiatorData2 group below mirrors it with its own GUID.
        /// </summary>
        public static string InsertedRadiatorData1_SchemaName =  "InsertedRadiatorDataSchema1";

        public static string InsertedRadiatorData1_FieldName =  "InsertedRadiatorDataField1";

        public static string InsertedRadiatorData1_Documentation =  "InsertedRadiatorDataField Schema";

        public static string InsertedRadiatorData1_GUID =  "30a7cf80-38a9-4c8b-87e2-ba5ae6f87d8b";

        public static string InsertedRadiatorData2_SchemaName =  "InsertedRadiatorDataSchema2";

        public static string InsertedRadiatorData2_FieldName =  "InsertedRadiatorDataField2";

        public static string InsertedRadiatorData2_Documentation =  "InsertedRadiatorDataField Schema";

        public static string InsertedRadiatorData2_GUID =  "3c66962d-c833-4e6d-9c01-be6bfd1fd4f7";

        public static string Power_ParameterName_Default =  "Power";

        public static string WindowCenter_FamilyName =  "Window Center";

        public static string Factor_ParameterName =  "Factor";

        public static string FactorTC_ParameterName =  "Factor TC";

        public static string Flow_ParameterName =  "Flow";

        public static string SizeLock_ParameterName =  "Size Lock";

        public static string PressureDropV_ParameterName =  "Pressure Drop V";

        public static string PressureDropR_ParameterName =  "Pressure Drop R";

        public static string PowerCalculated_ParameterName =  "Power Calculated";

        public static string Temperature_Values_ParameterName =  "Temperature-Values";

        public static string DesignHeatingLoad_ParameterName =  "Design Heating Load";

        /// <summary>
        /// The name contains a non-ASCII Greek letter, so any lookup must match this exact string.
        /// </summary>
        public static string Teta_it_ParameterName =  "θit";

        public static string LayoutValue =  "1";

        /// <summary>
        /// Pairs a width with an index; WidthFactor is not set by the constructor and stays 0 until
        /// assigned.
        /// </summary>
        private class WidthDtata
        {
            public int Index;
            public double Width;
            public double WidthFactor;

            internal WidthDtata(int index, double width)
            {
                Index = index;
                Width = width;
            }
        }

        #region class InsertedRadiatorData

        /// <summary>
        /// Holds a window UniqueId together with the UniqueId of a linked instance as plain
        /// strings.
        /// </summary>
        public class InsertedRadiatorData
        {
            public String WindowUID;
            public String LinkedInstanceUID;
        }

        #endregion


        /// <summary>
        /// Groups a window, the heater type chosen for it, its Factor TC, the recalculated power
        /// and, where one exists, the radiator whose type is to change beside that window.
        /// </summary>
        public class InserRadiatorData
        {
            public Element RelatedElement;
            public Element FamilySymbol;
            public double FactorTC;
            public double RecalculatedPower;
            public string FoundRadiatorUid;
            public bool RoomWithWindows;
            public bool JustPower;
            #region InserRadiatorData
            public InserRadiatorData()
            {
            }

            #region InserRadiatorData
            /// <param name="RelatedElement">  windows </param>
            /// <param name="FamilySymbol">   heater type </param>
            /// <param name="FactorTC">    heater factorTC </param>
            /// <param name="addtitionalRadiators">   radiators need to be changed types </param>
            public InserRadiatorData(Element RelatedElement, Element FamilySymbol, double FactorTC, double RecalculatedPower, FoundRadiatorsData addtitionalRadiators, bool roomWithWindows)
            {
                RoomWithWindows = roomWithWindows;
                this.RelatedElement = RelatedElement;
                this.FamilySymbol = FamilySymbol;
                this.FactorTC = FactorTC;
                this.RecalculatedPower = RecalculatedPower;
                // Only radiators marked ChangeType are searched; GetChangeTypeCalculation returns
                // null rather than an empty list, which is why the result is checked a second
                // time.
                if (addtitionalRadiators != null)
                {
                    List<FoundRadiator> radiators = addtitionalRadiators.GetChangeTypeCalculation();
                    if (radiators != null)
                    {
                        // The loop does not stop at the first match, so if several radiators name
                        // the same window the last one wins; with no match FoundRadiatorUid stays
                        // null. RelatedElement must be non-null here.
                        foreach (FoundRadiator fr in radiators)
                        {
                            if (RelatedElement.UniqueId == fr.WindowsUid)
                            {
                                FoundRadiatorUid = fr.RadiatorUid;
                            }
                        }
                    }
                }
            }
            #endregion
            #endregion
        }

        /// <summary>
        /// Result record for one radiator: the action chosen, plus the window, radiator and link
        /// UniqueIds that SetAction fills when a window is matched.
        /// </summary>
        public class FoundRadiator
        {
            public ElementInfoCS Radiator;
            public RadiatorAction Action;
            public string WindowsUid;
            public string LinkedInstanceUID;
            public string RadiatorUid;
            public bool JustPower;
            /// <summary>
            /// Only Radiator is set here; Action starts as Undefined and the UniqueIds start as
            /// null until SetAction runs.
            /// </summary>
            public FoundRadiator(ElementInfoCS Radiator)
            {
                this.Radiator = Radiator;
            }
        }

        public class FoundRadiatorsData
        {
            /// <summary>
            /// The family hosting-behaviour parameter that CheckBehavior compares between two
            /// families.
            /// </summary>
            private const BuiltInParameter FamilyBehaviorParameter = BuiltInParameter.FAMILY_HOSTING_BEHAVIOR;

            public List<FoundRadiator> Radiators;
            List<ElementInfoCS> _windowsInRoom;
            bool _initWindowsInRoom;
            List<LinkedDocumentInformation> _linkedDocumentInformationData;
            RadiatorParameters _radiatorParameters;

            public FoundRadiatorsData()
            {
                Radiators = new List<FoundRadiator>();
            }

            /// <summary>
            /// With initNew true the passed list is ignored and a new empty list is filled with the
            /// windows found. With initNew false the caller's list is only read, as the set of
            /// windows known to be in the room.
            /// </summary>
            public FoundRadiatorsData(List<ElementInfoCS> windowsInRoom, List<LinkedDocumentInformation> _linkedDocumentInformationData, RadiatorParameters radiatorParameters, bool initNew = false) : this()
            {
                _initWindowsInRoom = initNew;
                this._linkedDocumentInformationData = _linkedDocumentInformationData;
                _radiatorParameters = radiatorParameters;
                if (_initWindowsInRoom)
                {
                    _windowsInRoom = new List<ElementInfoCS>();
                    return;
                }
                _windowsInRoom = windowsInRoom;
            }

            public void AddRadiator(ElementInfoCS Radiator, SpatialElement spatialElement)
            {
                FoundRadiator fr = new FoundRadiator(Radiator);
                SetAction(ref fr, spatialElement);
                Radiators.Add(fr);
            }


            /// <summary>
            /// Any window match replaces the default decision through the overload below. If no
            /// window is found, or if an exception is caught, the radiator keeps
            /// IncludeInPowerCalculation.
            /// </summary>
            private void SetAction(ref FoundRadiator foundRadiator, SpatialElement spatialElement)
            {
                try
                {
                    
                    foundRadiator.Action = RadiatorAction.IncludeInPowerCalculation;  // by default do not change suggested radiators

                    #region Radiator = symbol
                    ElementInfoCS radiator = foundRadiator.Radiator;
                    FamilyInstance fi = radiator.Element as FamilyInstance;

                    // When Size Lock is true the radiator's size is locked, and the overload keeps
                    // it in the power calculation instead of marking it for a type change.
                    bool fix = ElementInfoCS.GetParameterValueAsBooleanNotNullable(fi, SizeLock_ParameterName);

                    #endregion
                    // Without a family instance or a window list no search is possible, so the
                    // default decision stands.
                    if (fi == null || _windowsInRoom == null) return;

                    #region  double halfW
                    // Search distance from the radiator in Revit internal units (feet). With a
                    // wall host it becomes twice the wall width, for example 0.5 ft gives 1.0. Any
                    // failure leaves the value reached so far.
                    double halfW = 2.0;
                    try
                    {
                        if (radiator.HostElement != null)
                        {
                            Wall wall = radiator.HostElement as Wall;
                            if (wall != null)
                            {
                                halfW = wall.Width * 2.0;
                            }
                        }
                    }
                    catch
                    {
                    }
                    #endregion
                    
                    #region Find windows near by radiator
                    string linkedInstanceUid = null;
                    Autodesk.Revit.DB.Instance instance = null;
                    Element elementInLinkFile = null;
                    // If stored data already ties this radiator to an element, that element is
                    // used directly and the geometric search is skipped; the link instance, if
                    // any, supplies the link UniqueId.
                    _radiatorParameters.InsertedRadiatorDataPersistenceData.GetData(fi, out instance, out elementInLinkFile);
                    if (instance != null)
                        linkedInstanceUid = instance.UniqueId;
                    if (elementInLinkFile != null)
                    {
                        if (_initWindowsInRoom)
                            AddWindow(ref _windowsInRoom, elementInLinkFile);
                        SetAction(ref foundRadiator, fix, elementInLinkFile, fi, linkedInstanceUid);
                        return;
                    }
                    
                        // Two probe points are placed on either side of the radiator along its
                        // facing direction. For example, loc (10,0,0), facing (0,1,0) and halfW 1
                        // give (10,1,0) and (10,-1,0).
                        XYZ loc = MyGeometry.GetLocationPointPoint(fi);
                        XYZ orientation = fi.FacingOrientation.Normalize();
                        XYZ windowLocP = loc + orientation * halfW;
                        XYZ windowLocM = loc + (orientation * halfW * -1.0);   // -1 to go throug wall

                        Document doc = fi.Document;
                        bool outOfWhile = false;
                        int index = -1;
                        // The first pass searches the host document with host coordinates. Each
                        // later pass moves to the next linked document and moves the probe points
                        // into that link's coordinates. The loop ends on a match with a known
                        // window, when there is no link data, when the list runs out, or at a null
                        // entry.
                        for (; ; )
                        {
                            #region  get windows

                            // The collector is built from both probe points and halfW; a null
                            // result skips straight to the next document.
                            FilteredElementCollector _fec = FilteredElementCollectorUtilities.GetFilteredElementCollectorByOutlinePoints(doc, windowLocP, windowLocM, halfW);
                            if (_fec != null)
                            {
                                _fec.OfCategory(BuiltInCategory.OST_Windows);
                                foreach (Element win in _fec)
                                {
                                    bool alreadyExist = false;
                                    // A window already in the room list settles the decision at
                                    // once and ends the window loop and the document loop.
                                    foreach (ElementInfoCS eis in _windowsInRoom)
                                    {
                                        if (eis.Element.UniqueId == win.UniqueId)
                                        {
                                            SetAction(ref foundRadiator, fix, win, fi, linkedInstanceUid);
                                            alreadyExist = true;
                                            outOfWhile = true;
                                            break;
                                        }
                                    }
                                    if (alreadyExist)
                                        break;

                                    // Windows not yet in the list go through SetAction1. In
                                    // initNew mode it accepts them only if they share the
                                    // radiator's spatial element, and it adds them to the list.
                                    Element elementWin = GetWindow(win);
                                    SetAction1(ref foundRadiator, fix, elementWin, fi, linkedInstanceUid);



                                    DataRow dic = null;
                                    var outList = new List<string>();
                                    // Each accepted radiator–window pair is stored, and radiator
                                    // positions are corrected only when a data row came back.
                                    if (elementWin != null && foundRadiator.WindowsUid == elementWin.UniqueId)
                                        _radiatorParameters.InsertedRadiatorDataPersistenceData.AddInsertedRadiatorData(ref dic, fi, elementWin, true, null);
                                    if (dic != null)
                                    {
                                        _radiatorParameters.InsertedRadiatorDataPersistenceData.CorrectRadiatorsPositions(dic, ref outList);
                                    }
                                }
                            }
                            #endregion

                            // Without link data only the host document is searched.
                            if (outOfWhile || _linkedDocumentInformationData == null)
                                break;

                            // Example with two links: the passes are host, link 0 and link 1; then
                            // index becomes 2, which is not below Count, and the loop stops.
                            index += 1;    // index ==0    but first assingment will use previos init State  wher index==-1
                            if (index >= _linkedDocumentInformationData.Count)
                                break;

                            LinkedDocumentInformation ldi = _linkedDocumentInformationData[index];
                            // A null entry or an entry without an instance stops the search and
                            // leaves any later links unsearched.
                            if (ldi == null || ldi.instance == null)
                                break;
                            linkedInstanceUid = ldi.instance.UniqueId;
                            // The inverse of the link instance transform maps host points into the
                            // link's coordinates. The points are rebuilt each time from the
                            // untransformed loc, so transforms do not pile up between links.
                            Transform tf = ldi.instance.GetTransform().Inverse;
                            windowLocP = MyGeometry.GetPointTransformed(tf, loc + orientation * halfW);
                            windowLocM = MyGeometry.GetPointTransformed(tf, loc + (orientation * halfW * -1.0)); // -1 to go throug wall
                            doc = ldi.document;
                        }
                    #endregion
                }
                catch (Exception ex)
                {
                    DebugUtilities.WriteLine(" Check4Windows(ref FoundRadiator radiator)  ", ex);
                    return;
                }
            }
            /// <summary>
            /// Acts only in initNew mode. The window and the radiator must resolve to the same
            /// spatial element (compared by UniqueId); a null spatial element throws here, and
            /// SetAction catches it.
            /// </summary>
            private void SetAction1(ref FoundRadiator foundRadiator, bool fix, Element element, FamilyInstance fi, string linkedInstanceUID = null)
            {

                if (_initWindowsInRoom == true)
                {
                    ElementInfoCS eis = new ElementInfoCS(element, null, true, _linkedDocumentInformationData);

                    SpatialElement sp1 = ElementInfoCS.GetSpatialElement(eis, false);
                    SpatialElement sp2 = ElementInfoCS.GetSpatialElement(foundRadiator.Radiator, false);
                    if (sp1.UniqueId == sp2.UniqueId)
                    {
                        AddWindow(ref _windowsInRoom, eis.Element);
                        SetAction(ref foundRadiator, fix, element, fi, linkedInstanceUID);
                    }
                }
            }
            /// <summary>
            /// Overwrites the default decision: a Size Lock radiator stays in the power
            /// calculation, any other becomes ChangeType. It also records the matched window, the
            /// radiator and the link UniqueId, which is null for the host document.
            /// </summary>
            private void SetAction(ref FoundRadiator foundRadiator, bool fix, Element el, FamilyInstance fi, string linkedInstanceUID = null)
            {
                if (fix == true)
                {
                    foundRadiator.Action = RadiatorAction.IncludeInPowerCalculation;
                }
                else
                {
                    // if in the Radiator Specs dialog user choose wall to change type 
                    // now need to check if new type is suitable and try to add one more or change selected one to new
                    foundRadiator.Action = RadiatorAction.ChangeType;
                }
                foundRadiator.WindowsUid = el.UniqueId;
                foundRadiator.RadiatorUid = fi.UniqueId;
                foundRadiator.LinkedInstanceUID = linkedInstanceUID;
            }

            /// <summary>
            /// Returns null instead of an empty list when no radiator matches, and also after a
            /// logged exception, so callers must check for null.
            /// </summary>
            public List<FoundRadiator> GetIncludeInPowerCalculation()
            {
                try
                {
                    List<FoundRadiator> frs = Radiators.Where(item => item.Action == RadiatorAction.IncludeInPowerCalculation).ToList();
                    if (frs.Count == 0)
                        return null;
                    return frs;
                }
                catch (Exception ex)
                {
                    DebugUtilities.WriteLine("   GetIncludeInPowerCalculation()  ", ex);
                }
                return null;
            }
            /// <summary>
            /// Same contract as the method above, but for radiators marked ChangeType.
            /// </summary>
            public List<FoundRadiator> GetChangeTypeCalculation()
            {
                try
                {
                    List<FoundRadiator> frs = Radiators.Where(item => (item.Action == RadiatorAction.ChangeType)).ToList();
                    if (frs.Count == 0)
                        return null;
                    return frs;
                }
                catch (Exception ex)
                {
                    DebugUtilities.WriteLine("   GetChangeTypeCalculation()  ", ex);
                }
                return null;
            }
            /// <summary>
            /// Only in initNew mode is the caller's variable replaced with the gathered list;
            /// otherwise it is left as it was.
            /// </summary>
            public void SetWindowsInRoom(ref List<ElementInfoCS> windowsInRoom)
            {
                if (_initWindowsInRoom == true)
                    windowsInRoom = _windowsInRoom;
            }
            /// <summary>
            /// For each radiator that is a family instance, compares the hosting behaviour of its
            /// current family with that of the given family. When they differ, the radiator goes
            /// back to IncludeInPowerCalculation, so no type change is proposed across different
            /// hosting behaviours.
            /// </summary>
            public void CheckBehavior(Family family)
            {
                foreach (FoundRadiator ir in Radiators)
                {
                    FamilyInstance fi = ir.Radiator.Element as FamilyInstance;
                    if (fi != null)
                    {
                        int lo = (int)ElementInfoCS.GetParameterValue(fi.Symbol.Family, FamilyBehaviorParameter);
                        int ln = (int)ElementInfoCS.GetParameterValue(family, FamilyBehaviorParameter);
                        if (lo != ln) ir.Action = RadiatorAction.IncludeInPowerCalculation;
                    }
                }
            }
        }
    }
}
