using System;
using System.IO;

namespace TView
{
    /// <summary>
    /// Where the program's log files live: a folder under the user's application data.
    /// </summary>
    public static class LogFile
    {
        public static string GetDirectory()
        {
            string directory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TView", "Logs");
            Directory.CreateDirectory(directory);
            return directory;
        }

        public static string GetFilename(string name)
        {
            return Path.Combine(GetDirectory(), name + ".log");
        }
    }
}
