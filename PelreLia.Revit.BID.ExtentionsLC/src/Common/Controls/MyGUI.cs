/*
 * Provides static WinForms helpers for placing a form near the mouse, checking text boxes,
 * formatting numbers and sizing grid columns. The three check methods share one rule: a failed
 * check paints the box red, or light coral if it is read-only, and shows a message only when
 * raiseError is True. lastBgColors stores each box's normal background, keyed by parent and box
 * name, so a later passing check can put that colour back. Each check reads tb.Parent.Name to
 * build that key, so the box must be placed in a container.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

using DataGridViewComboBoxColumn = System.Windows.Forms.DataGridViewComboBoxColumn;
using DataGridViewColumn = System.Windows.Forms.DataGridViewColumn;
namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
    public class MyGUI
    {
        /// <summary>
        /// Maps "ParentName : BoxName" to the background a box had before it was painted as an
        /// error; created lazily by the check methods.
        /// </summary>
        private static Dictionary<string, Color> lastBgColors;
        /// <summary>
        /// Centres the form on the mouse and keeps it inside the working area of the monitor under
        /// the mouse.
        /// </summary>
        public static void SetFormLocationByMouse(Form form)
        {
            // Example: mouse at (100,100) with a 400x300 form gives a corner of (-100,-50). On a
            // working area starting at (0,0), the checks below move it to (0,0).
            Point location = MyGUI.CalcUpperCornerFromCenterPoint(Control.MousePosition, form.Size);
            Screen screen = Screen.FromPoint(Control.MousePosition);
            // Each axis is clamped on its own. When the form is larger than the working area, the
            // left or top edge takes priority.
            if (location.X < screen.WorkingArea.Left)
            {
                location = new Point(screen.WorkingArea.Left, location.Y);
            }
            else if (location.X + form.Width > screen.WorkingArea.Right)
            {
                location = new Point(screen.WorkingArea.Right - form.Width, location.Y);
            }
            if (location.Y < screen.WorkingArea.Top)
            {
                location = new Point(location.X, screen.WorkingArea.Top);
            }
            else if (location.Y + form.Height > screen.WorkingArea.Bottom)
            {
                location = new Point(location.X, screen.WorkingArea.Bottom - form.Height);
            }
            form.Location = location;
        }

        public static Point CalcUpperCornerFromCenterPoint(Point center, Size size)
        {
            // Integer division, so for an odd width or height the corner is half a pixel up or
            // left of the true centre.
            return new Point(center.X - size.Width / 2, center.Y - size.Height / 2);
        }

        public static bool CheckText(ref TextBox tb, TriState raiseError, bool falseIfEmpty)
        {
            Color stdBackColor = SystemColors.Window;
            tb.BackColor = stdBackColor;
            // When empty text is allowed, the check always passes, after the background has been
            // reset to the standard window colour.
            if (!falseIfEmpty)
            {
                return true;
            }
            string text = tb.Text;
            string trimmedText=text.Trim();
            // Whitespace-only text counts as empty.
            if (!String.IsNullOrEmpty(trimmedText))
            {
                return true;
            }
            if (MyGUI.lastBgColors == null)
            {
                MyGUI.lastBgColors = new Dictionary<string, Color>();
            }
            if (!MyGUI.lastBgColors.ContainsKey(tb.Parent.Name + " : " + tb.Name))
            {
                MyGUI.lastBgColors[tb.Parent.Name + " : " + tb.Name] = stdBackColor;
            }
            Color badColor = Color.FromArgb(0, 0, 0, 0);
            if (tb.ReadOnly)
            {
                badColor = Color.LightCoral;
            }
            else
            {
                badColor = Color.Red;
            }
            // UseDefault and True both paint the box. False leaves the standard colour, so the
            // caller only gets the false result.
            if (raiseError == TriState.UseDefault | raiseError == TriState.True)
            {
                tb.BackColor = badColor;
            }
            else
            {
                tb.BackColor = stdBackColor;
            }
            if (raiseError == TriState.True)
            {
                Interaction.MsgBox(("Value cannot be empty"), (MsgBoxStyle.Exclamation), "Wrong value");
                tb.Focus();
            }
            return false;
        }

        public static bool CheckString(ref TextBox tb, TriState raiseError)
        {
            if (MyGUI.lastBgColors == null)
            {
                MyGUI.lastBgColors = new Dictionary<string, Color>();
            }
            Color stdBackColor = SystemColors.Window;
            Color badColor = Color.FromArgb(0, 0, 0, 0);
            if (tb.ReadOnly)
            {
                badColor = Color.LightCoral;
            }
            else
            {
                badColor = Color.Red;
            }
            string s = tb.Text;
            // The current colour is saved as the normal colour only when it is not an error
            // colour. Red, LightCoral and Yellow are treated as error colours. Because of this, a
            // box that is already marked keeps its earlier normal colour.
            if (tb.BackColor != Color.Red & tb.BackColor != Color.LightCoral & tb.BackColor != Color.Yellow)
            {
                MyGUI.lastBgColors[tb.Parent.Name + " : " + tb.Name] = tb.BackColor;
            }
            stdBackColor = MyGUI.lastBgColors[tb.Parent.Name + " : " + tb.Name];
            // The text must pass MyUnit's fraction check.
            if (!MyUnit.CheckStringForFractions(s))
            {
                if (raiseError == TriState.UseDefault | raiseError == TriState.True)
                {
                    tb.BackColor = badColor;
                }
                else
                {
                    tb.BackColor = stdBackColor;
                }
                if (raiseError == TriState.True)
                {
                    Interaction.MsgBox((Ac.Mui.Localization.GetString("messageWrongFraction")), (MsgBoxStyle.Exclamation), "Wrong value");
                    tb.Focus();
                }
                return false;
            }
            tb.BackColor = stdBackColor;
            return true;
        }

        public static bool CheckNumber(ref TextBox tb, double min, double max, TriState raiseError, int digitsAfterDecimal)
        {
            if (MyGUI.lastBgColors == null)
            {
                MyGUI.lastBgColors = new Dictionary<string, Color>();
            }
            Color stdBackColor = SystemColors.Window;
            Color badColor = Color.FromArgb(0, 0, 0, 0);
            if (tb.ReadOnly)
            {
                badColor = Color.LightCoral;
            }
            else
            {
                badColor = Color.Red;
            }
            string s = tb.Text;
            // Both comma and dot are turned into the current culture's decimal separator, so "1,5"
            // and "1.5" are read alike in any culture.
            s = s.Replace(",", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
            s = s.Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);

            if (tb.BackColor != Color.Red & tb.BackColor != Color.LightCoral & tb.BackColor != Color.Yellow)
            {
                MyGUI.lastBgColors[tb.Parent.Name + " : " + tb.Name] = tb.BackColor;
            }
            stdBackColor = MyGUI.lastBgColors[tb.Parent.Name + " : " + tb.Name];
            if (!Information.IsNumeric(s))
            {

                if (raiseError == TriState.UseDefault | raiseError == TriState.True)
                {
                    tb.BackColor = badColor;
                }
                else
                {
                    tb.BackColor = stdBackColor;
                }
                if (raiseError == TriState.True)
                {
                    Interaction.MsgBox(("Enter correct number"), (MsgBoxStyle.Exclamation), "Wrong value");
                    tb.Focus();
                }
                return false;
            }
            // The value is rounded and formatted before the range test. The test therefore uses
            // the rounded number, while the box's text is left as typed.
            s = Math.Round(Convert.ToDouble(s), digitsAfterDecimal).ToString();
            s = MyGUI.Format(s, digitsAfterDecimal);

            double num = Convert.ToDouble(s);
            // Both limits are inclusive. Example: "3.14159" with 2 digits becomes 3.14, which
            // fails when max is 3 and passes when max is 3.5.
            if (num < min | num > max)
            {
                if (raiseError == TriState.UseDefault | raiseError == TriState.True)
                {
                    tb.BackColor = badColor;

                }
                else
                {
                    tb.BackColor = stdBackColor;
                }
                if (raiseError == TriState.True)
                {
                    Interaction.MsgBox(("Value must be between " + min + " and " + max), (MsgBoxStyle.Exclamation), "Wrong value");
                    tb.Focus();
                }
                return false;
            }
            tb.BackColor = stdBackColor;
            return true;
        }

        public static string Format(object num, int digitsAfterDecimal)
        {
            // The arguments ask for a leading zero, the default style for negative numbers and no
            // digit grouping. Without grouping, CheckNumber can convert the string back to a
            // double.
            return Strings.FormatNumber(num, digitsAfterDecimal, TriState.True, TriState.UseDefault, TriState.False);
        }
       
        
        public static void ReadOnlyField(ref TextBox ctrl, bool IsReadOnly)
        {
            if (IsReadOnly)
            {
                // Read-only boxes get the control grey and editable ones the window colour.
                ctrl.BackColor = SystemColors.Control;
            }
            else
            {
                ctrl.BackColor = SystemColors.Window;
            }
            ctrl.ReadOnly = IsReadOnly;
        }
        public static void SetDataGridViewColumnsWidthByText(ref DataGridView dataGridView)
        {
            Graphics g = dataGridView.CreateGraphics();
            Font font = dataGridView.Font;
            foreach (DataGridViewColumn column in dataGridView.Columns)
            {
                // The header width gets 3 pixels of padding. Cells get 3, or 21 in combo-box
                // columns, since the padding changes only after the header is measured.
                int extra = 3;
                float new_column_width = g.MeasureString(column.HeaderText, font).Width + extra;
                if (column is DataGridViewComboBoxColumn)
                {
                    extra = 21;
                }
                foreach (DataGridViewRow row in dataGridView.Rows)
                {
                    string s = row.Cells[column.Name].FormattedValue.ToString();
                    float width = g.MeasureString(s, font).Width + extra;
                    if (width > new_column_width)
                    {
                        new_column_width = width;
                    }
                }
                // The widest header or cell text plus 3 more pixels. Example: header 40 and a
                // combo cell 50 give 71, so the column becomes 74.
                column.Width = Convert.ToInt32(new_column_width + 3f);
            }
        }
    }
}
