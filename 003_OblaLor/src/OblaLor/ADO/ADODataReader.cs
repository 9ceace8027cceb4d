/*
 * Wraps a SqlDataReader and the SqlConnection it reads from, passing row advancement and column
 * lookup by position or by name straight to the reader. Close releases both objects, and after it
 * the reader field is null, so it must be the last call.
 */
using System.Diagnostics;
using System.Data.SqlClient;
using System.Data.OleDb;

namespace OblaLor.ADO
{
    public class ADODataReader : Entity, IReader
    {
        private SqlDataReader m_reader = null;
        private SqlConnection m_Con = null;
        public ADODataReader(SqlDataReader reader, SqlConnection con)
        {
            m_reader = reader;
            m_Con = con;
        }

        #region IReader Interface
        public bool Read()
        {
            return m_reader.Read();
        }

        public object this[int index]
        {
            get 
            {
                Debug.Assert(m_reader != null, "Your reader is null");
                return m_reader[index];
            }

        }

        public object this[string index]
        {
            get
            {
                Debug.Assert(m_reader != null, "Your reader is null");
                return m_reader[index];
            }
        }

        /// <summary>
        /// The reader is closed before its connection, and both references are cleared so the
        /// objects can be released.
        /// </summary>
        public void Close()
        {
            m_reader.Close();
            m_reader = null;
            m_Con.Close();
            m_Con = null;
        }
        #endregion
    }
}
