/*
 * A modal dialog that activates the product: it collects an authorization key, user credentials,
 * customer details and an optional coupon key, and sends them with the activation key passed to
 * its constructor to the server named by the LICENSE_SERVER app setting. The Activate handler
 * checks the fields in a fixed order and stops at the first failure with a message. It then gets
 * an access token, posts the activation, and only when both succeed stores the returned license
 * under "LICENSE", saves settings and sets DialogResult.OK. Any exception is shown as its message
 * and the dialog stays open.
 */
using dalveRa.Common;
using dalveRa.Common.Extensions;
using dalveRa.Controls;
using System;
using System.Windows.Forms;

namespace dalveRa
{
    public class FrmActivation : FrmBase
    {
        /// <summary>
        /// Supplied by the caller and sent unchanged in the activation request; when it is null or
        /// empty the handler refuses before reading any field.
        /// </summary>
        private readonly string activationKey;
        private Label label1;
        private TextBox txtAuthorizationKey;
        private Button btnActivate;
        private Button btnCancel;
        private Label label2;
        private TextBox txtUserName;
        private Label label3;
        private TextBox txtPassword;
        private Label label4;
        private TextBox txtCustomerName;
        private Label label5;
        private TextBox txtCustomerEmail;
        private TextBox txtCouponKey;
        private Label label6;
        private System.ComponentModel.IContainer components = null;

        public FrmActivation(string activationKey)
        {
            InitializeComponent();
            this.activationKey = activationKey;
        }

        private void btnActivate_Click(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(activationKey))
                {
                    MessageBox.Show("Couldn't activate. Please contact your product vendor.");
                    return;
                }

                var authorizationKey = txtAuthorizationKey.Text;
                var userName = txtUserName.Text;
                var password = txtPassword.Text;
                var customerName = txtCustomerName.Text;
                var customerEmail = txtCustomerEmail.Text;
                var couponKey = txtCouponKey.Text;

                // Checks run in the order authorization key, user name, password, customer name,
                // email. IsNullOrEmpty does not trim, so a value of only spaces passes. The coupon
                // key is never checked and is sent even when empty.
                if (string.IsNullOrEmpty(authorizationKey))
                {
                    MessageBox.Show("Please enter authorization key.");
                    return;
                }

                if (string.IsNullOrEmpty(userName))
                {
                    MessageBox.Show("Please enter user name.");
                    return;
                }

                if (string.IsNullOrEmpty(password))
                {
                    MessageBox.Show("Please enter password.");
                    return;
                }

                if (string.IsNullOrEmpty(customerName))
                {
                    MessageBox.Show("Please enter customer's name.");
                    return;

                }
                if (string.IsNullOrEmpty(customerEmail))
                {
                    MessageBox.Show("Please enter customer's email.");
                    return;
                }

                // The format check runs only after the empty check, so a blank email gets the
                // "enter" message rather than "valid".
                if (!customerEmail.IsValidEmail())
                {
                    MessageBox.Show("Please enter valid email.");
                    return;
                }
                // The base value is joined to relative paths by plain concatenation, so it needs a
                // trailing slash for "api/License/Activate" to land under it.
                var licenseServer = System.Configuration.ConfigurationManager.AppSettings["LICENSE_SERVER"];
                string error;
                // A null or empty token ends the attempt and shows the error text the call
                // reported.
                var accessToken = RestAPI.GetAccessToken(licenseServer, authorizationKey, out error);
                if (string.IsNullOrEmpty(accessToken))
                {
                    MessageBox.Show(error);
                    return;
                }

                var activateJsonUrl = licenseServer + "api/License/Activate";
                var licenseContent = RestAPI.PostAsJson<string>(activateJsonUrl, accessToken, new
                {
                    authorizationKey = authorizationKey,
                    activationKey = this.activationKey,
                    userName = userName,
                    password = password,
                    customerName = customerName,
                    customerEmail = customerEmail,
                    couponKey = couponKey
                }, out error);

                // Failure is judged by a non-empty error, not by the content, so with no error the
                // returned content is stored whatever it holds.
                if (!string.IsNullOrEmpty(error))
                {
                    MessageBox.Show(error);
                    return;
                }

