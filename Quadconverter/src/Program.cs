/*
 * Drives one conversion run from the command line. Main calls Configure, which reads positional
 * arguments into the static path and option properties and starts the Logger. It then calls
 * Process, which may run the external config tool, converts the project through Reader, Preparer,
 * Validator and Writer, writes the status and runs an optional post-conversion batch hook. The
 * Logger is disposed in a finally block so both logs are flushed even when an exception escapes.
 * Caught failures are reported through Environment.ExitCode.
 */
namespace  Quadconverter {
using System;
using System.Diagnostics;
using System.IO;
using Selsatia.Common.Core.Extension;

    internal static class Program {
        internal const string HSUploadFolder = "\\hsupload\\quad";
        internal const string XamlCommonIconsArchive = "icons.xaml.zip";
        internal const string XamlComponentsArchive = "components.xaml.zip";
        const string PostConversionScript = "QCPostConversionScript";

        /// <summary>
        /// Defaults for a run with fewer than three arguments, when Configure sets nothing: paths
        /// are empty strings rather than null, HSVersion is "400" and Mode is Submit. LanguageCode
        /// has no default and stays null.
        /// </summary>
        static Program() {
            HSUpload = string.Empty;
            HSVersion = "400";
            Mode = Mode.Submit;
            Hs3File = string.Empty;
            ProjectFile = string.Empty;
            ProjectPath = string.Empty;
            OutputPath = string.Empty;
            QuadPath = string.Empty;
            SettingsPath = string.Empty;
            ClientPath = string.Empty;
            PublicPath = string.Empty;
            PluginPath = string.Empty;
            TemplatePath = string.Empty;
        }

        private static void Main(string[] args) {
            try {
                Configure(args);
                Process();
            } finally {
                Logger.Dispose();
            }
        }

        internal static string Name {
            get { return ProjectInfo.Current.Name; }
        }

        internal static string Version {
            get { return ProjectInfo.Current.FullVersion; }
        }

        internal static string HSUpload { get; private set; }

        internal static string HSVersion { get; private set; }

        internal static Mode Mode { get; private set; }

        internal static string Hs3File { get; private set; }

        internal static string ProjectFile { get; private set; }

        internal static string ProjectPath { get; private set; }

        internal static string OutputPath { get; private set; }

        internal static string QuadPath { get; private set; }

        internal static string ClientPath { get; private set; }

        internal static string PublicPath { get; private set; }

        internal static string PluginPath { get; private set; }

        internal static string TemplatePath { get; private set; }

        internal static string SettingsPath { get; private set; }

        const string DEBUG_ConfigPath = @"..\..\config_net\bin\Debug\config.exe";

        public static string LanguageCode { get; private set; }

        public static bool IgnorePasswordPolicy { get; private set; }

