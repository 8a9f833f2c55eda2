/*
 * Plain data holders: SortCurvesData pairs a model curve with a list of ElementData, and each
 * ElementData carries a Revit element together with its SMmark and ElementUID strings.
 */
using System.Collections.Generic;
using System.Windows.Forms;


using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

using Autodesk.Revit.DB.Structure;
using System.Xml.Serialization;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.Config
{
    public class SortCurvesData
    {
        public ModelCurve Curve;
        public List<ElementData> Elements;
    }
    public class ElementData
    {
        public Element Element;
        public string SMmark;
        public string ElementUID;
    }
}
