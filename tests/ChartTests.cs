/*
 * Tests ChartData, the ZedGraph pane it draws and the txv and xls file formats, each on a fresh
 * two-curve chart from TwoCurveChart: five points a minute apart for device 3, with temperature on
 * port 1 and pressure on port 2. The constructor sets Celsius and hectopascals, so every expected
 * number starts from known units. A unit switch goes through the shared Temperature and Pressure
 * singletons, and charts and axes that are already built follow it. Dispose sets the units again
 * and deletes the temporary file that the file tests write to.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NPOI.HSSF.UserModel;
using Xunit;
using ZedGraph;

namespace TView.Tests
{
    // One class, so the tests that switch the display units never run beside the others. The
    // units are saved in the user settings file, which DeviceLinkTests and DeviceScreensTests
    // save too: two saves at once break the file.
    [Collection("DeviceDatabase")]
    public class ChartTests : IDisposable
    {
        /// <summary>
        /// The base time of every point: the curves hold samples at T0 plus 0 to 4 minutes.
        /// </summary>
        private static readonly DateTime T0 = new DateTime(2024, 5, 1, 12, 0, 0);
        /// <summary>
        /// A new name for each test instance, so two tests never read or write the same file.
        /// </summary>
        private readonly string _file = Path.Combine(Path.GetTempPath(), "charttest-" + Guid.NewGuid().ToString("N"));

        public ChartTests()
        {
            // The expected values below, such as 1013.25 hPa on the sheet, assume these units.
            Temperature.Instance.Setting = Temperature.Units.CELSIUS;
            Pressure.Instance.Setting = Pressure.Units.HECTOPASCALS;
        }

        public void Dispose()
        {
            Temperature.Instance.Setting = Temperature.Units.CELSIUS;
            // Dispose leaves pressure in water columns, not in the hectopascals the constructor
            // set, for whatever runs next in the collection; File.Delete does not throw when the
            // file was never written.
            Pressure.Instance.Setting = Pressure.Units.WATERCOLUMNS;
            File.Delete(_file);
        }

        private static ChartData TwoCurveChart()
        {
            // The title "Lab" comes back later as the read chart's Title and as the sheet name.
            ChartData chart = new ChartData("Lab", 0, 0, 600, 400, true, LegendPos.BottomCenter, Color.Yellow);
            Curve temperature = new Curve("Fridge A Temperature", 3, 1, DeviceChannelType.DEVICE_CHANNEL_TYPE_TEMPERATURE);
            Curve pressure = new Curve("Fridge A Pressure", 3, 2, DeviceChannelType.DEVICE_CHANNEL_TYPE_PRESSURE);
            // Temperature runs from 20.5 to 24.5 °C and pressure from 1013.25 down to 1012.85 hPa
            // in steps of 0.1.
            for (int i = 0; i < 5; i++)
            {
                temperature.AddPoint(T0.AddMinutes(i), 20.5 + i);
                pressure.AddPoint(T0.AddMinutes(i), 1013.25 - i * 0.1);
            }
            chart.AddCurve(temperature);
            chart.AddCurve(pressure);
            return chart;
        }

        private static GraphPane PaneOf(ChartData chart)
        {
            // AddToControlCollection puts the chart's ZedGraphControl in the panel as its first
            // control, which is how the tests reach the pane.
            Panel panel = new Panel();
            chart.AddToControlCollection(panel.Controls);
            return ((ZedGraphControl)panel.Controls[0]).GraphPane;
        }

        [Fact]
        public void ChartHasAnAxisPerChannelTypeShowsTheChosenUnitsAndKeepsLockedLimits()
        {
            ChartData chart = TwoCurveChart();
            GraphPane pane = PaneOf(chart);
            // With no humidity curve there is no humidity axis, so each channel type gets its own
            // axis only when it is plotted.
            Assert.Null(chart.GetAxis(DeviceChannelType.DEVICE_CHANNEL_TYPE_HUMIDITY));
            Axis temperature_axis = chart.GetAxis(DeviceChannelType.DEVICE_CHANNEL_TYPE_TEMPERATURE);
            Axis pressure_axis = chart.GetAxis(DeviceChannelType.DEVICE_CHANNEL_TYPE_PRESSURE);
            Assert.NotNull(temperature_axis);
            Assert.NotSame(temperature_axis, pressure_axis);
            // The second channel type goes on the Y2 axis.
            Assert.True(pane.CurveList[1].IsY2Axis);

            // Locked limits stay the same temperature and pressure through a unit switch.
            chart.LockMax(DeviceChannelType.DEVICE_CHANNEL_TYPE_TEMPERATURE, 30);
            chart.LockMin(DeviceChannelType.DEVICE_CHANNEL_TYPE_PRESSURE, 1000);
            Temperature.Instance.Setting = Temperature.Units.FAHRENHEIT;
            Pressure.Instance.Setting = Pressure.Units.WATERCOLUMNS;
            // 20.5 °C × 1.8 + 32 = 68.9 °F: the plotted point follows the setting without
            // re-adding the curve.
            Assert.Equal(68.9, pane.CurveList[0].Points[0].Y, 6);
            Assert.Equal("Temperature (°F)", temperature_axis.Title.Text);
            // The locked 30 °C shows on the scale as 86 °F (30 × 1.8 + 32), while GetMax on the
            // next line still reports 30.
            Assert.Equal(86, temperature_axis.Scale.Max, 6);
            Assert.Equal(30, chart.GetMax(DeviceChannelType.DEVICE_CHANNEL_TYPE_TEMPERATURE), 6);
            // The pressure min is reported as the 1000 hPa lock converted to water columns, and it
            // stays manual.
            Assert.Equal(Pressure.HectoPascalsToWaterColumns(1000), chart.GetMin(DeviceChannelType.DEVICE_CHANNEL_TYPE_PRESSURE), 6);
            Assert.False(pressure_axis.Scale.MinAuto);

            // Unlocking hands the max back to auto scaling; the highest temperature is 24.5 °C, so
            // the max it reports is at least that.
            chart.UnlockMax(DeviceChannelType.DEVICE_CHANNEL_TYPE_TEMPERATURE);
            Assert.True(temperature_axis.Scale.MaxAuto);
            Assert.True(chart.GetMax(DeviceChannelType.DEVICE_CHANNEL_TYPE_TEMPERATURE) >= 24.5);
            chart.SetMinAuto(DeviceChannelType.DEVICE_CHANNEL_TYPE_PRESSURE, true);
            Assert.True(pressure_axis.Scale.MinAuto);

            // Hiding the legend still stores the new position.
            chart.UpdateLegend(false, LegendPos.Right);
            Assert.False(pane.Legend.IsVisible);
            Assert.Equal(LegendPos.Right, pane.Legend.Position);

            // RemoveCurve returns the curve it took off. With no temperature curve left, the
            // temperature axis goes and the pressure axis becomes the first Y axis.
            Assert.Equal("Fridge A Temperature", chart.RemoveCurve(0).Name);
            Assert.Null(chart.GetAxis(DeviceChannelType.DEVICE_CHANNEL_TYPE_TEMPERATURE));
            Assert.Same(pane.YAxisList[0], chart.GetAxis(DeviceChannelType.DEVICE_CHANNEL_TYPE_PRESSURE));
        }

        [Fact]
        public void TheDownloadsReplaceLoopTakesOffOnlyThatDevicesCurves()
        {
            ChartData chart = TwoCurveChart();
            chart.AddCurve(new Curve("Shed Temperature", 4, 0, DeviceChannelType.DEVICE_CHANNEL_TYPE_TEMPERATURE));
            // PlotWindow.downloadData's loop after the Yes to its box (a MessageBox.Show of its own)
            List<Curve> curves = chart.GetCurves();
            // The i-- keeps the index on the curve that moves into the removed one's place. This
            // works because the list from GetCurves shrinks with each RemoveCurve; the assertion
            // below checks the result.
            for (int i = 0; i < curves.Count; i++)
                if (curves[i].DeviceDataID == 3) { chart.RemoveCurve(i); i--; }
            // Both curves of device 3 are gone, and only device 4's curve is left.
            Assert.Equal(new[] { "Shed Temperature" }, chart.GetCompleteCurveNames());
        }

        [Fact]
        public void SignedEncryptedChartFileReadsBackWithTheSamePointsAndFlags()
        {
            ChartData chart = TwoCurveChart();
            // A user and a password make the file encrypted and signed, so its text holds no curve
            // name.
            txv.write(chart, _file, "ann", "secret");
            Assert.DoesNotContain("Fridge", File.ReadAllText(_file));

            ChartData read = new ChartData("Chart 2", 0, 0, 600, 400, true, LegendPos.BottomCenter, Color.Yellow);
            // read returns a list of error messages, and an empty list means success; the title
            // and file name come from the file and replace the chart's own.
            Assert.Empty(txv.read(read, _file, "ann", "secret"));
            Assert.Equal("Lab", read.Title);
            Assert.Equal(_file, read.Filename);
            Assert.True(read.IsFileEncrypted && read.IsFileSigned && read.IsSignatureValid);
            // A chart that has just been read counts as unmodified.
            Assert.False(read.Modified);
            Assert.Equal(chart.GetCompleteCurveNames(), read.GetCompleteCurveNames());
            for (int i = 0; i < 2; i++)
            {
                Curve a = chart.GetCurves()[i], b = read.GetCurves()[i];
                // Device, port and channel type survive the round trip, and the points compare
                // equal one by one.
                Assert.Equal((a.DeviceDataID, a.Port, a.ChannelType), (b.DeviceDataID, b.Port, b.ChannelType));
                Assert.Equal(a.GetPoints(), b.GetPoints());
            }
        }

        [Fact]
        public void XlsExportOpensAsAWorkbookWithThePoints()
        {
            ChartData chart = TwoCurveChart();
            // Only temperature switches; pressure stays in the hectopascals the constructor set.
            Temperature.Instance.Setting = Temperature.Units.FAHRENHEIT;
            // xls.write returns errors the same way as txv.read, so an empty list means the file
            // was written.
            Assert.Empty(xls.write(chart, _file));

            using (FileStream stream = File.OpenRead(_file))
            {
                // HSSFWorkbook reads the binary .xls format.
                var sheet = new HSSFWorkbook(stream).GetSheetAt(0);
                Assert.Equal("Lab", sheet.SheetName);
                // Row 0 holds the curve names, row 1 the axis titles in the current units, and
                // rows 2 to 6 the five points. Row 6 is T0 + 4 min: 24.5 °C → 76.1 °F and 1013.25
                // − 0.4 = 1012.85 hPa.
                Assert.Equal("Fridge A Pressure", sheet.GetRow(0).GetCell(2).StringCellValue);
                Assert.Equal("Temperature (°F)", sheet.GetRow(1).GetCell(1).StringCellValue);
                Assert.Equal(T0.AddMinutes(4), sheet.GetRow(6).GetCell(0).DateCellValue);
                Assert.Equal(76.1, sheet.GetRow(6).GetCell(1).NumericCellValue, 6);
                Assert.Equal(1012.85, sheet.GetRow(6).GetCell(3).NumericCellValue, 6);
                // LastRowNum is zero-based, so 6 means seven rows and nothing after the points.
                Assert.Equal(6, sheet.LastRowNum);
            }
        }

        [Fact]
        public void ChangedFileGivesASignatureErrorNotACrash()
        {
            txv.write(TwoCurveChart(), _file, "ann", "secret");
            string[] lines = File.ReadAllLines(_file);
            int last = lines.Length - 1;
            // Swapping the first character between 'A' and 'B' always changes the last line,
            // whatever it held.
            lines[last] = (lines[last][0] == 'A' ? "B" : "A") + lines[last].Substring(1);
            File.WriteAllText(_file, string.Join("\n", lines) + "\n");

            ChartData read = new ChartData("Chart 2", 0, 0, 600, 400, true, LegendPos.BottomCenter, Color.Yellow);
            var errors = txv.read(read, _file, "ann", "secret");
            // A broken signature comes back as an error rather than an exception, and the file
            // still counts as signed.
            Assert.Contains(errors, e => e.StartsWith("The signature does not match"));
            Assert.True(read.IsFileSigned);
            Assert.False(read.IsSignatureValid);
        }

        [Fact]
        public void WrongPasswordGivesErrorsAndLeavesTheChartWithoutTheFile()
        {
            txv.write(TwoCurveChart(), _file, "ann", "secret");
            ChartData read = new ChartData("Chart 2", 0, 0, 600, 400, true, LegendPos.BottomCenter, Color.Yellow);
            var errors = txv.read(read, _file, "ann", "wrong");
            Assert.Contains(errors, e => e.StartsWith("The file could not be decrypted"));
            Assert.True(read.IsFileEncrypted);
            Assert.False(read.IsSignatureValid);
            // When decryption fails, the chart keeps no curves and no file name, so it is not tied
            // to a file it could not read.
            Assert.Equal(0, read.CurveCount);
            Assert.Null(read.Filename);
        }

        [Fact]
        public void UnsignedFileReadsWithoutErrorsAndIsNotSigned()
        {
            ChartData chart = TwoCurveChart();
            // With no user and no password, the file is plain text with one "point <time> <value>"
            // line per point; this line is the last temperature point, written in the seven-digit
            // round-trip time form.
            txv.write(chart, _file, null, null);
            Assert.Contains("point 2024-05-01T12:04:00.0000000 24.5", File.ReadAllLines(_file));

            ChartData read = new ChartData("Chart 2", 0, 0, 600, 400, true, LegendPos.BottomCenter, Color.Yellow);
            // Credentials given for a plain file are not an error, and all three flags stay false.
            Assert.Empty(txv.read(read, _file, "ann", "secret"));
            Assert.False(read.IsFileEncrypted || read.IsFileSigned || read.IsSignatureValid);
            // The pressure curve keeps all five of its points.
            Assert.Equal(5, read.GetCurves()[1].NumPoints);
        }
    }
}
