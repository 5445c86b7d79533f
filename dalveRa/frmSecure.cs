/*
 * Takes a new super admin password from a masked text box, passes it to
 * PasswordManager.WritePassword and shows whatever text that call returns. Save, Cancel, Escape
 * and a user close all empty the box before hiding the window, so a reopened window never shows
 * the previous entry.
 */
using dalveRa.Controls;
using dalveRa.Core;
using System;
using System.Windows.Forms;

namespace dalveRa
{
    /// <summary>
    /// Sets the super admin password (Ctrl+Shift+S on the main window). frmMain keeps one instance
    /// and shows it again each time, so closing the window only hides it.
    /// </summary>
    public class frmSecure : FrmBase
    {
        private Label label1;
        private TextBox txtPassword;
        private Button btnSave;
        private Button btnCancel;
        private System.ComponentModel.IContainer components = null;

        public frmSecure()
        {
            InitializeComponent();
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // Only empty input is refused; text made only of spaces passes this check and is
            // written as the password.
            if (string.IsNullOrEmpty(txtPassword.Text))
            {
                MessageBox.Show("Please enter password.", "Message", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // WritePassword reports its own outcome: the success text, or the IO error's message.
            var result = PasswordManager.WritePassword(txtPassword.Text);
            MessageBox.Show(result, "Message", MessageBoxButtons.OK, MessageBoxIcon.Information);
            // The box is cleared even when WritePassword reports an error, so the user must type
            // the password again to retry.
            txtPassword.Text = "";
            Hide();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            txtPassword.Text = "";
            Hide();
        }

        private void frmSecure_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closed by the user, the window is hidden instead of disposed, so frmMain can show
            // the same instance again.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                txtPassword.Text = "";
                Hide();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            label1 = new Label();
            txtPassword = new TextBox();
            btnSave = new Button();
            btnCancel = new Button();
            SuspendLayout();
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(12, 20);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(104, 18);
            label1.TabIndex = 0;
            label1.Text = "New Password:";
            // 
            // txtPassword
            // 
            txtPassword.Location = new System.Drawing.Point(130, 17);
            txtPassword.Name = "txtPassword";
            txtPassword.PasswordChar = '*';
            txtPassword.Size = new System.Drawing.Size(220, 24);
            txtPassword.TabIndex = 0;
            // 
            // btnSave
            // 
            btnSave.Location = new System.Drawing.Point(130, 56);
            btnSave.Name = "btnSave";
            btnSave.Size = new System.Drawing.Size(86, 32);
            btnSave.TabIndex = 1;
            btnSave.Text = "Save";
            btnSave.UseVisualStyleBackColor = true;
            btnSave.Click += new EventHandler(btnSave_Click);
            // 
            // btnCancel
            // 
            btnCancel.Location = new System.Drawing.Point(222, 56);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(86, 32);
            btnCancel.TabIndex = 2;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += new EventHandler(btnCancel_Click);
            // 
            // frmSecure
            // 
            AcceptButton = btnSave;
            AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = btnCancel;
            ClientSize = new System.Drawing.Size(370, 102);
            Controls.Add(btnCancel);
            Controls.Add(btnSave);
            Controls.Add(txtPassword);
            Controls.Add(label1);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmSecure";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Super Admin Password";
            FormClosing += new FormClosingEventHandler(frmSecure_FormClosing);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
