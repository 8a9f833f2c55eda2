/*
 * Shows the naming configuration dialog modally for a family symbol, passing an empty key and the
 * symbol's category id, and returns the dialog's ntnReturn once it closes.
 */
using PelreLia.Revit.BID.ExtentionsLC.Forms;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Openings
{
    public class OpeningsTypeNamingController : ITypeNamingController
    {
        public NewTypeNaming ShowForm(FamilySymbol fs)
        {
            NamingConfigurationForm form = new NamingConfigurationForm();
            string key = "";

            form.Initialize(key, fs, fs.Category.Id.IntegerValue);

            form.ShowDialog();
            return form.ntnReturn;
        }
    }
}
