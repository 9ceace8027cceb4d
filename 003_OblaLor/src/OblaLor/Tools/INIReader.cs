/*
 * Reads values from an INI file through the Windows GetPrivateProfileString call and checks for a
 * section by searching the file's text.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace OblaLor.Tools
{
    public class INIReader
    {
        private string m_FilePath;

        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section,
            string key, string def, StringBuilder retVal,
            int size, string filePath);

        #region Constructor

        public INIReader(string FilePath)
        {
            m_FilePath = FilePath;
        }

        #endregion
        #region Methods

        public string ReadValue(string Section, string Key)
        {
            StringBuilder retVal = new StringBuilder(255);
            // A missing section, key or file gives the empty default; values longer than the
            // 255-character buffer come back cut short.
            GetPrivateProfileString(Section, Key, "", retVal, 255, m_FilePath);
            return retVal.ToString();
        }

        public bool SectionExists(string Section)
        {
            if (System.IO.File.Exists(m_FilePath))
            {
                System.IO.StreamReader file = System.IO.File.OpenText(m_FilePath);
                string word = file.ReadToEnd();
                file.Close();

                // A plain, case-sensitive text search, so the bracketed name also matches inside a
                // comment or a value. A missing file throws ArgumentException instead of returning
                // false.
                return word.Contains("[" + Section + "]");
            }
            else
            {
                throw new ArgumentException("File<" + m_FilePath + "> does not exist.");
            }
        }
        #endregion


    }
}
