/*
 * Reads, writes and deletes values under HKEY_CURRENT_USER at root\ProductName\subkey, where the
 * chosen constructor fixes the root. The root is kept per instance, so instances with different
 * roots work on separate trees.
 */
using System.Data;
using System.Windows.Forms;
using Microsoft.Win32;

namespace OblaLor.Tools
{
    public class RegistryMgr:Entity
    {
        const string cREGKEY_VELTATO = @"Software\Veltato Business Solutions";      

        #region RegistrySettings
        const string cREGISTRY_ACCPAC = @"Software\ACCPAC INTERNATIONAL, INC.\ACCPAC";
        #endregion

        /// <summary>
        /// A path below HKEY_CURRENT_USER with no trailing backslash; every method appends the
        /// product name to it.
        /// </summary>
        private string mRoot;

        #region Constructors

        public RegistryMgr()
        {
            mRoot = cREGKEY_VELTATO;
        }

        public RegistryMgr(string strRoot)
        {
            // strRoot is placed under Software, so "X" gives Software\X.
            mRoot = @"Software\" + strRoot;
        }

        #endregion

        #region Methods

        public object GetRegistryValue(string strKey, string strValueName)
        {
            // The cast to object picks the overload with a default, so strKey is a subkey under
            // the root and a missing value gives null.
            return GetRegistryValue(strKey, strValueName, (object)null);
        }

        /// <summary>
        /// strKeyPath is a full path under HKEY_CURRENT_USER and is not joined to mRoot.
        /// </summary>
        public object GetRegistryValue(string strKeyPath, string strSubkey,
        string strValueName)
        {
            string keyName = strKeyPath + @"\" + strSubkey;
            RegistryKey key = Registry.CurrentUser.OpenSubKey(keyName, true);
            if (key != null)
            {
                object v = key.GetValue(strValueName);
                key.Close();
                return v;
            }
            return null;
        }

        public object GetRegistryValue(string strSubkey,
            string strValueName, object defaultValue)
        {
            string strKeyPath = mRoot + @"\" + Application.ProductName;
            object v = GetRegistryValue(strKeyPath, strSubkey, strValueName);
            // Only null triggers the default; a stored empty string is returned.
            if (v == null)
            {
                return defaultValue;
            }
            else
                return v;
        }


        public void SetRegistryValue(string strSubkey, string strValueName,
        object oValue)
        {
            RegistryKey key = Registry.CurrentUser.OpenSubKey(mRoot + @"\" + Application.ProductName, RegistryKeyPermissionCheck.ReadWriteSubTree);

            if (key == null)
            {
                // The root and product keys are created when missing, and CreateSubKey opens or
                // creates the subkey, so the first write builds the whole path.
                key = Registry.CurrentUser.CreateSubKey(mRoot + @"\" + Application.ProductName, RegistryKeyPermissionCheck.ReadWriteSubTree);
            }

            key = key.CreateSubKey(strSubkey, RegistryKeyPermissionCheck.ReadWriteSubTree);
            key.SetValue(strValueName, oValue);
            key.Close();
        }

        /// <summary>
        /// Does nothing when the product key does not exist yet, as nothing was saved.
        /// </summary>
        public void DeleteSubKey(string strSubkey)
        {
            RegistryKey key = Registry.CurrentUser.OpenSubKey(mRoot + @"\" +
                Application.ProductName,
                true);
            if (key == null)
            {
                return;
            }
            // RegistryKey.DeleteSubKey(string) throws when the subkey is missing or has subkeys of
            // its own.
            key.DeleteSubKey(strSubkey);
            key.Close();
        }


        #endregion

    }
}
