/*
 * Saves and restores a form's window state and bounds in the current user's registry. It also
 * offers static read, write and delete helpers for values under the current user's Software tree.
 * Most helpers build the path from a fixed root, Application.ProductName and a subkey; the
 * overloads that take strKey use Software\strKey instead of the fixed root. GetFormSettings reads
 * what SaveFormSetting(Form) writes, under a subkey named after the form. GetAccpacDefaultPath is
 * the one method that reads from the local-machine hive.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Data;

namespace OblaLor.Tools
{
    public class ConfigRegistry : Entity
    {
        #region RegistrySettings
        const string cREGISTRY_ACCPAC = @"Software\ACCPAC INTERNATIONAL, INC.\ACCPAC";
        const string cREGISTRY_TOP = "Top";
        const string cREGISTRY_LEFT = "Left";
        const string cREGISTRY_WIDTH = "Width";
        const string cREGISTRY_HEIGHT = "Height";
        const string CREGISTRY_WINDOWSTATE = "WindowsState";
        /// <summary>
        /// Stored numbers for the window state; GetFormSettings switches on them, so saved values
        /// must keep these meanings.
        /// </summary>
        const int cWindowStateNormal = 0;
        const int cWindowStateMax = 1;
        const int cWindowStateMin = 2;
        #endregion

        #region Methods

        public static void GetFormSettings(Form frm)
        {
            // The form name is the registry subkey, so it must be set before this call.
            if (frm.Name == string.Empty)
            {
                throw new Exception("Form name is empty!  The form may not be initialized yet");
            }

            // A missing value reads as Normal. The value is cast to int, so it must have been
            // stored as an integer, as SaveFormSetting does. A stored number other than 0, 1 or 2
            // leaves the form unchanged.
            switch ((int)GetRegistryValue(frm.Name, CREGISTRY_WINDOWSTATE, cWindowStateNormal))
            {
                case cWindowStateNormal:
                    // Setting Normal first makes the bounds below apply to the restored window;
                    // each bound falls back to the form's current value when none was saved.
                    frm.WindowState = FormWindowState.Normal;
                    frm.Top = (int)GetRegistryValue(frm.Name, cREGISTRY_TOP, frm.Top);
                    frm.Left = (int)GetRegistryValue(frm.Name, cREGISTRY_LEFT, frm.Left);
                    frm.Height = (int)GetRegistryValue(frm.Name, cREGISTRY_HEIGHT, frm.Height);
                    frm.Width = (int)GetRegistryValue(frm.Name, cREGISTRY_WIDTH, frm.Width);

                    break;
                case cWindowStateMax:
                    frm.WindowState = FormWindowState.Maximized;
                    break;
                // A form saved minimized comes back normal with its own current bounds, because
                // saved bounds are read only in the Normal case.
                case cWindowStateMin:
                    frm.WindowState = FormWindowState.Normal; //The window will always be visible.
                    break;
            }
        }

        /// <summary>
        /// Writes under Software\key\ProductName\form name through the four-argument
        /// SetRegistryValue. GetFormSettings reads only the fixed root, so these values are read
        /// back through the four-argument GetRegistryValue with the same key.
        /// </summary>
        public static void SaveFormSetting(Form frm, string key)
        {
            int l_WindowState = cWindowStateNormal;
            switch (frm.WindowState)
            {
                // Bounds are written only for a normal window, so after a maximized or minimized
                // save the registry keeps the bounds from the last normal save.
                case FormWindowState.Normal:
                    l_WindowState = cWindowStateNormal;
                    SetRegistryValue(key, frm.Name, cREGISTRY_TOP, frm.Top);
                    SetRegistryValue(key, frm.Name, cREGISTRY_LEFT, frm.Left);
                    SetRegistryValue(key, frm.Name, cREGISTRY_HEIGHT, frm.Height);
                    SetRegistryValue(key, frm.Name, cREGISTRY_WIDTH, frm.Width);
                    break;
                case FormWindowState.Maximized:
                    l_WindowState = cWindowStateMax;
                    break;
                case FormWindowState.Minimized:
                    l_WindowState = cWindowStateMin;
                    break;

            }
            SetRegistryValue(key, frm.Name, CREGISTRY_WINDOWSTATE, l_WindowState);
        }

        /// <summary>
        /// Counterpart of GetFormSettings: writes under the fixed root and product name, in a
        /// subkey named after the form.
        /// </summary>
        public static void SaveFormSetting(Form frm)
        {
            int l_WindowState = cWindowStateNormal;
            switch (frm.WindowState)
            {
                case FormWindowState.Normal:
                    l_WindowState = cWindowStateNormal;
                    SetRegistryValue(frm.Name, cREGISTRY_TOP, frm.Top);
                    SetRegistryValue(frm.Name, cREGISTRY_LEFT, frm.Left);
                    SetRegistryValue(frm.Name, cREGISTRY_HEIGHT, frm.Height);
                    SetRegistryValue(frm.Name, cREGISTRY_WIDTH, frm.Width);
                    break;
                case FormWindowState.Maximized:
                    l_WindowState = cWindowStateMax;
                    break;
                case FormWindowState.Minimized:
                    l_WindowState = cWindowStateMin;
                    break;

            }
            SetRegistryValue(frm.Name, CREGISTRY_WINDOWSTATE, l_WindowState);
        }

        /// <summary>
        /// The cast to object selects the overload with a default, so strKey is a subkey under the
        /// fixed root and a missing value gives null.
        /// </summary>
        public static object GetRegistryValue(string strKey, string strValueName)
        {
            return GetRegistryValue(strKey, strValueName, (object)null);
        }

        /// <summary>
        /// strKeyPath is taken as a full path under HKEY_CURRENT_USER. Returns null when the key is
        /// missing or the value is absent.
        /// </summary>
        public static object GetRegistryValue(string strKeyPath, string strSubkey,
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

        public const string cREGKEY_VELTATO = @"Software\Veltato Business Solutions";

        /// <summary>
        /// Falls back to defaultValue only when the value is null, so a stored empty string is
        /// returned as is.
        /// </summary>
        public static object GetRegistryValue(string strSubkey,
            string strValueName, object defaultValue)
        {
            string strKeyPath = cREGKEY_VELTATO + @"\" + Application.ProductName;
            object v = GetRegistryValue(strKeyPath, strSubkey, strValueName);
            if (v == null)
            {
                return defaultValue;
            }
            else
                return v;
        }


        public static void SetRegistryValue(string strSubkey, string strValueName,
        object oValue)
        {
            // The product key is created when missing, and CreateSubKey then opens or creates the
            // subkey, so a write does not need the path to exist first.
            RegistryKey key = Registry.CurrentUser.OpenSubKey(cREGKEY_VELTATO + @"\" + Application.ProductName, RegistryKeyPermissionCheck.ReadWriteSubTree);

            if (key == null)
            {
                key = Registry.CurrentUser.CreateSubKey(cREGKEY_VELTATO + @"\" + Application.ProductName, RegistryKeyPermissionCheck.ReadWriteSubTree);
            }

            key = key.CreateSubKey(strSubkey, RegistryKeyPermissionCheck.ReadWriteSubTree);
            key.SetValue(strValueName, oValue);
            key.Close();
        }

        /// <summary>
        /// Same as the three-argument form but rooted at Software\strKey instead of the fixed root.
        /// </summary>
        public static void SetRegistryValue(string strKey, string strSubKey, string strValueName, object oValue)
        {
            RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\" + strKey + @"\" + Application.ProductName, RegistryKeyPermissionCheck.ReadWriteSubTree);

            if (key == null)
            {
                key = Registry.CurrentUser.CreateSubKey(@"Software\" + strKey + @"\" + Application.ProductName, RegistryKeyPermissionCheck.ReadWriteSubTree);
            }

            key = key.CreateSubKey(strSubKey, RegistryKeyPermissionCheck.ReadWriteSubTree);
            key.SetValue(strValueName, oValue);
            key.Close();
        }

        /// <summary>
        /// Reads from Software\strKey\ProductName\strSubkey, the path the four-argument
        /// SetRegistryValue writes.
        /// </summary>
        public static object GetRegistryValue(string strKey, string strSubkey,
            string strValueName, object defaultValue)
        {
            string strKeyPath = @"Software\" + strKey + @"\" + Application.ProductName;
            object v = GetRegistryValue(strKeyPath, strSubkey, strValueName);
            if (v == null)
            {
                return defaultValue;
            }
            else
                return v;
        }

        /// <summary>
        /// Returns silently when the product key is missing. RegistryKey.DeleteSubKey(string)
        /// throws when the subkey does not exist or still has subkeys of its own.
        /// </summary>
        public static void DeleteSubKey(string strSubkey)
        {
            RegistryKey key = Registry.CurrentUser.OpenSubKey(cREGKEY_VELTATO + @"\" +
                Application.ProductName,
                true);
            if (key == null)
            {
                return;
            }
            key.DeleteSubKey(strSubkey);
            key.Close();
        }

        /// <summary>
        /// Reads the Programs value of the Accpac configuration key under HKEY_LOCAL_MACHINE,
        /// opened read-only; returns null when the key or the value is missing.
        /// </summary>
        public static object GetAccpacDefaultPath()
        {
        

                RegistryKey m_key;
                    m_key = Registry.LocalMachine.OpenSubKey(cREGISTRY_ACCPAC + @"\Configuration");
                    

                object Value = null;
                if (m_key != null)
                {

                    Value = m_key.GetValue("Programs");
                    m_key.Close();
                }

                return Value;


        }

     
        #endregion
    }
}//end namespace
