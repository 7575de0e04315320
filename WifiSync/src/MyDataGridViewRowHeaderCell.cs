/*
 * Replaces the standard row-header painting. The base class draws every part except the content
 * foreground, and then the cell's Value is drawn on top as plain text.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace WifiSync
{
    /// <summary>
    /// 現在行の記号を描かず、Valueだけを描く行ヘッダー
    /// </summary>
    public class MyDataGridViewRowHeaderCell : DataGridViewRowHeaderCell
    {
        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
            DataGridViewElementStates cellState, object value, object formattedValue, string errorText,
            DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            // Masking out ContentForeground also drops the base class's own text and glyph, which
            // is what hides the current-row marker.
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText,
                cellStyle, advancedBorderStyle, paintParts & ~DataGridViewPaintParts.ContentForeground);
            // The text is drawn over the full cell bounds. A null Value becomes an empty string
            // through Convert.ToString.
            TextRenderer.DrawText(graphics, Convert.ToString(Value), cellStyle.Font, cellBounds, cellStyle.ForeColor,
                TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
        }
    }
}
