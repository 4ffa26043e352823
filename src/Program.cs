using System;
using System.Windows.Forms;

namespace TView
{
    static class Program
    {
        /// <summary>
        /// The start: the device database, the device links, the backup schedules with their
        /// readers, then the device management window.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            MessageQueue.SetReceiver(message => message.Show());
            DeviceDatabase.Instantiate();
            DeviceLinkDatabase.Instance.Start();
            DownloadDatabase.Instantiate();
            Application.Run(new TV2ManagerWindow());
            TViewExit.Shutdown();
        }
    }
}
