/*
 * Writes one line per event in _logFormat: timestamp, thread id, group, user, level, code and
 * description.
 */
#region

using System;
using System.Threading;

#endregion

namespace Welririx.Core.Logging.Layout {
	public class BasicLayout : ILayout {
		#region Public Properties

		public string LogFormat {
			get { return _logFormat; }
		}

		public string LogDateFormat {
			get { return _logDateFormat; }
			set { _logDateFormat = value; }
		}

		#endregion Public Properties

		private string _logDateFormat = "dd/MM/yy, HH:mm:ss.fff";
		private const string _logFormat = "[{0}][{1}] ({2}){3}: {4}-{5}: {6}";

		#region Private Methods

		/// <summary>
		/// An empty message yields the exception text, or an empty string when there is no
		/// exception; when both are present they are joined with " : ".
		/// </summary>
		private string GetDescriptionValue(string message, Exception ex) {
			string descriptionValue = null;

			if (string.IsNullOrEmpty(message)) {
				descriptionValue = ex == null ? string.Empty : ex.ToString();
			}
			else if (ex != null) {
				descriptionValue = message + " : " + ex.ToString();
			}
			else {
				descriptionValue = message;
			}

			return descriptionValue;
		}

		#endregion Private Methods

		#region ILayout Members

		void ILayout.Format(System.IO.TextWriter writer, LoggingEvent loggingEvent) {
			string description = GetDescriptionValue(loggingEvent.Message != null ? loggingEvent.Message.ToString() : null, loggingEvent.Exception);

			// A timestamp of DateTime.MinValue is replaced by the current time. The thread id is
			// that of the thread doing the formatting, and a null Code prints as empty.
			writer.WriteLine(string.Format(_logFormat, (loggingEvent.TimeStamp == DateTime.MinValue) ? DateTime.Now.ToString(_logDateFormat) : loggingEvent.TimeStamp.ToString(_logDateFormat), Thread.CurrentThread.ManagedThreadId, loggingEvent.Group, loggingEvent.User, loggingEvent.Level, ((loggingEvent.Code == null) ? string.Empty : loggingEvent.Code.ToString()), description));
		}

		#endregion ILayout Members
	}
}
