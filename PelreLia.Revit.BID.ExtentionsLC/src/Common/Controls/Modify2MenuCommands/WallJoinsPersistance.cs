/*
 * Stores, reads and removes wall-end join data on a Revit wall through Extensible Storage. Writing
 * looks up the schema by its fixed GUID and builds it with three fields if it is absent. It then
 * fills an entity with a version number, an element id and the wall-end dictionary serialized as
 * XML, and attaches that entity to the wall. Reading and deleting find the schema by name through
 * MySchema with the wall as the only element, so they act only when that lookup returns a schema.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.ApplicationServices;
using PelreLia.Revit.BID.ExtentionsLC.BID.WallJoins;
using PelreLia.Revit.BID.ExtentionsLC.BID.WallJoins.Enums;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using PelreLia.Revit.BID.ExtentionsLC.Common.FormSettings;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2MenuCommands
{
    public class WallJoinsPersistance
    {
        public static void SetWallJoinInformation(Wall wall, PelreLia.Revit.BID.ExtentionsLC.BID.WallJoins.WallEnds information)
        {
            SetSchemaEntity(wall, information);
        }

        public static PelreLia.Revit.BID.ExtentionsLC.BID.WallJoins.WallEnds GetWallJoinInformation (Wall wall)
        {
            // The object is only returned when a valid entity is found; every other path returns
            // null.
            var wallEnds = new PelreLia.Revit.BID.ExtentionsLC.BID.WallJoins.WallEnds();

            var SchemaName = "WallJoinsSchema";
            var elemsList = new List<Element> { wall };
            var schema = MySchema.GetSchemaByNameAndValidEntityByElements(SchemaName, elemsList);
            if (schema != null)
            {
                var entity = wall.GetEntity(schema);
                if (entity.IsValid())
                {
                    // The version field is a double declared with a number unit type, so it must
                    // be read with a display unit, matching the one used when it is written.
                    wallEnds.Ver = entity.Get<double>("SchemaVersion", DisplayUnitType.DUT_GENERAL);
                    wallEnds.Id = entity.Get<ElementId>("WallId");
                    // The XML string is turned back into a dictionary keyed by WallEndType; the
                    // "as" cast yields null if the result is of another type.
                    wallEnds.wallEnds = Serializer.DeserializeXml(entity.Get<string>("WallEnds"), typeof(SerializableDictionary<WallEndType, PelreLia.Revit.BID.ExtentionsLC.BID.WallJoins.WallEndInformation>)) as SerializableDictionary<WallEndType, PelreLia.Revit.BID.ExtentionsLC.BID.WallJoins.WallEndInformation>;

                    return wallEnds;
                }
            }
            return null;
        }

        public static void DeleteWallJoinsInformation (Wall wall)
        {
            // Any exception during lookup or deletion is swallowed, so callers get no signal of
            // failure.
            try
            {
                var SchemaName = "WallJoinsSchema";
                var elemsList = new List<Element> {wall};
                var schema = MySchema.GetSchemaByNameAndValidEntityByElements(SchemaName, elemsList);
                if (schema != null)
                {
                    wall.DeleteEntity(schema);
                }
            }
            catch{ }
        }

        public static void SetSchemaEntity (Wall wall, PelreLia.Revit.BID.ExtentionsLC.BID.WallJoins.WallEnds information)
        {
            // The name is used only when the schema has to be built; an existing schema is found
            // by GUID alone.
            Schema schema = CreateAccesSchema("WallJoinsSchema", new System.Guid(WallJoinsGlobalParameters.SchemaGuid), information);
            if (schema != null)
            {
                Entity entity = new Entity(schema);
                entity.Set<double>("SchemaVersion", information.Ver, DisplayUnitType.DUT_GENERAL);
                entity.Set<ElementId>("WallId", information.Id);
                entity.Set<String>("WallEnds", Serializer.SerializeXml(information.wallEnds));

                // Changing an element requires an open Revit transaction around this call.
                wall.SetEntity(entity);
            }
        }

        public static Schema CreateAccesSchema(string schemaName, System.Guid guid, PelreLia.Revit.BID.ExtentionsLC.BID.WallJoins.WallEnds information)
        {
            // Lookup returns a schema already known in this session, so the schema is built only
            // on first use.
            Schema schema = Schema.Lookup(guid);
            if (schema == null)
            {
                schema = CreateSchema(schemaName, guid, information);
            }
            return schema;
        }

        public static Schema CreateSchema(string SchemaName, System.Guid guid, PelreLia.Revit.BID.ExtentionsLC.BID.WallJoins.WallEnds information)
        {
            SchemaBuilder schemaBuilder = new SchemaBuilder(guid);
            schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
            // With vendor-level write access, only an add-in whose vendor id matches the one set
            // below can write entities of this schema.
            schemaBuilder.SetWriteAccessLevel(AccessLevel.Vendor);

            schemaBuilder.SetVendorId("VNDR");

            FieldBuilder fieldBuilder = schemaBuilder.AddSimpleField("SchemaVersion", typeof(double));
            // Double fields need a unit type, which is why every Get and Set of this field passes
            // a display unit.
            fieldBuilder.SetUnitType(UnitType.UT_Number);

            schemaBuilder.AddSimpleField("WallId", typeof(ElementId));
            schemaBuilder.AddSimpleField("WallEnds", typeof(string));

            schemaBuilder.SetSchemaName(SchemaName);
            return schemaBuilder.Finish();
        }
    }
}
