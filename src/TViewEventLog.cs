using System;
using System.IO;

namespace TView
{
    /// <summary>
    /// A device's event log: one line a communication or status event, in LogFile's folder.
    /// </summary>
    public class TViewEventLog
    {
        private readonly string _filename;

        public TViewEventLog(int device_data_id)
        {
            _filename = LogFile.GetFilename("device_" + device_data_id + "_events");
        }

        public void Add(string text)
        {
            lock (this)
            {
                try
                {
                    File.AppendAllText(_filename, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + text + Environment.NewLine);
                }
                catch (Exception e)
                {
                    Debug.log("Event log " + _filename + ": " + e.Message);
                }
            }
        }
    }
}
