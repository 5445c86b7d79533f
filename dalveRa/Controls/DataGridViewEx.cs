using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace dalveRa.Controls {
  /// <summary>
  /// DataGridView that can draw a 1-based row number in each row header.
  /// </summary>
  internal class DataGridViewEx : DataGridView {

    /// <summary>
    /// Display Serial Number or not
    /// </summary>
    [Browsable(true)]
    public bool ShowRowHeaderSerialNo { get; set; }

    /// <summary>
    /// After painting a row
    /// </summary>
    /// <param name="e"></param>
    protected override void OnRowPostPaint(DataGridViewRowPostPaintEventArgs e) {
      if (ShowRowHeaderSerialNo) {
        PrintRowHeaderNumbers(e);
      }
      // The number is drawn before the base handler runs, so RowPostPaint subscribers draw over
      // it.
      base.OnRowPostPaint(e);
    }

    /// <summary>
    /// Print row number
    /// </summary>
    /// <param name="e"></param>
    private void PrintRowHeaderNumbers(DataGridViewRowPostPaintEventArgs e) {
      // Get the Count   
      string rowNumber = (e.RowIndex + 1).ToString();
      // Pads with zeros to the digit count of RowCount, so with 120 rows, row 7 shows "007".
      while (rowNumber.Length < RowCount.ToString().Length)
        rowNumber = "0" + rowNumber;
      // Define the size for Row header       
      SizeF size = e.Graphics.MeasureString(rowNumber, Font);
      // Only widens the header, never narrows it; the 20 pixels leave room for the 15-pixel left
      // offset.
      if (RowHeadersWidth < (int)(size.Width + 20))
        RowHeadersWidth = (int)(size.Width + 20);
      // Draw the Number Inside the Row Header       
      Brush b = SystemBrushes.ControlText;
      // Centers the text vertically inside the row bounds.
      e.Graphics.DrawString(rowNumber, Font, b, e.RowBounds.Location.X + 15, e.RowBounds.Location.Y + ((e.RowBounds.Height - size.Height) / 2.0F));
    }
  }
}
