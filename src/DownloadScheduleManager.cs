/*
 * Shows every schedule in DownloadDatabase as a row and opens DownloadScheduleWindow to add or
 * edit one. FillList rebuilds the rows and _schedule_ids together, so a row's index finds its
 * schedule ID. It runs at start, after a removal and whenever a schedule window closes. The close
 * also enables this window again. While a schedule window is open this one stays disabled, so only
 * one edit is under way at a time.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace TView
{
    /// <summary>
    /// Lists the backup schedules (device, sensors, file, how often a new file starts) and adds,
    /// edits and removes them; adding and editing go through DownloadScheduleWindow.
    /// </summary>
    public class DownloadScheduleManager : Form
    {
        private System.ComponentModel.IContainer components = null;
        // the schedule ID of each row of the list
        private List<int> _schedule_ids;
        /// <summary>
        /// The open schedule window, or null when none is open; set by ShowScheduleWindow and
        /// cleared when that window closes.
        /// </summary>
        private DownloadScheduleWindow _schedule_window;

        private ListView scheduleListView;
        private Button addButton;
        private Button editButton;
        private Button removeButton;
        private Button closeButton;

        public DownloadScheduleManager()
        {
            InitializeComponent();
            _schedule_ids = new List<int>();
            _schedule_window = null;
            Text = "Backup Schedules";
            FillList();
        }

        private void FillList()
        {
            scheduleListView.Items.Clear();
            _schedule_ids.Clear();
            foreach (DownloadSchedule schedule in DownloadDatabase.Instance.Schedules)
            {
                List<string> sensors = new List<string>();
                // Ports are stored from 0 but shown from 1: ports 0 and 2 appear as "1, 3".
                foreach (PortConfigurationElement port in schedule.Ports) sensors.Add((port.Port + 1).ToString());
                ListViewItem item = new ListViewItem(DeviceDatabase.Instance.DeviceName(schedule.DeviceDataID));
                item.SubItems.Add(String.Join(", ", sensors.ToArray()));
                item.SubItems.Add(schedule.FilenameBase);
                item.SubItems.Add(FrequencyName(schedule.NewFileFrequency));
                scheduleListView.Items.Add(item);
                _schedule_ids.Add(schedule.ID);
            }
            // Rebuilding clears the selection, so Edit and Remove stay disabled until a row is
            // chosen again.
            editButton.Enabled = false;
            removeButton.Enabled = false;
        }

        private static string FrequencyName(DownloadSchedule.NewFileFrequencyEnum frequency)
        {
            switch (frequency)
            {
                case DownloadSchedule.NewFileFrequencyEnum.DAILY: return "Daily";
                case DownloadSchedule.NewFileFrequencyEnum.MONTHLY: return "Monthly";
                case DownloadSchedule.NewFileFrequencyEnum.SEMI_ANNUALLY: return "Semi-annually";
                // Any value not named above is shown as Annually.
                default: return "Annually";
            }
        }

        private int SelectedSchedule()
        {
            if (scheduleListView.SelectedIndices.Count == 0) return -1;
            // Valid only because _schedule_ids follows the order in which FillList added the rows.
            return _schedule_ids[scheduleListView.SelectedIndices[0]];
        }

        private void scheduleListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            editButton.Enabled = (SelectedSchedule() >= 0);
            removeButton.Enabled = (SelectedSchedule() >= 0);
        }

        /// <summary>
        /// The schedule window is shown beside this one, which waits, disabled, until it closes.
        /// </summary>
        private void ShowScheduleWindow(DownloadScheduleWindow window)
        {
            _schedule_window = window;
            window.Owner = this;
            // The handler refreshes the list when the window closes, whether it saved a schedule
            // or was cancelled.
            window.FormClosed += new FormClosedEventHandler(scheduleWindowClosed);
            // Shown without ShowDialog, so this call returns at once; disabling this window keeps
            // the user on the schedule window.
            window.Visible = true;
            Enabled = false;
        }

        private void scheduleWindowClosed(object sender, FormClosedEventArgs e)
        {
            _schedule_window = null;
            Enabled = true;
            FillList();
        }

        private void addButton_Click(object sender, EventArgs e)
        {
            // setDevice looks up -1 among the offered device IDs; when nothing matches, no device
            // is selected.
            ShowScheduleWindow(new DownloadScheduleWindow(DownloadDatabase.Instance, -1));
        }

        private void editButton_Click(object sender, EventArgs e)
        {
            // A double-click on the list also lands here; the null check stops the edit when Get
            // returns no schedule.
            DownloadSchedule schedule = DownloadDatabase.Instance.Get(SelectedSchedule());
            if (schedule == null) return;
            ShowScheduleWindow(new DownloadScheduleWindow(DownloadDatabase.Instance, schedule));
        }

        private void removeButton_Click(object sender, EventArgs e)
        {
            int id = SelectedSchedule();
            if (id < 0) return;
            // Removed at once, without a confirmation prompt, and the list is rebuilt.
            DownloadDatabase.Instance.Remove(id);
            FillList();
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

        /// <summary>
        /// All four buttons share one row at y 270 and differ only in text, x position, tab order
        /// and handler.
        /// </summary>
        private Button NewButton(string text, int x, int tab_index, EventHandler click)
        {
            Button button = new Button();
            button.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            button.Location = new Point(x, 270);
            button.Size = new Size(100, 27);
            button.TabIndex = tab_index;
            button.Text = text;
            button.UseVisualStyleBackColor = true;
            button.Click += click;
            return button;
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();

            this.scheduleListView = new ListView();
            this.scheduleListView.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.scheduleListView.View = View.Details;
            this.scheduleListView.FullRowSelect = true;
            this.scheduleListView.MultiSelect = false;
            this.scheduleListView.HideSelection = false;
            this.scheduleListView.Columns.Add("Device", 150);
            this.scheduleListView.Columns.Add("Sensors", 90);
            this.scheduleListView.Columns.Add("File", 300);
            this.scheduleListView.Columns.Add("New file", 110);
            this.scheduleListView.Location = new Point(12, 12);
            this.scheduleListView.Size = new Size(660, 240);
            this.scheduleListView.TabIndex = 0;
            this.scheduleListView.SelectedIndexChanged += new EventHandler(this.scheduleListView_SelectedIndexChanged);
            this.scheduleListView.DoubleClick += new EventHandler(this.editButton_Click);

            this.addButton = NewButton("ADD", 60, 1, new EventHandler(this.addButton_Click));
            this.editButton = NewButton("EDIT", 200, 2, new EventHandler(this.editButton_Click));
            this.removeButton = NewButton("REMOVE", 340, 3, new EventHandler(this.removeButton_Click));
            this.closeButton = NewButton("CLOSE", 520, 4, new EventHandler(this.closeButton_Click));

            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.LightBlue;
            this.CancelButton = this.closeButton;
            this.ClientSize = new Size(684, 312);
            this.Controls.Add(this.scheduleListView);
            this.Controls.Add(this.addButton);
            this.Controls.Add(this.editButton);
            this.Controls.Add(this.removeButton);
            this.Controls.Add(this.closeButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DownloadScheduleManager";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ResumeLayout(false);
        }
    }
}
