/*
 * Stores per-wall split data in Revit extensible storage as an entity with a double version field
 * and a string field holding an XML-serialized dictionary keyed by wall end. Writing looks the
 * schema up by its fixed GUID, builds it on first use, then replaces the wall's entity. Reading
 * and deleting find the schema through a name-based helper and do nothing when it returns null.
 * Writes and deletes change the document, so they need an open transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;

using System.Xml.Serialization;
using Autodesk.Revit.DB.ExtensibleStorage;

using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using PelreLia.Revit.BID.ExtentionsLC.BID.WallJoins.Enums;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.Common.FormSettings;

namespace PelreLia.Revit.BID.ExtentionsLC.BID.WallSplits
{
	/// <summary>
	/// update this informatiosn after any modification in the schemas
	/// </summary>
	public static class WallSplitsGlobalParameters
	{
		public const string SchemaField = "WallSplitsInformation";
		public const string SchemaName = "tools4Revit_WallSplitsSchema";
		/// <summary>
		/// Parsed with new Guid on every write, so a malformed string throws FormatException in
		/// SetSchemaEntity.
		/// </summary>
		public static string SchemaGuid = "50FD6FBB-B490-4D92-A9FA-AEA91372C018";
	}

	public class WallSplitPersistance
	{
		public static void SetWallSplitsInformation(Wall wall, WallSplitPersitInformation information)
		{
			SetSchemaEntity(wall, information);
		}

		public static WallSplitPersitInformation GetWallSplitsInformation(Wall wall)
		{
			WallSplitPersitInformation info = new WallSplitPersitInformation();

			string SchemaName = WallSplitsGlobalParameters.SchemaName;
			Autodesk.Revit.DB.ExtensibleStorage.Schema schema;
			Autodesk.Revit.DB.ExtensibleStorage.Entity entity;

			List < Element > Elements = new List < Element > ();
			Elements.Add ( wall );

			// The helper receives a one-element list holding only this wall. A null result makes
			// the method return null.
			schema = MySchema.GetSchemaByNameAndValidEntityByElements (SchemaName, Elements);

			if (schema != null)
			{
				entity = wall.GetEntity (schema);

				// GetEntity yields an invalid entity when the wall holds none for this schema, and
				// that case also ends in null.
				if (entity.IsValid () == true)
				{

					// The field names and the unit type must match what CreateSchema defined, or
					// the Get call throws.
					info.SchemaVersion = entity.Get < double > ("SchemaVersion", DisplayUnitType.DUT_GENERAL);
					// The result is cast with as, so a deserialized object of another type leaves
					// WallEndsSplits null instead of throwing.
					info.WallEndsSplits = Serializer.DeserializeXml (entity.Get < string > ("WallEndsSplits"), typeof (SerializableDictionary < WallEndType, WallSplitPersitInfo >)) as SerializableDictionary < WallEndType, WallSplitPersitInfo >;

					return info;
				}
			}

			return null;

		}

        public static void DeleteWallSplitsInformation(Wall wall)
        {

            // Every exception is swallowed, so a failed delete, for example one made with no open
            // transaction, goes unreported to the caller.
            try
            {
                // delete any information about the wall splits, to avoid any future problems

                string SchemaName = WallSplitsGlobalParameters.SchemaName;
                Autodesk.Revit.DB.ExtensibleStorage.Schema schema;

                List<Element> Elements = new List<Element>();
                Elements.Add(wall);

                schema = MySchema.GetSchemaByNameAndValidEntityByElements(SchemaName, Elements);

                if (schema != null)
                {
                    wall.DeleteEntity(schema);
                }
            }
            catch
            {
                // do nothing, this goes on bulk mode
            }


        }


		public static void SetSchemaEntity(Wall wall, WallSplitPersitInformation information)
		{


            // create / retrieve the schema
            Autodesk.Revit.DB.ExtensibleStorage.Schema schema = CreateAccesSchema(WallSplitsGlobalParameters.SchemaName, new Guid(WallSplitsGlobalParameters.SchemaGuid), information);


            if (schema != null)
            {
                // A new entity is built each time, and SetEntity overwrites any entity of the same
                // schema already on the wall.
                Autodesk.Revit.DB.ExtensibleStorage.Entity entity = new Autodesk.Revit.DB.ExtensibleStorage.Entity(schema);
                entity.Set < double > ("SchemaVersion", information.SchemaVersion, DisplayUnitType.DUT_GENERAL);
				entity.Set < string > ("WallEndsSplits", Serializer.SerializeXml (information.WallEndsSplits));

                wall.SetEntity(entity);
            }

		}


		#region generate schemas



		public static Autodesk.Revit.DB.ExtensibleStorage.Schema CreateAccesSchema(string schemaName, Guid guid, WallSplitPersitInformation information)
        {
            // Lookup is tried first because building a second schema with an existing GUID fails.
            Autodesk.Revit.DB.ExtensibleStorage.Schema schema = Autodesk.Revit.DB.ExtensibleStorage.Schema.Lookup(guid);


            if (schema == null)
			{
				schema = CreateSchema (schemaName, guid, information);

				
            }

            return schema;
        }

        public static Autodesk.Revit.DB.ExtensibleStorage.Schema CreateSchema(string SchemaName, Guid guid, WallSplitPersitInformation information)
        {
            SchemaBuilder builder = new SchemaBuilder(guid);
            builder.SetReadAccessLevel(AccessLevel.Public);
            builder.SetWriteAccessLevel(AccessLevel.Public);
            builder.SetVendorId("EXMP");

            FieldBuilder fieldBuilder;

            fieldBuilder = builder.AddSimpleField("SchemaVersion", typeof(double));
			// Double fields need a unit type, which is why Set and Get pass DUT_GENERAL for
			// SchemaVersion.
			fieldBuilder.SetUnitType (UnitType.UT_Number);

            builder.AddSimpleField ("WallEndsSplits", typeof (string));


            builder.SetSchemaName(SchemaName);
            
            return builder.Finish();
        }


        #endregion generate schemas

	}
}
