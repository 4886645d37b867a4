/*
 * Runs the external project2html.exe to turn the design_0 client files into HTML5 data in the
 * HSUpload client folder and registers the resulting zip as an output file. A non-zero exit code
 * or an exception is logged as fatal instead of thrown; if the executable is missing, nothing
 * happens and nothing is logged.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Quadconverter
{
    public static class Html5Processor
    {
        private const string executable = "project2html.exe";
        private const string artefact = "device_independet.zip";

        public static void Run()
        {
            // Checked against the current working directory, while the process is started from the
            // directory of the running program.
            if (File.Exists(executable))
            {
                try
                {
                    string source = Path.Combine(Program.ClientPath, Design.Name0);
                    string target = Path.Combine(Path.Combine(Program.HSUpload, "client"), Design.Name0);

                    using (Process p = new Process())
                    {
                        p.StartInfo.FileName = Path.Combine(Path.GetDirectoryName(Environment.GetCommandLineArgs()[0]), executable);
                        // Two quoted arguments: source and target joined by ';', then the target
                        // alone; the quotes keep paths with spaces intact.
                        p.StartInfo.Arguments = "\"" + source + ";" + target + "\" \"" + target + "\"";
                        p.StartInfo.WorkingDirectory = Path.GetTempPath();
                        p.Start();
                        p.WaitForExit();

                        // Added before the exit code is checked, so the artefact is listed even
                        // when generation failed.
                        OutputFiles.Systems.Files.Add("\\hsupload\\quad\\client\\" + Design.Name0 + "\\" + artefact);
                        if (p.ExitCode != 0)
                        {
                            Logger.LogError("Fehler beim Erzeugen der html5-Daten: project2html.exe ExitCode = " + p.ExitCode,
                                            Logger.ErrorType.Fatal, "kfexcproj", Logger.ItemType.None, 0);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogError("Fehler beim Erzeugen der html5-Daten: " + ex.ToString(),
                                    Logger.ErrorType.Fatal, "kfexcproj", Logger.ItemType.None, 0);
                }
            }
        }
    }
}
