using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Veltato.UI.LegacyTools
{
    /// <summary>
    /// Static helpers that keep per-form settings under HKCU\Software\Veltato Business
    /// Solutions\&lt;Application.ProductName&gt;\&lt;subkey&gt;. Some overloads take another root
    /// under Software instead.
    /// </summary>
    class ConfigRegistry
    {
        #region Constants
        const string cREGISTRY_ACCPAC = @"Software\ACCPAC INTERNATIONAL, INC.\ACCPAC";
        const string cREGISTRY_TOP = "Top";
        const string cREGISTRY_LEFT = "Left";
        const string cREGISTRY_WIDTH = "Width";
        const string cREGISTRY_HEIGHT = "Height";
        const string CREGISTRY_WINDOWSTATE = "WindowsState";

        //**************************************************************************
        //*	Veltato.WindowState Comp Enum Constants
        //**************************************************************************
        const int cWindowStateNormal = 0;        //Comp.WindowState.cWindowStateNormal
        /// <summary>
        /// Stored as DWORD values 0, 1 and 2 under "WindowsState". The read and write sides must
        /// agree on these numbers.
        /// </summary>
        const int cWindowStateMax = 1;        //Comp.WindowState.cWindowStateMax
        const int cWindowStateMin = 2;        //Comp.WindowState.cWindowStateMin

        public const string cREGKEY_VELTATO = @"Software\Veltato Business Solutions";

        #endregion

        #region Public Methods

        /// <summary>
        /// Get Form settings
        /// </summary>
        /// <param name="frm">Form</param>
        public static void GetFormSettings(Form frm)
        {
            // The form name becomes the registry subkey, so an empty name would read the product
            // key itself.
            if (frm.Name == string.Empty)
            {
                throw (new Exception("Form name is empty!  The form may not be initialized yet"));
            }

            // Registry ints come back boxed as Int32, and a value of any other type makes this
            // cast throw. A missing value falls back to Normal and to the form's current bounds.
            switch ((int)GetRegistryValue(frm.Name, CREGISTRY_WINDOWSTATE, cWindowStateNormal))
            {
                case cWindowStateNormal:
                    frm.WindowState = FormWindowState.Normal;
                    frm.Top = (int)GetRegistryValue(frm.Name, cREGISTRY_TOP, frm.Top);
                    frm.Left = (int)GetRegistryValue(frm.Name, cREGISTRY_LEFT, frm.Left);
                    frm.Height = (int)GetRegistryValue(frm.Name, cREGISTRY_HEIGHT, frm.Height);
                    frm.Width = (int)GetRegistryValue(frm.Name, cREGISTRY_WIDTH, frm.Width);
                    break;
                // Only the state is restored here; the stored bounds are not read.
                case cWindowStateMax:
                    frm.WindowState = FormWindowState.Maximized;
                    break;
                // A saved Minimized state is restored as Normal with the current bounds, because
                // no position is saved for it.
                case cWindowStateMin:
                    frm.WindowState = FormWindowState.Normal;
                    break;
            }
        }

        /// <summary>
        /// Writes under HKCU\Software\&lt;key&gt;\&lt;ProductName&gt;\&lt;form name&gt;.
        /// GetFormSettings reads the Veltato root instead, so these values come back only through
        /// the four-argument GetRegistryValue with the same key.
        /// </summary>
        public static void SaveFormSetting(Form frm, string key)
        {
            int windowsState = cWindowStateNormal;

            switch (frm.WindowState)
            {
                // Bounds are saved only in Normal state, so a maximized or minimized size never
                // overwrites the last normal bounds.
                case FormWindowState.Normal:
                    windowsState = cWindowStateNormal;
                    SetRegistryValue(key, frm.Name, cREGISTRY_TOP, frm.Top);
                    SetRegistryValue(key, frm.Name, cREGISTRY_LEFT, frm.Left);
                    SetRegistryValue(key, frm.Name, cREGISTRY_HEIGHT, frm.Height);
                    SetRegistryValue(key, frm.Name, cREGISTRY_WIDTH, frm.Width);
                    break;

                case FormWindowState.Maximized:
                    windowsState = cWindowStateMax;
                    break;

                case FormWindowState.Minimized:
                    windowsState = cWindowStateMin;
                    break;
            }

            SetRegistryValue(key, frm.Name, CREGISTRY_WINDOWSTATE, windowsState);
        }

        public static void SaveFormSetting(Form frm)
        {
            int windowsState = cWindowStateNormal;

            switch (frm.WindowState)
            {
                case FormWindowState.Normal:
                    windowsState = cWindowStateNormal;
                    SetRegistryValue(frm.Name, cREGISTRY_TOP, frm.Top);
                    SetRegistryValue(frm.Name, cREGISTRY_LEFT, frm.Left);
                    SetRegistryValue(frm.Name, cREGISTRY_HEIGHT, frm.Height);
                    SetRegistryValue(frm.Name, cREGISTRY_WIDTH, frm.Width);
                    break;

                case FormWindowState.Maximized:
                    windowsState = cWindowStateMax;
                    break;

                case FormWindowState.Minimized:
                    windowsState = cWindowStateMin;
                    break;
            }

            SetRegistryValue(frm.Name, CREGISTRY_WINDOWSTATE, windowsState);
        }

        /// <summary>
        /// Gets a registry setting
        /// </summary>
        /// <param name="strKey">key</param>
        /// <param name="strValueName">value name in key</param>
        /// <returns></returns>
        public static object GetRegistryValue(string strKey, string strValueName)
        {
            // The null is cast to object so the default-value overload is used. It reads
            // strValueName from the strKey subkey of the product key, or returns null.
            return GetRegistryValue(strKey, strValueName, (object)null);
        }

        public static object GetRegistryValue(string strKeyPath, string strSubkey, string strValueName)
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
                // A missing key and a missing value both come back as null.
                return null;
            }

        }

        public static object GetRegistryValue(string strSubkey, string strValueName, object defaultValue)
        {
            string PC_KEY = cREGKEY_VELTATO + @"\" + Application.ProductName;
            object value = GetRegistryValue(PC_KEY, strSubkey, strValueName);
            // A stored value is returned as it is, even if its type differs from defaultValue.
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
        public static void SetRegistryValue(string strSubkey, string strValueName, object oValue)
        {
            //	create the key
            RegistryKey objKey = Registry.CurrentUser.OpenSubKey(cREGKEY_VELTATO + @"\" + Application.ProductName, RegistryKeyPermissionCheck.ReadWriteSubTree);

            // CreateSubKey opens an existing key or creates the whole path, so the first run needs
            // no setup.
            if (objKey == null)
            {
                objKey = Registry.CurrentUser.CreateSubKey(cREGKEY_VELTATO + @"\" + Application.ProductName, RegistryKeyPermissionCheck.ReadWriteSubTree);
            }

            //	create the subkey for this application
            objKey = objKey.CreateSubKey(strSubkey, RegistryKeyPermissionCheck.ReadWriteSubTree);

            //Write the values to a registry key
            objKey.SetValue(strValueName, oValue);

            objKey.Close();
        }

        /// <summary>
        /// strKey gets "Software\" prepended, so "X" writes to
        /// HKCU\Software\X\&lt;ProductName&gt;\&lt;strSubKey&gt;.
        /// </summary>
        public static void SetRegistryValue(string strKey, string strSubKey, string strValueName, object oValue)
        {
            //	create the key
            RegistryKey objKey = Registry.CurrentUser.OpenSubKey(@"Software\" + strKey + @"\" + Application.ProductName, RegistryKeyPermissionCheck.ReadWriteSubTree);

            if (objKey == null)
            {
                objKey = Registry.CurrentUser.CreateSubKey(@"Software\" + strKey + @"\" + Application.ProductName, RegistryKeyPermissionCheck.ReadWriteSubTree);
            }

            //	create the subkey for this application
            objKey = objKey.CreateSubKey(strSubKey, RegistryKeyPermissionCheck.ReadWriteSubTree);

            //Write the values to a registry key
            objKey.SetValue(strValueName, oValue);

            objKey.Close();
        }

        public static object GetRegistryValue(string strKey, string strSubkey, string strValueName, object defaultValue)
        {
            string PC_KEY = @"Software\" + strKey + @"\" + Application.ProductName;
            object value = GetRegistryValue(PC_KEY, strSubkey, strValueName);
            if (value == null)
            {
                return defaultValue;
            }
            return value;
        }
        /// <summary>
        /// Deletes a subkey and any child subkeys recursively.
        /// </summary>
        /// <param name="strSubkey">Name (or subkey) of the subkey you want to delete</param>
        public static void DeleteSubKey(string strSubkey)
        {
            //	get the registry for this application
            RegistryKey objKey = Registry.CurrentUser.OpenSubKey(cREGKEY_VELTATO + @"\" + Application.ProductName, true);
            //	nothing was saved yet, so there is nothing to delete
            if (objKey == null)
            {
                return;
            }
            //	delete the specified subkey
            objKey.DeleteSubKey(strSubkey);
            //	close the subkey
            objKey.Close();
        }

        //Related to Sage accounting system
        public static object GetAccpacDefaultPath()
        {
            // Read from HKLM without write access. Returns null when the key or the "Programs"
            // value is missing.
            RegistryKey objKey = Registry.LocalMachine.OpenSubKey(@"Software\ACCPAC INTERNATIONAL, INC.\ACCPAC\Configuration");
            object oValue = null;
            if (objKey != null)
            {
                oValue = objKey.GetValue("Programs");
                objKey.Close();
            }

            return oValue;
        }
        #endregion
    }
}
