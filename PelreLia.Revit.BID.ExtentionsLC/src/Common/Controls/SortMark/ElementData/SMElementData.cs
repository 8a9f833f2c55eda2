/*
 * Stores a string-to-string dictionary on a Revit element through extensible storage. Save writes
 * every pair as an Item element, with the key in its Name attribute, under one XML root, and puts
 * that text into a single string field. Load reads the field back and parses it into a new
 * dictionary. Both go through GetSchema, which reuses the schema registered under the fixed GUID
 * or builds it with the given field.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.ElementData
{
    /// <summary>
    /// The sort-mark data an element keeps between runs: named texts (one serialized SMLastSortData
    /// per category and mark parameter), kept as XML in the element's extensible storage, in the
    /// string field of the given name.
    /// </summary>
    public class SMElementData : Dictionary<string, string>
    {
        /// <summary>
        /// Fixed so that data saved in one session is found under the same schema in later ones.
        /// </summary>
        private static readonly Guid SchemaGuid = new Guid("6B1E0C52-3F0D-4A8E-9C51-5D2A7C1F4E93");

        public SMElementData()
        {
        }

        private static Schema GetSchema(string fieldName)
        {
            // Reuses a schema already registered under this GUID; only when none exists is one
            // built with the given field name.
            Schema schema = Schema.Lookup(SchemaGuid);
            if (schema != null)
                return schema;
            var builder = new SchemaBuilder(SchemaGuid);
            builder.SetSchemaName("SMElementData");
            builder.SetReadAccessLevel(AccessLevel.Public);
            builder.SetWriteAccessLevel(AccessLevel.Public);
            builder.AddSimpleField(fieldName, typeof(string));
            return builder.Finish();
        }

        /// <summary>
        /// Null when the element holds no readable data.
        /// </summary>
        public static SMElementData Load(Element element, string fieldName)
        {
            // Any exception while reading or parsing gives null, the same result as an element
            // that holds no data.
            try
            {
                Entity entity = element.GetEntity(GetSchema(fieldName));
                if (entity == null || !entity.IsValid())
                    return null;
                string content = entity.Get<string>(fieldName);
                if (string.IsNullOrEmpty(content))
                    return null;
                var data = new SMElementData();
                foreach (XElement item in XElement.Parse(content).Elements("Item"))
                    data[(string)item.Attribute("Name")] = item.Value;
                return data;
            }
            catch
            {
                return null;
            }
        }

        public void Save(Element element, string fieldName)
        {
            var root = new XElement("SMElementData");
            foreach (KeyValuePair<string, string> item in this)
                root.Add(new XElement("Item", new XAttribute("Name", item.Key), item.Value));
            var entity = new Entity(GetSchema(fieldName));
            entity.Set<string>(fieldName, root.ToString(SaveOptions.DisableFormatting));
            // Replaces what the element held under this schema with the full dictionary. Revit
            // allows this only inside an open transaction on the element's document.
            element.SetEntity(entity);
        }
    }
}
