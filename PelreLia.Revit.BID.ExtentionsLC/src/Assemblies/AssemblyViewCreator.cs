using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Assemblies
{
    /// <summary>
    /// Static helpers that build the full view set and a sheet for each assembly through
    /// AssemblyViewUtils, so the document must allow changes when they are called.
    /// </summary>
    public static class AssemblyViewCreator
    {
        /// <summary>
        /// Creates the assembly views and a sheet for each assembly and sets them to a scale of 100
        /// </summary>
        public static int CreateAllAssemblyViews(Document doc, List<ElementId> assemblyIds)
        {
            // Counts assemblies whose views and sheet were all created, not individual views; an
            // assembly that throws partway is not counted.
            int views = 0;

            try
            {
                // Create assembly views for each assembly           
                foreach (ElementId assemblyId in assemblyIds)
                {
                    // A failure on one assembly skips it, but views already created for it before
                    // the failure stay in the document.
                    try 
                    {
                        //Create the assembly views
                        View3D MyAssembly3DIso = AssemblyViewUtils.Create3DOrthographic(doc, assemblyId);
                        // Top, bottom and left elevations are made in that order, giving three
                        // detail sections per assembly.
                        ViewSection MyAssemblyElevationCameraA = AssemblyViewUtils.CreateDetailSection(
                            doc, assemblyId, AssemblyDetailViewOrientation.ElevationTop);
                        ViewSection MyAssemblyElevationCameraB = AssemblyViewUtils.CreateDetailSection(
                            doc, assemblyId, AssemblyDetailViewOrientation.ElevationBottom);
                        ViewSection MyAssemblyElevationCameraC = AssemblyViewUtils.CreateDetailSection(
                            doc, assemblyId, AssemblyDetailViewOrientation.ElevationLeft);
                        View MyAssemblyPartList = AssemblyViewUtils.CreatePartList(doc, assemblyId);
                        View MyAssemblyMaterialTakeoff = AssemblyViewUtils.CreateMaterialTakeoff(doc, assemblyId);
                        
                        // Set the views to a scale of 100
                        ViewUtilities.SetViewScale(MyAssembly3DIso, 100);

                        // The top, bottom and left sections all get the scale here.
                        ViewUtilities.SetViewScale(MyAssemblyElevationCameraA, 100);
                        ViewUtilities.SetViewScale(MyAssemblyElevationCameraB, 100);
                        ViewUtilities.SetViewScale(MyAssemblyElevationCameraC, 100);
                        
                        ViewUtilities.SetViewScale(MyAssemblyPartList, 100);
                        ViewUtilities.SetViewScale(MyAssemblyMaterialTakeoff, 100);

                        // Try to create sheet with title block if available
                        FamilySymbolSet titleBlocks = doc.TitleBlocks;
                        // With no title blocks the sheet is still created, using InvalidElementId
                        // in place of a title block.
                        if (titleBlocks.Size != 0)
                        {
                            foreach (FamilySymbol titleBlock in titleBlocks)
                            {
                                ViewSheet sheet = AssemblyViewUtils.CreateSheet(doc, assemblyId, titleBlock.Id);
                                ViewUtilities.SetViewScale(sheet, 100);
                                // Only the first title block in the set's enumeration order is
                                // used, so which one that is depends on the document.
                                break; // Just use the first title block
                            }
                        }
                        else
                        {
                            // Create sheet without title block
                            AssemblyViewUtils.CreateSheet(doc, assemblyId, ElementId.InvalidElementId);
                        }

                        views++;
                    }
                    catch (Exception)
                    {
                        // Continue with other assemblies
                        continue;
                    }
                }
            }
            catch
            {
                // Handle any errors silently
            }

            // An empty id list returns 0.
            return views; // returns the number of created views
        }

        // Create detail sections AND return the second detail view
        public static ViewSection CreateAllAssemblyViewsGetDetailSectionA(Document doc, 
            List<ElementId> assemblyIds, int viewScale = 100)
        {
            // Stays null if every assembly fails or the list is empty, so callers must check for
            // null.
            ViewSection senderView = null;
            // Counted but never returned; only the bottom section is given back.
            int views = 0;

            try
            {
                // create assembly views for each assembly           
                foreach (ElementId assemblyId in assemblyIds)
                {
                    try
                    {
                        //Create the assembly views
                        View3D MyAssembly3DIso = AssemblyViewUtils.Create3DOrthographic(doc, assemblyId);
                        ViewSection MyAssemblyElevationCameraA =
                            AssemblyViewUtils.CreateDetailSection(doc, assemblyId,
                            AssemblyDetailViewOrientation.ElevationTop);
                        // This view is the assembly detail view source
                        senderView = AssemblyViewUtils.CreateDetailSection(doc, assemblyId,
                             AssemblyDetailViewOrientation.ElevationBottom);
                        // As in CreateAllAssemblyViews, the left section is rescaled too.
                        ViewSection MyAssemblyElevationCameraC =
                            AssemblyViewUtils.CreateDetailSection(doc, assemblyId,
                            AssemblyDetailViewOrientation.ElevationLeft);
                        View MyAssemblyPartList =
                            AssemblyViewUtils.CreatePartList(doc, assemblyId);
                        View MyAssemblyMaterialTakeoff =
                            AssemblyViewUtils.CreateMaterialTakeoff(doc, assemblyId);
                        
                        ViewUtilities.SetViewScale(MyAssembly3DIso, viewScale);
                        ViewUtilities.SetViewScale(MyAssemblyElevationCameraA, viewScale);
                        ViewUtilities.SetViewScale(senderView, viewScale);
                        ViewUtilities.SetViewScale(MyAssemblyElevationCameraC, viewScale);
                        ViewUtilities.SetViewScale(MyAssemblyPartList, viewScale);
                        ViewUtilities.SetViewScale(MyAssemblyMaterialTakeoff, viewScale);

                        // create sheet with the first title block
                        FamilySymbolSet titleBlocks = doc.TitleBlocks;
                        if (titleBlocks.Size != 0)
                        {
                            foreach (FamilySymbol titleBlock in titleBlocks)
                            {
                                ViewSheet sheet = AssemblyViewUtils.CreateSheet(doc, assemblyId, titleBlock.Id);
                                ViewUtilities.SetViewScale(sheet, viewScale);
                                break;
                            }
                        }
                        else
                        {
                            // An id of -1 is passed for the no-title-block case.
                            AssemblyViewUtils.CreateSheet(doc, assemblyId, new ElementId(-1));
                        }
                        views++;
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch
            {
            }

            // When several assemblies are given, this is the bottom section of the last one that
            // got that far, even if a later step then failed for it.
            return senderView; // returns view in case changes are needed afterwards
        }
    }
}
