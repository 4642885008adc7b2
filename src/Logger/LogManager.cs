/*
 * Creates a new logger on each call, holding only its name. Each log call writes one formatted
 * line to Trace, so the output goes wherever the Trace listeners send it.
 */
using System;
using System.Diagnostics;

namespace Torritix.Services.SupportAssist.Logger
{
    /// <summary>
    /// Hands out loggers that write one line per call through System.Diagnostics.Trace.
    /// </summary>
    public static class LogManager
    {
        public static ILogger GetLogger(Type type)
        {
            return new TraceLogger(type.Name);
        }

        /// <summary>
        /// An empty name logs under the type name.
        /// </summary>
        public static ILogger GetLogger(Type type, string name)
        {
            // type is read only when name is null or empty, so a non-empty name is used as given
            // and the type plays no part.
            return new TraceLogger(string.IsNullOrEmpty(name) ? type.Name : name);
        }

        private class TraceLogger : ILogger
        {
            private readonly string name;

            public TraceLogger(string name)
            {
                this.name = name;
            }

            public void Info(string message)
            {
                Write("INFO", message, null);
            }

            public void Info(string message, Exception exception)
            {
                Write("INFO", message, exception);
            }

            public void Error(string message)
            {
                Write("ERROR", message, null);
            }

            public void Error(string message, Exception exception)
            {
                Write("ERROR", message, exception);
            }

            private void Write(string level, string message, Exception exception)
            {
                // Line layout: local time to the millisecond, level, name, a dash and the message.
                // When an exception is given, a space and the exception's text follow; otherwise
                // nothing is appended.
                Trace.WriteLine(string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1} {2} - {3}{4}", DateTime.Now, level, name, message, exception == null ? string.Empty : " " + exception));
            }
        }
    }
}
