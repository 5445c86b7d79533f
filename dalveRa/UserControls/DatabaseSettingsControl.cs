/*
 * The constructor is protected, so each provider is used through a derived control that passes its
 * provider name, check name and port. The connection string is rebuilt from the text boxes on
 * every click, so the test and the save always use what is typed at that moment. Test Connection
 * runs IsFilled and then CanConnect. Save runs IsFilled, then the interval check, then CanConnect,
 * and writes only after all three pass, so no connection is tried while the interval is missing.
 */
using dalveRa.Core;
using System;
using System.Windows.Forms;

namespace dalveRa.UserControls
{
    /// <summary>
    /// The company settings of an offline setup for one database provider, shown in frmMain's
    /// pnlDatabaseControl. Test Connection opens a connection through CheckDatabaseCon; Save does
    /// the same and then writes the settings to DataImportSetup.xml, which the offline import
    /// reads, and sets LoginHelper.Connection_String.
    /// </summary>
    public class DatabaseSettingsControl : UserControl
    {
        // The provider's name as frmMain's provider list and the setup file spell it, the name
        // CheckDatabaseCon knows it by, and its port.
        private readonly string providerName;
        /// <summary>
        /// These are set once in the constructor and never change afterwards.
        /// </summary>
        private readonly string checkName;
        private readonly int databasePort;
        private Label label1;
        private TextBox txtServer;
        private Label label2;
        private TextBox txtDatabase;
        private Label label3;
        private TextBox txtUserId;
        private Label label4;
        private TextBox txtPassword;
        private Label label5;
        private ComboBox ddlInterval;
        private Button btnTestConnection;
        private Button btnSave;

        protected DatabaseSettingsControl(string providerName, string checkName, int databasePort)
        {
            InitializeComponent();
            this.providerName = providerName;
            this.checkName = checkName;
            this.databasePort = databasePort;
            // The interval list comes from SetupStaticValues.ImportInterval. The combo box is a
            // DropDownList, so only values from that list can be chosen and saved.
            ddlInterval.DataSource = SetupStaticValues.ImportInterval();
        }

        private string ConnectionString()
        {
            // Server, database and user id are trimmed but the password is not, matching the
            // checks in IsFilled. The provider is passed as providerName, while the connection
            // check uses checkName.
            return Service.GenerateConnStringForLocalDbs(providerName, txtServer.Text.Trim(), txtDatabase.Text.Trim(), txtUserId.Text.Trim(), txtPassword.Text, "", "");
        }

