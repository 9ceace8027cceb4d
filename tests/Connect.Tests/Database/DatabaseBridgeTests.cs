/*
 * Drives the service's Portal with request XML built by Request and checks either the returned
 * XmlDocument or the exception message, for each source named in the InlineData. xUnit builds a
 * new instance for each test, so every test starts with its own Portal, which Dispose releases.
 * Requests that change rows must follow Allow: EditingInsertingAndViewsAreEnforced shows that the
 * ODBC and Accpac sources refuse them otherwise. Each write is then checked through Rows, which
 * sends a query over the same source, so the data is read back by the path that wrote it.
 */
using System;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.Xml;
using Connect.Tests.Service;
using LorraTo.Security;
using LorraTo.Settings;
using Xunit;

namespace Connect.Tests.Database
{
    /// <summary>
    /// TYPE 1 (query, update), 3 (insert) and 5 (delete) through PortalBridgeFactory as the service joins them: the MSSQL
    /// and Accpac sources on the SQL Server stand-in, the ODBC source through the DSN SAMLTD on the same stand-in.
    /// </summary>
    public class DatabaseBridgeTests : IDisposable
    {
        /// <summary>
        /// One per test instance, so the settings Allow changes last only for the current test.
        /// </summary>
        readonly Portal portal = new Portal();

        public DatabaseBridgeTests()
        {
            // Runs before any request of the test, since each test gets a fresh instance and
            // constructor.
            SqlStandIn.Start();
            SqlConnection.ClearAllPools(); // a pooled connection keeps the database file of the test before
        }

        public void Dispose()
        {
            // Releases the Portal after each test; the next test builds a new one.
            portal.Dispose();
        }

        /// <summary>A request on the view; each of fields is NAME or NAME=VALUE.</summary>
        static string Request(string source, int inputType, int type, string view, string fields, string param, string extra = "")
        {
            // Example: "CUSTNAME='Jane Doe'" splits on '=' into CUSTNAME and 'Jane Doe', giving
            // <FIELD><NAME>CUSTNAME</NAME><VALUE>'Jane Doe'</VALUE></FIELD>, while "IDCUST" alone
            // gives a FIELD with no VALUE. Because of the split on ',', a value cannot hold a
            // comma, and only the text up to a second '=' is kept. Names and values are
            // concatenated without XML escaping.
            string list = string.Concat(fields.Split(',').Select(f => f.Split('=')).Select(f => "<FIELD><NAME>" + f[0] + "</NAME>" + (f.Length > 1 ? "<VALUE>" + f[1] + "</VALUE>" : "") + "</FIELD>"));
            // extra goes in after PARAM, so KEY, PAGE, SORT, GROUPBY or OUTPUT become siblings of
            // the other elements.
            return $"<XML><SOURCE>{source}</SOURCE><INPUTTYPE>{inputType}</INPUTTYPE><TYPE>{type}</TYPE><VIEW>{view}</VIEW><LIST>{list}</LIST><PARAM>{param}</PARAM>{extra}</XML>";
        }

        static string[] Values(XmlDocument doc, string path)
        {
            // Returns the InnerText of each match in document order; the array is empty when
            // nothing matches.
            return doc.SelectNodes(path).Cast<XmlNode>().Select(n => n.InnerText).ToArray();
        }

        /// <summary>Customer numbers, or the field asked, of the ARCUS rows matching param, read back through the source.</summary>
        string[] Rows(string source, string param, string field = "IDCUST")
        {
            // When field is not IDCUST, the request lists IDCUST and that field but returns only
            // the field's values. For example, Rows("MSSQL", "IDCUST = 'C1002'", "CUSTNAME") asks
            // for "IDCUST,CUSTNAME" and returns the CUSTNAME texts. Page 1 of size 10 with SORT 0
            // gives the rows in ascending IDCUST order, as the insert test's expected list shows.
            return Values(portal.Run(source, Request(source, 0, 1, "ARCUS", field == "IDCUST" ? field : "IDCUST," + field, param, "<KEY>IDCUST</KEY><PAGE>1,10</PAGE><SORT>0</SORT>")), "XML/LIST/RESULT/" + field);
        }

        /// <summary>Lets the source edit ARCUS.CUSTNAME and insert into ARCUS, the view names stored as the settings file stores them.</summary>
        void Allow(string source)
        {
            // The tests after Allow depend on edits to this settings object taking effect for
            // later Run calls on the same portal.
            WebConnectSettings settings = portal.Source(source);
            // A chained assignment that sets both flags to true.
            settings.AllowEditing = settings.AllowInserting = true;
            // Only CUSTNAME is listed, so an update of EMAIL on ARCUS is still refused after Allow
            // (see the checks on EMAIL below).
            var view = new UpdateableView { ViewID = Encryptor.Encrypt("ARCUS") };
            view.Fields.Add(new ViewField("CUSTNAME"));
            settings.UpdateableViews.Add(view);
            // No field list is given, and the insert test's IDCUST, CUSTNAME, EMAIL and ACTIVE
            // values all go through.
            settings.InsertableViews.Add(new InsertableView { ViewID = Encryptor.Encrypt("ARCUS") });
        }

