/*
 * Switches off dynamic update data kept in extensible storage on the project information element.
 * TurnOffRevitExtensionsDynamicUpdate finds the schema by GUID through
 * GetRevitExtensionsDynamicUpdateSchema and reads the entity stored under it. It then clears the
 * global flag and writes a map that disables four reinforcement extensions. It does nothing when
 * the schema is not loaded or no valid entity exists, and it swallows any exception.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.REX
{
  public  class RevitExtensionsDynamicUpdate
    {
        public static string ExtensionsDynamicUpdateSchemaGUID = "a374c6a6-0384-41a3-b052-7947262d222f";
        public static string FieldEnableDynamicUpdate = "EnableDynamicUpdate";
        public static string FieldEnableDynamicUpdateExtensions = "DynamicUpdateExtensions";

        /// <summary>
        /// SetEntity changes the document, so callers need an open transaction. The map written
        /// replaces the stored one and holds only these four keys.
        /// </summary>
        public static void TurnOffRevitExtensionsDynamicUpdate(Document doc)
        {
            try
            {
                var schema = GetRevitExtensionsDynamicUpdateSchema();
                if (schema !=null && doc!=null && doc.ProjectInformation!=null)
                {
                    var entity = doc.ProjectInformation.GetEntity(schema);
                    // An element with no stored data for the schema yields an entity that is not
                    // valid, so the write is skipped.
                    if (entity!=null && entity.IsValid())
                    {
                        entity.Set<bool>(FieldEnableDynamicUpdate, false);
                        IDictionary<string, bool> d = new Dictionary<string, bool>();
                        d["DReinfBeam"] = false;
                        d["DReinfColumn"] = false;
                        d["DReinfFootingSpread"] = false;
                        d["DReinfWall"] = false;
                        entity.Set<IDictionary<string, bool>>(FieldEnableDynamicUpdateExtensions, d);
                        doc.ProjectInformation.SetEntity(entity);
                    }
                }
            }
            catch
            {

            }

        }

        public static Schema GetRevitExtensionsDynamicUpdateSchema()
        {

            return Schema.Lookup(new Guid(ExtensionsDynamicUpdateSchemaGUID));
        }
    }
}
