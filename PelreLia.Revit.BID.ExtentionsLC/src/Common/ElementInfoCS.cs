namespace PelreLia.Revit.BID.ExtentionsLC.Common
{
    using PelreLia.Revit.BID.ExtentionsLC.InsertBeam;
    using PelreLia.Revit.BID.ExtentionsLC.Utilities;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Analysis;
    using Autodesk.Revit.DB.Architecture;
    using Autodesk.Revit.DB.Electrical;
    using Autodesk.Revit.DB.Mechanical;
    using Autodesk.Revit.DB.Structure;
    using Autodesk.Revit.UI;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;

    public partial class ElementInfoCS : IEquatable<ElementInfoCS>, ICloneable
    {
        #region Revit Propreties...

        #region Revit Parameters Name
        /// <summary>
        /// These names are looked up with get_Parameter(string), so they must match the parameter
        /// names in the model exactly. ElementInfoList2DataTable reuses them as column names, and
        /// GetPropertyName maps "Host ID" to HostID_ParameterName, whose value matches the public
        /// HostID field that GetValueString finds by reflection; renaming a constant changes the
        /// lookup, the columns and that mapping together.
        /// </summary>
        private const string BID_Phase_ParameterName = "BID_Phase";
        private const string BID_Keynote_ParameterName = "BID_Keynote";
        private const string HostID_ParameterName = "HostID";
        #endregion

        #region Public members (Шаг 1)

        #region Children (Шаг 2)
        // Insert : HostObject - Wall,Floor,Ceiling,Roof (Window,Door,...)
        // got list of children (Child properties)
        public List<ElementInfo.Child> childs;
        #endregion

        /// <summary>
        /// Id is the element's integer id and the only value GetHashCode uses. FullId joins that id
        /// and the full document path and is what Equals compares. Document keeps only the file
        /// name of that path, e.g. a model saved as ...\Tower.rvt gives "Tower.rvt", and an unsaved
        /// document gives an empty string.
        /// </summary>
        public int Id;
        public string Document;
        public string FullId;

        /// <summary>
        /// FamilyTypeName first receives the family-and-type text from GetFamilyAndTypeInfo, then
        /// Init and InitalizeCommonFields prefix the category: category "Doors" with "Single-Flush
        /// : 0915 x 2134mm" becomes "Doors : Single-Flush : 0915 x 2134mm", and with no family-type
        /// text it is just "Doors".
        /// </summary>
        public string FamilyTypeName;
        public string Department;
        public string RoomNumber;
        public string RoomName;
        public string Level;
        public string SpaceNumber;
        public string SpaceName;
        public string ZoneName;
        /// <summary>
        /// Phase is the name of the phase the element was created in, taken from PhaseCreated.
        /// </summary>
        public string Phase;
        public string Category;
        public string Family;
        public string Type;
        public string TypeMark;
        /// <summary>
        /// Functionality holds the text chosen by GetExternalValue, such as a WallFunction name or
        /// the looked-up interior or exterior label for area boundary lines.
        /// </summary>
        public string Functionality;
      
        /// <summary>
        /// Host fields are filled by SetHostData and then, in Init and InitializeHostFields, partly
        /// overwritten from HostElement's own parameters. HostID is the host's integer id as text,
        /// or the value of the HostID parameter when no host element was resolved.
        /// </summary>
        public string HostID;
        public string HostMark;
        public string HostTypeMark;
        public string HostComments;
        public string HostTypeKeyNote;
        public string HostType;
        public string HostFamily;
        public string HostCategory;

        /// <summary>
        /// Assembly fields are written only by InitializeAssemblyFields, from an assembly instance
        /// whose name equals this element's ASSEMBLY_NAME text; they stay null for elements without
        /// that parameter.
        /// </summary>
        public string AssemblyID;
        public string AssemblyMark;
        public string AssemblyType;
        public string AssemblyFamily;
        public string AssemblyCategory;

        /// <summary>
        /// SystemType is set only by InitializeMechanicalFields, as the name of the element
        /// referenced by the duct system type parameter. SystemName and Mark come from
        /// RBS_SYSTEM_NAME_PARAM and DOOR_NUMBER, and the BID fields from the parameters named by
        /// the constants above.
        /// </summary>
        public string SystemType;
        public string SystemName;
        public string Mark;
        public string BID_Phase;
        public string BID_Keynote;

        // for future user
        public AdditionalObjects AdditionalProperties;
        #endregion

        #region Private members (Шаг 1)
        /// <summary>
        /// Room and Space are backed by _room and _space. Initialization fills them, and their
        /// public setters let callers such as GetSpatialElement(Element, bool) assign them without
        /// running Init.
        /// </summary>
        private Room _room = null;
        private Space _space = null;
        /// <summary>
        /// _Element is the described element. Constructors, Init and InitalizeFieldsByGroups set
        /// it; InitializeGroups and the Initialize* group methods read it without a null check, so
        /// it must be set before they are called.
        /// </summary>
        private Element _Element = null;
        /// <summary>
        /// _levelObject is passed by ref when Init resolves the level, so it holds the Level
        /// element when one is found. SetHostData reads it through LevelObject and, for spatial
        /// elements, fills it when still null, but Init's later level step resets and recomputes
        /// it, and a level known only by name leaves it null.
        /// </summary>
        private Level _levelObject = null;
        public Level LevelObject { get { return _levelObject; } }
        /// <summary>
        /// Set by SetHostData when a host, parent instance, owner view, level or MEP curve is
        /// found. Init reads it afterwards as the level fallback and as the source of the host
        /// mark, type mark, keynote and comments.
        /// </summary>
        private Element _HostElement = null;
        public Element HostElement
        {
            get { return _HostElement; }
            set { _HostElement = value; }
        }
        public Element Element
        {
            get { return _Element; }
        }

        private bool readOnly;

        public bool ReadOnly
        {
            get { return readOnly; }
            set { readOnly = value; }
        }
        /// <summary>
        /// elementDocument is assigned only in the single-element constructor. Init and the other
        /// constructors do not set it, so ElementDocument is null for instances built through them.
        /// </summary>
        private Document elementDocument = null;
        public Document ElementDocument
        {
            get { return elementDocument; }
        }
        public Room Room
        {
            get
            {
                return _room;
            }
            set { _room = value; }
        }

        public Space Space
        {
            get
            {
                return _space;
            }
            set { _space = value; }
        }
        #endregion

        /// <summary>
        /// Each read builds a fresh instance with every field null or zero, so two reads never
        /// return the same object and changes to one do not reach the other.
        /// </summary>
        public static ElementInfoCS EmptyElementinfo { get { return new ElementInfoCS(); } }

        #endregion

        #region Revit Interface ...
        #region Set DB Functionality
        /// <summary>
        /// Equality rests on FullId, so the same integer id in two documents counts as two
        /// elements. other must not be null, since other.FullId is read directly. Two instances
        /// whose FullId was never set compare equal.
        /// </summary>
        public bool Equals(ElementInfoCS other)
        {
            return FullId == other.FullId;
        }
        /// <summary>
        /// Hashes only Id. Instances that are equal by a FullId built through SetFullId also share
        /// the same Id, so they land in the same hash bucket.
        /// </summary>
        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
        #endregion

        #region Constructors & Initializators
        /// <summary>
        /// Leaves every field at its default; EmptyElementinfo builds instances this way.
        /// </summary>
        public ElementInfoCS()
        {
        }
        /// <summary>
        /// Stores the element and its document without reading any parameters; a null element
        /// leaves the instance empty. This is the only constructor that sets elementDocument.
        /// </summary>
        public ElementInfoCS(Element element) // create property
        {
            if (element != null)
            {
                this._Element = element;
                elementDocument = element.Document;
            }
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="element"></param>        
        /// <param name="initFull"></param>        

        public ElementInfoCS(Element element, List<Document> linkedDocuments, bool initFull, List<LinkedDocumentInformation> linkedDocumentsInformation = null)
        {
            // Hands everything to Init: linkedDocuments is searched for rooms by GetRoom, and
            // linkedDocumentsInformation is passed to GetSpace for the door and window probes that
            // map points through link transforms.
            Init(element, linkedDocuments, initFull, linkedDocumentsInformation);
        }

        /// <summary>
        /// Just initialize members
        /// </summary>
        /// <param name="element"></param>
        /// <param name="linkedDocuments"></param>
        /// <param name="initFull"></param>
        /// <param name="linkedDocumentsInformation"></param>
        public void Init(Element element, List<Document> linkedDocuments, bool initFull, List<LinkedDocumentInformation> linkedDocumentsInformation = null)
        {
            // A null element leaves the instance unchanged. With initFull false only _Element is
            // stored, so Id, FullId and every other field stay unset, while instance helpers such
            // as GetLevelName can still be called.
            if (element != null)
            {
                this._Element = element;
                if (initFull == false) return;
                //=====Set values====//
                Parameter param = null;
                // Identity comes first because SetFullId reads _Element, which was just assigned.
                Id = element.Id.IntegerValue;
                Document = System.IO.Path.GetFileName(element.Document.PathName);

                SetFullId();
                if (element.PhaseCreated != null) Phase = element.PhaseCreated.Name;

                if (element.Category != null) Category = element.Category.Name;

                // A Space element is its own space. GetFamilyAndTypeInfo may then replace it with
                // FamilyInstance.Space for family instances.
                Space space = null;
                if (element is Space) space = element as Space;
                // Family, Type and FamilyTypeName are passed by ref, so each keeps its previous
                // value when GetFamilyAndTypeInfo finds nothing for it.
                GetFamilyAndTypeInfo(element, ref Family, ref Type, ref FamilyTypeName, ref space);
                TypeMark = GetTypeMarkInfo(element);

                // An Area has no space of its own, so the space is looked up at its location
                // point, in its creation phase when it has one. This replaces any space found
                // above.
                if (element is Area && element.Location is LocationPoint)
                {
                    if (element.PhaseCreated != null) space = element.Document.GetSpaceAtPoint(((LocationPoint)element.Location).Point, element.PhaseCreated);
                    else space = element.Document.GetSpaceAtPoint(((LocationPoint)element.Location).Point);
                }

                // GetSpace is the last resort for the space; any exception it throws is swallowed
                // and space simply stays null.
                if (space == null)
                {
                    try
                    {
                        space = GetSpace(element, linkedDocumentsInformation);
                    }
                    catch { }
                }

                // Space number, name and zone are read from the space itself; ZONE_NAME gives the
                // zone the space belongs to.
                if (space != null)
                {
                    SpaceNumber = space.Number;
                    param = space.get_Parameter(BuiltInParameter.ROOM_NAME);
                    if (param != null) SpaceName = param.AsString();
                    param = space.get_Parameter(BuiltInParameter.ZONE_NAME);
                    if (param != null) ZoneName = param.AsString();
                }
                else
                {
                    // A Zone element has no space, so its own name serves as the zone name.
                    if (element is Zone) ZoneName = element.Name;
                }

                // The room lookup searches the element's own document first and then probes each
                // linked document at the element's point.
                _room = GetRoom(element, linkedDocuments);

                // Without a room, the space supplies one: its own Room when Revit reports it,
                // otherwise only the associated room number and name parameters, which leaves
                // Department unset.
                if (Room == null && space != null)
                {
                    if (space.Room != null)
                    {
                        this._room = space.Room;
                    }
                    else
                    {
                        Parameter p_roomNumber = space.get_Parameter(BuiltInParameter.SPACE_ASSOC_ROOM_NUMBER);
                        if (p_roomNumber != null) this.RoomNumber = p_roomNumber.AsString();
                        Parameter p_roomName = space.get_Parameter(BuiltInParameter.SPACE_ASSOC_ROOM_NAME);
                        if (p_roomName != null) this.RoomName = p_roomName.AsString();
                    }
                }

                // Values from the room override any room number or name taken from the space.
                if (Room != null)
                {
                    param = Room.get_Parameter(BuiltInParameter.ROOM_DEPARTMENT);
                    if (param != null) Department = param.AsString();
                    param = Room.get_Parameter(BuiltInParameter.ROOM_NAME);
                    if (param != null) RoomName = param.AsString();
                    param = Room.get_Parameter(BuiltInParameter.ROOM_NUMBER);
                    if (param != null) RoomNumber = param.AsString();
                }
                // SetHostData must run here: the level fallback and the host mark block that
                // follow both read HostElement, which it sets.
                SetHostData();

                // GetLevelName resets _levelObject and fills it only when a Level element is
                // found; when only a name is known, it stays null and Level holds the name.
                Level = GetLevelName(_Element, ref _levelObject);
                // Falls back to the host's level name when the element has no level of its own.
                if (Level == null && HostElement != null)
                {
                    Level = GetLevelName(HostElement);
                }
                if (string.IsNullOrEmpty(FamilyTypeName))
                {
                    FamilyTypeName = Category;
                }
                else
                {
                    FamilyTypeName = Category + " : " + FamilyTypeName;
                }
                // Functionality is computed from the type's FUNCTION_PARAM or, for doors and
                // windows, from the host wall and the adjoining rooms; see GetExternalValue.
                Functionality = GetExternalValue(element);
                // GetParameterValue returns a typed object, so Convert.ToString turns a Yes/No
                // parameter into "True" or "False" and a number into its current-culture text. A
                // missing parameter leaves the field unchanged.
                var recordValue = GetParameterValue(_Element, BID_Phase_ParameterName);
                if (recordValue != null) BID_Phase = Convert.ToString(recordValue);
                recordValue = GetParameterValue(_Element, BID_Keynote_ParameterName);
                if (recordValue != null) BID_Keynote = Convert.ToString(recordValue);
                recordValue = GetParameterValue(_Element, BuiltInParameter.DOOR_NUMBER);
                if (recordValue != null) Mark = Convert.ToString(recordValue);
                recordValue = GetParameterValue(_Element, BuiltInParameter.RBS_SYSTEM_NAME_PARAM);
                if (recordValue != null) SystemName = Convert.ToString(recordValue);

                // These reads overwrite the host values SetHostData filled, but only when the host
                // actually has the parameter and it holds a non-null value; otherwise the earlier
                // value survives.
                if (HostElement != null)
                {
                    recordValue = GetParameterValue(HostElement, BuiltInParameter.DOOR_NUMBER);
                    if (recordValue != null) HostMark = Convert.ToString(recordValue);

                    // Type mark and keynote live on the host's type element, not on the host
                    // instance.
                    Element hostType = GetObjectTypeAsElement(HostElement);
                    if (hostType != null)
                    {
                        recordValue = GetParameterValue(hostType, BuiltInParameter.ALL_MODEL_TYPE_MARK);
                        if (recordValue != null) HostTypeMark = Convert.ToString(recordValue);

                        recordValue = GetParameterValue(hostType, BuiltInParameter.KEYNOTE_PARAM);
                        if (recordValue != null) HostTypeKeyNote = Convert.ToString(recordValue);

                        try
                        {
                            recordValue = GetParameterValue(HostElement, BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
                            if (recordValue != null) HostComments = Convert.ToString(recordValue);
                        }
                        catch { }
                    }
                }

                // The resolved space is kept whether or not a room was found.
                if (space != null) this._space = space;

                // With a room but no space, SetSpaceByRoom looks up the space at the room's
                // location point.
                if (space == null & Room != null)
                {
                    SetSpaceByRoom();
                }

                // Windows with a room always re-derive the space from the room's point, replacing
                // the space found earlier when that lookup succeeds; if it fails, the earlier
                // space stays.
                if (Room != null && element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows) SetSpaceByRoom();

                // For an assembly, Level comes from the members whose category equals the
                // assembly's naming category. Each matching member overwrites Level, so the last
                // one in GetMemberIds order wins, and if none match, the level resolved above
                // stays.
                if (element is AssemblyInstance)
                {
                    AssemblyInstance assemblyInstance = element as AssemblyInstance;
                    ICollection<ElementId> memeberElementIds = new List<ElementId>();
                    memeberElementIds = assemblyInstance.GetMemberIds();
                    ElementId categoryId = assemblyInstance.NamingCategoryId;
                    // The naming category id is cast to BuiltInCategory to fetch the Category
                    // object whose id the members are compared against.
                    Category categoryForLevelParameter = element.Document.Settings.Categories.get_Item(((BuiltInCategory)categoryId.IntegerValue));
                    foreach (ElementId memeberElementId in memeberElementIds)
                    {
                        Element memberElement = GetElement(element.Document, memeberElementId);
                        if (memberElement != null && memberElement.Category != null && memberElement.Category.Id.IntegerValue == categoryForLevelParameter.Id.IntegerValue)
                        {
                            // A light instance (initFull false) is built only to call the instance
                            // GetLevelName; no member parameters are read.
                            ElementInfoCS memberElementInfo = new ElementInfoCS(memberElement, false);
                            Level = memberElementInfo.GetLevelName(memberElement);
                        }
                    }
                }
                // Assembly data is read last and does not depend on the fields set above.
                InitializeAssemblyFields();
            }
        }

        /// <summary>
        /// Reads the type mark as display text. GetParameterValueString already returns an empty
        /// string for a missing parameter or a null element, so callers always get a string, never
        /// null.
        /// </summary>
        private static string GetTypeMark(Element elType)
        {
            try
            {
                return GetParameterValueString(elType, BuiltInParameter.ALL_MODEL_TYPE_MARK);
            }
            catch
            {
            }
            return "";
        }

        /// <summary>
        /// Constructor. 
        /// </summary>
        /// <param name="element"></param>        
        /// <param name="initFull"></param>        
        public ElementInfoCS(Element element, bool initFull)
            : this(element, null, initFull)
        {

        }


        #region SetFullId
        /// <summary>
        /// FullId is "&lt;integer id&gt;-&lt;full document path&gt;", e.g. id 1234 in a file at
        /// D:\Models\A.rvt gives "1234-D:\Models\A.rvt", and an unsaved document gives "1234-". If
        /// _Element is null the exception is swallowed and FullId keeps its previous value.
        /// </summary>
        public void SetFullId()
        {
            try
            {
                FullId = this._Element.Id.IntegerValue + "-" + this._Element.Document.PathName;
            }
            catch (Exception) { }
        }
        #endregion

        #region SetSpaceByRoom
        /// <summary>
        /// Looks up the space at the room's location point in the described element's document,
        /// without a phase; the room's own document is not used. A room without a point location
        /// makes loc null and the resulting exception is swallowed. When a space is found, it
        /// replaces _space and overwrites SpaceName and SpaceNumber.
        /// </summary>
        private void SetSpaceByRoom()
        {
            try
            {
                LocationPoint loc = Room.Location as LocationPoint;
                var space = Element.Document.GetSpaceAtPoint(loc.Point);
                if (space != null)
                {
                    this._space = space;
                    Parameter param = space.get_Parameter(BuiltInParameter.ROOM_NAME);
                    if (param != null) SpaceName = param.AsString();
                    SpaceNumber = space.Number;
                }
            }
            catch
            { }
        }
        #endregion

        #region SetHostData
        /// <summary>
        ///  Set Host data for Window, Door, Panels etc.
        /// </summary>
        private void SetHostData()
        {
            // Resolution runs in four stages, each only while the earlier ones found nothing:
            // HOST_ID_PARAM, then type-specific owners (parent instance, FamilyInstance host,
            // opening, divided surface or rebar host, owner view, level, MEP curve), then the
            // element's own family-and-type text, then the HostID parameter. Everything sits in
            // one try, so an exception stops the remaining stages silently.
            try
            {
                Parameter param = null;
                // HOST_ID_PARAM holds the id of the element this one is hosted in; when the
                // element lacks it, param is null and this stage is skipped.
                param = this.Element.get_Parameter(BuiltInParameter.HOST_ID_PARAM);
                if (param != null)
                {
                    Element host = GetElement(this.Element.Document, param.AsElementId());
                    if (host != null)
                    {
                        HostID = host.Id.IntegerValue.ToString();
                        HostElement = host;
                        // A host without a category throws here, and the outer catch ends host
                        // resolution with HostID and HostElement already set.
                        HostCategory = host.Category.Name;
                        string Fam = string.Empty;
                        Space space = null;
                        // Fam and space are throwaway outputs; only HostFamily and HostType are
                        // kept. Because they are ref arguments, a host lacking a family or type
                        // name leaves any earlier value in place.
                        GetFamilyAndTypeInfo(host, ref HostFamily, ref HostType, ref Fam, ref space);
                        try
                        {
                            // Each IsNullOrEmpty guard keeps a value that was already filled. In
                            // Init this stage runs before any host value is set, so the guards
                            // matter only when SetHostData runs on an instance that already holds
                            // host data.
                            if (string.IsNullOrEmpty(HostMark))
                            {
                                Parameter p = host.get_Parameter(BuiltInParameter.DOOR_NUMBER);
                                if (p != null) HostMark = p.AsString();
                            }
                        }
                        catch { }

                        try
                        {
                            if (string.IsNullOrEmpty(HostTypeMark))
                            {
                                // Type mark and keynote are read from the host's type element.
                                // Each try block is independent, so one failing read does not stop
                                // the next.
                                var b_hostType = GetObjectTypeAsElement(host);
                                if (b_hostType != null)
                                {
                                    Parameter p = b_hostType.get_Parameter(BuiltInParameter.ALL_MODEL_TYPE_MARK);
                                    if (p != null) HostTypeMark = p.AsString();
                                }
                            }
                        }
                        catch { }
                        try
                        {
                            if (string.IsNullOrEmpty(HostTypeKeyNote))
                            {

                                var hostType = GetObjectTypeAsElement(host);
                                if (hostType != null)
                                {
                                    var p = hostType.get_Parameter(BuiltInParameter.KEYNOTE_PARAM);
                                    if (p != null) HostTypeKeyNote = p.AsString();
                                }
                            }
                        }
                        catch { }
                        try
                        {
                            if (string.IsNullOrEmpty(HostComments))
                                if (host != null)
                                {
                                    var p = host.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
                                    if (p != null) HostComments = p.AsString();
                                }
                        }
                        catch { }
                    }
                }

                // This stage runs only when the first stage found no family or type name, which
                // also happens when a host was found but GetFamilyAndTypeInfo left both null; the
                // paths below can then replace that host.
                if (this.HostFamily == null && this.HostType == null)
                {
                    try
                    {
                        if (this.Element is FamilyInstance)
                        {
                            FamilyInstance w = (FamilyInstance)this.Element;
                            // For a nested family instance, the parent instance (SuperComponent)
                            // is taken as the host.
                            if (w.SuperComponent != null)
                            {
                                var w_parent = w.SuperComponent;
                                if (w_parent is FamilyInstance)
                                {
                                    HostID = w_parent.Id.IntegerValue.ToString();
                                    HostElement = w_parent;
                                    HostCategory = w_parent.Category.Name;
                                    string Fam = string.Empty;
                                    Space space = null;
                                    GetFamilyAndTypeInfo(w_parent, ref HostFamily, ref HostType, ref Fam, ref space);

                                    try
                                    {
                                        if (string.IsNullOrEmpty(HostMark))
                                        {
                                            var p = w_parent.get_Parameter(BuiltInParameter.DOOR_NUMBER);
                                            if (p != null) HostMark = p.AsString();
                                        }
                                    }
                                    catch { }

                                    try
                                    {
                                        if (string.IsNullOrEmpty(HostTypeMark))
                                        {
                                            var b_hostType = GetObjectTypeAsElement(w_parent);
                                            if (b_hostType != null)
                                            {
                                                var p = b_hostType.get_Parameter(BuiltInParameter.ALL_MODEL_TYPE_MARK);
                                                if (p != null) HostTypeMark = p.AsString();
                                            }

                                        }
                                    }
                                    catch { }

                                    try
                                    {
                                        if (string.IsNullOrEmpty(HostTypeKeyNote))
                                        {

                                            var hostType = GetObjectTypeAsElement(w_parent);
                                            if (hostType != null)
                                            {
                                                var p = hostType.get_Parameter(BuiltInParameter.KEYNOTE_PARAM);
                                                if (p != null) HostTypeKeyNote = p.AsString();
                                            }
                                        }
                                    }
                                    catch { }

                                    try
                                    {
                                        if (string.IsNullOrEmpty(HostComments))
                                            if (w_parent != null)
                                            {
                                                var p = w_parent.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
                                                if (p != null) HostComments = p.AsString();

                                            }
                                    }
                                    catch { }

                                }
                            }
                            // FamilyInstance.Host is tried only when the parent path left both
                            // names null, so a nested instance keeps its parent as host.
                            if (HostFamily == null && HostType == null && w.Host != null)
                            {
                                HostID = w.Host.Id.IntegerValue.ToString();
                                HostElement = w.Host;
                                HostCategory = w.Host.Category.Name;
                                string Fam = string.Empty;
                                Space space = null;
                                GetFamilyAndTypeInfo(w.Host, ref HostFamily, ref HostType, ref Fam, ref space);
                                try
                                {
                                    if (string.IsNullOrEmpty(HostMark))
                                    {
                                        var p = w.Host.get_Parameter(BuiltInParameter.DOOR_NUMBER);
                                        if (p != null) HostMark = p.AsString();
                                    }

                                }
                                catch { }

                                try
                                {
                                    if (string.IsNullOrEmpty(HostTypeMark))
                                    {
                                        var b_hostType = GetObjectTypeAsElement(w.Host);
                                        if (b_hostType != null)
                                        {
                                            var p = b_hostType.get_Parameter(BuiltInParameter.ALL_MODEL_TYPE_MARK);
                                            if (p != null) HostTypeMark = p.AsString();
                                        }
                                    }
                                }
                                catch { }

                                try
                                {
                                    if (string.IsNullOrEmpty(HostTypeKeyNote))
                                    {

                                        var hostType = GetObjectTypeAsElement(w.Host);
                                        if (hostType != null)
                                        {
                                            var p = hostType.get_Parameter(BuiltInParameter.KEYNOTE_PARAM);
                                            if (p != null) HostTypeKeyNote = p.AsString();
                                        }
                                    }

                                }
                                catch { }

                                try
                                {
                                    if (string.IsNullOrEmpty(HostComments))
                                        if (w.Host != null)
                                        {
                                            var p = w.Host.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
                                            if (p != null) HostComments = p.AsString();
                                        }

                                }
                                catch { }
                            }

                        }
                        // An opening takes its Host the same way: the host instance supplies mark
                        // and comments, and its type supplies type mark and keynote, each only
                        // while still empty.
                        if (this.Element is Opening)
                        {
                            Opening opn = (Opening)this.Element;
                            if (opn.Host != null)
                            {
                                HostID = opn.Host.Id.IntegerValue.ToString();
                                HostElement = opn.Host;
                                HostCategory = opn.Host.Category.Name;
                                string Fam = string.Empty;
                                Space space = null;
                                GetFamilyAndTypeInfo(opn.Host, ref HostFamily, ref HostType, ref Fam, ref space);
                                try
                                {
                                    if (string.IsNullOrEmpty(HostMark))
                                    {
                                        var p = opn.Host.get_Parameter(BuiltInParameter.DOOR_NUMBER);
                                        if (p != null) HostMark = p.AsString();
                                    }

                                }
                                catch { }

                                try
                                {
                                    if (string.IsNullOrEmpty(HostTypeMark))
                                    {
                                        var b_hostType = GetObjectTypeAsElement(opn.Host);
                                        if (b_hostType != null)
                                        {
                                            var p = b_hostType.get_Parameter(BuiltInParameter.ALL_MODEL_TYPE_MARK);
                                            if (p != null) HostTypeMark = p.AsString();
                                        }
                                    }
                                }
                                catch { }

                                try
                                {
                                    if (string.IsNullOrEmpty(HostTypeKeyNote))
                                    {

                                        var hostType = GetObjectTypeAsElement(opn.Host);
                                        if (hostType != null)
                                        {
                                            var p = hostType.get_Parameter(BuiltInParameter.KEYNOTE_PARAM);
                                            if (p != null) HostTypeKeyNote = p.AsString();
                                        }
                                    }

                                }
                                catch { }

                                try
                                {
                                    if (string.IsNullOrEmpty(HostComments))
                                        if (opn.Host != null)
                                        {
                                            var p = opn.Host.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
                                            if (p != null) HostComments = p.AsString();
                                        }

                                }
                                catch { }
                            }

                        }
                        // A divided surface uses its Host in the same way; HostID is the host's
                        // integer id as text.
                        if (this.Element is DividedSurface)
                        {
                            DividedSurface div = (DividedSurface)this.Element;
                            if (div.Host != null)
                            {
                                HostID = div.Host.Id.IntegerValue.ToString();
                                HostElement = div.Host;
                                HostCategory = div.Host.Category.Name;
                                string Fam = string.Empty;
                                Space space = null;
                                GetFamilyAndTypeInfo(div.Host, ref HostFamily, ref HostType, ref Fam, ref space);
                                try
                                {
                                    if (string.IsNullOrEmpty(HostMark))
                                    {
                                        var p = div.Host.get_Parameter(BuiltInParameter.DOOR_NUMBER);
                                        if (p != null) HostMark = p.AsString();
                                    }

                                }
                                catch { }

                                try
                                {
                                    if (string.IsNullOrEmpty(HostTypeMark))
                                    {
                                        var b_hostType = GetObjectTypeAsElement(div.Host);
                                        if (b_hostType != null)
                                        {
                                            var p = b_hostType.get_Parameter(BuiltInParameter.ALL_MODEL_TYPE_MARK);
                                            if (p != null) HostTypeMark = p.AsString();
                                        }
                                    }
                                }
                                catch { }

                                try
                                {
                                    if (string.IsNullOrEmpty(HostTypeKeyNote))
                                    {

                                        var hostType = GetObjectTypeAsElement(div.Host);
                                        if (hostType != null)
                                        {
                                            var p = hostType.get_Parameter(BuiltInParameter.KEYNOTE_PARAM);
                                            if (p != null) HostTypeKeyNote = p.AsString();
                                        }
                                    }

                                }
                                catch { }

                                try
                                {
                                    if (string.IsNullOrEmpty(HostComments))
                                        if (div.Host != null)
                                        {
                                            var p = div.Host.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
                                            if (p != null) HostComments = p.AsString();
                                        }

                                }
                                catch { }
                            }

                        }
                        // Rebar is treated like the other hosted kinds: its Host becomes
                        // HostElement and the same four host values are read, each only if still
                        // empty.
                        if (this.Element is Rebar)
                        {
                            Rebar rebar = (Rebar)this.Element;
                            if (rebar.Host != null)
                            {
                                HostID = rebar.Host.Id.IntegerValue.ToString();
                                HostElement = rebar.Host;
                                HostCategory = rebar.Host.Category.Name;
                                string Fam = string.Empty;
                                Space space = null;
                                GetFamilyAndTypeInfo(rebar.Host, ref HostFamily, ref HostType, ref Fam, ref space);
                                try
                                {
                                    if (string.IsNullOrEmpty(HostMark))
                                    {
                                        var p = rebar.Host.get_Parameter(BuiltInParameter.DOOR_NUMBER);
                                        if (p != null) HostMark = p.AsString();
                                    }

                                }
                                catch { }

                                try
                                {
                                    if (string.IsNullOrEmpty(HostTypeMark))
                                    {
                                        var b_hostType = GetObjectTypeAsElement(rebar.Host);
                                        if (b_hostType != null)
                                        {
                                            var p = b_hostType.get_Parameter(BuiltInParameter.ALL_MODEL_TYPE_MARK);
                                            if (p != null) HostTypeMark = p.AsString();
                                        }
                                    }

                                }
                                catch { }

                                try
                                {
                                    if (string.IsNullOrEmpty(HostTypeKeyNote))
                                    {

                                        var hostType = GetObjectTypeAsElement(rebar.Host);
                                        if (hostType != null)
                                        {
                                            var p = hostType.get_Parameter(BuiltInParameter.KEYNOTE_PARAM);
                                            if (p != null) HostTypeKeyNote = p.AsString();
                                        }
                                    }
                                }
                                catch { }

                                try
                                {
                                    if (string.IsNullOrEmpty(HostComments))
                                        if (rebar.Host != null)
                                        {
                                            var p = rebar.Host.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
                                            if (p != null) HostComments = p.AsString();
                                        }

                                }
                                catch { }

                            }

                        }
                        // A detail curve has no physical host, so the view that owns it stands in.
                        // HostMark and HostTypeMark both become the view name, overwriting earlier
                        // values unconditionally, while comments are read only if empty.
                        if (this.Element is DetailCurve)
                        {
                            try
                            {
                                DetailCurve div = (DetailCurve)this.Element;
                                var v = GetElement(Element.Document, div.OwnerViewId) as Autodesk.Revit.DB.View;

                                if (v != null)
                                {
                                    HostID = v.Id.IntegerValue.ToString();
                                    HostElement = v;
                                    HostCategory = v.Category.Name;
                                    string Fam = string.Empty;
                                    Space space = null;
                                    GetFamilyAndTypeInfo(v, ref HostFamily, ref HostType, ref Fam, ref space);
                                    HostMark = v.Name;
                                    HostTypeMark = v.Name;
                                    if (string.IsNullOrEmpty(HostComments))
                                    {
                                        try
                                        {
                                            HostComments = GetParameterValueString(v, BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
                                        }
                                        catch { }
                                    }
                                }

                            }
                            catch { }
                        }
                        // A model curve uses its level as host. When called from Init, LevelObject
                        // is still null because level resolution runs after SetHostData, so
                        // GetLevel resolves it here. HostMark and HostTypeMark become the level
                        // name.
                        if (this.Element is ModelCurve)
                        {
                            try
                            {
                                var lvl = LevelObject;
                                if (lvl == null)
                                {
                                    lvl = GetLevel(Element);
                                }
                                if (lvl != null)
                                {
                                    HostID = lvl.Id.IntegerValue.ToString();
                                    HostElement = lvl;
                                    HostCategory = lvl.Category.Name;
                                    string Fam = string.Empty;
                                    Space space = null;
                                    GetFamilyAndTypeInfo(lvl, ref HostFamily, ref HostType, ref Fam, ref space);
                                    HostMark = lvl.Name;
                                    HostTypeMark = lvl.Name;
                                    if (string.IsNullOrEmpty(HostComments))
                                    {
                                        try
                                        {
                                            HostComments = GetParameterValueString(lvl, BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
                                        }
                                        catch { }
                                    }

                                }

                            }
                            catch { }
                        }

                        // For insulation or lining, the host is the MEP curve it covers, fetched
                        // by GetMepCurveElement. HostID comes from HostElementId, so it equals the
                        // curve's id. A host that is not an MEPCurve leaves this block without
                        // effect.
                        if (this.Element is Autodesk.Revit.DB.InsulationLiningBase)
                        {
                            try
                            {
                                Autodesk.Revit.DB.InsulationLiningBase div = (Autodesk.Revit.DB.InsulationLiningBase)this.Element;
                                if (div != null)
                                {
                                    if (div.HostElementId != null)
                                    {
                                        var pipe = GetMepCurveElement(div);

                                        if (pipe != null)
                                        {
                                            HostID = div.HostElementId.IntegerValue.ToString();
                                            HostElement = pipe;
                                            HostCategory = pipe.Category.Name;
                                            string Fam = string.Empty;
                                            Space space = null;
                                            GetFamilyAndTypeInfo(pipe, ref HostFamily, ref HostType, ref Fam, ref space);
                                            try
                                            {
                                                if (string.IsNullOrEmpty(HostMark))
                                                {
                                                    var p = pipe.get_Parameter(BuiltInParameter.DOOR_NUMBER);
                                                    if (p != null) HostMark = p.AsString();
                                                }

                                            }
                                            catch { }

                                            try
                                            {
                                                if (string.IsNullOrEmpty(HostTypeMark))
                                                {
                                                    var b_hostType = GetObjectTypeAsElement(pipe);
                                                    if (b_hostType != null)
                                                    {
                                                        var p = b_hostType.get_Parameter(BuiltInParameter.ALL_MODEL_TYPE_MARK);
                                                        if (p != null) HostTypeMark = p.AsString();
                                                    }
                                                }

                                            }
                                            catch { }

                                            try
                                            {
                                                if (string.IsNullOrEmpty(HostTypeKeyNote))
                                                {

                                                    var hostType = GetObjectTypeAsElement(pipe);
                                                    if (hostType != null)
                                                    {
                                                        var p = hostType.get_Parameter(BuiltInParameter.KEYNOTE_PARAM);
                                                        if (p != null) HostTypeKeyNote = p.AsString();
                                                    }
                                                }
                                            }
                                            catch { }

                                            try
                                            {
                                                if (string.IsNullOrEmpty(HostComments))
                                                    if (pipe != null)
                                                    {
                                                        var p = pipe.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
                                                        if (p != null) HostComments = p.AsString();
                                                    }
                                            }
                                            catch { }

                                        }

                                    }
                                }
                            }
                            catch { }
                        }

                        // Rooms, spaces and areas use their level as host. _levelObject is filled
                        // here when still null, though Init's later level step recomputes it
                        // anyway.
                        if (this.Element is SpatialElement)
                        {
                            if (LevelObject == null) _levelObject = GetLevel(Element);
                            if (LevelObject != null)
                            {
                                try
                                {
                                    // A full ElementInfoCS is built for the level only to read its
                                    // _Element, which is the level itself; this also runs Init,
                                    // including SetHostData, on the level.
                                    var lvlEl = new ElementInfoCS(LevelObject, true);
                                    if (lvlEl != null)
                                    {
                                        HostID = lvlEl._Element.Id.IntegerValue.ToString();
                                        HostElement = lvlEl._Element;
                                        HostCategory = lvlEl._Element.Category.Name;
                                        string Fam = string.Empty;
                                        Space space = null;
                                        GetFamilyAndTypeInfo(lvlEl._Element, ref HostFamily, ref HostType, ref Fam, ref space);
                                        try
                                        {
                                            if (string.IsNullOrEmpty(HostMark))
                                            {
                                                var p = lvlEl._Element.get_Parameter(BuiltInParameter.DOOR_NUMBER);
                                                if (p != null) HostMark = p.AsString();
                                            }

                                        }
                                        catch { }

                                        try
                                        {
                                            if (string.IsNullOrEmpty(HostTypeMark))
                                            {
                                                var b_hostType = GetObjectTypeAsElement(lvlEl._Element);
                                                if (b_hostType != null)
                                                {
                                                    var p = b_hostType.get_Parameter(BuiltInParameter.ALL_MODEL_TYPE_MARK);
                                                    if (p != null) HostTypeMark = p.AsString();
                                                }
                                            }


                                        }
                                        catch { }

                                        try
                                        {
                                            if (string.IsNullOrEmpty(HostTypeKeyNote))
                                            {
                                                var hostType = GetObjectTypeAsElement(lvlEl._Element);
                                                if (hostType != null)
                                                {
                                                    var p = hostType.get_Parameter(BuiltInParameter.KEYNOTE_PARAM);
                                                    if (p != null) HostTypeKeyNote = p.AsString();
                                                }
                                            }
                                        }
                                        catch { }

                                        try
                                        {
                                            if (string.IsNullOrEmpty(HostComments))
                                                if (lvlEl._Element != null)
                                                {
                                                    var p = lvlEl._Element.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
                                                    if (p != null) HostComments = p.AsString();
                                                }
                                        }
                                        catch { }
                                    }
                                }
                                catch { }
                            }
                        }
                    }
                    catch (Exception) { }
                }

                // Last resort for the names: the element's own ALL_MODEL_FAMILY_AND_TYPE text is
                // split on the colon, e.g. "Basic Wall : Generic - 200mm" gives HostFamily "Basic
                // Wall" and HostType "Generic - 200mm". Text with no colon or with more than one
                // is ignored.
                if (this.HostFamily == null && this.HostType == null)
                {
                    try
                    {
                        param = this.Element.get_Parameter(BuiltInParameter.ALL_MODEL_FAMILY_AND_TYPE);
                        if (param != null)
                        {
                            string Fam = param.AsString();
                            var arr = Fam.Split(':');
                            if (arr.Length == 2)
                            {
                                this.HostFamily = arr[0].Trim();
                                this.HostType = arr[1].Trim();
                            }
                        }
                    }
                    catch (Exception) { }
                }

                // If there is still no host element, a parameter named by HostID_ParameterName is
                // read as an integer. Zero or negative values are ignored, and HostID is recorded
                // even when no element with that id exists in the document.
                if (HostElement == null)
                {
                    param = Element.get_Parameter(HostID_ParameterName);
                    if (param != null)
                    {
                        int hostId = param.AsInteger();
                        if (hostId > 0)
                        {
                            HostID = hostId.ToString();
                            Element host = GetElement(Element.Document, hostId);
                            if (host != null)
                            {
                                HostElement = host;
                            }
                        }
                    }
                }
            }
            catch
            { }
        }
        #endregion

        #region Deep Copy Method

        /// <summary>
        /// Create a shallow copy of the members
        /// </summary>
        /// <returns></returns>       
        public object Clone()
        {
            // MemberwiseClone copies field values only: the copy shares the same Element, Room,
            // Space, Level, host element, childs list and AdditionalProperties objects, so
            // changing those objects through one instance shows in the other.
            return this.MemberwiseClone();

        }
        #endregion

        #region DeleteElements
        /// <summary>
        /// Collects the ids of the non-null elements and deletes them in one Document.Delete call,
        /// which Revit allows only inside an open transaction. An empty list makes DeleteElement
        /// return without deleting, and any exception is logged, not rethrown.
        /// </summary>
        public static void DeleteElements(List<Autodesk.Revit.DB.FamilyInstance> elements, Document doc)
        {
            List<ElementId> ids = new List<ElementId>();
            foreach (Element elem in elements)
            {
                if (elem != null)
                {
                    ids.Add(elem.Id);
                }
            }
            try
            {
                DeleteElement(doc, ids);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" DeleteElements(List<Autodesk.Revit.DB.FamilyInstance> elements, Autodesk.Revit.DB.Document doc)  ", ex);
            }
        }
        #endregion

        #region AddOrRefreshAdditionalProperty

        /// <summary>
        /// store AdditionalObject (Key/Value pair) into ElementInfo
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void AddOrRefreshAdditionalProperty(string key, object value)
        {
            try
            {
                // AdditionalProperties is created on first use, so it stays null until a property
                // is added.
                if (AdditionalProperties == null) AdditionalProperties = new AdditionalObjects();
                AdditionalProperties.AddOrRefreshItem(key, value);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
        }
        #endregion

        #region GetFamilyAndTypeName
        /// <summary>
        /// Returns FamilyAndType name
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static string GetFamilyAndTypeName(Element element)
        {
            // Only the combined family-and-type text is returned; the family, type and space
            // outputs are discarded. The result is an empty string when nothing is found or the
            // lookup throws.
            string name = string.Empty;
            string c = string.Empty;
            string d = string.Empty;
            Space sp = null;
            try
            {
                GetFamilyAndTypeInfo(element, ref c, ref d, ref name, ref sp);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetFamilyAndTypeName(Autodesk.Revit.DB.Element element)  ", ex);
            }
            return name;
        }
        #endregion

        /// <summary>
        /// Same as the FamilyInstance overload but for any element type; null entries are skipped
        /// and a failure is only logged.
        /// </summary>
        public static void DeleteElements(List<Element> elements, Document doc)
        {
            List<ElementId> ids = new List<ElementId>();
            foreach (Element elem in elements)
            {
                if (elem != null)
                {
                    ids.Add(elem.Id);
                }
            }
            try
            {
                DeleteElement(doc, ids);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" DeleteElements(List<Autodesk.Revit.DB.Element> elements, Autodesk.Revit.DB.Document doc)  ", ex);
            }
        }

        /// <summary>
        /// Checks whether the element belongs to another document than the project document
        /// </summary>
        public static bool IsElementLinked(Element element, UIDocument uiDocument)
        {
            // Returns false when uiDocument is null or the check throws.
            try
            {
                return IsElementLinked(element, uiDocument.Document);
            }
            catch { }
            return false;
        }

        public static bool IsElementLinked(Element element, Document projectDocument)
        {
            try
            {
                // Linked means the element's document path differs from the project document's
                // path. Two unsaved documents both have an empty path and so count as not linked.
                // A null element returns false.
                if (element != null && element.Document != null && element.Document.PathName != projectDocument.PathName)
                {
                    return true;
                }
            }
            catch { }
            return false;
        }

        #region GetPartType

        /// <summary>
        /// A null symbol or family makes the inner call fail and yields PartType.Undefined.
        /// </summary>
        public static PartType GetPartType(FamilySymbol familySymbol)
        {
            try
            {
                return GetPartType(familySymbol.Family);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return PartType.Undefined;
        }
        /// <summary>
        /// Get Part Type (PartType.MultipleUse etc..)
        /// </summary>
        /// <param name="family"></param>
        /// <returns></returns>
        public static PartType GetPartType(Family family)
        {
            // GetParameterValueAsInteger returns -1 when the family lacks FAMILY_CONTENT_PART_TYPE
            // or its value cannot be unboxed as int, which maps to PartType.Undefined; any
            // non-negative integer is cast straight to PartType.
            PartType partType = PartType.Undefined;
            try
            {
                int val = GetParameterValueAsInteger(family, BuiltInParameter.FAMILY_CONTENT_PART_TYPE, -1);
                if (val >= 0) partType = (PartType)val;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetFamilyHostingBehavior(Autodesk.Revit.DB.Family family)  ", ex);
            }
            return partType;
        }

        #endregion

        #region InitalizeFieldsByGroups
        /// <summary>
        /// Can initailize only part of this needed
        /// </summary>
        /// <param name="element"></param>
        /// <param name="linkedDocuments"></param>
        /// <param name="initFull"></param>
        /// <param name="agregatedFieldGroup"></param>    
        public void InitalizeFieldsByGroups(Element element, List<Document> linkedDocuments, bool initFull, ElementFieldGroups agregatedFieldGroup)
        {
            // Runs the chosen groups in a fixed order: Common, Mechanical, Architectural, Cost
            // (the BID fields), Host, Assembly. Order matters: Common calls SetHostData when no
            // level is found, and the Host group then does nothing because HostElement is already
            // set. Example: Common | Host is 9, so both tests pass and every other group is
            // skipped.
            if (element != null)
            {
                this._Element = element;
                Id = element.Id.IntegerValue;
                if ((agregatedFieldGroup & ElementFieldGroups.Common) == ElementFieldGroups.Common) InitalizeCommonFields();
                if ((agregatedFieldGroup & ElementFieldGroups.Mechanical) == ElementFieldGroups.Mechanical) InitializeMechanicalFields();
                if ((agregatedFieldGroup & ElementFieldGroups.Architectural) == ElementFieldGroups.Architectural) InitializeArchitecturalFields(linkedDocuments);
                if ((agregatedFieldGroup & ElementFieldGroups.Cost) == ElementFieldGroups.Cost) InitializeBIDFields();
                if ((agregatedFieldGroup & ElementFieldGroups.Host) == ElementFieldGroups.Host) InitializeHostFields();
                if ((agregatedFieldGroup & ElementFieldGroups.Assembly) == ElementFieldGroups.Assembly) InitializeAssemblyFields();

                // The assembly level step runs whatever flags are passed, and it overwrites any
                // Level set by the Common group.
                if (element is AssemblyInstance)
                {
                    AssemblyInstance assemblyInstance = element as AssemblyInstance;
                    ICollection<ElementId> memeberElementIds = new List<ElementId>();
                    memeberElementIds = assemblyInstance.GetMemberIds();
                    ElementId categoryId = assemblyInstance.NamingCategoryId;
                    Category categoryForLevelParameter = element.Document.Settings.Categories.get_Item(((BuiltInCategory)categoryId.IntegerValue));
                    foreach (ElementId memeberElementId in memeberElementIds)
                    {
                        Element memberElement = GetElement(element.Document, memeberElementId);
                        if (memberElement != null && memberElement.Category != null && memberElement.Category.Id.IntegerValue == categoryForLevelParameter.Id.IntegerValue)
                        {
                            ElementInfoCS memberElementInfo = new ElementInfoCS(memberElement, false);
                            Level = memberElementInfo.GetLevelName(memberElement);
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Finds assembly instances by name: it reads this element's ASSEMBLY_NAME and scans every
        /// assembly in the element's document for one whose Name equals it. Each match overwrites
        /// the fields, so with duplicate names the last match in collector order wins. A missing
        /// parameter leaves all assembly fields null, and any exception is swallowed.
        /// </summary>
        private void InitializeAssemblyFields()
        {
            Parameter p = _Element.get_Parameter(BuiltInParameter.ASSEMBLY_NAME);
            if (p != null)
            {
                try
                {
                    string strTitle = p.AsString();
                    FilteredElementCollector collector = new FilteredElementCollector(_Element.Document);
                    // Every non-type assembly in the document is scanned, so the cost grows with
                    // the number of assemblies.
                    IList<Element> allAssemblys = collector.OfCategory(BuiltInCategory.OST_Assemblies).WhereElementIsNotElementType().ToElements();
                    FilteredElementCollector collection2 = new FilteredElementCollector(_Element.Document);
                    IEnumerable<Element> assemblyInstances = collector.OfClass(typeof(AssemblyInstance)).ToElements();
                    foreach (var item in allAssemblys)
                    {
                        if (item.Name == strTitle && item is AssemblyInstance)
                        {
                            var assemblyInstance = item as AssemblyInstance;
                            // Category, id, type name and mark are set only when the naming
                            // category id exists, while the family name is read from the
                            // instance's type regardless; AssemblyID is the id's text.
                            ElementId categoryId = assemblyInstance.NamingCategoryId;
                            if (categoryId != null)
                            {
                                Category categoryForLevelParameter = _Element.Document.Settings.Categories.get_Item(((BuiltInCategory)categoryId.IntegerValue));
                                AssemblyCategory = categoryForLevelParameter.Name;
                                AssemblyID = assemblyInstance.Id.ToString();
                                AssemblyType = assemblyInstance.AssemblyTypeName;
                                var v_p = GetParameterValue(assemblyInstance, BuiltInParameter.DOOR_NUMBER);
                                if (v_p != null) AssemblyMark = Convert.ToString(v_p);
                            }
                            Parameter param = assemblyInstance.get_Parameter(BuiltInParameter.ELEM_TYPE_PARAM);
                            if (param != null)
                            {
                                Parameter p1 = null;
                                ElementId id = param.AsElementId();
                                Element type = GetElement(assemblyInstance.Document, id);
                                if (type != null)
                                {
                                    p1 = type.get_Parameter(BuiltInParameter.SYMBOL_FAMILY_NAME_PARAM);
                                    if (p1 != null)
                                    {
                                        AssemblyFamily = p1.AsString();
                                    }
                                }
                            }
                        }
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Rebuilds childs from scratch for host objects. FindInserts with all four flags true
        /// includes rectangular openings, shadows, embedded walls and shared embedded inserts. For
        /// other elements childs is left as it was.
        /// </summary>
        private void InitializeHostChild()
        {
            if (_Element is HostObject)
            {
                childs = new List<ElementInfo.Child>();
                HostObject host = _Element as HostObject;
                IList<ElementId> currentInsertsIds = new List<ElementId>();
                currentInsertsIds = host.FindInserts(true, true, true, true);
                foreach (ElementId id in currentInsertsIds)
                {
                    Element insertElement = GetElement(host.Document, id);
                    if (insertElement != null)
                    {
                        SetChildData(insertElement);
                    }
                }
            }
        }

        /// <summary>
        /// Each insert gets a full Init, so this costs one complete element scan per insert. An
        /// element that is not a HostObject yields an empty list.
        /// </summary>
        public List<ElementInfoCS> GetInsertsAsElementInfo()
        {
            List<ElementInfoCS> ElementInfoCS = new List<ElementInfoCS>();
            if (_Element is HostObject)
            {
                HostObject host = _Element as HostObject;
                IList<ElementId> currentInsertsIds = new List<ElementId>();
                currentInsertsIds = host.FindInserts(true, true, true, true);
                foreach (ElementId id in currentInsertsIds)
                {
                    Element insertElement = GetElement(host.Document, id);
                    if (insertElement != null)
                    {
                        ElementInfoCS ei = new ElementInfoCS(insertElement, true);
                        ElementInfoCS.Add(ei);
                    }
                }
            }
            return ElementInfoCS;
        }

        /// <summary>
        /// Get Inserts collection (insert elements in host) for ModelLine, ModelCurve, DetailCurve, Walls, Floors, Ceiligs, Roofs.
        /// </summary>
        /// <returns></returns>
        public List<Element> GetInserts()
        {
            // Returns the raw insert elements of _Element without building info objects; ids that
            // no longer resolve are skipped.
            List<Element> ElementInfoCS = new List<Element>();
            if (_Element is HostObject)
            {
                HostObject host = _Element as HostObject;
                IList<ElementId> currentInsertsIds = new List<ElementId>();
                currentInsertsIds = host.FindInserts(true, true, true, true);
                foreach (ElementId id in currentInsertsIds)
                {
                    Element insertElement = GetElement(host.Document, id);
                    if (insertElement != null)
                    {
                        ElementInfoCS.Add(insertElement);
                    }
                }
            }
            return ElementInfoCS;
        }

        /// <summary>
        /// Get Inserts collection (insert elements in host) for ModelLine, ModelCurve, DetailCurve, Walls, Floors, Ceiligs, Roofs.
        /// </summary>
        /// <returns></returns>
        public static List<Element> GetInserts(Element hostElement)
        {
            // Static form of GetInserts for any element; elements that are not HostObjects give an
            // empty list.
            List<Element> ElementInfoCS = new List<Element>();
            if (hostElement is HostObject)
            {
                HostObject host = hostElement as HostObject;
                IList<ElementId> currentInsertsIds = new List<ElementId>();
                currentInsertsIds = host.FindInserts(true, true, true, true);
                foreach (ElementId id in currentInsertsIds)
                {
                    Element insertElement = GetElement(host.Document, id);
                    if (insertElement != null)
                    {
                        ElementInfoCS.Add(insertElement);
                    }
                }
            }
            return ElementInfoCS;
        }

        /// <summary>
        /// Set Child data
        /// </summary>
        /// <param name="child"></param>
        private void SetChildData(Element child)
        {
            // Adds one Child to childs with category, id, family, type and mark. childs must
            // already exist, which InitializeHostChild ensures before calling it.
            ElementInfo.Child childInfo = new ElementInfo.Child();
            if (child.Category != null) childInfo.ChildCategory = child.Category.Name;
            childInfo.ChildID = child.Id.IntegerValue;
            string a = string.Empty;
            Space space = null;
            GetFamilyAndTypeInfo(child, ref childInfo.ChildFamily, ref childInfo.ChildType, ref a, ref space);
            object v_ = GetParameterValue(child, BuiltInParameter.DOOR_NUMBER);
            if (v_ != null) childInfo.ChildMark = Convert.ToString(v_);
            childs.Add(childInfo);
        }
        #region InitializeGroups
        /// <summary>
        /// Init all specified field group
        /// </summary>
        /// <param name="linkedDocuments"></param>
        /// <param name="agregatedFieldGroup"></param>
        public void InitializeGroups(List<Document> linkedDocuments, ElementFieldGroups agregatedFieldGroup)
        {
            {
                // Same group dispatch as InitalizeFieldsByGroups, but on the element already
                // stored in _Element and without the Assembly group or the assembly level step.
                // The order Common, Mechanical, Architectural, Cost, Host still decides which
                // group writes shared fields last.
                if ((agregatedFieldGroup & ElementFieldGroups.Common) == ElementFieldGroups.Common) InitalizeCommonFields();
                if ((agregatedFieldGroup & ElementFieldGroups.Mechanical) == ElementFieldGroups.Mechanical) InitializeMechanicalFields();
                if ((agregatedFieldGroup & ElementFieldGroups.Architectural) == ElementFieldGroups.Architectural) InitializeArchitecturalFields(linkedDocuments);
                if ((agregatedFieldGroup & ElementFieldGroups.Cost) == ElementFieldGroups.Cost) InitializeBIDFields();
                if ((agregatedFieldGroup & ElementFieldGroups.Host) == ElementFieldGroups.Host) InitializeHostFields();
            }
        }
        #endregion

        #region InitializeBIDFields
        public void InitializeBIDFields()
        {
            // Reads the two BID parameters by name from the element instance only; a missing
            // parameter or null value leaves the field unchanged.
            var recordValue = GetParameterValue(_Element, BID_Phase_ParameterName);
            if (recordValue != null) BID_Phase = Convert.ToString(recordValue);
            recordValue = GetParameterValue(_Element, BID_Keynote_ParameterName);
            if (recordValue != null) BID_Keynote = Convert.ToString(recordValue);
        }
        #endregion

        #region InitializeEnergyFields
        public void InitializeEnergyFields()
        {
            // Only Functionality is set; see GetExternalValue for how the value is chosen.
            Element element = _Element;
            Functionality = GetExternalValue(element);
        }
        #endregion

        #region InitializeArchitecturalFields
        /// <summary>
        /// Fills Room, Department, the room name and number, and _space. The room comes from
        /// GetRoom with linked documents; the space candidate comes from the element itself,
        /// FamilyInstance.Space, an Area's location point, or finally GetSpace without linked
        /// information.
        /// </summary>
        public void InitializeArchitecturalFields(List<Document> linkedDocuments)
        {
            Element element = _Element;
            Parameter param = null;
            this._room = GetRoom(element, linkedDocuments);
            Space _st_space = null;
            if (element is Autodesk.Revit.DB.Mechanical.Space) _st_space = element as Autodesk.Revit.DB.Mechanical.Space;
            if (element is Autodesk.Revit.DB.FamilyInstance)
            {
                Autodesk.Revit.DB.FamilyInstance fi = (Autodesk.Revit.DB.FamilyInstance)element;
                try
                {
                    // Any exception from FamilyInstance.Space is ignored and the candidate stays
                    // as it was.
                    if (fi.Space != null) _st_space = fi.Space;
                }
                catch (Exception) { }
            }

            if (element is Area && element.Location is LocationPoint)
            {
                if (element.PhaseCreated != null) _st_space = element.Document.GetSpaceAtPoint(((LocationPoint)element.Location).Point, element.PhaseCreated);
                else _st_space = element.Document.GetSpaceAtPoint(((LocationPoint)element.Location).Point);
            }

            // Without a room, the space's own Room is used, or else only its associated room
            // number and name parameters.
            if (Room == null && _st_space != null)
            {
                if (_st_space.Room != null)
                {
                    this._room = _st_space.Room;
                }
                else
                {
                    Parameter p_roomNumber = _st_space.get_Parameter(BuiltInParameter.SPACE_ASSOC_ROOM_NUMBER);
                    if (p_roomNumber != null) this.RoomNumber = p_roomNumber.AsString();
                    Parameter p_roomName = _st_space.get_Parameter(BuiltInParameter.SPACE_ASSOC_ROOM_NAME);
                    if (p_roomName != null) this.RoomName = p_roomName.AsString();
                }
            }

            if (Room != null)
            {
                param = Room.get_Parameter(BuiltInParameter.ROOM_DEPARTMENT);
                if (param != null) Department = param.AsString();
                param = Room.get_Parameter(BuiltInParameter.ROOM_NAME);
                if (param != null) RoomName = param.AsString();
                param = Room.get_Parameter(BuiltInParameter.ROOM_NUMBER);
                if (param != null) RoomNumber = param.AsString();
            }

            // GetSpace runs only after the room step, so a space found here is kept but cannot
            // feed the room fallback above.
            try
            {
                if (_st_space == null) _st_space = GetSpace(element);
            }
            catch { }

            // Unlike the mechanical group, this group stores the space object but writes SpaceName
            // and SpaceNumber only through SetSpaceByRoom.
            if (_st_space != null) this._space = _st_space;

            // Windows re-derive the space from the room's point, as in Init.
            if (Room != null && element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows) SetSpaceByRoom();

            if (_st_space == null & Room != null)
            {
                SetSpaceByRoom();
            }
        }
        #endregion

        #region InitializeMechanicalFields
        /// <summary>
        /// Fills the space, space number and name, zone, system name and system type. The space
        /// candidate order is: the element itself if it is a Space, FamilyInstance.Space, an Area's
        /// point lookup (which replaces earlier candidates), then GetSpace.
        /// </summary>
        public void InitializeMechanicalFields()
        {
            Element element = _Element;
            Space space = null;
            Parameter param = null;
            if (element is Autodesk.Revit.DB.Mechanical.Space) space = element as Autodesk.Revit.DB.Mechanical.Space;
            if (element is Autodesk.Revit.DB.FamilyInstance)
            {
                Autodesk.Revit.DB.FamilyInstance fi = (Autodesk.Revit.DB.FamilyInstance)element;
                try
                {
                    if (fi.Space != null) space = fi.Space;
                }
                catch (Exception) { }
            }

            if (element is Area && element.Location is LocationPoint)
            {
                if (element.PhaseCreated != null) space = element.Document.GetSpaceAtPoint(((LocationPoint)element.Location).Point, element.PhaseCreated);
                else space = element.Document.GetSpaceAtPoint(((LocationPoint)element.Location).Point);
            }

            try
            {
                if (space == null) space = GetSpace(element);
            }
            catch { }

            if (space != null) this._space = space;

            if (space != null)
            {

                SpaceNumber = space.Number;
                param = space.get_Parameter(BuiltInParameter.ROOM_NAME);
                if (param != null) SpaceName = param.AsString();
                param = space.get_Parameter(BuiltInParameter.ZONE_NAME);
                if (param != null) ZoneName = param.AsString();
            }
            else
            {
                // A Zone with no space supplies its own name as ZoneName.
                if (element is Zone) ZoneName = element.Name;
            }

            var recordValue = GetParameterValue(_Element, BuiltInParameter.RBS_SYSTEM_NAME_PARAM);
            if (recordValue != null) SystemName = Convert.ToString(recordValue);

            // Only the duct system type parameter is read here, so elements without it get no
            // SystemType from this group; GetSystemTypeName also tries the piping and opening
            // system type parameters.
            var recordvalueType = GetParameterValue(_Element, BuiltInParameter.RBS_DUCT_SYSTEM_TYPE_PARAM);

            if (recordvalueType != null && recordvalueType is ElementId)
            {
                ElementId typeElementId = recordvalueType as ElementId;
                Element typeObject = GetElement(_Element.Document, typeElementId);
                if (typeObject != null) SystemType = typeObject.Name;
            }
        }
        #endregion

        #region InitializeHostFields
        /// <summary>
        /// Does nothing when HostElement is already set, for example after InitalizeCommonFields
        /// resolved the level through the host. Otherwise it runs SetHostData and then reads mark,
        /// type mark, keynote and comments from the host found.
        /// </summary>
        public void InitializeHostFields()
        {
            if (HostElement == null)
            {
                SetHostData();
                if (HostElement != null)
                {
                    var recordValue = GetParameterValue(HostElement, BuiltInParameter.DOOR_NUMBER);
                    if (recordValue != null) HostMark = Convert.ToString(recordValue);

                    Element hostType = GetObjectTypeAsElement(HostElement);
                    if (hostType != null)
                    {
                        recordValue = GetParameterValue(hostType, BuiltInParameter.ALL_MODEL_TYPE_MARK);
                        if (recordValue != null) HostTypeMark = Convert.ToString(recordValue);

                        recordValue = GetParameterValue(hostType, BuiltInParameter.KEYNOTE_PARAM);
                        if (recordValue != null) HostTypeKeyNote = Convert.ToString(recordValue);

                        try
                        {
                            recordValue = GetParameterValue(HostElement, BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
                            if (recordValue != null) HostComments = Convert.ToString(recordValue);
                        }
                        catch { }
                    }
                }
            }
        }
        #endregion

        #region InitalizeCommonFields
        /// <summary>
        /// Sets identity, phase, category, family and type names, type mark, level and mark.
        /// SetHostData runs here only when the element has no level of its own, so HostElement may
        /// already be set when the Host group runs afterwards.
        /// </summary>
        public void InitalizeCommonFields()
        {
            Element element = _Element;
            Id = element.Id.IntegerValue;
            Document = System.IO.Path.GetFileName(element.Document.PathName);

            SetFullId();
            if (element.PhaseCreated != null) Phase = element.PhaseCreated.Name;

            if (element.Category != null) Category = element.Category.Name;

            Space space = null;

            // The space output is discarded; this group does not set the space.
            GetFamilyAndTypeInfo(element, ref Family, ref Type, ref FamilyTypeName, ref space);
            TypeMark = GetTypeMarkInfo(element);

            // Unlike Init, _levelObject is not filled here, because the instance GetLevelName uses
            // a local level.
            Level = GetLevelName(_Element);
            if (Level == null)
            {
                SetHostData();
                if (HostElement != null)
                {
                    Level = GetLevelName(HostElement);
                }
            }
            if (string.IsNullOrEmpty(FamilyTypeName))
            {
                FamilyTypeName = Category;
            }
            else
            {
                FamilyTypeName = Category + " : " + FamilyTypeName;
            }


            var recordValue = GetParameterValue(_Element, BuiltInParameter.DOOR_NUMBER);
            if (recordValue != null) Mark = Convert.ToString(recordValue);

        }
        #endregion

        /// <summary>
        /// Extract level as Level element or Name of level as string.
        /// </summary>
        /// <param name="element"></param>
        /// <param name="level"></param>
        /// <param name="levelName"></param>
        public static void GetLevelAndLevelName(
          Element element,
          ref Level level,
          ref string levelName)
        {
            // Tries sources in a fixed order and stops at the first hit: Element.Level,
            // FAMILY_LEVEL_PARAM, RBS_START_LEVEL_PARAM, the room's level,
            // INSTANCE_REFERENCE_LEVEL_PARAM, then the text of FAMILY_BASE_LEVEL_PARAM or
            // LEVEL_PARAM, then WALL_HEIGHT_TYPE, and finally the element itself if it is a level.
            // Both outputs are reset first, so stale values never survive; usually only one is
            // set, and a Level element sets both.
            level = null;
            levelName = null;
            if (element.Level != null)
            {
                level = element.Level;
                return;
            }

            Parameter p = element.get_Parameter(BuiltInParameter.FAMILY_LEVEL_PARAM);
            // An integer value of -1 is the invalid element id, meaning the parameter is present
            // but points nowhere.
            if (p != null && p.AsElementId().IntegerValue != -1)
            {
                Element e = GetElement(element.Document, p.AsElementId());
                if (e != null && e is Level)
                {
                    level = e as Level;
                    return;
                }
            }

            Parameter lp = element.get_Parameter(BuiltInParameter.RBS_START_LEVEL_PARAM);
            if (lp != null && lp.AsElementId().IntegerValue != -1)
            {
                Element e = GetElement(element.Document, lp.AsElementId());
                if (e != null && e is Level)
                {
                    level = e as Level;
                    return;
                }
            }

            // Exceptions from GetRoom, such as a room id that does not point to a Room, are not
            // caught here and reach the caller.
            Room room = GetRoom(element);
            if (room != null && room.Level != null)
            {
                level = room.Level;
                return;
            }

            Parameter pIns = element.get_Parameter(BuiltInParameter.INSTANCE_REFERENCE_LEVEL_PARAM);
            if (pIns != null && pIns.AsElementId().IntegerValue != -1)
            {
                Element e = GetElement(element.Document, pIns.AsElementId());
                if (e != null && e is Level)
                {
                    level = e as Level;
                    return;
                }
            }

            Parameter p2 = element.get_Parameter(BuiltInParameter.FAMILY_BASE_LEVEL_PARAM);
            if (p2 != null)
            {
                try
                {
                    // The last colon-separated part is taken as the level name, e.g. "Level :
                    // Level 2" gives "Level 2" and "Level 1" stays "Level 1". A null text throws,
                    // and the next source is tried.
                    string Param = p2.AsString();
                    string[] arr = Param.Split(':');
                    levelName = arr[arr.Length - 1].Trim();
                    return;
                }
                catch { }
            }
            Parameter p3 = element.get_Parameter(BuiltInParameter.LEVEL_PARAM);
            if (p3 != null)
            {
                try
                {
                    // Returns as soon as LEVEL_PARAM exists, even if its text is null, so the
                    // later sources are not consulted for such elements.
                    levelName = p3.AsString();
                    return;
                }
                catch { }
            }

            if (level == null)
            {
                // WALL_HEIGHT_TYPE holds a level id; it is the last level-element source before
                // the element itself is treated as a level.
                Parameter p4 = element.get_Parameter(BuiltInParameter.WALL_HEIGHT_TYPE);

                if (p4 != null && p4.AsElementId().IntegerValue != -1)
                {
                    Element e = GetElement(element.Document, p4.AsElementId());
                    if (e != null && e is Level)
                    {
                        level = e as Level;
                        return;
                    }
                }
            }

            try
            {
                // A Level element resolves to itself. A null category throws here and is ignored,
                // leaving both outputs null.
                if (level == null && element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Levels)
                {
                    level = element as Level;
                    levelName = element.Name;
                    return;
                }
            }
            catch { }
        }

        /// <summary>
        /// Searches the element's own document first, including the group check. Only when that
        /// fails and linkedDocuments is given are linked documents probed at the element's point,
        /// in list order, with the first room found winning. A null list returns the local result
        /// at once, and any exception gives null.
        /// </summary>
        public static Room GetRoom(Element element, List<Document> linkedDocuments)
        {
            Room room = null;
            try
            {
                room = GetRoom(element, true);
                if (linkedDocuments == null) return room;
                if (room == null)
                {
                    XYZ point = null;
                    if (element.Location is LocationPoint)
                    {
                        LocationPoint lp = element.Location as LocationPoint;
                        // The point is passed to each linked document unchanged, with no link
                        // transform applied.
                        point = lp.Point;
                    }
                    else if (element.Location is LocationCurve)
                    {
                        LocationCurve lc = element.Location as LocationCurve;
                        // Curve-located elements are probed at the curve point
                        // MyGeometry.GetEndPoint returns for index 0; other location kinds leave
                        // point null and skip the linked search.
                        point = MyGeometry.GetEndPoint(lc.Curve, 0);
                    }
                    if (point != null)
                    {
                        foreach (Document doc in linkedDocuments)
                        {
                            Room r = doc.GetRoomAtPoint(point);
                            if (r != null)
                            {
                                room = r;
                                break;
                            }
                        }
                    }
                }
                return room;
            }
            catch { }
            return null;
        }
        /// <summary>
        /// Sources in order: ROOM_ID_PARAM, the family instance's room by phase, an element that is
        /// itself a Room, an Area's location point, then, with checkGroup, the rooms of the
        /// element's group members. Each step returns as soon as it finds a room.
        /// </summary>
        public static Room GetRoom(Element element, bool checkGroup)
        {
            Room room = null;
            Parameter p = element.get_Parameter(BuiltInParameter.ROOM_ID_PARAM);
            if (p != null && p.AsElementId().IntegerValue != -1)
            {
                Element e = GetElement(element.Document, p.AsElementId());
                // A room id that points to an element other than a Room makes this cast throw; the
                // exception is not caught here.
                room = (Room)e;
                return room;
            }

            if (element is FamilyInstance)
            {
                Autodesk.Revit.DB.FamilyInstance familyInstance = (FamilyInstance)element;
                try
                {
                    Phase phase = element.PhaseCreated;
                    if (phase != null)
                    {
                        // Windows first take the FromRoom in the creation phase before falling
                        // back to the general Room lookup.
                        if (familyInstance.Category != null && familyInstance.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
                        {
                            room = familyInstance.get_FromRoom(phase);
                            if (room != null) return room;
                        }
                        // With a phase, the phase-specific Room is used; without one, the default
                        // Room property.
                        room = familyInstance.get_Room(phase);
                    }
                    else
                        room = familyInstance.Room;

                    if (room != null) return room;

                    // Doors try ToRoom before FromRoom in the creation phase. The phase-less
                    // ToRoom and FromRoom are then assigned whenever present, FromRoom last, so a
                    // door with both phase-less rooms ends with FromRoom.
                    if (familyInstance.Category.Id.IntegerValue
                   == (int)BuiltInCategory.OST_Doors)
                    {
                        if (phase != null)
                        {
                            if (familyInstance.get_ToRoom(phase) != null)
                            {
                                room = familyInstance.get_ToRoom(phase);
                            }
                            else if (familyInstance.get_FromRoom(phase) != null)
                            {
                                room = familyInstance.get_FromRoom(phase);
                            }
                        }
                        if (familyInstance.ToRoom != null)
                        {
                            room = familyInstance.ToRoom;
                        }
                        if (familyInstance.FromRoom != null)
                        {
                            room = familyInstance.FromRoom;
                        }
                    }
                    else
                    {
                        // Other family instances prefer FromRoom over ToRoom, checking the
                        // phase-specific pair when a phase exists.
                        if (phase != null)
                        {
                            if (familyInstance.get_FromRoom(phase) != null)
                            {
                                room = familyInstance.get_FromRoom(phase);
                            }
                            else if (familyInstance.get_ToRoom(phase) != null)
                            {
                                room = familyInstance.get_ToRoom(phase);
                            }
                        }
                        else if (familyInstance.FromRoom != null)
                        {
                            room = familyInstance.FromRoom;
                        }
                        else if (familyInstance.ToRoom != null)
                        {
                            room = familyInstance.ToRoom;
                        }
                    }
                    if (room != null) return room;

                }
                catch (Exception) { }
            }

            if (element is Room)
            {
                {
                    return (Room)element;
                }
            }
            // Areas are placed in the room found at their location point, in their creation phase
            // when known.
            if (element is Area && element.Location is LocationPoint)
            {
                if (element.PhaseCreated != null) room = element.Document.GetRoomAtPoint(((LocationPoint)element.Location).Point, element.PhaseCreated);
                else room = element.Document.GetRoomAtPoint(((LocationPoint)element.Location).Point);
            }

            if (room != null) return room;

            // The group check collects the rooms of selected group members through GetRoom without
            // a further group check, so it cannot recurse. Distinct uses ElementComparer, and
            // SingleOrDefault returns null for no room and throws when two different rooms are
            // found.
            if (checkGroup && room == null)
            {
                if (element.Group != null)
                {
                    var members = element.Group.Members.Cast<Element>().Where(el => el is ElementType);
                    if (members.Count() > 0)
                    {
                        var rooms = members.Select(el => GetRoom(el, false)).Where(room1 => room1 != null).Distinct(ElementComparer<Room>.Instance);
                        room = rooms.SingleOrDefault();
                    }
                }
            }

            return room;
        }

        /// <summary>
        /// Shorthand for GetRoom(element, true).
        /// </summary>
        public static Room GetRoom(Element element)
        {
            return GetRoom(element, true);
        }

        /// <summary>
        /// Get space of the element
        /// </summary>
        /// <param name="element">Element to check for space</param>
        /// <param name="linkedDocuments">Linked document information</param>
        /// <returns></returns>
        public static Space GetSpace(Element element, List<LinkedDocumentInformation> linkedDocuments = null)
        {
            // Tries sources in order and returns the first space found: the element itself if it
            // is a Space, FamilyInstance.Space, the location point, the curve's end points 0 then
            // 1, probes on each side of doors and windows, then probes for the parent door or
            // window of a nested instance and for wall-hosted families. A null element or any
            // unexpected exception gives null.
            if (element != null)
            {
                Space space = null;

                try
                {
                    if (element is Autodesk.Revit.DB.Mechanical.Space)
                    {
                        space = element as Autodesk.Revit.DB.Mechanical.Space;
                        if (space != null) return space;
                    }
                    if (element is Autodesk.Revit.DB.FamilyInstance)
                    {
                        Autodesk.Revit.DB.FamilyInstance fi = (Autodesk.Revit.DB.FamilyInstance)element;
                        try
                        {
                            if (fi.Space != null)
                            {
                                space = fi.Space;
                                if (space != null) return space;
                            }
                        }
                        catch (Exception ex)
                        {
                            DebugUtilities.WriteLine(" aaaa  ", ex);
                        }
                    }

                    if (element != null && element.Document != null && element.Location is LocationPoint)
                    {
                        try
                        {
                            var point = ((LocationPoint)element.Location).Point;
                            // SetSpace is called without a document, so it searches the element's
                            // own document, in the creation phase first.
                            SetSpace(ref space, element, point);
                            if (space != null) return space;
                        }
                        catch { }
                    }

                    if (element != null && element.Document != null && element.Location is LocationCurve)
                    {
                        try
                        {
                            LocationCurve lc = element.Location as LocationCurve;
                            var point = MyGeometry.GetEndPoint(lc.Curve, 0);
                            SetSpace(ref space, element, point);
                            if (space == null)
                            {
                                point = MyGeometry.GetEndPoint(lc.Curve, 1);
                                SetSpace(ref space, element, point);
                            }
                            if (space != null) return space;
                        }
                        catch { }
                    }
                    // The point of a door or window may not lie inside any space, so
                    // SetSpaceByVector probes a point on each side instead.
                    if (element.Category != null)
                    {
                        if (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows || element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors)
                        {
                            SetSpaceByVector(ref space, element, linkedDocuments);
                        }
                    }
                    if (space == null)
                    {
                        FamilyInstance inst_ = element as FamilyInstance;
                        if (inst_ != null)
                        {
                            if (inst_.SuperComponent != null)
                            {
                                if (inst_.SuperComponent.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows || inst_.SuperComponent.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors)
                                {
                                    SetSpaceByVector(ref space, inst_.SuperComponent, linkedDocuments);
                                }
                            }

                            // Wall-hosted families are probed the same way, using
                            // FAMILY_HOSTING_BEHAVIOR from the family.
                            if (space == null && GetFamilyHostingBehavior(inst_.Symbol) == FamilyHostingBehavior.Wall)
                            {
                                SetSpaceByVector(ref space, inst_, linkedDocuments);
                            }
                        }
                    }
                }
                catch
                {
                    return null;
                }
                return space;
            }
            return null;
        }

        #region Set Space
        /// <summary>
        /// Writes the found space into the ref argument. When document is given, the point is
        /// raised by 0.001 internal units (feet) and searched there first. With no hit and a
        /// non-null element, the element's document is searched, in its creation phase and then
        /// without phase, or unphased with the raised point when there is no phase. A failing
        /// lookup is logged and leaves space as last assigned.
        /// </summary>
        public static void SetSpace(ref Space space, Element element, XYZ point, Document document = null)
        {
            try
            {
                if (document != null)
                {
                    // The small lift tests a point lying exactly on a level plane slightly above
                    // it.
                    point = new XYZ(point.X, point.Y, point.Z + 0.001);
                    space = document.GetSpaceAtPoint(point);
                    if (space != null) return;
                }
                if (element == null) return;
                if (element.PhaseCreated != null)
                {
                    space = element.Document.GetSpaceAtPoint(point, element.PhaseCreated);
                    if (space == null)
                    {
                        space = element.Document.GetSpaceAtPoint(point);
                    }
                }
                else
                {
                    point = new XYZ(point.X, point.Y, point.Z + 0.001);
                    space = element.Document.GetSpaceAtPoint(point);
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" SetSpace(ref Autodesk.Revit.DB.Mechanical.Space space, Element element, XYZ point)  ", ex);
            }
        }
        #endregion
        #region SetSpaceByVector
        /// <summary>
        /// Probes two points 2 internal units (feet) in front of and behind the instance along
        /// FacingOrientation. Example: a door at (10, 0, 0) facing (0, 1, 0) probes (10, 2, 0) and
        /// (10, -2, 0). When only one probe finds a space, that one wins; when both do, a window
        /// takes the space behind it (against its facing) and any other element the space in front;
        /// when neither does, space keeps its value.
        /// </summary>
        private static void SetSpaceByVector(ref Space space, Element element1, List<LinkedDocumentInformation> linkedDocuments = null)
        {
            double delta = 2.0;
            FamilyInstance q = element1 as FamilyInstance;
            if (q != null)
            {
                var pt = MyGeometry.GetLocationPointPoint(element1);
                if (pt == null) return;
                Document focusedDocument = null;
                // When an entry in linkedDocuments matches the instance's document, the point is
                // mapped through ldi.instance's transform into ldi.instance's document, and
                // element1 is cleared so SetSpace searches only that document.
                LinkedDocumentInformation ldi = DocumentManager.GetLinkedDocument(linkedDocuments, q.Document);

                if (ldi != null)
                {
                    Transform ldocTransform = ldi.instance.GetTransform();
                    pt = ldocTransform.OfPoint(pt);
                    focusedDocument = ldi.instance.Document;
                    element1 = null;

                }
                Space space1 = null;
                Space space2 = null;

                var orientation = q.FacingOrientation;
                XYZ newPt = pt + orientation * delta;
                SetSpace(ref space1, element1, newPt, focusedDocument);
                XYZ newPt1 = pt + orientation * -1 * delta;
                SetSpace(ref space2, element1, newPt1, focusedDocument);

                if (space2 == null && space1 != null)
                {
                    space = space1;
                    return;
                }

                if (space1 == null && space2 != null)
                {
                    space = space2;
                    return;
                }

                if (space1 != null && space2 != null)
                {
                    if (q != null && q.Category != null && q.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
                    {
                        space = space2;
                        return;
                    }
                    else
                    {
                        space = space1;
                        return;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Builds a light instance (initFull false, so only _Element is set) and runs just
        /// SetHostData; the caller reads the Host fields and HostElement from it. SetHostData
        /// catches its own exceptions, so even a null element yields an instance with empty host
        /// fields.
        /// </summary>
        public static ElementInfoCS GetHostData(Element element)
        {
            try
            {
                ElementInfoCS ei = new ElementInfoCS(element, false);
                ei.SetHostData();
                return ei;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }
        /// <summary>
        /// Returns whatever SetHostData resolved, which may be a parent instance, owner view, level
        /// or MEP curve as well as a true host, or null.
        /// </summary>
        public static Element GetHostElement(Element element)
        {
            try
            {
                ElementInfoCS ei = new ElementInfoCS(element, false);
                ei.SetHostData();
                if (ei != null && ei.HostElement != null)
                {
                    return ei.HostElement;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }
        /// <summary>
        /// Classifies an element by a WallFunction name. Elements whose type (or, if typeless, the
        /// element itself) has FUNCTION_PARAM return that value's enum name, e.g. "Exterior". Doors
        /// and windows without it inherit from their host wall, and area boundary lines are probed
        /// for rooms on both sides. Anything else, or any exception, gives null.
        /// </summary>
        public string GetExternalValue(Element element)
        {
            Element type = MyElement.GetObjectTypeAsElement(element);
            // A GetTypeId value of -1 means the element has no type, so its own parameters are
            // searched.
            if (type == null && element.GetTypeId().IntegerValue == -1)
            {
                type = element;
            }
            string retValue = null;
            // Wall - Function
            try
            {
                Parameter p = null;
                if (type != null)
                {
                    p = type.get_Parameter(BuiltInParameter.FUNCTION_PARAM);
                }

                if (p != null)
                {
                    retValue = ((WallFunction)p.AsInteger()).ToString();
                }
                else
                {
                    FamilyInstance w = element as FamilyInstance;
                    if (w != null && w.Category != null)
                    {
                        if (w.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors || w.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
                        {
                            // Recursion on the host evaluates the host wall's FUNCTION_PARAM. A
                            // door or window in an exterior wall stays Exterior when either room
                            // side is missing or either room lacks a positive value in the
                            // parameter named by EnergyParametersConstants.IsHeated_ParameterName;
                            // only two such rooms make it Interior.
                            if (w.Host != null && GetExternalValue(w.Host) == WallFunction.Exterior.ToString())
                            {
                                if (w.FromRoom == null || w.ToRoom == null)
                                {
                                    retValue = WallFunction.Exterior.ToString();
                                }
                                else
                                {
                                    var pRoomFrom = w.FromRoom.get_Parameter(EnergyParametersConstants.IsHeated_ParameterName);
                                    var pRoomTo = w.ToRoom.get_Parameter(EnergyParametersConstants.IsHeated_ParameterName);
                                    if (pRoomFrom != null && pRoomTo != null && pRoomFrom.AsInteger() > 0 && pRoomTo.AsInteger() > 0)
                                    {
                                        retValue = WallFunction.Interior.ToString();
                                    }
                                    else
                                    {
                                        retValue = WallFunction.Exterior.ToString();
                                    }
                                }
                            }
                            else
                                if (w.Host != null && w.Host.Category != null && w.Host.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Roofs)
                                {
                                    retValue = WallFunction.Exterior.ToString();
                                }
                                else
                                {
                                    retValue = WallFunction.Interior.ToString();
                                }

                        }
                    }
                }

                // For area boundary lines, rooms are looked up 1 internal unit (foot) on each side
                // of the line's midpoint, along the line vector crossed with the Z axis, which is
                // perpendicular to the line in plan. A room on both sides gives the string for
                // "labelInterior", otherwise the one for "labelExterior"; these are returned
                // instead of WallFunction names. Curved boundary lines fall through to null.
                if (retValue == null && element is ModelLine)
                {

                    if (element.Category != null && element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_AreaBoundaryLines)
                    {
                        ModelLine mL = element as ModelLine;

                        if (mL.GeometryCurve is Line)
                        {
                            Line mLine = mL.GeometryCurve as Line;
                            XYZ box = MyGeometry.GetVectorOfCurve(mLine);
                            XYZ v = new XYZ(0, 0, 1);
                            XYZ dir = box.CrossProduct(v);
                            XYZ middle = MyGeometry.GetMiddlePointOfCurve(mLine);
                            XYZ pnt1 = middle + dir * 1;
                            Room room1 = null;
                            Room room2 = null;
                            room1 = mL.Document.GetRoomAtPoint(pnt1);
                            pnt1 = middle + dir * -1;
                            room2 = mL.Document.GetRoomAtPoint(pnt1);
                            if (room2 == null || room1 == null)
                            {
                                return Ac.Mui.Localization.GetString("labelExterior");
                            }
                            else
                            {
                                return Ac.Mui.Localization.GetString("labelInterior");
                            }
                        }
                    }
                }
            }
            catch
            { }
            return retValue;
        }
        /// <summary>
        /// Instance wrapper that discards the Level element and returns only the name.
        /// </summary>
        public string GetLevelName(Element element)
        {
            Level level = null;

            return GetLevelName(element, ref level);
        }
        /// <summary>
        /// Returns the Level element's name when one is found, otherwise the text name, otherwise
        /// null; level receives the element or null.
        /// </summary>
        public static string GetLevelName(Element element, ref Level level)
        {
            string levelName = null;

            GetLevelAndLevelName(element, ref level, ref levelName);

            if (level != null) return level.Name;

            if (levelName != null) return levelName;

            return null;
        }

        /// <summary>
        /// When only a name is known, the level is looked up in the element's document by an exact,
        /// case-insensitive string match on its DATUM_TEXT parameter (the level name), and the first match is
        /// returned.
        /// </summary>
        public static Level GetLevel(Element element)
        {
            // Returns the Level element directly when GetLevelAndLevelName finds one. With neither
            // a level nor a name it returns null, and the name search runs only in the element's
            // own document.
            Level level = null;
            string levelName = null;
            GetLevelAndLevelName(element, ref level, ref levelName);

            if (level == null && levelName != null)
            {
                ParameterValueProvider provider = new ParameterValueProvider(new ElementId((int)BuiltInParameter.DATUM_TEXT));
                FilterStringEquals equals = new FilterStringEquals();
                FilterRule rule = new FilterStringRule(provider, equals, levelName, false);
                ElementParameterFilter filter = new ElementParameterFilter(rule);
                FilteredElementCollector collector = new FilteredElementCollector(element.Document);

                List<Element> levels = collector.OfClass(typeof(Level)).WherePasses(filter).ToElements().ToList();

                foreach (var candidate in levels)
                {
                    level = (Level)candidate;
                    break;
                }
            }

            return level;
        }

        /// <summary>
        /// Returns every Level in the document sorted by ascending elevation; an exception gives
        /// null rather than an empty list.
        /// </summary>
        public static List<Level> GetDocumentLevels(Document document)
        {
            try
            {
                FilteredElementCollector collector = new FilteredElementCollector(document);
                IList<Element> allLevels = collector.OfCategory(BuiltInCategory.OST_Levels).ToElements();
                List<Level> docLevels = new List<Level>();
                foreach (var item in allLevels)
                {
                    if (item != null)
                    {
                        Level level = item as Level;
                        if (level != null)
                        {
                            try
                            {
                                docLevels.Add(level);
                            }
                            catch (Exception ex)
                            {
                                DebugUtilities.WriteLine(" aaaa  ", ex);
                            }
                        }
                    }
                }

                docLevels = docLevels.OrderBy(level => level.Elevation).ToList();
                return docLevels;
            }
            catch
            { }
            return null;
        }

        /// <summary>
        /// Collects levels whose elevation is within 0.001 internal units of the target; none gives
        /// null. With several, the first in list order is used unless desiredLevelName matches one
        /// exactly (case-sensitive). Example: levels "A" and "B" both at 0.0, target 0.0005,
        /// desired "B" returns B; desired "b" returns A.
        /// </summary>
        public static Level GetLevelByElevation(List<Level> levels, double elevation, string desiredLevelName = "")
        {
            try
            {
                Level returnLevel = null;
                List<Level> sameLevels = null;
                // get all levels that has given elevation.
                foreach (Level level in levels)
                {
                    if (level != null)
                    {
                        if (Math.Abs(elevation - level.Elevation) < 0.001)
                        {
                            if (sameLevels == null) sameLevels = new List<Level>();
                            sameLevels.Add(level);
                        }
                    }
                }

                if (sameLevels != null)
                {
                    if (sameLevels.Count == 1)
                    {
                        returnLevel = sameLevels[0];
                    }
                    else
                    {
                        returnLevel = sameLevels[0];
                        if (!string.IsNullOrEmpty(desiredLevelName))
                        {
                            foreach (var level in sameLevels)
                            {
                                if (level != null)
                                {
                                    if (level.Name.Equals(desiredLevelName))
                                    {
                                        returnLevel = level;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                return returnLevel;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Tries the duct, piping and opening system type parameters in that order, stopping at the
        /// first one with a value. The referenced element's name is returned, or an empty string
        /// when none is found or a lookup fails.
        /// </summary>
        public static string GetSystemTypeName(Element element)
        {
            string systemTypeName = string.Empty;
            try
            {
                if (element != null)
                {
                    var recordValue = GetParameterValue(element, BuiltInParameter.RBS_DUCT_SYSTEM_TYPE_PARAM);

                    if (recordValue == null)
                    {
                        recordValue = GetParameterValue(element, BuiltInParameter.RBS_PIPING_SYSTEM_TYPE_PARAM);
                    }

                    if (recordValue == null)
                    {
                        recordValue = GetParameterValue(element, BuiltInParameter.OPENING_SYSTEM_TYPE_PARAM);
                    }

                    if (recordValue != null && recordValue is ElementId)
                    {
                        try
                        {
                            Element typeObject = GetElement(element.Document, recordValue as ElementId);

                            if (typeObject != null) systemTypeName = typeObject.Name;
                        }
                        catch { }
                    }
                }
            }
            catch
            { }
            return systemTypeName;
        }

        /// <summary>
        /// Get host element as MEPCurve for InsulationLiningBase
        /// </summary>
        public static MEPCurve GetMepCurveElement(Autodesk.Revit.DB.InsulationLiningBase element)
        {
            // Returns null when the host id does not resolve, the host is not an MEPCurve, or
            // anything throws.
            try
            {
                if (element.Document != null && element.HostElementId != null)
                {
                    var pipe = GetElement(element.Document, element.HostElementId);
                    if (pipe != null && pipe is MEPCurve)
                    {
                        return pipe as MEPCurve;
                    }
                    else return null;
                }
                else return null;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Get family and  type information.
        /// </summary>
        /// <param name="element"></param>
        /// <param name="familyName"></param>
        /// <param name="typeName"></param>
        /// <param name="familyTypeName"></param>
        /// <param name="space"></param>
        public static void GetFamilyAndTypeInfo(Element element, ref string familyName, ref string typeName, ref string familyTypeName, ref Space space)
        {
            // Fills the ref outputs and leaves any output it cannot determine untouched, so
            // callers' earlier values survive. Family instances take the family name from
            // Symbol.Family, the type name from the type element and the combined text from
            // SYMBOL_FAMILY_AND_TYPE_NAMES_PARAM, and also report FamilyInstance.Space. Other
            // elements resolve their type through ELEM_TYPE_PARAM and build "Family : Type" only
            // when both names are non-empty.
            if (element is FamilyInstance)
            {
                FamilyInstance familyInstance = element as FamilyInstance;
                Element typeObject = MyElement.GetObjectTypeAsElement(familyInstance);
                familyName = familyInstance.Symbol.Family.Name;
                typeName = typeObject.Name;
                Parameter param = typeObject.get_Parameter(BuiltInParameter.SYMBOL_FAMILY_AND_TYPE_NAMES_PARAM);
                if (param != null) familyTypeName = param.AsString();

                try
                {
                    // A failure in FamilyInstance.Space is logged and space keeps its incoming
                    // value.
                    if (familyInstance.Space != null) space = familyInstance.Space;
                }
                catch (Exception ex)
                {
                    DebugUtilities.WriteLine(" aaaa  ", ex);
                }
            }
            else
            {
                Parameter p = element.get_Parameter(BuiltInParameter.ELEM_TYPE_PARAM);
                if (p != null)
                {
                    Parameter p1 = null;
                    ElementId id = p.AsElementId();
                    Element type = GetElement(element.Document, id);
                    if (type != null)
                    {
                        p1 = type.get_Parameter(BuiltInParameter.SYMBOL_FAMILY_NAME_PARAM);
                        if (p1 != null) familyName = p1.AsString();
                        p1 = type.get_Parameter(BuiltInParameter.SYMBOL_NAME_PARAM);
                        if (p1 != null) typeName = p1.AsString();
                        if (!string.IsNullOrEmpty(typeName) && !string.IsNullOrEmpty(familyName))
                        {
                            familyTypeName = familyName + " : " + typeName;
                        }
                    }
                    else
                    {
                        // With a type id that does not resolve, the same name parameters are read
                        // from the element itself.
                        try
                        {
                            p1 = element.get_Parameter(BuiltInParameter.SYMBOL_FAMILY_NAME_PARAM);
                            if (p1 != null) familyName = p1.AsString();
                        }
                        catch { }
                        try
                        {
                            p1 = element.get_Parameter(BuiltInParameter.SYMBOL_NAME_PARAM);
                            if (p1 != null) typeName = p1.AsString();
                        }
                        catch { }

                        try
                        {
                            if (!string.IsNullOrEmpty(typeName) && !string.IsNullOrEmpty(familyName)) familyTypeName = familyName + " : " + typeName;
                        }
                        catch { }
                    }
                }
            }
        }

        /// <summary>
        /// Resolves the type as GetFamilyAndTypeInfo does and returns its type mark; elements
        /// without ELEM_TYPE_PARAM give an empty string.
        /// </summary>
        public static string GetTypeMarkInfo(Element element)
        {
            if (element is FamilyInstance)
            {
                FamilyInstance familyInstance = element as FamilyInstance;
                Element typeObject = MyElement.GetObjectTypeAsElement(familyInstance);

                return GetTypeMark(typeObject);
            }
            else
            {
                Parameter p = element.get_Parameter(BuiltInParameter.ELEM_TYPE_PARAM);
                if (p != null)
                {
                    ElementId id = p.AsElementId();
                    Element type = GetElement(element.Document, id);
                    if (type != null)
                    {
                        return ElementInfoCS.GetTypeMark(type);
                    }
                    else
                    {
                        try
                        {
                            return GetTypeMark(element);
                        }
                        catch { }
                    }
                }
            }
            return "";
        }

        #region ElementInfoList2DataTable
        /// <summary>
        /// Flattens instances into a table named "Elements" with 25 columns. Name holds
        /// FamilyTypeName, and the HostID and BID columns use the parameter-name constants. Null or
        /// empty strings become DBNull, Id is always written, and the Element column keeps the
        /// object reference. Fields such as TypeMark, host comments and assembly data are not
        /// exported.
        /// </summary>
        public static DataTable ElementInfoList2DataTable(IEnumerable<ElementInfoCS> elements)
        {

            System.Data.DataTable table = new DataTable("Elements");

            table.Columns.Add("Id", typeof(int));
            table.Columns.Add("Name");
            table.Columns.Add("Department");
            table.Columns.Add("RoomNumber");
            table.Columns.Add("RoomName");
            table.Columns.Add("Level");
            table.Columns.Add("SpaceNumber");
            table.Columns.Add("SpaceName");
            table.Columns.Add("Phase");
            table.Columns.Add("Category");
            table.Columns.Add("Family");
            table.Columns.Add("Type");
            table.Columns.Add("ZoneName");
            table.Columns.Add("Functionality");
            table.Columns.Add("Mark");
            table.Columns.Add("SystemType");
            table.Columns.Add("SystemName");
            table.Columns.Add(ElementInfoCS.HostID_ParameterName);
            table.Columns.Add("HostMark");
            table.Columns.Add("HostType");
            table.Columns.Add("HostFamily");
            table.Columns.Add("Document");
            table.Columns.Add(ElementInfoCS.BID_Keynote_ParameterName);
            table.Columns.Add(ElementInfoCS.BID_Phase_ParameterName);
            table.Columns.Add("Element", typeof(Element));
            foreach (ElementInfoCS ei in elements)
            {
                System.Data.DataRow dr = table.NewRow();

                if (string.IsNullOrEmpty(ei.Id.ToString()))
                    dr["Id"] = DBNull.Value;
                else
                    dr["Id"] = ei.Id;
                if (string.IsNullOrEmpty(ei.Category))
                    dr["Category"] = DBNull.Value;
                else
                    dr["Category"] = ei.Category;
                if (string.IsNullOrEmpty(ei.Department))
                    dr["Department"] = DBNull.Value;
                else
                    dr["Department"] = ei.Department;
                if (string.IsNullOrEmpty(ei.Family))
                    dr["Family"] = DBNull.Value;
                else
                    dr["Family"] = ei.Family;
                if (string.IsNullOrEmpty(ei.Level))
                    dr["Level"] = DBNull.Value;
                else
                    dr["Level"] = ei.Level;
                if (string.IsNullOrEmpty(ei.FamilyTypeName))
                    dr["Name"] = DBNull.Value;
                else
                    dr["Name"] = ei.FamilyTypeName;
                if (string.IsNullOrEmpty(ei.Phase))
                    dr["Phase"] = DBNull.Value;
                else
                    dr["Phase"] = ei.Phase;
                if (string.IsNullOrEmpty(ei.RoomName))
                    dr["RoomName"] = DBNull.Value;
                else
                    dr["RoomName"] = ei.RoomName;
                if (string.IsNullOrEmpty(ei.RoomNumber))
                    dr["RoomNumber"] = DBNull.Value;
                else
                    dr["RoomNumber"] = ei.RoomNumber;
                if (string.IsNullOrEmpty(ei.SpaceName))
                    dr["SpaceName"] = DBNull.Value;
                else
                    dr["SpaceName"] = ei.SpaceName;
                if (string.IsNullOrEmpty(ei.SpaceNumber))
                    dr["SpaceNumber"] = DBNull.Value;
                else
                    dr["SpaceNumber"] = ei.SpaceNumber;
                if (string.IsNullOrEmpty(ei.Type))
                    dr["Type"] = DBNull.Value;
                else
                    dr["Type"] = ei.Type;
                if (string.IsNullOrEmpty(ei.ZoneName))
                    dr["ZoneName"] = DBNull.Value;
                else
                    dr["ZoneName"] = ei.ZoneName;
                if (string.IsNullOrEmpty(ei.Functionality))
                    dr["Functionality"] = DBNull.Value;
                else
                    dr["Functionality"] = ei.Functionality;
                if (string.IsNullOrEmpty(ei.Mark))
                    dr["Mark"] = DBNull.Value;
                else
                    dr["Mark"] = ei.Mark;
                if (string.IsNullOrEmpty(ei.SystemType))
                    dr["SystemType"] = DBNull.Value;
                else
                    dr["SystemType"] = ei.SystemType;
                if (string.IsNullOrEmpty(ei.SystemName))
                    dr["SystemName"] = DBNull.Value;
                else
                    dr["SystemName"] = ei.SystemName;
                if (string.IsNullOrEmpty(ei.HostID))
                    dr[ElementInfoCS.HostID_ParameterName] = DBNull.Value;
                else
                    dr[ElementInfoCS.HostID_ParameterName] = ei.HostID;
                if (string.IsNullOrEmpty(ei.HostMark))
                    dr["HostMark"] = DBNull.Value;
                else
                    dr["HostMark"] = ei.HostMark;
                if (string.IsNullOrEmpty(ei.HostType))
                    dr["HostType"] = DBNull.Value;
                else
                    dr["HostType"] = ei.HostType;
                if (string.IsNullOrEmpty(ei.HostFamily))
                    dr["HostFamily"] = DBNull.Value;
                else
                    dr["HostFamily"] = ei.HostFamily;
                if (string.IsNullOrEmpty(ei.Document))
                    dr["Document"] = DBNull.Value;
                else
                    dr["Document"] = ei.Document;
                if (string.IsNullOrEmpty(ei.BID_Keynote))
                    dr[ElementInfoCS.BID_Keynote_ParameterName] = DBNull.Value;
                else
                    dr[ElementInfoCS.BID_Keynote_ParameterName] = ei.BID_Keynote;
                if (string.IsNullOrEmpty(ei.BID_Phase))
                    dr[ElementInfoCS.BID_Phase_ParameterName] = DBNull.Value;
                else
                    dr[ElementInfoCS.BID_Phase_ParameterName] = ei.BID_Phase;

                dr["Element"] = ei.Element;
                table.Rows.Add(dr);
            }
            return table;
        }
        #endregion

        #region SetValue(.) Set Value
        /// <summary>
        /// Returns the typed value of a built-in parameter, or null when the element lacks it; a
        /// null element throws.
        /// </summary>
        public static object GetParameterValue(Element element, BuiltInParameter builtInParameter)
        {
            Parameter param = element.get_Parameter(builtInParameter);
            if (param == null) return null;
            return GetParameterValue(param);
        }

        /// <summary>
        /// Unboxes the value straight to int, so only Integer storage that is not Yes/No succeeds.
        /// A Yes/No value comes back as bool and a double as double, and both throw on the cast, as
        /// does a missing parameter; each of these gives defaultValue.
        /// </summary>
        public static int GetParameterValueAsInteger(Element element, BuiltInParameter builtInParameter, int defaultValue)
        {
            try
            {
                var param = element.get_Parameter(builtInParameter);
                return (int)GetParameterValue(param);
            }
            catch { }
            return defaultValue;
        }

        /// <summary>
        /// Same as above for a parameter looked up by name.
        /// </summary>
        public static int GetParameterValueAsInteger(Element element, string parameterName, int defaultValue)
        {
            try
            {
                var param = element.get_Parameter(parameterName);
                return (int)GetParameterValue(param);
            }
            catch { }
            return defaultValue;
        }

        /// <summary>
        /// Returns null for a missing parameter or on any exception.
        /// </summary>
        public static Parameter GetParameter(Element element, BuiltInParameter oBuiltInParameter)
        {
            Parameter p = null;
            try
            {
                p = element.get_Parameter(oBuiltInParameter);
            }
            catch { }
            return p;
        }
        public static Parameter GetParameter(Element element, string parameterName)
        {
            Parameter param = element.get_Parameter(parameterName);
            if (param == null) return null;
            return param;
        }
        /// <summary>
        /// Instance first, then type. isType is set to false or true for whichever one supplies the
        /// parameter and is left untouched when neither has it, so callers should initialise it.
        /// </summary>
        public static Parameter GetParameter_InstanceOrType(Element element, string parameterName, ref bool isType)
        {
            try
            {
                Parameter param = element.get_Parameter(parameterName);
                if (param != null)
                {
                    isType = false;
                    return param;
                }
                Element type = MyElement.GetObjectTypeAsElement(element);
                if (type != null)
                {
                    param = type.get_Parameter(parameterName);
                    if (param != null)
                    {
                        isType = true;
                        return param;
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Follows an ElementId-valued parameter to its element in the same document; other storage
        /// types, missing parameters and unresolved ids give null.
        /// </summary>
        public static Element GetParameterValueAsElement(Element element, BuiltInParameter oBuiltInParameter)
        {
            Parameter param = element.get_Parameter(oBuiltInParameter);
            if (param == null) return null;
            object val = GetParameterValue(param);
            if (null != (val as ElementId))
            {
                var relatedObject = GetElement(element.Document, val as ElementId);
                if (relatedObject != null) return relatedObject;
            }
            return null;
        }
        /// <summary>
        /// Callers must check both null and InvalidElementId: a null element or a value that is not
        /// an id gives InvalidElementId, while a missing parameter returns null.
        /// </summary>
        public static ElementId GetParameterValueAsElementId(Element element, BuiltInParameter oBuiltInParameter)
        {
            try
            {
                if (element == null)
                {
                    return ElementId.InvalidElementId;
                }
                Parameter param = element.get_Parameter(oBuiltInParameter);
                if (param == null) return null;
                object val = GetParameterValue(param);
                ElementId id = val as ElementId;
                if (null != id)
                {
                    return id;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetParameterValueAsElementId(Element element, BuiltInParameter oBuiltInParameter)  ", ex);
            }
            return ElementId.InvalidElementId;
        }

        /// <summary>
        /// Get Value of parameter
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public static object GetParameterValue(Parameter p)
        {
            // Maps storage type to a boxed value: Integer gives int, or bool for Yes/No parameters
            // (1 is true, anything else false); Double gives the raw value in Revit internal
            // units; String gives the text, possibly null; ElementId gives the id.
            // StorageType.None, a null parameter or any exception gives null.
            try
            {
                switch (p.StorageType)
                {
                    case StorageType.Integer:
                        if (p.Definition.ParameterType == ParameterType.YesNo)
                        {
                            return p.AsInteger() == 1 ? true : false;
                        }
                        return p.AsInteger();
                    case StorageType.Double:
                        return p.AsDouble();
                    case StorageType.String:
                        return p.AsString();
                    case StorageType.ElementId:
                        return p.AsElementId();
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }
        #endregion

        #region GetObjectType/GetObjectTypeAsElement Get Object Type/Get Object Type As Element
        /// <summary>
        ///  Get Type of object
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static Element GetObjectTypeAsElement(Element element, Document doc = null)
        {
            // Returns the type element from the element's document, or null on any exception.
            try
            {
                var typeId = element.GetTypeId();
                if (doc == null)
                {
                    return GetElement(element.Document, typeId);
                }
                else
                {
                    return GetElement(element.Document, typeId);
                }
            }
            catch
            { }
            return null;
        }

        /// <summary>
        /// Null when the type is missing or is not an ElementType.
        /// </summary>
        public static ElementType GetObjectTypeAsElementType(Element element)
        {
            return GetObjectTypeAsElement(element) as ElementType;
        }
        #endregion

        #region SetValue(.) Set Value
        /// <summary>
        /// Returns Revit's Set result; a read-only parameter, a wrong storage type or no open
        /// transaction makes Set fail or throw, and either yields false.
        /// </summary>
        public static bool SetParameterValue(Parameter p, string value)
        {
            try
            {
                return p.Set(value);
            }
            catch
            { }
            return false;
        }

        public static bool SetParameterValue(Parameter p, int value)
        {
            try
            {
                return p.Set(value);
            }
            catch
            { }
            return false;
        }

        public static bool SetParameterValue(Parameter p, ElementId value)
        {
            try
            {
                return p.Set(value);
            }
            catch
            { }
            return false;
        }

        /// <summary>
        /// Dispatches on the runtime type: string, double, int and ElementId go straight to Set;
        /// decimal is converted to double; an Element stores its Id; bool stores 1 or 0. DBNull
        /// clears Integer to 0, Double to 0.0 and String to empty, but not ElementId storage. Any
        /// other type, such as long or float, returns false.
        /// </summary>
        public static bool SetParameterValue(Parameter p, object value)
        {
            try
            {
                if (value is string)
                {
                    string v_string = value.ToString();
                    return p.Set(v_string);
                }
                if (value is double)
                {
                    double v_string = (double)value;
                    return p.Set(v_string);
                }
                if (value is decimal)
                {
                    double v_string = Convert.ToDouble(value);
                    return p.Set(v_string);
                }
                if (value is Element)
                {
                    ElementId v_string = ((Element)value).Id;
                    return p.Set(v_string);
                }
                if (value is ElementId)
                {
                    ElementId v_string = (ElementId)value;
                    return p.Set(v_string);
                }
                if (value is int)
                {
                    int v_string = (int)value;
                    return p.Set(v_string);
                }
                if (value is bool)
                {
                    bool v_string = (bool)value;
                    int v = 0;
                    if (v_string) v = 1;
                    return p.Set(v);
                }
                if (value is System.DBNull)
                {
                    StorageType t = p.StorageType;
                    switch (t)
                    {
                        case StorageType.Integer:
                            {
                                return p.Set(0);
                            }
                        case StorageType.Double:
                            {
                                return p.Set(0.0);
                            }
                        case StorageType.String:
                            {
                                return p.Set(string.Empty);
                            }
                    }
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Looks up the built-in parameter and forwards to the matching Parameter overload; a
        /// missing parameter gives false.
        /// </summary>
        public static bool SetParameterValue(Element element, BuiltInParameter builtInParameter, string value)
        {
            Parameter param = element.get_Parameter(builtInParameter);
            if (param != null) return SetParameterValue(param, value);
            return false;
        }

        /// <summary>
        /// There is no Parameter-and-double overload, so the double goes through the object
        /// overload.
        /// </summary>
        public static bool SetParameterValue(Element element, BuiltInParameter builtInParameter, double value)
        {
            Parameter param = element.get_Parameter(builtInParameter);
            if (param != null) return SetParameterValue(param, value);
            return false;
        }

        /// <summary>
        /// The bool is boxed and passed to the object overload, which stores 1 or 0.
        /// </summary>
        public static bool SetParameterValue(Element element, BuiltInParameter builtInParameter, bool value)
        {
            Parameter param = element.get_Parameter(builtInParameter);
            if (param != null) return SetParameterValue(param, value);
            return false;
        }

        public static bool SetParameterValue(Element element, BuiltInParameter builtInParameter, int value)
        {
            Parameter param = element.get_Parameter(builtInParameter);
            if (param != null) return SetParameterValue(param, value);
            return false;
        }

        public static bool SetParameterValue(Element element, BuiltInParameter builtInParameter, ElementId value)
        {
            Parameter param = element.get_Parameter(builtInParameter);
            if (param != null) return SetParameterValue(param, value);
            return false;
        }

        /// <summary>
        /// Only this name-based string overload tolerates a null element.
        /// </summary>
        public static bool SetParameterValue(Element element, string parameterName, string value)
        {
            if (element == null) return false;
            Parameter param = element.get_Parameter(parameterName);
            if (param != null) return SetParameterValue(param, value);
            return false;
        }
        public static bool SetParameterValue(Element element, string parameterName, double value)
        {
            Parameter param = element.get_Parameter(parameterName);
            if (param != null) return SetParameterValue(param, value);
            return false;
        }

        public static bool SetParameterValue(Element element, string parameterName, object value)
        {
            Parameter param = element.get_Parameter(parameterName);
            if (param != null) return SetParameterValue(param, value);
            return false;
        }
        /// <summary>
        /// Converts value to type with Convert.ChangeType before setting, e.g. "3.5" with
        /// typeof(double) becomes 3.5, parsed in the current culture; a failed conversion returns
        /// false.
        /// </summary>
        public static bool SetParameterValue(Element element, string parameterName, object value, Type type)
        {
            Parameter param = element.get_Parameter(parameterName);
            if (param != null)
            {
                try
                {
                    var val = Convert.ChangeType(value, type);
                    return SetParameterValue(param, val);
                }
                catch
                { }
            }
            return false;
        }
        /// <summary>
        /// Writes the value only when the element has exactly one writable parameter; with zero or
        /// several it returns false without writing.
        /// </summary>
        public static bool SetParameterSingleValue1(Element element, string value)
        {
            ParameterSet pSet = element.Parameters;
            List<Parameter> nonReadOnlyCollection = new List<Parameter>();
            foreach (Parameter p in pSet)
            {
                if (!p.IsReadOnly) nonReadOnlyCollection.Add(p);
            }
            if (nonReadOnlyCollection.Count == 1)
            {
                return SetParameterValue(nonReadOnlyCollection[0], value);
            }
            return false;
        }
        /// <summary>
        /// Copies one value between parameters of matching storage: Double to Double, Integer to
        /// Integer, String to String, and any source into ElementId storage via AsElementId.
        /// Read-only targets, mismatched storage and exceptions are skipped silently; when neither
        /// side has a value nothing is copied.
        /// </summary>
        public static void SetParameterValue(Parameter parameterFrom, Parameter parameterTo)
        {
            if (parameterTo == null || parameterFrom == null) return;
            if (!parameterFrom.HasValue && (!parameterTo.HasValue)) return;
            if (parameterTo.StorageType == StorageType.Double)
            {
                double term = parameterFrom.AsDouble();
                if (parameterFrom.StorageType == StorageType.Double)
                {
                    try
                    {
                        if (!parameterTo.IsReadOnly) parameterTo.Set(term);
                        return;
                    }
                    catch { return; }
                }
            }
            if (parameterTo.StorageType == StorageType.ElementId)
            {
                ElementId elementIdValue = parameterFrom.AsElementId();
                try
                {
                    if (!parameterTo.IsReadOnly) parameterTo.Set(elementIdValue);
                    return;
                }
                catch { return; }
            }
            if (parameterTo.StorageType == StorageType.Integer)
            {
                int val = parameterFrom.AsInteger();
                if (parameterFrom.StorageType == StorageType.Integer)
                {
                    try
                    {
                        if (!parameterTo.IsReadOnly) parameterTo.Set(val);
                        return;
                    }
                    catch { return; }
                }
            }
            if (parameterTo.StorageType == StorageType.String)
            {
                string s_dummyString = parameterFrom.AsString();
                if (parameterFrom.StorageType == StorageType.String)
                {
                    try
                    {
                        if (!parameterTo.IsReadOnly) parameterTo.Set(s_dummyString);
                    }
                    catch { return; }
                }
            }
        }
        #endregion

        #region GetValue(.) Get Value
        /// <summary>
        /// Returns the display text of the element's only writable parameter; zero or several
        /// writable parameters, or an exception, give an empty string.
        /// </summary>
        public static string GetParameterSingleValueAsString1(Element element)
        {
            try
            {
                ParameterSet pSet = element.Parameters;
                List<Parameter> nonReadOnlyCollection = new List<Parameter>();
                foreach (Parameter p in pSet)
                {
                    if (!p.IsReadOnly) nonReadOnlyCollection.Add(p);
                }
                if (nonReadOnlyCollection.Count == 1)
                {
                    return GetParameterValueString(nonReadOnlyCollection[0]);
                }
            }
            catch { }
            return "";
        }
        /// <summary>
        /// Walks the source's parameters, finds each destination parameter by definition name, and
        /// copies the typed value through the object overload. A name matches whichever parameter
        /// get_Parameter returns for it, and each failure only skips that parameter.
        /// </summary>
        public static void CopyAllInstanceParameters(Element source, Element destination) // Type
        {
            foreach (Parameter pSink in source.Parameters)
            {
                try
                {
                    Parameter param = destination.get_Parameter(pSink.Definition.Name);
                    if (param != null && !param.IsReadOnly)
                    {
                        object val0 = GetParameterValue(pSink);
                        SetParameterValue(param, val0);
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Walks the destination's writable parameters and pulls each value from the source
        /// instance, or from its type when the instance has no value; null values are not written.
        /// </summary>
        public static void CopyAllInstanceOrTypeParameters(Element source, Element destination)
        {
            foreach (Parameter pSink in destination.Parameters)
            {
                try
                {
                    if (pSink != null && !pSink.IsReadOnly)
                    {
                        var val = GetParameterValueInstaceOrType(source, pSink.Definition.Name);
                        if (val != null)
                        {
                            SetParameterValue(pSink, val);
                        }
                    }
                }
                catch { }
            }
        }
        /// <summary>
        /// Convenience form that discards the parameter that was found.
        /// </summary>
        public static object GetParameterValueInstaceOrType(Element _element, string ParameterName)
        {
            Parameter p = null;
            return GetParameterValueInstaceOrType(_element, ParameterName, ref p);
        }
        /// <summary>
        /// Reads the instance parameter first; if it is missing or its value is null, the type's
        /// parameter of the same name is used. p ends as the last parameter looked up, so it can
        /// point at the type's parameter, or be null when the type lacks one. Exceptions give null.
        /// </summary>
        public static object GetParameterValueInstaceOrType(Element _element, string ParameterName, ref Parameter p)
        {
            try
            {
                object s = null;
                p = _element.get_Parameter(ParameterName);
                if (p != null)
                {
                    s = GetParameterValue(p);
                }
                if (s == null)
                {
                    Element eType = GetObjectTypeAsElement(_element);
                    if (eType != null)
                    {
                        p = eType.get_Parameter(ParameterName);
                        if (p == null)
                        {
                            return null;
                        }
                        else
                        {
                            s = GetParameterValue(p);
                        }
                    }
                }


                return s;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Display text by storage: integers as digits, Yes/No as "True" or "False"; doubles
        /// through AsValueString, formatted in the document's display units; strings as they are;
        /// an ElementId as the referenced element's name. Any missing value or failure becomes an
        /// empty string, never null.
        /// </summary>
        public static string GetParameterValueString(Parameter p)
        {
            try
            {
                switch (p.StorageType)
                {
                    case StorageType.Integer:
                        if (p.Definition.ParameterType == ParameterType.YesNo)
                        {
                            return Convert.ToString(p.AsInteger() == 1 ? true : false);
                        }
                        return Convert.ToString(p.AsInteger());
                    case StorageType.Double:
                        string val = p.AsValueString();
                        return val == null ? "" : val;
                    case StorageType.String:
                        string v_string = p.AsString();
                        return v_string == null ? "" : v_string;
                    case StorageType.ElementId:
                        // The id is rebuilt from its integer value and resolved in the document of
                        // the parameter's own element.
                        ElementId id = new ElementId(p.AsElementId().IntegerValue);
                        Element e = GetElement(p.Element.Document, id);
                        return e == null ? "" : e.Name == null ? "" : e.Name;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return "";
        }
        /// <summary>
        /// Empty string for a missing parameter, a null element or any failure.
        /// </summary>
        public static string GetParameterValueString(Element element, string ParameterName)
        {
            try
            {
                Parameter p = element.get_Parameter(ParameterName);
                if (p == null) return "";
                return GetParameterValueString(p);
            }
            catch
            { }
            return "";
        }

        /// <summary>
        /// Empty string for a missing parameter, a null element or any failure.
        /// </summary>
        public static string GetParameterValueString(Element element, BuiltInParameter builtInParameter)
        {
            try
            {
                Parameter p = element.get_Parameter(builtInParameter);
                if (p == null) return "";
                return GetParameterValueString(p);
            }
            catch
            { }
            return "";
        }

        /// <summary>
        /// Typed value of a parameter found by name, or null when it is missing or the lookup
        /// throws.
        /// </summary>
        public static object GetParameterValue(Element element, string ParameterName)
        {
            try
            {
                Parameter p = element.get_Parameter(ParameterName);
                if (p == null) return null;
                return GetParameterValue(p);
            }
            catch
            { }
            return null;
        }
        #endregion

        #region GetValue(.) Get Value
        /// <summary>
        /// Counts SuperComponent links upward; e.g. an instance nested inside a nested instance
        /// inside a top-level instance gives 2, and a top-level instance gives 0. A parent that is
        /// not a FamilyInstance adds one and stops the walk.
        /// </summary>
        private static int GetNestLevelNext(FamilyInstance familyInstance, ref int levelNest)
        {
            if (familyInstance.SuperComponent != null)
            {
                levelNest = levelNest + 1;
                FamilyInstance nextLevel = familyInstance.SuperComponent as FamilyInstance;
                if (nextLevel != null)
                {
                    GetNestLevelNext(nextLevel, ref levelNest);
                }
            }
            return levelNest;
        }

        /// <summary>
        /// Elements that are not FamilyInstances, and failures, give 0.
        /// </summary>
        public static int GetNestLevel(Element element)
        {
            try
            {
                int levelNest = 0;
                FamilyInstance familyInstance = element as FamilyInstance;
                if (familyInstance != null)
                {
                    return GetNestLevelNext(familyInstance, ref levelNest);
                }
            }
            catch
            { }

            return 0;

        }

        /// <summary>
        /// Same format as SetFullId, so GetFullId(e) equals the FullId of an instance initialised
        /// from e; null on failure.
        /// </summary>
        public static string GetFullId(Element element)
        {
            try
            {
                return element.Id.IntegerValue + "-" + element.Document.PathName;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Like CopyAllInstanceParameters but skips destination parameters whose id integer is in
        /// exeptions; built-in parameters have ids equal to their BuiltInParameter value, so
        /// callers can pass (int)BuiltInParameter values. A destination lacking the name throws on
        /// param.Id, and the catch skips that parameter.
        /// </summary>
        public static void CopyAllInstanceParameters(Element source, Element destination, int[] exeptions)
        {
            foreach (Parameter pSink in source.Parameters)
            {
                try
                {
                    Parameter param = destination.get_Parameter(pSink.Definition.Name);

                    if (exeptions.Contains(param.Id.IntegerValue))
                    {
                        continue;
                    }

                    if (param != null && !param.IsReadOnly)
                    {
                        object val0 = GetParameterValue(pSink);
                        SetParameterValue(param, val0);
                    }
                }
                catch { }
            }
        }
        /// <summary>
        /// Tries name, then alternativeName, and returns the typed value of whichever parameter
        /// exists first.
        /// </summary>
        public static object GetValue(Element elem, string name, string alternativeName)
        {
            Parameter p = GetParameter(elem, name, alternativeName);
            if (p != null)
            {
                return GetParameterValue(p);
            }
            return null;

        }
        public static Parameter GetParameter(Element elem, string name, string alternativeName)
        {
            Parameter p = null;
            p = elem.get_Parameter(name);
            if (p == null) p = elem.get_Parameter(alternativeName);

            return p;

        }
        public static double GetParameterValueAsDoubleNotNullable(Element oElement, string paramName)
        {
            try
            {
                if (oElement == null) return 0.0;
                var value = GetParameterValue(oElement, paramName);
                if (value == null) return 0.0;
                return Convert.ToDouble(value);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return 0.0;
        }

        public static double GetParameterValueAsDoubleNotNullable(Parameter param)
        {
            try
            {
                var value = GetParameterValue(param);
                if (value == null) return 0.0;
                return Convert.ToDouble(value);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return 0.0;
        }

        public static double GetParameterValueAsDoubleNotNullable(Element oElement, BuiltInParameter paramName)
        {
            try
            {
                var value = GetParameterValue(oElement, paramName);
                if (value == null) return 0.0;
                return Convert.ToDouble(value);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return 0.0;
        }

        /// <summary>
        /// Null rather than 0.0 when the parameter is missing; failed conversions also give null.
        /// </summary>
        public static double? GetParameterValueAsDoubleNullable(Element oElement, BuiltInParameter param)
        {
            try
            {
                var value = GetParameterValue(oElement, param);
                if (value == null) return null;
                return Convert.ToDouble(value);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        public static double? GetParameterValueAsDoubleNullable(Element oElement, string paramName)
        {
            try
            {
                var value = GetParameterValue(oElement, paramName);
                if (value == null) return null;
                return Convert.ToDouble(value);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }

            return null;
        }

        public static double? GetParameterValueAsDoubleNullable(Parameter parameter)
        {
            try
            {
                var value = GetParameterValue(parameter);
                if (value == null) return null;
                return Convert.ToDouble(value);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }

            return null;
        }

        /// <summary>
        /// Null when the parameter is missing. Integers convert as non-zero true, and strings must
        /// read "True" or "False"; a failed conversion returns false, not null.
        /// </summary>
        public static bool? GetParameterValueAsBooleanNullable(Element oElement, string name)
        {
            try
            {
                var value = GetParameterValue(oElement, name);
                if (value == null) return null;
                return Convert.ToBoolean(value);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return false;
        }

        public static bool? GetParameterValueAsBooleanNullable(Element oElement, BuiltInParameter builtInParameter)
        {
            try
            {
                var value = GetParameterValue(oElement, builtInParameter);
                if (value == null) return null;
                return Convert.ToBoolean(value);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return false;
        }

        /// <summary>
        /// A missing parameter and a false value both give false.
        /// </summary>
        public static bool GetParameterValueAsBooleanNotNullable(Element oElement, string name)
        {
            try
            {
                var valueNullable = GetParameterValueAsBooleanNullable(oElement, name);
                if (!valueNullable.HasValue) return false;
                return valueNullable.Value;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return false;
        }

        public static bool GetParameterValueAsBooleanNotNullable(Element oElement, BuiltInParameter builtInParameter)
        {
            try
            {
                var valueNullable = GetParameterValueAsBooleanNullable(oElement, builtInParameter);
                if (!valueNullable.HasValue) return false;
                return valueNullable.Value;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return false;
        }
        #endregion

        #region GetElement(.)
        /// <summary>
        /// Null for an id that does not resolve, or when the lookup throws, e.g. with a null
        /// document.
        /// </summary>
        public static Element GetElement(Document oDocument, ElementId elementId)
        {
            Element element = null;
            try
            {
                element = oDocument.GetElement(elementId);
            }
            catch
            {
                element = null;
            }
            return element;
        }

        /// <summary>
        /// Get element by its integer id
        /// </summary>
        /// <param name="oDocument">Document</param>
        /// <param name="id">Element Id</param>
        /// <returns></returns>
        public static Element GetElement(Document oDocument, int id)
        {
            // Builds an ElementId from the integer; a failure is logged and gives null.
            try
            {
                var eId = new ElementId(id);
                return oDocument.GetElement(eId);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetElement(Document oDocument, int id)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Get element by its integer id
        /// </summary>
        /// <param name="oDocument">Document</param>
        /// <param name="id">Element Id</param>
        /// <returns></returns>
        public static Element GetElement(UIDocument oDocument, int id)
        {
            try
            {
                var eId = new ElementId(id);
                return oDocument.Document.GetElement(eId);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetElement(Document oDocument, int id)  ", ex);
            }
            return null;
        }

        public static Element GetElement(Document document, Reference r)
        {
            try
            {
                return document.GetElement(r);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Uses the active document of the running session.
        /// </summary>
        public static Element GetElement(ExternalCommandData commandData, int id)
        {
            UIApplication uiApp = commandData.Application;
            Document oDocument = uiApp.ActiveUIDocument.Document;
            return (GetElement(oDocument, id));
        }

        /// <summary>
        /// Unique ids are tried document by document; the first document holding the element wins.
        /// </summary>
        public static Element GetElement(List<Document> documents, string uid)
        {
            try
            {
                foreach (Document doc in documents)
                {
                    Element element = GetElement(doc, uid);
                    if (element != null) return element;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetElement(Document oDocument, string uid)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Integer ids are unique only within a document, so the same id may match different
        /// elements in several documents; the first document in enumeration order wins.
        /// </summary>
        public static Element GetElement(IEnumerable<Document> documents, int id)
        {
            Element element = null;
            try
            {
                foreach (Document doc in documents)
                {
                    element = GetElement(doc, id);
                    if (element != null) break;
                }
            }
            catch
            { }
            return element;
        }

        public static Element GetElement(Document oDocument, string uid)
        {
            try
            {
                return oDocument.GetElement(uid);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetElement(Document oDocument, string uid)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Scans every element owned by the view and compares UniqueId, so elements not owned by
        /// the view are never found.
        /// </summary>
        public static Element GetElement(Autodesk.Revit.DB.View objView, string uid)
        {
            System.Collections.IEnumerator er = null;
            FilteredElementCollector collector = new FilteredElementCollector(objView.Document);
            ElementOwnerViewFilter filter = new ElementOwnerViewFilter(objView.Id);
            er = collector.WherePasses(filter).GetEnumerator();
            while (er.MoveNext())
            {
                Element e_ = er.Current as Element;
                if (e_.UniqueId == uid)
                {
                    return e_;
                }
            }
            return null;
        }

        /// <summary>
        /// Get element by id - cast to FamilyInstance or Panel.
        /// </summary>
        /// <param name="oDocument"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public static FamilyInstance GetElementAsFamilyInstance(Document oDocument, int id)
        {
            // Panel derives from FamilyInstance, so curtain panels are returned too; anything else
            // gives null.
            FamilyInstance familyInstance = null;

            Element element = GetElement(oDocument, id);
            if (element is FamilyInstance)
            {
                familyInstance = element as FamilyInstance;
            }
            else
            {
                if (element is Autodesk.Revit.DB.Panel)
                {
                    familyInstance = element as Autodesk.Revit.DB.Panel;
                }
                else familyInstance = null;
            }
            return (familyInstance);
        }

        public static Element GetElementSelected(ExternalCommandData commandData)
        {
            // Returns the first element of the current selection in enumeration order, or null for
            // an empty selection.
            var enumerator = commandData.Application.ActiveUIDocument.Selection.Elements.GetEnumerator();
            while (enumerator.MoveNext())
            {
                return enumerator.Current as Element;
            }

            return null;
        }
        /// <summary>
        /// Keeps selected elements of one category; an element without a category throws inside the
        /// inner try and is skipped. An outer failure gives null.
        /// </summary>
        public static List<Autodesk.Revit.DB.Element> GetElementsSelected(ExternalCommandData commandData, BuiltInCategory category)
        {
            try
            {
                int categoryValue = (int)category;
                List<Autodesk.Revit.DB.Element> elements = new List<Autodesk.Revit.DB.Element>();
                Autodesk.Revit.UI.Selection.SelElementSet s = commandData.Application.ActiveUIDocument.Selection.Elements;
                foreach (Autodesk.Revit.DB.Element e in s)
                {
                    try
                    {
                        if (e.Category.Id.IntegerValue == categoryValue)
                        {
                            elements.Add(e);
                        }
                    }
                    catch { }
                }
                return elements;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetElementsSelected(Autodesk.Revit.UI.ExternalCommandData commandData, BuiltInCategory category)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// The type test is exact runtime type equality, so subclasses of type do not match.
        /// </summary>
        public static List<Autodesk.Revit.DB.Element> GetElementsSelected(ExternalCommandData commandData, BuiltInCategory category, Type type)
        {
            try
            {
                int categoryValue = (int)category;
                List<Autodesk.Revit.DB.Element> elements = new List<Autodesk.Revit.DB.Element>();
                Autodesk.Revit.UI.Selection.SelElementSet s = commandData.Application.ActiveUIDocument.Selection.Elements;
                foreach (Autodesk.Revit.DB.Element e in s)
                {
                    try
                    {
                        if (type.Equals(e.GetType()) && e.Category.Id.IntegerValue == categoryValue)
                        {
                            elements.Add(e);
                        }
                    }
                    catch { }
                }
                return elements;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetElementsSelected(Autodesk.Revit.UI.ExternalCommandData commandData, BuiltInCategory category)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// The break after a match keeps an element from being added once per matching category.
        /// </summary>
        public static List<Autodesk.Revit.DB.Element> GetElementsSelected(ExternalCommandData commandData, BuiltInCategory[] categories)
        {
            try
            {
                List<int> categoriesID = new List<int>();
                foreach (var bc in categories)
                {
                    int categoryValue = (int)bc;
                    categoriesID.Add(categoryValue);
                }

                List<Autodesk.Revit.DB.Element> elements = new List<Autodesk.Revit.DB.Element>();
                Autodesk.Revit.UI.Selection.SelElementSet s = commandData.Application.ActiveUIDocument.Selection.Elements;
                foreach (Autodesk.Revit.DB.Element element in s)
                {
                    foreach (int categoryId in categoriesID)
                    {
                        try
                        {
                            if (element.Category.Id.IntegerValue == categoryId)
                            {
                                elements.Add(element);
                                break;
                            }
                        }
                        catch { }

                    }
                }
                return elements;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetElementsSelected(Autodesk.Revit.UI.ExternalCommandData commandData, BuiltInCategory[] categories)  ", ex);
            }
            return null;
        }

        public static List<Autodesk.Revit.DB.Element> GetElementsSelected(ExternalCommandData commandData)
        {
            try
            {
                return GetElementsSelected(commandData.Application.ActiveUIDocument);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetElementsSelected(Autodesk.Revit.UI.ExternalCommandData commandData)  ", ex);
            }
            return null;

        }
        /// <summary>
        /// Wraps the document in a new UIDocument to reach its selection.
        /// </summary>
        public static List<Autodesk.Revit.DB.Element> GetElementsSelected(Document document)
        {
            UIDocument uiDocument = new UIDocument(document);
            return GetElementsSelected(uiDocument);
        }
        /// <summary>
        /// Copies the whole selection into a list; null only when reading the selection throws.
        /// </summary>
        public static List<Autodesk.Revit.DB.Element> GetElementsSelected(UIDocument uiDocument)
        {
            try
            {
                List<Autodesk.Revit.DB.Element> elements = new List<Autodesk.Revit.DB.Element>();
                Autodesk.Revit.UI.Selection.SelElementSet s = uiDocument.Selection.Elements;
                foreach (Autodesk.Revit.DB.Element e in s)
                {
                    try
                    {
                        elements.Add(e);

                    }
                    catch { }
                }
                return elements;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetElementsSelected(Autodesk.Revit.UI.ExternalCommandData commandData)  ", ex);
            }
            return null;
        }

        #endregion

        /// <summary>
        /// Calculate area of the element from its parameters (doors and windows: width * height).
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static double CalculateArea(Element element)
        {
            // Doors and windows use width times height from Util.GetWidthAndHeight. Other elements
            // take the first parameter present among HOST_AREA_COMPUTED, ROOM_AREA and SPACE_AREA,
            // then instance width times height, then type width times height, else 0. Values are
            // in Revit internal units, e.g. width 3 and height 7 give 21 square feet, and a
            // present parameter wins even when its value is 0.
            Element type = MyElement.GetObjectTypeAsElement(element);
            double area = 0.0;
            if (element is FamilyInstance && element.Category != null && (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors || element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows))
            {
                FamilyInstance fi = element as FamilyInstance;
                double width = 0.0;
                double height = 0.0;
                Util.GetWidthAndHeight(fi, ref width, ref height);
                area = width * height;
            }
            else
            {
                Parameter p = element.get_Parameter(BuiltInParameter.HOST_AREA_COMPUTED);
                if (p != null)
                {
                    area = p.AsDouble();
                }
                else
                {
                    p = element.get_Parameter(BuiltInParameter.ROOM_AREA);
                    if (p != null)
                    {
                        area = p.AsDouble();
                    }
                    else
                    {
                        p = element.get_Parameter(BuiltInParameter.SPACE_AREA);
                        if (p != null)
                        {
                            area = p.AsDouble();
                        }
                        else
                        {
                            Parameter p1 = element.get_Parameter(BuiltInParameter.GEOM_WIDTH_PARAM);
                            Parameter p2 = element.get_Parameter(BuiltInParameter.GEOM_HEIGHT_PARAM);
                            if (p1 != null && p2 != null)
                            {
                                area = p1.AsDouble() * p2.AsDouble();
                            }
                            else
                            {
                                if (type != null)
                                {
                                    p1 = type.get_Parameter(BuiltInParameter.GEOM_WIDTH_PARAM);
                                    p2 = type.get_Parameter(BuiltInParameter.GEOM_HEIGHT_PARAM);
                                    if (p1 != null && p2 != null)
                                    {
                                        area = p1.AsDouble() * p2.AsDouble();
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return area;
        }
        /// <summary>
        /// Writes each named value through the object overload; unknown names are skipped and
        /// failed writes are not reported.
        /// </summary>
        public static void SetParameterValues(Element element, Dictionary<string, object> parameters)
        {
            foreach (var item in parameters)
            {
                var param = element.get_Parameter(item.Key);
                if (param != null)
                {
                    ElementInfoCS.SetParameterValue(param, item.Value);
                }
            }
        }
        /// <summary>
        /// Returns the layer structure from the type of a roof, wall or floor, or of another
        /// CeilingAndFloor element through its HostObjAttributes type; other elements and failures
        /// give null.
        /// </summary>
        public static CompoundStructure GetCompoundStructure(Element element)
        {
            try
            {
                RoofBase ol = element as RoofBase;
                if (ol != null)
                {
                    return ol.RoofType.GetCompoundStructure();
                }
                Wall w = element as Wall;
                if (w != null)
                {
                    return w.WallType.GetCompoundStructure();
                }
                Floor f = element as Floor;
                if (f != null)
                {
                    return f.FloorType.GetCompoundStructure();
                }
                CeilingAndFloor c = element as CeilingAndFloor;
                if (c != null)
                {
                    HostObjAttributes objType = MyElement.GetObjectTypeAsElementType(element) as HostObjAttributes;
                    if (objType != null)
                    {
                        return objType.GetCompoundStructure();
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" CompoundStructure GetCompoundStructure(Element element)  ", ex);
            }
            return null;
        }
        /// <summary>
        /// Walks the layers in order and keeps the last layer whose material id resolves to a
        /// Material; with first true it stops at the first such layer. Layers without a material
        /// are skipped, and an element with no structure gives null.
        /// </summary>
        public static Material GetMaterialFromCompoundStructure(Element element, bool first)
        {
            Material material2 = null;
            CompoundStructure compStructure = GetCompoundStructure(element);
            if (compStructure != null)
            {
                IList<CompoundStructureLayer> layers = compStructure.GetLayers();
                if (layers != null)
                {
                    System.Collections.IEnumerator iEnumerator = layers.GetEnumerator();

                    while (iEnumerator.MoveNext())
                    {
                        CompoundStructureLayer layer = iEnumerator.Current as CompoundStructureLayer;
                        Element layerMatEl = GetElement(element.Document, layer.MaterialId.IntegerValue);
                        if (layerMatEl is Material)
                        {
                            material2 = layerMatEl as Material;
                            if (first)
                                break;
                        }
                    }
                }
            }
            return material2;
        }

        #region ChangeTypeId(..)

        /// <summary>
        /// Returns the id Revit reports from ChangeTypeId, or null on failure; the ref argument
        /// itself is not reassigned.
        /// </summary>
        public static ElementId ChangeTypeId(ref Element element, ElementId elementId)
        {
            try
            {
                return element.ChangeTypeId(elementId);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" ChangeTypeId(ref Element element, ElementId elementId)  ", ex);
            }
            return null;
        }
        #endregion

        #region GetFamilyHostingBehavior(..)
        /// <summary>
        /// Get Family Hosting Behavior (FamilyHostingBehavior.Hosted etc...)
        /// </summary>
        /// <param name="familySymbol"></param>
        /// <returns></returns>
        public static FamilyHostingBehavior GetFamilyHostingBehavior(FamilySymbol familySymbol)
        {

            // Reads FAMILY_HOSTING_BEHAVIOR from the symbol's family; a missing or unreadable
            // value gives FamilyHostingBehavior.None. GetSpace relies on the Wall value to decide
            // whether to probe on each side.
            FamilyHostingBehavior wp = FamilyHostingBehavior.None;
            try
            {
                int val = GetParameterValueAsInteger(familySymbol.Family, BuiltInParameter.FAMILY_HOSTING_BEHAVIOR, -1);
                if (val >= 0) wp = (FamilyHostingBehavior)val;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetFamilyHostingBehavior(Autodesk.Revit.DB.FamilySymbol familySymbol)  ", ex);
            }
            return wp;
        }

        /// <summary>
        /// Get family hosting behavior (FamilyHostingBehavior.Hosted etc...)
        /// </summary>
        /// <param name="family"></param>
        /// <returns></returns>
        public static FamilyHostingBehavior GetFamilyHostingBehavior(Family family)
        {

            // Same lookup for a Family; -1 from the integer helper maps to None.
            FamilyHostingBehavior wp = FamilyHostingBehavior.None;
            try
            {
                int val = GetParameterValueAsInteger(family, BuiltInParameter.FAMILY_HOSTING_BEHAVIOR, -1);
                if (val >= 0) wp = (FamilyHostingBehavior)val;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetFamilyHostingBehavior(Autodesk.Revit.DB.Family family)  ", ex);
            }
            return wp;
        }

        /// <summary>
        /// Deleting requires an open transaction. Revit returns the ids of everything removed,
        /// including dependent elements; failures are logged and give null.
        /// </summary>
        public static ICollection<ElementId> DeleteElement(Element element)
        {
            try
            {
                if (element != null)
                {
                    return element.Document.Delete(element);
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" DeleteElement(Element element)  ", ex);
            }
            return null;
        }

        public static ICollection<ElementId> DeleteElement(Document document, Element element)
        {
            try
            {
                if (document != null && element != null)
                {
                    return document.Delete(element);
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" DeleteElement(Element element)  ", ex);
            }
            return null;
        }

        public static ICollection<ElementId> DeleteElement(Document document, ElementId elementId)
        {
            try
            {
                if (document != null && elementId != null)
                {
                    return document.Delete(elementId);
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" DeleteElement(Element element)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// An empty collection returns null without calling Delete.
        /// </summary>
        public static ICollection<ElementId> DeleteElement(Document document, ICollection<ElementId> elementIds)
        {
            try
            {
                if (document != null && elementIds != null && elementIds.Count > 0)
                {
                    return document.Delete(elementIds);
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" DeleteElement(Element element)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// An empty set returns null without calling Delete, the same as the collection overload.
        /// </summary>
        public static ICollection<ElementId> DeleteElement(Document document, ElementSet elements)
        {
            try
            {
                if (document != null && elements != null && elements.Size > 0)
                {
                    return document.Delete(elements);
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" DeleteElement(Element element)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Looks the element up by unique id and deletes it in its own document; an unknown id
        /// gives null.
        /// </summary>
        public static ICollection<ElementId> DeleteElement(Document document, string uid)
        {
            try
            {
                Element element = GetElement(document, uid);
                if (element != null) return DeleteElement(element);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" DeleteElement(Document document, string uid)  ", ex);
            }
            return null;
        }

        public static ICollection<ElementId> DeleteElement(Document document, int id)
        {
            try
            {
                Element element = GetElement(document, id);
                if (element != null) return DeleteElement(element);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" DeleteElement(Document document, int id)  ", ex);
            }
            return null;
        }

        public static string GetElementUniqueId(Element element)
        {
            try
            {
                return element.UniqueId;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Delete elements
        /// </summary>
        /// <param name="document">Document</param>
        /// <param name="uids">Unique ids of the elements</param>
        /// <returns></returns>
        public static List<ElementId> DeleteElements(Document document, List<string> uids)
        {
            // Deletes one unique id at a time and gathers every reported id. An id already removed
            // as a dependent of an earlier deletion is no longer found and adds nothing, and each
            // failure only skips that id.
            try
            {
                List<ElementId> allDeletedElementIds = new List<ElementId>();
                foreach (string uid in uids)
                {
                    try
                    {
                        var deletedElements = DeleteElement(document, uid);
                        if (deletedElements != null)
                        {
                            foreach (var eid in deletedElements)
                            {
                                allDeletedElementIds.Add(eid);
                            }

                        }
                    }
                    catch { }
                }
                return allDeletedElementIds;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" DeleteElement(Document document, string uid)  ", ex);


            }
            return null;
        }
        #endregion

        #region Check Value

        /// <summary>
        /// SetValueString parses the text in the document's display units, so a bare number is read
        /// in the project's unit for that parameter; false on failure.
        /// </summary>
        public static bool SetParameterValueString(Parameter p, string value)
        {
            try
            {
                return p.SetValueString(value);
            }
            catch
            { }
            return false;
        }

        /// <summary>
        /// String parameters are set directly; other storage types are parsed from display text by
        /// SetValueString.
        /// </summary>
        public static bool SetParameterValueString(Element element, string parameterName, string value)
        {
            try
            {
                Parameter param = GetParameter(element, parameterName);
                if (param != null)
                {
                    if (param.StorageType == StorageType.String) return param.Set(value);

                    return SetParameterValueString(param, value);
                }
            }
            catch
            { }
            return false;
        }

        #endregion

        #region Другие методы

        /// <summary>
        /// Returns the first space from a collector built around the element's bounding box; when
        /// no space is found or the lookup fails, the passed-in space is returned unchanged.
        /// </summary>
        public static Space GetSpaceFormElementBBox(Element e, Space space)
        {
            try
            {
                var lstEnumerable = FilteredElementCollectorUtilities.GetFilteredElementCollectorByBoundingBoxXYZ(e, false).OfCategory(BuiltInCategory.OST_MEPSpaces).ToList();
                if (lstEnumerable.Count > 0)
                {
                    space = lstEnumerable[0] as Space;
                }
            }
            catch
            {
            }
            return space;
        }
        #endregion


        #region Field to Props


        /// <summary>
        /// Maps the display name to a field name and, if a public field of that name exists,
        /// returns its text; a null field value throws and gives an empty string. Otherwise the
        /// instance parameter, then the type's, is read: doubles are converted from internal units
        /// with the parameter's DisplayUnitType through MyUnit.CovertFromAPI, other storage types
        /// through GetParameterValueString. Names that match a field, such as "Level" or "Mark",
        /// return the field, not the parameter.
        /// </summary>
        public static string GetValueString(ElementInfoCS elementInfo, string parameterName, Dictionary<DisplayUnitType, int> parameterDisplayUnitType = null)
        {
            try
            {
                Element element = elementInfo.Element;

                string propertyParameterName = GetPropertyName(parameterName);
                System.Reflection.FieldInfo info = typeof(ElementInfoCS).GetField(propertyParameterName);
                if (info != null)
                {
                    return info.GetValue(elementInfo).ToString();
                }

                Parameter parameter = element.get_Parameter(parameterName);
                if (parameter == null)
                {
                    element = MyElement.GetObjectTypeAsElement(elementInfo.Element);
                    if (element == null) return "";
                    parameter = element.get_Parameter(parameterName);
                    if (parameter == null) return "";
                }
                if (parameter.StorageType == StorageType.Double)
                {
                    double d = MyUnit.CovertFromAPI(parameter.DisplayUnitType, parameter.AsDouble());
                    return d.ToString();
                }
                else
                {
                    return GetParameterValueString(element, parameterName);
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetValueString(ElementInfoCS elementInfo, string parameterName, Dictionary<DisplayUnitType, int> parameterDisplayUnitType = null)  ", ex);
            }
            return "";
        }

        /// <summary>
        /// Translates display names into field names, e.g. "Host Keynote" becomes
        /// "HostTypeKeyNote"; unknown names pass through unchanged, so they can still match a field
        /// such as "Category".
        /// </summary>
        private static string GetPropertyName(string parameterName)
        {
            try
            {

                switch (parameterName)
                {
                    case "Type Mark":
                        return "TypeMark";
                    case "Room Name":
                        return "RoomName";
                    case "Room Number":
                        return "RoomNumber";
                    case "Host Category":
                        return "HostCategory";
                    case "Host Family":
                        return "HostFamily";
                    case "Host Type":
                        return "HostType";
                    case "Host Mark":
                        return "HostMark";
                    case "Host Type Mark":
                        return "HostTypeMark";
                    case "Host Keynote":
                        return "HostTypeKeyNote";
                    case "Host Comments":
                        return "HostComments";
                    case "Host ID":
                        return HostID_ParameterName;
                    case "System Name":
                        return "SystemName";
                    case "System Type":
                        return "SystemType";
                    case "Space Name":
                        return "SpaceName";
                    case "Space Number":
                        return "SpaceNumber";
                    case "Zone Name":
                        return "ZoneName";
                    case "Assembly Category":
                        return "AssemblyCategory";
                    case "Assembly ID":
                        return "AssemblyID";
                    case "Assembly Mark":
                        return "AssemblyMark";
                    case "Assembly Family":
                        return "AssemblyFamily";
                    case "Assembly Type":
                        return "AssemblyType";
                }
                return parameterName;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetPropertyName(string parameterName)  ", ex);
            }
            return null;
        }
        #endregion


        private enum RevitProduct
        {
            Architecture,
            Structure,
            MEP
        }

        /// <summary>
        /// Distinct category names in first-seen order; a null category name is added once like any
        /// other value.
        /// </summary>
        public static List<string> GetCategories(List<ElementInfoCS> list)
        {
            try
            {
                List<string> sNames = new List<string>();
                foreach (ElementInfoCS ei in list)
                {
                    if (!sNames.Contains(ei.Category))
                    {
                        sNames.Add(ei.Category);
                    }
                }
                return sNames;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetCategories(List<ElementInfoCS> list)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Casts the category's id to BuiltInCategory; a null category gives INVALID.
        /// </summary>
        public static Autodesk.Revit.DB.BuiltInCategory GetBuiltInCategory(Category category)
        {

            Autodesk.Revit.DB.BuiltInCategory catId = Autodesk.Revit.DB.BuiltInCategory.INVALID;
            try
            {
                catId = (Autodesk.Revit.DB.BuiltInCategory)category.Id.IntegerValue;
            }
            catch { }
            return catId;
        }

        /// <summary>
        /// Collects non-type SpatialElements from a collector built around point and distanceUp; on
        /// failure it returns whatever was gathered so far, possibly nothing.
        /// </summary>
        public static List<SpatialElement> GetSpatialElementsAtPoint(Document document, XYZ point, double distanceUp = 2)
        {
            List<SpatialElement> spatialElements = new List<SpatialElement>();
            try
            {
                var collector = FilteredElementCollectorUtilities.GetFilteredElementCollectorByPoint(document, point, distanceUp);
                collector.OfClass(typeof(SpatialElement)).WhereElementIsNotElementType();
                foreach (var element in collector)
                {
                    SpatialElement spatialElement = element as SpatialElement;
                    if (spatialElement != null)
                    {
                        spatialElements.Add(spatialElement);
                    }
                }
                return spatialElements;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetSpatialElementsAtPoint(Document document, XYZ point, double distanceUp = 2.0)  ", ex);
            }
            return spatialElements;
        }

        /// <summary>
        /// Gives up with null on zero or more than two hits; otherwise a room or space counts only
        /// if it is the single one of its kind. Example: one room and one space with roomFirst
        /// false returns the space, and with roomFirst true the room. Two rooms and no space give
        /// null.
        /// </summary>
        public static SpatialElement GetSpatialElementAtPoint(Document document, XYZ point, bool roomFirst, double distanceUp = 2)
        {
            try
            {
                var spatialElements = GetSpatialElementsAtPoint(document, point, distanceUp);
                Room room = null;
                Space space = null;
                if (spatialElements.Count == 0) return null;
                if (spatialElements.Count > 2) return null;
                var spaces = spatialElements.Select(item => new { spatialElement = item, space = item as Space }).Where(a => a.space != null).Select(a => a.space).ToList();
                if (spaces.Count == 1)
                {
                    space = spaces.FirstOrDefault();
                }

                var rooms = spatialElements.Select(item => new { spatialElement = item, room = item as Room }).Where(a => a.room != null).Select(a => a.room).ToList();
                if (rooms.Count == 1)
                {
                    room = rooms.FirstOrDefault();
                }

                if (roomFirst && room != null) return room;
                if (space != null) return space;
                if (room != null) return room;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetSpatialElementAtPoint(Document document, XYZ point, bool roomFirst, double distanceUp = 2.0)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Prefers the room when roomFirst is set and a room exists, else the space, else the room;
        /// null when neither is set.
        /// </summary>
        public static SpatialElement GetSpatialElement(ElementInfoCS ei, bool roomFirst)
        {
            try
            {
                if (roomFirst && ei.Room != null) return ei.Room;
                if (ei.Space != null) return ei.Space;
                if (ei.Room != null) return ei.Room;


            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetSpatialElement(ElementInfoCS ei, bool roomFirst)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Applies the same preference to the room and space passed in.
        /// </summary>
        public static SpatialElement GetSpatialElement(ElementInfoCS ei, Room room, Space space, bool roomFirst)
        {
            try
            {
                if (roomFirst && room != null) return room;
                if (space != null) return space;
                return room;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetSpatialElement(ElementInfoCS ei, bool roomFirst)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Resolves the space and room afresh with GetSpace and GetRoom in the element's own
        /// document, then applies the preference.
        /// </summary>
        public static SpatialElement GetSpatialElement(Element element, bool roomFirst)
        {
            ElementInfoCS ei = new ElementInfoCS(element, false);
            ei.Space = GetSpace(element);
            ei.Room = GetRoom(element);
            return GetSpatialElement(ei, roomFirst);
        }

        /// <summary>
        /// Both lookups use the given phase; exceptions give null.
        /// </summary>
        public static SpatialElement GetSpatialElementAtPoint(Document doc, Phase phase, XYZ checkPoint, bool roomFirst)
        {
            try
            {
                var room = doc.GetRoomAtPoint(checkPoint, phase);
                var space = doc.GetSpaceAtPoint(checkPoint, phase);

                if (room != null && roomFirst) return room;
                if (space != null) return space;
                if (room != null) return room;


            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetSpatialElementAtPoint(Document doc, Phase phase, XYZ checkPoint, bool roomFirst)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Elements must match both the class and the category; a HashSet removes duplicate
        /// references.
        /// </summary>
        public static HashSet<Element> GetElementsByTypeAndCategory(Document document, Type oType, BuiltInCategory oBuiltInCategory)
        {
            HashSet<Element> ElementKollektion = new HashSet<Element>();
            ElementClassFilter firstFilter = new ElementClassFilter(oType);
            ElementCategoryFilter secondFilter = new ElementCategoryFilter(oBuiltInCategory);
            LogicalAndFilter classAndCategoryFilter = new LogicalAndFilter(firstFilter, secondFilter);
            FilteredElementCollector collector = new FilteredElementCollector(document);
            System.Collections.IEnumerator er = collector.WherePasses(classAndCategoryFilter).GetEnumerator();
            while (er.MoveNext())
            {
                Element e = er.Current as Element;
                ElementKollektion.Add(e);
            }
            return ElementKollektion;
        }


        public static HashSet<Element> GetElementsByType(ExternalCommandData commandData, Type oType)
        {
            return GetElementsByType(commandData.Application.ActiveUIDocument.Document, oType);
        }

        /// <summary>
        /// Every element of the given class in the document, collected into a HashSet.
        /// </summary>
        public static HashSet<Element> GetElementsByType(Document document, Type oType)
        {
            HashSet<Element> ElementKollektion = new HashSet<Element>();
            ElementClassFilter firstFilter = new ElementClassFilter(oType);
            FilteredElementCollector collector = new FilteredElementCollector(document);
            System.Collections.IEnumerator er = collector.WherePasses(firstFilter).GetEnumerator();
            while (er.MoveNext())
            {
                Element e = er.Current as Element;
                ElementKollektion.Add(e);
            }
            return ElementKollektion;
        }

        /// <summary>
        /// Null for elements without a curve location or when reading it throws.
        /// </summary>
        public static Curve GetLocationCurveCurve(Element element)
        {
            try
            {
                if (element.Location != null && element.Location is LocationCurve)
                {
                    LocationCurve lc = element.Location as LocationCurve;
                    if (lc.Curve != null)
                    {
                        return lc.Curve;
                    }
                }
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Null for elements without a point location or when reading it throws.
        /// </summary>
        public static XYZ GetLocationPointPoint(Element element)
        {
            try
            {
                if (element.Location != null && element.Location is LocationPoint)
                {
                    LocationPoint lp = element.Location as LocationPoint;
                    if (lp.Point != null)
                    {
                        return lp.Point;
                    }
                }
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Null for anything that is not a Grid.
        /// </summary>
        public static Curve GetGridCurve(Element element)
        {
            try
            {
                if (element is Grid)
                {
                    Grid grid = element as Grid;

                    if (grid.Curve != null)
                    {
                        return grid.Curve;
                    }
                }
            }
            catch { }
            return null;
        }


        /// <summary>
        /// Flags meant to be combined with |, e.g. Common | Mechanical is 5. Each group method
        /// tests its own bit, and the Assembly bit is honoured only by InitalizeFieldsByGroups.
        /// </summary>
        [System.Flags]
        public enum ElementFieldGroups
        {
            None = 0,
            Common = 1,
            Architectural = 2,
            Mechanical = 4,
            Host = 8,
            Cost = 16,
            Assembly = 32,
        }

        #endregion
        #endregion
    }
}
