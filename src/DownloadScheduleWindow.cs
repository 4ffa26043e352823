/*
 * Edits one schedule's device, ports, file and new-file frequency, and on OK hands it to
 * DownloadDatabase. The first constructor fills the device list and preselects a device and a
 * frequency. The second constructor chains to it, then loads a stored schedule's settings and
 * locks the device. _device_ids runs parallel to the device combo, so SelectedDevice turns the
 * combo's index into an ID. ShowSensorNames relabels the four sensor boxes whenever the device
 * changes. The frequency combo's index is cast to and from NewFileFrequencyEnum in both
 * directions.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace TView
{
    /// <summary>
    /// Edits one backup schedule: the device (one of the stored named devices), its sensors, the
    /// file the backups go to and how often a new file is started. OK stores a new schedule with
    /// DownloadDatabase.Add, an edited one with DownloadDatabase.Modify.
    /// </summary>
    public class DownloadScheduleWindow : Form
    {
        /// <summary>
        /// Ports are numbered 0 to 3 in stored schedules and 1 to 4 on screen.
        /// </summary>
        private const int NUM_SENSORS = 4;

        private System.ComponentModel.IContainer components = null;
        private DownloadDatabase _database;
        // the stored schedule edited (from DownloadDatabase.Get), null for a new one
        private DownloadSchedule _schedule;
        private List<int> _device_ids;

        private Label deviceLabel;
        private ComboBox deviceComboBox;
        private Label sensorsLabel;
        private CheckBox[] sensorCheckBox;
        private Button selectAllButton;
        private Label fileLabel;
        private TextBox fileTextBox;
        private Button browseButton;
        private Label frequencyLabel;
        private ComboBox frequencyComboBox;
        private Label messageLabel;
        private Button okButton;
        private Button cancelButton;

        /// <summary>
        /// A new schedule for the device (none chosen when device_id is not a stored named device).
        /// </summary>
        public DownloadScheduleWindow(DownloadDatabase database, int device_id)
        {
            InitializeComponent();
            _database = database;
            _schedule = null;
            Text = "New Backup Schedule";
            FillDevices();
            setDevice(device_id);
            // This holds only while the combo's items follow the enum's order.
            frequencyComboBox.SelectedIndex = (int)DownloadSchedule.NewFileFrequencyEnum.MONTHLY;
        }

        /// <summary>
        /// Edits a stored schedule, as DownloadDatabase.Get gives it.
        /// </summary>
        public DownloadScheduleWindow(DownloadDatabase database, DownloadSchedule schedule)
            : this(database, schedule.DeviceDataID)
        {
            // The chained constructor has already filled the devices and selected
            // schedule.DeviceDataID; if that device is no longer offered, none is selected, and
            // since the combo is disabled below, OK shows the message instead of saving.
            _schedule = schedule;
            Text = "Edit Backup Schedule";
            // a schedule's reader stays with the device it was made for (Modify keeps the reader)
            deviceComboBox.Enabled = false;
            // Ports outside 0 to 3 are skipped, so the array of four boxes is never indexed past
            // its end.
            foreach (PortConfigurationElement port in schedule.Ports)
                if ((port.Port >= 0) && (port.Port < NUM_SENSORS)) sensorCheckBox[port.Port].Checked = true;
            setFilePath(schedule.FilenameBase);
            frequencyComboBox.SelectedIndex = (int)schedule.NewFileFrequency;
        }

        private void FillDevices()
        {
            _device_ids = new List<int>();
            deviceComboBox.Items.Clear();
            foreach (DeviceData data in DeviceDatabase.Instance.Devices)
            {
                // unnamed devices wait for their name and are not offered
                if (String.IsNullOrEmpty(data.Name)) continue;
                deviceComboBox.Items.Add(data.Name);
                _device_ids.Add(data.ID);
            }
        }

        public void setDevice(int device_id)
        {
            // IndexOf gives -1 for an ID not in the list, which leaves no device selected.
            deviceComboBox.SelectedIndex = _device_ids.IndexOf(device_id);
            ShowSensorNames();
        }

        public void selectAllSensors()
        {
            for (int i = 0; i < NUM_SENSORS; i++) sensorCheckBox[i].Checked = true;
        }

        public void setFilePath(string path)
        {
            fileTextBox.Text = path;
        }

        private int SelectedDevice()
        {
            if (deviceComboBox.SelectedIndex < 0) return -1;
            return _device_ids[deviceComboBox.SelectedIndex];
        }

        /// <summary>
        /// The sensor boxes show the chosen device's names of its sensors.
        /// </summary>
        private void ShowSensorNames()
        {
            int device_id = SelectedDevice();
            for (int i = 0; i < NUM_SENSORS; i++)
            {
                // SensorName is asked with sensor numbers from 1; for example, if sensor 1 of the
                // chosen device is named X, box 0 reads "Sensor 1: X", and with no device chosen
                // the boxes get plain labels.
                string name = (device_id >= 0) ? DeviceDatabase.Instance.SensorName(device_id, i + 1) : null;
                sensorCheckBox[i].Text = "Sensor " + (i + 1) + (String.IsNullOrEmpty(name) ? "" : ": " + name);
            }
        }

        private void deviceComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            ShowSensorNames();
        }

        private void selectAllButton_Click(object sender, EventArgs e)
        {
            selectAllSensors();
        }

        private void browseButton_Click(object sender, EventArgs e)
        {
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Title = "Backup file";
                dialog.Filter = "Chart files (*.txv)|*.txv|All files (*.*)|*.*";
                // No overwrite warning is shown when an existing file is chosen.
                dialog.OverwritePrompt = false;
                dialog.FileName = fileTextBox.Text;
                if (dialog.ShowDialog(this) == DialogResult.OK) setFilePath(dialog.FileName);
            }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // Checked boxes become ports from 0: boxes 1 and 3 on screen give ports 0 and 2.
            PortCollection ports = new PortCollection();
            for (int i = 0; i < NUM_SENSORS; i++)
                if (sensorCheckBox[i].Checked) ports.Add(new PortConfigurationElement(i));
            string path = fileTextBox.Text.Trim();
            // If the device, the ports or the file is missing, the message is shown and the window
            // stays open; nothing is stored.
            if ((SelectedDevice() < 0) || (ports.Count == 0) || (path.Length == 0))
            {
                messageLabel.Visible = true;
                return;
            }

            // an edited schedule is changed where it is stored, and Modify hands it to its reader
            DownloadSchedule schedule = (_schedule != null) ? _schedule : new DownloadSchedule();
            schedule.DeviceDataID = SelectedDevice();
            schedule.FilenameBase = path;
            // The selected index is cast straight to the enum, so an item's position is its stored
            // value.
            schedule.NewFileFrequency = (DownloadSchedule.NewFileFrequencyEnum)frequencyComboBox.SelectedIndex;
            schedule.Ports = ports;
            if (_schedule == null)
            {
                _database.Add(schedule);
            }
            else
            {
                _database.Modify(schedule);
            }
            // When DownloadScheduleManager opened this window, closing it runs that manager's
            // scheduleWindowClosed, which rebuilds its list.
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

        /// <summary>
        /// Returns a new Font on each call, so each control gets its own.
        /// </summary>
        private static Font LabelFont()
        {
            return new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();

            this.deviceLabel = new Label();
            this.deviceLabel.AutoSize = true;
            this.deviceLabel.Font = LabelFont();
            this.deviceLabel.Location = new Point(20, 22);
            this.deviceLabel.Text = "Device:";

            this.deviceComboBox = new ComboBox();
            this.deviceComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.deviceComboBox.Font = LabelFont();
            this.deviceComboBox.Location = new Point(120, 18);
            this.deviceComboBox.Size = new Size(340, 28);
            this.deviceComboBox.TabIndex = 0;
            this.deviceComboBox.SelectedIndexChanged += new EventHandler(this.deviceComboBox_SelectedIndexChanged);

            this.sensorsLabel = new Label();
            this.sensorsLabel.AutoSize = true;
            this.sensorsLabel.Font = LabelFont();
            this.sensorsLabel.Location = new Point(20, 62);
            this.sensorsLabel.Text = "Sensors:";

            this.sensorCheckBox = new CheckBox[NUM_SENSORS];
            for (int i = 0; i < NUM_SENSORS; i++)
            {
                this.sensorCheckBox[i] = new CheckBox();
                this.sensorCheckBox[i].Font = LabelFont();
                this.sensorCheckBox[i].Location = new Point(120, 60 + 30 * i);
                this.sensorCheckBox[i].Size = new Size(340, 26);
                this.sensorCheckBox[i].TabIndex = 1 + i;
                this.sensorCheckBox[i].Text = "Sensor " + (i + 1);
            }

            this.selectAllButton = new Button();
            this.selectAllButton.Font = LabelFont();
            this.selectAllButton.Location = new Point(120, 182);
            this.selectAllButton.Size = new Size(130, 27);
            this.selectAllButton.TabIndex = 5;
            this.selectAllButton.Text = "SELECT ALL";
            this.selectAllButton.UseVisualStyleBackColor = true;
            this.selectAllButton.Click += new EventHandler(this.selectAllButton_Click);

            this.fileLabel = new Label();
            this.fileLabel.AutoSize = true;
            this.fileLabel.Font = LabelFont();
            this.fileLabel.Location = new Point(20, 232);
            this.fileLabel.Text = "File:";

            this.fileTextBox = new TextBox();
            this.fileTextBox.Font = LabelFont();
            this.fileTextBox.Location = new Point(120, 229);
            this.fileTextBox.Size = new Size(340, 26);
            this.fileTextBox.TabIndex = 6;

            this.browseButton = new Button();
            this.browseButton.Font = LabelFont();
            this.browseButton.Location = new Point(470, 228);
            this.browseButton.Size = new Size(100, 27);
            this.browseButton.TabIndex = 7;
            this.browseButton.Text = "BROWSE";
            this.browseButton.UseVisualStyleBackColor = true;
            this.browseButton.Click += new EventHandler(this.browseButton_Click);

            this.frequencyLabel = new Label();
            this.frequencyLabel.AutoSize = true;
            this.frequencyLabel.Font = LabelFont();
            this.frequencyLabel.Location = new Point(20, 272);
            this.frequencyLabel.Text = "New file:";

            // in the order of DownloadSchedule.NewFileFrequencyEnum
            this.frequencyComboBox = new ComboBox();
            this.frequencyComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.frequencyComboBox.Font = LabelFont();
            this.frequencyComboBox.Location = new Point(120, 268);
            this.frequencyComboBox.Size = new Size(200, 28);
            this.frequencyComboBox.TabIndex = 8;
            this.frequencyComboBox.Items.AddRange(new object[] { "Daily", "Monthly", "Semi-annually", "Annually" });

            this.messageLabel = new Label();
            this.messageLabel.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.messageLabel.ForeColor = Color.Red;
            this.messageLabel.Location = new Point(20, 310);
            this.messageLabel.Size = new Size(550, 20);
            this.messageLabel.Text = "Choose a device, at least one sensor and a file.";
            this.messageLabel.Visible = false;

            this.okButton = new Button();
            this.okButton.Font = LabelFont();
            this.okButton.Location = new Point(150, 340);
            this.okButton.Size = new Size(90, 27);
            this.okButton.TabIndex = 9;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new EventHandler(this.okButton_Click);

            this.cancelButton = new Button();
            this.cancelButton.Font = LabelFont();
            this.cancelButton.Location = new Point(350, 340);
            this.cancelButton.Size = new Size(90, 27);
            this.cancelButton.TabIndex = 10;
            this.cancelButton.Text = "CANCEL";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new EventHandler(this.cancelButton_Click);

            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.LightBlue;
            this.ClientSize = new Size(590, 385);
            this.Controls.Add(this.deviceLabel);
            this.Controls.Add(this.deviceComboBox);
            this.Controls.Add(this.sensorsLabel);
            this.Controls.AddRange(this.sensorCheckBox);
            this.Controls.Add(this.selectAllButton);
            this.Controls.Add(this.fileLabel);
            this.Controls.Add(this.fileTextBox);
            this.Controls.Add(this.browseButton);
            this.Controls.Add(this.frequencyLabel);
            this.Controls.Add(this.frequencyComboBox);
            this.Controls.Add(this.messageLabel);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DownloadScheduleWindow";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
