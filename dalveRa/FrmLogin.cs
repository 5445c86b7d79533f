/*
 * The login button checks domain, user name and password in that order and stops at the first one
 * missing; the domain is skipped for the super admin. The super admin then goes to the
 * PasswordManager check, and anyone else goes through Service: GetConnectionString,
 * GenerateConnStringForLocalDbs, GetUserDetail and GetCompanyDetails. On success the static
 * LoginHelper fields are filled, the user name is saved to Login.xml, CurrentUser is set and
 * DialogResult is set to OK. Cancel closes the form through its DialogResult and leaves
 * CurrentUser null.
 */
using dalveRa.Controls;
using dalveRa.Core;
using dalveRa.Entities;
using System;
using System.IO;
using System.Windows.Forms;

namespace dalveRa
{
    /// <summary>
    /// Login: an online customer's user is checked through the web service for the domain typed;
    /// the super admin is checked against the password kept by PasswordManager. The last user
    /// name is remembered beside the program (Login.xml).
    /// </summary>
    public class FrmLogin : FrmBase
    {
        private readonly string loginFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Login.xml");
        private Label label1;
        private TextBox txtDomainName;
        private Label label2;
        private TextBox txtUserName;
        private Label label3;
        private TextBox txtPassword;
        private CheckBox chkSuperAdmin;
        private Button btnLogin;
        private Button btnCancel;
        private System.ComponentModel.IContainer components = null;

        public FrmLogin()
        {
            InitializeComponent();
            // The user name box is prefilled from the saved login file; the password box always
            // starts empty.
            txtUserName.Text = new ReadWriteLogin(loginFile).signIn.Username;
        }

        /// <summary>
        /// Stays null until a login succeeds, and only UserName is set here.
        /// </summary>
        public AppUser CurrentUser { get; private set; }

