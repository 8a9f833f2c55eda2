using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.LevelSectionRowAddition
{
    /// <summary>
    /// Orders levels by elevation, lowest first.
    /// </summary>
    public class LevelListSorter : IComparer<Level>
    {
        public int Compare(Level x, Level y)
        {
            return x.Elevation.CompareTo(y.Elevation);
        }
    }
}
