/*
 * Provides static helpers that read and change the members of Revit assembly instances through
 * their element ids, and that find the assembly a view belongs to. Every method catches its
 * exceptions. The member-editing methods log failures through DebugUtilities and leave the
 * assembly as it was. The lookups return null or an empty list on failure. Changing members edits
 * the document, so Revit expects these calls inside an open transaction.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsLC.Common;

namespace PelreLia.Revit.BID.ExtentionsLC.Utilities
{
    public class AssemblyInstanceUtilities
    {
        /// <summary>
        /// change member based on member
        /// </summary>
        /// <param name="assemblyInstance"></param>
        /// <param name="member"></param>
        public static void AddMember(ref AssemblyInstance assemblyInstance, Element member)
        {
            try
            {
                if (assemblyInstance != null && member != null)
                {
                    List<ElementId> elementIdsToAdd = new List<ElementId> { member.Id};
                    assemblyInstance.AddMemberIds(elementIdsToAdd);
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" AddMember(ref AssemblyInstance assemblyInstance, Element member)  ", ex);
            }
        }

        /// <summary>
        /// change member based on member
        /// </summary>
        /// <param name="assemblyInstance"></param>
        /// <param name="membersToAdd"></param>
        public static void AddMembers(ref AssemblyInstance assemblyInstance, List<Element> membersToAdd)
        {
            try
            {
                if (assemblyInstance != null && membersToAdd != null)
                {
                    List<ElementId> elementIdsToAdd = membersToAdd.Select(x => x.Id).ToList();
                    assemblyInstance.AddMemberIds(elementIdsToAdd);
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" AddMembers(ref AssemblyInstance assemblyInstance, List<Element> membersToAdd)  ", ex);
            }
        }

        /// <summary>
        /// delete member based on member
        /// </summary>
        /// <param name="assemblyInstance"></param>
        /// <param name="membersToDelete"></param>
        public static void RemoveMembers(ref AssemblyInstance assemblyInstance, List<Element> membersToDelete)
        {
            try
            {
                if (assemblyInstance != null && membersToDelete != null)
                {
                    List<ElementId> elementIdsToRemove = membersToDelete.Select(x => x.Id).ToList();
                    assemblyInstance.RemoveMemberIds(elementIdsToRemove);
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" DeleteMembers(ref AssemblyInstance assemblyInstance, List<Element> membersToDelete)  ", ex);
            }
        }

        /// <summary>
        /// When the source view belongs to an assembly, the destination view is added as a member
        /// of that same assembly. A null source view throws here, and the exception is logged.
        /// </summary>
        public static void CopyAssemblyInstanceId(View source, ref View destination)
        {
            try
            {
                if (source.AssociatedAssemblyInstanceId != ElementId.InvalidElementId)
                {
                    AssemblyInstance assemblyInstance = AssemblyInstanceUtilities.GetAssemblyInstance(source);
                    AssemblyInstanceUtilities.AddMember(ref assemblyInstance, destination);
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
        }

        /// <summary>
        /// Returns null when the view is null, has no associated assembly, resolves to an element
        /// that is not an AssemblyInstance, or when the lookup throws.
        /// </summary>
        public static AssemblyInstance GetAssemblyInstance(View view)
        {
            AssemblyInstance result = null;
            try
            {
                if (view != null)
                {
                    if (view.AssociatedAssemblyInstanceId != ElementId.InvalidElementId)
                    {
                        result = ElementInfoCS.GetElement(view.Document, view.AssociatedAssemblyInstanceId) as AssemblyInstance;
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
                return null;
            }
            return result;
        }

        /// <summary>
        /// Resolves each member id to its element. Ids that resolve to null or throw are skipped
        /// one by one, so the other members are still returned. The result is never null and is
        /// empty for a null assembly.
        /// </summary>
        public static List<Element> GetMembers(AssemblyInstance assemblyInstance)
        {
            List<Element> result = new List<Element>();
            try
            {
                if (assemblyInstance != null)
                {
                    List<ElementId> memberIds = assemblyInstance.GetMemberIds().ToList();
                    foreach (ElementId memberId in memberIds)
                    {
                        try
                        {
                            Element elem = ElementInfoCS.GetElement(assemblyInstance.Document, memberId);
                            if (elem != null)
                            {
                                result.Add(elem);
                            }
                        }
                        catch
                        {
                        }
                    }

                }
            }
            catch
            {
            }
            return result;
        }
    }
}