        [Theory]
        [InlineData("MSSQL")]
        [InlineData("ODBC")]
        public void QueryAnswersThePageInKeyOrderAndGroups(string source)
        {
            // MSSQL is also asked for the unknown field NOSUCH, yet it is expected to return only
            // IDCUST and CUSTNAME, so that source drops the unknown field.
            string fields = source == "ODBC" ? "IDCUST,CUSTNAME" : "IDCUST,CUSTNAME,NOSUCH";
            // Trace: the three active customers C1001, C1002 and C1003 sorted with SORT 1 give
            // C1003, C1002 on page 1 of size 2, and C1001 alone on page 2. That is the single row
            // expected below, so SORT 1 orders descending.
            XmlDocument doc = portal.Run(source, Request(source, 0, 1, "ARCUS", fields, "ACTIVE = 1", "<KEY>IDCUST</KEY><PAGE>2,2</PAGE><SORT>1</SORT>"));

            Assert.Equal("2,2,1", doc.SelectSingleNode("XML/PAGE").InnerText);
            Assert.Equal(new[] { "C1001", "Harbor Hardware" }, Values(doc, "XML/LIST/RESULT/*"));
            // GROUPBY returns each GROUPID of the active rows once, in ascending order with SORT
            // 0.
            Assert.Equal(new[] { "RETAIL", "WHOLE" }, Values(portal.Run(source, Request(source, 0, 1, "ARCUS", "GROUPID", "ACTIVE = 1",
                "<KEY>GROUPID</KEY><PAGE>1,10</PAGE><SORT>0</SORT><GROUPBY>GROUPID</GROUPBY>")), "XML/LIST/RESULT/GROUPID"));
        }

        [Theory]
        [InlineData("MSSQL")]
        [InlineData("ODBC")]
        public void QueryWithoutParamOrUnsafeIsRefused(string source)
        {
            // Builds a deferred call for a given PARAM, so that Assert.Throws runs the request
            // itself.
            Func<string, Action> run = param => () => portal.Run(source, Request(source, 0, 1, "ARCUS", "IDCUST", param, "<KEY>IDCUST</KEY><PAGE>1,10</PAGE>"));

            // With an empty PARAM, MSSQL refuses the request with its own message, while ODBC
            // reaches the database, which raises a DbException.
            if (source == "MSSQL")
                Assert.Equal("No where parameters were given for this SQL call.", Assert.Throws<Exception>(run("")).Message);
            else
                Assert.ThrowsAny<DbException>(run(""));
            // A trailing comment marker here, and a second statement after ';' on the next line,
            // are both refused by both sources with the same message prefix.
            Assert.StartsWith("Potentially unsafe SQL query detected.", Assert.Throws<Exception>(run("1 = 1 --")).Message);
            Assert.StartsWith("Potentially unsafe SQL query detected.", Assert.Throws<Exception>(run("IDCUST = 'C1001'; DROP TABLE ARCUS")).Message);
        }

        [Theory]
        [InlineData("MSSQL")]
        [InlineData("ODBC")]
        [InlineData("Accpac")]
        public void UpdateChangesTheMatchingRows(string source)
        {
            Allow(source);
            // INPUTTYPE 1 with TYPE 1 is an update. Only MSSQL gets OUTPUT and returns the listed
            // columns of the changed row; the other sources answer with a single text, "1" for
            // ODBC and "Success" for Accpac.
            XmlDocument doc = portal.Run(source, Request(source, 1, 1, "ARCUS", "CUSTNAME='Jane Doe'", "IDCUST = 'C1002'", source == "MSSQL" ? "<OUTPUT>IDCUST,CUSTNAME</OUTPUT>" : ""));

            if (source == "MSSQL")
                Assert.Equal(new[] { "C1002", "Jane Doe" }, Values(doc, "XML/LIST/RESULT/*"));
            else
                Assert.Equal(source == "ODBC" ? "1" : "Success", doc.DocumentElement.InnerText);
            Assert.Equal(new[] { "Jane Doe" }, Rows(source, "IDCUST = 'C1002'", "CUSTNAME"));
            // The value 'O'Neil Co' carries an unescaped quote, and it reads back as O'Neil Co, so
            // the sources cope with the embedded quote themselves.
            portal.Run(source, Request(source, 1, 1, "ARCUS", "CUSTNAME='O'Neil Co'", "IDCUST = 'C1002'"));
            Assert.Equal(new[] { "O'Neil Co" }, Rows(source, "IDCUST = 'C1002'", "CUSTNAME"));
        }

