/*
 * Formats a log event as one text line made of timestamp, thread id, group, user, level, code and
 * message. Only the date format can be changed; the line layout is fixed.
 */
using System;
using System.IO;
using System.Threading;

namespace Welririx.Core.Logging.Layout
{
	public class ResultLayout : ILayout
	{
		/// <summary>
		/// The placeholders are, in order: timestamp, managed thread id, group, user, level, code
		/// and message.
		/// </summary>
		private const string _logFormat = "[{0}][{1}] ({2}){3}: {4}-{5}: {6}";
		private string _logDateFormat = "dd/MM/yy, HH:mm:ss.fff";

		public string LogFormat { get { return _logFormat; } }
		public string LogDateFormat { get { return _logDateFormat; } set { _logDateFormat = value; } }

		void ILayout.Format(TextWriter writer, LoggingEvent loggingEvent)
		{
			// A timestamp of DateTime.MinValue is replaced by the current time. The thread id is
			// that of the thread doing the formatting, not one stored in the event. A null code
			// prints as an empty string.
			writer.WriteLine(String.Format(_logFormat, loggingEvent.TimeStamp == DateTime.MinValue
			                                           	? DateTime.Now.ToString(_logDateFormat)
			                                           	: loggingEvent.TimeStamp.ToString(_logDateFormat),
			                               Thread.CurrentThread.ManagedThreadId, loggingEvent.Group,
			                               loggingEvent.User, loggingEvent.Level,
			                               loggingEvent.Code == null ? String.Empty : loggingEvent.Code.ToString(),
			                               loggingEvent.Message));
		}
	}
}
