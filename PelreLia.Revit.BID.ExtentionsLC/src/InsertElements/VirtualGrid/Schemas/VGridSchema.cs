using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using PelreLia.Revit.BID.ExtentionsLC.InsertElements.Grouping;
using PelreLia.Revit.BID.ExtentionsLC.InsertElements.VirtualGrid.Binding;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.InsertElements.VirtualGrid.Schemas
{
    /// <summary>
    /// The extensible storage schema that marks the members of a virtual grid: the grid id
    /// ("GroupID"), the member's place in the grid with the grid settings and binding
    /// ("ElementInfo", XML of a MepSchemaSubclass) and the room or space it was made in
    /// ("SpaceInfo", its UniqueId).
    /// </summary>
    public static class VGridSchema
    {
        /// <summary>
        /// The schema under its fixed GUID; it is created when not yet loaded.
        /// </summary>
        public static Schema GetSchema()
        {
            Guid guid = new Guid(GlobalParametersVG.VirtualGridSchemaGuid);
            Schema schema = Schema.Lookup(guid);
            if (schema != null)
                return schema;

            SchemaBuilder schemaBuilder = new SchemaBuilder(guid);
            schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
            schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);
            schemaBuilder.SetSchemaName(GlobalParametersVG.VirtualGridSchemaName);
            schemaBuilder.SetDocumentation("Virtual grid members");
            schemaBuilder.AddSimpleField("GroupID", typeof(string));
            schemaBuilder.AddSimpleField("ElementInfo", typeof(string));
            schemaBuilder.AddSimpleField("SpaceInfo", typeof(string));
            return schemaBuilder.Finish();
        }

        /// <summary>
        /// Tags the instance as the member at (xIndex, yIndex) of the grid groupName; gridInfo is
        /// the grid settings as XML.
        /// </summary>
        public static void SetSchemaFieldsSubComponents(FamilyInstance fi, string groupName, int xIndex, int yIndex, string gridInfo,
            SpatialElement spatialElement, GroupToGroupBinding binding, LockedGroupExtendInfo extendInfo)
        {
            VirtualGridInfo virtualGridInfo = null;
            if (!string.IsNullOrEmpty(gridInfo))
                virtualGridInfo = Serializer.DeserializeXml(gridInfo, typeof(VirtualGridInfo)) as VirtualGridInfo;

            MepSchemaSubclass elementInfo = new MepSchemaSubclass(xIndex, yIndex, false, virtualGridInfo, extendInfo);
            elementInfo.binding = binding;

            Schema schema = GetSchema();
            Entity entity = new Entity(schema);
            entity.Set<string>("GroupID", groupName);
            entity.Set<string>("ElementInfo", Serializer.SerializeXml(elementInfo));
            entity.Set<string>("SpaceInfo", spatialElement != null ? spatialElement.UniqueId : "");
            fi.SetEntity(entity);
        }
    }
}
