/*
 * Writes one value to an INI file through the Windows WritePrivateProfileString call; the call's
 * result is ignored.
 */
using System.Runtime.InteropServices;

namespace OblaLor.Tools
{
    public class INIWriter
    {
        private string m_FilePath;

        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section,string key, string val, string filePath);

        #region Constructor

        public INIWriter(string strFilePath)
        {
            m_FilePath = strFilePath;
        }

        #endregion

        public void WriteValue(string Section, string Key, string strValue)
        {
            // Under Windows rules, a null Key removes the whole section and a null strValue
            // removes the key.
            INIWriter.WritePrivateProfileString(Section, Key, strValue, m_FilePath);
        }

    }
}
