/*
 * Appends one timestamped line per call to a daily log file in a logs folder beside the settings
 * file. It creates the folder when needed and opens and closes the file on every call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LorraTo.Settings;
using System.Globalization;

namespace LorraTo.Helpers
{
    public class Logger
    {
        public static void Write(string message)
        {
            // Cuts OptionsLocation at the first "\PortalSetup.xml". If that text is absent,
            // IndexOf returns -1 and Remove throws ArgumentOutOfRangeException.
            string logfile = WebConnectSettings.OptionsLocation.Remove(WebConnectSettings.OptionsLocation.IndexOf("\\PortalSetup.xml"));
            // The en-US culture fixes the digits and calendar of the date, so each calendar day
            // gets exactly one file.
            string logname = DateTime.Now.ToString("yyyy.MM.dd", CultureInfo.GetCultureInfo("en-US")) + ".log";
            FileInfo fi = new FileInfo(logfile + @"\logs\" + logname);
            Directory.CreateDirectory(Path.GetDirectoryName(fi.FullName));
            using (StreamWriter w = File.AppendText(fi.FullName))
            {
                w.WriteLine(string.Format("{0} - {1}", DateTime.Now.ToString("hh:mm:ss tt"), message));
            }
        }
    }
}
