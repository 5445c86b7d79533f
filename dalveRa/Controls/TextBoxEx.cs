using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace dalveRa.Controls {
  /// <summary>
  /// A usual text box, but assuming you have applied a virtual regular expression in its text change
  /// </summary>
  public class TextBoxEx : TextBox {
    /// <summary>
    /// Expression for validation
    /// </summary>
    [Category("Validation"),
     Browsable(true)]
    public string Expression { get; set; }

    /// <summary>
    /// Message to display in case of wrong expression
    /// </summary>
    [Category("Validation"),
     Browsable(true)]
    public string ValidationMessage { get; set; }

    /// <summary>
    /// On Text Changed to check if the validation is ok
    /// </summary>
    /// <param name="e"></param>
    protected override void OnTextChanged(EventArgs e) {
      // With no expression set, no check is made.
      if (!string.IsNullOrEmpty(this.Expression)) {
        // The message is shown whenever the text does not match the pattern, on every keystroke
        // that changes the text.
        if (!Regex.IsMatch(this.Text, this.Expression)) {
          MessageBox.Show(this.ValidationMessage);
        }
      }
      // The base call comes last, so TextChanged subscribers run after the message box closes.
      base.OnTextChanged(e);
    }
  }
}