        /// <summary>
        /// Arguments are positional: 0 HS version, 1 mode, 2 HS3 file, 3 quad folder, 4 settings
        /// folder, 5 language code, 6 password-policy flag. With fewer than three, nothing is set
        /// and Logger.Init never runs, so the two LogInfo calls at the end write nothing. Any
        /// exception inside the try sets exit code 1 and is logged as fatal, and the argument dump
        /// still follows.
        /// </summary>
        private static void Configure(string[] args) {
            try {
                if (args != null && args.Length > 2) {
                    HSVersion = args[0];
                    Mode = EnumExtensions.Parse<Mode>(Mode, args[1], true);
                    Hs3File = args[2];
                    var settingsPath = string.Empty;
                    var quadPath = string.Empty;
                    if (args.Length > 6) {
                        var ignorePasswordPolicy = false;
                        // Accepts "true" or "false" in any case, otherwise an integer where only 1
                        // means true; "yes" or "2" give false because a failed bool.TryParse
                        // leaves the value false.
                        if (!bool.TryParse(args[6], out ignorePasswordPolicy)
                                ) {
                            var intValue = 0;
                            if (int.TryParse(args[6], out intValue)) {
                                ignorePasswordPolicy = intValue == 1;
                            }
                        }
                        IgnorePasswordPolicy = ignorePasswordPolicy;
                    }
                    if (args.Length > 5) {
                        LanguageCode = args[5];
                    }
                    if (args.Length > 4) {
                        SettingsPath = settingsPath = args[4];
                    }
                    // SettingsPath keeps the argument as given, but the logs only go into that
                    // folder when it exists; otherwise combining with an empty folder leaves bare
                    // file names, which resolve against the current directory.
                    settingsPath = Directory.Exists(settingsPath)
                            ? settingsPath : string.Empty;
                    var loggerErrorFile = @"transfer_log_error.txt";
                    var loggerInfoFile = @"transfer_log_info.txt";
                    // Init runs before the remaining path work so that a failure there reaches the
                    // error log; an exception thrown earlier, for instance while parsing the mode,
                    // still lands in Failures but in no file.
                    Logger.Init(Path.Combine(settingsPath, loggerErrorFile),
                            Path.Combine(settingsPath, loggerInfoFile));
                    if (args.Length > 3) {
                        quadPath = args[3];
                    } else {
                        // Default example: with current directory C:\a\b\bin, GetParent gives
                        // C:\a\b and its Parent gives C:\a, so QuadPath becomes C:\a\quad.
                        quadPath = Directory.GetParent(
                                Environment.CurrentDirectory).Parent.FullName;
                        quadPath = Path.Combine(quadPath, "quad");
                    }
                    QuadPath = quadPath;
                    // Example: Hs3File C:\p\house.hs3 gives OutputPath C:\p\house, ProjectFile
                    // C:\p\house\quadconfig\project.xml and HSUpload C:\p\house\hsupload\quad. The
                    // last is joined by plain concatenation because HSUploadFolder starts with a
                    // backslash.
                    OutputPath = Path.Combine(
                            Path.GetDirectoryName(Hs3File),
                            Path.GetFileNameWithoutExtension(Hs3File));
                    ProjectPath = Path.Combine(OutputPath, @"quadconfig");
                    ProjectFile = Path.Combine(ProjectPath, @"project.xml");

                    ClientPath = Path.Combine(quadPath, "client");
                    PublicPath = Path.Combine(quadPath, "public");
                    PluginPath = Path.Combine(quadPath, "plugins");
                    TemplatePath = Path.Combine(quadPath, "templates");
                    // Only TemplatePath is given a trailing backslash; the other quad subfolders
                    // are left without one.
                    if (!TemplatePath.EndsWith(@"\")) {
                        TemplatePath += @"\";
                    }
                    HSUpload = OutputPath + Program.HSUploadFolder;
                }
            } catch (Exception ex) {
                Environment.ExitCode = 1;
                Logger.LogError(ex.ToString(), Logger.ErrorType.Fatal, "kfexc",
                        Logger.ItemType.None, 0);
            }
            Logger.LogInfo("Arguments:\n" + string.Join("\n", args));
            Logger.LogInfo("QuadPath = " + QuadPath + Environment.NewLine
                    + "PluginPath = " + PluginPath + Environment.NewLine
                    + "TemplatePath = " + TemplatePath + Environment.NewLine
                    + "ProjectFile = " + ProjectFile + Environment.NewLine
                    + "Mode = " + Mode + Environment.NewLine + "LanguageCode = "
                    + LanguageCode + Environment.NewLine
                    + "IgnorePasswordPolicy = " + IgnorePasswordPolicy);
        }

        /// <summary>
        /// Exit codes: 1 is a configuration or conversion failure, 11 is a failure while logging
        /// it, 2 is a status-write failure and 21 is a failure while logging that. The status is
        /// written and the hook runs even when no project file exists.
        /// </summary>
        private static void Process() {
            if (File.Exists(ProjectFile)) {
                try {
                    // Validate mode skips the external config tool but still reads, validates and
                    // writes the project.
                    if (Mode != Mode.Validate) {
                        RunQuadConfig();
                    }
                    ConvertProject();
                } catch (Exception ex) {
                    Environment.ExitCode = 1;
                    try {
                        // The status is set directly before logging, so it is Errors even if
                        // LogError itself fails and the exit code becomes 11.
                        OutputFiles.Project.GlobalStatus
                                = OutputFiles.Project.Status.Errors;
                        Logger.LogError(
                                "Program.ConvertProject error: "
                                        + ex.ToString(),
                                Logger.ErrorType.Fatal, "kfapperror",
                                Logger.ItemType.None, 0);
                    } catch {
                        Environment.ExitCode = 11;
                    }
                }
            }
            try {
                OutputFiles.Project.WriteStatus(OutputPath);
            } catch (Exception ex) {
                Environment.ExitCode = 2;
                try {
                    Logger.LogError(
                            "Project.WriteStatus error: " + ex.ToString(),
                            Logger.ErrorType.Fatal, "kfapperror",
                            Logger.ItemType.None, 0);
                } catch {
                    Environment.ExitCode = 21;
                }
            }
            try {
                // Hook failures of any kind are ignored and leave the exit code unchanged.
                ProcessPostConversionHook();
            } catch {
            }
        }

        /// <summary>
        /// Reader.Prepare loads template and plugin data before the stopwatch starts, so the logged
        /// time covers reading through writing only. When Read returns false, the later stages are
        /// skipped but the elapsed time is still logged.
        /// </summary>
        private static void ConvertProject() {
            Reader.Prepare();
            var processWatch = new Stopwatch();
            processWatch.Start();
            if (Reader.Read(ProjectFile)) {
                Preparer.Prepare();
                Validator.Validate();
                Writer.Write();
            }
            processWatch.Stop();
            Logger.LogInfo(string.Format("ProcessProject: Time [{0}]",
                    processWatch.Elapsed));
        }

        /// <summary>
        /// Starts config\config.exe under the parent of the current directory. Its arguments are
        /// the HS version prefixed by '-', the HS3 file, the quad path and the settings path, each
        /// quoted. The call blocks until the tool exits.
        /// </summary>
        private static void RunQuadConfig() {
            var path = @"config\config.exe";
            using (var process = new Process()) {
                process.StartInfo.FileName = Path.Combine(
                        Directory.GetParent(Environment.CurrentDirectory)
                                .ToString(),
                        path);
                // A trailing backslash is doubled so that it does not escape the closing quote.
                process.StartInfo.Arguments = "\"-" + HSVersion + "\" " + "\""
                        + Hs3File + "\" " + "\"" + QuadPath + TrailingBackslashes(QuadPath) + "\" " + "\""
                        + SettingsPath + TrailingBackslashes(SettingsPath) + "\"";
                process.Start();
                process.WaitForExit();
            }
        }

        /// <summary>
        /// Returns the run of backslashes at the end of path: "C:\q\" trims to "C:\q" (length 4),
        /// so Substring(4) yields "\"; "C:\q" and an empty string yield an empty string.
        /// </summary>
        private static string TrailingBackslashes(string path) {
            return path.Substring(path.TrimEnd('\\').Length);
        }

        /// <summary>
        /// Runs only when the QCPostConversionScript variable names an existing file whose name
        /// ends in ".bat", matched case-sensitively. For script C:\s\post.bat the arguments are "
        /// &gt; post.log" and the working directory is C:\s. The call waits for the script to
        /// finish.
        /// </summary>
        private static void ProcessPostConversionHook() {
            var postConversionScriptPath
                    = Environment.GetEnvironmentVariable(PostConversionScript);
            if (postConversionScriptPath != null
                    && postConversionScriptPath.EndsWith(".bat")
                    && File.Exists(postConversionScriptPath)) {
                try {
                    var process = new Process();
                    process.StartInfo.FileName = postConversionScriptPath;
                    process.StartInfo.Arguments = " > " + Path.GetFileNameWithoutExtension(postConversionScriptPath) + ".log";
                    process.StartInfo.WorkingDirectory
                            = Path.GetDirectoryName(postConversionScriptPath);
                    process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    process.Start();
                    // Only IOException is caught here, and Process swallows the rest.
                    process.WaitForExit();
                } catch (IOException exc) {
                    Logger.LogError(typeof(Program).FullName + "."
                            + "ProcessPostConversionHook failure" + ": "
                            + exc.Message, Logger.ErrorType.Fatal, "kfapperror",
                            Logger.ItemType.None, 0);
                }
            }
        }
    }
}
