/*
 * Each WriterLine call opens, appends to and closes log.txt in the program folder; with withTime
 * the line starts with the local time as yyyy/MM/dd HH:mm:ss and a space.
 */
using System;
using System.IO;

namespace DT_195
{
    /// <summary>
    /// Appends lines to log.txt beside the program.
    /// </summary>
    public class logging
    {
        private string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log.txt");

        public void WriterLine(string text, bool withTime)
        {
            if (withTime)
                text = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss ") + text;
            File.AppendAllText(path, text + Environment.NewLine);
        }
    }
}
