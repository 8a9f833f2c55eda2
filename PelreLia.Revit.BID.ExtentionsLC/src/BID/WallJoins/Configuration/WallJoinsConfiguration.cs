/*
 * Keeps the wall-shortening mode and gap distance used for wall joins, and stores them as an XML
 * file. GetConfiguration reads that file and falls back to defaults when nothing can be read.
 * ShowConfigurationForm shows the stored values in a dialog, with the gap in the project's length
 * units. When the user confirms, it converts the gap back to internal feet and writes a new file.
 */
#region Namespaces
using System;
using System.Text;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.BID.WallJoins.Enums;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;
using Ac.Mui;
#endregion // Namespaces

namespace PelreLia.Revit.BID.ExtentionsLC.BID.WallJoins.Configuration
{
    public class WallJoinsConfiguration
    {
        private const string XmlFileName = "WallJoinsConfiguration.xml";

        /// <summary>
        /// Which wall end or ends are shortened; the dialog offers start, end or both.
        /// </summary>
        public WallShorteningType ShorteringType { get; set; }
        /// <summary>
        /// Stored in Revit's internal length unit, feet, whatever the project's display units are.
        /// </summary>
        public double GapDistanceInFeet { get; set; }

        public WallJoinsConfiguration()
        {
            // Defaults are both ends and no gap. Both GetConfiguration and the dialog use the same
            // values when no file can be read.
            this.ShorteringType = WallShorteningType.AtBothEnds;
            this.GapDistanceInFeet = 0.0;
        }

        public static WallJoinsConfiguration GetConfiguration()
        {
            WallJoinsConfiguration conf = ApplicationData.DeserializeXml(typeof(WallJoinsConfiguration), XmlFileName, true) as WallJoinsConfiguration;
            // A file that is absent or cannot be read gives null here, so callers always get a
            // usable object.
            if (conf == null)
            {
                conf = new WallJoinsConfiguration();
            }
            return conf;
        }

        public static void ShowConfigurationForm(ExternalCommandData commandData, string formCaption = "")
        {
            if (string.IsNullOrWhiteSpace(formCaption))
            {
                formCaption = Localization.GetString("menuItemWallJoinsConfiguration");
            }
            FormGetValueComboBoxEPP frm = new FormGetValueComboBoxEPP(formCaption, typeof(double));
            // The combo box is bound to a table whose value column is typed as WallShorteningType,
            // so SelectedValue can be set from, and cast back to, the enum.
            frm.comboBoxValues.DataSource = GetShorteningTypesDt().DefaultView;
            frm.comboBoxValues.DisplayMember = "Name";
            frm.comboBoxValues.ValueMember = "ShorteningType";
            frm.Width = 300;
            frm.FormBorderStyle = FormBorderStyle.FixedSingle;

            frm.labelValue.Text = Localization.GetString("globalCaptionGapDistance") + ":";
            frm.labelValueSelectComboBox.Text = "";

            var conf = ApplicationData.DeserializeXml(typeof(WallJoinsConfiguration), XmlFileName, true) as WallJoinsConfiguration;

            // The project's length format decides the units the gap is shown and typed in.
            FormatOptions fo = commandData.Application.ActiveUIDocument.Document.ProjectUnit.get_FormatOptions(UnitType.UT_Length);
            if (conf != null)
            {
                // The stored feet value is converted to the project's display unit and rounded to
                // three decimals.
                frm.tbValue.Text = Math.Round(MyUnit.CovertFromAPI(fo.Units, conf.GapDistanceInFeet), 3).ToString();
                frm.comboBoxValues.SelectedValue = conf.ShorteringType;
            }
            else
            {
                frm.tbValue.Text = "0";
                frm.comboBoxValues.SelectedValue = WallShorteningType.AtBothEnds;
            }

            DialogResult res = frm.ShowDialog();
            if (res == DialogResult.OK)
            {
                WallShorteningType shType = (WallShorteningType)frm.comboBoxValues.SelectedValue;
                double gapDistInFeet = 0.0;

                // If the returned text does not parse, the gap stays 0.
                double.TryParse(frm.ReturnValue, out gapDistInFeet);

                // A fresh object is serialized, so the stored file always reflects just the two
                // values from the dialog.
                WallJoinsConfiguration conf2 = new WallJoinsConfiguration();
                conf2.ShorteringType = shType;
                conf2.GapDistanceInFeet = MyUnit.CovertToAPI(gapDistInFeet, fo.Units);

                ApplicationData.SerializeXml(conf2, XmlFileName);
            }
        }

        private static System.Data.DataTable GetShorteningTypesDt()
        {
            System.Data.DataTable dt = new System.Data.DataTable();
            dt.Columns.Add("ShorteningType", typeof(WallShorteningType));
            dt.Columns.Add("Name", typeof(string));
            dt.Rows.Add(WallShorteningType.AtStartPoint, Localization.GetString("globalCaptionStartPoint"));
            dt.Rows.Add(WallShorteningType.AtEndPoint, Localization.GetString("globalCaptionEndPoint"));
            dt.Rows.Add(WallShorteningType.AtBothEnds, Localization.GetString("globalCaptionBothEnds"));
            return dt;
        }
    }
}
