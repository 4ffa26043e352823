/*
 * Keeps one shared window that collects the events each StatusFusion reports through the Add
 * methods and shows them as rows. Every addition, update or removal ends in Changed, which
 * recounts the overall status from the events not yet ended, raises StatusUpdate and rebuilds the
 * rows through Refill. Refill moves itself onto the window's thread when that is needed. _entries
 * is guarded by locking on itself because the report methods may run off the UI thread, and
 * _filter decides whether every event or only alarms are shown. A user close only hides the
 * window, so the same instance lives on.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace TView
{
    /// <summary>
    /// Lists the events of every device's StatusFusion: alarms, tests, lost communication, last
    /// reviews and low batteries. The user can remove an event. StatusAll sums up the open ones.
    /// </summary>
    public class DeviceStatusWindow : Form
    {
        /// <summary>
        /// Changed ranks these by severity: ALARM outranks LOW_BATTERY, which outranks OK.
        /// </summary>
        public enum StatusAllEnum
        {
            OK,
            LOW_BATTERY,
            ALARM
        }

        public enum Filter
        {
            ALL,
            ALARMS
        }

        public delegate void StatusUpdateDelegate(DeviceStatusWindow window, StatusAllEnum new_status);
        public delegate void StatusItemAddedDelegate(DeviceStatusWindow window, StatusFusion.CommonEvent item);
        public delegate void StatusItemDeletedDelegate(DeviceStatusWindow window, StatusFusion.CommonEvent item);

        public event StatusUpdateDelegate StatusUpdate;
        public event StatusItemAddedDelegate StatusItemAdded;
        public event StatusItemDeletedDelegate StatusItemDeleted;

        /// <summary>
        /// One reported event together with the StatusFusion that holds it, so that a removal can
        /// go back to that sender.
        /// </summary>
        private class Entry
        {
            public StatusFusion Sender;
            public StatusFusion.CommonEvent Event;
            public StatusFusion.EventType Type;
        }

        /// <summary>
        /// Guards the lazy creation of the single instance.
        /// </summary>
        private static readonly object syncRoot = new object();
        private static DeviceStatusWindow instance;

        private readonly List<Entry> _entries = new List<Entry>();
        private readonly ListView _list;
        private readonly Button _removeButton;
        private Filter _filter = Filter.ALL;
        private StatusAllEnum _status_all = StatusAllEnum.OK;

        public static DeviceStatusWindow Instance
        {
            get
            {
                lock (syncRoot)
                {
                    // Created on first use; every later call gets the same window.
                    if (instance == null) instance = new DeviceStatusWindow();
                    return instance;
                }
            }
        }

        private DeviceStatusWindow()
        {
            Text = "Device Status";
            BackColor = Color.LightBlue;
            ClientSize = new Size(640, 360);
            _list = new ListView();
            _list.View = View.Details;
            _list.FullRowSelect = true;
            _list.MultiSelect = false;
            _list.Columns.Add("Device", 140);
            _list.Columns.Add("Event", 480);
            _list.SetBounds(10, 10, 620, 300);
            _list.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            _removeButton = new Button();
            _removeButton.Text = "REMOVE";
            _removeButton.SetBounds(540, 320, 90, 27);
            _removeButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            _removeButton.Click += removeButton_Click;
            Controls.Add(_list);
            Controls.Add(_removeButton);
        }

        public StatusAllEnum StatusAll
        {
            // Read under the same lock that Changed writes it under.
            get { lock (_entries) { return _status_all; } }
        }

        /// <summary>
        /// Switches between all events and alarms only, and renames the window to match; the
        /// entries are kept and only the shown rows change.
        /// </summary>
        public void SetFilter(Filter filter)
        {
            _filter = filter;
            Text = filter == Filter.ALARMS ? "Alarm Log" : "Device Status";
            Refill();
        }

        public void AddAlarm(StatusFusion sender, StatusFusion.CommonEvent ev) { Add(sender, ev, StatusFusion.EventType.ALARM); }
        /// <summary>
        /// The Update methods add nothing, because the event object is already held; they only
        /// recount the status and redraw the rows, showing the event's new state.
        /// </summary>
        public void UpdateAlarm(StatusFusion sender, StatusFusion.CommonEvent ev) { Changed(); }
        public void AddTest(StatusFusion sender, StatusFusion.CommonEvent ev) { Add(sender, ev, StatusFusion.EventType.TEST); }
        public void UpdateTest(StatusFusion sender, StatusFusion.CommonEvent ev) { Changed(); }
        public void AddCommunicationLost(StatusFusion sender, StatusFusion.CommonEvent ev) { Add(sender, ev, StatusFusion.EventType.COMMUNICATION_LOST); }
        public void UpdateCommunicationLost(StatusFusion sender, StatusFusion.CommonEvent ev) { Changed(); }
        public void AddLastReviewed(StatusFusion sender, StatusFusion.CommonEvent ev) { Add(sender, ev, StatusFusion.EventType.LAST_REVIEWED); }
        public void UpdateLastReviewed(StatusFusion sender, StatusFusion.CommonEvent ev) { Changed(); }
        public void AddBatteryLow(StatusFusion sender, StatusFusion.CommonEvent ev) { Add(sender, ev, StatusFusion.EventType.BATTERY_LOW); }
        public void UpdateBatteryLow(StatusFusion sender, StatusFusion.CommonEvent ev) { Changed(); }

        private void Add(StatusFusion sender, StatusFusion.CommonEvent ev, StatusFusion.EventType type)
        {
            lock (_entries)
            {
                _entries.Add(new Entry { Sender = sender, Event = ev, Type = type });
            }
            // Handlers of StatusItemAdded run before the StatusUpdate that Changed raises for the
            // same event.
            StatusItemAdded?.Invoke(this, ev);
            Changed();
        }

        /// <summary>
        /// The user removes the selected event from its device's StatusFusion and from the list.
        /// </summary>
        private void removeButton_Click(object sender, EventArgs e)
        {
            if (_list.SelectedItems.Count == 0) return;
            // Tag holds the Entry that Refill attached, which links the row back to its sender and
            // event.
            Entry entry = (Entry)_list.SelectedItems[0].Tag;
            // The event is dropped from its StatusFusion first and then from this list; Changed
            // then rebuilds the rows.
            entry.Sender.RemoveEvent(entry.Event);
            lock (_entries)
            {
                _entries.Remove(entry);
            }
            StatusItemDeleted?.Invoke(this, entry.Event);
            Changed();
        }

        /// <summary>
        /// Works out StatusAll again, raises StatusUpdate and redraws the list.
        /// </summary>
        private void Changed()
        {
            // Example: an ended alarm, an open low battery and an open test give LOW_BATTERY; any
            // open alarm gives ALARM in whatever order the entries come, since ALARM is never
            // lowered again.
            StatusAllEnum status = StatusAllEnum.OK;
            lock (_entries)
            {
                foreach (Entry entry in _entries)
                {
                    if (entry.Event.IsEnded) continue;
                    if (entry.Type == StatusFusion.EventType.ALARM) status = StatusAllEnum.ALARM;
                    else if (entry.Type == StatusFusion.EventType.BATTERY_LOW && status == StatusAllEnum.OK) status = StatusAllEnum.LOW_BATTERY;
                }
                _status_all = status;
            }
            // Raised on every change, even when the overall status is unchanged, and outside the
            // lock.
            StatusUpdate?.Invoke(this, status);
            Refill();
        }

        private void Refill()
        {
            // events come from the devices' reader threads; until the window has been shown it
            // has no handle, and the list is filled where the event comes from
            if (IsHandleCreated && InvokeRequired)
            {
                // BeginInvoke queues the call rather than waiting for it, so the reporting thread
                // does not block on the UI thread.
                BeginInvoke(new Action(Refill));
                return;
            }
            _list.BeginUpdate();
            _list.Items.Clear();
            lock (_entries)
            {
                // Filtering and sorting work on a new list taken under the lock; rows follow
                // CommonEvent.CompareTo, not the order in which events arrived.
                List<Entry> shown = _entries.FindAll(entry => _filter == Filter.ALL || entry.Type == StatusFusion.EventType.ALARM);
                shown.Sort((a, b) => a.Event.CompareTo(b.Event));
                foreach (Entry entry in shown)
                {
                    // The device name is looked up by DeviceDataID on every refill, so a renamed
                    // device shows its new name.
                    ListViewItem item = new ListViewItem(new[] { DeviceDatabase.Instance.DeviceName(entry.Sender.DeviceDataID), entry.Event.EventString() });
                    item.Tag = entry;
                    _list.Items.Add(item);
                }
            }
            _list.EndUpdate();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Only a close by the user becomes a hide; any other close reason lets the form close.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
            base.OnFormClosing(e);
        }
    }
}
