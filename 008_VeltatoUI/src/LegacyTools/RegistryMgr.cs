using System.Windows.Forms;
using Microsoft.Win32;

namespace Veltato.UI.LegacyTools
{
    /// <summary>
    /// Instance form of the ConfigRegistry helpers with a chosen root. Every path is
    /// &lt;root&gt;\&lt;Application.ProductName&gt;\&lt;subkey&gt; under HKCU.
    /// </summary>
    class RegistryMgr
    {
        #region Constants
        const string cREGKEY_VELTATO = @"Software\Veltato Business Solutions";
        const string cREGISTRY_ACCPAC = @"Software\ACCPAC INTERNATIONAL, INC.\ACCPAC";
        #endregion

        #region Private Member
        string mRoot;
        #endregion

        #region Constructor
        public RegistryMgr()
        {
            mRoot = cREGKEY_VELTATO;

        }

        /// <summary>
        /// strRoot is relative to Software, so "X" gives HKCU\Software\X.
        /// </summary>
        public RegistryMgr(string strRoot)
        {
            mRoot = @"Software\" + strRoot;

        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Gets a registry setting
        /// </summary>
        /// <param name="strKey">key</param>
        /// <param name="strValueName">value name in key</param>
        /// <returns></returns>
        public object GetRegistryValue(string strKey, string strValueName)
        {
            // The null is cast to object so the default-value overload reads strValueName from the
            // strKey subkey of the product key.
            return GetRegistryValue(strKey, strValueName, (object)null);
        }

        public object GetRegistryValue(string strKeyPath, string strSubkey, string strValueName)
        {
            string strKeyString = strKeyPath + @"\" + strSubkey;
            RegistryKey objKey = Registry.CurrentUser.OpenSubKey(strKeyString, true);

            if (objKey != null)
            {
                object oValue = objKey.GetValue(strValueName);
                objKey.Close();

                return oValue;
            }
            else
            {
                return null;
            }

        }

        public object GetRegistryValue(string strSubkey, string strValueName, object defaultValue)
        {
            // A missing key or value yields defaultValue. A stored value is returned whatever its
            // type.
            string PC_KEY = mRoot + @"\" + Application.ProductName;
            object value = this.GetRegistryValue(PC_KEY, strSubkey, strValueName);
            if (value == null)
            {
                return defaultValue;
            }
            return value;
        }
        /// <summary>
        /// Sets a registry setting
        /// </summary>
        /// <param name="strSubkey">subkey where value is stored</param>
        /// <param name="strValueName">value name where data is stored</param>
        /// <param name="oValue">value to store</param>
        public void SetRegistryValue(string strSubkey, string strValueName, object oValue)
        {
            //	create the key
            RegistryKey objKey = Registry.CurrentUser.OpenSubKey(mRoot + @"\" + Application.ProductName, RegistryKeyPermissionCheck.ReadWriteSubTree);

            // CreateSubKey builds any missing parts of the path, so the first write needs no
            // setup.
            if (objKey == null)
            {
                objKey = Registry.CurrentUser.CreateSubKey(mRoot + @"\" + Application.ProductName, RegistryKeyPermissionCheck.ReadWriteSubTree);
            }

            //	create the subkey for this application
            objKey = objKey.CreateSubKey(strSubkey, RegistryKeyPermissionCheck.ReadWriteSubTree);

            //Write the values to a registry key
            objKey.SetValue(strValueName, oValue);

            objKey.Close();
        }
        /// <summary>
        /// Deletes a subkey and any child subkeys recursively.
        /// </summary>
        /// <param name="strSubkey">Name (or subkey) of the subkey you want to delete</param>
        public void DeleteSubKey(string strSubkey)
        {
            //	get the registry for this application
            RegistryKey objKey = Registry.CurrentUser.OpenSubKey(mRoot + @"\" + Application.ProductName, true);
            //	nothing was saved yet, so there is nothing to delete
            if (objKey == null)
            {
                return;
            }
            //	delete the specified subkey
            objKey.DeleteSubKeyTree(strSubkey);
            //	close the subkey
            objKey.Close();
        }
        #endregion
    }
}
