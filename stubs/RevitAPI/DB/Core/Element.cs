// Stand-in for the host's API (Revit), written from the add-in's calls: Element, the base of everything a document holds, and ElementType.

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml.Linq;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace Autodesk.Revit.DB
{
    public class Element
    {
        private readonly List<Parameter> _parameters = new List<Parameter>();
        private string _name = "";
        private BuiltInCategory _category = BuiltInCategory.INVALID;
        private Location _location;

        protected internal Element()
        {
            Id = ElementId.InvalidElementId;
            TypeId = ElementId.InvalidElementId;
            LevelId = ElementId.InvalidElementId;
            OwnerViewId = ElementId.InvalidElementId;
            AssemblyInstanceId = ElementId.InvalidElementId;
        }

        public Document Document { get; internal set; }

        public ElementId Id { get; internal set; }

        internal string StoredUniqueId { get; set; }

        public string UniqueId
        {
            get { return StoredUniqueId ?? (Document == null ? "" : Document.UniqueIdPrefix) + "-" + Id.IntegerValue.ToString("x8"); }
        }

        public virtual string Name
        {
            get { return _name; }
            set
            {
                string old = _name;
                if (old == value) return;
                if (!string.IsNullOrEmpty(value) && !NamingUtils.IsValidName(value))
                    throw new Autodesk.Revit.Exceptions.ArgumentException("The name contains characters that are not allowed.");
                if (this is ElementType && Document != null && Document.AllElements.Any(e => e != this && e.GetType() == GetType() && e.Name == value && SameTypeScope(e)))
                    throw new Autodesk.Revit.Exceptions.ArgumentException("The name is already in use for this element type.");
                _name = value ?? "";
                if (Document != null)
                    Document.NoteModified(this, "Name", old, _name, () => _name = old);
            }
        }

        /// <summary>Whether other, a type of this type's class, is of the same category and (for family types) family.</summary>
        internal bool SameTypeScope(Element other)
        {
            if ((other.Category == null ? -1 : other.Category.Id.IntegerValue) != (Category == null ? -1 : Category.Id.IntegerValue)) return false;
            FamilySymbol symbol = this as FamilySymbol;
            return symbol == null || symbol.Family == null || ((FamilySymbol)other).Family == null || ((FamilySymbol)other).Family.Id == symbol.Family.Id;
        }

        /// <summary>The name as stored, without change tracking (model reader, copies).</summary>
        internal void SetNameSilently(string name) { _name = name ?? ""; }

        public Category Category
        {
            get { return Document == null || _category == BuiltInCategory.INVALID ? null : Document.Settings.Categories.get_Item(_category); }
        }

        internal BuiltInCategory BuiltInCategory { get { return _category; } }

        internal void SetCategory(BuiltInCategory category) { _category = category; }

        internal void SetCategory(Category category) { _category = category == null ? BuiltInCategory.INVALID : category.BuiltInCategory; }

        internal ElementId TypeId { get; set; }

        public ElementId GetTypeId() { return TypeId; }

        public ElementId ChangeTypeId(ElementId typeId)
        {
            ElementId old = TypeId;
            if (old == typeId) return typeId;
            TypeId = typeId;
            if (Document != null)
                Document.NoteModified(this, "Type", old.ToString(), typeId.ToString(), () => TypeId = old);
            return typeId;
        }

        public bool IsValidType(ElementId typeId)
        {
            ElementType type = Document == null ? null : Document.GetElement(typeId) as ElementType;
            ElementType current = Document == null ? null : Document.GetElement(TypeId) as ElementType;
            return type != null && (current == null || type.GetType() == current.GetType() && type.BuiltInCategory == current.BuiltInCategory);
        }

        public ElementId LevelId { get; internal set; }

        public Level Level { get { return Document == null ? null : Document.GetElement(LevelId) as Level; } }

        public ElementId OwnerViewId { get; internal set; }

        public bool ViewSpecific { get { return OwnerViewId != ElementId.InvalidElementId; } }

        public ElementId AssemblyInstanceId { get; internal set; }

        /// <summary>The group the element is a member of, or null.</summary>
        public Group Group
        {
            get { return Document == null ? null : Document.AllElements.OfType<Group>().FirstOrDefault(g => g.MemberIds.Contains(Id)); }
        }

        public ElementId GroupId { get { Group g = Group; return g == null ? ElementId.InvalidElementId : g.Id; } }

        public Phase PhaseCreated
        {
            get
            {
                Parameter p = get_Parameter(BuiltInParameter.PHASE_CREATED);
                return p == null || Document == null ? null : Document.GetElement(p.AsElementId()) as Phase;
            }
        }

        public Location Location
        {
            get { return _location; }
            internal set
            {
                _location = value;
                if (value != null) value.Owner = this;
            }
        }

        // ---- parameters ----

        public ParameterSet Parameters
        {
            get
            {
                ParameterSet set = new ParameterSet();
                foreach (Parameter p in _parameters) set.Insert(p);
                foreach (Parameter p in Given()) set.Insert(p);
                return set;
            }
        }

        internal IList<Parameter> ParameterList { get { return _parameters; } }

        public Parameter get_Parameter(BuiltInParameter parameterId)
        {
            if (parameterId == BuiltInParameter.INVALID) return null;
            return _parameters.FirstOrDefault(p => p.BuiltIn == parameterId) ?? GivenParameter(parameterId);
        }

        public Parameter get_Parameter(string name)
        {
            return _parameters.FirstOrDefault(p => p.Definition.Name == name) ?? Given().FirstOrDefault(p => p.Definition.Name == name);
        }

        // ---- the parameters the host gives though the model file names none ----

        /// <summary>The given parameters an element lists (a door's or window's unnamed size answers its id only).</summary>
        private static readonly BuiltInParameter[] GivenIds =
        {
            BuiltInParameter.ALL_MODEL_MARK, BuiltInParameter.SYMBOL_NAME_PARAM, BuiltInParameter.CURVE_ELEM_LENGTH,
            BuiltInParameter.WALL_HEIGHT_TYPE, BuiltInParameter.WALL_USER_HEIGHT_PARAM, BuiltInParameter.WALL_BASE_OFFSET, BuiltInParameter.WALL_TOP_OFFSET,
            BuiltInParameter.WALL_ATTR_WIDTH_PARAM, BuiltInParameter.INSTANCE_SKETCH_BASED_ID_PARAM, BuiltInParameter.ROOM_NUMBER, BuiltInParameter.ROOM_PHASE,
            BuiltInParameter.ROOM_PHASE_ID, BuiltInParameter.FAMILY_HOSTING_BEHAVIOR, BuiltInParameter.ELEM_TYPE_PARAM, BuiltInParameter.SYMBOL_FAMILY_NAME_PARAM
        };

        private IEnumerable<Parameter> Given()
        {
            return GivenIds.Where(id => !_parameters.Any(p => p.BuiltIn == id)).Select(GivenParameter).Where(p => p != null);
        }

        /// <summary>
        /// The parameter of that id the host gives an element of this kind that stores none, else null: an empty Mark on
        /// instances and host objects, an instance's type, a type's name, a system type's family and "Family: Type" here, kinds add theirs. Computed ones are read-only; a set value is kept.
        /// </summary>
        internal virtual Parameter GivenParameter(BuiltInParameter bip)
        {
            if (bip == BuiltInParameter.SYMBOL_NAME_PARAM && this is ElementType)
                return Given("Type Name", bip, StorageType.String, Name, true);
            if (bip == BuiltInParameter.SYMBOL_FAMILY_AND_TYPE_NAMES_PARAM && this is ElementType)
            {
                FamilySymbol symbol = this as FamilySymbol;
                string family = symbol != null && symbol.Family != null ? symbol.Family.Name : ((ElementType)this).FamilyName;
                return Given("Family and Type", bip, StorageType.String, family + ": " + Name, true);
            }
            if (bip == BuiltInParameter.ELEM_TYPE_PARAM && !(this is ElementType) && GetTypeId() != ElementId.InvalidElementId)
                return Given("Type", bip, StorageType.ElementId, GetTypeId(), true);
            if (bip == BuiltInParameter.SYMBOL_FAMILY_NAME_PARAM && this is ElementType && !(this is FamilySymbol))
                return Given("Family Name", bip, StorageType.String, this is WallType ? ((WallType)this).Kind + " Wall" : GetType().Name, true);
            return bip == BuiltInParameter.ALL_MODEL_MARK && (this is FamilyInstance || this is HostObject) ? Given("Mark", bip, StorageType.String, "", false) : null;
        }

        internal Parameter Given(string name, BuiltInParameter bip, StorageType st, object value, bool readOnly)
        {
            Parameter p = new Parameter(this, new InternalDefinition(name, bip, Parameter.DefaultTypeOf(bip, st), BuiltInParameterGroup.INVALID), st, value);
            p.IsReadOnly = readOnly;
            p.Given = true;
            return p;
        }

        /// <summary>Keeps a given parameter once a value is set on it.</summary>
        internal void Keep(Parameter given)
        {
            _parameters.RemoveAll(p => p.BuiltIn == given.BuiltIn);
            _parameters.Add(given);
        }

        public Parameter get_Parameter(Definition definition)
        {
            if (definition == null) return null;
            return _parameters.FirstOrDefault(p => ReferenceEquals(p.Definition, definition)) ?? get_Parameter(definition.Name);
        }

        public Parameter get_Parameter(Guid guid)
        {
            return _parameters.FirstOrDefault(p => p.IsShared && p.GUID == guid);
        }

        public Parameter LookupParameter(string name) { return get_Parameter(name); }

        /// <summary>Adds the parameter, or gives the one of that name or built-in id its new storage and value.</summary>
        internal Parameter AddParameter(string name, BuiltInParameter bip, StorageType st, object value)
        {
            return AddParameter(name, bip, st, value, Parameter.DefaultTypeOf(bip, st));
        }

        internal Parameter AddParameter(string name, BuiltInParameter bip, StorageType st, object value, ParameterType type)
        {
            Parameter existing = bip != BuiltInParameter.INVALID ? get_Parameter(bip) : get_Parameter(name);
            if (existing != null) _parameters.Remove(existing);
            Parameter p = new Parameter(this, new InternalDefinition(name, bip, type, BuiltInParameterGroup.INVALID), st, value);
            _parameters.Add(p);
            return p;
        }

        /// <summary>Adds a parameter of a shared or project definition (bindings), keeping one already there.</summary>
        internal Parameter AddParameter(Definition definition, object value)
        {
            Parameter existing = get_Parameter(definition);
            if (existing != null) return existing;
            Parameter p = new Parameter(this, definition, Parameter.StorageTypeOf(definition.ParameterType), value);
            _parameters.Add(p);
            return p;
        }

        internal void RemoveParameter(Parameter p) { _parameters.Remove(p); }

        /// <summary>
        /// The volume of the material in the element: for a layered host, its share of the computed volume by the widths of
        /// the layers of that material; else the whole volume when the element's material is that one.
        /// </summary>
        public double GetMaterialVolume(Material material)
        {
            if (material == null || Document == null) return 0.0;
            Parameter volumeParameter = get_Parameter(BuiltInParameter.HOST_VOLUME_COMPUTED);
            double volume = volumeParameter != null ? volumeParameter.AsDouble() : 0.0;
            if (volumeParameter == null)
                foreach (Solid s in FilterGeometry.SolidsOf(get_Geometry(new Options()))) volume += s.Volume;
            HostObjAttributes type = Document.GetElement(TypeId) as HostObjAttributes;
            CompoundStructure cs = type == null ? null : type.GetCompoundStructure();
            if (cs != null && cs.GetWidth() > 0)
                return volume * cs.GetLayers().Where(l => l.MaterialId == material.Id).Sum(l => l.Width) / cs.GetWidth();
            Parameter materialParameter = get_Parameter(BuiltInParameter.MATERIAL_ID_PARAM);
            return materialParameter != null && materialParameter.AsElementId() == material.Id ? volume : 0.0;
        }

        // ---- geometry and views ----

        public virtual GeometryElement get_Geometry(Options options) { return null; }

        public virtual BoundingBoxXYZ get_BoundingBox(View view)
        {
            GeometryElement geometry = get_Geometry(new Options());
            if (geometry != null)
            {
                List<XYZ> points = new List<XYZ>();
                CollectPoints(geometry, points);
                if (points.Count > 0) return BoundingBoxXYZ.Of(points);
            }
            LocationPoint lp = Location as LocationPoint;
            if (lp != null) return BoundingBoxXYZ.Of(new[] { lp.Point });
            LocationCurve lc = Location as LocationCurve;
            if (lc != null && lc.Curve != null) return BoundingBoxXYZ.Of(lc.Curve.Tessellate());
            return null;
        }

        private static void CollectPoints(IEnumerable<GeometryObject> objects, List<XYZ> points)
        {
            foreach (GeometryObject o in objects)
            {
                Solid solid = o as Solid;
                if (solid != null)
                {
                    foreach (Edge edge in solid.Edges) points.AddRange(edge.Tessellate());
                    continue;
                }
                Curve curve = o as Curve;
                if (curve != null) { points.AddRange(curve.Tessellate()); continue; }
                GeometryInstance instance = o as GeometryInstance;
                if (instance != null) { CollectPoints(instance.GetInstanceGeometry(), points); continue; }
                GeometryElement nested = o as GeometryElement;
                if (nested != null) CollectPoints(nested, points);
            }
        }

        public GeometryObject GetGeometryObjectFromReference(Reference reference)
        {
            return reference == null ? null : reference.GeometryObject;
        }

        public bool IsHidden(View view) { return view != null && view.IsElementHidden(Id); }

        public bool CanBeHidden(View view) { return !(this is ElementType) && !(this is View); }

        // ---- extensible storage ----

        public Entity GetEntity(Schema schema) { return EntityStore.Get(this, schema); }

        public void SetEntity(Entity entity) { EntityStore.Set(this, entity); }

        public bool DeleteEntity(Schema schema) { return EntityStore.Delete(this, schema); }

        // ---- change types for updaters ----

        public static ChangeType GetChangeTypeAny() { return ChangeType.Any; }
        public static ChangeType GetChangeTypeElementAddition() { return ChangeType.ElementAddition; }
        public static ChangeType GetChangeTypeElementDeletion() { return ChangeType.ElementDeletion; }
        public static ChangeType GetChangeTypeGeometry() { return ChangeType.Geometry; }

        // ---- stand-in plumbing ----

        /// <summary>Reads what a kind keeps beyond id, name, location and parameters from its model-file element.</summary>
        protected internal virtual void ReadXml(XElement e) { }

        /// <summary>Writes what a kind keeps beyond id, name, location and parameters into its model-file element.</summary>
        protected internal virtual void WriteXml(XElement e) { }

        /// <summary>What follows from a value set on one of the element's parameters (kinds keep their other values in step).</summary>
        internal virtual void AfterSet(Parameter parameter) { }

        /// <summary>What follows from a change of the element's location point (kinds keep their parameters in step).</summary>
        internal virtual void AfterMove() { }

        /// <summary>True when deleting the element of that id deletes this one too (its type, its view, its host).</summary>
        internal virtual bool DependsOn(ElementId id)
        {
            return TypeId == id || OwnerViewId == id;
        }

        /// <summary>A copy with its own parameters and location, not yet in a document.</summary>
        internal virtual Element CopyElement()
        {
            Element copy = (Element)MemberwiseClone();
            typeof(Element).GetField("_parameters", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .SetValue(copy, new List<Parameter>());
            foreach (Parameter p in _parameters) copy._parameters.Add(p.CopyTo(copy));
            copy.Document = null;
            copy.Id = ElementId.InvalidElementId;
            copy.StoredUniqueId = null;
            copy._location = null;
            if (_location != null) copy.Location = _location.Copy();
            return copy;
        }

        public override string ToString() { return GetType().Name + " " + Id + " \"" + Name + "\""; }
    }

    public class ElementType : Element
    {
        protected internal ElementType() { }

        public string FamilyName
        {
            get
            {
                Parameter p = get_Parameter(BuiltInParameter.SYMBOL_FAMILY_NAME_PARAM) ?? get_Parameter(BuiltInParameter.ALL_MODEL_FAMILY_NAME);
                return p != null ? p.AsString() : GetType().Name;
            }
        }

        /// <summary>A same-kind copy under a new name, added to the document; a name another type of its class, category and family holds is refused, as in Revit.</summary>
        public virtual ElementType Duplicate(string name)
        {
            if (Document.AllElements.Any(e => e.GetType() == GetType() && e.Name == name && SameTypeScope(e)))
                throw new Autodesk.Revit.Exceptions.ArgumentException("The name is already in use for this element type.");
            ElementType copy = (ElementType)CopyElement();
            copy.SetNameSilently(name);
            Document.AddElement(copy);
            return copy;
        }

        /// <summary>The preview image: a blank picture of the size asked (the stand-in renders nothing).</summary>
        public Bitmap GetPreviewImage(Size size)
        {
            Bitmap bitmap = new Bitmap(Math.Max(1, size.Width), Math.Max(1, size.Height));
            using (Graphics g = Graphics.FromImage(bitmap)) g.Clear(Color.White);
            return bitmap;
        }
    }

    /// <summary>Names the host accepts: not empty and without the characters it refuses.</summary>
    public static class NamingUtils
    {
        public static bool IsValidName(string name)
        {
            return !string.IsNullOrEmpty(name) && name.IndexOfAny(@"\:{}[]|;<>?`~".ToCharArray()) < 0;
        }
    }
}
