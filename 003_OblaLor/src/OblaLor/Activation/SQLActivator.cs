/*
 * Implements IActivatorBridge by sending CREATE TABLE and DROP TABLE statements over a connection
 * from N49ConnectionFactory, then adding primary keys through a database-specific helper. The
 * helper is chosen once in the constructor from the connection's DBType. Only SQL Server and
 * Pervasive are handled; any other type throws ArgumentException, so the object cannot be built
 * for those databases.
 */
using System;
using OblaLor;
using OblaLor.Connections.ConcreteConnections;
using BrataVio;
using System.Collections;
using System.Windows.Forms;
using OblaLor.Activation.SQLActivation;

namespace OblaLor.Activation
{
    public class SQLActivator : Entity, IActivatorBridge
    {
        private N49Connection mCon;
        private ASQLActivatorHelper helper;
        
        public SQLActivator()
        {
            mCon = N49ConnectionFactory.Create();
            helper = GetHelper(mCon.DBType);
        }

        private ASQLActivatorHelper GetHelper(DatabaseType dbType)
        {
            if (dbType == DatabaseType.MSSQL)
            {
                return new MSSQLActivatorHelper(mCon);
            }
            else if (dbType == DatabaseType.PERVASIVE)
            {
                return new PervasiveActivatorHelper(mCon); 
            }
            else
            {
                throw new ArgumentException("No SQL Helper available for DBType: " + dbType.ToString());
            }
        }

        /// <summary>
        /// Creates a table
        /// </summary>
        public bool CreateTable(string TableName, ArrayList alFields)
        {
            // Every column is declared NOT NULL. For fields A and B the text becomes "CREATE TABLE
            // T ( A <type> NOT NULL, B <type> NOT NULL);" after the trailing separator is trimmed.
            string strSql = "CREATE TABLE " + TableName + " ( ";

            foreach (Field fld in alFields)
            {
                // Each field is given the connection's database type before its FieldTypeString is
                // read, and this changes the Field objects in alFields.
                fld.DBType = mCon.DBType;
                strSql += fld.FieldName + " " + fld.FieldTypeString;                
                strSql += " NOT NULL, ";
            }            
            
            strSql = strSql.TrimEnd(", ".ToCharArray());
            strSql += ");";

            try
            {
                mCon.ExecuteQuery(strSql);
            }
            catch (Exception Ex)
            {
                HandleErrors(Ex);
                return false;
            }

            // Keys are added only after the table was created, and the overall result is the
            // helper's result.
            return helper.AddPrimaryKey(TableName, alFields);                        
        }

        /// <summary>
        /// Any failure, including a missing table, yields false without error handling, so callers
        /// can drop a table before creating it whether or not it exists.
        /// </summary>
        public bool DropTable(string TableName)
        {
            string strSql = "DROP TABLE " + TableName;
            try
            {
                mCon.ExecuteQuery(strSql);
            }
            catch
            {
                return false;
            }

            return true;
        }
    }
}
