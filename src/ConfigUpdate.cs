using System.IO;

namespace TView
{
    public static class ConfigUpdate
    {
        /// <summary>
        /// Replaces every occurrence of old_text in the file by new_text.
        /// </summary>
        public static void ReplaceInFile(string filename, string old_text, string new_text)
        {
            File.WriteAllText(filename, File.ReadAllText(filename).Replace(old_text, new_text));
        }
    }
}
