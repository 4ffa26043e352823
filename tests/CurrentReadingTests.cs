using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DeviceStandIn;
using Xunit;
using ZedGraph;
using Label = System.Windows.Forms.Label;

namespace TView.Tests
{
    /// <summary>
    /// The class is in the shared collection because it links devices and switches the display
    /// units, which other classes of the collection also do.
    /// </summary>
    [Collection("DeviceDatabase")]
    public class CurrentReadingTests : IDisposable
    {
        private readonly LinkedStandIns _stand_ins = new LinkedStandIns();

        public void Dispose()
        {
            Temperature.Instance.Setting = Temperature.Units.CELSIUS;
            _stand_ins.Dispose();
        }

        /// <summary>
        /// Shows the window on the test's UI thread, as the main window's menu shows it, with a panel
        /// of the device's first port.
        /// </summary>
        private object ShowPanel(int id, out CurrentReadingWindow window)
        {
            // One port, 0, so the panel shows only the device's first port.
            var ports = new PortCollection();
            ports.Add(new PortConfigurationElement(0));
            window = _stand_ins.OnUi(() =>
            {
                CurrentReadingWindow.Instance.Visible = true;
                return CurrentReadingWindow.Instance;
            });
            // A lambda cannot capture an out parameter, so the window is copied to a local first.
            CurrentReadingWindow shown = window;
            // The new panel is taken as the first entry of chart_panels and kept as object,
            // because the test reads its fields by name.
            return _stand_ins.OnUi(() => { shown.AddChart(id, ports); return Reflect.Field<IList>(shown, "chart_panels")[0]; });
        }

        [Fact]
        public void PanelShowsEachSensorsValueInTheColourOfItsAlarmAndGoesWithItsXButton()
        {
            int id = _stand_ins.Linked(new StandInOptions { Serial = "SNCR1", Period = 30, Store = 5 }, "Lab", out StandInDevice device);
            T OnWindow<T>(Func<T> f) => _stand_ins.OnUi(f);
            object panel = ShowPanel(id, out CurrentReadingWindow window);
            // The panel's reader thread holds the current values and the chart the test checks.
            var thread = Reflect.Field<CurrentReadingThread>(panel, "thread");
            List<Label> Labels() => Reflect.Field<List<List<Label>>>(panel, "readingLabels")[0];

            // Two labels, temperature with its unit and humidity with %, show that the first
            // reading has arrived.
            LinkedStandIns.WaitFor(() => OnWindow(() => Labels().Count == 2 && Labels()[1].Text.EndsWith("%") && Labels()[0].Text.EndsWith("˚C")));
            OnWindow(() =>
            {
                DeviceCurrentValue temperature = thread.Current.GetValue(0, 0);
                // Red for a high alarm, blue for a low one and green otherwise, worked out from
                // the same value the thread holds.
                Color expected = temperature.Alarm == AlarmLimit.HIGH ? Color.Red : temperature.Alarm == AlarmLimit.LOW ? Color.Blue : Color.Green;
                Assert.Equal(expected, Labels()[0].ForeColor);
                return true;
            });
            // The thread's chart has one curve per channel.
            Assert.Equal(2, thread.Chart.CurveCount);

            // The running panel changes its unit without being reopened.
            Temperature.Instance.Setting = Temperature.Units.FAHRENHEIT;
            LinkedStandIns.WaitFor(() => OnWindow(() => Labels()[0].Text.EndsWith("˚F")));

            OnWindow(() =>
            {
                // The toggle hides the plots, and the button then offers "Show Plots".
                Reflect.Click(window, "toggleButton_Click");
                Assert.Equal("Show Plots", Reflect.Field<Button>(window, "toggleButton").Text);
                // The X button removes the panel from the window and aborts its thread's
                // downloading, as the check after this block shows.
                Reflect.Call(window, "xButton_Click", Reflect.Field<Button>(panel, "xButton"), EventArgs.Empty);
                Assert.Empty(Reflect.Field<IList>(window, "chart_panels"));
                return true;
            });
            Assert.True(thread.DownloadAborted);
            OnWindow(() => { Reflect.Click(window, "closeButton_Click"); return true; });
        }

        [Fact]
        public void PanelWaitsForAStoppedDeviceAndShowsItsValuesAgainOnceItAnswers()
        {
            int id = _stand_ins.Linked(new StandInOptions { Serial = "SNCR3" }, "Loft", out StandInDevice device);
            T OnWindow<T>(Func<T> f) => _stand_ins.OnUi(f);
            object panel = ShowPanel(id, out CurrentReadingWindow window);
            string Texts() => OnWindow(() => string.Join("|", Reflect.Field<List<List<Label>>>(panel, "readingLabels")[0].Select(l => l.Text)));

            LinkedStandIns.WaitFor(() => Texts().EndsWith("%"));
            int port = device.Port;
            device.Stop();
            // While the device is silent, the first label shows the waiting text and the second is
            // empty.
            LinkedStandIns.WaitFor(() => Texts() == "Waiting for device to come online...|");
            device.Start(port);
            LinkedStandIns.WaitFor(() => Texts().EndsWith("%"));
            OnWindow(() => { Reflect.Click(window, "closeButton_Click"); return true; });
        }

        [Fact]
        public void StatusListsAlarmsLowBatteryAndLostCommunication()
        {
            int id = _stand_ins.Linked(new StandInOptions { Serial = "SNCR2", Battery = "LOW", Period = 8 }, "Shed", out StandInDevice device);
            DeviceStatusWindow status = DeviceStatusWindow.Instance;
            ListView list = Reflect.Field<ListView>(status, "_list");
            // Communication-lost entries already listed are counted first, so the later check
            // counts only new ones.
            int lost = Texts(list).Count(t => t.StartsWith("Communication lost"));
            // as at the program's start: the reader starts before the links look for the device
            DeviceLinkDatabase.Instance.Stop();
            var chart = new ChartData("Shed", 0, 0, 400, 200, false, LegendPos.Bottom, Color.White);
            var thread = new CurrentReadingThread(id, chart);
            var ports = new PortCollection();
            ports.Add(new PortConfigurationElement(0));
            thread.SetupPorts(ports);
            DeviceLinkDatabase.Instance.Start();
            // Waits for the thread's first reading.
            LinkedStandIns.WaitFor(() => thread.Current != null);

            // Waits for a high alarm whose entry also shows that it has ended.
            LinkedStandIns.WaitFor(() => Texts(list).Any(t => t.StartsWith("High alarm") && t.Contains(", ended ")));
            // The start-up order added no communication-lost entry.
            Assert.Equal(lost, Texts(list).Count(t => t.StartsWith("Communication lost")));
            Assert.Contains(Texts(list), t => t.StartsWith("Battery low"));

            device.Stop();
            LinkedStandIns.WaitFor(() => Texts(list).Any(t => t.StartsWith("Communication lost")));
            thread.AbortDownloading();
            // Once communication is lost, the overall status is no longer OK.
            Assert.NotEqual(DeviceStatusWindow.StatusAllEnum.OK, status.StatusAll);
        }

        /// <summary>
        /// The events of the device "Shed": the status window keeps those of earlier tests too.
        /// </summary>
        private static List<string> Texts(ListView list)
        {
            // the reader threads fill the list while the window has no handle
            try
            {
                // The first sub-item is the device name and the second is the event text.
                return list.Items.Cast<ListViewItem>().Where(item => item.SubItems[0].Text == "Shed").Select(item => item.SubItems[1].Text).ToList();
            }
            catch (Exception)
            {
                // An empty list when reading fails, so the caller's WaitFor simply polls again.
                return new List<string>();
            }
        }
    }
}
