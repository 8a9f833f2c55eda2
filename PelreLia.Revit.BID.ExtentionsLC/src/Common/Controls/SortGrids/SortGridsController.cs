using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.ServiceModel;
using
    PelreLia.Revit.BID.ExtentionsLC;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortGrids;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataSerializations;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortGrids
{
}
