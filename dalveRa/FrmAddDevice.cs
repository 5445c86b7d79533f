/*
 * A dialog that adds or edits a device record. It checks the entered IP and port, connects to the
 * device to read its serial number and platform, registers that serial with the license server
 * using the authorization key and sales user id from UserContext, and then writes the record
 * through BALDevice. The deviceInfo given to the constructor sets the mode: a positive DeviceID
 * fills the fields for editing, and that ID is copied into the saved record. Each failure shows a
 * message and returns with the dialog open; only the complete path sets DialogResult.OK and closes
 * it.
 */
using dalveRa.BusinessAccess;
using dalveRa.Common;
using dalveRa.Common.Extensions;
using dalveRa.Controls;
using dalveRa.Entities;
using dalveRa.ZKSDK;
using System;
using System.Configuration;
using System.Net;
using System.Windows.Forms;

namespace dalveRa
{
    public class FrmAddDevice : FrmBase
    {
        /// <summary>
        /// The device being edited, or one with DeviceID zero or less for a new entry; its ID is
        /// compared with any stored row that already holds the entered IP.
        /// </summary>
        private readonly Device deviceInfo;
        private Label label1;
        private TextBox txtIP;
        private Label label2;
        private TextBox txtPort;
        private Button btnSave;
        private Button btnCancel;
        private Label label5;
        private TextBox txtDeviceName;
        private Label label3;
        private TextBox txtSerialNo;
        private System.ComponentModel.IContainer components = null;

        public FrmAddDevice(AppUser user, Device deviceInfo)
        {
            InitializeComponent();
            // Set here because the save handler reads the authorization key and sales user id from
            // UserContext.
            UserContext = user;
            this.deviceInfo = deviceInfo;
            LoadDeviceInfo();
        }

