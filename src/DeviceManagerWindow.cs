/*
 * Shows one stored device's type, serial number, address and firmware, and lets the user edit its
 * location name, alert email and, on newer firmware, the names of its connected sensors.
 * Construction waits for the shared comm lock, builds a port, stream and device link from the
 * device's stored connection and address, reads sensor info when firmware allows, and releases the
 * lock. OK takes the lock again to send changed sensor names to the device, then copies the edits
 * into the DeviceData and clears the cancel flag, which the caller reads through wasCancelled.
 * While open, the window closes itself when the database reports its device removed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;

namespace TView
{
    public class DeviceManagerWindow : Form
    {
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Starts true and only a completed OK sets it false, so every other way of closing reports
        /// a cancel.
        /// </summary>
        internal bool _is_cancel;
        private DeviceData _device_data;
        private Label[] sensorStaticLabel;
        private TextBox[] sensorNameTextBox;
        /// <summary>
        /// Stays null for a port whose name was not read from the device; OK treats null as "leave
        /// this port alone", both on the device and in the DeviceData.
        /// </summary>
        private string[] oldSensorName;
        private string[] deviceSensorName;
        private string[] serialNumber;
        private string oldAlertEmail;

        private DevicePort port;
        private TViewStream stream;
        private DeviceCom deviceCom;

        private Label locationLabel;
        private TextBox deviceNameTextBox;
        private Button okButton;
        private Label deviceTypeStaticLabel;
        private Label deviceTypeLabel;
        private Label serialNumberStaticLabel;
        private Label serialNumberLabel;
        private Label lastDevicePortLabel;
        private Label lastDevicePortStaticLabel;
        private Label deviceInfoLabel;
        private Label deviceInfoStaticLabel;
        private TextBox port1SensorName;
        private Label port0Label;
        private TextBox port2SensorName;
        private Label port1Label;
        private TextBox port3SensorName;
        private Label port2Label;
        private TextBox port4SensorName;
        private Label port3Label;
        private Label sensorNameHeader;
        private Button cancelButton;
        private TextBox alertEmail;
        private Label alertEmailLabel;

        private void CommonInit()
        {
            InitializeComponent();

            _is_cancel = true;
            _device_data = null;
            Text = "Device Manager";
            sensorStaticLabel = new Label[4];
            sensorStaticLabel[0] = port0Label;
            sensorStaticLabel[1] = port1Label;
            sensorStaticLabel[2] = port2Label;
            sensorStaticLabel[3] = port3Label;

            sensorNameTextBox = new TextBox[4];
            sensorNameTextBox[0] = port1SensorName;
            sensorNameTextBox[1] = port2SensorName;
            sensorNameTextBox[2] = port3SensorName;
            sensorNameTextBox[3] = port4SensorName;

            deviceSensorName = new string[4];
            oldSensorName = new string[4];

            // Every sensor row starts hidden and disabled; the constructor shows only the rows the
            // device reports as connected.
            for (int i = 0; i < 4; i++)
            {
                sensorStaticLabel[i].Visible = false;
                sensorNameTextBox[i].Enabled = false;
                sensorNameTextBox[i].Visible = false;
            }
            // Removed again in Dispose, so a disposed window is not kept alive or called by the
            // database.
            DeviceDatabase.Instance.DeviceRemoved += new DeviceDatabase.DeviceRemovedEventHandler(DeviceRemoved);
        }

        private delegate void DeviceRemovedDelegate(DeviceDatabase sender, int device_data_id);

        private void DeviceRemoved(DeviceDatabase sender, int device_data_id)
        {
            // The database may raise the event off the UI thread; Invoke reruns this method on the
            // UI thread and waits for it.
            if (this.InvokeRequired)
            {
                DeviceRemovedDelegate d = new DeviceRemovedDelegate(DeviceRemoved);
                this.Invoke(d, new object[] { sender, device_data_id });
            }
            else
            {
                // Only a removal of this window's own device closes it.
                if (device_data_id == _device_data.ID)
                    Close();
            }
        }

        public DeviceManagerWindow()
        {
            CommonInit();
        }

        public DeviceManagerWindow(DeviceData device_data)
        {
            // Lock returns false while another user holds it; this polls once a second and blocks
            // the calling thread until it succeeds.
            while (!TViewCommLock.Instance.Lock())
            {
                System.Threading.Thread.Sleep(1000);
            }

            CommonInit();

            _device_data = device_data;
            // The try/finally has not been entered yet, so the lock is released by hand before
            // throwing.
            if (_device_data == null)
            {
                TViewCommLock.Instance.Release();
                throw new System.Exception();
            }

            // The finally releases the lock whether the device reads succeed or throw.
            try
            {
                port = DevicePortFactory.GetDevicePort(device_data.DevicePort.Connection, device_data.DevicePort.Address);
                stream = TViewStreamFactory.GetTViewStream(port);
                deviceCom = DeviceComFactory.GetDeviceCom(stream);

                DeviceInfo info = deviceCom.DeviceInfo;
                serialNumberLabel.Text = _device_data.SerialNumber;
                deviceTypeLabel.Text = _device_data.Type.ToString();
                lastDevicePortLabel.Text = _device_data.DevicePort.Address;
                deviceInfoLabel.Text = device_data.FirmwareVersion;
                alertEmail.Text = device_data.AlertEmailAddress;
                oldAlertEmail = device_data.AlertEmailAddress;

                deviceNameTextBox.Text = _device_data.Name;
                if (!isNewFirmware(_device_data.FirmwareVersion))
                {
                    sensorNameHeader.Text = "Sensor naming not available with installed firmware.";
                }
                else
                {
                    sensorNameHeader.Text = "Sensor Names: ";
                    serialNumber = new string[4];
                    DeviceSensorInfoList sensorInfoList = deviceCom.DownloadSensorInfo();
                    // Index i maps to the port labelled i + 1; a port that is not connected keeps
                    // a null old name and a hidden box.
                    for (int i = 0; i < 4; i++)
                    {
                        sensorStaticLabel[i].Visible = sensorInfoList[i].IsSensorConnected;
                        sensorNameTextBox[i].Enabled = sensorInfoList[i].IsSensorConnected;
                        sensorNameTextBox[i].Visible = sensorInfoList[i].IsSensorConnected;
                        if (sensorInfoList[i].IsSensorConnected)
                        {
                            oldSensorName[i] = sensorInfoList[i].SensorName;
                            sensorNameTextBox[i].Text = sensorInfoList[i].SensorName;
                            serialNumber[i] = sensorInfoList[i].SerialNumber;
                        }
                    }
                }
            }
            finally
            {
                TViewCommLock.Instance.Release();
            }
        }

        /// <summary>
        /// Splits on '.' and compares the first and third fields: "6.0" is new from the major
        /// alone, "5.0.12" is new because build 12 &gt;= 12, "5.3.11" is old, and a non-numeric
        /// major gives false.
        /// </summary>
        public bool isNewFirmware(string firmwareVersion)
        {
            bool isNew = false;
            int major;
            int build;
            string[] version = firmwareVersion.Split('.');
            if (int.TryParse(version[0], out major)) {
                if (major > 5)
                {
                    isNew = true;
                }
                else if (major == 5)
                {
                    if (int.TryParse(version[2], out build))
                    {
                        if (build >= 12)
                        {
                            isNew = true;
                        }
                    }
                }
            }
            return isNew;
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // The device writes take the shared comm lock, as the constructor's reads do.
            while (!TViewCommLock.Instance.Lock())
            {
                System.Threading.Thread.Sleep(1000);
            }
            try
            {
                // The loop count comes from the device, while ports with no name read from it are
                // skipped.
                for (int i = 0; i < deviceCom.DeviceInfo.NumPorts; i++)
                {
                    // check if we didn't query sensor names from device.
                    if (oldSensorName[i] == null)
                        continue;

                    // Only names the user changed are sent; the port is passed as a character, so
                    // i = 2 sends '3'.
                    if (oldSensorName[i].Equals(sensorNameTextBox[i].Text) == false)
                    {
                        // update the sensor names on the device.
                        deviceCom.UpdateSensorInfo((i + 1).ToString().ToCharArray()[0], sensorNameTextBox[i].Text);
                    }
                }
            }
            finally
            {
                TViewCommLock.Instance.Release();
            }
            // The DeviceData is changed only after every device write has returned; if a write
            // throws, the finally frees the lock and the exception leaves with no field changed
            // and the window still open.
            _device_data.Name = deviceNameTextBox.Text;
            _device_data.AlertEmailAddress = alertEmail.Text;
            // A port whose name was not read from the device keeps its stored name.
            if (oldSensorName[0] != null) _device_data.Port1SensorName = sensorNameTextBox[0].Text;
            if (oldSensorName[1] != null) _device_data.Port2SensorName = sensorNameTextBox[1].Text;
            if (oldSensorName[2] != null) _device_data.Port3SensorName = sensorNameTextBox[2].Text;
            if (oldSensorName[3] != null) _device_data.Port4SensorName = sensorNameTextBox[3].Text;
            // Cleared just before closing so the caller sees the edits as accepted.
            _is_cancel = false;
            Close();
        }

        /// <summary>
        /// True unless OK ran to completion.
        /// </summary>
        public bool wasCancelled()
        {
            return _is_cancel;
        }

        /// <summary>
        /// Leaves _is_cancel true, so the caller discards nothing it needs to undo.
        /// </summary>
        private void cancelButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        protected override void Dispose( bool disposing )
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // A closed editor no longer answers the database's removals.
            if (disposing) DeviceDatabase.Instance.DeviceRemoved -= DeviceRemoved;
            base.Dispose(disposing);
        }
        /// <summary>
        /// Lays out the form; ControlBox is false, so the OK and Cancel buttons are the only
        /// on-form ways to close it, and TopMost keeps it above other windows.
        /// </summary>
        private void InitializeComponent()
        {
            this.locationLabel = new System.Windows.Forms.Label();
            this.deviceNameTextBox = new System.Windows.Forms.TextBox();
            this.okButton = new System.Windows.Forms.Button();
            this.deviceTypeStaticLabel = new System.Windows.Forms.Label();
            this.deviceTypeLabel = new System.Windows.Forms.Label();
            this.serialNumberStaticLabel = new System.Windows.Forms.Label();
            this.serialNumberLabel = new System.Windows.Forms.Label();
            this.lastDevicePortLabel = new System.Windows.Forms.Label();
            this.lastDevicePortStaticLabel = new System.Windows.Forms.Label();
            this.deviceInfoLabel = new System.Windows.Forms.Label();
            this.deviceInfoStaticLabel = new System.Windows.Forms.Label();
            this.port1SensorName = new System.Windows.Forms.TextBox();
            this.port0Label = new System.Windows.Forms.Label();
            this.port2SensorName = new System.Windows.Forms.TextBox();
            this.port1Label = new System.Windows.Forms.Label();
            this.port3SensorName = new System.Windows.Forms.TextBox();
            this.port2Label = new System.Windows.Forms.Label();
            this.port4SensorName = new System.Windows.Forms.TextBox();
            this.port3Label = new System.Windows.Forms.Label();
            this.sensorNameHeader = new System.Windows.Forms.Label();
            this.cancelButton = new System.Windows.Forms.Button();
            this.alertEmail = new System.Windows.Forms.TextBox();
            this.alertEmailLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // locationLabel
            // 
            this.locationLabel.AutoSize = true;
            this.locationLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.locationLabel.Location = new System.Drawing.Point(51, 161);
            this.locationLabel.Name = "locationLabel";
            this.locationLabel.Size = new System.Drawing.Size(74, 20);
            this.locationLabel.TabIndex = 0;
            this.locationLabel.Text = "Location:";
            // 
            // deviceNameTextBox
            // 
            this.deviceNameTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.deviceNameTextBox.Location = new System.Drawing.Point(135, 158);
            this.deviceNameTextBox.Name = "deviceNameTextBox";
            this.deviceNameTextBox.Size = new System.Drawing.Size(339, 26);
            this.deviceNameTextBox.TabIndex = 0;
            // 
            // okButton
            // 
            this.okButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.okButton.Location = new System.Drawing.Point(94, 409);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(90, 27);
            this.okButton.TabIndex = 18;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // deviceTypeStaticLabel
            // 
            this.deviceTypeStaticLabel.AutoSize = true;
            this.deviceTypeStaticLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.deviceTypeStaticLabel.Location = new System.Drawing.Point(26, 21);
            this.deviceTypeStaticLabel.Name = "deviceTypeStaticLabel";
            this.deviceTypeStaticLabel.Size = new System.Drawing.Size(99, 20);
            this.deviceTypeStaticLabel.TabIndex = 20;
            this.deviceTypeStaticLabel.Text = "Device Type:";
            // 
            // deviceTypeLabel
            // 
            this.deviceTypeLabel.AutoSize = true;
            this.deviceTypeLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.deviceTypeLabel.Location = new System.Drawing.Point(131, 21);
            this.deviceTypeLabel.Name = "deviceTypeLabel";
            this.deviceTypeLabel.Size = new System.Drawing.Size(76, 20);
            this.deviceTypeLabel.TabIndex = 21;
            this.deviceTypeLabel.Text = "Unknown";
            // 
            // serialNumberStaticLabel
            // 
            this.serialNumberStaticLabel.AutoSize = true;
            this.serialNumberStaticLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.serialNumberStaticLabel.Location = new System.Drawing.Point(12, 54);
            this.serialNumberStaticLabel.Name = "serialNumberStaticLabel";
            this.serialNumberStaticLabel.Size = new System.Drawing.Size(113, 20);
            this.serialNumberStaticLabel.TabIndex = 22;
            this.serialNumberStaticLabel.Text = "Serial Number:";
            // 
            // serialNumberLabel
            // 
            this.serialNumberLabel.AutoSize = true;
            this.serialNumberLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.serialNumberLabel.Location = new System.Drawing.Point(131, 54);
            this.serialNumberLabel.Name = "serialNumberLabel";
            this.serialNumberLabel.Size = new System.Drawing.Size(76, 20);
            this.serialNumberLabel.TabIndex = 23;
            this.serialNumberLabel.Text = "Unknown";
            // 
            // lastDevicePortLabel
            // 
            this.lastDevicePortLabel.AutoSize = true;
            this.lastDevicePortLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lastDevicePortLabel.Location = new System.Drawing.Point(131, 87);
            this.lastDevicePortLabel.Name = "lastDevicePortLabel";
            this.lastDevicePortLabel.Size = new System.Drawing.Size(76, 20);
            this.lastDevicePortLabel.TabIndex = 25;
            this.lastDevicePortLabel.Text = "Unknown";
            // 
            // lastDevicePortStaticLabel
            // 
            this.lastDevicePortStaticLabel.AutoSize = true;
            this.lastDevicePortStaticLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lastDevicePortStaticLabel.Location = new System.Drawing.Point(51, 87);
            this.lastDevicePortStaticLabel.Name = "lastDevicePortStaticLabel";
            this.lastDevicePortStaticLabel.Size = new System.Drawing.Size(72, 20);
            this.lastDevicePortStaticLabel.TabIndex = 24;
            this.lastDevicePortStaticLabel.Text = "Address:";
            // 
            // deviceInfoLabel
            // 
            this.deviceInfoLabel.AutoSize = true;
            this.deviceInfoLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.deviceInfoLabel.Location = new System.Drawing.Point(131, 120);
            this.deviceInfoLabel.Name = "deviceInfoLabel";
            this.deviceInfoLabel.Size = new System.Drawing.Size(76, 20);
            this.deviceInfoLabel.TabIndex = 27;
            this.deviceInfoLabel.Text = "Unknown";
            // 
            // deviceInfoStaticLabel
            // 
            this.deviceInfoStaticLabel.AutoSize = true;
            this.deviceInfoStaticLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.deviceInfoStaticLabel.Location = new System.Drawing.Point(32, 120);
            this.deviceInfoStaticLabel.Name = "deviceInfoStaticLabel";
            this.deviceInfoStaticLabel.Size = new System.Drawing.Size(93, 20);
            this.deviceInfoStaticLabel.TabIndex = 26;
            this.deviceInfoStaticLabel.Text = "Device Info:";
            // 
            // port1SensorName
            // 
            this.port1SensorName.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.port1SensorName.Location = new System.Drawing.Point(115, 273);
            this.port1SensorName.Name = "port1SensorName";
            this.port1SensorName.Size = new System.Drawing.Size(339, 26);
            this.port1SensorName.TabIndex = 29;
            // 
            // port0Label
            // 
            this.port0Label.AutoSize = true;
            this.port0Label.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.port0Label.Location = new System.Drawing.Point(31, 276);
            this.port0Label.Name = "port0Label";
            this.port0Label.Size = new System.Drawing.Size(55, 20);
            this.port0Label.TabIndex = 28;
            this.port0Label.Text = "Port 1:";
            // 
            // port2SensorName
            // 
            this.port2SensorName.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.port2SensorName.Location = new System.Drawing.Point(115, 305);
            this.port2SensorName.Name = "port2SensorName";
            this.port2SensorName.Size = new System.Drawing.Size(339, 26);
            this.port2SensorName.TabIndex = 31;
            // 
            // port1Label
            // 
            this.port1Label.AutoSize = true;
            this.port1Label.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.port1Label.Location = new System.Drawing.Point(31, 308);
            this.port1Label.Name = "port1Label";
            this.port1Label.Size = new System.Drawing.Size(55, 20);
            this.port1Label.TabIndex = 30;
            this.port1Label.Text = "Port 2:";
            // 
            // port3SensorName
            // 
            this.port3SensorName.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.port3SensorName.Location = new System.Drawing.Point(115, 337);
            this.port3SensorName.Name = "port3SensorName";
            this.port3SensorName.Size = new System.Drawing.Size(339, 26);
            this.port3SensorName.TabIndex = 33;
            // 
            // port2Label
            // 
            this.port2Label.AutoSize = true;
            this.port2Label.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.port2Label.Location = new System.Drawing.Point(31, 340);
            this.port2Label.Name = "port2Label";
            this.port2Label.Size = new System.Drawing.Size(55, 20);
            this.port2Label.TabIndex = 32;
            this.port2Label.Text = "Port 3:";
            // 
            // port4SensorName
            // 
            this.port4SensorName.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.port4SensorName.Location = new System.Drawing.Point(115, 369);
            this.port4SensorName.Name = "port4SensorName";
            this.port4SensorName.Size = new System.Drawing.Size(339, 26);
            this.port4SensorName.TabIndex = 35;
            // 
            // port3Label
            // 
            this.port3Label.AutoSize = true;
            this.port3Label.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.port3Label.Location = new System.Drawing.Point(31, 372);
            this.port3Label.Name = "port3Label";
            this.port3Label.Size = new System.Drawing.Size(55, 20);
            this.port3Label.TabIndex = 34;
            this.port3Label.Text = "Port 4:";
            // 
            // sensorNameHeader
            // 
            this.sensorNameHeader.AutoSize = true;
            this.sensorNameHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.sensorNameHeader.Location = new System.Drawing.Point(32, 236);
            this.sensorNameHeader.Name = "sensorNameHeader";
            this.sensorNameHeader.Size = new System.Drawing.Size(345, 20);
            this.sensorNameHeader.TabIndex = 36;
            this.sensorNameHeader.Text = "Firmware Version does not allow sensor naming";
            // 
            // cancelButton
            // 
            this.cancelButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cancelButton.Location = new System.Drawing.Point(302, 409);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(90, 27);
            this.cancelButton.TabIndex = 37;
            this.cancelButton.Text = "CANCEL";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // alertEmail
            // 
            this.alertEmail.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.alertEmail.Location = new System.Drawing.Point(135, 198);
            this.alertEmail.Name = "alertEmail";
            this.alertEmail.Size = new System.Drawing.Size(339, 26);
            this.alertEmail.TabIndex = 38;
            // 
            // alertEmailLabel
            // 
            this.alertEmailLabel.AutoSize = true;
            this.alertEmailLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.alertEmailLabel.Location = new System.Drawing.Point(36, 201);
            this.alertEmailLabel.Name = "alertEmailLabel";
            this.alertEmailLabel.Size = new System.Drawing.Size(89, 20);
            this.alertEmailLabel.TabIndex = 39;
            this.alertEmailLabel.Text = "Alert Email:";
            // 
            // DeviceManagerWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.LightBlue;
            this.ClientSize = new System.Drawing.Size(486, 467);
            this.ControlBox = false;
            this.Controls.Add(this.alertEmail);
            this.Controls.Add(this.alertEmailLabel);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.sensorNameHeader);
            this.Controls.Add(this.port4SensorName);
            this.Controls.Add(this.port3Label);
            this.Controls.Add(this.port3SensorName);
            this.Controls.Add(this.port2Label);
            this.Controls.Add(this.port2SensorName);
            this.Controls.Add(this.port1Label);
            this.Controls.Add(this.port1SensorName);
            this.Controls.Add(this.port0Label);
            this.Controls.Add(this.deviceInfoLabel);
            this.Controls.Add(this.deviceInfoStaticLabel);
            this.Controls.Add(this.lastDevicePortLabel);
            this.Controls.Add(this.lastDevicePortStaticLabel);
            this.Controls.Add(this.serialNumberLabel);
            this.Controls.Add(this.serialNumberStaticLabel);
            this.Controls.Add(this.deviceTypeLabel);
            this.Controls.Add(this.deviceTypeStaticLabel);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.deviceNameTextBox);
            this.Controls.Add(this.locationLabel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DeviceManagerWindow";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "Device Manager";
            this.TopMost = true;
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
