using dalveRa.Entities;
using System.Windows.Forms;

namespace dalveRa.Controls
{
    /// <summary>
    /// Base of the program's windows: carries the signed-in user.
    /// </summary>
    public class FrmBase : Form
    {
        public AppUser UserContext { get; set; }
    }
}
