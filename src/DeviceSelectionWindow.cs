/*
 * Offers the named devices from DeviceDatabase in a list and records the ID of the one picked. The
 * constructor fills deviceListBox and _ids side by side, so a row's index is also its index into
 * _ids. okButton_Click, reached by the OK button or a double-click on a row, turns the selected
 * row into an ID before closing, and getSelectedDevice reads it afterwards.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TView
{
    /// <summary>
    /// Picks one stored device by name. OK keeps the device's ID; closing any other way leaves -1.
    /// </summary>
    public class DeviceSelectionWindow : Form
    {
        private System.ComponentModel.IContainer components = null;
        private bool _connected_only;
        /// <summary>
        /// Runs parallel to deviceListBox.Items: _ids[i] is the ID of the device shown in row i, so
        /// both must be added together and in the same order.
        /// </summary>
        private List<int> _ids;
        private int _selected_device_data_id;
        private ListBox deviceListBox;
        private Button okButton;
        private Button cancelButton;

        /// <summary>
        /// title is the window's caption; with connected_only set, only devices that are connected
        /// are offered (the current readings need a live device).
        /// </summary>
        public DeviceSelectionWindow(string title, bool connected_only)
        {
            InitializeComponent();
            Text = title;
            _connected_only = connected_only;
            _selected_device_data_id = -1;
            _ids = new List<int>();
            foreach (DeviceData data in DeviceDatabase.Instance.Devices)
            {
                if (!Offered(data)) continue;
                deviceListBox.Items.Add(data.Name);
                _ids.Add(data.ID);
            }
            // Preselects the first device so OK works at once; with no device offered,
            // SelectedIndex stays -1 and the next line disables OK.
            if (deviceListBox.Items.Count > 0) deviceListBox.SelectedIndex = 0;
            okButton.Enabled = (deviceListBox.SelectedIndex >= 0);
        }

        /// <summary>
        /// The chosen device's ID, or -1 when none was chosen.
        /// </summary>
        public int getSelectedDevice()
        {
            return _selected_device_data_id;
        }

        private bool Offered(DeviceData data)
        {
            // Unnamed devices wait for their name (PlotWindow's naming dialog) and are not offered.
            if (string.IsNullOrEmpty(data.Name)) return false;
            // a device without a link is left out when only connected ones are asked for
            return !_connected_only || DeviceLinkDatabase.Instance.Get(data.ID) != null;
        }

        private void deviceListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // OK stays enabled only while a row is selected.
            okButton.Enabled = (deviceListBox.SelectedIndex >= 0);
        }

        private void deviceListBox_DoubleClick(object sender, EventArgs e)
        {
            // A double-click acts as OK, but only on a row; on an empty list it does nothing.
            if (deviceListBox.SelectedIndex >= 0) okButton_Click(sender, e);
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // With no row selected the stored ID stays -1, and the window closes either way.
            if (deviceListBox.SelectedIndex >= 0) _selected_device_data_id = _ids[deviceListBox.SelectedIndex];
            Close();
        }

        private void cancelButton_Click(object sender, EventArgs e)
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
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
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
            this.deviceListBox.SelectedIndexChanged += new System.EventHandler(this.deviceListBox_SelectedIndexChanged);
            this.deviceListBox.DoubleClick += new System.EventHandler(this.deviceListBox_DoubleClick);
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(64, 192);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 1;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Location = new System.Drawing.Point(185, 192);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = "CANCEL";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // DeviceSelectionWindow
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.LightBlue;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(324, 230);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.deviceListBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DeviceSelectionWindow";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.ResumeLayout(false);

        }
    }
}
