using System;
using System.Diagnostics;

namespace TALTALOR.Common.Logging
{
    public enum LogCategory { Error, Trace, Diagnostic, DiagnosticSteps }

    /// <summary>
    /// Writes log lines through System.Diagnostics.Trace. Write always writes. WriteIfEnabled writes
    /// when the "TALTALOR.Log" switch of the program's configuration lets the category pass: errors
    /// from level Error (the default), the other categories from level Verbose.
    /// </summary>
    public static class Log
    {
        private static readonly TraceSwitch mSwitch = new TraceSwitch("TALTALOR.Log", "log categories written", "Error");

        public static void Write(LogCategory category, string source, string message)
        {
            Trace.WriteLine(string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1} {2}: {3}", DateTime.Now, category, source, message));
        }
        public static void WriteIfEnabled(LogCategory category, string source, string format, params object[] args)
        {
            TraceLevel level = category == LogCategory.Error ? TraceLevel.Error : TraceLevel.Verbose;
            if (mSwitch.Level >= level)
            {
                Write(category, source, args.Length == 0 ? format : string.Format(format, args));
            }
        }
        public static void WriteExceptionCatch(string source, Exception ex)
        {
            Write(LogCategory.Error, source, ex.ToString());
        }
    }

    /// <summary>
    /// Writes the "--->>>" line of a method when created and its "---<<<" line when disposed.
    /// </summary>
    public class LogEntryExit : IDisposable
    {
        private readonly string mSource;
        private readonly string mMethod;

        public LogEntryExit(string source, string method)
        {
            mSource = source;
            mMethod = method;
            Log.WriteIfEnabled(LogCategory.Trace, mSource, mMethod + " --->>>");
        }
        public void Dispose()
        {
            Log.WriteIfEnabled(LogCategory.Trace, mSource, mMethod + " ---<<<");
        }
    }
}
