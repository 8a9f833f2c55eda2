using System;
using System.Data;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using Form = System.Windows.Forms.Form;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.RoomData.Forms
{
    /// <summary>
    /// Shows the wall segments worked out for the selected rooms (the RoomCurves table of
    /// RoomWalls.GetRoomsWalls): pick a room on the left to see its segments, lengths, heights,
    /// areas and materials. A compact layout hides the id columns.
    /// </summary>
    public partial class FormShowRoomsData : Form
    {
        private readonly DataTable _roomCurves;
        private readonly DataTable _selectedRooms;
        private readonly ExternalCommandData _commandData;
        private readonly string _layoutName;

        /// <summary>
        /// Set when the hosting browser is modeless, so the form is not inside the browser's
        /// transaction.
        /// </summary>
        public bool initTransaction4Modless = false;

        public FormShowRoomsData(DataTable roomCurves, DataTable selectedRooms, ExternalCommandData commandData, string layoutName)
        {
            InitializeComponent();
            _roomCurves = roomCurves;
            _selectedRooms = selectedRooms;
            _commandData = commandData;
            _layoutName = layoutName ?? "";
        }

        private void FormShowRoomsData_Load(object sender, EventArgs e)
        {
            listBoxRooms.Items.Clear();
            listBoxRooms.Items.Add(Ac.Mui.Localization.GetString("globalCaptionAll"));
            if (_selectedRooms != null)
            {
                foreach (DataRow row in _selectedRooms.Rows)
                {
                    var room = row["ElementObject"] as Room;
                    if (room != null)
                        listBoxRooms.Items.Add(new RoomItem(room));
                }
            }
            if (_roomCurves != null)
            {
                dataGridViewSegments.DataSource = _roomCurves.DefaultView;
                foreach (DataGridViewColumn column in dataGridViewSegments.Columns)
                {
                    Type type = _roomCurves.Columns[column.DataPropertyName].DataType;
                    bool idColumn = column.DataPropertyName == "zaltezaId" || column.DataPropertyName == "RoomId" || column.DataPropertyName == "WallId";
                    column.Visible = !typeof(Element).IsAssignableFrom(type) && !(idColumn && _layoutName.Contains("Compact"));
                }
            }
            listBoxRooms.SelectedIndex = 0;
        }

        private void listBoxRooms_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_roomCurves == null)
                return;
            var item = listBoxRooms.SelectedItem as RoomItem;
            _roomCurves.DefaultView.RowFilter = item != null ? "RoomId = " + item.Room.Id.IntegerValue : "";
        }

        private void buttonClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private class RoomItem
        {
            public readonly Room Room;

            public RoomItem(Room room)
            {
                Room = room;
            }

            public override string ToString()
            {
                return Room.Number + " - " + Room.Name;
            }
        }
    }
}
