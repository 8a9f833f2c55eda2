/*
 * Adds one DataTable column for each public field of a given class, named after the field. Columns
 * that already exist are left unchanged.
 */
using System;
using System.Data;
using System.Linq;
using System.Reflection;

namespace PelreLia.Revit.BID.ExtentionsLC.Utilities
{
    public class ReflectionUtilities
    {
        public static void GetDataColumnsFromClass<dataClass>(ref DataTable table) where dataClass : class
        {
            try
            {
                var typeTmp = typeof(dataClass);
                var props = typeTmp.GetFields();
                foreach (var p in props)
                {
                    if (!table.Columns.Contains(p.Name))
                    {
                        // A nullable field gets its underlying type, so an int? field produces an
                        // Int32 column that accepts DBNull.
                        var column = new DataColumn(p.Name, Nullable.GetUnderlyingType(p.FieldType) ?? p.FieldType);
                        table.Columns.Add(column);
                    }                    
                }
            }
            catch
            {
                throw;
            }
        }
    }
}
