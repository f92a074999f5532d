/*
 * Each test gets its own folder under the temp path, named by a new GUID. The constructor creates
 * it and Dispose deletes it with its contents; xUnit builds a new instance for every test. Table
 * builds the shared input: two ListData rows cast to Cut_ListData, which drops Timestamp and
 * OriginValue, then turned into a seven-column DataTable. Each test writes that table in one
 * format and reads the file back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DT_195;
using NPOI.XSSF.UserModel;
using Xunit;

namespace DT_195.Tests
{
    /// <summary>
    /// Save: the sheet's rows become Cut_ListData, a table, then an xlsx, csv or txt file.
    /// </summary>
    public class ExportTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public ExportTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private static System.Data.DataTable Table()
        {
            // The second row has OL as its value and an empty flag, so the outputs show both a
            // non-numeric value and an empty cell.
            var rows = new List<ListData>
            {
                new ListData { No = 1, Value = "230.5", Unit = "V~", Flag = "Pmax", CLV = "0", LLV = "0", Time = "2024/01/02 03:04:05", Timestamp = 5, OriginValue = 230.5f },
                new ListData { No = 2, Value = "OL", Unit = "V~", Flag = "", CLV = "0", LLV = "0", Time = "2024/01/02 03:04:06" }
            };
            // As MainWindow.ToResultModelLst and btnReport_Click do.
            var list = rows.Select(r => (Cut_ListData)r).ToList();
            return new ModelHandler<Cut_ListData>().FillDataTable(list);
        }

        [Fact]
        public void CsvIsWhatOpenReadsBack()
        {
            string file = Path.Combine(folder, "sheet.csv");
            Assert.True(CsvHelper.dt2csv(Table(), file));

            byte[] bytes = File.ReadAllBytes(file);
            // File.WriteAllText with Encoding.Unicode writes the FF FE byte-order mark first, so
            // the text is decoded from byte 2.
            Assert.Equal(new byte[] { 0xff, 0xfe }, bytes.Take(2));
            var text = Encoding.Unicode.GetString(bytes, 2, bytes.Length - 2);
            // No line break follows the last row, and the empty Flag shows up as two tabs side by
            // side.
            Assert.Equal("No\tValue\tUnit\tFlag\tCLV\tLLV\tTime\r\n" +
                "1\t230.5\tV~\tPmax\t0\t0\t2024/01/02 03:04:05\r\n" +
                "2\tOL\tV~\t\t0\t0\t2024/01/02 03:04:06", text);
            // With detection off, StreamReader still skips the given encoding's own preamble, so
            // the first line compares equal without a leading mark.
            using (var sr = new StreamReader(file, Encoding.Unicode, false))
            {
                Assert.Equal("No\tValue\tUnit\tFlag\tCLV\tLLV\tTime", sr.ReadLine());
            }
        }

        [Fact]
        public void TxtIsUtf8Lines()
        {
            string file = Path.Combine(folder, "sheet.txt");
            Assert.True(TxtHelper.dt2txt(Table(), file));

            // UTF8Encoding(false) writes no byte-order mark; ReadAllLines gives the header plus
            // two rows.
            var lines = File.ReadAllLines(file, Encoding.UTF8);
            Assert.Equal(3, lines.Length);
            Assert.Equal("No\tValue\tUnit\tFlag\tCLV\tLLV\tTime", lines[0]);
            Assert.Equal("2\tOL\tV~\t\t0\t0\t2024/01/02 03:04:06", lines[2]);
        }

        [Fact]
        public void XlsxHoldsHeaderAndValues()
        {
            string file = Path.Combine(folder, "sheet.xlsx");
            // With a null header there is no title row, so the column names are row 0 and the data
            // starts at row 1.
            Assert.True(NPOIHelper.ExportDTtoExcel(Table(), null, file));

            using (var fs = File.OpenRead(file))
            {
                var sheet = new XSSFWorkbook(fs).GetSheetAt(0);
                Assert.Equal("No", sheet.GetRow(0).GetCell(0).StringCellValue);
                Assert.Equal("Time", sheet.GetRow(0).GetCell(6).StringCellValue);
                // No is an int column and reads back as a number, while Value is a string column
                // and stays text even for 230.5.
                Assert.Equal(1d, sheet.GetRow(1).GetCell(0).NumericCellValue);
                Assert.Equal("230.5", sheet.GetRow(1).GetCell(1).StringCellValue);
                Assert.Equal("OL", sheet.GetRow(2).GetCell(1).StringCellValue);
            }
        }

        [Fact]
        public void UnwritableFileGivesFalse()
        {
            // The missing subfolder makes each write throw, which every helper turns into false.
            string file = Path.Combine(folder, "missing", "sheet");
            Assert.False(CsvHelper.dt2csv(Table(), file + ".csv"));
            Assert.False(TxtHelper.dt2txt(Table(), file + ".txt"));
            Assert.False(NPOIHelper.ExportDTtoExcel(Table(), null, file + ".xlsx"));
        }
    }
}
