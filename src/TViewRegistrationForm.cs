/*
 * Runs a Windows Forms dialog that connects to a TView device over IP, shows what the device
 * reports, and registers it. The user enters a location, an alert email and sensor names, then
 * presses OK. Pressing CONNECT calls IPErrors, which checks the address and fills the shared
 * fields port, stream and deviceCom. LoadDeviceInformation then reads the device through deviceCom
 * and records the sensor names it shows in oldSensorName. On OK, okButton_Click reuses those
 * fields to send edited sensor names back to the device, add the device to DeviceDatabase and add
 * its port to the scan ranges. Every exchange with the device happens while holding TViewCommLock,
 * which is polled once per second until it is acquired.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace TView
{
    /// <summary>
    /// Used in the process of registering a Tview
    /// </summary>
    public class TViewRegistrationForm : Form
    {
        /// <summary>
        /// device list
        /// </summary>
        private List<USBDeviceInfo> deviceList;
        /// <summary>
        /// info used to identify a device port
        /// </summary>
        private DevicePort port;
        /// <summary>
        /// stream to send/receive Tview data
        /// </summary>
        private TViewStream stream;
        /// <summary>
        /// abstract interface to an object that operates on device configuration info
        /// </summary>
        private DeviceCom deviceCom;

        /// <summary>
        /// sensor descriptor labels
        /// </summary>
        private Label[] sensorStaticLabel;
        /// <summary>
        /// sensor name text boxes, for device configuration
        /// </summary>
        private TextBox[] sensorNameTextBox;
        /// <summary>
        /// old sensor descriptor names
        /// </summary>
        private string[] oldSensorName;

        /// <summary>
        /// radio button
        /// </summary>
        private RadioButton ipRadioButton;
        /// <summary>
        /// text box
        /// </summary>
        private TextBox ipAddressTextBox;
        /// <summary>
        /// button
        /// </summary>
        private Button okButton;
        /// <summary>
        /// text box
        /// </summary>
        private TextBox ipPortTextBox;
        /// <summary>
        /// label
        /// </summary>
        private Label label4;
        /// <summary>
        /// label
        /// </summary>
        private Label sensorNameHeadingLabel;
        /// <summary>
        /// text box
        /// </summary>
        private TextBox port4SensorName;
        /// <summary>
        /// label
        /// </summary>
        private Label port4StaticLabel;
        /// <summary>
        /// text box
        /// </summary>
        private TextBox port3SensorName;
        /// <summary>
        /// label
        /// </summary>
        private Label port3StaticLabel;
        /// <summary>
        /// text box
        /// </summary>
        private TextBox port2SensorName;
        /// <summary>
        /// label
        /// </summary>
        private Label port2StaticLabel;
        /// <summary>
        /// text box
        /// </summary>
        private TextBox port1SensorName;
        /// <summary>
        /// label
        /// </summary>
        private Label port1StaticLabel;
        /// <summary>
        /// label
        /// </summary>
        private Label deviceInfoLabel;
        /// <summary>
        /// label
        /// </summary>
        private Label deviceInfoStaticLabel;
        /// <summary>
        /// label
        /// </summary>
        private Label addressLabel;
        /// <summary>
        /// label
        /// </summary>
        private Label addressStaticLabel;
        /// <summary>
        /// label
        /// </summary>
        private Label serialNumberLabel;
        /// <summary>
        /// label
        /// </summary>
        private Label serialNumberStaticLabel;
        /// <summary>
        /// label
        /// </summary>
        private Label deviceTypeLabel;
        /// <summary>
        /// label
        /// </summary>
        private Label deviceTypeStaticLabel;
        /// <summary>
        /// text box
        /// </summary>
        private TextBox deviceName;
        /// <summary>
        /// label
        /// </summary>
        private Label deviceNameStaticLabel;
        /// <summary>
        /// panel
        /// </summary>
        private Panel panel1;
        /// <summary>
        /// button
        /// </summary>
        private Button connectButton;
        /// <summary>
        /// button
        /// </summary>
        private Button resetButton;
        /// <summary>
        /// button
        /// </summary>
        private Button cancelButton;
        /// <summary>
        /// text box
        /// </summary>
        private TextBox alertEmail;
        /// <summary>
        /// label
        /// </summary>
        private Label alertEmailLabel;

        /// <summary>
        /// standard component container
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region TViewRegistrationForm

        /// <summary>
        /// The registration form for a Tview device.
        /// </summary>
        public TViewRegistrationForm()
        {
            // The designer fields are null until InitializeComponent creates the controls, so it
            // must run before the arrays below copy them.
            InitializeComponent();
            // Index 0 to 3 stands for ports 1 to 4, so the loops in setVisibilitySensorInfo,
            // LoadDeviceInformation and okButton_Click can reach a port's label and text box by
            // the same index.
            sensorStaticLabel = new Label[4];
            sensorStaticLabel[0] = port1StaticLabel;
            sensorStaticLabel[1] = port2StaticLabel;
            sensorStaticLabel[2] = port3StaticLabel;
            sensorStaticLabel[3] = port4StaticLabel;
            sensorNameTextBox = new TextBox[4];
            sensorNameTextBox[0] = port1SensorName;
            sensorNameTextBox[1] = port2SensorName;
            sensorNameTextBox[2] = port3SensorName;
            sensorNameTextBox[3] = port4SensorName;
            // Leaves the form in its connect state: only the connection panel is usable and the
            // device and sensor sections are hidden.
            ResetRegistrationForm();
        }

        /// <summary>
        /// Prepares the registration form to be shown.
        /// </summary>
        private void ResetRegistrationForm()
        {
            // The port box defaults to 80 and the address box is emptied. IPErrors later reads
            // both as text.
            ipPortTextBox.Text = "80";
            ipAddressTextBox.Text = "";
            // Unlocks the address, port and CONNECT controls so a new connection can be made.
            // After a successful connect, LoadDeviceInformation locks them again.
            enableConnectPanel(true);
            setVisibilityDeviceInfo(false);
            sensorNameHeadingLabel.Text = "Enter physical address of device and press CONNECT";
            setVisibilitySensorInfo(false);
        }

        /// <summary>
        /// Sets the visibility of the device info section of the regitration form.
        /// </summary>
        /// <param name="enabled"></param>
        private void setVisibilityDeviceInfo(bool enabled)
        {
            // Shows or hides the device type, serial number, address, firmware, location and alert
            // email rows together. With false, the user cannot type a location, so
            // LocationTextChanged cannot re-enable OK.
            deviceTypeStaticLabel.Visible = enabled;
            deviceTypeLabel.Visible = enabled;
            serialNumberStaticLabel.Visible = enabled;
            serialNumberLabel.Visible = enabled;
            addressStaticLabel.Visible = enabled;
            addressLabel.Visible = enabled;
            deviceInfoStaticLabel.Visible = enabled;
            deviceInfoLabel.Visible = enabled;
            deviceNameStaticLabel.Visible = enabled;
            deviceName.Visible = enabled;
            alertEmailLabel.Visible = enabled;
            alertEmail.Visible = enabled;
            // RESET and OK are usable only while device information is shown, OK only with a
            // location as LocationTextChanged has it.
            resetButton.Enabled = enabled;
            okButton.Enabled = enabled && deviceName.Text != "";
        }

        /// <summary>
        /// Sets the visibility of the sensor name section of the registration form.
        /// </summary>
        /// <param name="enabled"></param>
        private void setVisibilitySensorInfo(bool enabled)
        {
            // Applies the same state to all four ports. LoadDeviceInformation instead turns on
            // only the ports the device reports as connected.
            for (int x = 0; x < 4; x++)
            {
                sensorStaticLabel[x].Visible = enabled;
                sensorNameTextBox[x].Visible = enabled;
                sensorNameTextBox[x].Enabled = enabled;
            }
        }

        /// <summary>
        /// Controls enabling of controls on the connection panel.
        /// </summary>
        /// <param name="enabled">true == enabled; false == disabled</param>
        private void enableConnectPanel(bool enabled)
        {
            // Passing false stops a second connection from being made while a device's information
            // is on screen. RESET is the way back.
            ipRadioButton.Enabled = enabled;
            ipAddressTextBox.Enabled = enabled;
            ipPortTextBox.Enabled = enabled;
            connectButton.Enabled = enabled;
        }

        /// <summary>
        /// Handles a change of the IP radio button; no action is taken.
        /// </summary>
        /// <param name="sender">parameter not used</param>
        /// <param name="e">parameter not used</param>
        private void ipRadioButton_CheckedChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Handles a change of the USB radio button; no action is taken.
        /// </summary>
        /// <param name="sender">parameter not used</param>
        /// <param name="e">parameter not used</param>
        private void usbRadioButton_CheckedChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Performs registration.
        /// </summary>
        /// <param name="sender">parameter not used</param>
        /// <param name="e">parameter not used</param>
        private void okButton_Click(object sender, EventArgs e)
        {
            // save sensor names to device if changed
            deviceCom.DeviceInfo.AlertEmailAddress = alertEmail.Text;
            int i;
            // Sends a name to the device only for ports whose name was read at connect time and
            // has since been edited. Ports with a null entry are skipped. The writes take the
            // shared comm lock, as the reads at connect time do.
            while (!TViewCommLock.Instance.Lock())
                Thread.Sleep(1000);
            try
            {
                // The loop bound is the port count reported by the device, not the fixed length of
                // the arrays.
                for (i = 0; i < deviceCom.DeviceInfo.NumPorts; i++)
                {
                    if (oldSensorName[i] == null)
                        continue;
                    else if (!oldSensorName[i].Equals(sensorNameTextBox[i].Text))
                    {
                        // Turns the zero-based index into the port's digit character. For example,
                        // i = 2 gives "3" and then '3'.
                        char[] portDigits = (i+1).ToString().ToCharArray();
                        deviceCom.UpdateSensorInfo(portDigits[0], sensorNameTextBox[i].Text);
                    }
                }
            }
            finally
            {
                TViewCommLock.Instance.Release();
            }

            // register device with database
            DeviceData data = DeviceDatabase.Instance.Add(deviceCom.DeviceInfo, port);
            // Add signals an already registered serial number with a negative ID. In that case no
            // names or scan range are stored and the form just closes. The sensor name writes
            // above have already reached the device by this point.
            if (data.ID < 0) // already registered
            {
                string msg = "TV2 with same serial number already registered.\n" +
                    "Must remove previous registration first.";
                string cap = "Duplicate TV2";
                MessageBoxButtons b = MessageBoxButtons.OK;
                DialogResult res = MessageBox.Show(msg, cap, b);
                Close();
            }
            else
            {
                // Copies all four text boxes, including boxes that stayed hidden because their
                // port had no sensor.
                data.Name = deviceName.Text;
                data.Port1SensorName = sensorNameTextBox[0].Text;
                data.Port2SensorName = sensorNameTextBox[1].Text;
                data.Port3SensorName = sensorNameTextBox[2].Text;
                data.Port4SensorName = sensorNameTextBox[3].Text;

                // Records the device's port so later scans look at it. An IP range is built from
                // the port and the port box text. A serial range runs from the port to itself,
                // which covers that single port.
                if (port.Connection == DevicePort.ConnectionType.IP)
                {
                    DevicePortRangesToScanDatabase.Instance.Add(new DeviceIPPortRange(
                        (DeviceIPPort)port, ipPortTextBox.Text));
                }
                else if (port.Connection == DevicePort.ConnectionType.Serial)
                {
                    DevicePortRangesToScanDatabase.Instance.Add(new DeviceSerialPortRange(
                        (DeviceSerialPort)port, (DeviceSerialPort)port));
                }
                Close();
            }
        }

        /// <summary>
        /// Called when registration form is loaded.
        /// </summary>
        /// <param name="sender">parameter not used</param>
        /// <param name="e">parameter not used</param>
        private void TViewRegistrationForm_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Connects to the device.
        /// </summary>
        /// <param name="sender">parameter not used</param>
        /// <param name="e">parameter not used</param>
        private void connectButton_Click(object sender, EventArgs e)
        {
            // IPErrors reports failure as true. Returning early leaves the connect panel enabled
            // so the user can correct the input and retry.
            if (IPErrors())
                return;
            LoadDeviceInformation();
        }

        /// <summary>
        /// Attempts to connect to a TView device using an IP address.
        /// </summary>
        /// <returns>true if errors were encountered, otherwise false</returns>
        private bool IPErrors()
        {
            string ipStr = ipAddressTextBox.Text;
            // The port text is not checked here. It is passed as typed to DeviceIPPort and later
            // to the scan range.
            string ipPortStr = ipPortTextBox.Text;
            string[] octets = ipStr.Split('.');
            if (octets.Count() != 4)
            {
                MessageBox.Show("IP Address format is incorrect. Should be in xxx.xxx.xxx.xxx format.",
                    "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return true;
            }
            foreach (string o in octets)
            {
                int n;
                // Int32.TryParse also accepts surrounding whitespace and a leading sign, so " 12"
                // or "+7" passes. An empty part, as in "1..2.3", fails.
                if (!Int32.TryParse(o, out n))
                {
                    MessageBox.Show("Illegal characters in ip address node. Should be integer value.",
                        "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return true;
                }
                if ((n < 0) || (n > 255))
                {
                    MessageBox.Show("Invalid value in ip address node. Value should be in 0 -> 255 range.",
                        "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return true;
                }
            }

            // port and stream are assigned before the device is contacted, so they keep the new
            // values even when the attempt below fails and true is returned.
            port = new DeviceIPPort(ipStr, ipPortStr);
            stream = TViewStreamFactory.GetTViewStream(port);

            try
            {
                // Any exception from creating the device interface produces the same message and
                // counts as a failed connect.
                deviceCom = DeviceComFactory.GetDeviceCom(stream);
            }
            catch (Exception)
            {
                MessageBox.Show("TV2 communication with IP address cannot be established.",
                    "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Loads device information from connection.
        /// </summary>
        private void LoadDeviceInformation()
        {
            // Polls the shared lock on the UI thread with a one-second sleep between tries, so the
            // form does not respond while another user of the lock holds it.
            while (!TViewCommLock.Instance.Lock())
                Thread.Sleep(1000);

            try
            {
                DeviceInfo deviceInfo = deviceCom.DeviceInfo;
                deviceTypeLabel.Text = deviceInfo.DeviceType.ToString();
                serialNumberLabel.Text = deviceInfo.SerialNumber;
                addressLabel.Text = port.Address;
                deviceInfoLabel.Text = deviceInfo.FirmwareVersion;
                alertEmail.Text = deviceInfo.AlertEmailAddress;
                // Starting with an empty location and a red label keeps OK disabled:
                // setVisibilityDeviceInfo(true) enables OK only when the location text is
                // non-empty.
                deviceName.Text = "";

                deviceNameStaticLabel.ForeColor = Color.Red;
                enableConnectPanel(false);
                setVisibilityDeviceInfo(true);
                // A new array of four nulls. An entry stays null when its port has no sensor or
                // the firmware cannot name sensors, and okButton_Click then skips that port.
                oldSensorName = new string[4];

                if (isNewFirmware(deviceInfo.FirmwareVersion))
                {
                    sensorNameHeadingLabel.Text = "Sensor Names: ";
                    DeviceSensorInfoList list = deviceCom.DownloadSensorInfo();
                    // The downloaded list is read by index 0 to 3, the same as the text box array.
                    // Ports without a connected sensor keep whatever visibility they had before.
                    for (int i = 0; i < 4; i++)
                    {
                        if (list[i].IsSensorConnected)
                        {
                            sensorNameTextBox[i].Text = list[i].SensorName;
                            oldSensorName[i] = list[i].SensorName;
                            sensorStaticLabel[i].Visible = true;
                            sensorNameTextBox[i].Visible = true;
                            sensorNameTextBox[i].Enabled = true;
                        }
                    }
                }
                else
                {
                    sensorNameHeadingLabel.Text = "Sensor naming not available with installed firmware.";
                    setVisibilitySensorInfo(false);
                }
            }
            finally
            {
                TViewCommLock.Instance.Release();
            }
        }

        /// <summary>
        /// Decides whether the firmware supports sensor naming. The version needs at least three
        /// dot-separated parts, because fvs[2] is read without a check. "5.1.3-T" returns true
        /// because of the -T flag, and so does "6.0.0". "5.0.12" returns true and "5.0.11" returns
        /// false. The middle part is never read, so "5.9.11" also returns false. A major version
        /// that does not parse, such as "x.1.2", returns false.
        /// </summary>
        public bool isNewFirmware(string firmwareVersion)
        {
            bool isNew = false;
            int iMajor, iBuild;
            string[] fvs = firmwareVersion.Split('.');

            // if this is development firmware '-T' flag will be present and sensor naming should be present
            if (fvs[2].IndexOf("-T") > -1)
            {
                isNew = true;
            }
            else
            {
                if (Int32.TryParse(fvs[0], out iMajor))
                {
                    if (iMajor > 5)
                    {
                        isNew = true;
                    }
                    else if (iMajor == 5)
                    {
                        // A build part with trailing text, such as "12a", fails to parse and
                        // leaves isNew false.
                        if (Int32.TryParse(fvs[2], out iBuild))
                        {
                            if (iBuild >= 12)
                            {
                                isNew = true;
                            }
                        }
                    }
                }
            }
            return isNew;
        }

        /// <summary>
        /// Changes registration form to initial state.
        /// </summary>
        /// <param name="sender">parameter not used</param>
        /// <param name="e">parameter not used</param>
        private void resetButton_Click(object sender, EventArgs e)
        {
            // Returns the form to its connect state without changing port, stream or deviceCom.
            // The next successful CONNECT replaces them.
            ResetRegistrationForm();
        }

        /// <summary>
        /// Closes the registration form without registering the device.
        /// </summary>
        /// <param name="sender">parameter not used</param>
        /// <param name="e">parameter not used</param>
        private void cancelButton_Click(object sender, EventArgs e)
        {
            // Closes the form without writing anything to the device or the databases.
            Close();
        }

        /// <summary>
        /// Changes UI colors based on input.
        /// </summary>
        /// <param name="sender">parameter not used</param>
        /// <param name="e">parameter not used</param>
        private void LocationTextChanged(object sender, EventArgs e)
        {
            // Fires for every edit of the location box (see InitializeComponent). The location is
            // the only input that gates OK, and the red label marks it as required.
            if (deviceName.Text == "")
            {
                deviceNameStaticLabel.ForeColor = Color.Red;
                okButton.Enabled = false;
            }
            else
            {
                deviceNameStaticLabel.ForeColor = Color.Black;
                okButton.Enabled = true;
            }
        }

        /// <summary>
        /// Force desciptor to be maximum length 20.
        /// </summary>
        /// <param name="sender">parameter not used</param>
        /// <param name="e">parameter not used</param>
        private void port1SensorName_TextChanged(object sender, EventArgs e)
        {
            // Cuts the name to its first 20 characters, so a pasted 23-character name keeps only
            // 20. Assigning Text raises this handler again, but the length is then 20, so the
            // change stops there.
            if (port1SensorName.Text.Length > 20)
            {
                port1SensorName.Text = port1SensorName.Text.Substring(0, 20);
            }
        }

        /// <summary>
        /// Force desciptor to be maximum length 20.
        /// </summary>
        /// <param name="sender">parameter not used</param>
        /// <param name="e">parameter not used</param>
        private void port2SensorName_TextChanged(object sender, EventArgs e)
        {
            // Same 20-character limit for port 2.
            if (port2SensorName.Text.Length > 20)
            {
                port2SensorName.Text = port2SensorName.Text.Substring(0, 20);
            }
        }

        /// <summary>
        /// Force desciptor to be maximum length 20.
        /// </summary>
        /// <param name="sender">parameter not used</param>
        /// <param name="e">parameter not used</param>
        private void port3SensorName_TextChanged(object sender, EventArgs e)
        {
            // Same 20-character limit for port 3.
            if (port3SensorName.Text.Length > 20)
            {
                port3SensorName.Text = port3SensorName.Text.Substring(0, 20);
            }
        }

        /// <summary>
        /// Force desciptor to be maximum length 20.
        /// </summary>
        /// <param name="sender">parameter not used</param>
        /// <param name="e">parameter not used</param>
        private void port4SensorName_TextChanged(object sender, EventArgs e)
        {
            // Same 20-character limit for port 4.
            if (port4SensorName.Text.Length > 20)
            {
                port4SensorName.Text = port4SensorName.Text.Substring(0, 20);
            }
        }

        #endregion

        #region IDisposable Support

        /// <summary>
        /// Disposes the designer's component container when it exists, then lets Form dispose its
        /// controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region InitializeComponent

        /// <summary>
        /// Creates and places every control and wires the event handlers. Layout is suspended while
        /// properties are set. The address, port and CONNECT controls sit inside panel1. The four
        /// sensor rows start hidden and disabled until LoadDeviceInformation shows them.
        /// </summary>
        private void InitializeComponent()
        {
            this.ipRadioButton = new System.Windows.Forms.RadioButton();
            this.ipAddressTextBox = new System.Windows.Forms.TextBox();
            this.okButton = new System.Windows.Forms.Button();
            this.ipPortTextBox = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.sensorNameHeadingLabel = new System.Windows.Forms.Label();
            this.port4SensorName = new System.Windows.Forms.TextBox();
            this.port4StaticLabel = new System.Windows.Forms.Label();
            this.port3SensorName = new System.Windows.Forms.TextBox();
            this.port3StaticLabel = new System.Windows.Forms.Label();
            this.port2SensorName = new System.Windows.Forms.TextBox();
            this.port2StaticLabel = new System.Windows.Forms.Label();
            this.port1SensorName = new System.Windows.Forms.TextBox();
            this.port1StaticLabel = new System.Windows.Forms.Label();
            this.deviceInfoLabel = new System.Windows.Forms.Label();
            this.deviceInfoStaticLabel = new System.Windows.Forms.Label();
            this.addressLabel = new System.Windows.Forms.Label();
            this.addressStaticLabel = new System.Windows.Forms.Label();
            this.serialNumberLabel = new System.Windows.Forms.Label();
            this.serialNumberStaticLabel = new System.Windows.Forms.Label();
            this.deviceTypeLabel = new System.Windows.Forms.Label();
            this.deviceTypeStaticLabel = new System.Windows.Forms.Label();
            this.deviceName = new System.Windows.Forms.TextBox();
            this.deviceNameStaticLabel = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.connectButton = new System.Windows.Forms.Button();
            this.resetButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.alertEmail = new System.Windows.Forms.TextBox();
            this.alertEmailLabel = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // ipRadioButton
            // 
            this.ipRadioButton.AutoSize = true;
            this.ipRadioButton.Checked = true;
            this.ipRadioButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ipRadioButton.Location = new System.Drawing.Point(39, 18);
            this.ipRadioButton.Name = "ipRadioButton";
            this.ipRadioButton.Size = new System.Drawing.Size(42, 24);
            this.ipRadioButton.TabIndex = 0;
            this.ipRadioButton.TabStop = true;
            this.ipRadioButton.Text = "IP\r\n";
            this.ipRadioButton.UseVisualStyleBackColor = true;
            this.ipRadioButton.CheckedChanged += new System.EventHandler(this.ipRadioButton_CheckedChanged);
            // 
            // ipAddressTextBox
            // 
            this.ipAddressTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ipAddressTextBox.Location = new System.Drawing.Point(109, 18);
            this.ipAddressTextBox.Name = "ipAddressTextBox";
            this.ipAddressTextBox.Size = new System.Drawing.Size(142, 26);
            this.ipAddressTextBox.TabIndex = 1;
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(216, 515);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 7;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // ipPortTextBox
            // 
            this.ipPortTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ipPortTextBox.Location = new System.Drawing.Point(305, 18);
            this.ipPortTextBox.Name = "ipPortTextBox";
            this.ipPortTextBox.Size = new System.Drawing.Size(59, 26);
            this.ipPortTextBox.TabIndex = 5;
            // 
            // label4
            // 
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new System.Drawing.Point(257, 18);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(48, 26);
            this.label4.TabIndex = 11;
            this.label4.Text = "Port:";
            // 
            // sensorNameHeadingLabel
            // 
            this.sensorNameHeadingLabel.AutoSize = true;
            this.sensorNameHeadingLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.sensorNameHeadingLabel.Location = new System.Drawing.Point(34, 335);
            this.sensorNameHeadingLabel.Name = "sensorNameHeadingLabel";
            this.sensorNameHeadingLabel.Size = new System.Drawing.Size(345, 20);
            this.sensorNameHeadingLabel.TabIndex = 55;
            this.sensorNameHeadingLabel.Text = "Firmware Version does not allow sensor naming";
            // 
            // port4SensorName
            // 
            this.port4SensorName.Enabled = false;
            this.port4SensorName.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.port4SensorName.Location = new System.Drawing.Point(135, 464);
            this.port4SensorName.Name = "port4SensorName";
            this.port4SensorName.Size = new System.Drawing.Size(339, 26);
            this.port4SensorName.TabIndex = 54;
            this.port4SensorName.Visible = false;
            this.port4SensorName.TextChanged += new System.EventHandler(this.port4SensorName_TextChanged);
            // 
            // port4StaticLabel
            // 
            this.port4StaticLabel.AutoSize = true;
            this.port4StaticLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.port4StaticLabel.Location = new System.Drawing.Point(51, 467);
            this.port4StaticLabel.Name = "port4StaticLabel";
            this.port4StaticLabel.Size = new System.Drawing.Size(55, 20);
            this.port4StaticLabel.TabIndex = 53;
            this.port4StaticLabel.Text = "Port 4:";
            this.port4StaticLabel.Visible = false;
            // 
            // port3SensorName
            // 
            this.port3SensorName.Enabled = false;
            this.port3SensorName.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.port3SensorName.Location = new System.Drawing.Point(135, 432);
            this.port3SensorName.Name = "port3SensorName";
            this.port3SensorName.Size = new System.Drawing.Size(339, 26);
            this.port3SensorName.TabIndex = 52;
            this.port3SensorName.Visible = false;
            this.port3SensorName.TextChanged += new System.EventHandler(this.port3SensorName_TextChanged);
            // 
            // port3StaticLabel
            // 
            this.port3StaticLabel.AutoSize = true;
            this.port3StaticLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.port3StaticLabel.Location = new System.Drawing.Point(51, 435);
            this.port3StaticLabel.Name = "port3StaticLabel";
            this.port3StaticLabel.Size = new System.Drawing.Size(55, 20);
            this.port3StaticLabel.TabIndex = 51;
            this.port3StaticLabel.Text = "Port 3:";
            this.port3StaticLabel.Visible = false;
            // 
            // port2SensorName
            // 
            this.port2SensorName.Enabled = false;
            this.port2SensorName.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.port2SensorName.Location = new System.Drawing.Point(135, 400);
            this.port2SensorName.Name = "port2SensorName";
            this.port2SensorName.Size = new System.Drawing.Size(339, 26);
            this.port2SensorName.TabIndex = 50;
            this.port2SensorName.Visible = false;
            this.port2SensorName.TextChanged += new System.EventHandler(this.port2SensorName_TextChanged);
            // 
            // port2StaticLabel
            // 
            this.port2StaticLabel.AutoSize = true;
            this.port2StaticLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.port2StaticLabel.Location = new System.Drawing.Point(51, 403);
            this.port2StaticLabel.Name = "port2StaticLabel";
            this.port2StaticLabel.Size = new System.Drawing.Size(55, 20);
            this.port2StaticLabel.TabIndex = 49;
            this.port2StaticLabel.Text = "Port 2:";
            this.port2StaticLabel.Visible = false;
            // 
            // port1SensorName
            // 
            this.port1SensorName.Enabled = false;
            this.port1SensorName.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.port1SensorName.Location = new System.Drawing.Point(135, 368);
            this.port1SensorName.Name = "port1SensorName";
            this.port1SensorName.Size = new System.Drawing.Size(339, 26);
            this.port1SensorName.TabIndex = 48;
            this.port1SensorName.Visible = false;
            this.port1SensorName.TextChanged += new System.EventHandler(this.port1SensorName_TextChanged);
            // 
            // port1StaticLabel
            // 
            this.port1StaticLabel.AutoSize = true;
            this.port1StaticLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.port1StaticLabel.Location = new System.Drawing.Point(51, 371);
            this.port1StaticLabel.Name = "port1StaticLabel";
            this.port1StaticLabel.Size = new System.Drawing.Size(55, 20);
            this.port1StaticLabel.TabIndex = 47;
            this.port1StaticLabel.Text = "Port 1:";
            this.port1StaticLabel.Visible = false;
            // 
            // deviceInfoLabel
            // 
            this.deviceInfoLabel.AutoSize = true;
            this.deviceInfoLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.deviceInfoLabel.Location = new System.Drawing.Point(133, 212);
            this.deviceInfoLabel.Name = "deviceInfoLabel";
            this.deviceInfoLabel.Size = new System.Drawing.Size(76, 20);
            this.deviceInfoLabel.TabIndex = 46;
            this.deviceInfoLabel.Text = "Unknown";
            // 
            // deviceInfoStaticLabel
            // 
            this.deviceInfoStaticLabel.AutoSize = true;
            this.deviceInfoStaticLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.deviceInfoStaticLabel.Location = new System.Drawing.Point(34, 218);
            this.deviceInfoStaticLabel.Name = "deviceInfoStaticLabel";
            this.deviceInfoStaticLabel.Size = new System.Drawing.Size(93, 20);
            this.deviceInfoStaticLabel.TabIndex = 45;
            this.deviceInfoStaticLabel.Text = "Device Info:";
            // 
            // addressLabel
            // 
            this.addressLabel.AutoSize = true;
            this.addressLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.addressLabel.Location = new System.Drawing.Point(133, 177);
            this.addressLabel.Name = "addressLabel";
            this.addressLabel.Size = new System.Drawing.Size(76, 20);
            this.addressLabel.TabIndex = 44;
            this.addressLabel.Text = "Unknown";
            // 
            // addressStaticLabel
            // 
            this.addressStaticLabel.AutoSize = true;
            this.addressStaticLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.addressStaticLabel.Location = new System.Drawing.Point(53, 181);
            this.addressStaticLabel.Name = "addressStaticLabel";
            this.addressStaticLabel.Size = new System.Drawing.Size(72, 20);
            this.addressStaticLabel.TabIndex = 43;
            this.addressStaticLabel.Text = "Address:";
            // 
            // serialNumberLabel
            // 
            this.serialNumberLabel.AutoSize = true;
            this.serialNumberLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.serialNumberLabel.Location = new System.Drawing.Point(133, 142);
            this.serialNumberLabel.Name = "serialNumberLabel";
            this.serialNumberLabel.Size = new System.Drawing.Size(76, 20);
            this.serialNumberLabel.TabIndex = 42;
            this.serialNumberLabel.Text = "Unknown";
            // 
            // serialNumberStaticLabel
            // 
            this.serialNumberStaticLabel.AutoSize = true;
            this.serialNumberStaticLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.serialNumberStaticLabel.Location = new System.Drawing.Point(14, 144);
            this.serialNumberStaticLabel.Name = "serialNumberStaticLabel";
            this.serialNumberStaticLabel.Size = new System.Drawing.Size(113, 20);
            this.serialNumberStaticLabel.TabIndex = 41;
            this.serialNumberStaticLabel.Text = "Serial Number:";
            // 
            // deviceTypeLabel
            // 
            this.deviceTypeLabel.AutoSize = true;
            this.deviceTypeLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.deviceTypeLabel.Location = new System.Drawing.Point(133, 107);
            this.deviceTypeLabel.Name = "deviceTypeLabel";
            this.deviceTypeLabel.Size = new System.Drawing.Size(76, 20);
            this.deviceTypeLabel.TabIndex = 40;
            this.deviceTypeLabel.Text = "Unknown";
            // 
            // deviceTypeStaticLabel
            // 
            this.deviceTypeStaticLabel.AutoSize = true;
            this.deviceTypeStaticLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.deviceTypeStaticLabel.Location = new System.Drawing.Point(28, 107);
            this.deviceTypeStaticLabel.Name = "deviceTypeStaticLabel";
            this.deviceTypeStaticLabel.Size = new System.Drawing.Size(99, 20);
            this.deviceTypeStaticLabel.TabIndex = 39;
            this.deviceTypeStaticLabel.Text = "Device Type:";
            // 
            // deviceName
            // 
            this.deviceName.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.deviceName.Location = new System.Drawing.Point(137, 247);
            this.deviceName.Name = "deviceName";
            this.deviceName.Size = new System.Drawing.Size(339, 26);
            this.deviceName.TabIndex = 37;
            this.deviceName.TextChanged += new System.EventHandler(this.LocationTextChanged);
            // 
            // deviceNameStaticLabel
            // 
            this.deviceNameStaticLabel.AutoSize = true;
            this.deviceNameStaticLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.deviceNameStaticLabel.Location = new System.Drawing.Point(53, 255);
            this.deviceNameStaticLabel.Name = "deviceNameStaticLabel";
            this.deviceNameStaticLabel.Size = new System.Drawing.Size(74, 20);
            this.deviceNameStaticLabel.TabIndex = 38;
            this.deviceNameStaticLabel.Text = "Location:";
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.LightBlue;
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.connectButton);
            this.panel1.Controls.Add(this.ipRadioButton);
            this.panel1.Controls.Add(this.ipAddressTextBox);
            this.panel1.Controls.Add(this.ipPortTextBox);
            this.panel1.Controls.Add(this.label4);
            this.panel1.Location = new System.Drawing.Point(12, 12);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(484, 69);
            this.panel1.TabIndex = 56;
            // 
            // connectButton
            // 
            this.connectButton.Location = new System.Drawing.Point(386, 21);
            this.connectButton.Name = "connectButton";
            this.connectButton.Size = new System.Drawing.Size(75, 23);
            this.connectButton.TabIndex = 13;
            this.connectButton.Text = "CONNECT";
            this.connectButton.UseVisualStyleBackColor = true;
            this.connectButton.Click += new System.EventHandler(this.connectButton_Click);
            // 
            // resetButton
            // 
            this.resetButton.Location = new System.Drawing.Point(44, 515);
            this.resetButton.Name = "resetButton";
            this.resetButton.Size = new System.Drawing.Size(75, 23);
            this.resetButton.TabIndex = 57;
            this.resetButton.Text = "RESET";
            this.resetButton.UseVisualStyleBackColor = true;
            this.resetButton.Click += new System.EventHandler(this.resetButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Location = new System.Drawing.Point(389, 515);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 58;
            this.cancelButton.Text = "CANCEL";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // alertEmail
            // 
            this.alertEmail.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.alertEmail.Location = new System.Drawing.Point(137, 288);
            this.alertEmail.Name = "alertEmail";
            this.alertEmail.Size = new System.Drawing.Size(339, 26);
            this.alertEmail.TabIndex = 59;
            // 
            // alertEmailLabel
            // 
            this.alertEmailLabel.AutoSize = true;
            this.alertEmailLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.alertEmailLabel.Location = new System.Drawing.Point(34, 288);
            this.alertEmailLabel.Name = "alertEmailLabel";
            this.alertEmailLabel.Size = new System.Drawing.Size(89, 20);
            this.alertEmailLabel.TabIndex = 60;
            this.alertEmailLabel.Text = "Alert Email:";
            // 
            // TViewRegistrationForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.LightBlue;
            this.ClientSize = new System.Drawing.Size(508, 554);
            this.Controls.Add(this.alertEmail);
            this.Controls.Add(this.alertEmailLabel);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.resetButton);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.sensorNameHeadingLabel);
            this.Controls.Add(this.port4SensorName);
            this.Controls.Add(this.port4StaticLabel);
            this.Controls.Add(this.port3SensorName);
            this.Controls.Add(this.port3StaticLabel);
            this.Controls.Add(this.port2SensorName);
            this.Controls.Add(this.port2StaticLabel);
            this.Controls.Add(this.port1SensorName);
            this.Controls.Add(this.port1StaticLabel);
            this.Controls.Add(this.deviceInfoLabel);
            this.Controls.Add(this.deviceInfoStaticLabel);
            this.Controls.Add(this.addressLabel);
            this.Controls.Add(this.addressStaticLabel);
            this.Controls.Add(this.serialNumberLabel);
            this.Controls.Add(this.serialNumberStaticLabel);
            this.Controls.Add(this.deviceTypeLabel);
            this.Controls.Add(this.deviceTypeStaticLabel);
            this.Controls.Add(this.deviceName);
            this.Controls.Add(this.deviceNameStaticLabel);
            this.Controls.Add(this.okButton);
            this.Name = "TViewRegistrationForm";
            this.Text = "TViewRegistrationForm";
            this.Load += new System.EventHandler(this.TViewRegistrationForm_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
