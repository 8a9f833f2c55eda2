/*
 * Loads, edits and saves the setting that decides where openings go when walls are decomposed.
 * GetConfiguration reads the stored XML through the application data helper. If nothing usable
 * comes back, it falls back to a new instance whose default puts openings into the external layer.
 * ShowConfigurationForm loads that setting and preselects it in a combo box built from a two-row
 * table. It writes the choice back to the same XML file only when the dialog closes with OK.
 */
using System.Text;

namespace PelreLia.Revit.BID.ExtentionsLC.ExplodeWall
{
    public class DecomposeWallsConfiguration
    {
        const string XmlFileName = "DecomposeWallsConfiguration.xml";

        public DecomposeWallConfigurationType ConfigurationType = DecomposeWallConfigurationType.PutOpeningsToExternalLayer;

        public static DecomposeWallsConfiguration GetConfiguration()
        {
            var conf = Utilities.ApplicationData.DeserializeXml(typeof(DecomposeWallsConfiguration), XmlFileName, true) as DecomposeWallsConfiguration;
            // When deserialization returns null or an object of another type, the as cast leaves
            // null, so a default instance is returned instead of null.
            if (conf == null)
                conf = new DecomposeWallsConfiguration();

            return conf;
        }

        public static void ShowConfigurationForm(Autodesk.Revit.UI.ExternalCommandData commandData, string formCaption = "")
        {
            if (string.IsNullOrWhiteSpace(formCaption))
                formCaption = Ac.Mui.Localization.GetString("commandDecomposeWallsConfiguration");

            var form = new Common.Controls.FormGetValueComboBoxEPP(formCaption, typeof(double));
            // The combo box shows the Name column and yields the enum from the Value column, so
            // SelectedValue can be cast straight back to the enum type below.
            form.comboBoxValues.DataSource = GetConfigurationsDataTable().DefaultView;
            form.comboBoxValues.DisplayMember = "Name";
            form.comboBoxValues.ValueMember = "Value";
            form.Width = 300;
            form.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            form.labelValue.Text = Ac.Mui.Localization.GetString("globalCaptionInsertOpeningsToWalls") + ":";
            form.labelValueSelectComboBox.Text = Ac.Mui.Localization.GetString("globalCaptionInsertOpeningsToWalls") + ":";

            var conf = GetConfiguration();


            form.comboBoxValues.SelectedValue = conf.ConfigurationType;
            form.tbValue.Text = "0";
            
            // Cancelling the dialog leaves both the stored file and the returned setting
            // untouched.
            if (form.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {

                conf.ConfigurationType = (DecomposeWallConfigurationType)form.comboBoxValues.SelectedValue;
                Utilities.ApplicationData.SerializeXml(conf, XmlFileName);

            }
        }

        private static System.Data.DataTable GetConfigurationsDataTable()
        {
            var dt = new System.Data.DataTable();
            dt.Columns.Add("Value", typeof(DecomposeWallConfigurationType));
            dt.Columns.Add("Name", typeof(string));
            // Only these two options are offered, and the order of the rows sets their order in
            // the list.
            dt.Rows.Add(DecomposeWallConfigurationType.PutOpeningsToStructuralLayer, DecomposeWallConfigurationTypeUtilities.GetEnumName(DecomposeWallConfigurationType.PutOpeningsToStructuralLayer));
            dt.Rows.Add(DecomposeWallConfigurationType.PutOpeningsToExternalLayer, DecomposeWallConfigurationTypeUtilities.GetEnumName(DecomposeWallConfigurationType.PutOpeningsToExternalLayer));
            return dt;
        }
    }
}
