using System.Data.SqlClient;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using Altezo_Connect_V2;
using LorraTo.Authentication;
using LorraTo.Security;
using LorraTo.Settings;
using LorraTo.Settings.Adagio;
using LorraTo.Settings.ODBC;
using Xunit;
using static Connect.Tests.SetupTool.SetupToolUi;

namespace Connect.Tests.SetupTool
{
    /// <summary>The setup tool's jobs G1-G6, driven through its windows' controls and handlers.</summary>
    [Collection("Windows")]
    public class SetupToolTests
    {
        static readonly string[] Database = { "serverTextBox", Server, "databaseNameTextBox", "SAMLTD", "usernameTextBox", "sa", "passwordTextBox", "StubPass1" };

        /// <summary>
        /// Puts the given pairs before the database pairs; With("connectionNameTextBox", "Sql")
        /// yields ten strings, which fill five boxes.
        /// </summary>
        static string[] With(params string[] boxes) => boxes.Concat(Database).ToArray();

        /// <summary>
        /// Fills a new connection form of the given type and clicks Done; DialogResult OK shows the
        /// entries were accepted, while a rejected entry leaves None, as
        /// NewConnectionsNeedANameOfTheirOwn shows.
        /// </summary>
        static void Add(SupportedConnectionType type, params string[] boxes)
        {
            using (var form = NewConnection(type, boxes))
            {
                Click(form, "doneButton");
                Assert.Equal(DialogResult.OK, form.DialogResult);
            }
        }

        [Fact]
        public void G1_ConnectionsAreAddedEditedAndDeletedWhereTheServiceReadsThem()
        {
            using (var ui = new SetupToolUi())
            {
                Add(SupportedConnectionType.Sage, With("connectionNameTextBox", "Shop", "sageUserIDTextBox", "ADMIN", "sagePasswordTextBox", "ADMIN", "companyIDTextBox", "SAMLTD"));
                // The ODBC connection takes a DSN instead of the database boxes.
                Add(SupportedConnectionType.ODBC, "connectionNameTextBox", "Books", "odbcDsnTextBox", "SAMLTD");
                Add(SupportedConnectionType.MSSQL, With("connectionNameTextBox", "Sql"));
                Add(SupportedConnectionType.Adagio, With("connectionNameTextBox", "Ada", "exportFileDirectoryTextBox", ui.Folder, "exportFileNameTextBox", "cash.csv"));
                // Opens the saved "Sql" connection for editing; the website box ends up saved as
                // its encrypted AcceptedIP.
                using (var edit = new ConnectionForm(Saved("Sql")))
                {
                    edit.Show();
                    Fill(edit, "websiteTextBox", "127.0.0.1");
                    Click(edit, "doneButton");
                }
                using (var main = new MainForm())
                {
                    main.Show();
                    var list = Find<ListBox>(main, "connectionsListBox");
                    // The first four names already stand in the copied PortalSetup.xml, and the
                    // added ones follow in the order they were added, so index 5 is "Books".
                    Assert.Equal(new[] { "Accpac", "ODBC", "Adagio", "MSSQL", "Shop", "Books", "Sql", "Ada" }, list.Items.Cast<object>().Select(i => i.ToString()));
                    list.SelectedIndex = 5;
                    // SetupToolUi answers a prompt starting with "Are you sure" with Yes, so a
                    // delete confirmation goes through.
                    Click(main, "deleteButton");
                }

                // Saved reads the settings file again on each call, so these checks see what the
                // forms wrote.
                Assert.Null(Saved("Books"));
                Assert.Equal("SAMLTD", Saved("Shop").DatabaseSettings.DatabaseName);
                Assert.Equal("127.0.0.1", Encryptor.Decrypt(Saved("Sql").AcceptedIP));
                Assert.Equal("cash.csv", Encryptor.Decrypt(((AdagioSettings)Saved("Ada")).ExportFileName));
            }
        }

