/*
 * Tracks one device's alarms, tests, low-battery spells and communication losses by combining two
 * sources: live current readings, which give exact alarm times, and downloaded log records, which
 * give only time windows one store period wide. Each live Alarm is linked to the DownloadAlarm
 * records on its port and channel that could describe the same episode. While a download record
 * has such candidates it is kept out of the shared alarm list, and once MakeMatch confirms one
 * candidate the pair stays linked. Every change is pushed to DeviceStatusWindow, and newly listed
 * alarms queue email alerts. The public entry points each take one lock, and open events a user
 * removes are parked in zombie lists and shown again when their next update arrives.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TView
{
    //---------------------------------------------------------------------
    public class StatusFusion
    {
        #region Local Types

        //---------------------------------------------------------------------
        public enum EventType
        {
            /// <summary>
            /// Selects which event lists GetEvents returns; the order of these values does not
            /// affect the result, which follows the order of the checks in GetEvents.
            /// </summary>
            ALARM,
            TEST,
            COMMUNICATION_LOST,
            LAST_REVIEWED,
            BATTERY_LOW
        };

        //---------------------------------------------------------------------
        public abstract class CommonEvent : IComparable<CommonEvent>
        {
            /// <summary>
            /// New events begin with an unknown start and not ended. StartKnown and IsEnded decide
            /// which of a subclass's start and end fields hold meaningful values; fields not
            /// covered by these flags keep DateTime's default unless they were set.
            /// </summary>
            public bool IsNew;
            public bool StartKnown;
            public bool IsEnded;

            //---------------------------------------------------------------------
            public abstract String EventString();

            //---------------------------------------------------------------------
            public abstract void AddAlert(int device_id);

            //---------------------------------------------------------------------
            public abstract DateTime StartForSorting();

            //---------------------------------------------------------------------
            public abstract DateTime EndForSorting();

            //---------------------------------------------------------------------
            public CommonEvent()
            {
                IsNew = true;
                StartKnown = false;
                IsEnded = false;
            }

            //---------------------------------------------------------------------
            public int CompareTo(CommonEvent other)
            {
                // Null sorts before any event. Two known starts are compared first, then two ends,
                // then one event's start against the other's end. For example, an open alarm that
                // started at 09:00 sorts before an end-only record that ended at 10:00. When the
                // two share no usable time, the result is 0, so such events compare as equal to
                // anything.
                if (other == null)
                    return 1;

                // Two known starts take priority even when both events have also ended, so ended
                // events are still ordered by start.
                if (this.StartKnown && other.StartKnown)
                    return this.StartForSorting().CompareTo(other.StartForSorting());

                if (this.IsEnded && other.IsEnded)
                    return this.EndForSorting().CompareTo(other.EndForSorting());

                if (this.StartKnown && other.IsEnded)
                    return this.StartForSorting().CompareTo(other.EndForSorting());

                if (this.IsEnded && other.StartKnown)
                    return this.EndForSorting().CompareTo(other.StartForSorting());

                return 0;
            }
        };

        //---------------------------------------------------------------------
        private abstract class CommonAlarm : CommonEvent
        {
            /// <summary>
            /// Port and Channel index the per-port, per-channel lists that StatusFusion keeps, so
            /// they are zero-based. Limit records which limit was crossed and is compared with
            /// later reading values and end records.
            /// </summary>
            public int Port;
            public int Channel;
            public AlarmLimit Limit;

            //---------------------------------------------------------------------
            public CommonAlarm(int port, int channel, AlarmLimit limit)
            {
                Port = port;
                Channel = channel;
                Limit = limit;
            }
        };

        //---------------------------------------------------------------------
        private class Alarm : CommonAlarm
        {
            /// <summary>
            /// Start and End are exact times taken from the live reading that began or ended the
            /// alarm. Until MakeMatch sets MatchingDownloadAlarm, PossibleMatchingDownloadAlarms
            /// holds every download record that still fits, and each link is mirrored in that
            /// record's own list.
            /// </summary>
            public DateTime Start;
            public DateTime End;
            public DownloadAlarm MatchingDownloadAlarm;
            public List<DownloadAlarm> PossibleMatchingDownloadAlarms;

            //---------------------------------------------------------------------
            public Alarm(int port, int channel, AlarmLimit limit)
                : base(port, channel, limit)
            {
                MatchingDownloadAlarm = null;
                PossibleMatchingDownloadAlarms = new List<DownloadAlarm>();
            }

            //---------------------------------------------------------------------
            public override string EventString()
            {
                // Sensors are shown one-based, so Port 0 prints as sensor 1, and the limit word is
                // put in front, for example "High alarm on sensor 1, started ...".
                String retval = "alarm on sensor " + (Port + 1).ToString() + ", ";
                if (Limit == AlarmLimit.HIGH)
                    retval = "High " + retval;
                else if (Limit == AlarmLimit.LOW)
                    retval = "Low " + retval;

                // Without a known start only "start unknown" is written; the end is appended only
                // after the alarm has ended.
                if (StartKnown)
                    retval += "started " + Start.ToShortDateString() + " " + Start.ToShortTimeString();
                else
                    retval += " start unknown";

                if (IsEnded)
                    retval += ", ended " + End.ToShortDateString() + " " + End.ToShortTimeString();

                return retval;
            }

            //---------------------------------------------------------------------
            public override void AddAlert(int device_id)
            {
                // The device may be absent from DeviceDatabase; the message and subject then omit
                // its name and the alert is still queued.
                DeviceData device = DeviceDatabase.Instance.Get(device_id);
                String message = "TView detected a new alarm during auto-download: ";
                if (device != null)
                    message += device.Name + ".";

                // A live alarm has exact times, so a known start or end is marked EXACT and the
                // same DateTime is passed as both the earliest and the latest bound.
                EmailAlertAlarmQueue.TimeType startThreshold = EmailAlertAlarmQueue.TimeType.UNKNOWN;
                if (StartKnown)
                    startThreshold = EmailAlertAlarmQueue.TimeType.EXACT;

                EmailAlertAlarmQueue.TimeType endThreshold = EmailAlertAlarmQueue.TimeType.UNKNOWN;
                if (IsEnded)
                    endThreshold = EmailAlertAlarmQueue.TimeType.EXACT;

                String subject = "Alarm";
                if (device != null)
                    subject += " on " + device.Name;
                subject += " on port " + Port.ToString();

                // Start and End are passed even when they are not known; only the threshold type
                // marks them UNKNOWN.
                EmailAlertAlarmQueue.AddMessage(subject, message, device_id, Port, Channel, Limit, startThreshold,
                    Start, Start, endThreshold, End, End);
            }

            //---------------------------------------------------------------------
            public override DateTime StartForSorting()
            {
                return Start;
            }

            //---------------------------------------------------------------------
            public override DateTime EndForSorting()
            {
                return End;
            }
        };

        //---------------------------------------------------------------------
        private class DownloadAlarm : CommonAlarm
        {
            /// <summary>
            /// The start and the end are each known only as a window from earliest to latest, one
            /// store period wide when the record comes through the public AddDownloadAlarm.
            /// MatchingAlarm and PossibleMatchingAlarms mirror the links held on the Alarm side.
            /// </summary>
            public DateTime EarliestStart, LatestStart;
            public DateTime EarliestEnd, LatestEnd;
            public Alarm MatchingAlarm;
            public List<Alarm> PossibleMatchingAlarms;

            //---------------------------------------------------------------------
            public DownloadAlarm(int port, int channel, AlarmLimit limit)
                : base(port, channel, limit)
            {
                MatchingAlarm = null;
                PossibleMatchingAlarms = new List<Alarm>();
            }

            //---------------------------------------------------------------------
            public override string EventString()
            {
                // Unlike Alarm, the limit is named after the sensor and both times are printed as
                // ranges, since this record holds only windows.
                String retval = "Alarm on sensor " + (Port + 1).ToString() + ", ";
                if (Limit == AlarmLimit.HIGH)
                    retval += "High limit violated, ";
                else if (Limit == AlarmLimit.LOW)
                    retval += "Low limit violated, ";

                if (StartKnown)
                    retval += "started between " + EarliestStart.ToShortDateString() + " " + EarliestStart.ToShortTimeString() +
                        " and " + LatestStart.ToShortDateString() + " " + LatestStart.ToShortTimeString();
                else
                    retval += " start unknown";

                if (IsEnded)
                    retval += ", ended between " + EarliestEnd.ToShortDateString() + " " + EarliestEnd.ToShortTimeString() +
                        " and " + LatestEnd.ToShortDateString() + " " + LatestEnd.ToShortTimeString();

                return retval;
            }

            //---------------------------------------------------------------------
            public override void AddAlert(int device_id)
            {
                DeviceData device = DeviceDatabase.Instance.Get(device_id);
                String message = "TView detected a new alarm during auto-download: ";
                if (device != null)
                    message += device.Name + ".";

                // Known times are sent as RANGE with their earliest and latest bounds, so the
                // alert carries the width of each logged window.
                EmailAlertAlarmQueue.TimeType startThreshold = EmailAlertAlarmQueue.TimeType.UNKNOWN;
                if (StartKnown)
                    startThreshold = EmailAlertAlarmQueue.TimeType.RANGE;

                EmailAlertAlarmQueue.TimeType endThreshold = EmailAlertAlarmQueue.TimeType.UNKNOWN;
                if (IsEnded)
                    endThreshold = EmailAlertAlarmQueue.TimeType.RANGE;

                String subject = "Alarm";
                if (device != null)
                    subject += " on " + device.Name;
                subject += " on port " + Port.ToString();

                EmailAlertAlarmQueue.AddMessage(subject, message, device_id, Port, Channel, Limit, startThreshold,
                    EarliestStart, LatestStart, endThreshold, EarliestEnd, LatestEnd);
            }

            //---------------------------------------------------------------------
            public override DateTime StartForSorting()
            {
                // Sorting uses the outer edges of the windows: the earliest possible start and the
                // latest possible end.
                return EarliestStart;
            }

            //---------------------------------------------------------------------
            public override DateTime EndForSorting()
            {
                return LatestEnd;
            }
        };

        //---------------------------------------------------------------------
        private class Test : CommonEvent
        {
            /// <summary>
            /// A test is tied to a port only, with no channel or limit, and like a download record
            /// it carries start and end windows.
            /// </summary>
            public int Port;
            public DateTime EarliestStart, LatestStart;
            public DateTime EarliestEnd, LatestEnd;

            //---------------------------------------------------------------------
            public Test(int port)
            {
                Port = port;
            }

            //---------------------------------------------------------------------
            public override string EventString()
            {
                String retval = "Test on sensor " + (Port + 1).ToString() + ", ";
                if (StartKnown)
                    retval += "started between " + EarliestStart.ToShortDateString() + " " + EarliestStart.ToShortTimeString() +
                        " and " + LatestStart.ToShortDateString() + " " + LatestStart.ToShortTimeString() + ", ";
                else
                    retval += " start unknown";

                if (IsEnded)
                    retval += ", ended between " + EarliestEnd.ToShortDateString() + " " + EarliestEnd.ToShortTimeString() +
                        " and " + LatestEnd.ToShortDateString() + " " + LatestEnd.ToShortTimeString();

                return retval;
            }

            //---------------------------------------------------------------------
            public override void AddAlert(int device_id)
            {
                String subject = "Test on ";
                DeviceData device = DeviceDatabase.Instance.Get(device_id);
                // Without a device record the recipient stays empty and the subject and message
                // say "unknown device", but the message is still queued.
                String to = "";
                if (device != null)
                {
                    subject += device.Name;
                    to = device.AlertEmailAddress;
                }
                else
                    subject += "unknown device";
                subject += " on sensor " + (Port + 1).ToString();

                String message = "Test on ";
                if (device != null)
                    message += device.Name;
                else
                    message += "unknown device";
                message += " on sensor " + (Port + 1).ToString() + ", ";

                // The message repeats the EventString wording but adds the device name in front.
                if (StartKnown)
                    message += "started between " + EarliestStart.ToShortDateString() + " " + EarliestStart.ToShortTimeString() +
                        " and " + LatestStart.ToShortDateString() + " " + LatestStart.ToShortTimeString() + ", ";
                else
                    message += " start unknown";

                if (IsEnded)
                    message += ", ended between " + EarliestEnd.ToShortDateString() + " " + EarliestEnd.ToShortTimeString() +
                        " and " + LatestEnd.ToShortDateString() + " " + LatestEnd.ToShortTimeString();

                // Tests go to the general EmailAlertQueue with an explicit recipient, not to the
                // alarm queue that Alarm and DownloadAlarm use.
                EmailAlertQueue.AddMessage(subject, message, to);
            }

            //---------------------------------------------------------------------
            public override DateTime StartForSorting()
            {
                return EarliestStart;
            }

            //---------------------------------------------------------------------
            public override DateTime EndForSorting()
            {
                return LatestEnd;
            }
        };

        //---------------------------------------------------------------------
        private class BatteryLow : CommonEvent
        {
            /// <summary>
            /// In this class battery-low events are created only from live readings, so Start and
            /// End are exact. Start is always printed, because AddNewCurrent sets it when it
            /// creates the event.
            /// </summary>
            public DateTime Start;
            public DateTime End;

            //---------------------------------------------------------------------
            public BatteryLow()
            {
            }

            //---------------------------------------------------------------------
            public override string EventString()
            {
                String retval = "Battery low, ";
                retval += "started " + Start.ToShortDateString() + " " + Start.ToShortTimeString();

                if (IsEnded)
                    retval += ", ended " + End.ToShortDateString() + " " + End.ToShortTimeString();

                return retval;
            }

            //---------------------------------------------------------------------
            public override void AddAlert(int device_id)
            {
                String subject = "Battery low on ";
                DeviceData device = DeviceDatabase.Instance.Get(device_id);
                String to = "";
                if (device != null)
                {
                    subject += device.Name;
                    to = device.AlertEmailAddress;
                }
                else
                    subject += "unknown device";

                String message = "Battery low on ";
                if (device != null)
                    message += device.Name;
                else
                    message += "unknown device";

                // The start is written without a known-start check, since every battery-low event
                // is created with its Start set.
                message += ", started " + Start.ToShortDateString() + " " + Start.ToShortTimeString();

                if (IsEnded)
                    message += ", ended " + End.ToShortDateString() + " " + End.ToShortTimeString();

                EmailAlertQueue.AddMessage(subject, message, to);
            }

            //---------------------------------------------------------------------
            public override DateTime StartForSorting()
            {
                return Start;
            }

            //---------------------------------------------------------------------
            public override DateTime EndForSorting()
            {
                return End;
            }
        };

        //---------------------------------------------------------------------
        private class CommunicationLost : CommonEvent
        {
            /// <summary>
            /// Start and End come from the local clock at the moment AddCommunicationStatus runs,
            /// not from the device clock.
            /// </summary>
            public DateTime Start;
            public DateTime End;

            //---------------------------------------------------------------------
            public CommunicationLost()
            {
            }

            //---------------------------------------------------------------------
            public override string EventString()
            {
                String retval = "Communication lost, ";
                retval += "started " + Start.ToShortDateString() + " " + Start.ToShortTimeString();

                if (IsEnded)
                    retval += ", ended " + End.ToShortDateString() + " " + End.ToShortTimeString();

                return retval;
            }

            //---------------------------------------------------------------------
            public override void AddAlert(int device_id)
            {
                String subject = "Communication lost with ";
                DeviceData device = DeviceDatabase.Instance.Get(device_id);
                String to = "";
                if (device != null)
                {
                    subject += device.Name;
                    to = device.AlertEmailAddress;
                }
                else
                    subject += "unknown device";

                String message = "Communication lost with ";
                if (device != null)
                    message += device.Name;
                else
                    message += "unknown device";

                message += ", started " + Start.ToShortDateString() + " " + Start.ToShortTimeString();

                if (IsEnded)
                    message += ", ended " + End.ToShortDateString() + " " + End.ToShortTimeString();

                EmailAlertQueue.AddMessage(subject, message, to);
            }

            //---------------------------------------------------------------------
            public override DateTime StartForSorting()
            {
                return Start;
            }

            //---------------------------------------------------------------------
            public override DateTime EndForSorting()
            {
                return End;
            }
        };

        //---------------------------------------------------------------------
        private class LastReviewed : CommonEvent
        {
            /// <summary>
            /// Holds one time only; EndForSorting also returns Start, so any end-based comparison
            /// uses the same moment.
            /// </summary>
            public DateTime Start;

            //---------------------------------------------------------------------
            public LastReviewed()
            {
            }

            //---------------------------------------------------------------------
            public override string EventString()
            {
                String retval = "Last Reviewed, ";
                retval += "started " + Start.ToShortDateString() + " " + Start.ToShortTimeString();

                return retval;
            }

            //---------------------------------------------------------------------
            public override void AddAlert(int device_id)
            {
                String subject = "Last Reviewed on ";
                DeviceData device = DeviceDatabase.Instance.Get(device_id);
                String to = "";
                if (device != null)
                {
                    subject += device.Name;
                    to = device.AlertEmailAddress;
                }
                else
                    subject += "unknown device";

                String message = "Last Reviewed on ";
                if (device != null)
                    message += device.Name;
                else
                    message += "unknown device";

                message += ", at " + Start.ToShortDateString() + " " + Start.ToShortTimeString();

                EmailAlertQueue.AddMessage(subject, message, to);
            }

            //---------------------------------------------------------------------
            public override DateTime StartForSorting()
            {
                return Start;
            }

            //---------------------------------------------------------------------
            public override DateTime EndForSorting()
            {
                return Start;
            }
        };

        #endregion

        #region Member Variables

        /// <summary>
        /// Live alarms are indexed as _alarm[port][channel], with each innermost list in the order
        /// the alarms were added. The newest open entry is the channel's current alarm, and
        /// AddAlarm grows the lists on demand.
        /// </summary>
        private List<List<List<Alarm>>> _alarm;
        /// <summary>
        /// Download records are indexed the same way and grown in the private AddDownloadAlarm.
        /// </summary>
        private List<List<List<DownloadAlarm>>> _download_alarm;
        /// <summary>
        /// The displayed alarm list, ordered by start through AddAllAlarm. It holds live alarms
        /// plus the download records not covered by a candidate or a confirmed live alarm.
        /// </summary>
        private List<CommonAlarm> _all_alarm;

        private List<Test> _test;

        private List<BatteryLow> _battery_low;

        private List<CommunicationLost> _communication_lost;

        private List<LastReviewed> _last_reviewed;

        /// <summary>
        /// Events removed through RemoveEvent while still open. UpdateX moves an event from here
        /// back to its main list when the next update arrives, and ended events never enter these
        /// lists.
        /// </summary>
        private List<CommonAlarm> _all_alarm_zombie;
        private List<Test> _test_zombie;
        private List<BatteryLow> _battery_low_zombie;
        private List<CommunicationLost> _communication_lost_zombie;
        private List<LastReviewed> _last_reviewed_zombie;

        /// <summary>
        /// _sync guards every list during the public methods; the protected and private methods
        /// take no lock and expect their caller to hold it.
        /// </summary>
        private object _sync;
        /// <summary>
        /// Time of the latest live reading, used as the "now" against which download windows are
        /// judged.
        /// </summary>
        private DateTime _last_current_update;

        private int _device_id;
        private ChartData _chart;
        private TViewEventLog _event_log;
        #endregion

        #region Construction and Destruction

        //---------------------------------------------------------------------
        public StatusFusion(int tvid, ChartData chart, TViewEventLog event_log)
        {
            _alarm = new List<List<List<Alarm>>>();
            _download_alarm = new List<List<List<DownloadAlarm>>>();
            _all_alarm = new List<CommonAlarm>();

            _test = new List<Test>();

            _battery_low = new List<BatteryLow>();

            _communication_lost = new List<CommunicationLost>();

            _last_reviewed = new List<LastReviewed>();

            _all_alarm_zombie = new List<CommonAlarm>();
            _test_zombie = new List<Test>();
            _battery_low_zombie = new List<BatteryLow>();
            _communication_lost_zombie = new List<CommunicationLost>();
            _last_reviewed_zombie = new List<LastReviewed>();

            _sync = new Object();
            // The year-1 value marks that no reading has arrived yet. AddNewCurrent tests for it
            // to spot the first reading, and while it remains, PossibleMatch never rejects on it
            // and no match is confirmed against any real end time.
            _last_current_update = new DateTime(1, 1, 1, 0, 0, 0);

            // This id is passed to every AddAlert call, which looks the device up by it.
            _device_id = tvid;
            _chart = chart;
            _event_log = event_log;
        }

        #endregion

        #region Properties

        //---------------------------------------------------------------------
        public int DeviceDataID
        {
            get
            {
                return _device_id;
            }

            private set
            {
                _device_id = value;
            }
        }

        //---------------------------------------------------------------------
        public ChartData Chart
        {
            get
            {
                return _chart;
            }

            private set
            {
                _chart = value;
            }
        }

        //---------------------------------------------------------------------
        public TViewEventLog EventLog
        {
            get
            {
                return _event_log;
            }

            private set
            {
                _event_log = value;
            }
        }

        #endregion

        #region Private Methods

        //---------------------------------------------------------------------
        private bool PossibleMatch(DownloadAlarm download_alarm, Alarm alarm)
        {
            // Decides whether a live alarm could be the same episode as a download record. Only
            // port and channel must agree; the limit is not compared here. Every known time on one
            // side must agree with the windows on the other side. For example, a start window of
            // 10:00–10:05 accepts an alarm that started at 10:03 and rejects one that started at
            // 10:07.
            if (download_alarm.Port != alarm.Port || download_alarm.Channel != alarm.Channel)
                return false;

            if (download_alarm.StartKnown)
            {
                if (alarm.StartKnown)
                {
                    if (download_alarm.EarliestStart > alarm.Start || download_alarm.LatestStart < alarm.Start)
                        return false;
                }

                // An alarm that ended before the earliest possible download start cannot be that
                // record.
                if (alarm.IsEnded)
                {
                    if (alarm.End < download_alarm.EarliestStart)
                        return false;
                }
            }

            // The alarm cannot have started after the record's latest possible end.
            if (alarm.StartKnown)
            {
                if (download_alarm.IsEnded)
                {
                    if (alarm.Start > download_alarm.LatestEnd)
                        return false;
                }
            }

            if (download_alarm.IsEnded)
            {
                if (alarm.IsEnded)
                {
                    if (alarm.End < download_alarm.EarliestEnd || alarm.End > download_alarm.LatestEnd)
                        return false;
                }
                else
                {
                    // An alarm still open although a reading newer than the record's latest
                    // possible end has arrived has outlasted the logged episode, so it is
                    // rejected.
                    if (_last_current_update > download_alarm.LatestEnd)
                        return false;
                }
            }

            return true;
        }

        //---------------------------------------------------------------------
        private void AddAllAlarm(CommonAlarm common_alarm)
        {
            // Inserts by walking back from the end, stopping at the first entry whose start is
            // unknown or not later, and inserting after it. For starts [1, 3, 5] and a new start
            // 4, idx goes from 2 to 1 and the alarm lands at index 2, giving [1, 3, 4, 5]. An
            // unknown start or an empty list leaves idx at Count - 1, so the alarm is appended.
            Int32 idx = _all_alarm.Count() - 1;
            if (common_alarm.StartKnown)
            {
                for (; (idx >= 0); idx--)
                {
                    // An entry with unknown start stops the scan, so a later alarm is never moved
                    // in front of it.
                    if ((!_all_alarm[idx].StartKnown) ||
                        (_all_alarm[idx].StartForSorting() <= common_alarm.StartForSorting()))
                    {
                        break;
                    }
                }
            }

            _all_alarm.Insert(idx + 1, common_alarm);

            // Each listing both notifies the window and queues an alert, so an alarm that leaves
            // this list and comes back through AddAllAlarm alerts again.
            DeviceStatusWindow.Instance.AddAlarm(this, common_alarm);

            common_alarm.AddAlert(_device_id);
        }

        //---------------------------------------------------------------------
        private void RemoveAllAlarm(CommonAlarm common_alarm, bool can_zombie)
        {
            // An ended alarm is dropped even when zombies are allowed, and with can_zombie false
            // nothing is parked. The per-port lists are untouched, so a removed alarm still takes
            // part in matching.
            if (can_zombie && !common_alarm.IsEnded)
                _all_alarm_zombie.Add(common_alarm);
            _all_alarm.Remove(common_alarm);
        }

        //---------------------------------------------------------------------
        private void UpdateAlarm(CommonAlarm common_alarm)
        {
            // A zombie is revived by appending it to _all_alarm instead of using the sorted
            // insert, and it is announced with AddAlarm but no new alert; otherwise the window
            // just refreshes its entry.
            if (_all_alarm_zombie.Contains(common_alarm))
            {
                _all_alarm_zombie.Remove(common_alarm);
                _all_alarm.Add(common_alarm);
                DeviceStatusWindow.Instance.AddAlarm(this, common_alarm);
            }
            else
                DeviceStatusWindow.Instance.UpdateAlarm(this, common_alarm);
        }

        //---------------------------------------------------------------------
        private void AddTest(Test test)
        {
            // Uses the same backward insertion as AddAllAlarm, ordered by EarliestStart; an
            // end-only test with unknown start is appended. No email alert is queued here.
            Int32 idx = _test.Count() - 1;
            if (test.StartKnown)
            {
                for (; idx >= 0; idx--)
                {
                    if (!_test[idx].StartKnown ||
                        _test[idx].EarliestStart <= test.EarliestStart)
                    {
                        break;
                    }
                }
            }

            _test.Insert(idx + 1, test);

            DeviceStatusWindow.Instance.AddTest(this, test);
        }

        //---------------------------------------------------------------------
        private void RemoveTest(Test test, bool can_zombie)
        {
            // Follows the same zombie rule as RemoveAllAlarm: only an open test is kept for
            // revival.
            if (can_zombie && !test.IsEnded)
                _test_zombie.Add(test);
            _test.Remove(test);
        }

        //---------------------------------------------------------------------
        private void UpdateTest(Test test)
        {
            // Mirrors UpdateAlarm; a revived test is appended at the end of _test rather than
            // re-sorted.
            if (_test_zombie.Contains(test))
            {
                _test_zombie.Remove(test);
                _test.Add(test);
                DeviceStatusWindow.Instance.AddTest(this, test);
            }
            else
                DeviceStatusWindow.Instance.UpdateTest(this, test);
        }

        //---------------------------------------------------------------------
        private void AddCommunicationLost(CommunicationLost communication_lost)
        {
            // Sorted by Start with no StartKnown check, since AddCommunicationStatus gives every
            // such event a known start.
            Int32 idx;
            for (idx = _communication_lost.Count() - 1; (idx >= 0); idx--)
            {
                if (_communication_lost[idx].Start <= communication_lost.Start)
                {
                    break;
                }
            }

            _communication_lost.Insert(idx + 1, communication_lost);
            DeviceStatusWindow.Instance.AddCommunicationLost(this, communication_lost);
        }

        //---------------------------------------------------------------------
        private void RemoveCommunicationLost(CommunicationLost communication_lost, bool can_zombie)
        {
            // Follows the same zombie rule as the other Remove methods.
            if (can_zombie && !communication_lost.IsEnded)
                _communication_lost_zombie.Add(communication_lost);
            _communication_lost.Remove(communication_lost);
        }

        //---------------------------------------------------------------------
        private void UpdateCommunicationLost(CommunicationLost communication_lost)
        {
            if (_communication_lost_zombie.Contains(communication_lost))
            {
                _communication_lost_zombie.Remove(communication_lost);
                _communication_lost.Add(communication_lost);
                DeviceStatusWindow.Instance.AddCommunicationLost(this, communication_lost);
            }
            else
                DeviceStatusWindow.Instance.UpdateCommunicationLost(this, communication_lost);
        }

        //---------------------------------------------------------------------
        private void AddLastReviewed(LastReviewed last_reviewed)
        {
            // Uses the same Start-ordered backward insertion as AddCommunicationLost.
            Int32 idx;
            for (idx = _last_reviewed.Count() - 1; (idx >= 0); idx--)
            {
                if (_last_reviewed[idx].Start <= last_reviewed.Start)
                {
                    break;
                }
            }

            _last_reviewed.Insert(idx + 1, last_reviewed);
            DeviceStatusWindow.Instance.AddLastReviewed(this, last_reviewed);
        }

        //---------------------------------------------------------------------
        private void RemoveLastReviewed(LastReviewed last_reviewed, bool can_zombie)
        {
            // LastReviewed is never marked ended in this class, so with can_zombie true it is
            // always parked.
            if (can_zombie && !last_reviewed.IsEnded)
                _last_reviewed_zombie.Add(last_reviewed);
            _last_reviewed.Remove(last_reviewed);
        }

        //---------------------------------------------------------------------
        private void UpdateLastReviewed(LastReviewed last_reviewed)
        {
            if (_last_reviewed_zombie.Contains(last_reviewed))
            {
                _last_reviewed_zombie.Remove(last_reviewed);
                _last_reviewed.Add(last_reviewed);
                DeviceStatusWindow.Instance.AddLastReviewed(this, last_reviewed);
            }
            else
                DeviceStatusWindow.Instance.UpdateLastReviewed(this, last_reviewed);
        }

        //---------------------------------------------------------------------
        private void AddBatteryLow(BatteryLow battery_low)
        {
            // Uses the same Start-ordered backward insertion; an equal Start goes after the
            // existing entry.
            Int32 idx;
            for (idx = _battery_low.Count() - 1; (idx >= 0); idx--)
            {
                if (_battery_low[idx].Start <= battery_low.Start)
                {
                    break;
                }
            }

            _battery_low.Insert(idx + 1, battery_low);
            DeviceStatusWindow.Instance.AddBatteryLow(this, battery_low);
        }

        //---------------------------------------------------------------------
        private void RemoveBatteryLow(BatteryLow battery_low, bool can_zombie)
        {
            if (can_zombie && !battery_low.IsEnded)
                _battery_low_zombie.Add(battery_low);
            _battery_low.Remove(battery_low);
        }

        //---------------------------------------------------------------------
        private void UpdateBatteryLow(BatteryLow battery_low)
        {
            if (_battery_low_zombie.Contains(battery_low))
            {
                _battery_low_zombie.Remove(battery_low);
                _battery_low.Add(battery_low);
                DeviceStatusWindow.Instance.AddBatteryLow(this, battery_low);
            }
            else
                DeviceStatusWindow.Instance.UpdateBatteryLow(this, battery_low);
        }

        //---------------------------------------------------------------------
        private void AddPossibleMatch(DownloadAlarm download_alarm, Alarm alarm)
        {
            // The first candidate hides the download record from _all_alarm without parking it as
            // a zombie, because a listed live alarm may already stand for the same episode. Later
            // candidates only add links, and each link is written on both sides so either side can
            // undo it.
            if (download_alarm.PossibleMatchingAlarms.Count() == 0)
                RemoveAllAlarm(download_alarm, false /* can_zombie */);

            download_alarm.PossibleMatchingAlarms.Add(alarm);
            alarm.PossibleMatchingDownloadAlarms.Add(download_alarm);
        }

        //---------------------------------------------------------------------
        private void RemovePossibleMatch(DownloadAlarm download_alarm, Alarm alarm)
        {
            // When the record is left with no candidates and no confirmed match, it is listed
            // again through AddAllAlarm, which also queues its alert.
            download_alarm.PossibleMatchingAlarms.Remove(alarm);
            alarm.PossibleMatchingDownloadAlarms.Remove(download_alarm);

            if (download_alarm.PossibleMatchingAlarms.Count() == 0 && download_alarm.MatchingAlarm == null)
                AddAllAlarm(download_alarm);
        }

        //---------------------------------------------------------------------
        private void MakeMatch(Alarm alarm, DownloadAlarm download_alarm)
        {
            // The confirmed links are set before the candidates are cleared, so
            // RemovePossibleMatch sees MatchingAlarm and does not list this record again. The
            // loops always take index 0 because each call shrinks the list.
            download_alarm.MatchingAlarm = alarm;
            alarm.MatchingDownloadAlarm = download_alarm;

            while (download_alarm.PossibleMatchingAlarms.Count() > 0)
                RemovePossibleMatch(download_alarm, download_alarm.PossibleMatchingAlarms[0]);

            // Other records that had this alarm as a candidate lose it, and any left with no
            // candidates and no match are listed again.
            while (alarm.PossibleMatchingDownloadAlarms.Count() > 0)
                RemovePossibleMatch(alarm.PossibleMatchingDownloadAlarms[0], alarm);
        }

        //---------------------------------------------------------------------
        private void AddDownloadAlarm(DownloadAlarm download_alarm)
        {
            // Grows the jagged lists until the indexes exist; with port 2 and channel 1 on empty
            // lists, three port lists and then two channel lists are added.
            while (download_alarm.Port >= _download_alarm.Count())
                _download_alarm.Add(new List<List<DownloadAlarm>>());
            while (download_alarm.Channel >= _download_alarm[download_alarm.Port].Count())
                _download_alarm[download_alarm.Port].Add(new List<DownloadAlarm>());

            _download_alarm[download_alarm.Port][download_alarm.Channel].Add(download_alarm);

            // Callers link candidates before calling, so a record that already has live candidates
            // is never listed.
            if (download_alarm.PossibleMatchingAlarms.Count() == 0)
                AddAllAlarm(download_alarm);
        }

        //---------------------------------------------------------------------
        private void AddAlarm(Alarm alarm)
        {
            // A live alarm is always listed and so always alerts, whatever download records exist.
            while (alarm.Port >= _alarm.Count())
                _alarm.Add(new List<List<Alarm>>());
            while (alarm.Channel >= _alarm[alarm.Port].Count())
                _alarm[alarm.Port].Add(new List<Alarm>());

            _alarm[alarm.Port][alarm.Channel].Add(alarm);

            AddAllAlarm(alarm);
        }

        //---------------------------------------------------------------------
        protected void AddDownloadAlarm(DateTime earliest, DateTime latest, int port, int channel,
            AlarmLimit limit, bool is_start)
        {
            // Handles one logged alarm edge whose time lies between earliest and latest. A start
            // edge always creates a new record. An end edge closes the newest fitting open record,
            // or creates an end-only record when none fits, and may then confirm a match.
            DownloadAlarm d = null;

            if (is_start)
            {
                d = new DownloadAlarm(port, channel, limit);
                d.StartKnown = true;
                d.EarliestStart = earliest;
                d.LatestStart = latest;

                // Candidates are linked before the record is stored, so the RemoveAllAlarm inside
                // AddPossibleMatch finds nothing, and the stored record stays out of _all_alarm
                // from the start. Only live alarms not yet matched are offered.
                if (_alarm.Count() > port && _alarm[port].Count() > channel)
                {
                    foreach (Alarm a in _alarm[port][channel])
                        if (a.MatchingDownloadAlarm == null && PossibleMatch(d, a))
                            AddPossibleMatch(d, a);
                }

                AddDownloadAlarm(d);
            }
            else
            {
                if (_download_alarm.Count() > port && _download_alarm[port].Count() > channel)
                {
                    for (Int32 i = _download_alarm[port][channel].Count() - 1; i >= 0; i--)
                    {
                        DownloadAlarm dd = _download_alarm[port][channel][i];
                        // Searching newest first, the record to close must share port, channel and
                        // limit, be open, and have a start window that is not later than the end
                        // window, or an unknown start.
                        if (dd.Port == port && dd.Channel == channel && dd.Limit == limit &&
                            !dd.IsEnded && (!dd.StartKnown || (dd.EarliestStart <= earliest && dd.LatestStart <= latest)))
                        {
                            dd.IsEnded = true;
                            dd.EarliestEnd = earliest;
                            dd.LatestEnd = latest;

                            // A matched record is shown through its live alarm, so that entry is
                            // the one refreshed.
                            if (dd.MatchingAlarm != null)
                                UpdateAlarm(dd.MatchingAlarm);
                            else
                                UpdateAlarm(dd);

                            d = dd;

                            // Get rid of any possible matches that no longer fit
                            // the now-ended download alarm
                            for (var j = 0; j < d.PossibleMatchingAlarms.Count(); j++)
                            {
                                // j steps back after each removal because RemovePossibleMatch
                                // shrinks the list being walked.
                                if (!PossibleMatch(d, d.PossibleMatchingAlarms[j]))
                                {
                                    RemovePossibleMatch(d, d.PossibleMatchingAlarms[j]);
                                    j--;
                                }
                            }

                            break;
                        }
                    }
                }

                // No open record fit, so the end edge becomes a record with unknown start, linked
                // and stored the same way as a start edge.
                if (d == null)
                {
                    d = new DownloadAlarm(port, channel, limit);
                    d.IsEnded = true;
                    d.EarliestEnd = earliest;
                    d.LatestEnd = latest;

                    if (_alarm.Count() > port && _alarm[port].Count() > channel)
                    {
                        foreach (Alarm a in _alarm[port][channel])
                            if (a.MatchingDownloadAlarm == null && PossibleMatch(d, a))
                                AddPossibleMatch(d, a);
                    }

                    AddDownloadAlarm(d);
                }

                // A match is confirmed only once a live reading at or after the latest possible
                // end exists, and then with the last candidate, the one linked most recently. For
                // example, with LatestEnd 10:05 and a latest reading at 10:06 the match is made,
                // while a latest reading at 10:04 leaves it pending.
                if (d.PossibleMatchingAlarms.Count() > 0 && _last_current_update >= d.LatestEnd)
                {
                    MakeMatch(d.PossibleMatchingAlarms.Last(), d);
                }
            }
        }

        //---------------------------------------------------------------------
        protected void AddDownloadTest(DateTime earliest, DateTime latest, int port, bool is_start)
        {
            // Tests are not matched against live data and queue no alert here; a start edge always
            // adds a new test with a known start window.
            Test t = null;

            if (is_start)
            {
                t = new Test(port);
                t.StartKnown = true;
                t.EarliestStart = earliest;
                t.LatestStart = latest;

                AddTest(t);
            }
            else
            {
                // As with alarms, an end record closes the newest open test on its port; an
                // unknown start is accepted.
                for (Int32 i = _test.Count() - 1; i >= 0; i--)
                {
                    Test tt = _test[i];
                    // Both start bounds are compared: a test that started 10:00–10:05 can be
                    // closed by an end window of 10:04–10:06, but not by one of 09:58–10:04.
                    if (tt.Port == port && !tt.IsEnded &&
                        (!tt.StartKnown || (tt.EarliestStart <= earliest && tt.LatestStart <= latest)))
                    {
                        tt.IsEnded = true;
                        tt.EarliestEnd = earliest;
                        tt.LatestEnd = latest;

                        UpdateTest(tt);

                        t = tt;
                        break;
                    }
                }

                // No open test fit, so the end edge becomes a test with unknown start, appended by
                // AddTest.
                if (t == null)
                {
                    t = new Test(port);
                    t.IsEnded = true;
                    t.EarliestEnd = earliest;
                    t.LatestEnd = latest;

                    AddTest(t);
                }
            }
        }

        //---------------------------------------------------------------------
        protected void AddNewCurrent(DeviceCurrent current)
        {
            // Processes one live reading in three stages: confirm pending matches, end or start
            // live alarms for each port and channel, then track the battery state. firstReading is
            // true only while _last_current_update still holds its year-1 value.
            bool firstReading = false;
            if (_last_current_update.Year == 1)
                firstReading = true;

            // The device clock is preferred, with local time used when it is unknown; that value
            // becomes the time of every change recorded from this reading.
            if (current.ClockKnown)
                _last_current_update = current.Clock;
            else
                _last_current_update = DateTime.Now;

            // match pending
            for (Int32 x = 0; x < _download_alarm.Count(); x++)
            {
                for (Int32 y = 0; y < _download_alarm[x].Count(); y++)
                {
                    for (Int32 z = 0; z < _download_alarm[x][y].Count(); z++)
                    {
                        DownloadAlarm d = _download_alarm[x][y][z];
                        // An ended record with candidates whose latest possible end is not after
                        // this reading is confirmed against its last candidate, the same rule
                        // AddDownloadAlarm applies when the end edge arrives.
                        if (d.IsEnded && d.PossibleMatchingAlarms.Count() > 0 && _last_current_update >= d.LatestEnd)
                        {
                            MakeMatch(d.PossibleMatchingAlarms.Last(), d);
                        }
                    }
                }
            }

            for (int i = 0; i < current.NumPorts(); i++)
            {
                for (int j = 0; j < current.NumChannels(i); j++)
                {
                    DeviceCurrentValue current_value = current.GetValue(i, j);

                    Alarm curr_alarm = null;
                    // The newest open live alarm on this port and channel is the current one; a
                    // new alarm is started below only when none is open.
                    if (_alarm.Count() > i && _alarm[i].Count() > j)
                    {
                        for (Int32 k = _alarm[i][j].Count() - 1; k >= 0; k--)
                        {
                            if (_alarm[i][j][k].Port == i && _alarm[i][j][k].Channel == j && !_alarm[i][j][k].IsEnded)
                            {
                                curr_alarm = _alarm[i][j][k];
                                break;
                            }
                        }
                    }

                    // A missing value or a different limit ends the current alarm at this
                    // reading's time. For example, HIGH followed by LOW ends the HIGH alarm and
                    // then starts a LOW one in the same pass.
                    if (curr_alarm != null &&
                        (current_value == null || current_value.Alarm != curr_alarm.Limit))
                    {
                        curr_alarm.IsEnded = true;
                        curr_alarm.End = _last_current_update;
                        UpdateAlarm(curr_alarm);

                        // Get rid of any possible matches that no longer fit
                        // the just-ended alarm
                        for (var k = 0; k < curr_alarm.PossibleMatchingDownloadAlarms.Count(); k++)
                        {
                            DownloadAlarm dd = curr_alarm.PossibleMatchingDownloadAlarms[k];
                            // k steps back after a removal because the list shrinks under it.
                            if (!PossibleMatch(dd, curr_alarm))
                            {
                                RemovePossibleMatch(dd, curr_alarm);
                                k--;
                            }
                        }

                        // See if this alarm matches any options
                        for (var k = 0; k < curr_alarm.PossibleMatchingDownloadAlarms.Count(); k++)
                        {
                            DownloadAlarm dd = curr_alarm.PossibleMatchingDownloadAlarms[k];
                            // The first candidate that has itself ended is confirmed; MakeMatch
                            // clears the other links, so the loop stops there.
                            if (dd.IsEnded)
                            {
                                MakeMatch(curr_alarm, dd);
                                break;
                            }
                        }

                        // Clearing curr_alarm lets the next step start a fresh alarm from this
                        // same reading.
                        curr_alarm = null;
                    }

                    if (current_value != null && curr_alarm == null && current_value.Alarm != AlarmLimit.NEITHER)
                    {
                        curr_alarm = new Alarm(i, j, current_value.Alarm);
                        // On the very first reading an alarm may already have been running, so its
                        // start is left unknown rather than set to the reading time.
                        if (!firstReading)
                        {
                            curr_alarm.StartKnown = true;
                            curr_alarm.Start = _last_current_update;
                        }

                        // Unlike the download path, the live alarm is listed first and linked
                        // afterwards; AddPossibleMatch then hides each download record that gains
                        // its first candidate.
                        AddAlarm(curr_alarm);

                        if (_download_alarm.Count() > i && _download_alarm[i].Count() > j)
                        {
                            foreach (DownloadAlarm d in _download_alarm[i][j])
                                if (d.MatchingAlarm == null && PossibleMatch(d, curr_alarm))
                                    AddPossibleMatch(d, curr_alarm);
                        }
                    }
                }
            }

            //------------------------------
            BatteryLow curr_batteryLow = null;
            // Only the newest battery event is examined: it is closed when the reading is no
            // longer LOW.
            if (_battery_low.Count() > 0)
            {
                curr_batteryLow = _battery_low[_battery_low.Count() - 1];
                if (!curr_batteryLow.IsEnded && (current.Battery != DeviceCurrent.BatteryState.LOW))
                {
                    curr_batteryLow.IsEnded = true;
                    curr_batteryLow.End = _last_current_update;
                    UpdateBatteryLow(curr_batteryLow);
                }

                // After this, curr_batteryLow is non-null only if the newest event is still open,
                // which also means the battery still reads LOW.
                if (curr_batteryLow.IsEnded)
                    curr_batteryLow = null;
            }

            if (curr_batteryLow == null && current.Battery == DeviceCurrent.BatteryState.LOW)
            {
                curr_batteryLow = new BatteryLow();
                curr_batteryLow.Start = _last_current_update;
                // Unlike alarms, a battery-low event gets a known start even on the first reading.
                curr_batteryLow.StartKnown = true;
                AddBatteryLow(curr_batteryLow);
            }
        }

        //---------------------------------------------------------------------
        protected void AddCommunicationStatus(bool okay)
        {
            CommunicationLost c = null;

            // okay closes the newest open loss at the local time; if none is open, a zero-length
            // event that starts and ends now is recorded instead.
            if (okay)
            {
                for (int i = _communication_lost.Count() - 1; i >= 0; i--)
                {
                    CommunicationLost cc = _communication_lost[i];
                    if (!cc.IsEnded)
                    {
                        cc.IsEnded = true;
                        cc.End = DateTime.Now;

                        UpdateCommunicationLost(cc);

                        c = cc;
                        break;
                    }
                }

                if (c == null)
                {
                    c = new CommunicationLost();
                    c.Start = DateTime.Now;
                    c.StartKnown = true;
                    c.IsEnded = true;
                    c.End = DateTime.Now;

                    AddCommunicationLost(c);
                }
            }
            else
            {
                // A failure always opens a new loss event, even when an earlier one is still open.
                c = new CommunicationLost();
                c.Start = DateTime.Now;
                c.StartKnown = true;

                AddCommunicationLost(c);
            }
        }

        #endregion

        #region Public Methods

        //---------------------------------------------------------------------
        public void AddCurrentUpdate(CurrentReadingThread sender)
        {
            // Takes _sync around the unlocked protected handler, as every public entry point here
            // does.
            lock (_sync)
            {
                AddNewCurrent(sender.Current);
            }
        }

        //---------------------------------------------------------------------
        public void AddDownloadAlarm(CurrentReadingThread sender, DateTime when, int port, int channel,
            AlarmLimit limit, bool is_start)
        {
            lock (_sync)
            {
                // The logged time only bounds the change to the preceding store period: with
                // StorePeriod 60 and when 10:05:00, the window is 10:04:00 to 10:05:00.
                // SensorInfoList is indexed by the zero-based port.
                AddDownloadAlarm(when.AddSeconds(-sender.SensorInfoList[port].StorePeriod), when, port, channel,
                    limit, is_start);
            }
        }

        //---------------------------------------------------------------------
        public void AddDownloadTest(CurrentReadingThread sender, DateTime when, int port, bool is_start)
        {
            lock (_sync)
            {
                // Uses the same one-store-period window as alarm records.
                AddDownloadTest(when.AddSeconds(-sender.SensorInfoList[port].StorePeriod), when, port, is_start);
            }
        }

        //---------------------------------------------------------------------
        public void AddCommunicationStatusChanged(CurrentReadingThread sender, bool okay)
        {
            lock (_sync)
            {
                AddCommunicationStatus(okay);
            }
        }

        //---------------------------------------------------------------------
        public List<CommonEvent> GetEvents(List<EventType> types)
        {
            // Builds a new list under the lock, grouped by type in the fixed order alarms, tests,
            // communication losses, last-reviewed, battery. It is not sorted across types, and the
            // events are the live objects, so their fields can change after the lock is released.
            List<CommonEvent> retval = new List<CommonEvent>();

            lock (_sync)
            {
                if (types.Contains(EventType.ALARM))
                    retval.AddRange(_all_alarm);

                if (types.Contains(EventType.TEST))
                    retval.AddRange(_test);

                if (types.Contains(EventType.COMMUNICATION_LOST))
                    retval.AddRange(_communication_lost);

                if (types.Contains(EventType.LAST_REVIEWED))
                    retval.AddRange(_last_reviewed);

                if (types.Contains(EventType.BATTERY_LOW))
                    retval.AddRange(_battery_low);
            }

            return retval;
        }

        //---------------------------------------------------------------------
        public void RemoveEvent(CommonEvent ev)
        {
            // Dispatches on the exact runtime type, and anything else is cast to CommonAlarm,
            // which covers Alarm and DownloadAlarm. Removal only hides the event: open events go
            // to a zombie list and reappear on their next update, and removed alarms stay in the
            // per-port lists for matching.
            lock (_sync)
            {
                if (typeof(Test) == ev.GetType())
                    RemoveTest((Test)ev, true /* can zombie */);
                else if (typeof(CommunicationLost) == ev.GetType())
                    RemoveCommunicationLost((CommunicationLost)ev, true /* can zombie */);
                else if (typeof(LastReviewed) == ev.GetType())
                    RemoveLastReviewed((LastReviewed)ev, true /* can zombie */);
                else if (typeof(BatteryLow) == ev.GetType())
                    RemoveBatteryLow((BatteryLow)ev, true /* can zombie */);
                else
                    RemoveAllAlarm((CommonAlarm)ev, true /* can zombie */);
            }
        }

        #endregion
    };
}
