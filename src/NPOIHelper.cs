/*
 * Exports a DataTable to an .xlsx workbook with NPOI's XSSF classes. A single running row index
 * lays out the optional title, the column-name row and then the data, so the header moves down one
 * row when a title is given. Each cell's type follows its column's type as checked by IsNumeric,
 * not the value, so a string column holding "230.5" stays text. Any exception, in building the
 * workbook or writing the file, becomes a false return.
 */
using System;
using System.Data;
using System.IO;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace DT_195
{
    public static class NPOIHelper
    {
        /// <summary>
        /// One sheet: a title row when headerText is given, then the column names, then the rows;
        /// numeric columns become numeric cells. false when the file can't be written.
        /// </summary>
        public static bool ExportDTtoExcel(DataTable dt, string headerText, string fileName)
        {
            try
            {
                XSSFWorkbook workbook = new XSSFWorkbook();
                // A nameless table gets Sheet1; ModelHandler names its tables after the model
                // type, such as Cut_ListData.
                ISheet sheet = workbook.CreateSheet(string.IsNullOrEmpty(dt.TableName) ? "Sheet1" : dt.TableName);
                int rowIndex = 0;
                if (!string.IsNullOrEmpty(headerText))
                {
                    sheet.CreateRow(rowIndex++).CreateCell(0).SetCellValue(headerText);
                }
                IRow headerRow = sheet.CreateRow(rowIndex++);
                foreach (DataColumn column in dt.Columns)
                {
                    // Cells are placed by column ordinal, so each header cell sits above its data.
                    headerRow.CreateCell(column.Ordinal).SetCellValue(column.ColumnName);
                }
                foreach (DataRow row in dt.Rows)
                {
                    IRow dataRow = sheet.CreateRow(rowIndex++);
                    foreach (DataColumn column in dt.Columns)
                    {
                        ICell cell = dataRow.CreateCell(column.Ordinal);
                        object value = row[column];
                        // A DBNull cell is created but gets no value, so it reads back blank.
                        if (value == DBNull.Value)
                            continue;
                        if (IsNumeric(column.DataType))
                            cell.SetCellValue(Convert.ToDouble(value));
                        else
                            cell.SetCellValue(value.ToString());
                    }
                }
                // FileMode.Create replaces an existing file; a missing folder throws here and ends
                // in false.
                using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                {
                    workbook.Write(fs);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Only these seven type codes count as numeric; unsigned, SByte, Boolean and DateTime
        /// columns are written as text through ToString.
        /// </summary>
        private static bool IsNumeric(Type type)
        {
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return true;
                default:
                    return false;
            }
        }
    }
}
