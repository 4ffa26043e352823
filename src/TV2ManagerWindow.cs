/*
 * Lists the registered TV2 devices in a read-only grid, probes each one over its port to mark it
 * ACTIVE or INACTIVE, and lets the user add, edit or delete devices. UpdateDeviceGrid rebuilds the
 * grid rows and three parallel lists together, so a grid row index also indexes deviceDataList,
 * deviceIDList and deviceStatus, and every button handler relies on that. Each device probe and
 * each deletion runs while holding TViewCommLock, which is retried once a second until it is
 * obtained. Adding, a completed edit and deleting all end with a full rebuild, so the lists match
 * the database again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;

namespace TView
{
    public partial class TV2ManagerWindow : Form
    {
        /// <summary>
        /// Row i of the grid describes deviceDataList[i]; the three lists are filled in the same
        /// order as the rows are added.
        /// </summary>
        private List<DeviceData> deviceDataList = new List<DeviceData>();
        private List<int> deviceIDList = new List<int>();
        /// <summary>
        /// Holds "A" for a device that answered the probe and "I" otherwise; only devices marked
        /// "A" can be edited.
        /// </summary>
        private List<String> deviceStatus = new List<String>();

        public TV2ManagerWindow()
        {
            InitializeComponent();
        }

        private void TV2ManagerWindow_Load(object sender, EventArgs e)
        {
            // With single selection, SelectedCells[0] identifies the one row that EDIT and DELETE
            // act on.
            deviceGrid.MultiSelect = false;
            // The rows are the registered devices only: ADD registers one, so the grid offers no
            // blank row of its own that EDIT or DELETE could pick.
            deviceGrid.AllowUserToAddRows = false;
            // Setting ColumnCount creates the four columns before they are named; all of them are
            // made read-only below, so the grid is for display only.
            deviceGrid.ColumnCount = 4;
            deviceGrid.Columns[0].Name = "Serial Number";
            deviceGrid.Columns[1].Name = "Name";
            deviceGrid.Columns[2].Name = "Address";
            deviceGrid.Columns[3].Name = "Status";
            for (int i = 0; i < deviceGrid.ColumnCount; i++)
            {
                deviceGrid.Columns[i].ReadOnly = true;
                deviceGrid.Columns[i].Width = 120;
            }

            UpdateDeviceGrid();
        }

        private void UpdateDeviceGrid()
        {

            // All four are cleared together so that rows and list entries line up again from index
            // 0.
            deviceGrid.Rows.Clear();
            deviceDataList.Clear();
            deviceIDList.Clear();
            deviceStatus.Clear();

            foreach (DeviceData device in DeviceDatabase.Instance.Devices)
            {
                // Unnamed devices get neither a row nor a list entry, so the indexes stay aligned
                // and these devices cannot be selected.
                if (device.Name == null)
                {
                    continue;
                }
                deviceDataList.Add(device);
                deviceIDList.Add(device.ID);

                // Lock returns false while another holder has the communication lock, so this loop
                // polls once a second until it gets it.
                while(!TViewCommLock.Instance.Lock())
                {
                    Thread.Sleep(1000);
                }

                // Try to connect with the TV2
                TViewStream tvs = TViewStreamFactory.GetTViewStream(device.DevicePort);
                try
                {
                    // Reachability is judged only by whether GetDeviceCom throws; the returned
                    // object is not used here.
                    DeviceCom dcom = DeviceComFactory.GetDeviceCom(tvs);
                    String[] array = new string[] { device.SerialNumber, device.Name, device.DevicePort.Address, "ACTIVE" };
                    int index = deviceGrid.Rows.Add(array);
                    // Each branch adds exactly one status entry per row, keeping deviceStatus in
                    // step with the other lists.
                    deviceStatus.Add("A");
                    deviceGrid.Rows[index].Cells[3].Style.ForeColor = Color.Black;
                    deviceGrid.Rows[index].Cells[3].Style.SelectionForeColor = Color.White;
                }
                catch (Exception)
                {
                    String[] array = new string[] { device.SerialNumber, device.Name, device.DevicePort.Address, "INACTIVE" };
                    int index = deviceGrid.Rows.Add(array);
                    deviceStatus.Add("I");
                    deviceGrid.Rows[index].Cells[3].Style.ForeColor = Color.Red;
                    deviceGrid.Rows[index].Cells[3].Style.SelectionForeColor = Color.Red;
                }

                // The lock is taken and released for each device, so other users can acquire it
                // between probes.
                TViewCommLock.Instance.Release();
            }

            // Preselects the first row so EDIT and DELETE have a target after each refresh; with
            // no devices nothing is selected and both return early.
            if (deviceGrid.RowCount > 0)
            {
                deviceGrid.Rows[0].Selected = true;
            }
        }

        private void addButton_Click(object sender, EventArgs e)
        {
            TViewRegistrationForm tvrf = new TViewRegistrationForm();
            // ShowDialog blocks until the registration form closes; the grid is rebuilt afterwards
            // so a newly registered device appears.
            tvrf.ShowDialog();
            tvrf.Dispose();
            UpdateDeviceGrid();
        }

        private void editButton_Click(object sender, EventArgs e)
        {
            if (deviceGrid.SelectedCells.Count == 0) return;
            // The row of the selected cell doubles as the index into the parallel lists.
            int index = deviceGrid.SelectedCells[0].RowIndex;

            if (this.deviceStatus[index].Equals("A"))
            {
                DeviceManagerWindow tvdmw;
                try
                {
                    // The constructor can throw; that case refreshes the statuses instead of
                    // opening the window.
                    tvdmw = new DeviceManagerWindow(this.deviceDataList[index]);
                }
                catch (Exception)
                {
                    // The device stopped answering after the last refresh, which shows it so.
                    UpdateDeviceGrid();
                    return;
                }
                tvdmw.ShowDialog();
                tvdmw.Dispose();
                // Rebuilds after the dialog closes so that any changes made in the device manager
                // are shown.
                UpdateDeviceGrid();
            }
            else
            {
                // Devices marked "I" are not opened; the user is told, and the grid is left
                // unchanged.
                DialogResult result = MessageBox.Show("TV2 Device " + this.deviceDataList[index].Name + " is not connected." + Environment.NewLine,
                                                "Unable to edit device information", MessageBoxButtons.OK);

            }
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void deleteButton_Click(object sender, EventArgs e)
        {
            if (deviceGrid.SelectedCells.Count == 0) return;
            int index = deviceGrid.SelectedCells[0].RowIndex;

            DialogResult result = MessageBox.Show("Are you sure you want to delete " + deviceDataList[index].Name + "?" + Environment.NewLine + "All auto download settings for this device will be lost!",
                                                   "Confirm device deletion", MessageBoxButtons.OKCancel);
            if (result == DialogResult.OK)
            {
                // Waits for the lock the same way a refresh does, so the removal does not overlap
                // another holder.
                while (!TViewCommLock.Instance.Lock())
                {
                    Thread.Sleep(1000);
                }

                // The address is read back from the grid's Address column, which was filled from
                // device.DevicePort.Address.
                String deviceAddress = (String) deviceGrid.Rows[index].Cells[2].Value;
                // Removes the scan range stored under this address, then removes the device record
                // by its ID.
                DevicePortRangesToScanDatabase.Instance.Remove(deviceAddress);
                DeviceDatabase.Instance.Remove(deviceIDList[index]);

                TViewCommLock.Instance.Release();

                // UpdateDeviceGrid acquires the lock itself for each device, so it runs only after
                // Release.
                UpdateDeviceGrid();
            }
        }

    }
}
