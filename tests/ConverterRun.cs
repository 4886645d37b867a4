/*
 * Locates the repository by walking up from the test assembly to Quad.sln, copies example/ into a
 * fresh temp directory, and runs the built Quadconverter.exe under mono on that copy. Run returns
 * the copy's transfer.log text and stores the process's standard output in Output for the calling
 * thread. Because Output is per thread, a test reads it only after its own Run.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Quad.Tests
{
    /// <summary>Runs the built converter as a process on a fresh copy of example/ (its state is static).</summary>
    internal static class ConverterRun
    {
        internal static readonly string Repo = FindRepo();

        private static string FindRepo()
        {
            // CodeBase, not Location: the xunit runner shadow-copies the test assembly.
            var dir = new DirectoryInfo(Path.GetDirectoryName(new Uri(typeof(ConverterRun).Assembly.CodeBase).LocalPath));
            // Climbs one parent at a time; if no ancestor holds Quad.sln, dir becomes null and
            // dir.FullName throws during type initialisation.
            while (!File.Exists(Path.Combine(dir.FullName, "Quad.sln")))
                dir = dir.Parent;
            return dir.FullName;
        }

        internal static string CopyExample()
        {
            string dir = Path.Combine(Path.GetTempPath(), "quadtest_" + Guid.NewGuid().ToString("N"));
            string src = Path.Combine(Repo, "example");
            foreach (string file in Directory.GetFiles(src, "*", SearchOption.AllDirectories))
            {
                // Keeps each file's path relative to example/, so example/site/site.hs3 becomes
                // dir/site/site.hs3; folders are created per file, so empty folders are not
                // copied.
                string target = dir + file.Substring(src.Length);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            return dir;
        }

        /// <summary>Standard output of this thread's last run (the configurator stand-in writes there).</summary>
        [ThreadStatic] internal static string Output;

        internal static string Run(string dir, string mode, string ignorePasswordPolicy = "0", string hook = null)
        {
            string converter = Path.Combine(Repo, "out", "converter");
            // Passes 400, the mode, the copy's site.hs3 file, its quad and settings folders, de
            // and the password-policy flag as the converter's arguments.
            var info = new ProcessStartInfo("mono", string.Format("Quadconverter.exe 400 {0} \"{1}/site.hs3\" \"{1}/quad\" \"{1}/settings\" de {2}", mode, dir, ignorePasswordPolicy))
            {
                WorkingDirectory = converter,
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            if (hook != null)
                info.EnvironmentVariables["QCPostConversionScript"] = hook;
            using (Process process = Process.Start(info))
            {
                // Starting the read before waiting keeps a full stdout pipe from blocking the
                // child process.
                var output = process.StandardOutput.ReadToEndAsync();
                // Waits up to 120 s and then kills the process; Result then waits for the output
                // stream to close.
                if (!process.WaitForExit(120000))
                    process.Kill();
                Output = output.Result;
            }
            string log = Path.Combine(dir, "site", "quadconfig", "transfer", "transfer.log");
            // Returns an empty string when no log was written, so callers can search its text
            // without a null check.
            return File.Exists(log) ? File.ReadAllText(log) : "";
        }
    }
}
