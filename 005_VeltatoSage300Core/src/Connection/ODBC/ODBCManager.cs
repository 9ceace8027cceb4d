using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Win32;
using ODBCMngr;



namespace Veltato.Sage300.Core.Connection.ODBC
{
    /*
     This class is a wrapper for a ODBC Drivers and DSNs
             ODBC
                |
                - Drivers
                - DSNs (User, System)
    
     */
    public class ODBCManager
    {        
        /// <summary>
        /// Private constructor; the class is used only through its static members.
        /// </summary>
        private ODBCManager()
        {
        }

        // These constant definitions contain constant strings, that
        // represent Registry key names.
        private const string ODBC_LOC_IN_REGISTRY =
            @"SOFTWARE\ODBC\";
        private const string ODBC_INI_LOC_IN_REGISTRY =
            ODBC_LOC_IN_REGISTRY + @"ODBC.INI\";
        private const string DSN_LOC_IN_REGISTRY =
            ODBC_INI_LOC_IN_REGISTRY + @"ODBC Data Sources\";
        private const string ODBCINST_INI_LOC_IN_REGISTRY =
            ODBC_LOC_IN_REGISTRY + @"ODBCINST.INI\";
        private const string ODBC_DRIVERS_LOC_IN_REGISTRY =
            ODBCINST_INI_LOC_IN_REGISTRY + @"ODBC Drivers\";
        
        /// <summary>
        /// Retrieve a list of ODBCDrivers configured on the system.
        /// </summary>
        /// <returns>
        /// An array of ODBCDriver objects
        /// </returns>
        public static ODBCDriver[] GetODBCDrivers()
        {
            // Returns null, not an empty array, when the key is missing or no driver could be
            // read.
            ArrayList alDriverList = new ArrayList();
            ODBCDriver[] arDrivers = null;
            string[] arDriverNames = null;

            // Open a subkey for "ODBC Drivers"
            RegistryKey rkDriverList =
                OpenComplexSubKey(
                Registry.LocalMachine, ODBC_DRIVERS_LOC_IN_REGISTRY, false);
            // If this key is valid then we have valid drivers, so
            // get the names of the drivers in a string array.
            if (rkDriverList != null)
            {
                // Each value name under "ODBC Drivers" is a driver name; its attributes are read
                // from the matching key under ODBCINST.INI.
                arDriverNames = rkDriverList.GetValueNames();
                rkDriverList.Close();

                // Iterate thru the driver names to populate the driver list
                if (arDriverNames != null)
                {
                    foreach (string sDriverName in arDriverNames)
                    {
                        ODBCDriver dvrDriver = GetODBCDriver(sDriverName);
                        if (dvrDriver != null)
                            alDriverList.Add(dvrDriver);
                    }


                    // If the driver list has values, re-initialize
                    // the static array and copy to it.
                    if (alDriverList.Count > 0)
                    {
                        arDrivers = new ODBCDriver[alDriverList.Count];
                        alDriverList.CopyTo(arDrivers, 0);
                    }
                }
            }

            return arDrivers;
        }

        /// <summary>
        /// Retrieve an installed driver by driver name
        /// </summary>
        /// <param name="driverName"></param>
        /// <returns></returns>
        public static ODBCDriver GetODBCDriver(string driverName)
        {
            int iNdx = 0;
            ODBCDriver dvrDriver = null;
            string[] arValues = null;
            string[] arDriverValue = null;
            RegistryKey rkInstDriversSubKey = null;

            // Open the driver name sub key in ODBCINST.INI/ODBC Drivers
            rkInstDriversSubKey = OpenComplexSubKey(
                Registry.LocalMachine, ODBCINST_INI_LOC_IN_REGISTRY + driverName, false);
            // If the subkey is valid
            if (rkInstDriversSubKey != null)
            {
                // Get the driver attribute value names
                arValues = rkInstDriversSubKey.GetValueNames();
                // This array runs parallel to the value names, and ParseForDriver matches the two
                // by index, so the order must stay the same.
                arDriverValue = new string[arValues.Length];

                // Iterate thru attribute value names and populate the driver
                // attribute value array...
                foreach (string sAttr in arValues)
                {
                    // A value that disappears between GetValueNames and GetValue returns null, and
                    // ToString then throws.
                    arDriverValue[iNdx] = rkInstDriversSubKey.GetValue(sAttr).ToString();
                    iNdx++;
                }

                // Parse the driver from the attribute value array
                dvrDriver = ODBCDriver.ParseForDriver(driverName, arValues, arDriverValue);
                rkInstDriversSubKey.Close();
            }

            return dvrDriver;
        }

        /// <summary>
        /// Goes through the system sources and gets the datnames and descriptions from all the system DSNs.
        /// This call is HKLM
        /// </summary>
        /// <returns></returns>
        public static ODBCDSN[] GetSystemDSNList()
        {
            return GetDSNList(Registry.LocalMachine);
        }

        /// <summary>
        /// Looks up a machine-wide DSN under HKLM; GetUserDSN does the same under HKCU.
        /// </summary>
        public static ODBCDSN GetSystemDSN(string dsnName)
        {
            return GetDSN(Microsoft.Win32.Registry.LocalMachine, dsnName);
        }

        /// <summary>
        /// Goes through the user sources and gets the datnames and
        /// descriptions from all the user DSNs
        /// This call is for HKCU
        /// </summary>
        public static ODBCDSN[] GetUserDSNList()
        {
            return GetDSNList(Registry.CurrentUser);
        }