        /// <summary>
        /// Checks run in field order and stop at the first empty one.
        /// </summary>
        private bool IsFilled()
        {
            // A null error means every field is filled; at most one message is shown, for the
            // first empty field.
            string error = null;
            if (string.IsNullOrEmpty(txtServer.Text.Trim()))
            {
                error = "Please enter server name.";
            }
            else if (string.IsNullOrEmpty(txtDatabase.Text.Trim()))
            {
                error = "Please enter database name.";
            }
            else if (string.IsNullOrEmpty(txtUserId.Text.Trim()))
            {
                error = "Please enter user id.";
            }
            else if (string.IsNullOrEmpty(txtPassword.Text))
            {
                error = "Please enter password.";
            }
            if (error != null)
            {
                MessageBox.Show(error, "Message", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }
            return true;
        }

        /// <summary>
        /// CheckDatabaseCon leaves the reason of a failed check in AttendanceImporter.Message.
        /// </summary>
        private bool CanConnect()
        {
            // The string built from providerName is tested under checkName, so a derived control
            // must pass a pair that belong together.
            if (CheckDatabaseCon.IsOk(ConnectionString(), checkName))
            {
                return true;
            }
            MessageBox.Show("Couldn't connect to database. " + AttendanceImporter.Message, "Database Connectivity", MessageBoxButtons.OK, MessageBoxIcon.Error);
            return false;
        }

        private void btnTestConnection_Click(object sender, EventArgs e)
        {
            // && short-circuits, so no connection is tried while a field is empty.
            if (IsFilled() && CanConnect())
            {
                MessageBox.Show("Connection successful.", "Message", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            if (!IsFilled())
            {
                return;
            }
            // Nothing is written when the interval is empty.
            if (string.IsNullOrEmpty(ddlInterval.Text))
            {
                MessageBox.Show("Please select import interval.", "Message", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // Only settings that connect are saved.
            if (!CanConnect())
            {
                return;
            }

            // The saved file is read first, so its devices are written back with the new settings.
            var setupFile = $"{Application.StartupPath}\\DataImportSetup.xml";
            var readWriteSetup = new ReadWriteSetup(setupFile);
            readWriteSetup.dbConnector.ComputerName = txtServer.Text.Trim();
            readWriteSetup.dbConnector.Database = txtDatabase.Text.Trim();
            readWriteSetup.dbConnector.UserId = txtUserId.Text.Trim();
            readWriteSetup.dbConnector.Password = txtPassword.Text;
            readWriteSetup.dbConnector.DatabaseProvider = providerName;
            readWriteSetup.dbConnector.DatabasePort = databasePort;
            // The interval is stored as the text shown in the combo box.
            readWriteSetup.dbConnector.Interval = ddlInterval.Text;
            // frmMain.StartImportingAttendance starts the offline import only for this value.
            readWriteSetup.dbConnector.IsOnline = "offline";
            // WriteSetupToXML returns the text of the message shown to the user.
            var result = readWriteSetup.WriteSetupToXML(setupFile);
            // The same fields that were just saved become the program's current connection string,
            // so code reading LoginHelper.Connection_String sees the new settings without reading
            // the file again.
            LoginHelper.Connection_String = ConnectionString();
            MessageBox.Show(result, "Message", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// The input tab order runs server, database, user id, password, interval, Test Connection,
        /// Save; every label has tab index 0.
        /// </summary>
        private void InitializeComponent()
        {
            label1 = new Label();
            txtServer = new TextBox();
            label2 = new Label();
            txtDatabase = new TextBox();
            label3 = new Label();
            txtUserId = new TextBox();
            label4 = new Label();
            txtPassword = new TextBox();
            label5 = new Label();
            ddlInterval = new ComboBox();
            btnTestConnection = new Button();
            btnSave = new Button();
            SuspendLayout();
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(8, 11);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(50, 17);
            label1.TabIndex = 0;
            label1.Text = "Server";
            // 
            // txtServer
            // 
            txtServer.Location = new System.Drawing.Point(90, 8);
            txtServer.Name = "txtServer";
            txtServer.Size = new System.Drawing.Size(170, 23);
            txtServer.TabIndex = 0;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(280, 11);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(69, 17);
            label2.TabIndex = 0;
            label2.Text = "Database";
            // 
            // txtDatabase
            // 
            txtDatabase.Location = new System.Drawing.Point(360, 8);
            txtDatabase.Name = "txtDatabase";
            txtDatabase.Size = new System.Drawing.Size(170, 23);
            txtDatabase.TabIndex = 1;
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new System.Drawing.Point(8, 43);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(53, 17);
            label3.TabIndex = 0;
            label3.Text = "User Id";
            // 
            // txtUserId
            // 
            txtUserId.Location = new System.Drawing.Point(90, 40);
            txtUserId.Name = "txtUserId";
            txtUserId.Size = new System.Drawing.Size(170, 23);
            txtUserId.TabIndex = 2;
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Location = new System.Drawing.Point(280, 43);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(69, 17);
            label4.TabIndex = 0;
            label4.Text = "Password";
            // 
            // txtPassword
            // 
            txtPassword.Location = new System.Drawing.Point(360, 40);
            txtPassword.Name = "txtPassword";
            txtPassword.PasswordChar = '*';
            txtPassword.Size = new System.Drawing.Size(170, 23);
            txtPassword.TabIndex = 3;
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.Location = new System.Drawing.Point(8, 75);
            label5.Name = "label5";
            label5.Size = new System.Drawing.Size(97, 17);
            label5.TabIndex = 0;
            label5.Text = "Interval";
            // 
            // ddlInterval
            // 
            ddlInterval.DropDownStyle = ComboBoxStyle.DropDownList;
            ddlInterval.FormattingEnabled = true;
            ddlInterval.Location = new System.Drawing.Point(90, 72);
            ddlInterval.Name = "ddlInterval";
            ddlInterval.Size = new System.Drawing.Size(170, 24);
            ddlInterval.TabIndex = 4;
            // 
            // btnTestConnection
            // 
            btnTestConnection.Location = new System.Drawing.Point(90, 104);
            btnTestConnection.Name = "btnTestConnection";
            btnTestConnection.Size = new System.Drawing.Size(130, 27);
            btnTestConnection.TabIndex = 5;
            btnTestConnection.Text = "Test Connection";
            btnTestConnection.UseVisualStyleBackColor = true;
            btnTestConnection.Click += new EventHandler(btnTestConnection_Click);
            // 
            // btnSave
            // 
            btnSave.Location = new System.Drawing.Point(230, 104);
            btnSave.Name = "btnSave";
            btnSave.Size = new System.Drawing.Size(90, 27);
            btnSave.TabIndex = 6;
            btnSave.Text = "Save";
            btnSave.UseVisualStyleBackColor = true;
            btnSave.Click += new EventHandler(btnSave_Click);
            // 
            // DatabaseSettingsControl
            // 
            Controls.Add(btnSave);
            Controls.Add(btnTestConnection);
            Controls.Add(ddlInterval);
            Controls.Add(label5);
            Controls.Add(txtPassword);
            Controls.Add(label4);
            Controls.Add(txtUserId);
            Controls.Add(label3);
            Controls.Add(txtDatabase);
            Controls.Add(label2);
            Controls.Add(txtServer);
            Controls.Add(label1);
            Font = new System.Drawing.Font("Microsoft Sans Serif", 10F);
            Name = "DatabaseSettingsControl";
            Size = new System.Drawing.Size(545, 141);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
