// Stand-in for the ExcelDataReader.DataSet add-on: AsDataSet and its two configuration classes, written
// from this project's callers. The reading itself is done by the real ExcelDataReader package's IExcelDataReader.
using System;
using System.Data;

namespace ExcelDataReader
{
    public class ExcelDataTableConfiguration
    {
        /// <summary>The first row of each sheet names the columns.</summary>
        public bool UseHeaderRow { get; set; }
    }

    public class ExcelDataSetConfiguration
    {
        public Func<IExcelDataReader, ExcelDataTableConfiguration> ConfigureDataTable { get; set; }
    }

    public static class ExcelDataReaderExtensions
    {
        /// <summary>Reads every sheet from the start into one DataTable each, named after the sheet.</summary>
        public static DataSet AsDataSet(this IExcelDataReader reader, ExcelDataSetConfiguration configuration = null)
        {
            var result = new DataSet();
            reader.Reset();
            do
            {
                var tableConfiguration = configuration?.ConfigureDataTable?.Invoke(reader) ?? new ExcelDataTableConfiguration();
                var table = new DataTable(reader.Name);
                bool header = tableConfiguration.UseHeaderRow;
                while (reader.Read())
                {
                    for (int i = table.Columns.Count; i < reader.FieldCount; i++)
                    {
                        string name = header ? Convert.ToString(reader.GetValue(i)) : null;
                        table.Columns.Add(string.IsNullOrEmpty(name) || table.Columns.Contains(name) ? "Column" + i : name, typeof(object));
                    }
                    if (header)
                    {
                        header = false;
                        continue;
                    }
                    var row = table.NewRow();
                    for (int i = 0; i < reader.FieldCount; i++)
                        row[i] = reader.GetValue(i) ?? DBNull.Value;
                    table.Rows.Add(row);
                }
                result.Tables.Add(table);
            }
            while (reader.NextResult());
            return result;
        }
    }
}
