using dalveRa.Controls;
using dalveRa.Core;
using System;
using System.Windows.Forms;

namespace dalveRa
{
    /// <summary>
    /// Shows the licence state of the logged-in domain, as the web service reports it. frmMain
    /// keeps one instance, so the message is fetched again each time the window is shown, and
    /// closing the window only hides it.
    /// </summary>
    public class frmActivationCode : FrmBase
    {
        private Label lblMessage;
        private Button btnClose;
        private System.ComponentModel.IContainer components = null;

        public frmActivationCode()
        {
            InitializeComponent();
        }

        private void ShowLicenseMessage()
        {
            try
            {
                var activationCode = Service.GetActivationCode(LoginHelper.LoggedIn_DomainName);
                // The web service answers an empty code when it has no licence for the domain.
                if (string.IsNullOrEmpty(activationCode))
                {
                    lblMessage.Text = "No activation code found for " + LoginHelper.LoggedIn_DomainName + ". Please contact your product vendor.";
                    return;
                }

                // GetExpiryDate gives the days left (60 or fewer, negative once expired) or
                // "valid"; GetActivationMessage words a day count.
                var days = Service.GetExpiryDate(activationCode);
                if (days == "valid")
                {
                    lblMessage.Text = "Your license is valid.";
                }
                else
                {
                    lblMessage.Text = Service.GetActivationMessage(days);
                }
            }
            catch (Exception ex)
            {
                lblMessage.Text = "Couldn't get the license information. " + ex.Message;
            }
        }

        private void frmActivationCode_VisibleChanged(object sender, EventArgs e)
        {
            if (Visible)
            {
                ShowLicenseMessage();
            }
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            Hide();
        }

        private void frmActivationCode_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closed by the user, the window is hidden instead of disposed, so frmMain can show
            // the same instance again.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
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
            lblMessage = new Label();
            btnClose = new Button();
            SuspendLayout();
            // 
            // lblMessage
            // 
            lblMessage.Location = new System.Drawing.Point(12, 12);
            lblMessage.Name = "lblMessage";
            lblMessage.Size = new System.Drawing.Size(415, 72);
            lblMessage.TabIndex = 0;
            // 
            // btnClose
            // 
            btnClose.Location = new System.Drawing.Point(176, 92);
            btnClose.Name = "btnClose";
            btnClose.Size = new System.Drawing.Size(86, 32);
            btnClose.TabIndex = 0;
            btnClose.Text = "Close";
            btnClose.UseVisualStyleBackColor = true;
            btnClose.Click += new EventHandler(btnClose_Click);
            // 
            // frmActivationCode
            // 
            AcceptButton = btnClose;
            AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = btnClose;
            ClientSize = new System.Drawing.Size(439, 136);
            Controls.Add(btnClose);
            Controls.Add(lblMessage);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmActivationCode";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "License";
            VisibleChanged += new EventHandler(frmActivationCode_VisibleChanged);
            FormClosing += new FormClosingEventHandler(frmActivationCode_FormClosing);
            ResumeLayout(false);
        }
    }
}
