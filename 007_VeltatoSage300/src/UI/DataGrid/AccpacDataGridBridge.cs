using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Veltato.Sage300.Core;

namespace Veltato.Sage300.UI.DataGrid
{
    /// <summary>
    /// Builds the query an AccpacDataGrid shows: the rows of one table that belong to one key
    /// value, with the columns of its Fields, and reads it from the database.
    /// </summary>
    public class AccpacDataGridBridge
    {
        private readonly string tableName;
        private readonly string keyField;
        private readonly string detailField;
        private readonly string filter;
        private readonly string[] orderFields;

        public List<AccpacDataGridField> Fields { get; } = new List<AccpacDataGridField>();

        /// <summary>
        /// The rows of tableName whose keyField holds the key value, each named by detailField,
        /// narrowed by filter (SQL, or empty) and sorted by orderFields.
        /// </summary>
        public AccpacDataGridBridge(string tableName, string keyField, string detailField, string filter, string[] orderFields)
        {
            this.tableName = tableName;
            this.keyField = keyField;
            this.detailField = detailField;
            this.filter = filter;
            this.orderFields = orderFields;
        }

        /// <summary>
        /// Returns the select list fragment for the fields of one source.
        /// </summary>
        protected virtual string AddQueryFields(List<AccpacDataGridField> fields, AccpacDataGridField.FieldSource source)
        {
            return "";
        }

        /// <summary>
        /// Returns the joins that feed the columns from AddQueryFields.
        /// </summary>
        protected virtual string AddJoinStatement(List<AccpacDataGridField> fields, AccpacDataGridField.FieldSource source)
        {
            return "";
        }

        /// <summary>
        /// Brackets a plain column name so that names such as DESC can be selected; an expression
        /// is given back as it is.
        /// </summary>
        protected string MakeFieldNameSafe(string fieldName)
        {
            return Regex.IsMatch(fieldName, @"^\w+$") ? "[" + fieldName + "]" : fieldName;
        }

        /// <summary>
        /// The whole statement; keyMarker stands where the key value goes.
        /// </summary>
        public string BuildQuery(string keyMarker)
        {
            var select = new StringBuilder();
            var joins = new StringBuilder();
            select.Append("select " + tableName + "." + keyField + ", " + tableName + "." + detailField + ",");
            foreach (var field in Fields.Where(f => f.Source == null))
            {
                if (string.IsNullOrEmpty(field.CalculatedField))
                    select.Append(" " + tableName + "." + MakeFieldNameSafe(field.FieldName) + ",");
                else
                    select.Append(" " + field.CalculatedField + " AS " + field.FieldName + ",");
            }
            foreach (AccpacDataGridField.FieldSource source in Enum.GetValues(typeof(AccpacDataGridField.FieldSource)))
            {
                // Both methods get the fields in the same order, so numbered aliases pair up.
                var fields = Fields.Where(f => f.Source == source).ToList();
                if (fields.Count == 0)
                    continue;
                if (source == AccpacDataGridField.FieldSource.OptionalField)
                {
                    // The line's own optional fields are read through the aliases optfield1,
                    // optfield2 and so on that AddJoinStatement gives them.
                    for (int i = 0; i < fields.Count; i++)
                        select.Append(" optfield" + (i + 1) + ".VALUE as " + fields[i].FieldName + ",");
                }
                else
                {
                    select.Append(AddQueryFields(fields, source));
                }
                joins.Append(AddJoinStatement(fields, source));
            }
            var sql = new StringBuilder(select.ToString().TrimEnd(',', ' '));
            sql.Append(" from " + tableName);
            sql.Append(joins);
            sql.Append(" where " + tableName + "." + keyField + " = " + keyMarker);
            if (!string.IsNullOrEmpty(filter))
                sql.Append(" and (" + filter + ")");
            if (orderFields.Length > 0)
                sql.Append(" order by " + string.Join(", ", orderFields.Select(f => tableName + "." + f)));
            return sql.ToString();
        }

        /// <summary>
        /// Reads the rows that belong to keyValue.
        /// </summary>
        public DataTable GetData(IDbConnection connection, object keyValue)
        {
            // ODBC takes positional markers, SqlClient named ones.
            string parameterName = "@" + keyField;
            IDbDataAdapter adapter = Sage300Session.GetIDbDataAdapter(BuildQuery(connection is OdbcConnection ? "?" : parameterName), connection);
            IDbDataParameter parameter = adapter.SelectCommand.CreateParameter();
            parameter.ParameterName = parameterName;
            parameter.Value = keyValue;
            adapter.SelectCommand.Parameters.Add(parameter);
            var data = new DataSet();
            adapter.Fill(data);
            return data.Tables[0];
        }
    }
}
