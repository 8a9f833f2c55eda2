/*
 * Declares an MEP utility class whose only member is an empty parameterless constructor.
 */
using System.Windows;
using Autodesk.Revit;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.ApplicationServices;

namespace PelreLia.Revit.BID.ExtentionsLC.MEP.Utilities
{
    public class UtilitiesMEP
    {
        public UtilitiesMEP()
        {
        }
    }
}
