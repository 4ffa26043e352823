using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ZedGraph;

namespace TView
{
    /// <summary>
    /// A ZedGraph chart of curves against time, with one Y axis per channel type: the first type
    /// present (in the order temperature, humidity, pressure, unknown) gets the left axis, the
    /// others the right axes. The curves keep temperatures in Celsius and pressures in
    /// hectopascals; the chart shows them in the units of Temperature.Instance.Setting and
    /// Pressure.Instance.Setting and redraws when those change. Curves may be added, and points
    /// added to them, from another thread: the drawing itself is always done on the thread of the
    /// control.
    /// </summary>
    public class ChartData
    {
        public delegate void CurveAddedHandler(ChartData sender);
        public delegate void CurveRemovedHandler(ChartData sender);
        public delegate void GraphContextMenuHandler(ChartData sender, ContextMenuStrip menu_strip);

        public event CurveAddedHandler CurveAdded;
        public event CurveRemovedHandler CurveRemoved;

        /// <summary>
        /// Raised while the chart's context menu is built, so the menu can be changed.
        /// </summary>
        public event GraphContextMenuHandler GraphContextMenu;

        private static readonly DeviceChannelType[] AXIS_ORDER =
        {
            DeviceChannelType.DEVICE_CHANNEL_TYPE_TEMPERATURE,
            DeviceChannelType.DEVICE_CHANNEL_TYPE_HUMIDITY,
            DeviceChannelType.DEVICE_CHANNEL_TYPE_PRESSURE,
            DeviceChannelType.DEVICE_CHANNEL_TYPE_UNKNOWN
        };

        private static readonly Color[] CURVE_COLORS =
        {
            Color.Red, Color.Blue, Color.Green, Color.Magenta, Color.DarkOrange,
            Color.Purple, Color.Brown, Color.DarkCyan, Color.Black, Color.Olive
        };

        private readonly object _sync = new object();
        private List<Curve> _curves = new List<Curve>();
        // Locked limits, in the units the curves keep.
        private readonly Dictionary<DeviceChannelType, double> _min_lock = new Dictionary<DeviceChannelType, double>();
        private readonly Dictionary<DeviceChannelType, double> _max_lock = new Dictionary<DeviceChannelType, double>();
        private readonly ZedGraphControl _graph;
        // The left axis, then the right axes, in the order they are given to the channel types.
        private readonly List<Axis> _axes = new List<Axis>();
        private string _title;
        private bool _legend_visible;
        private LegendPos _legend_position;

