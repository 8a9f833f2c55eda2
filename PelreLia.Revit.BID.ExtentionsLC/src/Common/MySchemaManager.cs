/*
 * Shows every Extensible Storage schema loaded in the Revit session in a grid dialog and adds a
 * context menu command that erases the selected schemas. ManageSchemas copies each schema's
 * properties into a DataTable, shows it through FormShowData, and hooks the form's after-shown
 * event so that the handler can add a delete item to the grid's context menu. The click handler
 * finds the form again from that menu and erases one schema per selected row, keyed by its GUID.
 */
using System;
using System.Text;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Common.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace PelreLia.Revit.BID.ExtentionsLC.Common
{
    public class MySchemaManager
    {
        public void ManageSchemas()
        {
            var list_schema = Schema.ListSchemas();

            var dt = new System.Data.DataTable();
            dt.Columns.Add("SchemaName");
            dt.Columns.Add("Documentation");
            dt.Columns.Add("VendorId");
            // WriteAccessLevel is an enum, and this column has no type given, so the row stores
            // the value as text through the string concatenation below.
            dt.Columns.Add("WriteAccessLevel");
            // Typed as Guid so the delete handler can read the cell back by column name and pass
            // on its string form.
            dt.Columns.Add("GUID", typeof(Guid));

            foreach (Schema schema in list_schema)
            {
                dt.Rows.Add(
                    schema.SchemaName,
                    schema.Documentation,
                    schema.VendorId,
                    schema.WriteAccessLevel + "",
                    schema.GUID
                    );
            }

            var form = new FormShowData(dt.DefaultView, "Schema Manager", DataGridViewSelectionMode.FullRowSelect);
            form.InitGridContextMenuStrip(form);
            // Subscribed before ShowDialog, which blocks until the dialog closes, so the handler
            // is already attached when the form is shown.
            form.ShowDataAfterShown += CheckParametersValuesAll_ShowDataAfterShown;
            form.ShowDialog();
        }

        private void CheckParametersValuesAll_ShowDataAfterShown(object sender, EventArgs e)
        {
            var form = sender as FormShowData;
            if (form != null)
            {
                var miDeleteSchemas = new ToolStripMenuItem
                {
                    Name = "miDeleteSchemas",
                    Text = Ac.Mui.Localization.GetString("globalCaptionDelete")
                };

                miDeleteSchemas.Click += miDeleteSchemas_Click;

                form.GridContextMenuStrip.Items.Add(miDeleteSchemas);

            }
        }

        private void miDeleteSchemas_Click(object sender, EventArgs e)
        {
            var menuItem = sender as ToolStripMenuItem;
            if (menuItem != null)
            {
                var contextMenuStrip = menuItem.GetCurrentParent() as ContextMenuStrip;
                // SourceControl is the control that opened the menu, so the form is found without
                // keeping a reference to it.
                var form = contextMenuStrip.SourceControl.FindForm() as FormShowData;
                if (form != null)
                {
                    // The FullRowSelect mode set above makes each selected row one whole schema
                    // entry, and each one is erased by a separate call.
                    foreach (DataGridViewRow row in form.dataGrid.SelectedRows)
                    {
                        MySchema.EraseSchemaAndAllEntities(row.Cells["GUID"].Value.ToString());
                    }
                }
            }
        }
    }
}
