#region

using System;
using System.Diagnostics;

#endregion

namespace Welririx.Core.Logging.Appender {

	//NOTE:
	// This particular appender allows queries into lower level Windows components
	// or services.  We need to have the ability to capture these logs for people
	// to have proper tracing and information about their applications.
	public class EventLogAppender : AbstractAppender {
		#region constructors

		public EventLogAppender()
			: this("EventLogAppender") {
		}

		public EventLogAppender(string name)
			: base(name) {
			// The app domain's friendly name is the default source until Source is set.
			_source = AppDomain.CurrentDomain.FriendlyName;
		}

		#endregion constructors

		#region Private Members

		private string _logName = "Application"; 

		private string _source;

		/// <summary>
		/// "." means the local machine in EventLog calls.
		/// </summary>
		private string _machine = ".";
		#endregion Private Members

		#region Public Properties

		/// <summary>
		/// The name of the log that should be created/written to.
		/// 
		/// If no log name is provided, the default is "Application".
		/// </summary>
		public string LogName {
			get { return _logName; }
			set { _logName = value; }
		}

		/// <summary>
		/// The name of the source to use for the logging event.
		/// The source will be registered with the operating system, but
		/// typically this will be the name of your application.
		/// 
		/// FriendlyName is used as the default if no source is provided.
		/// </summary>
		public string Source {
			get { return _source; }
			set { _source = value; }
		}

		#endregion Public Properties

		#region Private Methods

		private void CreateEventSource(string source, string logName) {
			var sourceData = new EventSourceCreationData(source, logName);

			EventLog.CreateEventSource(sourceData);
		}

		/// <summary>
		/// Warn maps to Warning, Error and Fatal map to Error, and every other level maps to
		/// Information.
		/// </summary>
		private EventLogEntryType GetEventType(LogLevel level) {
			EventLogEntryType type;

			if (level == LogLevel.Warn) {
				type = EventLogEntryType.Warning;
			}
			else if (level == LogLevel.Fatal || level == LogLevel.Error) {
				type = EventLogEntryType.Error;
			}
			else {
				type = EventLogEntryType.Information;
			}

			return type;
		}

		#endregion Private Methods

		#region AbstractAppend Members

		/// <summary>
		/// Makes sure _source is registered to _logName before anything is written. Registering a
		/// source usually needs elevated rights.
		/// </summary>
		protected override void Initialize() {
			bool sourceExists = EventLog.SourceExists(_source);

			if (sourceExists) {
				string eventLog = EventLog.LogNameFromSourceName(_source, _machine);

				//NOTE: .NET Framework does not allow us to just change the source's registered log name.
				//In this case, we need to delete the event source, create a new one that has the
				// properly configured event log
				if (eventLog != _logName) {
					EventLog.DeleteEventSource(_source, _machine);
					CreateEventSource(_source, _logName);
				}
			}
			else {
				CreateEventSource(_source, _logName);
			}
		}

		protected override void Append(LoggingEvent loggingEvent) {
			try {
				string message = FormatLoggingEvent(loggingEvent);

				// Cuts long messages to 32000 characters to stay within the event log's entry size
				// limit.
				if (message.Length > 32000) {
					message = message.Substring(0, 32000);
				}

				// An "EventID" property is used only when its text parses as an int. For example,
				// "42" gives ID 42, while "abc" writes the entry without an ID.
				object eventIDObj = loggingEvent.GetProperty("EventID");

				int eventID;

				if (eventIDObj != null && int.TryParse(eventIDObj.ToString(), out eventID)) {
					EventLog.WriteEntry(_source, message, GetEventType(loggingEvent.Level), eventID);
				}
				else {
					EventLog.WriteEntry(_source, message, GetEventType(loggingEvent.Level));
				}
			}
			catch (Exception) {
				throw;
			}
		}

		#endregion AbstractAppend Members
	}
}
