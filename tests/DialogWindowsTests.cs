/*
 * Checks the small dialogs: which curves, ports or device each choice returns, what a cancel
 * returns, and how the credentials window waits for a user, keeps what is given and reports when
 * it closes. Lists are ticked and buttons clicked through Reflect on private controls. The device
 * selection test fills DeviceDatabase itself, which is why the class shares the DeviceDatabase
 * collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace TView.Tests
{
    [Collection("DeviceDatabase")]
    public class DialogWindowsTests
    {
        [Fact]
        public void TickedListsComeBackInAscendingOrderAndCancelGivesNothing()
        {
            var names = new List<string> { "a", "b", "c", "d" };
            var move = new EditCurvesWindow();
            // The curve names and the existing chart names fill the window, so index 1 of the
            // chart box picks "Chart 3".
            move.Setup(names, new List<string> { "Chart 1", "Chart 3" });
            CheckedListBox list = Reflect.Field<CheckedListBox>(move, "curvesListBox");
            list.SetItemChecked(3, true);
            list.SetItemChecked(1, true);
            Reflect.Field<ComboBox>(move, "existingChartComboBox").SelectedIndex = 1;
            Reflect.Click(move, "okButton_Click");
            Assert.Equal(EditCurvesWindow.Result.MOVE_TO_EXISTING_CHART, move.GetResult());
            Assert.Equal(1, move.WhichExistingChart());
            // The items were ticked as 3 and then 1, yet WhichCurves returns them in ascending
            // order, 1 and 3.
            Assert.Equal(new List<int> { 1, 3 }, move.WhichCurves());

            move = new EditCurvesWindow();
            move.Setup(names, new List<string>());
            Reflect.Field<CheckedListBox>(move, "curvesListBox").SetItemChecked(0, true);
            // Cancel gives the CANCEL result even with an item ticked.
            Reflect.Click(move, "cancelButton_Click");
            Assert.Equal(EditCurvesWindow.Result.CANCEL, move.GetResult());

            var remove = new RemoveCurvesWindow();
            remove.Setup(names);
            list = Reflect.Field<CheckedListBox>(remove, "curvesListBox");
            list.SetItemChecked(2, true);
            list.SetItemChecked(0, true);
            Reflect.Click(remove, "okButton_Click");
            Assert.False(remove.wasCancelled());
            Assert.Equal(new List<int> { 0, 2 }, remove.WhichCurves());

            var ports = new PortSelector();
            ports.SetItems(new object[] { "Freezer", 2, "S/N 7" });
            Reflect.Field<CheckedListBox>(ports, "portsListBox").SetItemChecked(2, true);
            Reflect.Click(ports, "cancelButton_Click");
            // Cancel leaves the selector with no selected items, even though one was ticked.
            Assert.Empty(ports.getSelectedItems());
        }

        [Fact]
        public void DeviceSelectionGivesTheNamedDevicesIdOrMinusOneOnCancel()
        {
            foreach (DeviceData data in DeviceDatabase.Instance.Devices.Cast<DeviceData>().ToList())
                DeviceDatabase.Instance.Remove(data.ID);
            DeviceData lab = DeviceDatabase.Instance.Add(new DeviceInfo { DeviceType = DeviceType.TV2N, SerialNumber = "S1" }, new DeviceIPPort("127.0.0.1", "1"));
            lab.Name = "Lab";
            DeviceDatabase.Instance.Add(new DeviceInfo { DeviceType = DeviceType.TV2N, SerialNumber = "S2" }, new DeviceIPPort("127.0.0.1", "2"));
            DeviceData shed = DeviceDatabase.Instance.Add(new DeviceInfo { DeviceType = DeviceType.TV2N, SerialNumber = "S3" }, new DeviceIPPort("127.0.0.1", "3"));
            shed.Name = "Shed";

            var select = new DeviceSelectionWindow("Pick", false);
            ListBox list = Reflect.Field<ListBox>(select, "deviceListBox");
            // Only named devices are listed. The unnamed S2 is skipped, so index 1 is Shed.
            Assert.Equal(new[] { "Lab", "Shed" }, list.Items.Cast<string>());
            list.SelectedIndex = 1;
            Reflect.Click(select, "cancelButton_Click");
            // Cancel gives -1 even with a row selected, while OK gives the selected device's ID.
            Assert.Equal(-1, select.getSelectedDevice());

            select = new DeviceSelectionWindow("Pick", false);
            Reflect.Field<ListBox>(select, "deviceListBox").SelectedIndex = 1;
            Reflect.Click(select, "okButton_Click");
            Assert.Equal(shed.ID, select.getSelectedDevice());
        }

        [Fact]
        public void UserInfoWaitsUntilGivenIsKeptBetweenRunsAndTellsWhenItCloses()
        {
            string old_user = Properties.Settings.Default.UserName;
            string old_pass = Properties.Settings.Default.UserPassword;
            Properties.Settings.Default.UserName = "";
            Properties.Settings.Default.UserPassword = "";
            try
            {
                // UserInfo's constructor is not public, so Activator is told to accept non-public
                // constructors.
                var window = (UserInfo)Activator.CreateInstance(typeof(UserInfo), true);
                int changed = 0;
                window.Changed += sender => changed++;
                window.Visible = true;
                // With no saved user name or password, the window waits on the user. A cancel
                // neither ends the wait nor raises Changed.
                Assert.True(window.WaitingOnUser);
                window.cancelButton_Click(null, EventArgs.Empty);
                Assert.True(window.WaitingOnUser);
                Assert.Equal(0, changed);

                Reflect.Field<TextBox>(window, "userTextBox").Text = "ann";
                Reflect.Field<TextBox>(window, "passTextBox").Text = "pw 1";
                Reflect.Click(window, "okButton_Click");
                Assert.False(window.WaitingOnUser);
                Assert.Equal(1, changed);
                // OK ends the wait and raises Changed once, and the saved password setting does
                // not contain the typed text as entered.
                Assert.DoesNotContain("pw 1", Properties.Settings.Default.UserPassword);
                window.Dispose();

                // Reloading the settings from storage shows that what OK saved carries over into a
                // new instance. That instance returns the same credentials and, since it already
                // has them, ends the wait and raises Changed even on cancel.
                Properties.Settings.Default.Reload();
                window = (UserInfo)Activator.CreateInstance(typeof(UserInfo), true);
                window.Changed += sender => changed++;
                window.GetUserInfo(out string user, out string pass);
                Assert.Equal("ann", user);
                Assert.Equal("pw 1", pass);
                window.Visible = true;
                window.cancelButton_Click(null, EventArgs.Empty);
                Assert.False(window.WaitingOnUser);
                Assert.Equal(2, changed);
                window.Dispose();
            }
            finally
            {
                // The earlier credentials are put back and saved even when an assertion fails.
                Properties.Settings.Default.UserName = old_user;
                Properties.Settings.Default.UserPassword = old_pass;
                Properties.Settings.Default.Save();
            }
        }
    }
}
