using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using PelreLia.Revit.BID.ExtentionsLC.InsertElements.Grouping;
using PelreLia.Revit.BID.ExtentionsLC.InsertElements.VirtualGrid.Binding;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.InsertElements.VirtualGrid.Schemas
{
    /// <summary>
    /// The extensible storage schema that marks the members of a group of placed elements: the
    /// group name ("GroupName"), the member's place and binding ("TypeName", XML of a
    /// MepSchemaSubclass) and the room or space it was placed in ("SpaceInfo", its UniqueId).
    /// </summary>
    public static class GroupingSchema
    {
        /// <summary>
        /// The schema under its fixed GUID; it is created when not yet loaded.
        /// </summary>
        public static Schema GetSchema()
        {
            Guid guid = new Guid(GlobalParametersVG.schemaGroupingGUID);
            Schema schema = Schema.Lookup(guid);
            if (schema != null)
                return schema;

            SchemaBuilder schemaBuilder = new SchemaBuilder(guid);
            schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
            schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);
            schemaBuilder.SetSchemaName(GlobalParametersVG.schemaGroupingName);
            schemaBuilder.SetDocumentation("Groups of elements placed on virtual grids");
            schemaBuilder.AddSimpleField("GroupName", typeof(string));
            schemaBuilder.AddSimpleField("TypeName", typeof(string));
            schemaBuilder.AddSimpleField("SpaceInfo", typeof(string));
            return schemaBuilder.Finish();
        }

        /// <summary>
        /// Tags the instance as the member at (xIndex, yIndex) of the group groupName. The X index
        /// is also written to the integer parameter xParameterName when the instance has one; the
        /// grid settings come from the grid manager, when given.
        /// </summary>
        public static void SetSchemaFieldsXY(FamilyInstance fi, string xParameterName, int xIndex, int yIndex,
            GroupToGroupBinding binding, SpatialElement spatialElement, string groupName, IVirtualGridManager vgManager = null)
        {
            MepSchemaSubclass typeInfo = new MepSchemaSubclass(xIndex, yIndex, false,
                vgManager != null ? vgManager.GridInfo : null, vgManager != null ? vgManager.ExtendedInfo : null);
            typeInfo.binding = binding;

            Schema schema = GetSchema();
            Entity entity = new Entity(schema);
            entity.Set<string>("GroupName", groupName);
            entity.Set<string>("TypeName", Serializer.SerializeXml(typeInfo));
            entity.Set<string>("SpaceInfo", spatialElement != null ? spatialElement.UniqueId : "");
            fi.SetEntity(entity);

            Parameter xParameter = string.IsNullOrWhiteSpace(xParameterName) ? null : fi.LookupParameter(xParameterName);
            if (xParameter != null && !xParameter.IsReadOnly && xParameter.StorageType == StorageType.Integer)
                xParameter.Set(xIndex);
        }
    }
}
