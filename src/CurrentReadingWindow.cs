/*
 * Shows live readings for devices the user picks, one vertical panel per device holding a name
 * label, an optional chart and one row per chosen port. Adding a device runs as a chain of steps.
 * The Add button opens a device dialog, and selectClosed starts a download of device and sensor
 * info. Its completion feeds DownloadComplete, which fills a port dialog, and portClosed turns the
 * choices into port numbers and calls AddChart. AddChart starts a CurrentReadingThread whose
 * events are marshalled onto the UI thread to refresh labels. One window exists at a time through
 * the locked Instance accessor, and closing aborts every running download.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Linq;
using System.Collections.Generic;
using ZedGraph;
using Label = System.Windows.Forms.Label;

namespace TView {
    /// <summary>
    /// The constructor is private, so the Instance property is the only way to obtain the window.
    /// </summary>
    public class CurrentReadingWindow : Form {
        /// <summary>
        /// Holds the controls of one device panel together with its reader thread; readingPanels,
        /// readingPortLabels and readingLabels are indexed in the same order as ports.
        /// </summary>
        private class ChartPanel {
            public Button xButton;
            public FlowLayoutPanel devicePanel;
            public List<TableLayoutPanel> readingPanels; // one panel per port
            /// <summary>
            /// Title label of each port row, at the same index as its row in readingPanels.
            /// </summary>
            public List<Label> readingPortLabels;
            public List<List<Label> > readingLabels; // one label per port per measurement
            public Label deviceLabel;

            /// <summary>
            /// The reader thread also owns the chart; its events are matched back to this panel by
            /// reference in FindChartPanel.
            /// </summary>
            public CurrentReadingThread thread;

            /// <summary>
            /// The order of this collection fixes the row index used by every reading list, while
            /// each element's Port is the 0-based port number on the device.
            /// </summary>
            public PortCollection ports;

            /// <summary>
            /// Turned on by the first device-info event; any later event with this already true
            /// raises the device-swapped warning.
            /// </summary>
            public bool Initialized;

            public ChartPanel() {
                xButton     = null;
                devicePanel = null;
                readingPanels = null;
                readingPortLabels = null;
                readingLabels = null;
                deviceLabel = null;
                thread      = null;
                Initialized = false;
            }
        }

        /// <summary>
        /// These delegates let each handler re-invoke itself on the thread that owns
        /// flowLayoutPanel when called from a worker thread.
        /// </summary>
        private delegate void DownloadCompleteDelegate(TViewDownloadAction action);
        private delegate void LayoutDevicePanelDelegate(ChartPanel cp);
        private delegate void RemoveDelegate(int index);
        private delegate void ShowPlotsToggleDelegate();
        private delegate void UpdateDevicePanelDelegate(ChartPanel cp);
        /// <summary>
        /// Its signature also fits thread_DeviceInfoUpdateEvent, which reuses it for marshalling.
        /// </summary>
        private delegate void thread_CurrentUpdateEventDelegate(CurrentReadingThread sender);

        /// <summary>
        /// List order matches the display order in flowLayoutPanel, and Remove(index) indexes
        /// straight into it.
        /// </summary>
        private      List<ChartPanel> chart_panels; 
        /// <summary>
        /// Each dialog field is set only while that dialog is open and is cleared in its FormClosed
        /// handler.
        /// </summary>
        private      DeviceSelectionWindow _select;
        private      PortSelector          _port;
        /// <summary>
        /// Device chosen in the selection dialog, or -1 after a failed download or once the port
        /// dialog closes; DownloadComplete ignores any action whose device is not this one.
        /// </summary>
        private      int                   _selected_device_data_id;

        private bool _show_plots;

        private List<int> _device_data_ids;

        /// <summary>
        /// Set once closing starts so late download callbacks return without touching the form.
        /// </summary>
        private bool _closing;

        private static object syncRoot = new Object();
        /// <summary>
        /// Volatile so the unlocked first check in Instance sees a window built by another thread.
        /// </summary>
        private static volatile CurrentReadingWindow instance;

        /// <summary>
        /// Only the latest info download counts; completions of older actions are dropped in the
        /// callback.
        /// </summary>
        private TViewDownloadAction _current_action;

        /// <summary>
        /// Items shown in the port dialog; portClosed maps each chosen position back to a port
        /// number through these strings.
        /// </summary>
        private object[]      _available_port_strings;

        private Button toggleButton;
        private Button closeButton;
        private Button addButton;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem removeToolStripMenuItem;
        private FlowLayoutPanel flowLayoutPanel;
        private System.ComponentModel.IContainer components = null;

        private CurrentReadingWindow() {
            // Registering Shutdown means application exit hides and disposes this window even if
            // the user never closed it.
            TViewExit.AddCallback(Shutdown);

            InitializeComponent();
            chart_panels = new List<ChartPanel>();
            _select      = null;
            _port        = null;
            _show_plots  = true;
            _device_data_ids = null;
            _closing     = false;
            FormClosing += CurrentReadingWindow_FormClosing;
            // Mono scales the panel again after the resize that its font scaling raises, and it
            // then covers the buttons: it is sized again once the window shows
            Shown += CurrentReadingWindow_Resize;
        }

        /// <summary>
        /// A failure to hide is ignored and a disposal failure is only printed to the console, so
        /// neither escapes into the exit callback.
        /// </summary>
        private void Shutdown() {
            try {
                Hide();
            } catch {
            }

            try {
                DestroyInstance();
            } catch(Exception e) {
                Console.WriteLine(e.Message + Environment.NewLine + e.StackTrace);
            }
        }

        public static bool IsInitialized {
            get {
                // Reports whether a window exists without creating one, unlike Instance.
                return instance != null;
            }
        }

        // used as singleton accessor for application windows - this prevents two 
        // instances of the window from being created. protected by lockobject to ensure
        // that instance is not created multiple times if multiple threads are used.
        public static CurrentReadingWindow Instance {
            get {
                // Double-checked creation: the second test inside the lock stops two threads that
                // both saw null from building two windows.
                if (instance == null) {
                    lock (syncRoot) {
                    if (instance == null)
                        instance = new CurrentReadingWindow();
                    }
                }
                return instance;
            }
        }

        // used to close current reading window
        public static void DestroyInstance() {
            // Disposal and clearing share the lock with creation, so the next Instance call builds
            // a fresh window.
            lock (syncRoot) {
                if (instance != null) {
                    instance.Dispose();
                    instance = null;
                }
            }
        }

        // if any chart panels have download actions running still, abort those downloads
        public void AbortDownloads() {
            for(int i = 0; i < chart_panels.Count; ++i) {
                ChartPanel cp = chart_panels[i];
                // Null entries and panels without a thread are skipped.
                if (cp != null) {
                    if (cp.thread != null) 
                        cp.thread.AbortDownloading();
                }
            }
        }

        private void CurrentReadingWindow_FormClosing(Object sender, FormClosingEventArgs e) {
            // If another handler already cancelled the close, downloads keep running.
            if (e.Cancel) return;
            _closing = true;
            AbortDownloads();
        }

        private void AddEnabled(bool value) {
            if (value) {
                addButton.Enabled = true;
            }
        else {
                addButton.Enabled = false;
            }
        }

        // make sure chart width is valid
        private int GetWidth() {
            // Enforces a minimum width of 100: a setting of 60 yields 100, while 300 stays 300.
            int result = TView.Properties.Settings.Default.CurrentReadingPanelWidth;
            if (result < 100) result = 100;
            return result;
        }

        // toggles visibility of plots in current reading window
        private void ShowPlotsToggle() {
            // Flips the flag and rebuilds every panel under suspended layout, so the whole window
            // is laid out once after all panels change.
            if (flowLayoutPanel.InvokeRequired) {
                ShowPlotsToggleDelegate d = new ShowPlotsToggleDelegate(ShowPlotsToggle);
                flowLayoutPanel.Invoke(d);
            } else {

                _show_plots = !_show_plots;

                SuspendLayout();
                flowLayoutPanel.SuspendLayout();

                for (int i = 0; i < chart_panels.Count; ++i) 
                    UpdateDevicePanel(chart_panels[i]);

                flowLayoutPanel.ResumeLayout();
                ResumeLayout();
            }
        }

        // constructs the label for the current reading display
        private Label GetReadingLabel() {
            Label new_label = new Label();
            new_label.AutoSize = true;
            // Each call creates a new Font sized from the reading-value setting.
            new_label.Font     = new System.Drawing.Font("Microsoft Sans Serif",
                                                         TView.Properties.Settings.Default.CurrentReadingValueFontSize,
                                                         System.Drawing.FontStyle.Regular,
                                                         System.Drawing.GraphicsUnit.Point,
                                                         ((byte) (0)));
            return new_label;
        }

        // the device panel currently contains the combined device name/chart/current reading display stacked
        // vertically. Any time the device information is updated, or is added initially update those contents
        private void UpdateDevicePanel(ChartPanel cp) {
            // Rebuild order is remove button, device name, chart when plots are shown, then one
            // row per port; rows survive a rebuild unless the reset test below discards them.
            if (flowLayoutPanel.InvokeRequired) {
                UpdateDevicePanelDelegate d = new UpdateDevicePanelDelegate(UpdateDevicePanel);
                flowLayoutPanel.Invoke(d, cp);
            } else {

                // remove chart panel from flow layout panel; the old button and name label go
                // with their font, as new ones are made below
                if (cp.xButton != null) cp.xButton.Dispose();
                // Each rebuild makes a new name label and font, so the old ones are disposed here.
                if (cp.deviceLabel != null) { cp.deviceLabel.Font.Dispose(); cp.deviceLabel.Dispose(); }
                // Clearing also detaches the chart and the reading rows; the rows are not disposed
                // because the loop below may add them back.
                cp.devicePanel.Controls.Clear();

                // add remove button to device panel
                cp.xButton = new Button();
                cp.xButton.Image = Properties.Resources.Ximage;
                cp.xButton.Name = "xButton";
                cp.xButton.Size = new System.Drawing.Size(26, 18);
                // Placed at the panel's current right edge, and the Top|Right anchor keeps it
                // there as the panel grows.
                cp.xButton.Location = new Point(cp.devicePanel.Size.Width - cp.xButton.Size.Width, 0);
                cp.xButton.UseVisualStyleBackColor = true;
                cp.xButton.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
                // The click handler finds the owning panel by comparing this button instance.
                cp.xButton.Click += xButton_Click;
                cp.devicePanel.Controls.Add(cp.xButton);

                // rebuild contents
                int device_index = 0;
                // Takes the last device whose ID matches the thread's device; if none match, the
                // index stays 0.
                for (int i = 0; i < DeviceDatabase.Instance.Devices.Count; ++i) {
                    if (DeviceDatabase.Instance.Devices[i].ID == cp.thread.device_data_id) {
                        device_index = i;
                    } 
                }


                cp.deviceLabel = new Label();
                cp.deviceLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 
                                                                TView.Properties.Settings.Default.CurrentReadingTitleFontSize,
                                                                System.Drawing.FontStyle.Regular, 
                                                                System.Drawing.GraphicsUnit.Point, ((byte)(0)));
                cp.deviceLabel.AutoSize = true;

                cp.deviceLabel.Text     = DeviceDatabase.Instance.DeviceName(cp.thread.device_data_id);

                cp.devicePanel.Controls.Add(cp.deviceLabel);

                // always add label once, ensures a good starting height 
                // for each chart
                if (_show_plots) {
                    // Added after the name label so the top-down panel shows the name, then the
                    // chart, then the rows.
                    cp.thread.Chart.AddToControlCollection(cp.devicePanel.Controls);
                    cp.thread.Chart.Redraw(true);
                }

                // wipe out current labels if number of ports have changed
                if (cp.readingPortLabels == null ||
                    cp.readingPanels == null ||
                    cp.readingLabels == null ||
                    cp.thread.DeviceInfo == null ||
                    cp.ports.Count != cp.readingLabels.Count
                   ) {
                       cp.readingPanels = new List<TableLayoutPanel>();
                       cp.readingPortLabels = new List<Label>();
                       cp.readingLabels = new List<List<Label> >();
                }

                for (int i = 0; i < cp.ports.Count; ++i) {
                    // Only indices past the existing rows get new controls; existing rows keep the
                    // channel labels the current-update handler built.
                    if (i >= cp.readingLabels.Count) {
                        TableLayoutPanel new_panel = new TableLayoutPanel();
                        new_panel.ColumnCount = 2;
                        new_panel.RowCount = 1;
                        new_panel.AutoSize = true;

                        DeviceData device_data = DeviceDatabase.Instance.Devices[device_index];
                        String sensor_name = null;
                        // Ports 0, 1 and 2 take the first three sensor names and any other port
                        // number takes the fourth.
                        if (cp.ports[i].Port == 0) sensor_name = device_data.Port1SensorName;
                        else if (cp.ports[i].Port == 1) sensor_name = device_data.Port2SensorName;
                        else if (cp.ports[i].Port == 2) sensor_name = device_data.Port3SensorName;
                        else sensor_name = device_data.Port4SensorName;

                        cp.readingPanels.Add(new_panel);

                        Label new_port_label = GetReadingLabel();

                        // An empty name or the literal "Name" falls back to a 1-based number, e.g.
                        // Port 2 becomes "Sensor 3: ".
                        if (sensor_name != "" && sensor_name != "Name")
                            new_port_label.Text = sensor_name + ": ";
                        else 
                            new_port_label.Text = "Sensor " + (cp.ports[i].Port + 1) + ": ";
                        cp.readingPortLabels.Add(new_port_label);


                        List<Label> new_port_chan_labels = new List<Label>();
                        Label new_label = GetReadingLabel();
                        // Only the first row shows the waiting text; thread_CurrentUpdateEvent
                        // later replaces each placeholder with one label per channel.
                        if (i == 0) new_label.Text = "Please wait..."; 
                        else new_label.Text = "";

                        new_port_chan_labels.Add(new_label);
                        cp.readingLabels.Add(new_port_chan_labels);

                        // A two-column row: the port title, then the first channel's label.
                        cp.readingPanels[i].Controls.Add(cp.readingPortLabels[i]);
                        cp.readingPanels[i].Controls.Add(cp.readingLabels[i][0]);
                    }

                    // Every row, new or reused, is added back to the panel that the clear above
                    // emptied.
                    cp.devicePanel.Controls.Add(cp.readingPanels[i]);
                }
            }
        }

        private void xButton_Click(Object sender, EventArgs e) { 
            for(int i = 0; i < chart_panels.Count; ++i) {
                // Stops at the first panel whose button is the sender.
                if (chart_panels[i].xButton.Equals(sender)) {
                    RemoveChart(chart_panels[i]);
                    return;
                }
            }
        }

        // rebuilds the layout panel containing the device name, chart, and current readings
        // for a particular device chart/downloading thread
        private void LayoutDevicePanel(ChartPanel cp) {
            // Builds a fresh inner panel, moves the chart out of the old one, fills the new panel
            // through UpdateDevicePanel and appends it at the end of the main panel.
            if (flowLayoutPanel.InvokeRequired) {
                LayoutDevicePanelDelegate d = new LayoutDevicePanelDelegate(LayoutDevicePanel);
                flowLayoutPanel.Invoke(d, cp);
            } else {
                DeviceLinkHandle link_handle = DeviceLinkDatabase.Instance.Get(cp.thread.device_data_id);

                // remove old chart panel from chart collection if it exists before creating a new one...otherwise a phantom chart will appear.
                try {
                    // On a panel's first layout devicePanel is still null, so this access throws
                    // and the empty catch lets layout go on.
                    cp.thread.Chart.RemoveFromControlCollection(cp.devicePanel.Controls);
                } catch {
                }

                // create new layout panel 
                cp.devicePanel = new FlowLayoutPanel();
                // Top-down flow stacks the panel's contents vertically, and GrowAndShrink sizes it
                // to them.
                cp.devicePanel.FlowDirection = FlowDirection.TopDown;
                cp.devicePanel.AutoSize = true;
                cp.devicePanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;

                UpdateDevicePanel(cp);
                flowLayoutPanel.Controls.Add(cp.devicePanel);
            }
        }

        // Resets all layouts s.t. visualization widgets don't overlap
        private void LayoutAllChartPanels() {
            SuspendLayout();
            flowLayoutPanel.SuspendLayout();

            // Clears the main panel and re-adds every panel in list order, so display order
            // follows chart_panels after a removal.
            flowLayoutPanel.Controls.Clear();

            for (int i = 0; i < chart_panels.Count; ++i)
                LayoutDevicePanel(chart_panels[i]);

            flowLayoutPanel.ResumeLayout();
            ResumeLayout();
        }

        // Add a new chart for a TV:
        // Cannot be called in a separate thread as it affects GUI as well as instantiates a download thread
        public void AddChart(int device_data_id, PortCollection ports) {
            // Builds the chart and reader thread, wires its events, then lays out the panel; it
            // touches controls directly, so it must run on the UI thread.
            ChartPanel panel = new ChartPanel();

            string name = DeviceDatabase.Instance.DeviceName(device_data_id);


            ChartData new_chart = new ChartData(name, 0, 0, GetWidth(), TView.Properties.Settings.Default.CurrentReadingChartHeight, false, LegendPos.Bottom, Color.White);
            // Strips the "set_default" entry from the chart's context menu whenever it is built.
            new_chart.GraphContextMenu += cd_GraphContextMenu;
            panel.ports = ports;
            panel.thread = new CurrentReadingThread(device_data_id, new_chart);
            // Ports are set up before the event handlers are attached.
            panel.thread.SetupPorts(ports);
            panel.thread.DeviceInfoUpdateEvent += thread_DeviceInfoUpdateEvent;
            panel.thread.CurrentUpdateEvent += thread_CurrentUpdateEvent;

            SuspendLayout();
            flowLayoutPanel.SuspendLayout();

            // Added to the list before layout so list order and display order stay aligned.
            chart_panels.Add(panel);
            LayoutDevicePanel(panel);

            flowLayoutPanel.ResumeLayout();
            ResumeLayout();
        }

        public bool IsDownloadRunning(int device_data_id) {
            for(int i = 0; i < chart_panels.Count; ++i) {
                // True while any panel for this device has a download not aborted; with two panels
                // on one device, removing one still leaves it true.
                if (chart_panels[i].thread.device_data_id == device_data_id && chart_panels[i].thread.DownloadAborted == false) 
                    return true;
            }

            return false;
        }

        private void cd_GraphContextMenu(ChartData sender, ContextMenuStrip menuStrip) {
            // Searching children as well finds matching items in submenus, and each is removed
            // from whichever strip owns it.
            ToolStripItem[] items = menuStrip.Items.Find("set_default", true);
            for(int i = 0; i < items.Count(); ++i) {
                items[i].Owner.Items.Remove(items[i]);
            }
        }

        // remove a chart from the list, as well as from the main window
        private void RemoveChart(ChartPanel cp) {
            try {
                // A failing abort is ignored so the panel is still removed.
                cp.thread.AbortDownloading();
            } catch {
            }

            SuspendLayout();
            flowLayoutPanel.SuspendLayout();

            // Once removed, later events from its thread find no panel in FindChartPanel and are
            // dropped.
            chart_panels.Remove(cp);
 
            try {
                flowLayoutPanel.Controls.Remove(cp.devicePanel);
            } catch {
            }

            flowLayoutPanel.ResumeLayout();
            ResumeLayout();
        }

        // is passed a thread, finds the corresponding chart_panel
        private ChartPanel FindChartPanel(CurrentReadingThread thread) {
            int index = 0;
            // Linear search by thread reference; returns null when the thread belongs to no panel,
            // e.g. after removal.
            while (index < chart_panels.Count) {
                if (chart_panels[index].thread == thread) {
                    break;
                } 
                index = index + 1;
            }

            if (index >= chart_panels.Count) return null;
            
            return chart_panels[index];
        }

        /// <summary>
        /// The first device-info event only marks the panel initialized. Any later one means a
        /// different device answered, and the user is warned. The reader thread's event is handled
        /// on the UI thread, which owns the panel list and the labels.
        /// </summary>
        private void thread_DeviceInfoUpdateEvent(CurrentReadingThread sender) {
            if (flowLayoutPanel.InvokeRequired) {
                flowLayoutPanel.Invoke(new thread_CurrentUpdateEventDelegate(thread_DeviceInfoUpdateEvent), sender);
                return;
            }
            ChartPanel panel = FindChartPanel(sender);

            if (panel == null) return;

            // previous device is being overwritten so warn user that previous data is lost
            // The boxes are shown by the UI thread: under Mono a message loop on another thread can hang the windows.
            if (panel.Initialized) {
                // Already on the UI thread here, so this runs the message box at once, using the
                // name label text from before the rebuild below.
                Invoke(new Action(() => MessageBox.Show("Device " + panel.deviceLabel.Text + " was swapped with another device.  Old data erased!", 
                                "Device changed", MessageBoxButtons.OK, MessageBoxIcon.Warning)));
            }

            panel.Initialized = true;
            // The rebuild discards and recreates rows whenever device info was missing or the port
            // count changed.
            UpdateDevicePanel(panel);
        }

        /// <summary>
        /// For each port row, shows a waiting text until device and sensor info arrive, otherwise
        /// keeps one label per channel of that port's sensor and fills each with a coloured,
        /// formatted value.
        /// </summary>
        private void thread_CurrentUpdateEvent(CurrentReadingThread sender) { 
            if (flowLayoutPanel.InvokeRequired) {
                thread_CurrentUpdateEventDelegate d = new thread_CurrentUpdateEventDelegate(thread_CurrentUpdateEvent);
                flowLayoutPanel.Invoke(d, sender);
            } else {
                ChartPanel panel = FindChartPanel(sender); 

                // Events for removed panels, or before any current values exist, change nothing.
                if ( panel == null || sender == null || sender.Current == null) return;

                for(int i = 0; i < panel.ports.Count; ++i) { 
                    // Row index i follows the ports order, while port_index is the device port
                    // used for sensor info and values; ports {2} makes row 0 read
                    // SensorInfoList[2].
                    int port_index = panel.ports[i].Port;

                    if (sender.DeviceInfo == null || sender.SensorInfoList == null) 
                        panel.readingLabels[i][0].Text = "Waiting for device to come online";
                    else {
                        // Rebuilds the row when the channel count differs, e.g. the single
                        // placeholder and a two-channel sensor give three columns: title plus two
                        // blank labels.
                        if (sender.SensorInfoList[port_index].Channels.Count != panel.readingLabels[i].Count) {
                            // rebuild label list
                            panel.readingLabels[i] = new List<Label>();

                            // rebuild panel
                            panel.readingPanels[i].Controls.Clear();
                            panel.readingPanels[i].ColumnCount = sender.SensorInfoList[port_index].Channels.Count + 1;
                            panel.readingPanels[i].Controls.Add(panel.readingPortLabels[i]);
                            for(int j = 0; j < sender.SensorInfoList[port_index].Channels.Count; ++j) {
                                Label new_label = GetReadingLabel();
                                new_label.Text = "";
                                panel.readingLabels[i].Add(new_label);
                                panel.readingPanels[i].Controls.Add(panel.readingLabels[i][j]);
                            }
                        } 

                        for(int j = 0; j < sender.SensorInfoList[port_index].Channels.Count; ++j) {
                            DeviceCurrentValue current = sender.Current.GetValue(port_index, j);

                            String to_show = "";
                            if (current != null) {
                                if (current.ValueKnown) {
                                    // Colour reflects alarm state: red for high, blue for low,
                                    // green otherwise.
                                    if (current.Alarm == AlarmLimit.HIGH) panel.readingLabels[i][j].ForeColor = Color.Red;
                                    else if (current.Alarm == AlarmLimit.LOW) panel.readingLabels[i][j].ForeColor = Color.Blue;
                                    else panel.readingLabels[i][j].ForeColor = Color.Green;

                                    double t = current.Value; // convert to F if needed
                                    // Only temperature channels convert, and only when the
                                    // Fahrenheit setting is active.
                                    if (current.ChannelType == DeviceChannelType.DEVICE_CHANNEL_TYPE_TEMPERATURE &&
                                        Temperature.Instance.Setting == Temperature.Units.FAHRENHEIT) {
                                        t = Temperature.CelsiusToFahrenheit(t);
                                    }

                                    switch(current.ChannelType) {
                                        case DeviceChannelType.DEVICE_CHANNEL_TYPE_HUMIDITY:
                                            // Humidity rounds to whole numbers, so 45.6 shows
                                            // "46%"; temperature keeps two decimals, so 21.456
                                            // shows "21.46˚C" in a dot-decimal culture; pressure
                                            // keeps three.
                                            to_show = String.Format("{0:0}", t) + "%";
                                            break;
                                        case DeviceChannelType.DEVICE_CHANNEL_TYPE_PRESSURE:
                                            to_show = String.Format("{0:0.000}", t) + "\"W";
                                            break;
                                        case DeviceChannelType.DEVICE_CHANNEL_TYPE_TEMPERATURE:
                                            to_show = String.Format("{0:0.00}", t) + "˚";
                                            if (Temperature.Instance.Setting == Temperature.Units.FAHRENHEIT) to_show += "F";
                                            else to_show += "C";
                                            break;
                                        default:
                                            to_show = t.ToString();
                                            break;
                                    }
                                } else {
                                    // An unknown value shows the warning on the first channel only
                                    // and leaves the others blank.
                                    if (j == 0) {
                                        panel.readingLabels[i][j].ForeColor = Color.DarkOrange;
                                        to_show = "No signal from sensor!";
                                    }
                                    else to_show = "";
                                }
                            } else {
                                // No value at all for a channel resets it to black and a waiting
                                // text on the first channel.
                                panel.readingLabels[i][j].ForeColor = Color.Black;
                                if (j == 0) to_show = "Waiting for device to come online...";
                                else to_show = "";
                            }

                            panel.readingLabels[i][j].Text = to_show;
                        }
                    }
                }
            }
        }

        // called when the user clicks the "Remove" button on the ContextStripMenu
        private void Remove(int index) {
            // Expects a valid index into chart_panels; it unhooks the thread's events before
            // aborting, then relays every remaining panel.
            if (flowLayoutPanel.InvokeRequired) {
                RemoveDelegate d = new RemoveDelegate(Remove);
                flowLayoutPanel.Invoke(d,index);
            } else {
                ChartPanel cp = chart_panels[index];
                flowLayoutPanel.Controls.Remove(cp.devicePanel);
                cp.thread.DeviceInfoUpdateEvent -= thread_DeviceInfoUpdateEvent;
                cp.thread.CurrentUpdateEvent    -= thread_CurrentUpdateEvent;

                cp.thread.AbortDownloading();
                chart_panels.RemoveAt(index);
                LayoutAllChartPanels(); 
            }
        }

        private void removeToolStripMenuItem_Click(object sender, EventArgs e) {
            for(int i = 0; i < chart_panels.Count; ++i) {
                ChartPanel cp = chart_panels[i];
            }
        }

        // Close Button
        private void closeButton_Click(object sender, EventArgs e) {
            // Clearing the instance first lets the next Instance call build a new window; Close
            // then raises FormClosing, which aborts downloads.
            instance = null;
            Close();
        }

        // after click OK button (or otherwise close down) the port selection window
        // there are three cases: cancel add (do nothing), OK and add new chart set (do stuff), 
        // and error with DTR closing window (warn and do no charting).
        private void portClosed(object sender, FormClosedEventArgs e) {
            AddEnabled(true);
            // The choices are read before the dialog reference is dropped.
            List<int> ports = _port.getSelectedItems();
            _port.Visible   = false;
            _port           = null;

            // An empty selection adds nothing, but the window is still activated and the chosen
            // device reset.
            if (ports.Count > 0) {
                // construct the new chart
                PortCollection pc = new PortCollection();

                int device_index = 0;
                for (int i = 0; i < DeviceDatabase.Instance.Devices.Count; ++i) {
                    if (DeviceDatabase.Instance.Devices[i].ID == _selected_device_data_id) {
                        device_index = i;
                    }
                }

                // Each chosen position maps to a port by matching its text against the stored
                // sensor names, first match wins, else the position itself: "Kitchen" equal to
                // Port3SensorName gives port 2, and an unmatched second item gives 1.
                foreach (int port in ports) {
                    int port_num;
                    if (Convert.ToString(_available_port_strings[port]) == DeviceDatabase.Instance.Devices[device_index].Port1SensorName)
                        port_num = 0;
                    else if (Convert.ToString(_available_port_strings[port]) == DeviceDatabase.Instance.Devices[device_index].Port2SensorName)
                        port_num = 1;
                    else if (Convert.ToString(_available_port_strings[port]) == DeviceDatabase.Instance.Devices[device_index].Port3SensorName)
                        port_num = 2;
                    else if (Convert.ToString(_available_port_strings[port]) == DeviceDatabase.Instance.Devices[device_index].Port4SensorName)
                        port_num = 3;
                    else
                        port_num = port;
                    
                    pc.Add(new PortConfigurationElement(port_num));
                    
                }
                // The device and ports chosen across both dialogs now become one new panel.
                AddChart(_selected_device_data_id, pc);
            } 

            Activate();
            _selected_device_data_id = -1;
        }

        private void selectClosed(object sender, FormClosedEventArgs e) {
            // A negative ID means nothing was chosen, so the Add button is simply re-enabled.
            _selected_device_data_id = _select.getSelectedDevice();
            _select.Visible = false;
            _select = null;
            if (_selected_device_data_id >= 0) {
                DeviceLinkHandle link_handle = DeviceLinkDatabase.Instance.Get(_selected_device_data_id);
                if (link_handle == null) {
                    // The device has no link entry, so no download starts and Add is re-enabled.
                    Debug.status("Device ID " + _selected_device_data_id + " is no longer in the database.");
                    this.AddEnabled(true);
                } else {
                    // Requests both device info and the sensor list; the result arrives in
                    // _current_action_CompleteCallback, and Add stays disabled until that path
                    // ends.
                    _current_action = new TViewDownloadAction(_selected_device_data_id, null);
                    _current_action.DownloadDeviceInfo = true;
                    _current_action.DownloadSensorInfoList = true;
                    _current_action.BeginExecute(_current_action_CompleteCallback);
                    _device_data_ids = null;
                }
            }
            else {
                this.AddEnabled(true);
            }
        }

        private void _current_action_CompleteCallback(TViewDownloadAction action, Exception e) {
            // A window already disposed or closing ignores the completion.
            if (IsDisposed || _closing) return;

            // has the action being reported a completion the one that still active in the GUI
            if (action != _current_action) return;

            if (e != null) {
                Debug.log("Current reading download of device info from " + action.DeviceName + " failed: " + e.Message);

                // The error box appears only if the user is still waiting on this device; setting
                // -1 makes DownloadComplete take its else branch and re-enable Add.
                if (action.DeviceDataID == _selected_device_data_id) {
                    Invoke(new Action(() => MessageBox.Show("Unable to download data from TV.  Check connection.", 
                                    "Error downloading TV data.",
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Error)));

                    _selected_device_data_id = -1;
                }
            }

            // Called on success and failure alike, so the Add button is always restored or the
            // port dialog opened.
            DownloadComplete(action);
        }

        // build port selection dialog after finished querying device
        private void DownloadComplete(TViewDownloadAction action) {
            // Picks the port list source: connected sensors from the sensor list, named or
            // labelled "S/N" plus serial, else numbers 1..NumPorts, else four ports.
            if (InvokeRequired) {
                DownloadCompleteDelegate d = new DownloadCompleteDelegate(DownloadComplete);
                this.Invoke(d, action);
            } else if (action.DeviceDataID == _selected_device_data_id) {
                _device_data_ids = null;

                // use the newer list of sensors if possible (this occurs for all 2.0.0+ loggers)
                if (action.SensorInfoList != null) {
                    List<string> sensors = new List<string>();
                    int index = 0;
                    for (int i = 0; i < action.SensorInfoList.Count(); ++i) {
                        // Disconnected sensors are skipped, so connected A, a disconnected one,
                        // and an unnamed one with serial 55 give ["A", "S/N 55"].
                        if (action.SensorInfoList[i].IsSensorConnected) {
                            if ((String.IsNullOrWhiteSpace(action.SensorInfoList[i].SensorName))) {
                                sensors.Add("S/N " + action.SensorInfoList[i].SerialNumber);
                            }
                            else {
                                sensors.Add(action.SensorInfoList[i].SensorName);
                            }
                            ++index;
                        }
                    }
                    _available_port_strings = new object[index];
                    for(int i = 0; i < index; ++i) {
                        _available_port_strings[i] = sensors[i];
                    }
                } else if (action.DeviceInfo != null) { // use older device info (2.0.0 - are thru dev version)
                    _available_port_strings = new object[action.DeviceInfo.NumPorts];
                    for (int i = 0; i < action.DeviceInfo.NumPorts; ++i)
                        _available_port_strings[i] = (i + 1).ToString();
                } else { // default to 4 ports
                    _available_port_strings = new object[4];
                    for (int i = 0; i < 4; ++i)
                        _available_port_strings[i] = (i + 1).ToString();

                }

                // the following is a hack to handle a situation arising from
                // the segmented download mechanism.  It appears that
                // if the value in GPRS_SET_RX_PREAMBLES is set to 0,
                // the logger can respond with one or more '\r\n' preceding
                // the response string.
                for (int i = 0; i < _available_port_strings.Length; ++i) {
                    // Null entries become their 1-based position as an int; portClosed reads
                    // entries through Convert.ToString, so both kinds compare as text.
                    if (_available_port_strings[i] == null)
                        _available_port_strings[i] = i + 1;
                }

                // The dialog is shown modeless; the flow resumes in portClosed when it closes.
                _port = new PortSelector();
                _port.SetItems(_available_port_strings);

                _port.FormClosed += portClosed;
                _port.Visible = true;
            }
            else {
                // An action for another device, or one marked failed, ends the flow and re-enables
                // Add.
                this.AddEnabled(true);
            }
        }
        
        // "Add" is used to add graphs to the to be active in the graphing window
        private void addButton_Click(object sender, EventArgs e) {
            // Add is disabled while the selection and download steps run, so only one add flow is
            // active at a time.
            _device_data_ids = new List<int>();

            for(int i = 0; i < DeviceDatabase.Instance.Devices.Count; ++i) {
                _device_data_ids.Add(DeviceDatabase.Instance.Devices[i].ID);
            }

            _select = new DeviceSelectionWindow("Select device to add", true);
            AddEnabled(false);
            _select.FormClosed += selectClosed;
            _select.Visible = true;
        }

        // handles "hide plots"/"show plots" toggle button on main window 
        private void toggleButton_Click(object sender, EventArgs e) {
            // The caption names the next action and is set before ShowPlotsToggle flips the flag.
            if (_show_plots) toggleButton.Text = "Show Plots";
            else toggleButton.Text = "Hide Plots";

            toggleButton.Invalidate();

            ShowPlotsToggle();
        }

        private void CurrentReadingWindow_Resize(object sender, EventArgs e) {
            // Leaves a 24-pixel width margin and 58 pixels for the button row; a 775x619 client
            // gives 751x561, the designer size.
            flowLayoutPanel.Size = new Size(this.ClientSize.Width - 24, this.ClientSize.Height - 58);
        }

        protected override void Dispose(bool disposing) {
            // Disposes the designer container, which holds the context menu.
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Buttons are anchored to the bottom, and the flow panel to top, left and right, so its
        /// height depends on the resize handler.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.toggleButton = new Button();
            this.closeButton = new Button();
            this.addButton = new Button();
            this.contextMenuStrip1 = new ContextMenuStrip(this.components);
            this.removeToolStripMenuItem = new ToolStripMenuItem();
            this.flowLayoutPanel = new FlowLayoutPanel();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toggleButton
            // 
            this.toggleButton.Anchor = AnchorStyles.Bottom;
            this.toggleButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.toggleButton.Location = new Point(225, 579);
            this.toggleButton.Name = "toggleButton";
            this.toggleButton.Size = new Size(97, 28);
            this.toggleButton.TabIndex = 0;
            this.toggleButton.Text = "Hide Plots";
            this.toggleButton.UseVisualStyleBackColor = true;
            this.toggleButton.Click += new EventHandler(this.toggleButton_Click);
            // 
            // closeButton
            // 
            this.closeButton.Anchor = AnchorStyles.Bottom;
            this.closeButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.closeButton.Location = new Point(431, 579);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new Size(97, 28);
            this.closeButton.TabIndex = 1;
            this.closeButton.Text = "Close";
            this.closeButton.UseVisualStyleBackColor = true;
            this.closeButton.Click += new EventHandler(this.closeButton_Click);
            // 
            // addButton
            // 
            this.addButton.Anchor = AnchorStyles.Bottom;
            this.addButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.addButton.Location = new Point(328, 579);
            this.addButton.Name = "addButton";
            this.addButton.Size = new Size(97, 28);
            this.addButton.TabIndex = 2;
            this.addButton.Text = "Add";
            this.addButton.UseVisualStyleBackColor = true;
            this.addButton.Click += new EventHandler(this.addButton_Click);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new ToolStripItem[] {
            this.removeToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new Size(118, 26);
            // 
            // removeToolStripMenuItem
            // 
            this.removeToolStripMenuItem.Name = "removeToolStripMenuItem";
            this.removeToolStripMenuItem.Size = new Size(117, 22);
            this.removeToolStripMenuItem.Text = "Remove";
            this.removeToolStripMenuItem.Click += new EventHandler(this.removeToolStripMenuItem_Click);
            // 
            // flowLayoutPanel
            // 
            this.flowLayoutPanel.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this.flowLayoutPanel.AutoScroll = true;
            this.flowLayoutPanel.Location = new Point(12, 12);
            this.flowLayoutPanel.Name = "flowLayoutPanel";
            this.flowLayoutPanel.Size = new Size(751, 561);
            this.flowLayoutPanel.TabIndex = 4;
            // 
            // CurrentReadingWindow
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(775, 619);
            this.Controls.Add(this.flowLayoutPanel);
            this.Controls.Add(this.toggleButton);
            this.Controls.Add(this.addButton);
            this.Controls.Add(this.closeButton);
            this.Name = "CurrentReadingWindow";
            this.Text = "Current Readings";
            this.Resize += new EventHandler(this.CurrentReadingWindow_Resize);
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
