using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.CalculateValue
{
    /// <summary>
    /// Creates the assemblies of the browser's "Create Assembly" command, one per group of
    /// elements, and collects the type name each new assembly is to get; the caller renames the
    /// assembly types afterwards in a second transaction.
    /// </summary>
    public class AssemblyCreationController
    {
        /// <summary>
        /// Creates an assembly of the given elements inside the caller's open transaction. The
        /// assembly is named after namingCategoryId (the first element's category when null). Its
        /// type name is the given name, or the running index when the name is empty; the index then
        /// moves on. Returns false when there is nothing to assemble or the host refuses.
        /// </summary>
        public bool CreateAssembly(ICollection<ElementId> ids, ElementId namingCategoryId, Document document, string name, ref int index, ref Dictionary<AssemblyInstance, string> typeNames)
        {
            List<ElementId> memberIds = ids.Where(x => x != null && x.IntegerValue != -1).Distinct().ToList();
            if (memberIds.Count == 0)
            {
                return false;
            }
            if (namingCategoryId == null)
            {
                Element first = document.GetElement(memberIds[0]);
                if (first == null || first.Category == null)
                {
                    return false;
                }
                namingCategoryId = first.Category.Id;
            }
            try
            {
                AssemblyInstance assembly = AssemblyInstance.Create(document, memberIds, namingCategoryId);
                typeNames[assembly] = string.IsNullOrWhiteSpace(name) ? index.ToString() : name;
                index++;
                return true;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" CreateAssembly ", ex);
                return false;
            }
        }

        /// <summary>
        /// True when the type name already starts with the wanted name, so the type needs no
        /// renaming.
        /// </summary>
        public bool IsAssemblyTypeNameStartingWithString(string assemblyTypeName, string name)
        {
            return !string.IsNullOrEmpty(assemblyTypeName) && !string.IsNullOrEmpty(name) &&
                   assemblyTypeName.StartsWith(name, StringComparison.Ordinal);
        }
    }
}