        [Fact]
        public void NewConnectionsNeedANameOfTheirOwn()
        {
            using (var ui = new SetupToolUi())
            using (var form = NewConnection(SupportedConnectionType.MSSQL, Database))
            {
                // The first Done has no name; the second uses "MSSQL", a name the copied settings
                // already hold, and each is refused with a message.
                Click(form, "doneButton");
                Fill(form, "connectionNameTextBox", "MSSQL");
                Click(form, "doneButton");

                Assert.Equal(new[] { "Please enter a connection name", "Connection name already exists, please use a different one." }, ui.Messages);
                // None shows that neither attempt accepted the form.
                Assert.Equal(DialogResult.None, form.DialogResult);
            }
        }

        [Fact]
        public void G2_ServerSettingsAreSavedAsTheServiceReadsThem()
        {
            using (new SetupToolUi())
            using (var main = new MainForm())
            {
                main.Show();
                Fill(main, "keyTextBox", "Key12345");
                Find<NumericUpDown>(main, "portNumericUpDown").Value = 8231;
                Find<CheckBox>(main, "loggingCheckBox").Checked = false;
                Find<NumericUpDown>(main, "daysToKeepLogNumericUpDown").Value = 30;
                Click(main, "saveServerButton");

                // GetRealKey returns the key as bytes; decoding them as ASCII gives back the typed
                // text.
                Assert.Equal("Key12345", System.Text.Encoding.ASCII.GetString(WebConnectSettings.GetRealKey()));
                Assert.Equal(8231, WebConnectSettings.GetConnectPort());
                Assert.False(WebConnectSettings.IsLogging());
                Assert.Equal(30, WebConnectSettings.GetDaysToKeepLog());
            }
        }

        [Fact]
        public void G3_TestConnectionTriesEachSourceOnTheStandIns()
        {
            using (var ui = new SetupToolUi())
            {
                // Starts with the wrong sign-on password. Each Test Connection click on this form
                // reports the sign-in result and the SQL result in one message. The failing click
                // also raises an "Invalid sign-on information" box before that message.
                using (var form = NewConnection(SupportedConnectionType.Sage, With("sageUserIDTextBox", "ADMIN", "sagePasswordTextBox", "WRONG", "companyIDTextBox", "SAMLTD")))
                {
                    Click(form, "testConnectionButton");
                    Fill(form, "sagePasswordTextBox", "ADMIN");
                    Click(form, "testConnectionButton");
                }
                using (var form = NewConnection(SupportedConnectionType.ODBC, "odbcDsnTextBox", "SAMLTD"))
                {
                    Find<DataGridView>(form, "parametersDataGridView").Rows.Add("Uid", "sa");
                    Find<DataGridView>(form, "parametersDataGridView").Rows.Add("Pwd", "StubPass1");
                    Click(form, "testConnectionButton");
                }
                using (var form = NewConnection(SupportedConnectionType.Adagio, With("exportFileDirectoryTextBox", ui.Folder, "exportFileNameTextBox", "cash.csv")))
                    Click(form, "testConnectionButton");

                Assert.StartsWith("Invalid sign-on information", ui.Messages[0]);
                // Replace drops carriage returns so the text compares equal whichever line ending
                // the tool uses.
                Assert.Equal("Unable to sign in to Sage.\nSuccessfully connected to Sql.\n", ui.Messages[1].Replace("\r", ""));
                Assert.Equal("Successfully signed in to Sage.\nSuccessfully connected to Sql.\n", ui.Messages[2].Replace("\r", ""));
                Assert.Equal(new[] { "Successfully connected with ODBC credentials.", "SQL connection is valid." }, ui.Messages.Skip(3));
                // Testing the Adagio connection leaves the export file in the named folder.
                Assert.True(File.Exists(Path.Combine(ui.Folder, "cash.csv")));
            }
        }

