/*
 * A grid check-box cell that, when read-only, draws a greyed disabled glyph on top of the normal
 * painting, checked or unchecked according to the cell's Value.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Forms
{
    public class DataGridViewDisabledCheckBoxCell : DataGridViewCheckBoxCell
    {
        protected override void Paint(Graphics graphics,
      Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
      DataGridViewElementStates dataGridViewElementState,
      object value, object formattedValue, string errorText,
      DataGridViewCellStyle cellStyle,
      DataGridViewAdvancedBorderStyle advancedBorderStyle,
      DataGridViewPaintParts paintParts)
        {
            // The base painting comes first, so the background, borders and ordinary box are in
            // place before the disabled glyph is drawn over them.
            base.Paint(graphics, clipBounds, cellBounds, rowIndex,
                dataGridViewElementState, value, formattedValue,
                errorText, cellStyle, advancedBorderStyle, paintParts);

            if (ReadOnly)
            {
                Size glyphSize = CheckBoxRenderer.GetGlyphSize(
                  graphics,
                  System.Windows.Forms.VisualStyles.CheckBoxState.CheckedDisabled);

                // Integer division sets the offset: a 60-pixel-wide cell with a 13-pixel glyph
                // moves it 23 pixels in.
                Point checkBoxLocation = cellBounds.Location;
                // The glyph is centred in the cell so it covers the box drawn by the base painting.
                checkBoxLocation.Offset((cellBounds.Width - glyphSize.Width) / 2,
                    (cellBounds.Height - glyphSize.Height) / 2);

                bool isChecked = true;
                // Compares text forms, so a Value of true prints "True" and matches; a null Value
                // becomes an empty string and draws as unchecked.
                if (isChecked.ToString() == System.Convert.ToString(Value))
                {
                    CheckBoxRenderer.DrawCheckBox(graphics, checkBoxLocation,
                      System.Windows.Forms.VisualStyles.CheckBoxState.CheckedDisabled);
                }
                else
                {
                    CheckBoxRenderer.DrawCheckBox(graphics, checkBoxLocation,
                      System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedDisabled);
                }
            }
            else
            {
                base.Paint(graphics, clipBounds, cellBounds, rowIndex,
                    dataGridViewElementState, value, formattedValue,
                    errorText, cellStyle, advancedBorderStyle, paintParts);
            }
        }
    }
}
