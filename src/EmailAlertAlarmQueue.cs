/*
 * Builds the text of an alarm alert and hands it on. AddMessage does nothing while alerts are
 * disabled; otherwise it looks up the device for its name and alert address, assembles a body from
 * the caller's message, the sensor position, the limit crossed and the start and end times
 * formatted by TimeText, then adds the same message object to EmailAlertLog and EmailAlertQueue,
 * so the log sees the state the queue sets on it.
 */
using System;

namespace TView
{
    /// <summary>
    /// Turns an alarm of a device's sensor into an alert with readable text and queues it on
    /// EmailAlertQueue.
    /// </summary>
    public class EmailAlertAlarmQueue
    {
        /// <summary>
        /// How well a time of the alarm is known: not at all, exactly, or between two times.
        /// </summary>
        public enum TimeType
        {
            UNKNOWN,
            EXACT,
            RANGE
        }

        private class AlarmMessage : EmailAlertQueue.Message
        {
            public AlarmMessage(string summary, string body, string sendto)
            {
                set_summary(summary);
                set_body(body);
                set_sendto(sendto);
            }
        }

        public static void AddMessage(string subject, string message, int device_id, int port, int channel, AlarmLimit limit,
            TimeType start_type, DateTime start_earliest, DateTime start_latest,
            TimeType end_type, DateTime end_earliest, DateTime end_latest)
        {
            if (!EmailAlertSingleton.Instance.AlertsEnabled)
                return;

            DeviceData device_data = DeviceDatabase.Instance.Get(device_id);
            // An unknown device id still produces an alert; its address is left empty, which the
            // history window shows as the SendTo list.
            string device = device_data != null ? device_data.Name : "unknown device";
            string sendto = device_data != null ? device_data.AlertEmailAddress : "";

            string body = message + Environment.NewLine + Environment.NewLine;
            body += "Device: " + device + Environment.NewLine;
            // Port and channel are zero-based here and shown from 1, so port 0, channel 2 reads
            // "Sensor 1, channel 3".
            body += "Sensor " + (port + 1).ToString() + ", channel " + (channel + 1).ToString() + Environment.NewLine;
            // Any other limit value adds no limit line.
            if (limit == AlarmLimit.HIGH)
                body += "Above the high limit" + Environment.NewLine;
            else if (limit == AlarmLimit.LOW)
                body += "Below the low limit" + Environment.NewLine;
            body += "Started: " + TimeText(start_type, start_earliest, start_latest) + Environment.NewLine;
            body += "Ended: " + TimeText(end_type, end_earliest, end_latest);

            AlarmMessage alarm = new AlarmMessage(subject, body, sendto);
            EmailAlertLog.add(alarm);
            EmailAlertQueue.AddMessage(alarm);
        }

        private static string TimeText(TimeType type, DateTime earliest, DateTime latest)
        {
            const string format = "yyyy-MM-dd HH:mm:ss";
            if (type == TimeType.EXACT)
                return earliest.ToString(format);
            if (type == TimeType.RANGE)
                return "between " + earliest.ToString(format) + " and " + latest.ToString(format);
            return "unknown";
        }
    }
}
