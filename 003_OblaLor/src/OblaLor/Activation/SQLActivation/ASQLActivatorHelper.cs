/*
 * Base for database-specific primary-key helpers: it holds the connection they send statements on
 * and declares AddPrimaryKey, which SQLActivator calls after creating a table.
 */
using BrataVio;
using OblaLor;
using System.Collections;

namespace OblaLor.Activation.SQLActivation
{
    internal abstract class ASQLActivatorHelper : Entity
    {
        protected N49Connection mCon;

        public abstract bool AddPrimaryKey(string TableName, ArrayList alFields);

        public ASQLActivatorHelper(N49Connection con)
        {
            mCon = con;
        }       
    }
}
