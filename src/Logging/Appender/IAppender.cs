using System;

namespace Welririx.Core.Logging.Appender
{
	public interface IAppender
	{
		void OnClose();
		void OnInitialize();
        /// <summary>
        /// Called during logging to append a LogEntry. Once this method returns the msg object is considered disposed and will not be used by the appender again.
        /// </summary>
		void AppendEvent(LoggingEvent loggingEvent);
		void AppendEventAsync(LoggingEvent loggingEvent, AsyncCallback callback);

		/// <summary>
		/// Logger lookups match appenders by this name, ignoring case, when adding, finding or
		/// removing them.
		/// </summary>
		string Name { get; }

	}
}
