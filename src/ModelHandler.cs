/*
 * Builds a DataTable named after T by reflection. The one property array sets both the columns,
 * typed by property type, and each row's cells, so columns and cells line up.
 */
using System.Collections.Generic;
using System.Data;
using System.Reflection;

namespace DT_195
{
    /// <summary>
    /// Turns a list of models into a table: one column per public property, in declaration order.
    /// </summary>
    public class ModelHandler<T>
    {
        public DataTable FillDataTable(List<T> modelList)
        {
            DataTable dt = new DataTable(typeof(T).Name);
            PropertyInfo[] properties = typeof(T).GetProperties();
            foreach (PropertyInfo property in properties)
            {
                dt.Columns.Add(property.Name, property.PropertyType);
            }
            foreach (T model in modelList)
            {
                DataRow row = dt.NewRow();
                foreach (PropertyInfo property in properties)
                {
                    // A null property value is stored as DBNull.Value, which NPOIHelper's export
                    // leaves as a blank cell.
                    row[property.Name] = property.GetValue(model, null) ?? System.DBNull.Value;
                }
                dt.Rows.Add(row);
            }
            return dt;
        }
    }
}
