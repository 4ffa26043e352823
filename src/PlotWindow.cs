/*
 * Runs the main window: a tab per chart, the device and time-range controls used to download
 * sensor data onto the selected chart, and the menus that open the other windows. Three lists stay
 * in step by index: _chart_data, tabs and tabControl1.TabPages, so index i names the same chart in
 * all three. Events from the device database, the download list and the status window can arrive
 * off the UI thread, so the handlers that touch controls re-enter themselves through Invoke or
 * BeginInvoke. Child windows disable this form and re-enable it when they close, through
 * childWindowClosed and Enable, which also opens the next waiting device-naming window. The
 * constructor wires all of this, and Form1_Load must then create tabs before the first chart is
 * added.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Ionic.Zip;

namespace TView
{
    public partial class PlotWindow : Form
    {
        /// <summary>
        /// Set only while the window runs in the system tray; leaving tray mode and Dispose both
        /// dispose it.
        /// </summary>
        private NotifyIcon _tray_icon = null;
        /// <summary>
        /// The most recent device manager window. deviceAddWindowClosed reads its result, so it
        /// must still point at the window that raised the close.
        /// </summary>
        private DeviceManagerWindow dm = null;
        /// <summary>
        /// The device selection window now open. deviceSelectionWindowClosed reads the chosen
        /// device from it, and deviceSelectionTarget says what to open next.
        /// </summary>
        private DeviceSelectionWindow dsw = null;
        private AlarmSettings asw = null;
        /// <summary>
        /// The rename window opened by a tab double click; tabRenameClosed reads its text.
        /// </summary>
        private TabRenameWindow trw = null;
        /// <summary>
        /// The move-curves window; EditCurveWindowClosed reads the chosen curves and destination
        /// from it.
        /// </summary>
        private EditCurvesWindow ecw = null;
        /// <summary>
        /// The remove-curves window; RemoveCurveWindowClosed reads the chosen curves from it.
        /// </summary>
        private RemoveCurvesWindow rcw = null;
        /// <summary>
        /// One ChartData per tab, in tab order. Chart_Add_Existing and Chart_Close insert and
        /// remove at the same index here, in tabs and in tabControl1.TabPages.
        /// </summary>
        private List<ChartData> _chart_data = null;
        private DownloadScheduleManager _download_schedule_manager = null;
        private CommunicationDiagnosticsWindow _comm_diag = null;
        private AboutWindow _about = null;
        /// <summary>
        /// Tab background colours, taken in turn by the number of tabs when a chart is added, so
        /// the eighth tab reuses the first colour.
        /// </summary>
        private System.Drawing.Color[] tab_colors = null;
        /// <summary>
        /// Device IDs at the same positions as deviceComboBox.Items. Unnamed devices are skipped
        /// when the combo box is filled, so a combo index can't be used as a database index.
        /// </summary>
        private List<int> _deviceComboBoxIDs;
        /// <summary>
        /// Combo box index of the chosen device, or -1 for none. GetSelectedDeviceDataID maps it
        /// through _deviceComboBoxIDs.
        /// </summary>
        private int _selectedDeviceIndex;
        /// <summary>
        /// Zero-based sensor index, or -1 for all sensors. It is the port combo index minus one,
        /// because item 0 is "All Sensors".
        /// </summary>
        private int _selectedPort;
        /// <summary>
        /// True while code, not the user, writes a date or time picker, so the pickers'
        /// ValueChanged handlers don't switch the range to Custom.
        /// </summary>
        private bool _settingAutoRange;
        /// <summary>
        /// Chart files named on the command line, opened once the user information window first
        /// reports a change, then cleared.
        /// </summary>
        private string[] _args;
        private ToolTip _tip;
        /// <summary>
        /// Devices added without a name, waiting for the naming window one at a time. It is locked
        /// whenever it is read or written.
        /// </summary>
        private List<DeviceData> _new_unnamed_device_queue;
        /// <summary>
        /// ID of the device being named in the current naming window, or -1. After a confirmed
        /// close it picks the device for the backup schedule window.
        /// </summary>
        private int _new_device_id;
        private DownloadButtonState _download_button_state;
        /// <summary>
        /// TabPages in chart order. It is created in myInitializeComponent during Load, so it is
        /// null until then and any code that indexes it must run after Load.
        /// </summary>
        private List<TabPage> tabs;
        /// <summary>
        /// Builds the window's state, subscribes to the shared singletons' events and fills the
        /// device list. Handlers attached here can fire during the constructor, so the fields they
        /// read are set first.
        /// </summary>
        public PlotWindow(string[] args)
        {
            _chart_data = new List<ChartData>();
            
            InitializeComponent();

            // Both chart file dialogs start in the user's documents folder.
            openDataFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            TXVSaveFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            _args = args;
            _tray_icon = null;
            dm = null;
            dsw = null;
            asw = null;
            trw = null;
            ecw = null;
            rcw = null;
            _deviceComboBoxIDs = new List<int>();
            // Set before portComboBox.SelectedIndex below fires portComboBox_Click, so that
            // handler takes the no-device path.
            _selectedDeviceIndex = -1;
            _selectedPort = -1;
            _settingAutoRange = false;
            _tip = new ToolTip();
            _tip.ToolTipTitle = "TIP:";
            _new_device_id = -1;
            Debug.SetHandles(this);
            _new_unnamed_device_queue = new List<DeviceData>();
            // Database events drive the device combo box and the naming queue. The handlers that
            // change controls marshal to the UI thread themselves or through FillDeviceComboBox.
            DeviceDatabase.Instance.DeviceAdded += new DeviceDatabase.DeviceAddedEventHandler(DeviceAddedHandler);
            DeviceDatabase.Instance.DeviceNamed += new DeviceDatabase.DeviceNamedEventHandler(DeviceNamedHandler);
            DeviceDatabase.Instance.DeviceRemoved += new DeviceDatabase.DeviceRemovedEventHandler(DeviceRemovedHandler);
            DeviceDatabase.Instance.DeviceRemoving += new DeviceDatabase.DeviceRemovedEventHandler(DeviceRemovingHandler);
            // Start and completion of any download refresh the scale widgets and the download
            // button.
            TViewDownloadActionList.Instance.Started += new TViewDownloadActionList.StartedDelegate(Instance_Started);
            TViewDownloadActionList.Instance.Complete += new TViewDownloadActionList.CompleteDelegate(Instance_Complete);
            _download_schedule_manager = null;
            _comm_diag = new CommunicationDiagnosticsWindow();
            _about = null;
            // Selects "All Sensors". Through SelectedIndexChanged this runs portComboBox_Click,
            // which sets _selectedPort to -1.
            portComboBox.SelectedIndex = 0;
            // The designer already checked it, so no CheckedChanged is raised and no device info
            // download starts here.
            allDataRadioButton.Checked = true;
            // The combo box is owner drawn (OwnerDrawFixed), so without this handler its items
            // would not be drawn.
            deviceComboBox.DrawItem += new DrawItemEventHandler(deviceComboBox_DrawItem);
            deviceComboBox.SelectedIndex = -1;
            // Range controls and the download button start disabled until a connected device is
            // chosen.
            no_device_selected();
            tab_colors = new Color[7];
            tab_colors[0] = System.Drawing.Color.Coral;
            tab_colors[1] = System.Drawing.Color.Tan;
            tab_colors[2] = System.Drawing.Color.Goldenrod;
            tab_colors[3] = System.Drawing.Color.LightGreen;
            tab_colors[4] = System.Drawing.Color.LightBlue;
            tab_colors[5] = System.Drawing.Color.Thistle;
            tab_colors[6] = System.Drawing.Color.LightPink;
            // With no device chosen yet, UpdateDownloadButton turns this into DOWNLOAD_DISABLED.
            _download_button_state = DownloadButtonState.DOWNLOAD;
            UpdateDownloadButton();

            // Setting the check box raises its CheckedChanged, which writes the same unit back to
            // Temperature. The SettingChanged subscription comes after, so the text boxes are not
            // converted at start.
            if (Temperature.Instance.Setting == Temperature.Units.FAHRENHEIT) displayInFCheckBox.Checked = true; else displayInFCheckBox.Checked = false;
            Temperature.Instance.SettingChanged += new Temperature.SettingChangedDelegate(TemperatureSettingChanged);

            // Same pattern for pressure: the box follows the saved unit before this form listens
            // for unit changes.
            if (Pressure.Instance.Setting == Pressure.Units.HECTOPASCALS) displayInhPaCheckBox.Checked = true; else displayInhPaCheckBox.Checked = false;
            Pressure.Instance.SettingChanged += new Pressure.SettingChangedDelegate(PressureSettingChanged);
            
            UserInfo.Instance.Owner = this;
            // The user information window reports through Changed, which re-enables this form and
            // opens command-line charts.
            UserInfo.Instance.Changed += new UserInfo.ChangedDelegate(userInfoWindowClosed);
            DeviceStatusWindow.Instance.StatusUpdate += new DeviceStatusWindow.StatusUpdateDelegate(StatusUpdate);
            DeviceStatusWindow.Instance.StatusItemAdded += new DeviceStatusWindow.StatusItemAddedDelegate(StatusItemAdded);
            DeviceStatusWindow.Instance.StatusItemDeleted += new DeviceStatusWindow.StatusItemDeletedDelegate(StatusItemDeleted);
            // Applies the current overall status once, since StatusUpdate is otherwise only called
            // on a change.
            StatusUpdate(DeviceStatusWindow.Instance, DeviceStatusWindow.Instance.StatusAll);
            MessageQueue.SetReceiver(DisplayMessage);
            // Passing -1 matches no device, so the first named device, if any, is selected.
            FillDeviceComboBox(-1);
            Debug.status("Searching for devices...");
        }

        private delegate void StatusUpdateDelegate(DeviceStatusWindow window, DeviceStatusWindow.StatusAllEnum new_status);
        /// <summary>
        /// Shows the overall device status on the status button: green "OK", orange "LOW BATT" or
        /// red "ALARM", each with its own font size. Invoke is synchronous, so the caller waits
        /// until the button is updated.
        /// </summary>
        private void StatusUpdate(DeviceStatusWindow window, DeviceStatusWindow.StatusAllEnum new_status)
        {
            if (this.InvokeRequired)
            {
                StatusUpdateDelegate invoker = new StatusUpdateDelegate(StatusUpdate);
                this.Invoke(invoker, window, new_status);
            }
            else
            {
                // The font that a new one replaces is disposed.
                Font old_font = statusButton.Font;
                switch (new_status)
                {
                    case DeviceStatusWindow.StatusAllEnum.OK:
                        statusButton.BackColor = Color.Green;
                        statusButton.Text = "OK";
                        statusButton.Font = new Font("Microsoft Sans Serif", 24, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
                        break;
                    case DeviceStatusWindow.StatusAllEnum.LOW_BATTERY:
                        statusButton.BackColor = Color.Orange;
                        statusButton.Text = "LOW BATT";
                        statusButton.Font = new Font("Microsoft Sans Serif", 18, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
                        break;
                    case DeviceStatusWindow.StatusAllEnum.ALARM:
                        statusButton.BackColor = Color.Red;
                        statusButton.Text = "ALARM";
                        statusButton.Font = new Font("Microsoft Sans Serif", 18, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
                        break;
                }
                // A value that matches no case leaves the button's font as it was, and this check
                // then keeps that font from being disposed while in use.
                if (statusButton.Font != old_font) old_font.Dispose();
            // Any status change also stamps the last-update time.
            StatusUpdated();
            }
        }

        private delegate void StatusUpdatedDelegate();
        /// <summary>
        /// Writes the current local date and time into the last-update label. The IsDisposed check
        /// comes first because Invoke on a disposed form throws.
        /// </summary>
        private void StatusUpdated()
        {
            if (this.IsDisposed) return;
            if (this.InvokeRequired)
            {
                StatusUpdatedDelegate invoker = new StatusUpdatedDelegate(StatusUpdated);
                this.Invoke(invoker);
            }
            else
                lastUpdate.Text = DateTime.Now.ToString();
        }

        /// <summary>
        /// Adding a status item only refreshes the last-update time; the colour changes come
        /// through StatusUpdate.
        /// </summary>
        private void StatusItemAdded(DeviceStatusWindow window, StatusFusion.CommonEvent item)
        {
            StatusUpdated();
        }
        /// <summary>
        /// Deleting a status item likewise only refreshes the last-update time.
        /// </summary>
        private void StatusItemDeleted(DeviceStatusWindow window, StatusFusion.CommonEvent item)
        {
            StatusUpdated();
        }

        /// <summary>
        /// Closes every chart before the window goes, each with its own save prompt. Each
        /// successful Chart_Close removes the selected chart and selects a neighbour. Cancelling
        /// any prompt cancels the form close, but the charts already closed stay closed.
        /// </summary>
        private void PlotWindow_FormClosing(object sender, FormClosingEventArgs e)
        {
            while (_chart_data.Count > 0)
                if (!Chart_Close(true))
                {
                    e.Cancel = true;
                    return;
                }
            // The window is hidden before the shutdown runs, so it doesn't stay on screen
            // meanwhile.
            this.Hide();
            TViewExit.Shutdown();
        }

        /// <summary>
        /// Registered with MessageQueue in the constructor as the receiver; it asks each message to
        /// show itself.
        /// </summary>
        public void DisplayMessage(Message message)
        {
            message.Show();
        }

        // Return the currently selected tab, or -1 if no tab is selected.
        private int SelectedChartIndex
        {
            // Returns -1 when the control reports an index outside its tabs and when reading the
            // index throws, so callers only test for a negative value.
            get
            {
                int result;

                try
                {
                    result = tabControl1.SelectedIndex;
                    if ((result < 0) || (result >= tabControl1.TabCount)) return -1;
                }
                catch
                {
                    return -1;
                }
                return result;
            }
            // Setting rejects any index outside the current tabs by throwing, so the selection
            // never moves to a tab that doesn't exist.
            set
            {
                if ((value < 0) || (value >= tabControl1.TabCount))
                    throw new Exception("Unable to set tab to invalid index");
                this.tabControl1.SelectedIndex = value;
            }
        }

        /// <summary>
        /// Relies on _chart_data being in tab order; it is null when no tab is selected.
        /// </summary>
        private ChartData SelectedChart
        {
            get
            {
                int index = SelectedChartIndex;
                if (index < 0) return null;
                else return _chart_data[index];
            }
        }

        private delegate void FillDeviceComboBoxDelegate(int selected_device_data_id);
        /// <summary>
        /// Rebuilds the device list from the database, skipping unnamed devices, and reselects the
        /// given device. For devices A (ID 3), unnamed (ID 5) and B (ID 7) with 7 requested, the
        /// items are A and B, the IDs are 3 and 7, and index 1 is chosen. An ID that isn't listed
        /// selects index 0.
        /// </summary>
        private void FillDeviceComboBox( int selected_device_data_id )
        {
            if (deviceComboBox.InvokeRequired)
            {
                FillDeviceComboBoxDelegate invoker = new FillDeviceComboBoxDelegate(FillDeviceComboBox);
                // Invoke, not BeginInvoke, so the list is rebuilt before the caller goes on.
                deviceComboBox.Invoke(invoker,selected_device_data_id);
            }
            else
            {
                int index_to_select = 0;
                deviceComboBox.Items.Clear();
                _deviceComboBoxIDs.Clear();
                for (int index = 0; index < DeviceDatabase.Instance.Devices.Count; index++)
                {
                    DeviceData data = DeviceDatabase.Instance.Devices[index];
                    if (data.Name == null) continue;
                    deviceComboBox.Items.Add(data.Name);
                    _deviceComboBoxIDs.Add(data.ID);
                    if (data.ID == selected_device_data_id)
                        index_to_select = deviceComboBox.Items.Count - 1;
                }

                // After Clear the index is -1, so setting it raises deviceComboBoxSelectedChanged,
                // which records _selectedDeviceIndex. With no items no event comes, so the index
                // is cleared here.
                if (deviceComboBox.Items.Count > 0)
                {
                    deviceComboBox.SelectedIndex = index_to_select;
                }
                else _selectedDeviceIndex = -1;
            }
        }

        /// <summary>
        /// Returns -1 for no selection or for an index past the end of the ID list.
        /// </summary>
        private int GetSelectedDeviceDataID()
        {
            int device_data_index = _selectedDeviceIndex;
            if ((device_data_index < 0) || (device_data_index >= _deviceComboBoxIDs.Count)) return -1;
            return _deviceComboBoxIDs[device_data_index];
        }

        private int GetSelectedPort()
        {
            return _selectedPort;
        }

        /// <summary>
        /// Opens the naming window for the oldest unnamed device, one window at a time, and
        /// disables this form until it closes. Nothing opens while the user information window is
        /// waiting. Enable calls this again after each child window closes, so the queue drains one
        /// device per close.
        /// </summary>
        private void CheckUnnamedDeviceQueue()
        {
            lock (_new_unnamed_device_queue)
            {
                if (!UserInfo.Instance.WaitingOnUser)
                {
                    if (_new_unnamed_device_queue.Count > 0)
                    {
                        // Recorded so deviceAddWindowClosed can open the backup schedule for this
                        // device once it is named.
                        _new_device_id = _new_unnamed_device_queue[0].ID;
                        dm = new DeviceManagerWindow(_new_unnamed_device_queue[0]);
                        _new_unnamed_device_queue.RemoveAt(0);
                        dm.Visible = true;
                        dm.Owner = this;
                        dm.FormClosed += new System.Windows.Forms.FormClosedEventHandler(childWindowClosed);
                        // deviceAddWindowClosed reads dm, so dm must not be replaced before this
                        // window closes.
                        dm.FormClosed   += new System.Windows.Forms.FormClosedEventHandler(deviceAddWindowClosed);
                        this.Enabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Draws device names in black when the device has a live link and in light gray when it is
        /// not connected. The index is negative when no item is being drawn.
        /// </summary>
        private void deviceComboBox_DrawItem( object sender, DrawItemEventArgs e )
        {
            if ( e.Index < 0 ) return;
            Brush brush = Brushes.Black;
            if ( DeviceLinkDatabase.Instance.Get(_deviceComboBoxIDs[e.Index]) == null ) brush = Brushes.LightGray;
            Font font = deviceComboBox.Font;
            string text = (string)deviceComboBox.Items[e.Index];
            e.Graphics.DrawString(text, font, brush, e.Bounds);
        }
        
        /// <summary>
        /// Naming a device rebuilds the list and selects it. FillDeviceComboBox does the UI-thread
        /// marshalling.
        /// </summary>
        private void DeviceNamedHandler( DeviceDatabase sender, int device_data_id )
        {
            DeviceData data = DeviceDatabase.Instance.Get(device_data_id);
            if (data.Name == null) return;
            FillDeviceComboBox(device_data_id);
        }
        
        private delegate void DeviceAddedHandlerDelegate(DeviceDatabase sender, int device_data_id);
        /// <summary>
        /// An unnamed device joins the naming queue; the naming window opens now only if no child
        /// window has this form disabled, otherwise Enable opens it later. A named device is listed
        /// and selected, and its link's block-complete event is watched so the scale widgets track
        /// arriving curves.
        /// </summary>
        private void DeviceAddedHandler( DeviceDatabase sender, int device_data_id )
        {
            if (this.InvokeRequired)
            {
                DeviceAddedHandlerDelegate invoker = new DeviceAddedHandlerDelegate(DeviceAddedHandler);
                this.Invoke(invoker, sender, device_data_id);
            }
            else
            {
                DeviceData data = DeviceDatabase.Instance.Get(device_data_id);
                if (data.Name == null)
                {
                    lock (_new_unnamed_device_queue)
                    {
                        _new_unnamed_device_queue.Add(data);
                    }
                    if (this.Enabled) CheckUnnamedDeviceQueue();
                }
                else
                {
                    FillDeviceComboBox(device_data_id);
                    DeviceLinkHandle handle = DeviceLinkDatabase.Instance.Get(device_data_id);
                    if (handle != null)
                    {
                        DeviceLink link = handle.DeviceLink;
                        link.DownloadBlockComplete += new DeviceLink.DownloadCompleteDelegate(link_DownloadBlockComplete);
                    }
                }
            }
        }
        
        /// <summary>
        /// Both calls marshal themselves, so this can run on any thread.
        /// </summary>
        void Instance_Started(TViewDownloadAction action)
        {
            if (this.IsDisposed) return;
            SetScaleEnabled();
            UpdateDownloadButton();
        }
        
        /// <summary>
        /// Only a completed, successful, unaborted action for the device now selected updates the
        /// port list and the pickers from its sensor list. The scale widgets and button are
        /// refreshed for every action.
        /// </summary>
        void Instance_Complete(TViewDownloadAction action)
        {
            if (this.IsDisposed) return;
            DeviceLinkHandle link_handle = DeviceLinkDatabase.Instance.Get(GetSelectedDeviceDataID());
            if (GetSelectedDeviceDataID() == action.DeviceDataID)
            {
                if (action.Exception == null)
                {
                    if (!action.Aborted)
                    {
                        if (action.SensorInfoList != null)
                        {
                            UpdateNumberOfPorts(action.SensorInfoList.Count());
                            UpdateDateTimePickers(action.SensorInfoList);
                        }
                    }
                }
            }
            SetScaleEnabled();
            UpdateDownloadButton();
        }

        /// <summary>
        /// Each downloaded block can add curves, so the scale widgets are rechecked.
        /// </summary>
        private void link_DownloadBlockComplete(DeviceLink sender, DeviceDownloadInfo info, Exception e)
        {
            if (this.IsDisposed) return;
            SetScaleEnabled();
        }
        
        /// <summary>
        /// Refilling with -1 selects the first remaining named device.
        /// </summary>
        private void DeviceRemovedHandler( DeviceDatabase sender, int device_data_id )
        {
            if (this.IsDisposed) return;
            FillDeviceComboBox(-1);
        }

        private void DeviceRemovingHandler(DeviceDatabase sender, int device_data_id)
        {
            if (this.IsDisposed) return;
        }

        private delegate void MessageBoxCallback(String text, String caption, MessageBoxButtons buttons, MessageBoxIcon icon);
        /// <summary>
        /// Shows a message box on the UI thread. When the form is disposed it can't marshal, so the
        /// box is shown on the calling thread.
        /// </summary>
        private void MessageBoxShow(String text, String caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            if (this.InvokeRequired && !this.IsDisposed)
            {
                MessageBoxCallback callback = new MessageBoxCallback(MessageBoxShow);
                this.Invoke(callback, text, caption, buttons, icon);
            }
            else
            {
                System.Windows.Forms.MessageBox.Show(text, caption, buttons, icon);
            }
        }

        private delegate void DebugDelegate( string text );

        private delegate void SetScaleEnabledDelegate();
        /// <summary>
        /// Enables each axis's min, max and auto-scale controls only when the selected chart has an
        /// axis of that type. For example, a chart with only temperature curves enables the
        /// temperature group and disables RH and pressure. BeginInvoke lets the caller return
        /// without waiting.
        /// </summary>
        private void SetScaleEnabled()
        {
            if (this == null || this.IsDisposed) return;

            if (this.InvokeRequired)
            {
                SetScaleEnabledDelegate callback = new SetScaleEnabledDelegate(SetScaleEnabled);
                this.BeginInvoke(callback);
            }
            else
            {
                ChartData chart = SelectedChart;
                if (chart == null)
                {
                    maxTemperatureTextBox.Enabled = false;
                    minTemperatureTextBox.Enabled = false;
                    autoScaleTemperatureButton.Enabled = false;
                    maxRHTextBox.Enabled = false;
                    minRHTextBox.Enabled = false;
                    autoScaleRHButton.Enabled = false;
                    maxPressureTextBox.Enabled = false;
                    minPressureTextBox.Enabled = false;
                    autoScalePressureButton.Enabled = false;
                }
                else
                {
                    if (chart.GetAxis(DeviceChannelType.DEVICE_CHANNEL_TYPE_TEMPERATURE) != null)
                    {
                        maxTemperatureTextBox.Enabled = true;
                        minTemperatureTextBox.Enabled = true;
                        autoScaleTemperatureButton.Enabled = true;
                    }
                    else
                    {
                        maxTemperatureTextBox.Enabled = false;
                        minTemperatureTextBox.Enabled = false;
                        autoScaleTemperatureButton.Enabled = false;
                    }

                    if (chart.GetAxis(DeviceChannelType.DEVICE_CHANNEL_TYPE_HUMIDITY) != null)
                    {
                        maxRHTextBox.Enabled = true;
                        minRHTextBox.Enabled = true;
                        autoScaleRHButton.Enabled = true;
                    }
                    else
                    {
                        maxRHTextBox.Enabled = false;
                        minRHTextBox.Enabled = false;
                        autoScaleRHButton.Enabled = false;
                    }

                    if (chart.GetAxis(DeviceChannelType.DEVICE_CHANNEL_TYPE_PRESSURE) != null)
                    {
                        maxPressureTextBox.Enabled = true;
                        minPressureTextBox.Enabled = true;
                        autoScalePressureButton.Enabled = true;
                    }
                    else
                    {
                        maxPressureTextBox.Enabled = false;
                        minPressureTextBox.Enabled = false;
                        autoScalePressureButton.Enabled = false;
                    }
                }
            }
        }

        // Enable/disable scale widgets depending on number of curves.  Enable/disable "Remove a plot from graph" context menu option on charts.
        private void ChartCurveMod(ChartData sender)
        {
            // The curve count just changed, so the scale controls are rechecked first.
            SetScaleEnabled();
            try
            {
                // Removing before adding keeps at most one subscription, so the curve items are
                // not added to the menu twice.
                sender.GraphContextMenu -= GraphContextMenuCurveItems;
            }
            catch { }
            // Only a chart that has curves offers the remove and move items.
            if (sender.CurveCount > 0) sender.GraphContextMenu += GraphContextMenuCurveItems;
        }

        // Modify the chart area context menu to have options that depend on curves
        void GraphContextMenuCurveItems(ChartData chart_data, ContextMenuStrip menu_strip)
        {
            // Called when ChartData raises GraphContextMenu with the menu being built, and appends
            // two items to it. The Tag values match the Name values.
            ToolStripMenuItem item = new ToolStripMenuItem();
            item.Name = "remove_curve";
            item.Tag = "remove_curve";
            item.Text = "Remove a Plot from Graph";
            item.Click += RemoveCurveFromGraph;
            menu_strip.Items.Add(item);
            
            item = new ToolStripMenuItem();
            item.Name = "move_curve";
            item.Tag = "move_curve";
            item.Text = "Move a Plot to Another Graph";
            item.Click += MoveCurve;
            menu_strip.Items.Add(item);
        }

        /// <summary>
        /// Opens the move-curves window with the selected chart's curve names and the names of
        /// every other tab. The selected tab is left out of that list, so EditCurveWindowClosed has
        /// to shift the chosen index back past it.
        /// </summary>
        void MoveCurve(object sender, EventArgs e)
        {
            ecw = new EditCurvesWindow();
            List<string> curve_names;
            List<string> existing_charts = new List<string>();
            for (int i = 0; i < tabControl1.TabPages.Count; i++)
            {
                if (i == SelectedChartIndex) continue;
                TabPage page = tabControl1.TabPages[i];
                existing_charts.Add(page.Text);
            }

            ChartData chart = SelectedChart;
            if (chart == null) return;
            curve_names = chart.GetCompleteCurveNames();
            ecw.Setup(curve_names, existing_charts);
            ecw.Visible = true;
            ecw.FormClosed += new System.Windows.Forms.FormClosedEventHandler(childWindowClosed);
            ecw.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.EditCurveWindowClosed);
            this.Enabled = false;
        }

        /// <summary>
        /// Opens the remove-curves window for the selected chart and disables this form until it
        /// closes.
        /// </summary>
        void RemoveCurveFromGraph(object sender, EventArgs e)
        {
            rcw = new RemoveCurvesWindow();
            List<string> curve_names;
            ChartData chart = SelectedChart;
            if (chart == null) return;
            curve_names = chart.GetCompleteCurveNames();
            rcw.Setup(curve_names);
            rcw.Visible = true;
            rcw.FormClosed += new System.Windows.Forms.FormClosedEventHandler(childWindowClosed);
            rcw.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.RemoveCurveWindowClosed);
            this.Enabled = false;
        }

        /// <summary>
        /// Adds an empty chart named one past the highest "Chart N" title. For titles "Chart 1",
        /// "Chart 3" and "Data" it finds 3 and names the new chart "Chart 4"; with no charts it
        /// gives "Chart 1". A title whose suffix isn't a number makes Convert throw and is skipped.
        /// </summary>
        private void Chart_Add(int index)
        {
            int i = 0;
            for (int j = 0; j < _chart_data.Count; j++)
            {
                string name = _chart_data[j].Title;
                if (name.Length <= 6 || name.Substring(0, 6) != "Chart ") continue;
                try
                {
                    int x = Convert.ToInt32(name.Substring(6));
                    if (x > i)
                    {
                        i = x;
                    }
                }
                catch
                {
                }
            }
            i++;

            String tab_name = "Chart " + i.ToString();

            // Legend visibility and position come from the View menu's current checks. SetSize
            // resizes the chart once its tab exists.
            ChartData chart_data = new ChartData(tab_name, 6, 6, 750-2, 540-89, getLegendVisible(), getLegendPosition(), Color.Yellow);
            Chart_Add_Existing(chart_data, index);
        }

        /// <summary>
        /// Inserts the chart at the same index in _chart_data, tabs and the tab control, and
        /// selects it. It indexes tabs, so it can only run after Form1_Load has created that list.
        /// </summary>
        private void Chart_Add_Existing( ChartData cd, int index )
        {
            // Adding or removing a curve reruns ChartCurveMod, which keeps the scale widgets and
            // context menu in step with the curve count.
            cd.CurveAdded += new ChartData.CurveAddedHandler(this.ChartCurveMod);
            cd.CurveRemoved += new ChartData.CurveRemovedHandler(this.ChartCurveMod);
            _chart_data.Insert(index, cd);
            TabPage tabPage = new TabPage();
            cd.AddToControlCollection(tabPage.Controls);
            tabPage.Location = new System.Drawing.Point(4, 22);
            // The name comes from the index at insertion and isn't changed when later inserts
            // shift the tabs.
            tabPage.Name = "tabPage" + index.ToString();
            tabPage.Padding = new System.Windows.Forms.Padding(3);
            tabPage.Size = new System.Drawing.Size(758, 488);
            tabPage.TabIndex = 0;
            tabPage.Text = cd.Title;
            tabPage.UseVisualStyleBackColor = true;
            // Counted before insertion: the first tab gets Coral and the eighth gets Coral again.
            tabPage.BackColor = tab_colors[tabControl1.Controls.Count % tab_colors.Length];
            _tip.SetToolTip(tabPage, "Double click the tab to change the chart name.");
            tabs.Insert(index, tabPage);
            tabControl1.TabPages.Insert(index, tabPage);

            // Once Load has attached tabControl1_SelectedIndexChanged, this also clears the scale
            // text boxes.
            tabControl1.SelectedIndex = index;
            NumChartsUpdated();
            SetSize();
        }

        /// <summary>
        /// Closes a chart, asking about saving first. It returns true when closed or when the index
        /// is invalid, and false when the user cancels. A chart with a file and changes is offered
        /// a save to that file; a never-saved chart with curves is offered Save As; any other chart
        /// closes without asking.
        /// </summary>
        private bool Chart_Close(int index, bool ask_user)
        {
            if ((index < 0) || (index >= _chart_data.Count)) return true;

            int selected_index = SelectedChartIndex;
            if (_chart_data[index].Filename != null && _chart_data[index].Modified)
            {
                DialogResult result = MessageBox.Show("Save changes to " + _chart_data[index].Filename + "?", "Save chart?", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                if (result == DialogResult.Yes)
                    txv.write(_chart_data[index], _chart_data[index].Filename);
                else if (result == DialogResult.Cancel)
                    return false;
            }
            else if (_chart_data[index].Filename == null && _chart_data[index].CurveCount > 0)
            {
                DialogResult result = MessageBox.Show("The chart you are closing is not saved.  Would you like to save it before closing it?", "Chart will be lost!", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation);
                // Yes to panic and want to save
                if (result == DialogResult.Yes)
                {
                    // SaveChartMenuItem_Click shows the save dialog for the selected chart. If the
                    // dialog is cancelled or the write fails, Filename stays null, and the user is
                    // asked again.
                    SaveChartMenuItem_Click(this, null);
                    if (_chart_data[index].Filename == null)
                    {
                        result = MessageBox.Show("Chart not saved.  Close anyway?", "Chart will be lost!", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
                        if (result != DialogResult.Yes)
                            return false;
                    }
                }
                // No to panic and still want to cancel
                else if (result == DialogResult.Cancel) return false;
            }

            // The tab and its ChartData are removed at the same index, so the lists stay in step.
            tabControl1.Controls.RemoveAt(index);
            tabs.RemoveAt(index);
            _chart_data.RemoveAt(index);
            // Fixes the selection only when the closed tab was at or before it. The tab now at the
            // closed index is chosen, or the one before it when the last tab was closed. For three
            // charts with the last one selected and closed, index 2 is no longer valid, so index 1
            // is chosen.
            if (selected_index >= index)
            {
                if (index < _chart_data.Count)
                    tabControl1.SelectedIndex = index;
                else if (0 < _chart_data.Count)
                    tabControl1.SelectedIndex = index - 1;
            }
            NumChartsUpdated();
            return true;
        }

        /// <summary>
        /// Closes the selected chart; with none selected, the index is -1 and the call returns true
        /// without doing anything.
        /// </summary>
        private bool Chart_Close( bool ask_user )
        {
            return Chart_Close(SelectedChartIndex, ask_user);
        }

        /// <summary>
        /// Save, Close and Print need a chart, so they follow the tab count. The button and scale
        /// widgets depend on the selected chart too.
        /// </summary>
        void NumChartsUpdated()
        {
            UpdateDownloadButton();
            SetScaleEnabled();
            if (tabControl1.TabCount == 0)
            {
                SaveChartMenuItem.Enabled = false;
                CloseChartMenuItem.Enabled = false;
                printChartToolStripMenuItem.Enabled = false;
            }
            else
            {
                SaveChartMenuItem.Enabled = true;
                CloseChartMenuItem.Enabled = true;
                printChartToolStripMenuItem.Enabled = true;
            }
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            // Mono raises Load again when Run in System Tray recreates the window's handle
            if (tabs != null) return;
            // Creates tabs, which Chart_Add uses, so it has to come first.
            myInitializeComponent();
            Chart_Add(0);
            this.tabControl1.SelectedIndex = 0;
            // Owner drawing lets tabControl1_DrawItem paint each tab header in its page's colour.
            this.tabControl1.DrawMode = TabDrawMode.OwnerDrawFixed;
            // Attached after the first chart is added, so adding it doesn't clear the scale boxes.
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            // Force user to set up authentication, once the window is shown: under Mono a window
            // disabled before it is first shown gets no clicks
            Shown += (shown_sender, shown_e) =>
            {
                ChangeUserInformationToolStripMenuItem_Click(this, null);
                UserInfo.Instance.cancelButton_Click(this, null);
            };
            // Sizes the tab control and the first chart to the window as it is loaded.
            SetSize();
        }

        /// <summary>
        /// Clearing a non-empty scale box raises its TextChanged, which sees the empty text and
        /// unlocks that limit on the newly selected chart. The pressure boxes are not cleared here.
        /// </summary>
        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            maxTemperatureTextBox.Clear();
            minTemperatureTextBox.Clear();
            maxRHTextBox.Clear();
            minRHTextBox.Clear();
            UpdateDownloadButton();
        }

        private void Form1_Resize(object sender, EventArgs e)
        {
            SetSize();
        }

        /// <summary>
        /// Fits the tab control to the window, leaving 242 pixels across and 300 down for the other
        /// controls, but never smaller than AutoScrollMinSize allows. A 1077×895 window gives
        /// 835×595, and a 900×700 window falls back to 990−242 by 745−300, that is 748×445. Each
        /// chart then fills its page less a 10-pixel margin.
        /// </summary>
        private void SetSize()
        {
            int new_tab_control_width = this.Size.Width -242;
            int new_tab_control_height = this.Size.Height - 300;
            if (this.Size.Width <= this.AutoScrollMinSize.Width)
                new_tab_control_width = this.AutoScrollMinSize.Width - 242;
            if (this.Size.Height <= this.AutoScrollMinSize.Height)
                new_tab_control_height = this.AutoScrollMinSize.Height - 300;
            tabControl1.Size = new Size(new_tab_control_width, new_tab_control_height);
            // The loop reads tabs only when charts exist, which is only after Load, so Resize
            // events raised earlier don't touch the null list.
            for (int i = 0; i < _chart_data.Count; i++)
            {
                TabPage page = tabs[i];
                _chart_data[i].SetSize(10, 10, page.Width - 20, page.Height - 20);
            }
        }

        /// <summary>
        /// Writes status text into the status bar. BeginInvoke keeps background callers from
        /// blocking, and nothing is written once the form is disposed or shutdown has begun.
        /// </summary>
        public void debug( string text )
        {
            if ((this.IsDisposed) || (TViewExit.ShuttingDown)) return;
            if ( this.InvokeRequired )
            {
                DebugDelegate invoker = new DebugDelegate(debug);
                this.BeginInvoke(invoker, text);
            }
            else
                toolStripStatusText.Text = text;
        }

        /// <summary>
        /// Runs on every edit. Empty text unlocks the minimum. Any other text is read in the
        /// displayed unit, turned into Celsius when Fahrenheit is shown, and locked only if it is
        /// not above the current maximum. In Fahrenheit, "50" becomes 10 °C and is ignored if the
        /// maximum is 5 °C. Partial text such as "-" fails to parse, and its message goes to the
        /// status bar.
        /// </summary>
        private void minTemperatureTextBox_TextChanged(object sender, EventArgs e)
        {
            ChartData chart = SelectedChart;
            if (chart == null) return;
            if (minTemperatureTextBox.Text.Trim() == "")
            {
                chart.UnlockMin(DeviceChannelType.DEVICE_CHANNEL_TYPE_TEMPERATURE);
            }
            else
            {
                try
                {
                    double t = Convert.ToDouble(minTemperatureTextBox.Text);
                    // Limits are kept in Celsius whatever unit is displayed.
                    if (Temperature.Instance.Setting == Temperature.Units.FAHRENHEIT) t = Temperature.FahrenheitToCelsius(t);

                    if (t > chart.GetMax(DeviceChannelType.DEVICE_CHANNEL_TYPE_TEMPERATURE))
                    {
                        Debug.status("Ignoring temperature min, " + t.ToString() + " > " + chart.GetMax(DeviceChannelType.DEVICE_CHANNEL_TYPE_TEMPERATURE).ToString());
                        return;
                    }
                    chart.LockMin(DeviceChannelType.DEVICE_CHANNEL_TYPE_TEMPERATURE, t);
                    Debug.status("Set Temperature Y axis min to " + t.ToString());
                }
                catch (FormatException except)
                {
                    Debug.status(except.Message);
                }
            }
        }
        /// <summary>
        /// The same rules for the maximum: empty text unlocks it, and a value below the current
        /// minimum is ignored. In Fahrenheit, "32" becomes 0 °C and is refused if the minimum is 2
        /// °C.
        /// </summary>
        private void maxTemperatureTextBox_TextChanged(object sender, EventArgs e)
        {
            ChartData chart = SelectedChart;
            if (chart == null) return;
            if (maxTemperatureTextBox.Text.Trim() == "")
            {
                chart.UnlockMax(DeviceChannelType.DEVICE_CHANNEL_TYPE_TEMPERATURE);
            }
            else
            {
                try
                {
                    double t = Convert.ToDouble(maxTemperatureTextBox.Text);
                    if (Temperature.Instance.Setting == Temperature.Units.FAHRENHEIT) t = Temperature.FahrenheitToCelsius(t);

                    if (t < chart.GetMin(DeviceChannelType.DEVICE_CHANNEL_TYPE_TEMPERATURE))
                    {
                        Debug.status("Ignoring temperature max, " + t.ToString() + " < " + chart.GetMin(DeviceChannelType.DEVICE_CHANNEL_TYPE_TEMPERATURE).ToString());
                        return;
                    }
                    chart.LockMax(DeviceChannelType.DEVICE_CHANNEL_TYPE_TEMPERATURE, t);
                    Debug.status("Set Temperature Y axis max to " + t.ToString());
                }
                catch (FormatException except)
                {
                    Debug.status(except.Message);
                }
            }
        }
        /// <summary>
        /// Emptying the boxes raises their TextChanged, which unlocks both limits; the axis is then
        /// set to scale itself at both ends.
        /// </summary>
        private void autoScaleTemperatureButton_Click(object sender, EventArgs e)
        {
            ChartData chart = SelectedChart;
            if (chart == null) return;
            minTemperatureTextBox.Text = "";
            maxTemperatureTextBox.Text = "";
            chart.SetMinAuto(DeviceChannelType.DEVICE_CHANNEL_TYPE_TEMPERATURE, true);
            chart.SetMaxAuto(DeviceChannelType.DEVICE_CHANNEL_TYPE_TEMPERATURE, true);
            Debug.status("Auto scaled temperature axis");
        }
        /// <summary>
        /// Relative humidity limits are taken as typed, with no unit conversion, and a minimum
        /// above the current maximum is ignored.
        /// </summary>
        private void minRHTextBox_TextChanged(object sender, EventArgs e)
        {
            ChartData chart = SelectedChart;
            if (chart == null) return;
            if (minRHTextBox.Text.Trim() == "")
            {
                chart.UnlockMin(DeviceChannelType.DEVICE_CHANNEL_TYPE_HUMIDITY);
            }
            else
            {
                try
                {
                    double t = Convert.ToDouble(minRHTextBox.Text);
                    if (t > chart.GetMax(DeviceChannelType.DEVICE_CHANNEL_TYPE_HUMIDITY))
                    {
                        Debug.status("Ignoring RH min, " + t.ToString() + " > " + chart.GetMax(DeviceChannelType.DEVICE_CHANNEL_TYPE_HUMIDITY).ToString());
                        return;
                    }
                    chart.LockMin(DeviceChannelType.DEVICE_CHANNEL_TYPE_HUMIDITY, t);
                    Debug.status("Set RH Y axis min to " + t.ToString());
                }
                catch (FormatException except)
                {
                    Debug.status(except.Message);
                }
            }
        }
        /// <summary>
        /// RH maximum, taken as typed; a value below the current minimum is ignored.
        /// </summary>
        private void maxRHTextBox_TextChanged(object sender, EventArgs e)
        {
            ChartData chart = SelectedChart;
            if (chart == null) return;
            if (maxRHTextBox.Text.Trim() == "")
            {
                chart.UnlockMax(DeviceChannelType.DEVICE_CHANNEL_TYPE_HUMIDITY);
            }
            else
            {
                try
                {
                    double t = Convert.ToDouble(maxRHTextBox.Text);
                    if (t < chart.GetMin(DeviceChannelType.DEVICE_CHANNEL_TYPE_HUMIDITY))
                    {
                        Debug.status("Ignoring RH max, " + t.ToString() + " < " + chart.GetMin(DeviceChannelType.DEVICE_CHANNEL_TYPE_HUMIDITY).ToString());
                        return;
                    }
                    chart.LockMax(DeviceChannelType.DEVICE_CHANNEL_TYPE_HUMIDITY, t);
                    Debug.status("Set RH Y axis max to " + t.ToString());
                }
                catch (FormatException except)
                {
                    Debug.status(except.Message);
                }
            }
        }
        /// <summary>
        /// Clears both RH boxes, which unlocks the limits, then sets both ends of the axis to scale
        /// themselves.
        /// </summary>
        private void autoScaleRHButton_Click(object sender, EventArgs e)
        {
            ChartData chart = SelectedChart;
            if (chart == null) return;
            minRHTextBox.Text = "";
            maxRHTextBox.Text = "";
            chart.SetMinAuto(DeviceChannelType.DEVICE_CHANNEL_TYPE_HUMIDITY, true);
            chart.SetMaxAuto(DeviceChannelType.DEVICE_CHANNEL_TYPE_HUMIDITY, true);
            Debug.status("Auto scaled RH axis");
        }

        /// <summary>
        /// Pressure limits are passed to the chart as typed, in whichever unit is displayed; a
        /// maximum below the current minimum is ignored.
        /// </summary>
        private void maxPressureTextBox_TextChanged(object sender, EventArgs e)
        {
            ChartData chart = SelectedChart;
            if (chart == null) return;
            if (maxPressureTextBox.Text.Trim() == "")
            {
                chart.UnlockMax(DeviceChannelType.DEVICE_CHANNEL_TYPE_PRESSURE);
            }
            else
            {
                try
                {
                    double t = Convert.ToDouble(maxPressureTextBox.Text);
                    if (t < chart.GetMin(DeviceChannelType.DEVICE_CHANNEL_TYPE_PRESSURE))
                    {
                        Debug.status("Ignoring Pressure max, " + t.ToString() + " < " + chart.GetMin(DeviceChannelType.DEVICE_CHANNEL_TYPE_PRESSURE).ToString());
                        return;
                    }
                    chart.LockMax(DeviceChannelType.DEVICE_CHANNEL_TYPE_PRESSURE, t);
                    Debug.status("Set Pressure Y axis max to " + t.ToString());
                }
                catch (FormatException except)
                {
                    Debug.status(except.Message);
                }
            }
        }

        /// <summary>
        /// Pressure minimum, taken as typed; a value above the current maximum is ignored.
        /// </summary>
        private void minPressureTextBox_TextChanged(object sender, EventArgs e)
        {
            ChartData chart = SelectedChart;
            if (chart == null) return;
            if (minPressureTextBox.Text.Trim() == "")
            {
                chart.UnlockMin(DeviceChannelType.DEVICE_CHANNEL_TYPE_PRESSURE);
            }
            else
            {
                try
                {
                    double t = Convert.ToDouble(minPressureTextBox.Text);
                    if (t > chart.GetMax(DeviceChannelType.DEVICE_CHANNEL_TYPE_PRESSURE))
                    {
                        Debug.status("Ignoring Pressure min, " + t.ToString() + " > " + chart.GetMax(DeviceChannelType.DEVICE_CHANNEL_TYPE_PRESSURE).ToString());
                        return;
                    }
                    chart.LockMin(DeviceChannelType.DEVICE_CHANNEL_TYPE_PRESSURE, t);
                    Debug.status("Set Pressure Y axis min to " + t.ToString());
                }
                catch (FormatException except)
                {
                    Debug.status(except.Message);
                }
            }
        }

        /// <summary>
        /// Clears both pressure boxes, which unlocks the limits, then sets both ends of the axis to
        /// scale themselves.
        /// </summary>
        private void autoScalePressureButton_Click(object sender, EventArgs e)
        {
            ChartData chart = SelectedChart;
            if (chart == null) return;
            minPressureTextBox.Text = "";
            maxPressureTextBox.Text = "";
            chart.SetMinAuto(DeviceChannelType.DEVICE_CHANNEL_TYPE_PRESSURE, true);
            chart.SetMaxAuto(DeviceChannelType.DEVICE_CHANNEL_TYPE_PRESSURE, true);
            Debug.status("Auto scaled Pressure axis");
        }

        /// <summary>
        /// Asks for a file name and writes the selected chart with the user's name and password
        /// from UserInfo, then updates the saved, encryption and signature indicators. A write
        /// error is shown, put in the status bar and logged with its stack trace.
        /// </summary>
        private void SaveChartMenuItem_Click(object sender, EventArgs e)
        {
            if (SelectedChartIndex < 0) return;
            if (TXVSaveFileDialog.ShowDialog() == DialogResult.OK)
            {
                string filename = TXVSaveFileDialog.FileName;
                ChartData chart = SelectedChart;
                try
                {
                    string username, userpass;
                    UserInfo.Instance.GetUserInfo(out username, out userpass);
                    txv.write(chart, filename, username, userpass);
                    Debug.status("File saved to " + TXVSaveFileDialog.FileName);
                    update_file_saved(SelectedChartIndex);
                }
                catch (Exception exception)
                {
                    MessageBox.Show(exception.Message, "Unable to save " + filename, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Debug.status("Unable to write " + filename + ".  Check the diagnostics screen for more information.");
                    Debug.log("Error while opening " + filename + Environment.NewLine + exception.Message + Environment.NewLine + exception.StackTrace);
                }
            }
        }

        /// <summary>
        /// Shows the saved-file indicators for the chart at index, or hides them all when that
        /// chart has no file. A closed lock means an encrypted file. The pen shows only for a
        /// signature that verified; a bad signature and an unsigned file both show the crossed-out
        /// pen.
        /// </summary>
        private void update_file_saved(int index)
        {
            if (index < 0) return;
            ChartData chart = _chart_data[index];
            if (chart.Filename != null)
            {
                fileSavedText.Visible = true;
                if(chart.IsFileEncrypted)
                {
                    lock_closed_picture_box.Visible = true;
                    lock_open_picture_box.Visible = false;
                    dataEncryptedText.Text = "  Encrypted";
                }
                else
                {
                    lock_open_picture_box.Visible = true;
                    lock_closed_picture_box.Visible = false;
                    dataEncryptedText.Text = "Not Encrypted";
                }
                dataEncryptedText.Visible = true;
                if (chart.IsFileSigned)
                {
                    if (chart.IsSignatureValid)
                    {
                        pen_picture_box.Visible = true;
                        no_pen_picture_box.Visible = false;
                        dataSignedText.Text = "  Signature Verified";
                    }
                    else
                    {
                        pen_picture_box.Visible = false;
                        no_pen_picture_box.Visible = true;
                        dataSignedText.Text = "Signature Not Verified";
                    }
                    dataSignedText.Visible = true;
                }
                else
                {
                    pen_picture_box.Visible = false;
                    no_pen_picture_box.Visible = true;
                    dataSignedText.Text = "      Not Signed";
                    dataSignedText.Visible = true;
                }
            }
            else
            {
                fileSavedText.Visible = false;
                lock_closed_picture_box.Visible = false;
                lock_open_picture_box.Visible = false;
                dataEncryptedText.Visible = false;
                pen_picture_box.Visible = false;
                no_pen_picture_box.Visible = false;
                dataSignedText.Visible = false;
            }
        }

        /// <summary>
        /// Wired to the tab control's Selected event, so it runs with the newly selected tab's
        /// index.
        /// </summary>
        private void tabControl1_Click(object sender, TabControlEventArgs e)
        {
            update_file_saved(e.TabPageIndex);
            if (e.TabPageIndex >= 0) SetScaleEnabled();
        }

        /// <summary>
        /// Every child window that disables this form re-enables it through this handler.
        /// </summary>
        private void childWindowClosed(object sender, FormClosedEventArgs e)
        {
            Enable();
        }

        private void childWindowVisibleChanged(object sender, EventArgs e)
        {
            Enable();
        }
        
        /// <summary>
        /// Re-enables and focuses the form, then lets the next queued device open its naming
        /// window, which may disable the form again at once.
        /// </summary>
        private void Enable()
        {
            this.Enabled = true;
            this.Select();
            CheckUnnamedDeviceQueue();
        }
        
        /// <summary>
        /// Runs when the user information window reports a change. The first time after a start
        /// with file arguments it closes the selected chart, which at start is the default one,
        /// opens each file, and clears _args so this happens only once.
        /// </summary>
        private void userInfoWindowClosed( Object sender )
        {
            childWindowClosed(sender, null);
            if ((_args != null) && (_args.Length > 0))
            {
                // Close the default chart
                Chart_Close(false);
                // Open any indicated charts
                foreach (string arg in _args)
                    OpenChart(arg);
                _args = null;
            }
        }

        /// <summary>
        /// A confirmed naming or edit window refreshes the list with the current device still
        /// selected. For a newly added device it then opens the backup schedule window preset to
        /// all sensors and a folder under the documents folder named after the device. A cancelled
        /// window clears the device selection.
        /// </summary>
        private void deviceAddWindowClosed( object sender, FormClosedEventArgs e )
        {
            if (!dm.wasCancelled())
            {
                FillDeviceComboBox(GetSelectedDeviceDataID());
                if (_new_device_id >= 0)
                {
                    try
                    {
                        // This local dsw hides the dsw field, so the field still refers to the
                        // last device selection window.
                        DownloadScheduleWindow dsw = new DownloadScheduleWindow(DownloadDatabase.Instance, _new_device_id);
                        dsw.setDevice(_new_device_id);
                        dsw.selectAllSensors();
                        DeviceData data = DeviceDatabase.Instance.Get(_new_device_id);
                        dsw.setFilePath(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), data.Name));
                        // Reset so that a later edit-window close doesn't open the schedule window
                        // again for this device.
                        _new_device_id = -1;
                        dsw.Visible = true;
                        dsw.Owner = this;
                        dsw.FormClosed += new System.Windows.Forms.FormClosedEventHandler(childWindowClosed);
                        this.Enabled = false;
                    }
                    catch (Exception exc)
                    {
                        Debug.log(exc.Message + Environment.NewLine + exc.StackTrace);
                    }
                }
            }
            else
                deviceComboBox.SelectedIndex = -1;
            // Brings the stored index in line with the combo box after either branch.
            _selectedDeviceIndex = deviceComboBox.SelectedIndex;
        }

        /// <summary>
        /// Enables the range choices and the download button. The pickers are shown only for ranges
        /// other than All Data, and the port list stays disabled. Device and sensor info is then
        /// fetched, so the port list and pickers can follow the device.
        /// </summary>
        private void valid_device_selected()
        {
            allDataRadioButton.Enabled = true;
            lastMonthRadioButton.Enabled = true;
            lastWeekRadioButton.Enabled = true;
            customRadioButton.Enabled = true;
            portComboBox.Enabled = false;
            downloadButton.Enabled = true;
            if (allDataRadioButton.Checked) disable_download_time_pickers();
            else enable_download_time_pickers();
            downloadSelectedDeviceInfo();
        }

        private delegate void UpdateDateTimePickerDelegate(DateTimePicker picker, DateTime value);
        /// <summary>
        /// Writes a picker on its UI thread, clamped to the range the picker accepts.
        /// _settingAutoRange is set around the write so the ValueChanged it raises doesn't switch
        /// to Custom. Off the UI thread the write is queued with BeginInvoke and the caller doesn't
        /// wait.
        /// </summary>
        private void UpdateDateTimePicker(DateTimePicker picker, DateTime value)
        {
            if (picker.InvokeRequired)
            {
                UpdateDateTimePickerDelegate callback = new UpdateDateTimePickerDelegate(UpdateDateTimePicker);
                picker.BeginInvoke(callback, picker, value);
            }
            else
            {
                _settingAutoRange = true;
                if (value < DateTimePicker.MinimumDateTime) value = DateTimePicker.MinimumDateTime;
                else if (value > DateTimePicker.MaximumDateTime) value = DateTimePicker.MaximumDateTime;
                picker.Value = value;
                _settingAutoRange = false;
            }
        }

        private delegate DateTime GetDateTimePickerValueDelegate(DateTimePicker picker);
        /// <summary>
        /// Uses Invoke, not BeginInvoke, because the caller needs the value back.
        /// </summary>
        private DateTime GetDateTimePickerValue(DateTimePicker picker)
        {
            if (picker.InvokeRequired)
            {
                GetDateTimePickerValueDelegate callback = new GetDateTimePickerValueDelegate(GetDateTimePickerValue);
                return (DateTime)picker.Invoke(callback, picker);
            }
            else
            {
                return picker.Value;
            }
        }

        private delegate void UpdateNumberOfPortsDelegate(int num_ports);
        /// <summary>
        /// Rebuilds the sensor list: three ports give "All Sensors", "Sensor 1", "Sensor 2" and
        /// "Sensor 3", so item k stands for port k−1.
        /// </summary>
        private void UpdateNumberOfPorts(int num_ports)
        {
            if (portComboBox.InvokeRequired)
            {
                UpdateNumberOfPortsDelegate callback = new UpdateNumberOfPortsDelegate(UpdateNumberOfPorts);
                portComboBox.BeginInvoke(callback, num_ports);
            }
            else
            {
                portComboBox.Items.Clear();
                portComboBox.Items.Add("All Sensors");
                for (int i = 0; i < num_ports; i++) portComboBox.Items.Add("Sensor " + (i+1).ToString());
            }
        }

        /// <summary>
        /// Keeps a custom range inside [lower, upper]. With lower 1 May 08:00 and a picker at 1 May
        /// 06:00, the date is below lower, so the date picker is set to lower; the day is the lower
        /// day and 06:00 is before 08:00, so the time picker is set to lower as well. Both checks
        /// use the value read before either write.
        /// </summary>
        private void LimitDateTimePickers(DateTimePicker date_picker, DateTimePicker time_picker, DateTime lower, DateTime upper)
        {
            DateTime value = GetDateTimePickerValue(date_picker);
            if (value < lower) UpdateDateTimePicker(date_picker, lower);
            else if (value > upper) UpdateDateTimePicker(date_picker, upper);

            if (value.Date <= lower.Date && value.TimeOfDay < lower.TimeOfDay) UpdateDateTimePicker(time_picker, lower);
            else if (value.Date >= upper.Date && value.TimeOfDay > upper.TimeOfDay) UpdateDateTimePicker(time_picker, upper);
        }

        /// <summary>
        /// Builds the preset range ending now: the last seven days for Last Week, the last calendar
        /// month for Last Month, otherwise start and end are both now.
        /// </summary>
        private void UpdateDateTimePickers()
        {
            DateTime start = DateTime.Now;
            DateTime last = DateTime.Now;
            if (lastWeekRadioButton.Checked) start = DateTime.Now.AddDays(-7);
            else if (lastMonthRadioButton.Checked) start = DateTime.Now.AddMonths(-1);
            this.UpdateDateTimePickers(start, last);
        }
        
        /// <summary>
        /// A custom range is only clamped to the given bounds; every other choice overwrites all
        /// four pickers with start and end.
        /// </summary>
        private void UpdateDateTimePickers(DateTime start, DateTime end)
        {
            if (customRadioButton.Checked)
            {
                LimitDateTimePickers(start_date_picker, start_time_picker, start, end);
                LimitDateTimePickers(end_date_picker, end_time_picker, start, end);
            }
            else
            {
                UpdateDateTimePicker(start_date_picker, start);
                UpdateDateTimePicker(start_time_picker, start);
                UpdateDateTimePicker(end_date_picker, end);
                UpdateDateTimePicker(end_time_picker, end);
            }
        }

        private void UpdateDateTimePickers(DeviceSensorInfoList sensor_info)
        {
            DateTime start, last;
            // With a single port chosen, that sensor's own range is used. An empty list gives no
            // range, and the pickers stay as they are.
            if (sensor_info.Count() == 0) return;
            // For two sensors covering 1–5 May and 3–8 May, the range taken is 1–8 May.
            if (_selectedPort < 0 && sensor_info.Count() > 0)
            {
                // Open a default view with the widest range available
                start = sensor_info[0].StartTime;
                last = sensor_info[0].LastTime;
                for (int i = 1; i < sensor_info.Count(); i++)
                {
                    if (sensor_info[i].StartTime < start) start = sensor_info[i].StartTime;
                    if (sensor_info[i].LastTime > last) last = sensor_info[i].LastTime;
                }
            }
            else
            {
                start = sensor_info[_selectedPort].StartTime;
                last = sensor_info[_selectedPort].LastTime;
            }
            // Only All Data and Custom follow the device's range; Last Week and Last Month keep
            // their preset ranges.
            if (this.allDataRadioButton.Checked || this.customRadioButton.Checked)
                this.UpdateDateTimePickers(start, last);
        }

        /// <summary>
        /// Disables every download control and hides the custom range pickers.
        /// </summary>
        private void no_device_selected()
        {
            allDataRadioButton.Enabled = false;
            lastMonthRadioButton.Enabled = false;
            lastWeekRadioButton.Enabled = false;
            customRadioButton.Enabled = false;
            portComboBox.Enabled = false;
            downloadButton.Enabled = false;
            disable_download_time_pickers();
        }

        /// <summary>
        /// Records the chosen device and rejects one with no live link. Setting the index to -1
        /// raises this handler again, which runs the no-device path, and then this call goes on
        /// with -1 as well. Each pass ends by updating the download button.
        /// </summary>
        private void deviceComboBoxSelectedChanged(object sender, EventArgs e)
        {
            _selectedDeviceIndex = deviceComboBox.SelectedIndex;
            // Don't allow a device that's not connected to be selected
            if (DeviceLinkDatabase.Instance.Get(GetSelectedDeviceDataID()) == null)
            {
                deviceComboBox.SelectedIndex = -1;
                _selectedDeviceIndex = -1;
            }
            else
            {
                // An empty name is reported as no device.
                string name = DeviceDatabase.Instance.DeviceName(GetSelectedDeviceDataID()); 
                if (name == "")
                    Debug.status("No device selected");
                else
                    Debug.status("Selected device '" + name + "'");
            }

            if (_selectedDeviceIndex >= 0)
                valid_device_selected();
            else
                no_device_selected();
            UpdateDownloadButton();
        }

        /// <summary>
        /// Wired to both Click and SelectedIndexChanged. It maps the list index to a port (index 0,
        /// "All Sensors", gives -1) and reruns the device checks, which start another info
        /// download.
        /// </summary>
        private void portComboBox_Click(object sender, EventArgs e)
        {
            _selectedPort = portComboBox.SelectedIndex - 1;
            if (_selectedDeviceIndex >= 0)
                valid_device_selected();
            else
                no_device_selected();
        }

        /// <summary>
        /// Opens the backup schedule manager and disables this form until it closes.
        /// </summary>
        private void ScheduleUploadToolStripMenuItem_Click(object sender, EventArgs e)
        {
            _download_schedule_manager = new DownloadScheduleManager();
            _download_schedule_manager.Visible = true;
            _download_schedule_manager.Owner = this;
            _download_schedule_manager.FormClosed += new System.Windows.Forms.FormClosedEventHandler(childWindowClosed);
            this.Enabled = false;
        }

        /// <summary>
        /// The form stays disabled until the user information window raises Changed, which ends in
        /// userInfoWindowClosed.
        /// </summary>
        private void ChangeUserInformationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            UserInfo.Instance.Visible = true;
            this.Enabled = false;
        }

        /// <summary>
        /// Opens the edit window for one device, but shows it and disables this form only when its
        /// _is_cancel flag is set after construction. Its close goes through deviceAddWindowClosed,
        /// where _new_device_id is -1, so no schedule window follows.
        /// </summary>
        private void ShowDeviceEdit(int device_data_id) 
        {
            dm = new DeviceManagerWindow(DeviceDatabase.Instance.Get(device_data_id));
            if (dm._is_cancel)
            {
                dm.Visible = true;
                dm.Owner = this;
                dm.FormClosed += new System.Windows.Forms.FormClosedEventHandler(childWindowClosed);
                dm.FormClosed += new System.Windows.Forms.FormClosedEventHandler(deviceAddWindowClosed);
                this.Enabled = false;
            }
        }

        /// <summary>
        /// Shows that device's communication diagnostics through its DebugFormVisible flag, then
        /// re-enables this form at once, because no child window is left to close.
        /// </summary>
        private void ShowCommDiag(int device_data_id)
        {
            DeviceData data = DeviceDatabase.Instance.Get(device_data_id);
            if (data != null) data.DebugFormVisible = true;
            Enable();
        }
        
        /// <summary>
        /// Opens whatever deviceSelectionTarget asks for with the chosen device. When nothing was
        /// chosen (-1), the form is simply re-enabled.
        /// </summary>
        private void deviceSelectionWindowClosed(object sender, FormClosedEventArgs e)
        {
            if (dsw.getSelectedDevice() != -1)
            {
                switch (deviceSelectionTarget)
                {
                    case DeviceSelectionTarget.USER_UPLOAD:
                        break;
                    case DeviceSelectionTarget.EDIT_DEVICE:
                        ShowDeviceEdit(dsw.getSelectedDevice());
                        break;
                    case DeviceSelectionTarget.ALARM_SETTINGS:
                        showAlarmSettings(dsw.getSelectedDevice());
                        break;
                    case DeviceSelectionTarget.COMM_DIAG:
                        ShowCommDiag(dsw.getSelectedDevice());
                        break;
                }
            }
            else
            {
                childWindowClosed(sender, e);
            }

        }
        
        enum DeviceSelectionTarget {USER_UPLOAD, EDIT_DEVICE, ALARM_SETTINGS, COMM_DIAG};
        /// <summary>
        /// Set by each menu handler just before it opens the selection window, and read when that
        /// window closes.
        /// </summary>
        DeviceSelectionTarget deviceSelectionTarget;

        /// <summary>
        /// Lets the user pick a device to edit; deviceSelectionWindowClosed then calls
        /// ShowDeviceEdit.
        /// </summary>
        private void manageThermaViewerDevicesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            deviceSelectionTarget = DeviceSelectionTarget.EDIT_DEVICE;
            dsw = new DeviceSelectionWindow("Edit ThermaViewers", false);
            dsw.Visible = true;
            dsw.Owner = this;
            dsw.FormClosed += new System.Windows.Forms.FormClosedEventHandler(deviceSelectionWindowClosed);
            this.Enabled = false;
        }


        /// <summary>
        /// Changes only the tab text; callers also set the chart's own title when that should
        /// change too.
        /// </summary>
        private void renameTab(int index, String title)
        {
            tabs[index].Text = title;
        }


        /// <summary>
        /// Applies the new name to whichever chart is selected when the rename window closes, to
        /// the tab and the chart title alike.
        /// </summary>
        private void tabRenameClosed(object sender, FormClosedEventArgs e)
        {
            if (!trw.wasCancelled())
            {
                if (SelectedChartIndex < 0) return;
                renameTab(SelectedChartIndex, trw.GetText());
                SelectedChart.Title = trw.GetText();
            }
        }

        /// <summary>
        /// Wired to MouseDoubleClick. It offers to rename the selected tab and disables this form
        /// until the rename window closes.
        /// </summary>
        private void tabControl1_MouseClick(object sender, MouseEventArgs e)
        {
            trw = new TabRenameWindow();
            int index = SelectedChartIndex;
            if (index < 0) return;
            TabPage page = tabs[index];
            trw.SetText(page.Text);
            trw.Visible = true;
            trw.Owner = this;
            this.Enabled = false;
            trw.FormClosed += new System.Windows.Forms.FormClosedEventHandler(childWindowClosed);
            trw.FormClosed += new System.Windows.Forms.FormClosedEventHandler(tabRenameClosed);
        }

        /// <summary>
        /// Opens a chart file into a new tab after the selected one. Paths are compared in full
        /// form, so two spellings of the same file match. For a file already open, Yes closes that
        /// chart (with its own save prompt) and reopens it at the same position, No opens a second
        /// copy, and Cancel stops.
        /// </summary>
        private void OpenChart(string filename)
        {
            //Find the currently selected slot in the plots
            int index = SelectedChartIndex;

            filename = Path.GetFullPath(filename); // Convert to an absolute path

            // Test if a file with this filename is already open and refresh it in place
            for (int i = 0; i < _chart_data.Count; i++)
            {
                if (_chart_data[i].Filename != null && _chart_data[i].Filename.CompareTo(filename) == 0)
                {
                    DialogResult result = MessageBox.Show("This file is already open.  Refresh the existing chart?", "Info", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Information);
                    if (result == DialogResult.Yes)
                    {
                        if (!Chart_Close(i, true)) return;
                        // The new chart goes in at index + 1, which is i, the position of the
                        // closed one.
                        index = i - 1;
                        break;
                    }
                    else if (result == DialogResult.Cancel) return;
                }
            }

            // Add a new chart
            Chart_Add(index + 1);
            // With no chart selected, index is -1, so the file opens into a new first tab.
            SelectedChartIndex = index + 1;
            ChartData chart = SelectedChart;

            try
            {
                Cursor = Cursors.WaitCursor;
                string username, userpass;
                UserInfo.Instance.GetUserInfo(out username, out userpass);
                // Reading fills the new chart. Problems that don't stop the read come back as a
                // list, which is logged one line at a time and shown in one message.
                List<string> errors = txv.read(chart, filename, username, userpass);
                Cursor = Cursors.Default;
                Debug.status("File read " + filename);
                update_file_saved(SelectedChartIndex);
                // The tab takes the title read from the file.
                renameTab(SelectedChartIndex, chart.Title);

                if ((errors != null) && (errors.Count > 0))
                {
                    string prefix = "File " + filename + ": ";
                    string all_messages = "";
                    for (int i = 0; i < errors.Count; i++)
                    {
                        all_messages += errors[i] + "\n";
                        Debug.log(prefix + errors[i]);
                    }

                    MessageBox.Show(all_messages, "Error while reading file", MessageBoxButtons.OK);
                }
            }
            catch (Exception exception)
            {
                Cursor = Cursors.Default;
                MessageBox.Show(exception.Message, "Unable to open " + filename, MessageBoxButtons.OK, MessageBoxIcon.Error);
                Debug.status("Unable to open " + filename);
                Debug.log("Error while opening " + filename + ".\n" + exception.Message);
                // The empty chart added for this file is the selected one, so closing it removes
                // that chart.
                Chart_Close(false);
            }
        }

        /// <summary>
        /// Opens the chosen file through OpenChart, with its duplicate check.
        /// </summary>
        private void OpenChartMenuItem_Click(object sender, EventArgs e)
        {
            if (openDataFileDialog.ShowDialog() == DialogResult.OK)
            {
                OpenChart(openDataFileDialog.FileName);
            }
        }

        /// <summary>
        /// New charts go after all existing ones.
        /// </summary>
        private void NewChartMenuItem_Click(object sender, EventArgs e)
        {
            Chart_Add(_chart_data.Count);
        }

        /// <summary>
        /// Closes the selected chart, with the save prompts; nothing happens when no chart is
        /// selected.
        /// </summary>
        private void CloseChartMenuItem_Click(object sender, EventArgs e)
        {
            Chart_Close(true);
        }

        /// <summary>
        /// Goes through PlotWindow_FormClosing, so unsaved charts are still offered a save.
        /// </summary>
        private void ExitMenuItem_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Lets the user pick a device; its alarm settings open when the selection window closes.
        /// </summary>
        private void alarmSettingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            deviceSelectionTarget = DeviceSelectionTarget.ALARM_SETTINGS;
            dsw = new DeviceSelectionWindow("View Alarm Settings", false);
            dsw.Visible = true;
            dsw.Owner = this;
            dsw.FormClosed += new System.Windows.Forms.FormClosedEventHandler(deviceSelectionWindowClosed);
            this.Enabled = false;
        }

        /// <summary>
        /// Opens the alarm settings for one device and disables this form until that window closes.
        /// </summary>
        private void showAlarmSettings(int device_data_id) 
        {
            asw = new AlarmSettings(device_data_id);
            asw.Visible = true;
            asw.Owner = this;
            asw.FormClosed += new System.Windows.Forms.FormClosedEventHandler(childWindowClosed);
            this.Enabled = false;
        }

        /// <summary>
        /// Shows the shared status window filtered to alarms.
        /// </summary>
        private void alarmLogToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DeviceStatusWindow.Instance.SetFilter(DeviceStatusWindow.Filter.ALARMS);
            DeviceStatusWindow.Instance.Visible = true;
        }

        /// <summary>
        /// The guide is opened by a relative file name, so it must be found from the process's
        /// working directory; a failure is logged and reported.
        /// </summary>
        private void usersGuideToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Process.Start("TViewIP user guide.pdf");
            }
            catch (Exception exception)
            {
                Debug.log("Exception while opening user's guide: " + exception.Message + Environment.NewLine + exception.StackTrace);
                MessageBox.Show("Unable to locate user's guide in installation directory.", "Error opening user's guide", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Shows the application's diagnostics window.
        /// </summary>
        private void tViewDiagnosticsWindowToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TViewDiagnosticsWindow.Show();
        }

        /// <summary>
        /// Lets the user pick a device whose communication diagnostics ShowCommDiag then shows.
        /// </summary>
        private void communicationDiagnosticsWindowToolStripMenuItem_Click(object sender, EventArgs e)
        {
            deviceSelectionTarget = DeviceSelectionTarget.COMM_DIAG;
            dsw = new DeviceSelectionWindow("Open Device Communications Diagnostics", false);
            dsw.Visible = true;
            dsw.Owner = this;
            dsw.FormClosed += new System.Windows.Forms.FormClosedEventHandler(deviceSelectionWindowClosed);
            this.Enabled = false;
        }

        /// <summary>
        /// Moves the chosen curves from the selected chart to another one. The list of charts
        /// offered left out the selected tab, so with tabs 0, 1, 2 and tab 1 selected, list entry 1
        /// is tab 2. A new destination is added at the end and the old tab is reselected, so
        /// SelectedChartIndex still names the source.
        /// </summary>
        private void EditCurveWindowClosed(object sender, FormClosedEventArgs e)
        {
            if (ecw.GetResult() == EditCurvesWindow.Result.CANCEL)
                return;

            int new_chart_index = 0;
            if (ecw.GetResult() == EditCurvesWindow.Result.MOVE_TO_EXISTING_CHART)
            {
                new_chart_index = ecw.WhichExistingChart();
                if (new_chart_index >= SelectedChartIndex) new_chart_index++;
            }
            else if (ecw.GetResult() == EditCurvesWindow.Result.MOVE_TO_NEW_CHART)
            {
                int old_chart_index = SelectedChartIndex;
                Chart_Add(tabs.Count);
                tabControl1.SelectedIndex = old_chart_index;
                new_chart_index = _chart_data.Count - 1;
            }

            List<int> curve_indices = ecw.WhichCurves();
            ChartData old_chart = _chart_data[SelectedChartIndex];
            ChartData new_chart = _chart_data[new_chart_index];

            // Each removal shifts later curves down by one, so the indices still to move are
            // lowered to match. Indices 1 and 3 remove curve 1 and then curve 2, which was curve
            // 3. This relies on the list being in ascending order.
            for (int i = 0; i < curve_indices.Count; i++)
            {
                int index = curve_indices[i];
                Curve c = old_chart.RemoveCurve(index);
                new_chart.AddCurve(c);
                for (int j = i + 1; j < curve_indices.Count; j++)
                    curve_indices[j] = curve_indices[j] - 1;
            }
        }

        /// <summary>
        /// Removes the chosen curves from the selected chart, lowering the remaining indices after
        /// each removal as the move does.
        /// </summary>
        private void RemoveCurveWindowClosed(object sender, FormClosedEventArgs e)
        {
            if (rcw.wasCancelled())
                return;

            List<int> curve_indices = rcw.WhichCurves();
            ChartData old_chart = _chart_data[SelectedChartIndex];
            for (int i = 0; i < curve_indices.Count; i++)
            {
                int index = curve_indices[i];
                old_chart.RemoveCurve(index);
                for (int j = i + 1; j < curve_indices.Count; j++)
                    curve_indices[j] = curve_indices[j] - 1;
            }
        }

        /// <summary>
        /// Shows the shared status window with every status item.
        /// </summary>
        private void statusButton_Click(object sender, EventArgs e)
        {
            DeviceStatusWindow.Instance.SetFilter(DeviceStatusWindow.Filter.ALL);
            DeviceStatusWindow.Instance.Visible = true;
        }

        /// <summary>
        /// Destroying the instance means the next open builds a fresh window and subscribes to its
        /// close again.
        /// </summary>
        private void chartWindowClosed(object sender, FormClosedEventArgs e)
        {
            CurrentReadingWindow.DestroyInstance();
        }

        /// <summary>
        /// Opens the current readings window, subscribing to its close only when the instance is
        /// first created.
        /// </summary>
        private void chartWindowToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!CurrentReadingWindow.IsInitialized)
            {
                CurrentReadingWindow.Instance.FormClosed += new System.Windows.Forms.FormClosedEventHandler(chartWindowClosed);
            }
            CurrentReadingWindow.Instance.Visible = true;
            CurrentReadingWindow.Instance.Activate();
        }

        /// <summary>
        /// Shows the About window and disables this form until it closes.
        /// </summary>
        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            _about = new AboutWindow();
            _about.Visible = true;
            _about.FormClosed += new System.Windows.Forms.FormClosedEventHandler(childWindowClosed);
            this.Enabled = false;
        }

        /// <summary>
        /// Writes a diagnostics bundle: it deletes any old zip, rewrites the main-window log with
        /// the assembly's name and version, the diagnostics text and each device's debug text, then
        /// zips the whole log directory into the chosen file. A failed delete is ignored; any other
        /// error is shown and logged.
        /// </summary>
        private void diagFileStripMenuItem_Click(object sender, EventArgs e)
        {
            if (debugSaveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                String filename = debugSaveFileDialog.FileName;
                try
                {
                    System.IO.File.Delete(filename);
                }
                catch { }
                try
                {
                    string name_for_main_window_file = LogFile.GetFilename("main_window");
                    try { System.IO.File.Delete(name_for_main_window_file); }
                    catch { }
                    System.IO.File.AppendAllText(name_for_main_window_file, System.Reflection.Assembly.GetExecutingAssembly().GetName().FullName + " " +
                    System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString() );
                    TViewDiagnosticsWindow.AppendAllText( name_for_main_window_file );
                    foreach( DeviceData data in DeviceDatabase.Instance.Devices )
                        data.AppendAllDebugText(name_for_main_window_file);
                    Debug.status("Saved TView diagnostics to file " + name_for_main_window_file);
                    string directory = LogFile.GetDirectory();
                    using (ZipFile zipfile = new ZipFile())
                    {
                        zipfile.AddDirectory(directory);
                        zipfile.Comment = String.Format("ELVORA log and settings ZIP file for debugging field issues");
                        zipfile.Save(filename);
                    }
                }
                catch (Exception exception)
                {
                    string text = "Save of diagnostics file " + filename + "failed!";
                    string caption = exception.Message;
                    MessageBox.Show(text, caption, System.Windows.Forms.MessageBoxButtons.OK);
                    Debug.status(text);
                    Debug.log(caption);
                }
            }
        }

        /// <summary>
        /// Custom range pickers and their labels are disabled and hidden together.
        /// </summary>
        private void disable_download_time_pickers()
        {
            this.start_date_picker.Enabled = false;
            this.end_date_picker.Enabled = false;
            this.start_time_picker.Enabled = false;
            this.end_time_picker.Enabled = false;
            this.start_label.Visible = false;
            this.end_label.Visible = false;
            this.start_date_picker.Visible = false;
            this.end_date_picker.Visible = false;
            this.start_time_picker.Visible = false;
            this.end_time_picker.Visible = false;
        }

        /// <summary>
        /// Shown and enabled together for every range except All Data.
        /// </summary>
        private void enable_download_time_pickers()
        {
            this.start_date_picker.Enabled = true;
            this.end_date_picker.Enabled = true;
            this.start_time_picker.Enabled = true;
            this.end_time_picker.Enabled = true;
            this.start_label.Visible = true;
            this.end_label.Visible = true;
            this.start_date_picker.Visible = true;
            this.end_date_picker.Visible = true;
            this.start_time_picker.Visible = true;
            this.end_time_picker.Visible = true;
        }

        /// <summary>
        /// Starts a fetch of device info and the sensor list for the selected device, with no
        /// measurement data. Instance_Complete reads the sensor list from completed actions to
        /// refresh the port list and pickers. An error from starting it is ignored.
        /// </summary>
        private void downloadSelectedDeviceInfo()
        {
            if (DeviceDatabase.Instance.Get(GetSelectedDeviceDataID()) != null)
            {
                TViewDownloadAction tdl = new TViewDownloadAction(GetSelectedDeviceDataID(), SelectedChart);
                tdl.DownloadDeviceInfo = true;
                tdl.DownloadSensorInfoList = true;
                try
                {
                    tdl.BeginExecute(null);
                }
                catch { }
            }
        }

        /// <summary>
        /// Each radio change raises CheckedChanged on both the button leaving and the button
        /// entering, so each handler acts only for the one being checked.
        /// </summary>
        private void allDataRadioButton_CheckedChanged( object sender, EventArgs e )
        {
            if (!allDataRadioButton.Checked) return;
            disable_download_time_pickers();
            this.downloadSelectedDeviceInfo();
        }

        /// <summary>
        /// Presets the pickers to the last month, ending now, before the info fetch.
        /// </summary>
        private void lastMonthRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            if (!lastMonthRadioButton.Checked) return;
            enable_download_time_pickers();
            this.UpdateDateTimePickers();
            this.downloadSelectedDeviceInfo();
        }

        /// <summary>
        /// Presets the pickers to the last seven days, ending now.
        /// </summary>
        private void lastWeekRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            if (!lastWeekRadioButton.Checked) return;
            enable_download_time_pickers();
            this.UpdateDateTimePickers();
            this.downloadSelectedDeviceInfo();
        }

        /// <summary>
        /// Custom keeps whatever the pickers hold; the sensor info that comes back can only clamp
        /// them.
        /// </summary>
        private void customRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            if (!customRadioButton.Checked) return;
            enable_download_time_pickers();
            this.downloadSelectedDeviceInfo();
        }

        /// <summary>
        /// Downloads the selected device's data onto the selected chart. Missing or disconnected
        /// devices are refused with a message. Curves already on the chart from the same device and
        /// port, or from any port when all sensors are chosen, are removed after one confirmation,
        /// and a new download action is started.
        /// </summary>
        private void downloadData()
        {
            DeviceData data = DeviceDatabase.Instance.Get(GetSelectedDeviceDataID());
            if (data == null)
            {
                Debug.status("Unknown device selected.");
                MessageBoxShow("Unable to download data.  The selected device has been deleted.", "Download failed", MessageBoxButtons.OK,MessageBoxIcon.Error);
                return;
            }

            DeviceLinkHandle link_handle = DeviceLinkDatabase.Instance.Get(GetSelectedDeviceDataID());
            if (link_handle == null)
            {
                Debug.status("Unconnected device selected.");
                MessageBoxShow("The selected device is not current connected.  Please check connection and try again.", "Download failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            ChartData chart = SelectedChart;
            List<Curve> curves = chart.GetCurves();
            bool replace_confirmed = false;
            for (int i = 0; i < curves.Count; i++)
            {
                // A port of -1 matches every curve from this device.
                if (curves[i].DeviceDataID == link_handle.DeviceData.ID && (GetSelectedPort() < 0 || curves[i].Port == GetSelectedPort()))
                {
                    if (!replace_confirmed)
                    {
                        string ports = "port";
                        if (allDataRadioButton.Checked) ports = "ports";
                        DialogResult result = MessageBox.Show("There is already data from this device and " + ports + " on the current chart\nWould you like to replace the existing data?", "Download not permitted", MessageBoxButtons.YesNo);
                        if (result != DialogResult.Yes) return;
                        replace_confirmed = true;
                    }
                    chart.RemoveCurve(i);
                    // Removal shifts the next curve into slot i, so i is stepped back to check it.
                    i--;
                }
            }
            
            TViewDownloadAction tdl = new TViewDownloadAction(link_handle.DeviceData.ID, chart);
            tdl.DownloadDeviceInfo = true;
            tdl.DownloadSensorInfoList = true;
            if (allDataRadioButton.Checked)
                tdl.DownloadAllData = true;
            else
            {
                tdl.DownloadData = true;
                // The date pickers give the day and the time pickers give the time of day, to the
                // whole second that they show (one filled from the clock also holds milliseconds).
                // For example, a date of 3 May and a time of 14:30 give 3 May 14:30.
                tdl.SelectedStart = start_date_picker.Value.Date.Add(TimeSpan.FromSeconds((int)start_time_picker.Value.TimeOfDay.TotalSeconds));
                tdl.SelectedLast = end_date_picker.Value.Date.Add(TimeSpan.FromSeconds((int)end_time_picker.Value.TimeOfDay.TotalSeconds));
            }

            // -1 asks for every sensor.
            tdl.Port = GetSelectedPort();
            tdl.BeginExecute(new TViewDownloadAction.CompleteCallbackDelegate(complete_callback));
        }

        /// <summary>
        /// Reports the outcome of a data download. MessageBoxShow marshals to the UI thread when
        /// needed. "No data" is reported both when no curve list came back and when every curve has
        /// zero points. Errors are not shown as a box during shutdown but still go to the status
        /// bar.
        /// </summary>
        private void complete_callback(TViewDownloadAction action, Exception e)
        {
            if (e == null)
            {
                if (action.Curves == null)
                    MessageBoxShow("No data was downloaded from the selected device.", "", MessageBoxButtons.OK, MessageBoxIcon.None);
                else
                {
                    bool has_data = false;
                    for (int i = 0; i < action.Curves.Count && !has_data; i++)
                    {
                        if (action.Curves[i] != null && action.Curves[i].Count > 0)
                        {
                            for (int j = 0; j < action.Curves[i].Count; j++)
                            {
                                if (action.Curves[i][j].NumPoints > 0)
                                {
                                    has_data = true;
                                    break;
                                }
                            }
                        }
                    }
                    if (!has_data)
                        MessageBoxShow("The selected device has no data in the selected time period.  Please check the date/time of the data on the device you wish to download and try again.", "No data to download", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                SetScaleEnabled();
            }
            else
            {
                if (!TViewExit.ShuttingDown)
                    MessageBoxShow("An error occurred while downloading sensor data: " + e.Message, "Error downloading data", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Debug.status("An error occurred while downloading sensor data: " + e.Message);
            }
            UpdateDownloadButton();
        }

        /// <summary>
        /// Asks the download list to abort this device's downloads into the selected chart; an
        /// error from that call is ignored.
        /// </summary>
        private void abortDownload()
        {
            DeviceLinkHandle link_handle = DeviceLinkDatabase.Instance.Get(GetSelectedDeviceDataID());
            if (link_handle == null)
            {
                Debug.status("Unknown device selected.");
                return;
            }
            try
            {
                TViewDownloadActionList.Instance.AbortDownloads(GetSelectedDeviceDataID(), SelectedChart, true);
            }
            catch { }
        }

        /// <summary>
        /// ABORT aborts the running download, WAIT ignores the click, and any other state starts a
        /// download; the button is then refreshed.
        /// </summary>
        private void downloadButton_Click(object sender, EventArgs e)
        {
            if (downloadButtonState == DownloadButtonState.ABORT) abortDownload();
            else
            {
                if (downloadButtonState == DownloadButtonState.WAIT) return;
                downloadData();
            }
            UpdateDownloadButton();
        }

        /// <summary>
        /// Toggles tray mode. Entering it hides the window and the taskbar entry and shows a tray
        /// icon whose menu has Exit; leaving it disposes the icon and shows the window again.
        /// </summary>
        private void runInSystemTrayToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            runInSystemTrayToolStripMenuItem1.Checked = !runInSystemTrayToolStripMenuItem1.Checked;
            this.ShowInTaskbar = !runInSystemTrayToolStripMenuItem1.Checked;
            if (this.ShowInTaskbar)
            {
                if (_tray_icon != null)
                {
                    _tray_icon.Dispose();
                    _tray_icon = null;
                }
                this.Visible = true;
            }
            else
            {
                ContextMenu context = new ContextMenu();
                context.MenuItems.Add("Exit", new System.EventHandler(this.ExitMenuItem_Click));
                _tray_icon = new NotifyIcon();
                _tray_icon.Text = this.Text;
                // The generic application icon, drawn at 40×40.
                _tray_icon.Icon = new System.Drawing.Icon(System.Drawing.SystemIcons.Application, 40, 40);
                _tray_icon.ContextMenu = context;
                _tray_icon.Visible = true;
                _tray_icon.Click += new System.EventHandler(_tray_icon_Click);
                this.Visible = false;
            }
        }

        /// <summary>
        /// A left or middle click on the tray icon leaves tray mode. The right button opens the
        /// icon's menu, so it is ignored here.
        /// </summary>
        private void _tray_icon_Click(object sender, EventArgs e)
        {
            if (e.GetType() == typeof(MouseEventArgs))
            {
                if (((MouseEventArgs)e).Button != System.Windows.Forms.MouseButtons.Right)
                {
                    this.runInSystemTrayToolStripMenuItem1_Click(sender, e);
                }
            }
        }

        /// <summary>
        /// Fills the tab header with its page's background colour and centres the title 2 pixels
        /// lower. The brushes and format are disposed after use.
        /// </summary>
        private void tabControl1_DrawItem(object sender, DrawItemEventArgs e)
        {
            Graphics g = e.Graphics;
            TabPage page = tabControl1.TabPages[e.Index];
            Brush brush;
            
            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Center;
            RectangleF rect = new RectangleF(e.Bounds.X, e.Bounds.Y + 2, e.Bounds.Width, e.Bounds.Height - 2);

            string tab_header = page.Text;
            brush = new SolidBrush(page.BackColor);
            g.FillRectangle(brush, e.Bounds);
            brush.Dispose();
            brush = new SolidBrush(page.ForeColor);
            g.DrawString(tab_header, tabControl1.Font, brush, rect, format);
            brush.Dispose();
            format.Dispose();
        }
        
        /// <summary>
        /// A picker changed by the user selects the Custom range; writes made with
        /// _settingAutoRange set, or made while Custom is already checked, are left alone.
        /// </summary>
        private void select_custom_range()
        {
            if (_settingAutoRange == false && customRadioButton.Checked == false)
                this.customRadioButton.Select();
        }

        private void start_date_picker_ValueChanged(object sender, EventArgs e)
        {
            select_custom_range();
        }

        private void start_time_picker_ValueChanged(object sender, EventArgs e)
        {
            select_custom_range();
        }

        private void end_date_picker_ValueChanged(object sender, EventArgs e)
        {
            select_custom_range();
        }

        private void end_time_picker_ValueChanged(object sender, EventArgs e)
        {
            select_custom_range();
        }

        private void printChartToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ChartData chart = this.SelectedChart;
            if (chart == null) return;
            chart.Print();
        }

        /// <summary>
        /// Rewrites the numbers in the temperature boxes in the new unit, so "30" in Celsius
        /// becomes "86" in Fahrenheit. An empty or non-numeric box fails to parse and is left as it
        /// is.
        /// </summary>
        private void TemperatureSettingChanged(Temperature sender, Temperature.Units new_setting)
        {
            if (new_setting == Temperature.Units.FAHRENHEIT)
            {
                try
                {
                    Double t = Convert.ToDouble(maxTemperatureTextBox.Text);
                    maxTemperatureTextBox.Text = Temperature.CelsiusToFahrenheit(t).ToString();
                }
                catch { }
                try
                {
                    Double t = Convert.ToDouble(minTemperatureTextBox.Text);
                    minTemperatureTextBox.Text = Temperature.CelsiusToFahrenheit(t).ToString();
                }
                catch { }
            }
            else
            {
                try
                {
                    Double t = Convert.ToDouble(maxTemperatureTextBox.Text);
                    maxTemperatureTextBox.Text = Temperature.FahrenheitToCelsius(t).ToString();
                }
                catch { }
                try
                {
                    Double t = Convert.ToDouble(minTemperatureTextBox.Text);
                    minTemperatureTextBox.Text = Temperature.FahrenheitToCelsius(t).ToString();
                }
                catch { }
            }
        }

        /// <summary>
        /// Changing Temperature.Instance.Setting raises SettingChanged, and
        /// TemperatureSettingChanged converts the boxes.
        /// </summary>
        private void displayInFCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (displayInFCheckBox.Checked)
                Temperature.Instance.Setting = Temperature.Units.FAHRENHEIT;
            else
                Temperature.Instance.Setting = Temperature.Units.CELSIUS;
        }

        /// <summary>
        /// Setting the state also sets the button's text, colour and enabled flag: red "Abort
        /// Download", green "Click to Download" (enabled or not), or gray "Please Wait...".
        /// </summary>
        private DownloadButtonState downloadButtonState
        {
            get
            {
                return _download_button_state;
            }
            set
            {
                _download_button_state = value;
                switch (_download_button_state)
                {
                    case DownloadButtonState.ABORT:
                        downloadButton.Text = "Abort Download";
                        downloadButton.BackColor = Color.Red;
                        downloadButton.Enabled = true;
                        break;
                    case DownloadButtonState.DOWNLOAD:
                        downloadButton.Text = "Click to Download";
                        downloadButton.BackColor = Color.Green;
                        downloadButton.Enabled = true;
                        break;
                    case DownloadButtonState.DOWNLOAD_DISABLED:
                        downloadButton.Text = "Click to Download";
                        downloadButton.BackColor = Color.Green;
                        downloadButton.Enabled = false;
                        break;
                    case DownloadButtonState.WAIT:
                        downloadButton.Text = "Please Wait...";
                        downloadButton.BackColor = Color.Gray;
                        downloadButton.Enabled = false;
                        break;
                }
            }
        }

        /// <summary>
        /// Chooses the button state from the selected device and chart: disabled without both;
        /// ABORT while a download for that pair runs; WAIT once that download has been aborted but
        /// not yet finished; otherwise DOWNLOAD. The state is per chart, so switching tabs changes
        /// it.
        /// </summary>
        private void UpdateDownloadButton()
        {
            if (TViewExit.ShuttingDown) return;
            if (this.InvokeRequired)
            {
                UpdateDownloadButtonDelegate invoker = new UpdateDownloadButtonDelegate(UpdateDownloadButton);
                this.BeginInvoke(invoker);
                return;
            }

            DeviceData data = DeviceDatabase.Instance.Get(GetSelectedDeviceDataID());
            if ((data == null) || (SelectedChartIndex < 0))
            {
                downloadButtonState = DownloadButtonState.DOWNLOAD_DISABLED;
                return;
            }
            downloadButton.Enabled = true;
            if ((TViewDownloadActionList.Instance == null) || (TViewDownloadActionList.Instance.DownloadInProgress(GetSelectedDeviceDataID(), _chart_data[SelectedChartIndex])))
            {
                if ((TViewDownloadActionList.Instance != null) && (TViewDownloadActionList.Instance.DownloadAborted(GetSelectedDeviceDataID(), _chart_data[SelectedChartIndex])))
                    downloadButtonState = DownloadButtonState.WAIT;
                else
                    downloadButtonState = DownloadButtonState.ABORT;
            }
            else
                downloadButtonState = DownloadButtonState.DOWNLOAD;
            return;
        }

        enum DownloadButtonState { DOWNLOAD, DOWNLOAD_DISABLED, ABORT, WAIT };
        private delegate void UpdateDownloadButtonDelegate();
        /// <summary>
        /// Opens the current readings window and subscribes to its close only for a new instance. A
        /// minimized window is restored.
        /// </summary>
        private void currentReadingToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!CurrentReadingWindow.IsInitialized)
            {
                CurrentReadingWindow.Instance.FormClosed += new System.Windows.Forms.FormClosedEventHandler(chartWindowClosed);
            }
            CurrentReadingWindow.Instance.Visible = true;
            CurrentReadingWindow.Instance.Activate();
            if (CurrentReadingWindow.Instance.WindowState == FormWindowState.Minimized) CurrentReadingWindow.Instance.WindowState = FormWindowState.Normal;
        }

        /// <summary>
        /// Exports the selected chart as an XLS file. Warnings don't stop the export but are logged
        /// and shown, and write errors are shown and logged.
        /// </summary>
        private void exportChartToXLSToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (SelectedChartIndex < 0) return;
            if (XLSSaveFileDialog.ShowDialog() == DialogResult.OK)
            {
                string filename = XLSSaveFileDialog.FileName;
                ChartData chart = SelectedChart;
                try
                {
                    List<string> warnings = xls.write(chart, filename);
                    update_file_saved(SelectedChartIndex);
                    if (warnings.Count > 0)
                    {
                        string any_warnings = "";
                        foreach (string warning in warnings)
                            any_warnings += warning + Environment.NewLine;
                        Debug.log(any_warnings);
                        Debug.status("File saved to " + XLSSaveFileDialog.FileName + ", with warnings");
                        MessageBox.Show(any_warnings, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    else Debug.status("File saved to " + XLSSaveFileDialog.FileName);
                }
                catch (Exception exception)
                {
                    MessageBox.Show(exception.Message, "Unable to save " + filename, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Debug.status("Unable to write " + filename + ".  Check the diagnostics screen for more information.");
                    Debug.log("Error while opening " + filename + Environment.NewLine + exception.Message + Environment.NewLine + exception.StackTrace);
                }
            }
        }

        /// <summary>
        /// Opens the port scan settings window.
        /// </summary>
        private void communicationSetupToolStripMenuItem_Click(object sender, EventArgs e)
        {
            PortToScanWindow.OpenWindow();
        }

        /// <summary>
        /// Opens the email alert settings window.
        /// </summary>
        private void emailAlertsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            EmailAlertWindow.ShowWindow();
        }

        /// <summary>
        /// Opens the email alert guide by a relative file name, like the users guide, and reports a
        /// failure.
        /// </summary>
        private void emailAlertSetupToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Process.Start("TView with Email Alert.pdf");
            }
            catch (Exception exception)
            {
                Debug.log("Exception while opening email alert guide: " + exception.Message + Environment.NewLine + exception.StackTrace);
                MessageBox.Show("Unable to locate email alert guide in installation directory.", "Error opening email alert guide", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Disables this form until the history window closes. A new close handler is added on each
        /// call.
        /// </summary>
        private void emailAlertsToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            EmailAlertHistoryWindow.ShowWindow();
            EmailAlertHistoryWindow.Instance.FormClosed += new System.Windows.Forms.FormClosedEventHandler(childWindowClosed);
            this.Enabled = false;
        }

        /// <summary>
        /// Applies the View menu's legend choice to every open chart.
        /// </summary>
        void updateLegends()
        {
            bool visible = getLegendVisible();
            ZedGraph.LegendPos position = getLegendPosition();
            foreach (var chart in _chart_data)
            {
                chart.UpdateLegend(visible, position);
            }
        }

        /// <summary>
        /// CheckOnClick has already toggled this item, and the other two are cleared. Clicking a
        /// checked item unchecks it, leaving all three clear, which gives a visible legend at the
        /// bottom.
        /// </summary>
        private void bottomToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.rightToolStripMenuItem.Checked = false;
            this.noneToolStripMenuItem.Checked = false;
            updateLegends();
        }

        private void rightToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.bottomToolStripMenuItem.Checked = false;
            this.noneToolStripMenuItem.Checked = false;
            updateLegends();
        }

        private void noneToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.bottomToolStripMenuItem.Checked = false;
            this.rightToolStripMenuItem.Checked = false;
            updateLegends();
        }

        /// <summary>
        /// The legend is hidden only when None is checked.
        /// </summary>
        private bool getLegendVisible()
        {
            return this.noneToolStripMenuItem.Checked == false;
        }

        /// <summary>
        /// Right places the legend on the right; every other state, including none checked, places
        /// it bottom centre.
        /// </summary>
        private ZedGraph.LegendPos getLegendPosition()
        {
            if (this.rightToolStripMenuItem.Checked) return ZedGraph.LegendPos.Right;
            else return ZedGraph.LegendPos.BottomCenter;
        }
        /// <summary>
        /// Opens the registration form without disabling this window.
        /// </summary>
        private void registerTViewToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TViewRegistrationForm trft = new TViewRegistrationForm();
            trft.Show();
        }

        /// <summary>
        /// Rewrites the numbers in the pressure boxes in the new unit; an empty or non-numeric box
        /// is left as it is.
        /// </summary>
        private void PressureSettingChanged(Pressure sender, Pressure.Units new_setting)
        {
            if (new_setting == Pressure.Units.WATERCOLUMNS)
            {
                try
                {
                    Double t = Convert.ToDouble(maxPressureTextBox.Text);
                    maxPressureTextBox.Text = Pressure.HectoPascalsToWaterColumns(t).ToString();
                }
                catch { }
                try
                {
                    Double t = Convert.ToDouble(minPressureTextBox.Text);
                    minPressureTextBox.Text = Pressure.HectoPascalsToWaterColumns(t).ToString();
                }
                catch { }
            }
            else
            {
                try
                {
                    Double t = Convert.ToDouble(maxPressureTextBox.Text);
                    maxPressureTextBox.Text = Pressure.WaterColumnsToHectoPascals(t).ToString();
                }
                catch { }
                try
                {
                    Double t = Convert.ToDouble(minPressureTextBox.Text);
                    minPressureTextBox.Text = Pressure.WaterColumnsToHectoPascals(t).ToString();
                }
                catch { }
            }
        }

        /// <summary>
        /// Changing Pressure.Instance.Setting raises SettingChanged, and PressureSettingChanged
        /// converts the boxes.
        /// </summary>
        private void displayInhPaCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (displayInhPaCheckBox.Checked)
                Pressure.Instance.Setting = Pressure.Units.HECTOPASCALS;
            else
                Pressure.Instance.Setting = Pressure.Units.WATERCOLUMNS;
        }

        /// <summary>
        /// Opens the device manager window without disabling this form.
        /// </summary>
        private void manageTV2DevicesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TV2ManagerWindow tv2mgr = new TV2ManagerWindow();
            tv2mgr.Show();
        }

        /// <summary>
        /// Disposes the tray icon along with the form, then the designer components.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_tray_icon != null) _tray_icon.Dispose();
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the tabs list. Form1_Load calls it only while tabs is still null, so it runs
        /// once.
        /// </summary>
        private void myInitializeComponent()
        {
            tabs = new List<TabPage>();
            this.PerformLayout();
        }
    }
}
