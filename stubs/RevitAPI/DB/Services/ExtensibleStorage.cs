// Stand-in for the host's API (Revit), written from the add-in's calls: extensible storage (schemas kept by GUID, their fields, and the entities stored on elements).
// As in Revit, a model keeps the schemas of its entities: the model file holds them (StorageXml), opening it loads them into the session.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Linq;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public enum AccessLevel
    {
        Public = 1,
        Vendor = 2,
        Application = 3
    }

    /// <summary>How a field holds its values: one value, a list of them, or a map from keys to them.</summary>
    internal enum ContainerType
    {
        Simple,
        Array,
        Map
    }

    public class Field
    {
        internal Field(Schema schema, FieldBuilder builder)
        {
            Schema = schema;
            FieldName = builder.FieldName;
            ValueType = builder.ValueType;
            UnitType = builder.UnitType;
            ContainerType = builder.ContainerType;
            KeyType = builder.KeyType;
        }

        public Schema Schema { get; private set; }

        public string FieldName { get; private set; }

        public Type ValueType { get; private set; }

        public UnitType UnitType { get; private set; }

        internal ContainerType ContainerType { get; private set; }

        /// <summary>The key type of a map field.</summary>
        internal Type KeyType { get; private set; }

        /// <summary>The type Entity.Get and Set take for the field: the value type, IList of it or IDictionary of key and value.</summary>
        internal Type EntityType
        {
            get
            {
                if (ContainerType == ContainerType.Array) return typeof(IList<>).MakeGenericType(ValueType);
                if (ContainerType == ContainerType.Map) return typeof(IDictionary<,>).MakeGenericType(KeyType, ValueType);
                return ValueType;
            }
        }
    }

    public class FieldBuilder
    {
        internal FieldBuilder(string fieldName, Type valueType) : this(fieldName, valueType, ContainerType.Simple, null)
        {
        }

        internal FieldBuilder(string fieldName, Type valueType, ContainerType containerType, Type keyType)
        {
            FieldName = fieldName;
            ValueType = valueType;
            ContainerType = containerType;
            KeyType = keyType;
        }

        internal ContainerType ContainerType { get; private set; }

        internal Type KeyType { get; private set; }

        internal string FieldName { get; private set; }

        internal Type ValueType { get; private set; }

        internal UnitType UnitType { get; private set; }

        public FieldBuilder SetUnitType(UnitType unitType)
        {
            UnitType = unitType;
            return this;
        }
    }

    public class Schema
    {
        private static readonly Dictionary<Guid, Schema> _schemas = new Dictionary<Guid, Schema>();

        private readonly List<Field> _fields = new List<Field>();

        private Schema(SchemaBuilder builder)
        {
            GUID = builder.Guid;
            SchemaName = builder.Name;
            VendorId = builder.VendorId;
            WriteAccessLevel = builder.WriteAccessLevel;
            Documentation = builder.Documentation;
            foreach (FieldBuilder field in builder.Fields)
                _fields.Add(new Field(this, field));
        }

        public Guid GUID { get; private set; }

        public string SchemaName { get; private set; }

        public string VendorId { get; private set; }

        public AccessLevel WriteAccessLevel { get; private set; }

        public string Documentation { get; private set; }

        public Field GetField(string fieldName)
        {
            return _fields.Find(f => f.FieldName == fieldName);
        }

        internal IList<Field> Fields { get { return _fields; } }

        public static Schema Lookup(Guid guid)
        {
            Schema schema;
            return _schemas.TryGetValue(guid, out schema) ? schema : null;
        }

        public static IList<Schema> ListSchemas()
        {
            return new List<Schema>(_schemas.Values);
        }

        /// <summary>
        /// Erases the entities of the schema from all open documents and the schema from the session (each document that
        /// held it notes the erasure); a saved model no longer holds it.
        /// </summary>
        public static void EraseSchemaAndAllEntities(Schema schema, bool overrideWriteAccessWithUserPermission)
        {
            // The override flag is ignored and the schema's write access level is never checked in
            // this stub, unlike Revit, which refuses to erase a schema whose write access the
            // calling add-in lacks unless the flag lets the user grant it.
            if (schema == null)
                throw new Autodesk.Revit.Exceptions.ArgumentNullException("schema");
            if (Lookup(schema.GUID) != schema)
                return;
            EntityStore.Erase(schema);
            _schemas.Remove(schema.GUID);
        }

        /// <summary>
        /// A new session starts with no schemas.
        /// </summary>
        internal static void Clear()
        {
            _schemas.Clear();
        }

        internal static Schema Create(SchemaBuilder builder)
        {
            if (_schemas.ContainsKey(builder.Guid))
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("A schema with this GUID exists already.");
            Schema schema = new Schema(builder);
            _schemas.Add(schema.GUID, schema);
            return schema;
        }
    }

    public class SchemaBuilder
    {
        internal readonly List<FieldBuilder> Fields = new List<FieldBuilder>();

        public SchemaBuilder(Guid guid)
        {
            Guid = guid;
            ReadAccessLevel = AccessLevel.Public;
            WriteAccessLevel = AccessLevel.Public;
        }

        internal Guid Guid { get; private set; }

        internal string Name { get; private set; }

        internal string VendorId { get; private set; }

        internal AccessLevel ReadAccessLevel { get; private set; }

        internal AccessLevel WriteAccessLevel { get; private set; }

        internal string Documentation { get; private set; }

        public SchemaBuilder SetSchemaName(string schemaName)
        {
            Name = schemaName;
            return this;
        }

        public SchemaBuilder SetVendorId(string vendorId)
        {
            VendorId = vendorId;
            return this;
        }

        public SchemaBuilder SetReadAccessLevel(AccessLevel readAccessLevel)
        {
            // The read access level stays on the builder and is never checked here, unlike Revit,
            // which keeps it on the schema and bars callers without that access from reading the
            // schema's entities.
            ReadAccessLevel = readAccessLevel;
            return this;
        }

        public SchemaBuilder SetWriteAccessLevel(AccessLevel writeAccessLevel)
        {
            WriteAccessLevel = writeAccessLevel;
            return this;
        }

        public SchemaBuilder SetDocumentation(string documentation)
        {
            Documentation = documentation;
            return this;
        }

        public FieldBuilder AddSimpleField(string fieldName, Type fieldType)
        {
            // Any field type and name are accepted here, unlike Revit, which throws for a field
            // type it does not support.
            FieldBuilder field = new FieldBuilder(fieldName, fieldType);
            Fields.Add(field);
            return field;
        }

        public Schema Finish()
        {
            return Schema.Create(this);
        }
    }

    /// <summary>
    /// Values of a schema's fields; the parameterless one is the invalid entity an element gives when it holds none.
    /// Values with a display unit are kept as given.
    /// </summary>
    public class Entity
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public Entity()
        {
        }

        public Entity(Schema schema)
        {
            Schema = schema;
        }

        internal Entity(Entity other)
        {
            Schema = other.Schema;
            foreach (KeyValuePair<string, object> value in other._values)
                _values.Add(value.Key, Copy(value.Value));
        }

        /// <summary>Lists and maps are held as copies, as Revit copies them into the entity.</summary>
        private static object Copy(object value)
        {
            if (value is IList || value is IDictionary)
                return Activator.CreateInstance(value.GetType(), value);
            return value;
        }

        public Schema Schema { get; private set; }

        public bool IsValid()
        {
            return Schema != null;
        }

        public T Get<T>(string fieldName)
        {
            object value;
            if (!_values.TryGetValue(CheckField(fieldName).FieldName, out value))
                return default(T);
            return (T)value;
        }

        public T Get<T>(Field field)
        {
            return Get<T>(field.FieldName);
        }

        public T Get<T>(string fieldName, DisplayUnitType unitType)
        {
            // The display unit is ignored and the stored value comes back unconverted, unlike
            // Revit, which converts it from internal units to the given unit.
            return Get<T>(fieldName);
        }

        public T Get<T>(Field field, DisplayUnitType unitType)
        {
            return Get<T>(field.FieldName);
        }

        public void Set<T>(string fieldName, T value)
        {
            Field field = CheckField(fieldName);
            if (field.EntityType != typeof(T))
                throw new Autodesk.Revit.Exceptions.ArgumentException("The field \"" + fieldName + "\" holds " + field.EntityType.Name + ", not " + typeof(T).Name + ".");
            SetValue(field, value);
        }

        internal void SetValue(Field field, object value)
        {
            if (field.ContainerType == ContainerType.Array && value != null)
                value = Activator.CreateInstance(typeof(List<>).MakeGenericType(field.ValueType), value);
            else if (field.ContainerType == ContainerType.Map && value != null)
                value = Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(field.KeyType, field.ValueType), value);
            _values[field.FieldName] = value;
        }

        /// <summary>The stored value of the field, or null when none was set.</summary>
        internal object ValueOf(Field field)
        {
            object value;
            return _values.TryGetValue(field.FieldName, out value) ? value : null;
        }

        public void Set<T>(Field field, T value)
        {
            Set<T>(field.FieldName, value);
        }

        public void Set<T>(string fieldName, T value, DisplayUnitType unitType)
        {
            // The display unit is ignored and the value is stored as given, unlike Revit, which
            // converts it from the given unit to internal units before storing it.
            Set<T>(fieldName, value);
        }

        public void Set<T>(Field field, T value, DisplayUnitType unitType)
        {
            Set<T>(field.FieldName, value);
        }

        private Field CheckField(string fieldName)
        {
            if (Schema == null)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The entity is not valid.");
            Field field = Schema.GetField(fieldName);
            if (field == null)
                throw new Autodesk.Revit.Exceptions.ArgumentException("The schema \"" + Schema.SchemaName + "\" has no field \"" + fieldName + "\".");
            return field;
        }
    }

    /// <summary>
    /// The entities each element holds, one per schema; Element.GetEntity/SetEntity/DeleteEntity call it. Setting and
    /// deleting note each changed field as a change of the element (undone with the transaction).
    /// </summary>
    internal static class EntityStore
    {
        private static readonly ConditionalWeakTable<Element, Dictionary<Guid, Entity>> _entities = new ConditionalWeakTable<Element, Dictionary<Guid, Entity>>();

        // The documents that hold schemas or entities: EraseSchemaAndAllEntities reaches all open documents.
        private static readonly List<WeakReference> _documents = new List<WeakReference>();

        public static Entity Get(Element element, Schema schema)
        {
            Entity entity;
            if (schema != null && _entities.GetOrCreateValue(element).TryGetValue(schema.GUID, out entity) && Schema.Lookup(schema.GUID) == entity.Schema)
                return new Entity(entity);
            return new Entity();
        }

        public static void Set(Element element, Entity entity)
        {
            if (!entity.IsValid())
                throw new Autodesk.Revit.Exceptions.ArgumentException("The entity is not valid.");
            Dictionary<Guid, Entity> entities = _entities.GetOrCreateValue(element);
            Guid guid = entity.Schema.GUID;
            Entity old;
            entities.TryGetValue(guid, out old);
            Entity copy = new Entity(entity);
            entities[guid] = copy;
            Hold(element.Document, guid);
            NoteChange(element, old, copy, () => Restore(entities, guid, old));
        }

        public static bool Delete(Element element, Schema schema)
        {
            Dictionary<Guid, Entity> entities = _entities.GetOrCreateValue(element);
            Entity old;
            if (schema == null || !entities.TryGetValue(schema.GUID, out old))
                return false;
            entities.Remove(schema.GUID);
            NoteChange(element, old, null, () => Restore(entities, schema.GUID, old));
            return true;
        }

        /// <summary>The entities of the element whose schemas are in the session.</summary>
        internal static IEnumerable<Entity> Of(Element element)
        {
            return _entities.GetOrCreateValue(element).Values.Where(e => Schema.Lookup(e.Schema.GUID) == e.Schema).ToList();
        }

        /// <summary>Puts an entity read from the model file on the element, noting no change.</summary>
        internal static void Load(Element element, Entity entity)
        {
            _entities.GetOrCreateValue(element)[entity.Schema.GUID] = entity;
            Hold(element.Document, entity.Schema.GUID);
        }

        internal static void Hold(Document document, Guid guid)
        {
            if (document == null)
                return;
            document.StoredSchemas.Add(guid);
            if (!_documents.Any(w => w.Target == document))
                _documents.Add(new WeakReference(document));
        }

        /// <summary>Removes the schema's entities from every document that holds the schema; each notes what it lost.</summary>
        internal static void Erase(Schema schema)
        {
            _documents.RemoveAll(w => !w.IsAlive);
            foreach (Document document in _documents.Select(w => w.Target).OfType<Document>().ToList())
            {
                if (!document.StoredSchemas.Remove(schema.GUID))
                    continue;
                List<string> holders = new List<string>();
                foreach (Element element in document.AllElements)
                    if (_entities.GetOrCreateValue(element).Remove(schema.GUID))
                        holders.Add(element.Id.ToString());
                document.ChangeLog.Add("erased schema \"" + schema.SchemaName + "\" " + schema.GUID + (holders.Count > 0 ? " with the entities of " + string.Join(", ", holders.ToArray()) : ""));
            }
        }

        private static void Restore(Dictionary<Guid, Entity> entities, Guid guid, Entity old)
        {
            if (old == null)
                entities.Remove(guid);
            else
                entities[guid] = old;
        }

        /// <summary>One change line a field whose value differs between the old and the new entity (either may be null).</summary>
        private static void NoteChange(Element element, Entity old, Entity now, Action undo)
        {
            Document document = element.Document;
            if (document == null)
                return;
            Schema schema = (now ?? old).Schema;
            foreach (Field field in schema.Fields)
            {
                string oldText = old == null ? "" : StorageXml.Text(field, old.ValueOf(field));
                string newText = now == null ? "" : StorageXml.Text(field, now.ValueOf(field));
                if (oldText == newText)
                    continue;
                int from = FirstDifference(oldText, newText);
                document.NoteModified(element, "entity " + schema.SchemaName + "." + field.FieldName, Shown(oldText, from), Shown(newText, from), undo);
                undo = null;
            }
        }

        private static int FirstDifference(string a, string b)
        {
            int i = 0;
            while (i < a.Length && i < b.Length && a[i] == b[i])
                i++;
            return i;
        }

        /// <summary>A value as the change line shows it: on one line, and a long one cut to 60 characters around where the values differ.</summary>
        private static string Shown(string text, int difference)
        {
            text = text.Replace("\r", "").Replace('\n', ' ');
            if (text.Length <= 60)
                return text;
            int start = Math.Min(Math.Max(0, difference - 20), text.Length - 1);
            return (start > 0 ? "..." : "") + text.Substring(start, Math.Min(60, text.Length - start)) + (start + 60 < text.Length ? "..." : "");
        }
    }

    /// <summary>
    /// Schemas and entities in the model file:
    /// &lt;Schema guid="..." name="..." vendor="..." writeAccess="Public" documentation="..."&gt;
    ///   &lt;Field name="Text" type="String"/&gt; &lt;Field name="Ids" type="ElementId" container="Array"/&gt;
    ///   &lt;Field name="Switches" type="Boolean" container="Map" key="String"/&gt; &lt;/Schema&gt;
    /// and on an element &lt;Entity schema="guid"&gt;&lt;Field name="Text"&gt;value&lt;/Field&gt;
    ///   &lt;Field name="Ids"&gt;&lt;Item&gt;5&lt;/Item&gt;&lt;/Field&gt; &lt;Field name="Switches"&gt;&lt;Item key="A"&gt;True&lt;/Item&gt;&lt;/Field&gt;&lt;/Entity&gt;.
    /// Field types are named as in System or Autodesk.Revit.DB (String, Boolean, Int32, Double, Guid, ElementId, XYZ).
    /// </summary>
    internal static class StorageXml
    {
        /// <summary>The session's schema of the GUID, or a new one as the model file declares it.</summary>
        internal static Schema ReadSchema(XElement x)
        {
            Guid guid = new Guid((string)x.Attribute("guid"));
            Schema schema = Schema.Lookup(guid);
            if (schema != null)
                return schema;
            SchemaBuilder builder = new SchemaBuilder(guid);
            builder.SetSchemaName((string)x.Attribute("name") ?? "");
            builder.SetVendorId((string)x.Attribute("vendor"));
            builder.SetDocumentation((string)x.Attribute("documentation"));
            AccessLevel access;
            if (Enum.TryParse((string)x.Attribute("writeAccess") ?? "", out access))
                builder.SetWriteAccessLevel(access);
            foreach (XElement f in x.Elements("Field"))
            {
                ContainerType container;
                Enum.TryParse((string)f.Attribute("container") ?? "", out container);
                string key = (string)f.Attribute("key");
                builder.Fields.Add(new FieldBuilder((string)f.Attribute("name"), TypeNamed((string)f.Attribute("type")), container, key == null ? null : TypeNamed(key)));
            }
            return builder.Finish();
        }

        internal static XElement WriteSchema(Schema schema)
        {
            XElement x = new XElement("Schema", new XAttribute("guid", schema.GUID), new XAttribute("name", schema.SchemaName ?? ""));
            if (schema.VendorId != null) x.Add(new XAttribute("vendor", schema.VendorId));
            x.Add(new XAttribute("writeAccess", schema.WriteAccessLevel));
            if (schema.Documentation != null) x.Add(new XAttribute("documentation", schema.Documentation));
            foreach (Field field in schema.Fields)
            {
                XElement f = new XElement("Field", new XAttribute("name", field.FieldName), new XAttribute("type", field.ValueType.Name));
                if (field.ContainerType != ContainerType.Simple) f.Add(new XAttribute("container", field.ContainerType));
                if (field.KeyType != null) f.Add(new XAttribute("key", field.KeyType.Name));
                x.Add(f);
            }
            return x;
        }

        internal static Entity ReadEntity(XElement x)
        {
            Schema schema = Schema.Lookup(new Guid((string)x.Attribute("schema")));
            if (schema == null)
                throw new System.IO.InvalidDataException("An entity of the schema " + (string)x.Attribute("schema") + ", which the model file does not declare.");
            Entity entity = new Entity(schema);
            foreach (XElement f in x.Elements("Field"))
            {
                Field field = schema.GetField((string)f.Attribute("name"));
                if (field == null)
                    throw new System.IO.InvalidDataException("The schema \"" + schema.SchemaName + "\" has no field \"" + (string)f.Attribute("name") + "\".");
                object value;
                if (field.ContainerType == ContainerType.Array)
                {
                    IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(field.ValueType));
                    foreach (XElement item in f.Elements("Item")) list.Add(Parse(field.ValueType, item.Value));
                    value = list;
                }
                else if (field.ContainerType == ContainerType.Map)
                {
                    IDictionary map = (IDictionary)Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(field.KeyType, field.ValueType));
                    foreach (XElement item in f.Elements("Item")) map[Parse(field.KeyType, (string)item.Attribute("key"))] = Parse(field.ValueType, item.Value);
                    value = map;
                }
                else
                    value = Parse(field.ValueType, f.Value);
                entity.SetValue(field, value);
            }
            return entity;
        }

        internal static XElement WriteEntity(Entity entity)
        {
            XElement x = new XElement("Entity", new XAttribute("schema", entity.Schema.GUID));
            foreach (Field field in entity.Schema.Fields)
            {
                object value = entity.ValueOf(field);
                if (value == null)
                    continue;
                XElement f = new XElement("Field", new XAttribute("name", field.FieldName));
                if (field.ContainerType == ContainerType.Array)
                    foreach (object item in (IList)value) f.Add(new XElement("Item", Format(item)));
                else if (field.ContainerType == ContainerType.Map)
                    foreach (DictionaryEntry item in (IDictionary)value) f.Add(new XElement("Item", new XAttribute("key", Format(item.Key)), Format(item.Value)));
                else
                    f.Value = Format(value);
                x.Add(f);
            }
            return x;
        }

        /// <summary>A field's value as text: lists as [a, b], maps as {key=value, ...}.</summary>
        internal static string Text(Field field, object value)
        {
            if (value == null)
                return "";
            if (field.ContainerType == ContainerType.Array)
                return "[" + string.Join(", ", ((IList)value).Cast<object>().Select(Format).ToArray()) + "]";
            if (field.ContainerType == ContainerType.Map)
            {
                List<string> items = new List<string>();
                foreach (DictionaryEntry item in (IDictionary)value) items.Add(Format(item.Key) + "=" + Format(item.Value));
                return "{" + string.Join(", ", items.ToArray()) + "}";
            }
            return Format(value);
        }

        private static Type TypeNamed(string name)
        {
            Type type = Type.GetType("System." + name) ?? typeof(Element).Assembly.GetType("Autodesk.Revit.DB." + name);
            if (type == null)
                throw new System.IO.InvalidDataException("Unknown field type \"" + name + "\" in the model file.");
            return type;
        }

        private static string Format(object value)
        {
            XYZ point = value as XYZ;
            if (point != null)
                return Location.Text(point);
            if (value is double)
                return ((double)value).ToString("R", CultureInfo.InvariantCulture);
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static object Parse(Type type, string text)
        {
            if (type == typeof(ElementId))
                return new ElementId(int.Parse(text, CultureInfo.InvariantCulture));
            if (type == typeof(Guid))
                return new Guid(text);
            if (type == typeof(XYZ))
            {
                double[] c = text.Split(',').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                return new XYZ(c[0], c[1], c[2]);
            }
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
