using System;
using BrataVio;
using OblaLor;
using System.Collections;

namespace OblaLor.Activation.SQLActivation
{
    /// <summary>
    /// Sends a separate ADD PRIMARY KEY statement for each key field rather than one composite key.
    /// </summary>
    internal class PervasiveActivatorHelper : ASQLActivatorHelper
    {
        public PervasiveActivatorHelper(N49Connection con) : 
            base(con)
        {
        }

        /// <summary>
        /// The first statement that fails stops the loop; keys added before it stay in place.
        /// </summary>
        public override bool AddPrimaryKey(string TableName, ArrayList alFields)
        {
            try
            {
                foreach (Field fld in alFields)
                {
                    if (fld.KeyField)
                    {
                        string pk = "ALTER TABLE " + TableName + " ADD PRIMARY KEY (" + fld.FieldName + ")";
                        mCon.ExecuteQuery(pk);
                    }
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
