using System;
using System.Diagnostics;

namespace dalnetix
{
    /// <summary>
    /// Logs through Trace, so the client's listeners decide where the entries go.
    /// </summary>
    public static class CLog
    {
        public static void logError(string source, Exception e)
        {
            Trace.TraceError("{0}: {1}", source, e);
        }

        public static void logError(string source, string text, Exception e)
        {
            Trace.TraceError("{0}: {1}{2}{3}", source, text, Environment.NewLine, e);
        }

        public static void logInfo(string source, string text)
        {
            Trace.TraceInformation("{0}: {1}", source, text);
        }
    }
}
