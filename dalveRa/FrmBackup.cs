/*
 * A dialog for database backup and restore. The "..." buttons pick a destination or source file
 * into a text box; Backup copies the application's database to the backup path and Restore copies
 * the chosen file over it, both overwriting the target. The two halves share no state, and each
 * action reads only its own text box, so a typed path works too. Errors are logged through Log4NET
 * and shown as their message.
 */
using dalveRa.Controls;
using dalveRa.Core;
using System;
using System.IO;
using System.Windows.Forms;

namespace dalveRa
{
    /// <summary>
    /// Backup and restore are whole-file copies of dalveRa.sqlite in the application folder.
    /// </summary>
    public class FrmBackup : FrmBase
    {
        private GroupBox groupBox1;
        private Button button1;
        private TextBox txtBackupLocation;
        private Label label1;
        private Button btnBackup;
        private Button btnRestore;
        private GroupBox groupBox2;
        private Button button4;
        private TextBox txtRestoreLocation;
        private Label label2;
        private System.ComponentModel.IContainer components = null;

        public FrmBackup()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Cancelling the dialog leaves the current backup path unchanged; the filter offers only
        /// .sqlite files.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            using (var dialog = new SaveFileDialog())
            {
                dialog.Filter = "SQLite Database(*.sqlite)|*.sqlite";
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    txtBackupLocation.Text = dialog.FileName;
                }
            }
        }

        /// <summary>
        /// Picks an existing file to restore from; cancelling keeps the text as it was.
        /// </summary>
        private void button4_Click(object sender, EventArgs e)
        {
            using (var dialog = new OpenFileDialog())
            {
                dialog.Filter = "SQLite Database(*.sqlite)|*.sqlite";
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    txtRestoreLocation.Text = dialog.FileName;
                }
            }
        }

        private void btnBackup_Click(object sender, EventArgs e)
        {
            try
            {
                // The source is always the database beside the executable, built from StartupPath.
                var source = string.Format(@"{0}\dalveRa.sqlite", Application.StartupPath);
                // Overwrite is true, so an existing file at the backup path is replaced; an empty
                // path makes File.Copy throw, which the catch logs and shows.
                File.Copy(source, txtBackupLocation.Text, true);
                MessageBox.Show("Backup completed successfully.");
            }
            catch (Exception ex)
            {
                Log4NET.Error(this, ex);
                MessageBox.Show(ex.Message);
            }
        }

        private void btnRestore_Click(object sender, EventArgs e)
        {
            try
            {
                var dest = string.Format(@"{0}\dalveRa.sqlite", Application.StartupPath);
                // Overwrites the database beside the executable with the chosen file; an empty or
                // missing source throws and is handled below.
                File.Copy(txtRestoreLocation.Text, dest, true);
                MessageBox.Show("Restore completed successfully.");
            }
            catch (Exception ex)
            {
                Log4NET.Error(this, ex);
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
            groupBox1 = new GroupBox();
            button1 = new Button();
            txtBackupLocation = new TextBox();
            label1 = new Label();
            btnBackup = new Button();
            btnRestore = new Button();
            groupBox2 = new GroupBox();
            button4 = new Button();
            txtRestoreLocation = new TextBox();
            label2 = new Label();
            groupBox1.SuspendLayout();
            groupBox2.SuspendLayout();
            SuspendLayout();
            // 
            // groupBox1
            // 
            groupBox1.Controls.Add(button1);
            groupBox1.Controls.Add(txtBackupLocation);
            groupBox1.Controls.Add(label1);
            groupBox1.Location = new System.Drawing.Point(12, 12);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new System.Drawing.Size(439, 93);
            groupBox1.TabIndex = 0;
            groupBox1.TabStop = false;
            groupBox1.Text = "Backup";
            // 
            // button1
            // 
            button1.Location = new System.Drawing.Point(391, 51);
            button1.Name = "button1";
            button1.Size = new System.Drawing.Size(38, 24);
            button1.TabIndex = 2;
            button1.Text = "...";
            button1.UseVisualStyleBackColor = true;
            button1.Click += new EventHandler(button1_Click);
            // 
            // txtBackupLocation
            // 
            txtBackupLocation.Location = new System.Drawing.Point(9, 51);
            txtBackupLocation.Name = "txtBackupLocation";
            txtBackupLocation.Size = new System.Drawing.Size(376, 24);
            txtBackupLocation.TabIndex = 1;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(6, 30);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(69, 18);
            label1.TabIndex = 0;
            label1.Text = "Location:";
            // 
            // btnBackup
            // 
            btnBackup.Location = new System.Drawing.Point(141, 219);
            btnBackup.Name = "btnBackup";
            btnBackup.Size = new System.Drawing.Size(75, 29);
            btnBackup.TabIndex = 3;
            btnBackup.Text = "&Backup";
            btnBackup.UseVisualStyleBackColor = true;
            btnBackup.Click += new EventHandler(btnBackup_Click);
            // 
            // btnRestore
            // 
            btnRestore.Location = new System.Drawing.Point(222, 219);
            btnRestore.Name = "btnRestore";
            btnRestore.Size = new System.Drawing.Size(75, 29);
            btnRestore.TabIndex = 3;
            btnRestore.Text = "&Restore";
            btnRestore.UseVisualStyleBackColor = true;
            btnRestore.Click += new EventHandler(btnRestore_Click);
            // 
            // groupBox2
            // 
            groupBox2.Controls.Add(button4);
            groupBox2.Controls.Add(txtRestoreLocation);
            groupBox2.Controls.Add(label2);
            groupBox2.Location = new System.Drawing.Point(12, 110);
            groupBox2.Name = "groupBox2";
            groupBox2.Size = new System.Drawing.Size(439, 93);
            groupBox2.TabIndex = 4;
            groupBox2.TabStop = false;
            groupBox2.Text = "Restore";
            // 
            // button4
            // 
            button4.Location = new System.Drawing.Point(391, 51);
            button4.Name = "button4";
            button4.Size = new System.Drawing.Size(38, 24);
            button4.TabIndex = 2;
            button4.Text = "...";
            button4.UseVisualStyleBackColor = true;
            button4.Click += new EventHandler(button4_Click);
            // 
            // txtRestoreLocation
            // 
            txtRestoreLocation.Location = new System.Drawing.Point(9, 51);
            txtRestoreLocation.Name = "txtRestoreLocation";
            txtRestoreLocation.Size = new System.Drawing.Size(376, 24);
            txtRestoreLocation.TabIndex = 1;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(6, 30);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(69, 18);
            label2.TabIndex = 0;
            label2.Text = "Location:";
            // 
            // FrmBackup
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(463, 258);
            Controls.Add(groupBox2);
            Controls.Add(btnRestore);
            Controls.Add(btnBackup);
            Controls.Add(groupBox1);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FrmBackup";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Database Backup & Restore";
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            groupBox2.ResumeLayout(false);
            groupBox2.PerformLayout();
            ResumeLayout(false);
        }
    }
}
