/*
 * Adapts an OleDbDataReader to IReader by forwarding Read, lookups by ordinal or column name, and
 * Close.
 */
using System.Data.OleDb;
using System.Data.SqlClient;

namespace OblaLor.OLE
{  
   /// <summary>
   /// Defines a OLE Datareader object.
   /// </summary>
   public class OLEDataReader : Entity, IReader
   {
      #region Private Members --------------------
      /// <summary>
      /// Set by the constructor and nulled by Close; any call after Close throws
      /// NullReferenceException.
      /// </summary>
      private OleDbDataReader m_reader;      
      #endregion --------------------

      #region Constructor --------------------

      public OLEDataReader(OleDbDataReader reader) 
      {
         m_reader = reader;           
      }

      #endregion --------------------

      #region Public Functions ---------------
      public bool Read()
      {
         return m_reader.Read();
      }
      #endregion -------------------

      #region Public Properties --------------------

      public object this[int index] 
      {
         get 
         {
            System.Diagnostics.Debug.Assert(m_reader != null, "Your reader is null");
            return m_reader[index];
         }
      }

      public object this[string index] 
      {
         get 
         {
            System.Diagnostics.Debug.Assert(m_reader != null, "Your reader is null");
            return m_reader[index];
         }
      }

      #endregion

      #region Public Methods --------------------

      public void Close() 
      {
         // The reader comes from the shared connection without CloseConnection, so that connection
         // stays open after this call.
         m_reader.Close();

         m_reader = null;
      }
      #endregion
   }
}
