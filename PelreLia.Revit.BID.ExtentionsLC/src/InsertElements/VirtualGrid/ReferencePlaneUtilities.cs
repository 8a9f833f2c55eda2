using System;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace PelreLia.Revit.BID.ExtentionsLC.InsertElements.VirtualGrid
{
    public static class ReferencePlaneUtilities
    {

        /// <summary>
        ///     Create a new reference plane in the document.
        /// </summary>
        /// <param name="doc">The working document.</param>
        /// <param name="start">Specify start point.</param>
        /// <param name="end">Specify end point.</param>
        /// <returns>The new reference plane.</returns>
        public static ReferencePlane CreateReferencePlane(Document doc,
            XYZ start, XYZ end)
        {
            try
            {
                // The plane is built with the Z axis as its cut vector, so it stands vertical
                // through the start and end line, with no view.
                var referencePlane = doc.Create
                  .NewReferencePlane(start, end, XYZ.BasisZ, null);
                if (referencePlane != null)
                    return referencePlane;
            }
            catch (Exception)
            {
               
            }

            // On an exception the caller gets null instead.
            return null;
        }

    }
}
