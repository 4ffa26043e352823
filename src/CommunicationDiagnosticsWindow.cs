/*
 * Lists each stored device that has a name when the window loads, keeping a parallel list of their
 * IDs so that a list position maps back to a device. Opening, by button or double-click, looks the
 * selected ID up again and sets DebugFormVisible on that device.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TView
{
    /// <summary>
    /// Opens the communication log of a stored device (DeviceData.DebugFormVisible). The devices
    /// are listed when the window is shown.
    /// </summary>
    public class CommunicationDiagnosticsWindow : Form
    {
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// _ids[i] is the ID of list item i; the two are cleared and refilled together so their
        /// positions stay aligned.
        /// </summary>
        private List<int> _ids;
        private ListBox deviceListBox;
        private Button openButton;
        private Button closeButton;

        public CommunicationDiagnosticsWindow()
        {
            InitializeComponent();
            _ids = new List<int>();
        }

        private void CommunicationDiagnosticsWindow_Load(object sender, EventArgs e)
        {
            deviceListBox.Items.Clear();
            _ids.Clear();
            foreach (DeviceData data in DeviceDatabase.Instance.Devices)
            {
                // Unnamed devices are left out of both lists, so the positions still match.
                if (data.Name == null) continue;
                deviceListBox.Items.Add(data.Name);
                _ids.Add(data.ID);
            }
            if (deviceListBox.Items.Count > 0) deviceListBox.SelectedIndex = 0;
            // With no devices there is no selection and the open button stays disabled; the
            // handler checks the selection itself because a double-click also reaches it.
            openButton.Enabled = (deviceListBox.SelectedIndex >= 0);
        }

        private void openButton_Click(object sender, EventArgs e)
        {
            if (deviceListBox.SelectedIndex < 0) return;
            // The device may have been removed since the list was built, so the lookup can return
            // null.
            DeviceData data = DeviceDatabase.Instance.Get(_ids[deviceListBox.SelectedIndex]);
            if (data != null) data.DebugFormVisible = true;
        }

        private void closeButton_Click(object sender, EventArgs e)
        {
            Close();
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
            this.deviceListBox = new System.Windows.Forms.ListBox();
            this.openButton = new System.Windows.Forms.Button();
            this.closeButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // deviceListBox
            // 
            this.deviceListBox.BackColor = System.Drawing.SystemColors.Window;
            this.deviceListBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.deviceListBox.IntegralHeight = false;
            this.deviceListBox.Location = new System.Drawing.Point(16, 16);
            this.deviceListBox.Name = "deviceListBox";
            this.deviceListBox.Size = new System.Drawing.Size(292, 160);
            this.deviceListBox.TabIndex = 0;
            this.deviceListBox.DoubleClick += new System.EventHandler(this.openButton_Click);
            // 
            // openButton
            // 
            this.openButton.Location = new System.Drawing.Point(64, 192);
            this.openButton.Name = "openButton";
            this.openButton.Size = new System.Drawing.Size(75, 23);
            this.openButton.TabIndex = 1;
            this.openButton.Text = "OPEN LOG";
            this.openButton.UseVisualStyleBackColor = true;
            this.openButton.Click += new System.EventHandler(this.openButton_Click);
            // 
            // closeButton
            // 
            this.closeButton.Location = new System.Drawing.Point(185, 192);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new System.Drawing.Size(75, 23);
            this.closeButton.TabIndex = 2;
            this.closeButton.Text = "CLOSE";
            this.closeButton.UseVisualStyleBackColor = true;
            this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
            // 
            // CommunicationDiagnosticsWindow
            // 
            this.AcceptButton = this.openButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.LightBlue;
            this.CancelButton = this.closeButton;
            this.ClientSize = new System.Drawing.Size(324, 230);
            this.Controls.Add(this.closeButton);
            this.Controls.Add(this.openButton);
            this.Controls.Add(this.deviceListBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CommunicationDiagnosticsWindow";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Communication Diagnostics";
            this.Load += new System.EventHandler(this.CommunicationDiagnosticsWindow_Load);
            this.ResumeLayout(false);

        }
    }
}
