/*
 * Appends log lines to one text file per day under the project path's logs folder and opens that
 * file on request. Each entry becomes a Log stamped when it is created, and the file is named from
 * that stamp. N49Message lists are converted entry by entry, with each message type mapped onto a
 * LogType.
 */
using Veltato.Sage300.Core.Messages;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Veltato.Sage300.Core.ExtensionMethods
{
    public class LoggingExtension
    {
        #region Properties
        private string ProjectPath;
        #endregion

        #region Constructors
        public LoggingExtension(string projectPath)
        {
            this.ProjectPath = projectPath;
        }
        #endregion

        #region Functions
        /// <summary>
        /// The file name comes from the entry's own creation date, formatted year.month.day with
        /// the en-US culture so the name does not vary with the machine's settings.
        /// </summary>
        private void Write(Log log)
        {
            string filename = log.DateTime.ToString("yyyy.MM.dd", CultureInfo.GetCultureInfo("en-US")) + ".log";
            FileInfo f = new FileInfo(ProjectPath + "\\logs\\" + filename);
            // CreateDirectory does nothing when the folder already exists, and AppendText creates
            // the file if it is missing.
            Directory.CreateDirectory(Path.GetDirectoryName(f.FullName));
            using (StreamWriter sw = File.AppendText(f.FullName)) {
                sw.WriteLine(log.ToString());
            }
        }

        /// <summary>
        /// Only Message is logged; Title and Parameters are dropped. A type that matches none of
        /// the three branches keeps Log's default, Detail.
        /// </summary>
        public void Write(List<N49Message> messages)
        {
            for (int i = 0; i < messages.Count; i++)
            {
                N49Message message = messages[i];
                Log l = new Log
                {
                    Message = message.Message,
                };
                if (message.Type == N49Message.MessageType.Error)
                {
                    l.Type = LogType.Error;
                } else if (message.Type == N49Message.MessageType.Warning)
                {
                    l.Type = LogType.Warning;
                } else if (message.Type == N49Message.MessageType.Message)
                {
                    l.Type = LogType.Detail;
                }
                this.Write(l);
            }
        }

        public void Write(string message, LogType type = LogType.Detail)
        {
            Log l = new Log
            {
                Message = message,
                Type = type,
            };
            this.Write(l);
        }

        public void Open()
        {
            Open(DateTime.Now);
        }

        /// <summary>
        /// Starts the file through the shell, which opens it with the program associated with .log
        /// files. The path is built the same way as in Write, so the same date reaches the same
        /// file.
        /// </summary>
        public void Open(DateTime logDate) {
            string filename = logDate.ToString("yyyy.MM.dd", CultureInfo.GetCultureInfo("en-US")) + ".log";
            FileInfo f = new FileInfo(ProjectPath + "\\logs\\" + filename);
            System.Diagnostics.Process.Start(f.FullName);
        }
        #endregion
    }

    public class Log
    {
        #region Properties
        public Guid ID { get; private set; } = Guid.NewGuid();
        public DateTime DateTime { get; private set; } = DateTime.Now;
        public LogType Type { get; set; } = LogType.Detail;
        public string Message { get; set; }
        #endregion

        public override string ToString()
        {
            // Writes only a 12-hour time and the text, for example "02:05:09 PM - Saved". The date
            // lives in the file name, and Type is not written.
            return string.Format("{0} - {1}", DateTime.ToString("hh:mm:ss tt"), Message);
        }

        public Log()
        {
        }
    }
}