                // Save follows Set so the license persists; DialogResult is set only after saving,
                // so OK means the license was written.
                AppSettings.Set("LICENSE", licenseContent);
                AppSettings.Save();
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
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
            txtAuthorizationKey = new TextBox();
            btnActivate = new Button();
            btnCancel = new Button();
            label2 = new Label();
            txtUserName = new TextBox();
            label3 = new Label();
            txtPassword = new TextBox();
            label4 = new Label();
            txtCustomerName = new TextBox();
            label5 = new Label();
            txtCustomerEmail = new TextBox();
            txtCouponKey = new TextBox();
            label6 = new Label();
            SuspendLayout();
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(12, 12);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(127, 18);
            label1.TabIndex = 0;
            label1.Text = "Authorization Key:";
            // 
            // txtAuthorizationKey
            // 
            txtAuthorizationKey.Location = new System.Drawing.Point(140, 12);
            txtAuthorizationKey.Name = "txtAuthorizationKey";
            txtAuthorizationKey.Size = new System.Drawing.Size(287, 24);
            txtAuthorizationKey.TabIndex = 0;
            // 
            // btnActivate
            // 
            btnActivate.Location = new System.Drawing.Point(139, 199);
            btnActivate.Name = "btnActivate";
            btnActivate.Size = new System.Drawing.Size(86, 36);
            btnActivate.TabIndex = 6;
            btnActivate.Text = "Activate";
            btnActivate.UseVisualStyleBackColor = true;
            btnActivate.Click += new EventHandler(btnActivate_Click);
            // 
            // btnCancel
            // 
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new System.Drawing.Point(231, 199);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(86, 36);
            btnCancel.TabIndex = 7;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(12, 45);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(88, 18);
            label2.TabIndex = 0;
            label2.Text = "User Name:";
            // 
            // txtUserName
            // 
            txtUserName.Location = new System.Drawing.Point(140, 42);
            txtUserName.Name = "txtUserName";
            txtUserName.Size = new System.Drawing.Size(287, 24);
            txtUserName.TabIndex = 1;
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new System.Drawing.Point(12, 75);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(79, 18);
            label3.TabIndex = 0;
            label3.Text = "Password:";
            // 
            // txtPassword
            // 
            txtPassword.Location = new System.Drawing.Point(140, 72);
            txtPassword.Name = "txtPassword";
            txtPassword.PasswordChar = '*';
            txtPassword.Size = new System.Drawing.Size(287, 24);
            txtPassword.TabIndex = 2;
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Location = new System.Drawing.Point(12, 105);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(122, 18);
            label4.TabIndex = 0;
            label4.Text = "Customer Name:";
            // 
            // txtCustomerName
            // 
            txtCustomerName.Location = new System.Drawing.Point(140, 102);
            txtCustomerName.Name = "txtCustomerName";
            txtCustomerName.Size = new System.Drawing.Size(287, 24);
            txtCustomerName.TabIndex = 3;
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.Location = new System.Drawing.Point(12, 135);
            label5.Name = "label5";
            label5.Size = new System.Drawing.Size(119, 18);
            label5.TabIndex = 0;
            label5.Text = "Customer Email:";
            // 
            // txtCustomerEmail
            // 
            txtCustomerEmail.Location = new System.Drawing.Point(140, 132);
            txtCustomerEmail.Name = "txtCustomerEmail";
            txtCustomerEmail.Size = new System.Drawing.Size(287, 24);
            txtCustomerEmail.TabIndex = 4;
            // 
            // txtCouponKey
            // 
            txtCouponKey.Location = new System.Drawing.Point(140, 162);
            txtCouponKey.Name = "txtCouponKey";
            txtCouponKey.Size = new System.Drawing.Size(287, 24);
            txtCouponKey.TabIndex = 5;
            // 
            // label6
            // 
            label6.AutoSize = true;
            label6.Location = new System.Drawing.Point(12, 162);
            label6.Name = "label6";
            label6.Size = new System.Drawing.Size(88, 18);
            label6.TabIndex = 0;
            label6.Text = "Coupon key";
            // 
            // FrmActivation
            // 
            AcceptButton = btnActivate;
            AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = btnCancel;
            ClientSize = new System.Drawing.Size(439, 242);
            Controls.Add(txtCouponKey);
            Controls.Add(btnCancel);
            Controls.Add(btnActivate);
            Controls.Add(txtPassword);
            Controls.Add(txtCustomerEmail);
            Controls.Add(txtCustomerName);
            Controls.Add(txtUserName);
            Controls.Add(label5);
            Controls.Add(label3);
            Controls.Add(label4);
            Controls.Add(txtAuthorizationKey);
            Controls.Add(label2);
            Controls.Add(label6);
            Controls.Add(label1);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FrmActivation";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Activation";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
