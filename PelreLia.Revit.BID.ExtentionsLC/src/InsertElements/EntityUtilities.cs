using System;
using System.Collections.Generic;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace PelreLia.Revit.BID.ExtentionsLC.InsertElements
{
    /// <summary>
    /// Reads extensible storage entities from one element and copies them onto others.
    /// </summary>
    public static class EntityUtilities
    {
        /// <summary>
        /// Get all entities of element
        /// </summary>
        // ReSharper disable once InconsistentNaming
        public static List<Entity> GetAllEntities(Element element)
        {
            // Callers always get a list, never null; null input or no schemas give an empty one.
            var returningData = new List<Entity>();

            //If element is null - return empty list
            if (element == null) return returningData;

            //Obtaining all the schemas that currently exist in the project
            var schemas = Schema.ListSchemas();

            //If no schemas - return empty list
            if (schemas == null) return returningData;

            //Iterating through all schemas
            foreach (var schema in schemas)
            {
                //if schema is null - continue
                if(schema == null)continue;

                //Obtaining entity of element
                var entity = element.GetEntity(schema);

                //If entity is null - continue
                if (entity == null) continue;

                //If entity is not valid - continue
                if (!entity.IsValid()) continue;

                //Adding entity to the output list
                returningData.Add(entity);
            }

            // Holds one entity per schema that has valid data on the element, in schema listing
            // order.
            return returningData;
        }

        /// <summary>
        /// Setting entities for list of elements
        /// </summary>
        // ReSharper disable once InconsistentNaming
        public static void SetEntities(List<Element> elements, List<Entity> entities)
        {
            //If one of the provided lists is null - do nothing
            if (elements == null || entities == null) return;

            //Iterating through all element
            foreach (var element in elements)
            {
                //Setting entities to the element
                SetEntities(element, entities);
            }
        }

        /// <summary>
        /// Setting entities for list of family instances
        /// </summary>
        // ReSharper disable once InconsistentNaming
        public static void SetEntities(List<FamilyInstance> elements, List<Entity> entities)
        {
            //If one of the provided lists is null - do nothing
            if (elements == null || entities == null) return;

            //Iterating through all element
            foreach (var element in elements)
            {
                //Setting entities to the element
                SetEntities(element, entities);
            }
        }

        /// <summary>
        /// Setting entities for element
        /// </summary>
        // ReSharper disable once InconsistentNaming
        public static void SetEntities(Element element, List<Entity> entities)
        {
            //If one of the provided lists is null - do nothing
            if (element == null || entities == null) return;

            //Iterating through all entities
            foreach (var entity in entities)
            {
                //If entity is null - continue
                if(entity == null)continue;

                //If entity is not valid - continue
                if (!entity.IsValid()) continue;

                // Each entity is set in its own try, so one failing schema is logged and the rest
                // are still copied.
                try
                {
                    // Entities of these two schemas are never copied; the GUID is uppercased so
                    // the string match does not depend on the case of the formatted GUID.
                    if (entity.Schema.GUID.ToString().ToUpper() == "580F22B8-8B8D-4C39-B7D4-88547D14CA57") continue;
                    if (entity.Schema.GUID.ToString().ToUpper() == "AC2D1A6E-012E-487D-A751-B81D63F92ADC") continue;

                    //Setting entity to the element
                    element.SetEntity(entity);
                }
                catch (Exception exception)
                {
                    //Debugging occurred exception
                    DebugUtilities.WriteLine(exception);
                }
            }
        }
    }
}
