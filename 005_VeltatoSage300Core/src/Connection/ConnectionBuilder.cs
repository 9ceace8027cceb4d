/*
 * Turns a Sage300ConnectionInfo into a database connection and manages one shared credentials
 * file. GetConnectionBuilder picks a concrete builder from the database type and the ODBC flag.
 * Each builder makes its own connection string, and the base or ODBC class wraps it in a
 * SqlConnection or OdbcConnection. Every builder first asks HasStoredCredentials and, if that is
 * true, reads the user name and password through GetUsername and GetPassword. Those methods read
 * the file SetStoredCredentials writes: two encrypted, length-prefixed strings, user name first.
 * When no usable pair is stored, SQL Server falls back to Windows authentication and ODBC to a
 * bare DSN.
 */
using System;
using System.Data;
using System.Linq;
using System.IO;
using System.Security.Principal;
using System.Data.SqlClient;

namespace Veltato.Sage300.Core.Connection
{
    #region ConnectionBuilder
    /// <summary>
    /// Base for the four builders; it holds the connection info that each subclass reads in
    /// GetConnectionString.
    /// </summary>
    public abstract class ConnectionBuilder
    {
        #region Properties
        /// <summary>
        /// Computed once, when the class is first used, so a later change to the install directory
        /// is not seen. Every credential method reads or writes this one path.
        /// </summary>
        public static readonly string CredentialFullpath = string.Concat(Sage300Session.GetInstallDirectory(), "\\Veltato\\connect.dat");
        /// <summary>
        /// Set by the constructor; subclasses read Server, Location and DSNName from it.
        /// </summary>
        protected Sage300ConnectionInfo conInfo;
        #endregion

        #region Constructors
        public ConnectionBuilder(Sage300ConnectionInfo conInfo)
        {
            this.conInfo = conInfo;
        }
        #endregion

        #region Functions
        /// <summary>
        /// Picks the builder from the database type and the ODBC flag. For example, MSSQL with
        /// IsODBC false gives MSSQLConnectionBuilder, and PERVASIVE with IsODBC true gives
        /// PervasiveODBCConnectionBuilder. Both Pervasive builders derive from
        /// ODBCConnectionBuilder, so either one hands back an OdbcConnection.
        /// </summary>
        public static ConnectionBuilder GetConnectionBuilder(Sage300ConnectionInfo conInfo)
        {
            ConnectionBuilder builder;
            switch (conInfo.DBType)
            {
                case Sage300ConnectionInfo.DatabaseType.MSSQL:
                    if (conInfo.IsODBC)
                    {
                        builder = new MSSQLODBCConnectionBuilder(conInfo);
                    } else
                    {
                        builder = new MSSQLConnectionBuilder(conInfo);
                    }
                    break;
                case Sage300ConnectionInfo.DatabaseType.PERVASIVE:
                    if (conInfo.IsODBC)
                    {
                        builder = new PervasiveODBCConnectionBuilder(conInfo);
                    } else
                    {
                        builder = new PervasiveConnectionBuilder(conInfo);
                    }
                    break;
                default:
                    // Any other DBType value throws here, so callers never get a default builder.
                    throw new Exception(string.Format("Unhandled database type {0}", conInfo.DBType.ToString()));
            }
            return builder;
        }

        /// <summary>
        /// Returns true only when the file exists and both decrypted strings are non-empty. Decrypt
        /// yields an empty string when it cannot decrypt, so a file it cannot read counts as having
        /// no credentials. The builders then use integrated security or a bare DSN.
        /// </summary>
        public static bool HasStoredCredentials()
        {
            // Check if credentials file exists (no password for user
            if (File.Exists(CredentialFullpath))
            {
                using (FileStream fs = new FileStream(CredentialFullpath, FileMode.Open, FileAccess.Read))
                {
                    Encryptor encryptor = new Encryptor();
                    BinaryReader reader = new BinaryReader(fs);
                    // The two reads must follow the order SetStoredCredentials writes them in:
                    // user name, then password.
                    string username = encryptor.Decrypt(reader.ReadString());
                    string password = encryptor.Decrypt(reader.ReadString());
                    reader.Close();

                    return !string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(password);
                }
            }
            return false;
        }

