/*
 * Collects conversion failures in memory and writes timestamped entries to an error log and an
 * info log. Init must run first: it stores both paths, opens a writer for each through
 * FileIO.TryCreate and logs a start line, and Dispose flushes and closes both writers at the end.
 * Every LogError overload funnels into the six-argument form. That form appends a row to Failures,
 * may raise the project's global status, and then writes to the error log if a path is set. Each
 * log has its own lock, and a failed write is swallowed rather than thrown.
 */
namespace  Quadconverter {
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Threading;
    public static class Logger {
        /// <summary>
        /// The quoted separators are copied literally, so the timestamp separators do not follow
        /// the current culture's settings.
        /// </summary>
        const string DateTimeISO = "yyyy'-'MM'-'dd' 'HH':'mm':'ss'.'fff";
        const int MaxFileCreationAttempts = 15;
        const int WaitBetweenFileCreationAttempts = 200; /* miliseconds */
        /// <summary>
        /// Each entry holds error type as an int, key, item type as an int, id and optional text,
        /// in that order. It is filled even when no error log path is set, under its own lock.
        /// </summary>
        static readonly List<string[]> failures = new List<string[]>();
        static readonly object errorLocker = new object();
        static readonly object infoLocker = new object();
        private static StreamWriter errorLogWriter;
        private static StreamWriter infoLogWriter;
        private static string errorLogPath;
        private static string infoLogPath;

        /// <summary>
        /// Returns the live list, not a copy; code that reads it while LogError runs can lock on
        /// this same instance, which LogError uses as its lock.
        /// </summary>
        public static List<string[]> Failures {
            get { return failures; }
        }

        /// <summary>
        /// Both writers are created before LogInfo so the start line can reach the info file; a
        /// null or empty path turns later writing to that log into a no-op.
        /// </summary>
        internal static void Init(string errorPath, string infoPath) {
            errorLogPath = errorPath;
            infoLogPath = infoPath;
            CreateErrorLog();
            CreateInfoLog();
            LogInfo("STARTING ...  " + Program.Name + " Version: "
                    + Program.Version);
        }

        private static void CreateErrorLog() {
            errorLogWriter = FileIO.TryCreate(errorLogPath,
                    MaxFileCreationAttempts, WaitBetweenFileCreationAttempts);
        }

        private static void CreateInfoLog() {
            infoLogWriter = FileIO.TryCreate(infoLogPath,
                    MaxFileCreationAttempts, WaitBetweenFileCreationAttempts);
        }

        /// <summary>
        /// Each writer is flushed inside try and disposed in finally, so a failing flush still
        /// closes it; the info writer is closed before the error writer, and a null writer is
        /// skipped.
        /// </summary>
        internal static void Dispose() {
            if (infoLogWriter != null) {
                try {
                    infoLogWriter.Flush();
                } finally {
                    infoLogWriter.Dispose();
                }
            }
            if (errorLogWriter != null) {
                try {
                    errorLogWriter.Flush();
                } finally {
                    errorLogWriter.Dispose();
                }
            }
        }

        /// <summary>
        /// Short form with no item: the row records ItemType.None as "0" and id "0", with an empty
        /// opt.
        /// </summary>
        public static void LogError(string message, ErrorType errorType,
                string key) {
            LogError(message, errorType, key, ItemType.None, 0);
        }

        public static void LogError(string message, ErrorType errorType,
                string key, ItemType itemType, long id) {
            LogError(message, errorType, key, itemType, id.ToString(),
                    string.Empty);
        }

        public static void LogError(string message, ErrorType errorType,
                string key, ItemType itemType, long id, string opt) {
            LogError(message, errorType, key, itemType, id.ToString(), opt);
        }

        public static void LogError(string message, ErrorType errorType,
                string key, ItemType itemType, string id) {
            LogError(message, errorType, key, itemType, id, string.Empty);
        }

        /// <summary>
        /// Records the failure and raises the global status before writing. The status rises only
        /// from OK to Warnings, or from any level to Errors, so a later warning never lowers
        /// an earlier Errors status. Info changes no status.
        /// </summary>
        public static void LogError(string message, ErrorType errorType,
                string key, ItemType itemType, string id, string opt) {
            lock (failures) {
                // Row example: a Warning for a Device with id 42 becomes {"1", key, "3", "42",
                // opt}, with both enum values written as their numbers.
                failures.Add(new string[] { ((int)errorType).ToString(), key,
                        ((int)itemType).ToString(), id, opt });
                switch (errorType) {
                case ErrorType.Warning:
                    if (Quadconverter.OutputFiles.Project.GlobalStatus
                            == Quadconverter.OutputFiles.Project.Status.OK) {
                        Quadconverter.OutputFiles.Project.GlobalStatus
                                = Quadconverter.OutputFiles.Project.Status
                                .Warnings;
                    }
                    break;
                case ErrorType.Fatal:
                    Quadconverter.OutputFiles.Project.GlobalStatus
                            = Quadconverter.OutputFiles.Project.Status.Errors;
                    break;
                }
            }
            try {
                // The path, not the writer, decides whether to write; each entry is a dashed
                // timestamp line followed by the message, and the lock keeps the two lines
                // together among concurrent callers.
                if (!string.IsNullOrEmpty(errorLogPath)) {
                    lock (errorLocker) {
                        errorLogWriter.WriteLine("---------- "
                                + DateTime.Now.ToString(DateTimeISO));
                        errorLogWriter.WriteLine(message);
                    }
                }
            } catch {
            }
        }

        public static void LogInfo(string message) {
            try {
                if (!string.IsNullOrEmpty(infoLogPath)) {
                    lock (infoLocker) {
                        infoLogWriter.WriteLine("---------- "
                                + DateTime.Now.ToString(DateTimeISO));
                        infoLogWriter.WriteLine(message);
                    }
                }
            } catch {
            }
        }

        /// <summary>
        /// These numeric values are stored in Failures rows (Info=0, Warning=1, Fatal=2), so
        /// reordering members changes the recorded codes.
        /// </summary>
        public enum ErrorType {
            Info,
            Warning,
            Fatal,
        }

        /// <summary>
        /// Also stored by number in Failures rows, counted from None=0; existing codes stay the
        /// same only if new members are appended at the end.
        /// </summary>
        public enum ItemType {
            None,
            Action,
            ActionCmd,
            Device,
            Floor,
            Function,
            FunctionDevice,
            Menu,
            MyTouchButton,
            MyTouchButtons,
            Plugin,
            PluginInstance,
            Room,
            Slot,
            Template,
            Timer,
            User,
            Archive,
            MsgArchive,
            Browser,
        }

    }
}
