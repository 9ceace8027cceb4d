/*
 * Opens connections from N49ConnectionFactory and N49ODBCConnection on the server SqlStandIn
 * starts, then writes rows with Query objects and reads them back. The constructor gives each test
 * a new SAGE300_STUB_DATA folder name before starting SqlStandIn. On a wrong password the
 * factory's MSSQL path shows message boxes, so the last test answers them with a Windows Forms
 * timer and then checks that no connection is returned.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using BrataVio;
using OblaLor;
using OblaLor.ODBC;
using OblaLor.QueryBuilder;
using Xunit;

namespace Connect.Tests.OblaLor
{
    /// <summary>003's connections on the SQL Server stand-in: BrataVio's MSSQL connection and OblaLor's ODBC one.</summary>
    [Collection("Windows")]
    public class ConnectionTests
    {
        public ConnectionTests()
        {
            // A GUID folder name per test instance, so each test gets its own folder.
            Environment.SetEnvironmentVariable("SAGE300_STUB_DATA", Path.Combine(Path.GetTempPath(), "connect-tests", Guid.NewGuid().ToString("N")));
            SqlStandIn.Start();
        }

        static ManualConnectionInfo Info(string password)
        {
            // Location names the database SAMLTD, and Server is written host,port, with a comma as
            // SqlClient expects.
            return new ManualConnectionInfo { Location = "SAMLTD", Server = "127.0.0.1,14330", DBType = DatabaseType.MSSQL, UserID = "sa", Password = password };
        }

        static string NameOf(N49Connection conn, string select)
        {
            IReader reader = conn.OpenQueryReadOnly(new Query(select));
            // Returns null when no row matches. Trim makes the comparison ignore trailing spaces
            // in the value read.
            string name = reader.Read() ? reader["CUSTNAME"].ToString().Trim() : null;
            // Closed before returning, ahead of the next command the caller sends on the same
            // connection.
            reader.Close();
            return name;
        }

        [Fact]
        public void ManualMSSQLConnectionSelectsInsertsAndUpdates()
        {
            N49Connection conn = N49ConnectionFactory.Create(N49ConnectionType.MSSQL, Info("StubPass1"));
            Assert.Equal("Harbor Hardware", NameOf(conn, "SELECT CUSTNAME FROM ARCUS WHERE IDCUST = 'C1001'"));

            // Query(false) with TableName set builds its statement from the DataParams added;
            // Insert() turns them into the INSERT.
            Query insert = new Query(false) { TableName = "ARCUS" };
            insert.AddDataParam(new DataParam("IDCUST", "T100", TypeCode.String));
            insert.AddDataParam(new DataParam("CUSTNAME", "Oneil Tools", TypeCode.String));
            conn.ExecuteQuery(insert.Insert());
            Assert.Equal("Oneil Tools", NameOf(conn, "SELECT CUSTNAME FROM ARCUS WHERE IDCUST = 'T100'"));

            Query update = new Query(false) { TableName = "ARCUS" };
            update.AddDataParam(new DataParam("CUSTNAME", "Neil Tools", TypeCode.String));
            // The EQUAL WhereCondition limits the update to the row with IDCUST T100.
            update.AddWhereCondition(new WhereCondition(new DataParam("IDCUST", "T100", TypeCode.String), WhereCondition.WhereOperator.EQUAL));
            conn.ExecuteQuery(update.Update());
            Assert.Equal("Neil Tools", NameOf(conn, "SELECT CUSTNAME FROM ARCUS WHERE IDCUST = 'T100'"));
            conn.Close();
        }

        [Fact]
        public void OdbcConnectionThroughTheDsnSelectsInsertsAndUpdates()
        {
            N49ODBCConnection conn = new N49ODBCConnection("Dsn=SAMLTD;Uid=sa;Pwd=StubPass1;");
            Query insert = new Query(false) { TableName = "ARCUS" };
            insert.AddDataParam(new DataParam("IDCUST", "T200", TypeCode.String));
            insert.AddDataParam(new DataParam("CUSTNAME", "Odbc Outlet", TypeCode.String));
            conn.ExecuteQuery(insert.Insert());

            Query update = new Query(false) { TableName = "ARCUS" };
            // A Decimal parameter; it is read back below as 750m.
            update.AddDataParam(new DataParam("CREDITLIM", 750, TypeCode.Decimal));
            update.AddWhereCondition(new WhereCondition(new DataParam("IDCUST", "T200", TypeCode.String), WhereCondition.WhereOperator.EQUAL));
            conn.ExecuteQuery(update.Update());

            IReader reader = conn.OpenQueryReadOnly(new Query("SELECT CUSTNAME, CREDITLIM FROM ARCUS WHERE IDCUST = 'T200'"));
            Assert.True(reader.Read());
            Assert.Equal("Odbc Outlet", reader["CUSTNAME"].ToString().Trim());
            Assert.Equal(750m, Convert.ToDecimal(reader["CREDITLIM"]));

            // A copy of a data set, once disposed, leaves the original able to save.
            IDataSet data = conn.OpenQuery("ARCUS", new Query("SELECT IDCUST, CUSTNAME FROM ARCUS WHERE IDCUST = 'T200'"));
            ((IDataSet)data.Clone()).Dispose();
            // The data set still moves, edits and saves after its clone is disposed; Update
            // returns true and the new name is read back.
            data.MoveFirst();
            data["CUSTNAME"] = "Odbc Depot";
            Assert.True(data.Update());
            reader = conn.OpenQueryReadOnly(new Query("SELECT CUSTNAME FROM ARCUS WHERE IDCUST = 'T200'"));
            Assert.True(reader.Read());
            Assert.Equal("Odbc Depot", reader["CUSTNAME"].ToString().Trim());
            conn.Close();
        }

        [Fact]
        public void AWrongPasswordAsksToRetryThenReportsLoginFailed()
        {
            // Answers each message box the code shows as a user who declines to retry.
            List<string> shown = new List<string>();
            // A Windows Forms Timer, since System.Threading is not imported. Its Tick runs on the
            // message loop of a modal message box, so it fires while Create is blocked showing
            // one.
            Timer answer = new Timer { Interval = 200 };
            answer.Tick += (s, e) =>
            {
                // Answers only the first open form on each tick, recording its caption.
                foreach (Form form in Application.OpenForms)
                {
                    shown.Add(form.Text);
                    // Setting DialogResult on a modal form closes it, and No declines the retry.
                    form.DialogResult = DialogResult.No;
                    break;
                }
            };
            answer.Start();
            // Blocks while the message boxes are open; the timer is stopped once it returns.
            N49Connection conn = N49ConnectionFactory.Create(N49ConnectionType.MSSQL, Info("wrong"));
            answer.Stop();

            // After the retry is declined, the factory returns null rather than a connection.
            Assert.Null(conn);
            Assert.Equal(new[] { "Error.", "" }, shown); // the retry question, then "Login failed."
            // A database type with no connection class gives no connection either.
            Assert.Null(N49ConnectionFactory.Create(N49ConnectionType.ManualConnection, new ManualConnectionInfo { Location = "SAMLTD", DBType = DatabaseType.ORACLE }));
        }
    }
}
