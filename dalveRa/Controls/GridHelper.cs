using System.Windows.Forms;
using System.Drawing;
using System;

namespace dalveRa.Controls {
  /// <summary>
  /// Builds a select-all checkbox that sits on a column header and copies its state to every row of
  /// that column.
  /// </summary>
  public class GridHelper {
    /// <summary>
    /// the column
    /// </summary>
    private DataGridViewColumn _column;

    /// <summary>
    /// The column must already be attached to a DataGridView, because the checkbox is added to that
    /// grid's controls.
    /// </summary>
    public static CheckBox CreateCheckBoxInHeader(DataGridViewColumn column) {
      GridHelper helper = new GridHelper { _column = column };
      CheckBox cb = helper.CreateCheckBox(column);
      // The handler runs on the new helper instance, which holds its own column.
      cb.CheckedChanged += new EventHandler(helper.ckBox_CheckedChanged);
      column.DataGridView.Controls.Add(cb);
      return cb;
    }

    /// <summary>
    /// Create CheckBox
    /// </summary>
    private CheckBox CreateCheckBox(DataGridViewColumn column) {
      CheckBox cb = new CheckBox();
      // Row index -1 gives the header cell of the column that was passed in.
      Rectangle rect = column.DataGridView.GetCellDisplayRectangle(column.Index, -1, true);
      // find the middle of header cell then set position     
      rect.X = rect.Location.X + rect.Width / 4;
      // A quarter of the width and height is added, so a 100x24 header at (0,0) puts the checkbox
      // at (25,6).
      rect.Y = rect.Location.Y + rect.Height / 4;
      cb.BackColor = Color.Transparent;
      cb.Size = new Size(18, 18);
      cb.Location = rect.Location;
      return cb;
    }

    void ckBox_CheckedChanged(object sender, EventArgs e) {
      CheckBox currentCheckBox = (CheckBox)sender;
      // The checkbox was added to the grid's controls, so its parent is the grid.
      DataGridView dataGridView = (DataGridView)currentCheckBox.Parent;
      // Ends any pending edit so the current cell takes the new value instead of keeping what was
      // being typed.
      dataGridView.RefreshEdit();
      foreach (DataGridViewRow row in dataGridView.Rows) {
        row.Cells[_column.Index].Value = currentCheckBox.Checked;
      }
      // Runs again after the loop so the cell being edited shows the new value.
      dataGridView.RefreshEdit();
    }
  }
}
