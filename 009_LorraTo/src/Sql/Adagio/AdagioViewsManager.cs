/*
 * Checks and prepares an Adagio SQL Server database for the views listed here. The database's base
 * tables are compared against RequiredTables, the settings table is created when absent and can be
 * checked for a currency row, and each view is dropped and recreated from SQL scripts embedded in
 * this assembly. Every call opens its own connection from the given connection string. CreateViews
 * and CreateAdagioSettingsTable collect exceptions in an ErrorManager, while the two check methods
 * let them reach the caller.
 */
using Veltato.Sage300.Core.Messages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using System.IO;

namespace LorraTo.Sql.Adagio
{


    public class AdagioViewsManager
    {
        #region Private Fields
        /// <summary>
        /// Also listed in RequiredTables, so GetMissingAdagioTables reports it until
        /// CreateAdagioSettingsTable has run.
        /// </summary>
        public const string AdagioSettingsTable = "AdagioSettings";


        /// <summary>
        /// Maps each view key to the manifest resource name of its creation script; every key of
        /// ViewNames must appear here, because CreateViews looks scripts up by those keys.
        /// </summary>
        public static Dictionary<string, string> CreateViewSqlQueries = new Dictionary<string, string>()
        {
            {"ARDocumentDetails" , "LorraTo.Sql.Adagio.CreateARDocumentDetailsView.sql" },
            {"ARDocuments" , "LorraTo.Sql.Adagio.CreateARDocumentsView.sql"},
            {"CreditNoteDetails" ,"LorraTo.Sql.Adagio.CreateCreditNoteDetailsView.sql"},
            {"CreditNotes" , "LorraTo.Sql.Adagio.CreateCreditNotesView.sql" },
            {"Customers" , "LorraTo.Sql.Adagio.CreateCustomersView.sql" },
            {"InvoiceDetails" , "LorraTo.Sql.Adagio.CreateInvoiceDetailsView.sql"},
            {"Invoices" , "LorraTo.Sql.Adagio.CreateInvoicesView.sql"},
            {"OrderDetails" , "LorraTo.Sql.Adagio.CreateOrderDetailsView.sql"},
            {"Orders" , "LorraTo.Sql.Adagio.CreateOrdersView.sql"},
            {"SalesHistory" , "LorraTo.Sql.Adagio.CreateSalesHistoryView.sql" },
            {"TermsCode" , "LorraTo.Sql.Adagio.CreateTermsCodeView.sql"},
        };

        /// <summary>
        /// Names that must exist as base tables in the target database; this class only reads the
        /// set, and GetMissingAdagioTables works on a copy of it.
        /// </summary>
        public static HashSet<string> RequiredTables = new HashSet<string>()
        {
            AdagioSettingsTable,
            "AR93ATRM",
            "AR93ACST",
            "AR93AIND",
            "AR93ACSH",
            "AR93AINH",
            "AO93ALIN",
            "AO93AHED",
            "AR93ACSD",
            "AN92AITM",
        };

        /// <summary>
        /// Maps each view key to the database view name that is dropped and recreated; its keys
        /// decide which views CreateViews builds.
        /// </summary>
        public static Dictionary<string, string> ViewNames = new Dictionary<string, string>()
        {
            {"ARDocumentDetails" , "vARDocumentDetails" },
            {"ARDocuments" , "vARDocuments"},
            {"CreditNoteDetails" ,"vCreditNoteDetails"},
            {"CreditNotes" , "vCreditNotes" },
            {"Customers" , "vCustomers" },
            {"InvoiceDetails" , "vInvoiceDetails"},
            {"Invoices" , "vInvoices"},
            {"OrderDetails" , "vOrderDetails"},
            {"Orders" , "vOrders"},
            {"SalesHistory" , "vSalesHistory" },
            {"TermsCode" , "vTermsCode"},
        };

        #endregion