        private void btnLogin_Click(object sender, EventArgs e)
        {
            try
            {
                // The domain is trimmed and lowercased before the lookup, so " MyDomain " and
                // "mydomain" ask the service for the same domain.
                var domainName = txtDomainName.Text.Trim().ToLower();
                var userName = txtUserName.Text.Trim();
                // The password is not trimmed, so leading or trailing spaces count as part of it.
                var password = txtPassword.Text;
                var isSuperAdmin = chkSuperAdmin.Checked;

                // The super admin needs no domain; an online customer is found by it.
                if (!isSuperAdmin && string.IsNullOrEmpty(domainName))
                {
                    MessageBox.Show("Please enter domain name.");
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

                // The super admin keeps this display name; on the online path it is replaced by
                // the name the web service returns.
                var name = "Super Admin";
                if (isSuperAdmin)
                {
                    // No password set yet (empty) never matches.
                    var superAdminPassword = PasswordManager.ReadPassword();
                    if (string.IsNullOrEmpty(superAdminPassword) || superAdminPassword != password)
                    {
                        MessageBox.Show("Invalid user name or password.");
                        return;
                    }
                }
                else
                {
                    // An unknown domain gives an empty DBConnector; its items make the connection
                    // string the web service checks the user against.
                    var db = Service.GetConnectionString(domainName);
                    if (string.IsNullOrEmpty(db.ComputerName))
                    {
                        MessageBox.Show("Invalid Domain Name");
                        return;
                    }

                    // The four items returned for the domain, with provider "SQL Server", make the
                    // connection string passed to both the user check and the company lookup.
                    var conn = Service.GenerateConnStringForLocalDbs("SQL Server", db.ComputerName, db.Database, db.UserId, db.Password, "", "");
                    name = Service.GetUserDetail(conn, userName, password);
                    if (string.IsNullOrEmpty(name))
                    {
                        MessageBox.Show("Invalid user name or password.");
                        return;
                    }

                    // Only the online path sets the company name; a super admin login leaves
                    // Session._CompanyName as it was.
                    Session._CompanyName = Service.GetCompanyDetails(conn);
                }

                // These static fields are the login state other windows read. IsSuperAdmin and
                // IsAdmin_OnlineCustomer are always opposite, and LoggedIn_DomainName may be empty
                // for the super admin.
                LoginHelper.IsLogIn = true;
                LoginHelper.IsSuperAdmin = isSuperAdmin;
                LoginHelper.IsAdmin_OnlineCustomer = !isSuperAdmin;
                LoginHelper.LoggedIn_DomainName = domainName;
                LoginHelper.Username = userName;
                LoginHelper.Name = name;

                // Only the user name is remembered, never the password.
                var readWriteLogin = new ReadWriteLogin(loginFile);
                readWriteLogin.signIn.Username = userName;
                readWriteLogin.signIn.Password = string.Empty;
                readWriteLogin.WriteToXML(loginFile);

                CurrentUser = new AppUser { UserName = userName };
                // Setting DialogResult closes the form when it was shown with ShowDialog, and the
                // caller then reads CurrentUser.
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                // The dialog stays open, so the user can try again.
                MessageBox.Show(ex.Message);
            }
        }

        private void chkSuperAdmin_CheckedChanged(object sender, EventArgs e)
        {
            // The super admin may still give a domain; frmMain lets it be changed later.
            label1.Text = chkSuperAdmin.Checked ? "Domain (optional):" : "Domain:";
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// btnLogin is the AcceptButton, so Enter runs the login. btnCancel is the CancelButton
        /// with DialogResult Cancel, so Esc closes the dialog without logging in.
        /// </summary>
        private void InitializeComponent()
        {
            label1 = new Label();
            txtDomainName = new TextBox();
            label2 = new Label();
            txtUserName = new TextBox();
            label3 = new Label();
            txtPassword = new TextBox();
            chkSuperAdmin = new CheckBox();
            btnLogin = new Button();
            btnCancel = new Button();
            SuspendLayout();
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(12, 15);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(60, 18);
            label1.TabIndex = 0;
            label1.Text = "Domain:";
            // 
            // txtDomainName
            // 
            txtDomainName.Location = new System.Drawing.Point(140, 12);
            txtDomainName.Name = "txtDomainName";
            txtDomainName.Size = new System.Drawing.Size(240, 24);
            txtDomainName.TabIndex = 0;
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
            txtUserName.Size = new System.Drawing.Size(240, 24);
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
            txtPassword.Size = new System.Drawing.Size(240, 24);
            txtPassword.TabIndex = 2;
            // 
            // chkSuperAdmin
            // 
            chkSuperAdmin.AutoSize = true;
            chkSuperAdmin.Location = new System.Drawing.Point(140, 102);
            chkSuperAdmin.Name = "chkSuperAdmin";
            chkSuperAdmin.Size = new System.Drawing.Size(110, 22);
            chkSuperAdmin.TabIndex = 3;
            chkSuperAdmin.Text = "Super Admin";
            chkSuperAdmin.UseVisualStyleBackColor = true;
            chkSuperAdmin.CheckedChanged += new EventHandler(chkSuperAdmin_CheckedChanged);
            // 
            // btnLogin
            // 
            btnLogin.Location = new System.Drawing.Point(139, 135);
            btnLogin.Name = "btnLogin";
            btnLogin.Size = new System.Drawing.Size(86, 36);
            btnLogin.TabIndex = 4;
            btnLogin.Text = "Login";
            btnLogin.UseVisualStyleBackColor = true;
            btnLogin.Click += new EventHandler(btnLogin_Click);
            // 
            // btnCancel
            // 
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new System.Drawing.Point(231, 135);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(86, 36);
            btnCancel.TabIndex = 5;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            // 
            // FrmLogin
            // 
            AcceptButton = btnLogin;
            AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = btnCancel;
            ClientSize = new System.Drawing.Size(395, 180);
            Controls.Add(btnCancel);
            Controls.Add(btnLogin);
            Controls.Add(chkSuperAdmin);
            Controls.Add(txtPassword);
            Controls.Add(txtUserName);
            Controls.Add(txtDomainName);
            Controls.Add(label3);
            Controls.Add(label2);
            Controls.Add(label1);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FrmLogin";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Login";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
