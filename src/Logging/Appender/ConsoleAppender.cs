using System;
using System.Diagnostics;

namespace Welririx.Core.Logging.Appender {

	/// <summary>
	/// Appender that prints logging events to the default Console with color formatting
	/// and provides basic color filtering based on LogLevel.
	/// </summary>
	public class ConsoleAppender : AbstractAppender {
		#region constructors

		public ConsoleAppender(string name)
			: base(name) {
		}
		
		#endregion constructors

		/// <summary>
		/// An optional color filter for LoggingEvent.  The delegate will only be executed if its not
		/// set to null.  In addition, if the current LoggingEvent doesn't match the color filter then
		/// a default color filter will be provided.
		/// </summary>
		public Func<LoggingEvent, ConsoleColor?> EventColorFilter { get; set; }

		#region AbstractAppender Members

		protected override void Append(LoggingEvent loggingEvent) {
			// The filter's color wins. If there is no filter, or the filter returns null, the
			// level-based default color is used.
			ConsoleColor color = EventColorFilter == null ? GetDefaultColor(loggingEvent) : EventColorFilter(loggingEvent) ?? GetDefaultColor(loggingEvent);

			Console.ForegroundColor = color;

			// The text is written through Trace, so where it appears depends on the configured
			// trace listeners. The color only affects console output.
			string message = FormatLoggingEvent(loggingEvent);
			
			if (loggingEvent.Level == LogLevel.Error || loggingEvent.Level == LogLevel.Fatal) {
				Trace.TraceError(message);
			}
			else if (loggingEvent.Level == LogLevel.Warn) {
				Trace.TraceWarning(message);
			}
			else {
				Trace.TraceInformation(message);
			}

			// Restores the console color after each event so later output is not tinted.
			Console.ResetColor();
		}

		/// <summary>
		/// Error and Fatal are dark red, Warn is yellow, and every other level is gray.
		/// </summary>
		private static ConsoleColor GetDefaultColor(LoggingEvent loggingEvent) {
			if (loggingEvent.Level == LogLevel.Error || loggingEvent.Level == LogLevel.Fatal) {
				return ConsoleColor.DarkRed;
			}
			
			if (loggingEvent.Level == LogLevel.Warn) {
				return ConsoleColor.Yellow;
			}

			return ConsoleColor.Gray;
		}

		#endregion AbstractAppender Members
	}
}
