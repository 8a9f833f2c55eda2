/*
 * Static helpers for Windows Forms code. They cover DataGridView navigation and selection,
 * ToolStrip menu lookup, building an OK/Cancel button panel, finding controls and open forms by
 * name, and placing a form near the mouse pointer. Most helpers catch their own exceptions,
 * usually logging them through DebugUtilities.WriteLine, and fall back to a neutral result (null,
 * 0, false, an empty string or a supplied default) rather than throwing. The only instance state
 * is KeyFieldName, which is read by the key-press handler DataGridView_SetCurrentCell, so that
 * handler needs an instance with the field set. GetFormLocationByMouse builds on
 * CalcUpperCornerFromCenterPoint, and CloseFormElementsBidInsert chains GetFormOpen and CloseForm.
 */
using Ac.Mui;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.Common.Serializations;
using PelreLia.Revit.BID.ExtentionsLC.Common.Serializations.KeyboardShortcuts;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsLC.Utilities
{
  public class FormsUtilities
  {

    /// <summary>
    /// Name of the grid column that DataGridView_SetCurrentCell searches; it must name an existing
    /// column before that handler runs, otherwise the column lookup fails and the exception is only
    /// logged.
    /// </summary>
    public string KeyFieldName;

    /// <summary>
    /// Returns the measured text width plus the padding, truncated to int, but never less than
    /// defaultWidth. Example: a measured 87.6 plus 10 gives 97.6, which is more than a default of
    /// 80, so 97 is returned; a measured 60.0 gives 70 and the default 80 wins. A measuring failure
    /// also yields defaultWidth.
    /// </summary>
    public static int GetWidthForText(string text, System.Drawing.Font font, Graphics gr, int defaultWidth, int addition = 10)
    {
      try
      {

        SizeF size = gr.MeasureString(text, font);

        double width = Convert.ToDouble(size.Width) + addition;

        if (width > defaultWidth)
        {

          return (int)width;
        }
      }
      catch
      {
        return defaultWidth;
      }
      return defaultWidth;
    }

    /// <summary>
    /// The result follows the order of the Columns collection, which is column index order and can
    /// differ from the on-screen DisplayIndex order. There is no try block, so a null grid throws
    /// to the caller.
    /// </summary>
    public static System.Collections.Generic.List<DataGridViewColumn> GetVisibleColumns(System.Windows.Forms.DataGridView dataGridView)
    {
      System.Collections.Generic.List<DataGridViewColumn> visibleColumns = new System.Collections.Generic.List<DataGridViewColumn>();

      foreach (DataGridViewColumn dataGridViewColumn in dataGridView.Columns)
      {
        if (dataGridViewColumn.Visible)
        {
          visibleColumns.Add(dataGridViewColumn);
        }
      }
      return visibleColumns;
    }

    /// <summary>
    /// Creates an auto-sizing button at least 60x23 and places it in the given panel cell. On
    /// failure the error is logged and null is returned, so callers must check the result before
    /// wiring events.
    /// </summary>
    public static Button AddButton2TableLayoutPane(ref TableLayoutPanel tlpCommands, int column, int row, string name, string text)
    {
      try
      {

        Button btOK = new Button();
        btOK.AutoSize = true;
        btOK.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        btOK.Location = new Point(3, 3);
        btOK.MinimumSize = new Size(60, 23);
        btOK.Name = name;
        btOK.Size = new Size(60, 23);
        btOK.TabIndex = 0;
        btOK.Text = text;
        btOK.UseVisualStyleBackColor = true;
        tlpCommands.Controls.Add(btOK, column, row);
        return btOK;
      }
      catch (Exception exc)
      {
        DebugUtilities.WriteLine(" AddButton2TableLayoutPane(  ", exc);
      }
      return null;
    }

    /// <summary>
    /// Builds a bottom-right anchored, auto-sizing two-column panel holding an OK and a Cancel
    /// button, and adds it to the form at the given location.
    /// </summary>
    public static void AddTableLayoutPanelWithButtons(ref Form form, Point locationTableLayoutPanel, ref Button btOK, ref Button btCancel)
    {
      TableLayoutPanel tlpCommands = new TableLayoutPanel();
      // New buttons are created here and handed back through the ref parameters, so whatever the
      // caller passed in is replaced, not reused.
      btOK = new System.Windows.Forms.Button();
      btCancel = new System.Windows.Forms.Button();

      // Layout is suspended on both the panel and the form so that the property changes below
      // trigger one layout pass at the end instead of one per change.
      tlpCommands.SuspendLayout();
      form.SuspendLayout();

      //
      // tlpCommands
      //
      tlpCommands.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
      tlpCommands.AutoSize = true;
      tlpCommands.AutoSizeMode = AutoSizeMode.GrowAndShrink;
      tlpCommands.ColumnCount = 2;
      tlpCommands.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      tlpCommands.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());

      // The buttons go into cells (0,0) and (1,0) before their properties are set; with layout
      // suspended this order does not cause intermediate re-layouts.
      tlpCommands.Controls.Add(btOK, 0, 0);
      tlpCommands.Controls.Add(btCancel, 1, 0);

      tlpCommands.Location = locationTableLayoutPanel;

      tlpCommands.Name = "tlpCommands";
      tlpCommands.RowCount = 1;
      tlpCommands.RowStyles.Add(new System.Windows.Forms.RowStyle());
      tlpCommands.Size = new System.Drawing.Size(132, 29);
      tlpCommands.TabIndex = 5;

      //
      // btOK
      //
      btOK.AutoSize = true;
      btOK.AutoSizeMode = AutoSizeMode.GrowAndShrink;
      btOK.Location = new System.Drawing.Point(3, 3);
      btOK.MinimumSize = new System.Drawing.Size(60, 23);
      btOK.Name = "btOK";
      btOK.Size = new System.Drawing.Size(60, 23);
      btOK.TabIndex = 1;
      btOK.Text = "OK";
      btOK.UseVisualStyleBackColor = true;

      //
      // btCancel
      //
      btCancel.AutoSize = true;
      btCancel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
      btCancel.Location = new System.Drawing.Point(69, 3);
      btCancel.MinimumSize = new System.Drawing.Size(60, 23);
      btCancel.Name = "btCancel";
      btCancel.Size = new System.Drawing.Size(60, 23);
      btCancel.TabIndex = 1;
      btCancel.Text = "Cancel";
      btCancel.UseVisualStyleBackColor = true;


      form.Controls.Add(tlpCommands);
      // Putting the panel at the front of the z-order keeps it drawn above any existing control
      // that overlaps the given location.
      tlpCommands.BringToFront();


      // ResumeLayout(false) clears the suspension without laying out, and the PerformLayout call
      // that follows applies all pending changes once; the form is handled the same way
      // afterwards.
      tlpCommands.ResumeLayout(false);
      tlpCommands.PerformLayout();
      form.ResumeLayout(false);
      form.PerformLayout();
    }

    /// <summary>
    /// Sets the Selected flag cell by cell, so only the row's cells change and other rows keep
    /// their selection.
    /// </summary>
    public static void SetDataGridViewRowCellsSelected(DataGridViewRow dataGridViewRow, bool selected)
    {
      foreach (DataGridViewCell cell in dataGridViewRow.Cells)
      {
        cell.Selected = selected;
      }
    }

    /// <summary>
    /// Moves the current cell away from its row to the nearest visible row, keeping the same
    /// column. Rows above are searched first, nearest first, and then rows below. If no other row
    /// is visible, nothing changes. A grid with no current cell throws on the first read, and the
    /// exception is logged.
    /// </summary>
    public static void SetDataGridViewCurrentCell(DataGridView dataGridView, int rowIndex)
    {
      try
      {


        int currentRowIndex = dataGridView.CurrentCell.RowIndex;
        int currentColumnIndex = dataGridView.CurrentCell.ColumnIndex;
        int RowsCount = dataGridView.Rows.Count;


        int step;

        // The upward search wins whenever any visible row exists above. Example: current row 4
        // with row 3 hidden and row 2 visible gives row 2, even if row 5 is visible.
        for (step = currentRowIndex - 1; step >= 0; step--)
        {
          if (dataGridView.Rows[step].Visible)
          {
            dataGridView.CurrentCell = dataGridView.Rows[step].Cells[currentColumnIndex];
            return;
          }
        }

        for (step = currentRowIndex + 1; step < RowsCount; step++)
        {
          if (dataGridView.Rows[step].Visible)
          {
            dataGridView.CurrentCell = dataGridView.Rows[step].Cells[currentColumnIndex];
            return;
          }
        }


      }
      catch (Exception exc)
      {
        DebugUtilities.WriteLine(" SetDataGridViewCurrentCell(DataGridView dataGridView, int rowIndex)  ", exc);
      }
    }

    /// <summary>
    /// Writes the grid's RowCount, which includes the new-row placeholder when user row adding is
    /// on.
    /// </summary>
    public static void SetDataGridViewRowCount(DataGridView dataGridView, Label label)
    {
      try
      {
        label.Text = Convert.ToString(dataGridView.RowCount);
      }
      catch (Exception exc)
      {
        DebugUtilities.WriteLine(" SetDataGridViewRowCount(DataGridView dataGridView, Label label ) ", exc);
      }
    }

    /// <summary>
    /// Returns the index of the first ToolStripSeparator. It returns 0 both when the first item is
    /// a separator and when there is no separator at all, so callers cannot tell those cases apart
    /// from the result.
    /// </summary>
    public static int GetFirstMenuSeparatorIndex(ToolStripItemCollection toolStripItemCollection)
    {
      try
      {
        for (int i = 0; i < toolStripItemCollection.Count; i++)
        {
          if (toolStripItemCollection[i] is ToolStripSeparator)
          {

            return i;
          }
        }
      }
      catch (Exception exc)
      {
        DebugUtilities.WriteLine(" GetFirstMenuSeparatorIndex(ToolStripItemCollection toolStripItemCollection)  ", exc);
      }
      return 0;
    }

    /// <summary>
    /// The loop runs through all items and overwrites the result at each separator, so the index of
    /// the last one remains. As with the first-separator lookup, 0 means either index 0 or no
    /// separator.
    /// </summary>
    public static int GetLastMenuSeparatorIndex(ToolStripItemCollection toolStripItemCollection)
    {
      int result = 0;
      try
      {
        for (int i = 0; i < toolStripItemCollection.Count; i++)
        {
          if (toolStripItemCollection[i] is ToolStripSeparator)
          {

            result = i;
          }
        }



      }
      catch (Exception exc)
      {
        DebugUtilities.WriteLine(" GetFirstMenuSeparatorIndex(ToolStripItemCollection toolStripItemCollection)  ", exc);
      }
      return result;
    }

    /// <summary>
    /// Stops at the first item whose Name matches exactly (case-sensitive). If that item is not a
    /// ToolStripMenuItem, the cast gives null and the search does not go on to later items. An item
    /// with a null Name throws, and the catch returns null.
    /// </summary>
    public static ToolStripMenuItem GetToolStripMenuItemByName(ToolStripItemCollection toolStripItemCollection, string name)
    {

      ToolStripMenuItem foundToolStripMenuItem = null;

      try
      {

        for (int i = 0; i < toolStripItemCollection.Count; i++)
        {
          if (toolStripItemCollection[i].Name.Equals(name))
          {
            foundToolStripMenuItem = toolStripItemCollection[i] as ToolStripMenuItem;
            break;
          }
        }
      }
      catch (Exception exc)
      {
        foundToolStripMenuItem = null;
        DebugUtilities.WriteLine(" GetFirstMenuSeparatorIndex(ToolStripItemCollection toolStripItemCollection)  ", exc);
      }

      return foundToolStripMenuItem;

    }


    /// <summary>
    /// Centres the form on the mouse pointer, then clamps it to the working area of the monitor
    /// under the pointer. The clamping uses the working area's edges. For example, with a form 400
    /// wide and a working area starting at 0, a pointer at x=100 gives x=-100, which is clamped to
    /// 0.
    /// </summary>
    public static Point GetFormLocationByMouse(Form form)
    {
      Point result = CalcUpperCornerFromCenterPoint(Control.MousePosition, form.Size);

      // Вычисляем монитор по позиции курсора
      Screen screen = Screen.FromPoint(Control.MousePosition);

      // Проверяем задание нулевой координаты в левой области экрана
      if (result.X < screen.WorkingArea.Left)
      {
        result = new Point(screen.WorkingArea.Left, result.Y);
      }
      else
      {
        // Правая область экрана
        if (result.X + form.Width > screen.WorkingArea.Right)
        {
          // Example: working area right edge 1920 and form width 400; a pointer at x=1850 gives
          // x=1650, and 1650+400=2050 exceeds 1920, so x becomes 1520. Each axis is adjusted at
          // most once because the left and right checks exclude each other.
          result = new Point(screen.WorkingArea.Right - form.Width, result.Y);
        }
      }

      // Проверяем задание нулевой координаты в далекой области экрана
      if (result.Y < screen.WorkingArea.Top)
      {
        result = new Point(result.X, screen.WorkingArea.Top);
      }
      else
      {
        // Противоположная область экрана
        if (result.Y + form.Height > screen.WorkingArea.Bottom)
        {
          // Same rule vertically: a bottom overflow moves the form up so its lower edge sits on
          // the working area's bottom.
          result = new Point(result.X, screen.WorkingArea.Bottom - form.Height);
        }
      }

      return result;
    }

    /// <summary>
    /// Uses integer halves of the size. Example: center (500,300) and size 401x200 give (500-200,
    /// 300-100) = (300,200).
    /// </summary>
    public static Point CalcUpperCornerFromCenterPoint(Point center, Size size)
    {
      return new Point(center.X - size.Width / 2, center.Y - size.Height / 2);
    }

    /// <summary>
    /// Looks up a direct child only, using the collection's string indexer. When no child has that
    /// name the indexer gives null, and only an actual exception is logged.
    /// </summary>
    public static Control GetControlByName(Control.ControlCollection controlCollection, string controlName)
    {

      try
      {

        return controlCollection[controlName];
      }
      catch (Exception exc)
      {
        DebugUtilities.WriteLine(" GetControlByName(Control.ControlCollection controlCollection, string controlName)  ", exc);

      }
      return null;
    }

    /// <summary>
    /// Searches the whole control tree under the given control. Direct children are checked first,
    /// then each child's subtree in collection order, so a shallow match wins over a deeper one and
    /// the first subtree with a match wins among deeper ones.
    /// </summary>
    public static Control GetControlByName(Control control, string controlName)
    {


      try
      {
        if (control.Controls != null)
        {
          Control foundControl = control.Controls[controlName];

          if (foundControl != null)
          {
            return foundControl;
          }


          foreach (Control controlInControls in control.Controls)
          {
            foundControl = GetControlByName(controlInControls, controlName);
            if (foundControl != null)
            {
              return foundControl;
            }
          }

        }


      }
      catch (Exception exc)
      {
        DebugUtilities.WriteLine(" GetControlByName(Control.ControlCollection controlCollection, string controlName)  ", exc);

      }
      return null;
    }

    /// <summary>
    /// CellClick handler that makes a single click open a combo box cell's list.
    /// </summary>
    public static void DataGridViewComboBox_CellClick(object sender, DataGridViewCellEventArgs e)
    {
      try
      {
        DataGridView dataGridView = sender as DataGridView;
        if (dataGridView != null)
        {
          // Editing must start first, because EditingControl is only created while the cell is in
          // edit mode. Header clicks have RowIndex -1, so the row lookup throws and the exception
          // is logged.
          dataGridView.BeginEdit(true);
          DataGridViewComboBoxCell dataGridViewComboBoxCell = dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex] as DataGridViewComboBoxCell;
          if (dataGridViewComboBoxCell != null && dataGridViewComboBoxCell.Selected)
          {
            DataGridViewComboBoxEditingControl editingControl = dataGridView.EditingControl as DataGridViewComboBoxEditingControl;
            if (editingControl != null)
            {
              editingControl.DroppedDown = true;
            }
          }
        }
      }
      catch (Exception exc)
      {
        DebugUtilities.WriteLine(" DataGridViewComboBox_CellClick(object sender, DataGridViewCellEventArgs e)  ", exc);
      }
    }


    /// <summary>
    /// Commits each change as soon as the cell turns dirty, so the new combo value reaches the cell
    /// and its value-changed events right away instead of when the cell is left. Exceptions,
    /// including a sender that is not a grid, are ignored without logging.
    /// </summary>
    public static void DataGridViewComboBox_CurrentCellDirtyStateChanged(object sender, EventArgs e)
    {

      try
      {
        DataGridView dataGridView = sender as DataGridView;
        if (dataGridView.IsCurrentCellDirty)
        {

          dataGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
        }
      }
      catch
      {

      }
    }

    /// <summary>
    /// Copies the rows into a list that can be changed independently of the grid. The list includes
    /// hidden rows and, when user row adding is on, the new-row placeholder. On failure null is
    /// returned, not an empty list.
    /// </summary>
    public static List<DataGridViewRow> GetDataGridViewRows(DataGridView dataGridView)
    {
      try
      {
        List<DataGridViewRow> dataGridViewRows = new List<DataGridViewRow>();
        foreach (DataGridViewRow dataGridViewRow in dataGridView.Rows)
        {
          dataGridViewRows.Add(dataGridViewRow);
        }


        return dataGridViewRows;
      }
      catch (Exception exc)
      {
        DebugUtilities.WriteLine(" GetDataGridViewRows(DataGridView dataGridView)  ", exc);
        return null;
      }

    }


    /// <summary>
    /// Keeps the enumeration order of the selected-cell collection, which is not necessarily row
    /// and column order.
    /// </summary>
    public static List<DataGridViewCell> GetDataGridViewCells(DataGridViewSelectedCellCollection cells)
    {
      try
      {
        List<DataGridViewCell> dataGridViewCells = new List<DataGridViewCell>();
        foreach (DataGridViewCell dataGridViewCell in cells)
        {
          dataGridViewCells.Add(dataGridViewCell);
        }


        return dataGridViewCells;
      }
      catch (Exception exc)
      {
        DebugUtilities.WriteLine(" GetDataGridViewCells(DataGridViewSelectedCellCollection cells)  ", exc);
        return null;
      }

    }


    /// <summary>
    /// Compares Form.Name exactly and case-sensitively, not the window title. GetFormOpen below
    /// uses the same match and returns the first such form.
    /// </summary>
    public static bool IsFormOpen(string name)
    {
      try
      {
        foreach (Form form in Application.OpenForms)
        {
          if (form.Name.Equals(name))
          {
            return true;
          }
        }
      }
      catch (Exception exc)
      {
        DebugUtilities.WriteLine(" IsFormOpen(string name)  ", exc);
      }
      return false;
    }

    public static Form GetFormOpen(string name)
    {

      try
      {
        foreach (Form form in Application.OpenForms)
        {
          if (form.Name.Equals(name))
          {
            return form;
          }
        }
      }
      catch (Exception exc)
      {
        DebugUtilities.WriteLine(" IsFormOpen(string name)  ", exc);
      }
      return null;
    }

    /// <summary>
    /// Turning TopMost on and then off raises the form above other windows without leaving it
    /// pinned on top.
    /// </summary>
    public static void ActivateForm(Form form)
    {
      try
      {
        form.TopMost = true;
        form.BringToFront();
        form.TopMost = false;
      }
      catch (Exception exc)
      {
        DebugUtilities.WriteLine(" ActivateForm(Form form)  ", exc);
      }
    }

    // Установка курсора на первую строку с нужным значением
    public void DataGridView_SetCurrentCell(object sender, KeyPressEventArgs e)
    {
      try
      {
        DataGridView dataGridView = sender as DataGridView;

        if (dataGridView != null)
        {

          // Only characters with codes at or above '0' are handled: digits, letters and some
          // punctuation. Control keys, space and characters such as '!' are left alone.
          if (e.KeyChar >= '0')
          {
            DataGridViewColumn gridViewColumn = dataGridView.Columns[KeyFieldName];
            string gridViewColumnHeader = gridViewColumn.Name;
            // Matching runs only when the key column is read-only; otherwise the keystroke is left
            // for normal cell editing.
            if (gridViewColumn.ReadOnly)
            {

              // Both the key and the cell text are upper-cased with the current culture, so the
              // first-letter match ignores case.
              Char keyChar = e.KeyChar.ToString().ToUpper()[0];
              // The search starts from the row of the first selected cell, not from CurrentCell.
              // With no selection, this index access throws and the exception is logged.
              int currentIndex = dataGridView.SelectedCells[0].RowIndex;


              int rowCount = dataGridView.RowCount;


              // Example: key column values Apple, Banana, Avocado with row 0 selected; typing 'a'
              // skips Banana and lands on Avocado in row 2.
              for (int i = currentIndex + 1; i < rowCount; i++)
              {

                if (dataGridView.Rows[i].Visible)
                {

                  string cellString = dataGridView.Rows[i].Cells[gridViewColumnHeader].Value.ToString().ToUpper();
                  Char cellChar = cellString[0];

                  if (cellChar == keyChar)
                  {
                    dataGridView.CurrentCell = dataGridView.Rows[i].Cells[gridViewColumnHeader];
                    return;
                  }
                }
              }


              // Wrap-around pass from the top, which includes the starting row. Pressing 'a' again
              // on Avocado finds no later match and goes back to Apple in row 0; a single matching
              // row keeps returning to itself.
              for (int i = 0; i < rowCount; i++)
              {
                if (dataGridView.Rows[i].Visible)
                {
                  string cellString = dataGridView.Rows[i].Cells[gridViewColumnHeader].Value.ToString().ToUpper();
                  Char cellChar = cellString[0];
                  if (cellChar == keyChar)
                  {
                    dataGridView.CurrentCell = dataGridView.Rows[i].Cells[gridViewColumnHeader];
                    return;
                  }
                }
              }
            }
          }
        }


      }
      catch (Exception exc)
      {
        DebugUtilities.WriteLine(" DataGridView_SetCurrentCell(object sender, KeyPressEventArgs e) ", exc);
      }

      return;


    }

    /// <summary>
    /// A null item is ignored; the ref parameter is never reassigned. SetMenuItemEnabled below
    /// follows the same rule.
    /// </summary>
    public static void SetMenuItemVisible(ref ToolStripMenuItem menuItem, bool visible)
    {
      try
      {

        if (menuItem != null)
        {
          menuItem.Visible = visible;

        }
      }
      catch (Exception exc)
      {
        DebugUtilities.WriteLine(" aaaa  ", exc);
      }
    }

    public static void SetMenuItemEnabled(ref ToolStripMenuItem menuItem, bool enabled)
    {
      try
      {

        if (menuItem != null)
        {
          menuItem.Enabled = enabled;

        }
      }
      catch (Exception exc)
      {
        DebugUtilities.WriteLine(" aaaa  ", exc);
      }
    }



    /// <summary>
    /// Returns an empty string when the column's cell is not a combo box cell. A null Value throws
    /// inside the try and also ends in an empty string, after logging.
    /// </summary>
    public static string GetDataGridViewComboBoxCellValueAsString(DataGridViewRow row, string columnName)
    {
      try
      {
        DataGridViewComboBoxCell cell = row.Cells[columnName] as DataGridViewComboBoxCell;
        if (cell == null)
        {
          return "";
        }
        else
        {
          return cell.Value.ToString();
        }
      }
      catch (Exception exc)
      {
        DebugUtilities.WriteLine(" aaaa  ", exc);
      }
      return "";
    }



    public static void CloseForm(Form f)
    {
      try
      {
        f.Close();
      }
      catch (Exception exc)
      {
        DebugUtilities.WriteLine(" CloseForm(Form f)  ", exc);
      }
    }

    /// <summary>
    /// Closes the form named FormElementsBidInsert if one is open; when none is open, nothing
    /// happens.
    /// </summary>
    public static void CloseFormElementsBidInsert()
    {
      try
      {
        Form form = GetFormOpen("FormElementsBidInsert");
        if (form != null)
        {
          CloseForm(form);
        }

      }
      catch (Exception exc)
      {
        DebugUtilities.WriteLine(" CloseFormElementsBidInsert()  ", exc);
      }
    }
  }
}