        /// <summary>
        /// Encrypts each value to Base64 and writes the two strings with BinaryWriter's length
        /// prefix, user name first; every reader depends on that order.
        /// </summary>
        public static void SetStoredCredentials(string username, string password)
        {
            Encryptor encryptor = new Encryptor();


            // Check for the Parent Directory and create it here if it doesn't exist
            int lastIndex = CredentialFullpath.LastIndexOf("\\");
            // Creates the folder that holds the file before opening it, because FileStream fails
            // when the folder is missing.
            if (lastIndex > 0)
            {
                string directory = CredentialFullpath.Substring(0, lastIndex);
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
            }

            // FileMode.Create truncates an existing file, so each call replaces the whole stored
            // pair.
            using (FileStream fs = new FileStream(CredentialFullpath, FileMode.Create, FileAccess.ReadWrite))
            {
                BinaryWriter writer = new BinaryWriter(fs);
                string encUsername = encryptor.Encrypt(username);
                string encPassword = encryptor.Encrypt(password);

                writer.Write(encUsername);
                writer.Write(encPassword);
                writer.Flush();
                writer.Close();
            }
        }

        /// <summary>
        /// Reads both strings in order to reach the second and returns the decrypted password,
        /// which is empty when decryption fails. It throws when the file is missing, so callers
        /// check HasStoredCredentials first.
        /// </summary>
        public static string GetPassword()
        {
            if (File.Exists(CredentialFullpath)) 
            {
                using (FileStream fs = new FileStream(CredentialFullpath, FileMode.Open, FileAccess.Read))
                {
                    Encryptor encryptor = new Encryptor();
                    BinaryReader reader = new BinaryReader(fs);
                    string username = encryptor.Decrypt(reader.ReadString());
                    string password = encryptor.Decrypt(reader.ReadString());
                    reader.Close();

                    return password;
                }
            } else
            {
                throw new Exception("Unable to retrieve password.");
            }
        }

        /// <summary>
        /// Does the same read as GetPassword but returns the first string. It also throws when the
        /// file is missing.
        /// </summary>
        public static string GetUsername()
        {
            if (File.Exists(CredentialFullpath))
            {
                using (FileStream fs = new FileStream(CredentialFullpath, FileMode.Open, FileAccess.Read))
                {
                    Encryptor encryptor = new Encryptor();
                    BinaryReader reader = new BinaryReader(fs);
                    string username = encryptor.Decrypt(reader.ReadString());
                    string password = encryptor.Decrypt(reader.ReadString());
                    reader.Close();

                    return username;
                }
            }
            else
            {
                throw new Exception("Unable to retrieve Username.");
            }
        }
        #endregion

        public abstract IDbConnection GetConnection();
        public abstract string GetConnectionString();
    }
    #endregion

    #region MSSQLConnectionBuilder
    class MSSQLConnectionBuilder : ConnectionBuilder
    {
        #region Constructors
        public MSSQLConnectionBuilder(Sage300ConnectionInfo conInfo) : base(conInfo)
        {
        }
        #endregion

        #region Functions
        /// <summary>
        /// Builds a SQL Server connection string. With stored credentials it uses a SQL login and
        /// sets UserID and Password through SqlConnectionStringBuilder, which quotes values that
        /// contain separators such as semicolons. Without them it uses Integrated Security=SSPI
        /// with the current Windows identity.
        /// </summary>
        public override string GetConnectionString()
        {
            string connectionString = string.Empty;

            if (ConnectionBuilder.HasStoredCredentials())
            {
                SqlConnectionStringBuilder csb = new SqlConnectionStringBuilder("Server=" + this.conInfo.Server + ";Database=" + this.conInfo.Location + ";Trusted_Connection=False;MultipleActiveResultSets=True;Persist Security Info=true;Connection Timeout=100;");
                csb.UserID = ConnectionBuilder.GetUsername();
                csb.Password = ConnectionBuilder.GetPassword();
                connectionString = csb.ConnectionString;
            } else
            {
                // For example, Server "SRV1" and Location "COMP1" give
                // "Server=SRV1;Database=COMP1;Integrated Security=SSPI;" followed by the same MARS
                // and timeout settings.
                connectionString = "Server=" + this.conInfo.Server + ";Database=" + this.conInfo.Location + ";Integrated Security=SSPI;MultipleActiveResultSets=True;Connection Timeout=100;Persist Security Info=true;";
            }
            return connectionString;
        }

