// Stand-in for the host's API (Revit), written from the add-in's calls: extensible storage (schemas kept by GUID, their fields, and the entities stored on elements).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public enum AccessLevel
    {
        Public = 1,
        Vendor = 2,
        Application = 3
    }

    public class Field
    {
        internal Field(Schema schema, string fieldName, Type valueType, UnitType unitType)
        {
            Schema = schema;
            FieldName = fieldName;
            ValueType = valueType;
            UnitType = unitType;
        }

        public Schema Schema { get; private set; }

        public string FieldName { get; private set; }

        public Type ValueType { get; private set; }

        public UnitType UnitType { get; private set; }
    }

    public class FieldBuilder
    {
        internal FieldBuilder(string fieldName, Type valueType)
        {
            FieldName = fieldName;
            ValueType = valueType;
        }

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
                _fields.Add(new Field(this, field.FieldName, field.ValueType, field.UnitType));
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
        /// Removes the schema; the entities stored with it are gone with it (EntityStore hands out only entities of registered schemas).
        /// </summary>
        public static void EraseSchemaAndAllEntities(Schema schema, bool overrideWriteAccessWithUserPermission)
        {
            if (schema == null)
                throw new Autodesk.Revit.Exceptions.ArgumentNullException("schema");
            if (Lookup(schema.GUID) == schema)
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
                _values.Add(value.Key, value.Value);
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
            return Get<T>(fieldName);
        }

        public T Get<T>(Field field, DisplayUnitType unitType)
        {
            return Get<T>(field.FieldName);
        }

        public void Set<T>(string fieldName, T value)
        {
            Field field = CheckField(fieldName);
            if (field.ValueType != typeof(T))
                throw new Autodesk.Revit.Exceptions.ArgumentException("The field \"" + fieldName + "\" holds " + field.ValueType.Name + ", not " + typeof(T).Name + ".");
            _values[fieldName] = value;
        }

        public void Set<T>(Field field, T value)
        {
            Set<T>(field.FieldName, value);
        }

        public void Set<T>(string fieldName, T value, DisplayUnitType unitType)
        {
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
    /// The entities each element holds, one per schema; Element.GetEntity/SetEntity/DeleteEntity call it.
    /// </summary>
    internal static class EntityStore
    {
        private static readonly ConditionalWeakTable<Element, Dictionary<Guid, Entity>> _entities = new ConditionalWeakTable<Element, Dictionary<Guid, Entity>>();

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
            _entities.GetOrCreateValue(element)[entity.Schema.GUID] = new Entity(entity);
        }

        public static bool Delete(Element element, Schema schema)
        {
            return schema != null && _entities.GetOrCreateValue(element).Remove(schema.GUID);
        }
    }
}
