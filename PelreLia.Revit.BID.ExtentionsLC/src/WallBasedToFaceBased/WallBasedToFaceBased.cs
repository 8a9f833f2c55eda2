/*
 * Converts a wall-hosted family to face-hosted, but only when Revit reports it eligible; otherwise
 * it does nothing.
 */
using Autodesk.Revit.DB;
using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsLC.WallBasedToFaceBased
{
    public class WallBasedToFaceBased
    {
        public static void ConvertToFaceBased(Document document, Family family)
        {
            ElementId ID = family.Id;
            if (FamilyUtils.FamilyCanConvertToFaceHostBased(document, ID))
            {
                FamilyUtils.ConvertFamilyToFaceHostBased(document, ID);
            } 
        }
    }
}
