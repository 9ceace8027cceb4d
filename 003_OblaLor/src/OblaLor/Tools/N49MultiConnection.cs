using System;
using System.Collections;

using BrataVio;

namespace OblaLor.Tools
{
    /// <summary>
    /// This class is used to run the same query across multiple databases at once. To use this class simply
    /// add in the connections that you wish to use then run ExecuteQuery or OpenQuery.
    /// </summary>
    public class N49MultiConnection
    {
        #region Member Fields

        /// <summary>
        /// Holds the connections in the order they were added. The indexer casts each entry to
        /// N49Connection.
        /// </summary>
        private ArrayList m_ConnectList;

        #endregion

        #region Properties

        public int ConnectionCount
        {
            get
            {
                return m_ConnectList.Count;
            }
        }

        public N49Connection this[int iIndex]
        {
            get
            {
                // iIndex must be 0 to ConnectionCount - 1, or ArrayList throws
                // ArgumentOutOfRangeException.
                return (N49Connection)m_ConnectList[iIndex];
            }
        }

        #endregion

        public N49MultiConnection()
        {
            m_ConnectList = new ArrayList();
        }

        /// <summary>
        /// Adds a connection to be used when running a query
        /// </summary>
        /// <param name="con">The connection to add</param>
        public void AddConnection(N49Connection con)
        {
            m_ConnectList.Add(con);
        }

        /// <summary>
        /// Runs an SQL query through the N49Conector
        /// </summary>
        /// <param name="qQry">A Qurey object that's made from an SQL string.</param>
        public void ExecuteQuery(string qQry)
        {
            N49Connection con;

            // Connections run one after another in add order. An exception from one stops the
            // rest, and this method does nothing to undo what earlier connections already ran.
            for (int i = 0; i < m_ConnectList.Count; i++)
            {
                con = this[i];
                con.ExecuteQuery((Query)qQry);
            }

        }

        /// <summary>
        /// Runs a query on a database and returns an results.
        /// </summary>
        /// <param name="qQry">A query object containing the SQL String</param>
        /// <returns>A list of IDataSets populated with the results of the query </returns>
        public IDataSet[] OpenQuery(string qQry)
        {
            N49Connection con;
            // outputData[i] holds the result from the connection at index i. With no connections,
            // the array is empty.
            IDataSet[] outputData = new IDataSet[m_ConnectList.Count];

            for (int i = 0; i < m_ConnectList.Count; i++)
            {
                con = this[i];
                outputData[i] = con.OpenQuery((Query)qQry);
            }
            return outputData;
        }
    }
}
