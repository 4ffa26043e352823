using System;
using System.Collections.Generic;

namespace TView
{
    /// <summary>
    /// A device reply split into lines of whitespace-separated tokens. A line that is asked for
    /// and has not arrived has no tokens.
    /// </summary>
    public class DeviceComVersion2nTokens
    {
        private readonly List<string[]> _lines = new List<string[]>();

        public void AddLine(string line)
        {
            lock (_lines)
            {
                _lines.Add(line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries));
            }
        }

        public int NumLines()
        {
            lock (_lines) { return _lines.Count; }
        }

        public int NumTokens(int line)
        {
            return GetTokens(line).Length;
        }

        public string GetToken(int line, int index)
        {
            return GetTokens(line)[index];
        }

        public string[] GetTokens(int line)
        {
            lock (_lines)
            {
                return line < _lines.Count ? _lines[line] : new string[0];
            }
        }
    }
}