        /// <summary>
        /// Each view is handled in its own try block, so one failure adds a message naming the view
        /// plus the exception, and the loop continues with the next view.
        /// </summary>
        public static ErrorManager CreateViews(string connectionString)
        {
            var ret = new ErrorManager();
            try
            {
                var assembly = Assembly.GetExecutingAssembly();
                foreach(var view in ViewNames.Keys)
                {
                    try
                    {
                        var resourceName = CreateViewSqlQueries[view];
                        // A missing resource gives a null stream, which makes the StreamReader
                        // constructor throw and lands in the per-view catch.
                        using (Stream stream = assembly.GetManifestResourceStream(resourceName))
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            string viewName = ViewNames[view];
                            // The drop is sent as its own command, since SQL Server rejects a
                            // CREATE VIEW that shares a batch with earlier statements; for key
                            // Orders this drops [dbo].[vOrders] only if sys.views lists it.
                            string sql = string.Format("if exists(select 1 from sys.views where name = '{0}' and type = 'v') ", viewName);
                            sql += string.Format("DROP VIEW[dbo].[{0}]", viewName);

                            using (SqlConnection myConn = new SqlConnection(connectionString))
                            {
                                using (SqlCommand myCommand = new SqlCommand(sql, myConn))
                                {
                                    if (myConn.State == ConnectionState.Closed)
                                        myConn.Open();

                                    myCommand.ExecuteNonQuery();
                                }
                            }

                            // The script runs as one command, so it must be a single batch with no
                            // GO separators.
                            sql = reader.ReadToEnd();

                            using (SqlConnection myConn = new SqlConnection(connectionString))
                            {
                                using (SqlCommand myCommand = new SqlCommand(sql, myConn))
                                {
                                    if (myConn.State == ConnectionState.Closed)
                                        myConn.Open();

                                    myCommand.ExecuteNonQuery();
                                }
                            }
                        }
                    }
                    catch(Exception e)
                    {
                        ret.AddMessage($"Error creating view for {view}.");
                        ret.AddError(e);
                    }
                }
            }
            catch(Exception e)
            {
                // Only failures outside the per-view block, such as getting the executing
                // assembly, reach this catch.
                ret.AddError(e);
            }
            return ret;
        }


        /// <summary>
        /// Check for required Adagio tables in the selected databases
        /// </summary> 
        public static List<string> GetMissingAdagioTables(string connectionString, string databaseName)
        {
            // Works on a copy, so the shared RequiredTables set stays intact between calls.
            var requiredTables = new HashSet<string>(RequiredTables);
            string sql = "SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES ";
            // The catalog name is sent as a parameter rather than spliced into the SQL text.
            sql +=       "WHERE TABLE_TYPE = 'BASE TABLE' AND TABLE_CATALOG = @dbName";

            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                using (SqlCommand cmd = new SqlCommand(sql, conn))
                {
                    var param = cmd.CreateParameter();
                    param.ParameterName = "@dbName";
                    param.Value = databaseName;
                    cmd.Parameters.Add(param);
                    if (conn.State == ConnectionState.Closed)
                        conn.Open();

                    using (SqlDataReader reader = cmd.ExecuteReader())
                        while (reader.Read())
                        {
                            string tableFound = Convert.ToString(reader["TABLE_NAME"]);
                            // Names that were never required are simply ignored, and matching is
                            // case-sensitive; if only AN92AITM is absent, the result is a one-item
                            // list holding "AN92AITM".
                            requiredTables.Remove(tableFound);
                        }
                }
            }

            return requiredTables.ToList();
        }

        /// <summary>
        /// Check whether the Adagio Settings table holds a currency
        /// </summary> 
        public static bool CurrencyExists(string connectionString, string databaseName)
        {
            // A database name can only be bracket-quoted here, not parameterized, so each ] is
            // doubled: my]db becomes [my]]db], and null becomes an empty name.
            string sqlCommand = string.Format("SELECT [Currency] FROM [{0}].[dbo].[AdagioSettings]", (databaseName ?? string.Empty).Replace("]", "]]"));

            using (SqlConnection myConn = new SqlConnection(connectionString))
            {
                using (SqlCommand myCommand = new SqlCommand(sqlCommand, myConn))
                {
                    if (myConn.State == ConnectionState.Closed)
                        myConn.Open();
                    // ExecuteScalar returns null when the table has no rows, so any row at all
                    // counts as a currency being set; a missing table or database throws to the
                    // caller.
                    var exist = myCommand.ExecuteScalar();

                    if (exist != null)
                        return true;
                    else
                        return false;
                }
            }
        }

        /// <summary>
        /// Create the Adagio Settings Table if it does not already exist
        /// </summary> 
        public static ErrorManager CreateAdagioSettingsTable(string connectionString)
        {
            var errMgr = new ErrorManager();
            try
            {
                // OBJECT_ID with type U limits the check to a user table, so repeated calls do
                // nothing once the table exists.
                string sqlCommand = $"IF NOT EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].[{AdagioSettingsTable}]') AND type in (N'U'))";
                sqlCommand += "\nBEGIN\n";
                sqlCommand += $"CREATE TABLE [{AdagioSettingsTable}] ([Currency] varchar(3) NOT NULL); ";
                sqlCommand += "\nEND;\n";

                using (SqlConnection myConn = new SqlConnection(connectionString))
                {
                    using (SqlCommand myCommand = new SqlCommand(sqlCommand, myConn))
                    {
                        if (myConn.State == ConnectionState.Closed)
                            myConn.Open();
                        myCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                // Failures are reported through the returned ErrorManager rather than thrown.
                errMgr.AddError(e);
            }

            return errMgr;
        }


    }
}
