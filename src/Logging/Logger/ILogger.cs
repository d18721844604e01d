/*
 * Contract for a named logger that accepts events, builds them from level and message, and reports
 * whether a level is enabled.
 */
using System;
using Welririx.Core.Logging.Appender;

namespace Welririx.Core.Logging.Logger
{
    public interface ILogger{
        string Name { get; }
        void Log(LoggingEvent logEvent);
        void Log(LogLevel level, object message, Exception ex);
        bool IsEnabledFor(LogLevel level);
    }
}