        [Theory]
        [InlineData("MSSQL")]
        [InlineData("ODBC")]
        public void InsertAddsTheRowAndReadsTheKeyBack(string source)
        {
            Allow(source);
            // TYPE 3 inserts the row, and KEY names the fields of the new row that come back under
            // XML/RESULT.
            XmlDocument doc = portal.Run(source, Request(source, 1, 3, "ARCUS", "IDCUST='C2000',CUSTNAME='O'Neil Co',ACTIVE=1", "", "<KEY>IDCUST,CUSTNAME</KEY>"));

            Assert.Equal(new[] { "C2000", "O'Neil Co" }, Values(doc, "XML/RESULT/*"));
            // C2001 is inserted with EMAIL=NULL and ACTIVE=0, so it is left out of the active list
            // that follows, while C2000 with ACTIVE=1 is included.
            Assert.Equal(new[] { "C2001" }, Values(portal.Run(source, Request(source, 1, 3, "ARCUS", "IDCUST='C2001',EMAIL=NULL,ACTIVE=0", "", "<KEY>IDCUST</KEY>")), "XML/RESULT/*"));
            Assert.Equal(new[] { "C1001", "C1002", "C1003", "C2000" }, Rows(source, "ACTIVE = 1"));
        }

        [Theory]
        [InlineData("MSSQL")]
        [InlineData("ODBC")]
        public void DeleteRemovesTheMatchingRows(string source)
        {
            Allow(source);
            // A delete needs no LIST, only the PARAM filter. Since only C1003 stays active
            // afterwards, the RETAIL group held C1001 and C1002.
            XmlDocument doc = portal.Run(source, $"<XML><SOURCE>{source}</SOURCE><INPUTTYPE>1</INPUTTYPE><TYPE>5</TYPE><VIEW>ARCUS</VIEW><PARAM>GROUPID = 'RETAIL'</PARAM></XML>");

            Assert.Equal("Success", doc.DocumentElement.InnerText);
            Assert.Equal(new[] { "C1003" }, Rows(source, "ACTIVE = 1"));
        }

        [Fact]
        public void EditingInsertingAndViewsAreEnforced()
        {
            // Each refused request targets IDCUST = 'C1001'; the last line reads that row back to
            // show it is unchanged.
            Func<string, int, string, string, Action> run = (source, type, view, fields) => () => portal.Run(source, Request(source, 1, type, view, fields, "IDCUST = 'C1001'"));
            // Before Allow, both updates (TYPE 1) and deletes (TYPE 5) are refused with the
            // editing message, so the delete is governed by the editing flag.
            foreach (string source in new[] { "ODBC", "Accpac" })
            {
                Assert.Equal("Editing is not allowed in this Altezo Connect set up.", Assert.Throws<Exception>(run(source, 1, "ARCUS", "CUSTNAME='X'")).Message);
                Assert.Equal("Editing is not allowed in this Altezo Connect set up.", Assert.Throws<Exception>(run(source, 5, "ARCUS", "CUSTNAME='X'")).Message);
            }
            // Inserting has its own flag and its own message.
            Assert.Equal("Inserting is not allowed in this Altezo Connect set up.", Assert.Throws<Exception>(run("ODBC", 3, "ARCUS", "IDCUST='C2000'")).Message);

            Allow("ODBC");
            Allow("Accpac");
            // After Allow, EMAIL is still not in the updateable field list. ODBC names it in
            // parentheses at the end of its message, while Accpac answers with a different
            // message.
            Assert.EndsWith("(EMAIL)", Assert.Throws<Exception>(run("ODBC", 1, "ARCUS", "EMAIL='x@y.example'")).Message);
            Assert.StartsWith("Update command contains a view and/or fields", Assert.Throws<Exception>(run("Accpac", 1, "ARCUS", "EMAIL='x@y.example'")).Message);
            // ARCGROUP is in neither the updateable nor the insertable list, so both the insert
            // and the deletes are refused.
            Assert.StartsWith("Insert command contains a view", Assert.Throws<Exception>(run("ODBC", 3, "ARCGROUP", "GROUPID='NEW'")).Message);
            Assert.StartsWith("Delete command contains a view", Assert.Throws<Exception>(run("ODBC", 5, "ARCGROUP", "GROUPID='NEW'")).Message);
            Assert.StartsWith("Delete command contains a view", Assert.Throws<Exception>(run("Accpac", 5, "ARCGROUP", "GROUPID='NEW'")).Message);
            // Read through MSSQL, which none of the refused requests used, to show C1001's EMAIL
            // kept its value.
            Assert.Equal(new[] { "ap@harbor.example" }, Rows("MSSQL", "IDCUST = 'C1001'", "EMAIL"));
        }
    }
}