        /// <summary>
        /// Returns the connection unopened; the caller opens and disposes it.
        /// </summary>
        public override IDbConnection GetConnection()
        {
            return new SqlConnection(this.GetConnectionString());
        }
        #endregion
    }
    #endregion

    #region ODBCConnectionBuilder
    /// <summary>
    /// Shared by the builders that connect through ODBC; each subclass supplies only the connection
    /// string.
    /// </summary>
    abstract class ODBCConnectionBuilder : ConnectionBuilder
    {
        #region Constructors
        public ODBCConnectionBuilder(Sage300ConnectionInfo conInfo) : base(conInfo)
        {
        }
        #endregion

        public override IDbConnection GetConnection()
        {
            return new System.Data.Odbc.OdbcConnection(this.GetConnectionString());
        }
    }
    #endregion

    #region MSSQLODBCConnectionBuilder
    class MSSQLODBCConnectionBuilder : ODBCConnectionBuilder
    {
        #region Constructors
        public MSSQLODBCConnectionBuilder(Sage300ConnectionInfo conInfo) : base(conInfo)
        {
        }
        #endregion

        #region Functions
        /// <summary>
        /// Uses the configured DSN and passes the whole Location as the database name. Stored
        /// credentials are appended as UID and PWD.
        /// </summary>
        public override string GetConnectionString()
        {
            string[] split = this.conInfo.Location.Split("\\".ToCharArray());
            string connectionString = "DSN=" + this.conInfo.DSNName + ";Database=" + this.conInfo.Location + ";MARS_Connection=yes;";
            if (HasStoredCredentials())
            {
                connectionString = connectionString + ";UID=" + GetUsername() + ";PWD=" + GetPassword() + ";Persist Security Info=true;";
            }
            return connectionString;
        }
        #endregion
    }
    #endregion

    #region PervasiveConnectionBuilder
    class PervasiveConnectionBuilder : ODBCConnectionBuilder
    {
        #region Constructors
        public PervasiveConnectionBuilder(Sage300ConnectionInfo conInfo) : base(conInfo)
        {
        }
        #endregion

        #region Functions
        public override string GetConnectionString()
        {
            string[] split = this.conInfo.Location.Split("\\".ToCharArray());
            // The DSN is the last backslash-separated part of Location. For example,
            // "C:\Data\COMP1" gives "DSN=COMP1", and a Location with no backslash is used whole.
            string connectionString = "DSN=" + split[split.Length - 1] + ";MARS_Connection=yes;ConnectionTimeout=50000";
            if (HasStoredCredentials())
            {
                connectionString = connectionString + ";UID=" + GetUsername() + ";PWD=" + GetPassword();
            }
            return connectionString;
        }

        #endregion
    }
    #endregion

    #region PervasiveODBCConnectionBuilder
    class PervasiveODBCConnectionBuilder : ODBCConnectionBuilder
    {
        #region Constructors
        public PervasiveODBCConnectionBuilder(Sage300ConnectionInfo conInfo) : base(conInfo)
        {
        }
        #endregion

        #region Functions
        /// <summary>
        /// Follows the same DSN rule as PervasiveConnectionBuilder but adds no MARS or timeout
        /// settings. Stored credentials are appended as UID and PWD.
        /// </summary>
        public override string GetConnectionString()
        {
            string[] split = this.conInfo.Location.Split("\\".ToCharArray());
            string connectionString = "DSN=" + split[split.Length - 1];
            if (HasStoredCredentials())
            {
                connectionString = connectionString + ";UID=" + GetUsername() + ";PWD=" + GetPassword() + ";Persist Security Info=true;";
            }
            return connectionString;
        }
        #endregion
    }
    #endregion
}