        public static ODBCDSN GetUserDSN(string dsnName)
        {
            return GetDSN(Microsoft.Win32.Registry.CurrentUser, dsnName);
        }

        /// <summary>
        /// Returns null for a null base key, for a missing key, or when no DSN is found, never an
        /// empty array.
        /// </summary>
        private static ODBCDSN[] GetDSNList(Microsoft.Win32.RegistryKey baseKey)
        {
            ArrayList alDSNList = new ArrayList();
            ODBCDSN[] arDsnList = null;
            // Check to be sure that the reg. key is not null
            if (baseKey == null)
                return null;

            // Create a ref registry key for a DSN list and initialize it
            // to null. Open the subkey under that key.
            RegistryKey rkDsnList =
                OpenComplexSubKey(baseKey, DSN_LOC_IN_REGISTRY, false);

            // If the key is valid, then layer more subkeys and get the values
            if (rkDsnList != null)
            {
                String[] arDsnDvr = rkDsnList.GetValueNames();

                // Check to be sure the string array is not null. If so, iterate thru it
                // getting the DSNs.
                if (arDsnDvr != null)
                {
                    foreach (string sDsnName in arDsnDvr)
                    {
                        ODBCDSN dsn = GetDSN(baseKey, sDsnName);
                        if (dsn != null)
                            alDSNList.Add(dsn);
                    }

                    // If the DSN list has values, re-initialize
                    // the static array and copy to it.
                    if (alDSNList.Count > 0)
                    {
                        arDsnList = new ODBCDSN[alDSNList.Count];
                        alDSNList.CopyTo(arDsnList, 0);
                    }
                }
                rkDsnList.Close();
            }
            return arDsnList;
        }

        private static ODBCDSN GetDSN(Microsoft.Win32.RegistryKey baseKey, string dsnName)
        {
            int iNdx = 0;
            string sDsnDvr = null;
            RegistryKey rkDsnList = null;
            RegistryKey rkDSN = null;
            string[] arDriverValues = null;
            string[] arDsnValue = null;

            ODBCDSN dsn = null;
            rkDsnList = OpenComplexSubKey(baseKey, DSN_LOC_IN_REGISTRY, false);
            if (rkDsnList != null)
            {
                // The driver name for the DSN comes from "ODBC Data Sources". If the DSN is not
                // listed there, it stays null.
                sDsnDvr = rkDsnList.GetValue(dsnName)?.ToString();
                rkDsnList.Close();
            }

            // Attributes come from the DSN's own key under ODBC.INI, which is a different key from
            // the list read above.
            rkDSN = OpenComplexSubKey(baseKey, ODBC_INI_LOC_IN_REGISTRY + dsnName, false);
            // If the subkey is valid
            if (rkDSN != null)
            {
                // Get the driver attribute value names
                arDriverValues = rkDSN.GetValueNames();
                arDsnValue = new string[arDriverValues.Length];

                // Iterate thru attribute value names and populate the driver attribute value array...
                foreach (string sAttr in arDriverValues)
                {
                    arDsnValue[iNdx] = rkDSN.GetValue(sAttr).ToString();
                    iNdx++;
                }

                // The names and values are matched by index, as in GetODBCDriver.
                dsn = ODBCDSN.ParseForODBCDSN(dsnName, sDsnDvr, arDriverValues, arDsnValue);
                rkDSN.Close();
            }

            return dsn;
        }

        /// <summary>
        /// Opens the path one segment at a time. Empty segments, such as the one left by a trailing
        /// backslash, are skipped. Intermediate keys are not closed.
        /// </summary>
        public static RegistryKey OpenComplexSubKey(RegistryKey baseKey, string complexKeyStr, bool writable)
        {
            // if the base key is null, return null
            if (baseKey == null)
                return null;

            // start the index and char count
            int iStartNdx = 0;
            int iNextNdx = 0;

            // initialize the key string to be used
            // initialize and set to the base key, which should be a permanent
            // path to either computer config or user config.
            string sKeyStr = complexKeyStr;
            // A null path returns baseKey itself, so the caller must not close what it gets back.
            RegistryKey rkWorkingKey = baseKey;

            // if the complext key is null, return the base key
            if (complexKeyStr == null)
                return rkWorkingKey;

            // loop thru the complex key string, parsing it into distinct
            // key strings. use the OpenSubkey method to assemble the registry
            // key components to get to the subkey being requested.
            do
            {
                // If any segment is missing, OpenSubKey returns null and the method returns
                // null.
                iNextNdx = complexKeyStr.IndexOf(@"\", iStartNdx);
                if (iNextNdx != -1)
                {
                    sKeyStr = complexKeyStr.Substring(iStartNdx, iNextNdx - iStartNdx);
                    iStartNdx = iNextNdx + 1;
                }
                else
                {
                    sKeyStr = complexKeyStr.Substring(iStartNdx);
                }

                // If the key is not an empty string, get the named key instance
                // relative to the current subkey.
                if (!sKeyStr.Equals(string.Empty))
                {
                    rkWorkingKey = rkWorkingKey.OpenSubKey(sKeyStr, writable);
                    if (rkWorkingKey == null)
                        return null;
                }

            } while (iNextNdx != -1);

            return rkWorkingKey;
        }
    }

    public enum ODBC_DRIVERS
    {
        SQL_SERVER
    }
}