        [Fact]
        public void G4_EditableFieldsAndInsertableViewsAreSaved()
        {
            using (new SetupToolUi())
            using (var form = NewConnection(SupportedConnectionType.ODBC, "connectionNameTextBox", "Books", "odbcDsnTextBox", "SAMLTD"))
            {
                var fields = Find<UserControl>(form, "editingFieldsControl1");
                Find<CheckBox>(fields, "allowFieldEditingCheckBox").Checked = true;
                Click(fields, "newEditViewButton");
                Fill(fields, "editViewTextBox", "ARCUS");
                // Setting Text raises no Leave event, so the private handler that takes the typed
                // name as a new view is invoked by reflection with a null sender and null
                // arguments.
                fields.GetType().GetMethod("editViewTextBox_Leave", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(fields, new object[] { null, null });
                // Mono's DataGridView keeps adding rows when its bound list gains one, so the field goes into the view's
                // list (which the grid edits) and the view is picked again.
                var views = Find<ComboBox>(fields, "editViewComboBox");
                ((UpdateableView)views.SelectedItem).Fields.Add(new ViewField("NAMECUST"));
                views.SelectedIndex = -1;
                views.SelectedIndex = 0;
                var inserts = Find<UserControl>(form, "insertViewsControl1");
                Find<CheckBox>(inserts, "allowInsertingCheckBox").Checked = true;
                // The insertable view is a row in the grid; it is saved with its ViewID encrypted.
                Find<DataGridView>(inserts, "insertableViewsGridView").Rows.Add("ARCUSO");
                Click(form, "doneButton");

                var saved = (ODBCSettings)Saved("Books");
                Assert.True(saved.AllowEditing && saved.AllowInserting);
                Assert.Equal("ARCUS", saved.UpdateableViews.Single().ToString());
                Assert.Equal("NAMECUST", saved.UpdateableViews.Single().Fields.Single().FieldName);
                Assert.Equal("ARCUSO", Encryptor.Decrypt(saved.InsertableViews.Single().ViewID));
            }
        }

        static void Sql(string text)
        {
            using (var connection = new SqlConnection($"Data Source={Server};Initial Catalog=SAMLTD;User ID=sa;Password=StubPass1"))
            using (var command = new SqlCommand(text, connection))
            {
                connection.Open();
                command.ExecuteNonQuery();
            }
        }

        [Fact]
        public void G5_CreateViewsMakesTheAdagioViewsOnceTheTablesStand()
        {
            using (var ui = new SetupToolUi())
            using (var form = NewConnection(SupportedConnectionType.Adagio, With("connectionNameTextBox", "Ada")))
            {
                // Before the tables exist, Create Views reports the missing ones, beginning with
                // AR93ATRM.
                Click(form, "CreateViewsButtons");
                Assert.StartsWith("The following tables are missing: AR93ATRM", ui.Messages.Last());

                // Creates nine tables, each with only ID and NAME columns, which is enough for the
                // second click to make the views.
                foreach (string table in new[] { "AR93ATRM", "AR93ACST", "AR93AIND", "AR93ACSH", "AR93AINH", "AO93ALIN", "AO93AHED", "AR93ACSD", "AN92AITM" })
                    Sql($"CREATE TABLE {table} (ID INT, NAME VARCHAR(60))");
                Sql("INSERT INTO AR93ACST (ID, NAME) VALUES (1, 'Bargain Mart')");
                Click(form, "CreateViewsButtons");

                // Create Views saves first; the second time the name stands already, and the views are still made.
                Assert.Equal(new[] { "Connection name already exists, please use a different one.", "Default currency is not set.", "Views created successfully!" }, ui.Messages.Skip(1));
                using (var connection = new SqlConnection($"Data Source={Server};Initial Catalog=SAMLTD;User ID=sa;Password=StubPass1"))
                using (var command = new SqlCommand("SELECT NAME FROM vCustomers", connection))
                {
                    connection.Open();
                    // The only row inserted is in AR93ACST, so reading it back through vCustomers
                    // shows the view draws on that table.
                    Assert.Equal("Bargain Mart", command.ExecuteScalar());
                }
            }
        }

        /// <summary>
        /// Writes the smallest .xlsx package the test needs: content types, package relationships,
        /// a workbook with one sheet named "Users", the workbook's relationship and the sheet
        /// itself. Each row array becomes a row element and each string an inline-string cell, in
        /// order, with no cell references. Cell text goes into the XML as is, so values must hold
        /// no XML special characters.
        /// </summary>
        static void WriteSheet(string path, params string[][] rows)
        {
            using (var zip = new ZipArchive(File.Create(path), ZipArchiveMode.Create))
            {
                // Each entry's writer is disposed before the next entry is created, because a
                // ZipArchive in Create mode allows only one open entry at a time.
                void Add(string name, string xml) { using (var writer = new StreamWriter(zip.CreateEntry(name).Open())) writer.Write(xml); }
                const string Rels = "http://schemas.openxmlformats.org/package/2006/relationships", Doc = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
                Add("[Content_Types].xml", "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/>"
                    + "<Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/><Override PartName=\"/xl/worksheets/sheet1.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/></Types>");
                Add("_rels/.rels", $"<Relationships xmlns=\"{Rels}\"><Relationship Id=\"rId1\" Type=\"{Doc}/officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>");
                Add("xl/workbook.xml", $"<workbook xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" xmlns:r=\"{Doc}\"><sheets><sheet name=\"Users\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>");
                Add("xl/_rels/workbook.xml.rels", $"<Relationships xmlns=\"{Rels}\"><Relationship Id=\"rId1\" Type=\"{Doc}/worksheet\" Target=\"worksheets/sheet1.xml\"/></Relationships>");
                Add("xl/worksheets/sheet1.xml", "<worksheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"><sheetData>"
                    + string.Concat(rows.Select(row => "<row>" + string.Concat(row.Select(cell => $"<c t=\"inlineStr\"><is><t>{cell}</t></is></c>")) + "</row>")) + "</sheetData></worksheet>");
            }
        }

        [Fact]
        public void G6_PortalUsersAreImportedFromASheetAndAPasswordIsReset()
        {
            using (var ui = new SetupToolUi())
            using (var main = new MainForm())
            {
                string sheet = Path.Combine(ui.Folder, "users.xlsx");
                // A header row naming the columns, then two users whose logins are "1100"/"web"
                // and "1200"/"web".
                WriteSheet(sheet, new[] { "Login1", "Login2", "Password" }, new[] { "1100", "web", "first" }, new[] { "1200", "web", "second" });
                main.Show();
                var list = Find<ListBox>(main, "connectionsListBox");
                list.SelectedIndex = list.FindStringExact("MSSQL");
                object instruction = null;
                // Runs when the users dialog opens. It records the first login instruction's Type,
                // imports the sheet, and sets the handler for the next dialog before opening the
                // password manager through the private link handler. SetupToolUi reads OnDialog
                // when it first sees each dialog, so the new handler applies only to the manager.
                ui.OnDialog = users =>
                {
                    instruction = Find<DataGridView>(users, "n49LoginInstructionDataGridView").Rows[0].Cells["Type"].Value;
                    Fill(users, "filePathTextBox", sheet);
                    Click(users, "importButton");
                    ui.OnDialog = manager =>
                    {
                        var grid = Find<DataGridView>(manager, "usersDataGridView");
                        // Row 1 is the second imported user, the one whose password is reset to
                        // "changed".
                        grid.CurrentCell = grid.Rows[1].Cells[0];
                        Fill(manager, "passwordTextBox", "changed");
                        Click(manager, "resetPasswordButton");
                    };
                    var control = users.Controls[0];
                    control.GetType().GetMethod("resetPasswordLinkLabel_LinkClicked", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(control, new object[] { null, null });
                };
                Click(main, "portalUsersButton");

                // "Done" comes from the import and "Password reset." from the manager.
                Assert.Equal(new[] { "Done", "Password reset." }, ui.Messages);
                Assert.Equal("Default", instruction);
                var login = new N49Login(Saved("MSSQL").DatabaseSettings);
                // The first user logs in with its sheet password and the second with the reset
                // one, and IDs 1 and 2 match the sheet's row order.
                Assert.Equal("1", login.Login(new[] { "1100", "web" }, "first").SelectSingleNode("//ID").InnerText);
                Assert.Equal("2", login.Login(new[] { "1200", "web" }, "changed").SelectSingleNode("//ID").InnerText);
            }
        }
    }
}
