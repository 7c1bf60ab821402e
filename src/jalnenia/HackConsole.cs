using System.Collections.Generic;

namespace jalnenia
{
    /// <summary>
    /// The debug console's log of fight messages; it keeps the latest lines only.
    /// </summary>
    public class HackConsole
    {
        public const int MaxLines = 200;

        private readonly List<string> lines = new List<string>();

        public IReadOnlyList<string> Lines => lines;

        public void LogMessage(string message)
        {
            lines.Add(message);
            if (lines.Count > MaxLines)
                lines.RemoveAt(0);
        }
    }
}
