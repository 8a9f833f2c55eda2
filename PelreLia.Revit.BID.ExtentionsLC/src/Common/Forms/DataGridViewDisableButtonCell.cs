/*
 * Paints a DataGridView button cell as disabled while its Enabled flag is false. In that state the
 * background, borders, a greyed push button and a grey caption are drawn by hand instead of by the
 * base button painting. Enabled starts true and Clone copies it, so a copied cell keeps its state.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Forms 
{
    public class DataGridViewDisableButtonCell : DataGridViewButtonCell
    {
        /// <summary>
        /// Backing field for Enabled. The setter only stores the value, so the cell changes its
        /// look only when the grid next repaints it.
        /// </summary>
        private bool enabledValue;
        public bool Enabled
        {
            get
            {
                return enabledValue;
            }
            set
            {
                enabledValue = value;
            }
        }
        // Override the Clone method so that the Enabled property is copied.
        public override object Clone()
        {
            // base.Clone builds the copy through this type's parameterless constructor, so the
            // copy starts with Enabled true and the real value has to be carried over by hand.
            DataGridViewDisableButtonCell cell =
                (DataGridViewDisableButtonCell)base.Clone();
            cell.Enabled = this.Enabled;
            return cell;
        }

        // By default, enable the button cell.
        public DataGridViewDisableButtonCell()
        {
            this.enabledValue = true;
        }

        protected override void Paint(System.Drawing.Graphics graphics,
            System.Drawing.Rectangle clipBounds, System.Drawing.Rectangle cellBounds,
            int rowIndex, DataGridViewElementStates elementState, object value,
            object formattedValue, string errorText, DataGridViewCellStyle cellStyle,
            DataGridViewAdvancedBorderStyle advancedBorderStyle,
            DataGridViewPaintParts paintParts)
        {
            // In the disabled path each part is painted by hand, and only when paintParts asks for
            // it; parts that are not flagged are left undrawn.
            if (!enabledValue)
            {
                // Draw the cell background, if specified.
                if ((paintParts & DataGridViewPaintParts.Background) ==
                    DataGridViewPaintParts.Background)
                {
                    SolidBrush cellBackground =
                        new SolidBrush(cellStyle.BackColor);
                    graphics.FillRectangle(cellBackground, cellBounds);
                    // The brush holds a GDI object, so it is released right after the fill instead
                    // of being left to the finalizer.
                    cellBackground.Dispose();
                }

                // Draw the cell borders, if specified.
                if ((paintParts & DataGridViewPaintParts.Border) ==
                    DataGridViewPaintParts.Border)
                {
                    PaintBorder(graphics, clipBounds, cellBounds, cellStyle,
                        advancedBorderStyle);
                }

                // Calculate the area in which to draw the button.
                Rectangle buttonArea = cellBounds;
                // BorderWidths returns the left, top, right and bottom widths as X, Y, Width and
                // Height. With widths 0, 0, 1, 1, a 100×22 cell gives a 99×21 button at the cell's
                // origin.
                Rectangle buttonAdjustment =
                    this.BorderWidths(advancedBorderStyle);
                buttonArea.X += buttonAdjustment.X;
                buttonArea.Y += buttonAdjustment.Y;
                buttonArea.Height -= buttonAdjustment.Height;
                buttonArea.Width -= buttonAdjustment.Width;

                // Draw the disabled button.
                ButtonRenderer.DrawButton(graphics, buttonArea,
                    System.Windows.Forms.VisualStyles.PushButtonState.Disabled);

                // Draw the disabled button text. 
                if (this.FormattedValue is String)
                {
                    // The caption is drawn only when the formatted value is a string, and it uses
                    // the grid's font rather than cellStyle.Font; any other value leaves the
                    // button blank.
                    TextRenderer.DrawText(graphics, (string)this.FormattedValue,
                        this.DataGridView.Font, buttonArea, SystemColors.GrayText);
                }
            }
            else
            {
                // The button cell is enabled, so let the base class 
                // handle the painting.
                base.Paint(graphics, clipBounds, cellBounds, rowIndex, elementState,
                    value, formattedValue, errorText, cellStyle,
                    advancedBorderStyle, paintParts);
            }
        }        
    }
}
