/*
 * Runs TYPE 0 view requests on the Accpac source: INPUTTYPE 0 queries with a field list, filter,
 * key, sort and page, and INPUTTYPE 1 updates of AR0024 by filter. The constructor edits the
 * copied PortalSetup.xml before Portal starts any source. It turns editing on and lists only PHONE
 * of AR0024 as updateable, so the tests can check both an allowed update and refused ones. Query
 * joins each RESULT's field texts with "|" and appends the PAGE text, which reads page, page size
 * and rows on that page.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using Connect.Tests.Service;
using LorraTo.Security;
using Xunit;

namespace Connect.Tests.SageViews
{
    /// <summary>Sage view queries and updates (TYPE 0) on the Accpac source, with AR0024 PHONE listed as updateable.</summary>
    public class SageViewTests : IDisposable
    {
        readonly Portal portal = new Portal();

        public SageViewTests()
        {
            string file = Path.Combine(portal.Folder, "PortalSetup.xml");
            var setup = new XmlDocument();
            setup.Load(file);
            XmlNode accpac = setup.SelectSingleNode("ROOT/OPTIONS[TYPE='1']");
            // The view name is written encrypted, as the settings file keeps it, while the field
            // name stays plain.
            accpac.InnerXml += $"<ALLOWEDITING>1</ALLOWEDITING><UPDATEABLEVIEWS><VIEW><NAME>{Encryptor.Encrypt("AR0024")}</NAME><FIELD>PHONE</FIELD></VIEW></UPDATEABLEVIEWS>";
            setup.Save(file);
        }

        public void Dispose()
        {
            portal.Dispose();
        }

        static string Fields(string fields)
        {
            // "IDCUST,CUSTNAME" gives two FIELD elements with names only, and "PHONE=555-0199"
            // gives NAME PHONE with VALUE 555-0199. A value can therefore hold neither "," nor
            // "=".
            return "<LIST>" + string.Concat(fields.Split(',').Select(f => f.Contains("=") ? $"<FIELD><NAME>{f.Split('=')[0]}</NAME><VALUE>{f.Split('=')[1]}</VALUE></FIELD>" : $"<FIELD><NAME>{f}</NAME></FIELD>")) + "</LIST>";
        }

        string[] Query(string view, string fields, string param, string key, string sort, string page)
        {
            XmlDocument doc = portal.Run("Accpac", $"<XML><SOURCE>Accpac</SOURCE><INPUTTYPE>0</INPUTTYPE><TYPE>0</TYPE><VIEW>{view}</VIEW>{Fields(fields)}"
                + $"<PARAM>{param}</PARAM><KEY>{key}</KEY><SORT>{sort}</SORT><PAGE>{page}</PAGE></XML>");
            return doc.SelectNodes("XML/LIST/RESULT").Cast<XmlNode>().Select(r => string.Join("|", r.ChildNodes.Cast<XmlNode>().Select(f => f.InnerText)))
                .Concat(new[] { doc.SelectSingleNode("XML/PAGE").InnerText }).ToArray();
        }

        XmlDocument Update(string fields, string param)
        {
            return portal.Run("Accpac", $"<XML><SOURCE>Accpac</SOURCE><INPUTTYPE>1</INPUTTYPE><TYPE>0</TYPE><VIEW>AR0024</VIEW>{Fields(fields)}<PARAM>{param}</PARAM><KEY>0</KEY></XML>");
        }

        [Fact]
        public void QueryFiltersOrdersAndPagesCustomersAndListsOrderLines()
        {
            // Three active customers with page size 2 give C1003 and C1002 on page 1 ("1,2,2"),
            // C1001 on page 2 ("2,2,1"), and nothing on page 3 ("3,2,0").
            Assert.Equal(new[] { "C1003|Lakeside Wholesale", "C1002|Jane Smith", "1,2,2" }, Query("AR0024", "IDCUST,CUSTNAME", "ACTIVE = 1", "1", "1", "1,2"));
            Assert.Equal(new[] { "C1001|Harbor Hardware", "2,2,1" }, Query("AR0024", "IDCUST,CUSTNAME", "ACTIVE = 1", "1", "1", "2,2"));
            Assert.Equal(new[] { "3,2,0" }, Query("AR0024", "IDCUST,CUSTNAME", "ACTIVE = 1", "1", "1", "3,2"));
            Assert.Equal(new[] { "Jane Smith|98001|03/01/2021", "1,5,1" }, Query("AR0024", "CUSTNAME,ZIP,STARTDATE", "GROUPID = \"RETAIL\" AND CITY = \"Hillview\"", "0", "0", "1,5"));
            Assert.Equal(new[] { "1,10,0" }, Query("AR0024", "IDCUST", "IDCUST = \"NONE\"", "0", "0", "1,10"));
            // OE0500 is composed with its header OE0520 (ViewCompositions.xml): only the lines of the order whose ORDUNIQ is given.
            Assert.Equal(new[] { "1|1|LAMP-100", "1|2|LAMP-200", "1,10,2" }, Query("OE0500", "ORDUNIQ=1,LINENUM,ITEM", "", "0", "0", "1,10"));
            // No lines belong to ORDUNIQ 2, so only the page text comes back.
            Assert.Equal(new[] { "1,10,0" }, Query("OE0500", "ORDUNIQ=2,LINENUM", "", "0", "0", "1,10"));
            Assert.Equal(new[] { "ORD000001|C1001", "1,10,1" }, Query("OE0520", "ORDERNO,CUSTOMER", "", "0", "0", "1,10"));
        }

        [Fact]
        public void UpdateSetsAListedCustomerField()
        {
            // An accepted update answers the text "Success". The query that follows reads the new
            // PHONE back.
            Assert.Equal("Success", Update("PHONE=555-0199", "IDCUST = \"C1002\"").SelectSingleNode("XML").InnerText);
            Assert.Equal(new[] { "C1002|555-0199", "1,5,1" }, Query("AR0024", "IDCUST,PHONE", "IDCUST = \"C1002\"", "0", "0", "1,5"));
        }

        [Fact]
        public void RefusesUnlistedFieldsEditingOffUnknownCustomersAndBadFilters()
        {
            Assert.Contains("have not been approved for updating", Assert.Throws<Exception>(() => Update("CUSTNAME=Someone", "IDCUST = \"C1002\"")).Message);
            Assert.Contains("Unable to find results with filter", Assert.Throws<Exception>(() => Update("PHONE=1", "IDCUST = \"NONE\"")).Message);
            Assert.Contains("Invalid filter: no field NOSUCH", Assert.Throws<Exception>(() => Query("AR0024", "IDCUST", "NOSUCH = 1", "0", "0", "1,5")).Message);
            // Changing AllowEditing on the started source takes effect on the next request,
            // without saving the file.
            portal.Source("Accpac").AllowEditing = false;
            Assert.Contains("Editing is not allowed", Assert.Throws<Exception>(() => Update("PHONE=1", "IDCUST = \"C1002\"")).Message);
            // PHONE still holds its first value, so none of the refused updates changed it.
            Assert.Equal(new[] { "555-0102", "1,5,1" }, Query("AR0024", "PHONE", "IDCUST = \"C1002\"", "0", "0", "1,5"));
        }
    }
}
