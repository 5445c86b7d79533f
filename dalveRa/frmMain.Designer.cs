namespace dalveRa
{
    partial class frmMain
    {
        private System.ComponentModel.IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
            this.panel1 = new System.Windows.Forms.Panel();
            this.lnkSetupLogin = new System.Windows.Forms.LinkLabel();
            this.pnlDatabase = new System.Windows.Forms.Panel();
            this.lblBorder = new System.Windows.Forms.Label();
            this.tabCom = new System.Windows.Forms.TabPage();
            this.lblDLLInformation = new System.Windows.Forms.Label();
            this.btnUnregister = new System.Windows.Forms.Button();
            this.btnRegister = new System.Windows.Forms.Button();
            this.tabSetup = new System.Windows.Forms.TabPage();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.btnSave = new System.Windows.Forms.Button();
            this.ddlDeviceType = new System.Windows.Forms.ComboBox();
            this.ddlBranch = new System.Windows.Forms.ComboBox();
            this.grdSetupList = new System.Windows.Forms.DataGridView();
            this.txtDevicePort = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.txtIPAddres = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.tabImport = new System.Windows.Forms.TabPage();
            this.panel3 = new System.Windows.Forms.Panel();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.rtbLog = new System.Windows.Forms.RichTextBox();
            this.panel2 = new System.Windows.Forms.Panel();
            this.lblInformation = new System.Windows.Forms.Label();
            this.btnStartImport = new System.Windows.Forms.Button();
            this.label8 = new System.Windows.Forms.Label();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.btnActivationCode = new System.Windows.Forms.Button();
            this.ddlDatabaseProviders = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.pnlDatabaseControl = new System.Windows.Forms.Panel();
            this.chkIsOffline = new System.Windows.Forms.CheckBox();
            this.pnlOnlineSetup = new System.Windows.Forms.Panel();
            this.label7 = new System.Windows.Forms.Label();
            this.ddlOnlineImportInterval = new System.Windows.Forms.ComboBox();
            this.txtDomainName = new System.Windows.Forms.TextBox();
            this.btnSaveOnline = new System.Windows.Forms.Button();
            this.label6 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.txtImportRecords = new System.Windows.Forms.TextBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.panel1.SuspendLayout();
            this.pnlDatabase.SuspendLayout();
            this.tabCom.SuspendLayout();
            this.tabSetup.SuspendLayout();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grdSetupList)).BeginInit();
            this.tabImport.SuspendLayout();
            this.panel3.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.panel2.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.pnlOnlineSetup.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.lnkSetupLogin);
            this.panel1.Controls.Add(this.pnlDatabase);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.panel1.Location = new System.Drawing.Point(0, 459);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(579, 36);
            this.panel1.TabIndex = 0;
            // 
            // lnkSetupLogin
            // 
            this.lnkSetupLogin.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lnkSetupLogin.AutoSize = true;
            this.lnkSetupLogin.Location = new System.Drawing.Point(511, 5);
            this.lnkSetupLogin.Name = "lnkSetupLogin";
            this.lnkSetupLogin.Size = new System.Drawing.Size(0, 20);
            this.lnkSetupLogin.TabIndex = 1;
            this.lnkSetupLogin.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkSetupLogin_LinkClicked);
            this.lnkSetupLogin.Click += new System.EventHandler(this.Login);
            // 
            // pnlDatabase
            // 
            this.pnlDatabase.Controls.Add(this.btnActivationCode);
            this.pnlDatabase.Controls.Add(this.ddlDatabaseProviders);
            this.pnlDatabase.Controls.Add(this.label1);
            this.pnlDatabase.Controls.Add(this.lblBorder);
            this.pnlDatabase.Location = new System.Drawing.Point(10, 0);
            this.pnlDatabase.Name = "pnlDatabase";
            this.pnlDatabase.Size = new System.Drawing.Size(545, 34);
            this.pnlDatabase.TabIndex = 0;
            this.pnlDatabase.Visible = false;
            // 
            // lblBorder
            // 
            this.lblBorder.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.lblBorder.AutoSize = true;
            this.lblBorder.Location = new System.Drawing.Point(-4, 17);
            this.lblBorder.Name = "lblBorder";
            this.lblBorder.Size = new System.Drawing.Size(648, 20);
            this.lblBorder.TabIndex = 0;
            this.lblBorder.Text = "_______________________________________________________________________\r\n";
            // 
            // tabCom
            // 
            this.tabCom.Controls.Add(this.lblDLLInformation);
            this.tabCom.Controls.Add(this.btnUnregister);
            this.tabCom.Controls.Add(this.btnRegister);
            this.tabCom.Location = new System.Drawing.Point(4, 25);
            this.tabCom.Name = "tabCom";
            this.tabCom.Padding = new System.Windows.Forms.Padding(3);
            this.tabCom.Size = new System.Drawing.Size(571, 430);
            this.tabCom.TabIndex = 2;
            this.tabCom.Text = "DLL Registration";
            this.tabCom.UseVisualStyleBackColor = true;
            // 
            // lblDLLInformation
            // 
            this.lblDLLInformation.AutoSize = true;
            this.lblDLLInformation.Location = new System.Drawing.Point(8, 19);
            this.lblDLLInformation.Name = "lblDLLInformation";
            this.lblDLLInformation.Size = new System.Drawing.Size(0, 17);
            this.lblDLLInformation.TabIndex = 2;
            // 
            // btnUnregister
            // 
            this.btnUnregister.Location = new System.Drawing.Point(266, 111);
            this.btnUnregister.Name = "btnUnregister";
            this.btnUnregister.Size = new System.Drawing.Size(194, 36);
            this.btnUnregister.TabIndex = 1;
            this.btnUnregister.Text = "Unregister";
            this.btnUnregister.UseVisualStyleBackColor = true;
            this.btnUnregister.Click += new System.EventHandler(this.btnUnregister_Click);
            // 
            // btnRegister
            // 
            this.btnRegister.Location = new System.Drawing.Point(41, 111);
            this.btnRegister.Name = "btnRegister";
            this.btnRegister.Size = new System.Drawing.Size(194, 36);
            this.btnRegister.TabIndex = 0;
            this.btnRegister.Text = "Register";
            this.btnRegister.UseVisualStyleBackColor = true;
            this.btnRegister.Click += new System.EventHandler(this.btnRegister_Click);
            // 
            // tabSetup
            // 
            this.tabSetup.Controls.Add(this.groupBox2);
            this.tabSetup.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabSetup.Location = new System.Drawing.Point(4, 25);
            this.tabSetup.Name = "tabSetup";
            this.tabSetup.Padding = new System.Windows.Forms.Padding(3);
            this.tabSetup.Size = new System.Drawing.Size(571, 430);
            this.tabSetup.TabIndex = 0;
            this.tabSetup.Text = "Attendance device IP Setup";
            this.tabSetup.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.btnSave);
            this.groupBox2.Controls.Add(this.groupBox1);
            this.groupBox2.Controls.Add(this.ddlDeviceType);
            this.groupBox2.Controls.Add(this.ddlBranch);
            this.groupBox2.Controls.Add(this.grdSetupList);
            this.groupBox2.Controls.Add(this.txtDevicePort);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Controls.Add(this.label5);
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Controls.Add(this.txtIPAddres);
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.groupBox2.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBox2.Location = new System.Drawing.Point(3, 8);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(565, 419);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "IP Address Setting(s)";
            this.groupBox2.Enter += new System.EventHandler(this.groupBox2_Enter);
            // 
            // btnSave
            // 
            this.btnSave.Location = new System.Drawing.Point(375, 110);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(88, 27);
            this.btnSave.TabIndex = 5;
            this.btnSave.Text = "Add";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.saveSetting);
            // 
            // ddlDeviceType
            // 
            this.ddlDeviceType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlDeviceType.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.ddlDeviceType.FormattingEnabled = true;
            this.ddlDeviceType.Location = new System.Drawing.Point(386, 77);
            this.ddlDeviceType.Name = "ddlDeviceType";
            this.ddlDeviceType.Size = new System.Drawing.Size(165, 24);
            this.ddlDeviceType.TabIndex = 2;
            this.ddlDeviceType.SelectedIndexChanged += new System.EventHandler(this.ddlDeviceType_SelectedIndexChanged);
            // 
            // ddlBranch
            // 
            this.ddlBranch.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlBranch.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.ddlBranch.FormattingEnabled = true;
            this.ddlBranch.Location = new System.Drawing.Point(104, 80);
            this.ddlBranch.Name = "ddlBranch";
            this.ddlBranch.Size = new System.Drawing.Size(165, 24);
            this.ddlBranch.TabIndex = 3;
            // 
            // grdSetupList
            // 
            this.grdSetupList.AllowUserToAddRows = false;
            this.grdSetupList.AllowUserToDeleteRows = false;
            this.grdSetupList.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.grdSetupList.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.grdSetupList.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.grdSetupList.Location = new System.Drawing.Point(12, 148);
            this.grdSetupList.Name = "grdSetupList";
            this.grdSetupList.ReadOnly = true;
            this.grdSetupList.RowHeadersVisible = false;
            this.grdSetupList.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.grdSetupList.Size = new System.Drawing.Size(542, 463);
            this.grdSetupList.TabIndex = 8;
            this.grdSetupList.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.grdSetupList_CellClick);
            this.grdSetupList.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.grdSetupList_CellContentClick);
            this.grdSetupList.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.grdSetupList_CellFormatting);
            // 
            // txtDevicePort
            // 
            this.txtDevicePort.Location = new System.Drawing.Point(386, 37);
            this.txtDevicePort.Name = "txtDevicePort";
            this.txtDevicePort.Size = new System.Drawing.Size(162, 23);
            this.txtDevicePort.TabIndex = 4;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(292, 37);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(34, 17);
            this.label4.TabIndex = 6;
            this.label4.Text = "Port";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(17, 83);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(53, 17);
            this.label5.TabIndex = 4;
            this.label5.Text = "Branch";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(292, 80);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(87, 17);
            this.label3.TabIndex = 2;
            this.label3.Text = "Device Type";
            // 
            // txtIPAddres
            // 
            this.txtIPAddres.Location = new System.Drawing.Point(104, 41);
            this.txtIPAddres.Name = "txtIPAddres";
            this.txtIPAddres.Size = new System.Drawing.Size(165, 23);
            this.txtIPAddres.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(17, 41);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(76, 17);
            this.label2.TabIndex = 0;
            this.label2.Text = "IP Address";
            // 
            // tabImport
            // 
            this.tabImport.Controls.Add(this.panel3);
            this.tabImport.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabImport.Location = new System.Drawing.Point(4, 25);
            this.tabImport.Name = "tabImport";
            this.tabImport.Padding = new System.Windows.Forms.Padding(3);
            this.tabImport.Size = new System.Drawing.Size(571, 430);
            this.tabImport.TabIndex = 1;
            this.tabImport.Text = "Import";
            this.tabImport.UseVisualStyleBackColor = true;
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.groupBox3);
            this.panel3.Controls.Add(this.panel2);
            this.panel3.Controls.Add(this.label8);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel3.Location = new System.Drawing.Point(3, 3);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(565, 424);
            this.panel3.TabIndex = 1;
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.rtbLog);
            this.groupBox3.Location = new System.Drawing.Point(3, 113);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(548, 466);
            this.groupBox3.TabIndex = 3;
            this.groupBox3.TabStop = false;
            // 
            // rtbLog
            // 
            this.rtbLog.BackColor = System.Drawing.Color.White;
            this.rtbLog.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.rtbLog.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rtbLog.ForeColor = System.Drawing.Color.Black;
            this.rtbLog.Location = new System.Drawing.Point(2, 14);
            this.rtbLog.Name = "rtbLog";
            this.rtbLog.ReadOnly = true;
            this.rtbLog.Size = new System.Drawing.Size(540, 427);
            this.rtbLog.TabIndex = 0;
            this.rtbLog.Text = "";
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.Color.WhiteSmoke;
            this.panel2.Controls.Add(this.lblInformation);
            this.panel2.Controls.Add(this.btnStartImport);
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(551, 107);
            this.panel2.TabIndex = 3;
            // 
            // lblInformation
            // 
            this.lblInformation.AutoSize = true;
            this.lblInformation.BackColor = System.Drawing.Color.WhiteSmoke;
            this.lblInformation.Location = new System.Drawing.Point(5, 12);
            this.lblInformation.Name = "lblInformation";
            this.lblInformation.Size = new System.Drawing.Size(46, 17);
            this.lblInformation.TabIndex = 2;
            this.lblInformation.Text = "label9";
            // 
            // btnStartImport
            // 
            this.btnStartImport.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnStartImport.Location = new System.Drawing.Point(187, 64);
            this.btnStartImport.Name = "btnStartImport";
            this.btnStartImport.Size = new System.Drawing.Size(114, 29);
            this.btnStartImport.TabIndex = 0;
            this.btnStartImport.Text = "Start Import";
            this.btnStartImport.UseVisualStyleBackColor = true;
            this.btnStartImport.Click += new System.EventHandler(this.StartImportingAttendance);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(74, 33);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(0, 17);
            this.label8.TabIndex = 1;
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabSetup);
            this.tabControl1.Controls.Add(this.tabImport);
            this.tabControl1.Controls.Add(this.tabCom);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(579, 459);
            this.tabControl1.TabIndex = 1;
            // 
            // btnActivationCode
            // 
            this.btnActivationCode.Location = new System.Drawing.Point(314, 5);
            this.btnActivationCode.Name = "btnActivationCode";
            this.btnActivationCode.Size = new System.Drawing.Size(146, 27);
            this.btnActivationCode.TabIndex = 2;
            this.btnActivationCode.Text = "I have a Code";
            this.btnActivationCode.UseVisualStyleBackColor = true;
            this.btnActivationCode.Visible = false;
            this.btnActivationCode.Click += new System.EventHandler(this.btnActivationCode_Click);
            // 
            // ddlDatabaseProviders
            // 
            this.ddlDatabaseProviders.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlDatabaseProviders.DropDownWidth = 200;
            this.ddlDatabaseProviders.Enabled = false;
            this.ddlDatabaseProviders.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.ddlDatabaseProviders.FormattingEnabled = true;
            this.ddlDatabaseProviders.Location = new System.Drawing.Point(148, 7);
            this.ddlDatabaseProviders.Name = "ddlDatabaseProviders";
            this.ddlDatabaseProviders.Size = new System.Drawing.Size(157, 28);
            this.ddlDatabaseProviders.TabIndex = 1;
            this.ddlDatabaseProviders.SelectedIndexChanged += new System.EventHandler(this.LoadServerControl);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(13, 10);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(152, 20);
            this.label1.TabIndex = 0;
            this.label1.Text = "Database Provider : ";
            // 
            // pnlDatabaseControl
            // 
            this.pnlDatabaseControl.Location = new System.Drawing.Point(6, 26);
            this.pnlDatabaseControl.Name = "pnlDatabaseControl";
            this.pnlDatabaseControl.Size = new System.Drawing.Size(545, 141);
            this.pnlDatabaseControl.TabIndex = 1;
            this.pnlDatabaseControl.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlDatabaseControl_Paint);
            // 
            // chkIsOffline
            // 
            this.chkIsOffline.AutoSize = true;
            this.chkIsOffline.Location = new System.Drawing.Point(467, 8);
            this.chkIsOffline.Name = "chkIsOffline";
            this.chkIsOffline.Size = new System.Drawing.Size(68, 21);
            this.chkIsOffline.TabIndex = 3;
            this.chkIsOffline.Text = "Offline";
            this.chkIsOffline.UseVisualStyleBackColor = true;
            this.chkIsOffline.Visible = false;
            this.chkIsOffline.CheckedChanged += new System.EventHandler(this.chkIsOffline_CheckedChanged);
            // 
            // pnlOnlineSetup
            // 
            this.pnlOnlineSetup.Controls.Add(this.txtImportRecords);
            this.pnlOnlineSetup.Controls.Add(this.label9);
            this.pnlOnlineSetup.Controls.Add(this.label6);
            this.pnlOnlineSetup.Controls.Add(this.btnSaveOnline);
            this.pnlOnlineSetup.Controls.Add(this.txtDomainName);
            this.pnlOnlineSetup.Controls.Add(this.ddlOnlineImportInterval);
            this.pnlOnlineSetup.Controls.Add(this.label7);
            this.pnlOnlineSetup.Location = new System.Drawing.Point(3, 44);
            this.pnlOnlineSetup.Name = "pnlOnlineSetup";
            this.pnlOnlineSetup.Size = new System.Drawing.Size(545, 138);
            this.pnlOnlineSetup.TabIndex = 2;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(31, 45);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(97, 17);
            this.label7.TabIndex = 4;
            this.label7.Text = "Import Interval";
            // 
            // ddlOnlineImportInterval
            // 
            this.ddlOnlineImportInterval.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlOnlineImportInterval.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.ddlOnlineImportInterval.FormattingEnabled = true;
            this.ddlOnlineImportInterval.Location = new System.Drawing.Point(148, 45);
            this.ddlOnlineImportInterval.Name = "ddlOnlineImportInterval";
            this.ddlOnlineImportInterval.Size = new System.Drawing.Size(115, 24);
            this.ddlOnlineImportInterval.TabIndex = 5;
            // 
            // txtDomainName
            // 
            this.txtDomainName.Location = new System.Drawing.Point(148, 6);
            this.txtDomainName.Name = "txtDomainName";
            this.txtDomainName.Size = new System.Drawing.Size(321, 23);
            this.txtDomainName.TabIndex = 3;
            this.txtDomainName.Visible = false;
            // 
            // btnSaveOnline
            // 
            this.btnSaveOnline.Location = new System.Drawing.Point(148, 84);
            this.btnSaveOnline.Name = "btnSaveOnline";
            this.btnSaveOnline.Size = new System.Drawing.Size(115, 27);
            this.btnSaveOnline.TabIndex = 6;
            this.btnSaveOnline.Text = "Save";
            this.btnSaveOnline.UseVisualStyleBackColor = true;
            this.btnSaveOnline.Click += new System.EventHandler(this.btnSaveOnline_Click);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(31, 9);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(56, 17);
            this.label6.TabIndex = 2;
            this.label6.Text = "Domain";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(269, 48);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(104, 17);
            this.label9.TabIndex = 7;
            this.label9.Text = "Import Records";
            // 
            // txtImportRecords
            // 
            this.txtImportRecords.Location = new System.Drawing.Point(387, 48);
            this.txtImportRecords.Name = "txtImportRecords";
            this.txtImportRecords.Size = new System.Drawing.Size(100, 23);
            this.txtImportRecords.TabIndex = 8;
            this.txtImportRecords.Text = "500";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.pnlOnlineSetup);
            this.groupBox1.Controls.Add(this.chkIsOffline);
            this.groupBox1.Controls.Add(this.pnlDatabaseControl);
            this.groupBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBox1.Location = new System.Drawing.Point(3, 408);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(551, 133);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Company Settings";
            this.groupBox1.Visible = false;
            // 
            // frmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(579, 495);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "frmMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Data Import System (www.vendor.example)";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmMain_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmMain_FormClosed);
            this.Load += new System.EventHandler(this.frmMain_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.pnlDatabase.ResumeLayout(false);
            this.pnlDatabase.PerformLayout();
            this.tabCom.ResumeLayout(false);
            this.tabCom.PerformLayout();
            this.tabSetup.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grdSetupList)).EndInit();
            this.tabImport.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.tabControl1.ResumeLayout(false);
            this.pnlOnlineSetup.ResumeLayout(false);
            this.pnlOnlineSetup.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.LinkLabel lnkSetupLogin;
        private System.Windows.Forms.Panel pnlDatabase;
        private System.Windows.Forms.Label lblBorder;
        private System.Windows.Forms.TabPage tabCom;
        private System.Windows.Forms.Label lblDLLInformation;
        private System.Windows.Forms.Button btnUnregister;
        private System.Windows.Forms.Button btnRegister;
        private System.Windows.Forms.TabPage tabSetup;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.ComboBox ddlDeviceType;
        private System.Windows.Forms.ComboBox ddlBranch;
        private System.Windows.Forms.DataGridView grdSetupList;
        private System.Windows.Forms.TextBox txtDevicePort;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox txtIPAddres;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TabPage tabImport;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.RichTextBox rtbLog;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Label lblInformation;
        private System.Windows.Forms.Button btnStartImport;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.Button btnActivationCode;
        private System.Windows.Forms.ComboBox ddlDatabaseProviders;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Panel pnlOnlineSetup;
        private System.Windows.Forms.TextBox txtImportRecords;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Button btnSaveOnline;
        private System.Windows.Forms.TextBox txtDomainName;
        private System.Windows.Forms.ComboBox ddlOnlineImportInterval;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.CheckBox chkIsOffline;
        private System.Windows.Forms.Panel pnlDatabaseControl;
    }
}
