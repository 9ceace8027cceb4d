/*
 * Forwards table creation and removal straight to the IActivatorBridge given at construction and
 * returns the bridge's results unchanged.
 */
using System.Collections;
using OblaLor.PortCommunication;
using OblaLor;

namespace OblaLor.Activation
{
    public class BasicActivator : Entity
    {
        private IActivatorBridge mBridge;

        public BasicActivator(IActivatorBridge bridge)
        {
            mBridge = bridge;
        }        

        public bool CreateTable(string strTableName, ArrayList fields)
        {
            return mBridge.CreateTable(strTableName, fields);
        }

        public bool DropTable(string strTableName)
        {
            return mBridge.DropTable(strTableName);
        }
    }
}
