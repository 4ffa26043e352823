using System;
using System.IO;

namespace TView
{
    /// <summary>
    /// The program's log (a file in LogFile's folder) and the main window's status line.
    /// </summary>
    public static class Debug
    {
        private static readonly object _sync = new object();
        private static PlotWindow _window;

        /// <summary>
        /// Status texts go to the main window's status line from now on.
        /// </summary>
        public static void SetHandles(PlotWindow window)
        {
            _window = window;
        }

        public static void log(string text)
        {
            string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + text + Environment.NewLine;
            lock (_sync)
            {
                try
                {
                    File.AppendAllText(LogFile.GetFilename("TView"), line);
                }
                catch { };
            }
        }

        public static void status(string text)
        {
            log(text);
            PlotWindow window = _window;
            if (window != null) window.debug(text);
        }
    }
}
