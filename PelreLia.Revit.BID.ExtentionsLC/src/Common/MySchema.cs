using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace PelreLia.Revit.BID.ExtentionsLC.Common
{
    /// <summary>
    /// Extensible storage helpers: schemas with one field, holding (mostly XML) text on an
    /// element such as the project information.
    /// </summary>
    public static class MySchema
    {
        /// <summary>
        /// The schema of ParameterDataManager; its name is also the name of its only field.
        /// </summary>
        public static class ParameterDataManagerSchemaData
        {
            public const string SchemaName = "ParameterDataManagerSchemaData";
        }

        /// <summary>
        /// The schema loaded in this session under the GUID, or null.
        /// </summary>
        public static Schema GetSchema(Guid guid)
        {
            return Schema.Lookup(guid);
        }

        /// <summary>
        /// The schema under the GUID; when none is loaded, it is created with one public text
        /// field.
        /// </summary>
        public static Schema GetOrCreateSchema(string schemaName, Guid guid, string fieldName, string documentation)
        {
            Schema schema = Schema.Lookup(guid);
            if (schema == null)
            {
                schema = CreateSchema(schemaName, guid, fieldName, documentation, typeof(string), null);
            }
            return schema;
        }

        /// <summary>
        /// The schema of that name which one of the elements holds data of; when none does, a
        /// new schema (new GUID) with one public field of the given type. The unit type is set
        /// only on floating-point fields, the only ones that take one.
        /// </summary>
        public static Schema GetOrCreateSchema(string schemaName, Element[] elements, UnitType unitType, string fieldName, string documentation, Type fieldType)
        {
            Schema schema = GetSchemaByNameAndValidEntityByElements(schemaName, elements);
            if (schema == null)
            {
                schema = CreateSchema(schemaName, Guid.NewGuid(), fieldName, documentation, fieldType, unitType);
            }
            return schema;
        }

        /// <summary>
        /// Among the loaded schemas of that name, the first that one of the elements holds a
        /// valid entity of; null when none.
        /// </summary>
        public static Schema GetSchemaByNameAndValidEntityByElements(string schemaName, IEnumerable<Element> elements)
        {
            foreach (Schema schema in Schema.ListSchemas())
            {
                if (schema.SchemaName != schemaName)
                {
                    continue;
                }
                foreach (Element element in elements)
                {
                    if (element == null)
                    {
                        continue;
                    }
                    Entity entity = element.GetEntity(schema);
                    if (entity != null && entity.IsValid())
                    {
                        return schema;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The text in the field of the element's entity; null when there is no schema or the
        /// element holds no entity of it.
        /// </summary>
        public static string GetEntityValueString(Schema schema, Element element, string fieldName)
        {
            if (schema == null || element == null)
            {
                return null;
            }
            Entity entity = element.GetEntity(schema);
            if (entity == null || !entity.IsValid())
            {
                return null;
            }
            return entity.Get<string>(schema.GetField(fieldName));
        }

        /// <summary>
        /// Stores the text in the field; the element's former entity of the schema is replaced.
        /// </summary>
        public static void SetSchemaEntity(Schema schema, Element element, string fieldName, string value)
        {
            Entity entity = new Entity(schema);
            entity.Set<string>(schema.GetField(fieldName), value);
            element.SetEntity(entity);
        }

        /// <summary>
        /// Erases the schema of the GUID with the data of every element that holds it.
        /// </summary>
        public static void EraseSchemaAndAllEntities(string guid)
        {
            Schema schema = Schema.Lookup(new Guid(guid));
            if (schema != null)
            {
                Schema.EraseSchemaAndAllEntities(schema, false);
            }
        }

        private static Schema CreateSchema(string schemaName, Guid guid, string fieldName, string documentation, Type fieldType, UnitType? unitType)
        {
            SchemaBuilder schemaBuilder = new SchemaBuilder(guid);
            schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
            schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);
            schemaBuilder.SetSchemaName(schemaName);
            schemaBuilder.SetDocumentation(documentation);
            FieldBuilder fieldBuilder = schemaBuilder.AddSimpleField(fieldName, fieldType);
            if (unitType.HasValue && (fieldType == typeof(double) || fieldType == typeof(float) || fieldType == typeof(XYZ) || fieldType == typeof(UV)))
            {
                fieldBuilder.SetUnitType(unitType.Value);
            }
            return schemaBuilder.Finish();
        }
    }
}
