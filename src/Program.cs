using System;
using System.Windows.Forms;

namespace TView
{
    static class Program
    {
        /// <summary>
        /// The start: the device database, the backup schedules with their readers, the main
        /// window with the chart files named on the command line, and the device links.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            DeviceDatabase.Instantiate();
            DownloadDatabase.Instantiate();
            // the links start once the main window is up to take the devices they add
            PlotWindow window = new PlotWindow(args);
            window.Shown += (sender, e) => DeviceLinkDatabase.Instance.Start();
            Application.Run(window);
            TViewExit.Shutdown();
        }
    }
}
