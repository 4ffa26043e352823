/*
 * Drives the main PlotWindow through its private handlers and fields, reached by reflection, on
 * the UI thread that LinkedStandIns runs. Start fills in and confirms the user information dialog
 * before creating the window, then waits for the window's Shown event. Every later check goes
 * through OnWindow, because the controls belong to that thread and must be touched from its
 * message loop. Download holds the comm lock across the click so the button can be read in its
 * downloading state, then waits for the data download's Complete event. Dispose unhooks the window
 * from the shared singletons before closing it, then restores user settings and deletes the
 * temporary chart file.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DeviceStandIn;
using Xunit;
using ZedGraph;
using Label = System.Windows.Forms.Label;

namespace TView.Tests
{
    /// <summary>
    /// The main window, run on the test's UI thread with a message loop as Program runs it. The user
    /// information is given first, so the start does not wait for it; the window's exit (which
    /// shuts the whole program down) is unhooked before the test closes the window.
    /// </summary>
    [Collection("DeviceDatabase")]
    public class PlotWindowTests : IDisposable
    {
        /// <summary>
        /// Created first, so the UI thread exists and the device database is emptied before any
        /// window is made. It is disposed near the end of Dispose.
        /// </summary>
        private readonly LinkedStandIns _stand_ins = new LinkedStandIns();
        /// <summary>
        /// A unique file name per test instance, so tests never read each other's chart files.
        /// </summary>
        private readonly string _file = Path.Combine(Path.GetTempPath(), "plotwindow-" + Guid.NewGuid().ToString("N") + ".txv");
        /// <summary>
        /// The saved user name and password are kept here so that Dispose can put them back after
        /// the user information dialog has been filled in.
        /// </summary>
        private readonly string _user = Properties.Settings.Default.UserName;
        private readonly string _pass = Properties.Settings.Default.UserPassword;
        private PlotWindow _window;

        public void Dispose()
        {
            // A test that failed before Start has no window to unhook or close.
            if (_window != null)
            {
                OnWindow(() =>
                {
                    // The singletons outlive this window, so any handler left subscribed would
                    // still run on their events in later tests.
                    Unhook(_window, "FormClosing", "PlotWindow_FormClosing");
                    foreach (string e in new[] { "DeviceAdded", "DeviceNamed", "DeviceRemoved", "DeviceRemoving" })
                        Unhook(DeviceDatabase.Instance, e, e + "Handler");
                    Unhook(TViewDownloadActionList.Instance, "Started", "Instance_Started");
                    Unhook(TViewDownloadActionList.Instance, "Complete", "Instance_Complete");
                    foreach (string e in new[] { "StatusUpdate", "StatusItemAdded", "StatusItemDeleted" })
                        Unhook(DeviceStatusWindow.Instance, e, e);
                    Unhook(Temperature.Instance, "SettingChanged", "TemperatureSettingChanged");
                    Unhook(Pressure.Instance, "SettingChanged", "PressureSettingChanged");
                    Unhook(UserInfo.Instance, "Changed", "userInfoWindowClosed");
                    // a device editor left open stays subscribed, and would close again
                    if (Field<DeviceManagerWindow>("dm") != null)
                        Unhook(DeviceDatabase.Instance, "DeviceRemoved", "DeviceRemoved", Field<DeviceManagerWindow>("dm"));
                    MessageQueue.SetReceiver(null);
                    Debug.SetHandles(null);
                    // The window is closed only after PlotWindow_FormClosing has been unhooked.
                    _window.Close();
                    return true;
                });
            }
            // Clearing the instance makes the next access create a new UserInfo dialog on the
            // thread that asks for it.
            Reflect.SetStatic(typeof(UserInfo), "instance", null);
            Properties.Settings.Default.UserName = _user;
            Properties.Settings.Default.UserPassword = _pass;
            // One test switches the display to Fahrenheit, and the unit setting is shared, so it
            // is set back to Celsius here.
            Temperature.Instance.Setting = Temperature.Units.CELSIUS;
            // Disposed only after the window has closed, because this stops the links, empties the
            // database and ends the UI thread the window ran on.
            _stand_ins.Dispose();
            File.Delete(_file);
        }

        /// <summary>
        /// Builds a delegate for the named method on the given target, or on the window if none is
        /// given, and removes it from the named event. Removal matches a subscription with the same
        /// method and target.
        /// </summary>
        private void Unhook(object source, string name, string handler, object target = null)
        {
            var e = source.GetType().GetEvent(name);
            e.RemoveEventHandler(source, Delegate.CreateDelegate(e.EventHandlerType, target ?? _window, handler));
        }

        private void Start(params string[] args)
        {
            var shown = new ManualResetEvent(false);
            _window = _stand_ins.OnUi(() =>
            {
                // A fresh dialog is filled in and confirmed before the window exists, so the
                // window's start finds the user information already given.
                Reflect.SetStatic(typeof(UserInfo), "instance", null);
                UserInfo info = UserInfo.Instance;
                Reflect.Field<TextBox>(info, "userTextBox").Text = "ann";
                Reflect.Field<TextBox>(info, "passTextBox").Text = "pw 1";
                Reflect.Click(info, "okButton_Click");
                var window = new PlotWindow(args);
                // Hooked before Show so that the Shown event cannot be missed.
                window.Shown += (sender, e) => shown.Set();
                window.Show();
                return window;
            });
            // The test thread waits up to WAIT for the window to appear.
            Assert.True(shown.WaitOne(LinkedStandIns.WAIT));
        }

        private T OnWindow<T>(Func<T> f) => _stand_ins.OnUi(f);
        private T Field<T>(string name) => Reflect.Field<T>(_window, name);
        /// <summary>
        /// Both properties read the window's fields anew on each use, so they show the current
        /// charts and tabs. They must be called on the UI thread.
        /// </summary>
        private List<ChartData> Charts => Field<List<ChartData>>("_chart_data");
        private string[] TabTexts => Field<TabControl>("tabControl1").TabPages.Cast<TabPage>().Select(p => p.Text).ToArray();

        /// <summary>
        /// Clicks Download once the device's sensor list has come (the button offers Abort while
        /// it is asked for), and waits until the download and its callback have ended.
        /// </summary>
        private List<Curve> Download()
        {
            // The button reads Click to Download only once the device's sensor list has arrived.
            LinkedStandIns.WaitFor(() => OnWindow(() => Field<Button>("downloadButton").Text == "Click to Download"));
            var done = new ManualResetEvent(false);
            // Only completions that downloaded data set the event, so other downloads ending
            // through the same event are ignored.
            TViewDownloadActionList.CompleteDelegate complete = action => { if (action.DownloadAllData || action.DownloadData) done.Set(); };
            TViewDownloadActionList.Instance.Complete += complete;
            try
            {
                // the comm lock, held over the click, keeps the download from ending before the button is read
                while (!TViewCommLock.Instance.Lock()) Thread.Sleep(20);
                try
                {
                    // The click and the button check happen in a single UI call while the lock is
                    // held, so the download cannot end between them.
                    OnWindow(() =>
                    {
                        Reflect.Click(_window, "downloadButton_Click");
                        Assert.Equal("Abort Download", Field<Button>("downloadButton").Text);
                        return true;
                    });
                }
                finally
                {
                    // Released in finally so that a failed assertion cannot leave the download
                    // stuck behind the lock.
                    TViewCommLock.Instance.Release();
                }
                Assert.True(done.WaitOne(LinkedStandIns.WAIT));
            }
            finally
            {
                // Removed even after a timeout, so the handler never fires during a later test.
                TViewDownloadActionList.Instance.Complete -= complete;
            }
            // The downloaded curves are read from the first chart.
            return OnWindow(() => Charts[0].GetCurves());
        }

        private void WriteChart(string title)
        {
            // The chart gets two curves on ports 0 and 1, one minute apart, with port 1 one degree
            // warmer at each point.
            var chart = new ChartData(title, 0, 0, 600, 400, true, LegendPos.BottomCenter, Color.Yellow);
            for (int port = 0; port < 2; port++)
            {
                var curve = new Curve("Freezer " + port, 3, port, DeviceChannelType.DEVICE_CHANNEL_TYPE_TEMPERATURE);
                curve.AddPoint(new DateTime(2024, 5, 1, 12, 0, 0), -18 + port);
                curve.AddPoint(new DateTime(2024, 5, 1, 12, 1, 0), -17 + port);
                chart.AddCurve(curve);
            }
            // Written with the same user name and password that Start types in, so the window can
            // open and verify the file.
            txv.write(chart, _file, "ann", "pw 1");
        }

        [Fact]
        public void StartOpensChart1AndTheFilesNamedOnTheCommandLineOnceUserInformationIsGiven()
        {
            // Written before Start, because the file is named on the command line.
            WriteChart("Freezers");
            Start(_file);
            OnWindow(() =>
            {
                // the default "Chart 1" made way for the chart file, read with the user's password
                Assert.Equal(new[] { "Freezers" }, TabTexts);
                Assert.Equal(2, Charts[0].CurveCount);
                // The chart keeps the full path of the file it was read from.
                Assert.Equal(Path.GetFullPath(_file), Charts[0].Filename);
                Assert.Equal("Encrypted", Field<Label>("dataEncryptedText").Text.Trim());
                Assert.Equal("Signature Verified", Field<Label>("dataSignedText").Text.Trim());
                // The user information dialog has been dismissed and the window is usable.
                Assert.False(UserInfo.Instance.Visible);
                Assert.True(_window.Enabled);

                // A new chart after the file still takes the name Chart 1, because the default
                // chart was replaced.
                Reflect.Click(_window, "NewChartMenuItem_Click");
                Assert.Equal(new[] { "Freezers", "Chart 1" }, TabTexts);
                return true;
            });
        }

        [Fact]
        public void ChartsAreAddedClosedRenamedAndTheirPlotsMovedOrRemoved()
        {
            Start();
            // Written only after Start, so the window begins with just its default chart.
            WriteChart("Freezers");
            OnWindow(() =>
            {
                Reflect.Click(_window, "NewChartMenuItem_Click");
                Assert.Equal(new[] { "Chart 1", "Chart 2" }, TabTexts);
                // Close Chart 1 (empty: nothing asked), then rename the tab left through its window
                Field<TabControl>("tabControl1").SelectedIndex = 0;
                Reflect.Click(_window, "CloseChartMenuItem_Click");
                Assert.Equal(new[] { "Chart 2" }, TabTexts);
                // With null arguments, the handler opens the rename window for the selected tab,
                // and the main window stays disabled until that window is confirmed.
                Reflect.Call(_window, "tabControl1_MouseClick", null, null);
                var rename = Field<TabRenameWindow>("trw");
                Assert.False(_window.Enabled);
                Reflect.Field<TextBox>(rename, "titleTextBox").Text = "Cold room";
                Reflect.Click(rename, "okButton_Click");
                Assert.Equal(new[] { "Cold room" }, TabTexts);
                Assert.Equal("Cold room", Charts[0].Title);
                Assert.True(_window.Enabled);

                // the chart's context menu: move the first plot to a new chart, remove the other
                Reflect.Call(_window, "OpenChart", _file);
                // The file opens in a new tab to the right of the selected one.
                Assert.Equal(new[] { "Cold room", "Freezers" }, TabTexts);
                // Checking the first curve and choosing a new chart moves Freezer 0 to a new tab.
                // That tab takes the freed name Chart 1, and Freezer 1 stays behind.
                Reflect.Call(_window, "MoveCurve", null, EventArgs.Empty);
                var move = Field<EditCurvesWindow>("ecw");
                Reflect.Field<CheckedListBox>(move, "curvesListBox").SetItemChecked(0, true);
                Reflect.Field<RadioButton>(move, "newChartRadioButton").Checked = true;
                Reflect.Click(move, "okButton_Click");
                Assert.Equal(new[] { "Cold room", "Freezers", "Chart 1" }, TabTexts);
                Assert.Equal("Freezer 1", Charts[1].GetCurves().Single().Name);
                Assert.Equal("Freezer 0", Charts[2].GetCurves().Single().Name);

                // Removing the only curve left in the Freezers chart leaves it empty.
                Reflect.Call(_window, "RemoveCurveFromGraph", null, EventArgs.Empty);
                var remove = Field<RemoveCurvesWindow>("rcw");
                Reflect.Field<CheckedListBox>(remove, "curvesListBox").SetItemChecked(0, true);
                Reflect.Click(remove, "okButton_Click");
                Assert.Equal(0, Charts[1].CurveCount);
                Assert.True(_window.Enabled);
                return true;
            });
        }

        [Fact]
        public void OpenChartPutsTheFileInANewTabNextToTheSelectedOne()
        {
            WriteChart("Freezers");
            Start();
            OnWindow(() =>
            {
                Reflect.Click(_window, "NewChartMenuItem_Click");
                Field<TabControl>("tabControl1").SelectedIndex = 0;
                // Tab 0 is selected, so the file lands between Chart 1 and Chart 2 and brings its
                // two curves, while both new charts hold none.
                Reflect.Call(_window, "OpenChart", _file);
                Assert.Equal(new[] { "Chart 1", "Freezers", "Chart 2" }, TabTexts);
                Assert.Equal(new[] { 0, 2, 0 }, Charts.Select(c => c.CurveCount));
                return true;
            });
        }

        [Fact]
        public void AFileThatIsNoChartShowsTheOpenBoxAndLeavesTheTabsAsTheyWere()
        {
            // The file holds one line of comma-separated headers, which is not chart data.
            File.WriteAllText(_file, "date,temperature\n");
            Start();
            string caption = OnWindow(() =>
            {
                // the box is modal: a timer of the same loop reads its caption and closes it
                string shown = null;
                // The timer runs on the same message loop, which keeps pumping while the modal box
                // is open. It reads the box's caption and closes the box, so OpenChart can return.
                var timer = new System.Windows.Forms.Timer { Interval = 50 };
                timer.Tick += (sender, e) =>
                {
                    // Ticks before the box appears do nothing and leave the timer running.
                    Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && f.Visible);
                    if (box == null) return;
                    shown = box.Text;
                    timer.Stop();
                    box.Close();
                };
                timer.Start();
                Reflect.Call(_window, "OpenChart", _file);
                // Once the box has closed, the tabs are unchanged.
                Assert.Equal(new[] { "Chart 1" }, TabTexts);
                return shown;
            });
            // The caption is compared outside the UI call, after OpenChart has returned.
            Assert.Equal("Unable to open " + _file, caption);
        }

        [Fact]
        public void SavingAChangedChartOnCloseWritesItEncryptedAndSigned()
        {
            Start();
            OnWindow(() =>
            {
                // what Yes to "Save changes to ...?" of Chart_Close does (the box is modal)
                txv.write(Charts[0], _file);
                // The chart was just saved, so closing it asks nothing. Reopening it shows that
                // the overload without user and password still writes an encrypted, signed file.
                Reflect.Click(_window, "CloseChartMenuItem_Click");
                Reflect.Call(_window, "OpenChart", _file);
                Assert.Equal("Encrypted", Field<Label>("dataEncryptedText").Text.Trim());
                Assert.Equal("Signature Verified", Field<Label>("dataSignedText").Text.Trim());
                return true;
            });
        }

        [Fact]
        public void ADeviceWithoutALinkIsNotChosenAtTheStart()
        {
            // The device is in the database, but nothing links its address. So nothing is
            // selected, the download button stays off and the selected ID reads -1.
            DeviceDatabase.Instance.Add(new DeviceInfo { DeviceType = DeviceType.TV2N, SerialNumber = "SNPW7" }, new DeviceIPPort("127.0.0.1", "1")).Name = "Store";
            Start();
            OnWindow(() =>
            {
                Assert.Equal(-1, Field<ComboBox>("deviceComboBox").SelectedIndex);
                Assert.False(Field<Button>("downloadButton").Enabled);
                Assert.Equal(-1, Reflect.Call(_window, "GetSelectedDeviceDataID"));
                return true;
            });
        }

        [Fact]
        public void DownloadOfAllDataPutsACurvePerChannelOnTheChartAndTheButtonOffersAbortMeanwhile()
        {
            int id = _stand_ins.Linked(new StandInOptions { Serial = "SNPW1", Store = 5 }, "Lab", out StandInDevice device);
            // A second device with no link, used to check that it cannot be picked.
            DeviceDatabase.Instance.Add(new DeviceInfo { DeviceType = DeviceType.TV2N, SerialNumber = "SNPW0" }, new DeviceIPPort("127.0.0.1", "1")).Name = "Store";
            Start();
            OnWindow(() =>
            {
                // a device without a link is listed (greyed) but cannot be chosen
                ComboBox devices = Field<ComboBox>("deviceComboBox");
                // Setting the unlinked device's index is refused, which leaves the selection at
                // -1.
                devices.SelectedIndex = devices.Items.IndexOf("Store");
                Assert.Equal(-1, devices.SelectedIndex);
                Assert.False(Field<Button>("downloadButton").Enabled);
                devices.SelectedIndex = devices.Items.IndexOf("Lab");
                return true;
            });
            // the device's sensor list fills the port list
            LinkedStandIns.WaitFor(() => OnWindow(() => Field<ComboBox>("portComboBox").Items.Count == 5));
            // The linked device stays selected by its name.
            Assert.Equal("Lab", OnWindow(() => Field<ComboBox>("deviceComboBox").Text));
            List<Curve> curves = Download();
            // port 1: temperature and humidity, port 2: temperature and pressure
            Assert.Equal(new[] { 0, 0, 1, 1 }, curves.Select(c => c.Port).OrderBy(p => p));
            // Every curve belongs to the linked device's ID and holds more than 100 points.
            Assert.All(curves, c => Assert.True(c.DeviceDataID == id && c.NumPoints > 100));
        }

        // The pickers show whole seconds, but those filled from the clock also hold its milliseconds.
        [Theory]
        [InlineData(0, 61)] // a range from one sample to another brings both
        [InlineData(2, 60)] // a range that starts between two samples brings only those inside it
        public void ACustomRangeFromThePickersLimitsTheDownload(int seconds_after_sample, int points)
        {
            // The device is linked and named before Start, so the window finds it already listed.
            int id = _stand_ins.Linked(new StandInOptions { Serial = "SNPW2", Store = 5 }, "Shed", out StandInDevice device);
            Start();
            LinkedStandIns.WaitFor(() => OnWindow(() => Field<ComboBox>("portComboBox").Items.Count == 5));
            // the stand-in stores a sample at every whole minute
            DateTime minute = DateTime.Today.AddMinutes(Math.Floor(DateTime.Now.TimeOfDay.TotalMinutes));
            // The range ends five minutes before the last whole minute, which is 300 s wide when
            // the offset is 0. At one sample every 5 s, both ends count, giving 61. Starting 2 s
            // after a sample loses that first sample, giving 60.
            DateTime start = minute.AddMinutes(-10).AddSeconds(seconds_after_sample), last = minute.AddMinutes(-5);
            OnWindow(() =>
            {
                // Last Week sets the pickers to the week up to now
                Field<RadioButton>("lastWeekRadioButton").Checked = true;
                // Last Week sets the start date to seven days before today.
                Assert.Equal(DateTime.Now.AddDays(-7).Date, Field<DateTimePicker>("start_date_picker").Value.Date);
                Field<RadioButton>("customRadioButton").Checked = true;
                Field<DateTimePicker>("start_date_picker").Value = start;
                // The extra 400 ms in the time pickers must neither push the start past its sample
                // nor drop the sample at the end.
                Field<DateTimePicker>("start_time_picker").Value = start.AddMilliseconds(400);
                Field<DateTimePicker>("end_date_picker").Value = last;
                Field<DateTimePicker>("end_time_picker").Value = last.AddMilliseconds(400);
                return true;
            });
            List<Curve> curves = Download();
            // Four curves: two channels on each of two ports.
            Assert.Equal(4, curves.Count);
            // one sample each 5 s
            Assert.All(curves, c => Assert.Equal(points, c.NumPoints));
            // No downloaded point may lie outside the chosen range.
            Assert.All(curves.SelectMany(c => c.GetPoints()), p => Assert.InRange(p.Time, start, last));
        }

        [Fact]
        public void EmptyPortsDoNotWidenTheDevicesRangeSoCustomAsShownBringsItsPoints()
        {
            _stand_ins.Linked(new StandInOptions { Serial = "SNPW3", Store = 5 }, "Attic", out StandInDevice device);
            Start();
            // ports 3 and 4 of the stand-in are empty
            LinkedStandIns.WaitFor(() => OnWindow(() => Field<ComboBox>("portComboBox").Items.Count == 5));
            // The device's range puts the start picker within the last day, which shows that the
            // empty ports did not pull it back.
            Assert.InRange(OnWindow(() => Field<DateTimePicker>("start_date_picker").Value), DateTime.Now.AddDays(-1), DateTime.Now);
            // Custom keeps the pickers as they are shown, so the download covers exactly that
            // range.
            OnWindow(() => Field<RadioButton>("customRadioButton").Checked = true);
            List<Curve> curves = Download();
            Assert.Equal(4, curves.Count);
            Assert.All(curves, c => Assert.True(c.NumPoints > 100));
        }

        [Fact]
        public void ASensorListWithNoSensorsLeavesThePickersAsTheyWere()
        {
            int id = _stand_ins.Linked(new StandInOptions { Serial = "SNPW8" }, "Cellar", out StandInDevice device);
            Start();
            LinkedStandIns.WaitFor(() => OnWindow(() => Field<ComboBox>("portComboBox").Items.Count == 5));
            OnWindow(() =>
            {
                // what the end of the device's info download gives for a device that lists no sensors
                var action = new TViewDownloadAction(id, null);
                typeof(TViewDownloadAction).GetProperty("SensorInfoList").SetValue(action, new DeviceSensorInfoList());
                DateTime start = Field<DateTimePicker>("start_date_picker").Value;
                Reflect.Call(_window, "Instance_Complete", action);
                // Only the All Sensors entry remains, and the start picker keeps its value.
                Assert.Equal(new[] { "All Sensors" }, Field<ComboBox>("portComboBox").Items.Cast<string>());
                Assert.Equal(start, Field<DateTimePicker>("start_date_picker").Value);
                return true;
            });
        }

        [Fact]
        public void TheDevicesRangeKeepsACustomStartTimeWithinIt()
        {
            Start();
            OnWindow(() =>
            {
                Field<RadioButton>("customRadioButton").Checked = true;
                DateTimePicker date = Field<DateTimePicker>("start_date_picker"), time = Field<DateTimePicker>("start_time_picker");
                DateTime start = new DateTime(2024, 12, 1, 6, 0, 0);
                date.Value = start;
                time.Value = start;
                // the device's range, as the end of a download gives it: up to 10 Dec 02:00
                Reflect.Call(_window, "LimitDateTimePickers", date, time, new DateTime(2024, 11, 20, 8, 0, 0), new DateTime(2024, 12, 10, 2, 0, 0));
                // The chosen start already lies inside the given range, so the date picker's date
                // plus the time picker's time must give it back unchanged.
                Assert.Equal(start, date.Value.Date.Add(time.Value.TimeOfDay));
                return true;
            });
        }

        [Fact]
        public void ViewItemsAndUnitBoxesApplyToTheCharts()
        {
            Start();
            OnWindow(() =>
            {
                Reflect.Click(_window, "NewChartMenuItem_Click");
                // The item is checked first, as a click would do. The handler then gives every
                // chart the Right legend position and unchecks Bottom.
                Field<ToolStripMenuItem>("rightToolStripMenuItem").Checked = true;
                Reflect.Click(_window, "rightToolStripMenuItem_Click");
                Assert.All(Charts, c => Assert.Equal(LegendPos.Right, Reflect.Field<LegendPos>(c, "_legend_position")));
                Assert.False(Field<ToolStripMenuItem>("bottomToolStripMenuItem").Checked);

                // a typed limit keeps its temperature when the display switches to degrees F
                Field<TextBox>("maxTemperatureTextBox").Text = "30";
                // 30 degrees Celsius is 86 degrees Fahrenheit (30 × 9/5 + 32), so switching the
                // unit converts the typed limit.
                Field<CheckBox>("displayInFCheckBox").Checked = true;
                Assert.Equal(Temperature.Units.FAHRENHEIT, Temperature.Instance.Setting);
                Assert.Equal("86", Field<TextBox>("maxTemperatureTextBox").Text);

                // The about window keeps the main window disabled until it is closed.
                Reflect.Click(_window, "aboutToolStripMenuItem_Click");
                Assert.False(_window.Enabled);
                Field<AboutWindow>("_about").Close();
                Assert.True(_window.Enabled);
                return true;
            });
        }

        [Fact]
        public void ADeviceFoundForTheFirstTimeIsNamedInTheEditorThenGetsItsBackupSchedule()
        {
            Start();
            // Linked after Start with a null name, so the window sees a device it has never seen
            // before and opens the editor.
            int id = _stand_ins.Linked(new StandInOptions { Serial = "SNPW5" }, null, out StandInDevice device);
            DeviceManagerWindow editor = null;
            LinkedStandIns.WaitFor(() => OnWindow(() => (editor = Field<DeviceManagerWindow>("dm")) != null && editor.Visible));
            OnWindow(() =>
            {
                Assert.False(_window.Enabled);
                // The device is not listed until it has been named.
                Assert.Empty(Field<ComboBox>("deviceComboBox").Items);
                Reflect.Field<TextBox>(editor, "deviceNameTextBox").Text = "Cellar";
                Reflect.Click(editor, "okButton_Click");
                Assert.Equal("Cellar", DeviceDatabase.Instance.DeviceName(id));
                Assert.Equal(new[] { "Cellar" }, Field<ComboBox>("deviceComboBox").Items.Cast<string>());
                // Naming the device opens its download schedule window, which keeps the main
                // window disabled until it closes.
                DownloadScheduleWindow schedule = Application.OpenForms.OfType<DownloadScheduleWindow>().Single();
                Assert.False(_window.Enabled);
                schedule.Close();
                Assert.True(_window.Enabled);
                return true;
            });
        }

        [Fact]
        public void TheDeviceSelectionLeadsToTheEditorTheAlarmLimitsOrTheCommunicationLog()
        {
            int id = _stand_ins.Linked(new StandInOptions { Serial = "SNPW6" }, "Lab", out StandInDevice device);
            Start();
            // Clicks a menu item that opens the device selection window, then picks the first
            // entry and confirms it. Only one device is linked.
            void Select(string menu_item)
            {
                Reflect.Click(_window, menu_item);
                Assert.False(_window.Enabled);
                var selection = Field<DeviceSelectionWindow>("dsw");
                Reflect.Field<ListBox>(selection, "deviceListBox").SelectedIndex = 0;
                Reflect.Click(selection, "okButton_Click");
            }
            AlarmSettings alarms = OnWindow(() =>
            {
                Select("manageThermaViewerDevicesToolStripMenuItem_Click");
                var editor = Field<DeviceManagerWindow>("dm");
                Assert.Equal("Lab", Reflect.Field<TextBox>(editor, "deviceNameTextBox").Text);
                Reflect.Click(editor, "cancelButton_Click");
                Assert.True(_window.Enabled);

                Select("communicationDiagnosticsWindowToolStripMenuItem_Click");
                Assert.True(DeviceDatabase.Instance.Get(id).DebugFormVisible);
                Assert.True(_window.Enabled);
                // The diagnostics form is hidden again afterwards.
                DeviceDatabase.Instance.Get(id).DebugFormVisible = false;

                Select("alarmSettingsToolStripMenuItem_Click");
                return Field<AlarmSettings>("asw");
            });
            // The limits fill the list later, so the wait runs from the test thread, leaving the
            // UI thread free between checks.
            ListView limits = Reflect.Field<ListView>(alarms, "_list");
            LinkedStandIns.WaitFor(() => OnWindow(() => limits.Items.Count > 0));
            OnWindow(() =>
            {
                Assert.Equal("Alarm limits of Lab", Reflect.Field<Label>(alarms, "_status").Text);
                alarms.Close();
                Assert.True(_window.Enabled);
                return true;
            });
        }

        [Fact]
        public void MenuWindowsOpenAndTheMainWindowWaitsForThoseThatAskForInput()
        {
            Start();
            OnWindow(() =>
            {
                // The upload schedule window disables the main window until it closes.
                Reflect.Click(_window, "ScheduleUploadToolStripMenuItem_Click");
                Assert.False(_window.Enabled);
                Field<DownloadScheduleManager>("_download_schedule_manager").Close();
                Assert.True(_window.Enabled);

                // The user information dialog is shown again, and confirming it re-enables the
                // window.
                Reflect.Click(_window, "ChangeUserInformationToolStripMenuItem_Click");
                Assert.True(UserInfo.Instance.Visible);
                Reflect.Click(UserInfo.Instance, "okButton_Click");
                Assert.True(_window.Enabled);

                Reflect.Click(_window, "emailAlertsToolStripMenuItem1_Click");
                Assert.False(_window.Enabled);
                EmailAlertHistoryWindow.Instance.Close();
                Assert.True(_window.Enabled);

                // These five windows open without disabling the main window.
                Reflect.Click(_window, "manageTV2DevicesToolStripMenuItem_Click");
                Reflect.Click(_window, "communicationSetupToolStripMenuItem_Click");
                Reflect.Click(_window, "registerTViewToolStripMenuItem_Click");
                Reflect.Click(_window, "currentReadingToolStripMenuItem_Click");
                // A line logged before the diagnostics window opens must show up in that window's
                // log box.
                Debug.log("diagnostics line");
                Reflect.Click(_window, "tViewDiagnosticsWindowToolStripMenuItem_Click");
                var shown = new[] { typeof(TV2ManagerWindow), typeof(PortToScanWindow), typeof(TViewRegistrationForm), typeof(CurrentReadingWindow), typeof(TViewDiagnosticsWindow) };
                List<Form> open = Application.OpenForms.Cast<Form>().Where(f => shown.Contains(f.GetType()) && f.Visible).ToList();
                // Ordering the visible windows by their place in the array and comparing them with
                // the array requires each of the five types to be open exactly once.
                Assert.Equal(shown, open.Select(f => f.GetType()).OrderBy(t => Array.IndexOf(shown, t)));
                Assert.Contains("diagnostics line", Reflect.Field<TextBox>(open.Last(), "logTextBox").Text);
                CurrentReadingWindow.DestroyInstance();
                open.ForEach(f => f.Close());
                Assert.True(_window.Enabled);

                // the status button lists every event, the alarm log only the alarms
                Reflect.Click(_window, "alarmLogToolStripMenuItem_Click");
                // The alarm log filters the status window to alarms, and the status button then
                // switches it to every event.
                Assert.Equal(DeviceStatusWindow.Filter.ALARMS, Reflect.Field<DeviceStatusWindow.Filter>(DeviceStatusWindow.Instance, "_filter"));
                Reflect.Click(_window, "statusButton_Click");
                Assert.Equal(DeviceStatusWindow.Filter.ALL, Reflect.Field<DeviceStatusWindow.Filter>(DeviceStatusWindow.Instance, "_filter"));
                Assert.True(DeviceStatusWindow.Instance.Visible);
                // the status window belongs to this thread now: a later test makes its own
                DeviceStatusWindow.Instance.Dispose();
                // Clearing the static field makes the next access create a new status window.
                Reflect.SetStatic(typeof(DeviceStatusWindow), "instance", null);
                return true;
            });
        }

        [Fact]
        public void RunInSystemTrayHidesTheWindowBehindAnIconThatBringsItBack()
        {
            Start();
            OnWindow(() =>
            {
                // Choosing the tray option hides the window and shows the tray icon.
                Reflect.Click(_window, "runInSystemTrayToolStripMenuItem1_Click");
                Assert.False(_window.Visible);
                NotifyIcon icon = Field<NotifyIcon>("_tray_icon");
                Assert.True(icon.Visible);
                // A right click leaves the window hidden. A left click brings it back and clears
                // the icon field.
                Reflect.Call(_window, "_tray_icon_Click", icon, new MouseEventArgs(MouseButtons.Right, 1, 0, 0, 0));
                Assert.False(_window.Visible);
                Reflect.Call(_window, "_tray_icon_Click", icon, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
                Assert.True(_window.Visible);
                Assert.Null(Field<NotifyIcon>("_tray_icon"));
                // the window comes back as it was, not loaded a second time
                Assert.Equal(new[] { "Chart 1" }, TabTexts);
                // The window was not loaded a second time, so it still has its one default chart.
                Assert.Single(Charts);
                return true;
            });
        }
    }
}
