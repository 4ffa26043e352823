/*
 * Sends the device info query and reads four fixed lines into a DeviceInfo. The result is put in
 * the cache, so later downloads with the same cache return it without asking the device again.
 */
using System;

namespace TView
{
    /// <summary>
    /// The device info query: 'I', answered "Type", "Serial", "Firmware" and "Ports" lines.
    /// </summary>
    public class DeviceComVersion2DeviceInfo : DeviceComVersion2nInfo
    {
        private const int TIMEOUT = 3000;

        /// <summary>
        /// retries is not used: each download makes one attempt.
        /// </summary>
        public DeviceComVersion2DeviceInfo(DeviceComVersion2 device, int retries = -1) : base(device)
        {
        }

        public override DeviceDownloadInfo Download(TViewStream stream, Cache<Type, DeviceDownloadInfo> cache)
        {
            DeviceDownloadInfo cached;
            // A cached entry short-cuts the query entirely; the stream is not even set.
            if (cache.TryGetValue(typeof(DeviceInfo), out cached)) return cached;

            Stream = stream;
            try
            {
                SendCommand("I");
                DeviceInfo info = new DeviceInfo();
                string[] type = ExpectLine(0, "Type", 2, TIMEOUT);
                DeviceType device_type;
                // A type name that matches no DeviceType member leaves the default in place, with
                // no error added here.
                if (type != null && Enum.TryParse(type[1], out device_type)) info.DeviceType = device_type;
                string[] serial = ExpectLine(1, "Serial", 2, TIMEOUT);
                if (serial != null) info.SerialNumber = serial[1];
                string[] firmware = ExpectLine(2, "Firmware", 2, TIMEOUT);
                if (firmware != null) info.FirmwareVersion = firmware[1];
                string[] ports = ExpectLine(3, "Ports", 2, TIMEOUT);
                if (ports != null) info.NumPorts = Convert.ToInt32(ports[1]);
                CheckErrors();
                // Caching happens only after CheckErrors returns, so an exception anywhere above
                // leaves the cache empty.
                cache.Add(typeof(DeviceInfo), info);
                return info;
            }
            finally
            {
                Finish();
            }
        }
    }
}
