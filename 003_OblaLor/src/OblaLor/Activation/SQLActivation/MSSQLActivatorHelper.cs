/*
 * Adds a SQL Server primary key constraint named PK_ plus the table name, covering all fields
 * flagged KeyField as one composite key with bracket-quoted identifiers.
 */
using System;
using BrataVio;
using OblaLor;
using System.Collections;

namespace OblaLor.Activation.SQLActivation
{
    internal class MSSQLActivatorHelper : ASQLActivatorHelper
    {        
        public MSSQLActivatorHelper(N49Connection con):
            base(con)
        {            
        }       

        /// <summary>
        /// With no key fields no statement is sent and true is returned. Example: table Orders with
        /// keys Id and Line gives "ALTER TABLE [Orders] ADD CONSTRAINT [PK_Orders] PRIMARY KEY
        /// ([Id], [Line]);" once the trailing comma and space are trimmed.
        /// </summary>
        public override bool AddPrimaryKey(string TableName, ArrayList alFields)
        {
            bool bKeys = false;
            string pk = string.Format(@"ALTER TABLE [{0}] ADD CONSTRAINT [PK_{0}] PRIMARY KEY (", TableName);
            foreach (Field fld in alFields)
            {
                if (fld.KeyField)
                {
                    bKeys = true;
                    pk += "[" + fld.FieldName + "], ";
                }
            }
            pk = pk.TrimEnd(", ".ToCharArray());
            pk += ");";
            try
            {
                if (bKeys)
                {
                    mCon.ExecuteQuery(pk);
                }
            }
            catch (Exception Ex)
            {
                HandleErrors(Ex);
                return false;
            }

            return true; 
        }
    }
}
