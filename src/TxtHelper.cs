using System.Data;
using System.Text;

namespace DT_195
{
    public static class TxtHelper
    {
        /// <summary>
        /// The same table as dt2csv writes, as plain UTF-8 text.
        /// </summary>
        public static bool dt2txt(DataTable dt, string fileName)
        {
            return CsvHelper.WriteTable(dt, fileName, new UTF8Encoding(false));
        }
    }
}