        private void LoadDeviceInfo()
        {
            // Only a positive DeviceID counts as an existing device; otherwise the designer's
            // default IP and port text stays.
            if (deviceInfo != null && deviceInfo.DeviceID > 0)
            {
                txtIP.Text = deviceInfo.IPAddress;
                txtPort.Text = deviceInfo.Port.ToString();
                txtDeviceName.Text = deviceInfo.Name;
                txtSerialNo.Text = deviceInfo.SerialNo;
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            try
            {
                var ipAddress = txtIP.Text;
                var portNo = txtPort.Text;

                string error;
                // Validation stops at the first failing field and shows that validator's message.
                if (!IsValidIPAddress(ipAddress, out error))
                {
                    MessageBox.Show(error);
                    return;
                }

                if (!IsValidPortNo(portNo, out error))
                {
                    MessageBox.Show(error);
                    return;
                }

                // The using block disposes the ZKDevice on every exit path, including the early
                // returns and exceptions below.
                using (var device = new ZKDevice())
                {
                    device.IPAddress = ipAddress;
                    // IsValidPortNo already confirmed the text parses as int, but no range is
                    // checked, so for example 70000 is passed on.
                    device.Port = Convert.ToInt32(portNo);
                    var connected = device.Connect();
                    if (!connected)
                    {
                        MessageBox.Show("Couldn't connect to device.");
                        return;
                    }

                    // Both values are read before Disconnect; the platform string is stored as
                    // ModelNo.
                    var deviceSN = device.GetSerialNumber();
                    var deviceName = device.GetPlatform();
                    device.Disconnect();

                    // The serial read from the device replaces whatever was typed, so the saved
                    // SerialNo comes from the device.
                    txtSerialNo.Text = deviceSN;
                    var authorizationKey = UserContext.AuthorizationKey;
                    var salesUserId = UserContext.SalesUserID;
                    var licenseServer = ConfigurationManager.AppSettings["LICENSE_SERVER"];
                    var registerUrl = licenseServer + "api/Device/Register";
                    var accessToken = RestAPI.GetAccessToken(licenseServer, authorizationKey, out error);
                    if (string.IsNullOrEmpty(accessToken))
                    {
                        MessageBox.Show(error);
                        return;
                    }
                    // deviceKey carries the authorization key; a non-empty error stops here,
                    // otherwise the returned bool decides.
                    var result = RestAPI.PostAsJson<bool>(registerUrl, accessToken, new { deviceKey = authorizationKey, DeviceSN = deviceSN, SalesUserId = salesUserId }, out error);
                    if (!string.IsNullOrEmpty(error))
                    {
                        MessageBox.Show(error);
                        return;
                    }
                    if (result)
                    {
                        using (var adWorker = new BALDevice())
                        {
                            // Built from the current text boxes, so edited name, IP and port are
                            // saved; the port text is converted again here.
                            var newDevice = new Entities.Device
                            {
                                DeviceID = deviceInfo.DeviceID,
                                IPAddress = txtIP.Text,
                                Port = Convert.ToInt32(txtPort.Text),
                                ModelNo = deviceName,
                                Name = txtDeviceName.Text,
                                SerialNo = txtSerialNo.Text
                            };


                            // The IP address is treated as unique. A row that already has this
                            // IP is accepted only if it is the device being edited, so never for
                            // a new device.
                            var findDevice = adWorker.FindDeviceByIP(ipAddress);

                            if (findDevice == null)
                            {
                                adWorker.Save(newDevice);
                            }
                            else
                            {
                                // A matching row with a different DeviceID stops before any write.
                                if (deviceInfo.DeviceID != findDevice.DeviceID)
                                {
                                    MessageBox.Show("IP Address already exist.");
                                    return;
                                }
                            }
                            adWorker.Update(newDevice);
                        }
                    }
                    else
                    {
                        MessageBox.Show("Couldn't register device.");
                        return;
                    }
                }
                MessageBox.Show("Device has been registered successfully.");
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                // For a WebException the text from GetWebExeption replaces Message; other
                // exceptions show their own Message.
                var message = ex.Message;
                if (ex is WebException)
                {
                    message = ((WebException)ex).GetWebExeption();
                }
                MessageBox.Show(message);
            }
        }

        /// <summary>
        /// Text that is only spaces counts as empty because of Trim, but the untrimmed string goes
        /// to IsIPv4.
        /// </summary>
        private bool IsValidIPAddress(string ipAddress, out string error)
        {
            error = string.Empty;
            if (string.IsNullOrEmpty(ipAddress.Trim()))
            {
                error = "Please enter IP Address.";
                return false;
            }
            if (!Core.Utility.IsIPv4(ipAddress))
            {
                error = "Please enter valid IP Address.";
                return false;
            }

            return true;
        }

        private bool IsValidPortNo(string portNo, out string error)
        {
            error = string.Empty;
            // int.TryParse accepts a sign and surrounding spaces, so "-1" or "0" pass; only
            // non-numeric text is rejected.
            if (string.IsNullOrEmpty(portNo.Trim()))
            {
                error = "Please enter Port No.";
                return false;
            }

            int port;
            if (!int.TryParse(portNo, out port))
            {
                error = "Please enter numeric value in Port No.";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true only when culture-sensitive, case-sensitive comparison gives zero; on
        /// mismatch the message names the second serial.
        /// </summary>
        private bool ValidateDevice(string sn1, string sn2, out string error)
        {
            error = null;
            if (string.Compare(sn1, sn2) != 0)
            {
                error = string.Format("The device with serial no: {0} is not supported.", sn2);
                return false;
            }

            return true;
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
            txtIP = new TextBox();
            label2 = new Label();
            txtPort = new TextBox();
            btnSave = new Button();
            btnCancel = new Button();
            label5 = new Label();
            txtDeviceName = new TextBox();
            label3 = new Label();
            txtSerialNo = new TextBox();
            SuspendLayout();
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(25, 46);
            label1.Margin = new Padding(6, 0, 6, 0);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(166, 38);
            label1.TabIndex = 0;
            label1.Text = "Device IP:";
            // 
            // txtIP
            // 
            txtIP.Location = new System.Drawing.Point(249, 40);
            txtIP.Margin = new Padding(6);
            txtIP.Name = "txtIP";
            txtIP.Size = new System.Drawing.Size(240, 45);
            txtIP.TabIndex = 0;
            txtIP.Text = "192.168.1.201";
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(507, 46);
            label2.Margin = new Padding(6, 0, 6, 0);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(86, 38);
            label2.TabIndex = 0;
            label2.Text = "Port:";
            // 
            // txtPort
            // 
            txtPort.Location = new System.Drawing.Point(604, 40);
            txtPort.Margin = new Padding(6);
            txtPort.Name = "txtPort";
            txtPort.Size = new System.Drawing.Size(93, 45);
            txtPort.TabIndex = 1;
            txtPort.Text = "4370";
            // 
            // btnSave
            // 
            btnSave.Location = new System.Drawing.Point(239, 229);
            btnSave.Margin = new Padding(6);
            btnSave.Name = "btnSave";
            btnSave.Size = new System.Drawing.Size(158, 63);
            btnSave.TabIndex = 4;
            btnSave.Text = "Save";
            btnSave.UseVisualStyleBackColor = true;
            btnSave.Click += new EventHandler(btnSave_Click);
            // 
            // btnCancel
            // 
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new System.Drawing.Point(410, 229);
            btnCancel.Margin = new Padding(6);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(158, 63);
            btnCancel.TabIndex = 5;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.Location = new System.Drawing.Point(25, 110);
            label5.Margin = new Padding(6, 0, 6, 0);
            label5.Name = "label5";
            label5.Size = new System.Drawing.Size(223, 38);
            label5.TabIndex = 0;
            label5.Text = "Device Name:";
            // 
            // txtDeviceName
            // 
            txtDeviceName.Location = new System.Drawing.Point(251, 103);
            txtDeviceName.Margin = new Padding(6);
            txtDeviceName.Name = "txtDeviceName";
            txtDeviceName.Size = new System.Drawing.Size(445, 45);
            txtDeviceName.TabIndex = 2;
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new System.Drawing.Point(23, 167);
            label3.Margin = new Padding(6, 0, 6, 0);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(160, 38);
            label3.TabIndex = 0;
            label3.Text = "Serial No:";
            // 
            // txtSerialNo
            // 
            txtSerialNo.Location = new System.Drawing.Point(249, 160);
            txtSerialNo.Margin = new Padding(6);
            txtSerialNo.Name = "txtSerialNo";
            txtSerialNo.Size = new System.Drawing.Size(445, 45);
            txtSerialNo.TabIndex = 3;
            // 
            // FrmAddDevice
            // 
            AcceptButton = btnSave;
            AutoScaleDimensions = new System.Drawing.SizeF(19F, 38F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = btnCancel;
            ClientSize = new System.Drawing.Size(737, 320);
            Controls.Add(btnCancel);
            Controls.Add(btnSave);
            Controls.Add(txtPort);
            Controls.Add(label2);
            Controls.Add(txtSerialNo);
            Controls.Add(label3);
            Controls.Add(txtDeviceName);
            Controls.Add(label5);
            Controls.Add(txtIP);
            Controls.Add(label1);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            Margin = new Padding(13);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FrmAddDevice";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Add/Edit Device";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
