/*
 * Fills chosen room parameters in the active Revit document with summed door and window opening
 * areas and with floor top and rough elevations, and edits the settings that drive both.
 * GetRoomsData gathers, for each room, up to three RelatedElementsList objects holding nearby
 * doors, windows or floors, each tagged with its category in AdditionalObject.
 * LoadConfigurationData then rebuilds dataTables with candidate materials, room names and room
 * length and area parameters. A RuleParameterSet must be deserialized against those tables before
 * CalculateArea or CalculateFloors reads it. So LoadConfigurationData must run before
 * DeserializeRuleParameterSet or InitDefaultSet.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;

using Ac.Mui;

using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.RoomData.HellperClasses;
using PelreLia.Revit.BID.ExtentionsLC.Common.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Common.Interfaces;
using PelreLia.Revit.BID.ExtentionsLC.Common.Serializations.RuleParameters;
using PelreLia.Revit.BID.ExtentionsLC.Common.StorageClasses;
using ML = PelreLia.Revit.BID.ExtentionsLC.Resources.ML;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Calculate.Areas;
/// <summary>
/// Besides the two update commands and Configuration, the class exposes configuration-name,
/// serialization-name and set-deserialization members that all work on the store named by
/// _serializationName.
/// </summary>
public class AreasCalculator : IMulticonfigurationController
{
    /// <summary>
    /// Kept so GetRoomsData can read the current selection through GetElementsSelected.
    /// </summary>
    private ExternalCommandData _commandData;
    /// <summary>
    /// Captured once from the active UI document in the constructor. Every collector, material
    /// lookup and parameter write here targets it, so working on a different document needs a new
    /// instance.
    /// </summary>
    private Document _document;
    /// <summary>
    /// Read by ChangeConfigurationName and GetConfigurationName, and set back to null by
    /// Configuration when the form asks for a data refresh. Both readers return their failure value
    /// while it is null.
    /// </summary>
    private FormRuleParameterSetSet _formRuleParameterSetSet;
    /// <summary>
    /// Rebuilt from scratch by every LoadConfigurationData call. Its tables are named after the
    /// rule-parameter name constants below, and InitDefaultSet and the deserializers look them up
    /// by those names.
    /// </summary>
    private DataSet dataTables;
    private string _transactionName;
    /// <summary>
    /// Base name of the saved configuration. CommandUpdateArea and CommandUpdateFloorElevations
    /// probe for it with ".xml" appended, while Serialize and the deserializers take it without the
    /// extension.
    /// </summary>
    private string _serializationName = "_AreasCalculator5";
    private string _multiconfigurationFolder = "AC5";
    /// <summary>
    /// Each of these strings names a rule parameter, the DataTable that feeds its choices and the
    /// grid row GetRow finds. Changing one value changes all three keys together.
    /// </summary>
    public static string DoorsMaterial_RuleParameterName = "DoorsMaterial";
    public static string FloorsMaterial_RuleParameterName = "FloorsMaterial";
    public static string IncludedDoors_RuleParameterName = "IncludedDoors";
    public static string IncludedWindows_RuleParameterName = "IncludedWindows";
    public static string RoomsNameExcluded_RuleParameterName = "RoomsNameExcluded";
    public static string RoomParameter_RuleParameterName = "RoomParameter";
    /// <summary>
    /// The constant is called ...Top, but its stored value has no "Top" suffix. The string value is
    /// what is matched, not the constant's name.
    /// </summary>
    public static string RoomParameter4FloorAltitudeTop_RuleParameterName = "RoomParameter4FloorAltitude";
    public static string RoomParameter4FloorAltitudeRough_RuleParameterName = "RoomParameter4FloorAltitudeRough";
    public static string WidthHeightDoors_RuleParameterName = "WidthHeightDoors";
    public static string WidthHeightWindows_RuleParameterName = "WidthHeightWindows";
    public static string WindowsMaterial_RuleParameterName = "WindowsMaterial";
    /// <summary>
    /// There is no try block here, so a missing active UI document makes the constructor throw to
    /// its caller.
    /// </summary>
    public AreasCalculator(ExternalCommandData commandData, string transactionName)
    {
        _transactionName = transactionName;
        _commandData = commandData;
        _document = _commandData.Application.ActiveUIDocument.Document;
    }
    /// <summary>
    /// Updates the chosen area parameter for the selected rooms, or for all rooms when none are
    /// selected, and returns Cancelled on any missing setting, empty input, user abort or
    /// exception.
    /// </summary>
    public Result CommandUpdateArea()
    {
        try
        {
            // This first load only proves that a saved configuration exists before the slow room
            // scan starts. Its result is replaced after LoadConfigurationData.
            RuleParameterSet ruleParameterSet = RuleParameterSet.Deserialize(_serializationName + ".xml");
            if (ruleParameterSet == null)
            {
                MessageBoxUtilities.ShowMessage1(Localization.GetString("messageCannotLoadConfigurationData"), System.Windows.Forms.MessageBoxIcon.Warning);
                return Autodesk.Revit.UI.Result.Cancelled;
            }
            List<RelatedElementsList> rel = null;
            bool canceled = false;
            // The canceled flag separates a user abort in the progress window, which stays silent,
            // from a scan that found nothing, which shows the no-data warning.
            if (LoadConfigurationData(ref rel, true, ref canceled) != Autodesk.Revit.UI.Result.Succeeded)
            {
                if (!canceled)
                {
                    MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNoDataToProcess"), System.Windows.Forms.MessageBoxIcon.Warning);
                }
                return Autodesk.Revit.UI.Result.Cancelled;
            }
            // Deserialized again because LoadConfigurationData has just replaced dataTables. The
            // set's data sources must be built over these new tables so that selected names
            // resolve to the current ParameterInfo and Material objects.
            ruleParameterSet = DeserializeRuleParameterSet();
            if (ruleParameterSet == null)
            {
                MessageBoxUtilities.ShowMessage1(Localization.GetString("messageCannotLoadConfigurationData"), System.Windows.Forms.MessageBoxIcon.Warning);
                return Autodesk.Revit.UI.Result.Cancelled;
            }
            // The result is null when no area parameter was chosen or the saved choice is no
            // longer among the room's area parameters. CalculateArea would then write nothing.
            ParameterInfo piSource = ruleParameterSet.GetRuleParameter(RoomParameter_RuleParameterName).DataSource.GetObjectValueBySelectedDisplayName() as ParameterInfo;
            if (piSource == null)
            {
                MessageBoxUtilities.ShowMessage1(ML.ml.GetString(ML.AreasCalculator.message004), System.Windows.Forms.MessageBoxIcon.Warning);
                return Autodesk.Revit.UI.Result.Cancelled;
            }
            CalculateArea(rel, ruleParameterSet);
            return Autodesk.Revit.UI.Result.Succeeded;
        }
        catch (Exception ex)
        {
            // Every exception is only logged, and the method falls through to return Cancelled.
            DebugUtilities.WriteLine(" CommandUpdateArea()  ", ex);
        }
        return Autodesk.Revit.UI.Result.Cancelled;
    }
    /// <summary>
    /// Follows the same load and re-deserialize order as CommandUpdateArea. It differs in that it
    /// requires both elevation parameters to resolve before CalculateFloors runs, because
    /// CalculateFloors dereferences them without checking.
    /// </summary>
    public Result CommandUpdateFloorElevations()
    {
        try
        {
            RuleParameterSet ruleParameterSet = RuleParameterSet.Deserialize(_serializationName + ".xml");
            if (ruleParameterSet == null)
            {
                MessageBoxUtilities.ShowMessage1(Localization.GetString("messageCannotLoadConfigurationData"), System.Windows.Forms.MessageBoxIcon.Warning);
                return Autodesk.Revit.UI.Result.Cancelled;
            }
            List<RelatedElementsList> rel = null;
            bool canceled = false;

            if (LoadConfigurationData(ref rel, true, ref canceled) != Autodesk.Revit.UI.Result.Succeeded)
            {
                if (!canceled)
                {
                    MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNoDataToProcess"), System.Windows.Forms.MessageBoxIcon.Warning);
                }
                return Autodesk.Revit.UI.Result.Cancelled;
            }

            ruleParameterSet = DeserializeRuleParameterSet();
            if (ruleParameterSet == null)
            {
                MessageBoxUtilities.ShowMessage1(Localization.GetString("messageCannotLoadConfigurationData"), System.Windows.Forms.MessageBoxIcon.Warning);
                return Autodesk.Revit.UI.Result.Cancelled;
            }
            // The top and rough choices are checked separately so each has its own warning
            // message. These are the same messages ValidateRuleParameterSet shows.
            ParameterInfo piF4Top = ruleParameterSet.GetRuleParameter(RoomParameter4FloorAltitudeTop_RuleParameterName).DataSource.GetObjectValueBySelectedDisplayName() as ParameterInfo;
            if (piF4Top == null)
            {
                MessageBoxUtilities.ShowMessage1(ML.ml.GetString(ML.AreasCalculator.message005), System.Windows.Forms.MessageBoxIcon.Warning);
                return Autodesk.Revit.UI.Result.Cancelled;
            }
            ParameterInfo piF4Rough = ruleParameterSet.GetRuleParameter(RoomParameter4FloorAltitudeRough_RuleParameterName).DataSource.GetObjectValueBySelectedDisplayName() as ParameterInfo;
            if (piF4Rough == null)
            {
                MessageBoxUtilities.ShowMessage1(ML.ml.GetString(ML.AreasCalculator.message003), System.Windows.Forms.MessageBoxIcon.Warning);
                return Autodesk.Revit.UI.Result.Cancelled;
            }
            CalculateFloors(rel, ruleParameterSet);
            return Autodesk.Revit.UI.Result.Succeeded;
        }
        catch (Exception ex)
        {
            DebugUtilities.WriteLine(" CommandUpdateFloorElevations()  ", ex);
        }
        return Autodesk.Revit.UI.Result.Cancelled;
    }
    /// <summary>
    /// Shows the settings form in a loop until the user confirms or cancels. A confirmed set is
    /// saved under _serializationName.
    /// </summary>
    public Result Configuration()
    {
        try
        {
            List<RelatedElementsList> rel = null;
            bool canceled = false;
            // In config mode the candidate materials and room names come from the whole document,
            // not from rooms. GetRoomsData is not called, so rel stays null and trySelected has no
            // effect.
            if (LoadConfigurationData(ref rel, false, ref canceled, true) != Autodesk.Revit.UI.Result.Succeeded)
            {
                return Autodesk.Revit.UI.Result.Cancelled;
            }
            // Holds the form's last location, captured just before a refresh restarts the loop.
            System.Drawing.Point locationOnMousePoint = new System.Drawing.Point(0, 0);
            while (true)
            {
                // The set is re-read on every pass, so a refresh shows what is stored plus the
                // freshly built tables. If nothing is stored, a default set is built and saved at
                // once, so the next pass can deserialize it.
                RuleParameterSet ruleParameterSet = DeserializeRuleParameterSet();
                if (ruleParameterSet == null)
                {
                    ruleParameterSet = InitDefaultSet();
                    ruleParameterSet.Serialize(_serializationName);
                }
                // The form edits ruleParameterSet in place. The click handler opens material and
                // room-name pickers, the validator blocks confirmation without the three room
                // parameters, and the formatting handler keeps the dependent rows styled.
                var f = new FormExtendedRuleParameters(ruleParameterSet, _transactionName, false, _document, null);
                f.HideButtons();
                f.LocateOnMousePoint = true;
                f.Height = 420;
                f.ExternalCellClickEventHandler += dgData_CellClick;
                f.ExternalFormValidator += ValidateRuleParameterSet;
                f.dgData.CellFormatting += dgData_CellFormatting;
                // Closes the progress window that LoadConfigurationData opened before the modal
                // form appears.
                Ac.Gui.Forms.Progress.Hide();
                var dr = f.ShowDialog();
                // RefreshData restarts the loop with a newly deserialized set and drops
                // _formRuleParameterSetSet. Any other exit ends the method.
                if (f.ExitCode == FormExitCodes.RefreshData)
                {
                    locationOnMousePoint = f.Location;
                    _formRuleParameterSetSet = null;
                    continue;
                }
                // Only OK saves. Cancelling discards whatever the form changed in the in-memory
                // set.
                if (f.DialogResult == System.Windows.Forms.DialogResult.OK)
                {
                    ruleParameterSet.Serialize(_serializationName);
                    return Autodesk.Revit.UI.Result.Succeeded;
                }
                else
                {
                    return Autodesk.Revit.UI.Result.Cancelled;
                }
            }
        }
        catch (Exception ex)
        {
            DebugUtilities.WriteLine(" Configuration()  ", ex);
        }
        return Autodesk.Revit.UI.Result.Cancelled;
    }
    /// <summary>
    /// CellFormatting fires for each cell as it paints, so the row styles are worked out again on
    /// every repaint and follow checkbox changes without a separate value-changed handler.
    /// </summary>
    private void dgData_CellFormatting(object sender, System.Windows.Forms.DataGridViewCellFormattingEventArgs e)
    {
        var dataGridView = sender as System.Windows.Forms.DataGridView;
        SetGridApearance(ref dataGridView);
    }
    /// <summary>
    /// Applies the same styling once when a FormExtendedRuleParameters is shown. Any other sender
    /// is ignored.
    /// </summary>
    private void f_Shown(object sender, EventArgs e)
    {
        var f = sender as FormExtendedRuleParameters;
        if (f == null)
        {
            return;
        }
        SetGridApearance(ref f.dgData);
    }
    /// <summary>
    /// Colours the door and window rows by their Included and width-by-height checkboxes. A pink
    /// row is one whose value is not used by CalculateArea in the current state. If any of the six
    /// rows is missing, GetRow returns null, the resulting exception is logged and no styling is
    /// applied.
    /// </summary>
    private void SetGridApearance(ref System.Windows.Forms.DataGridView dataGridView)
    {
        try
        {
            var rowIncludedDoors = GetRow(dataGridView, IncludedDoors_RuleParameterName);
            var rowWidthHeightDoors = GetRow(dataGridView, WidthHeightDoors_RuleParameterName);
            var rowDoorsMaterial = GetRow(dataGridView, DoorsMaterial_RuleParameterName);
            var rowIncludedWindows = GetRow(dataGridView, IncludedWindows_RuleParameterName);
            var rowWidthHeightWindows = GetRow(dataGridView, WidthHeightWindows_RuleParameterName);
            var rowWindowsMaterial = GetRow(dataGridView, WindowsMaterial_RuleParameterName);

            // There are three cases per category. Included with width-by-height leaves the size
            // row editable and marks the material row pink, because sizes replace materials.
            // Included without width-by-height makes both rows white. Not included makes both rows
            // pink and locks the size row. The window block below uses the same rules.
            if (System.Convert.ToBoolean(rowIncludedDoors.Cells["Value"].Value) && System.Convert.ToBoolean(rowWidthHeightDoors.Cells["Value"].Value))
            {
                rowWidthHeightDoors.DefaultCellStyle.BackColor = System.Drawing.Color.White;
                rowWidthHeightDoors.Cells["Value"].ReadOnly = false;
                rowDoorsMaterial.DefaultCellStyle.BackColor = System.Drawing.Color.LightPink;
            }
            else if (System.Convert.ToBoolean(rowIncludedDoors.Cells["Value"].Value))
            {
                rowWidthHeightDoors.DefaultCellStyle.BackColor = System.Drawing.Color.White;
                rowWidthHeightDoors.Cells["Value"].ReadOnly = false;
                rowDoorsMaterial.DefaultCellStyle.BackColor = System.Drawing.Color.White;
            }
            else
            {
                rowWidthHeightDoors.DefaultCellStyle.BackColor = System.Drawing.Color.LightPink;
                rowWidthHeightDoors.Cells["Value"].ReadOnly = true;
                rowDoorsMaterial.DefaultCellStyle.BackColor = System.Drawing.Color.LightPink;
            }
            if (System.Convert.ToBoolean(rowIncludedWindows.Cells["Value"].Value) && System.Convert.ToBoolean(rowWidthHeightWindows.Cells["Value"].Value))
            {
                rowWidthHeightWindows.DefaultCellStyle.BackColor = System.Drawing.Color.White;
                rowWidthHeightWindows.Cells["Value"].ReadOnly = false;
                rowWindowsMaterial.DefaultCellStyle.BackColor = System.Drawing.Color.LightPink;
            }
            else if (System.Convert.ToBoolean(rowIncludedWindows.Cells["Value"].Value))
            {
                rowWidthHeightWindows.DefaultCellStyle.BackColor = System.Drawing.Color.White;
                rowWidthHeightWindows.Cells["Value"].ReadOnly = false;
                rowWindowsMaterial.DefaultCellStyle.BackColor = System.Drawing.Color.White;
            }
            else
            {
                rowWidthHeightWindows.DefaultCellStyle.BackColor = System.Drawing.Color.LightPink;
                rowWidthHeightWindows.Cells["Value"].ReadOnly = true;
                rowWindowsMaterial.DefaultCellStyle.BackColor = System.Drawing.Color.LightPink;
            }
        }
        catch (Exception ex)
        {
            DebugUtilities.WriteLine(" SetGridApearance(ref DataGridView dataGridView)  ", ex);
        }
    }
    /// <summary>
    /// Opens a multi-select picker for rows backed by a DataSet source, which are the material and
    /// room-name rows, and writes the chosen names back into both the rule parameter and the grid
    /// cell.
    /// </summary>
    private void dgData_CellClick(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
    {
        try
        {
            System.Windows.Forms.DataGridView dataGridView = sender as System.Windows.Forms.DataGridView;
            if (dataGridView == null)
            {
                return;
            }
            // The hidden RuleParameter column carries the RuleParameter object of each row. The
            // current cell's row identifies which parameter was clicked.
            var rp = dataGridView.CurrentCell.OwningRow.Cells["RuleParameter"].Value as RuleParameter;
            // Boolean, separator and other rows without a DataSet source fall through without any
            // dialog.
            if (rp != null && rp.DataSource != null && rp.DataSource.DataSourceType == DataSourceDataType.DataSet)
            {
                // Door materials can be picked only while doors are included and width-by-height
                // is off. These are the states in which SetGridApearance paints the material row
                // white.
                if (rp.Name == DoorsMaterial_RuleParameterName)
                {
                    var rowIncludedDoors = GetRow(dataGridView, IncludedDoors_RuleParameterName);
                    var rowWidthHeightDoors = GetRow(dataGridView, WidthHeightDoors_RuleParameterName);
                    var rowDoorsMaterial = GetRow(dataGridView, DoorsMaterial_RuleParameterName);

                    if (!System.Convert.ToBoolean(rowIncludedDoors.Cells["Value"].Value))
                    {
                        return;
                    }
                    if (System.Convert.ToBoolean(rowWidthHeightDoors.Cells["Value"].Value))
                    {
                        return;
                    }
                }
                // Applies the same guard to window materials, based on the window rows.
                if (rp.Name == WindowsMaterial_RuleParameterName)
                {
                    var rowIncludedWindows = GetRow(dataGridView, IncludedWindows_RuleParameterName);
                    var rowWidthHeightWindows = GetRow(dataGridView, WidthHeightWindows_RuleParameterName);
                    var rowWindowsMaterial = GetRow(dataGridView, WindowsMaterial_RuleParameterName);

                    if (!System.Convert.ToBoolean(rowIncludedWindows.Cells["Value"].Value))
                    {
                        return;
                    }
                    if (System.Convert.ToBoolean(rowWidthHeightWindows.Cells["Value"].Value))
                    {
                        return;
                    }
                }
                // The picker works on the parameter's own DataSet. It offers rows from the table
                // named by DataTableName and collects the chosen rows in the table named
                // RuleParameterSet.Selected_TableName, which the code below reads back.
                SelectForm f = new SelectForm(ref rp.DataSource.DataSet, rp.DataSource.DataTableName, RuleParameterSet.Selected_TableName);
                string captionDisplayName = "Material";
                // Table names equal rule-parameter names, so comparing the table name with
                // RoomsNameExcluded_RuleParameterName identifies the room-name picker.
                if (rp.DataSource.DataTableName == RoomsNameExcluded_RuleParameterName)
                {
                    captionDisplayName = "Room Name";
                }
                f.VisibleColumns = new string[] { "FamilyTypeName" };
                f.VisibleColumnsHeaders = new string[] { captionDisplayName };
                f.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
                f.HidePanelMove();
                var dr = f.ShowDialog();
                // On OK, ValueStrings is rebuilt from scratch from the DisplayName column of every
                // selected row. An empty selection therefore clears the list. Any other result
                // keeps the previous choice.
                if (dr == System.Windows.Forms.DialogResult.OK)
                {
                    rp.DataSource.ValueStrings = new List<string>();
                    foreach (DataRow dataRow in rp.DataSource.DataSet.Tables[RuleParameterSet.Selected_TableName].Rows)
                    {
                        rp.DataSource.ValueStrings.Add(dataRow[rp.DataSource.DisplayName].ToString());
                    }
                    rp.ValueString = rp.DataSource.ValueStrings_ToString();
                    dataGridView.CurrentCell.OwningRow.Cells["Value"].Value = rp.ValueString;
                }
            }
        }
        catch (Exception ex)
        {
            DebugUtilities.WriteLine(" dgData_CellClick(object sender, DataGridViewCellEventArgs e)  ", ex);
        }
    }
    /// <summary>
    /// Performs a linear search of the grid for the row whose RuleParameter has the given name. It
    /// returns null when no row matches, or when a row's RuleParameter cell does not hold a
    /// RuleParameter, because that throws and is caught.
    /// </summary>
    private System.Windows.Forms.DataGridViewRow GetRow(System.Windows.Forms.DataGridView dataGridView, string rpName)
    {
        try
        {
            foreach (System.Windows.Forms.DataGridViewRow row in dataGridView.Rows)
            {
                RuleParameter rp = row.Cells["RuleParameter"].Value as RuleParameter;
                if (rp.Name == rpName)
                {
                    return row;
                }
            }
        }
        catch (Exception ex)
        {
            DebugUtilities.WriteLine(" GetRow(DataGridView dataGridView, string rpName)  ", ex);
        }
        return null;
    }
    /// <summary>
    /// Builds the first-use configuration in display order: a doors block, a windows block, a
    /// common block with the area parameter and excluded room names, and a floors block with both
    /// elevation parameters and floor materials. The choice lists come from dataTables, so
    /// LoadConfigurationData must have filled it first, or the table lookups yield null.
    /// </summary>
    private RuleParameterSet InitDefaultSet()
    {
        RuleParameterSet ruleParameterSet = new RuleParameterSet();
        ruleParameterSet.CaptionWidth = 200;
        ruleParameterSet.RuleParameters = new List<RuleParameter>();
        RuleParameter ruleParameter = new RuleParameter();
        // A separator entry is a read-only string entry with Separtator set and an empty value,
        // and it carries only a caption for the block that follows.
        ruleParameter.Name = "separatorDoors";
        ruleParameter.Caption = ML.ml.GetString(ML.AreasCalculator.labelDoors);
        ruleParameter.ValueString = "";
        ruleParameter.SetDataType(typeof(string));
        ruleParameter.ReadOnly = true;
        ruleParameter.Separtator = true;
        ruleParameterSet.RuleParameters.Add(ruleParameter);
        ruleParameter = new RuleParameter();
        ruleParameter.Name = IncludedDoors_RuleParameterName;
        ruleParameter.Caption = ML.ml.GetString(ML.AreasCalculator.labelIncluded);
        ruleParameter.SetDataType(typeof(bool));
        // Including doors and using width by height both default to true, so a fresh configuration
        // measures openings by size and needs no material selection.
        ruleParameter.ValueString = true.ToString();
        ruleParameterSet.RuleParameters.Add(ruleParameter);
        ruleParameter = new RuleParameter();
        ruleParameter.Name = WidthHeightDoors_RuleParameterName;
        ruleParameter.Caption = Localization.GetString("globalCaptionWidthxHeight");
        ruleParameter.SetDataType(typeof(bool));
        ruleParameter.ValueString = true.ToString();
        ruleParameterSet.RuleParameters.Add(ruleParameter);
        // AddRuleParameter1 is used for the material and room-name lists that the picker fills.
        // AddRuleParameter is used for the single room-parameter choices that CalculateArea and
        // CalculateFloors resolve with GetObjectValueBySelectedDisplayName.
        ruleParameterSet.AddRuleParameter1(DoorsMaterial_RuleParameterName, ML.ml.GetString(ML.AreasCalculator.labelDoorsMaterials), dataTables.Tables[DoorsMaterial_RuleParameterName], "FamilyTypeName", "Index", "FamilyTypeName", "Element");
        ruleParameter = new RuleParameter();
        ruleParameter.Name = "separatorWindows";
        ruleParameter.Caption = ML.ml.GetString(ML.AreasCalculator.labelWindows);
        ruleParameter.ValueString = "";
        ruleParameter.SetDataType(typeof(string));
        ruleParameter.ReadOnly = true;
        ruleParameter.Separtator = true;
        ruleParameterSet.RuleParameters.Add(ruleParameter);
        ruleParameter = new RuleParameter();
        ruleParameter.Name = IncludedWindows_RuleParameterName;
        ruleParameter.Caption = ML.ml.GetString(ML.AreasCalculator.labelIncluded);
        ruleParameter.SetDataType(typeof(bool));
        ruleParameter.ValueString = true.ToString();
        ruleParameterSet.RuleParameters.Add(ruleParameter);
        ruleParameter = new RuleParameter();
        ruleParameter.Name = WidthHeightWindows_RuleParameterName;
        ruleParameter.Caption = Localization.GetString("globalCaptionWidthxHeight");
        ruleParameter.SetDataType(typeof(bool));
        ruleParameter.ValueString = true.ToString();
        ruleParameterSet.RuleParameters.Add(ruleParameter);
        ruleParameterSet.AddRuleParameter1(WindowsMaterial_RuleParameterName, ML.ml.GetString(ML.AreasCalculator.labelWindowsMaterial), dataTables.Tables[WindowsMaterial_RuleParameterName], "FamilyTypeName", "Index", "FamilyTypeName", "Element");
        ruleParameter = new RuleParameter();
        ruleParameter.Name = "separatorCommon";
        ruleParameter.Caption = ML.ml.GetString(ML.AreasCalculator.labelCommonDoorsWindows);
        ruleParameter.ValueString = "";
        ruleParameter.SetDataType(typeof(string));
        ruleParameter.ReadOnly = true;
        ruleParameter.Separtator = true;
        ruleParameterSet.RuleParameters.Add(ruleParameter);
        ruleParameterSet.AddRuleParameter(RoomParameter_RuleParameterName,
            ML.ml.GetString(ML.AreasCalculator.labelRoomParameterArea), dataTables.Tables[RoomParameter_RuleParameterName],
            "FamilyTypeName", "Index",
            "FamilyTypeName", "Element");
        ruleParameterSet.AddRuleParameter1(RoomsNameExcluded_RuleParameterName,
            ML.ml.GetString(ML.AreasCalculator.labelExcludeRoomsNames), dataTables.Tables[RoomsNameExcluded_RuleParameterName],
            "FamilyTypeName", "Index",
            "FamilyTypeName", "Element");
        ruleParameter = new RuleParameter();
        ruleParameter.Name = "separatorFloors";
        ruleParameter.Caption = ML.ml.GetString(ML.AreasCalculator.labelFloors);
        ruleParameter.ValueString = "";
        ruleParameter.SetDataType(typeof(string));
        ruleParameter.ReadOnly = true;
        ruleParameter.Separtator = true;
        ruleParameterSet.RuleParameters.Add(ruleParameter);
        ruleParameterSet.AddRuleParameter(RoomParameter4FloorAltitudeTop_RuleParameterName,
            ML.ml.GetString(ML.AreasCalculator.labelRoomParameterFloorAltitude), dataTables.Tables[RoomParameter4FloorAltitudeTop_RuleParameterName],
            "FamilyTypeName", "Index",
            "FamilyTypeName", "Element");
        ruleParameterSet.AddRuleParameter(RoomParameter4FloorAltitudeRough_RuleParameterName,
            ML.ml.GetString(ML.AreasCalculator.labelRoomParameterFloorAltitudeRough), dataTables.Tables[RoomParameter4FloorAltitudeRough_RuleParameterName],
            "FamilyTypeName", "Index",
            "FamilyTypeName", "Element");
        ruleParameterSet.AddRuleParameter1(FloorsMaterial_RuleParameterName,
            ML.ml.GetString(ML.AreasCalculator.labelFloorsMaterial), dataTables.Tables[FloorsMaterial_RuleParameterName],
            "FamilyTypeName", "Index",
            "FamilyTypeName", "Element");
        return ruleParameterSet;
    }
    /// <summary>
    /// Loads the saved set against the current dataTables and document. It returns null when
    /// nothing is saved or loading fails, which every caller treats as missing configuration.
    /// </summary>
    private RuleParameterSet DeserializeRuleParameterSet()
    {
        return RuleParameterSet.Deserialize(_serializationName, null, dataTables, _document);
    }
    /// <summary>
    /// Uses the same store and current dataTables as DeserializeRuleParameterSet, and passes rpss
    /// through unchanged. It returns null when loading fails.
    /// </summary>
    public RuleParameterSetSet DeserializeRuleParameterSetSet(RuleParameterSetSet rpss = null)
    {
        RuleParameterSetSet p = null;
        p = RuleParameterSetSet.Deserialize(_serializationName, null, dataTables, _document, rpss);
        if (p == null)
        {
            return null;
        }
        return p;
    }
    /// <summary>
    /// Renames the set held by _formRuleParameterSetSet and saves it under _serializationName. It
    /// returns false, with the error logged, when that field is null or any step throws.
    /// </summary>
    public bool ChangeConfigurationName(string newName)
    {
        try
        {
            _formRuleParameterSetSet.RefreshSets();
            RuleParameterSetSet p = _formRuleParameterSetSet.RuleParameterSetSet;
            p.Name = newName;
            p.Serialize(_serializationName);
            return true;
        }
        catch (Exception ex)
        {
            DebugUtilities.WriteLine(" ChangeConfigurationName(string newName)  ", ex, this);
        }
        return false;
    }
    /// <summary>
    /// Returns string.Empty, with the error logged, when _formRuleParameterSetSet or its set is
    /// null.
    /// </summary>
    public string GetConfigurationName()
    {
        try
        {
            RuleParameterSetSet p = _formRuleParameterSetSet.RuleParameterSetSet;
            return p.Name;
        }
        catch (Exception ex)
        {
            DebugUtilities.WriteLine(" GetConfigurationName()  ", ex, this);
        }
        return string.Empty;
    }
    /// <summary>
    /// The folder whose _multiconfigurationFolder subfolder holds the default configurations.
    /// </summary>
    public string GetLibraryLocation()
    {
        return ApplicationData.GetApplicationDataAndToolFolder();
    }
    public string GetSerializationName()
    {
        return _serializationName;
    }
    /// <summary>
    /// Fills dataTables with the choice tables the configuration needs. In config mode the
    /// materials and room names come from the whole document. Otherwise rel is filled with per-room
    /// data and the materials come only from elements related to rooms. It returns Cancelled when
    /// no rooms qualify, when rooms have no length or area parameters, or when any step throws.
    /// </summary>
    public Result LoadConfigurationData(ref List<RelatedElementsList> rel, bool trySelected, ref bool canceled, bool config = false)
    {
        try
        {
            ProgressUtilities.ShowByCode("messgeUpdatingProject");
            List<Material> materialsDoors = null;
            List<Material> materialsWindows = null;
            List<Material> materialsFloors = null;
            List<string> roomsNames = null;
            // Only config mode collects room names. In the other mode roomsNames stays null, so
            // the RoomsNameExcluded table is created with columns but no rows.
            if (config)
            {
                materialsDoors = GetMaterialsFromFaces(BuiltInCategory.OST_Doors);
                materialsWindows = GetMaterialsFromFaces(BuiltInCategory.OST_Windows);
                materialsFloors = GetMaterialsFromFloors();
                roomsNames = GetRoomNames();
            }
            else
            {
                // When this returns null after the user cancels, canceled is already true, and the
                // calling commands use that to stay silent.
                rel = GetRoomsData(trySelected, ref canceled);
                if (rel == null || rel.Count == 0)
                {
                    return Autodesk.Revit.UI.Result.Cancelled;
                }
                // Every list from GetRoomsData carries its BuiltInCategory in AdditionalObject.
                // The lists are split by that tag, so door, window and floor materials come only
                // from their own elements.
                var cr = rel.Select(item => new { item, bic = (BuiltInCategory)item.AdditionalObject });
                var crd =
                from a in cr
                where a.bic == BuiltInCategory.OST_Doors
                select a.item;
                var relDoorsL = crd.ToList();
                materialsDoors = GetMaterialsFromFaces(relDoorsL);

                var crw =
                from a in cr
                where a.bic == BuiltInCategory.OST_Windows
                select a.item;
                var relWindowsL = crw.ToList();
                materialsWindows = GetMaterialsFromFaces(relWindowsL);

                var crf =
                from a in cr
                where a.bic == BuiltInCategory.OST_Floors
                select a.item;
                var relFloorsL = crf.ToList();
                materialsFloors = GetMaterialsFromFloors(relFloorsL);
            }
            // A new DataSet replaces the old one on every call, so any RuleParameterSet
            // deserialized earlier still refers to the previous tables.
            dataTables = new DataSet();
            DataTable dt = PelreLia.Revit.BID.ExtentionsLC.Common.MyElement.GetElementsDataStructure();
            dt.TableName = RoomsNameExcluded_RuleParameterName;
            if (roomsNames != null)
            {
                // Room-name rows are indexed from 0 and repeat the name in the three name columns.
                // For example, the names Hall and Kitchen give rows (0, null, Hall, Hall, Hall)
                // and (1, null, Kitchen, Kitchen, Kitchen).
                int index = -1;
                foreach (string rn in roomsNames)
                {
                    index++;
                    dt.Rows.Add(index, null, rn,
                        rn, rn);
                }
            }
            dataTables.Tables.Add(dt);
            DataTable dt1;
            // If a material helper has returned null after an exception, Cast throws here and the
            // whole load ends as Cancelled.
            dt1 = PelreLia.Revit.BID.ExtentionsLC.Common.MyElement.GetElementsData(materialsDoors.Cast<Autodesk.Revit.DB.Element>().ToList(), true);
            dt1.TableName = DoorsMaterial_RuleParameterName;
            dataTables.Tables.Add(dt1);
            dt1 = PelreLia.Revit.BID.ExtentionsLC.Common.MyElement.GetElementsData(materialsWindows.Cast<Autodesk.Revit.DB.Element>().ToList(), true);
            dt1.TableName = WindowsMaterial_RuleParameterName;
            dataTables.Tables.Add(dt1);
            dt1 = PelreLia.Revit.BID.ExtentionsLC.Common.MyElement.GetElementsData(materialsFloors.Cast<Autodesk.Revit.DB.Element>().ToList(), true);
            dt1.TableName = FloorsMaterial_RuleParameterName;
            dataTables.Tables.Add(dt1);
            Autodesk.Revit.DB.Category category = Utilities.Utilities.GetCategory(_document, BuiltInCategory.OST_Rooms);
            // Length-type instance parameters of the room category become the choices for both
            // elevation parameters. Without at least one such parameter, floor elevations have
            // nowhere to go, so the load stops.
            var piD = PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.InstaceTextParametersGetter.GetAllVisibleInstanceParameters(_document, category, ParameterType.Length, false, true);
            if (piD == null || piD.Count == 0)
            {
                MessageBoxUtilities.ShowMessage1(ML.ml.GetString(ML.AreasCalculator.message001), System.Windows.Forms.MessageBoxIcon.Warning);
                return Autodesk.Revit.UI.Result.Cancelled;
            }
            dt1 = PelreLia.Revit.BID.ExtentionsLC.Common.MyElement.GetElementsDataStructure4ParameterInfo();
            dt1.TableName = RoomParameter4FloorAltitudeTop_RuleParameterName;
            // These rows are indexed from 1. Each entry puts its Key in the three name columns and
            // its Value in the second column, so two length parameters give rows 1 and 2.
            int index1 = 0;
            foreach (var d in piD)
            {
                index1++;
                dt1.Rows.Add(index1, d.Value, d.Key,
                    d.Key, d.Key);
            }
            dataTables.Tables.Add(dt1);
            // The rough-elevation table is a copy of the top-elevation table rather than the same
            // instance, because a DataTable can belong to only one DataSet and each needs its own
            // name.
            dt = dt1.Copy();
            dt.TableName = RoomParameter4FloorAltitudeRough_RuleParameterName;
            dataTables.Tables.Add(dt);

            category = Utilities.Utilities.GetCategory(_document, BuiltInCategory.OST_Rooms);
            // Area-type room parameters are the candidates for the opening total that
            // CalculateArea writes. The load stops when there are none.
            var piH = PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.InstaceTextParametersGetter.GetAllVisibleInstanceParameters(_document, category, ParameterType.Area, false, true);
            if (piH == null || piH.Count == 0)
            {
                MessageBoxUtilities.ShowMessage1(ML.ml.GetString(ML.AreasCalculator.message002), System.Windows.Forms.MessageBoxIcon.Warning);
                return Autodesk.Revit.UI.Result.Cancelled;
            }
            dt1 = PelreLia.Revit.BID.ExtentionsLC.Common.MyElement.GetElementsDataStructure4ParameterInfo();
            dt1.TableName = RoomParameter_RuleParameterName;
            int index2 = 0;
            foreach (var d in piH)
            {
                index2++;
                dt1.Rows.Add(index2, d.Value, d.Key,
                    d.Key, d.Key);
            }
            dataTables.Tables.Add(dt1);
            return Autodesk.Revit.UI.Result.Succeeded;
        }
        catch (Exception ex)
        {
            DebugUtilities.WriteLine(" LoadConfigurationData(ref List<RelatedElementsList> rel, bool trySelected, ref bool canceled, bool config = false)  ", ex);
        }
        return Autodesk.Revit.UI.Result.Cancelled;
    }
    /// <summary>
    /// Collects the distinct materials of the compound-structure layers of every floor type used by
    /// floors in the document, in first-seen order. It returns null, with the error logged, on an
    /// exception.
    /// </summary>
    private List<Material> GetMaterialsFromFloors()
    {
        try
        {
            List<Element> fl = PelreLia.Revit.BID.ExtentionsLC.Utilities.FilteredElementCollectorUtilities.GetElementsOfCategory(_document, BuiltInCategory.OST_Floors);
            List<Material> materials = new List<Material>();
            List<ElementId> materialIds = new List<ElementId>();
            foreach (Element e in fl)
            {
                Floor f = e as Floor;
                if (f == null)
                {
                    continue;
                }
                List<CompoundStructureLayer> csl = PelreLia.Revit.BID.ExtentionsLC.Utilities.CompoundStructureLayerUtilities.GetCompoundStructureLayers(f.FloorType);
                foreach (var c in csl)
                {
                    // Layers without a material carry InvalidElementId and are skipped. The
                    // Contains check keeps each material id only once across all floors.
                    if (c.MaterialId != ElementId.InvalidElementId)
                    {
                        if (!materialIds.Contains(c.MaterialId))
                        {
                            materialIds.Add(c.MaterialId);
                        }
                    }
                }
            }
            if (materialIds.Count > 0)
            {
                foreach (ElementId id in materialIds)
                {
                    // An id that does not resolve to a Material is dropped, so the result can be
                    // shorter than materialIds.
                    Material material = PelreLia.Revit.BID.ExtentionsLC.Common.ElementInfoCS.GetElement(_document, id) as Material;
                    if (material != null)
                    {
                        materials.Add(material);
                    }
                }
            }
            return materials;
        }
        catch (Exception ex)
        {
            DebugUtilities.WriteLine(" GetMaterialsFromFloors()  ", ex);
        }
        return null;
    }
    /// <summary>
    /// Collects the distinct face materials of every element of the given category in the document,
    /// in first-seen order. It returns null, with the error logged, on an exception.
    /// </summary>
    private List<Material> GetMaterialsFromFaces(BuiltInCategory builtInCategory)
    {
        try
        {
            List<Element> elements = PelreLia.Revit.BID.ExtentionsLC.Utilities.FilteredElementCollectorUtilities.GetElementsOfCategory(_document, builtInCategory);
            List<Material> materials = new List<Material>();
            List<ElementId> materialIds = new List<ElementId>();
            foreach (Element e in elements)
            {
                var faces = PelreLia.Revit.BID.ExtentionsLC.Common.MyGeometry.GetFacesAll(e);
                foreach (Face f in faces)
                {
                    if (f.MaterialElementId != ElementId.InvalidElementId)
                    {
                        if (!materialIds.Contains(f.MaterialElementId))
                        {
                            materialIds.Add(f.MaterialElementId);
                        }
                    }
                }
            }
            if (materialIds.Count > 0)
            {
                foreach (ElementId id in materialIds)
                {
                    Material material = PelreLia.Revit.BID.ExtentionsLC.Common.ElementInfoCS.GetElement(_document, id) as Material;
                    if (material != null)
                    {
                        materials.Add(material);
                    }
                }
            }
            return materials;
        }
        catch (Exception ex)
        {
            DebugUtilities.WriteLine(" GetMaterialsFromFaces(BuiltInCategory builtInCategory)  ", ex);
        }
        return null;
    }
    /// <summary>
    /// Works like the parameterless overload, but reads only the floors in the related-element
    /// lists built by GetRoomsData. A floor shared by several rooms is visited once per list, and
    /// its materials are still recorded once.
    /// </summary>
    private List<Material> GetMaterialsFromFloors(List<RelatedElementsList> relDoorsL)
    {
        try
        {
            List<Material> materials = new List<Material>();
            List<ElementId> materialIds = new List<ElementId>();
            // SelectMany flattens the related elements of all lists into one sequence. Elements
            // that are not floors are skipped below.
            var faces = relDoorsL.SelectMany(rel => rel.RelatedElements, (rel, o) => o);
            foreach (Element e in faces)
            {
                Floor f = e as Floor;
                if (f == null)
                {
                    continue;
                }
                List<CompoundStructureLayer> csl = PelreLia.Revit.BID.ExtentionsLC.Utilities.CompoundStructureLayerUtilities.GetCompoundStructureLayers(f.FloorType);
                foreach (var c in csl)
                {
                    if (c.MaterialId != ElementId.InvalidElementId)
                    {
                        if (!materialIds.Contains(c.MaterialId))
                        {
                            materialIds.Add(c.MaterialId);
                        }
                    }
                }
            }
            if (materialIds.Count > 0)
            {
                foreach (ElementId id in materialIds)
                {
                    Material material = PelreLia.Revit.BID.ExtentionsLC.Common.ElementInfoCS.GetElement(_document, id) as Material;
                    if (material != null)
                    {
                        materials.Add(material);
                    }
                }
            }
            return materials;
        }
        catch (Exception ex)
        {
            DebugUtilities.WriteLine(" GetMaterialsFromFloors(List<RelatedElementsList> relDoorsL)  ", ex);
        }
        return null;
    }
    /// <summary>
    /// Works like the category overload, but reads faces only from the related elements of the
    /// given lists.
    /// </summary>
    private List<Material> GetMaterialsFromFaces(List<RelatedElementsList> relDoorsL)
    {
        try
        {
            List<Material> materials = new List<Material>();
            List<ElementId> materialIds = new List<ElementId>();
            var faces = relDoorsL.SelectMany(rel => rel.RelatedElements, (rel, o) => o);
            foreach (Element e in faces)
            {
                var efaces = PelreLia.Revit.BID.ExtentionsLC.Common.MyGeometry.GetFacesAll(e);
                foreach (Face f in efaces)
                {
                    if (f.MaterialElementId != ElementId.InvalidElementId)
                    {
                        if (!materialIds.Contains(f.MaterialElementId))
                        {
                            materialIds.Add(f.MaterialElementId);
                        }
                    }
                }
            }
            if (materialIds.Count > 0)
            {
                foreach (ElementId id in materialIds)
                {
                    Material material = PelreLia.Revit.BID.ExtentionsLC.Common.ElementInfoCS.GetElement(_document, id) as Material;
                    if (material != null)
                    {
                        materials.Add(material);
                    }
                }
            }
            return materials;
        }
        catch (Exception ex)
        {
            DebugUtilities.WriteLine(" GetMaterialsFromFaces(List<RelatedElementsList> relDoorsL)  ", ex);
        }
        return null;
    }
    /// <summary>
    /// For each room found in the lists, sums an opening area over its included doors and windows
    /// and writes the total to the chosen area parameter. Rooms without any list are not touched,
    /// and a room whose lists are all skipped gets 0.
    /// </summary>
    private void CalculateArea(List<RelatedElementsList> relatedElementsList, RuleParameterSet ruleParameterSet)
    {
        var piP = ruleParameterSet.GetRuleParameter(RoomParameter_RuleParameterName).DataSource.GetObjectValueBySelectedDisplayName() as ParameterInfo;
        if (piP == null)
        {
            return;
        }
        var pP = piP.Name;
        bool includeDoors = ruleParameterSet.GetValueBoolean(IncludedDoors_RuleParameterName);
        bool includeWindows = ruleParameterSet.GetValueBoolean(IncludedWindows_RuleParameterName);
        bool whDoors = ruleParameterSet.GetValueBoolean(WidthHeightDoors_RuleParameterName);
        bool whWindows = ruleParameterSet.GetValueBoolean(WidthHeightWindows_RuleParameterName);
        RuleParameter rpDoorMaterials = ruleParameterSet.GetRuleParameter(DoorsMaterial_RuleParameterName);
        RuleParameter rpWindowMaterials = ruleParameterSet.GetRuleParameter(WindowsMaterial_RuleParameterName);
        RuleParameter rpRoomsNameExcluded = ruleParameterSet.GetRuleParameter(RoomsNameExcluded_RuleParameterName);
        // Groups the lists by the room's UniqueId, because one room owns up to three lists: doors,
        // windows and floors.
        var a = relatedElementsList.Select(item => new { item, uid = item.MainElement.UniqueId });
        List<string> roomsUids = a.Select(a => a.uid).Distinct().ToList();
        foreach (string uidR in roomsUids)
        {
            var b = relatedElementsList.Select(item => new { item, uid = item.MainElement.UniqueId });
            var c = b.Where(a => a.uid == uidR);
            var d = c.Select(a => a.item);
            // The first list of the group supplies the room element. Every list in the group was
            // built for the same room.
            Element room = d.FirstOrDefault().MainElement;
            double area = 0;
            foreach (RelatedElementsList rel in d)
            {
                // Door lists count only when doors are included, and window lists only when
                // windows are included. Floor lists never count toward the area.
                if (IsIncluedInCalculations(rel, includeDoors, includeWindows))
                {
                    foreach (Element e in rel.RelatedElements)
                    {
                        FamilyInstance fi = e as FamilyInstance;
                        if (fi == null)
                        {
                            continue;
                        }
                        // Drops instances that are not hosted between this room and a counted room
                        // on exactly one side, and drops all instances when this room's own name
                        // is excluded.
                        if (!IsIncluedInCalculations(fi, rpRoomsNameExcluded, rel.MainElement as Room))
                        {
                            continue;
                        }
                        // In width-by-height mode each instance adds width times height. For
                        // example, a 0.9 by 2.1 door adds 1.89.
                        if (CalculateWH(rel, whDoors, whWindows))
                        {
                            double width = 0;
                            double height = 0;
                            RoomWalls.GetWidthAndHeight(fi, ref width, ref height);
                            area += width * height;
                        }
                        else
                        {
                            // In material mode, for each selected material name and each solid of
                            // the instance, only the largest face with that material is added. For
                            // example, Glass faces of 1.2 and 0.3 in one solid add 1.2. The same
                            // material in two solids adds the largest face from each.
                            var mvss = GetMaterialsValueStrings(rel, rpDoorMaterials, rpWindowMaterials);
                            if (mvss != null)
                            {
                                List<Autodesk.Revit.DB.Solid> solids = new List<Autodesk.Revit.DB.Solid>();
                                PelreLia.Revit.BID.ExtentionsLC.Common.MyGeometry.GetSolids(e, ref solids, true);
                                foreach (string s in mvss)
                                {
                                    foreach (var solid in solids)
                                    {
                                        var faces = PelreLia.Revit.BID.ExtentionsLC.Common.MyGeometry.GetFacesAll(solid);
                                        var ic = faces.Select(item => new { item, matName = PelreLia.Revit.BID.ExtentionsLC.Common.MyElement.GetFaceMaterialName(_document, item) });
                                        var id = ic.Select(a => new { a, area = a.item.Area });
                                        var ie = id.OrderByDescending(a => a.area);
                                        var f = ie.Where(a => a.a.matName == s);
                                        var @if = f.Select(a => new { a.area, a.a.item });
                                        double bottomArea = 0;
                                        // A solid with no face of the material adds 0.
                                        if (@if.Count() > 0)
                                        {
                                            bottomArea = @if.First().area;
                                        }
                                        area += bottomArea;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // The total is written even when it is 0, which overwrites any earlier value in that
            // parameter.
            PelreLia.Revit.BID.ExtentionsLC.Common.ElementInfoCS.SetParameterValue(room, pP, area);
        }
    }
    /// <summary>
    /// Decides whether an instance's opening counts for room. It requires that room is not excluded
    /// by name, that the instance's FromRoom or ToRoom is room, and that exactly one of its two
    /// sides is a present, non-excluded room. Exceptions give false.
    /// </summary>
    private bool IsIncluedInCalculations(FamilyInstance familyInstance, RuleParameter rpRoomsNameExcluded, Room room)
    {
        try
        {
            if (room == null)
            {
                return false;
            }
            var roomUid = room.UniqueId;
            bool isGood = false;
            bool fromAsROP = true;
            bool toAsROP = true;
            var valueStrings = rpRoomsNameExcluded.DataSource.ValueStrings;
            string s = PelreLia.Revit.BID.ExtentionsLC.Common.ElementInfoCS.GetParameterValueString(room, BuiltInParameter.ROOM_NAME);
            // Names are compared for exact, case-sensitive equality with the room's ROOM_NAME
            // value.
            foreach (string valueString in valueStrings)
            {
                if (valueString == s)
                {
                    return false;
                }
            }
            // A side flag stays true only when that side has a room. The isGood check additionally
            // requires room to be one of the two sides.
            if (familyInstance.FromRoom == null)
            {
                fromAsROP = false;
            }
            else
            {
                if (familyInstance.FromRoom.UniqueId == roomUid)
                {
                    isGood = true;
                }
            }
            if (familyInstance.ToRoom == null)
            {
                toAsROP = false;
            }
            else
            {
                if (familyInstance.ToRoom.UniqueId == roomUid)
                {
                    isGood = true;
                }
            }
            if (isGood == false)
            {
                return false;
            }
            // A side whose room name is on the excluded list stops counting as a room side.
            if (fromAsROP)
            {
                var sFromRoom = PelreLia.Revit.BID.ExtentionsLC.Common.ElementInfoCS.GetParameterValueString(familyInstance.FromRoom, BuiltInParameter.ROOM_NAME);
                foreach (string valueString in valueStrings)
                {
                    if (valueString == sFromRoom)
                    {
                        fromAsROP = false;
                        break;
                    }
                }
            }
            if (toAsROP)
            {
                var sToRoom = PelreLia.Revit.BID.ExtentionsLC.Common.ElementInfoCS.GetParameterValueString(familyInstance.ToRoom, BuiltInParameter.ROOM_NAME);
                foreach (string valueString in valueStrings)
                {
                    if (valueString == sToRoom)
                    {
                        toAsROP = false;
                        break;
                    }
                }
            }
            // The XOR counts an opening only when exactly one side is a counted room. A door
            // between room A and the outside (true, false) counts for A. A door between A and an
            // excluded room also counts. A door between two counted rooms (true, true) counts for
            // neither.
            return fromAsROP ^ toAsROP;
        }
        catch (Exception ex)
        {
            DebugUtilities.WriteLine(" IsIncluedInCalculations(FamilyInstance familyInstance, RuleParameter rpRoomsNameExcluded, Room room)  ", ex);
        }
        return false;
    }
    /// <summary>
    /// For each room with a floor list, writes the highest horizontal face elevation to the top
    /// parameter. It also writes that floor's top minus the shallowest depth of a selected floor
    /// material to the rough parameter. Both parameter names are dereferenced without null checks,
    /// so the caller must validate them first.
    /// </summary>
    private void CalculateFloors(List<RelatedElementsList> relatedElementsList, RuleParameterSet ruleParameterSet)
    {
        RuleParameter rpFloor = ruleParameterSet.GetRuleParameter(FloorsMaterial_RuleParameterName);
        var piF4Top = ruleParameterSet.GetRuleParameter(RoomParameter4FloorAltitudeTop_RuleParameterName).DataSource.GetObjectValueBySelectedDisplayName() as ParameterInfo;
        string pF4Top = piF4Top.Name;
        var piF4Rough = ruleParameterSet.GetRuleParameter(RoomParameter4FloorAltitudeRough_RuleParameterName).DataSource.GetObjectValueBySelectedDisplayName() as ParameterInfo;
        string pF4Rough = piF4Rough.Name;
        var a = relatedElementsList.Select(item => new { item, uid = item.MainElement.UniqueId });
        List<string> roomsUids = a.Select(a => a.uid).Distinct().ToList();
        foreach (string uidR in roomsUids)
        {
            var b = relatedElementsList.Select(item => new { item, uid = item.MainElement.UniqueId });
            var c = b.Where(a => a.uid == uidR);
            var d = c.Select(a => a.item);
            Element room = d.FirstOrDefault().MainElement;
            // The points are collected per room, across every floor list of the room.
            List<PointAndElement> paes = new List<PointAndElement>();
            foreach (RelatedElementsList rel in d)
            {
                if ((BuiltInCategory)rel.AdditionalObject == BuiltInCategory.OST_Floors)
                {
                    foreach (Element e in rel.RelatedElements)
                    {
                        foreach (var face in PelreLia.Revit.BID.ExtentionsLC.Common.MyGeometry.GetFacesAll(e))
                        {
                            var pf = face as PlanarFace;
                            if (pf == null)
                            {
                                continue;
                            }
                            // Only planar faces whose normal is collinear with the Z axis, within
                            // a 1e-3 tolerance, contribute a point, using the face origin's Z.
                            if (PelreLia.Revit.BID.ExtentionsLC.Common.MyGeometry.IsCollinearVectors(pf.Normal, XYZ.BasisZ, 1e-3))
                            {
                                paes.Add(new PointAndElement(pf.Origin, e));
                            }
                        }
                    }
                    // Sorting by Z descending makes the first point the highest face. It also
                    // makes the first point seen for each floor that floor's highest face.
                    var e7 = paes.Select(item => new { item, z = item.Point.Z });
                    var f7 = e7.OrderByDescending(a => a.z);
                    var g = f7.Select(a => a.item);
                    Dictionary<string, double> pairs = new Dictionary<string, double>();

                    if (g.Count() > 0)
                    {
                        var firstPae = g.FirstOrDefault();
                        // z is the highest horizontal face of all the room's floors and becomes
                        // the top elevation. zCurrent tracks the floor currently being examined.
                        double z = firstPae.Point.Z;
                        double zCurrent = firstPae.Point.Z;
                        double zDeep = 0;
                        List<double> lzDeep = new List<double>();
                        foreach (var pae in g)
                        {
                            var floor = pae.Element as Floor;
                            // The pairs dictionary records floors already examined, so each floor
                            // is searched once, from its highest face, in top-down order.
                            if (!pairs.ContainsKey(floor.UniqueId))
                            {
                                lzDeep = new List<double>();
                                zCurrent = pae.Point.Z;
                                pairs.Add(floor.UniqueId, pae.Point.Z);
                                foreach (string valueString in rpFloor.DataSource.ValueStrings)
                                {
                                    var material = rpFloor.DataSource.GetObjectValueByName(valueString) as Material;
                                    if (material == null || floor == null)
                                    {
                                        continue;
                                    }
                                    zDeep = 0;
                                    var id = material.Id.IntegerValue;
                                    var csl = PelreLia.Revit.BID.ExtentionsLC.Utilities.CompoundStructureLayerUtilities.GetCompoundStructureLayers(floor.FloorType);
                                    if (csl != null && csl.Count > 0)
                                    {
                                        // Walks the layers in the order GetCompoundStructureLayers
                                        // returns them and sums the widths of the layers before
                                        // the first layer with the material. That sum is the
                                        // material's depth below the floor's top face.
                                        foreach (var ccsl in csl)
                                        {
                                            if (ccsl.MaterialId.IntegerValue == id)
                                            {
                                                lzDeep.Add(zDeep);
                                                break;
                                            }
                                            zDeep += ccsl.Width;
                                        }
                                    }
                                }
                                // The search stops at the highest floor that contains any selected
                                // material. If no floor matches, lzDeep ends empty and only the
                                // top elevation is written.
                                if (lzDeep.Count > 0)
                                {
                                    break;
                                }
                            }
                        }
                        // The shallowest material wins. Example: top face at 10.0 with layers 0.05
                        // Tile, 0.2 Screed and 0.6 Concrete, and Screed and Concrete selected,
                        // gives depths 0.05 and 0.25, so the rough elevation is 10.0 minus 0.05,
                        // which is 9.95.
                        var h = lzDeep.OrderBy(item => item);
                        if (h != null && h.Count() > 0)
                        {
                            PelreLia.Revit.BID.ExtentionsLC.Common.ElementInfoCS.SetParameterValue(room, pF4Rough, zCurrent - h.First());
                        }
                        PelreLia.Revit.BID.ExtentionsLC.Common.ElementInfoCS.SetParameterValue(room, pF4Top, z);
                    }
                }
            }
        }
    }
    /// <summary>
    /// True only for a door list with door width-by-height on, or a window list with window
    /// width-by-height on. Floor lists and any other category give false.
    /// </summary>
    private bool CalculateWH(RelatedElementsList rel, bool whDoors, bool whWindows)
    {
        var bic = (BuiltInCategory)rel.AdditionalObject;
        switch (bic)
        {
            case BuiltInCategory.OST_Doors:
            {
                if (whDoors)
                {
                    return true;
                }
                break;
            }
            case BuiltInCategory.OST_Windows:
            {
                if (whWindows)
                {
                    return true;
                }
                break;
            }
            case BuiltInCategory.OST_Floors:
            {
                break;
            }
        }
        return false;
    }
    /// <summary>
    /// Returns the door or window factor by the list's category tag, and 0 for any other category.
    /// </summary>
    private double GetFactor(RelatedElementsList rel, double fDoors, double fWindows)
    {
        var bic = (BuiltInCategory)rel.AdditionalObject;
        switch (bic)
        {
            case BuiltInCategory.OST_Doors:
            {
                return fDoors;
            }
            case BuiltInCategory.OST_Windows:
            {
                return fWindows;
            }
        }
        return 0;
    }
    /// <summary>
    /// True only for a door list when doors are included, or a window list when windows are
    /// included. Floor lists are never included in the area.
    /// </summary>
    private bool IsIncluedInCalculations(RelatedElementsList rel, bool includeDoors, bool includeWindows)
    {
        var bic = (BuiltInCategory)rel.AdditionalObject;
        switch (bic)
        {
            case BuiltInCategory.OST_Doors:
            {
                if (includeDoors)
                {
                    return true;
                }
                break;
            }
            case BuiltInCategory.OST_Windows:
            {
                if (includeWindows)
                {
                    return true;
                }
                break;
            }
            case BuiltInCategory.OST_Floors:
            {
                break;
            }
        }
        return false;
    }
    /// <summary>
    /// Looks up a material by name in the door or window material source that matches the list's
    /// category. It returns null for other categories, for unknown names or on an exception.
    /// </summary>
    private Material GetMaterial(RelatedElementsList rel, RuleParameter rpDoorMaterials, RuleParameter rpWindowMaterials, string materialName)
    {
        try
        {
            var bic = (BuiltInCategory)rel.AdditionalObject;
            switch (bic)
            {
                case BuiltInCategory.OST_Doors:
                {
                    return rpDoorMaterials.DataSource.GetObjectValueByName(materialName) as Material;
                }
                case BuiltInCategory.OST_Windows:
                {
                    return rpWindowMaterials.DataSource.GetObjectValueByName(materialName) as Material;
                }
            }
        }
        catch (Exception ex)
        {
            DebugUtilities.WriteLine(" GetMaterial(RelatedElementsList rel, RuleParameter rpDoorMaterials, RuleParameter rpWindowMaterials, string materialName)  ", ex);
        }
        return null;
    }
    /// <summary>
    /// Builds the per-room lists of doors, windows and floors, with each list tagged by category
    /// and added only when it is non-empty. It returns null, and sets canceled, when the user stops
    /// the progress window. It returns null with a warning when no rooms exist.
    /// </summary>
    private List<RelatedElementsList> GetRoomsData(bool trySelected, ref bool canceled)
    {
        try
        {
            List<Element> rooms = null;
            // When trySelected is set and the selection holds rooms, only those rooms are scanned.
            // Otherwise every Room among the document's spatial elements is scanned.
            if (trySelected)
            {
                rooms = PelreLia.Revit.BID.ExtentionsLC.Common.ElementInfoCS.GetElementsSelected(_commandData, BuiltInCategory.OST_Rooms, typeof(Room));
            }
            if (rooms == null || rooms.Count == 0)
            {
                List<Element> l = PelreLia.Revit.BID.ExtentionsLC.Utilities.FilteredElementCollectorUtilities.GetElementsOfClass(_document, typeof(SpatialElement));
                rooms = l.Where(item => item is Room).ToList();
            }
            if (rooms == null || rooms.Count == 0)
            {
                string message = Localization.GetString("messageNoRelatedElements", new string[] { Utilities.Utilities.GetLabelFor(_document, BuiltInCategory.OST_Rooms) });
                MessageBoxUtilities.ShowMessage1(message, System.Windows.Forms.MessageBoxIcon.Warning);
                return null;
            }
            List<RelatedElementsList> rel = new List<RelatedElementsList>();
            int total_count = rooms.Count;
            string recordsprocessed = total_count.ToString();
            // The progress counter advances once per room and shows "done / total". The cancel
            // check runs before each room, so an abort discards everything collected so far.
            Ac.Gui.Forms.Progress.ShowCancelButton();
            int progress_position = 0;
            Ac.Gui.Forms.Progress.ProgressInit(total_count);
            foreach (Element e in rooms)
            {
                progress_position++;
                Ac.Gui.Forms.Progress.ProgressNext();
                Ac.Gui.Forms.Progress.SetComment(progress_position + " / " + recordsprocessed);
                if (Ac.Gui.Forms.Progress.WasTerminatedByUser)
                {
                    canceled = true;
                    return null;
                }
                Room r1 = e as Room;
                // Rooms with an area of 1e-3 or less, such as zero-area rooms, are skipped and
                // never appear in the result.
                if (r1 != null && r1.Area > 1e-3)
                {
                    try
                    {
                        var locatoinPoint = PelreLia.Revit.BID.ExtentionsLC.Common.MyGeometry.GetLocationPointPoint(r1);
                        var rlpz = locatoinPoint.Z;
                        // Doors and windows are found through a collector built from the room's
                        // bounding box. Only FamilyInstance results are kept.
                        var fc = PelreLia.Revit.BID.ExtentionsLC.Utilities.FilteredElementCollectorUtilities.GetFilteredElementCollectorByBoundingBoxXYZ(r1, true);
                        fc.OfCategory(BuiltInCategory.OST_Doors);
                        var doors = new RelatedElementsList(r1);
                        doors.AdditionalObject = BuiltInCategory.OST_Doors;
                        foreach (Element e1 in fc)
                        {
                            FamilyInstance fi = e1 as FamilyInstance;
                            if (fi == null)
                            {
                                continue;
                            }
                            doors.AddRelatedElement(e1);
                        }
                        if (doors.RelatedElements.Count > 0)
                        {
                            rel.Add(doors);
                        }

                        fc = PelreLia.Revit.BID.ExtentionsLC.Utilities.FilteredElementCollectorUtilities.GetFilteredElementCollectorByBoundingBoxXYZ(r1, true);
                        fc.OfCategory(BuiltInCategory.OST_Windows);
                        var windows = new RelatedElementsList(r1);
                        windows.AdditionalObject = BuiltInCategory.OST_Windows;
                        foreach (Element e1 in fc)
                        {
                            FamilyInstance fi = e1 as FamilyInstance;
                            if (fi == null)
                            {
                                continue;
                            }
                            windows.AddRelatedElement(e1);
                        }
                        if (windows.RelatedElements.Count > 0)
                        {
                            rel.Add(windows);
                        }
                        // The floor search box is a vertical segment at the room's location point.
                        // It reaches 3.5 below and 2 above the point's Z, in document units.
                        var floorSearchMin = new XYZ(locatoinPoint.X, locatoinPoint.Y, locatoinPoint.Z - 3.5);
                        var floorSearchMax = new XYZ(locatoinPoint.X, locatoinPoint.Y, locatoinPoint.Z + 2);
                        fc = PelreLia.Revit.BID.ExtentionsLC.Utilities.FilteredElementCollectorUtilities.GetFilteredElementCollectorByBoundingBoxXYZ(_document, floorSearchMin, floorSearchMax, true);
                        fc.OfCategory(BuiltInCategory.OST_Floors).OfClass(typeof(Floor));
                        var floors = new RelatedElementsList(r1);
                        floors.AdditionalObject = BuiltInCategory.OST_Floors;
                        foreach (Element e1 in fc)
                        {
                            Floor f = e1 as Floor;
                            if (f == null)
                            {
                                continue;
                            }
                            var faces = PelreLia.Revit.BID.ExtentionsLC.Common.MyGeometry.GetFacesAll(f);
                            var fps = faces.Select(item => new { item, pf = item as PlanarFace });
                            var fps1 = fps.Where(a => a.pf != null);
                            var fps2 = fps1.Select(a => new { a, pfo = a.pf.Origin });
                            var fps3 = fps2.Select(a => new { a, pfoZ = a.pfo.Z });
                            // A floor is related only if at least one of its planar faces has an
                            // origin within 2 of the room point's Z. This filters out floors that
                            // the box touches only with distant faces.
                            var fps4 = fps3.Select(a => new { a, dist = Math.Abs(rlpz - a.pfoZ) });
                            var fps5 = fps4.Where(a => a.dist < 2);
                            var fps6 = fps5.Select(a => a.a.a.a.item);
                            if (fps6.Count() > 0)
                            {
                                floors.AddRelatedElement(e1);
                            }
                        }
                        if (floors.RelatedElements.Count > 0)
                        {
                            rel.Add(floors);
                        }
                    }
                    catch
                    {
                        // An exception for one room skips the rest of that room's lists. Lists of
                        // the room already added to rel stay in the result.
                        continue;
                    }
                }
            }
            // Switches the progress window back to marquee mode for the work that follows the
            // scan.
            ProgressUtilities.SetProgressMargue();
            return rel;
        }
        catch (Exception ex)
        {
            DebugUtilities.WriteLine(" GetRoomsData(bool trySelected, ref bool canceled)  ", ex);
        }
        Ac.Gui.Forms.Progress.ProgressMargue();
        return null;
    }
    /// <summary>
    /// Blocks the settings form from confirming until the area, top elevation and rough elevation
    /// parameters each resolve to a ParameterInfo, with a warning for the first one missing. Any
    /// exception also keeps the form open.
    /// </summary>
    private void ValidateRuleParameterSet(object sender, CancelEventArgs e)
    {
        try
        {
            RuleParameterSet ruleParameterSet = sender as RuleParameterSet;
            var piR = ruleParameterSet.GetRuleParameter(RoomParameter_RuleParameterName).DataSource.GetObjectValueBySelectedDisplayName() as ParameterInfo;
            if (piR == null)
            {
                MessageBoxUtilities.ShowMessage1(ML.ml.GetString(ML.AreasCalculator.message004), System.Windows.Forms.MessageBoxIcon.Warning);
                e.Cancel = true;
                return;
            }
            var piF4T = ruleParameterSet.GetRuleParameter(RoomParameter4FloorAltitudeTop_RuleParameterName).DataSource.GetObjectValueBySelectedDisplayName() as ParameterInfo;
            if (piF4T == null)
            {
                MessageBoxUtilities.ShowMessage1(ML.ml.GetString(ML.AreasCalculator.message005), System.Windows.Forms.MessageBoxIcon.Warning);
                e.Cancel = true;
                return;
            }
            var piF4R = ruleParameterSet.GetRuleParameter(RoomParameter4FloorAltitudeRough_RuleParameterName).DataSource.GetObjectValueBySelectedDisplayName() as ParameterInfo;
            if (piF4R == null)
            {
                MessageBoxUtilities.ShowMessage1(ML.ml.GetString(ML.AreasCalculator.message003), System.Windows.Forms.MessageBoxIcon.Warning);
                e.Cancel = true;
                return;
            }
            e.Cancel = false;
            return;
        }
        catch (Exception ex)
        {
            DebugUtilities.WriteLine(" ValidateRuleParameterSet(object sender, System.ComponentModel.CancelEventArgs e)  ", ex);
        }
        e.Cancel = true;
    }
    /// <summary>
    /// Returns the distinct, non-empty room names in the document, sorted by name. It returns null,
    /// with the error logged, on an exception.
    /// </summary>
    private List<string> GetRoomNames()
    {
        try
        {
            List<Element> rooms = PelreLia.Revit.BID.ExtentionsLC.Utilities.FilteredElementCollectorUtilities.GetElementsOfCategory(_document, BuiltInCategory.OST_Rooms);
            var ac = rooms.Select(rel => new { rel, name = PelreLia.Revit.BID.ExtentionsLC.Common.ElementInfoCS.GetParameterValueString(rel, BuiltInParameter.ROOM_NAME) });
            var ad = ac.OrderBy(a => a.name);
            var af = ad.Where(a => !string.IsNullOrEmpty(a.name));
            var ag = af.Select(a => a.name);
            return ag.Distinct().ToList();
        }
        catch (Exception ex)
        {
            DebugUtilities.WriteLine(" GetRoomNames()  ", ex);
        }
        return null;
    }
    /// <summary>
    /// Returns the selected material names for the list's category: the door list's ValueStrings
    /// for doors and the window list's for windows. It returns null for any other category, and
    /// CalculateArea then adds nothing for that list.
    /// </summary>
    private List<string> GetMaterialsValueStrings(RelatedElementsList rel, RuleParameter rpDoorMaterials, RuleParameter rpWindowMaterials)
    {
        try
        {
            var bic = (BuiltInCategory)rel.AdditionalObject;
            switch (bic)
            {
                case BuiltInCategory.OST_Doors:
                {
                    return rpDoorMaterials.DataSource.ValueStrings;
                }
                case BuiltInCategory.OST_Windows:
                {
                    return rpWindowMaterials.DataSource.ValueStrings;
                }
            }
        }
        catch (Exception ex)
        {
            DebugUtilities.WriteLine(" GetMaterial(RelatedElementsList rel, RuleParameter rpDoorMaterials, RuleParameter rpWindowMaterials, string materialName)  ", ex);
        }
        return null;
    }
    public IDefaultConfigurationControler DefaultConfiguration { get; set; }
}
