/*
 * Runs SELSATIAImager.exe with the config file and folder as quoted arguments, waits for it to
 * end, and logs a nonzero exit code or any exception. ConvertImages matches the one-object
 * callback shape and ignores its argument. It always sets the shared event in finally, so a thread
 * waiting on it is released even when the tool fails to start.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace de.welvavia.config_lib
{
    /// <summary>
    /// Renders the symbols of a design_0 folder with SELSATIAImager.exe from the working folder.
    /// </summary>
    internal class ImageConverter
    {
        private readonly string configFile;
        private readonly string folder;
        private readonly ManualResetEvent done;

        public ImageConverter(string configFile, string folder, ManualResetEvent done)
        {
            this.configFile = configFile;
            this.folder = folder;
            this.done = done;
        }

        public void ConvertImages(object state)
        {
            try
            {
                // GetFullPath resolves the tool against the current working folder.
                ProcessStartInfo info = new ProcessStartInfo(Path.GetFullPath("SELSATIAImager.exe"),
                    "\"" + configFile + "\" \"" + folder + "\"");
                info.UseShellExecute = false;
                using (Process process = Process.Start(info))
                {
                    process.WaitForExit();
                    if (process.ExitCode != 0)
                        CLog.Error.Log("SELSATIAImager: Exit-Code " + process.ExitCode);
                }
            }
            catch (Exception e)
            {
                CLog.Error.Log(e);
            }
            finally
            {
                done.Set();
            }
        }
    }
}