        public ChartData(string title, int x, int y, int width, int height, bool legend_visible, LegendPos legend_position, Color color)
        {
            _title = title;
            _legend_visible = legend_visible;
            _legend_position = legend_position;

            _graph = new ZedGraphControl();
            _graph.Location = new Point(x, y);
            _graph.Size = new Size(width, height);
            _graph.ContextMenuBuilder += graph_ContextMenuBuilder;

            GraphPane pane = _graph.GraphPane;
            pane.XAxis.Type = AxisType.Date;
            pane.XAxis.Title.Text = "Time";
            pane.Chart.Fill = new Fill(Color.White, color, 45F);
            pane.AddY2Axis("");
            pane.AddY2Axis("");
            _axes.Add(pane.YAxisList[0]);
            _axes.AddRange(pane.Y2AxisList);
            foreach (Axis axis in _axes)
            {
                axis.MajorTic.IsOpposite = false;
                axis.MinorTic.IsOpposite = false;
            }

            Temperature.Instance.SettingChanged += TemperatureSettingChanged;
            Pressure.Instance.SettingChanged += PressureSettingChanged;
            Redraw(true);
        }

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                Modified = true;
                Redraw(false);
            }
        }

        /// <summary>
        /// The file the chart was last saved to or read from; null when it has none.
        /// </summary>
        public string Filename { get; internal set; }

        /// <summary>
        /// True when curves were added or removed, or the title changed, since the last save or read.
        /// </summary>
        public bool Modified { get; internal set; }

        public bool IsFileEncrypted { get; internal set; }
        public bool IsFileSigned { get; internal set; }
        public bool IsSignatureValid { get; internal set; }

        public int CurveCount
        {
            get { lock (_sync) { return _curves.Count; } }
        }

        /// <summary>
        /// The chart's own list of curves: RemoveCurve takes a curve out of it. AddCurve puts a new
        /// list in its place, so a list being walked on another thread does not change under it.
        /// </summary>
        public List<Curve> GetCurves()
        {
            lock (_sync)
            {
                return _curves;
            }
        }

        public List<string> GetCompleteCurveNames()
        {
            List<string> names = new List<string>();
            foreach (Curve curve in GetCurves()) names.Add(curve.Name);
            return names;
        }

        public void AddCurve(Curve curve)
        {
            lock (_sync)
            {
                _curves = new List<Curve>(_curves) { curve };
                Modified = true;
            }
            Redraw(true);
            CurveAdded?.Invoke(this);
        }

        /// <summary>
        /// Takes the curve at index off the chart; the later curves move down one place.
        /// </summary>
        public Curve RemoveCurve(int index)
        {
            Curve curve;
            lock (_sync)
            {
                curve = _curves[index];
                _curves.RemoveAt(index);
                Modified = true;
            }
            Redraw(true);
            CurveRemoved?.Invoke(this);
            return curve;
        }

        public void AddToControlCollection(Control.ControlCollection controls)
        {
            controls.Add(_graph);
        }

        public void RemoveFromControlCollection(Control.ControlCollection controls)
        {
            controls.Remove(_graph);
        }

        public void SetSize(int x, int y, int width, int height)
        {
            _graph.SetBounds(x, y, width, height);
        }

        /// <summary>
        /// The axis of a channel type, or null when no curve of that type is on the chart.
        /// </summary>
        public Axis GetAxis(DeviceChannelType type)
        {
            int position = PresentTypes(GetCurves()).IndexOf(type);
            if (position < 0) return null;
            return _axes[position];
        }

        // The limits below are in the units PlotWindow gives them in: temperatures in Celsius (it
        // converts what is typed), humidity in %RH, and pressures in the unit shown (it passes
        // what is typed as it is). They are kept in the curves' units, so a locked limit stays
        // the same pressure or temperature when the unit shown changes.

        /// <summary>
        /// The locked minimum, or else the axis's current minimum; double.MinValue when the chart
        /// has neither.
        /// </summary>
        public double GetMin(DeviceChannelType type)
        {
            lock (_sync)
            {
                if (_min_lock.ContainsKey(type)) return StoredToLimit(type, _min_lock[type]);
            }
            Axis axis = GetAxis(type);
            if (axis == null) return double.MinValue;
            return StoredToLimit(type, FromDisplay(type, axis.Scale.Min));
        }

        /// <summary>
        /// The locked maximum, or else the axis's current maximum; double.MaxValue when the chart
        /// has neither.
        /// </summary>
        public double GetMax(DeviceChannelType type)
        {
            lock (_sync)
            {
                if (_max_lock.ContainsKey(type)) return StoredToLimit(type, _max_lock[type]);
            }
            Axis axis = GetAxis(type);
            if (axis == null) return double.MaxValue;
            return StoredToLimit(type, FromDisplay(type, axis.Scale.Max));
        }

        public void LockMin(DeviceChannelType type, double min)
        {
            lock (_sync)
            {
                _min_lock[type] = LimitToStored(type, min);
            }
            Redraw(true);
        }

        public void LockMax(DeviceChannelType type, double max)
        {
            lock (_sync)
            {
                _max_lock[type] = LimitToStored(type, max);
            }
            Redraw(true);
        }

        /// <summary>
        /// Frees the minimum: the axis scales by itself on that side.
        /// </summary>
        public void UnlockMin(DeviceChannelType type)
        {
            SetMinAuto(type, true);
        }

        /// <summary>
        /// Frees the maximum: the axis scales by itself on that side.
        /// </summary>
        public void UnlockMax(DeviceChannelType type)
        {
            SetMaxAuto(type, true);
        }

        /// <summary>
        /// True lets the axis scale its minimum by itself; false keeps the minimum it has now.
        /// </summary>
        public void SetMinAuto(DeviceChannelType type, bool auto)
        {
            if (auto)
            {
                lock (_sync)
                {
                    _min_lock.Remove(type);
                }
                Redraw(true);
            }
            else if (GetAxis(type) != null) LockMin(type, GetMin(type));
        }

        /// <summary>
        /// True lets the axis scale its maximum by itself; false keeps the maximum it has now.
        /// </summary>
        public void SetMaxAuto(DeviceChannelType type, bool auto)
        {
            if (auto)
            {
                lock (_sync)
                {
                    _max_lock.Remove(type);
                }
                Redraw(true);
            }
            else if (GetAxis(type) != null) LockMax(type, GetMax(type));
        }

        public void UpdateLegend(bool visible, LegendPos position)
        {
            _legend_visible = visible;
            _legend_position = position;
            Redraw(true);
        }

        /// <summary>
        /// Prints the chart through the print dialog.
        /// </summary>
        public void Print()
        {
            _graph.DoPrint();
        }

        private delegate void RedrawDelegate(bool axis_change);

        /// <summary>
        /// Draws the curves again with their points as they are now, in the units shown. With
        /// axis_change the axes that are not locked scale again to the points.
        /// </summary>
        public void Redraw(bool axis_change)
        {
            if (_graph.IsDisposed) return;
            if (_graph.InvokeRequired)
            {
                _graph.BeginInvoke(new RedrawDelegate(Redraw), axis_change);
                return;
            }

            GraphPane pane = _graph.GraphPane;
            pane.Title.Text = _title;
            pane.Legend.IsVisible = _legend_visible;
            pane.Legend.Position = _legend_position;

            List<Curve> curves = GetCurves();
            List<DeviceChannelType> present = PresentTypes(curves);
            pane.CurveList.Clear();
            for (int i = 0; i < curves.Count; i++)
            {
                DeviceChannelType type = curves[i].ChannelType;
                PointPairList points = new PointPairList();
                foreach (var point in curves[i].GetPoints())
                    points.Add(XDate.DateTimeToXLDate(point.Time), ToDisplay(type, point.Value));
                LineItem line = pane.AddCurve(curves[i].Name, points, CURVE_COLORS[i % CURVE_COLORS.Length], SymbolType.None);
                int position = present.IndexOf(type);
                line.IsY2Axis = position > 0;
                line.YAxisIndex = (position > 0) ? position - 1 : 0;
            }

            for (int i = 0; i < _axes.Count; i++)
            {
                Axis axis = _axes[i];
                if (i < present.Count)
                {
                    DeviceChannelType type = present[i];
                    axis.IsVisible = true;
                    axis.Title.Text = AxisTitle(type);
                    lock (_sync)
                    {
                        axis.Scale.MinAuto = !_min_lock.ContainsKey(type);
                        if (!axis.Scale.MinAuto) axis.Scale.Min = ToDisplay(type, _min_lock[type]);
                        axis.Scale.MaxAuto = !_max_lock.ContainsKey(type);
                        if (!axis.Scale.MaxAuto) axis.Scale.Max = ToDisplay(type, _max_lock[type]);
                    }
                }
                else
                {
                    // An empty chart keeps its left axis.
                    axis.IsVisible = (i == 0);
                    axis.Title.Text = "";
                    axis.Scale.MinAuto = true;
                    axis.Scale.MaxAuto = true;
                }
            }

            if (axis_change) pane.AxisChange();
            if (_graph.IsHandleCreated) _graph.Invalidate();
        }

        /// <summary>
        /// A value kept in the curves' units, in the unit shown.
        /// </summary>
        internal static double ToDisplay(DeviceChannelType type, double value)
        {
            if (type == DeviceChannelType.DEVICE_CHANNEL_TYPE_TEMPERATURE && Temperature.Instance.Setting == Temperature.Units.FAHRENHEIT)
                return Temperature.CelsiusToFahrenheit(value);
            if (type == DeviceChannelType.DEVICE_CHANNEL_TYPE_PRESSURE && Pressure.Instance.Setting == Pressure.Units.WATERCOLUMNS)
                return Pressure.HectoPascalsToWaterColumns(value);
            return value;
        }

        private static double FromDisplay(DeviceChannelType type, double value)
        {
            if (type == DeviceChannelType.DEVICE_CHANNEL_TYPE_TEMPERATURE && Temperature.Instance.Setting == Temperature.Units.FAHRENHEIT)
                return Temperature.FahrenheitToCelsius(value);
            if (type == DeviceChannelType.DEVICE_CHANNEL_TYPE_PRESSURE && Pressure.Instance.Setting == Pressure.Units.WATERCOLUMNS)
                return Pressure.WaterColumnsToHectoPascals(value);
            return value;
        }

        private static double StoredToLimit(DeviceChannelType type, double value)
        {
            if (type == DeviceChannelType.DEVICE_CHANNEL_TYPE_PRESSURE) return ToDisplay(type, value);
            return value;
        }

        private static double LimitToStored(DeviceChannelType type, double value)
        {
            if (type == DeviceChannelType.DEVICE_CHANNEL_TYPE_PRESSURE) return FromDisplay(type, value);
            return value;
        }

        /// <summary>
        /// What the values of a channel type are, with the unit shown.
        /// </summary>
        internal static string AxisTitle(DeviceChannelType type)
        {
            switch (type)
            {
                case DeviceChannelType.DEVICE_CHANNEL_TYPE_TEMPERATURE:
                    if (Temperature.Instance.Setting == Temperature.Units.FAHRENHEIT) return "Temperature (°F)";
                    return "Temperature (°C)";
                case DeviceChannelType.DEVICE_CHANNEL_TYPE_HUMIDITY:
                    return "Humidity (%RH)";
                case DeviceChannelType.DEVICE_CHANNEL_TYPE_PRESSURE:
                    if (Pressure.Instance.Setting == Pressure.Units.WATERCOLUMNS) return "Pressure (\"W)";
                    return "Pressure (hPa)";
                default:
                    return "Value";
            }
        }

        private static List<DeviceChannelType> PresentTypes(List<Curve> curves)
        {
            List<DeviceChannelType> present = new List<DeviceChannelType>();
            foreach (DeviceChannelType type in AXIS_ORDER)
            {
                if (curves.Exists(c => c.ChannelType == type)) present.Add(type);
            }
            return present;
        }

        private void graph_ContextMenuBuilder(ZedGraphControl sender, ContextMenuStrip menu_strip, Point mouse_point, ZedGraphControl.ContextMenuObjectState state)
        {
            GraphContextMenu?.Invoke(this, menu_strip);
        }

        private void TemperatureSettingChanged(Temperature sender, Temperature.Units new_setting)
        {
            Redraw(true);
        }

        private void PressureSettingChanged(Pressure sender, Pressure.Units new_setting)
        {
            Redraw(true);
        }
    }
}
