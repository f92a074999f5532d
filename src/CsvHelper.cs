using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;

namespace DT_195
{
    public static class CsvHelper
    {
        /// <summary>
        /// Writes the table as Open reads a saved sheet back: UTF-16, tab-separated, header first.
        /// </summary>
        public static bool dt2csv(DataTable dt, string fileName)
        {
            return WriteTable(dt, fileName, Encoding.Unicode);
        }

        /// <summary>
        /// The column names, then one line per row, cells separated by tabs, with no line break
        /// after the last row. false when the file can't be written.
        /// </summary>
        internal static bool WriteTable(DataTable dt, string fileName, Encoding encoding)
        {
            List<string> lines = new List<string>();
            lines.Add(string.Join("\t", dt.Columns.Cast<DataColumn>().Select(c => c.ColumnName)));
            foreach (DataRow row in dt.Rows)
            {
                lines.Add(string.Join("\t", row.ItemArray));
            }
            try
            {
                File.WriteAllText(fileName, string.Join("\r\n", lines), encoding);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
