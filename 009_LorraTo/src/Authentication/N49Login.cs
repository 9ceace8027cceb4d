/*
 * Keeps a SQL Server store of accounts identified by up to four login values, and checks logins
 * against it. It creates the account and instruction tables, imports accounts from a spreadsheet
 * or a list, and authenticates either against its own table or, through a stored instruction,
 * against an external table whose matching row is then copied in. It also runs a two-step password
 * reset with a signed token. One class serves both as the account record (ID, Logins, Password,
 * Email) and as the service. The settings constructor fills a static connection string that every
 * instance shares, so it must run before any database call. Results for outside callers are
 * returned as small XML documents.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

using LorraTo.Helpers;
using LorraTo.Settings;

using ExcelDataReader;

using System.Xml;
using System.Net.Mail;

namespace LorraTo.Authentication
{
    /// <summary>
    /// Instances built with the parameterless constructor are used as plain account records and
    /// still reach the database through the shared static connection string.
    /// </summary>
    public class N49Login
    {
        public int? ID { get; set; }
        public string Password { get; set; }
        public string Email { get; set; }

        /// <summary>
        /// Joins the four login slots with commas and appends the Password property as held in
        /// memory, e.g. "Account: alice, , , , secret".
        /// </summary>
        public override string ToString()
        {
            return string.Format("Account: {0}, {1}", string.Join(", ", this.Logins), this.Password);
        }

        /// <summary>
        /// Four slots, one for each column Login1 to Login4. Every loop walks this array's length
        /// and builds the column name Login{i+1}, so the array length decides which columns are
        /// referenced.
        /// </summary>
        public string[] Logins { get; set; } = new string[4];

        /// <summary>
        /// Static, so the last settings constructor to run decides the database for all instances.
        /// The parameterless constructor leaves it untouched.
        /// </summary>
        private static string ConnectionString;
        
        /// <summary>
        /// Separator placed between the ID and the email inside a reset-token payload.
        /// ResetPasswordChange splits on the same value, so both sides must use this exact text.
        /// </summary>
        private string delimiter = "%%_VELTATO_%%";

        public N49Login() { }

        public N49Login(ConnectDatabaseSettings settings)
        {
            // Multiple active result sets are switched on, and the builder sets the credentials
            // rather than string concatenation.
            ConnectionString = new SqlConnectionStringBuilder("Data Source=" + settings.ServerName + ";Initial Catalog=" + settings.DatabaseName + ";MultipleActiveResultSets=true;") { UserID = settings.DatabaseUsername, Password = settings.DatabasePassword }.ConnectionString;
        }

        public void Initialize()
        {
            // Each CREATE is guarded by an IF NOT EXISTS check on sys.objects for a user table, so
            // Initialize can run again without error. The primary key over the four logins makes
            // each login combination unique. Password is varchar(32), which fits the 32 hex
            // characters that Hash produces.
            string query = "IF NOT EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].[N49Login]') AND type in (N'U')) BEGIN ";
            query +=
                    @"CREATE TABLE [dbo].[N49Login](
                        [ID] int IDENTITY(1,1),
	                    [Login1] [varchar](60) NOT NULL,
	                    [Login2] [varchar](60) NOT NULL,
	                    [Login3] [varchar](60) NOT NULL,
	                    [Login4] [varchar](60) NOT NULL,
	                    [Password] [varchar](32) NOT NULL,
	                    [Email] [varchar](255) NULL,
	                    [Type] [varchar](60) NOT NULL CONSTRAINT [DF_N49Login_Type]  DEFAULT ('Default'),
	                    [Role] [int] NULL,
	                    [Status] [int] NULL,
                     CONSTRAINT [PK_N49Login] PRIMARY KEY CLUSTERED 
                    (
	                    [Login1] ASC,
	                    [Login2] ASC,
	                    [Login3] ASC,
	                    [Login4] ASC
                    )WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
                    ) ON [PRIMARY] END;";
            // Instruction rows are keyed by Type. Each row says which external table, and which
            // columns in it, hold the logins, email and password for that account type.
            query += "IF NOT EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].[N49LoginInstruction]') AND type in (N'U')) BEGIN ";
            query +=
                    @"CREATE TABLE [dbo].[N49LoginInstruction](
	                    [Type] [varchar](60) NOT NULL,
	                    [TableName] [varchar](60) NOT NULL,
	                    [Login1ColumnName] [varchar](60) NOT NULL,
	                    [Login2ColumnName] [varchar](60) NULL,
	                    [Login3ColumnName] [varchar](60) NULL,
	                    [Login4ColumnName] [varchar](60) NULL,
	                    [EmailColumnName] [varchar](60) NOT NULL,
	                    [DefaultPasswordColumnName] [varchar](60) NULL,
	                    [OptionalConnectionString] [varchar](255) NULL,
                        CONSTRAINT [PK_N49LoginInstruction] PRIMARY KEY CLUSTERED 
                    (
	                    [Type] ASC
                    )WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
                    ) ON [PRIMARY] END; ";
            query += System.Environment.NewLine;
            // Seeds a "Default" instruction that points back at N49Login's own columns. This
            // matches the Type default on N49Login, so imported rows have an instruction.
            query += @"IF NOT EXISTS (SELECT * FROM [dbo].[N49LoginInstruction] WHERE [Type] = 'Default') INSERT INTO [dbo].[N49LoginInstruction] ([Type] ,[TableName] ,[Login1ColumnName] ,[Login2ColumnName] ,[Login3ColumnName] ,[Login4ColumnName] ,[EmailColumnName] ,[DefaultPasswordColumnName]) ";
            query += "VALUES ('Default', 'N49Login', 'Login1', 'Login2', 'Login3', 'Login4', 'Email', 'Password');";

            ExecuteNonQuery(query);
        }

        /// <summary>
        /// When clearRecords is true, every row of N49Login is deleted before the file is opened,
        /// so the delete happens whatever the file read then does.
        /// </summary>
        public void Import(string filePath, bool clearRecords = false)
        {
            if (clearRecords)
            {
                ExecuteNonQuery("DELETE FROM [N49Login]");
            }

            using (var stream = File.Open(filePath, FileMode.Open, FileAccess.Read))
            {
                using (var reader = ExcelReaderFactory.CreateReader(stream))
                {
                    var excelDataSetConfiguration = new ExcelDataSetConfiguration();
                    // With a header row, the first spreadsheet row becomes the column names.
                    // Columns are then found by their header text Login1 to Login4 and Password.
                    excelDataSetConfiguration.ConfigureDataTable = (configureDataTable) => new ExcelDataTableConfiguration
                    {
                        UseHeaderRow = true
                    };

                    var result = reader.AsDataSet(excelDataSetConfiguration);

                    var accounts = new List<N49Login>();
                    // Only the first sheet is read.
                    foreach (DataRow row in result?.Tables[0]?.Rows)
                    {
                        var account = new N49Login();

                        for (int i = 0; i < account.Logins.Count(); i++)
                        {
                            // A missing login column gives an empty string. Password has no such
                            // check, so a sheet without a Password header makes the row indexer
                            // throw.
                            if (row.Table.Columns.Contains($"Login{i + 1}"))
                                account.Logins[i] = row[$"Login{i + 1}"]?.ToString();
                            else
                                account.Logins[i] = string.Empty;
                        }

                        // Email is not read from the sheet, so imported accounts carry a null
                        // Email. On update this leaves the stored email in place, and on insert it
                        // stores an empty string.
                        account.Password = row["Password"]?.ToString();
                        
                        // Rows with no non-blank login or no password are dropped without notice.
                        if (IsN49LoginValid(account))
                        {
                            accounts.Add(account);
                        }
                    }

                    this.Import(accounts);
                }
            }
        }

        /// <summary>
        /// Upserts each valid account in its own statement, with no shared transaction, so earlier
        /// accounts stay written if a later one fails.
        /// </summary>
        public void Import(IEnumerable<N49Login> accounts)
        {
            foreach (var account in accounts)
            {
                if (!IsN49LoginValid(account))
                {
                    continue;
                }

                // Matches on all four logins exactly, so "alice" with three empty slots and
                // "alice" with a second login filled count as different accounts.
                string query = "IF EXISTS(SELECT * FROM [N49Login] WHERE [Login1] = @login1 AND [Login2] = @login2 AND [Login3] = @login3 AND [Login4] = @login4) ";
                query += "UPDATE [N49Login] SET [Password] = @password, [Email] = COALESCE(@newEmail, [Email]) WHERE [Login1] = @login1 AND [Login2] = @login2 AND [Login3] = @login3 AND [Login4] = @login4";
                query += " ELSE ";
                query += "INSERT INTO [N49Login] ([Login1], [Login2], [Login3], [Login4], [Password], [Email]) VALUES ";
                query += "(@login1, @login2, @login3, @login4, @password, @email);";

                // @email feeds the INSERT and turns null into an empty string. @newEmail feeds the
                // UPDATE, where COALESCE keeps the stored email when the new one is null.
                var sqlParameters = new List<SqlParameter>()
                {
                    new SqlParameter("@password", Hash(account.Password)),
                    new SqlParameter("@email", account.Email ?? string.Empty),
                    new SqlParameter("@newEmail", (object)account.Email ?? DBNull.Value)
                };

                for (int i = 0; i < account.Logins.Count(); i++)
                {
                    // Null slots become empty strings, because the columns are NOT NULL and part
                    // of the primary key.
                    sqlParameters.Add(new SqlParameter($"@login{i + 1}", account.Logins.ElementAt(i) ?? string.Empty));
                }

                // A failing account, such as one whose login exceeds 60 characters, is logged by
                // its logins and the loop moves on.
                try
                {
                    ExecuteNonQuery(query, sqlParameters);
                }

                catch (Exception test)
                {
                    Logger.Write($"Account: {string.Join(", ", account.Logins)} {test.Message}");
                }
            }
        }

        /// <summary>
        /// Returns null when no row has the ID. Otherwise only ID and Logins are filled, and
        /// Password and Email stay null.
        /// </summary>
        public N49Login Get(int ID)
        {
            N49Login account = null;

            string sql = "SELECT * FROM [N49Login] WHERE [ID] = @id;";

            var sqlParameters = new List<SqlParameter>()
            {
                new SqlParameter("@id", ID)
            };

            var dataTable = ExecuteReader(sql, sqlParameters);

            if (dataTable.Rows.Count != 0)
            {
                var row = dataTable.Rows[0];

                account = new N49Login()
                {
                    ID = ID
                };

                for (int i = 0; i < account.Logins.Length; i++)
                {
                    account.Logins[i] = row[$"Login{i + 1}"]?.ToString();
                }
            }

            return account;
        }

        /// <summary>
        /// Builds &lt;XML&gt;&lt;LOGIN&gt;…&lt;/LOGIN&gt;&lt;/XML&gt;. Each pair with a non-blank
        /// key becomes a child element of LOGIN. The first pair with a blank key sets LOGIN's text
        /// and ends the loop. Setting that text replaces any children added before it. Example:
        /// [("ID","7")] gives
        /// &lt;XML&gt;&lt;LOGIN&gt;&lt;ID&gt;7&lt;/ID&gt;&lt;/LOGIN&gt;&lt;/XML&gt;, and
        /// [("","Failed")] gives &lt;XML&gt;&lt;LOGIN&gt;Failed&lt;/LOGIN&gt;&lt;/XML&gt;. Keys
        /// must be valid XML element names, or CreateElement throws.
        /// </summary>
        public XmlDocument GetN49LoginResultXML(List<KeyValuePair<string, string>> elements)
        {
            XmlDocument doc = new XmlDocument();

            XmlDeclaration xmldecl = doc.CreateXmlDeclaration("1.0", null, null);

            XmlElement root = doc.CreateElement("XML");

            XmlElement loginElement = doc.CreateElement("LOGIN");
            root.AppendChild(loginElement);

            foreach (var element in elements)
            {
                if (!string.IsNullOrWhiteSpace(element.Key))
                {
                    XmlElement ele = doc.CreateElement(element.Key);
                    ele.InnerText = element.Value;
                    loginElement.AppendChild(ele);
                }
                else
                {
                    loginElement.InnerText = element.Value;
                    break;
                }
            }

            doc.AppendChild(root);

            return doc;
        }

        /// <summary>
        /// Reduces a status to one blank-keyed pair, so the result is
        /// &lt;XML&gt;&lt;LOGIN&gt;Success&lt;/LOGIN&gt;&lt;/XML&gt; or
        /// &lt;XML&gt;&lt;LOGIN&gt;Failed&lt;/LOGIN&gt;&lt;/XML&gt;.
        /// </summary>
        public XmlDocument GetN49LoginStatusXML(bool status, string element = "LOGIN")
        {
            return this.GetN49LoginResultXML(new List<KeyValuePair<string, string>>() { new KeyValuePair<string, string>(string.Empty, status ? "Success" : "Failed") });
        }

        /// <summary>
        /// Reads the upper-case child elements PASSWORD and LOGIN1 to LOGIN4 under XML/{element}.
        /// Missing logins become empty strings and a missing password stays null. Returns null when
        /// the document or the element is absent.
        /// </summary>
        public N49Login GetN49LoginInfoFromXML(XmlDocument doc, string element = "LOGIN")
        {
            if (doc != null && doc.SelectSingleNode($"XML/{element}") != null)
            {
                N49Login account = new N49Login();
                account.Password = doc.SelectSingleNode($"XML/{element}/PASSWORD")?.InnerText;
                for (int i = 0; i < account.Logins.Length; i++)
                {
                    account.Logins[i] = doc.SelectSingleNode($"XML/{element}/LOGIN{i + 1}")?.InnerText ?? string.Empty;
                }

                return account;
            }

            return null;
        }

        /// <summary>
        /// A blank type returns true without touching the database. Otherwise it returns true only
        /// when a row was actually deleted.
        /// </summary>
        public bool RemoveN49LoginInstruction(string type)
        {
            if (!string.IsNullOrWhiteSpace(type))
            {
                var sqlParameters = new List<SqlParameter>()
                {
                    new SqlParameter("@type", type)
                };

                return ExecuteNonQuery("DELETE FROM [N49LoginInstruction] WHERE [Type] = @type", sqlParameters) > 0;
            }

            return true;
        }

        /// <summary>
        /// Replaces any instruction of the same Type by deleting and then inserting, in two
        /// separate statements. Returns true when the insert wrote a row.
        /// </summary>
        public bool SaveN49LoginInstructions(N49LoginInstruction instruction)
        { 
            this.RemoveN49LoginInstruction(instruction.Type); // Clear any existing instruction for this type

            string query = @"INSERT INTO [N49LoginInstruction] ([Type], [TableName], [Login1ColumnName] ,[Login2ColumnName] ,[Login3ColumnName] ,[Login4ColumnName] ,[EmailColumnName] ,[DefaultPasswordColumnName] ,[OptionalConnectionString]) ";
            query += "VALUES (@type, @tableName, @login1ColumnName, @login2ColumnName, @login3ColumnName, @login4ColumnName, @emailColumnName, @defaultPasswordColumnName, @optionalConnectionString);";

            // Optional column names are stored as empty strings rather than NULL. Readers treat
            // blank names as "not mapped" through IsNullOrWhiteSpace checks.
            var sqlParameters = new List<SqlParameter>()
            {
                new SqlParameter("@type", instruction.Type),
                new SqlParameter("@tableName", instruction.TableName),
                new SqlParameter("@login1ColumnName", instruction.Login1ColumnName),
                new SqlParameter("@login2ColumnName", instruction.Login2ColumnName ?? string.Empty),
                new SqlParameter("@login3ColumnName", instruction.Login3ColumnName ?? string.Empty),
                new SqlParameter("@login4ColumnName", instruction.Login4ColumnName ?? string.Empty),
                new SqlParameter("@emailColumnName", instruction.EmailColumnName),
                new SqlParameter("@defaultPasswordColumnName", instruction.DefaultPasswordColumnName ?? string.Empty),
                new SqlParameter("@optionalConnectionString", instruction.OptionalConnectionString ?? string.Empty)
            };

            return ExecuteNonQuery(query, sqlParameters) > 0;
        }

        /// <summary>
        /// Reads every instruction row. NULL columns come back as empty strings, because DBNull's
        /// ToString is empty.
        /// </summary>
        public List<N49LoginInstruction> GetN49LoginInstructions()
        {
            List<N49LoginInstruction> instructions = new List<N49LoginInstruction>();

            string sql = "SELECT * FROM [N49LoginInstruction];";

            var dataTable = ExecuteReader(sql);

            if (dataTable?.Rows?.Count != 0)
            {
                foreach (DataRow row in dataTable.Rows)
                {
                    N49LoginInstruction instruction = new N49LoginInstruction()
                    {
                        Type = row["Type"]?.ToString(),
                        TableName = row["TableName"]?.ToString(),
                        Login1ColumnName = row["Login1ColumnName"]?.ToString(),
                        EmailColumnName = row["EmailColumnName"]?.ToString(),
                        Login2ColumnName = row["Login2ColumnName"]?.ToString() ?? string.Empty,
                        Login3ColumnName = row["Login3ColumnName"]?.ToString() ?? string.Empty,
                        Login4ColumnName = row["Login4ColumnName"]?.ToString() ?? string.Empty,
                        DefaultPasswordColumnName = row["DefaultPasswordColumnName"]?.ToString() ?? string.Empty,
                        OptionalConnectionString = row["OptionalConnectionString"]?.ToString() ?? string.Empty,
                    };

                    instructions.Add(instruction);
                }
            }

            return instructions;
        }

        /// <summary>
        /// Returns 0 when the input carries no LOGIN element. Otherwise the one-argument call binds
        /// to the private Authenticate(N49Login), because C# prefers the overload that needs no
        /// optional parameter filled in.
        /// </summary>
        public int Authenticate(AltezoInput input)
        {
            var document = input.GetDocument();

            var account = this.GetN49LoginInfoFromXML(document, "LOGIN");

            if (account != null)
            {
                return this.Authenticate(account);
            }

            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Without an instruction this falls through to the private overload for the same binding
        /// reason. With one, it looks the account up in the instruction's external table, comparing
        /// the supplied password as given (not hashed) with DefaultPasswordColumnName. On a single
        /// match it copies the account into N49Login and returns the new ID. It returns -1 when
        /// there is no match.
        /// </summary>
        public int Authenticate(N49Login account, N49LoginInstruction instruction = null)
        {
            if (instruction == null)
            {
                return this.Authenticate(account);
            }

            else
            {
                string query;
                List<SqlParameter> sqlParameters;
                DataTable dataTable;

                // Table and column names are bracket-quoted with ']' doubled, so names containing
                // brackets still form one identifier. TOP 1 limits the result to zero or one row.
                query = $"SELECT TOP 1 * FROM [{instruction.TableName?.Replace("]", "]]")}] WHERE [{instruction.DefaultPasswordColumnName?.Replace("]", "]]")}] = @password";
                sqlParameters = new List<SqlParameter>()
                {
                    new SqlParameter("@password", account.Password)
                };

                // When an ID is given it replaces the login filter, and the external table must
                // then have an [ID] column.
                if (account.ID != null)
                {
                    query += " AND [ID] = @id ";
                    sqlParameters.Add(new SqlParameter("@id", account.ID.Value));
                }
                else
                {
                    for (int i = 0; i < account.Logins.Count(); i++)
                    {
                        // Reads Login1ColumnName to Login4ColumnName by reflection and skips blank
                        // ones. Example: only Login1ColumnName = "UserName" gives "... = @password
                        // AND [UserName] = @login1".
                        var columnName = instruction.GetType().GetProperty($"Login{i + 1}ColumnName")?.GetValue(instruction)?.ToString();

                        if (!string.IsNullOrWhiteSpace(columnName))
                        {
                            query += $" AND [{columnName.Replace("]", "]]")}] = @login{i + 1}";
                            sqlParameters.Add(new SqlParameter($"@login{i + 1}", account.Logins.ElementAt(i) ?? string.Empty));
                        }
                    }

                }

                // Runs against OptionalConnectionString when it is non-blank, and otherwise
                // against the shared connection string.
                dataTable = ExecuteReader(query, sqlParameters, instruction.OptionalConnectionString);

                if (dataTable?.Rows?.Count == 1)
                {
                    string emailColumnName = instruction.GetType().GetProperty("EmailColumnName")?.GetValue(instruction)?.ToString();
                    // The row indexer throws if the external row has no column of that name. A
                    // NULL email becomes an empty string.
                    string email = dataTable.Rows[0][emailColumnName]?.ToString() ?? string.Empty;

                    // This is the first time that this account is going to authenticate through our site... 
                    //  Insert a new row into the database and return ID
                    query = "INSERT INTO [N49Login] ([Login1], [Login2], [Login3], [Login4], [Password], [Email], [Type]) VALUES ";
                    query += "(@login1, @login2, @login3, @login4, @password, @email, @type); ";
                    // SCOPE_IDENTITY returns a numeric value, read as a decimal. Convert.ToInt32
                    // turns it into the ID. An account already in N49Login under the same logins
                    // makes this insert fail with a key violation, which is not caught here.
                    query += "SELECT SCOPE_IDENTITY();";

                    sqlParameters = new List<SqlParameter>()
                    {
                        new SqlParameter("@password", this.Hash(account.Password)),
                        new SqlParameter("@email", email.Trim()),
                        new SqlParameter("@type", instruction.Type)
                    };

                    for (int i = 0; i < account.Logins.Count(); i++)
                    {
                        sqlParameters.Add(new SqlParameter($"@login{i + 1}", account.Logins.ElementAt(i) ?? string.Empty));
                    }

                    var identifier = this.ExecuteScalar(query, sqlParameters);

                    if (identifier != null)
                    {
                        return Convert.ToInt32(identifier);
                    }
                }

                // Reached when the external lookup finds no row or the insert returns no identity.
                return -1;
            }
        }

        /// <summary>
        /// Returns -1 for an account that fails IsN49LoginValid. Otherwise it returns the first
        /// matching ID, or N49LoginStatus.Failed cast to int when nothing matches.
        /// </summary>
        private int Authenticate(N49Login account)
        {
            if (!IsN49LoginValid(account))
            {
                return -1;
            }

            var sqlParameters = new List<SqlParameter>()
            {
                new SqlParameter("@password", this.Hash(account.Password))
            };

            string sql = "SELECT [ID] FROM [N49Login] WHERE [Password] = @password ";
            if (account.ID != null)
            {
                sql += " AND [ID] = @id ";
                sqlParameters.Add(new SqlParameter("@id", account.ID.Value));
            }
            // Only non-blank slots add a filter. Example: {"alice","","",""} with ID null gives
            // "WHERE [Password] = @password AND [Login1] = @login1", so any row with that Login1
            // and password matches.
            for (int i = 0; i < account.Logins.Count(); i++)
            {
                if (!string.IsNullOrWhiteSpace(account.Logins.ElementAt(i)))
                {
                    sql += $" AND [Login{i + 1}] = @login{i + 1} ";
                    sqlParameters.Add(new SqlParameter($"@login{i + 1}", account.Logins.ElementAt(i) ?? string.Empty));
                }
            }

            var identifier = this.ExecuteScalar(sql, sqlParameters) ?? N49LoginStatus.Failed;

            return (int)identifier;
        }

        /// <summary>
        /// Needs at least one non-blank login. It filters like the private Authenticate but without
        /// ID, and returns &lt;ID&gt; XML for the first match or the Failed status.
        /// </summary>
        public XmlDocument Login(string[] logins, string password)
        {
            if (logins.Length != 0 && !logins.All(x => string.IsNullOrWhiteSpace(x)))
            {
                string query = "SELECT [ID] FROM [N49Login] WHERE [Password] = @password ";
                List<SqlParameter> sqlParameters = new List<SqlParameter>()
                {
                    new SqlParameter("@password", Hash(password))
                };

                for (int i = 0; i < logins.Count(); i++)
                {
                    if (!string.IsNullOrWhiteSpace(logins.ElementAt(i)))
                    {
                        query += $" AND [Login{i + 1}] = @login{i + 1} ";
                        sqlParameters.Add(new SqlParameter($"@login{i + 1}", logins.ElementAt(i)));
                    }
                }

                var identifier = this.ExecuteScalar(query, sqlParameters);
                if (identifier != null)
                {
                    return GetN49LoginResultXML(new List<KeyValuePair<string, string>>() { new KeyValuePair<string, string>("ID", identifier.ToString()) });
                }

            }

            return GetN49LoginStatusXML(false);
        }

        /// <summary>
        /// Issues a reset token only when the supplied email equals the email on record for the
        /// account that the logins identify. Otherwise it returns the Failed status, including when
        /// logins is null.
        /// </summary>
        public XmlDocument RequestPasswordChange(string email, string[] logins)
        {
            bool allowChange = false;

            string query = "SELECT TOP 1 * FROM [N49Login] ";
            List<SqlParameter> sqlParameters = new List<SqlParameter>();
            List<string> subQueries = new List<string>();
            if (logins != null)
            {
                // Unlike Login, every position is filtered, blanks included. Callers must pass all
                // slots exactly as stored, with empty strings for unused ones.
                for (int i = 0; i < logins.Length; i++)
                {
                    subQueries.Add($"[Login{i + 1}] = @login{i + 1}");
                    sqlParameters.Add(new SqlParameter($"@login{i + 1}", logins.ElementAt(i)));
                }

                query += $" WHERE {string.Join(" AND ", subQueries)}";

                var dataTable = ExecuteReader(query, sqlParameters);

                // TOP 1 means the count is 0 or 1, so 1 means the account was found.
                if (dataTable?.Rows?.Count == 1)
                {
                    var row = dataTable.Rows[0];
                    var type = row["Type"]?.ToString();
                    var nexusEmail = row["Email"]?.ToString();
                    // The direct cast relies on ID being an int IDENTITY column.
                    int identifier = (int)row["ID"];


                    // The comparison uses string.Equals, which is case-sensitive. The email
                    // argument must be non-null, or the call throws.
                    if (type == "Default" || !string.IsNullOrWhiteSpace(nexusEmail))
                    {
                        //This is a default user or a user that has already changed their password once, we don't need to know what instructions were used to validate it
                        // Because they exist in our database and should have provided the correct login to their account. We will use the email set for that account
                        if (email.Equals(nexusEmail))
                        {
                            allowChange = true;
                        }
                    }
                    else // The user has never changed their password before, use whatever email is returned by the login instruction sql statement
                    {
                        // Upper-casing both sides makes the Type lookup case-insensitive, although
                        // Type is stored with its original casing.
                        query = "SELECT TOP 1 * FROM [N49LoginInstruction] WHERE UPPER([Type]) = @type;";
                        sqlParameters = new List<SqlParameter>()
                        {
                            new SqlParameter("@type", type.ToUpper())
                        };

                        dataTable = ExecuteReader(query, sqlParameters);

                        if (dataTable?.Rows?.Count == 1)
                        {
                            //we also need the type,table name, email column name, and optional connection string
                            string connectionString = dataTable.Rows[0]["OptionalConnectionString"]?.ToString() ?? string.Empty;
                            string emailColumnName = dataTable.Rows[0]["EmailColumnName"]?.ToString();
                            string tableName = dataTable.Rows[0]["TableName"]?.ToString();

                            // Builds the email lookup from the instruction's table and column
                            // names. Login positions with no mapped column are skipped.
                            query = $"SELECT [{emailColumnName?.Replace("]", "]]")}] FROM [{tableName?.Replace("]", "]]")}] ";
                            sqlParameters = new List<SqlParameter>();
                            subQueries = new List<string>();
                            for (int i = 0; i < logins.Length; i++)
                            {
                                var columnName = dataTable.Rows[0][$"Login{i + 1}ColumnName"]?.ToString();

                                if (!string.IsNullOrWhiteSpace(columnName))
                                {
                                    subQueries.Add($"[{columnName.Replace("]", "]]")}] = @login{i + 1}");
                                    sqlParameters.Add(new SqlParameter($"@login{i + 1}", logins.ElementAt(i)));
                                }
                            }

                            query += $" WHERE {string.Join(" AND ", subQueries)} ";

                            // ExecuteScalar returns null when the external table has no match, so
                            // the comparison fails and no token is issued.
                            nexusEmail = this.ExecuteScalar(query, sqlParameters, connectionString)?.ToString();
                            if (email.Equals(nexusEmail)) // This email matches the one returned in the SQl query
                            {
                                allowChange = true;
                            }
                        }

                    }


                    if (allowChange)
                    {
                        // The token carries the account ID and the email the caller supplied,
                        // which at this point equals the one on record.
                        var token = GenerateSecurityToken(identifier, email);

                        return this.GetN49LoginResultXML(new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("TOKEN", token) });
                    }
                }
            }

            return this.GetN49LoginStatusXML(false);
        }

        /// <summary>
        /// A parameterless HMACSHA256 generates a random 64-byte key. Held in a static field, it
        /// lives only for the process, so tokens from before a restart, or from another process,
        /// fail verification.
        /// </summary>
        private static readonly byte[] securityTokenKey = new HMACSHA256().Key;

        /// <summary>
        /// Signs the UTF-16 bytes of the payload and returns the MAC as Base64.
        /// </summary>
        private static string SignSecurityToken(string payload)
        {
            using (var hmac = new HMACSHA256(securityTokenKey))
            {
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.Unicode.GetBytes(payload)));
            }
        }

        private string GenerateSecurityToken(int id, string email)
        {
            var payload = $"[{GenerateRandomString()}]{id}{delimiter}{email}";
            return Convert.ToBase64String(Encoding.Unicode.GetBytes($"{payload}[{SignSecurityToken(payload)}]"));
        }

        /// <summary>
        /// Returns "ID + delimiter + email", or an empty string on any decode failure or signature
        /// mismatch.
        /// </summary>
        private string DecryptSecurityTokenToIDAndEmail(string token)
        {
            try
            {
                var text = Encoding.Unicode.GetString(Convert.FromBase64String(token));
                // Base64 has no '[', so the last '[' always starts the signature block appended by
                // GenerateSecurityToken.
                var index = text.LastIndexOf('[');
                if (index < 0 || text.Substring(index) != $"[{SignSecurityToken(text.Substring(0, index))}]")
                {
                    return string.Empty;
                }
                return Regex.Replace(text, "\\[.*?\\]", string.Empty, RegexOptions.Singleline);
            }

            catch { return string.Empty; }
        }

        /// <summary>
        /// Empty entries are removed, so a failed decode (empty string) gives zero parts and ends
        /// in the Failed status.
        /// </summary>
        public XmlDocument ResetPasswordChange(string token, string newPassword = null)
        {
            var userInfo = DecryptSecurityTokenToIDAndEmail(token).Split(new string[] { delimiter }, StringSplitOptions.RemoveEmptyEntries);

            //Verify the data exists and is a valid email 
            if (userInfo.Length == 2)
            {
                try
                {
                    var identifier = userInfo[0];
                    var email = userInfo[1];

                    MailAddress mail = new MailAddress(email);

                    if (mail.Address.Equals(email)) //valid email
                    {
                        // A blank newPassword only verifies the token and returns its ID, without
                        // changing anything.
                        if (!string.IsNullOrWhiteSpace(newPassword))
                        {
                            N49Login account = new N49Login()
                            {
                                ID = int.Parse(identifier),
                                Password = newPassword
                            };

                            // The result of ChangePassword is not checked. The ID XML is returned
                            // whether or not a row was updated.
                            this.ChangePassword(account);
                        }

                        return this.GetN49LoginResultXML(new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("ID", identifier) });
                    }
                }

                catch { }
            }

            return this.GetN49LoginStatusXML(false);
        }

        /// <summary>
        /// Stores the hash of the new password and returns true when at least one row changed. The
        /// ID, when set, selects the row. Otherwise all four logins must match, with null slots
        /// compared as empty strings.
        /// </summary>
        public bool ChangePassword(N49Login account)
        {
            if (IsN49LoginValid(account))
            {
                string query = "UPDATE [N49Login] SET [Password] = @password WHERE ";
                List<SqlParameter> sqlParameters = new List<SqlParameter>()
                {
                    new SqlParameter("@password", Hash(account.Password))
                };

                if (account.ID != null)
                {
                    query += $"[ID] = @id;";
                    sqlParameters.Add(new SqlParameter("@id", account.ID.Value));
                }

                else
                {
                    List<string> subQueries = new List<string>();
                    for (int i = 0; i < account.Logins.Count(); i++)
                    {
                        subQueries.Add($"[Login{i + 1}] = @login{i + 1}");
                        sqlParameters.Add(new SqlParameter($"@login{i + 1}", account.Logins.ElementAt(i) ?? string.Empty));
                    }

                    query += string.Join(" AND ", subQueries.ToArray());
                }
                
                return this.ExecuteNonQuery(query, sqlParameters) > 0;
            }

            return false;
        }

        private static RandomNumberGenerator random = RandomNumberGenerator.Create();
        /// <summary>
        /// Each random byte is mapped to one of 62 characters by its value modulo 62. As 256 = 4 ×
        /// 62 + 8, the first eight characters (a to h) are each produced by five byte values and
        /// the rest by four.
        /// </summary>
        public static string GenerateRandomString(int length = 8)
        {
            const string chars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
            var bytes = new byte[length];
            random.GetBytes(bytes);
            return new string(bytes.Select(b => chars[b % chars.Length]).ToArray());
        }

        private bool IsN49LoginValid(N49Login account)
        {
            // Valid means non-null, a non-blank password, and either at least one non-blank login
            // or an ID. Example: ID 5 with four blank logins and password "x" passes.
            return account != null && (!account.Logins.All(x => string.IsNullOrWhiteSpace(x)) || account.ID.HasValue) && !string.IsNullOrWhiteSpace(account.Password);
        }

        /// <summary>
        /// Encodes the text as ASCII, where characters outside ASCII become '?', takes its MD5
        /// digest and writes it as 32 upper-case hex characters, matching the varchar(32) Password
        /// column.
        /// </summary>
        private string Hash(string plainText)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] bytes = ASCIIEncoding.ASCII.GetBytes(plainText);
                byte[] hashValue = md5.ComputeHash(bytes);
                
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < hashValue.Length; i++)
                {
                    sb.Append(hashValue[i].ToString("X2"));
                }

                return sb.ToString();
            }
        }

        /// <summary>
        /// Opens a new connection for each call and returns the affected row count. A SqlParameter
        /// can belong to only one command's collection, so every caller builds a fresh parameter
        /// list.
        /// </summary>
        public int ExecuteNonQuery(string query, List<SqlParameter> parameters = null, string optionalConnectionString = null)
        {
            string connectionString = string.IsNullOrWhiteSpace(optionalConnectionString) ? N49Login.ConnectionString : optionalConnectionString;
            using (var connection = new SqlConnection(connectionString))
            {
                using (var command = new SqlCommand(query, connection))
                {
                    if (parameters != null && parameters.Count > 0)
                    {
                        command.Parameters.AddRange(parameters.ToArray());
                    }

                    if (connection.State == ConnectionState.Closed)
                    {
                        connection.Open();
                    }

                    return command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Returns the first column of the first row, or null when the query returns no rows.
        /// </summary>
        public object ExecuteScalar(string query, List<SqlParameter> parameters = null, string optionalConnectionString = null)
        {
            string connectionString = string.IsNullOrWhiteSpace(optionalConnectionString) ? N49Login.ConnectionString : optionalConnectionString;
            using (var connection = new SqlConnection(connectionString))
            {
                using (var command = new SqlCommand(query, connection))
                {
                    if (parameters != null && parameters.Count > 0)
                    {
                        command.Parameters.AddRange(parameters.ToArray());
                    }

                    if (connection.State == ConnectionState.Closed)
                    {
                        connection.Open();
                    }

                    return command.ExecuteScalar();
                }
            }
        }

        /// <summary>
        /// Loads every row into the DataTable before the connection closes, so callers read the
        /// result after the connection is gone.
        /// </summary>
        public DataTable ExecuteReader(string query, List<SqlParameter> parameters = null, string optionalConnectionString = null)
        {
            string connectionString = string.IsNullOrWhiteSpace(optionalConnectionString) ? N49Login.ConnectionString : optionalConnectionString;
            using (var connection = new SqlConnection(connectionString))
            {
                using (var command = new SqlCommand(query, connection))
                {
                    if (parameters != null && parameters.Count > 0)
                    {
                        command.Parameters.AddRange(parameters.ToArray());
                    }

                    if (connection.State == ConnectionState.Closed)
                    {
                        connection.Open();
                    }

                    using (var dataTable = new DataTable())
                    {
                        dataTable.Load(command.ExecuteReader());

                        return dataTable;
                    }
                }
            }
        }
    }
}
