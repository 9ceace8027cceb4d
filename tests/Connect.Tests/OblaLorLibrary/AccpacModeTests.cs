/*
 * Signs on through N49Session and writes connect.dat, so that N49ConnectionFactory.Create() with
 * no arguments opens the Accpac-mode connection these tests share. The constructor's order
 * matters: a new data folder and SqlStandIn come first, the session must exist before
 * GetInstallDirectory names the connect.dat path, and the file must be written before Create reads
 * the login. Each test then runs query-builder statements, the XML activator or a windowed data
 * set through that connection and checks the tables directly.
 */
using System;
using System.IO;
using BrataVio;
using OblaLor;
using OblaLor.Activation;
using OblaLor.QueryBuilder;
using OblaLor.Tools;
using Xunit;

namespace Connect.Tests.OblaLorLibrary
{
    /// <summary>
    /// 003 on a Sage 300 sign-on: N49ConnectionFactory's Accpac mode (the database from the system view, the login from
    /// connect.dat), the query builder's create table and select, and N49XmlActivator's tables, on the SQL Server stand-in.
    /// </summary>
    [Collection("Windows")]
    public class AccpacModeTests
    {
        readonly N49Connection conn;

        public AccpacModeTests()
        {
            Environment.SetEnvironmentVariable("SAGE300_STUB_DATA", Path.Combine(Path.GetTempPath(), "connect-tests", Guid.NewGuid().ToString("N")));
            SqlStandIn.Start();
            System.Data.SqlClient.SqlConnection.ClearAllPools(); // a pooled login keeps the data folder it was made in
            // Builds the session that GetInstallDirectory and the argument-less Create rely on.
            N49Session.CreateNewSession("", "66A", "XY", "XY0001", "ADMIN", "ADMIN", "SAMLTD", "Sample", true);
            Encryptor encryptor = new Encryptor();
            // File.Create does not create folders, so a Veltato folder must already exist under
            // the install directory. BinaryWriter writes each string length-prefixed: the user
            // first, then the password.
            using (BinaryWriter writer = new BinaryWriter(File.Create(N49Session.GetInstallDirectory(true) + "\\Veltato\\connect.dat")))
            {
                writer.Write(encryptor.Encrypt("sa"));
                writer.Write(encryptor.Encrypt("StubPass1"));
            }
            conn = N49ConnectionFactory.Create();
        }

        [Fact]
        public void TheQueryBuilderCreatesATableAndSelectsFromIt()
        {
            // The server and database come from the sign-on rather than from connect.dat, which
            // holds only the login.
            Assert.Equal("localhost,14330", conn.Server);
            Assert.Equal("SAMLTD", conn.Location);
            Query create = new Query(false) { TableName = "N49T" };
            // The expected text below shows the fourth argument is the CHAR length (10) and the
            // last is nullability: false gives NOT NULL, true gives NULL.
            create.AddDataParam(new DataParam("ID", null, TypeCode.Char, 10, 0, false));
            create.AddDataParam(new DataParam("QTY", null, TypeCode.Int32, 0, 0, true));
            Assert.Equal("CREATE TABLE N49T([ID]  [CHAR] (10) NOT NULL , [QTY]  [INT]  NULL )", create.CreateTable().ToString());
            conn.ExecuteQuery(create);
            conn.ExecuteQuery(new Query("INSERT INTO N49T VALUES ('A1', 3)"));

            Query select = new Query(false) { TableName = "N49T" };
            select.AddDataParam(new DataParam("QTY"));
            select.AddWhereCondition(new WhereCondition(new DataParam("ID", "A1", TypeCode.String), WhereCondition.WhereOperator.EQUAL));
            // Column names are double-quoted and string values single-quoted.
            Assert.Equal("SELECT \"QTY\" FROM N49T WHERE \"ID\" = 'A1'", select.SimpleSelect().ToString());
            IReader reader = conn.OpenQueryReadOnly(select);
            Assert.True(reader.Read());
            Assert.Equal(3, Convert.ToInt32(reader["QTY"]));
            reader.Close();
        }

        [Fact]
        public void TheXmlActivatorMakesTheSchemasTablesWithTheirKeys()
        {
            string schema = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(schema, "<?xml version=\"1.0\"?>\n<SCHEMA>" +
                "<TABLE TABLENAME=\"N49NOTES\"><FIELD name=\"NOTEID\" type=\"INT\" key=\"true\"/><FIELD name=\"TEXT\" type=\"VARCHAR\" length=\"60\"/></TABLE>" +
                "<TABLE TABLENAME=\"N49OLD\" version=\"2\"><FIELD name=\"X\" type=\"INT\"/></TABLE></SCHEMA>");
            // The schema file is built from the tables and FIELD attributes below.
            new N49XmlActivator(new SQLActivator()).CreateSchema(schema);

            Assert.True(conn.TableExists("N49NOTES"));
            Assert.False(conn.TableExists("N49OLD")); // a versioned table is made only when asked for by version
            conn.ExecuteQuery(new Query("INSERT INTO N49NOTES VALUES (1, 'first')"));
            // NOTEID was marked key="true", so a second row with NOTEID 1 is rejected.
            Assert.ThrowsAny<Exception>(() => conn.ExecuteQuery(new Query("INSERT INTO N49NOTES VALUES (1, 'again')")));
        }

        [Fact]
        public void TheWindowedDataSetRemovesAndDeletesTheGivenRow()
        {
            // Its loads complete on the thread that started them, as on a form's thread.
            System.Threading.SynchronizationContext.SetSynchronizationContext(new System.Windows.Forms.WindowsFormsSynchronizationContext());
            // Created with null connection info, in the same session as the class's connection.
            N49Connection windowed = N49ConnectionFactory.Create(N49ConnectionType.AccpacWindowedConnection, null);
            DorleBex.N49WindowedDataSet page = (DorleBex.N49WindowedDataSet)windowed.OpenQuery(new Query("SELECT IDCUST, CUSTNAME FROM ARCUS ORDER BY IDCUST") { TableName = "ARCUS" });
            page.MoveFirst();
            IDataRow first = page.CurrentRow;
            page.MoveNext();
            // Removes the first row while positioned on the second. The current row stays C1002,
            // and after MoveFirst C1002 is first.
            Assert.True(page.RemoveRow(first));
            Assert.Equal("C1002", page["IDCUST"].ToString().Trim());
            page.MoveFirst();
            Assert.Equal("C1002", page["IDCUST"].ToString().Trim());
            // Saving deletes it from the table.
            Assert.True(page.Update());
            // Checked through the class's own connection, separately from the windowed one, which
            // is closed last.
            IReader reader = conn.OpenQueryReadOnly(new Query("SELECT CUSTNAME FROM ARCUS WHERE IDCUST = 'C1001'"));
            Assert.False(reader.Read());
            reader.Close();
            windowed.Close();
        }
    }
}
