using System;
using BrataVio;
using OblaLor;
using System.Collections;

namespace OblaLor.Activation.SQLActivation
{
    /// <summary>
    /// Sends one ADD PRIMARY KEY statement that covers all key fields as a composite key.
    /// </summary>
    internal class PervasiveActivatorHelper : ASQLActivatorHelper
    {
        public PervasiveActivatorHelper(N49Connection con) : 
            base(con)
        {
        }

        /// <summary>
        /// If the statement fails, the error is handled and false is returned.
        /// </summary>
        public override bool AddPrimaryKey(string TableName, ArrayList alFields)
        {
            try
            {
                string keys = "";
                foreach (Field fld in alFields)
                {
                    if (fld.KeyField)
                    {
                        if (keys.Length > 0) keys += ", ";
                        keys += fld.FieldName;
                    }
                }
                if (keys.Length > 0)
                {
                    string pk = "ALTER TABLE " + TableName + " ADD PRIMARY KEY (" + keys + ")";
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
