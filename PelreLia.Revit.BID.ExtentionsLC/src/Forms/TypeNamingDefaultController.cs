/*
 * Opens a naming dialog for a family symbol and returns whatever naming result the dialog holds
 * once it closes.
 */
using PelreLia.Revit.BID.ExtentionsLC.InsertElements.ByCategory.Rules;
using PelreLia.Revit.BID.ExtentionsLC.InsertElements.ByCategory.RulesConfiguration;

namespace PelreLia.Revit.BID.ExtentionsLC.Forms
{
    public class TypeNamingDefaultController : ITypeNamingController
    {
        #region ITypeNamingController Members

        public NewTypeNaming ShowForm(Autodesk.Revit.DB.FamilySymbol fs)
        {
            NamingConfigurationForm namingForm = new NamingConfigurationForm();
            string inputValue = "";
            string outputValue = "";
            string unitValue = "";

            // Only the output value that the lookup fills in from the symbol's name is used here;
            // it seeds the form along with the symbol and its category id.
            CategoryBrowserController.findUnitNameAddin(fs.Name, ref inputValue, ref outputValue, ref unitValue);
            namingForm.Initialize(outputValue, fs, fs.Category.Id.IntegerValue);
           
            namingForm.ShowDialog();

            return namingForm.ntnReturn;
        }

        #endregion
    }
}
