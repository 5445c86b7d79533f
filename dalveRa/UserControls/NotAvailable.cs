/*
 * A fixed panel with one label and no logic, saying only that the chosen database provider is not
 * available.
 */
using System.Windows.Forms;

namespace dalveRa.UserControls
{
    /// <summary>
    /// Shown in place of the company settings for a provider the offline import does not support.
    /// </summary>
    public class NotAvailable : UserControl
    {
        private Label label1;

        public NotAvailable()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            label1 = new Label();
            SuspendLayout();
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(8, 11);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(300, 17);
            label1.TabIndex = 0;
            label1.Text = "This database provider is not available.";
            // 
            // NotAvailable
            // 
            Controls.Add(label1);
            Font = new System.Drawing.Font("Microsoft Sans Serif", 10F);
            Name = "NotAvailable";
            Size = new System.Drawing.Size(545, 141);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
