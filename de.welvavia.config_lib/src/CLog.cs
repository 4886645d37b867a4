/*
 * Provides three lazily created loggers, Error, Msg and Warn, each forwarding messages to an
 * optional OnLog callback and, after Init has set a path, appending timestamped lines to that
 * file. Exceptions put their message in the UI and their full text, source and stack trace in the
 * file. A log file that grows past 100000 bytes is renamed to .bak before the next write, so there
 * is at most one backup.
 */
using System;
using System.IO;

namespace de.welvavia.config_lib
{
    public sealed class CLog
    {
        private string path;

        /// <summary>
        /// Quoted separators keep the output fixed as year-month-day hour:minute:second.millisecond
        /// whatever the current culture.
        /// </summary>
        private const string DateTimeISO = "yyyy'-'MM'-'dd' 'HH':'mm':'ss'.'fff";

        public delegate void delegateOnLog(string message, object tag);
        /// <summary>
        /// Called only when it is set and the message is non-empty; without a subscriber, messages
        /// go only to the file.
        /// </summary>
        public delegateOnLog OnLog;

        private static CLog error;
        public static CLog Error
        {
            get
            {
                if (error == null)
                {
                    error = new CLog();
                }
                return error;
            }
        }

        private static CLog msg;
        public static CLog Msg
        {
            get
            {
                if (msg == null)
                {
                    msg = new CLog();
                }
                return msg;
            }
        }

        private static CLog warn;
        public static CLog Warn
        {
            get
            {
                if (warn == null)
                {
                    warn = new CLog();
                }
                return warn;
            }
        }

        /// <summary>
        /// The private constructor limits the class to the three instances exposed above.
        /// </summary>
        private CLog() { }

        public void Init(string path)
        {
            this.path = path;
        }

        public void Log(string message)
        {
            this.LogUI(message, null);
            this.LogFile(message);
        }

        public void Log(string key, Exception e)
        {
            if (!string.IsNullOrEmpty(key))
            {
                // The key is translated before logging; the exception details go only to the file.
                string _msg = CTranslate.Lng.Translate(key);
                this.LogUI(_msg, null);
                this.LogFile(_msg);
            }

            if (e != null)
            {
                LogException(e);
            }
        }

        public void Log(Exception e)
        {
            if (e != null)
            {
                // The UI gets just the message, while the file gets the full details from
                // LogException.
                this.LogUI(e.Message, null);
                LogException(e);
            }
        }

        private void LogException(Exception e)
        {
            if (e != null)
            {
                // Each part becomes its own timestamped line; LogFile skips a null Source or
                // StackTrace.
                this.LogFile("*** " + e.ToString());
                this.LogFile(e.Source);
                this.LogFile(e.StackTrace);
                this.LogFile("---");
            }
        }

        public void LogFile(string message)
        {
            try
            {
                if (!string.IsNullOrEmpty(path) &&
                    !string.IsNullOrEmpty(message))
                {
                    lock (path)
                    {
                        if (File.Exists(path))
                        {
                            try
                            {
                                FileInfo info = new FileInfo(path);
                                // Rotation: any older .bak is deleted, then the current file
                                // becomes the .bak; errors here are ignored and the append below
                                // still runs.
                                if (info.Length > 100000)
                                {
                                    if (File.Exists(path + ".bak"))
                                        File.Delete(path + ".bak");
                                    File.Move(path, path + ".bak");
                                }
                            }
                            catch { }
                        }
                        // AppendText creates the file when it is missing, for example right after
                        // a rotation.
                        using (StreamWriter writer = File.AppendText(path))
                        {
                            writer.WriteLine("[" + DateTime.Now.ToString(DateTimeISO) + "] " + message);
                        }
                    }
                }
            }
            catch { }
        }

        public void LogUI(string message, object tag)
        {
            if (OnLog != null && !string.IsNullOrEmpty(message))
            {
                this.OnLog(message, tag);
            }
        }
    }
}
